/*
 * Requests data identifier 0x0488 and returns exactly BalanceIndNum udsByte entries, one for each
 * leading reply byte. A byte of 0xFF, or a byte the reply does not reach, leaves that slot at N/A.
 */
using System;
using System.Linq;
using uds;
using System.Ex.Utils;
namespace uds_comm
{
    public class UDSDIDSlaveIndBalanceStatus : UDSDIDGetCommandBase 
    {
        static readonly byte _inv_id = 0xFF;
        public static readonly int BalanceIndNum = 10;
        public static readonly int BalanceIndNumPerPort = 2;

        public UDSDIDSlaveIndBalanceStatus()
        {
            _debug_print_switch = false;
            Add((UInt16)0x0488);
        }

        public udsByte[] getIndBalanceIDList()
        {
            // Prefilled with N/A, so the result always has BalanceIndNum entries whatever the
            // reply length.
            udsByte[] ret = Enumerable.ToArray(Enumerable.Repeat(udsByte.InstanceNA(), BalanceIndNum));
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !isPositiveResponse)
            {
                return ret;
            }

            // Bytes beyond the tenth are ignored. For example, a reply of 01 FF 03 04 passes bytes
            // to setValue for slots 0, 2 and 3 only.
            for(int i = 0; i < _rx_buffer.Length && i < ret.Length; i++)
            {
                if (_rx_buffer[i] == _inv_id) continue;
                ret[i].setValue(_rx_buffer[i]);
            }
            return ret; 
        }




    }
}
