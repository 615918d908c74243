/*
 * Supplies the UI colours used to mark differing values and unsaved values, the info table
 * highlight and frame, and tab header backgrounds. They are read once from a JSON file into a
 * shared instance. The constructor holds built-in values, and getInstance caches whatever
 * loadFromJsonFile returns for all later callers.
 */
using System.Drawing;
using Newtonsoft.Json;
using models.config_base;
using System.IO;

namespace models.color_config
{
    /// <summary>
    /// Only the five attributed private colour fields take part in JSON. Each public property
    /// simply returns one of them.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AppColorConfig : JsonConfig_Base
    {
        [JsonProperty(PropertyName = "DiffColor")]
        private Color _clr_diff;
        [JsonProperty(PropertyName = "NotSavedColor")]
        private Color _clr_not_saved;
        [JsonProperty(PropertyName = "InfoTableHighLightBackColor")]
        private Color _clr_info_table_highlight;
        [JsonProperty(PropertyName = "InfoTableFrameColor")]
        private Color _clr_info_table_frame;
        [JsonProperty(PropertyName = "C1TabHeaderBackColor")]
        private Color _clr_c1_tab_header_back;

        /// <summary>
        /// 获取AppColorConfig单例
        /// 2018-6-8
        /// </summary>
        /// <returns></returns>
        public static AppColorConfig getInstance()
        {
            if (_instance == null)
            {
                _instance = loadFromJsonFile();
            }
            return _instance;
        }

        private static volatile AppColorConfig _instance = null;
        private static readonly object syslock = new object();
        
        public Color clrDiff { get { return _clr_diff; } }

        public Color clrNotSaved { get { return _clr_not_saved; } }

        public Color clrInfoTableHighLight { get { return _clr_info_table_highlight; } }

        public Color clrInfoTableFrame { get { return _clr_info_table_frame; } }

        public Color c1TabHeaderBackColor { get { return _clr_c1_tab_header_back; } }

        /// <summary>
        /// Built-in colour values. For example, the not-saved colour is opaque RGB (255, 216, 0),
        /// and the info table highlight follows the system Control colour, so it changes with the
        /// Windows theme.
        /// </summary>
        protected AppColorConfig()
        {
            _clr_diff = Color.FromArgb(0x15, 0xC2, 0x3C);
            _clr_not_saved = Color.FromArgb(0xFF, 0xD8, 0x00);
            _clr_info_table_highlight = System.Drawing.SystemColors.Control;
            _clr_info_table_frame = Color.FromArgb(0x79, 0x79, 0x79);
            _clr_c1_tab_header_back = Color.FromArgb(0xBB, 0xCE, 0xE6);
        }

        /// <summary>
        /// The folder is created first, so it exists on every run even before any colour file has
        /// been placed in it. The file is then read through the shared JSON base helper.
        /// </summary>
        private static AppColorConfig loadFromJsonFile()
        {
            string _configFileFolder = DORVORIA.Program.appBasePath + "app_color_config\\";

            if (!Directory.Exists(_configFileFolder))
            {
                Directory.CreateDirectory(_configFileFolder);
            }

            string _configFilePath = _configFileFolder + "app_color_config.json";

            return read_from_file<AppColorConfig>(_configFilePath);
        }
    }
}
