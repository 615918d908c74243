/*
 * A whole start of the program as a process of its own (own temp folder, so its single-instance
 * pipe is its own). tests.exe is that process: its Main runs DORVORIA.exe's Main on a UI thread
 * and works the steps it is given as a user would, answering the program's dialogs in code, and
 * prints what it sees, a line each; then it waits for the program's Main to return and reports
 * what is still running, and ends.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DORVORIA;
using uds_comm;

namespace tests.shell
{
    public static class WholeStart
    {
        private static readonly string _base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        // runs tests.exe with the steps in the folder (the test folder or a copy of it), with a temp
        // folder of its own and the device data file given (null: the one beside the stand-in);
        // its output, and its exit code or null when it did not end in time
        public static Tuple<string, int?> run(string folder, string data, params string[] steps)
        {
            var tmp = Path.Combine(Path.GetTempPath(), "wholestart-" + Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("mono", "tests.exe " + string.Join(" ", steps))
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(tmp).FullName;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (data != null)
                info.EnvironmentVariables["UDSLIB_DATA"] = data;
            try
            {
                using (var p = Process.Start(info))
                {
                    var err = p.StandardError.ReadToEndAsync();
                    var output = p.StandardOutput.ReadToEndAsync();
                    var ended = p.WaitForExit(90000);
                    if (!ended)
                        p.Kill();
                    return Tuple.Create(output.Result + err.Result, ended ? p.ExitCode : (int?)null);
                }
            }
            finally
            {
                Directory.Delete(tmp, true);
            }
        }

        // a copy of the test folder (the program, its data and the device stand-in) to change files in
        public static string copy_program()
        {
            var dir = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Process.Start("cp", "-r " + _base + ". " + dir).WaitForExit();
            return dir + "/";
        }

        public static int Main(string[] args)
        {
            var ui = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(_base + "DORVORIA.exe"));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            foreach (var step in args)
                work(step.Split(new[] { ':' }, 2));
            ui.Join(30000);
            var form = main_form();
            if (form == null)
                Console.WriteLine("no window");
            else
            {
                var lists = (IDictionary)field(udsCmdListManager.getInstance(), "_cmd_lists");
                var reply = UDSComm.getInstance().Transmit(new byte[] { 0x3E, 0x00 }, 100, false);
                Console.WriteLine("ended: heart {0}, command task {1}, command lists {2}, link answers {3}, open forms {4}",
                    form.getHeartProcessor().isHeartThreadStarted, field(udsCmdListManager.getInstance(), "_running"), lists.Count, reply.Length, Application.OpenForms.Count);
            }
            return ui.IsAlive ? 1 : 0;
        }

        private static void work(string[] step)
        {
            switch (step[0])
            {
                case "choose":  // the adapter choice: the types it offers, the preselected one; picks one, OK
                case "cancel":
                    var choice = wait(() => Application.OpenForms.OfType<CanOpenForm>().FirstOrDefault());
                    choice.Invoke((Action)(() =>
                    {
                        var box = choice.Controls.OfType<ComboBox>().First();
                        Console.WriteLine("adapter choice: " + string.Join(",", box.Items.Cast<string>()) + "; selected " + box.SelectedItem);
                        if (step[0] == "choose")
                            box.SelectedItem = step[1];
                        (step[0] == "choose" ? choice.AcceptButton : choice.CancelButton).PerformClick();
                    }));
                    break;
                case "window":  // the main window has shown its first page
                    wait(() => main_form() != null && main_form().IsHandleCreated && (int)field(main_form(), "_current_selected_tab_page") >= 0 ? main_form() : null);
                    Console.WriteLine("window: " + main_form().Invoke((Func<string>)(() => main_form().Text)));
                    break;
                case "send":  // a request to the device over the program's link
                    var request = Enumerable.Range(0, step[1].Length / 2).Select(i => Convert.ToByte(step[1].Substring(2 * i, 2), 16)).ToArray();
                    UDSComm.getInstance().Transmit(request, 600, false);
                    break;
                case "tab":  // a root tab
                    main_form().Invoke((Action)(() => ((C1.Win.C1Command.C1DockingTab)field(main_form(), "c1TabCtrl")).SelectedIndex = int.Parse(step[1])));
                    break;
                case "slaves":  // once the slave model ids are these: the cell tables of the battery unit page
                    var cells = wait(() => (string)main_form().Invoke((Func<string>)(() =>
                        string.Join(",", models.slave_model.slaveModelListWithLrMap.getInstance().SlaveModelIDList) != step[1] ? null
                        : main_form().Controls.ToList(true).OfType<DORVORIA.ui_forms.infomation_and_status.IS_IndBatteryInfo>().Single().Controls.ToList(true).OfType<ControlLibs.UDTable>().Count().ToString())));
                    Console.WriteLine("slaves " + step[1] + ": cell tables " + cells);
                    break;
                case "box":  // a message box: its caption and text; OK
                    var msg = wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                    msg.Invoke((Action)(() =>
                    {
                        Console.WriteLine("box: " + msg.Text + ": " + field(msg, "msgbox_text"));
                        msg.Close();
                    }));
                    break;
                case "second":  // the program started again beside this one: its exit code and time, and whether this one's pipe server called its window to the front
                    var mutex = field(main_form(), "ovNamedPipeDuplexAppMutex");
                    var toFront = new ManualResetEvent(false);
                    mutex.GetType().GetField("_server_handler", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(mutex, (EventHandler)field(mutex, "_server_handler") + ((s, e) => toFront.Set()));
                    var watch = Stopwatch.StartNew();
                    using (var p = Process.Start(new ProcessStartInfo("mono", "DORVORIA.exe") { UseShellExecute = false }))
                    {
                        var ended = p.WaitForExit(20000);
                        if (!ended)
                            p.Kill();
                        Console.WriteLine("second start: exit {0} after {1} s, first window to the front {2}", ended ? p.ExitCode.ToString() : "none",
                            watch.Elapsed.TotalSeconds.ToString("0"), toFront.WaitOne(5000));
                    }
                    break;
                case "sleep":  // a pause of the user's, in ms
                    Thread.Sleep(int.Parse(step[1]));
                    break;
                case "close":
                    main_form().Invoke((Action)(() => main_form().Close()));
                    break;
            }
        }

        private static Frmmain main_form()
        {
            return (Frmmain)typeof(Frmmain).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        private static object field(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(o);
            }
            return null;
        }

        private static T wait<T>(Func<T> get) where T : class
        {
            var end = DateTime.Now.AddSeconds(30);
            T v;
            while ((v = get()) == null)
            {
                if (DateTime.Now > end)
                {
                    Console.WriteLine("timed out");
                    Environment.Exit(2);
                }
                Thread.Sleep(200);
            }
            return v;
        }
    }
}
