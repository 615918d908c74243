/*
 * Stand-in for the ComponentOne C1Command tab control on a WinForms TabControl. SelectedIndexChanging
 * runs before every change, from a click or from code, while SelectedIndex still gives the old
 * page, and can cancel it; SelectedIndexChanged runs after. SelectedIndex may be set to -1, so that
 * setting it back to a page raises the events again even for the page already shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public enum VisualStyle { Office2007Blue, Office2010Blue, Office2016White }

    public enum TabStyleEnum { VS2012, VisualStudio, Office2007, Green }

    public enum ButtonLookFlags { Text, Office2007 }

    public class SelectedIndexChangingEventArgs : EventArgs
    {
        public SelectedIndexChangingEventArgs(int newIndex)
        {
            NewIndex = newIndex;
        }

        public int NewIndex { get; }
        public bool Cancel { get; set; }
    }

    public delegate void SelectedIndexChangingEventHandler(object sender, SelectedIndexChangingEventArgs e);

    public class C1DockingTab : TabControl, ISupportInitialize
    {
        // SelectedIndex was set to -1; the TabControl still shows its page.
        bool _none;
        // The change comes from the SelectedIndex setter, which raises the events itself.
        bool _by_code;
        // A click or key is selecting a page; Mono's TabControl may already give the new index.
        bool _selecting;
        // The page shown after the last change.
        int _last = -1;

        public event SelectedIndexChangingEventHandler SelectedIndexChanging;

        public BorderStyle BorderStyle { get; set; }
        public TabStyleEnum TabStyle { get; set; }
        public VisualStyle VisualStyle { get; set; }
        public VisualStyle VisualStyleBase { get; set; }
        public ButtonLookFlags TabLook { get; set; }
        public int TabsSpacing { get; set; }
        public bool TabsCanFocus { get; set; }

        public new int SelectedIndex
        {
            get { return _none ? -1 : _selecting ? _last : base.SelectedIndex; }
            set
            {
                if (value == SelectedIndex || value < -1 || value >= TabCount || !changing(value))
                {
                    return;
                }
                _none = value < 0;
                if (value >= 0 && base.SelectedIndex != value)
                {
                    _by_code = true;
                    try
                    {
                        base.SelectedIndex = value;
                    }
                    finally
                    {
                        _by_code = false;
                    }
                }
                _last = base.SelectedIndex;
                base.OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        bool changing(int newIndex)
        {
            var e = new SelectedIndexChangingEventArgs(newIndex);
            SelectedIndexChanging?.Invoke(this, e);
            return !e.Cancel;
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            if (!_by_code && !e.Cancel && e.Action == TabControlAction.Selecting)
            {
                _selecting = true;
                try
                {
                    e.Cancel = !changing(e.TabPageIndex);
                }
                finally
                {
                    _selecting = false;
                }
            }
            base.OnSelecting(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (_by_code)
            {
                return;
            }
            _none = false;
            _last = base.SelectedIndex;
            base.OnSelectedIndexChanged(e);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class C1DockingTabPage : TabPage
    {
        public Color TabBackColor { get; set; }
        public Color TabBackColorSelected { get; set; }
        public string CaptionText { get; set; }
    }
}
