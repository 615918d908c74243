/*
 * Holds a calibration row whose system value, unit, offset, min, max and resolution are plain
 * strings, placed in columns 2 and 4 to 8 after the base row cells. setSystemValue replaces the
 * system value and its cell text. The exception is a stored system value of "-", which marks it as
 * not used and makes each later set a no-op. No parsing is done: getMinValue and the to-min
 * methods pass the min string through as it is, and the system value always counts as valid.
 */
using System;
using DevAge.Drawing;
using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Item_String : ParameterCalibration_Item_Base {
        [JsonProperty("SystemValue")]
        internal string _system_value;
        [JsonProperty("CalibrationOffsetValue")]
        internal string _ca_offset_value;
        [JsonProperty("CalibrationMinValue")]
        internal string _ca_min_value;
        [JsonProperty("CalibrationMaxValue")]
        internal string _ca_max_value;
        [JsonProperty("CalibrationResolution")]
        internal string _ca_resolution;
        [JsonProperty("CalibrationUnit")]
        internal string _ca_unit;

        [JsonProperty("PrecisionLength")]
        internal int _precision_length;

        public override void createGridRowCells(Grid bindGrid, int rowId, SourceGrid.Cells.Views.Cell cellView) {
            // Base call
            base.createGridRowCells(bindGrid, rowId, cellView);

            // SYSTEM VALUE
            this._system_value_cell = new Cell(this._system_value) { View = cellView };
            // The cell shows the loaded string unchanged, whereas the float row resets its system
            // value first.
            bindGrid[rowId, 2] = this._system_value_cell;

            // UNIT
            Cell cell = new Cell(this._ca_unit) { View = cellView };
            bindGrid[rowId, 4] = cell;

            // OFFSET
            cell = new Cell(this._ca_offset_value) { View = cellView };
            bindGrid[rowId, 5] = cell;

            // MIN
            cell = new Cell(this._ca_min_value) { View = cellView };
            bindGrid[rowId, 6] = cell;

            // MAX
            cell = new Cell(this._ca_max_value) { View = cellView };
            bindGrid[rowId, 7] = cell;

            // RESOLUTION
            cell = new Cell(this._ca_resolution) { View = cellView };
            bindGrid[rowId, 8] = cell;
        }

        public override string getMinValue() {
            return this._ca_min_value;
        }
        // -----------------------------------------------
        public string SystemValue {
            get { return this._system_value; }
        }

        public string OffsetValue {
            get { return this._ca_offset_value; }
        }

        public string MinValue {
            get { return this._ca_min_value; }
        }

        public string MaxValue {
            get { return this._ca_max_value; }
        }

        public string Resolution {
            get { return this._ca_resolution; }
        }

        public string Unit {
            get { return this._ca_unit; }
        }

        public int PrecisionLength {
            get { return this._precision_length; }
        }

        private bool isSystemValueNotUsed() {
            // The value is trimmed, so " - " also counts as not used.
            if (this._system_value.Trim() == "-") {
                return true;
            }
            return false;
        }

        public override bool setSystemValue(string strValue) {
            if (this.isSystemValueNotUsed()) {
                // The "-" marker is kept, so later calls are ignored as well.
                return true;
            }

            try {
                this._system_value = strValue;
                if (this._system_value_cell != null) {
                    this._system_value_cell.Value = this._system_value;
                }
            }
            catch (Exception) {
                // The catch falls back to the min string for both the field and the cell.
                this._system_value = this._ca_min_value;
                if (this._system_value_cell != null) {
                    this._system_value_cell.Value = this._system_value;
                }
            }

            return true;
        }

        public override string getSystemValue() {
            return this._system_value;
        }

        public override void setCalibrationValueToMin() {
            // The min string goes to the value object unparsed, and its own setValue decides how
            // to read it: an Edit cell clamps it, while a StringList cell takes it as an index.
            this.setCalibrationValue(this._ca_min_value);
        }

        public override void setSystemValueToMin() {
            this.setSystemValue(this._ca_min_value);
        }

        public override bool isSystemValueValid {
            // Always true, since string rows do no validity check on the system value.
            get { return true; }
        }
    }
}
