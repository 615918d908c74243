/*
 * Turns raw device status values into text using lookup tables loaded from one JSON file.
 * protocolParser is a lazily created single instance whose JSON properties hold six table objects,
 * and callers fetch a table through its getter and ask it for a description. The exact-value
 * tables (system state, lock status, hardware version, diagnosis) do a dictionary lookup with a
 * fallback. The awake signal table treats each key as a bit mask. The charge status table walks a
 * list of entries over a bit array, and each entry picks one of two bit tests by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace models.protocol
{
    /// <summary>
    /// Lookup from a single state byte to its text. It is filled from the "map" JSON property and
    /// stays empty until then.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcSystemState
    {
        /// <summary>
        /// system state map
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        private Dictionary<byte, string> _map;

        internal ptcSystemState()
        {
            _map = new Dictionary<byte, string>();
        }
        public Dictionary<byte, string> mapTable
        {
            get { return _map; }
        }



        /// <summary>
        /// 获得系统状态描述
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public string getStateString(byte state)
        {
            // An unknown state falls back to "N/A" instead of throwing, so an unlisted code from
            // the device still displays.
            if (_map.ContainsKey(state)) return _map[state];
            return "N/A";
        }

    }

    /// <summary>
    /// Each key is a bit mask rather than a single value, so one signal byte can match several
    /// entries at once.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcSystemAwakeSignal
    {
        /// <summary>
        /// system awake signal(In byte) map
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        private Dictionary<byte, string> _map;

        internal ptcSystemAwakeSignal()
        {
            _map = new Dictionary<byte, string>();
        }
        public Dictionary<byte, string> mapTable
        {
            get { return _map; }
        }


        /// <summary>
        /// 解析唤醒信号
        /// </summary>
        /// <param name="bitValue">byte</param>
        /// <returns></returns>
        public List<string> getSignalStrings(byte bitValue)
        {
            // A key matches when all of its bits are set in bitValue; e.g. keys 0x01, 0x02 and
            // 0x04 with bitValue 0x05 yield the texts of 0x01 and 0x04. A key of 0 always matches,
            // and results follow the dictionary's key order.
            return _map.Keys.Where(x => (x & bitValue) == x).Select(x => _map[x]).ToList();
        }

        /// <summary>
        /// An empty match list gives an empty string.
        /// </summary>
        public string getSignalCombineString(byte bitValue, string delimeter = ", ")
        {
            List<string> list = getSignalStrings(bitValue);
            return string.Join(delimeter, list.ToArray());
        }

        public List<bool> getAllAwakeSignalStatus(byte bitValue)
        {
            // Yields one flag per key in mapTable.Keys order, so index n here lines up with the
            // nth key of mapTable.
            return _map.Keys.Select(x => (bitValue & x) == x).ToList();
        }
    }

    /// <summary>
    /// Exact-value lookup like the system state table, falling back to "N/A" for unlisted bytes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcElecLockStatus
    {
        /// <summary>
        /// electric lock status map
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        private Dictionary<byte, string> _map;
        internal ptcElecLockStatus()
        {
            _map = new Dictionary<byte, string>();
        }

        public Dictionary<byte, string> mapTable
        {
            get { return _map; }
        }

        public string geteLockStatusStrings(byte state)
        {
            if (!_map.ContainsKey(state)) return "N/A";
            return _map[state];
        }
    }

    /// <summary>
    /// 充电状态
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcChargeStatus
    {
        /// <summary> 解析器 0 - 直接解析 - default_parser 1 - 按位解析 - bit1_parser</summary>
        private readonly List<Func<BitArray, chargeData, chargeData>> _parser_list;
        /// <summary> 充电状态数据表 </summary>
        [JsonProperty(PropertyName = "map")]
        private List<chargeData> _map;

        /// <summary>
        /// The list order matters: an entry's Parser or Parser2 value is an index into it, where 0
        /// selects default_parser and 1 selects bit1_parser.
        /// </summary>
        public ptcChargeStatus()
        {
            _map = new List<chargeData>();
            _parser_list = new List<Func<BitArray, chargeData, chargeData>>() { default_parser, bit1_parser };
        }

        /// <summary>
        /// Runs after JSON fills _map. It sorts entries by Id so the joined text follows Id order,
        /// then resets any Parser or Parser2 index outside the list range to 0, which keeps the
        /// _parser_list lookups in the join methods in range for loaded entries.
        /// </summary>
        [OnDeserialized]
        void onDeserializedMethod(StreamingContext context)
        {
            _map.Sort((chargeData x, chargeData y) => x._id - y._id);

            _map.Where(x =>
            {
                return x._parser < 0 || x._parser >= _parser_list.Count;
            }).ToList().ForEach(x =>
            {
                x._parser = 0;
            });

            _map.Where(x =>
            {
                return x._parser2 < 0 || x._parser2 >= _parser_list.Count;
            }).ToList().ForEach(x =>
            {
                x._parser2 = 0;
            });
        }
        public List<chargeData> mapTable
        {
            get { return _map; }
        }

        public string getChargeStatusJoinString(byte[] array)
        {
            if (array == null) return string.Empty;

            // BitArray numbers bits from the least significant bit of the first byte, so bit 8 is
            // the lowest bit of the second byte; e.g. { 0x05 } sets bits 0 and 2.
            BitArray ba = new BitArray(array);
            // Every entry runs through the parser its Parser index chooses. Entries the parser
            // rejects come back null and are dropped, and the descriptions of the rest are joined
            // with commas, giving an empty string when none match.
            var data = _map.Select(x => new { x = x, id = x._parser })
            .Select(c => new { c = c, y = _parser_list[c.id](ba, c.x) })
            .Where(c => c.y != null).Select(c => c.y._desc).ToArray();

            return string.Join(",", data);
        }

        public string getChargeStatusJoinString2(byte[] array)
        {
            if (array == null) return string.Empty;
            BitArray ba = new BitArray(array);

            // Same as the method above, but it chooses each entry's parser by Parser2, so one
            // table can be read two ways.
            var data = _map.Select(x => new { x = x, id = x._parser2 })
            .Select(c => new { c = c, y = _parser_list[c.id](ba, c.x) })
            .Where(c => c.y != null).Select(c => c.y._desc).ToArray();

            return string.Join(",", data);
        }


        /// <summary>
        /// 默认解析器：判断是否存在且为1
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="cd"></param>
        /// <returns></returns>
        private static chargeData default_parser(BitArray ba, chargeData cd)
        {
            if (cd == null) return null;

            // Reads BitLen bits starting at BitPos. The entry matches only when that field equals
            // exactly 1, so a two-bit field holding 2 or 3 does not match.
            uint data = bit_array_join(ba, cd._bit_pos, cd._bit_len);

            if (data != 1) return null;

            return cd;
        }

        /// <summary>
        /// pos位为1生效版（其他状态不生效）
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="cd"></param>
        /// <returns></returns>
        private static chargeData bit1_parser(BitArray ba, chargeData cd)
        {
            if (cd == null) return null;

            // Uses the entry's Id, not BitPos, as the bit index; BitPos and BitLen play no part
            // here.
            if (!bit1_check(ba, cd._id)) return null;

            return cd;
        }

        private static bool bit1_check(BitArray ba, int pos)
        {
            if (ba == null) return false;

            // Out-of-range positions count as clear rather than throwing.
            if (pos < 0 || pos >= ba.Length) return false;

            return ba[pos];
        }

        /// <summary>
        /// 位数组pos开始按顺序len 个 bit转成无符號整形
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="pos"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private static uint bit_array_join(BitArray ba, int pos, int len)
        {
            if (ba == null)
            {
                return 0;
            }

            // An invalid position or length yields 0, which default_parser treats as no match.
            if (pos < 0 || len <= 0)
            {
                return 0;
            }

            if (pos >= ba.Length)
            {
                return 0;
            }

            // Capped at 32 because the result is a 32-bit uint.
            if (len > 32)
            {
                len = 32;
            }

            // Trims the field to end at the last bit of the array; e.g. 16 bits with pos 14 and
            // len 4 gives len 2.
            if (pos + len >= ba.Length)
            {
                len = ba.Length - pos;
            }
            uint res = 0;

            for (int i = 0; i < len; i++)
            {
                // The first bit read becomes the least significant bit of the result; e.g. bits 3
                // and 4 set with pos 3 and len 2 give 0b11 = 3.
                if (ba[pos + i]) res = res | (1u << i);
            }
            return res;
        }

        /// <summary>
        /// One row of the charge status table. Its public fields are written from the JSON names
        /// Id, Description, BitPos, BitLen, Parser and Parser2.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class chargeData
        {
            [JsonProperty(PropertyName = "Id")]
            public int _id;
            [JsonProperty(PropertyName = "Description")]
            public string _desc;
            [JsonProperty(PropertyName = "BitPos")]
            public int _bit_pos;
            [JsonProperty(PropertyName = "BitLen")]
            public int _bit_len;
            [JsonProperty(PropertyName = "Parser")]
            public int _parser;
            [JsonProperty(PropertyName = "Parser2")]
            public int _parser2;

            public chargeData()
            {

            }
        }

    }




    /// <summary>
    /// Hardware versions are keyed by string codes rather than bytes, and unknown codes yield
    /// "N/A".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcHwVersionMap
    {
        /// <summary>
        /// hw_version code and desciption map
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        private Dictionary<string, string> _map;

        internal ptcHwVersionMap()
        {
            _map = new Dictionary<string, string>();
        }


        public Dictionary<string, string> mapTable
        {
            get { return _map; }
        }

        public string getHwVersionStr(string verCode)
        {
            if (!_map.ContainsKey(verCode)) return "N/A";
            return _map[verCode];
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class ptcChargeDiagnosisGb
    {
        /// <summary>
        /// 充放电诊断map
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        private Dictionary<byte, string> _map;

        public ptcChargeDiagnosisGb()
        {
            _map = new Dictionary<byte, string>();
        }
        public Dictionary<byte, string> mapTable
        {
            get { return _map; }
        }

        public string getDiagnosisString(byte v)
        {
            if (_map.ContainsKey(v)) return _map[v];
            // Unlike the other tables, an unlisted code falls back to its decimal text; e.g. 17
            // gives "17".
            return v.ToString();
        }
    }

    /// <summary>
    /// Holds all six lookup tables as one JSON document under their property names. The private
    /// constructor starts every table empty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class protocolParser : config_base.JsonConfig_Base
    {
        private static volatile protocolParser _instance;

        [JsonProperty(PropertyName = "system_state")]
        private ptcSystemState _system_state;
        [JsonProperty(PropertyName = "system_awake_signal")]
        private ptcSystemAwakeSignal _system_awake_signal;
        [JsonProperty(PropertyName = "e_lock_status")]
        private ptcElecLockStatus _e_lock_status;
        [JsonProperty(PropertyName = "charge_status")]
        private ptcChargeStatus _charge_status;
        [JsonProperty(PropertyName = "hw_ver_map")]
        private ptcHwVersionMap _hw_ver_map;
        [JsonProperty(PropertyName = "charge_diagnosis_gb_map")]
        private ptcChargeDiagnosisGb _cd_gb_map;

        /// <summary>
        /// Path.Combine inserts a separator between the base path and the relative path when one is
        /// needed.
        /// </summary>
        private static readonly string _json_file_path = Path.Combine(DORVORIA.Program.appBasePath, @"protocol_parser\protocol_parser.json");

        private protocolParser()
        {
            _system_state = new ptcSystemState();
            _system_awake_signal = new ptcSystemAwakeSignal();
            _e_lock_status = new ptcElecLockStatus();
            _charge_status = new ptcChargeStatus();
            _hw_ver_map = new ptcHwVersionMap();
            _cd_gb_map = new ptcChargeDiagnosisGb();
        }

        public static protocolParser getInstance()
        {
            // The first read is cached, and later calls return it without touching the file.
            if (_instance != null) return _instance;
            _instance = readFromJsonFile();
            return _instance;
        }

        /// <summary>
        /// Reads the file again on every call and does not update the cached instance that
        /// getInstance returns.
        /// </summary>
        public static protocolParser readFromJsonFile()
        {
            return read_from_file<protocolParser>(_json_file_path);
        }

        public bool writeToFile()
        {
            // The result is always true once the write call returns.
            write_to_file_tool<protocolParser>(_json_file_path);
            return true;
        }

        /// <summary>
        /// The getters return the live table objects, so changes made through mapTable are seen by
        /// every caller holding the same instance.
        /// </summary>
        public ptcSystemState getSystemState()
        {
            return _system_state;
        }

        public ptcSystemAwakeSignal getSystemAwakeSignal()
        {
            return _system_awake_signal;
        }

        public ptcElecLockStatus getELockStatus()
        {
            return _e_lock_status;
        }

        public ptcChargeStatus getChargeStatus()
        {
            return _charge_status;
        }

        public ptcHwVersionMap getHwVerMap()
        {
            return _hw_ver_map;
        }

        public ptcChargeDiagnosisGb getChargeDiagnosisGb()
        {
            return _cd_gb_map;
        }
    }

}
