using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DORVORIA.ui_forms.force_control;
using DORVORIA.ui_forms.parameter_calibration;
using models.app_config;
using modules.parameter_calibration.typedef;
using Xunit;

namespace tests.status
{
    // The calls of the calibration and force-control tests: the Parameter calibration form with its
    // pages (one grid per page processor, in tab order), the force-control grid, and the modal
    // dialogs these jobs open.
    public partial class ProgramHost
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private const int CalibrationTab = 2, ForceControlTab = 3;

        private Parameter_Form_Base calibration_form()
        {
            return _form.Controls.ToList(true).OfType<Parameter_Form_Base>().First();
        }

        private Control calibration_control(string name)
        {
            return (Control)typeof(Parameter_Form_Base).GetField(name, Private).GetValue(calibration_form());
        }

        private SourceGrid.Grid page_grid(int page)
        {
            return ParameterCalibration_Json_Manager.getInstance().processorList[page].hostGrid;
        }

        private static void key(Control c, Keys k)
        {
            typeof(Control).GetMethod("OnKeyDown", Private).Invoke(c, new object[] { new KeyEventArgs(k) });
        }

        // presses the grid button at the cell, as a click or Space does
        private static void press_grid_button(SourceGrid.Grid grid, int row, int col)
        {
            grid.Selection.Focus(new SourceGrid.Position(row, col), true);
            key(grid, Keys.Space);
        }

        // opens the calibration tab with EnableSoftCalibrationMode on (its first showing loads the
        // form and shows the enter/leave button), then puts the switch back
        public void open_calibration()
        {
            ui(() =>
            {
                var config = AppConfiguration.getInstance();
                bool old = config.enableSoftCalibrationMode;
                config.enableSoftCalibrationMode = true;
                field<C1.Win.C1Command.C1DockingTab>("c1TabCtrl").SelectedIndex = CalibrationTab;
                config.enableSoftCalibrationMode = old;
                return 0;
            });
        }

        public int root_tab()
        {
            return ui(() => field<C1.Win.C1Command.C1DockingTab>("c1TabCtrl").SelectedIndex);
        }

        public uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum run_mode()
        {
            return ui(() => _form.getHeartProcessor().hostRunMode);
        }

        public bool shown(string control)
        {
            return ui(() => calibration_control(control).Visible);
        }

        public string text(string control)
        {
            return ui(() => calibration_control(control).Text);
        }

        // presses a button of the calibration form and waits for its handler
        public void press(string button)
        {
            ui(() => typeof(Control).GetMethod("OnClick", Private).Invoke(calibration_control(button), new object[] { EventArgs.Empty }));
        }

        // presses a button of the calibration form without waiting: its handler opens a modal dialog
        public void press_later(string button)
        {
            _form.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnClick", Private).Invoke(calibration_control(button), new object[] { EventArgs.Empty })));
        }

        public string cell(int page, int row, int col)
        {
            return ui(() => Convert.ToString(page_grid(page)[row, col].Value));
        }

        public int cell_color(int page, int row, int col)
        {
            return ui(() => page_grid(page)[row, col].View.BackColor.ToArgb());
        }

        public int diff_color()
        {
            return ui(() => models.color_config.AppColorConfig.getInstance().clrDiff.ToArgb());
        }

        // edits a cell of a page as the user does: F2, the focus enters, the text typed, then it leaves
        public void edit(int page, int row, int col, string value)
        {
            ui(() =>
            {
                calibration_control("c1DockingTab1").GetType().GetProperty("SelectedIndex").SetValue(calibration_control("c1DockingTab1"), page);
                var grid = page_grid(page);
                grid.Selection.Focus(new SourceGrid.Position(row, col), true);
                key(grid, Keys.F2);
                var box = ((SourceGrid.Cells.Editors.TextBox)grid[row, col].Editor).Control;
                typeof(Control).GetMethod("OnEnter", Private).Invoke(box, new object[] { EventArgs.Empty });
                box.Text = value;
                typeof(Control).GetMethod("OnLeave", Private).Invoke(box, new object[] { EventArgs.Empty });
                return 0;
            });
        }

        public void press_row_button(int page, int row)
        {
            ui(() =>
            {
                press_grid_button(page_grid(page), row, 3);
                return 0;
            });
        }

        // the reply of the current page's routine (ButtonDID) to its last start
        public bool routine_answered(ushort did)
        {
            return ui(() =>
            {
                var processor = ParameterCalibration_Json_Manager.getInstance().processorList[0];
                var list = (System.Collections.IDictionary)processor.GetType().GetField("_calibrate_did_cmd_list", Private).GetValue(processor);
                return ((uds_comm.UDSCommandBase)list[did]).isPositiveResponse;
            });
        }

        private Form wait_form(string typeName, int seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            Form f;
            while ((f = ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == typeName && x.Visible))) == null)
            {
                Assert.True(DateTime.Now < end, "no " + typeName + " opened");
                Thread.Sleep(200);
            }
            return f;
        }

        // waits for the message box, closes it and returns its text
        public string take_message(int seconds = 15)
        {
            var box = wait_form("MessageBoxForm", seconds);
            return ui(() =>
            {
                var text = (string)box.GetType().GetField("msgbox_text", Private).GetValue(box);
                box.Close();
                return text;
            });
        }

        // waits for the open or save file dialog and chooses the file
        public void choose_file(string path)
        {
            var dialog = wait_form("DialogForm");
            ui(() =>
            {
                var owner = dialog.GetType().GetField("owner", Private).GetValue(dialog);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(owner)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(owner)).PerformClick();
                return 0;
            });
        }

        private SourceGrid.Grid force_grid()
        {
            return (SourceGrid.Grid)typeof(frmForceControl).GetField("grid1", Private).GetValue(_form.Controls.ToList(true).OfType<frmForceControl>().First());
        }

        public void open_force_control()
        {
            select(ForceControlTab);
        }

        public string force_cell(int row, int col)
        {
            return ui(() => row < force_grid().RowsCount ? Convert.ToString(force_grid()[row, col].Value) : null);
        }

        // picks the row's command (its index in the list) and presses the row's button
        public void force(int row, int command)
        {
            ui(() =>
            {
                var grid = force_grid();
                var combo = ((SourceGrid.Cells.Editors.ComboBox)grid[row, 1].Editor).Control;
                combo.SelectedIndex = command;
                grid[row, 1].Value = combo.Value;
                press_grid_button(grid, row, 2);
                return 0;
            });
        }
    }
}
