/*
 * Reads the temperature DID chosen in the constructor, with debug prints off; getList makes one
 * udsTempreture from each byte of the positive trimmed reply and returns an empty array for any
 * other reply.
 */
namespace uds_comm
{
    // 所有从机温度(普通/加热/极柱), 依次排列: 每点 u8, 偏移 -50℃
    public class UDSDIDIndTempretureList : UDSDIDGetCommandBase
    {
        public enum enumDid : ushort
        {
            DID260_Temp = 0x0260,
            DID261_Temp = 0x0261,
            DID262_Temp = 0x0262,
        }

        public UDSDIDIndTempretureList(enumDid did)
        {
            _debug_print_switch = false;
            // Written big-endian, so DID261_Temp goes out as 02 61 after the 22 service byte.
            Add((ushort)did);
        }

        public udsTempreture[] getList()
        {
            if (_rx_buffer == null || !isPositiveResponse)
            {
                return new udsTempreture[0];
            }

            var ret = new udsTempreture[_rx_buffer.Length];
            for (int i = 0; i < _rx_buffer.Length; i++)
            {
                ret[i] = new udsTempreture(_rx_buffer[i]);
            }
            return ret;
        }
    }
}
