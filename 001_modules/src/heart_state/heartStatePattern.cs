/*
 * Heart of the connection to the controller. initDevModels sets up the controller and slave
 * profiles from the device (or the fake models) and returns their model ids. A background thread
 * then reads, about once a second, the controller state (DID 2800) for its run mode and the device
 * model id list: a new run mode raises the run-mode event, ids that differ from the last ones seen
 * raise the model-id event. Both events are raised on the heart thread; handlers marshal to the UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;

using models;
using models.bcu_model;
using models.slave_model;

using uds_comm;

namespace heart_state
{
    public class heartStatePattern
    {
        private const int HeartPeriodMs = 1000;
        private const int LockRetryMs = 50;

        private readonly UDSComm _uds_comm;
        private readonly object _lock = new object();
        private Thread _thread;
        private CancellationTokenSource _cts;
        private volatile bool _raising_event;
        private devModelData _dev_model;
        private volatile UDSDIDQueryBCUBasicState.HostRunModeEnum _host_run_mode = UDSDIDQueryBCUBasicState.HostRunModeEnum.not_availble;

        public event EventHandler onModelIdChangedEvent;
        private event EventHandler onHostRunModeChangedEvent;

        public heartStatePattern(UDSComm udsComm)
        {
            _uds_comm = udsComm;
        }

        /// <summary>
        /// 255 (not_availble) until the first answer, and again while the controller does not answer.
        /// </summary>
        public UDSDIDQueryBCUBasicState.HostRunModeEnum hostRunMode
        {
            get { return _host_run_mode; }
        }

        public bool isHeartThreadStarted
        {
            get
            {
                lock (_lock)
                {
                    return _thread != null;
                }
            }
        }

        public void addHostRunModeChangedEventHandler(EventHandler handler)
        {
            onHostRunModeChangedEvent += handler;
        }

        /// <summary>
        /// Run mode → resource key of its text: every mode, 0xFF included, keyed once by value with
        /// the Description of its first named member.
        /// </summary>
        public Dictionary<UDSDIDQueryBCUBasicState.HostRunModeEnum, string> getHeartStateMapList()
        {
            var map = new Dictionary<UDSDIDQueryBCUBasicState.HostRunModeEnum, string>();
            foreach (FieldInfo field in typeof(UDSDIDQueryBCUBasicState.HostRunModeEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var mode = (UDSDIDQueryBCUBasicState.HostRunModeEnum)field.GetValue(null);
                var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0 && !map.ContainsKey(mode))
                {
                    map.Add(mode, attrs[0].Description);
                }
            }
            return map;
        }

        /// <summary>
        /// Sets up both profile managers from the device (each falls back to its fake models when
        /// the device does not answer) and returns the model ids they hold.
        /// </summary>
        public devModelData initDevModels()
        {
            bcuProfileManager.getInstance().updateModel();
            slaveModelListWithLrMap.getInstance().updateSlaveList();
            return current_dev_model();
        }

        /// <summary>
        /// Starts the heart thread; without a snapshot the ids of the current profiles are the
        /// reference for the model-id check.
        /// </summary>
        public void startHeartThread(devModelData devModel)
        {
            lock (_lock)
            {
                if (_thread != null)
                {
                    return;
                }
                _dev_model = devModel ?? current_dev_model();
                // The mode may have changed while stopped (data mode), so the new thread reports
                // the one it finds.
                _host_run_mode = UDSDIDQueryBCUBasicState.HostRunModeEnum.not_availble;
                _cts = new CancellationTokenSource();
                CancellationToken token = _cts.Token;
                _thread = new Thread(() => heart_process(token)) { IsBackground = true, Name = "heartStatePattern" };
                _thread.Start();
            }
        }

        /// <summary>
        /// Stops the heart thread. It waits for the thread to end unless called from a handler of
        /// one of its events (the thread waits there for that handler), where it only signals it.
        /// </summary>
        public void stopHeartThread()
        {
            Thread thread;
            lock (_lock)
            {
                if (_thread == null)
                {
                    return;
                }
                thread = _thread;
                _cts.Cancel();
                _thread = null;
            }
            if (thread != Thread.CurrentThread && !_raising_event)
            {
                thread.Join(3000);
            }
        }

        private devModelData current_dev_model()
        {
            bcuProfileManager bcuMgr = bcuProfileManager.getInstance();
            slaveModelListWithLrMap slaveMgr = slaveModelListWithLrMap.getInstance();
            bcuProfile profile = bcuMgr.getProfile();

            devModelData data = new devModelData();
            data._bcu_model_id = (profile != null) ? profile.modelId : -1;
            data._slave_model_id_list = slaveMgr.SlaveModelIDList;
            data._profile_established = (bcuMgr.established != profileEstablishState.yes) ? bcuMgr.established : slaveMgr.profileEstablished;
            return data;
        }

        private void heart_process(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                UDSDIDQueryBCUBasicState stateCmd = new UDSDIDQueryBCUBasicState() { TimeOutMs = 600u };
                if (!transmit(stateCmd, token))
                {
                    break;
                }
                UDSDIDQueryBCUBasicState.HostRunModeEnum mode = stateCmd.isPositiveResponse
                    ? stateCmd.getHostRunMode() : UDSDIDQueryBCUBasicState.HostRunModeEnum.not_availble;
                if (mode != _host_run_mode)
                {
                    _host_run_mode = mode;
                    raise(token, onHostRunModeChangedEvent, new hostRunModeChangedEventArgs(mode));
                }

                UDSDIDSystemDevIDList idCmd = new UDSDIDSystemDevIDList() { TimeOutMs = 800u };
                if (!transmit(idCmd, token))
                {
                    break;
                }
                if (idCmd.isPositiveResponse)
                {
                    devModelData seen = new devModelData();
                    seen._bcu_model_id = idCmd.getBCUModelID();
                    seen._slave_model_id_list = idCmd.getBMUModelIDList();
                    if (!seen.compare_model_ids(_dev_model))
                    {
                        _dev_model = seen;
                        raise(token, onModelIdChangedEvent, new modelIdChangedEventArgs(seen._bcu_model_id, seen._slave_model_id_list));
                    }
                }

                token.WaitHandle.WaitOne(HeartPeriodMs);
            }
        }

        /// <summary>
        /// Sends the command past the heart-fail flag, retrying while another sender holds the
        /// link; false once the thread is asked to stop.
        /// </summary>
        private bool transmit(UDSCommandBase cmd, CancellationToken token)
        {
            while (_uds_comm.tryLockTransmitIgnoreHeartFailFlag(cmd) == UDSComm.TryTxResult.lock_fail)
            {
                if (token.WaitHandle.WaitOne(LockRetryMs))
                {
                    return false;
                }
            }
            return !token.IsCancellationRequested;
        }

        private void raise(CancellationToken token, EventHandler handler, EventArgs args)
        {
            if (handler == null || token.IsCancellationRequested)
            {
                return;
            }
            _raising_event = true;
            try
            {
                handler(this, args);
            }
            finally
            {
                _raising_event = false;
            }
        }
    }
}
