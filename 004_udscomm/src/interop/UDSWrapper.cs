/*
 * Wraps the native UDS library. app_start_m converts the JSON CAN configuration into a packed
 * struct with unmanaged arrays, passes it with a receive callback to uds_init and frees the
 * arrays. A volatile started flag then gates app_transmit_m, which copies the request into
 * unmanaged memory, calls app_transmit, copies the response struct back and frees each block it
 * allocated. app_stop_m calls uds_deinit, and calls must go start, transmit, stop.
 */
using System;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

using models.config_base;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        /// <summary>
        /// app_transmit_m returns Err_Transmit_NotStarted itself when no session is running.
        /// </summary>
        public const int Err_Transmit_Fail = -2;
        public const int Err_Transmit_Timeout = -1;
        public const int Err_Transmit_NotStarted = -3;

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void uds_deinit();

        /// <summary>
        /// app_start_m treats a return of 0 as success.
        /// </summary>
        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int uds_init(ref Can_piParam_Type piParam, [MarshalAs(UnmanagedType.FunctionPtr)]appRxIndicationDelegate fn);

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int app_transmit(byte txSduId, IntPtr ptrBuffer, ushort length, uint timeOutMs, IntPtr ptrResponse);

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_dongle_mode_data();

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_dongle_mode_calibration();

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_dongle_mode_fixture();  

        [DllImport("udslib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_dongle_mode_nomal(); 

        /// <summary>
        /// Allocates a block of Marshal.SizeOf bytes and copies the struct into it; the caller owns
        /// the block and must release it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr marshalToPointer(object data)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, ptr, false);          
            return ptr;
        }

        public static T marshalToStruct<T>(IntPtr buf) where T : struct
        {
            return (T)Marshal.PtrToStructure(buf, typeof(T));
        }

        /// <summary>
        /// Builds the native config from the JSON one: scalars are copied, and each of the four
        /// managed arrays is written into its own AllocHGlobal block with its length stored as a
        /// byte count. The caller must release those blocks with local_piParam_free, and the method
        /// always returns true.
        /// </summary>
        protected bool clr_piParam_to_local_piParam(Can_piParam_Type_Json clrParam, out Can_piParam_Type piParam)
        {
            int i;
            int rxpdu_array_size = clrParam.canif_piParam.pCanIf_Rxpdu_piParam_Array.Length;
            int txpdu_array_size = clrParam.canif_piParam.pCanIf_Txpdu_piParam_Array.Length;
            int sizeof_rxpdu = Marshal.SizeOf(typeof(CanIf_Rxpdu_piParam_Type));
            int sizeof_txpdu = Marshal.SizeOf(typeof(CanIf_Txpdu_piParam_Type));
            IntPtr ptr;

            //for canif, in local type, it's no struct to store size and pointer. so if we have to do it by ourself
            piParam.canif_piParam.rxPdu_Host = clrParam.canif_piParam.rxPdu_Host;
            piParam.canif_piParam.txPdu_Host = clrParam.canif_piParam.txPdu_Host;
            //first we set the size
            piParam.canif_piParam.rxpdu_piParam_Array_Size = (byte)rxpdu_array_size;   
            piParam.canif_piParam.txpdu_piParam_Array_Size = (byte)txpdu_array_size;  
            
            //then we malloc
            piParam.canif_piParam.pCanIf_Rxpdu_piParam_Array = Marshal.AllocHGlobal(sizeof_rxpdu * rxpdu_array_size);
            piParam.canif_piParam.pCanIf_Txpdu_piParam_Array = Marshal.AllocHGlobal(sizeof_txpdu * txpdu_array_size);
            
            //last we copy them to the block
            ptr = piParam.canif_piParam.pCanIf_Rxpdu_piParam_Array;
            // Each record is written at a running pointer that advances by the marshalled size,
            // forming a contiguous native array; three 8-byte Rx entries land at offsets 0, 8 and
            // 16.
            for (i = 0; i < rxpdu_array_size; i++)
            {
                Marshal.StructureToPtr(clrParam.canif_piParam.pCanIf_Rxpdu_piParam_Array[i], ptr, false);
                ptr += sizeof_rxpdu;
            }

            ptr = piParam.canif_piParam.pCanIf_Txpdu_piParam_Array;
            for (i = 0; i < txpdu_array_size; i++)
            {
                Marshal.StructureToPtr(clrParam.canif_piParam.pCanIf_Txpdu_piParam_Array[i], ptr, false);
                ptr += sizeof_txpdu;
            }



            //for cantp with the same progress
            int rxnsdu_array_size = clrParam.cantp_piParam.pCanTp_RxNsdu_piParam_Array.Length;
            int txnsdu_array_size = clrParam.cantp_piParam.pCanTp_TxNsdu_piParam_Array.Length;
            int sizeof_rxnsdu = Marshal.SizeOf(typeof(CanTp_RxNsdu_piParam_Type));
            int sizeof_txnsdu = Marshal.SizeOf(typeof(CanTp_TxNsdu_piParam_Type));

            piParam.cantp_piParam.host_Tp_RxNPduId = clrParam.cantp_piParam.host_Tp_RxNPduId;
            piParam.cantp_piParam.rxnsdu_piParam_Array_Size = (byte)rxnsdu_array_size;
            piParam.cantp_piParam.txnsdu_piParam_Array_Size = (byte)txnsdu_array_size;

            piParam.cantp_piParam.pCanTp_RxNsdu_piParam_Array = Marshal.AllocHGlobal(sizeof_rxnsdu * rxnsdu_array_size);
            piParam.cantp_piParam.pCanTp_TxNsdu_piParam_Array = Marshal.AllocHGlobal(sizeof_txnsdu * txnsdu_array_size);

            // CanTp records are 3 bytes each, so two Rx N-SDUs land at offsets 0 and 3.
            ptr = piParam.cantp_piParam.pCanTp_RxNsdu_piParam_Array;
            for (i = 0; i < rxnsdu_array_size; i++)
            {
                Marshal.StructureToPtr(clrParam.cantp_piParam.pCanTp_RxNsdu_piParam_Array[i], ptr, false);
                ptr += sizeof_rxnsdu;
            }

            ptr = piParam.cantp_piParam.pCanTp_TxNsdu_piParam_Array;
            for (i = 0; i < txnsdu_array_size; i++)
            {
                Marshal.StructureToPtr(clrParam.cantp_piParam.pCanTp_TxNsdu_piParam_Array[i], ptr, false);
                ptr += sizeof_txnsdu;
            }

            //copy device type
            piParam.CanDeviceType = clrParam.can_device_type;

            piParam.EnableRxMasterCbNotify = clrParam.enable_rx_master_cb_notify;
            return true;
        }

        /// <summary>
        /// Releases the four blocks from clr_piParam_to_local_piParam; the pointer fields are left
        /// as they were, so the same struct must not be freed again.
        /// </summary>
        protected void local_piParam_free(ref Can_piParam_Type piParam)
        {
            Marshal.FreeHGlobal(piParam.canif_piParam.pCanIf_Rxpdu_piParam_Array);
            Marshal.FreeHGlobal(piParam.canif_piParam.pCanIf_Txpdu_piParam_Array);
            Marshal.FreeHGlobal(piParam.cantp_piParam.pCanTp_RxNsdu_piParam_Array);
            Marshal.FreeHGlobal(piParam.cantp_piParam.pCanTp_TxNsdu_piParam_Array);
        }
    }

    public partial class UDSWrapper
    {
        /// <summary>
        /// Volatile so each thread reads the latest value; it is set only when uds_init returns 0
        /// and is cleared by app_stop_m.
        /// </summary>
        private volatile bool _app_started = false;         

        /// <summary>
        /// Holding the callback in a field keeps the delegate reachable by the garbage collector
        /// while native code holds only its function pointer.
        /// </summary>
        private appRxIndicationDelegate _rx_ind_cb;

        public bool Started
        {
            get { return _app_started; }
        }

        public void app_stop_m()
        {
            // Stopping without a running session is a no-op, so uds_deinit runs only after a
            // successful init.
            if (_app_started == false) { return; }

            uds_deinit();

            _app_started = false;
        }

        public void app_start_m(UDSWrapper.Can_piParam_Type_Json piParamJson, appRxIndicationDelegate fn)
        {
            // A second start while running is ignored, so a new configuration and callback take
            // effect only after app_stop_m.
            if (_app_started == true) { return; }

            Can_piParam_Type piParam;
            clr_piParam_to_local_piParam(piParamJson, out piParam);

            _rx_ind_cb = fn;
            if(0==uds_init(ref piParam, _rx_ind_cb))
            { 
                _app_started = true;
            }

            // The unmanaged arrays are freed as soon as uds_init returns, whether it succeeded or
            // not, so they are valid only during that call.
            local_piParam_free(ref piParam);
        }

        public int app_transmit_m(byte txSduId, byte[] buffer, ushort length, uint timeOutMs, out App_uds_rx_buff_type Response)
        {
            int result = -1;
            App_uds_rx_buff_type struct_;
            IntPtr ptr_rsp, ptr_tx;

            // Without a session the caller gets an empty response and Err_Transmit_NotStarted, and
            // no native call is made.
            if (_app_started == false)
            {
                Response = new App_uds_rx_buff_type(0);
                return Err_Transmit_NotStarted;
            }

            struct_ = new App_uds_rx_buff_type(0);
            ptr_rsp = marshalToPointer(struct_); //new only for rx buffer


            ptr_tx = IntPtr.Zero;
            try
            {
                // Marshal.SizeOf of a byte is 1, so the block is buffer.Length bytes; an empty
                // buffer throws at buffer[0], and the catch then frees the response block before
                // rethrowing.
                ptr_tx = Marshal.AllocHGlobal(Marshal.SizeOf(buffer[0]) * buffer.Length);
                Marshal.Copy(buffer, 0, ptr_tx, buffer.Length);
                result = UDSWrapper.app_transmit(txSduId, ptr_tx, length, timeOutMs, ptr_rsp);  
            }
            catch
            {
                // On an exception the response block is freed here and the exception rethrown, so
                // the second try is skipped and the block is freed once.
                Marshal.FreeHGlobal(ptr_rsp);
                throw;
            }
            finally
            {
                if (IntPtr.Zero != ptr_tx)
                {
                    Marshal.FreeHGlobal(ptr_tx);
                }
            }

            //marshal it to struct
            try
            {
                struct_ = marshalToStruct<App_uds_rx_buff_type>(ptr_rsp);
            }
            finally
            {
                if (IntPtr.Zero != ptr_rsp)
                {
                    Marshal.FreeHGlobal(ptr_rsp);
                }
            }

            //transfer to an out struct
            Response = struct_;
            // The native status is returned unchanged, and the response is returned alongside it
            // whatever the status is.
            return result;
        }

        /// <summary>
        /// Forwards to native code without checking Started and discards the native return value;
        /// the three methods below follow the same pattern.
        /// </summary>
        public void app_set_dongle_mode_data_m()
        {
            set_dongle_mode_data();
        }

        public void app_set_dongle_mode_calibration_m()
        {
            set_dongle_mode_calibration();
        }

        public void app_set_dongle_mode_fixture_m()
        {
            set_dongle_mode_fixture();
        }

        public void app_set_dongle_mode_nomal_m()
        {
            set_dongle_mode_nomal();
        }

    }
}
