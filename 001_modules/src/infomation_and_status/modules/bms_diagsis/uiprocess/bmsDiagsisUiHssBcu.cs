/*
 * Fills one shared table with the state, voltage feedback and current feedback of the switch
 * outputs: first the master board's rows, then one block of rows per slave board. The master
 * instance builds the table with room for every board's outputs and names its own rows from the
 * master profile. It then hands that table to each slave instance through linkSlave, and each
 * slave labels and fills its own block starting at startRowId. linkSlave must run before a slave's
 * setup, because a slave builds no table and its header setup returns early while _table is null.
 */
using DORVORIA.Common;
using infomation_and_status.modules.bms_diagsis.data;
using Microsoft.CSharp;
using models.bcu_model;
using models.slave_model;
using modules.json_tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.uiprocess
{
    public class bmsDiagsisUiHssBcu : ISUIProcess_StructBase
    {
        protected readonly hlssOutMeasureConfig _bcu_hlss_config;
        /// <summary>
        /// Holds only the slave profiles that define at least one output, in slave order, so a
        /// skipped slave shifts the index of every later one.
        /// </summary>
        protected readonly List<hlssOutMeasureConfig> _bmu_hlss_config_list;
        [JsonObject(MemberSerialization.OptIn)]
        public class dataStruct : JsonListableItem
        {
            [JsonProperty(PropertyName = "STATE")]
            public string _status;
            [JsonProperty(PropertyName = "BACK_VALUE_OF_CURRENT")]
            public string _current_feedback;
            [JsonProperty(PropertyName = "BACK_VALUE_OF_VOLTAGE")]
            public string _voltage_feedback;

        }
        public bmsDiagsisUiHssBcu()
        {
            hlssOutMeasureConfig hlss_out_config = bcuProfileManager.getInstance().getProfile().hlssOutConfig;
            _bcu_hlss_config = hlss_out_config;
            _bmu_hlss_config_list = new List<hlssOutMeasureConfig>();
            slaveModelListWithLrMap slaveModels = slaveModelListWithLrMap.getInstance();
            var bmu_ids = slaveModels.SlaveModelIDList;
            for (int i = 0; i < bmu_ids.Count; i++)
            {
                slaveMachineProfile profile = slaveModels.getProfile(i);
                if (profile.hlssOutConfig.hlssOutList.Count > 0)
                    _bmu_hlss_config_list.Add(profile.hlssOutConfig);
            }
        }

        /// <summary>
        /// hssNum and lssNum are set by the caller, not read from the profile; the BCU header spans
        /// hssNum + lssNum rows, and update blanks current feedback from row hssNum on.
        /// </summary>
        public int hssNum { get; set; }
        public int lssNum { get; set; }
        public int slaveHssNum { get; set; }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            int device_num = _bcu_hlss_config.hlssOutList.Count;
            int bmu_hlss_num = _bmu_hlss_config_list.Sum(x => x.hlssOutList.Count);
            // The first list_setup counts master plus all slave outputs so table_matrix_setup
            // makes rows for every board; the list is then cut back to the master's own outputs.
            // Later calls therefore touch only the master rows: 6 master outputs and two slaves
            // with 4 each give a 14-row table and a 6-entry list.
            list_setup<dataStruct>(device_num + bmu_hlss_num);
            table_matrix_setup<dataStruct>(parent);
            list_setup<dataStruct>(device_num);
            table_content_setup();
            table_pos_setup(parent, prev);
        }

        public virtual void update(hssDataBmu Data)
        {
            convert_data(Data);
            // Runs after convert_data, so it overrides fetched current feedback: with hssNum 4 and
            // six rows, rows 4 and 5 show '-'.
            for (int i = hssNum; i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._current_feedback = "-";
            }
            table_content_update();
        }

        public void linkSlave(bmsDiagsisUiHssBcu slave)
        {
            // The slave writes into the master's table; without this call its _table stays null
            // and its setup adds no headers.
            if (slave != null)
                slave._table = _table;
        }

        protected void convert_data(hssDataBmu data)
        {
            var hlssDataList = data.hlssDataList;
            // Rows are matched to data by position, and the loop stops at whichever of the two is
            // shorter.
            for (int i = 0; i < hlssDataList.Count && i < _list.Count; i++)
            {
                dataStruct d = _list[i] as dataStruct;
                d._status = hlssDataList[i].conductionStatusString;
                d._voltage_feedback = hlssDataList[i].voltageString;
                d._current_feedback = hlssDataList[i].currentString;
            }
            // Rows with no data get not-available placeholders: with 3 data items and 5 rows, rows
            // 3 and 4.
            for (int i = hlssDataList.Count; i < _list.Count; i++)
            {
                dataStruct d = _list[i] as dataStruct;
                d._status = new udsBool().ToString();
                d._voltage_feedback = udsIndVoltage.InstanceNA().ValueString;
                d._current_feedback = udsCurrent_100mA.InstanceNA().ValueString;
            }
        }

        protected override void  table_content_setup()
        {
            base.table_content_setup();
            List<string> strings = _bcu_hlss_config.hlssOutList.Select(t => t.name).ToList();
            _table.enableDraw(false);
            // The BCU group header covers rows 0 to hssNum + lssNum - 1, so both counts must be
            // set before setup.
            _table.MultiRowHeaderAdd(0, hssNum + lssNum - 1, "BCU");
            _table.MultiRowHeadFont = new Font(_table.Font.FontFamily, _table.Font.Size + 1);
            _table.setRowHeadText(strings);
            _table.Text = ResourceCulture.GetString("HSS/LSS/PS_STATE");
            _table.RowHeadHeadText = ResourceCulture.GetString("DEVICE_NUMBER");
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.enableDraw(true);

        }

        public override void updateSize(Control parent)
        {
            base.updateSize(parent);
            // Splits the row head area; an odd width gives the extra pixel to the group column, so
            // 101 becomes 50 and 51.
            _table.RowHeadWidth = _row_head_pos / 2;
            _table.MultiRowHeadWidth = _row_head_pos - _table.RowHeadWidth;
        }
    }

    public class bmsDiagsisUiHssBmu : bmsDiagsisUiHssBcu
    {
        /// <summary>
        /// First table row of this slave's block; its rows run from startRowId to startRowId +
        /// hssNum - 1.
        /// </summary>
        public int startRowId { get; set; }
        /// <summary>
        /// Zero-based; shown as bmuid + 1 in the header and used directly as the index into the
        /// filtered _bmu_hlss_config_list.
        /// </summary>
        public int bmuid { get; set; }

        /// <summary>
        /// Skips table building and placement because the table arrives through linkSlave; a zero
        /// hssNum empties the list, so header setup adds nothing.
        /// </summary>
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            if (hssNum > 0)
                list_setup<dataStruct>(hssNum);
            else
                _list.Clear();
            table_content_setup();
        }

        /// <summary>
        /// Left empty so that only the master instance sizes the shared table.
        /// </summary>
        public override void updateSize(Control parent)
        {
        }

        /// <summary>
        /// Unlike the master, this keeps the fetched current feedback on every row.
        /// </summary>
        public override void update(hssDataBmu data)
        {
            convert_data(data);
            table_content_update();
        }

        protected override void table_content_update()
        {
            _table.enableDraw(false);
            for (int i = 0; i < _list.Count; i++)
            {
                // startRowId 6 with three rows writes table rows 6, 7 and 8.
                _table.setItemRange(startRowId + i, _list[i].get_value_list());
            }
            _table.enableDraw(true);
        }

        protected override void table_content_setup()
        {
            if (_table == null)
                return;
            if (_list == null || _list.Count <= 0)
                return;
            int end_row_id = startRowId + _list.Count - 1;
            // bmuid 0 shows as "1# BMU" over rows startRowId to end_row_id.
            _table.MultiRowHeaderAdd(startRowId, end_row_id, (bmuid + 1).ToString()+ "# BMU");
            // load bmu hlss config
            if (bmuid < _bmu_hlss_config_list.Count)
            {
                hlssOutMeasureConfig config = _bmu_hlss_config_list[bmuid];
                for (int i = 0; i < _list.Count; i++)
                {
                    // Rows beyond the configured names keep their current header text.
                    if (i >= config.hlssOutList.Count)
                        break;
                    _table.setRowHeadText(startRowId + i, config.hlssOutList[i].name);
                }
            }
            else
            {
                // With no config for this bmuid, rows get the generic names "HSS 1", "HSS 2" and
                // so on.
                for (int i = 0; i < _list.Count; i++)
                {
                    _table.setRowHeadText(startRowId + i, "HSS " + (i + 1).ToString());
                }
            }
        }
    }
}
