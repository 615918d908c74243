/*
 * Holds the alarm code and alarm level name tables, loaded once from
 * alarm_config\alarm_map_table.json under the application base path. read_from_file fills the
 * marked fields, and the deserialization callback then copies both lists into dictionaries keyed
 * by code, which alarmMaps and levelMaps expose for lookups. The private constructor creates the
 * lists and the dictionaries, and the callback relies on them existing.
 */
using models.config_base;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace modules.alarm_process
{
    // {
    // "VersionMin": "1001",
    // "VersionMax": "9999",
    // "DID": 53187,
    // "AlarmLevelMapTable": [{
    //     "level_code": 1,
    //     "level_name": "Serious"
    // }, {
    //     "level_code": 2,
    //     "level_name": "Warning"
    // }, {
    //     "level_code": 3,
    //     "level_name": "Prompt"
    // }],
    // "AlarmMapTable": [{
    //     "dict_code": 1050697850,
    //     "dict_name": 3030800004
    // }, {
    //     "dict_code": 1049484856,
    //     "dict_name": 3030800028
    // }]
    // }

    [JsonObject(MemberSerialization.OptIn)]
    public sealed class alarmMapTable : JsonConfig_Base
    {
        private static alarmMapTable _instance;

        [JsonProperty(PropertyName = "VersionMin")]
        private string _version_min;

        [JsonProperty(PropertyName = "VersionMax")]
        private string _version_max;

        [JsonProperty(PropertyName = "DID")]
        private ushort _did;

        [JsonProperty(PropertyName = "AlarmLevelMapTable")]
        private List<alarmLevelMap> _level_map_list;

        [JsonProperty(PropertyName = "AlarmMapTable")]
        private List<alarmMap> _alarm_map_list;

        private readonly Dictionary<int, string> _alarm_map_dict;
        private readonly Dictionary<int, string> _level_map_dict;

        /// <summary>
        /// Loads on the first call and caches the result; if loading returns null, later calls try
        /// again.
        /// </summary>
        public static alarmMapTable getInstance()
        {
            return _instance ?? (_instance = create());
        }

        private alarmMapTable()
        {
            _alarm_map_list = new List<alarmMap>();
            _level_map_list = new List<alarmLevelMap>();

            _alarm_map_dict = new Dictionary<int, string>();
            _level_map_dict = new Dictionary<int, string>();
        }

        private static alarmMapTable create()
        {
            return read_from_file<alarmMapTable>(DORVORIA.Program.appBasePath + @"alarm_config\alarm_map_table.json");
        }

        public string versionMin { get { return _version_min; } }
        public string versionMax { get { return _version_max; } }
        public ushort did { get { return _did; } }
        public List<alarmLevelMap> levelMapList { get { return _level_map_list; } }
        public List<alarmMap> alarmMapList { get { return _alarm_map_list; } }

        /// <summary>
        /// Runs after the JSON fields are set. Dictionary.Add throws on a repeated key, so every
        /// alarm code and every level in the file must be unique.
        /// </summary>
        [OnDeserialized]
        internal void onDeserializedMethod(StreamingContext context)
        {
            // Clearing first means a repeated deserialization into the same object replaces the
            // entries instead of colliding with them.
            _alarm_map_dict.Clear();
            foreach (var map in _alarm_map_list)
            {
                _alarm_map_dict.Add(map.code, map.name);
            }

            _level_map_dict.Clear();
            foreach (var map in _level_map_list)
            {
                _level_map_dict.Add(map.level, map.name);
            }
        }

        public Dictionary<int, string> alarmMaps { get { return _alarm_map_dict; } }
        public Dictionary<int, string> levelMaps { get { return _level_map_dict; } }
    }
}
