/*
 * Reads peak-temperature data for either the high (0x2830) or the low (0x2838) side, chosen once
 * in the constructor. A positive response is a run of fixed-size groups, each a temperature byte
 * followed by a udsIndIndex value. post_process splits these into two parallel lists in which
 * entry i of each comes from group i. The getters give the group count and bounds-checked access
 * by position. copyTo copies both lists element by element into the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    public class UDSDIDQueryIndTempreturePeak : UDSDIDGetCommandBase
    {
        public enum EnumID
        {
            high = 0,
            low = 1,
        }
        private List<udsTempreture> _list_tmp = new List<udsTempreture>();
        private List<udsIndIndex> _list_indid = new List<udsIndIndex>();

        /// <summary>
        /// A value other than high or low, such as (EnumID)5, throws ArgumentOutOfRangeException
        /// before any identifier is added.
        /// </summary>
        public UDSDIDQueryIndTempreturePeak(UDSDIDQueryIndTempreturePeak.EnumID id)
        {
            if (!Enum.IsDefined(typeof(EnumID), id))
            {
                throw new ArgumentOutOfRangeException();
            }

            _debug_print_switch = false;
            if (id == EnumID.high)
            {
                this.Add((ushort)0x2830);
            }
            else
            {
                this.Add((ushort)0x2838);
            }
        }

        public override bool copyTo(UDSCommandBase other)
        {
            // 父类已经有了的信息
            if (!base.copyTo(other))
            {
                return false;
            }

            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDQueryIndTempreturePeak _other = (UDSDIDQueryIndTempreturePeak)other;
                // The target's lists are cleared first, so it ends up with exactly this instance's
                // entries, each a separate Copy.
                _other._list_indid.Clear();
                _other._list_tmp.Clear();

                foreach (udsIndIndex o in _list_indid)
                {
                    udsIndIndex tmp = o.Copy();
                    _other._list_indid.Add(tmp);
                }
                foreach (udsTempreture o in _list_tmp)
                {
                    udsTempreture tmp = o.Copy(); 
                    _other._list_tmp.Add(tmp);
                }
            }
            return true;
        }

        internal override void post_process()
        {
            // 获取原始信息 _rx_buffer;并将其处理成struct的信息
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            if (_list_tmp == null)
            {
                _list_tmp = new List<udsTempreture>();
            }
            if (_list_indid == null)
            {
                _list_indid = new List<udsIndIndex>();
            }

            // The lists are cleared on each positive response; a missing or negative response
            // returns earlier and keeps the previous groups.
            _list_indid.Clear();
            _list_tmp.Clear();
            int t_lenth = udsTempreture.SizeInBytes + udsIndIndex.SizeInBytes;
            // Integer division drops any incomplete trailing group. With a group length of 3, a
            // 7-byte buffer yields 2 groups at offsets 0 and 3, and the last byte is ignored.
            int groups = _rx_buffer.Length / t_lenth;
            for (int id = 0; id < groups; id++)
            {
                _list_tmp.Add(new udsTempreture(_rx_buffer[t_lenth * id]));
                ushort index = byte_arrary_to_uint16(_rx_buffer, t_lenth * id + udsTempreture.SizeInBytes, true);
                _list_indid.Add(new udsIndIndex(index));
            }
        }

        public int getLengthOfGroup()
        {
            if (_list_tmp != null)
            {
                return _list_tmp.Count;
            }
            return 0;
        }

        /// <summary>
        /// An ID outside 0 to count-1, negatives included, returns an NA temperature instead of
        /// throwing.
        /// </summary>
        public udsTempreture getTempreture(int ID)
        {
            if (_list_tmp != null)
            {
                if (ID >= 0 && ID < _list_tmp.Count)
                {
                    return _list_tmp[ID];
                }

            }
            return udsTempreture.InstanceNA();
        }
        public udsIndIndex getIndex(int ID)
        {
            if (_list_indid != null)
            {
                if (ID >= 0 && ID < _list_indid.Count)
                {
                    return _list_indid[ID];
                }

            }
            return udsIndIndex.InstanceNA();
        }
    }
}
