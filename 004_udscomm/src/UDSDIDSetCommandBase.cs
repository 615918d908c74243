/*
 * Every write request starts with 0x2E, the UDS WriteDataByIdentifier service byte.
 */
namespace uds_comm
{
    public class UDSDIDSetCommandBase : UDSCommandBase
    {
        public UDSDIDSetCommandBase()
        {
            this.Add((byte)0x2e);
        }
    }
}
