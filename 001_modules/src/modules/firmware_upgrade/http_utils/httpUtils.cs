/*
 * Sends form-encoded POST requests built from an object's members and either returns the response
 * text or saves the response body as a file checked by MD5. Both public methods flatten the query
 * object into string pairs through a JSON round trip and build_post_string, then send the result
 * as a UTF-8 body. http_post_dict_string turns every failure into an empty string, while
 * http_download_file_stream reports outcomes as baseResponseType values. The download needs a
 * Content-disposition header carrying filename and md5code, which parse_json_file_headers splits
 * into pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using modules.http_data_def;
using misc_tools;

namespace modules.firmware_upgrade.http_utils
{
    public static class httpUtils
    {
        /// <summary>
        /// http post
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="queryData"></param>
        /// <returns></returns>
        public static string http_post_dict_string<T>(string url, T queryData) where T : class
        {
            // Any exception from building the body, for example from a nested object that can't
            // become a string value, is swallowed here. Callers therefore can't tell a failure
            // from an empty response.
            string response = string.Empty;
            try
            {
                response = http_post_dict_string_imp(url, queryData);
            }
            catch (Exception)
            {
            }
            return response;
        }

        private static string http_post_dict_string_imp<T>(string url, T queryData) where T : class
        {
            // The serialize-then-deserialize round trip turns the object's serialized members into
            // a string dictionary; for example, new { a = "1", b = "x y" } gives a=1&b=x%20y.
            var queryStr = build_post_string(JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(queryData)));
            var rawdata = Encoding.UTF8.GetBytes(queryStr);

            var req = WebRequest.Create(url) as HttpWebRequest;

            try
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the byte count of the UTF-8 body, which differs from the
                // character count for non-ASCII text.
                req.ContentLength = rawdata.Length;

                using (Stream s = req.GetRequestStream())
                {
                    s.Write(rawdata, 0, rawdata.Length);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            try
            {
                string response_str;

                // GetResponse throws WebException for error status codes, so those also end as an
                // empty string.
                using (HttpWebResponse httpResp = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(httpResp.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        response_str = reader.ReadToEnd();
                    }
                }

                return response_str;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// http post
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="localFolder"></param>
        /// <param name="query_data"></param>
        /// <returns></returns>
        public static baseResponseType http_download_file_stream<T>(string url, string localFolder, T query_data) where T : class
        {
            // Unlike the later steps, failures while building the body or creating the request are
            // not caught here and reach the caller.
            var queryStr = build_post_string(JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(query_data)));
            var rawdata = Encoding.UTF8.GetBytes(queryStr);

            var req = WebRequest.Create(url) as HttpWebRequest;

            try
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = rawdata.Length;

                using (Stream s = req.GetRequestStream())
                {
                    s.Write(rawdata, 0, rawdata.Length);
                }
            }
            catch (Exception e)
            {
                //判定为内部错误,终止重试
                return new baseResponseType(-1, e.Message, true);
            }

            HttpWebResponse resp = null;
            try
            {
                resp = req.GetResponse() as HttpWebResponse;
                if (resp == null)
                {
                    //判定为内部错误,终止重试
                    return new baseResponseType(-1, "服务器没有响应", true);
                }
                var responseStream = resp.GetResponseStream();
                if (responseStream == null)
                {
                    //判定为内部错误,终止重试
                    return new baseResponseType(-1, "服务器没有响应", true);
                }
                var fileHeader = resp.GetResponseHeader("Content-disposition"); //attachment; filename="download.par"; md5code="wer"
                var contentLength = resp.GetResponseHeader("Content-Length"); //4143
                var headerDict = parse_json_file_headers(fileHeader);
                // Both keys are required, and without them nothing is written.
                if (!headerDict.ContainsKey(@"filename") || !headerDict.ContainsKey(@"md5code"))
                {
                    responseStream.Close();
                    //判定为内部错误,终止重试
                    return new baseResponseType(-1, "文件头解析失败", true);
                }

                var fileName = headerDict[@"filename"];
                // The name must be a single plain file name: non-empty, free of invalid file-name
                // characters (path separators among them), and not . or ..
                if (string.IsNullOrEmpty(fileName)
                    || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                    || fileName == "." || fileName == "..")
                {
                    responseStream.Close();
                    //判定为内部错误,终止重试
                    return new baseResponseType(-1, "文件头解析失败", true);
                }

                var readLen = 0;
                var buffer = new byte[1024];
                // Plain concatenation, so localFolder must already end with a directory separator.
                var fullName = localFolder + fileName;
                // FileMode.Create replaces any existing file with the same name.
                using (var fs = new FileStream(fullName, FileMode.Create))
                {
                    // Copies in 1024-byte chunks until Read returns 0 at the end of the stream.
                    while ((readLen = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, readLen);
                    }
                }
                responseStream.Close();

                var md5Code = headerDict[@"md5code"];
                // The hash of the saved file is compared with the header value ignoring case. A
                // match returns code 0 with the saved path as the message. A mismatch returns -1
                // with the flag false, unlike the other failures, and the written file stays on
                // disk.
                if ((string.Compare(MiscTools.GetMD5WithFilePath(fullName), md5Code, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    return new baseResponseType(0, fullName, false);
                }
                return new baseResponseType(-1, "MD5校验失败", false);
            }
            catch (Exception e)
            {
                //判定为内部错误,终止重试
                return new baseResponseType(-1, e.Message, true);
            }
            finally
            {
                // Runs on every path after GetResponse, including the early returns, so the
                // response is always closed.
                if (resp != null)
                {
                    resp.Close();
                }
            }
        }

        private static Dictionary<string, string> parse_json_file_headers(string header)
        {
            // Despite its name, this parses no JSON. It splits on ';', keeps parts containing '=',
            // trims them and strips double quotes, so the sample header above drops attachment and
            // maps filename to download.par and md5code to wer. A value containing '=' keeps only
            // its first segment. A repeated key makes ToDictionary throw, which the caller reports
            // as -1.
            return header.Split(new[] { ';' })
                .Select(sub => sub.Split(new[] { '=' }))
                .Where(subs => subs.Length >= 2)
                .ToDictionary(subs => subs[0].Trim(), subs => subs[1].Trim().Trim('"'));
        }

        private static string build_post_string(IDictionary<string, string> dict)
        {
            // A null or empty dictionary gives an empty body.
            if (dict == null || dict.Count <= 0)
            {
                return string.Empty;
            }

            // Each key and value is escaped with Uri.EscapeDataString, null values become empty,
            // and every pair is followed by '&'.
            var query_str = dict.Aggregate("", (current, item) => current + (Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value ?? string.Empty)) + "&");
            // Escaped text contains no raw '&', so LastIndexOf finds the trailing separator, and
            // cutting there removes it.
            query_str = query_str.Substring(0, query_str.LastIndexOf('&'));
            return query_str;
        }
    }
}
