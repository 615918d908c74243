/*
 * Request body for reporting a burn result; post_burn_id fills all fields, while
 * postBurnResultData sets only burnId and result, leaving userId 0 and the other strings null.
 */
namespace modules.http_data_def
{
    public class Http_Post_BurnID_Data
    {
        /// <summary>
        /// 烧录ID
        /// </summary>
        public string burnId;

        /// <summary>
        /// 烧录结果
        /// </summary>
        public int result;

        /// <summary>
        /// 登录ID
        /// </summary>
        public int userId;

        /// <summary>
        /// 设备ID  固定为烧录工具mac
        /// </summary>
        public string deviceId;

        /// <summary>
        /// 登录身份认证码
        /// </summary>
        public string tokenId;
    }
}
