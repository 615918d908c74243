/*
 * Shows a fixed list of strings as a combo-box cell whose value is the selected index, as text,
 * not the string itself. setValue selects by index and sets isDataValid according to whether that
 * index was accepted. create_cell must run first: before it, setValue does nothing and getValue
 * returns an empty string. The colour methods do nothing, so this cell is never marked as
 * differing.
 */
using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class Calibration_Value_Type_StringList : Calibration_Value_Type_Base {
        [JsonProperty("ValueList")]
        internal string[] _string_list = new string[0];
        private SourceGrid.Cells.Editors.ComboBox _combobox;

        private bool _is_data_valid;

        public Calibration_Value_Type_StringList() {
            this._is_data_valid = false;
        }

        public override void restore_back_color() {
            // no restore
        }

        public override void set_diff_back_color() {
        }

        public override void create_cell(Grid bindGrid, int rowID, int colID, SourceGrid.Cells.Views.Cell cellView) {
            this._is_data_valid = true;
            // A null or empty list is replaced by two fixed entries so the combo has items and the
            // first one can be shown.
            if (this._string_list == null || this._string_list.Length == 0) {
                this._string_list = new string[] { "????", "????" };
                this._is_data_valid = false;
            }

            this._is_data_valid = false;
            this._combobox = new SourceGrid.Cells.Editors.ComboBox(typeof(string), this._string_list, true);
            this._combobox.EnableEdit = false;
            this._cell = new Cell(this._string_list[0], this._combobox) {
                View = cellView
            };
            bindGrid[rowID, colID] = this._cell;
        }

        public string[] stringList {
            get { return this._string_list; }
        }

        public override bool isDataValid {
            get { return this._is_data_valid; }
        }

        public override string getValue() {
            return this._combobox != null ? this._combobox.Control.SelectedIndex.ToString()
                : string.Empty;
        }

        public override void setValueWithNotSaveCheck(string strValue) {
            this.setValue(strValue);
        }
        public override void setValue(string strValue) {
            if (this._cell == null || this._combobox == null) {
                return;
            }

            int nValue = 0;
            // Cleared first, so any rejected input leaves the data invalid while the previous
            // selection stays on screen.
            this._is_data_valid = false;

            if (!int.TryParse(strValue, out nValue)) {
                return;
            }
            // Example with three items: "2" selects the third, while "3" or "-1" is rejected.
            if (nValue < 0 || nValue >= this._combobox.Control.Items.Count) {
                return;
            }

            this._combobox.Control.SelectedIndex = nValue;
            this._is_data_valid = true;
        }
    }
}
