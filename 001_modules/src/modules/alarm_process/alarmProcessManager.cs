/*
 * Ties an alarmProcess to an alarmProcessUi so that alarm updates fed in by the host reach the
 * grid and label given to the constructor. init must run before updates are shown: it prepares the
 * UI with a back colour, gives the communication object to the process and subscribes the UI's two
 * handlers to the process events. Later calls pass straight through to the process, and Dispose
 * releases its subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using uds_comm;
using SourceGrid;

namespace modules.alarm_process
{
    public sealed class alarmProcessManager : IDisposable
    {
        private bool _disposed;

        private readonly alarmProcess   _alarm_process;
        private readonly alarmProcessUi _alarm_process_ui;

        public alarmProcessManager(
              Grid grid
            , Label myLabel
        )
        {
            _alarm_process = new alarmProcess();
            _alarm_process_ui = new alarmProcessUi(
                myGrid: grid,
                myLabel: myLabel);
        }

        ~alarmProcessManager()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path disposes _alarm_process; the finalizer path just sets the
        /// flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _alarm_process.Dispose();
            }

            _disposed = true;
        }

        public bool init(
              UDSComm udsComm
            , Color backColor
        )
        {   // MDF or main program init routine uses this
            // If the UI cannot be prepared, init returns false before the process is set up or any
            // handler is subscribed. Each successful call adds the handlers again, so calling init
            // twice delivers every event twice.
            if (!_alarm_process_ui.init(backColor))
            {
                return false;
            }

            _alarm_process.init(udsComm);

            addSimpleAlarmEventHandler(_alarm_process_ui.on_simple_alarm_handler);
            addThreadStopEventHandler(_alarm_process_ui.on_alarm_thread_stop_handler);

            return true;
        }

        public void update(udsCmdList cmdList)
        {
            _alarm_process?.update(cmdList);
        }

        public void stopAlarmThreadAndClearAlarm()
        {   // [sync] MDF or main program will use this to stop alarm thread and clear UI
            if (null == _alarm_process)
            {
                return;
            }

            _alarm_process.stop_thread_and_clear_all_alarms();
        }

        public void removeAllAlarmEvents()
        {
            if (null == _alarm_process)
            {
                return;
            }

            _alarm_process.clear_all_event_handler();
        }

        public void addSimpleAlarmEventHandler(EventHandler handler)
        {
            if (null == _alarm_process)
            {
                return;
            }

            _alarm_process.onSimpleAlarmEvent += handler;
        }

        public void addThreadStopEventHandler(EventHandler handler)
        {
            if (null == _alarm_process)
            {
                return;
            }

            _alarm_process.onAlarmThreadEndEvent += handler;
        }
    }
}
