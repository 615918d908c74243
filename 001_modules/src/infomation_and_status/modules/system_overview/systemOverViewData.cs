/*
 * Data holders of the system overview page. systemOverViewDataManager creates each holder once,
 * with every value N/A, and refills it from the device replies on each update; the overview blocks
 * read them. The two peak classes carry one extreme cell reading of the real-time data together
 * with its slave number and its cell index within that slave (-1 when the index is N/A).
 */
using System.Collections.Generic;
using uds_comm;

namespace infomation_and_status.modules.system_overview
{
    /// <summary>
    /// Rated battery configuration (type, capacity, ratings, counts, initial SOC/SOH).
    /// </summary>
    public class batteryBasicInfomation
    {
        public UDSDIDBatteryBasicInfomation.UDSBatteryBasicInfoDataStruct _data;

        public static batteryBasicInfomation InstanceNA()
        {
            return new batteryBasicInfomation() { _data = UDSDIDBatteryBasicInfomation.UDSBatteryBasicInfoDataStruct.na_value() };
        }

        public UDSDIDBatteryBasicInfomation.UDSBatteryBasicInfoDataStruct basicInfo
        {
            get { return _data; }
        }
    }

    /// <summary>
    /// Charger state as the overview shows it.
    /// </summary>
    public class ovChargerStatus
    {
        public udsBool _conn_status = new udsBool();
        public udsBool _online_status = new udsBool();
        public udsVoltage2 _charging_vol = udsVoltage2.InstanceNA();
        public udsCurrent_100mA _charging_current = udsCurrent_100mA.InstanceNA();
        public udsTime3 _charging_time_used = udsTime3.InstanceNA();
        public udsTime3 _charging_time_left = udsTime3.InstanceNA();
    }

    /// <summary>
    /// Pack statistics of the controller and the two insulation resistances.
    /// </summary>
    public class bcuStatisticData
    {
        public udsUInt16 _online_indvol_num = udsUInt16.InstanceNA();
        public udsUInt16 _onlien_indtmp_num = udsUInt16.InstanceNA();
        public udsIndVoltage _ave_voltage = udsIndVoltage.InstanceNA();
        public udsTempreture _ave_tempreture = udsTempreture.InstanceNA();
        public udsIndVoltage _voltage_delta_max = udsIndVoltage.InstanceNA();
        public udsTempreture _tempreture_delta_max = udsTempreture.InstanceNA();
        public udsUInt16 _chargedischarge_num = udsUInt16.InstanceNA();
        public udsInsResistance_kohm _ins_resistentace_plus = udsInsResistance_kohm.InstanceNA();
        public udsInsResistance_kohm _ins_resistentace_minus = udsInsResistance_kohm.InstanceNA();

        public static bcuStatisticData InstanceNA()
        {
            return new bcuStatisticData();
        }

        public udsUInt16 onlineIndVoltageNum { get { return _online_indvol_num; } }
        public udsUInt16 onlineIndTempretureNum { get { return _onlien_indtmp_num; } }
        public udsIndVoltage aveVoltage { get { return _ave_voltage; } }
        public udsTempreture aveTempreture { get { return _ave_tempreture; } }
        public udsIndVoltage voltageDeltaMax { get { return _voltage_delta_max; } }
        public udsTempreture tempretureDeltaMax { get { return _tempreture_delta_max; } }
        public udsInsResistance_kohm insResistancePlus { get { return _ins_resistentace_plus; } }
        public udsInsResistance_kohm insResistanceMinus { get { return _ins_resistentace_minus; } }
    }

    /// <summary>
    /// Diagnostic strings of the cellular data unit; "N/A" (the udsByte N/A text) until read.
    /// </summary>
    public class dtuDiagsysData
    {
        public string _sim_conn_status = udsByte.InstanceNA().ValueString;
        public string _intensity = udsByte.InstanceNA().ValueString;
        public string _error_rate = udsByte.InstanceNA().ValueString;

        public string intensity { get { return _intensity; } }
        public string errorRate { get { return _error_rate; } }
    }

    /// <summary>
    /// Relay states in relay order, as the device reports them.
    /// </summary>
    public class relayStatusData
    {
        public static string _na_string_value = "N/A";

        public List<udsBool> _relay_status_list = new List<udsBool>();
    }

    public class batterySystemPeakDataVol
    {
        public batterySystemPeakDataVol(udsIndVoltage value, udsIndIndex index)
        {
            this.value = value;
            slaveId = index.isDataNA ? -1 : index.SlaveIndex;
            indId = index.isDataNA ? -1 : index.IndIndex;
        }

        public udsIndVoltage value { get; private set; }
        public int slaveId { get; private set; }
        public int indId { get; private set; }
    }

    public class batterySystemPeakDataTmp
    {
        public batterySystemPeakDataTmp(udsTempreture value, udsIndIndex index)
        {
            this.value = value;
            slaveId = index.isDataNA ? -1 : index.SlaveIndex;
            indId = index.isDataNA ? -1 : index.IndIndex;
        }

        public udsTempreture value { get; private set; }
        public int slaveId { get; private set; }
        public int indId { get; private set; }
    }
}
