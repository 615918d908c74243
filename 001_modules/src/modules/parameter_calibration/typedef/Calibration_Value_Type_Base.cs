/*
 * Defines what every calibration value cell in a SourceGrid row must provide. A subclass builds
 * its cell in create_cell. After that, enableCell, the colour methods and the value accessors act
 * on the cell stored here. The mode flag is set through setModeToValid and kept here for
 * subclasses to read. The value members throw unless a subclass overrides them, and setInvValue
 * does nothing by default.
 */
using Newtonsoft.Json;
using SourceGrid;
using SourceGrid.Cells;

namespace modules.parameter_calibration.typedef {
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Calibration_Value_Type_Base {
        // abstract methods
        public abstract void create_cell(Grid bindGrid, int rowId, int colId, SourceGrid.Cells.Views.Cell cellView);
        public abstract void restore_back_color();
        public abstract void set_diff_back_color();

        /// <summary>
        /// Null until create_cell runs, so the base members test for it before touching it.
        /// </summary>
        protected Cell _cell;
        protected bool _is_mode_valid;

        public virtual Cell get_cell() {
            return this._cell;
        }

        public virtual void enableCell(bool bEnable) {
            if (this._cell == null) {
                return;
            }
            if (this._cell.Editor == null) {
                return;
            }
            // EnableEdit is written only when it differs from the requested state.
            if (this._cell.Editor.EnableEdit != bEnable) {
                this._cell.Editor.EnableEdit = bEnable;
            }
        }

        public bool isModeValid {
            get { return this._is_mode_valid; }
        }
        public virtual void setModeToValid(bool bValid) {
            this._is_mode_valid = bValid;
        }

        public virtual void setValueWithNotSaveCheck(string strValue) {
            throw new System.NotImplementedException();
        }

        public virtual void setValue(string strValue) {
            throw new System.NotImplementedException();
        }
        public virtual string getValue() {
            throw new System.NotImplementedException();
        }

        public virtual bool isDataValid {
            get { throw new System.NotImplementedException(); }
        }

        internal virtual void setInvValue(float fInvValue) {
            return;
        }
    }
}
