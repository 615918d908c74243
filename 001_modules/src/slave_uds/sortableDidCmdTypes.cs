/*
 * Holds per-unit replies to identification reads and turns them into display strings. Each
 * sortableDidResponse keeps its own copy of one reply, tagged with the receiving PDU id. A reply
 * counts as negative when it is empty or starts with the negative-response service id. The four
 * command subclasses each pass a request object and a label to sortableDidCmd. Each then walks its
 * respArray and builds one (rxPduId, text) pair per reply, in array order, with not-available text
 * for negative replies. They differ only in how a positive reply becomes text.
 */
using System;
using System.Collections.Generic;
using uds_comm;


namespace slave_uds
{
    /// <summary>
    /// Marked serializable so that serializableCloneableBase can deep-copy it through a binary
    /// round trip, which means every field it holds must stay serializable.
    /// </summary>
    [Serializable]
    public class sortableDidResponse : serializableCloneableBase<sortableDidResponse>
    {
        public byte rxPduId { get; private set; }
        public byte[] response { get; private set; }
        /// <summary>
        /// The constructor sets this to 600; unlike the other reply fields it can be set from
        /// outside.
        /// </summary>
        public long timeoutMs { get; set; }

        public long timeCounter {get;set;}
        public bool isTimeOut { get; private set; }

        /// <summary>
        /// Copies only the first len bytes, with len clamped to the range 0..resp.Length. A null
        /// array or a negative len gives an empty reply, and a 5-byte resp with len 8 copies just 5
        /// bytes. Because the bytes are copied, the caller can reuse its buffer.
        /// </summary>
        public sortableDidResponse(byte rxPduId, byte[] resp, int len)
        {
            if ((resp == null) || (len < 0))
            {
                len =  0;
            }
            if ((resp != null) && (resp.Length < len))
            {
                len = resp.Length;
            }

            this.rxPduId = rxPduId;
            this.response = new byte[len];
            if (resp != null)
            {
                Array.Copy(resp, this.response, len);
            }
            isTimeOut = false;
            timeoutMs = 600;
            timeCounter = 0;
        }

        /// <summary>
        /// An empty or null reply also counts as negative, so code that passes this check can
        /// safely read response[0].
        /// </summary>
        public virtual bool isNegativeResponse
        {
            get
            {
                if ((this.response == null) || (this.response.Length == 0))
                {
                    return true;
                }

                if (this.response[0] == sortableDidCmd.NegativeResponseSid)
                {
                    return true;
                }

                return false;
            }
        }

        public virtual void upateTimeOut(long ellapsedMs)
        {
        }
    }

    public class sortableDidCmdHwIdString : sortableDidCmd
    {
        public sortableDidCmdHwIdString() : base(new UDSDIDBCUHWIDString(),"HWID")
        {
        }

        /// <summary>
        /// Positive replies are trimmed and rendered through udsByteArray. Negative ones get
        /// udsByteArray's not-available text, so the list always has exactly one entry per reply.
        /// </summary>
        public override List<KeyValuePair<byte,string>> getRespStringList()
        {
            List<KeyValuePair<byte,string>> items = new List<KeyValuePair<byte,string>>();

            foreach (var p in this.respArray)
            {
                if (p.isNegativeResponse == false)
                {
                    //lets remove string terminator
                    byte[] vBuff = get_trimed_rx_buff(p);

                    udsByteArray udsArry = new udsByteArray(vBuff, 0, vBuff.Length);
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId,udsArry.ValueString));
                }
                else
                {
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, udsByteArray.InstanceNA().ValueString));
                }
            }

            return items;
        }
    }

    public class sortableDidCmdCanId : sortableDidCmd
    {
        public sortableDidCmdCanId() : base(new UDSDIDQueryCanId(),"CanId")
        {
        }

        public override List<KeyValuePair<byte, string>> getRespStringList()
        {
            List<KeyValuePair<byte, string>> items = new List<KeyValuePair<byte, string>>();

            foreach (var p in this.respArray)
            {
                if (p.isNegativeResponse == false)
                {
                    //lets remove string terminator
                    byte[] vBuff = get_trimed_rx_buff(p);

                    // The bus id is rendered as text through udsString, whereas the hardware id
                    // goes through udsByteArray.
                    udsString udsStr = new udsString(vBuff, 0, vBuff.Length);

                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, udsStr.ValueString));
                }
                else
                {
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, udsString.InstanceNA().ValueString));
                }
            }

            return items;
        }
    }

    public class sortableDidCmdSwVerString : sortableDidCmd
    {
        public sortableDidCmdSwVerString() : base(new UDSDIDBCUSWVersionString(),"SWVersion")
        {
        }

        public override List<KeyValuePair<byte, string>> getRespStringList()
        {
            List<KeyValuePair<byte, string>> items = new List<KeyValuePair<byte, string>>();

            foreach (var p in this.respArray)
            {
                if (p.isNegativeResponse == false)
                {
                    //lets remove string terminator
                    byte[] vBuff = get_trimed_rx_buff(p);

                    udsString udsStr = new udsString(vBuff,0,vBuff.Length);

                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, udsStr.ValueString));
                }
                else
                {
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId,udsString.InstanceNA().ValueString));
                }
            }

            return items;
        }
    }

    public class sortableDidCmdAllHlssStatus : sortableDidCmd
    {
        public sortableDidCmdAllHlssStatus() : base(new UDSDIDGetAllHLSSStatus(), "AllHlssStatus")
        {
        }

        public override List<KeyValuePair<byte, string>> getRespStringList()
        {
            List<KeyValuePair<byte, string>> items = new List<KeyValuePair<byte, string>>();

            foreach (var p in this.respArray)
            {
                if (p.isNegativeResponse == false)
                {
                    // The whole reply is shown as hyphen-separated hex without trimming, so a
                    // reply {0x62, 0x01, 0xA0} becomes "62-01-A0".
                    string str = System.BitConverter.ToString(p.response);
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, str));
                }
                else
                {
                    items.Add(new KeyValuePair<byte, string>(p.rxPduId, udsString.InstanceNA().ValueString));
                }
            }

            return items;
        }
    }
}
