/*
 * Reads voltage peak data for the high (0x2820) or low (0x2828) side, fixed at construction. A
 * positive response is split into equal groups of a voltage followed by an index, each decoded
 * with byte_arrary_to_uint16. These go into two parallel lists whose entry i comes from group i.
 * The getters expose the count and the value at each position, and copyTo copies both lists into
 * another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    // 2.21 高付电压某时刻前峰值和单体序号
    public class UDSDIDQueryIndVoltagePeak_Array : UDSDIDGetCommandBase
    {
        public enum EnumID
        {
            high = 0,
            low = 1,
        }
        private List<udsIndVoltage> _list_vol = new List<udsIndVoltage>();
        private List<udsIndIndex> _list_indid = new List<udsIndIndex>();

        /// <summary>
        /// Undefined values throw ArgumentOutOfRangeException; low is the only other accepted value
        /// and maps to 0x2828.
        /// </summary>
        public UDSDIDQueryIndVoltagePeak_Array(UDSDIDQueryIndVoltagePeak_Array.EnumID id)
        {
            if (!Enum.IsDefined(typeof(EnumID), id))
            {
                throw new ArgumentOutOfRangeException();
            }

            _debug_print_switch = false;
            if (id == EnumID.high)
            {
                this.Add((ushort)0x2820);
            }
            else
            {
                this.Add((ushort)0x2828);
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
                UDSDIDQueryIndVoltagePeak_Array _other = (UDSDIDQueryIndVoltagePeak_Array)other;
                // Clearing before adding keeps the target's lists the same length as this
                // instance's, holding copied elements rather than shared ones.
                _other._list_indid.Clear();
                _other._list_vol.Clear();

                foreach (udsIndIndex o in _list_indid)
                {
                    udsIndIndex tmp = o.Copy();
                    _other._list_indid.Add(tmp);
                }
                foreach (udsIndVoltage o in _list_vol)
                {
                    udsIndVoltage tmp = o.Copy();
                    _other._list_vol.Add(tmp);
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
            // Ensures both lists exist before they are cleared and refilled.
            if (_list_vol == null)
            {
                _list_vol = new List<udsIndVoltage>();
            }
            if (_list_indid == null)
            {
                _list_indid = new List<udsIndIndex>();
            }

            _list_indid.Clear();
            _list_vol.Clear();
            // The group length is the sum of both type sizes. With a group length of 4 and a
            // voltage size of 2, a 10-byte buffer yields groups at offsets 0 and 4, indices are
            // read at 2 and 6, and the final 2 bytes are dropped.
            int t_lenth = udsIndVoltage.SizeInBytes + udsIndIndex.SizeInBytes;
            int groups = _rx_buffer.Length / t_lenth;
            for (int id = 0; id < groups; id++)
            {
                ushort vol = byte_arrary_to_uint16(_rx_buffer, t_lenth * id, true);
                _list_vol.Add(new udsIndVoltage(vol));
                ushort index = byte_arrary_to_uint16(_rx_buffer, t_lenth * id + udsIndVoltage.SizeInBytes, true);
                _list_indid.Add(new udsIndIndex(index));
            }
        }

        /// <summary>
        /// The count comes from the voltage list; both lists are filled together, so it matches the
        /// index list after post_process.
        /// </summary>
        public int getLengthOfGroup()
        {
            if (_list_vol != null)
            {
                return _list_vol.Count;
            }
            return 0;
        }

        /// <summary>
        /// Out-of-range IDs, negative ones included, return udsIndVoltage.InstanceNA() rather than
        /// throwing; getIndex follows the same rule.
        /// </summary>
        public udsIndVoltage getVoltage(int ID)
        {
            if (_list_vol != null)
            {
                if (ID >= 0 && ID < _list_vol.Count)
                {
                    return _list_vol[ID];
                }

            }
            return udsIndVoltage.InstanceNA();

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
