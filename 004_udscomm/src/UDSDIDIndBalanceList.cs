/*
 * Reads DID 0x0240 with debug prints off; getBalanceList turns each byte of the positive, already
 * trimmed reply into a udsByte in reply order, and any other reply gives an empty array.
 */
namespace uds_comm
{
    // 所有从机单体均衡状态, 依次排列: 每节 u8
    public class UDSDIDIndBalanceList : UDSDIDGetCommandBase
    {
        public UDSDIDIndBalanceList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0240);
        }

        public udsByte[] getBalanceList()
        {
            if (_rx_buffer == null || !isPositiveResponse)
            {
                return new udsByte[0];
            }

            var ret = new udsByte[_rx_buffer.Length];
            for (int i = 0; i < _rx_buffer.Length; i++)
            {
                ret[i] = new udsByte(_rx_buffer[i]);
            }
            return ret;
        }
    }
}
