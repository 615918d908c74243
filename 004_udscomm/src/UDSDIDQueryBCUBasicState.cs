   /*
    * Requests identifier 0x2800 and decodes a positive response into seven readings: SOC, SOH,
    * voltage, current, voltage delta, temperature delta and host run mode. post_process walks the
    * buffer with a running offset, placing each field after the previous one by its type's
    * SizeInBytes. It stores the results in private fields that the getters return as they are.
    * copyTo copies the base data, then a copy of each reading, into another instance of this
    * class.
    */
   using System;
using System.ComponentModel;

namespace uds_comm
{
    public class UDSDIDQueryBCUBasicState : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Several names are aliases. NORMAL and normal_working_mode equal nomal;
        /// sys_development_mode and UDS_REQ_HOST_MODE_BASIC_STATUS equal data_mode; CALIBRATION
        /// equals calibration; INVALID and RUN_MODE_DUMMY equal not_availble. Comparing against any
        /// alias tests the same byte. Only the primary members carry a Description.
        /// </summary>
        public enum HostRunModeEnum : byte
        {
            [Description("standby")]
            standby = 0,
            [Description("nomal")]
            nomal = 1,
            [Description("background")]
            background = 2,
            [Description("data_mode")]
            data_mode = 3,
            [Description("Engineering model")]
            factory = 4,
            [Description("Brush pattern")]
            upgrade = 5,
            [Description("calibration")]
            calibration = 6,
            [Description("not_availble")]
            not_availble = 0xff,
            NORMAL = nomal,
            normal_working_mode = nomal,
            sys_development_mode = data_mode,
            UDS_REQ_HOST_MODE_BASIC_STATUS = data_mode,
            CALIBRATION = calibration,
            INVALID = not_availble,
            RUN_MODE_DUMMY = not_availble,
        }

        /// <summary>
        /// Each reading starts as NA and keeps its last decoded value. post_process overwrites a
        /// field only when the buffer covers it, so a shorter later response leaves the trailing
        /// fields from an earlier one.
        /// </summary>
        private udsSOCSOH _soc = udsSOCSOH.InstanceNA();
        private udsSOCSOH _soh = udsSOCSOH.InstanceNA();
        private udsVoltage2 _vol = udsVoltage2.InstanceNA();
        private udsCurrent_100mA _curr = udsCurrent_100mA.InstanceNA();
        private udsIndVoltage _vol_delta = udsIndVoltage.InstanceNA();
        private udsTempreture _tmp_delta = udsTempreture.InstanceNA();
        private HostRunModeEnum _host_mode = HostRunModeEnum.not_availble;

        public UDSDIDQueryBCUBasicState()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x2800);
        }

        public override bool copyTo(UDSCommandBase other)
        {
            // 父类已经有了的信息
            if (!base.copyTo(other))
            {
                return false;
            }

            // A target of another type gets only the base-class copy, and true is still returned.
            if (other != null && other.GetType() == this.GetType())
            {
                UDSDIDQueryBCUBasicState _other = (UDSDIDQueryBCUBasicState)other;
                _other._soc = _soc.Copy();
                _other._soh = _soh.Copy();
                _other._vol = _vol.Copy();
                _other._curr = _curr.Copy();
                _other._vol_delta = _vol_delta.Copy();
                _other._tmp_delta = _tmp_delta.Copy();
                _other._host_mode = _host_mode.Copy();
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

            int start_index = 0;
            if (_rx_buffer.Length >= start_index + udsSOCSOH.SizeInBytes)
            {
                ushort soc = byte_arrary_to_uint16(_rx_buffer, start_index, true);
                _soc = new udsSOCSOH(soc);
            }

            start_index += udsSOCSOH.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsSOCSOH.SizeInBytes)
            {
                ushort soh = byte_arrary_to_uint16(_rx_buffer, start_index, true);
                _soh = new udsSOCSOH(soh);
            }

            start_index += udsSOCSOH.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsVoltage2.SizeInBytes)
            {
                ushort vol = byte_arrary_to_uint16(_rx_buffer, start_index, true);
                _vol = new udsVoltage2(vol);
            }

            start_index += udsVoltage2.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsCurrent_100mA.SizeInBytes)
            {
                ushort current_100ma = byte_arrary_to_uint16(_rx_buffer, start_index, true);
                _curr = new udsCurrent_100mA(current_100ma);
            }

            start_index += udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer.Length >= start_index + udsIndVoltage.SizeInBytes)
            {
                ushort voltage_delta = byte_arrary_to_uint16(_rx_buffer, start_index, true);
                _vol_delta = new udsIndVoltage(voltage_delta);
            }

            start_index += udsIndVoltage.SizeInBytes;
            // The temperature delta is read from a single byte at the current offset, while the
            // offset then advances by udsTempreture.SizeInBytes.
            if (_rx_buffer.Length >= start_index + udsTempreture.SizeInBytes)
            {
                byte tempreture_delta = _rx_buffer[start_index];
                _tmp_delta = new udsTempreture(tempreture_delta);
            }

            start_index += udsTempreture.SizeInBytes;
            // The run mode is one byte after the temperature delta. It is cast only when
            // Enum.IsDefined accepts it, that is 0 to 6 or 0xff. A byte such as 7 leaves
            // _host_mode at its previous value, which is not_availble if none was decoded.
            if (_rx_buffer.Length >= start_index + 1)
            {
                byte host_runmode = _rx_buffer[start_index];
                if (Enum.IsDefined(typeof(HostRunModeEnum), host_runmode))
                {
                    _host_mode = (HostRunModeEnum)host_runmode;
                }
            }
            start_index += 1;
        }

        /// <summary>
        /// The getters return the stored instances directly, so what they give depends on the last
        /// post_process call.
        /// </summary>
        public udsSOCSOH getSoc()
        {
            return _soc;
        }

        public udsSOCSOH getSoh()
        {
            return _soh;
        }

        public udsVoltage2 getVoltage()
        {
            return _vol;
        }

        public udsCurrent_100mA getCurrent()
        {
            return _curr;
        }

        public udsIndVoltage getVoltageDelta()
        {
            return _vol_delta;
        }

        public udsTempreture getTempretureDelta()
        {
            return _tmp_delta;
        }
        public HostRunModeEnum getHostRunMode()
        {
            return _host_mode;
        }
    }
}
