/*
 * JSON entry of the level table that pairs a numeric alarm level with its display name; with
 * OptIn, only the two marked fields are read.
 */
using Newtonsoft.Json;

namespace modules.alarm_process
{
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


    [JsonObject(MemberSerialization.OptIn)]
    public class alarmLevelMap
    {
        /// <summary>
        /// Filled by the deserializer from level_code and exposed read-only through level.
        /// </summary>
        [JsonProperty(PropertyName = "level_code")]
        protected int _level_code;
        
        [JsonProperty(PropertyName = "level_name")]
        protected string _level_name;

        public int level
        {
            get { return _level_code; }
        }
        
        public string name
        {
            get { return _level_name; }
        }

        public override string ToString()
        {
            return string.Format("level: {0}, name: {1}", _level_code, _level_name);
        }
    }
}
