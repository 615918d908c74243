/*
 * Builds a write request for a gain-error array. It appends the DID, then the bytes of each
 * udsGainError in list order, serialised with the true flag.
 */
using System;
using System.Collections.Generic;

namespace uds_comm
{
    public class UDSDIDSetCalibrationArray_GainError : UDSDIDSetCommandBase
    {
        public UDSDIDSetCalibrationArray_GainError(UInt16 did, List<udsGainError> dataList)
        {
            _debug_print_switch = false;
            this.Add(did);
            List<byte> list = new List<byte>();
            // A null list returns early, leaving only the DID in the request.
            if (dataList == null)
                return;

            foreach (udsGainError data in dataList)
            {
                list.AddRange(data.toByteArray(true));
            }
            this.Add(list.ToArray());
        }
    }
}
