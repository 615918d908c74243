/*
 * Base of every DID read (0x22): the subclass adds the DID; a positive reply is trimmed to the
 * DID data, so the getters index it from 0.
 */
namespace uds_comm
{
    public class UDSDIDGetCommandBase : UDSCommandBase
    {
        public UDSDIDGetCommandBase()
        {
            Add((byte)0x22);
        }

        internal override void post_process()
        {
            base.post_process();
            if (isPositiveResponse)
            {
                _rx_buffer = get_trimed_rx_buff();
            }
        }
    }
}
