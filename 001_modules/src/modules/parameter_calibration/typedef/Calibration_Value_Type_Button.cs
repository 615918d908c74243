/*
 * Puts a clickable button into a grid cell and lets callers attach handlers to its click.
 * create_cell must run before addClickEvent, because the click controller that handlers subscribe
 * to is created there. isThisClickEvent lets a handler tell whether a click came from this button
 * by comparing the sender's grid position with the cell's own row and column. The value members do
 * nothing, getValue is empty and isDataValid is always true, so a button row never counts as
 * invalid data.
 */
using Newtonsoft.Json;

using SourceGrid;
using SourceGrid.Cells;

using EventHandler = System.EventHandler;

using DevAge.Drawing;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public class Calibration_Value_Type_Button : Calibration_Value_Type_Base {
        private SourceGrid.Cells.Controllers.Button _controller_btn_click_event;
        [JsonProperty("ButtonDID")]
        protected ushort _button_did;
        [JsonProperty("ButtonText")]
        protected string _button_text;

        private Calibration_Value_Type_Button() {
            return;
        }

        public override void restore_back_color() {
            return;
        }

        public override void set_diff_back_color() {
            return;
        }

        public override void create_cell(Grid bindGrid, int rowId, int colId, SourceGrid.Cells.Views.Cell cellView) {
            this._cell = new SourceGrid.Cells.Button(this._button_text) {
                View = { TextAlignment = ContentAlignment.MiddleCenter }
            };
            this._controller_btn_click_event = new SourceGrid.Cells.Controllers.Button();
            bindGrid[rowId, colId] = this._cell;
            // The controller is added to the cell just stored in the grid, so its Executed event
            // is raised by clicks on this cell.
            bindGrid[rowId, colId].Controller.AddController(_controller_btn_click_event);
        }

        public void addClickEvent(EventHandler handler) {
            this._controller_btn_click_event.Executed += handler;
        }

        public bool isThisClickEvent(object sender) {
            // Any sender that is not a CellContext returns false.
            if (sender.GetType() != typeof(CellContext)) {
                return false;
            }
            CellContext context = (CellContext)sender;
            return
                this._cell.Row.Index == context.Position.Row &&
                this._cell.Column.Index == context.Position.Column;
        }
        
        public ushort buttonDid {
            get { return this._button_did; }
        }

        public string buttonText {
            get { return this._button_text; }
            set {
                this._button_text = value;
                // Before create_cell only the stored text changes, and the new text is used when
                // the cell is built.
                if (this._cell != null) {
                    this._cell.Value = this._button_text;
                }
            }
        }

        public override void enableCell(bool bEnable) { }

        public override bool isDataValid {
            get { return true; }
        }

        public override string getValue() {
            return string.Empty;
        }

        public override void setValueWithNotSaveCheck(string strValue) { }
        public override void setValue(string strValue) { }
    }
}
