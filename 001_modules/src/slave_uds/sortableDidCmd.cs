/*
 * Base of the per-unit identification commands in sortableDidCmdTypes.cs. It keeps the request bytes
 * and a label, decides whether a reply received from a slave unit answers that request (positive
 * reply SID and the same DID bytes), and keeps the latest such reply of each unit, sorted by its
 * receiving PDU id. Replies arrive on the receive-callback thread and are read on the UI thread, so
 * the reply list is guarded by a lock and handed out as a copy.
 */
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace slave_uds
{
    public abstract class sortableDidCmd
    {
        public const byte NegativeResponseSid = 0x7F;

        private readonly byte[] _request;
        private readonly List<sortableDidResponse> _resp_list = new List<sortableDidResponse>();
        private readonly object _lock = new object();

        protected sortableDidCmd(UDSCommandBase request, string name)
        {
            _request = request.TxData;
            this.name = name;
        }

        public string name { get; private set; }

        public byte[] request
        {
            get { return _request.ToArray(); }
        }

        /// <summary>
        /// Latest reply of each unit, sorted by rxPduId; a copy, so it can be walked while replies
        /// keep arriving.
        /// </summary>
        public List<sortableDidResponse> respArray
        {
            get
            {
                lock (_lock)
                {
                    return _resp_list.ToList();
                }
            }
        }

        /// <summary>
        /// A positive reply answers this request when its SID is the request SID + 0x40 and the
        /// bytes after it repeat the request's DID, e.g. 62 A5 0D .. for the request 22 A5 0D.
        /// </summary>
        internal bool isAnswer(byte[] resp)
        {
            if (resp == null || resp.Length < _request.Length || _request.Length == 0)
            {
                return false;
            }
            if (resp[0] != (byte)(_request[0] + 0x40))
            {
                return false;
            }
            for (int i = 1; i < _request.Length; i++)
            {
                if (resp[i] != _request[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the stored reply of the same unit, or adds it in rxPduId order.
        /// </summary>
        internal void store(sortableDidResponse resp)
        {
            lock (_lock)
            {
                _resp_list.RemoveAll(x => x.rxPduId == resp.rxPduId);
                int pos = _resp_list.FindIndex(x => x.rxPduId > resp.rxPduId);
                _resp_list.Insert(pos < 0 ? _resp_list.Count : pos, resp);
            }
        }

        /// <summary>
        /// The reply without its echo of the request (SID and DID), or an empty array when it is
        /// not longer than that.
        /// </summary>
        protected byte[] get_trimed_rx_buff(sortableDidResponse p)
        {
            if (p.response == null || p.response.Length <= _request.Length)
            {
                return new byte[0];
            }
            return p.response.Skip(_request.Length).ToArray();
        }

        public abstract List<KeyValuePair<byte, string>> getRespStringList();
    }
}
