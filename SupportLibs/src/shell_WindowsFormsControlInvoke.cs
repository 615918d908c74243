/*
 * Runs an action on the thread that owns a control: through Control.Invoke when called from
 * another thread, directly otherwise. Lets callers pass a lambda where Control.Invoke wants a
 * Delegate.
 */
using System;
using System.Windows.Forms;

namespace DomenicDenicola.Extensions
{
    public static class WindowsFormsControlInvoke
    {
        public static void Invoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
