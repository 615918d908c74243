/*
 * Requests data identifier 0x0ED2 and decodes a frequency word and a duty-cycle word in
 * post_process. The results are cached in fields that the getters return and copyTo transfers. A
 * later null, negative or short reply leaves the affected fields at their previous values.
 */
using System;
using uds;
using System.Ex.Utils;
namespace uds_comm
{
    public class UDSDIDChargingCPStatus : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Both cached values start as N/A, so the getters return N/A until a positive reply has
        /// been decoded.
        /// </summary>
        udsFrequency _cp_pwm = udsFrequency.InstanceNA();//cp
        udsDutyCycle _cp_dutycycle = udsDutyCycle.InstanceNA();


        public UDSDIDChargingCPStatus() : base()
        {
            _debug_print_switch = false;
            Add((UInt16)0x0ED2);

        }

        /// <summary>
        /// Fields are copied only after the base copy succeeds, and only into an object of exactly
        /// this runtime type.
        /// </summary>
        public override bool copyTo(UDSCommandBase other)
        {
            if (!base.copyTo(other)) return false;
            if (other != null && other.GetType() == GetType())
            {
                var o_other = (UDSDIDChargingCPStatus)other;
                o_other._cp_dutycycle = _cp_dutycycle;
                o_other._cp_pwm = _cp_pwm;
            }
            return true;
        }

        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null || !isPositiveResponse) return;
            int _data_idx = 0;
            if (_rx_buffer.Length >= (_data_idx + udsFrequency.SizeInBytes))
            {
                ushort value = byte_arrary_to_uint16(_rx_buffer, _data_idx, true);
                _cp_pwm = new udsFrequency(value);

            }
            _data_idx += udsFrequency.SizeInBytes;
            // The duty cycle sits right after the frequency word. It is decoded only if the
            // payload also covers it.
            if (_rx_buffer.Length >= (_data_idx + udsDutyCycle.SizeInBytes))
            {
                ushort value = byte_arrary_to_uint16(_rx_buffer, _data_idx, true); ;
                _cp_dutycycle = new udsDutyCycle(value);
            }


        }

        public udsFrequency getCPPwm()
        {
            return _cp_pwm;
        }

        public udsDutyCycle getCPDutyCycle()
        {
            return _cp_dutycycle;
        }
    }
}
