/*
 * Requests data identifier 0x1620 and returns one udsTempreture for each reply byte.
 */
using uds;

namespace uds_comm
{
    public class UDSDIDOnboardTempreture : UDSDIDGetCommandBase
    {
        public UDSDIDOnboardTempreture()
        {
            _debug_print_switch = false;
            Add((ushort)0x1620);
        }


        public udsTempreture[] getTempreture()
        {
            // Null, too short or non-positive replies return an empty array.
            if (_rx_buffer == null ||
                _rx_buffer.Length < (udsTempreture.SizeInBytes) ||
               !isPositiveResponse)
            {
                return new udsTempreture[0];
            }

            var ret = new udsTempreture[_rx_buffer.Length];
            for (int i = 0; i < _rx_buffer.Length; i++)
            {
                ret[i].setValue(_rx_buffer[i]);
            }
            return ret;
        }


    }
}
