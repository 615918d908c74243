/*
 * Holds application settings read from app_config.json under the application base path. These are
 * the S3Server domain string and switches for diagnostic tracing, history data dumping, the
 * all-block dump with its block range, and soft calibration mode. getInstance reads the file once
 * and caches the object. Each property reads and writes its field directly, and writeToFile saves
 * the current values back through the base helper.
 */
using System.IO;
using Newtonsoft.Json;
using models.config_base;

namespace models.app_config
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AppConfiguration : JsonConfig_Base
    {
        [JsonProperty(PropertyName = "S3Server")]
        protected string _s3_server_domain;

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for this key is skipped, so the field keeps
        /// its default instead of the deserializer trying to store null in a bool.
        /// </summary>
        [JsonProperty(PropertyName = "EnableUDSTrace", NullValueHandling = NullValueHandling.Ignore)]
        protected bool _enable_uds_trace;

        /// <summary>
        /// 历史数据导出模式下会自动导出DiagnosisHistoryData ID
        /// </summary>
        [JsonProperty(PropertyName = "EnableHistoryDataDump", NullValueHandling = NullValueHandling.Ignore)]
        protected bool _enable_history_data_dump;

        /// <summary>
        /// 历史数据导出为0x00的诊断序列数据ID代表都读出。
        /// </summary>
        [JsonProperty(PropertyName = "EnableReadAllHistoryIDDump", NullValueHandling = NullValueHandling.Ignore)]
        protected bool _enable_all_history_id_dump;

        [JsonProperty(PropertyName = "EnableReadAllBlockHistoryIDDump", NullValueHandling = NullValueHandling.Ignore)]
        protected bool _enable_all_block_history_id_dump;

        /// <summary>
        /// Each block bound stays at -1 whenever the file omits its key or gives null.
        /// </summary>
        [JsonProperty(PropertyName = "AllBlockHistoryIDDumpStartBlockID", NullValueHandling = NullValueHandling.Ignore)]
        protected int _all_block_history_id_dump_start_blk_id = -1;

        [JsonProperty(PropertyName = "AllBlockHistoryIDDumpEndBlockID", NullValueHandling = NullValueHandling.Ignore)]
        protected int _all_block_history_id_dump_end_blk_id = -1;

        [JsonProperty(PropertyName = "EnableSoftCalibrationMode", NullValueHandling = NullValueHandling.Ignore)]
        protected bool _enable_soft_calibration_mode;

        private static volatile AppConfiguration _instance;

        /// <summary>
        /// 获取AppConfiguraitions的单例
        /// </summary>
        /// <returns></returns>
        public static AppConfiguration getInstance()
        {
            // Only the first call reads the file; later calls share that object, so setters on it
            // affect every later caller. readFromJsonFile, by contrast, reads the file and returns
            // a new object on each call.
            if (_instance == null)
            {
                _instance = readFromJsonFile();
            }

            return _instance;
        }

        protected AppConfiguration()
        {
            
        }

        public string s3ServerDomain { get { return _s3_server_domain; } set { _s3_server_domain = value; } }

        public bool enableUdsTrace { get { return _enable_uds_trace; } set { _enable_uds_trace = value; } }

        public bool enableHistoryDataDump { get { return _enable_history_data_dump; } set { _enable_history_data_dump = value; } }

        public bool enableReadAllBlockHistoryIdDump { get { return _enable_all_block_history_id_dump; } set { _enable_all_block_history_id_dump = value; } }

        public bool enableReadAllHistoryIdDump { get { return _enable_all_history_id_dump; } set { _enable_all_history_id_dump = value; } }

        public int allBlockHistoryIdDumpStartBlockId { get { return _all_block_history_id_dump_start_blk_id; } set { _all_block_history_id_dump_start_blk_id = value; } }

        public int allBlockHistoryIdDumpEndBlockId { get { return _all_block_history_id_dump_end_blk_id; } set { _all_block_history_id_dump_end_blk_id = value; } }

        public bool enableSoftCalibrationMode { get { return _enable_soft_calibration_mode; } set { _enable_soft_calibration_mode = value; } }

        /// <summary>
        /// Saves through write_to_file_tool and reports true every time that call returns.
        /// </summary>
        public bool writeToFile(string filename)
        {
            write_to_file_tool<AppConfiguration>(filename);

            return true;
        }

        public static AppConfiguration readFromJsonFile()
        {
            // Path.Combine joins the base path and the relative part, adding a separator only when
            // the base path does not end with one.
            return read_from_file<AppConfiguration>(Path.Combine(DORVORIA.Program.appBasePath, "app_config_file\\app_config.json"));
        }
    }
}
