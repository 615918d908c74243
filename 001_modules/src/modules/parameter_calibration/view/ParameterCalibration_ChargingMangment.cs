/*
 * Reads and writes the charging-limit calibration block of the controller, and saves it to a data
 * file. The view class walks the subclassifications of its JSON configuration and issues one
 * charging get command per subclassification, filling either the device-value cells or the
 * calibration-value cells of the grid. Saving and writing both go through
 * convert_to_save_data_charge_data, which parses the grid strings into one
 * ParameterCalibration_Data_ChargingManagment record. That record is then either appended to the
 * data collection or encoded as a single UDS unit and sent with the charging set command.
 */
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using SourceGrid;
using SourceGrid.Cells.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using uds_comm;

namespace modules.parameter_calibration.view
{
    /// <summary>
    /// With opt-in serialization, Newtonsoft.Json writes only members marked JsonProperty, and this
    /// class declares no such members of its own.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_ChargingManagment : ParameterCalibrationViewbase
    {
        public ParameterCalibration_ChargingManagment() : base()
        {

        }
        ~ParameterCalibration_ChargingManagment()
        {

        }
        /// <summary>
        /// Without a JSON configuration nothing is built and false is returned, so the base grid
        /// setup runs only once a configuration is present.
        /// </summary>
        public override bool init(Grid uiGrid)
        {
            if (this._json_config == null)
                return false;
            base.init(uiGrid);
            return true;
        }

        /// <summary>
        /// Refreshes the device-value cells, one get command per non-empty subclassification, on
        /// that subclassification's system DID.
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

                var uds_cmd = new UDSDIDGetCalibrationArray_Charging(subClassification.systemDid);

                // The command is transmitted only when the system DID is valid, but its string and
                // valid arrays are applied to the cells either way, so every non-empty
                // subclassification has its cells rewritten on each refresh.
                if (subClassification.isSystemDidValid)
                    this._uds_comm.Transmit(uds_cmd);

                subClassification.setAllSystemValue(uds_cmd.getStringArray(), "N/A");
                subClassification.enableAllSystemCell(uds_cmd.getValidArray(), false);
            }
        }
        /// <summary>
        /// Same loop as update_system_value, but it uses the calibration DID and is gated by
        /// isValueDidValid, and it fills the calibration cells instead of the device cells.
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

                var uds_cmd = new UDSDIDGetCalibrationArray_Charging(subClassification.calibrationDid);

                if (subClassification.isValueDidValid)
                    this._uds_comm.Transmit(uds_cmd);

                subClassification.setAllCalibrationValue(uds_cmd.getStringArray(), "N/A");
                subClassification.enableAllCalibrationCell(uds_cmd.getValidArray(), false);
            }
        }
        /// <summary>
        /// Returns null because the charging record derives from ParameterCalibration_Data_Base
        /// rather than ParameterCalibration_FormatData; saving and writing use
        /// convert_to_save_data_charge_data instead.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(modules.parameter_calibration.typedef.ParameterCalibration_SubClassification subClassification)
        {
            return null;
        }
        /// <summary>
        /// Appends one charging record per subclassification to dataCollection.ChargeList, each
        /// named after its subclassification text. Subclassifications that cannot be converted are
        /// skipped and the rest are still saved. A null collection or a missing configuration
        /// leaves the collection untouched.
        /// </summary>
        public override void saveCalibrationToData(ParameterCalibration_DataCollection dataCollection)
        {
            if (dataCollection == null)
                return;
            if (this._json_config == null || this._json_config.SubClassification == null)
                return;
            foreach (var subClassification in this._json_config.SubClassification)
            {
                var calibration = this.convert_to_save_data_charge_data(subClassification);
                if (calibration == null)
                    continue;
                calibration.Name = subClassification.classificationText;
                dataCollection.ChargeList.Add(calibration);
            }
        }
        /// <summary>
        /// Parses the subclassification's calibration cells into a single charging record. Fewer
        /// than four cells returns null. With more cells, for example six, still only the first
        /// four are read and one record results.
        /// </summary>
        public ParameterCalibration_Data_ChargingManagment convert_to_save_data_charge_data(ParameterCalibration_SubClassification subClassification)
        {
            var data = subClassification.getAllCalibrationValue();
            var value = new ParameterCalibration_Data_ChargingManagment();
            int Offset = 0;
            var Num = data.Count / value.MemberNum;
            if (value.add_from_string_list(data, ref Offset) == false)
                return null;
            return value;
        }
        /// <summary>
        /// Sends the calibration cells as one charging unit on the calibration DID. A
        /// subclassification that should not be written counts as success; otherwise the result is
        /// the device's positive-response flag.
        /// </summary>
        public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (should_write_sub_classification(subClassification) == false)
                return true;
            var data= subClassification.getAllCalibrationValue();

            List<UDSDIDGetCalibrationArray_Charging.UnitData> CalibrationList= new List<UDSDIDGetCalibrationArray_Charging.UnitData>();
            var saveData = this.convert_to_save_data_charge_data(subClassification);
            // Index 0 is passed because a charging record holds exactly one set of values; the
            // charging implementation of convert_to_uds_unit_data_item does not read the ID.
            var unitData = saveData.convert_to_uds_unit_data_item(0);
            if (unitData == null)
                return false;
            CalibrationList.Add(unitData as UDSDIDGetCalibrationArray_Charging.UnitData);
            var uds_set_cmd = new UDSDIDSetCalibrationArray_Charging(subClassification.calibrationDid, CalibrationList);
            this._uds_comm.Transmit(uds_set_cmd);
            if (uds_set_cmd.isPositiveResponse == false)
                return false;
            return true;
        }
    }
    /// <summary>
    /// Charging-limit record stored in the data file. Each of the four values is serialized next to
    /// a fixed description string, and the field order here is the order used for grid strings and
    /// for UDS encoding.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_Data_ChargingManagment: ParameterCalibration_Data_Base
    {
        /// <summary>
        /// The description strings are serialized with the values so the saved file explains its
        /// own fields. None of this class's conversion methods read them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeTotalVoltMax_comments")]
        internal string _charge_total_volt_max_comments = "最高允许充电总压, V";
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeCurrentMax_comments")]
        internal string _charge_current_max_comments = "最高允许充电电流, A";
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeCurrentMin_comments")]
        internal string _charge_current_min_comments = "最小允许充电电流(截止充电电流), A";
        [Newtonsoft.Json.JsonProperty(PropertyName = "fullChargeRelTotalVolt_comments")]
        internal string _full_charge_rel_total_volt_comments = "满充释放总压, V";


        /// <summary>
        /// The values start at 0. add_from_string_list overwrites all four, using NaN for any text
        /// that is not a number.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeTotalVoltMax")]
        protected float _charge_total_volt_max;
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeCurrentMax")]
        protected float _charge_current_max;
        [Newtonsoft.Json.JsonProperty(PropertyName = "chargeCurrentMin")]
        protected float _charge_current_min;
        [Newtonsoft.Json.JsonProperty(PropertyName = "fullChargeRelTotalVolt")]
        protected float _full_charge_rel_total_volt;

        /// <summary>
        /// Four values in cell order: maximum total voltage, maximum current, minimum (cut-off)
        /// current and full-charge release voltage.
        /// </summary>
        public override int MemberNum => 4;
        /// <summary>
        /// Fills the four fields from strList[0] to strList[3] in that order; Offset is neither
        /// read nor advanced. Text that does not parse, such as an "N/A" cell, becomes NaN and the
        /// method still returns true, so the problem only shows up at UDS conversion. A null list
        /// or fewer than four strings returns false.
        /// </summary>
        public override bool add_from_string_list(List<string> strList, ref int Offset)
        {
            if (strList == null || strList.Count < this.MemberNum)
                return false;
            if (float.TryParse(strList[0], out this._charge_total_volt_max) == false)
                this._charge_total_volt_max = float.NaN;
            if (float.TryParse(strList[1], out this._charge_current_max) == false)
                this._charge_current_max = float.NaN;
            if (float.TryParse(strList[2], out this._charge_current_min) == false)
                this._charge_current_min = float.NaN;
            if (float.TryParse(strList[3], out this._full_charge_rel_total_volt) == false)
                this._full_charge_rel_total_volt = float.NaN;

            return true;
        }
        /// <summary>
        /// Encodes the record as one charging UnitData, or returns null if any field is NaN.
        /// Voltages are wrapped as udsVoltage2 and currents as udsCurrent_100mA. A value equal to
        /// the type's invValue is built from invValue itself, so the invalid marker passes through
        /// unchanged.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            if (float.IsNaN(this._charge_total_volt_max))
                return null;
            if (float.IsNaN(this._charge_current_max))
                return null;
            if (float.IsNaN(this._charge_current_min))
                return null;
            if (float.IsNaN(this._full_charge_rel_total_volt))
                return null;
            var unitData = new UDSDIDGetCalibrationArray_Charging.UnitData();
            if(this._charge_total_volt_max == udsVoltage2.invValue)
            {
                unitData._max_charging_vol = new udsVoltage2(udsVoltage2.invValue);
            }
            else
            {
                unitData._max_charging_vol = new udsVoltage2(this._charge_total_volt_max);
            }

            if (this._charge_current_max == udsCurrent_100mA.invValue)
            {
                unitData._max_charging_current = new udsCurrent_100mA(udsCurrent_100mA.invValue);
            }
            else
            {
                unitData._max_charging_current = new udsCurrent_100mA(this._charge_current_max);
            }
            if (this._charge_current_min == udsCurrent_100mA.invValue)
            {
                unitData._stop_charging_current = new udsCurrent_100mA(udsCurrent_100mA.invValue);
            }
            else
            {
                unitData._stop_charging_current = new udsCurrent_100mA(this._charge_current_min);
            }

            if (this._full_charge_rel_total_volt == udsVoltage2.invValue)
            {
                unitData._release_vol = new udsVoltage2(udsVoltage2.invValue);
            }
            else
            {
                unitData._release_vol = new udsVoltage2(this._full_charge_rel_total_volt);
            }


            return unitData;
        }
        /// <summary>
        /// Returns the values in the same order add_from_string_list reads them, so the list can be
        /// parsed back. ToString and float.TryParse both use the current culture.
        /// </summary>
        public override List<string> get_value_string_list()
        {
            var value = new List<string>
            {
                this._charge_total_volt_max.ToString(),
                this._charge_current_max.ToString(),
                this._charge_current_min.ToString(),
                this._full_charge_rel_total_volt.ToString(),

                            };
            return value;
        }
    }
}
