/*
 * Builds write requests that send battery voltage and battery temperature calibration arrays. The
 * DID follows the base's service byte, then the output of each record's toByteArray is
 * concatenated in list order.
 */
using System;
using System.Collections.Generic;

namespace uds_comm
{
    public class UDSDIDSetCalibrationArray_BatteryVoltage : UDSDIDSetCommandBase
    {
        public UDSDIDSetCalibrationArray_BatteryVoltage(UInt16 DID, List<UDSDIDGetCalibrationArray_BatteryVoltage.UnitData> dataList)
        {
            _debug_print_switch = false;
            this.Add(DID);
            List<byte> list = new List<byte>();
            // A null list sends only the DID. An empty list appends an empty array, so that
            // request carries no data either.
            if (dataList != null)
            {
                foreach (UDSDIDGetCalibrationArray_BatteryVoltage.UnitData data in dataList)
                {
                    list.AddRange(data.toByteArray());
                }
                this.Add(list.ToArray());
            }
        }
    }

    public class UDSDIDSetCalibrationArray_BatteryTempreture : UDSDIDSetCommandBase
    {

        public UDSDIDSetCalibrationArray_BatteryTempreture(UInt16 DID, List<UDSDIDGetCalibrationArray_BatteryTempreture.UnitData> dataList)
        {
            _debug_print_switch = false;
            this.Add(DID);
            List<byte> list = new List<byte>();
            if (dataList != null)
            {
                foreach (UDSDIDGetCalibrationArray_BatteryTempreture.UnitData data in dataList)
                {
                    list.AddRange(data.toByteArray());
                }
                this.Add(list.ToArray());
            }
        }
    }
}
