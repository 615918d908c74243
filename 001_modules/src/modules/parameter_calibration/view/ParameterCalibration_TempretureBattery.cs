/*
 * Drives the battery-temperature calibration screen, a simpler counterpart of the SOC view in
 * which every sub-classification has the same record shape and one reader class.
 * update_system_value and update_calibration_value read each sub-classification that has items
 * into the matching grid column. convert_to_save_data groups the calibration column into records,
 * and write_calibration_value sends those records to the controller in one request. Each reading
 * method returns early when no JSON configuration is loaded.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using modules.parameter_calibration.typedef;
using support.log;
using SourceGrid;
using uds_comm;

namespace modules.parameter_calibration.view
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_TempretureBattery : ParameterCalibrationViewbase
    {
        public ParameterCalibration_TempretureBattery()
        {
        }

        ~ParameterCalibration_TempretureBattery()
        {
        }

        public override bool init(Grid uiGrid)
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

            for (int i = 0; i < _json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                if (sub != null && sub.itemNum > 0)
                {
                    UDSDIDGetCalibrationArray_BatteryTempreture readdid = new UDSDIDGetCalibrationArray_BatteryTempreture(sub.systemDid);

                    // Rows whose system DID is flagged invalid are not sent, but they are still
                    // filled from a reader that never transmitted.
                    if (sub.isSystemDidValid)
                    {
                        _uds_comm.Transmit(readdid);
                    }

                    sub.setAllSystemValue(readdid.getStringArray());
                    sub.enableAllSystemCell(readdid.getValidArray());
                }
            }
        }

        public override void update_calibration_value()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int i = 0; i < _json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                if (sub != null && sub.itemNum > 0)
                {
                    UDSDIDGetCalibrationArray_BatteryTempreture readdid = new UDSDIDGetCalibrationArray_BatteryTempreture(sub.calibrationDid);
                    // Same rule as the system column: only the transmission depends on
                    // isValueDidValid, and the grid is filled either way.
                    if (sub.isValueDidValid)
                    {
                        _uds_comm.Transmit(readdid);
                    }
                    sub.setAllCalibrationValue(readdid.getStringArray());
                    sub.enableAllCalibrationCell(readdid.getValidArray());
                }
            }
        }

        /// <summary>
        /// Groups the calibration column into records of MemberNum values. times is the value count
        /// divided by MemberNum and rounded down, so leftover values are ignored. One failed record
        /// makes the whole result null.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification)
        {
            int Offset = 0;
            var value = subClassification.getAllCalibrationValue();
            ParameterCalibration_Data_TempretureBattery tempretureBattery = new ParameterCalibration_Data_TempretureBattery();

            int times = value.Count / tempretureBattery.MemberNum;
            for (int i = 0; i < times; i++)
            {
                if (!tempretureBattery.add_from_string_list(value, ref Offset))
                {
                    return null;
                }
            }

            return tempretureBattery;
        }

        /// <summary>
        /// Returns true without sending when should_write_sub_classification finds nothing to
        /// write. Otherwise all records go out in one request, and the result follows the
        /// controller's response.
        /// </summary>
        public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (!should_write_sub_classification(subClassification))
            {
                return true;
            }

            var value = subClassification.getAllCalibrationValue();

            List<UDSDIDGetCalibrationArray_BatteryTempreture.UnitData> udsDatas = new List<UDSDIDGetCalibrationArray_BatteryTempreture.UnitData>();
            var saveData = convert_to_save_data(subClassification);
            if (saveData == null)
            {
                return false;
            }

            foreach (var item in saveData.convert_to_uds_unit_data())
            {
                udsDatas.Add(item as UDSDIDGetCalibrationArray_BatteryTempreture.UnitData);
            }

            UDSDIDSetCalibrationArray_BatteryTempreture Did2E = new UDSDIDSetCalibrationArray_BatteryTempreture(subClassification.calibrationDid, udsDatas);

            _uds_comm.Transmit(Did2E);

            if (!Did2E.isPositiveResponse)
            {
                return false;
            }

            return true;
        }
    }
}
