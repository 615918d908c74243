/*
 * Builds a write request for a total-voltage calibration array from records of the matching read
 * command. The records are concatenated in list order after the DID.
 */
using System;
using System.Collections.Generic;

namespace uds_comm
{
    public class UDSDIDSetCalibrationArray_TotalVoltage : UDSDIDSetCommandBase
    {
        public UDSDIDSetCalibrationArray_TotalVoltage(UInt16 did,List<UDSDIDGetCalibrationArray_TotalVoltage.UnitData> dataList)
        {
            _debug_print_switch = false;
            this.Add(did);
            List<byte> list = new List<byte>();
            // A null list leaves a request that holds only the DID.
            if (dataList == null)
                return;


            foreach (UDSDIDGetCalibrationArray_TotalVoltage.UnitData data in dataList)
            {
                list.AddRange(data.toByteArray());
            }
            this.Add(list.ToArray());         
        }
    }
}
