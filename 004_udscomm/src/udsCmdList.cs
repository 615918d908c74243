/*
 * A named set of request commands polled together by udsCmdListManager, with the latest reply of
 * each. getCommandResponse hands the reply of the stored command with the same type and request
 * bytes on to the given command; without one the command stays N/A.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    public class udsCmdList
    {
        private readonly object _lock = new object();
        private readonly List<UDSCommandBase> _cmd_list = new List<UDSCommandBase>();
        private List<UDSCommandBase> _response_list = new List<UDSCommandBase>();

        public Guid id { get; private set; }
        public string name { get; private set; }

        public udsCmdList(Guid id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public void addCommandRange(IEnumerable<UDSCommandBase> cmds)
        {
            lock (_lock)
            {
                _cmd_list.AddRange(cmds);
            }
        }

        // 轮询用的命令
        internal List<UDSCommandBase> getCommands()
        {
            lock (_lock)
            {
                return _cmd_list.ToList();
            }
        }

        internal void setResponses(List<UDSCommandBase> responses)
        {
            lock (_lock)
            {
                _response_list = responses;
            }
        }

        public void getCommandResponse(UDSCommandBase cmd)
        {
            UDSCommandBase stored;
            lock (_lock)
            {
                var txData = cmd.TxData;
                stored = _response_list.FirstOrDefault(x => x.GetType() == cmd.GetType() && x.TxData.SequenceEqual(txData));
            }
            if (stored != null)
            {
                stored.copyTo(cmd);
            }
        }
    }
}
