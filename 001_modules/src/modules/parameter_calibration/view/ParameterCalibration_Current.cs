/*
 * Handles current-sensor calibration: reading current and shunt gain-error values, writing
 * calibration values back, and starting sensor calibration routines from grid buttons. Each
 * subclassification of the JSON configuration is refreshed with either a gain-error or a current
 * get command, chosen by whether its system DID is the shunt gain-error DID. Button clicks go
 * through row_btn_click_event, which either writes the gain errors shown in the device column or
 * transmits one of the preset routine commands. Calibration values are parsed into
 * ParameterCalibration_Data_Current records of four values each and sent with the current set
 * command.
 */
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using SourceGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace modules.parameter_calibration.view
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_Current : ParameterCalibrationViewbase
    {
        /// <summary>
        /// Routine commands keyed by their own DID. One instance per routine is created with the
        /// view and reused on every click. A button DID missing from this map does nothing unless
        /// it is the gain-error DID.
        /// </summary>
        private readonly Dictionary<ushort, UDSCommandBase> _calibrate_did_cmd_list =
            new Dictionary<ushort, UDSCommandBase>()
            {
                {UDSRoutingServiceShuntAutoCalibrate._did, new UDSRoutingServiceShuntAutoCalibrate()},
                {UDSRoutingServiceHallSmallCalibrate._did, new UDSRoutingServiceHallSmallCalibrate()},
                {UDSRoutingServiceHallLargeCalibrate._did, new UDSRoutingServiceHallLargeCalibrate()},
            };
        public ParameterCalibration_Current() : base()
        {

        }
        ~ParameterCalibration_Current()
        {

        }
        /// <summary>
        /// Button handlers are attached only after base.init has built the grid, and only when a
        /// configuration exists.
        /// </summary>
        public override bool init(Grid uiGrid)
        {
            if (this._json_config == null)
                return false;
            base.init(uiGrid);
            this.add_all_button_event();
            return true;
        }

        /// <summary>
        /// Finds the subclassification that owns the clicked button by asking each one in turn; the
        /// first match wins. A click that no subclassification recognises is ignored.
        /// </summary>
        public override void row_btn_click_event(object sender, EventArgs e)
        {
            Calibration_Value_Type_Button Btn = null;
            ParameterCalibration_SubClassification SubClassification = null;
            foreach (var subClassification in this._json_config.SubClassification)
            {
                Btn = subClassification.findClickValueData(sender);
                if (Btn != null)
                {
                    SubClassification = subClassification;
                    break;
                }
            }
            if (Btn == null)
            {
                return;
            }

            var did = Btn.buttonDid;
            // The gain-error button performs a write rather than starting a routine. The
            // subclassification's colour is restored only when the write reports success, so after
            // a failed write the colour is left as it is.
            if(did == UDSDIDGetCalibrationArray_GaiError._shunt_did)
            {
                if(write_gain_error_value(SubClassification))
                    SubClassification.calibrationRestoreBackColor();

                return;
            }

            // The ContainsKey check means a button DID without a routine sends nothing.
            if (this._calibrate_did_cmd_list.ContainsKey(did))
                this._uds_comm.Transmit(this._calibrate_did_cmd_list[did]);

            return;
        }

        /// <summary>
        /// Chooses the command type per subclassification: the shunt gain-error DID is read with
        /// the gain-error command, and every other system DID with the current command.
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

                if(subClassification.systemDid == UDSDIDGetCalibrationArray_GaiError._shunt_did)
                {
                    update_system_value_error_gain(subClassification);
                }
                else
                {
                    update_system_value_current(subClassification);
                }

            }
        }
        /// <summary>
        /// Both helpers always build the command but transmit it only when the system DID is valid.
        /// The cells are rewritten from the command's arrays in either case.
        /// </summary>
        private void update_system_value_error_gain(ParameterCalibration_SubClassification subClassification)
        {

            var uds_cmd = new UDSDIDGetCalibrationArray_GaiError(subClassification.systemDid);

            if (subClassification.isSystemDidValid)
                this._uds_comm.Transmit(uds_cmd);

            subClassification.setAllSystemValue(uds_cmd.getStringArray(), "N/A");
            subClassification.enableAllSystemCell(uds_cmd.getValidArray(), false);
        }
        private void update_system_value_current(ParameterCalibration_SubClassification subClassification)
        {

            var uds_cmd = new UDSDIDGetCalibrationArray_Current(subClassification.systemDid);

            if (subClassification.isSystemDidValid)
                this._uds_comm.Transmit(uds_cmd);

            subClassification.setAllSystemValue(uds_cmd.getStringArray(), "N/A");
            subClassification.enableAllSystemCell(uds_cmd.getValidArray(), false);
        }
        /// <summary>
        /// Reads the calibration cells on the calibration DID.
        /// </summary>
        public override void update_calibration_value()
        {
            if (this._json_config == null)
                return;
            for (int i = 0; i < this._json_config.SubClassificationNum; i++)
            {
                var subClassification = this._json_config.getSubClassification(i);
                if (subClassification == null || subClassification.itemNum <= 0)
                {
                    continue;
                }
                // Unlike the device column, a subclassification with an invalid calibration DID is
                // skipped entirely, so its cells keep their previous contents.
                if (subClassification.isValueDidValid == false)
                {
                    continue;
                }
                var uds_cmd = new UDSDIDGetCalibrationArray_Current(subClassification.calibrationDid);

                if (subClassification.isValueDidValid)
                    this._uds_comm.Transmit(uds_cmd);

                // The response strings are mapped before the cells are filled, replacing each
                // "INVALID" entry with fixed numeric text.
                var newStringArray = uds_cmd.getStringArray().Select(str =>
                {
                    if (str.Equals("INVALID"))
                        str = "3276.8";
                    return str;
                }).ToArray();
                subClassification.setAllCalibrationValue(newStringArray, "3276.8");
                subClassification.enableAllCalibrationCell(uds_cmd.getValidArray(), false);
            }
        }
        /// <summary>
        /// Splits the calibration cells into records of four. Num is the cell count divided by four
        /// using integer division, so 8 cells give two records and 10 cells also give two, leaving
        /// the last two unread. The same Offset is passed by reference to every
        /// add_from_string_list call, and if any record fails the whole result is null.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(modules.parameter_calibration.typedef.ParameterCalibration_SubClassification subClassification)
        {
            var data= subClassification.getAllCalibrationValue();
            var value = new ParameterCalibration_Data_Current();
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
        /// Encodes every record as one current UnitData, in order, and sends them all in a single
        /// set command on the calibration DID. Returns true when nothing should be written;
        /// otherwise returns the positive-response flag.
        /// </summary>
        public override bool write_calibration_value(modules.parameter_calibration.typedef.ParameterCalibration_SubClassification subClassification)
        {
            if (should_write_sub_classification(subClassification) == false)
                return true;
            var data= subClassification.getAllCalibrationValue();

            List<UDSDIDGetCalibrationArray_Current.UnitData> CalibrationList= new List<UDSDIDGetCalibrationArray_Current.UnitData>();
            var convert_data = this.convert_to_save_data(subClassification);
            if (convert_data == null)
            {
                return false;
            }
            foreach(var item in convert_data.convert_to_uds_unit_data())
            {
                CalibrationList.Add(item as UDSDIDGetCalibrationArray_Current.UnitData);                
            }
            var uds_set_cmd = new UDSDIDSetCalibrationArray_Current(subClassification.calibrationDid, CalibrationList);
            this._uds_comm.Transmit(uds_set_cmd);
            if (uds_set_cmd.isPositiveResponse == false)
                return false;
            return true;
        }

        /// <summary>
        /// Writes the gain errors currently shown in the device column back on the system DID. A
        /// null subclassification or an invalid system DID returns true without sending anything.
        /// </summary>
        private bool write_gain_error_value(modules.parameter_calibration.typedef.ParameterCalibration_SubClassification subClassification)
        {


            if (subClassification == null || subClassification.isSystemDidValid == false)
                return true;

            var all_value = subClassification.getAllSystemValue();
            float value;
            // Every cell must parse as a float. A single unparsable cell, such as "N/A", becomes
            // NaN and makes the method return false before anything is sent. The lambdas share
            // value, but each TryParse result is read straight after it is set, so results stay
            // per element.
            var floatlist = all_value.Select(str => float.TryParse(str, out value)? value:float.NaN).ToList();
            if(floatlist.Any(x=>float.IsNaN(x)))
            {
                return false;
            }
            List<udsGainError> setlist
                = floatlist.Select(f => new udsGainError(f)).ToList();
            var uds_set_cmd = new UDSDIDSetCalibrationArray_GainError(subClassification.systemDid, setlist);
            this._uds_comm.Transmit(uds_set_cmd);
            return uds_set_cmd.isPositiveResponse;
        }

    }
    /// <summary>
    /// Current calibration record. Each four-float entry in _list holds two currents followed by
    /// two times.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ParameterCalibration_Data_Current : ParameterCalibration_FormatData
    {
        public override int MemberNum => 4;
        /// <summary>
        /// Encodes entry ID as one current UnitData, or returns null when is_uint_data_valid
        /// rejects it. Currents are wrapped as udsCurrent_100mA_U16 and times as udsTime6. Entries
        /// equal to a type's invValue are built from invValue, so the invalid marker goes out as it
        /// is.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            float[] list = _list[ID] as float[];
            if(is_uint_data_valid(list)==false)
                return null;

            var unitData = new UDSDIDGetCalibrationArray_Current.UnitData();
            if(list[0] == udsCurrent_100mA_U16.invValue)
            {
                unitData._value1 = new udsCurrent_100mA_U16(udsCurrent_100mA_U16.invValue);
            }
            else
            {
                unitData._value1 = new udsCurrent_100mA_U16(list[0]);
            }
            if (list[1] == udsCurrent_100mA_U16.invValue)
            {
                unitData._value2 = new udsCurrent_100mA_U16(udsCurrent_100mA_U16.invValue);
            }
            else
            {
                unitData._value2 = new udsCurrent_100mA_U16(list[1]);
            }
            if(list[2] == udsTime6.invValue)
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
