/*
 * Requests identifier 0x3010 and decodes a positive response into a DataStruct holding the mode
 * byte, slave count, and charge and discharge efficiencies. post_process fills the fields in order
 * from offset 0. getData hands out that same DataStruct, so a reference the caller already holds
 * shows the fields of responses processed later. copyTo gives the target its own copy of the
 * struct.
 */
using Newtonsoft.Json;

namespace uds_comm
{
    // 2.24基本信息
    public class UDSDIDGetBcuBasicInfo : UDSDIDGetCommandBase
    {
        // 2.24 基本信息存储结构体
        public class DataStruct
        {
            /// <summary>
            /// Every field starts as an NA instance and keeps that value until a response long
            /// enough to reach it has been processed.
            /// </summary>
            public udsByte _mode = udsByte.InstanceNA();
            public udsByte _slave_num = udsByte.InstanceNA();
            public udsEfficiency _charge_efficiency = udsEfficiency.InstanceNA();
            public udsEfficiency _discharge_efficiency = udsEfficiency.InstanceNA();
        }

        // 2.24-0 Bcu通讯模式
        public enum BcuCommMode : byte
        {
            master_slave,
            all_in_one,

            unknown = 0xff,
        }

        protected DataStruct _data = new DataStruct();

        public UDSDIDGetBcuBasicInfo()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x3010);
        }

        public override bool copyTo(UDSCommandBase other)
        {
            // 父类已经有了的信息
            if (!base.copyTo(other))
            {
                return false;
            }

            // When other is of a different type, only the base-class data is copied, yet the
            // method still returns true.
            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDGetBcuBasicInfo _other = (UDSDIDGetBcuBasicInfo)other;
                _other._data = _data.Copy();    // 必须深拷贝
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

            // Each field is set only if the whole field fits in the buffer. A buffer that ends
            // after the slave count updates mode and slave count and leaves both efficiencies at
            // their earlier values.
            int start_index = 0;
            if (_rx_buffer.Length >= start_index + udsByte.SizeInBytes)
            {
                _data._mode = new udsByte(_rx_buffer[start_index]);
            }

            start_index += udsByte.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsByte.SizeInBytes)
            {
                _data._slave_num = new udsByte(_rx_buffer[start_index]);
            }

            start_index += udsByte.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsEfficiency.SizeInBytes)
            {
                _data._charge_efficiency = new udsEfficiency(byte_arrary_to_uint16(_rx_buffer, start_index, true));
            }

            start_index += udsEfficiency.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsEfficiency.SizeInBytes)
            {
                _data._discharge_efficiency = new udsEfficiency(byte_arrary_to_uint16(_rx_buffer, start_index, true));
            }
        }

        public DataStruct getData()
        {
            return _data;
        }
    }
}
