/*
 * Takes a command list from the caller, pulls the live alarm list out of it and hands that list to
 * every subscriber of onSimpleAlarmEvent. A second event, onAlarmThreadEndEvent, tells subscribers
 * that alarm monitoring has stopped, and it fires from stopNotify and
 * stop_thread_and_clear_all_alarms. Both events are plain EventHandler lists that can be emptied
 * in one call. Dispose or the finalizer empties them, so no listener is called afterwards.
 */
using System;
using System.Collections.Generic;
using uds_comm;

namespace modules.alarm_process
{
    public sealed class alarmProcess : IDisposable
    {
        private bool                _disposed;
        private UDSComm             _uds_comm;         // Only a reference
        private readonly alarmMapTable _alarm_map_table;   // Engineering string/number mapping

        /// <summary>
        /// Built once by the static constructor and shared by every instance; it holds one live
        /// alarm read command with a 400 ms timeout.
        /// </summary>
        public static List<UDSCommandBase> localCmdList { get; private set; }

        static alarmProcess()
        {
            localCmdList = new List<UDSCommandBase>()
            {
                // Simple alarm (live alarm) reading
                new UDSDIDGetAlarmList() { TimeOutMs = 400 },
            };
        }

        public alarmProcess()
        {
            _alarm_map_table = alarmMapTable.getInstance();
        }

        ~alarmProcess()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same way from Dispose and from the finalizer: both subscriber lists are
        /// emptied, and the _disposed flag makes any later call return at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            remove_all_alarm_event_handler();
            remove_all_alarm_thread_stop_event_handler();

            _disposed = true;
        }

        public void init(UDSComm udsComm)
        {
            _uds_comm = udsComm;

            clear_all_simple_alarms();
        }

        public void clear_all_simple_alarms()
        {
        }

        public void stop_thread_and_clear_all_alarms()
        {
            clear_all_simple_alarms();
            simple_alarm_thread_stop_notify();
        }

        public void clear_all_event_handler()
        {   // Clear subscribers
            remove_all_alarm_thread_stop_event_handler();
            remove_all_alarm_event_handler();
        }

        public void stopNotify()
        {
            simple_alarm_thread_stop_notify();
        }

        public void update(udsCmdList cmdList)
        {
            // A fresh command object is given to cmdList.getCommandResponse and its list is read
            // back afterwards; localCmdList is not touched here.
            UDSDIDGetAlarmList getAlarmList = new UDSDIDGetAlarmList();
            cmdList.getCommandResponse(getAlarmList);
            var arg = new simpleAlarmEventArgs() {
                _update_list = getAlarmList.getList(),
            };

            alarm_notify(arg);
        }

        // onSimpleAlarmEvent subscribe handling
        public event EventHandler onSimpleAlarmEvent;

        /// <summary>
        /// Does nothing when nobody subscribes or when the update list is null, so subscribers
        /// never see a null _update_list. Handlers run one by one on the caller's thread in
        /// subscription order, and an exception from one stops the rest.
        /// </summary>
        private void alarm_notify(simpleAlarmEventArgs args)
        {
            if (null == onSimpleAlarmEvent)
            {
                return;
            }

            if (null == args || null == args._update_list)
            {
                return;
            }

            // The handlers must have the same interface as e.g. EventHandler delegates.
            foreach (var h in onSimpleAlarmEvent.GetInvocationList())
            {
                (h as EventHandler).Invoke(this, args);
            }
        }

        private void remove_all_alarm_event_handler()
        {
            if (null == onSimpleAlarmEvent)
            {
                return;
            }

            // GetInvocationList returns a separate array, so unsubscribing inside the loop does
            // not disturb the iteration; once every entry is removed the event is null.
            var getInvList = onSimpleAlarmEvent.GetInvocationList();
            if (0 == getInvList.Length)
            {
                return;
            }

            foreach (var g in getInvList)
            {
                onSimpleAlarmEvent -= (g as EventHandler);
            }
        }

        // onAlarmThreadEndEvent subscribe handling
        public event EventHandler onAlarmThreadEndEvent;

        /// <summary>
        /// args defaults to null and both callers pass nothing, so handlers of this event receive
        /// null as their EventArgs.
        /// </summary>
        private void simple_alarm_thread_stop_notify(EventArgs args = null)
        {
            if (null == onAlarmThreadEndEvent)
            {
                return;
            }

            // The handlers must have the same interface as e.g. EventHandler delegates.
            foreach (var h in onAlarmThreadEndEvent.GetInvocationList())
            {
                (h as EventHandler).Invoke(this, args);
            }
        }

        private void remove_all_alarm_thread_stop_event_handler()
        {
            if (null == onAlarmThreadEndEvent)
            {
                return;
            }

            var getInvList = onAlarmThreadEndEvent.GetInvocationList();
            if (0 == getInvList.Length)
            {
                return;
            }

            foreach (var g in getInvList)
            {
                onAlarmThreadEndEvent -= (g as EventHandler);
            }
        }
    }
}
