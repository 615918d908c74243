/*
 * Defines the JSON form of the CAN stack configuration and the packed struct handed to native
 * code; clr_piParam_to_local_piParam fills Can_piParam_Type from Can_piParam_Type_Json. With
 * opt-in serialization only fields marked JsonProperty are read or written, and reading and
 * writing go through the JsonConfig_Base helpers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

using models.config_base;

namespace uds_comm.interop
{
    public partial class UDSWrapper
    {
        //CLR type struct only
        [JsonObject(MemberSerialization.OptIn)]
        public class Can_piParam_Type_Json : JsonConfig_Base
        {
            // new add for 2018-10  debug for can_driver reception. if 1 for normal, 0 for immediately forward to xcpHost
            [JsonProperty(PropertyName = "EnableRxMasterCbNotify", NullValueHandling = NullValueHandling.Ignore)]
            public UInt32 enable_rx_master_cb_notify = 0;

            [JsonProperty(PropertyName = "CanIf_Param")]
            public CanIf_piParam_Type_Json canif_piParam;

            [JsonProperty(PropertyName = "CanTp_Param")]
            public CanTp_piParam_Type_Json cantp_piParam;

            /// <summary>
            /// Always returns true once the base helper returns.
            /// </summary>
            public bool writeToFile(string filename)
            {
                this.write_to_file_tool<Can_piParam_Type_Json>(filename);
                return true;
            }

            public static Can_piParam_Type_Json readFromJsonFile(string strFileName)
            {
                return JsonConfig_Base.read_from_file<Can_piParam_Type_Json>(strFileName);
            }

            //new add to determine using which device. can-driver or offter
            [JsonProperty(PropertyName = "CanDeviceType", NullValueHandling = NullValueHandling.Ignore)]
            public UInt32 can_device_type = 4; //0 for nicanfd, 1 for kvaser, 2 4502 zgc unionman libusb-0.1, 3 libusb-1.0, 4 wbducx

            /// <summary>
            /// clr_piParam_to_local_piParam copies CanDeviceType and EnableRxMasterCbNotify into
            /// the native struct but not this list.
            /// </summary>
            [JsonProperty(PropertyName = "CanDevTypeList", NullValueHandling = NullValueHandling.Ignore)]
            public List<canDevTypeList> can_devtype_list = new List<canDevTypeList>();

            [JsonObject(MemberSerialization.OptIn)]
            public class canDevTypeList
            {
                /// <summary>
                /// Json.NET fills these private fields through their JsonProperty attributes, and
                /// the public getters expose them read-only.
                /// </summary>
                [JsonProperty(PropertyName = "dev")]
                private String _dev;
                [JsonProperty(PropertyName = "type")]
                private UInt32 _type;

                public String dev { get { return _dev;} }
                public UInt32 type { get { return _type;} }
            }
        };

        //local type struct only
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Can_piParam_Type
        {
            /// <summary>
            /// With Pack=1 and sequential layout, field order fixes the native memory layout:
            /// device type first, then the notify flag, then the CanIf and CanTp blocks, which
            /// differs from the JSON class's field order.
            /// </summary>
            public UInt32 CanDeviceType;
            public UInt32 EnableRxMasterCbNotify;
            public CanIf_piParam_Type canif_piParam;
            public CanTp_piParam_Type cantp_piParam;
        };




    }
}
