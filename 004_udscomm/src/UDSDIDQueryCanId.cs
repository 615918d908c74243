/*
 * Two CAN ID read commands. 0x3003 has a getter that returns the first response byte, or 0xff when
 * there is none; 0x3004 adds no getter and exposes only inherited members.
 */
namespace uds_comm
{
    // 2.26.1 读取BCU的canid
    public class UDSDIDQueryCanId : uds_comm.UDSDIDGetCommandBase
    {
        public UDSDIDQueryCanId()
        {
            this.Add((ushort)0x3003);
        }

        public byte getCanId()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return 0xff;
            }
            return (byte)(_rx_buffer[0]);
        }
    }

    // 2.26.2 新的读取canid DID
    public class UDSDIDQueryCanIdV2 : uds_comm.UDSDIDGetCommandBase
    {
        public UDSDIDQueryCanIdV2()
        {
            this.Add((ushort)0x3004);
        }
    }
}
