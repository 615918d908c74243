/*
 * Decodes DID 0x620 into a udsDTUStatusData record. UDSDIDQueryDTUSStatus.post_process walks the
 * response with a running offset: a run-state byte, a supply voltage, two zero-terminated strings,
 * two 16-bit values, a vendor byte, an error rate, a signal intensity, two registration bytes and
 * a 32-bit counter. Before each field it checks the remaining length and returns at the first one
 * that does not fit, so that field and every later one keep their current values. Callers read the
 * record through getStatusData after the command completes. copyTo gives a same-typed target a
 * record produced by ObjectExtensions.Copy.
 */
namespace uds_comm
{
    /// <summary>
    /// 查询DTU设备的通信状况和供电电压
    /// </summary>
    public class udsDTUStatusData
    {
        /// <summary>
        /// Every field starts as its type's N/A instance, so a getter reports N/A for any field
        /// that post_process has never reached.
        /// </summary>
        internal udsByte _run_state = udsByte.InstanceNA();
        internal udsIndVoltage _power_supply = udsIndVoltage.InstanceNA();
        internal udsString _ccid = udsString.InstanceNA();
        internal udsString _imei = udsString.InstanceNA();
        internal udsUInt16NoInvValue _lac = udsUInt16NoInvValue.InstanceNA();
        internal udsUInt16NoInvValue _ci = udsUInt16NoInvValue.InstanceNA();

        internal udsByte _vender = udsByte.InstanceNA();
        internal udsByte _error_rate = udsByte.InstanceNA();

        internal udsByte _signal_intensity = udsByte.InstanceNA();
        /// <summary>
        /// The registration texts start as udsByte's N/A string; post_process replaces them only
        /// for bytes 0 and 1, so any other byte leaves the previous text in place.
        /// </summary>
        internal string _gsm_register_status = udsByte.InstanceNA().ValueString;
        internal string _gprs_register_status = udsByte.InstanceNA().ValueString;

        internal udsUInt32NoInvValue _send_package_count = udsUInt32NoInvValue.InstanceNA();

        /// <summary>
        /// getSignalIntensityPercent divides by _intensity_max, and both intensity getters compare
        /// against _intensity_unknown before doing any formatting.
        /// </summary>
        public static readonly int _intensity_max = 31;
        public static readonly int _intensity_unknown = 99;

        public udsByte getRunState()
        {
            return _run_state;
        }

        public udsIndVoltage getPoweSupply()
        {
            return _power_supply;
        }

        public udsString getCCID()
        {
            return _ccid;
        }

        public udsString getIMEI()
        {
            return _imei;
        }

        public udsUInt16NoInvValue getLAC()
        {
            return _lac;
        }

        public udsUInt16NoInvValue getCI()
        {
            return _ci;
        }

        public udsByte getVender()
        {
            return _vender;
        }

        public udsByte getErrorRate()
        {
            return _error_rate;
        }

        public string getGsmRegisterStatus()
        {
            return _gsm_register_status;
        }

        public string getGprsRegisterStatus()
        {
            return _gprs_register_status;
        }

        public udsUInt32NoInvValue getSendPackCount()
        {
            return _send_package_count;
        }

        /// <summary>
        /// Checks run in order: N/A first, then the value 99, and only then the raw number as text.
        /// </summary>
        public string getSignalIntensity()
        {
            if (_signal_intensity.isDataNA)
            {
                return "N/A";
            }
            else if (_signal_intensity.Value == udsDTUStatusData._intensity_unknown)
            {
                return "Unknow";
            }
            else
            {
                return _signal_intensity.ValueString;
            }
        }

        public string getSignalIntensityPercent()
        {
            if (_signal_intensity.isDataNA)
            {
                return "N/A";
            }
            else if (_signal_intensity.Value == udsDTUStatusData._intensity_unknown)
            {
                return "Unknow";
            }
            else
            {
                // Example: an intensity of 20 gives 20/31 ≈ 0.645, which is formatted as "65 %".
                // Values above 31 other than 99 exceed 100, e.g. 40 gives "129 %".
                float percent = _signal_intensity.Value / (float)(udsDTUStatusData._intensity_max);

                return string.Format("{0:f0} %", percent * 100);
            }
        }
    }

    public class UDSDIDQueryDTUSStatus : UDSDIDGetCommandBase
    {
        public UDSDIDQueryDTUSStatus()
        {
            _debug_print_switch = false;

            Add(0x620);
        }

        private udsDTUStatusData _stt = new udsDTUStatusData();

        /// <summary>
        /// Returns the base result unchanged; _stt is copied only when base succeeds and the target
        /// has exactly this runtime type.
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
                UDSDIDQueryDTUSStatus tmpDst = (UDSDIDQueryDTUSStatus)other;

                tmpDst._stt = ObjectExtensions.Copy<udsDTUStatusData>(_stt);
            }

            return b;
        }

        internal override void post_process()
        {
            base.post_process();

            // With no buffer or a negative response, the record is left exactly as it was.
            if (_rx_buffer == null
                || (!isPositiveResponse))
            {
                return;
            }

            int start_pos = 0;

            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }

            // The mask keeps only the low six bits of byte 0, e.g. 0xC5 becomes 0x05.
            _stt._run_state = new udsByte((byte)(_rx_buffer[0] & 0x3f));
            start_pos += udsByte.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsIndVoltage.SizeInBytes))
            {
                return;
            }

            _stt._power_supply.setValue(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            start_pos += udsIndVoltage.SizeInBytes;

            // The returned length includes the zero terminator, so start_pos lands on the byte
            // after it; a length of 0 means the offset is already at or past the end of the
            // buffer.
            int length = find_string_length(start_pos);
            if (length <= 0)
            {
                return;
            }
            _stt._ccid = new udsString(_rx_buffer, start_pos, length);
            start_pos += length;

            length = find_string_length(start_pos);
            if (length <= 0)
            {
                return;
            }
            _stt._imei = new udsString(_rx_buffer, start_pos, length);
            start_pos += length;

            if (_rx_buffer.Length < (start_pos + udsUInt16NoInvValue.SizeInBytes))
            {
                return;
            }

            _stt._lac.setValue(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            start_pos += udsUInt16NoInvValue.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsUInt16NoInvValue.SizeInBytes))
            {
                return;
            }

            _stt._ci.setValue(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            start_pos += udsUInt16NoInvValue.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }
            _stt._vender = new udsByte(_rx_buffer[start_pos]);
            start_pos += udsByte.SizeInBytes;


            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }

            // An error-rate byte above 7 is replaced with N/A, e.g. 9 gives N/A while 3 is stored
            // as 3.
            if (_rx_buffer[start_pos] > 7)
            {
                _stt._error_rate = udsByte.InstanceNA();
            }
            else
            {
                _stt._error_rate.setValue(_rx_buffer[start_pos]);
            }
            start_pos += udsByte.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }
            _stt._signal_intensity = new udsByte(_rx_buffer[start_pos]);
            start_pos += udsByte.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }

            // Only 0 and 1 change the text; the offset still advances for any other value, so
            // later fields stay aligned.
            if(0 == _rx_buffer[start_pos])
            {
                _stt._gsm_register_status = "Unregistered";
            }
            else if (1 == _rx_buffer[start_pos])
            {
                _stt._gsm_register_status = "Registered";
            }

            start_pos += udsByte.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsByte.SizeInBytes))
            {
                return;
            }

            if(0 == _rx_buffer[start_pos])
            {
                _stt._gprs_register_status = "Unregistered";
            }
            else if (1 == _rx_buffer[start_pos])
            {
                _stt._gprs_register_status = "Registered";
            }
            start_pos += udsByte.SizeInBytes;

            if (_rx_buffer.Length < (start_pos + udsUInt32NoInvValue.SizeInBytes))
            {
                return;
            }
            _stt._send_package_count.setValue(byte_array_to_uint32(_rx_buffer, start_pos, true));
            start_pos += udsUInt32NoInvValue.SizeInBytes;
        }

        /// <summary>
        /// call after finish_command
        /// </summary>
        /// <returns></returns>
        public udsDTUStatusData getStatusData()
        {
            // Returns the command's own record, not a copy, so a later post_process on this
            // command changes what an earlier caller holds.
            return _stt;
        }

        /// <summary>
        /// Counts bytes from offset up to and including the first zero byte, e.g. bytes 41 42 00 at
        /// the offset give 3. With no zero byte it returns the rest of the buffer, and it returns 0
        /// for a null buffer, a negative offset or an offset at or past the end.
        /// </summary>
        private int find_string_length(int offset)
        {
            if (_rx_buffer == null || _rx_buffer.Length <= offset || offset < 0)
            {
                return 0;
            }

            for (int i = offset; i < _rx_buffer.Length; i++)
            {
                if (0 == _rx_buffer[i])
                {
                    return i + 1 - offset;
                }
            }

            return _rx_buffer.Length - offset;
        }
    }
}
