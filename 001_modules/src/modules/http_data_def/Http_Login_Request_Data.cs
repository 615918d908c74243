/*
 * Defines the data shapes for server login, logout and project queries, plus an immutable result
 * holder. baseResponseType keeps a status code, the response text and a link-failure flag, all
 * fixed at construction. The request classes serialize public fields under the names given by
 * their JsonProperty attributes. The login response ignores JSON nulls, so its string fields keep
 * their string.Empty defaults.
 */
using Newtonsoft.Json;

namespace modules.http_data_def
{
    /// <summary>
    /// All three fields are readonly and are set only in the constructor.
    /// </summary>
    public class baseResponseType
    {
        private readonly int _code;
        private readonly string _response;
        private readonly bool _is_net_link_fail;

        public baseResponseType(int code, string respString, bool isNetLinkFail)
        {
            _code = code;
            _response = respString;
            _is_net_link_fail = isNetLinkFail;
        }

        /// <summary>
        /// For example, code 200 with response "ok" gives "modules.http_data_def.baseResponseType
        /// 200, ok". For a derived class, the derived type's full name is used.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}, {2}", GetType(), _code, _response);
        }

        #region 属性
        public int code
        {
            get { return _code; }
        }

        public string response
        {
            get { return _response; }
        }

        public bool isNetLinkFail
        {
            get { return _is_net_link_fail; }
        }
        #endregion
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class Http_Login_Request_Data
    {
        [JsonProperty(PropertyName = "loginName")]
        public string loginName;
        [JsonProperty(PropertyName = "loginPwd")]
        public string loginPwd;
        [JsonProperty(PropertyName = "loginType")]
        public string loginType;
        /// <summary>
        /// The C# field name differs from the wire name: this value is sent as "deviceId".
        /// </summary>
        [JsonProperty(PropertyName = "deviceId")]
        public string macAddress;
    }

    /// <summary>
    /// The string argument sets the attribute's Id. Member serialization stays opt-out, so all
    /// public fields take part.
    /// </summary>
    [JsonObject("rsmsg")]
    public class Http_Login_Positive_Response_Data
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null leaves the field at its initializer, and null
        /// fields are omitted when serializing.
        /// </summary>
        [JsonProperty(PropertyName = "createTime", NullValueHandling = NullValueHandling.Ignore)]
        public string createTime = string.Empty;
        [JsonProperty(PropertyName = "createUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int createUserId;
        [JsonProperty(PropertyName = "customerId", NullValueHandling = NullValueHandling.Ignore)]
        public int customerId;
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int id;
        [JsonProperty(PropertyName = "lastLoginIp", NullValueHandling = NullValueHandling.Ignore)]
        public string lastLoginIp = string.Empty;
        [JsonProperty(PropertyName = "lastLoginTime", NullValueHandling = NullValueHandling.Ignore)]
        public string lastLoginTime = string.Empty;
        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public int status;
        [JsonProperty(PropertyName = "tokenId", NullValueHandling = NullValueHandling.Ignore)]
        public string tokenId = string.Empty;
        [JsonProperty(PropertyName = "updateTime", NullValueHandling = NullValueHandling.Ignore)]
        public string updateTime = string.Empty;
        [JsonProperty(PropertyName = "updateUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int updateUserId;
        [JsonProperty(PropertyName = "userAccount", NullValueHandling = NullValueHandling.Ignore)]
        public string userAccount = string.Empty;
        [JsonProperty(PropertyName = "userEmail", NullValueHandling = NullValueHandling.Ignore)]
        public string userEmail = string.Empty;
        [JsonProperty(PropertyName = "userName", NullValueHandling = NullValueHandling.Ignore)]
        public string userName = string.Empty;
        [JsonProperty(PropertyName = "userPwd", NullValueHandling = NullValueHandling.Ignore)]
        public string userPwd = string.Empty;
        [JsonProperty(PropertyName = "userTel", NullValueHandling = NullValueHandling.Ignore)]
        public string userTel = string.Empty;
        [JsonProperty(PropertyName = "userType", NullValueHandling = NullValueHandling.Ignore)]
        public int userType;
    }

    /// <summary>
    /// Identifies the session to end by user id, device id and token.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Http_Logout_Request_Data
    {
        [JsonProperty(PropertyName = "userId")]
        public int userId;
        [JsonProperty(PropertyName = "deviceId")]
        public string deviceId;
        [JsonProperty(PropertyName = "tokenId")]
        public string tokenId;
    }

    /// <summary>
    /// There are no attributes here, so the public field names are used as the JSON names.
    /// </summary>
    public class Http_Query_Project_Data
    {
        public string hwid;
        public int userId;
        public string deviceId;
        public string tokenId;
    }
}
