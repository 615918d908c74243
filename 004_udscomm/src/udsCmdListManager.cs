/*
 * The shared polling task: one background thread sends a fresh copy of every command of every
 * registered udsCmdList through UDSComm and keeps the replies; getCommandResponse hands the latest
 * replies of a list to that list. Lists are keyed by their id, so adding one again replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace uds_comm
{
    public class udsCmdListManager
    {
        /// <summary>
        /// Read without the lock first; volatile makes the instance written inside the lock visible
        /// to that first check.
        /// </summary>
        private static volatile udsCmdListManager _instance = null;
        private static readonly object _syslock = new object();

        private readonly object _lock = new object();
        private readonly Dictionary<Guid, udsCmdList> _cmd_lists = new Dictionary<Guid, udsCmdList>();
        /// <summary>
        /// Latest full pass of copies per list id; each pass replaces the whole list, and a stored
        /// list is not changed afterwards.
        /// </summary>
        private readonly Dictionary<Guid, List<UDSCommandBase>> _responses = new Dictionary<Guid, List<UDSCommandBase>>();

        private Thread _thread;
        /// <summary>
        /// volatile so the polling loop sees the false set by stopTask without taking a lock.
        /// </summary>
        private volatile bool _running = false;

        public static udsCmdListManager getInstance()
        {
            if (_instance == null)
            {
                lock (_syslock)
                {
                    if (_instance == null)
                    {
                        _instance = new udsCmdListManager();
                    }
                }
            }
            return _instance;
        }

        private udsCmdListManager()
        {
        }

        public void startTask()
        {
            // A second start while running does nothing.
            if (_running)
            {
                return;
            }
            _running = true;
            _thread = new Thread(task_process) { IsBackground = true, Name = "udsCmdListManager" };
            _thread.Start();
        }

        public void stopTask()
        {
            _running = false;
            // Waits for the loop to notice the flag, which can take one transmit plus the 100 ms
            // pause; joining from the polling thread itself would block forever, so that case
            // skips the wait.
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
            _thread = null;
        }

        public void addCmdList(udsCmdList cmdList)
        {
            lock (_lock)
            {
                // The indexer replaces a list with the same id instead of throwing as Add would.
                _cmd_lists[cmdList.id] = cmdList;
            }
        }

        public void rmCmdList(udsCmdList cmdList)
        {
            lock (_lock)
            {
                _cmd_lists.Remove(cmdList.id);
                // Drops the stored replies too, so getCommandResponse finds none for a removed
                // list.
                _responses.Remove(cmdList.id);
            }
        }

        // 把该列表最新的响应交给列表
        public void getCommandResponse(udsCmdList cmdList)
        {
            List<UDSCommandBase> responses;
            lock (_lock)
            {
                if (!_responses.TryGetValue(cmdList.id, out responses))
                {
                    return;
                }
                // Hands out a copy of the list, and setResponses runs after the lock is left, so
                // the two locks are never held together.
                responses = responses.ToList();
            }
            cmdList.setResponses(responses);
        }

        private void task_process()
        {
            while (_running)
            {
                List<udsCmdList> lists;
                lock (_lock)
                {
                    // Snapshot, so lists can be added or removed while a pass runs.
                    lists = _cmd_lists.Values.ToList();
                }

                foreach (var cmdList in lists)
                {
                    var responses = new List<UDSCommandBase>();
                    foreach (var cmd in cmdList.getCommands())
                    {
                        if (!_running)
                        {
                            // Returns without storing the replies of the unfinished list.
                            return;
                        }
                        // 每次发送新的拷贝, 模板不被修改
                        var work = cmd.Copy();
                        UDSComm.getInstance().Transmit(work);
                        responses.Add(work);
                        // 10 ms between commands and 100 ms between passes: a list of 5 commands
                        // spends at least 50 ms in pauses per pass.
                        Thread.Sleep(10);
                    }

                    lock (_lock)
                    {
                        // A list removed during its pass gets no replies stored.
                        if (_cmd_lists.ContainsKey(cmdList.id))
                        {
                            _responses[cmdList.id] = responses;
                        }
                    }
                }
                Thread.Sleep(100);
            }
        }
    }
}
