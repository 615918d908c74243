/*
 * Builds four table panels for the charging view: charger status, charge socket temperatures and
 * voltages, electronic lock state, and charge/discharge fault codes. Each panel owns its own data
 * manager and exposes that manager's static command list for callers to request. setup lays out
 * the table once. Each update call then refreshes the manager from a command list, writes display
 * strings into the row list, and calls table_content_update to show them. filterI18n is shared to
 * turn certain raw value strings into localized text.
 */
using DORVORIA.Common;
using infomation_and_status.modules;
using infomation_and_status.modules.charging_status.data;
using modules.json_tools;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using uds_comm;

namespace BCFS.modules.infomation_and_status.charging_status.uiprocess
{
    internal class util
    {
        /// <summary>
        /// Matches the input exactly against five raw strings and returns the localized resource
        /// text for the one that matches. Any other string is returned unchanged, so "Short"
        /// becomes the SHORT resource while a numeric string passes through as it is.
        /// </summary>
        public static string filterI18n(string s)
        {
            if (s == "CycloidShed")
            {
                return ResourceCulture.GetString("CYCLOID_SHEDDING");
            }
            else if (s == "Short")
            {
                return ResourceCulture.GetString("SHORT");
            }
            else if (s == "Drop")
            {
                return ResourceCulture.GetString("DROP");
            }
            else if (s == "Temperature Sense Short")
            {
                return ResourceCulture.GetString("TEMPERATURE_SENSE_SHORT");
            }
            else if (s == "INVALID")
            {
                return ResourceCulture.GetString("INVALID");
            }
            return s;
        }
    }
    public class chargingStatusUi : ISUIProcess_EnumBase
    {
        /// <summary>
        /// update indexes _list by the integer value of each member, so the order of members must
        /// match the row order that list_setup&lt;enumId&gt;() builds.
        /// </summary>
        public enum enumId
        {
            [Description(@"CHARGER_CONNECTION_STATE")]
            charger_conn_status,
            [Description(@"CHARGER_OPEN_STATE")]
            charger_open_status,
            [Description(@"CHARGER_CHARGE_STATE")]
            charger_online_status,
            [Description(@"CURRENT_CHARGE_TYPE")]
            charging_type,
            [Description(@"CC_RESISTANCE_VALUE")]
            cc_resister,
            [Description(@"CC_VOLTAGE_VALUE")]
            cc_voltage,
            [Description(@"CC2_RESISTANCE_VALUE")]
            cc2_resister,
            [Description(@"CC2_VOLTAGE_VALUE")]
            cc2_voltage,
            [Description(@"CP_PWM_frequency")]
            cp_pwm_freq,
            [Description(@"CP_PWM_DUTY_CYCLE")]
            cp_pwm_duty_cycle,
            [Description(@"CHARGER_OUT_VOLTAGE")]
            charger_voltage,
            [Description(@"CHARGER_OUT_CURRENT")]
            charger_current,
            [Description(@"CHARGE_TIME_OF_THIS_TIME")]
            charging_time,
            [Description(@"REMAINDER_CHARGE_TIME")]
            charging_time_left,
        }
        private readonly chargingStatusDataManager _charge_status_data_mgr = null;
        public chargingStatusUi()
        {
            _charge_status_data_mgr = new chargingStatusDataManager();
        }

        public static List<UDSCommandBase> localCmdList()
        {
            return chargingStatusDataManager.localCmdList;
        }

        public override void setup(System.Windows.Forms.Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>();
            table_setup(parent, 2);
            table_pos_setup(parent, prev);
            // The title is set after table_setup because _table is used only from that point on.
            _table.Text = ResourceCulture.GetString("CHARGER_STATE");
        }

        public void update(udsCmdList cmdList)
        {
            _charge_status_data_mgr.update(cmdList);
            chargingStatusData data = _charge_status_data_mgr.getChargeStatusData();
            // Element 0 of the CC arrays feeds the CC rows and element 1 feeds the CC2 rows.
            _list[(int)enumId.cc_resister].Value = data.cc_resister[0].ValueString;
            _list[(int)enumId.cc_voltage].Value = util.filterI18n(data.cc_vol[0].ValueString);
            _list[(int)enumId.cc2_resister].Value = data.cc_resister[1].ValueString;
            _list[(int)enumId.cc2_voltage].Value = util.filterI18n(data.cc_vol[1].ValueString);
            _list[(int)enumId.cp_pwm_freq].Value = data.cp_pwm.ValueString;
            _list[(int)enumId.cp_pwm_duty_cycle].Value = data.cp_dutycycle.ValueString;

            // An NA value shows its own ToString; otherwise true becomes CONNECT and false becomes
            // NO_CONNECTION. The next two rows follow the same pattern.
            _list[(int)enumId.charger_conn_status].Value = data._conn_status.isDataNa ?
                data._conn_status.ToString() : ((bool)data._conn_status.value ? ResourceCulture.GetString("CONNECT") : ResourceCulture.GetString("NO_CONNECTION"));
            _list[(int)enumId.charger_open_status].Value = data._open_status.isDataNa ?
                data._open_status.ToString() : ((bool)data._open_status.value ? ResourceCulture.GetString("OPEN") : ResourceCulture.GetString("NO_OPEN"));
            _list[(int)enumId.charger_online_status].Value = data._online_status.isDataNa ?
                data._online_status.ToString() : ((bool)data._online_status.value ? ResourceCulture.GetString("CHARGING") : ResourceCulture.GetString("DISCHARGE"));
            // The raw string is written first so that an NA charge type still shows something. The
            // switch below overwrites it when the value is valid.
            _list[(int)enumId.charging_type].Value = data._charging_type.ValueString;
            if (!data._charging_type.isDataNA)
            {
                // 0 maps to NONE, 1 to fast charge and 2 to slow charge. Any other code, for
                // example 5, maps to UNKNOW.
                switch (data._charging_type.Value)
                {
                    case 0:
                        _list[(int)enumId.charging_type].Value = ResourceCulture.GetString("NONE");
                        break;
                    case 1:
                        _list[(int)enumId.charging_type].Value = ResourceCulture.GetString("FAST_CHARGE_MODE");
                        break;
                    case 2:
                        _list[(int)enumId.charging_type].Value = ResourceCulture.GetString("SLOW_CHARGE_MODE");
                        break;
                    default:
                        _list[(int)enumId.charging_type].Value = ResourceCulture.GetString("UNKNOW");
                        break;

                }
            }

            // Voltage uses ValueString2, whereas the other numeric rows use ValueString.
            _list[(int)enumId.charger_voltage].Value = data._charging_vol.ValueString2;
            _list[(int)enumId.charger_current].Value = util.filterI18n(data._charging_current.ValueString);
            _list[(int)enumId.charging_time].Value = data._charging_time_used.ValueString;
            _list[(int)enumId.charging_time_left].Value = data._charging_time_left.ValueString;

            table_content_update();
        }
    }

    public class chargeBaseTempretureUi : ISUIProcess_StructBase
    {
        /// <summary>
        /// Each row holds two display strings: the temperature and the voltage of one charge socket
        /// sensor.
        /// </summary>
        class dataStruct : JsonListableItem
        {
            [JsonProperty("TEMPERATURE_VALUE")]
            public string _temp_value;
            [JsonProperty("VOLTAGE_VALUE")]
            public string _vol_value;
        }
        private readonly chargeBaseTempretureDataManager _temp_data_mgr = null;
        /// <summary>
        /// Starts empty, so if no profile is loaded setup builds zero rows.
        /// </summary>
        List<models.bcu_model.chargeTempMeasure> _charge_temp_measure_list;
        public chargeBaseTempretureUi()
        {
            _temp_data_mgr = new chargeBaseTempretureDataManager();
            _charge_temp_measure_list = new List<models.bcu_model.chargeTempMeasure>();
        }
        public static List<UDSCommandBase> localCmdList()
        {
            return chargeBaseTempretureDataManager.localCmdList;
        }

        public override void setup(System.Windows.Forms.Control parent, ISUIProcess_Base prev)
        {
            models.bcu_model.bcuProfile profile = models.bcu_model.bcuProfileManager.getInstance().getProfile();
            if (profile != null)
                _charge_temp_measure_list = profile.chargePortTempMeasureList.ToList();
            list_setup<dataStruct>(_charge_temp_measure_list.Count);
            table_matrix_setup<dataStruct>(parent);
            table_content_setup();
            table_pos_setup(parent, prev);
        }

        protected override void table_content_setup()
        {
            base.table_content_setup();
            List<string> strList = _charge_temp_measure_list.Select(x => x.name).ToList();
            // Drawing is turned off while the title and row heads change and turned back on
            // afterward, so the header changes are applied together.
            _table.enableDraw(false);
            _table.Text = ResourceCulture.GetString("CHARGE_SOCKET_TEMPERATURE");
            _table.RowHeadHeadText = ResourceCulture.GetString("TEMPERATURE_SENSE_INDEX");
            _table.RowHeadHeadAlignH = System.Drawing.StringAlignment.Center;
            // Row heads are the sensor names, in the same order as the profile list.
            _table.setRowHeadText(strList);
            _table.enableDraw(true);
        }

        public void update(udsCmdList cmdList)
        {
            const string str_dash = "-";
            _temp_data_mgr.update(cmdList);
            chargeBaseTempretureData ptempData = _temp_data_mgr.getChargeBaseData();
            udsTempreture[] tempData = ptempData._charg_base_temp_arr;
            // Every row is reset to the NA strings first. Rows past the end of a data array then
            // show NA rather than values from the previous update.
            foreach (JsonListableItem jitem in _list)
            {
                dataStruct row = jitem as dataStruct;
                row._temp_value = udsTempreture.InstanceNA().ValueString;
                row._vol_value = udsIndVoltage.InstanceNA().ValueString;
            }
            // Loops over the smaller of the data length and the row count. For example, with 3
            // rows and 2 temperatures, row 3 keeps its NA temperature.
            int rowCount = tempData.Length > _list.Count ? _list.Count : tempData.Length;
            for (int i = 0; i < rowCount; i++)
            {
                dataStruct row = _list[i] as dataStruct;
                // Pairs tempData[i] with row i by position only.
                row._temp_value = _charge_temp_measure_list[i].present ? tempData[i].ValueString : str_dash;
                // Only this one raw string is localized for temperatures; voltages below go
                // through filterI18n, which covers more cases.
                if (row._temp_value == "CycloidShed")
                {
                    row._temp_value = ResourceCulture.GetString("CYCLOID_SHEDDING");
                }
            }
            udsIndVoltage[] voData = ptempData._charge_base_vol_arr;
            rowCount = voData.Length > _list.Count ? _list.Count : voData.Length;
            for (int i = 0; i < rowCount; i++)
            {
                dataStruct row = _list[i] as dataStruct;
                row._vol_value = _charge_temp_measure_list[i].present ? util.filterI18n(voData[i].ValueString) : str_dash;
            }
            table_content_update();
        }
    }
    public class elecLockStatusUi : ISUIProcess_EnumBase
    {
        public enum EnumID
        {
            [Description(@"ELECTRONIC_LOCK_DRIVE_STATE")]
            elec_drv_lock_status,
            [Description(@"ELECTRONIC_LOCK_REAL_STATE")]
            elec_lock_status,
        }
        /// <summary>
        /// elecLockStatus values are copied directly into the two rows without any translation.
        /// </summary>
        private readonly elecLockDataManager _data_mgr = null;
        public elecLockStatusUi()
        {
            _data_mgr = new elecLockDataManager();
        }
        public static List<UDSCommandBase> localCmdList()
        {
            return elecLockDataManager.localCmdList;
        }
        public override void setup(System.Windows.Forms.Control parent, ISUIProcess_Base prev)
        {
            list_setup<EnumID>();
            table_setup(parent, 2);
            table_pos_setup(parent, prev);
            _table.Text = ResourceCulture.GetString("ELECTRONIC_LOCK_STATE");
        }

        public void update(udsCmdList cmdList)
        {
            _data_mgr.update(cmdList);
            elecLockStatus currentStaus = _data_mgr.getElecLockStatus();
            _list[(int)EnumID.elec_lock_status].Value = currentStaus.elecLocked;
            _list[(int)EnumID.elec_drv_lock_status].Value = currentStaus.elecLockedDrv;
            table_content_update();
        }
    }

    public class chargeDischargeDiagnosisUi : ISUIProcess_EnumBase
    {
        public enum enumId
        {
            [Description(@"DISCHARGE_SELF_CHECK_ERROR")]
            discharge_self,
            [Description(@"DISCHARGE_DIAGNOSIS_ERROR_FLAG")]
            discharge_mark,
            [Description(@"DISCHARGE_DIAGNOSIS_ERROR_ACTION")]
            discharge_act,
            [Description(@"OTHER_DISCHARGE_ERROR")]
            discharge_undefined,

            [Description(@"CHARGE_SELF_CHECK_ERROR")]
            charge_self,
            [Description(@"CHARGE_DIAGNOSIS_ERROR_FLAG")]
            charge_mark,
            [Description(@"CHARGE_DIAGNOSIS_ERROR_ACTION")]
            charge_act,
            [Description(@"CHARGE_INTERNATIONAL_COMMUNICATION_ERROR")]
            charge_gb,
            [Description(@"OTHER_CHARGE_ERROR")]
            charge_undefined,
        }

        private readonly chargeDischargeDiagnosisDataManager _data_mgr = null;
        /// <summary>
        /// Alarm code texts from the alarm map table singleton, captured once when the object is
        /// constructed.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, string> _alarm_maps;
        /// <summary>
        /// Interprets the GB charge communication code; used only for the charge_gb row.
        /// </summary>
        private readonly models.protocol.ptcChargeDiagnosisGb _cd_gb_map;
        public chargeDischargeDiagnosisUi()
        {
            _data_mgr = new chargeDischargeDiagnosisDataManager();
            // add the alarm dictionary maps infomation
            global::modules.alarm_process.alarmMapTable mapTable = global::modules.alarm_process.alarmMapTable.getInstance();
            _alarm_maps = mapTable.alarmMaps;
            // add the gb alarm interpretation
            models.protocol.protocolParser parser = models.protocol.protocolParser.getInstance();
            _cd_gb_map = parser.getChargeDiagnosisGb();
        }
        public static List<UDSCommandBase> localCmdList()
        {
            return chargeDischargeDiagnosisDataManager.localCmdList;
        }
        public override void setup(System.Windows.Forms.Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>();
            table_setup(parent, 2);
            table_pos_setup(parent, prev);
            _table.Text = ResourceCulture.GetString("CHARGE_AND_DISCHARGE_DIAGNOSIS");
        }
        /// <summary>
        /// Valid data whose low byte is 0xff shows NO_ERROR; anything else shows ToString. The byte
        /// cast compares only the low 8 bits, so 0x01FF also counts as no error.
        /// </summary>
        private string check_0xff(udsByte2NoInv v)
        {
            if (v.isDataOk && (byte)v.value == 0xff) return ResourceCulture.GetString("NO_ERROR"); 
            return v.ToString();
        }
        public void update(udsCmdList cmdList)
        {
            _data_mgr.update(cmdList);
            chargeDischargeDiagnosis data = _data_mgr.data;
            udsByte2NoInv valObj;

            // dataExchange
            valObj = data.dischargeSelf;
            // A valid code whose low byte is a key in the alarm map shows the mapped text;
            // otherwise check_0xff decides. The same rule is applied to the self-check, flag and
            // action rows for both discharge and charge.
            _list[(int)enumId.discharge_self].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.dischargeMark;
            _list[(int)enumId.discharge_mark].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.dischargeAction;
            _list[(int)enumId.discharge_act].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.dischargeUndefined;
            // The "undefined" rows skip the alarm map and only distinguish the 0xff no-error code
            // from the raw value.
            _list[(int)enumId.discharge_undefined].Value = check_0xff(valObj);
            valObj = data.chargeSelf;
            _list[(int)enumId.charge_self].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.chargeMark;
            _list[(int)enumId.charge_mark].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.chargeAction;
            _list[(int)enumId.charge_act].Value = (valObj.isDataOk && _alarm_maps.ContainsKey((byte)valObj.value)) ? _alarm_maps[(byte)valObj.value] : check_0xff(valObj);
            valObj = data.chargeGb;
            // Every valid GB code, 0xff included, goes to the GB map. check_0xff is reached only
            // when the data is not OK, so it then shows ToString.
            _list[(int)enumId.charge_gb].Value = valObj.isDataOk ? _cd_gb_map.getDiagnosisString((byte)valObj.value) : check_0xff(valObj);
            _list[(int)enumId.charge_undefined].Value = check_0xff(data.chargeUndefined);

            table_content_update();
        }
    }
}
