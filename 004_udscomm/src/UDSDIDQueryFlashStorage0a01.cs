/*
 * Two commands for external flash information. UDSDIDGetExternFlashSortRange requests 0x1301 and
 * reads two 32-bit values at offsets 0 and 4 as a minimum and a maximum section id.
 * UDSDIDGetExternFlashException requests 0x1305 and reads bytes 0 and 1 as two status bytes. Each
 * value stays N/A until post_process handles a positive response that is long enough, and
 * read-only properties expose the results.
 */
using System;

namespace uds_comm
{
    public class UDSDIDGetExternFlashSortRange : UDSDIDGetCommandBase
    {
        public UDSDIDGetExternFlashSortRange()
        {
            _debug_print_switch = false;
            Add(0x1301);
        }

        private udsUInt32NoInvValue _section_id_min = udsUInt32NoInvValue.InstanceNA();
        private udsUInt32NoInvValue _section_id_max = udsUInt32NoInvValue.InstanceNA();
        internal override void post_process()
        {
            base.post_process();

            // At least eight bytes are needed, enough for both 32-bit values; shorter buffers
            // leave both ids N/A.
            if (_rx_buffer == null
                 || _rx_buffer.Length < (4 + 4))
            {
                return;
            }

            if (!isPositiveResponse)
            {
                return;
            }

            UInt32 idmin = byte_array_to_uint32(_rx_buffer, 0, true);
            _section_id_min = new udsUInt32NoInvValue(idmin);

            UInt32 idmax = byte_array_to_uint32(_rx_buffer, 4, true);
            _section_id_max = new udsUInt32NoInvValue(idmax);
        }

        public udsUInt32NoInvValue SectionIDMin
        {
            get
            {
                return _section_id_min;
            }
        }

        public udsUInt32NoInvValue SectionIDMax
        {
            get
            {
                return _section_id_max;
            }
        }
    }

    public class UDSDIDGetExternFlashException : UDSDIDGetCommandBase
    {
        public UDSDIDGetExternFlashException()
        {
            _debug_print_switch = false;
            Add(0x1305);
        }

        udsByte _comm_stt = udsByte.InstanceNA();
        udsByte _storage_stt = udsByte.InstanceNA();

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }

            if (!isPositiveResponse)
            {
                return;
            }

            if (_rx_buffer.Length < 2)
            {
                return;
            }

            // Both bytes are replaced together and only when two bytes are present, so the two
            // statuses always come from the same response.
            _comm_stt = new udsByte(_rx_buffer[0]);
            _storage_stt = new udsByte(_rx_buffer[1]);
        }

        public udsByte commStatus
        {
            get
            {
                return _comm_stt;
            }
        }

        public udsByte storageStatus
        {
            get
            {
                return _storage_stt;
            }
        }
    }
}
