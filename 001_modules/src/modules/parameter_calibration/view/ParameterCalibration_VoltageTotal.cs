/*
 * Reads total-voltage and gain-error calibration arrays from the device, shows them in the grid,
 * and writes edited values back. A sub-classification whose system DID equals the gain-error DID
 * is read with the gain-error message, and every other one is read as total voltage. Calibration
 * writes group the edited cells four to a row and send them in one total-voltage set message. A
 * row button whose DID is the gain-error DID writes that sub-classification's system column back
 * as gain errors. If the write succeeds, the back colour is restored.
 */
using System.Linq;

using DORVORIA.Common;
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using System;
using uds_comm;



namespace modules.parameter_calibration.view
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ParameterCalibration_VoltageTotal : ParameterCalibrationViewbase
    {
        public ParameterCalibration_VoltageTotal() :
            base()
        {
        }

        ~ParameterCalibration_VoltageTotal()
        {
        }

        /// <summary>
        /// add_all_button_event runs only after base.init has built the grid, and only when a
        /// configuration exists.
        /// </summary>
        public override bool init(SourceGrid.Grid uiGrid)
        {
            if (_json_config == null)
            {
                return false;
            }

            base.init(uiGrid);

            add_all_button_event();

            return true;
        }

        /// <summary>
        /// Every sub-classification is searched for the clicked control, and the first match wins.
        /// A click that matches nothing returns quietly. Only buttons carrying the gain-error DID
        /// trigger a write. If the write fails, calibrationRestoreBackColor is not called and the
        /// colours are left as they are.
        /// </summary>
        public override void row_btn_click_event(object sender, EventArgs e)
        {
            Calibration_Value_Type_Button one_btn_meta = null;
            ParameterCalibration_SubClassification one_subclassification = null;
            foreach (var subclassification in _json_config.SubClassification)
            {
                one_btn_meta = subclassification.findClickValueData(sender);
                if (one_btn_meta != null)
                {
                    one_subclassification = subclassification;
                    break;
                }
            }

            if (one_btn_meta == null)
            {
                return;
            }

            ushort tmp_did = one_btn_meta.buttonDid;
            if (tmp_did == UDSDIDGetCalibrationArray_GaiError._vol_high_did)
            {
                if (write_gain_error_value(one_subclassification))
                {
                    one_subclassification.calibrationRestoreBackColor();
                }
            }
        }

        public override void update_system_value()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int idx = 0; idx < _json_config.SubClassificationNum; idx++)
            {
                ParameterCalibration_SubClassification tmp_sub_classi = _json_config.getSubClassification(idx);
                if (tmp_sub_classi == null || tmp_sub_classi.itemNum <= 0)
                {
                    continue;
                }

                // The DID decides which message type decodes the response. For example, a
                // sub-classification whose systemDid is _vol_high_did goes to the gain-error
                // reader.
                if (tmp_sub_classi.systemDid == UDSDIDGetCalibrationArray_GaiError._vol_high_did)
                {
                    update_system_value_error_gain(tmp_sub_classi);
                }
                else
                {
                    update_system_value_vol_all(tmp_sub_classi);
                }
            }
        }

        /// <summary>
        /// Like the total-voltage reader, this builds the message even when the DID is invalid and
        /// fills the cells from it either way.
        /// </summary>
        private void update_system_value_error_gain(ParameterCalibration_SubClassification subClassification)
        {
            UDSDIDGetCalibrationArray_GaiError msg = new UDSDIDGetCalibrationArray_GaiError(subClassification.systemDid);
            if (subClassification.isSystemDidValid)
            {
                _uds_comm.Transmit(msg);
            }
            subClassification.setAllSystemValue(msg.getStringArray(), "N/A");
            subClassification.enableAllSystemCell(msg.getValidArray(), false);
        }

        private void update_system_value_vol_all(ParameterCalibration_SubClassification subClassification)
        {
            UDSDIDGetCalibrationArray_TotalVoltage msg = new UDSDIDGetCalibrationArray_TotalVoltage(subClassification.systemDid);
            if (subClassification.isSystemDidValid)
            {
                _uds_comm.Transmit(msg);
            }
            subClassification.setAllSystemValue(msg.getStringArray(), "N/A");
            subClassification.enableAllSystemCell(msg.getValidArray(), false);
        }

        public override void update_calibration_value()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int index = 0; index < _json_config.SubClassificationNum; index++)
            {
                ParameterCalibration_SubClassification tmp_sub_classi = _json_config.getSubClassification(index);
                // Unlike the system-value path, sub-classifications without a valid value DID are
                // skipped here, so their calibration cells are not touched at all.
                if (tmp_sub_classi == null || tmp_sub_classi.itemNum <= 0 || !tmp_sub_classi.isValueDidValid)
                {
                    continue;
                }

                UDSDIDGetCalibrationArray_TotalVoltage msg = new UDSDIDGetCalibrationArray_TotalVoltage(tmp_sub_classi.calibrationDid);
                if (tmp_sub_classi.isValueDidValid)
                {
                    _uds_comm.Transmit(msg);
                }
                tmp_sub_classi.setAllCalibrationValue(msg.getStringArray(), "N/A");
                tmp_sub_classi.enableAllCalibrationCell(msg.getValidArray(), false);
            }
        }

        /// <summary>
        /// Works like the battery version: 8 cell values give 2 rows of 4. Any leftover values are
        /// dropped, and a failed row makes the result null.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification)
        {
            var tmp_list = subClassification.getAllCalibrationValue();
            ParameterCalibration_Data_VoltageTotal result = new ParameterCalibration_Data_VoltageTotal();
            int startIndex = 0;

            int num = tmp_list.Count / result.MemberNum;
            for (int idx = 0; idx < num; idx++)
            {
                if (false == result.add_from_string_list(tmp_list, ref startIndex))
                {
                    return null;
                }
            }

            return result;
        }

        public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (!should_write_sub_classification(subClassification))
            {
                return true;
            }

            var tmp_list = subClassification.getAllCalibrationValue();

            var _save_data = convert_to_save_data(subClassification);
            if (_save_data == null)
            {
                return false;
            }

            // Items that are not total-voltage UnitData become null through the `as` cast.
            var _send_data_list = (from x in _save_data.convert_to_uds_unit_data() select x as UDSDIDGetCalibrationArray_TotalVoltage.UnitData).ToList();

            var _msg = new UDSDIDSetCalibrationArray_TotalVoltage(subClassification.calibrationDid, _send_data_list);

            _uds_comm.Transmit(_msg);

            return _msg.isPositiveResponse;
        }

        /// <summary>
        /// Writes the system column, not the calibration column, back through systemDid. A null
        /// sub-classification or an invalid system DID returns true, so the caller still restores
        /// the colour. Each cell is parsed as a float, and any cell that fails to parse becomes
        /// NaN. For example, cells "1.02" and "abc" give [1.02, NaN], so false is returned and
        /// nothing is sent.
        /// </summary>
        private bool write_gain_error_value(ParameterCalibration_SubClassification subClassification)
        {
            float fvalue;
            if (subClassification == null || !subClassification.isSystemDidValid)
            {
                return true;
            }

            // 读取设定值
            var tmp_list = (from x in subClassification.getAllSystemValue() select (float.TryParse(x, out fvalue) ? fvalue : float.NaN)).ToList();
            var nanValue = from x in tmp_list where float.IsNaN(x) select x;
            if (nanValue.Any())
            {
                return false;
            }
            else
            {
                // Each parsed float becomes one udsGainError, in cell order, and the whole list is
                // sent in a single message.
                var _send_data_list = (from f in tmp_list select new udsGainError(f)).ToList();
                var _msg = new UDSDIDSetCalibrationArray_GainError(subClassification.systemDid, _send_data_list);
                _uds_comm.Transmit(_msg);
                return _msg.isPositiveResponse;
            }
        }
    }

    /// <summary>
    /// Each row holds four floats: two total voltages stored as udsVoltage2, then two udsTime6
    /// times.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ParameterCalibration_Data_VoltageTotal : ParameterCalibration_FormatData
    {

        public override int MemberNum
        {
            get { return 4; }
        }

        /// <summary>
        /// Uses the same rules as the battery row: null for a row that fails validation, and a
        /// field built from its type's invValue when the float equals that sentinel.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int id)
        {
            var tmp_item_data = _list[id];
            if (!is_uint_data_valid(tmp_item_data))
            {
                return null;
            }

            return new UDSDIDGetCalibrationArray_TotalVoltage.UnitData()
            {
                _value1 = (tmp_item_data[0] == udsVoltage2.invValue) ? (new udsVoltage2(udsVoltage2.invValue)) : (new udsVoltage2(tmp_item_data[0])),
                _value2 = (tmp_item_data[1] == udsVoltage2.invValue) ? (new udsVoltage2(udsVoltage2.invValue)) : (new udsVoltage2(tmp_item_data[1])),
                _time1 = (tmp_item_data[2] == udsTime6.invValue) ? (new udsTime6(udsTime6.invValue)) : (new udsTime6(tmp_item_data[2])),
                _time2 = (tmp_item_data[3] == udsTime6.invValue) ? (new udsTime6(udsTime6.invValue)) : (new udsTime6(tmp_item_data[3]))
            };
        }
    }
}
