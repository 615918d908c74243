/*
 * Reads and writes insulation-resistance alarm calibration values. For each subclassification of
 * the JSON configuration, a get command on the system DID fills the device-value cells and one on
 * the calibration DID fills the calibration cells. Each command is transmitted only when its DID
 * is valid. Writing parses the calibration cells into ParameterCalibration_Data_Insulation records
 * of four values and sends them together in one set command.
 */
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using SourceGrid;
using System.Collections.Generic;
using System.Windows.Forms;
using uds_comm;

namespace modules.parameter_calibration.view
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_Insulation : ParameterCalibrationViewbase
    {
        public ParameterCalibration_Insulation() : base()
        {

        }
        ~ParameterCalibration_Insulation()
        {

        }
        public override bool init(Grid uiGrid)
        {
            if (this._json_config == null)
                return false;
            base.init(uiGrid);
            return true;
        }

        /// <summary>
        /// The device cells are rewritten from the command's string and valid arrays even when the
        /// DID is invalid and nothing was transmitted.
        /// </summary>
        public override void update_system_value()
        {
            if (this._json_config == null)
                return;
            for (int i = 0; i <this._json_config.SubClassificationNum; i++)
            {
                var subClassification = this._json_config.getSubClassification(i);
                if (subClassification == null || subClassification.itemNum <= 0)
                    continue;

                var uds_cmd = new UDSDIDGetCalibrationArray_Insulation(subClassification.systemDid);

                if (subClassification.isSystemDidValid)
                    this._uds_comm.Transmit(uds_cmd);

                subClassification.setAllSystemValue(uds_cmd.getStringArray(), "N/A");
                subClassification.enableAllSystemCell(uds_cmd.getValidArray(), false);
            }
        }
        /// <summary>
        /// Unlike the current view, a subclassification with an invalid calibration DID is not
        /// skipped here; its cells are still rewritten from a command that was never sent.
        /// </summary>
        public override void update_calibration_value()
        {
            if (this._json_config == null)
                return;
            for (int i = 0; i < this._json_config.SubClassificationNum; i++)
            {
                var subClassification = this._json_config.getSubClassification(i);
                if (subClassification == null || subClassification.itemNum <= 0)
                    continue;

                var uds_cmd = new UDSDIDGetCalibrationArray_Insulation(subClassification.calibrationDid);

                if (subClassification.isValueDidValid)
                    this._uds_comm.Transmit(uds_cmd);

                subClassification.setAllCalibrationValue(uds_cmd.getStringArray(), "N/A");
                subClassification.enableAllCalibrationCell(uds_cmd.getValidArray(), false);
            }
        }
        /// <summary>
        /// Splits the cells into records of four, carrying Offset across calls. For example, 12
        /// cells give three records. If any record fails, the whole result is null.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(modules.parameter_calibration.typedef.ParameterCalibration_SubClassification subClassification)
        {
            var data = subClassification.getAllCalibrationValue();
            var value = new ParameterCalibration_Data_Insulation();
            int Offset = 0;
            var Num = data.Count / value.MemberNum;
            for (int i = 0; i < Num; i++)
            {
                if (value.add_from_string_list(data, ref Offset) == false)
                    return null;
            }
            return value;
        }
        /// <summary>
        /// Returns true without sending when the subclassification should not be written. Otherwise
        /// the result is the device's positive response to the single set command holding all
        /// records.
        /// </summary>
        public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (should_write_sub_classification(subClassification) == false)
                return true;
            var data= subClassification.getAllCalibrationValue();

            List<UDSDIDGetCalibrationArray_Insulation.UnitData> CalibrationList= new List<UDSDIDGetCalibrationArray_Insulation.UnitData>();
            var convert_data = this.convert_to_save_data(subClassification);
            if (convert_data == null)
            {
                return false;
            }
            foreach(var item in convert_data.convert_to_uds_unit_data())
            {
                CalibrationList.Add(item as UDSDIDGetCalibrationArray_Insulation.UnitData);                
            }
            var uds_set_cmd = new UDSDIDSetCalibrationArray_Insulation(subClassification.calibrationDid, CalibrationList);
            this._uds_comm.Transmit(uds_set_cmd);
            if (uds_set_cmd.isPositiveResponse == false)
                return false;
            return true;
        }
    }
    /// <summary>
    /// Insulation record. Each four-float entry holds two resistance alarm values followed by two
    /// times.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_Data_Insulation : ParameterCalibration_FormatData
    {
        public override int MemberNum => 4;
        /// <summary>
        /// Converts entry ID to one insulation UnitData, or returns null when is_uint_data_valid
        /// rejects it. Alarm values are wrapped as udsInsResistanceAlarm_ohmV and times as
        /// udsTime6. Values equal to invValue are built from invValue directly.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            float[] list = _list[ID] as float[];
            if (is_uint_data_valid(list) == false)
                return null;

            var unitData = new UDSDIDGetCalibrationArray_Insulation.UnitData();
            if (list[0] == udsInsResistanceAlarm_ohmV.invValue)
            {
                unitData._value1 = new udsInsResistanceAlarm_ohmV(udsInsResistanceAlarm_ohmV.invValue);
            }
            else
            {
                unitData._value1 = new udsInsResistanceAlarm_ohmV(list[0]);
            }
            if (list[1] == udsInsResistanceAlarm_ohmV.invValue)
            {
                unitData._value2 = new udsInsResistanceAlarm_ohmV(udsInsResistanceAlarm_ohmV.invValue);
            }
            else
            {
                unitData._value2 = new udsInsResistanceAlarm_ohmV(list[1]);
            }
            if (list[2] == udsTime6.invValue)
            {
                unitData._time1 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                unitData._time1 = new udsTime6(list[2]);
            }
            if (list[3] == udsTime6.invValue)
            {
                unitData._time2 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                unitData._time2 = new udsTime6(list[3]);
            }
            return unitData;
        }
    }
}
