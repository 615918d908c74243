/*
 * Declares callback delegate types with the C calling convention, so unmanaged code can call back
 * into managed handlers.
 */
using System.Runtime.InteropServices;
using static uds_comm.interop.UDSWrapper;

namespace uds_comm.interop
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void appRxIndicationDelegate(ref App_uds_rx_buff_type ptrAppUdsRxBuff);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void appBlockEventProcessDelegate();

}
