/*
 * Reads the status of one of two Hall channels, using the enum value itself as the identifier,
 * 0x0E70 or 0x0E71. It decodes four consecutive fields: current, inspect voltage, filter-range
 * current and zero-calibration current. post_process parses each reply into cached fields and sets
 * a field only if the payload reaches it. The getters return those fields, and copyTo transfers
 * them to another object of this exact type. A field keeps its N/A start value, or its last
 * decoded value, when a reply is absent or too short.
 */
using System;
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDHallCurrentStatus : UDSDIDGetCommandBase
    {
        /// <summary>
        /// The members hold the identifiers themselves, so the constructor adds the cast value
        /// directly with no base offset.
        /// </summary>
        public enum EnumHallID : ushort
        {
            Hall1 = 0x0E70, 
            Hall2 = 0x0E71, 

        }

        udsCurrent_100mA _current = udsCurrent_100mA.InstanceNA();
        udsIndVoltage _inspect_voltage = udsIndVoltage.InstanceNA();
        udsCurrent_100mA _current_filter_range = udsCurrent_100mA.InstanceNA();
        udsCurrent_100mA _current_zero_calibrate = udsCurrent_100mA.InstanceNA();

        public UDSDIDHallCurrentStatus(EnumHallID hallID)
        {
            // Rejects values cast from numbers that match neither member.
            if (!Enum.IsDefined(typeof(EnumHallID), hallID))
            {
                throw new ArgumentOutOfRangeException();
            }
            _debug_print_switch = false;
            Add((ushort)hallID);

        }

        public override bool copyTo(UDSCommandBase other)
        {
            if (!base.copyTo(other)) return false;
            if (other != null && other.GetType() == GetType())
            {
                var o_other = (UDSDIDHallCurrentStatus)other;
                o_other._current = _current;
                o_other._inspect_voltage = _inspect_voltage;
                o_other._current_filter_range = _current_filter_range;
                o_other._current_zero_calibrate = _current_zero_calibrate;
            }
            return true;
        }
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null) return;
            // Decoding stops on a negative response; otherwise it goes on to the offset walk
            // below.
            if (isNegativeResponse) return;

            // _data_idx advances by each field's size even when that field was skipped, which
            // keeps later offsets fixed. For example, a payload holding only the first two fields
            // updates _current and _inspect_voltage, and the last two fields keep their earlier
            // values.
            int _data_idx = 0;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _current = new udsCurrent_100mA(current);
            }

            _data_idx += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsIndVoltage.SizeInBytes))
            {
                UInt16 voltage = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _inspect_voltage = new udsIndVoltage(voltage);
            }

            _data_idx += udsIndVoltage.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current_fr = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _current_filter_range = new udsCurrent_100mA(current_fr);
            }

            // The zero-calibration current is the fourth and last field, after the filter-range
            // current.
            _data_idx += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current_zc = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _current_zero_calibrate = new udsCurrent_100mA(current_zc);
            }


        }

        public udsCurrent_100mA getCurrent()
        {
            return _current;
        }

        public udsIndVoltage getInspectVoltage()
        {
            return _inspect_voltage;
        }

        public udsCurrent_100mA getFilterRangeCurrent()
        {
            return _current_filter_range;
        }

        public udsCurrent_100mA getZeroCalibrateCurrent()
        {
            return _current_zero_calibrate;
        }



    }
}
