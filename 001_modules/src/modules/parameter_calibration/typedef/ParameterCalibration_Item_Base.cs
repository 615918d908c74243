/*
 * Represents one calibration row in a grid: a caption, a system value cell and a calibration value
 * object that owns the editable cell. createGridRowCells fills column 1 with the caption and
 * column 3 through the value object, which must already be set. Subclasses add the system value
 * and the remaining columns. Most calibration members forward to the value object and, when it is
 * null, do nothing or return empty or false. The system value members throw unless a subclass
 * overrides them.
 */
using System;
using DevAge.Drawing;
using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Item_Base {
        [JsonProperty("Caption")]
        internal string _caption;
        /// <summary>
        /// TypeNameHandling.All writes the value object's type name into the JSON and uses it on
        /// load, so the saved concrete subclass is created again.
        /// </summary>
        [JsonProperty("CalibrationValueStruct", TypeNameHandling = TypeNameHandling.All)]
        internal Calibration_Value_Type_Base _ca_value_struct = null;

        protected Cell _sub_row_cap_cell;
        protected Cell _system_value_cell;

        public virtual bool setSystemValue(string strValue) {
            throw new System.NotImplementedException();
        }

        public virtual string getSystemValue() {
            throw new System.NotImplementedException();
        }
        public virtual void setSystemValueToMin() {
            throw new System.NotImplementedException();
        }

        public virtual void setCalibrationValueToMin() {
            throw new System.NotImplementedException();
        }

        public virtual string getMinValue() {
            throw new System.NotImplementedException();
        }

        // ==============================================
        // calibration input wrap methods
        protected virtual void setCalibrationValueRange(string strMin, string strMax) {
            return;
        }

        /// <summary>
        /// Does nothing here; row types that compare system and calibration values override it.
        /// </summary>
        public virtual void checkAndSetDiffColor() {
            return;
        }

        public virtual void calibrationRestoreBackColor() {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.restore_back_color();
            }
        }

        public void setCalibrationModeValid(bool bValid) {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.setModeToValid(bValid);
            }
        }

        public void addClickEventForValueButton(EventHandler handler) {
            if (this._ca_value_struct == null || handler == null) {
                return;
            }
            // Value objects that are not buttons are skipped silently, so no handler is attached.
            if (this._ca_value_struct as Calibration_Value_Type_Button != null) {
                (this._ca_value_struct as Calibration_Value_Type_Button).addClickEvent(handler);
            }
        }
        public bool isThisRowClickEvent(object sender) {
            if (this._ca_value_struct == null) {
                return false;
            }
            // The type check is exact, so only a Calibration_Value_Type_Button itself, not a
            // subclass, can match a click.
            if (this._ca_value_struct.GetType() != typeof(Calibration_Value_Type_Button)) {
                return false;
            }
            return (this._ca_value_struct as Calibration_Value_Type_Button).isThisClickEvent(sender);
        }

        public virtual void setCalibrationValueWithNotSavedCheck(string strValue) {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.setValueWithNotSaveCheck(strValue);
            }
        }

        public virtual void setCalibrationValue(string strValue) {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.setValue(strValue);
            }
        }

        public string getCalibrationValue() {
            if (this._ca_value_struct != null) {
                return this._ca_value_struct.getValue();
            }
            return string.Empty;
        }

        /// <summary>
        /// False when no value object exists, so a row without one never counts as valid.
        /// </summary>
        public bool isCalibrationValueValid {
            get { return this._ca_value_struct != null && this._ca_value_struct.isDataValid; }
        }

        /// <summary>
        /// Of the value types, only the Edit cell stores this value, and its range_check then lets
        /// it pass unclamped; the other types ignore it.
        /// </summary>
        public void setCalibrationInvValue(float fInvValue) {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.setInvValue(fInvValue);
            }
        }
        // ==============================================

        public virtual void createGridRowCells(Grid bindGrid, int rowId, SourceGrid.Cells.Views.Cell cellView) {
            // CAPTION
            Cell cellSub = new Cell(this._caption) {
                View = new SourceGrid.Cells.Views.Cell { TextAlignment = ContentAlignment.MiddleCenter }
            };

            this._sub_row_cap_cell = cellSub;
            bindGrid[rowId, 1] = cellSub;

            // INPUT VALUE
            this._ca_value_struct.create_cell(bindGrid, rowId, 3, cellView);
        }

        public string captionText {
            get { return this._caption; }
        }

        public Calibration_Value_Type_Base inputValueData {
            get { return this._ca_value_struct; }
        }

        // -------------------------------
        public virtual void enableSystemCell(bool bEnable) {
            if (this._system_value_cell == null) {
                return;
            }
            if (this._system_value_cell.View != null) {
                // Only the colour changes: enabled uses the grid's background and disabled the
                // inactive-border system colour. The cell itself is not made read-only.
                this._system_value_cell.View.BackColor =
                    bEnable ? this._system_value_cell.Grid.BackColor : System.Drawing.SystemColors.InactiveBorder;
            }
        }

        public virtual void enableValueCell(bool bEnable) {
            if (this._ca_value_struct != null) {
                this._ca_value_struct.enableCell(bEnable);
            }
        }

        public virtual bool isSystemValueValid {
            get { throw new System.NotFiniteNumberException(); }
        }
    }
}
