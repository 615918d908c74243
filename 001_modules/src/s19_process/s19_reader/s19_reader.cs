/*
 * Turns a firmware image into a list of segments, each a start address plus its bytes, ready for
 * flashing. A .s19 path is handed to an external S19ToBin.exe, which writes a JSON file beside the
 * image. In that JSON each segment's data is text, and each segment is decoded into a byte array.
 * A .json path skips the conversion. After a conversion the JSON and its sibling temporary files
 * are deleted, so they must be read first. Every failure on the way, whether a missing file, a
 * converter error or unreadable JSON, ends as an empty list rather than an exception from these
 * methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using n = System.Diagnostics;
using l = DORVORIA.Common;
using Newtonsoft.Json;

namespace s19_process.s19_reader
{
    /// <summary>
    /// Only fields marked with JsonProperty are serialized, under the names start_addr and data.
    /// This is the decoded, byte-array form a segment takes after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class s19_section_data
    {
        [JsonProperty(PropertyName = "start_addr")]
        public uint start_addr;
        [JsonProperty(PropertyName = "data")]
        public byte[] data;
    }

    /// <summary>
    /// Loads S19 files.
    /// </summary>
    public class S19Reader
    {
        /// <summary>
        /// json内格式数据
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public struct S19StringSegmentData
        {
            /// <summary>
            /// Uses the same JSON names as s19_section_data, but data stays as text here. That is
            /// the form the converter writes and these methods read back.
            /// </summary>
            [JsonProperty(PropertyName = "start_addr")]
            public uint start_addr;
            [JsonProperty(PropertyName = "data")]
            public string data;
        }

        /// <summary>
        /// 写入LIST<struct S19StringSegmentData>内容到文件
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string write_string_data_list_to_json_file(List<S19StringSegmentData> dataList, string filePath)
        {
            // A null list writes nothing and yields an empty string, so callers tell failure from
            // success by checking for an empty result.
            if (dataList == null)
            {
                return string.Empty;
            }

            // File.CreateText overwrites any existing file at the path.
            using (var file = File.CreateText(filePath))
            {
                var serializer = new JsonSerializer() { Formatting = Formatting.Indented };
                serializer.Serialize(file, dataList);
            }
            return filePath;
        }

        /// <summary>
        /// 从文件中读取string内容到LIST<struct S19StringSegmentData>
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        public static List<S19StringSegmentData> read_string_data_list_from_json_file(string strFile)
        {
            // A missing path gives an empty list. This includes the empty string that s19_to_json
            // returns on failure.
            if (!File.Exists(strFile))
            {
                return new List<S19StringSegmentData>();
            }

            using (var file = File.OpenText(strFile))
            {
                try
                {
                    var jsonStr = file.ReadToEnd();
                    // Json.NET returns null for content such as a bare null, which is why callers
                    // still check the result for null.
                    return JsonConvert.DeserializeObject<List<S19StringSegmentData>>(jsonStr);
                }
                catch (Exception)
                {
                    // Malformed JSON is swallowed and treated as no segments.
                    return new List<S19StringSegmentData>();
                }
            }
        }

        /// <summary>
        /// 读取json文件，输出 LIST<struct s19_section_data>
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        public static List<s19_section_data> read_data_list_from_json_file(string strFile)
        {
            List<s19_section_data> output = new List<s19_section_data>();
            var allsegs = read_string_data_list_from_json_file(strFile);

            if (allsegs == null)
            {
                return output;
            }

            foreach (S19StringSegmentData dataItemS in allsegs)
            {
                int dataLen;
                // Each text segment is decoded by Utility.HexEncoding.GetBytes. The length it
                // reports through dataLen is not used; the array's own length is used instead.
                s19_section_data dataItem = new s19_section_data
                {
                    start_addr = dataItemS.start_addr,
                    data = Utility.HexEncoding.GetBytes(dataItemS.data, out dataLen)
                };
                output.Add(dataItem);
            }

            return output;
        }

        /// <summary>
        /// 在s19所在目录生成 s19文件名 + .json 的 json 文件
        /// </summary>
        /// <param name="s19FilePath"></param>
        /// <returns></returns>
        private static string s19_to_json(string s19FilePath, bool isHost)
        {
            // The converter is expected in an S19ToBin subfolder of the application base path, and
            // it runs with that folder as its working directory.
            var workDir = DORVORIA.Program.appBasePath + @"S19ToBin\";
            var strProc = workDir + "S19ToBin.exe";
            // The first argument is M when isHost is set and S otherwise. The image path follows
            // in quotes, so a path with spaces stays one argument.
            var strPara = (isHost ? " M " : " S ") + "\"" + s19FilePath + "\"";
            // check if executable exist
            if (!File.Exists(s19FilePath) || !File.Exists(strProc))
            {
                return string.Empty;
            }
            // Runs the converter hidden and without the shell. Its result is read only from its
            // exit code and from the JSON file it leaves behind.
            var Proc = n.Process.Start(new n.ProcessStartInfo(strProc, strPara)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = workDir
            });

            if (Proc == null)
            {
                n.Trace.WriteLine("S19转换为JSON：启动进程错误");
                MessageBox.Show(l.ResourceCulture.GetString("S19_CONVERT_ERROR"));
                return string.Empty;
            }
            try
            {
                // Blocks the calling thread until the converter exits, with no time limit.
                Proc.WaitForExit();
                int exitCode = Proc.ExitCode;
                Proc.Close();

                // Any nonzero exit code counts as failure and is traced.
                if (exitCode != 0)
                {
                    n.Trace.WriteLine("S19 to JSON fail, return value " + exitCode);
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                n.Trace.WriteLine("S19 to JSON fail: " + ex);
                return string.Empty;
            }

            // check if json file is generated at same dir
            var outputFile = s19FilePath + ".json";
            // The output is expected at the image path plus .json; for example, C:\fw\app.s19
            // becomes C:\fw\app.s19.json. If that file is absent, the empty string signals
            // failure.
            return File.Exists(outputFile) ? outputFile : string.Empty;
        }

        /// <summary>
        /// 读取s19或json文件，输出 LIST<struct s19_section_data>
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        public static List<s19_section_data> read_data_list_from_s19_or_json_file(string strFile, bool isHost)
        {
            List<s19_section_data> output = new List<s19_section_data>();
            if (!File.Exists(strFile))
            {
                return output;
            }

            // check extension,whether .s19 or .json
            var extStr = Path.GetExtension(strFile);
            // The extension test ignores case, so .S19 and .Json are accepted. Any other extension
            // yields an empty list.
            if (string.Compare(extStr, ".s19", StringComparison.OrdinalIgnoreCase) == 0)
            {
                var jsonFile = s19_to_json(strFile, isHost);
                // An empty jsonFile from a failed conversion reaches here and simply gives an
                // empty list.
                output = read_data_list_from_json_file(jsonFile);
                string[] dataFileMasks = { ".txt", ".bin", ".log", ".json", ".tmp" }; // 增加.tmp，作为临时数据后缀名
                // Deletion must come after reading, because the .json mask removes the converted
                // file itself.
                del_s19_to_json_temp_files(jsonFile, dataFileMasks);
            }
            else if (string.Compare(extStr, ".json", StringComparison.OrdinalIgnoreCase) == 0)
            {
                output = read_data_list_from_json_file(strFile);
            }
            return output;
        }

        /// <summary>
        /// 删除转换生成的json临时文件
        /// </summary>
        /// <param name="sJsonFile"></param>
        /// <param name="masks"></param>
        private static void del_s19_to_json_temp_files(string sJsonFile, IEnumerable<string> masks)
        {
            // Nothing is deleted when the JSON was never produced.
            if (!File.Exists(sJsonFile))
            {
                return;
            }
            // For app.s19.json this gives app.s19, so the candidates are app.s19.txt, .bin, .log,
            // .json and .tmp in the same folder. The source image matches no mask and stays.
            var fileName = Path.GetFileNameWithoutExtension(sJsonFile);
            var sDir = new FileInfo(sJsonFile).Directory.FullName + @"\";
            foreach (string mask in masks)
            {
                var strFileFullName = sDir + fileName + mask;
                if (File.Exists(strFileFullName))
                {
                    File.Delete(strFileFullName);
                }
            }
        }

        /// <summary>
        /// 删除指定目录下，指定类型的文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="masks"></param>
        /// <param name="ignoreHidden"></param>
        private static void del_file_type(string directory, string[] masks, bool ignoreHidden)
        {
            // Lists only the top level of the directory, not its subfolders.
            var listFiles = Directory.GetFiles(directory, "*.*");
            foreach (var file in listFiles)
            {
                if (ignoreHidden)
                {
                    var attribute = File.GetAttributes(file);
                    // When ignoreHidden is set, hidden files are kept whatever their extension.
                    if ((attribute & FileAttributes.Hidden) == FileAttributes.Hidden)
                        continue;
                }
                foreach (string type in masks)
                {
                    // The extension must equal a mask exactly, including the leading dot and the
                    // letter case.
                    if (Path.GetExtension(file) == type)
                    {
                        File.Delete(file);
                    }
                }
            }
        }
    }
}
