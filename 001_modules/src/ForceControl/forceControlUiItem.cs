/*
 * Describes one force-control panel entry as held in JSON: its label, button text, status text,
 * target DID and the commands offered for it. OptIn means only members marked JsonProperty are
 * serialized, so the cmd and cmdString properties stay out of the JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ForceControl
{
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class forceControlUiItem
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class ctrlListItemPair
        {
            public ctrlListItemPair(byte cmd, string cmdString)
            {
                _cmd = cmd;
                _cmd_string = cmdString;
            }

            public byte cmd { get { return _cmd; } }

            public string cmdString { get { return _cmd_string; } }

            /// <summary>
            /// Returns the command text, so list controls that show items through ToString display
            /// that text.
            /// </summary>
            public override String ToString()
            {
                return _cmd_string;
            }

            [JsonProperty(PropertyName = "Command")]
            byte _cmd;

            [JsonProperty(PropertyName = "commandString")]
            String _cmd_string;
        }

        [JsonProperty(PropertyName = "ControlItem")]
        internal String _label_text;

        [JsonProperty(PropertyName = "ButtonText")]
        internal String _btn_text;

        [JsonProperty(PropertyName = "ControlStatus")]
        internal String _label_text_status;

        [JsonProperty(PropertyName = "DID")]
        internal UInt16 _did;

        /// <summary>
        /// Starts empty, so an entry whose JSON has no ControlCommandList still has a usable list.
        /// </summary>
        [JsonProperty(PropertyName = "ControlCommandList")]
        internal List<ctrlListItemPair> _cmb_items = new List<ctrlListItemPair>();
    }
}
