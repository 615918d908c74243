/*
 * Four commands that read calibration tables from a caller-given DID and flatten them for display.
 * The gain-error command decodes the response as a run of 16-bit entries. The other three decode
 * repeating records of two values and two times, which differ only in the value type and the
 * temperature masking. getStringArray and getValidArray emit entries in the same order, so index i
 * of one matches index i of the other. A response shorter than one entry or record adds nothing,
 * and trailing bytes too short for a whole one are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    public class UDSDIDGetCalibrationArray_GaiError : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Public DID constants for callers; the constructor accepts any DID and does not check it
        /// against these.
        /// </summary>
        public readonly static ushort _shunt_did = 0xE61;
        public readonly static ushort _vol_high_did = 0xE11;

        public UDSDIDGetCalibrationArray_GaiError(ushort did)
        {
            _debug_print_switch = false;
            Add(did);
        }

        private readonly List<udsGainError> _list = new List<udsGainError>();
        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            // A buffer too short for even one entry adds nothing, so the list keeps its previous
            // contents.
            if (_rx_buffer.Length < udsGainError.SizeInBytes)
            {
                return;
            }

            int start_pos = 0;
            // Reads whole entries while they fit; with two-byte entries a 7-byte buffer gives
            // three entries and the last byte is skipped. Entries are appended without clearing
            // the list.
            while (_rx_buffer.Length >= (start_pos + udsGainError.SizeInBytes))
            {
                UInt16 val = byte_arrary_to_uint16(_rx_buffer, start_pos, true);
                udsGainError valObj = new udsGainError(val);

                start_pos += udsGainError.SizeInBytes;

                _list.Add(valObj);
            }
        }

        public string[] getStringArray()
        {
            return _list.Select(x => x.ValueStringNoUnit).ToArray();
        }

        /// <summary>
        /// Parallel to getStringArray: true means the entry is not N/A.
        /// </summary>
        public bool[] getValidArray()
        {
            return _list.Select(x => !x.isDataNA).ToArray();
        }
    }

    public class UDSDIDGetCalibrationArray_TotalVoltage : UDSDIDGetCommandBase
    {
        public UDSDIDGetCalibrationArray_TotalVoltage(UInt16 DID)
        {
            _debug_print_switch = false;
            Add(DID);
        }

        /// <summary>
        /// One calibration record of two voltages and two times; toByteArray joins the four fields'
        /// bytes in the same order post_process reads them.
        /// </summary>
        public class UnitData
        {
            public byte[] toByteArray()
            {
                List<byte> ret = new List<byte>();
                ret.AddRange(_value1.toByteArray(true));
                ret.AddRange(_value2.toByteArray(true));
                ret.AddRange(_time1.toByteArray(true));
                ret.AddRange(_time2.toByteArray(true));

                return ret.ToArray();
            }

            /// <summary>
            /// Sums two voltage sizes and two udsTime5 sizes; post_process uses this as the minimum
            /// remaining length for one record, while its cursor advances by udsTime6.SizeInBytes
            /// for each time.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsVoltage2.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }

            public udsVoltage2 _value1 = udsVoltage2.InstanceNA();
            public udsVoltage2 _value2 = udsVoltage2.InstanceNA();

            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();
        }

        /// <summary>
        /// The list is never cleared, so records from every processed response accumulate in order.
        /// </summary>
        private readonly List<UnitData> _list = new List<UnitData>();
        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            if (_rx_buffer.Length < UnitData.SizeInBytes)
            {
                return;
            }

            int start_pos = 0;
            // The loop runs only while a full record fits, so a partial record at the end of the
            // buffer is ignored.
            while (_rx_buffer.Length >= (start_pos + UnitData.SizeInBytes))
            {
                UnitData valObj = new UnitData();

                valObj._value1 = new udsVoltage2(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsVoltage2.SizeInBytes;

                valObj._value2 = new udsVoltage2(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsVoltage2.SizeInBytes;

                // Each time is decoded from a 16-bit value read at the cursor.
                valObj._time1 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                valObj._time2 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                _list.Add(valObj);
            }
        }

        /// <summary>
        /// Emits four strings per record in the order value1, value2, time1, time2, so three
        /// records give twelve strings; times use the seconds format without units.
        /// </summary>
        public string[] getStringArray()
        {
            List<string> list = new List<string>();

            foreach (var item in _list)
            {
                list.Add(item._value1.ValueStringNoUnit);
                list.Add(item._value2.ValueStringNoUnit);

                list.Add(item._time1.ValueString_Second_NoUnit);
                list.Add(item._time2.ValueString_Second_NoUnit);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Same order and count as getStringArray, so each flag lines up with its string.
        /// </summary>
        public bool[] getValidArray()
        {
            List<bool> list = new List<bool>();

            foreach (var item in _list)
            {
                list.Add(!item._value1.isDataNA);
                list.Add(!item._value2.isDataNA);

                list.Add(!item._time1.isDataNA);
                list.Add(!item._time2.isDataNA);
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// Same layout and parsing as the total-voltage command, except that both values are decoded as
    /// udsIndVoltage.
    /// </summary>
    public class UDSDIDGetCalibrationArray_BatteryVoltage : UDSDIDGetCommandBase
    {
        public UDSDIDGetCalibrationArray_BatteryVoltage(UInt16 DID)
        {
            _debug_print_switch = false;
            Add(DID);
        }

        public class UnitData
        {
            public byte[] toByteArray()
            {
                List<byte> ret = new List<byte>();
                ret.AddRange(_value1.toByteArray(true));
                ret.AddRange(_value2.toByteArray(true));
                ret.AddRange(_time1.toByteArray(true));
                ret.AddRange(_time2.toByteArray(true));

                return ret.ToArray();
            }

            public static int SizeInBytes
            {
                get
                {
                    return udsIndVoltage.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }

            public udsIndVoltage _value1 = udsIndVoltage.InstanceNA();
            public udsIndVoltage _value2 = udsIndVoltage.InstanceNA();

            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();
        }

        private List<UnitData> _list = new List<UnitData>();
        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            if (_rx_buffer.Length < UnitData.SizeInBytes)
            {
                return;
            }

            int start_pos = 0;
            while (_rx_buffer.Length >= (start_pos + UnitData.SizeInBytes))
            {
                UnitData valObj = new UnitData();

                valObj._value1 = new udsIndVoltage(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsIndVoltage.SizeInBytes;

                valObj._value2 = new udsIndVoltage(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsIndVoltage.SizeInBytes;

                valObj._time1 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                valObj._time2 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                _list.Add(valObj);
            }
        }

        public string[] getStringArray()
        {
            List<string> list = new List<string>();

            foreach (var item in _list)
            {
                list.Add(item._value1.ValueStringNoUnit);
                list.Add(item._value2.ValueStringNoUnit);

                list.Add(item._time1.ValueString_Second_NoUnit);
                list.Add(item._time2.ValueString_Second_NoUnit);
            }

            return list.ToArray();
        }

        public bool[] getValidArray()
        {
            List<bool> list = new List<bool>();

            foreach (var item in _list)
            {
                list.Add(!item._value1.isDataNA);
                list.Add(!item._value2.isDataNA);

                list.Add(!item._time1.isDataNA);
                list.Add(!item._time2.isDataNA);
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// Same record layout as the voltage commands, except that each value is a 16-bit temperature
    /// word with only its low byte kept.
    /// </summary>
    public class UDSDIDGetCalibrationArray_BatteryTempreture : UDSDIDGetCommandBase
    {
        public UDSDIDGetCalibrationArray_BatteryTempreture(UInt16 DID)
        {
            _debug_print_switch = false;
            Add(DID);
        }

        public class UnitData
        {
            public byte[] toByteArray()
            {
                List<byte> ret = new List<byte>();
                ret.AddRange(_value1.toByteArray(true));
                ret.AddRange(_value2.toByteArray(true));
                ret.AddRange(_time1.toByteArray(true));
                ret.AddRange(_time2.toByteArray(true));

                return ret.ToArray();
            }

            public static int SizeInBytes
            {
                get
                {
                    return udsTempreture16.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }

            public udsTempreture16 _value1 = udsTempreture16.InstanceNA();
            public udsTempreture16 _value2 = udsTempreture16.InstanceNA();

            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();
        }

        private List<UnitData> _list = new List<UnitData>();
        internal override void post_process()
        {
            base.post_process();

            if (_rx_buffer == null
                 || (!isPositiveResponse))
            {
                return;
            }

            if (_rx_buffer.Length < UnitData.SizeInBytes)
            {
                return;
            }

            int start_pos = 0;
            while (_rx_buffer.Length >= (start_pos + UnitData.SizeInBytes))
            {
                UnitData valObj = new UnitData();

                // After masking, only the low byte of the word remains, e.g. 0x12A5 becomes 0x00A5
                // before it is wrapped as udsTempreture16.
                var val = byte_arrary_to_uint16(_rx_buffer, start_pos, true);
                val = (UInt16)(val & 0xff); // 标定值按温度类型读出，用MASK修正；
                valObj._value1 = new udsTempreture16(val);
                start_pos += udsTempreture16.SizeInBytes;

                val = byte_arrary_to_uint16(_rx_buffer, start_pos, true);
                val = (UInt16)(val & 0xff); // 标定值按温度类型读出，用MASK修正；
                valObj._value2 = new udsTempreture16(val);
                start_pos += udsTempreture16.SizeInBytes;

                valObj._time1 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                valObj._time2 = new udsTime6(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
                start_pos += udsTime6.SizeInBytes;

                _list.Add(valObj);
            }
        }

        /// <summary>
        /// Strings come out four per record, in the same order as the other calibration commands.
        /// </summary>
        public string[] getStringArray()
        {
            List<string> list = new List<string>();

            foreach (var item in _list)
            {
                list.Add(item._value1.ValueStringNoUnit);
                list.Add(item._value2.ValueStringNoUnit);

                list.Add(item._time1.ValueString_Second_NoUnit);
                list.Add(item._time2.ValueString_Second_NoUnit);
            }

            return list.ToArray();
        }

        public bool[] getValidArray()
        {
            List<bool> list = new List<bool>();

            foreach (var item in _list)
            {
                list.Add(!item._value1.isDataNA);
                list.Add(!item._value2.isDataNA);

                list.Add(!item._time1.isDataNA);
                list.Add(!item._time2.isDataNA);
            }

            return list.ToArray();
        }
    }
}
