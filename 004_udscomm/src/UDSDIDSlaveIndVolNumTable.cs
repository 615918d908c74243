/*
 * Six read commands for voltage and temperature numbering and mapping tables. Three use the fixed
 * identifiers 0x0200 to 0x0202. The three temperature ones take an enumDid choosing common, heat
 * or pole, and 0x0203 to 0x0205, 0x0206 to 0x0208 and 0x0209 to 0x020b each form one set of number
 * table, board table and mapping. On a positive response post_process replaces the stored list
 * with a new one built from the whole buffer, as ushort values or raw bytes. copyTo copies the
 * values into the target's existing list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    // 2.28.1 主机侧单体电压采集编号索引表
    public class UDSDIDSlaveIndVolNumTable : UDSDIDGetCommandBase
    {
        /// <summary>
        /// post_process replaces this list rather than clearing it, so a list obtained earlier from
        /// getSlaveIndVolNumTable keeps the old entries. The getter hands out the live list, which
        /// callers can modify.
        /// </summary>
        private List<ushort> _list = new List<ushort>();

        public UDSDIDSlaveIndVolNumTable()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0200);
        }

        public override bool copyTo(UDSCommandBase other)
        {
            // 父类已经有了的信息
            if (!base.copyTo(other))
            {
                return false;
            }

            // The elements are plain ushort values, so AddRange gives the target an independent
            // copy, and the target keeps its own list object.
            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDSlaveIndVolNumTable _other = (UDSDIDSlaveIndVolNumTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // The whole buffer is passed to the shared two-byte decoder; how an odd trailing byte
            // is handled is up to byte_arrary_to_uint16_arrary. A missing buffer or negative
            // response leaves the previous list in place.
            ushort[] list = byte_arrary_to_uint16_arrary(_rx_buffer, 0, _rx_buffer.Length, true);
            _list = list.ToList();
        }

        public List<ushort> getSlaveIndVolNumTable()
        {
            return _list;
        }
    }

    // 2.28.2 主机侧单体采集板电压（温度）编号索引表
    public class UDSDIDSlaveBoardIndVolNumTable : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Holds one entry per received byte, in response order.
        /// </summary>
        private List<byte> _list = new List<byte>();

        public UDSDIDSlaveBoardIndVolNumTable()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0201);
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
                UDSDIDSlaveBoardIndVolNumTable _other = (UDSDIDSlaveBoardIndVolNumTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // GetRange over the full length yields a new list holding every byte; an empty buffer
            // gives an empty list.
            _list = (from x in _rx_buffer select x).ToList().GetRange(0, _rx_buffer.Length);
        }

        public List<byte> getSlaveBoardIndVolNumTable()
        {
            return _list;
        }
    }

    // 2.28.3 主机侧单体电压与实际编号的映射关系
    public class UDSDIDSlaveIndVolMapToRealTable : UDSDIDGetCommandBase
    {
        private List<byte> _list = new List<byte>();

        public UDSDIDSlaveIndVolMapToRealTable()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0202);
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
                UDSDIDSlaveIndVolMapToRealTable _other = (UDSDIDSlaveIndVolMapToRealTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // The same full-buffer copy as the board table: each response byte becomes one entry,
            // with no grouping or decoding.
            _list = (from x in _rx_buffer select x).ToList().GetRange(0, _rx_buffer.Length);
        }

        public List<byte> getSlaveIndVolMapToRealTable()
        {
            return _list;
        }
    }

    // 2.28.4 主机侧单体温度采集编号索引表
    public class UDSDIDSlaveIndTempNumTable : UDSDIDGetCommandBase
    {
        private List<ushort> _list = new List<ushort>();

        /// <summary>
        /// Each member's value is the identifier itself and is cast straight to ushort for Add.
        /// </summary>
        public enum enumDid : ushort
        {
            common = 0x0203,
            heat = 0x0206,
            pole = 0x0209,
        }

        /// <summary>
        /// An undefined value, for example (enumDid)0x0300, falls back to common (0x0203) rather
        /// than throwing.
        /// </summary>
        public UDSDIDSlaveIndTempNumTable(enumDid did)
        {
            this._debug_print_switch = false;

            if (!Enum.IsDefined(typeof(enumDid), did))
            {
                did = enumDid.common;
            }
            this.Add((ushort)did);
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
                UDSDIDSlaveIndTempNumTable _other = (UDSDIDSlaveIndTempNumTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // Decoded like the voltage number table: two bytes per entry, from offset 0 across the
            // entire buffer.
            ushort[] list = byte_arrary_to_uint16_arrary(_rx_buffer, 0, _rx_buffer.Length, true);
            _list = list.ToList();
        }

        public List<ushort> getSlaveIndTempNumTable()
        {
            return _list;
        }
    }

    // 2.28.5 主机侧单体温度采集板编号索引表
    public class UDSDIDSlaveBoardIndTempNumTable : UDSDIDGetCommandBase
    {
        private List<byte> _list = new List<byte>();

        public enum enumDid : ushort
        {
            common = 0x0204,
            heat = 0x0207,
            pole = 0x020a,
        }

        /// <summary>
        /// Falls back to common (0x0204) for an undefined enumDid value.
        /// </summary>
        public UDSDIDSlaveBoardIndTempNumTable(enumDid did)
        {
            this._debug_print_switch = false;

            if (!Enum.IsDefined(typeof(enumDid), did))
            {
                did = enumDid.common;
            }

            this.Add((ushort)did);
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
                UDSDIDSlaveBoardIndTempNumTable _other = (UDSDIDSlaveBoardIndTempNumTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // Every response byte becomes one list entry; a negative response keeps whatever list
            // the previous positive response produced.
            _list = (from x in _rx_buffer select x).ToList().GetRange(0, _rx_buffer.Length);
        }

        public List<byte> getSlaveBoardIndTempNumTable()
        {
            return _list;
        }
    }

    // 2.28.6 主机侧单体温度与实际编号的映射关系
    public class UDSDIDSlaveIndTempMapToRealTable : UDSDIDGetCommandBase
    {
        private List<byte> _list = new List<byte>();

        public enum enumDid : ushort
        {
            common = 0x0205,
            heat = 0x0208,
            pole = 0x020b,
        }

        /// <summary>
        /// Falls back to common (0x0205) when given a value other than common, heat or pole.
        /// </summary>
        public UDSDIDSlaveIndTempMapToRealTable(enumDid did)
        {
            this._debug_print_switch = false;

            if (!Enum.IsDefined(typeof(enumDid), did))
            {
                did = enumDid.common;
            }
            this.Add((ushort)did);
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
                // Clears and refills the target's own list, so the target does not share a list
                // object with this instance.
                UDSDIDSlaveIndTempMapToRealTable _other = (UDSDIDSlaveIndTempMapToRealTable)other;
                _other._list.Clear();
                _other._list.AddRange(_list);
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null)
            {
                return;
            }
            if (!this.isPositiveResponse)
            {
                return;
            }
            // A byte-per-entry copy of the buffer, like the other mapping and board tables.
            _list = (from x in _rx_buffer select x).ToList().GetRange(0, _rx_buffer.Length);
        }

        /// <summary>
        /// Returns the live list. post_process swaps in a new list on each positive response, so
        /// the result reflects only the response current when it was fetched.
        /// </summary>
        public List<byte> getSlaveIndTempMapToRealTable()
        {
            return _list;
        }
    }
}
