/*
 * Base of every UDS request: builds the request bytes (multi-byte values big-endian), receives the
 * raw reply from UDSComm, keeps whether it was positive, negative or timed out, and offers the
 * parse helpers the command classes use. copyTo hands a reply on to another command of the same
 * request and lets it parse the reply itself.
 */
using System;
using System.Diagnostics;
using System.Linq;
using uds_comm.interop;

namespace uds_comm
{
    /// <summary>
    /// Subclass constructors fill the request through Add; after a transfer update_rx_buff stores
    /// the reply and sets the flags, and post_process lets the subclass reshape _rx_buffer.
    /// </summary>
    public class UDSCommandBase
    {
        /// <summary>
        /// Fixed at APP_UDS_TX_BUFF_SIZE bytes; an Add beyond it throws IndexOutOfRangeException.
        /// </summary>
        private readonly byte[] _tx_buffer = new byte[UDSWrapper.APP_UDS_TX_BUFF_SIZE];
        /// <summary>
        /// Number of request bytes written so far; TxData, the positive-reply test and trimming all
        /// depend on it.
        /// </summary>
        protected int _tx_buff_size = 0;

        // 原始响应; _rx_buffer 可被子类替换为截取后的数据
        private byte[] _rx_raw = new byte[0];
        protected byte[] _rx_buffer = new byte[0];
        /// <summary>
        /// PDU id of the reply; copyTo passes it on.
        /// </summary>
        internal byte _rxpduid = 0;

        /// <summary>
        /// Subclasses set it to false to silence their instance debug prints.
        /// </summary>
        protected bool _debug_print_switch = true;

        public uint TimeOutMs { get; set; } = 600;

        public bool HeartFailFlag { get; protected set; }

        public bool isPositiveResponse { get; private set; }
        public bool isNegativeResponse { get; private set; }
        public bool isTimeOut { get; private set; }

        public byte[] TxData
        {
            // Returns a new array holding only the written bytes, so callers can compare or keep
            // it without touching the buffer.
            get { return _tx_buffer.Take(_tx_buff_size).ToArray(); }
        }

        #region 组包
        protected void Add(byte data)
        {
            _tx_buffer[_tx_buff_size++] = data;
        }

        protected void Add(UInt16 data)
        {
            // Big-endian: 0x0240 goes out as 0x02, 0x40.
            Add((byte)(data >> 8));
            Add((byte)data);
        }

        protected void Add(UInt32 data)
        {
            // 0x12345678 goes out as 12 34 56 78.
            Add((UInt16)(data >> 16));
            Add((UInt16)data);
        }

        protected void Add(byte[] data)
        {
            Add(data, data.Length);
        }

        protected void Add(byte[] data, int length)
        {
            for (int i = 0; i < length; i++)
            {
                Add(data[i]);
            }
        }
        #endregion

        #region 收包
        internal void update_rx_buff(byte[] buffer, int length)
        {
            // Stores a copy capped at APP_UDS_RX_BUFF_SIZE, so longer data is cut and later
            // changes to the caller's array do not show.
            _rx_raw = buffer.Take(Math.Min(length, UDSWrapper.APP_UDS_RX_BUFF_SIZE)).ToArray();
            // A second copy, so a subclass may replace _rx_buffer while _rx_raw keeps the full
            // reply for copyTo and the debug print.
            _rx_buffer = _rx_raw.ToArray();
            isTimeOut = false;
            // Positive when the first byte echoes the request's first byte plus 0x40, e.g. request
            // 22 02 20 with reply 62 02 20 ...; with an empty request no reply counts as positive.
            isPositiveResponse = _rx_raw.Length > 0 && _tx_buff_size > 0 && _rx_raw[0] == (byte)(_tx_buffer[0] + 0x40);
            isNegativeResponse = _rx_raw.Length > 0 && _rx_raw[0] == 0x7F;
        }

        // 无响应
        internal void update_rx_buff()
        {
            update_rx_buff(new byte[0], 0);
            // Set after the call, because update_rx_buff clears isTimeOut; positive and negative
            // are then both false.
            isTimeOut = true;
        }

        internal virtual void post_process()
        {
        }

        // 正响应: 去掉SID回显及请求中的子功能/DID; 否则返回完整响应
        protected byte[] get_trimed_rx_buff()
        {
            if (!isPositiveResponse)
            {
                return _rx_raw.ToArray();
            }
            // Drops as many bytes as the request had: for request 22 02 20 the reply 62 02 20 0F
            // A0 leaves 0F A0.
            return _rx_raw.Skip(_tx_buff_size).ToArray();
        }

        public virtual bool copyTo(UDSCommandBase other)
        {
            if (other == null)
            {
                return false;
            }

            other._rxpduid = _rxpduid;
            // The reply is judged against other's own request bytes, so both commands need the
            // same service byte for it to count as positive.
            other.update_rx_buff(_rx_raw, _rx_raw.Length);
            // Restores the timeout flag that update_rx_buff just cleared, then other's
            // post_process trims or parses the reply itself.
            other.isTimeOut = isTimeOut;
            other.post_process();
            return true;
        }
        #endregion

        #region 调试打印
        public void debugprint_tx(bool enable)
        {
            // Prints only when the caller asks and the command has not switched its prints off.
            debugprint_tx(TxData, enable && _debug_print_switch);
        }

        public void debugprint_rx(bool enable)
        {
            debugprint_rx(_rx_raw, enable && _debug_print_switch);
        }

        public static void debugprint_tx(byte[] data, bool enable)
        {
            if (enable)
            {
                Trace.WriteLine("UDS TX: " + BitConverter.ToString(data).Replace("-", " "));
            }
        }

        public static void debugprint_rx(byte[] data, bool enable)
        {
            if (enable)
            {
                Trace.WriteLine("UDS RX: " + BitConverter.ToString(data).Replace("-", " "));
            }
        }
        #endregion

        #region 解析工具
        protected static UInt16 byte_arrary_to_uint16(byte[] b, int offset, bool bigEndian)
        {
            return bigEndian ? (UInt16)((b[offset] << 8) | b[offset + 1]) : (UInt16)((b[offset + 1] << 8) | b[offset]);
        }

        protected static UInt32 byte_array_to_uint32(byte[] b, int offset, bool bigEndian)
        {
            // For little-endian the high word sits at offset+2: bytes 78 56 34 12 give 0x1234 and
            // 0x5678, so 0x12345678.
            UInt32 hi = byte_arrary_to_uint16(b, offset + (bigEndian ? 0 : 2), bigEndian);
            UInt32 lo = byte_arrary_to_uint16(b, offset + (bigEndian ? 2 : 0), bigEndian);
            return (hi << 16) | lo;
        }

        // lengthBytes 为 -1 时取到末尾; 超出部分忽略
        protected static UInt16[] byte_arrary_to_uint16_arrary(byte[] b, int offset, int lengthBytes, bool bigEndian)
        {
            int len = b.Length - offset;
            if (lengthBytes >= 0 && lengthBytes < len)
            {
                len = lengthBytes;
            }
            // An odd trailing byte is dropped and an offset past the end gives an empty array: 5
            // bytes from offset 0 give 2 values.
            var ret = new UInt16[Math.Max(len, 0) / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = byte_arrary_to_uint16(b, offset + i * 2, bigEndian);
            }
            return ret;
        }

        // 8位, 低位在前
        protected static byte[] byte_to_bit_array(byte b)
        {
            var ret = new byte[8];
            for (int i = 0; i < ret.Length; i++)
            {
                // Bit i goes to index i: 0x05 gives 1, 0, 1, 0, 0, 0, 0, 0.
                ret[i] = (byte)((b >> i) & 1);
            }
            return ret;
        }
        #endregion
    }
}
