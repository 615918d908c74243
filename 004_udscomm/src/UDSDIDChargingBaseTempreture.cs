/*
 * Requests data identifier 0x0EA0 and returns one udsTempreture for each reply byte.
 */
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDChargingBaseTempreture : UDSDIDGetCommandBase
    {
        public UDSDIDChargingBaseTempreture()
        {
            _debug_print_switch = false;
            Add((ushort)0x0EA0);
        }


        public udsTempreture[] getTempretureList()
        {
            var ret = new udsTempreture[0];
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsTempreture.SizeInBytes) &&
               isPositiveResponse)
            {
                // The array has one element for each payload byte, so byte i of the reply feeds
                // element i through setValue.
                ret = new udsTempreture[_rx_buffer.Length];
                for(int i = 0; i < ret.Length; i++)
                {
                    ret[i].setValue(_rx_buffer[i]);
                }
            }
            return ret;
        }


    }
}
