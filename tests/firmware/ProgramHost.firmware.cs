using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ControlLibs;
using DORVORIA.ui_forms.firmware_upgrade;
using models.app_config;
using modules.http_business;

namespace tests.status
{
    // The firmware upgrade page: its buttons pressed as a click does, and the login dialog answered
    // as a user does (the file dialog and message boxes as the calibration part answers them).
    public partial class ProgramHost
    {
        private firmwareUpgradeForm fw_form()
        {
            return _form.Controls.ToList(true).OfType<firmwareUpgradeForm>().First();
        }

        private T fw_field<T>(string name)
        {
            return (T)typeof(firmwareUpgradeForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fw_form());
        }

        // a private field of the object's class or of a base class
        private static T private_field<T>(object o, string name)
        {
            var t = o.GetType();
            while (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
                t = t.BaseType;
            return (T)t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        // points the program at a firmware server: the S3Server setting, and the page's HTTP
        // business if the page has loaded and built it from that setting already; returns the old setting
        public string fw_set_server(string url)
        {
            return ui(() =>
            {
                var config = AppConfiguration.getInstance();
                var old = config.s3ServerDomain;
                config.s3ServerDomain = url;
                var field = typeof(firmwareUpgradeForm).GetField("_http_process", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field.GetValue(fw_form()) != null)
                    field.SetValue(fw_form(), new firmwareUpgradeHttpBusiness(config.s3ServerDomain));
                return old;
            });
        }

        // the value texts of a ListEx of the page, cell by cell
        public string[] fw_table(string name)
        {
            return ui(() => cells(fw_field<ListEx>(name)).SelectMany(r => r).Select(c => c.Value ?? "").ToArray());
        }

        public string fw_grid_text(int row, int col)
        {
            return ui(() =>
            {
                var grid = fw_field<SourceGrid.Grid>("grid1");
                return row < grid.RowsCount && grid[row, col] != null ? Convert.ToString(grid[row, col].Value) : null;
            });
        }

        public string fw_status()
        {
            return ui(() => fw_field<Label>("lblBurnStatus").Text);
        }

        // clicks a button of the page once it is enabled, as a user does; a dialog it opens keeps
        // running while the test answers it
        public void fw_click(string button)
        {
            ProgramFixture.poll(() => ui(() => fw_field<Button>(button).Enabled), enabled => enabled);
            ui(() => _form.BeginInvoke((Action)(() => fw_field<Button>(button).PerformClick())));
        }

        // "NETWORK_BURN": the login dialog gets the user name and password and OK
        public void fw_enter_login(string user, string password)
        {
            var dialog = wait_form("FirmwareUpgradeLoginForm");
            ui(() =>
            {
                private_field<TextBox>(dialog, "txtUserName").Text = user;
                private_field<TextBox>(dialog, "txtUserPwd").Text = password;
                private_field<Button>(dialog, "btnOk").PerformClick();
                return 0;
            });
        }
    }
}
