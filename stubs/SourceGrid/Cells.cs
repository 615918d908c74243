/*
 * Stand-in for the SourceGrid cells and their views. A cell holds a value, a view that paints it,
 * an optional editor and its controllers. Setting Value on a cell that sits in a grid runs
 * CustomEvents.ValueChanging, stores the value, runs ValueChanged and repaints the cell.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SourceGrid.Cells.Virtual
{
    public abstract class CellVirtual
    {
        public Views.Cell View { get; set; }
    }
}

namespace SourceGrid.Cells.Models
{
    // The namespace is only imported by the program; this keeps it in the assembly.
    internal static class models_namespace
    {
    }
}

namespace SourceGrid.Cells
{
    public class Cell : Virtual.CellVirtual
    {
        object _value;
        internal int row_span = 1;

        public Cell(object value)
        {
            _value = value;
            View = new Views.Cell();
            Controller = new Controllers.ControllerContainer();
        }

        public Cell(object value, Editors.EditorBase editor)
            : this(value)
        {
            Editor = editor;
        }

        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                {
                    return;
                }
                if (Grid == null)
                {
                    _value = value;
                    return;
                }
                var context = new CellContext(Grid, position, this);
                var events = Controller.items.OfType<Controllers.CustomEvents>().ToArray();
                var e = new ValueChangeEventArgs(_value, value);
                foreach (var c in events)
                {
                    c.changing(context, e);
                }
                _value = value;
                foreach (var c in events)
                {
                    c.changed(context);
                }
                Grid?.InvalidateCell(this);
            }
        }

        public Editors.EditorBase Editor { get; set; }
        public Controllers.ControllerContainer Controller { get; }
        public string ToolTipText { get; set; }

        public Grid Grid { get; private set; }
        public RowInfo Row { get; private set; }
        public ColumnInfo Column { get; private set; }

        public void AddController(Controllers.IController controller)
        {
            Controller.AddController(controller);
        }

        internal Position position
        {
            get { return new Position(Row.Index, Column.Index); }
        }

        internal void bind(Grid grid, RowInfo row, ColumnInfo column)
        {
            Grid = grid;
            Row = row;
            Column = column;
        }

        internal virtual void draw(Graphics g, Rectangle r, bool pressed)
        {
            View.draw(g, r, _value?.ToString(), Grid, pressed);
        }

        internal virtual Size measure()
        {
            return View.measure(_value?.ToString(), Grid);
        }
    }

    public class ColumnHeader : Cell
    {
        public ColumnHeader(object value)
            : base(value)
        {
            View = new Views.ColumnHeader();
        }

        public bool AutomaticSortEnabled { get; set; }
    }

    /// <summary>
    /// A header that covers RowSpan rows; the cells below it are left unset.
    /// </summary>
    public class RowHeader : Cell
    {
        public RowHeader(object value)
            : base(value)
        {
            View = new Views.ColumnHeader();
        }

        public int RowSpan
        {
            get { return row_span; }
            set
            {
                row_span = Math.Max(1, value);
                Grid?.Invalidate();
            }
        }
    }

    public class Button : Cell
    {
        public Button(object value)
            : base(value)
        {
            View = new Views.Button();
        }
    }

    /// <summary>
    /// A tick box whose value is a bool; a click or Space toggles it through Value.
    /// </summary>
    public class CheckBox : Cell
    {
        readonly string _caption;

        public CheckBox(string caption, bool checkValue)
            : base(checkValue)
        {
            _caption = caption;
            View = new Views.Cell { TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter };
        }

        internal override void draw(Graphics g, Rectangle r, bool pressed)
        {
            View.draw(g, r, null, Grid, false);
            int x = string.IsNullOrEmpty(_caption) ? r.X + (r.Width - 13) / 2 : r.X + 4;
            var box = new Rectangle(x, r.Y + (r.Height - 13) / 2, 13, 13);
            ControlPaint.DrawCheckBox(g, box, Value is bool && (bool)Value ? ButtonState.Checked : ButtonState.Normal);
            if (!string.IsNullOrEmpty(_caption))
            {
                View.draw_text(g, Rectangle.FromLTRB(box.Right + 2, r.Y, r.Right, r.Bottom), _caption, Grid);
            }
        }

        internal override Size measure()
        {
            Size s = View.measure(_caption, Grid);
            return new Size(s.Width + 20, Math.Max(s.Height, 20));
        }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>
    /// Paints a cell: background (the grid's when BackColor is empty), text in Font (the grid's when
    /// null) at TextAlignment, and the grid lines on the right and bottom edges.
    /// </summary>
    public class Cell
    {
        public Cell()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        }

        public DevAge.Drawing.ContentAlignment TextAlignment { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }

        internal virtual void draw(Graphics g, Rectangle r, string text, Grid grid, bool pressed)
        {
            fill(g, r, BackColor.IsEmpty ? grid.BackColor : BackColor);
            draw_text(g, r, text, grid);
            draw_lines(g, r);
        }

        internal void draw_text(Graphics g, Rectangle r, string text, Grid grid)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            int a = (int)TextAlignment;
            using (var sf = new StringFormat())
            using (var b = new SolidBrush(grid.ForeColor))
            {
                sf.Alignment = (StringAlignment)(a % 3);
                sf.LineAlignment = (StringAlignment)(a / 3);
                sf.Trimming = StringTrimming.EllipsisCharacter;
                g.DrawString(text, Font ?? grid.Font, b, Rectangle.Inflate(r, -3, -1), sf);
            }
        }

        internal virtual Size measure(string text, Grid grid)
        {
            Size s = TextRenderer.MeasureText(text ?? string.Empty, Font ?? grid.Font);
            return new Size(s.Width + 10, s.Height + 6);
        }

        internal static void fill(Graphics g, Rectangle r, Color color)
        {
            using (var b = new SolidBrush(color))
            {
                g.FillRectangle(b, r);
            }
        }

        internal static void draw_lines(Graphics g, Rectangle r)
        {
            using (var p = new Pen(SystemColors.ControlLight))
            {
                g.DrawLine(p, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                g.DrawLine(p, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
            }
        }
    }

    /// <summary>
    /// Paints a header: a raised face in BackColor (the control colour when empty).
    /// </summary>
    public class ColumnHeader : Cell
    {
        public ColumnHeader()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        internal override void draw(Graphics g, Rectangle r, string text, Grid grid, bool pressed)
        {
            fill(g, r, BackColor.IsEmpty ? SystemColors.Control : BackColor);
            ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
            draw_text(g, r, text, grid);
        }
    }

    /// <summary>
    /// Paints a push button in BackColor (the control colour when empty), sunken while pressed.
    /// </summary>
    public class Button : Cell
    {
        public Button()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        internal override void draw(Graphics g, Rectangle r, string text, Grid grid, bool pressed)
        {
            fill(g, r, grid.BackColor);
            Rectangle face = Rectangle.Inflate(r, -2, -2);
            fill(g, face, BackColor.IsEmpty ? SystemColors.Control : BackColor);
            ControlPaint.DrawBorder3D(g, face, pressed ? Border3DStyle.Sunken : Border3DStyle.Raised);
            if (pressed)
            {
                face.Offset(1, 1);
            }
            draw_text(g, face, text, grid);
            draw_lines(g, r);
        }

        internal override Size measure(string text, Grid grid)
        {
            Size s = base.measure(text, grid);
            return new Size(s.Width + 12, s.Height + 4);
        }
    }
}
