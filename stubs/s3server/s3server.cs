/*
 * s3server - stand-in for the firmware server that the firmware upgrade page signs in to (S3Server
 * in app_config_file/app_config.json). An HttpListener on http://127.0.0.1:<port>/, the port from
 * the command line, answering the client's POST form requests under quanelin-web-admin/client/:
 * login, findProjectInfo, askForBurnId, downloadByFwId, saveBurnInfo and logout. Replies are
 * {"rscode": n, "rsmsg": ...}, a negative rscode with the text the client shows; the download is
 * the raw firmware file with its name and MD5 in Content-Disposition. Users and projects (each with
 * its HWID and firmware list) are loaded from s3server_data.json beside the exe; a firmware file
 * (segment JSON as S19ToBin writes it) lies beside it under its fileCode; every saved burn result
 * is appended to burn_results.txt there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace s3server
{
    public static class Program
    {
        private const string path_prefix = "/quanelin-web-admin/client/";
        private static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        private static JObject data;
        // token -> id of the signed-in user
        private static readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        // burn id -> "hwid=... fwid=..." of the burn it was handed out for
        private static readonly Dictionary<string, string> burn_ids = new Dictionary<string, string>();
        private static int burn_count;

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: s3server <port>");
                return 1;
            }
            data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "s3server_data.json")));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("s3server listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod != "POST" || !path.StartsWith(path_prefix))
            {
                context.Response.StatusCode = 404;
                return;
            }
            var form = read_form(context.Request);
            Console.WriteLine(path + " " + string.Join("&", form.Select(f => f.Key + "=" + (f.Key == "loginPwd" ? "***" : f.Value))));

            switch (path.Substring(path_prefix.Length))
            {
                case "login": reply(context, login(form)); break;
                case "findProjectInfo": reply(context, find_project_info(form)); break;
                case "askForBurnId": reply(context, ask_for_burn_id(form)); break;
                case "downloadByFwId": download_by_fwid(context, form); break;
                case "saveBurnInfo": reply(context, save_burn_info(form)); break;
                case "logout": reply(context, logout(form)); break;
                default: context.Response.StatusCode = 404; break;
            }
        }

        // k=v&k=v as the client sends it, URL-encoded
        private static Dictionary<string, string> read_form(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                form[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return form;
        }

        private static string value(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : string.Empty;
        }

        private static JObject ok(JToken message)
        {
            return new JObject { ["rscode"] = 0, ["rsmsg"] = message };
        }

        private static JObject error(string message)
        {
            return new JObject { ["rscode"] = -1, ["rsmsg"] = message };
        }

        private static void reply(HttpListenerContext context, JObject envelope)
        {
            var bytes = Encoding.UTF8.GetBytes(envelope.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        // the session of the token; the user id must match where the request sends one
        private static bool signed_in(Dictionary<string, string> form)
        {
            int user_id;
            return sessions.TryGetValue(value(form, "tokenId"), out user_id)
                && (!form.ContainsKey("userId") || value(form, "userId") == user_id.ToString());
        }

        private static JObject project_of(string hwid)
        {
            return data["projects"].Children<JObject>().FirstOrDefault(p => string.Equals((string)p["hwid"], hwid, StringComparison.OrdinalIgnoreCase));
        }

        private static JObject firmware_of(string fwid)
        {
            return data["projects"].SelectMany(p => p["fwlist"].Children<JObject>()).FirstOrDefault(f => (string)f["fwid"] == fwid);
        }

        private static JObject login(Dictionary<string, string> form)
        {
            var user = data["users"].Children<JObject>().FirstOrDefault(u => (string)u["loginName"] == value(form, "loginName"));
            if (user == null || (string)user["loginPwd"] != value(form, "loginPwd"))
            {
                return error("Wrong user name or password");
            }
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = (int)user["id"];
            return ok(new JObject { ["id"] = user["id"], ["userName"] = user["userName"], ["userAccount"] = user["loginName"], ["tokenId"] = token });
        }

        private static JObject find_project_info(Dictionary<string, string> form)
        {
            if (!signed_in(form))
            {
                return error("Not signed in");
            }
            var project = project_of(value(form, "hwid"));
            return ok(new JObject { ["fwlist"] = project == null ? new JArray() : project["fwlist"], ["project"] = project == null ? null : project["project"] });
        }

        private static JObject ask_for_burn_id(Dictionary<string, string> form)
        {
            if (!signed_in(form))
            {
                return error("Not signed in");
            }
            var project = project_of(value(form, "hwid"));
            if (project == null || !project["fwlist"].Any(f => (string)f["fwid"] == value(form, "fwid")))
            {
                return error("No such firmware for this HWID");
            }
            var burn_id = "BID" + DateTime.Now.ToString("yyyyMMddHHmmss") + (++burn_count).ToString("D4");
            burn_ids[burn_id] = "hwid=" + value(form, "hwid") + " fwid=" + value(form, "fwid");
            return ok(burn_id);
        }

        // the raw file; an unknown firmware or session gets 404 without the header
        private static void download_by_fwid(HttpListenerContext context, Dictionary<string, string> form)
        {
            var firmware = firmware_of(value(form, "fwid"));
            if (!signed_in(form) || firmware == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            var file_name = (string)firmware["fileCode"];
            var bytes = File.ReadAllBytes(Path.Combine(folder, file_name));
            string md5;
            using (var hash = MD5.Create())
            {
                md5 = BitConverter.ToString(hash.ComputeHash(bytes)).Replace("-", "");
            }
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + file_name + "\"; md5code=\"" + md5 + "\"");
            context.Response.ContentType = "application/octet-stream";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static JObject save_burn_info(Dictionary<string, string> form)
        {
            if (!signed_in(form))
            {
                return error("Not signed in");
            }
            string burn;
            if (!burn_ids.TryGetValue(value(form, "burnId"), out burn))
            {
                return error("Unknown burn ID");
            }
            File.AppendAllText(Path.Combine(folder, "burn_results.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss} burnId={1} result={2} userId={3} deviceId={4} {5}\n",
                DateTime.Now, value(form, "burnId"), value(form, "result"), value(form, "userId"), value(form, "deviceId"), burn));
            return ok("ok");
        }

        private static JObject logout(Dictionary<string, string> form)
        {
            if (!signed_in(form))
            {
                return error("Not signed in");
            }
            sessions.Remove(value(form, "tokenId"));
            return ok("ok");
        }
    }
}
