/*
 * Declares the CanTp part of the configuration in the same split as CanIf: three-byte N-SDU
 * records used both in JSON and as packed native elements, a JSON holder with managed arrays, and
 * a native holder carrying byte counts and unmanaged array pointers that
 * clr_piParam_to_local_piParam allocates and local_piParam_free releases.
 */
using System;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        //local/CLR same time struct
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanTp_RxNsdu_piParam_Type
        {
            /// <summary>
            /// Pack=1 makes the record exactly 3 bytes, so consecutive records sit 3 bytes apart in
            /// the unmanaged array.
            /// </summary>
            [JsonProperty(PropertyName = "CanTpChannelId")]
            public byte CanTpChannelId;
            [JsonProperty(PropertyName = "CanTpRxNPduId")]
            public byte CanTpRxNPduId;
            [JsonProperty(PropertyName = "CanTpTxFcNPduId")]
            public byte CanTpTxFcNPduId;

            /// <summary>
            /// Assigns the fields in their layout order: channel, receive N-PDU, then flow-control
            /// transmit N-PDU.
            /// </summary>
            public CanTp_RxNsdu_piParam_Type(byte chanId, byte rxNpduId, byte txFcNpduId)
            {
                CanTpChannelId = chanId;
                CanTpRxNPduId = rxNpduId;
                CanTpTxFcNPduId = txFcNpduId;
            }
        };

        //local/CLR same time struct
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanTp_TxNsdu_piParam_Type
        {
            /// <summary>
            /// Mirrors the receive record with the transmit N-PDU and the flow-control receive
            /// N-PDU, and is also 3 bytes when packed.
            /// </summary>
            [JsonProperty(PropertyName = "CanTpChannelId")]
            public byte CanTpChannelId;
            [JsonProperty(PropertyName = "CanTpTxNPduId")]
            public byte CanTpTxNPduId;
            [JsonProperty(PropertyName = "CanTpRxFcNPduId")]
            public byte CanTpRxFcNPduId;
            public CanTp_TxNsdu_piParam_Type(byte chanId, byte txNpduId, byte rxFcNpduId)
            {
                CanTpChannelId = chanId;
                CanTpTxNPduId = txNpduId;
                CanTpRxFcNPduId = rxFcNpduId;
            }
        };

        //CLR type struct only
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanTp_piParam_Type_Json
        {
            [JsonProperty(PropertyName = "host_Tp_RxNPduId")]
            public byte host_Tp_RxNPduId;
            [JsonProperty(PropertyName = "CanTp_RxNsdu_Param_Array")]
            public CanTp_RxNsdu_piParam_Type[] pCanTp_RxNsdu_piParam_Array;
            [JsonProperty(PropertyName = "CanTp_TxNsdu_Param_Array")]
            public CanTp_TxNsdu_piParam_Type[] pCanTp_TxNsdu_piParam_Array;
        };

        //local type struct only
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CanTp_piParam_Type
        {
            /// <summary>
            /// Three single bytes precede the two pointers with no padding under Pack=1; the counts
            /// wrap for arrays longer than 255 elements.
            /// </summary>
            public byte host_Tp_RxNPduId;
            public byte rxnsdu_piParam_Array_Size;
            public byte txnsdu_piParam_Array_Size;
            public IntPtr pCanTp_RxNsdu_piParam_Array;
            public IntPtr pCanTp_TxNsdu_piParam_Array;

        };

    }
}
