/*
 * Gives names to the transmit result codes: zero is ok and the other members reuse the error
 * constants of UDSWrapper.
 */
namespace uds_comm.interop
{
    // udslib.dll app_transmit 的返回值
    public static class UDSLibWrapper
    {
        public enum AppTransmitRet : int
        {
            ok = 0,
            timeout = UDSWrapper.Err_Transmit_Timeout,
            send_fail = UDSWrapper.Err_Transmit_Fail,
            uds_not_started = UDSWrapper.Err_Transmit_NotStarted,
        }
    }
}
