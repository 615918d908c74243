/*
 * Shows current sensor readings and calibration values, one row per sensor listed in the master
 * profile. Setup takes the sensor list from the profile and sizes the table from it. Each update
 * passes the received command list to bmsHallDataManager, which decodes it into _hall_data_array,
 * and copies those values into the rows. A sensor marked not present shows '-' in every column,
 * and a present sensor without data shows not-available text.
 */
using DORVORIA.Common;
using infomation_and_status.modules.bms_diagsis.data;
using models.bcu_model;
using modules.json_tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.uiprocess
{
    public class bmsDiagsisUiHall : ISUIProcess_StructBase
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class DataStruct : JsonListableItem
        {
            [JsonProperty(PropertyName = "CURRENT_VALUE")]
            public string current;
            [JsonProperty(PropertyName = "MONITOR_VOLTAGE_VALUE")]
            public string inspect_voltage;
            [JsonProperty(PropertyName = "ZERO_FILTER_RANGE")]
            public string filter_range_current;
            [JsonProperty(PropertyName = "ZERO_CALIBRATION_VALUE_CURRENT")]
            public string zero_calibrate_current;
        }

        /// <summary>
        /// Decodes received commands into the per-sensor values that update reads.
        /// </summary>
        private readonly bmsHallDataManager _hall_data_manager;
        /// <summary>
        /// Starts empty, so update and header setup see no sensors when the profile is null.
        /// </summary>
        private List<hallCurrentMeasure> _hall_config_list;

		public bmsDiagsisUiHall()
        {
            _hall_data_manager = new bmsHallDataManager();
            _hall_config_list = new List<hallCurrentMeasure>();
        }

        /// <summary>
        /// Returns the manager's static command list, which is the same for every instance.
        /// </summary>
        public List<UDSCommandBase> localCmdList()
        {
            return bmsHallDataManager.localCmdList;
        }
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            var hall_config = bcuProfileManager.getInstance().getProfile();
            // With no profile, list_setup is skipped and _hall_config_list stays empty.
            if (hall_config != null)
            {
                _hall_config_list = hall_config.hallCurrentMeasureList;
                list_setup<DataStruct>(_hall_config_list.Count);
            }
            table_matrix_setup<DataStruct>(parent);
            table_content_setup();
            table_pos_setup(parent, prev);
        }
        protected override void table_content_setup()
        {
            base.table_content_setup();
            List<string> hallNames = _hall_config_list.Select(x=>x.name).ToList();
            _table.enableDraw(false);
            _table.Text = ResourceCulture.GetString("HALL_STATE");
            _table.RowHeadHeadText = ResourceCulture.GetString("HALL_INDEX");
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.setRowHeadText(hallNames);
            _table.enableDraw(true);
        }

        public void update(udsCmdList cmdList)
        {
            _hall_data_manager.updateHallData(cmdList);
            var hall_array_length = _hall_data_manager._hall_data_array.Length;
            // Caps the copy at the row count, so extra decoded entries are ignored.
            if (hall_array_length > _list.Count)
                hall_array_length = _list.Count;
            for (int i = 0; i < hall_array_length; i++)
            {
                var value = _list[i] as DataStruct;
                var str_current = _hall_data_manager._hall_data_array[i]._current.ValueString;
                str_current = util.filterI18n(str_current);
                // _hall_config_list lines up with _list, which was sized from it, so row i is
                // sensor i of the profile.
                value.current = _hall_config_list[i].present ? str_current : "-";
                value.inspect_voltage = _hall_config_list[i].present ? util.filterI18n(_hall_data_manager._hall_data_array[i]._detect_point_vol.ValueString) : "-";
                value.filter_range_current = _hall_config_list[i].present ? util.filterI18n(_hall_data_manager._hall_data_array[i]._current_filter_range.ValueString): "-";
                value.zero_calibrate_current = _hall_config_list[i].present ? util.filterI18n(_hall_data_manager._hall_data_array[i]._current_zero_calibrate.ValueString) : "-";
            }
            // With four sensors and three decoded entries, row 3 gets not-available text if that
            // sensor is present, else '-'.
            for (int i = hall_array_length; i < _list.Count; i++)
            {
                var value = _list[i] as DataStruct;
                value.current = _hall_config_list[i].present ? udsCurrent_100mA.InstanceNA().ValueString : "-";
                value.inspect_voltage = _hall_config_list[i].present ? udsIndVoltage.InstanceNA().ValueString : "-";
                value.zero_calibrate_current = _hall_config_list[i].present ? udsIndVoltage.InstanceNA().ValueString : "-";
                value.filter_range_current = _hall_config_list[i].present ? udsIndVoltage.InstanceNA().ValueString : "-";
            }
            table_content_update();
        }
    }
}
