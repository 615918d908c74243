/*
 * Describes one controller model as read from JSON: its id and name, its output and
 * detection-input counts, its lists of measurement channels, and one relay entry per relay. Each
 * relay entry holds a table of allowed function codes and a current code. The current code starts
 * at the relay's idle code after loading and changes only through internal setters. The profile's
 * relay methods apply one code per relay position, the fake code, or the idle code to every relay,
 * and getAvailRelay returns copies of the relays whose current code is non-zero.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using models.config_base;
using Newtonsoft.Json;

using System.Linq;

namespace models.bcu_model
{
    /// <summary>
    /// One relay's function settings. fake_id is the code applied in placeholder mode, idle_id is
    /// the code applied when no function is read back, and function_list maps each allowed code to
    /// its description.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class relayFunctionConfig
    {
        [JsonProperty(PropertyName = "fake_id")]
        protected int _fake_func_id;

        [JsonProperty(PropertyName = "idle_id")]
        protected int _idle_func_id;

        [JsonProperty(PropertyName = "function_list")]
        protected Dictionary<int, string> _function_dict;
        /// <summary>
        /// Not serialized. Holds the code applied most recently; 0 is stored whenever an invalid
        /// code was requested.
        /// </summary>
        protected int _current_func_id;

        /// <summary>
        /// After loading, every relay starts at its idle code, so a freshly read profile reports
        /// idle functions until a setter runs.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            _current_func_id = _idle_func_id;
        }

        /// <summary>
        /// If function_list is absent from the JSON, this empty dictionary stays in place and no
        /// code counts as valid.
        /// </summary>
        public relayFunctionConfig()
        {
            _function_dict = new Dictionary<int, string>();
            _current_func_id = 0;
        }

        /// <summary>
        /// 检查功能代码是否有效
        /// </summary>
        /// <param name="funcId"></param>
        /// <returns></returns>
        protected bool is_func_id_valid(int funcId)
        {
            // A key-membership test on the function table: it is true only when funcId is one of
            // the table's keys.
            return _function_dict.Any((x) =>
            {
                return funcId == x.Key;
            });
        }

        /// <summary>
        /// 获取虚拟功能代码
        /// </summary>
        public int fakeFuncId
        {
            get { return _fake_func_id; }
        }

        /// <summary>
        /// 获取闲置功能代码
        /// </summary>
        public int idleFuncId
        {
            get { return _idle_func_id; }
        }

        /// <summary>
        /// 获取当前功能代码
        /// </summary>
        public int currentFunc
        {
            get { return _current_func_id; }
        }

        /// <summary>
        /// 检查当前功能代码是否有效
        /// </summary>
        public bool isCurrentFuncValid
        {
            get
            {
                return is_func_id_valid(_current_func_id);
            }
        }

        /// <summary>
        /// 获取当前配置代码描述字符串
        /// </summary>
        public string currentFuncString
        {
            get
            {
                // Example: with function_list {1: "A", 2: "B"} and current code 2, the result is
                // "B". With current code 0 and no key 0, the result is "UNKNOWN".
                if (is_func_id_valid(_current_func_id))
                {
                    return _function_dict[_current_func_id];
                }
                else
                {
                    return "UNKNOWN";
                }
            }
        }
        
        /// <summary>
        /// 设置当前继电器的功能
        /// 注意只有型号管理器可以执行此操作
        /// </summary>
        /// <param name="funcId">功能ID</param>
        /// <returns></returns>
        internal bool set_current_func(int funcId)
        {
            // A code outside the table is not stored. The current code drops to 0 and false is
            // returned, so a bad code also clears an earlier valid one. Example: with table keys
            // {1, 2} and current code 1, set_current_func(7) leaves the current code at 0.
            if (is_func_id_valid(funcId))
            {
                this._current_func_id = funcId;
                return true;
            }
            else
            {
                this._current_func_id = 0;
                return false;
            }
        }
    }

    /// <summary>
    /// Holds only a display name for one hv_list entry. The name is empty when the JSON gives none.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class hvConfig
    {
        public string name { get { return _name; } }

        [JsonProperty(PropertyName = "name")]
        protected string _name = string.Empty;
    }

    /// <summary>
    /// A named measurement channel with a present flag. The next three classes repeat the same
    /// shape for charge port temperature, Hall current and shunt current.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class obVoltageMeasure
    {
        [JsonProperty(PropertyName = "name")]
        private string _name;
        [JsonProperty(PropertyName = "present")]
        private bool _present;

        public string name { get { return (_name); } }
        public bool present { get { return (_present); } }
    };

    [JsonObject(MemberSerialization.OptIn)]
    public class chargeTempMeasure
    {
        [JsonProperty(PropertyName = "name")]
        private string _name;
        [JsonProperty(PropertyName = "present")]
        private bool _present;

        public string name { get { return (_name); } }
        public bool present { get { return (_present); } }
    };

    [JsonObject(MemberSerialization.OptIn)]
    public class hallCurrentMeasure
    {
        [JsonProperty(PropertyName = "name")]
        private string _name;
        [JsonProperty(PropertyName = "present")]
        private bool _present;

        public string name { get { return (_name); } }
        public bool present { get { return (_present); } }
    };

    [JsonObject(MemberSerialization.OptIn)]
    public class shuntCurrentMeasure
    {
        [JsonProperty(PropertyName = "name")]
        private string _name;
        [JsonProperty(PropertyName = "present")]
        private bool _present;

        public string name { get { return (_name); } }
        public bool present { get { return (_present); } }
    };

    [JsonObject(MemberSerialization.OptIn)]
    public class hlssOutMeasureConfig
    {
        /// <summary>
        /// One entry of hlss_out_list: a name and a list of flags. presentList returns the stored
        /// list itself, so callers can change it in place.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class singleHlssOutConfig
        {
            [JsonProperty(PropertyName = "name")]
            private string _name;
            [JsonProperty(PropertyName = "mem_present_list")]
            private List<bool> _present_list;

            public singleHlssOutConfig()
            {
                _present_list = new List<bool>();
                _name = string.Empty;
            }

            public string name { get { return (_name); } }
            public List<bool> presentList { get { return (_present_list); } }
        };

        /// <summary>
        /// memList and hlssOutList also return the stored lists rather than new ones.
        /// </summary>
        [JsonProperty(PropertyName = "mem_list")]
        private List<string> _mem_list;
        [JsonProperty(PropertyName = "hlss_out_list")]
        private List<singleHlssOutConfig> _hlss_out_list;
        
        public hlssOutMeasureConfig()
        {
            _hlss_out_list = new List<singleHlssOutConfig>();
            _mem_list = new List<string>();
        }

        public List<string> memList { get { return (_mem_list); } }
        public List<singleHlssOutConfig> hlssOutList { get { return (_hlss_out_list); } }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class bcuProfile : JsonConfig_Base
    {
        [JsonProperty(PropertyName = "model_id")]
        protected int _model_id;

        [JsonProperty(PropertyName = "model_name")]
        protected string _model_name = string.Empty;

        [JsonProperty(PropertyName = "hss_out_num")]
        protected int _hss_out_num;

        [JsonProperty(PropertyName = "lss_out_num")]
        protected int _lss_out_num;

        [JsonProperty(PropertyName = "di_detect_num")]
        protected int _di_detect_num;

        [JsonProperty(PropertyName = "sw_detect_num")]
        protected int _sw_detect_num;

        [JsonProperty(PropertyName = "an_detect_num")]
        protected int _an_detect_num;

        /// <summary>
        /// The list fields are internal so the profile manager can reach them. Relay positions in
        /// this list are the indexes used by relay_set_func.
        /// </summary>
        [JsonProperty(PropertyName = "relay_list")]
        internal List<relayFunctionConfig> _relay_config_list;

        [JsonProperty(PropertyName = "ob_vol_list")]
        internal List<obVoltageMeasure> _ob_vol_list;

        [JsonProperty(PropertyName = "hv_list")]
        internal List<hvConfig> _hv_list;

        [JsonProperty(PropertyName = "charge_port_temp_list")]
        internal List<chargeTempMeasure> _charge_port_temp_list;

        [JsonProperty(PropertyName = "hall_measure_list")]
        internal List<hallCurrentMeasure> _hall_measure_list;

        [JsonProperty(PropertyName = "shunt_measure_list")]
        internal List<shuntCurrentMeasure> _shunt_measure_list;

        [JsonProperty(PropertyName = "hlss_out_data")]
        internal hlssOutMeasureConfig _hlss_out_measure_config;

        /// <summary>
        /// Every list starts empty, so a profile file that leaves out any of these keys still
        /// exposes empty collections instead of null.
        /// </summary>
        public bcuProfile()
        {
            _relay_config_list = new List<relayFunctionConfig>();
            _ob_vol_list = new List<obVoltageMeasure>();
            
            _hv_list = new List<hvConfig>();
            _charge_port_temp_list = new List<chargeTempMeasure>();
            _hall_measure_list = new List<hallCurrentMeasure>();
            
            _shunt_measure_list = new List<shuntCurrentMeasure>();
            _hlss_out_measure_config = new hlssOutMeasureConfig();
        }

        /// <summary>
        /// 获得已使用的继电器配置
        /// </summary>
        /// <returns></returns>
        public List<relayFunctionConfig> getAvailRelay()
        {
            // Relays whose current code is 0 are left out, and 0 is the value set_current_func
            // stores for an invalid code. Each kept relay is added as the result of Copy() rather
            // than as the stored object. A null relay list gives an empty result.
            List<relayFunctionConfig> newList = new List<relayFunctionConfig>();
            if (_relay_config_list == null)
            {
                return newList;
            }
            newList.AddRange(
                _relay_config_list.Where(x => x.currentFunc != 0).Select(x => x.Copy())
                );
            return newList;
        }

        /// <summary>
        /// 设置继电器功能
        /// </summary>
        /// <param name="relayId"></param>
        /// <param name="funcId"></param>
        /// <returns></returns>
        internal bool relay_set_func(int relayId, int funcId)
        {
            if (_relay_config_list == null)
            {
                return false;
            }

            // relayId is a zero-based position in relay_list, not a function code. A negative or
            // past-the-end position returns false and changes nothing.
            if (relayId < 0 || relayId >= _relay_config_list.Count)//超出
            {
                return false;
            }

            return _relay_config_list[relayId].set_current_func(funcId);
        }

        /// <summary>
        /// 设置所有继电器为虚拟配置
        /// </summary>
        internal void relay_set_to_fake_func()
        {
            if (_relay_config_list == null)
            {
                return;
            }

            // Each relay takes its own fake code. A relay whose fake code is not in its function
            // table ends at 0 and then drops out of getAvailRelay.
            foreach (var relay in _relay_config_list)
            {
                relay.set_current_func(relay.fakeFuncId);
            }
        }

        /// <summary>
        /// 设置所有继电器为闲置配置
        /// </summary>
        internal void relay_set_to_idle_func()
        {
            if (_relay_config_list == null)
            {
                return;
            }

            // Works like the fake case but with each relay's idle code. An idle code missing from
            // its table likewise leaves the relay at 0.
            foreach (var relay in _relay_config_list)
            {
                relay.set_current_func(relay.idleFuncId);
            }
        }

        public int modelId
        {
            get { return (_model_id); }
        }

        public string modelName
        {
            get { return _model_name; }
        }

        public int hssNum { get { return _hss_out_num; } }
        public int lssNum { get { return _lss_out_num; } }

        public int diDetectNum { get { return _di_detect_num; } }
        public int swDetectNum { get { return _sw_detect_num; } }

        public int aiDetectNum { get { return _an_detect_num; } }

        public List<hvConfig> hvList
        {
            get { return _hv_list; }
        }


        public List<obVoltageMeasure> obVoltageList
        {
            get { return _ob_vol_list; }
        }

        public List<chargeTempMeasure> chargePortTempMeasureList
        {
            get { return _charge_port_temp_list; }
        }

        public List<hallCurrentMeasure> hallCurrentMeasureList
        {
            get { return _hall_measure_list; }
        }

        public List<shuntCurrentMeasure> shuntCurrentMeasureList
        {
            get { return _shunt_measure_list; }
        }

        public hlssOutMeasureConfig hlssOutConfig
        {
            get { return _hlss_out_measure_config; }
        }
    }
}
