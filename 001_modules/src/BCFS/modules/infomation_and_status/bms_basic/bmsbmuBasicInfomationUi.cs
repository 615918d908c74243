/*
 * Shows one row per slave module with its type, hardware ID and software version. setup sizes the
 * table from bmuNum, which must be set first, then maps each row to a CAN TP receive channel ID
 * taken from the CAN configuration. update fills the type from the data list by position and fills
 * the two IDs from the slave monitor's latest responses, matched by channel ID, then redraws.
 */
using BCFS;
using BCFS.slave_uds;
using infomation_and_status.modules;
using models;
using modules.json_tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static uds_comm.interop.UDSWrapper;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    public class bmsbmuBasicInfomationUi : ISUIProcess_StructBase
    {
        public bmsbmuBasicInfomationUi()
        {
            _slave_id_list = new List<Byte>();
            _slave_hwid_list = new List<slaveIdData>();
            _slave_swver_list = new List<slaveIdData>();

        }

        public Int32 bmuNum { get; set; }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<dataStruct>(bmuNum);

            table_matrix_setup<dataStruct>(parent);

            table_content_setup();

            table_pos_setup(parent, prev);


            // The slave monitor and the CAN configuration come from the main form instance; each
            // row's slave ID is the CanTpChannelId of a receive entry.
            _slave_monitor = Frmmain.GetInstance().getSlaveDataProcess();
            Can_piParam_Type_Json can_config = Frmmain.GetInstance().getCanConfig();
            _slave_id_list = can_config.cantp_piParam.pCanTp_RxNsdu_piParam_Array.Select(x => x.CanTpChannelId).ToList();
            // The first receive channel is dropped, so row 0 takes the second configured channel
            // ID; with no channels the list stays empty.
            if (_slave_id_list.Count > 0)
            {
                _slave_id_list.RemoveAt(0);
            }
            for (Int32 i = 0; i < bmuNum; i++)
            {
                // Rows beyond the configured channels get ID 0xFF, so both lists still hold
                // exactly bmuNum entries; for example, bmuNum 4 with two IDs left gives the IDs a,
                // b, 0xFF, 0xFF.
                Byte id = i < _slave_id_list.Count ? _slave_id_list[i] : (Byte)0xFF;
                _slave_hwid_list.Add(new slaveIdData(id, StrNa));
                _slave_swver_list.Add(new slaveIdData(id, StrNa));
            }
        }

        protected override void table_content_setup()
        {
            base.table_content_setup();

            List<String> head_text = new List<string>();
            for (Int32 i = 0; i < _list.Count; i++)
            {
                // Row headers are numbered from one, so three rows give 1# BMU, 2# BMU and 3# BMU.
                head_text.Add((i + 1) + "# BMU");
            }

            _table.enableDraw(false);
            _table.Text = ResourceCulture.GetString("BMU_BASIC_INFORMATION");
            _table.RowHeadHeadText = ResourceCulture.GetString("BMU_INDEX");
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.setRowHeadText(head_text);
            _table.enableDraw(true);
        }

        public void update(List<bmuBasicInfomationData> bmuList)
        {
            if (bmuList == null) return;

            // Types are copied by position, so row i shows bmuList[i]; extra entries on either
            // side are ignored.
            for (int i = 0; i < bmuList.Count && i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._model = bmuList[i]._model_name;
            }

            // Every value is reset to N/A first, so a slave missing from this round's responses
            // shows N/A rather than its previous value.
            foreach (var item in _slave_hwid_list)
            {
                item.slaveData = StrNa;
            }
            foreach (var item in _slave_swver_list)
            {
                item.slaveData = StrNa;
            }

            if (_slave_monitor != null)
            {
                foreach (var slaveResponseHwid in _slave_monitor.getSlaveResponseStrs("HWID"))
                {
                    // Responses are matched to rows by slave ID; a response whose key matches no
                    // configured ID is dropped.
                    int index = _slave_hwid_list.FindIndex(s => s.slaveId == slaveResponseHwid.Key);
                    if (index >= 0)
                    {
                        _slave_hwid_list[index].slaveData = slaveResponseHwid.Value;
                    }
                }
            }

            if (_slave_monitor != null)
            {
                foreach (var slaveResponseHwid in _slave_monitor.getSlaveResponseStrs("SWVersion"))
                {
                    int index = _slave_swver_list.FindIndex(s => s.slaveId == slaveResponseHwid.Key);
                    if (index >= 0)
                    {
                        _slave_swver_list[index].slaveData = slaveResponseHwid.Value;
                    }
                }
            }

            // Row i gets the IDs of the i-th configured channel, so the ID columns follow CAN
            // configuration order while the type column follows bmuList order.
            for (int i = 0; i < _list.Count && i < _slave_hwid_list.Count; i++)
            {
                (_list[i] as dataStruct)._hwid = _slave_hwid_list[i].slaveData;
            }
            for (int i = 0; i < _list.Count && i < _slave_swver_list.Count; i++)
            {
                (_list[i] as dataStruct)._swver = _slave_swver_list[i].slaveData;
            }


            table_content_update();
        }

        class dataStruct : JsonListableItem
        {
            [JsonProperty(PropertyName = "BMU_TYPE")]
            public String _model;

            [JsonProperty(PropertyName = "BMU_SOFTWARE_VERSION")]
            public String _swver;

            [JsonProperty(PropertyName = "BMU_HWID")]
            public String _hwid;
        }

        /// <summary>
        /// Pairs a slave channel ID with the latest string received for it, or with N/A.
        /// </summary>
        internal class slaveIdData
        {
            internal Byte slaveId { get; set; }
            internal String slaveData { get; set; }
            internal slaveIdData(Byte id, String data)
            {
                slaveId = id;
                slaveData = data;
            }
        }
        private List<Byte> _slave_id_list;
        private readonly List<slaveIdData> _slave_hwid_list;
        private readonly List<slaveIdData> _slave_swver_list;
        private slaveUdsDataProcess _slave_monitor;
        private const string StrNa = "N/A";
    }
}
