/*
 * Stand-in for the SourceGrid value types and enums that the program uses: cell positions, the
 * context handed to controller events, the value-change event and the grid option enums.
 */
using System;

namespace SourceGrid
{
    public struct Position
    {
        internal static readonly Position Empty = new Position(-1, -1);

        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }

        public static bool operator ==(Position a, Position b) { return a.Row == b.Row && a.Column == b.Column; }
        public static bool operator !=(Position a, Position b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Position && (Position)obj == this; }
        public override int GetHashCode() { return Row * 397 ^ Column; }
    }

    /// <summary>
    /// The cell, its grid and its position, passed boxed as the sender of controller events.
    /// </summary>
    public struct CellContext
    {
        public CellContext(Grid grid, Position position, Cells.Cell cell)
        {
            Grid = grid;
            Position = position;
            Cell = cell;
        }

        public Grid Grid { get; }
        public Position Position { get; }
        public Cells.Cell Cell { get; }
    }

    public class ValueChangeEventArgs : EventArgs
    {
        public ValueChangeEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs e);

    [Flags]
    public enum AutoSizeMode
    {
        None = 0,
        EnableAutoSize = 1,
        EnableStretch = 2,
        Default = EnableAutoSize | EnableStretch
    }

    public enum CellOptimizeMode { Both, ForRows }

    public enum GridSelectionMode { Cell, Row }

    public enum ClipboardMode { None, Copy }

    /// <summary>
    /// What starts an edit: the cell getting focus, a single click, a double click, F2 or a typed key.
    /// </summary>
    [Flags]
    public enum EditableMode
    {
        None = 0,
        Focus = 1,
        SingleClick = 2,
        DoubleClick = 4,
        F2Key = 8,
        AnyKey = 16,
        Default = DoubleClick | F2Key | AnyKey
    }
}
