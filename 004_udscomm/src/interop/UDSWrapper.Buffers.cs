/*
 * Declares the fixed-size rx and tx blocks exchanged with the native UDS library, laid out byte by
 * byte with no padding.
 */
using System.Runtime.InteropServices;

using Newtonsoft.Json;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        public const int APP_UDS_RX_BUFF_SIZE = 1024;
        public const int APP_UDS_TX_BUFF_SIZE = 1024;

        //CLR type struct only "rx" buffer
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct App_uds_rx_buff_type
        {
            public byte rxpduid;
            public ushort length;
            /// <summary>
            /// With Pack = 1 there is no padding, so the rx block is 1 + 2 + 1024 = 1027 bytes and
            /// the tx block 2 + 4 + 1024 = 1030.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = APP_UDS_RX_BUFF_SIZE)]
            public byte[] buffer;

            /// <summary>
            /// Allocates the full 1024-byte array, the length the ByValArray marshalling declares;
            /// rxpduid starts at 0.
            /// </summary>
            public App_uds_rx_buff_type(ushort Length)
            {
                length = Length;
                rxpduid = 0;
                buffer = new byte[APP_UDS_RX_BUFF_SIZE];
            }
        }


        //CLR type struct only "tx" buffer
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct App_uds_tx_buff_type
        {
            public ushort length;
            public uint timeout_ms;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = APP_UDS_TX_BUFF_SIZE)]
            public byte[] buffer;

            public App_uds_tx_buff_type(ushort Length)
            {
                length = Length;
                // 600 ms, the same default as UDSCommandBase.TimeOutMs.
                timeout_ms = 600;
                buffer = new byte[APP_UDS_TX_BUFF_SIZE];
            }
        }
    }
}
