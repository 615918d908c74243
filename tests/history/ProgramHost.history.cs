using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DORVORIA.ui_forms.data_upload;
using models.app_config;
using modules.data_upload.business;

namespace tests.status
{
    // The history data tab (DataUploadForm) of the running program: its page, buttons and grids, and
    // the dialogs it opens, answered as a user would.
    public partial class ProgramHost
    {
        private readonly List<string> _messages = new List<string>();
        private Timer _dialogs;
        private Action<historyDataExportSelection> _export_choice;
        private System.IO.StringWriter _trace;

        private DataUploadForm history_form()
        {
            return _form.Controls.ToList(true).OfType<DataUploadForm>().First();
        }

        private T history_field<T>(string name)
        {
            return (T)typeof(DataUploadForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(history_form());
        }

        // from now on every message box is closed with OK and its text kept, and the export dialog is
        // answered with the choice of history_export
        public void watch_dialogs()
        {
            ui(() =>
            {
                if (_dialogs != null)
                    return 0;
                _dialogs = new Timer { Interval = 100 };
                _dialogs.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (text != null && f.Visible)
                        {
                            lock (_messages)
                                _messages.Add((string)text.GetValue(f));
                            f.DialogResult = DialogResult.OK;
                        }
                        var export = f as historyDataExportSelection;
                        if (export != null && export.Visible && _export_choice != null)
                        {
                            _export_choice(export);
                            _export_choice = null;
                        }
                    }
                };
                _dialogs.Start();
                return 0;
            });
        }

        // stops the watcher, so that the other pages' tests answer their own dialogs
        public void stop_watching_dialogs()
        {
            ui(() =>
            {
                _dialogs?.Dispose();
                _dialogs = null;
                return 0;
            });
        }

        // the texts of the message boxes closed so far
        public string[] messages()
        {
            lock (_messages)
                return _messages.ToArray();
        }

        // the page label, whether Prev, Next and Export are enabled, and whether the page read has ended
        public string[] history_state()
        {
            return ui(() => new[] { history_field<Label>("lblPageId").Text, history_field<Control>("btnReadPrev").Enabled.ToString(),
                history_field<Control>("btnReadNext").Enabled.ToString(), history_field<Control>("btnExport").Enabled.ToString(),
                history_field<flashPageDataList>("_page_data_list").isReadingTaskStopped.ToString() });
        }

        // clicks one of btnReadPrev, btnReadNext
        public void history_click(string button)
        {
            ui(() => { history_field<Button>(button).PerformClick(); return 0; });
        }

        // the rows of the grid on the tab with this text, header first, one string a cell
        public List<string[]> history_grid(string tab)
        {
            return ui(() =>
            {
                var page = history_field<C1.Win.C1Command.C1DockingTab>("tabCsvData").TabPages.Cast<TabPage>().First(p => p.Text == tab);
                var grid = page.Controls.OfType<SourceGrid.Grid>().First();
                return Enumerable.Range(0, grid.RowsCount).Select(r => Enumerable.Range(0, grid.ColumnsCount)
                    .Select(c => grid[r, c] == null ? null : Convert.ToString(grid[r, c].Value)).ToArray()).ToList();
            });
        }

        // the date-times of the records of this type in the pages read, oldest first
        public string[] history_pages_read(string typeName)
        {
            return ui(() => history_field<flashPageDataList>("_page_data_list").dspPageList.SelectMany(p => p.recList).Reverse()
                .Where(r => r.GetType().Name == typeName).Select(r => r.recDateTime.ToString("yyyy-MM-dd HH:mm:ss")).ToArray());
        }

        // presses Export and answers its dialog: what (all, allReadedPages, timeSelection), the time
        // range and the .xlsx file
        public void history_export(string what, DateTime min, DateTime max, string file)
        {
            _export_choice = dlg =>
            {
                var type = typeof(historyDataExportSelection);
                var radio = what == "all" ? "rbAll" : what == "timeSelection" ? "rbTimeSelection" : "rbReadedPages";
                ((RadioButton)type.GetField(radio, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Checked = true;
                ((DateTimePicker)type.GetField("dtpMin", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Value = min;
                ((DateTimePicker)type.GetField("dtpMax", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Value = max;
                dlg.selectedSaveFilePath = file;
                ((Button)type.GetField("btnOk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).PerformClick();
            };
            history_click("btnExport");
        }

        // sets the history dump switches of the app configuration and loads the tab again, as a
        // start with them would; the trace from then on is kept
        public void set_history_dumps(bool on)
        {
            ui(() =>
            {
                AppConfiguration.getInstance().enableHistoryDataDump = on;
                AppConfiguration.getInstance().enableReadAllHistoryIdDump = on;
                typeof(DataUploadForm).GetMethod("form_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(history_form(), new object[] { null, EventArgs.Empty });
                if (on)
                    System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(_trace = new System.IO.StringWriter(), "history"));
                else
                    System.Diagnostics.Trace.Listeners.Remove("history");
                return 0;
            });
        }

        public string trace()
        {
            return _trace.ToString();
        }
    }
}
