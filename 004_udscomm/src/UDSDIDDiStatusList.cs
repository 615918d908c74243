/*
 * Requests data identifier 0x0F10 and maps every reply byte to one udsBool, so the list is as long
 * as the payload.
 */
using uds;

namespace uds_comm
{
    public class UDSDIDDiStatusList : UDSDIDGetCommandBase
    {
        public UDSDIDDiStatusList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0F10);
        }

        public udsBool[] getList()
        {
            // This instance is used only for its udsSize, the minimum payload length accepted;
            // shorter or non-positive replies return an empty array.
            var udsbool = new udsBool();
            if (_rx_buffer != null && _rx_buffer.Length >= udsbool.udsSize && isPositiveResponse)
            {
                var ret = new udsBool[_rx_buffer.Length];
                for (int i = 0; i < _rx_buffer.Length; i++)
                {
                    ret[i] = new udsBool(_rx_buffer, i, true);
                }
                return ret;
            }
            return new udsBool[0];
        }
    }
}
