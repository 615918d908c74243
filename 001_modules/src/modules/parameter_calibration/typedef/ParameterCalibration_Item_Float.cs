/*
 * Holds a float calibration row: the base caption and value cell, plus the system value, unit,
 * offset, min, max and resolution in columns 2 and 4 to 8. Building the row also gives an Edit
 * value object the min and max as its clamp range, passed as text. It also resets the system value
 * to NaN, which is shown as "N/A". The system value is kept both as a float and as a cached
 * string. systemValueString rebuilds that cache, while getSystemValue, isSystemValueValid and
 * checkAndSetDiffColor read only the cache, so setSystemValue refreshes it through the getter
 * before writing the cell.
 */
using System;
using DevAge.Drawing;
using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Item_Float : ParameterCalibration_Item_Base {
        [JsonProperty("SystemValue")]
        internal float _system_value;
        [JsonProperty("CalibrationOffsetValue")]
        internal float _ca_offset_value;
        [JsonProperty("CalibrationMinValue")]
        internal float _ca_min_value;
        [JsonProperty("CalibrationMaxValue")]
        internal float _ca_max_value;
        [JsonProperty("CalibrationResolution")]
        internal float _ca_resolution;
        [JsonProperty("CalibrationUnit")]
        internal string _ca_unit;

        [JsonProperty("PrecisionLength")]
        internal int _precision_length;

        private string _system_value_string;
        // ---------------------------------------------------
        // Override methods
        public override void createGridRowCells(Grid bindGrid, int rowID, SourceGrid.Cells.Views.Cell cellView) {
            // Base call
            base.createGridRowCells(bindGrid, rowID, cellView);

            // Apply Calibration Range
            this.setCalibrationValueRange(this._ca_min_value.ToString(), this._ca_max_value.ToString());


            // SYSTEM VALUE
            this._system_value = float.NaN;
            // Reading systemValueString here also fills the cache, so getSystemValue returns "N/A"
            // right after the row is built.
            this._system_value_cell = new Cell(this.systemValueString) { View = cellView };
            bindGrid[rowID, 2] = this._system_value_cell;

            // UNIT
            Cell cell = new Cell(this._ca_unit) { View = cellView };
            bindGrid[rowID, 4] = cell;

            // OFFSET
            cell = new Cell(this._ca_offset_value) { View = cellView };
            bindGrid[rowID, 5] = cell;

            // MIN
            cell = new Cell(this._ca_min_value) { View = cellView };
            bindGrid[rowID, 6] = cell;

            // MAX
            cell = new Cell(this._ca_max_value) { View = cellView };
            bindGrid[rowID, 7] = cell;

            // RESOLUTION
            cell = new Cell(this._ca_resolution) { View = cellView };
            bindGrid[rowID, 8] = cell;
        }

        protected override void setCalibrationValueRange(string strMin, string strMax) {
            if (this._ca_value_struct == null) {
                return;
            }
            // The type check is exact, so only an Edit value object receives the range.
            if (this._ca_value_struct.GetType() == typeof(Calibration_Value_Type_Edit)) {
                (this._ca_value_struct as Calibration_Value_Type_Edit).setRange(strMin, strMax);
            }
        }

        public override void checkAndSetDiffColor() {
            string saveValue = this.getSystemValue();
            string calValue = this.getCalibrationValue();

            if (this._ca_value_struct == null) {
                return;
            }
            if (this._ca_value_struct.isModeValid) {
                // Compares the display strings: "N/A" on both sides counts as equal, while "2"
                // against "2.5" paints the diff colour.
                if (saveValue != calValue) {
                    this._ca_value_struct.set_diff_back_color();
                }
                else {
                    this._ca_value_struct.restore_back_color();
                }
            }
            else {
                // Outside valid mode the colour is restored whatever the values are.
                this._ca_value_struct.restore_back_color();
            }
        }

        public override string getMinValue() {
            return this._ca_min_value.ToString();
        }
        // =========================================
        public float systemValue {
            get { return this._system_value; }
        }

        public float offsetValue {
            get { return this._ca_offset_value; }
        }

        public float minValue {
            get { return this._ca_min_value; }
        }

        public float maxValue {
            get { return this._ca_max_value; }
        }

        public float resolution {
            get { return this._ca_resolution; }
        }

        public string unit {
            get { return this._ca_unit; }
        }

        public int precisionLength {
            get { return this._precision_length; }
        }

        public string systemValueString {
            get {
                // The getter has a side effect: it overwrites _system_value_string, which other
                // members read.
                this._system_value_string =
                    float.IsNaN(this._system_value) ? "N/A" : this._system_value.ToString();
                return this._system_value_string;
            }
        }
        // -----------
        public override bool setSystemValue(string strValue) {
            try {
                // Unparsable text, for example "abc", becomes NaN and so shows "N/A".
                if (!float.TryParse(strValue, out this._system_value)) {
                    this._system_value = float.NaN;
                }
                // Read only to refresh _system_value_string from the new float.
                var lvalue = this.systemValueString;
            }
            catch (Exception) {
                this._system_value = this._ca_min_value;
                var lvalue = this.systemValueString;
            }

            try {
                if (this._system_value_cell != null) {
                    this._system_value_cell.Value = this._system_value_string;
                }
            }
            catch (Exception) { }
            // Returns true whatever the input.
            return true;
        }

        public override string getSystemValue() {
            return this._system_value_string;
        }

        public override void setCalibrationValueToMin() {
            // Goes through the value object, so an Edit cell's range and mode rules apply to the
            // min just as to any other input.
            this.setCalibrationValue(this._ca_min_value.ToString());
        }

        public override void setSystemValueToMin() {
            this.setSystemValue(this._ca_min_value.ToString());
        }

        public override bool isSystemValueValid {
            get {
                float fTemp;
                // False for "N/A" or for a cache never filled, and true for any text that parses.
                if (!float.TryParse(this._system_value_string, out fTemp)) {
                    return false;
                }
                return true;
            }
        }
    }
}
