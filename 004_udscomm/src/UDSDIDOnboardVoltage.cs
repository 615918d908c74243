/*
 * Requests data identifier 0x1600, whose payload is a row of voltage words. getVolgate returns all
 * of them as udsIndVoltage values, and getMinus5VVoltage rereads the word at slot _minus_5v_id as
 * a udsIndVoltageSigned.
 */
using uds;


namespace uds_comm
{
    public class UDSDIDOnboardVoltage : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Zero-based word slot of the signed reading. Its byte offset is this value times
        /// udsIndVoltage.SizeInBytes.
        /// </summary>
        const int _minus_5v_id = 5;
        public UDSDIDOnboardVoltage()
        {
            _debug_print_switch = false;
            Add((ushort)0x1600);
        }


        public udsIndVoltage[] getVolgate()
        {
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsIndVoltage.SizeInBytes) &&
               isPositiveResponse)
            {
                var volatageArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                var ret = new udsIndVoltage[volatageArray.Length];
                for (int i = 0; i < volatageArray.Length; i++)
                {
                    ret[i].setValue(volatageArray[i]);
                }
                return ret;
            }
            return new udsIndVoltage[0];
        }

        public udsIndVoltageSigned getMinus5VVoltage()
        {
            // The length check covers the five words before the slot plus the signed word itself.
            // For example, with two-byte words the payload needs at least 5 × 2 + 2 = 12 bytes.
            if (_rx_buffer != null &&
               _rx_buffer.Length >= ((udsIndVoltage.SizeInBytes * _minus_5v_id) + udsIndVoltageSigned.SizeInBytes) &&
               isPositiveResponse)
            {
                var idx = udsIndVoltage.SizeInBytes * _minus_5v_id;
                return new udsIndVoltageSigned(byte_arrary_to_uint16(_rx_buffer, idx, true));
            }
            return udsIndVoltageSigned.InstanceNA();
        }
    }
}
