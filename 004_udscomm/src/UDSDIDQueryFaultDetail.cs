/*
 * Two commands that keep their response as a list. UDSDIDGetAlarm_Simple requests a caller-given
 * DID and stores each response byte as a udsByte. UDSDIDGetAlarmList requests 0x2850, reads a
 * leading 16-bit value into _alarm_list_len and collects the bytes after it in pairs. Both fill
 * their list in post_process only for positive responses. Both override copyTo to clear a
 * same-typed target's list and refill it with copies of their own items.
 */
using System;
using System.Collections.Generic;

namespace uds_comm
{
    public class UDSDIDGetAlarm_Simple : UDSDIDGetCommandBase
    {
        public UDSDIDGetAlarm_Simple(UInt16 did)
        {
            _debug_print_switch = false;
            Add(did);
        }

        protected readonly List<udsByte> _list = new List<udsByte>();

        /// <summary>
        /// The target's list is cleared before refilling, so it ends up with exactly this command's
        /// items rather than a merge.
        /// </summary>
        public override bool copyTo(UDSCommandBase other)
        {
            bool b = base.copyTo(other);
            if (!b)
            {
                return b;
            }

            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDGetAlarm_Simple tmpOther = (UDSDIDGetAlarm_Simple)other;

                tmpOther._list.Clear();

                foreach (var item in _list)
                {
                    var valCopy = ObjectExtensions.Copy<udsByte>(item);
                    tmpOther._list.Add(valCopy);
                }
            }

            return b;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            // Entries are appended without clearing first, so items from an earlier response on
            // the same instance stay ahead of the new ones.
            foreach (var item in _rx_buffer)
            {
                _list.Add(new udsByte(item));
            }
        }

        public virtual List<udsByte> getList()
        {
            return _list;
        }
    }

    public class UDSDIDGetAlarmList : UDSDIDGetCommandBase
    {
        protected uint _alarm_list_len = 0;
        protected readonly List<System.Collections.Generic.KeyValuePair<int, int>> _list = new List<KeyValuePair<int, int>>();

        public UDSDIDGetAlarmList()
        {
            _debug_print_switch = false;
            Add(0x2850);
        }

        public override bool copyTo(UDSCommandBase other)
        {
            bool b = base.copyTo(other);
            if (!b)
            {
                return b;
            }

            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDGetAlarmList tmpOther = (UDSDIDGetAlarmList)other;

                tmpOther._list.Clear();

                foreach (var item in _list)
                {
                    var valCopy = new KeyValuePair<int, int>(item.Key, item.Value);
                    tmpOther._list.Add(valCopy);
                }
            }

            return b;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            int start_pos = 0;

            if ((start_pos + 2) > _rx_buffer.Length)
            {
                return;
            }

            // _alarm_list_len is stored but does not limit the loop below; the number of pairs
            // comes from the buffer length alone.
            _alarm_list_len = byte_arrary_to_uint16(_rx_buffer, start_pos, (bool)true);
            start_pos += 2;

            // Example: a 7-byte buffer yields the count from bytes 0–1 and the pairs (2,3) and
            // (4,5), and the odd byte 6 is dropped by the length check.
            for (int idx = start_pos; idx < _rx_buffer.Length; idx += 2)
            {
                if ((idx + 2) > _rx_buffer.Length)
                {
                    break;
                }

                _list.Add(new KeyValuePair<int, int>(_rx_buffer[idx], _rx_buffer[idx + 1]));
            }
        }

        public virtual List<KeyValuePair<int, int>> getList()
        {
            return _list;
        }
    }
}
