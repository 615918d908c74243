/*
 * Request body posted to download firmware; queryFirmware fills fwid, the MAC string as deviceId,
 * and the login token.
 */
namespace modules.http_data_def
{
    public class Query_Firmware_By_Fwid_Data
    {
        /// <summary>
        /// 固件ID
        /// </summary>
        public string fwid;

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
