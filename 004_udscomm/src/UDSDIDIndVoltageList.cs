/*
 * Reads DID 0x0220 with debug prints off and turns the positive trimmed reply into udsIndVoltage
 * values, one per byte pair.
 */
namespace uds_comm
{
    // 所有从机单体电压, 依次排列: 每节 u16 大端, 1mV/bit
    public class UDSDIDIndVoltageList : UDSDIDGetCommandBase
    {
        public UDSDIDIndVoltageList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0220);
        }

        public udsIndVoltage[] getList()
        {
            if (_rx_buffer == null || !isPositiveResponse)
            {
                return new udsIndVoltage[0];
            }

            // -1 reads to the end; an odd trailing byte is dropped, so 7 bytes give 3 values.
            var volatageArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
            var ret = new udsIndVoltage[volatageArray.Length];
            for (int i = 0; i < volatageArray.Length; i++)
            {
                ret[i] = new udsIndVoltage(volatageArray[i]);
            }
            return ret;
        }
    }
}
