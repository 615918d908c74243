/*
 * Edits one float calibration value in a grid text cell. create_cell builds the cell showing "N/A"
 * with editing off. setValue or setValueWithNotSaveCheck then loads a value, and setModeToValid
 * decides whether it is shown and editable. While editing, each key press is checked against a
 * partial-number pattern, and on leaving the editor the text is parsed, clamped by range_check and
 * written back. _prev_edit_value holds the last loaded or entered text, and a change against it
 * paints the cell in the not-saved colour.
 */
using System.Text.RegularExpressions;
using System.Text;

using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using DevAge.Drawing;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class Calibration_Value_Type_Edit : Calibration_Value_Type_Base {
        /// <summary>
        /// A complete number is an optional sign, optional integer digits and point, then at least
        /// one digit: "-1.5" and ".5" match, "1." does not.
        /// </summary>
        public static readonly Regex regex_floating = new Regex(@"^[-+]?[0-9]*\.?[0-9]+$");
        /// <summary>
        /// Every part is optional, so partial typing such as "-" or "3." passes; this pattern is
        /// used only on key presses.
        /// </summary>
        public static readonly Regex regex_floating_input = new Regex(@"^[-+]?[0-9]*\.?[0-9]*$");

        private readonly CenterAlignTextBoxView _view = new CenterAlignTextBoxView();
        private SourceGrid.Cells.Editors.TextBox _float_editor;

        private static readonly models.color_config.AppColorConfig _color_config = models.color_config.AppColorConfig.getInstance();

        private string _prev_edit_value;
        
        /// <summary>
        /// _f_min and _f_max stay NaN, meaning no bound on that side, until setRange parses a value
        /// for them.
        /// </summary>
        protected float _f_min = float.NaN;

        protected float _f_max = float.NaN;

        [JsonProperty("CalibrationValue")]
        private float _f_value;
        /// <summary>
        /// A value that range_check returns unclamped, set through setInvValue.
        /// </summary>
        [JsonProperty("InvAllowedValue")]
        private float _f_inv_allowed_value;

        private bool _is_data_valid;
        
        public Calibration_Value_Type_Edit() {
            this._is_data_valid = true;
        }

        public override void create_cell(Grid bindGrid, int rowId, int colId, SourceGrid.Cells.Views.Cell cellView) {
            this._float_editor = new SourceGrid.Cells.Editors.TextBox(typeof(string));
            // Editing stays off until setModeToValid(true) with valid data turns it on through
            // enableCell.
            this._float_editor.EnableEdit = false;
            this._float_editor.KeyPress += this.Editor_KeyPress;
            this._float_editor.Control.Leave += this.Control_Leave;
            this._float_editor.Control.Enter += this.Control_Enter;

            this._is_data_valid = false;
            this._f_value = float.NaN;
            this._cell = new Cell("N/A") {
                View = this._view,
                Editor = this._float_editor
            };
            bindGrid[rowId, colId] = this._cell;
        }

        private void Control_Enter(object sender, System.EventArgs e) {
            // Records the text shown on entry so Control_Leave can tell whether the edit changed
            // it.
            this._prev_edit_value = this._cell.Value.ToString();
        }

        private void Control_Leave(object sender, System.EventArgs e) {
            string strInput = this._float_editor.Control.Text;
            float fParsed;
            // Text that fails the complete-number pattern or the parse, such as a lone "-" left
            // from typing, keeps the previous value, clamped again, instead of rejecting the edit.
            if (!regex_floating.IsMatch(strInput) || !float.TryParse(strInput, out fParsed)) {
                this._f_value = this.range_check(this._f_value);
                this._cell.Value = this._f_value;
                this._is_data_valid = true;
                this._float_editor.SetEditValue(this._f_value);
            }
            else {
                this._f_value = fParsed;
                this._f_value = this.range_check(this._f_value);
                this._cell.Value = this._f_value;
                this._is_data_valid = true;
                this._float_editor.SetEditValue(this._f_value);
            }

            // a value left unchanged keeps its colour: an edit not written yet stays marked
            if (this._cell.Value.ToString() != this._prev_edit_value) {
                this._cell.View.BackColor = _color_config.clrNotSaved;
            }
        }

        private void Editor_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
            DevAge.Windows.Forms.DevAgeTextBox control = this._float_editor.Control;
            int nSelectionStart = control.SelectionStart;
            int nSelectionLength = control.SelectionLength;

            // Control characters such as backspace are let through without a check.
            if (char.IsControl(e.KeyChar)) {
                return;
            }
            // Builds the text as it would be after the key, with the selection replaced by the
            // typed character. Example: "1.5" with the caret at the end and nothing selected,
            // typing "." gives "1.5.", which fails the pattern, so setting Handled blocks the key.
            StringBuilder sb = new StringBuilder(control.Text);
            sb.Remove(nSelectionStart, nSelectionLength);
            sb.Insert(nSelectionStart, e.KeyChar);
            e.Handled = !regex_floating_input.IsMatch(sb.ToString());
        }

        protected float range_check(float fValue) {
            // The allowed value passes unclamped even when it lies outside min and max.
            if (!float.IsNaN(_f_inv_allowed_value) && (_f_inv_allowed_value == fValue)) {
                return fValue;
            }
            // Example with min 0 and max 10: -3 returns 0, 12 returns 10, 4 returns 4.
            if (!float.IsNaN(_f_min) && fValue < _f_min) {
                fValue = _f_min;
            }
            else if (!float.IsNaN(_f_max) && fValue > _f_max) {
                fValue = _f_max;
            }
            return fValue;
        }

        public void setRange(string strMin, string strMax) {
            float fValue;
            if (float.TryParse(strMin, out fValue)) {
                this._f_min = fValue;
            }
            if (float.TryParse(strMax, out fValue)) {
                this._f_max = fValue;
            }
            // Bounds given the wrong way round are swapped, so "5" and "1" give min 1 and max 5.
            if (!float.IsNaN(_f_min) && !float.IsNaN(_f_max) && this._f_max < this._f_min) {
                fValue = this._f_max;
                this._f_max = this._f_min;
                this._f_min = fValue;
            }
        }

        public override void restore_back_color() {
            if (this._cell == null) {
                return;
            }
            if (this._cell.View.BackColor == this._cell.Grid.BackColor) {
                return;
            }
            
            this._cell.View.BackColor = this._cell.Grid.BackColor;
            this._cell.Grid.InvalidateCell(this._cell);
        }
        public override void set_diff_back_color() {
            if (this._cell == null) {
                return;
            }
            if (this._cell.View.BackColor == _color_config.clrDiff) {
                return;
            }
            this._cell.View.BackColor = _color_config.clrDiff;
            this._cell.Grid.InvalidateCell(this._cell);
        }

        public override bool isDataValid {
            get { return this._is_data_valid; }
        }

        /// <summary>
        /// Returns the cell text, so the result is "N/A" or "-" rather than a number when setValue
        /// or setModeToValid put that text there.
        /// </summary>
        public override string getValue() {
            if (this._cell != null) {
                return this._cell.Value.ToString();
            }
            return string.Empty;
        }

        public override void setValueWithNotSaveCheck(string strValue) {
            // Keeps the text from before setValue overwrites it, so the two can be compared to see
            // whether the loaded value differs from what the cell last held.
            string strOldValue = this._prev_edit_value;
            this.setValue(strValue);

            if (this._is_mode_valid) {
                System.Drawing.Color clrCheck = this._cell.View.BackColor;
                // Example: if the cell held "2", loading "3" gives the not-saved colour and
                // loading "2" again gives the grid's colour.
                this._cell.View.BackColor =
                    strOldValue != this._prev_edit_value ? _color_config.clrNotSaved : this._cell.Grid.BackColor;
                if (clrCheck != this._cell.View.BackColor) {
                    this._cell.Grid.InvalidateCell(this._cell);
                }
            }
        }
        public override void setValue(string strValue) {
            // Unparsable text such as "abc" stores 0, marks the data invalid and records "N/A"; a
            // parsed value is clamped first.
            if (float.TryParse(strValue, out this._f_value)) {
                this._f_value = this.range_check(this._f_value);
                this._is_data_valid = true;
            }
            else {
                this._f_value = 0.0f;
                this._is_data_valid = false;
            }

            this._prev_edit_value = this._is_data_valid ? this._f_value.ToString() : "N/A";
            // Outside valid mode the cell shows "-" whatever the value.
            this._cell.Value = this._is_mode_valid ? this._prev_edit_value : "-";
        }
        public override void setModeToValid(bool bValid) {
            base.setModeToValid(bValid);
            // The cell is editable only when both mode and data are valid. Otherwise it shows
            // "N/A" for valid mode with bad data, or "-" for invalid mode.
            if (this._is_mode_valid) {
                if (this._is_data_valid) {
                    this._cell.Value = this._f_value.ToString();
                    this.enableCell(true);
                }
                else {
                    this._cell.Value = "N/A";
                    this.enableCell(false);
                }
            }
            else {
                this._cell.Value = "-";
                this.enableCell(false);
            }
        }

        public override void enableCell(bool bEnable) {
            if (this._cell == null) {
                return;
            }
            if (this._cell.Editor == null) {
                return;
            }

            // The mode flag gates the request, so enableCell(true) leaves editing off while the
            // mode is invalid.
            bool bRealEnable = bEnable && this._is_mode_valid;
            if (this._cell.Editor.EnableEdit != bRealEnable) {
                this._cell.Editor.EnableEdit = bRealEnable;
            }
        }

        internal override void setInvValue(float fInvValue) {
            this._f_inv_allowed_value = fInvValue;
        }
    }
}
