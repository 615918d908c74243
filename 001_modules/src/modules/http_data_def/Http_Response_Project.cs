/*
 * Deserializes the server's project description, a reply envelope of rscode and rsmsg (firmware
 * list plus project), and turns the project into label/value rows for display. getProjectInfoList
 * first copies the fields into UI_Project_Data, adding unit text to the four electrical values. It
 * then serializes that model, reads it back as a string dictionary and swaps each JSON key for
 * ResourceCulture.GetString of that key. Rows follow the declaration order of UI_Project_Data's
 * fields, so reordering those fields reorders the display. GetProjectInfo_ResetList runs the same
 * conversion on an empty model to give blank rows.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace modules.http_data_def
{
    using DORVORIA.Common;
    using ControlLibs;

    [JsonObject(MemberSerialization.OptIn)]
    public class Http_Response_Project {
        /// <summary>
        /// Pre-creating custom keeps custom.nameEn in convert_to_ui_data from throwing when the
        /// reply omits custom or sends it as null, because NullValueHandling.Ignore then leaves
        /// this instance in place.
        /// </summary>
        public Http_Response_Project() {
            custom = new Http_Response_Custom();
        }

        [JsonProperty(PropertyName = "batteryNum",
            NullValueHandling = NullValueHandling.Ignore)]
        public string batteryNum { get; set; }

        [JsonProperty(PropertyName = "batteryPack",
            NullValueHandling = NullValueHandling.Ignore)]
        public string batteryPack { get; set; }

        [JsonProperty(PropertyName = "batteryPackStr",
            NullValueHandling = NullValueHandling.Ignore)]
        public string batteryPackStr { get; set; }

        [JsonProperty(PropertyName = "batteryType",
            NullValueHandling = NullValueHandling.Ignore)]
        public string batteryType { get; set; }

        [JsonProperty(PropertyName = "batteryTypeStr",
            NullValueHandling = NullValueHandling.Ignore)]
        public string batteryTypeStr { get; set; }

        [JsonProperty(PropertyName = "boxNum",
            NullValueHandling = NullValueHandling.Ignore)]
        public int boxNum { get; set; }

        /// <summary>
        /// Only nameEn is read from this object, and it becomes the COMPANY_NAME row.
        /// </summary>
        [JsonProperty(PropertyName = "custom",
            NullValueHandling = NullValueHandling.Ignore)]
        public Http_Response_Custom custom { get; set; }

        [JsonProperty(PropertyName = "driveType",
            NullValueHandling = NullValueHandling.Ignore)]
        public string driveType { get; set; }

        [JsonProperty(PropertyName = "driveTypeStr",
            NullValueHandling = NullValueHandling.Ignore)]
        public string driveTypeStr { get; set; }

        [JsonProperty(PropertyName = "id",
            NullValueHandling = NullValueHandling.Ignore)]
        public int id { get; set; }

        [JsonProperty(PropertyName = "projecNote",
            NullValueHandling = NullValueHandling.Ignore)]
        public string projecNote { get; set; }

        [JsonProperty(PropertyName = "projectDescription",
            NullValueHandling = NullValueHandling.Ignore)]
        public string projectDescription { get; set; }

        [JsonProperty(PropertyName = "projectName",
            NullValueHandling = NullValueHandling.Ignore)]
        public string projectName { get; set; }

        [JsonProperty(PropertyName = "projectNo",
            NullValueHandling = NullValueHandling.Ignore)]
        public string projectNo { get; set; }

        [JsonProperty(PropertyName = "ratedAh",
            NullValueHandling = NullValueHandling.Ignore)]
        public string ratedAh { get; set; }

        [JsonProperty(PropertyName = "ratedKwh",
            NullValueHandling = NullValueHandling.Ignore)]
        public string ratedKwh { get; set; }

        [JsonProperty(PropertyName = "singleVoltage",
            NullValueHandling = NullValueHandling.Ignore)]
        public string singleVoltage { get; set; }

        [JsonProperty(PropertyName = "status",
            NullValueHandling = NullValueHandling.Ignore)]
        public int status { get; set; }

        [JsonProperty(PropertyName = "totalVoltage",
            NullValueHandling = NullValueHandling.Ignore)]
        public string totalVoltage { get; set; }

        [JsonProperty(PropertyName = "vehicleFactory",
            NullValueHandling = NullValueHandling.Ignore)]
        public string vehicleFactory { get; set; }

        [JsonProperty(PropertyName = "vehicleType",
            NullValueHandling = NullValueHandling.Ignore)]
        public string vehicleType { get; set; }

        /// <summary>
        /// Appends units to the raw strings: ratedAh "100" becomes "100 Ah" and totalVoltage "512"
        /// becomes "512 V". A missing value still gets its suffix, since null + " Ah" gives " Ah".
        /// </summary>
        private UI_Project_Data convert_to_ui_data() {
            return new UI_Project_Data() {
                batteryNum = batteryNum,
                batteryPackStr = batteryPackStr,
                batteryTypeStr = batteryTypeStr,
                boxNum = boxNum,
                customName = custom.nameEn,
                driveTypeStr = driveTypeStr,
                projectName = projectName,
                projectNo = projectNo,
                ratedAh = ratedAh + " Ah",
                ratedKwh = ratedKwh + " kWh",
                singleVoltage = singleVoltage + " V",
                totalVoltage = totalVoltage + " V",
                vehicleFactory = vehicleFactory,
                vehicleType = vehicleType
            };
        }

        /// <summary>
        /// Uses a JSON round trip to turn the model's fields into pairs. Every JsonProperty name
        /// must exist as a resource key, because it is passed straight to ResourceCulture.GetString
        /// to make the label. The int boxNum is converted to a string by ToObject, so 3 becomes
        /// "3".
        /// </summary>
        private static System.Collections.Generic.List<KeyValuePairProperty> project_info_to_ui_imp(UI_Project_Data uiData) {
            System.Collections.Generic.IEnumerable<KeyValuePairProperty> m =
                JObject.Parse(JsonConvert.SerializeObject(uiData)).ToObject<Dictionary<string, string>>()
                    .Select(
                        item =>
                                new KeyValuePairProperty(
                                    ResourceCulture.GetString(item.Key), item.Value));
            return m.ToList();
        }

        public System.Collections.Generic.List<KeyValuePairProperty> getProjectInfoList() {
            return project_info_to_ui_imp(convert_to_ui_data());
        }

        /// <summary>
        /// Starts from an all-default UI_Project_Data, so no unit suffixes are added. Every string
        /// row holds null and the box count row shows "0".
        /// </summary>
        public static System.Collections.Generic.List<KeyValuePairProperty> GetProjectInfo_ResetList() {
            Http_Response_Project http_Response_Project = new Http_Response_Project();
            return project_info_to_ui_imp(new UI_Project_Data());
        }
    }

    /// <summary>
    /// Shape of rsmsg in a successful project lookup reply: the firmware list and the project.
    /// </summary>
    public class Http_Response_Rsmsg {
        public System.Collections.Generic.List<Http_Response_FwInfo> fwlist { get; set; }

        public Http_Response_Project project { get; set; }
    }

    /// <summary>
    /// Outer reply envelope; rscode is kept as text, matching how s3HttpQuery parses it with
    /// int.Parse.
    /// </summary>
    public class Http_Response_RootObject {
        public string rscode {
            get;
            set;
        }

        public Http_Response_Rsmsg rsmsg {
            get;
            set;
        }
    }

    /// <summary>
    /// Display model whose JSON names double as resource keys for the row labels. Because of OptIn,
    /// only fields marked JsonProperty become rows.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UI_Project_Data {
        [JsonProperty(PropertyName = "COMPANY_NAME")]
        public string customName;

        [JsonProperty(PropertyName = "PROJECT_NAME")]
        public string projectName;

        [JsonProperty(PropertyName = "PROJECT_NUMBER")]
        public string projectNo;

        [JsonProperty(PropertyName = "ELECTRIC_CORE_TYPE")]
        public string batteryTypeStr;

        [JsonProperty(PropertyName = "ELECTRIC_CORE_PACKAGE")]
        public string batteryPackStr;

        [JsonProperty(PropertyName = "SERIES_PARALLEL_CONNECTION_NUMBER")]
        public string batteryNum;

        [JsonProperty(PropertyName = "UNIT_VOLTAGE")]
        public string singleVoltage;

        [JsonProperty(PropertyName = "RATED_TOTAL_VOLTAGE")]
        public string totalVoltage;

        [JsonProperty(PropertyName = "RATED_CAPACITY")]
        public string ratedAh;

        [JsonProperty(PropertyName = "RATED_ENERGY")]
        public string ratedKwh;

        /// <summary>
        /// Being an int, this row always has a value ("0" when unset), unlike the string rows.
        /// </summary>
        [JsonProperty(PropertyName = "NUMBER_OF_BATTERY_BOXES")]
        public int boxNum;

        [JsonProperty(PropertyName = "DYNAMIC_TYPE")]
        public string driveTypeStr;

        [JsonProperty(PropertyName = "VEHICLE_TYPE")]
        public string vehicleType;

        [JsonProperty(PropertyName = "CAR_FACTORY_NAME")]
        public string vehicleFactory;
    }
}
