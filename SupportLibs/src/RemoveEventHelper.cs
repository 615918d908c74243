/*
 * Clears every handler of one event on a WinForms control by reflection, using a static key field
 * on Control and the protected Events list of Component.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace SupportLibs
{
    /// <summary>
    /// 通过反射移除控件某个事件的全部处理函数；找不到事件键字段时(如 Mono)什么也不做
    /// </summary>
    public static class RemoveEventHelper
    {
        public static void RemoveEvent<T>(T ctrl, string eventKeyFieldName) where T : Control
        {
            var keyField = typeof(Control).GetField(eventKeyFieldName, BindingFlags.Static | BindingFlags.NonPublic);
            var eventsProp = typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
            if (keyField == null || eventsProp == null)
                return;
            object key = keyField.GetValue(null);
            var events = (EventHandlerList)eventsProp.GetValue(ctrl, null);
            // Removing the combined delegate stored under the key takes out all its handlers at
            // once.
            var handler = events[key];
            if (handler != null)
                events.RemoveHandler(key, handler);
        }
    }
}
