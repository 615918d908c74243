/*
 * Lazily loads one JSON file holding two byte-to-text tables, one for modem run states and one for
 * SIM carriers, and keeps the first loaded object as a shared instance. Lookups fall back to "N/A"
 * for unlisted bytes. Loading and saving both create the containing folder first.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace models.dtu_config
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DtuConfig : config_base.JsonConfig_Base
    {
        private static volatile DtuConfig _instance = null;
        public static readonly object syslock = new object();

        [JsonProperty(PropertyName = "DtuRunStatusDicts")]
        private Dictionary<byte, string> _dtu_run_status_dicts;

        /// <summary>
        /// string.Concat adds no separator, so the file path is appBasePath followed directly by
        /// the relative text.
        /// </summary>
        private static readonly string _file_path = string.Concat(DORVORIA.Program.appBasePath, @"dtu_config\dtu_config.json");
        [JsonProperty(PropertyName = "SimVenderDicts")]
        private Dictionary<byte, string> _sim_vender_dicts;

        public static DtuConfig getInstance()
        {
            // Loads once; later calls return the cached object.
            if (_instance == null) _instance = loadFromJsonFile();
            return _instance;
        }

        public Dictionary<byte, string> dtuRunStatusDicts { get { return _dtu_run_status_dicts; } }
        public Dictionary<byte, string> simVenderDicts { get { return _sim_vender_dicts; } }

        public string parseRunStatus(byte runStatus)
        {
            if (!_dtu_run_status_dicts.ContainsKey(runStatus)) return "N/A";
            return _dtu_run_status_dicts[runStatus];
        }

        public string parseVender(byte venderCode)
        {
            if (!_sim_vender_dicts.ContainsKey(venderCode)) return "N/A";
            return _sim_vender_dicts[venderCode];
        }

        public DtuConfig()
        {
            _dtu_run_status_dicts = new Dictionary<byte, string>();
            _sim_vender_dicts = new Dictionary<byte, string>();
        }

        public void saveToJsonFile()
        {
            // Creating the folder first lets the write go ahead on a first run, before the folder
            // exists.
            string folderName = Path.GetDirectoryName(_file_path);

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            write_to_file_tool<DtuConfig>(_file_path);
        }

        private static DtuConfig loadFromJsonFile()
        {
            string folderName = Path.GetDirectoryName(_file_path);

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            return read_from_file<DtuConfig>(_file_path);
        }

    }
}
