/*
 * Fills one shared table with the analog, level and switch input readings: first the master
 * board's rows, then one block of rows per slave board. Each column has its own count (aiNum,
 * diNum, swNum). Against that count and the received data, a row gets a reading, a not-available
 * placeholder or '-'. The master instance builds the table for maxAiDiSwNum plus allSlaveAiDiSwNum
 * rows and passes it to each slave through linkSlave, which must come before the slave's setup.
 * Slaves read no switch inputs, so their switch column is always '-'.
 */
using DORVORIA.Common;
using infomation_and_status.modules.bms_diagsis.data;
using modules.json_tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace infomation_and_status.modules.bms_diagsis.uiprocess
{
    public class bmsDiagsisUiBcuAidi : ISUIProcess_StructBase
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class dataStruct : JsonListableItem
        {
            [JsonProperty(PropertyName = "ANALOG_INPUT_SIGNAL_DETECTION")]
            public string _ai_status;
            [JsonProperty(PropertyName = "LEVEL_INPUT_SIGNAL_DETECTION")]
            public string _di_status;
            [JsonProperty(PropertyName = "SWITCH_INPUT_SIGNAL_DETECTION")]
            public string _sw_status;
        }
        /// <summary>
        /// Row offset of a slave block in the shared table; the master leaves it at 0 and slaves
        /// set it through startRowId.
        /// </summary>
        protected int _start_row_id;

        /// <summary>
        /// maxAiDiSwNum is the row count of one board; each per-column count marks where readings
        /// stop and '-' begins within it.
        /// </summary>
        public int maxAiDiSwNum { get; set; }
        /// <summary>
        /// Only enlarges the master's table so it can hold every slave block.
        /// </summary>
        public int allSlaveAiDiSwNum { get; set; }
        public int diNum { get; set; }
        public int swNum { get; set; }
        public int aiNum { get; set; }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            // Sizes the list for all boards so the table gets every row, then cuts it back to the
            // master's own rows before filling headers.
            list_setup<dataStruct>(maxAiDiSwNum + allSlaveAiDiSwNum);
            table_matrix_setup<dataStruct>(parent);
            list_setup<dataStruct>(maxAiDiSwNum);
            table_content_setup();
            table_pos_setup(parent, prev);
        }
        public virtual void update(bmuaidiDetectData data)
        {
            convert_data_di(data);
            // Switch states are read only from the BCU subtype; the cast yields null for any other
            // data and convert_data_sw reads from it, so the master must receive
            // bcuaidiDetectData.
            convert_data_sw(data as bcuaidiDetectData);
            convert_data_ai(data);
            table_content_update();
        }

        public void linkSlave(bmsDiagsisUiBcuAidi slave)
        {
            if (slave != null)
                slave._table = _table;
        }
        protected void convert_data_di(bmuaidiDetectData data)
        {
            
            // Filled rows stop at the smallest of the data length, the list size and diNum.
            for (int i = 0; i < data.diDetectArray.Length && i < _list.Count; i++)
            {
                if (i >= diNum)
                    break;
                dataStruct d = _list[i] as dataStruct;
                // A not-available reading shows its own text; otherwise the boolean value maps to
                // the localized HIGH or LOW.
                if (((uds_comm.udsTypeBase)data.diDetectArray[i]).isDataNa)
                {
                    d._di_status = data.diDetectArray[i].ToString();
                }
                else
                {
                    d._di_status = (bool)((uds_comm.udsTypeBase)data.diDetectArray[i]).value ? ResourceCulture.GetString("HIGH") : ResourceCulture.GetString("LOW");
                }
             }
            

            // Rows the board should have but the data lacks get a default udsBool's text. With
            // diNum 3, two readings and five rows, row 2 gets it and rows 3 and 4 get '-' in the
            // next loop.
            for (int i = data.diDetectArray.Length; i < _list.Count; i++)
            {
                if (i >= diNum)
                    break;
                (_list[i] as dataStruct)._di_status = new uds_comm.udsBool().ToString();
            }
            for (int i = diNum;  i < maxAiDiSwNum && i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._di_status = "-";
            }
        }

        protected void convert_data_sw(bcuaidiDetectData data)
        {
            for (int i = 0; i < data.swDetectArray.Length && i < _list.Count; i++)
            {
                if (i >= swNum)
                    break;
                dataStruct d = _list[i] as dataStruct;
                if (((uds_comm.udsTypeBase)data.swDetectArray[i]).isDataNa)
                {
                    d._sw_status = data.swDetectArray[i].ToString();
                }
                else
                {
                    // A true switch state maps to the ACTUATION text and false to the BREAK_OFF
                    // text.
                    d._sw_status = (bool)((uds_comm.udsTypeBase)data.swDetectArray[i]).value ? ResourceCulture.GetString("ACTUATION") : ResourceCulture.GetString("BREAK_OFF");
                }
               
            }
            for (int i = data.swDetectArray.Length; i < _list.Count; i++)
            {
                if (i >= swNum)
                    break;
                (_list[i] as dataStruct)._sw_status = new uds_comm.udsBool().ToString();
            }
            for (int i = swNum; i < maxAiDiSwNum && i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._sw_status = "-";
            }
        }
        protected void convert_data_ai(bmuaidiDetectData data)
        {
            for (int i = 0; i < data.aiDetectArray.Length && i < _list.Count; i++)
            {
                if (i >= aiNum)
                    break;
                dataStruct d = _list[i] as dataStruct;
                d._ai_status = data.aiDetectArray[i].ValueString;
                // This one value string is replaced by its localized text; every other value is
                // shown as received.
                if (d._ai_status == "Cycloid_Shed")
                {
                    d._ai_status = ResourceCulture.GetString("CYCLOID_SHEDDING");
                }
            }
            // Missing analog readings show the not-available text of an indicator voltage.
            for (int i = data.aiDetectArray.Length; i < _list.Count; i++)
            {
                if (i >= aiNum)
                    break;
                (_list[i] as dataStruct)._ai_status = uds_comm.udsIndVoltage.InstanceNA().ValueString;
            }
            for (int i = aiNum; i < maxAiDiSwNum && i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._ai_status = "-";
            }
        }

        protected override void table_content_setup()
        {
            base.table_content_setup();
            List<string> strings = new List<string>();
            for (int i = 0; i < _list.Count; i++)
            {
                // Row names follow the position in the block: "1 #", "2 #" and so on.
                strings.Add((i + 1) + " #");
            }
            _table.enableDraw(false);
            // The group header covers rows 0 to maxAiDiSwNum - 1, the master's block.
            _table.MultiRowHeaderAdd(0, maxAiDiSwNum - 1, "BCU");
            _table.MultiRowHeadFont = new Font(_table.Font.FontFamily, _table.Font.Size + 1);
            _table.setRowHeadText(strings);
            _table.Text = ResourceCulture.GetString("INPUT_SIGNAL_DETECTION");
            _table.RowHeadHeadText = ResourceCulture.GetString("DEVICE_NUMBER");
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.enableDraw(true);
        }

        public override void updateSize(Control parent)
        {
            base.updateSize(parent);
            _table.RowHeadWidth = _row_head_pos / 2;
            _table.MultiRowHeadWidth = _row_head_pos - _table.RowHeadWidth;
        }
    }

    public class bmsDiagsisUiBmuAidi: bmsDiagsisUiBcuAidi
    {
        /// <summary>
        /// Backed by the base field, so base class code and this block use the same offset.
        /// </summary>
        public int startRowId { get => _start_row_id; set => _start_row_id = value; }
        public int bmuid { get; set; }

        /// <summary>
        /// Builds no table, since it uses the master's; with maxAiDiSwNum at zero the list is
        /// emptied and no headers are added.
        /// </summary>
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            if (maxAiDiSwNum > 0)
                list_setup<dataStruct>(maxAiDiSwNum);
            else
                _list.Clear();
            table_content_setup();
        }

        public override void updateSize(Control parent)
        {
        }

        /// <summary>
        /// convert_data_sw is not called, so no switch data is read from slave data.
        /// </summary>
        public override void update(bmuaidiDetectData data)
        {
            convert_data_di(data);
            convert_data_ai(data);
            set_sw_unused();
            table_content_update();
        }

        protected void set_sw_unused()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                (_list[i] as dataStruct)._sw_status = "-";
            }
        }
        protected override void table_content_update()
        {
            _table.enableDraw(false);
            for (int i = 0; i < _list.Count; i++)
            {
                // Writes row i at startRowId + i; an offset of 8 puts the first row on table row
                // 8.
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
            // For bmuid 0 the header "1# BMU" spans this block's rows.
            _table.MultiRowHeaderAdd(startRowId, end_row_id, (bmuid + 1).ToString() + "# BMU");
            
            for (int i = 0; i < _list.Count; i++)
            {
                // Row names restart at "1 #" in each block.
                _table.setRowHeadText(startRowId+i, (i+1).ToString() + " #");
            }
        }
    }
}
