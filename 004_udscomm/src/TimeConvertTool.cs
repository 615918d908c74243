/*
 * Formats a second count as days, hours, minutes and seconds, dropping only leading zero units:
 * 90061 gives "1d 1h 1m 1s" and 3605 gives "1h 0m 5s".
 */
using System;

namespace uds_comm
{
    class TimeConvertTool
    {
        internal static string seconds_to_time_string(UInt32 tmSeconds)
        {
            TimeSpan tm1 = TimeSpan.FromSeconds(tmSeconds);
            if (tm1.Days > 0)
            {
                return string.Format("{0}d {1}h {2}m {3}s", tm1.Days, tm1.Hours, tm1.Minutes, tm1.Seconds);
            }

            if (tm1.Hours > 0)
            {
                return string.Format("{0}h {1}m {2}s", tm1.Hours, tm1.Minutes, tm1.Seconds);
            }

            if (tm1.Minutes > 0)
            {
                return string.Format("{0}m {1}s", tm1.Minutes, tm1.Seconds);
            }
            // Zero seconds gives "0s".
            return string.Format("{0}s", tm1.Seconds);
        }
    }
}
