/*
 * ToList for a control collection: the controls in Controls order, and with recursive = true each
 * control is followed by all of its own child controls (depth first), so tables placed inside host
 * panels are found too.
 */
using System.Collections.Generic;

namespace System.Windows.Forms
{
    public static class ControlCollectionExtension
    {
        public static List<Control> ToList(this Control.ControlCollection controls, bool recursive = false)
        {
            var list = new List<Control>();
            foreach (Control ctrl in controls)
            {
                list.Add(ctrl);
                if (recursive)
                {
                    list.AddRange(ctrl.Controls.ToList(true));
                }
            }
            return list;
        }
    }
}
