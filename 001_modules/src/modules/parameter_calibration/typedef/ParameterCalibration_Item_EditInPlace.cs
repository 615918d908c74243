/*
 * A calibration row whose system value is typed straight into a grid cell as a float.
 * createGridRowCells builds the row: an editable text cell for the system value in column 2, and
 * read-only cells for unit, offset, min, max and resolution in columns 4 to 8. Key presses are
 * filtered so the text stays a partial float, and leaving the editor parses the text, clamps it to
 * the min/max range and rounds it to the configured digits. The text seen on entering the editor
 * is kept, so leaving with a different value paints the cell in the not-saved colour until a
 * restore call resets it.
 */
using DevAge.Windows.Forms;
using modules.parameter_calibration.view;
using Newtonsoft.Json;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;
using System;
using System.Text;
using System.Windows.Forms;
using models.color_config;

namespace modules.parameter_calibration.typedef
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Item_EditInPlace : ParameterCalibration_Item_Base
    {
        [JsonProperty(PropertyName = "SystemValue")]
        internal float _system_value;
        [JsonProperty(PropertyName = "CalibrationOffsetValue")]
        internal float _ca_offset_value;
        [JsonProperty(PropertyName = "CalibrationMinValue")]
        internal float _ca_min_value;
        [JsonProperty(PropertyName = "CalibrationMaxValue")]
        internal float _ca_max_value;
        [JsonProperty(PropertyName = "CalibrationResolution")]
        internal float _ca_resolution;
        [JsonProperty(PropertyName = "CalibrationUnit")]
        internal string _ca_unit;
        [JsonProperty(PropertyName = "PrecisionLength")]
        internal int _precision_length;

        readonly CenterAlignTextBoxView _view = new CenterAlignTextBoxView();
        /// <summary>
        /// Colour settings are fetched once in the static constructor and shared by every row of
        /// this type.
        /// </summary>
        static readonly AppColorConfig _color_config;
        static ParameterCalibration_Item_EditInPlace()
        {
            _color_config = AppColorConfig.getInstance();
        }

        /// <summary>
        /// Stays false until a value is accepted; while false the cell reads N/A and
        /// enableSystemCell keeps editing off.
        /// </summary>
        bool _is_system_value_valid;
        SourceGrid.Cells.Editors.TextBox _float_editor;
        string _prev_edit_value;

        public override void createGridRowCells(Grid bindGrid, int rowId, SourceGrid.Cells.Views.Cell cellView)
        {
            base.createGridRowCells(bindGrid, rowId, cellView);

            // The editor starts read-only; enableSystemCell later turns editing on, but only while
            // the system value is valid.
            _float_editor = new SourceGrid.Cells.Editors.TextBox(typeof(string));
            _float_editor.EnableEdit = false;
            _float_editor.KeyPress += Editor_KeyPress;
            _float_editor.Control.Leave += Control_Leave;
            _float_editor.Control.Enter += Control_Enter; // log previous value here, for not_saved color display

            _is_system_value_valid = false;

            // The cell shows N/A until setSystemValue or an edit supplies a number.
            _system_value_cell = new SourceGrid.Cells.Cell("N/A")
            {
                View = _view,
                Editor = _float_editor
            };
            bindGrid[rowId, 2] = _system_value_cell;

            // text box
            SourceGrid.Cells.Cell cell;
            cell = new SourceGrid.Cells.Cell(_ca_unit) { View = cellView };
            bindGrid[rowId, 4] = cell;
            cell = new SourceGrid.Cells.Cell(_ca_offset_value) { View = cellView };
            bindGrid[rowId, 5] = cell;
            cell = new SourceGrid.Cells.Cell(_ca_min_value) { View = cellView };
            bindGrid[rowId, 6] = cell;
            cell = new SourceGrid.Cells.Cell(_ca_max_value) { View = cellView };
            bindGrid[rowId, 7] = cell;
            cell = new SourceGrid.Cells.Cell(_ca_resolution) { View = cellView };
            bindGrid[rowId, 8] = cell;
        }

        void Control_Enter(object sender, EventArgs e)
        {
            _prev_edit_value = _system_value_cell.Value.ToString();
        }

        void Control_Leave(object sender, EventArgs e)
        {
            // Text that fails the regex or the parse is discarded and the last stored value is
            // reused, so the cell reverts to it; either way the value is clamped, rounded and
            // marked valid. Example: with min 0, max 10 and precision 1, typing 12.34 stores and
            // shows 10.
            var strText = _float_editor.Control.Text;
            float fParsed;
            if (Calibration_Value_Type_Edit.regex_floating.IsMatch(strText) && float.TryParse(strText, out fParsed))
            {
                // match regex, may be invalid, but will pass the regex filter
                _system_value = fParsed;

                // range check
                _system_value = range_check(_system_value);
                _system_value = precision_trim(_system_value);
                _system_value_cell.Value = _system_value;
                _is_system_value_valid = true;

                _float_editor.SetEditValue(_system_value);
            }
            else
            {
                _system_value = range_check(_system_value); // range check
                _system_value = precision_trim(_system_value);
                _system_value_cell.Value = _system_value;
                _is_system_value_valid = true;

                // change value back to prev cell value.
                _float_editor.SetEditValue(_system_value);
            }

            // a value left unchanged keeps its colour: an edit not written yet stays marked
            if (_system_value_cell.Value.ToString() != _prev_edit_value)
            {
                _system_value_cell.View.BackColor = _color_config.clrNotSaved;
            }
            _system_value_cell.Grid.InvalidateCell(_system_value_cell);
        }

        /// <summary>
        /// Checks the text as it would read after this key, with the selection replaced by the
        /// typed character. For example, text 12 with the 2 selected and 5 typed gives 15, and the
        /// key is swallowed if that candidate fails the input regex. Control keys such as backspace
        /// always pass.
        /// </summary>
        void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar))
            {
                return;
            }
            var ctrlEditor = _float_editor.Control;
            int startPos = ctrlEditor.SelectionStart;
            int selLength = ctrlEditor.SelectionLength;
            System.Text.StringBuilder newStr = new System.Text.StringBuilder(ctrlEditor.Text);
            newStr.Remove(startPos, selLength);
            newStr.Insert(startPos, e.KeyChar);
            if (Calibration_Value_Type_Edit.regex_floating_input.IsMatch(newStr.ToString()))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        public override string getMinValue()
        {
            return _ca_min_value.ToString();
        }

        /// <summary>
        /// Applies the low bound first, else the high bound, e.g. min 0 and max 10 turn -2 into 0
        /// and 12 into 10; a NaN max disables the upper clamp.
        /// </summary>
        protected float range_check(float fValue)
        {
            if (!float.IsNaN(_system_value) && fValue < _ca_min_value)
            {
                fValue = _ca_min_value;
            }
            else if (!float.IsNaN(_ca_max_value) && fValue > _ca_max_value)
            {
                fValue = _ca_max_value;
            }
            return fValue;
        }

        /// <summary>
        /// A negative precision length skips rounding; otherwise rounding goes through decimal with
        /// AwayFromZero, so 2.25 at one digit becomes 2.3 rather than the banker's 2.2.
        /// </summary>
        protected float precision_trim(float fValue)
        {
            if (_precision_length < 0)
            {
                return fValue;
            }
            var fRes = (float)Math.Round((decimal)fValue, _precision_length, MidpointRounding.AwayFromZero);
            return fRes;
        }

        /// <summary>
        /// A parse failure stores 0 and marks the value invalid; a successful parse is clamped and
        /// rounded exactly as on an editor exit.
        /// </summary>
        public override bool setSystemValue(string strValue)
        {
            float fOk;
            if (float.TryParse(strValue, out fOk))
            {
                // set system value only when float parse success.
                _system_value = fOk;

                _system_value = range_check(_system_value);
                _system_value = precision_trim(_system_value);
                _is_system_value_valid = true;
            }
            else
            {
                _system_value = 0;
                _is_system_value_valid = false;
            }

            // access cell value must higher than float parse judge!!!
            // strange, cell value access may invoke mouse scroll up/down twice command.
            try
            {
                // An invalid value is shown as N/A, not as the stored 0; any exception from the
                // cell write is swallowed and the method still returns true.
                var strText = _is_system_value_valid ? _system_value.ToString() : "N/A";
                _system_value_cell.Value = strText;
            }
            catch (Exception)
            {
                // do nothing
            }

            return true;
        }

        public override string getSystemValue()
        {
            if (!_is_system_value_valid)
            {
                return "N/A";
            }
            return _system_value.ToString();
        }

        /// <summary>
        /// Guards against a call before createGridRowCells has created the cell.
        /// </summary>
        public override void calibrationRestoreBackColor()
        {
            if (_system_value_cell == null)
            {
                return;
            }
            _system_value_cell.View.BackColor = _system_value_cell.Grid.BackColor;
            _system_value_cell.Grid.InvalidateCell(_system_value_cell);
        }
        /// <summary>
        /// For this row type the diff check only restores the background colour.
        /// </summary>
        public override void checkAndSetDiffColor()
        {
            calibrationRestoreBackColor();
        }

        /// <summary>
        /// Editing needs both the request and a valid value; e.g. after a failed parse, enabling
        /// with true still leaves the cell read-only.
        /// </summary>
        public override void enableSystemCell(bool bEnable)
        {
            _float_editor.EnableEdit = bEnable && isSystemValueValid;
        }

        public override void setCalibrationValueToMin()
        {
            // do nothing now
        }

        public override void setSystemValueToMin()
        {
            setSystemValue(_ca_min_value.ToString());
        }

        /// <summary>
        /// For this row the calibration value is the system value; the raw string also becomes the
        /// baseline for the not-saved comparison on the next editor exit.
        /// </summary>
        public override void setCalibrationValue(string strValue)
        {
            this.setSystemValue(strValue);
            _prev_edit_value = strValue;
        }

        /// <summary>
        /// Marks the cell not-saved only when the formatted value changes, e.g. N/A to 3.5; an
        /// unchanged value resets the cell to the grid background.
        /// </summary>
        public override void setCalibrationValueWithNotSavedCheck(string strValue)
        {
            var strPrevValue = getSystemValue();
            this.setSystemValue(strValue);
            _system_value_cell.View.BackColor = strPrevValue != getSystemValue() ? _color_config.clrNotSaved : _system_value_cell.Grid.BackColor;
            _system_value_cell.Grid.InvalidateCell(_system_value_cell);
        }

        public override bool isSystemValueValid { get { return _is_system_value_valid; } }
    }
}
