/*
 * Stand-in for the DevAge drawing and control types that the grid and the program use: the text
 * alignment enum, the in-place editor controls, and the text element with its graphics cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Drawing
{
    public enum ContentAlignment
    {
        TopLeft, TopCenter, TopRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        BottomLeft, BottomCenter, BottomRight
    }

    /// <summary>
    /// A Graphics with a cache of solid brushes by colour.
    /// </summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
            BrushsCache = new BrushsCache();
        }

        public Graphics Graphics { get; }
        public BrushsCache BrushsCache { get; }
    }

    public class BrushsCache
    {
        readonly Dictionary<Color, Brush> _brushes = new Dictionary<Color, Brush>();

        public Brush GetBrush(Color color)
        {
            Brush b;
            if (!_brushes.TryGetValue(color, out b))
            {
                b = new SolidBrush(color);
                _brushes.Add(color, b);
            }
            return b;
        }
    }
}

namespace DevAge.Drawing.VisualElements
{
    /// <summary>
    /// A text drawn with GDI+ into an area; subclasses change how OnDraw draws it.
    /// </summary>
    public class TextGDI
    {
        public TextGDI()
        {
            StringFormat = new StringFormat();
            Font = SystemFonts.DefaultFont;
            ForeColor = SystemColors.ControlText;
        }

        public string Value { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public StringFormat StringFormat { get; }

        protected virtual void OnDraw(GraphicsCache graphics, RectangleF area)
        {
            graphics.Graphics.DrawString(Value, Font, graphics.BrushsCache.GetBrush(ForeColor), area, StringFormat);
        }
    }
}

namespace DevAge.Windows.Forms
{
    /// <summary>
    /// The text box of a grid text editor: Enter ends the edit, Esc cancels it, and leaving the box
    /// stores the text in the cell before the Leave handlers run.
    /// </summary>
    public class DevAgeTextBox : TextBox
    {
        internal SourceGrid.Cells.Editors.EditorBase owner;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return (owner != null && owner.key(keyData)) || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnLeave(EventArgs e)
        {
            owner?.leave();
            base.OnLeave(e);
        }
    }

    /// <summary>
    /// The combo box of a grid combo editor; Value is the selected item.
    /// </summary>
    public class DevAgeComboBox : ComboBox
    {
        internal SourceGrid.Cells.Editors.EditorBase owner;

        public object Value
        {
            get { return SelectedItem; }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return (owner != null && owner.key(keyData)) || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnLeave(EventArgs e)
        {
            owner?.leave();
            base.OnLeave(e);
        }
    }
}
