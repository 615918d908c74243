/*
 * Packs two callback delegates into a sequential struct, marshalling each as a native function
 * pointer.
 */
using System.Runtime.InteropServices;

using Newtonsoft.Json;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        //local type struct all "rx" function func "rx ignore".
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct App_init_data_type
        {
            /// <summary>
            /// Field order fixes the order of the pointers in native memory.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public appRxIndicationDelegate ptr_rx_indication_cbk;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public appBlockEventProcessDelegate ptr_block_event_process;
        }
    }
}
