/*
 * Declares the CanIf part of the configuration: per-PDU CAN id entries that serve both as JSON
 * items and as packed native records, a JSON holder with managed arrays, and a native holder that
 * replaces those arrays with counts and unmanaged pointers filled by clr_piParam_to_local_piParam.
 */
using System;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        /// <summary>
        /// Values for the group field of the PDU entries.
        /// </summary>
        public const int canifCanidGroupMaster = 0;
        public const int canifCanidGroupSlave = 1;
        public const int canifCanidGroupDongle = 2;

        //local/CLR same time struct
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanIf_Rxpdu_piParam_Type
        {
            /// <summary>
            /// Pack=1 keeps this record at 8 bytes, a UInt32 id followed by an int group, which is
            /// the stride used when copying arrays to unmanaged memory.
            /// </summary>
            [JsonProperty(PropertyName = "CanId")]
            public UInt32 Canid;
            [JsonProperty(PropertyName = "group", NullValueHandling = NullValueHandling.Ignore)]
            public int group;
        };

        //local/CLR same time struct
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanIf_Txpdu_piParam_Type
        {
            [JsonProperty(PropertyName = "CanId")]
            public UInt32 Canid;
            [JsonProperty(PropertyName = "group", NullValueHandling = NullValueHandling.Ignore)]
            public int group;
        };



        //CLR type struct only
        [JsonObject(MemberSerialization.OptIn)]
        public struct CanIf_piParam_Type_Json
        {
            [JsonProperty(PropertyName = "TxPdu_Host")]
            public UInt32 txPdu_Host;
            [JsonProperty(PropertyName = "RxPdu_Host")]
            public UInt32 rxPdu_Host;
            [JsonProperty(PropertyName = "CanIf_RxPdu_Param_Array")]
            public CanIf_Rxpdu_piParam_Type[] pCanIf_Rxpdu_piParam_Array;
            [JsonProperty(PropertyName = "CanIf_TxPdu_Param_Array")]
            public CanIf_Txpdu_piParam_Type[] pCanIf_Txpdu_piParam_Array;
        };

        //local type struct only
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CanIf_piParam_Type
        {
            /// <summary>
            /// Counts are single bytes, so array lengths are cast to byte during conversion and
            /// wrap above 255; with Pack=1 the pointers follow the two UInt32 host fields without
            /// padding.
            /// </summary>
            public byte rxpdu_piParam_Array_Size;
            public byte txpdu_piParam_Array_Size;

            public UInt32 txPdu_Host;
            public UInt32 rxPdu_Host;
            public IntPtr pCanIf_Rxpdu_piParam_Array;
            public IntPtr pCanIf_Txpdu_piParam_Array;

        };
    }
}
