/*
 * Slave unit monitor. The native library calls rx_indication_cbk with every frame that is not the
 * direct reply of a request: the replies of the slave units to the reads the controller relays for
 * the tool (UDSQueryBMUData), tagged with the unit's CAN TP channel id. Each reply is copied and
 * handed to the registered identification command it answers; the pages read them back per label.
 */
using System.Collections.Generic;
using System.Linq;
using uds_comm.interop;

namespace slave_uds
{
    public class slaveUdsDataProcess
    {
        private readonly List<sortableDidCmd> _cmd_list = new List<sortableDidCmd>();

        public slaveUdsDataProcess()
        {
            _cmd_list.Add(new sortableDidCmdHwIdString());
            _cmd_list.Add(new sortableDidCmdCanId());
            _cmd_list.Add(new sortableDidCmdSwVerString());
            _cmd_list.Add(new sortableDidCmdAllHlssStatus());
        }

        /// <summary>
        /// Receive callback (appRxIndicationDelegate); may run on the native library's thread.
        /// Replies that answer none of the registered requests, negative ones included (they carry
        /// no DID), are dropped.
        /// </summary>
        public void rx_indication_cbk(ref UDSWrapper.App_uds_rx_buff_type buff)
        {
            if (buff.buffer == null || buff.length == 0)
            {
                return;
            }

            sortableDidResponse resp = new sortableDidResponse(buff.rxpduid, buff.buffer, buff.length);
            foreach (sortableDidCmd cmd in _cmd_list)
            {
                if (cmd.isAnswer(resp.response))
                {
                    cmd.store(resp);
                }
            }
        }

        /// <summary>
        /// The request bytes of every registered command.
        /// </summary>
        public List<byte[]> getAllSlaveCommands()
        {
            return _cmd_list.Select(x => x.request).ToList();
        }

        /// <summary>
        /// (channel id, text) of each unit that answered the command with this label ("HWID",
        /// "CanId", "SWVersion", "AllHlssStatus"); empty for an unknown label.
        /// </summary>
        public List<KeyValuePair<byte, string>> getSlaveResponseStrs(string name)
        {
            sortableDidCmd cmd = _cmd_list.FirstOrDefault(x => x.name == name);
            if (cmd == null)
            {
                return new List<KeyValuePair<byte, string>>();
            }
            return cmd.getRespStringList();
        }
    }
}
