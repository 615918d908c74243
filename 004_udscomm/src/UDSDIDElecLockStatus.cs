/*
 * Reads one of two consecutive identifiers, 0x0960 or 0x0961, chosen by EnumID, and reports the
 * value at the start of the reply as a single udsBool.
 */
using System;
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDElecLockStatus : UDSDIDGetCommandBase
    {
        public const int cmd_id_base = 0x0960;
        public enum EnumID : ushort
        {
            cmd_drv = 0,
            cmd_actual = 1,
        }
        public UDSDIDElecLockStatus(EnumID cmd)
        {
            // Any ushort can be cast to EnumID, so undefined values are rejected here.
            if (!Enum.IsDefined(typeof(EnumID), cmd))
            {
                throw new ArgumentOutOfRangeException(); 
            }

            _debug_print_switch = false;
            // cmd_drv maps to 0x0960 and cmd_actual maps to 0x0961.
            Add((ushort)(cmd_id_base + (ushort)cmd));
        }


        public udsBool getStatus()
        {
            // A default udsBool is returned when the reply is not positive.
            var bl = new udsBool();
            if (isPositiveResponse)
            {
                bl.setValue(_rx_buffer, 0, true);
            }
            return bl;
        }





    }


}
