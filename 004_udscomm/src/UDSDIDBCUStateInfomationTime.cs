/*
 * Reads two time values from the 0x2801 response: the first udsTime1-sized slot of the received
 * buffer is the date-time and the slot after it is the run time. Each getter decodes _rx_buffer
 * when called, and returns udsTime1.InstanceNA() if there is no buffer, the slot does not fit, or
 * the response is negative.
 */
namespace uds_comm
{
    //2.19	状态信息时间统计
    public class UDSDIDBCUStateInfomationTime : UDSDIDGetCommandBase
    {
        public UDSDIDBCUStateInfomationTime()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x2801);
        }

        public udsTime1 getDateTime()
        {
            if (_rx_buffer == null || _rx_buffer.Length < udsTime1.SizeInBytes || !this.isPositiveResponse)
            {
                return udsTime1.InstanceNA();
            }
            return new udsTime1(byte_array_to_uint32(_rx_buffer, 0, true));
        }

        public udsTime1 getRunTime()
        {
            int start_index = udsTime1.SizeInBytes;
            if (_rx_buffer == null || _rx_buffer.Length < start_index + udsTime1.SizeInBytes || !this.isPositiveResponse)
            {
                return udsTime1.InstanceNA();
            }
            return new udsTime1(byte_array_to_uint32(_rx_buffer, start_index, true));
        }
    }
}
