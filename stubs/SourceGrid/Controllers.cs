/*
 * Stand-in for the SourceGrid cell controllers: a click controller for button cells, value-change
 * events and a tooltip that shows the cell's ToolTipText while the mouse is over it.
 */
using System;
using System.Collections.Generic;

namespace SourceGrid.Cells.Controllers
{
    public interface IController
    {
    }

    /// <summary>
    /// The controllers of one cell, in the order they were added.
    /// </summary>
    public class ControllerContainer
    {
        internal readonly List<IController> items = new List<IController>();

        public void AddController(IController controller)
        {
            if (controller != null && !items.Contains(controller))
            {
                items.Add(controller);
            }
        }
    }

    /// <summary>
    /// Raises Executed, with the boxed CellContext as sender, when the cell is clicked or Space is
    /// pressed on it.
    /// </summary>
    public class Button : IController
    {
        public event EventHandler Executed;

        internal void execute(CellContext context)
        {
            Executed?.Invoke(context, EventArgs.Empty);
        }
    }

    /// <summary>
    /// ValueChanging runs before a new value is stored, ValueChanged after.
    /// </summary>
    public class CustomEvents : IController
    {
        public event ValueChangeEventHandler ValueChanging;
        public event EventHandler ValueChanged;

        internal void changing(CellContext context, ValueChangeEventArgs e)
        {
            ValueChanging?.Invoke(context, e);
        }

        internal void changed(CellContext context)
        {
            ValueChanged?.Invoke(context, EventArgs.Empty);
        }
    }

    public class ToolTipText : IController
    {
        System.Windows.Forms.ToolTip _tip;

        public string ToolTipTitle { get; set; }
        public System.Windows.Forms.ToolTipIcon ToolTipIcon { get; set; }
        public bool IsBalloon { get; set; }

        internal void show(System.Windows.Forms.Control grid, string text)
        {
            if (_tip == null)
            {
                _tip = new System.Windows.Forms.ToolTip();
            }
            _tip.ToolTipTitle = ToolTipTitle ?? string.Empty;
            _tip.ToolTipIcon = ToolTipIcon;
            _tip.IsBalloon = IsBalloon;
            _tip.SetToolTip(grid, text);
        }

        internal void hide(System.Windows.Forms.Control grid)
        {
            _tip?.SetToolTip(grid, null);
        }
    }
}
