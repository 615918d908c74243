/*
 * Requests data identifier 0x0EA1 and returns its reply payload as an array of udsIndVoltage
 * values. The array is converted on each call from the 16-bit words of the raw buffer.
 */
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDChargeBaseVoltage : UDSDIDGetCommandBase
    {
        public UDSDIDChargeBaseVoltage()
        {
            _debug_print_switch = false;
            Add((ushort)0x0EA1);
        }


        public udsIndVoltage[] getVoltageList()
        {
            // Starts as an empty array, so a missing, too short or non-positive reply yields zero
            // elements instead of null.
            var ret = new udsIndVoltage[0];
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsIndVoltage.SizeInBytes) &&
               isPositiveResponse)
            {
                var voltarray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                ret = new udsIndVoltage[voltarray.Length];
                for(int i = 0; i < ret.Length; i++)
                {
                    ret[i].setValue(voltarray[i]);
                }
           
            }
            return ret;
        }


    }
}
