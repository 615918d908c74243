/*
 * Builds UDS ECUReset requests (service 0x11), with the reset-type byte supplied by each subclass.
 * It also reads back the negative response code when the ECU refuses. post_process trims the
 * receive buffer, and getNrcCode indexes into that trimmed buffer, so it should be called only
 * after processing.
 */
namespace uds_comm
{
    public class UDSDIDResetBCUBase : UDSCommandBase
    {
        public UDSDIDResetBCUBase(byte subCmd)
        {
            this.Add((byte)0x11);
            this.Add(subCmd);
        }
        internal override void post_process()
        {
            base.post_process();
            this._rx_buffer = this.get_trimed_rx_buff();
        }
        /// <summary>
        /// In a negative reply the code is at index 2. Returns 0 for a reply that is not negative
        /// or is shorter than three bytes.
        /// </summary>
        public byte getNrcCode()
        {
            if (this.isNegativeResponse == false)
                return 0;
            if (this._rx_buffer.Length < 3)
                return 0;
            return this._rx_buffer[2];
        }
        /// <summary>
        /// These are standard UDS response codes: sub-function not supported, incorrect length or
        /// format, conditions not correct, and sub-function not supported in the active session.
        /// </summary>
        public static byte _nrc_not_support = (byte)0x12;
        public static byte _nrc_len_error = (byte)0x13;
        public static byte _nrc_condition_fail = (byte)0x22;
        public static byte _nrc_not_support_in_current_mode = 0x7e;
    }
    public class UDSDIDResetBCU : UDSDIDResetBCUBase
    {
        /// <summary>
        /// Reset type 0x01 is the standard UDS hard reset.
        /// </summary>
        public UDSDIDResetBCU()
            : base(0x01)
        {
            _debug_print_switch = false;
        }
    }
    public class UDSDIDUpgradeResetBCU : UDSDIDResetBCUBase
    {
        public UDSDIDUpgradeResetBCU()
            : base(0x60)
        {
            _debug_print_switch = false;
        }
    }
    public class UDSDIDDataModeResetBCU : UDSDIDResetBCUBase
    {
        public UDSDIDDataModeResetBCU()
            : base(0x61)
        {
            _debug_print_switch = false;
        }
    }
}
