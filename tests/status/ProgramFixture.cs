using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ControlLibs;
using DORVORIA;
using Xunit;

namespace tests.status
{
    // The main window as Program.Main runs it (Application.Run(Frmmain.GetInstance())), with the
    // device stand-in libudslib.so and the shipped data beside the tests. It runs in an AppDomain
    // whose base folder ends with a separator, as an exe's does (the profile managers append their
    // folder names to ApplicationBase).
    public class ProgramFixture : IDisposable
    {
        public ProgramHost Host { get; }

        public ProgramFixture()
        {
            Host = create<ProgramHost>();
            Host.start();
        }

        public void Dispose()
        {
            Host.close();
        }

        // an object of the tests in a new AppDomain whose base folder ends with a separator
        public static T create<T>()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            var domain = AppDomain.CreateDomain(typeof(T).Name, null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile });
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        // the English text of a resource key of the program
        public static string L(string key)
        {
            return new ResourceManager("DORVORIA.Resources.Resource", typeof(Frmmain).Assembly).GetString(key);
        }

        // polls until the value satisfies the condition (the pages refresh from timers)
        public static T poll<T>(Func<T> get, Func<T, bool> ok, int timeoutMs = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            T v;
            while (!ok(v = get()) && DateTime.Now < end)
                Thread.Sleep(200);
            return v;
        }
    }

    // Lives in the program's AppDomain; every call runs on the main window's UI thread. Each area
    // adds its own calls in a part of its own.
    public partial class ProgramHost : MarshalByRefObject
    {
        private Frmmain _form;
        private Thread _ui;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        // runs DORVORIA.exe's Main (the single-instance probe, the CAN adapter probe, then
        // Application.Run of the main window) on its own UI thread and waits until the window has
        // shown its first page
        public void start()
        {
            _ui = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(AppDomain.CurrentDomain.BaseDirectory + "DORVORIA.exe"));
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            var instance = typeof(Frmmain).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
            var end = DateTime.Now.AddSeconds(30);
            while ((_form = (Frmmain)instance.GetValue(null)) == null || !_form.IsHandleCreated || ui(() => field<int>("_current_selected_tab_page")) < 0)
            {
                Assert.True(DateTime.Now < end && _ui.IsAlive, "the main window did not open");
                Thread.Sleep(200);
            }
        }

        public void close()
        {
            ui(() => { _form.Close(); return 0; });
            _ui.Join(10000);
        }

        private T ui<T>(Func<T> f)
        {
            return (T)_form.Invoke(f);
        }

        private T field<T>(string name)
        {
            return (T)typeof(Frmmain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);
        }

        // selects a root tab and, for the real-time information group, its sub-tab
        public void select(int root, int sub = -1)
        {
            ui(() =>
            {
                field<C1.Win.C1Command.C1DockingTab>("c1TabCtrl").SelectedIndex = root;
                if (sub >= 0)
                    field<C1.Win.C1Command.C1DockingTab>("c1TabRtInfos").SelectedIndex = sub;
                return 0;
            });
        }

        public string grid_text(string gridName, int row, int col)
        {
            return ui(() =>
            {
                var grid = field<SourceGrid.Grid>(gridName);
                return row < grid.RowsCount && grid[row, col] != null ? Convert.ToString(grid[row, col].Value) : null;
            });
        }

        public string label_text(string labelName)
        {
            return ui(() => field<Label>(labelName).Text);
        }

        // presses the button of the real-time panel's first row, as a click or Space does
        public void press_clock_button()
        {
            ui(() =>
            {
                var grid = field<SourceGrid.Grid>("gridRTInfo");
                grid.Selection.Focus(new SourceGrid.Position(0, 1), true);
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(Keys.Space) });
                return 0;
            });
        }

        // sends a raw request to the device over the program's link
        public byte[] transmit(byte[] request)
        {
            return uds_comm.UDSComm.getInstance().Transmit(request, 600, false);
        }

        private IEnumerable<UDTable> tables(string title)
        {
            return _form.Controls.ToList(true).OfType<UDTable>().Where(t => t.Visible && (title == null || t.Text == title));
        }

        private static List<List<KeyValuePairProperty>> cells(UDTable t)
        {
            return (List<List<KeyValuePairProperty>>)typeof(UDTable).GetField("_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(t);
        }

        // key -> value of every cell of the key/value tables with this caption on the visible page
        public Dictionary<string, string> pairs(string title)
        {
            return ui(() => tables(title).SelectMany(t => cells(t).SelectMany(r => r)).Where(c => !string.IsNullOrEmpty(c.Key))
                .GroupBy(c => c.Key).ToDictionary(g => g.Key, g => g.First().Value));
        }

        // the value texts of each row of the n-th visible table (null: any caption), row head first
        public List<string[]> rows(string title, int n = 0)
        {
            return ui(() =>
            {
                var t = tables(title).ElementAtOrDefault(n);
                if (t == null)
                    return new List<string[]>();
                var heads = (List<string>)typeof(UDTable).GetField("_row_head_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(t);
                return cells(t).Select((r, i) => new[] { heads[i] }.Concat(r.Select(c => c.Value)).ToArray()).ToList();
            });
        }

        // the back colour of a cell of the n-th visible table (null: any caption)
        public int back_color(string title, int n, int row, int col)
        {
            return ui(() =>
            {
                var t = tables(title).ElementAt(n);
                var colors = (List<List<UDTable.ItemColor>>)typeof(UDTable).GetField("_item_color_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(t);
                return colors[row][col].clrback.ToArgb();
            });
        }

        public string card_text(string title)
        {
            return ui(() => _form.Controls.ToList(true).OfType<SingleInfoWithHead>().First(c => c.Visible && c.Text == title).InfoText);
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
