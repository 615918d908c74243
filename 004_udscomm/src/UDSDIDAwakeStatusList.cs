/*
 * Reads data identifier 0x0F50 and exposes the bits of the first reply byte as up to six udsBool
 * flags, one for each bit position.
 */
using System.Linq;
using uds;

namespace uds_comm
{
    public class UDSDIDAwakeStatusList : UDSDIDGetCommandBase
    {
        const int AwakeSignalNum = 6;
        /// <summary>
        /// Shared fallback of six default udsBool values. It is returned when the buffer is missing
        /// or empty, the reply is not positive, or the first byte is 0xFF.
        /// </summary>
        static readonly udsBool[] _inv_arr = Enumerable.ToArray(Enumerable.Repeat(new udsBool(), AwakeSignalNum));

        public UDSDIDAwakeStatusList() : base()
        {

            Add((ushort)0x0F50);

        }

        public udsBool[] getList()
        {
            if (_rx_buffer == null || _rx_buffer.Length < 1) return _inv_arr;
            if (_rx_buffer[0] == (byte)0xFF || !isPositiveResponse) return _inv_arr;
            var ret_bits = byte_to_bit_array(_rx_buffer[0]);
            var retArray = new udsBool[AwakeSignalNum];
            // The loop stops at whichever is shorter, the six slots or the bit array from
            // byte_to_bit_array.
            for (int i = 0; (i < retArray.Length) && (i < ret_bits.Length); i++)
            {
                retArray[i] = new udsBool(ret_bits, i, true);
            }
            return retArray;
        }

    }

}
