/*
 * Defines read commands for calibration arrays. Each one sends a DID and, after a positive
 * response, parses the reply into typed records. The constructor appends the DID to the request.
 * After the base processing has run, post_process walks _rx_buffer from index 0 and fills each
 * record field by field. getStringArray and getValidArray then flatten the records into two arrays
 * with one entry per field, in declaration order, so entry i of one always matches entry i of the
 * other. The SOC variants share an abstract base so callers can handle them through one type.
 * Heating keeps a single record instead of a list.
 */
using System;
using System.Collections.Generic;

namespace uds_comm
{
    /// <summary>
    /// Reads a list of records. Each record holds two udsCurrent_100mA_U16 values followed by two
    /// udsTime6 values.
    /// </summary>
    public class UDSDIDGetCalibrationArray_Current : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Records parsed from the response. Only post_process adds to this list. It stays empty
        /// after a null, negative or too-short response, and then both getters return empty arrays.
        /// </summary>
        private List<UnitData> _list = new List<UnitData>();
        /// <summary>
        /// One record. Every field starts as an NA instance, so a field that was never parsed
        /// reports false in getValidArray.
        /// </summary>
        public class UnitData
        {
            public udsCurrent_100mA_U16 _value1 = udsCurrent_100mA_U16.InstanceNA();
            public udsCurrent_100mA_U16 _value2 = udsCurrent_100mA_U16.InstanceNA();
            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();

            /// <summary>
            /// Concatenates the four fields in the same order post_process reads them, passing the
            /// same true flag that parsing uses. Reordering either side would make written bytes
            /// disagree with read bytes.
            /// </summary>
            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_value1.toByteArray(true));
                _byteList.AddRange(_value2.toByteArray(true));
                _byteList.AddRange(_time1.toByteArray(true));
                _byteList.AddRange(_time2.toByteArray(true));
                return _byteList.ToArray();
            }
            /// <summary>
            /// Number of bytes that must remain past the current index before post_process starts
            /// another record. The loop stops as soon as fewer remain.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsCurrent_100mA.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }
        }
        /// <summary>
        /// The DID is appended after whatever the base constructor already put in the request.
        /// Debug printing is turned off for this command.
        /// </summary>
        public UDSDIDGetCalibrationArray_Current(UInt16 DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Calls the base processing first, because the checks below rely on _rx_buffer and
        /// isPositiveResponse as it leaves them.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            // A missing buffer or a negative response leaves _list exactly as it was.
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            // A reply shorter than one record produces no records.
            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_Current.UnitData.SizeInBytes)
                return;

            int index = 0;
            // Loops while SizeInBytes bytes remain from index. For example, with SizeInBytes 8 and
            // a 20-byte buffer, the test at index 16 fails because 16 + 8 > 20. Trailing bytes
            // shorter than SizeInBytes are therefore ignored.
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_Current.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                // Each field is read as a 16-bit value at index. Index then advances by that field
                // type's own SizeInBytes, so the read order here must match toByteArray.
                _data._value1 = new udsCurrent_100mA_U16(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCurrent_100mA_U16.SizeInBytes;
                _data._value2 = new udsCurrent_100mA_U16(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCurrent_100mA_U16.SizeInBytes;
                _data._time1 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _data._time2 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                // Records are appended. The list is not reset in this method.
                _list.Add(_data);
            }
        }
        /// <summary>
        /// Returns four strings per record, in the order value1, value2, time1, time2. Currents are
        /// shown without a unit and times as seconds without a unit. Two records therefore give
        /// eight entries.
        /// </summary>
        public string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._value1.ValueStringNoUnit);
                _list_string.Add(_data._value2.ValueStringNoUnit);
                _list_string.Add(_data._time1.ValueString_Second_NoUnit);
                _list_string.Add(_data._time2.ValueString_Second_NoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Aligned index for index with getStringArray. An entry is true when the matching field is
        /// not NA, so a caller can flag or blank the string at the same position.
        /// </summary>
        public bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._value1.isDataNA);
                _list_valid.Add(!_data._value2.isDataNA);
                _list_valid.Add(!_data._time1.isDataNA);
                _list_valid.Add(!_data._time2.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }

    /// <summary>
    /// Reads records of two udsVoltage2 and two udsCurrent_100mA values, in the order max charging
    /// voltage, max charging current, stop charging current, release voltage. It uses the same
    /// parse-and-flatten flow as the current array.
    /// </summary>
    public class UDSDIDGetCalibrationArray_Charging : UDSDIDGetCommandBase
    {
        private List<UnitData> _list = new List<UnitData>();
        public class UnitData
        {
            public udsVoltage2 _max_charging_vol = udsVoltage2.InstanceNA();
            public udsCurrent_100mA _max_charging_current = udsCurrent_100mA.InstanceNA();
            public udsCurrent_100mA _stop_charging_current = udsCurrent_100mA.InstanceNA();
            public udsVoltage2 _release_vol = udsVoltage2.InstanceNA();

            /// <summary>
            /// Fields per record. This equals the number of entries each record adds to
            /// getStringArray and getValidArray.
            /// </summary>
            public static int member_num = 4;

            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_max_charging_vol.toByteArray(true));
                _byteList.AddRange(_max_charging_current.toByteArray(true));
                _byteList.AddRange(_stop_charging_current.toByteArray(true));
                _byteList.AddRange(_release_vol.toByteArray(true));
                return _byteList.ToArray();
            }
            /// <summary>
            /// Number of bytes that must remain past index before another record is parsed.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsVoltage2.SizeInBytes * 2 + udsCurrent_100mA.SizeInBytes * 2;
                }
            }
        }
        public UDSDIDGetCalibrationArray_Charging(UInt16 DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Uses the same guards as the other arrays. A negative, null or short reply adds nothing.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_Charging.UnitData.SizeInBytes)
                return;

            int index = 0;
            // Bytes left over at the end that are shorter than one record are skipped.
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_Charging.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                // The read order (voltage, current, current, voltage) must stay in step with
                // toByteArray.
                _data._max_charging_vol = new udsVoltage2(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsVoltage2.SizeInBytes;
                _data._max_charging_current = new udsCurrent_100mA(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCurrent_100mA.SizeInBytes;
                _data._stop_charging_current = new udsCurrent_100mA(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCurrent_100mA.SizeInBytes;
                _data._release_vol = new udsVoltage2(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsVoltage2.SizeInBytes;
                _list.Add(_data);
            }
        }
        /// <summary>
        /// All four fields are shown without a unit, four strings per record. An empty list gives
        /// an empty array.
        /// </summary>
        public string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._max_charging_vol.ValueStringNoUnit);
                _list_string.Add(_data._max_charging_current.ValueStringNoUnit);
                _list_string.Add(_data._stop_charging_current.ValueStringNoUnit);
                _list_string.Add(_data._release_vol.ValueStringNoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Index-aligned with getStringArray, with true where a field is not NA.
        /// </summary>
        public bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._max_charging_vol.isDataNA);
                _list_valid.Add(!_data._max_charging_current.isDataNA);
                _list_valid.Add(!_data._stop_charging_current.isDataNA);
                _list_valid.Add(!_data._release_vol.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }

    /// <summary>
    /// Reads records of two udsInsResistanceAlarm_ohmV values followed by two udsTime6 values.
    /// Parsing and flattening work as in the current array.
    /// </summary>
    public class UDSDIDGetCalibrationArray_Insulation : UDSDIDGetCommandBase
    {
        private List<UnitData> _list = new List<UnitData>();
        public class UnitData
        {
            public udsInsResistanceAlarm_ohmV _value1 = udsInsResistanceAlarm_ohmV.InstanceNA();
            public udsInsResistanceAlarm_ohmV _value2 = udsInsResistanceAlarm_ohmV.InstanceNA();
            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();
            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_value1.toByteArray(true));
                _byteList.AddRange(_value2.toByteArray(true));
                _byteList.AddRange(_time1.toByteArray(true));
                _byteList.AddRange(_time2.toByteArray(true));
                return _byteList.ToArray();
            }
            /// <summary>
            /// Number of bytes that must remain past index before post_process reads another
            /// record.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsTime5.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }
        }
        public UDSDIDGetCalibrationArray_Insulation(UInt16 DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Uses the same guards as the other arrays, then reads each record as two alarm values and
        /// then two times.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_Insulation.UnitData.SizeInBytes)
                return;

            int index = 0;
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_Insulation.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                _data._value1 = new udsInsResistanceAlarm_ohmV(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsInsResistanceAlarm_ohmV.SizeInBytes;
                _data._value2 = new udsInsResistanceAlarm_ohmV(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsInsResistanceAlarm_ohmV.SizeInBytes;
                _data._time1 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _data._time2 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _list.Add(_data);
            }
        }
        /// <summary>
        /// Alarm values are shown without a unit and times as seconds, four strings per record.
        /// </summary>
        public string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._value1.ValueStringNoUnit);
                _list_string.Add(_data._value2.ValueStringNoUnit);
                _list_string.Add(_data._time1.ValueString_Second_NoUnit);
                _list_string.Add(_data._time2.ValueString_Second_NoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Same length and order as getStringArray.
        /// </summary>
        public bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._value1.isDataNA);
                _list_valid.Add(!_data._value2.isDataNA);
                _list_valid.Add(!_data._time1.isDataNA);
                _list_valid.Add(!_data._time2.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }

    /// <summary>
    /// Common type for the SOC, SOCCalibrationConfig and SOCConfig reads. A caller can issue any of
    /// them and read the results through getStringArray and getValidArray without knowing the
    /// record layout.
    /// </summary>
    public abstract class UDSDIDGetCalibrationArray_SOC_VirtualBase : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Subclasses append the DID to the request in their own constructors after this one runs.
        /// </summary>
        public UDSDIDGetCalibrationArray_SOC_VirtualBase(UInt16 DID)
        {
        }
        public abstract string[] getStringArray();
        public abstract bool[] getValidArray();
    }

    /// <summary>
    /// Reads records of two udsSOCSOH values followed by two udsTime6 values.
    /// </summary>
    public class UDSDIDGetCalibrationArray_SOC : UDSDIDGetCalibrationArray_SOC_VirtualBase
    {
        private List<UnitData> _list = new List<UnitData>();
        public class UnitData
        {
            public udsSOCSOH _value1 = udsSOCSOH.InstanceNA();
            public udsSOCSOH _value2 = udsSOCSOH.InstanceNA();
            public udsTime6 _time1 = udsTime6.InstanceNA();
            public udsTime6 _time2 = udsTime6.InstanceNA();

            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_value1.toByteArray(true));
                _byteList.AddRange(_value2.toByteArray(true));
                _byteList.AddRange(_time1.toByteArray(true));
                _byteList.AddRange(_time2.toByteArray(true));
                return _byteList.ToArray();
            }

            public static int SizeInBytes
            {
                get
                {
                    return udsSOCSOH.SizeInBytes * 2 + udsTime5.SizeInBytes * 2;
                }
            }
        }
        /// <summary>
        /// The DID is passed to the base and then appended to the request here.
        /// </summary>
        public UDSDIDGetCalibrationArray_SOC(UInt16 DID)
            : base(DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Follows the same guard-then-loop pattern. Leftover bytes shorter than one record are
        /// ignored.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_SOC.UnitData.SizeInBytes)
                return;

            int index = 0;
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_SOC.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                // Index advances by each field type's own size, so the read order must match
                // toByteArray.
                _data._value1 = new udsSOCSOH(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsSOCSOH.SizeInBytes;
                _data._value2 = new udsSOCSOH(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsSOCSOH.SizeInBytes;
                _data._time1 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _data._time2 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _list.Add(_data);
            }
        }
        /// <summary>
        /// Implements the base contract: four strings per record, with SOC values shown without a
        /// unit and times as seconds.
        /// </summary>
        public override string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._value1.ValueStringNoUnit);
                _list_string.Add(_data._value2.ValueStringNoUnit);
                _list_string.Add(_data._time1.ValueString_Second_NoUnit);
                _list_string.Add(_data._time2.ValueString_Second_NoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Parallel to getStringArray, with true where a field is not NA.
        /// </summary>
        public override bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._value1.isDataNA);
                _list_valid.Add(!_data._value2.isDataNA);
                _list_valid.Add(!_data._time1.isDataNA);
                _list_valid.Add(!_data._time2.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }
    /// <summary>
    /// Reads records of two udsIndVoltage values, one udsSOCSOH and one udsTime6, in that order.
    /// </summary>
    public class UDSDIDGetCalibrationArray_SOCCalibrationConfig : UDSDIDGetCalibrationArray_SOC_VirtualBase
    {
        private List<UnitData> _list = new List<UnitData>();
        public class UnitData
        {
            public udsIndVoltage _value1 = udsIndVoltage.InstanceNA();
            public udsIndVoltage _value2 = udsIndVoltage.InstanceNA();
            public udsSOCSOH _value3 = udsSOCSOH.InstanceNA();
            public udsTime6 _value4 = udsTime6.InstanceNA();

            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_value1.toByteArray(true));
                _byteList.AddRange(_value2.toByteArray(true));
                _byteList.AddRange(_value3.toByteArray(true));
                _byteList.AddRange(_value4.toByteArray(true));
                return _byteList.ToArray();
            }

            /// <summary>
            /// Built from the same four field types post_process reads, so each loop pass moves
            /// index by exactly this amount. A buffer of 3 × SizeInBytes + 1 bytes therefore yields
            /// three records and drops the final byte.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsIndVoltage.SizeInBytes * 2 + udsSOCSOH.SizeInBytes + udsTime6.SizeInBytes;
                }
            }
        }
        public static readonly UInt16 _ca_did = 0X30E1;
        public static readonly UInt16 _sys_did = 0X30E2;

        public UDSDIDGetCalibrationArray_SOCCalibrationConfig(UInt16 DID)
            : base(DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Returns without parsing on a null buffer, a negative response, or fewer bytes than one
        /// record.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData.SizeInBytes)
                return;

            int index = 0;
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                // The read order (voltage, voltage, SOC, time) must match toByteArray.
                _data._value1 = new udsIndVoltage(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsIndVoltage.SizeInBytes;
                _data._value2 = new udsIndVoltage(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsIndVoltage.SizeInBytes;
                _data._value3 = new udsSOCSOH(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsSOCSOH.SizeInBytes;
                _data._value4 = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _list.Add(_data);
            }
        }
        /// <summary>
        /// Only _value4 is formatted as seconds. The other three use ValueStringNoUnit.
        /// </summary>
        public override string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._value1.ValueStringNoUnit);
                _list_string.Add(_data._value2.ValueStringNoUnit);
                _list_string.Add(_data._value3.ValueStringNoUnit);
                _list_string.Add(_data._value4.ValueString_Second_NoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Aligned with getStringArray, four flags per record.
        /// </summary>
        public override bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._value1.isDataNA);
                _list_valid.Add(!_data._value2.isDataNA);
                _list_valid.Add(!_data._value3.isDataNA);
                _list_valid.Add(!_data._value4.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }

    /// <summary>
    /// Reads records of two udsCapacity1 values.
    /// </summary>
    public class UDSDIDGetCalibrationArray_SOCConfig : UDSDIDGetCalibrationArray_SOC_VirtualBase
    {
        private List<UnitData> _list = new List<UnitData>();
        public class UnitData
        {
            public udsCapacity1 _value1 = udsCapacity1.InstanceNA();
            public udsCapacity1 _value2 = udsCapacity1.InstanceNA();

            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_value1.toByteArray(true));
                _byteList.AddRange(_value2.toByteArray(true));
                return _byteList.ToArray();
            }

            /// <summary>
            /// Equal to the two fields post_process reads, so a reply of n × SizeInBytes bytes
            /// yields n records and any remainder is dropped.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsCapacity1.SizeInBytes * 2;
                }
            }
        }
        public static readonly UInt16 _ca_did = 0X30E0;
        public static readonly UInt16 _sys_did = 0X30E0;

        public UDSDIDGetCalibrationArray_SOCConfig(UInt16 DID)
            : base(DID)
        {
            _debug_print_switch = false;
            this.Add(DID);
        }
        /// <summary>
        /// Uses the same guards as the other arrays. Nothing is parsed from a short, null or
        /// negative reply.
        /// </summary>
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_SOCConfig.UnitData.SizeInBytes)
                return;

            int index = 0;
            while (_rx_buffer.Length >= (index + UDSDIDGetCalibrationArray_SOCConfig.UnitData.SizeInBytes))
            {
                UnitData _data = new UnitData();
                _data._value1 = new udsCapacity1(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCapacity1.SizeInBytes;
                _data._value2 = new udsCapacity1(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsCapacity1.SizeInBytes;
                _list.Add(_data);
            }
        }
        /// <summary>
        /// Two strings per record, both without a unit.
        /// </summary>
        public override string[] getStringArray()
        {
            List<string> _list_string = new List<string>();
            foreach (UnitData _data in this._list)
            {
                _list_string.Add(_data._value1.ValueStringNoUnit);
                _list_string.Add(_data._value2.ValueStringNoUnit);
            }
            return _list_string.ToArray();
        }
        /// <summary>
        /// Two flags per record, aligned with getStringArray.
        /// </summary>
        public override bool[] getValidArray()
        {
            List<bool> _list_valid = new List<bool>();
            foreach (UnitData _data in this._list)
            {
                _list_valid.Add(!_data._value1.isDataNA);
                _list_valid.Add(!_data._value2.isDataNA);
            }
            return _list_valid.ToArray();
        }
    }

    /// <summary>
    /// Reads a single record of eight fields: open temperature, temperature delta and two delays,
    /// then the same four for close. It does not keep a list.
    /// </summary>
    public class UDSDIDGetCalibrationArray_Heating : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Starts with all fields NA and is filled only by a long-enough positive reply. Because of
        /// this, both getters always return eight entries.
        /// </summary>
        protected UnitData _data = new UnitData();
        public class UnitData
        {
            public udsTempreture16 _open_temp = udsTempreture16.InstanceNA();
            public udsTempreture16 _open_temp_delta = udsTempreture16.InstanceNA();
            public udsTime6 _open_delay = udsTime6.InstanceNA();
            public udsTime6 _open_delta_delay = udsTime6.InstanceNA();

            public udsTempreture16 _close_temp = udsTempreture16.InstanceNA();
            public udsTempreture16 _close_temp_delta = udsTempreture16.InstanceNA();
            public udsTime6 _close_delay = udsTime6.InstanceNA();
            public udsTime6 _close_delta_delay = udsTime6.InstanceNA();

            /// <summary>
            /// Fields in the record. This equals the number of entries getStringArray and
            /// getValidArray return.
            /// </summary>
            public static int member_num = 8;

            /// <summary>
            /// Writes the open group and then the close group, each in the order temperature,
            /// delta, delay, delta delay, mirroring the order post_process reads.
            /// </summary>
            public byte[] toByteArray()
            {
                List<byte> _byteList = new List<byte>();
                _byteList.AddRange(_open_temp.toByteArray(true));
                _byteList.AddRange(_open_temp_delta.toByteArray(true));
                _byteList.AddRange(_open_delay.toByteArray(true));
                _byteList.AddRange(_open_delta_delay.toByteArray(true));

                _byteList.AddRange(_close_temp.toByteArray(true));
                _byteList.AddRange(_close_temp_delta.toByteArray(true));
                _byteList.AddRange(_close_delay.toByteArray(true));
                _byteList.AddRange(_close_delta_delay.toByteArray(true));
                return _byteList.ToArray();
            }
            /// <summary>
            /// Minimum reply length before the record is parsed. A shorter reply leaves _data
            /// unchanged.
            /// </summary>
            public static int SizeInBytes
            {
                get
                {
                    return udsTempreture16.SizeInBytes * 4 + udsTime5.SizeInBytes * 4;
                }
            }
        }
        public UDSDIDGetCalibrationArray_Heating(UInt16 DID)
        {
            this.Add(DID);
        }
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !this.isPositiveResponse)
                return;

            if (_rx_buffer.Length < UDSDIDGetCalibrationArray_Heating.UnitData.SizeInBytes)
                return;

            // Repeats the length test above, so this block runs whenever the early return did not.
            if (_rx_buffer.Length >= UDSDIDGetCalibrationArray_Heating.UnitData.SizeInBytes)
            {
                int index = 0;
                // Each temperature is read as a 16-bit value and masked to its low 8 bits before
                // construction, so 0x1234 becomes 0x0034. Delays are passed through without
                // masking.
                UInt16 temp = byte_arrary_to_uint16(this._rx_buffer, index, true);
                temp &= 0xff;
                _data._open_temp = new udsTempreture16(temp); index += udsTempreture16.SizeInBytes;

                temp = byte_arrary_to_uint16(this._rx_buffer, index, true);
                temp &= 0xff;
                _data._open_temp_delta = new udsTempreture16(temp); index += udsTempreture16.SizeInBytes;

                // Index advances by each field's own SizeInBytes, so this read order must match
                // toByteArray.
                _data._open_delay = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _data._open_delta_delay = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;

                temp = byte_arrary_to_uint16(this._rx_buffer, index, true);
                temp &= 0xff;
                _data._close_temp = new udsTempreture16(temp); index += udsTempreture16.SizeInBytes;

                temp = byte_arrary_to_uint16(this._rx_buffer, index, true);
                temp &= 0xff;
                _data._close_temp_delta = new udsTempreture16(temp); index += udsTempreture16.SizeInBytes;

                _data._close_delay = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
                _data._close_delta_delay = new udsTime6(byte_arrary_to_uint16(this._rx_buffer, index, true)); index += udsTime6.SizeInBytes;
            }
        }
        /// <summary>
        /// Eight strings in field order. Temperatures are shown without a unit and delays as
        /// seconds without a unit.
        /// </summary>
        public string[] getStringArray()
        {
            return new List<string>() {
                _data._open_temp.ValueStringNoUnit,
                _data._open_temp_delta.ValueStringNoUnit,
                _data._open_delay.ValueString_Second_NoUnit,
                _data._open_delta_delay.ValueString_Second_NoUnit,

                _data._close_temp.ValueStringNoUnit,
                _data._close_temp_delta.ValueStringNoUnit,
                _data._close_delay.ValueString_Second_NoUnit,
                _data._close_delta_delay.ValueString_Second_NoUnit
            }.ToArray();
        }
        /// <summary>
        /// Eight flags aligned with getStringArray. If no reply has been parsed, all eight are
        /// false because the NA defaults remain.
        /// </summary>
        public bool[] getValidArray()
        {
            return new List<bool>() {
                !_data._open_temp.isDataNA,
                !_data._open_temp_delta.isDataNA,
                !_data._open_delay.isDataNA,
                !_data._open_delta_delay.isDataNA,

                !_data._close_temp.isDataNA,
                !_data._close_temp_delta.isDataNA,
                !_data._close_delay.isDataNA,
                !_data._close_delta_delay.isDataNA
            }.ToArray();
        }
    }
}
