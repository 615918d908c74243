/*
 * Requests data identifier 0x0100 and decodes its reply into a fixed sequence of battery ratings
 * held in one struct. post_process walks the payload with a running offset and fills each field
 * only when enough bytes remain, so a short reply stops partway through the record. The decoded
 * record is cached in _data. getBatteryBasicInfoData returns it, and copyTo carries it over when
 * the target is exactly this class.
 */
using System;
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDBatteryBasicInfomation :UDSDIDGetCommandBase
    {
        /// <summary>
        /// Value record for one reply, in payload order. Its fields start as N/A through na_value
        /// and are overwritten only as far as a payload reaches.
        /// </summary>
        public struct UDSBatteryBasicInfoDataStruct
        {
            public udsByte2NoInv _type;
            public udsCapacity1 _capacity;
            public udsCurrent_100mA _rated_current;
            public udsVoltage2 _rated_voltage;
            public udsCurrent_100mA _rated_fast_current;
            public udsCurrent_100mA _rated_slow_current;
            public udsUInt16 _serial_num;
            public udsUInt16 _parallel_num;
            public udsUInt16 _tempreture_num;
            public udsSOCSOH _init_soc;
            public udsSOCSOH _init_soh;

            /// <summary>
            /// Builds a record in which every field holds its type's InstanceNA value, except
            /// _type, which uses its parameterless constructor. This is the state before any reply
            /// has been decoded.
            /// </summary>
            public static UDSBatteryBasicInfoDataStruct na_value()
            {
                UDSBatteryBasicInfoDataStruct data = new UDSBatteryBasicInfoDataStruct();
                data._type = new udsByte2NoInv();
                data._capacity = udsCapacity1.InstanceNA();
                data._rated_current = udsCurrent_100mA.InstanceNA();
                data._rated_voltage = udsVoltage2.InstanceNA();
                data._rated_fast_current = udsCurrent_100mA.InstanceNA();
                data._rated_slow_current = udsCurrent_100mA.InstanceNA();
                data._serial_num = udsUInt16.InstanceNA();
                data._parallel_num = udsUInt16.InstanceNA();
                data._tempreture_num = udsUInt16.InstanceNA();
                data._init_soc = udsSOCSOH.InstanceNA();
                data._init_soh = udsSOCSOH.InstanceNA();
                return data;
            }
        }

        /// <summary>
        /// Cached decode result. It starts as N/A, and post_process updates it field by field
        /// without resetting it first, so a field a later short reply doesn't reach keeps its
        /// earlier value.
        /// </summary>
        UDSBatteryBasicInfoDataStruct _data = UDSBatteryBasicInfoDataStruct.na_value();

        public UDSDIDBatteryBasicInfomation()
        {
            _debug_print_switch = false;
            Add((ushort)0x0100);

        }

        /// <summary>
        /// Returns false without copying when the base copy fails. Otherwise it copies _data only
        /// when other's runtime type is exactly this class; any other target receives just the base
        /// state and the method still returns true.
        /// </summary>
        public override bool copyTo(UDSCommandBase other)
        {
            if (!base.copyTo(other)) return false;
            if (other != null && other.GetType() == GetType())
            {
                var o_other = (UDSDIDBatteryBasicInfomation)other;
                o_other._data = _data;
            }
            return true;
        }
        /// <summary>
        /// Nothing is decoded for a null buffer or a reply that is not positive, and _data then
        /// stays as it was. After that, each step checks that the field fits at the current offset
        /// before reading it.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null) return;
            if (!isPositiveResponse) return;
            int _data_idx = 0;
            if (_rx_buffer.Length >= _data_idx + udsByte.SizeInBytes)
            {
                // The byte at offset 0 becomes _type. The guard checks the length against
                // udsByte.SizeInBytes, not udsByte2NoInv's size.
                _data._type = new udsByte2NoInv(_rx_buffer[0]); 
            }

            // The offset advances by the size the stored _type reports, even when the guard above
            // skipped the assignment. Every later field therefore keeps a fixed position.
            _data_idx += _data._type.udsSize;
            if (_rx_buffer.Length >= (_data_idx + udsCapacity1.SizeInBytes))
            {
                // Each 16-bit field from here on is read with the same conversion call at the
                // running offset, with the same trailing true argument.
                UInt16 capacity = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._capacity = new udsCapacity1(capacity);
            }

            _data_idx += udsCapacity1.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._rated_current = new udsCurrent_100mA(current);
            }

            _data_idx += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsVoltage2.SizeInBytes))
            {
                UInt16 voltage = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._rated_voltage = new udsVoltage2(voltage);
            }

            // For example, a payload that ends right after the rated voltage fills _type through
            // _rated_voltage. The fast and slow currents, the three counts and SOC/SOH keep their
            // previous values.
            _data_idx += udsVoltage2.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._rated_fast_current = new udsCurrent_100mA(current);
            }

            _data_idx += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsCurrent_100mA.SizeInBytes))
            {
                UInt16 current = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._rated_slow_current = new udsCurrent_100mA(current);
            }

            _data_idx += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsUInt16.SizeInBytes))
            {
                UInt16 serial_num = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._serial_num = new udsUInt16(serial_num);
            }

            _data_idx += udsUInt16.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsUInt16.SizeInBytes))
            {
                UInt16 parallel_num = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._parallel_num = new udsUInt16(parallel_num);
            }

            _data_idx += udsUInt16.SizeInBytes;
            if (_rx_buffer.Length >= (_data_idx + udsUInt16.SizeInBytes))
            {
                UInt16 temp_num = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._tempreture_num = new udsUInt16(temp_num);
            }


            // The three udsUInt16 counts are now behind the cursor, which sits at the start of the
            // two udsSOCSOH words that close the record.
            _data_idx += udsUInt16.SizeInBytes;

            if (_rx_buffer.Length >= (_data_idx + udsSOCSOH.SizeInBytes))
            {
                UInt16 soc_soh = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._init_soc = new udsSOCSOH(soc_soh);
            }

            _data_idx += udsSOCSOH.SizeInBytes;
            // _init_soh is the last word and is set only if the payload covers both SOC and SOH.
            if (_rx_buffer.Length >= (_data_idx + udsSOCSOH.SizeInBytes))
            {
                UInt16 soc_soh = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _data._init_soh = new udsSOCSOH(soc_soh);
            }

        }

        /// <summary>
        /// Returns the struct by value, so reassigning its fields on the caller's side does not
        /// change _data.
        /// </summary>
        public UDSBatteryBasicInfoDataStruct getBatteryBasicInfoData()
        {
            return _data;
        }


    }

}
