/*
 * Request body for the burn ID query; queryBurnIdData fills every field, setting burnSys to "S3"
 * and both burnTool and deviceId to the tool's MAC string.
 */
namespace modules.http_data_def
{
    public class Http_Query_BurnID_Data
    {
        /// <summary>
        /// Carries the strHwid passed to startDownloadFirmware.
        /// </summary>
        public string hwid;

        /// <summary>
        /// 固件ID
        /// </summary>
        public string fwid;

        /// <summary>
        /// 登录ID
        /// </summary>
        public int userId;
        
        /// <summary>
        /// 烧录系统
        /// </summary>
        public string burnSys;

        /// <summary>
        /// 烧录工具
        /// </summary>
        public string burnTool;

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
