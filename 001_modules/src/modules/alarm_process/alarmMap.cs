/*
 * JSON entry of the alarm table that pairs an integer code with a name; alarmMapTable turns the
 * list of these entries into a code-to-name dictionary.
 */
using Newtonsoft.Json;

namespace modules.alarm_process
{
    // "AlarmMapTable": [{
    //      "dict_code": 1050697850,
    //     "dict_name": 3030800004
    // }, {
    //     "dict_code": 1049484856,
    //     "dict_name": 3030800028
    // }]

    [JsonObject(MemberSerialization.OptIn)]
    public class alarmMap
    {
        [JsonProperty(PropertyName = "dict_code")]
        protected int _dict_code;
        
        /// <summary>
        /// Declared as text, so a numeric dict_name in the JSON is stored as a string.
        /// </summary>
        [JsonProperty(PropertyName = "dict_name")]
        protected string _dict_name;

        public int code
        {
            get { return _dict_code; }
        }

        public string name
        {
            get { return _dict_name; }
        }
        
        public override string ToString()
        {
            return string.Format("code: {0}, name: {1}", _dict_code, _dict_name);
        }
    }
}
