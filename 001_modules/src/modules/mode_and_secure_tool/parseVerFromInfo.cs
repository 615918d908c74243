/*
 * Pulls a software version, and a product and order identifier pair, out of free-form device
 * information text with regular expressions. Both methods keep no state, and when nothing matches
 * they return empty strings rather than null.
 */
using System;
using System.Text.RegularExpressions;

namespace modules.mode_and_secure_tool
{
    /// <summary>
    /// 解析版本信息：
    /// <para>包括 DeviceInfo Response(0x401)</para>
    /// <para>重要，暂勿随意更改</para>
    /// </summary>
    public static class parseVerFromInfo
    {
        private static readonly Regex _re_sw        = new Regex(@"[TR][0-9]+\.[0-9]+(?:\.[0-9]+)*");
        private static readonly Regex _re_pid_oid   = new Regex(@"[\w\.]*UD[\d]+");
        private static readonly Regex _re_pid       = new Regex(@"[A-Za-z0-9]+(?:\.[0-9]+)+");
        private static readonly Regex _re_oid       = new Regex(@"UD[\d]+");

        /// <summary>
        /// [TR]1.0.2
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string getVersionFromSystemInfoString(string info)
        {
            // Takes the first run of T or R followed by dot-separated numbers and drops the
            // leading letter; for example, "R1.0.2" yields "1.0.2".
            string m = _re_sw.Match(info).Value;
            if (m.Length > 0)
            {
                return m.Substring(1);
            }
            return m;
        }

        /// <summary>
        /// PID, OID
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Tuple<string, string> getPidAndOid(string info)
        {
            // Finds the first token of word characters and dots that ends in UD plus digits; if
            // there is none, both parts come back empty.
            var pidOid = _re_pid_oid.Match(info).Value;

            if (pidOid.Length > 0)
            {
                //去掉前缀 DEV1_
                pidOid = System.Text.RegularExpressions.Regex.Replace(pidOid,@"^[A-Za-z0-9]+_", "");

                // After the text up to the first underscore is stripped, "AB_X1.2UD34" becomes
                // "X1.2UD34", which gives oid "UD34" and pid "X1.2". A pid needs at least one
                // dot-and-digits group, or it comes back empty.
                var oid = _re_oid.Match(pidOid).Value;
                var pid = _re_pid.Match(pidOid).Value;

                return Tuple.Create(pid, oid);
            }
            else
            {
                return Tuple.Create(String.Empty, String.Empty);
            }
        }
    }
}
