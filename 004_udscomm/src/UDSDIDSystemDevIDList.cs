/*
 * Reads DID 0xA510 with debug prints off and splits the positive trimmed reply into the leading
 * BCU model id and the BMU model ids after it.
 */
using System.Collections.Generic;

namespace uds_comm
{
    // 系统设备型号ID: BCU型号 u16 大端, 之后每个BMU型号 u16 大端
    public class UDSDIDSystemDevIDList : UDSDIDGetCommandBase
    {
        public UDSDIDSystemDevIDList()
        {
            _debug_print_switch = false;
            Add((ushort)0xA510);
        }

        public int getBCUModelID()
        {
            if (_rx_buffer == null || _rx_buffer.Length < 2 || !isPositiveResponse)
            {
                // -1 marks a negative or timed-out reply, or one shorter than two bytes.
                return -1;
            }
            return byte_arrary_to_uint16(_rx_buffer, 0, true);
        }

        public List<int> getBMUModelIDList()
        {
            var ret = new List<int>();
            if (_rx_buffer == null || _rx_buffer.Length < 2 || !isPositiveResponse)
            {
                return ret;
            }

            // Starts at offset 2, past the BCU id, so a 2-byte reply yields an empty list.
            foreach (var id in byte_arrary_to_uint16_arrary(_rx_buffer, 2, -1, true))
            {
                ret.Add(id);
            }
            return ret;
        }
    }
}
