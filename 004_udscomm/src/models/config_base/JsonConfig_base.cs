/*
 * Base class for JSON-backed config objects. It writes the instance to a file and builds
 * subclasses from a file or a string, recording the source path in FilePath. Because of OptIn,
 * only members marked for serialization are written, and the private setting fields are not among
 * them. The generic loaders return null instead of throwing when the file is missing, the text is
 * empty or parsing fails; such exceptions are only traced.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

namespace models.config_base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JsonConfig_Base
    {
       
        private readonly  JsonSerializerSettings _seriallize_setting;
        private Newtonsoft.Json.Formatting _serialize_formatting;

        public JsonConfig_Base()
        {
            _seriallize_setting = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None  // 强制展开存盘。
            };
            _serialize_formatting = Newtonsoft.Json.Formatting.Indented;
        }

        private string _str_file_path = string.Empty;

        public string FilePath
        {
            get { return _str_file_path; }
        }


        /// <summary>
        /// Json序列化
        /// </summary>
        public bool write_to_file_tool<T>(string filename)
        {
            // The false flag truncates an existing file. I/O and serialization exceptions
            // propagate, so true is returned only after a complete write.
            using (StreamWriter sw = new StreamWriter(filename, false))
            {
                using (var writer = new Newtonsoft.Json.JsonTextWriter(sw)
                {
                    Formatting = this._serialize_formatting,
                    IndentChar = ' ',
                    Indentation = 2
                })
                {
                    JsonSerializer serializer = JsonSerializer.Create(_seriallize_setting);
                    // Passing typeof(T) makes the serializer use T's contract as the declared
                    // type.
                    serializer.Serialize(writer, this, typeof(T));
                }
            }
            return true;
        }

        public TypeNameHandling Serialize_TypeNameHanle
        {
            // Write-only switches that take effect on the next write_to_file_tool call.
            set { _seriallize_setting.TypeNameHandling = value; }
        }

        public Newtonsoft.Json.Formatting Serialize_Formatting
        {
            set { _serialize_formatting = value; }
        }
        /// <summary>
        /// Json反序列化
        /// </summary>
        public static T read_from_file<T>(string filePath) where T : JsonConfig_Base
        {

            T t = default(T);
            if (!System.IO.File.Exists(filePath)) // 如果文件不存在，则返回默认值
            {
                return t;
            }

            try
            {
                using (StreamReader file = File.OpenText(filePath))
                {
                    // Reading uses a fresh serializer with default settings, not the instance's
                    // _seriallize_setting.
                    JsonSerializer serializer = new JsonSerializer();

                    t = (T)serializer.Deserialize(file, typeof(T));
                    // If the JSON deserializes to null, this line throws. The catch then returns
                    // null, so callers see the same result as a parse error.
                    t._str_file_path = filePath;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            return t;
        }

        /// <summary>
        /// Returns an empty string for a missing file, which read_from_string then turns into null.
        /// </summary>
        internal static string read_from_file(string filePath)
        {
            if (!System.IO.File.Exists(filePath)) // 如果文件不存在，则返回默认值
            {
                return string.Empty;
            }

            var data_src = string.Empty;
            using (StreamReader file = File.OpenText(filePath))
            {
                data_src = file.ReadToEnd();
            }
            return data_src;
        }


        internal static T read_from_string<T>(string filePath, string jsonstring) where T : JsonConfig_Base
        {

            T t = default(T);

            // Stops here for an empty string from a missing file, before deserialization is
            // attempted.
            if (jsonstring.Length <= 0)
            {
                return t;
            }

            try
            {
                t = JsonConvert.DeserializeObject<T>(jsonstring);
                t._str_file_path = filePath;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            return t;
        }



    }
}
