/*
 * Describes a firmware record returned by the server and a customer record. The Description
 * attributes mark which firmware properties are shown. getDescriptionList returns their label
 * texts, and getDescriptionValueList returns the current values using the same filter. Both read
 * GetProperties on the class and keep only properties that have a DescriptionAttribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace modules.http_data_def
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Http_Response_FwInfo
    {
        /// <summary>
        /// Only the seven properties with a Description appear in the two lists. createUserId,
        /// fileCode, id and status are left out.
        /// </summary>
        [Description("FWID")]
        [JsonProperty(PropertyName = "fwid", NullValueHandling = NullValueHandling.Ignore)]
        public string fwid { get; set; }

        [Description("DEVICE_TYPE")]
        [JsonProperty(PropertyName = "deviceCode", NullValueHandling = NullValueHandling.Ignore)]
        public string deviceCode { get; set; }

        [Description("SOFTWARE_VERSION_NUMBER")]
        [JsonProperty(PropertyName = "orderVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string orderVersion { get; set; }

        [Description("SOFTWARE_NUMBER")]
        [JsonProperty(PropertyName = "scid", NullValueHandling = NullValueHandling.Ignore)]
        public string scid { get; set; }

        [Description("UPLOAD_PERSON")]
        [JsonProperty(PropertyName = "createUser", NullValueHandling = NullValueHandling.Ignore)]
        public string createUser { get; set; }

        [Description("UPLOAD_TIME")]
        [JsonProperty(PropertyName = "createTime", NullValueHandling = NullValueHandling.Ignore)]
        public string createTime { get; set; }

        [Description("REMARKS")]
        [JsonProperty(PropertyName = "fwNote", NullValueHandling = NullValueHandling.Ignore)]
        public string fwNote { get; set; }

        [JsonProperty(PropertyName = "createUserId", NullValueHandling = NullValueHandling.Ignore)]
        public string createUserId { get; set; }

        [JsonProperty(PropertyName = "fileCode", NullValueHandling = NullValueHandling.Ignore)]
        public string fileCode { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int id { get; set; }

        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public int status { get; set; }

        /// <summary>
        /// Returns each Description text as written, for example "FWID" for fwid.
        /// </summary>
        public static List<string> getDescriptionList()
        {
            return (from mi in (typeof(Http_Response_FwInfo).GetProperties())
                    select parse_attributes(mi)).Where(da => da != null).Select(da => da.Description).ToList();
        }

        /// <summary>
        /// Returns the first DescriptionAttribute declared on the member itself, without looking at
        /// inherited attributes, or null when there is none.
        /// </summary>
        private static DescriptionAttribute parse_attributes(MemberInfo type)
        {
            object[] attrs = type.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length == 0)
            {
                return null;
            }
            else
            {
                return attrs[0] as DescriptionAttribute;
            }
        }

        /// <summary>
        /// Applies the same Description filter, so each value sits at the same index as its label.
        /// A null property gives string.Empty, so an unset fwNote appears as "".
        /// </summary>
        public List<string> getDescriptionValueList()
        {
            return (from p_da in (from pi in GetType().GetProperties() select new { pi, da = parse_attributes(pi) }).Where(c => c.da != null) select p_da.pi.GetValue(this, null) into val select val == null ? string.Empty : val.ToString()).ToList<string>();
        }
    }

    /// <summary>
    /// A customer record with a number, an id, names in two languages and a status. Null JSON
    /// values are skipped, so unset members keep their defaults.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Http_Response_Custom
    {
        [JsonProperty(PropertyName = "customerNo", NullValueHandling = NullValueHandling.Ignore)]
        public string customerNo { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int id { get; set; }

        [JsonProperty(PropertyName = "nameEn", NullValueHandling = NullValueHandling.Ignore)]
        public string nameEn { get; set; }

        [JsonProperty(PropertyName = "nameZh", NullValueHandling = NullValueHandling.Ignore)]
        public string nameZh { get; set; }

        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public int status { get; set; }
    }
}
