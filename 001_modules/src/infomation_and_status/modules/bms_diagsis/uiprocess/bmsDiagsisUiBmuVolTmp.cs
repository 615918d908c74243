/*
 * Shows supply voltage, MCU supply voltage and onboard temperature for each slave board, one row
 * per board up to bmuNum. update takes one temperature and two voltages per board. It fills the
 * rows that have data, gives not-available text to the rest, and then refreshes the table.
 */
using DORVORIA.Common;
using infomation_and_status.modules.bms_diagsis.data;
using modules.json_tools;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.uiprocess
{
    public class bmsDiagsisUiBmuVolTmp: ISUIProcess_StructBase
    {
        public class dataStruct : JsonListableItem
        {
            [JsonProperty(PropertyName = "POWER_SUPPLY_VOLTAGE")]
            public string power_supply_voltage;
            [JsonProperty(PropertyName = "MCU_POWER_SUPPLY_VOLTAGE")]
            public string mcu_power_supply_voltage;
            [JsonProperty(PropertyName = "BCU_ONBOARD_TEMPERATURE")]
            public string onboard_temp;
        }

        public int bmuNum { get; set; }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<dataStruct>(bmuNum);
            table_matrix_setup<dataStruct>(parent);
            table_content_setup();
            table_pos_setup(parent, prev);
        }

        protected override void table_content_setup()
        {
            base.table_content_setup();
            List<string> bmu_list = new List<string>();
            for (int i = 0; i < _list.Count; i++)
            {
                bmu_list.Add((i + 1) + "# BMU");
            }
            _table.enableDraw(false);
            _table.Text = ResourceCulture.GetString("BMU_BOARD_VOLTAGE_TEMPERATURE");
            _table.RowHeadHeadText = ResourceCulture.GetString("BMU_INDEX");
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.setRowHeadText(bmu_list);
            _table.enableDraw(true);
        }

        public void update(udsTempreture[] tmpArray, udsIndVoltage[] volArray)
        {
            // A null array counts as empty, so every row gets not-available text for that column.
            int tmp_len = tmpArray == null ? 0 : tmpArray.Length;
            int vol_len = volArray == null ? 0 : volArray.Length;
            for (int i = 0; i < tmp_len && i < _list.Count; i++)
            {
                dataStruct d = _list[i] as dataStruct;
                // Temperature i belongs to board i.
                d.onboard_temp = tmpArray[i].ValueString;
            }
            for (int i = tmp_len; i < _list.Count; i++)
			{
				dataStruct d = _list[i] as dataStruct;
                d.onboard_temp = udsTempreture.InstanceNA().ValueString;
			}
            // Voltages come in pairs per board: index 2i is the supply and 2i+1 the MCU supply.
            // With five values, boards 0 and 1 are filled and the fifth value is ignored.
            for (int i = 0; i < vol_len/2 && i < _list.Count; i++)
            {
                dataStruct d = _list[i] as dataStruct;
                d.power_supply_voltage = util.filterI18n(volArray[2 * i].ValueString);
                d.mcu_power_supply_voltage = util.filterI18n(volArray[2 * i + 1].ValueString);
            }
            // Boards past the last full pair get not-available text for both voltages.
            for (int i = vol_len/2; i < _list.Count; i++)
            {
                dataStruct d = _list[i] as dataStruct;
                d.power_supply_voltage = udsIndVoltage.InstanceNA().ValueString;
                d.mcu_power_supply_voltage = udsIndVoltage.InstanceNA().ValueString;
            }
            table_content_update();
        }
    }
}
