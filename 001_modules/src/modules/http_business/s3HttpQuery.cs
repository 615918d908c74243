/*
 * Posts a request object and folds the JSON reply into a baseResponseType. A negative rscode
 * passes rsmsg on as error text; otherwise rsmsg's JSON text becomes the response for the caller
 * to deserialize.
 */
using Newtonsoft.Json.Linq;

namespace modules.http_business
{
    using DORVORIA.Common;

    using modules.firmware_upgrade.http_utils;
    using modules.http_data_def;

    public static class s3HttpQuery {
        public static baseResponseType query<T>(string url, T queryData)
            where T : class{
            string response = httpUtils.http_post_dict_string(url, queryData);
            // An empty reply, or any parse failure below, is flagged isNetLinkFail = true, which
            // the burn-result loop treats as worth retrying.
            if (string.Empty == response) {
                return new baseResponseType(-1, ResourceCulture.GetString("NET_COMMUNICATION_ERROR"), true);
            }

            try {
                JObject ob = JObject.Parse(response);
                // rscode arrives as a string; a missing or non-numeric value throws and is caught
                // as a network fault.
                int rscode = int.Parse((string)ob["rscode"]);
                if (rscode < 0) {
                    string error_msg = ((string)ob["rsmsg"]);
                    return new baseResponseType(rscode, error_msg, false);
                }

                string ret_msg = ((object)ob["rsmsg"]).ToString();
                return new baseResponseType(rscode, ret_msg, false);
            } catch (System.Exception) {
                return new baseResponseType(-1, ResourceCulture.GetString("NET_COMMUNICATION_ERROR"), true);
            }
        }
    }
}
