/*
 * Loads the alarm code table and the alarm level table from a JSON file into one shared instance,
 * created on first use. It then turns the two lists it read into integer-keyed lookup
 * dictionaries. Each list entry is a small read-only pair whose fields are filled only from JSON.
 * The OnDeserialized hook rebuilds both dictionaries once the lists are filled, so callers look
 * names up through AlarmMapTable and LevelMapTable instead of scanning the lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DORVORIA.ext_tools;
using models.config_base;

//     for updated 2017/4/21
namespace models.dtu_alarm_map_table
{
    /// <summary>
    /// One row of the level table: an integer level read from "level_code" and its display name
    /// from "level_name". Because serialization is opt-in, only the attributed fields are read or
    /// written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class dtuAlarmLevelMap
    {
        [JsonProperty(PropertyName = "level_code")]
        protected int _level_code;

        [JsonProperty(PropertyName = "level_name")]
        protected string _level_name;

        public int level { get { return _level_code; } }

        public string name { get { return _level_name; } }

        public override string ToString()
        {
            return string.Format("level: {0}, name: {1}", _level_code, _level_name);
        }
    }

    /// <summary>
    /// One row of the alarm table, with the same shape as the level row: the code comes from
    /// "dict_code" and the name from "dict_name".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class dtuAlarmMap
    {
        [JsonProperty(PropertyName = "dict_code")]
        protected int _dict_code;

        [JsonProperty(PropertyName = "dict_name")]
        protected string _dict_name;

        public int code { get { return _dict_code; } }

        public string name { get { return _dict_name; } }

        public override string ToString()
        {
            return string.Format("code: {0}, name: {1}", _dict_code, _dict_name);
        }
    }

    /// <summary>
    /// 示例字典
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DTUAlarmMapTable : JsonConfig_Base
    {
        // new design
        [JsonProperty(PropertyName = "levelMaps")]
        protected List<dtuAlarmLevelMap> _level_map_list;

        [JsonProperty(PropertyName = "MapTable")]
        protected List<dtuAlarmMap> _alarm_map_list;

        // for quick search
        protected Dictionary<int, string> _alarm_map_dict;
        protected Dictionary<int, string> _level_map_dict;

        /// <summary>
        /// 获取DTU_Alarm_Map_Table单例
        /// 2017/4/21
        /// </summary>
        /// <returns></returns>
        public static DTUAlarmMapTable getInstance()
        {
            // The first call reads the file under the application base path. Every later call
            // returns that cached object and never rereads the file.
            if (_instance == null)
            {
                _instance = createFromFile(DORVORIA.Program.appBasePath + "alarm_config\\dtu_alarm_map_table.json");
            }
            return _instance;
        }

        private static volatile DTUAlarmMapTable _instance = null;
        private static readonly object syslock = new object();

        protected DTUAlarmMapTable()
        {
            _alarm_map_dict = new Dictionary<int, string>();
            _alarm_map_list = new List<dtuAlarmMap>();
            _level_map_list = new List<dtuAlarmLevelMap>();
            _level_map_dict = new Dictionary<int, string>();
        }
        
        public static new DTUAlarmMapTable createFromFile(string filePath)
        {
            return read_from_file<DTUAlarmMapTable>(filePath);
        }

        /// <summary>
        /// Runs after Json.NET has filled both lists, so the dictionaries are cleared and refilled
        /// to match the file exactly. Dictionary.Add throws on a repeated key, so two entries with
        /// the same dict_code, or the same level_code, make loading fail rather than one entry
        /// replacing the other.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            _alarm_map_dict.Clear();

            foreach (dtuAlarmMap e in _alarm_map_list)
            {
                _alarm_map_dict.Add(e.code, e.name);
            }

            _level_map_dict.Clear();

            foreach (dtuAlarmLevelMap e in _level_map_list)
            {
                _level_map_dict.Add(e.level, e.name);
            }
        }

        public Dictionary<int, String> AlarmMapTable { get { return _alarm_map_dict; } }
        public Dictionary<int, String> LevelMapTable { get { return _level_map_dict; } }
    }
}
