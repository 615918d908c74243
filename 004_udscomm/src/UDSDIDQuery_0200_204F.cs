/*
 * Two commands, for DIDs 0x2803 and 0x2804, that parse their responses the same way: post_process
 * clears the list and then wraps each response byte in a udsByte2NoInv, in buffer order. The list
 * property returns the live list, so it reflects only the most recent post_process.
 */
using System.Collections.Generic;

namespace uds_comm
{
    public class udsDidGetDischargeDiagnosis : UDSDIDGetCommandBase
    {
        private readonly List<udsByte2NoInv> _list = new List<udsByte2NoInv>();

        public udsDidGetDischargeDiagnosis()
        {
            _debug_print_switch = false;
            Add(0x2803);
        }

        internal override void post_process()
        {
            base.post_process();
            // Clearing happens before the response checks, so a missing or negative response
            // leaves the list empty rather than holding the previous result.
            _list.Clear();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            foreach (var item in _rx_buffer)
            {
                _list.Add(new udsByte2NoInv(item));
            }
        }

        public List<udsByte2NoInv> list
        {
            get
            {
                return _list;
            }
        }
    }

    public class udsDidGetChargeDiagnosis : UDSDIDGetCommandBase
    {
        private readonly List<udsByte2NoInv> _list = new List<udsByte2NoInv>();

        public udsDidGetChargeDiagnosis()
        {
            _debug_print_switch = false;
            Add(0x2804);
        }

        internal override void post_process()
        {
            base.post_process();
            _list.Clear();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            foreach (var item in _rx_buffer)
            {
                _list.Add(new udsByte2NoInv(item));
            }
        }

        public List<udsByte2NoInv> list
        {
            get
            {
                return _list;
            }
        }
    }
}
