/*
 * Sends Trace output (configuration load errors, converter output, UDS trace) to the console,
 * flushed at every write. Adding it more than once keeps a single listener.
 */
using System.Diagnostics;

namespace SupportLibs
{
    public static class TraceRedirect
    {
        const string ListenerName = "TraceRedirect";

        public static void AddTraceListener()
        {
            if (Trace.Listeners[ListenerName] != null)
            {
                return;
            }

            Trace.Listeners.Add(new ConsoleTraceListener { Name = ListenerName });
            Trace.AutoFlush = true;
        }
    }
}
