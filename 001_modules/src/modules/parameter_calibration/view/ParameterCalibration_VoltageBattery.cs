/*
 * Reads battery-voltage calibration arrays from the device for each configured sub-classification,
 * shows them in the grid, and writes edited rows back. On a refresh, each sub-classification
 * builds a get message for its system or calibration DID, sends it only when that DID is valid,
 * and copies the message's strings and validity flags into its cells. On a write, the edited
 * calibration cells are grouped four to a row, each row is turned into a battery-voltage UnitData,
 * and the whole list goes out in one set message. Every method depends on _json_config, which is
 * checked before any work starts.
 */
using DORVORIA.Common;
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using uds_comm;

namespace modules.parameter_calibration.view
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ParameterCalibration_VoltageBattery : ParameterCalibrationViewbase
    {
        public ParameterCalibration_VoltageBattery() :
            base()
        {
        }

        ~ParameterCalibration_VoltageBattery()
        {
        }

        /// <summary>
        /// With no configuration the base grid setup is skipped and false is returned, so the grid
        /// is left unbuilt.
        /// </summary>
        public override bool init(SourceGrid.Grid uiGrid)
        {
            if (_json_config == null)
            {
                return false;
            }

            base.init(uiGrid);

            return true;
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

                // The message is built even when it will not be sent, so the cells below are
                // always filled from it, with "N/A" passed along with the strings.
                UDSDIDGetCalibrationArray_BatteryVoltage msg = new UDSDIDGetCalibrationArray_BatteryVoltage(tmp_sub_classi.systemDid);
                if (tmp_sub_classi.isSystemDidValid)
                {
                    _uds_comm.Transmit(msg);
                }
                tmp_sub_classi.setAllSystemValue(msg.getStringArray(), "N/A");
                // The validity array from the message decides which system cells are enabled.
                tmp_sub_classi.enableAllSystemCell(msg.getValidArray(), false);
            }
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
                if (tmp_sub_classi == null || tmp_sub_classi.itemNum <= 0)
                {
                    continue;
                }

                UDSDIDGetCalibrationArray_BatteryVoltage msg = new UDSDIDGetCalibrationArray_BatteryVoltage(tmp_sub_classi.calibrationDid);
                if (tmp_sub_classi.isValueDidValid)
                {
                    _uds_comm.Transmit(msg);
                }
                tmp_sub_classi.setAllCalibrationValue(msg.getStringArray(), "N/A");
                tmp_sub_classi.enableAllCalibrationCell(msg.getValidArray(), false);
            }
        }



        /// <summary>
        /// Rows are counted by integer division, so a trailing partial row is dropped: 10 cell
        /// values / 4 = 2 rows, and the last 2 values are ignored. add_from_string_list moves
        /// startIndex forward on each call, and a failed row makes the whole result null.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification)
        {
            var tmp_list = subClassification.getAllCalibrationValue();
            ParameterCalibration_Data_VoltageBattery result = new ParameterCalibration_Data_VoltageBattery();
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

        /// <summary>
        /// Returns true when should_write_sub_classification turns this sub-classification down, so
        /// skipped groups count as success. Otherwise the result is the device's positive or
        /// negative response.
        /// </summary>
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

            var _send_data_list = new System.Collections.Generic.List<UDSDIDGetCalibrationArray_BatteryVoltage.UnitData>();
            // The `as` cast gives null for any item that is not a battery-voltage UnitData.
            foreach (var one_data in _save_data.convert_to_uds_unit_data())
            {
                _send_data_list.Add(one_data as UDSDIDGetCalibrationArray_BatteryVoltage.UnitData);
            }
            var _msg = new UDSDIDSetCalibrationArray_BatteryVoltage(subClassification.calibrationDid, _send_data_list);

            _uds_comm.Transmit(_msg);

            if (!_msg.isPositiveResponse)
            {
                return false;
            }

            return true;
        }

    }



    /// <summary>
    /// Each row holds four floats in this order: two individual-cell voltages, then two times.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ParameterCalibration_Data_VoltageBattery : ParameterCalibration_FormatData
    {

        public override int MemberNum
        {
            get { return 4; }
        }

        /// <summary>
        /// Returns null when is_uint_data_valid rejects the row. Each float is compared with its
        /// type's invValue, and on a match the field is built from invValue directly instead of
        /// from the row's float. For example, if data[2] equals udsTime6.invValue, _time1 becomes
        /// new udsTime6(udsTime6.invValue).
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            float[] data = _list[ID];
            if (!is_uint_data_valid(data))
            {
                return null;
            }

            var _unit_data = new UDSDIDGetCalibrationArray_BatteryVoltage.UnitData();
            if (data[0] == udsIndVoltage.invValue)
            {
                _unit_data._value1 = new udsIndVoltage(udsIndVoltage.invValue);
            }
            else
            {
                _unit_data._value1 = new udsIndVoltage(data[0]);
            }

            if (data[1] == udsIndVoltage.invValue)
            {
                _unit_data._value2 = new udsIndVoltage(udsIndVoltage.invValue);
            }
            else
            {
                _unit_data._value2 = new udsIndVoltage(data[1]);
            }

            if (data[2] == udsTime6.invValue)
            {
                _unit_data._time1 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                _unit_data._time1 = new udsTime6(data[2]);
            }

            if (data[3] == udsTime6.invValue)
            {
                _unit_data._time2 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                _unit_data._time2 = new udsTime6(data[3]);
            }
            return _unit_data;
        }
    }
}
