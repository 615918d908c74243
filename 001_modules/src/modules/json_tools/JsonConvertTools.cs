/*
 * Provides JSON helpers built on Json.NET. GetModelData and GetJsonData wrap deserialize and
 * serialize and swallow any exception. JsonListableItem turns a derived object into key/value
 * lists by round-tripping it through JSON into a string dictionary. Keys can be mapped through
 * ResourceCulture, and values can also be read straight from fields by reflection.
 */
using ControlLibs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace modules.json_tools
{
    class JsonConvertTools
    {
        /// <summary>
        /// If deserialization throws, the fresh new T() is returned instead. Input of "null"
        /// returns null rather than an instance.
        /// </summary>
        public static T GetModelData<T>(string data) where T : class, new()
        {
            T model = new T();
            try
            {
                model = JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception)
            {
            }
            return model;
        }

        /// <summary>
        /// Returns string.Empty when serialization throws.
        /// </summary>
        public static string GetJsonData<T>(T data) where T : class
        {
            string restr = string.Empty;
            try
            {
                restr = JsonConvert.SerializeObject(data);
            }
            catch (Exception)
            {
            }
            return restr;
        }
    }

    public class JsonListableItem
    {
        /// <summary>
        /// Every JSON value comes back as a string. For example, a member serialized as {"a":1}
        /// yields the pair "a" → "1".
        /// </summary>
        public Dictionary<string, string> to_key_value_pair_dicts()
        {
            string json = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }

        public List<KeyValuePairProperty> to_key_value_pair_list()
        {
            var tmp_data = to_key_value_pair_dicts();
            var ret = new List<KeyValuePairProperty>();

            foreach (var one_data in tmp_data)
            {
                ret.Add(new KeyValuePairProperty(one_data.Key, one_data.Value));
            }

            return ret;
        }

        /// <summary>
        /// Each key is replaced by the result of ResourceCulture.GetString for that key.
        /// </summary>
        public List<string> get_key_list()
        {
            var tmp_data = to_key_value_pair_dicts();
            var ret = new List<string>();

            foreach (var one_data in tmp_data)
            {
                ret.Add(DORVORIA.Common.ResourceCulture.GetString(one_data.Key));
            }

            return ret;
        }

        /// <summary>
        /// Reads public and non-public instance fields directly, so JsonProperty names, properties
        /// and serializer settings play no part. Null fields give "".
        /// </summary>
        public List<string> get_value_list()
        {
            BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return new List<string>((from field in new List<object>((from field in GetType().GetFields(bf) select field.GetValue(this)))
                                     select ((field != null) ? field.ToString() : "")));
        }

        /// <summary>
        /// Counts the members that a default-constructed T produces when serialized.
        /// </summary>
        static public int item_num<T>() where T : JsonListableItem, new()
        {
            var instance = new T();
            return instance.to_key_value_pair_dicts().Count;
        }
    }
}
