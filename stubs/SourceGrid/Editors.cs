/*
 * Stand-in for the SourceGrid in-place editors. Each editor owns one control for its whole life,
 * so the control keeps its text or selection while no edit is running; the grid places it over the
 * cell, loads the cell value, focuses it (Enter), and on Enter, a click elsewhere or focus loss
 * stores its value in the cell and gives the focus back (Leave). Esc restores the cell value.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DevAge.Windows.Forms;

namespace SourceGrid.Cells.Editors
{
    public abstract class EditorBase
    {
        /// <summary>
        /// The grid while it edits with this editor, else null.
        /// </summary>
        internal Grid grid;

        public bool EnableEdit { get; set; } = true;
        public EditableMode EditableMode { get; set; } = EditableMode.Default;

        internal abstract Control control { get; }
        public abstract void SetEditValue(object editValue);
        internal abstract object edit_value();

        internal virtual void begin(char keyChar)
        {
        }

        internal bool key(Keys keyData)
        {
            if (grid == null || (keyData != Keys.Enter && keyData != Keys.Escape))
            {
                return false;
            }
            grid.end_edit(keyData == Keys.Enter, false);
            return true;
        }

        internal void leave()
        {
            grid?.end_edit(true, true);
        }
    }

    public class TextBox : EditorBase
    {
        public TextBox(Type valueType)
        {
            Control = new DevAgeTextBox { owner = this, Visible = false, BorderStyle = BorderStyle.None };
            // The same args go on, so a handler that sets Handled drops the char.
            Control.KeyPress += (sender, e) => KeyPress?.Invoke(this, e);
        }

        public DevAgeTextBox Control { get; }

        public event KeyPressEventHandler KeyPress;

        internal override System.Windows.Forms.Control control
        {
            get { return Control; }
        }

        public override void SetEditValue(object editValue)
        {
            Control.Text = editValue?.ToString() ?? string.Empty;
        }

        internal override object edit_value()
        {
            return Control.Text;
        }

        /// <summary>
        /// Selects the text; a key that started the edit replaces it, unless a KeyPress handler drops it.
        /// </summary>
        internal override void begin(char keyChar)
        {
            Control.SelectAll();
            if (keyChar == '\0')
            {
                return;
            }
            var e = new KeyPressEventArgs(keyChar);
            KeyPress?.Invoke(this, e);
            if (!e.Handled)
            {
                Control.SelectedText = keyChar.ToString();
            }
        }
    }

    public class ComboBox : EditorBase
    {
        public ComboBox(Type valueType, ICollection standardValues, bool standardValuesExclusive)
        {
            Control = new DevAgeComboBox { owner = this, Visible = false };
            Control.DropDownStyle = standardValuesExclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            foreach (object v in standardValues)
            {
                Control.Items.Add(v);
            }
        }

        public DevAgeComboBox Control { get; }

        internal override System.Windows.Forms.Control control
        {
            get { return Control; }
        }

        public override void SetEditValue(object editValue)
        {
            int i = Control.Items.IndexOf(editValue);
            if (i >= 0)
            {
                Control.SelectedIndex = i;
            }
            else if (Control.DropDownStyle != ComboBoxStyle.DropDownList)
            {
                Control.Text = editValue?.ToString() ?? string.Empty;
            }
        }

        internal override object edit_value()
        {
            return Control.SelectedItem ?? Control.Text;
        }
    }
}
