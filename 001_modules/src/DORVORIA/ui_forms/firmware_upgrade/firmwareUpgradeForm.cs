/*
 * Flashes an S19 firmware file into the connected device, using either a file picked from disk or
 * one downloaded from the server after signing in. firmwareUpgradeUi shows the local device
 * details, keeps refreshing the device list and runs the flash thread. firmwareUpgradeHttpBusiness
 * runs the login, download and report requests in the background and returns each result through a
 * RunWorkerCompleted handler. _http_login_flag chooses between the two sources. Burn clicks lock
 * the buttons and the main window's tabs, and they stay locked until a failure handler or
 * burn_end_process releases them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlLibs;

using firmware_upgrade.ui_process;
using firmware_upgrade.fwlist_grid_ui;
using modules.http_business;
using modules.http_data_def;
using SourceGrid;
using DomenicDenicola.Extensions;

using models.app_config;
using models.color_config;
using support.enumextension;

using s19_process.data_def;
using s19_process.burn_state_pattern;

namespace DORVORIA.ui_forms.firmware_upgrade
{
    /// <summary>
    /// Screen embedded in the main window; userClose is overridden so that background work stops
    /// before the base close runs.
    /// </summary>
    public class firmwareUpgradeForm : embed_form.EmbededForm
    {
        public enum burnSourceEnum
        {
            local,
            server
        };

        /// <summary>
        /// Main window singleton; its enableRootTabChange is set to false for the whole flash so
        /// the user can't leave this screen, and startTask(false/true) brackets each flash.
        /// </summary>
        private Frmmain _frm_main;
        /// <summary>
        /// Owns the device info table, the device list refresh and the flash thread;
        /// isBurnThreadAlive tells whether a flash is running.
        /// </summary>
        private firmwareUpgradeUi _upgrade_ui;
        private AppConfiguration _app_config;
        private firmwareUpgradeHttpBusiness _http_process;
        private firmwareUpgradeFwListGridUi _fwid_list_grid;
        /// <summary>
        /// True only after a successful login. It routes btnBurn_Click to a download and makes a
        /// successful flash post its id. It also keeps btnBurn enabled after a flash.
        /// </summary>
        private bool _http_login_flag;
        /// <summary>
        /// Empty when no local file is chosen; the cancel branch of btnLogin_Click compares it with
        /// string.Empty to decide whether btnBurn can stay enabled.
        /// </summary>
        private string _local_file_path;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpBottom;
        private System.Windows.Forms.TableLayoutPanel tlpBurnModeSelect;
        private System.Windows.Forms.Label lblBurnStatus;
        private C1.Win.C1Input.C1Button btnBurn;
        private ControlLibs.TextProgressBar pbBurn;
        private C1.Win.C1Input.C1Button btnLogin;
        private System.Windows.Forms.TableLayoutPanel tlpBurn;
        private C1.Win.C1Input.C1Button btnLocal;
        private C1.Win.C1Command.C1DockingTab emptyTabCtrl;
        private C1.Win.C1Command.C1DockingTabPage emptyTabPage;
        private System.Windows.Forms.Panel pnlWorkArea;
        private SourceGrid.Grid grid1;
        private ControlLibs.ListEx _table_project_info;
        private ControlLibs.ListEx _table_local_bcu_info;

        public firmwareUpgradeForm()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Runs once: it fetches the singletons, builds the helpers around the designer controls
        /// and fills the project table with its reset values.
        /// </summary>
        private void form_Load(object sender, EventArgs e)
        {
            SetResourceCulture();

            _frm_main = Frmmain.GetInstance();
            _app_config = AppConfiguration.getInstance();

            init_empty_c1_tab_color();
            // Copying the tab page colour makes the work panel blend into the tab.
            pnlWorkArea.BackColor = emptyTabPage.BackColor;

            _upgrade_ui = new firmwareUpgradeUi(_table_local_bcu_info);
            _http_process = new firmwareUpgradeHttpBusiness(_app_config.s3ServerDomain);
            _fwid_list_grid = new firmwareUpgradeFwListGridUi(grid1);


            List<KeyValuePairProperty> proj_list = Http_Response_Project.GetProjectInfo_ResetList();
            // Items are laid out three per row, so rows rounds up, e.g. 7 items give 7 / 3 = 2.33,
            // ceiling 3 rows, with the last row partly empty.
            int rows = Convert.ToInt32(Math.Ceiling(proj_list.Count / (3.0f)));

            _table_project_info.setTableMatrix(rows, 3);
            _table_project_info.setItemRange(proj_list);

            init_table_color();
        }

        /// <summary>
        /// Replaces the designer's button captions with strings from the resource culture.
        /// </summary>
        private void SetResourceCulture()
        {
            //本地烧录
            btnLocal.Text = Common.ResourceCulture.GetString("LOCAL_BURN");
            //网络烧录
            btnLogin.Text = Common.ResourceCulture.GetString("NETWORK_BURN");
            //开始烧写
            btnBurn.Text = Common.ResourceCulture.GetString("BEGIN_BURN");
        }

        /// <summary>
        /// Places the tables once the form is first shown, without waiting for a size change.
        /// </summary>
        private void firmwareUpgradeForm_Shown(object sender, EventArgs e)
        {
            pnlWorkArea_SizeChanged(pnlWorkArea, null);
        }

        /// <summary>
        /// Each time the screen reappears, the session starts over: the login and the local file
        /// are forgotten, only the source buttons are enabled, and the project table and grid are
        /// emptied.
        /// </summary>
        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                _http_login_flag = false;
                _local_file_path = string.Empty;

                btnLogin.Enabled = btnLocal.Enabled = true;
                btnBurn.Enabled = false;

                _table_project_info.Visible = false;
                _table_project_info.clearValues();
                _fwid_list_grid.clearGrid();
                
                // Refreshing restarts only when no flash thread is alive; a running flash has
                // stopped it, and the end-of-flash code restarts it.
                if (!_upgrade_ui.isBurnThreadAlive)
                {
                    _upgrade_ui.startUpdateDevList();
                }
            }
            else
            {
                _upgrade_ui.stopUpdateDevList();
            }
        }

        /// <summary>
        /// Stops the device list refresh and cancels every pending HTTP task before the base close.
        /// </summary>
        public override void userClose()
        {
            if (_upgrade_ui != null)
            {
                _upgrade_ui.stopUpdateDevList();
            }
            //退出时，取消所有的HTTP请求任务
            if (_http_process != null)
            {
                _http_process.stopAllTasks();
            }

            base.userClose();
        }

        /// <summary>
        /// 选择本地S19文件
        /// </summary>
        private void btnSelLocalFile_Click(object sender, EventArgs e)
        {
            // All three buttons are locked while the dialog is open. Login and local come back
            // afterwards whatever the result, but btnBurn returns only on OK.
            btnLogin.Enabled = btnLocal.Enabled = btnBurn.Enabled = false;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "S19文件|*.s19";

            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                _local_file_path = dlg.FileName;
                _fwid_list_grid.buildLocalFilePathList(_local_file_path);

                btnBurn.Enabled = true;

                // Choosing a file switches to local mode. The login flag is cleared so
                // btnBurn_Click uses this path. The project table is hidden and the layout redone
                // so the grid moves up.
                _http_login_flag = false;
                _table_project_info.Visible = false;
                pnlWorkArea_SizeChanged(pnlWorkArea, EventArgs.Empty);
            }

            btnLogin.Enabled = btnLocal.Enabled = true;
        }

        /// <summary>
        /// 开始烧写
        /// </summary>
        private void btnBurn_Click(object sender, EventArgs e)
        {
            // Locks the source buttons, the main tabs and btnBurn for the duration. They are
            // released in the download handler's failure branches, on a translate failure, or in
            // burn_end_process.
            btnLogin.Enabled = btnLocal.Enabled = false;
            _frm_main.enableRootTabChange = false;
            btnBurn.Enabled = false;

            // Server mode sends the firmware id selected in the grid and the device hwid to the
            // download. The flash starts only in the completion handler.
            if (_http_login_flag)
            {
                string fwid_string = string.Empty;
                firmwareUpgradeUi.devInfoData dev_info = _upgrade_ui.getLocalBcuInfo();
                _fwid_list_grid.getFwidSelectedFwidString(ref fwid_string);
                _http_process.startDownloadFirmware(new RunWorkerCompletedEventHandler(http_dl_firmware_finish_event_handler),
                    fwid_string, dev_info._hwid);
            }
            else
            {
                onStartBurnS19(_local_file_path, false);
            }
        }

        /// <summary>
        /// On completion a negative code means the server refused, and its message is shown and
        /// controls unlocked. Otherwise response.response holds the downloaded file path that is
        /// flashed.
        /// </summary>
        private void http_dl_firmware_finish_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Cancelled == false) && (e.Error == null))
            {
                baseResponseType response = e.Result as baseResponseType;
                if (response.code < 0)
                {
                    string caption = Common.ResourceCulture.GetString("PRODULT_NAME");
                    MessageBox.Show(response.response, caption);

                    btnLogin.Enabled = btnLocal.Enabled = true;
                    _frm_main.enableRootTabChange = true;
                    btnBurn.Enabled = true;
                }
                else
                {
                    onStartBurnS19(response.response, true);
                }
            }
            else
            {
                btnLocal.Enabled = btnLogin.Enabled = true;
                _frm_main.enableRootTabChange = true;

                btnBurn.Enabled = true;
            }
        }

        /// <summary>
        /// Resets the progress display and builds the thread parameters with the two status
        /// callbacks. It then stops the device list refresh before handing the file to the flash
        /// thread.
        /// </summary>
        private void onStartBurnS19(string s19FileName, bool netFile)
        {

            //显示进度
            pbBurn.Visible = lblBurnStatus.Visible = true;
            pbBurn.Value = pbBurn.Minimum;
            lblBurnStatus.Text = string.Empty;

            //开始烧写
            firmwareUpgradeUi.S19ThreadParamIn ts = new firmwareUpgradeUi.S19ThreadParamIn();
            ts.flash_prog_file_path = s19FileName;
            ts.translate_notify_handler = onTranslateStatusEvent;
            ts.burn_notify_handler = onBurnStatusEvent;

            _frm_main.startTask(false, null);   //使用应用程序处理的任务
            _upgrade_ui.stopUpdateDevList();

            _upgrade_ui.startBurnS19(ts);
        }

        /// <summary>
        /// Translate status arrives off the UI thread, hence Invoke. Only a failed result acts
        /// here: it shows the error and re-enables btnBurn, refresh, the task and the tabs.
        /// </summary>
        private void onTranslateStatusEvent(object sender, EventArgs e)
        {
            firmwareUpgradeUi.S19TranslateEventArgs args = e as firmwareUpgradeUi.S19TranslateEventArgs;
            this.Invoke((MethodInvoker)delegate
            {
                if (args.result == false)
                {
                    lblBurnStatus.Text = args.err_msg;

                    btnBurn.Enabled = true;
                    btnLogin.Enabled = btnLocal.Enabled = true;
                    _upgrade_ui.startUpdateDevList();
                    _frm_main.startTask(true, null);   //使用应用程序处理的任务
                    _frm_main.enableRootTabChange = true;
                }
            });
        }

        private void onBurnStatusEvent(object sender, EventArgs e)
        {
            s19BurnStatePattern.burnS19EventArgs args = e as s19BurnStatePattern.burnS19EventArgs;
            // Invoke marshals onto the UI thread and blocks the flash thread until the handler has
            // run.
            this.Invoke((MethodInvoker)delegate
            {
                process_burn_event(args);
            });
        }

        private void process_burn_event(s19BurnStatePattern.burnS19EventArgs args)
        {
            // Maps a 0..1 fraction onto the bar range, e.g. min 0, max 100, percent 0.375 gives
            // 37.5, cast to 37; the clamps keep out-of-range fractions inside the bar.
            float newVal = (pbBurn.Maximum - pbBurn.Minimum) * args.percent + pbBurn.Minimum;
            if (newVal < pbBurn.Minimum)
            {
                newVal = pbBurn.Minimum;
            }
            if (newVal > pbBurn.Maximum)
            {
                newVal = pbBurn.Maximum;
            }

            pbBurn.Value = (int)newVal;
            // The status text is looked up in the resources by the enum value's Description.
            lblBurnStatus.Text = Common.ResourceCulture.GetString(args.burnStatus.Description());

            //烧写成功和烧写失败一样的处理方式，只是最终INFO提示不同，烧写失败立即提示，烧写成功、则需要POST烧写ID
            if ((args.burnStatus == s19BurnStatus.burnFinish) || (args.burnStatus == s19BurnStatus.burnFail))
            {
                pbBurn.Value = pbBurn.Maximum;
                if (args.burnStatus == s19BurnStatus.burnFail)
                {
                    burn_end_process(args);

                    // In local mode a failed flash clears the grid, while in server mode the
                    // firmware list stays for another try.
                    if (_http_login_flag == false)
                    {
                        _fwid_list_grid.clearGrid();
                    }
                }
                else
                {
                    //HTTP登录成功、通知服务器
                    if (_http_login_flag)
                    {
                        // A successful server flash is first reported with the event args and 1,
                        // and burn_end_process runs in the post handler.
                        _http_process.startPostBurnId(new RunWorkerCompletedEventHandler(post_burn_id_finish_event_handler), args, 1);
                    }
                    else
                    {//信息提示烧写成功
                        burn_end_process(args);
                        _fwid_list_grid.clearGrid();
                        //处理完毕，复位
                    }
                }
            }
        }

        /// <summary>
        /// Result is an object array with the flash event args at index 0 and the server response
        /// at index 1. On error or cancel, burn_end_process(null) shows the generic complete
        /// message.
        /// </summary>
        private void post_burn_id_finish_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Cancelled == false) && (e.Error == null))
            {
                object[] resObj = e.Result as object[];

                s19BurnStatePattern.burnS19EventArgs args = resObj[0] as s19BurnStatePattern.burnS19EventArgs;

                baseResponseType response = resObj[1] as baseResponseType;
                //信息提示烧写成功

                burn_end_process(args);
            }
            else
            {
                burn_end_process(null);
            }
        }

        /// <summary>
        /// Shared end of every flash. It shows the message and restores the refresh, task, tabs and
        /// progress display. btnBurn stays enabled only in server mode, because the local path is
        /// cleared, and btnLogin returns only when not logged in.
        /// </summary>
        private void burn_end_process(s19BurnStatePattern.burnS19EventArgs args)
        {
            if (args == null)
            {
                MessageBox.Show(Common.ResourceCulture.GetString("BURN_WRITE_COMPLETE"), Common.ResourceCulture.GetString("PRODULT_NAME"));
            }
            else
            {
                MessageBox.Show(Common.ResourceCulture.GetString(args.burnStatus.Description()), Common.ResourceCulture.GetString("PRODULT_NAME"));
            }

            _upgrade_ui.startUpdateDevList();
            _frm_main.startTask(true, null);   //使用应用程序处理的任务

            _frm_main.enableRootTabChange = true;
            pbBurn.Visible = lblBurnStatus.Visible = false;
            pbBurn.Text = string.Empty;

            btnBurn.Enabled = _http_login_flag;
            btnLocal.Enabled = true;
            if (_http_login_flag == false)
            {
                btnLogin.Enabled = true;
            }

            _local_file_path = string.Empty;
        }

        /// <summary>
        /// 登录Http服务器
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The buttons stay locked until the dialog closes. On OK the local path is dropped and
            // an async login sends the credentials with the device info.
            btnBurn.Enabled = btnLocal.Enabled = btnLogin.Enabled = false;
            FirmwareUpgradeLoginForm frm = new FirmwareUpgradeLoginForm();
            frm.StartPosition = FormStartPosition.CenterParent;
            if (DialogResult.OK == frm.ShowDialog(this))
            {
                _local_file_path = string.Empty;

                firmwareUpgradeUi.devInfoData dev_info = _upgrade_ui.getLocalBcuInfo();
                _http_process.startHttpLogin(new RunWorkerCompletedEventHandler(http_login_finish_event_handler), frm.UserName, frm.UserPwd, dev_info);
            }
            else
            {
                btnLocal.Enabled = btnLogin.Enabled = true;
                // After a cancel, btnBurn comes back only if a local file is still chosen.
                btnBurn.Enabled = (_local_file_path != string.Empty);
            }
        }

        /// <summary>
        /// A negative code shows the server message and leaves the session logged out. On success
        /// the project table is shown and the layout redone before it is filled, the firmware grid
        /// is built, and the flag is set.
        /// </summary>
        private void http_login_finish_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Cancelled == false) && (e.Error == null))
            {
                baseResponseType response = e.Result as baseResponseType;
                if (response.code < 0)
                {
                    string caption = Common.ResourceCulture.GetString("PRODULT_NAME");
                    MessageBox.Show(response.response, caption);

                    btnLocal.Enabled = btnLogin.Enabled = true;
                    _http_login_flag = false;
                }
                else
                {
                    _table_project_info.Visible = true;
                    Http_Response_Project project = _http_process.getProjectInfomation();
                    pnlWorkArea_SizeChanged(pnlWorkArea, EventArgs.Empty);

                    if (project != null)
                    {
                        List<KeyValuePairProperty> proj_list = project.getProjectInfoList();
                        _table_project_info.setItemRange(proj_list);
                    }

                    List<Http_Response_FwInfo> fwid_list = _http_process.getFwidList();
                    _fwid_list_grid.buildFwidList(fwid_list);

                    btnBurn.Enabled = btnLocal.Enabled = true;
                    _http_login_flag = true;
                }
            }
            else
            {
                btnLocal.Enabled = btnLogin.Enabled = true;
                _http_login_flag = false;
            }
        }

        /// <summary>
        /// 根据TableLayout变化，调整表格位置
        /// </summary>
        private void pnlWorkArea_SizeChanged(object sender, EventArgs e)
        {
            // Stacks the controls top-down at full panel width, each table at its fitted height
            // with 22 px gaps, and the grid takes the rest. For example, with a panel height of
            // 502, a device table of 50 and the project table hidden, the grid starts at 72 and is
            // 430 high.
            int width = pnlWorkArea.Width;
            int left = 0;

            _table_local_bcu_info.Location = new Point(left, 0);
            _table_local_bcu_info.Size = new Size(width, _table_local_bcu_info.getFittedTableHeight());

            int top = _table_local_bcu_info.Top + _table_local_bcu_info.Height + 22;
            if (_table_project_info.Visible)
            {
                _table_project_info.Location = new Point(left, top);
                _table_project_info.Size = new Size(width, _table_project_info.getFittedTableHeight());
                top = _table_project_info.Top + _table_project_info.Height + 22;
            }

            grid1.Location = new Point(left, top);
            grid1.Size = new Size(width, pnlWorkArea.Height - top);
        }

        /// <summary>
        /// Gives the single tab one fixed colour whether selected or not, a blank caption and no
        /// tab stop.
        /// </summary>
        private void init_empty_c1_tab_color()
        {
            emptyTabPage.TabBackColorSelected = Color.FromArgb(187, 206, 230);
            emptyTabPage.TabBackColor = Color.FromArgb(187, 206, 230);
            emptyTabPage.Text = " ";
            emptyTabPage.TabStop = false;
        }

        /// <summary>
        /// Without a colour config the designer colours stay.
        /// </summary>
        private void init_table_color()
        {
            AppColorConfig cc = AppColorConfig.getInstance();
            if (cc == null)
            {
                return;
            }

            _table_local_bcu_info.HighLightBackColor = cc.clrInfoTableHighLight;
            _table_local_bcu_info.FrameColor = cc.clrInfoTableFrame;

            _table_project_info.HighLightBackColor = cc.clrInfoTableHighLight;
            _table_project_info.FrameColor = cc.clrInfoTableFrame;
        }

        /// <summary>
        /// Disposes the designer's component container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a root table with 20 px side margins. Row 0 holds the source buttons,
        /// row 1 the tab with the work panel, and row 2 the status label, progress bar and burn
        /// button. It also wires the form and button events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.tlpBottom = new System.Windows.Forms.TableLayoutPanel();
            this.tlpBurnModeSelect = new System.Windows.Forms.TableLayoutPanel();
            this.btnLogin = new C1.Win.C1Input.C1Button();
            this.btnLocal = new C1.Win.C1Input.C1Button();
            this.tlpBurn = new System.Windows.Forms.TableLayoutPanel();
            this.btnBurn = new C1.Win.C1Input.C1Button();
            this.pbBurn = new ControlLibs.TextProgressBar(this.components);
            this.lblBurnStatus = new System.Windows.Forms.Label();
            this.emptyTabCtrl = new C1.Win.C1Command.C1DockingTab();
            this.emptyTabPage = new C1.Win.C1Command.C1DockingTabPage();
            this.pnlWorkArea = new System.Windows.Forms.Panel();
            this.grid1 = new SourceGrid.Grid();
            this._table_project_info = new ControlLibs.ListEx();
            this._table_local_bcu_info = new ControlLibs.ListEx();
            this.tlpBottom.SuspendLayout();
            this.tlpBurnModeSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLocal)).BeginInit();
            this.tlpBurn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnBurn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyTabCtrl)).BeginInit();
            this.emptyTabCtrl.SuspendLayout();
            this.emptyTabPage.SuspendLayout();
            this.pnlWorkArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpBottom
            // 
            this.tlpBottom.BackColor = global::System.Drawing.Color.Transparent;
            this.tlpBottom.ColumnCount = 3;
            this.tlpBottom.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBottom.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.Controls.Add(this.tlpBurnModeSelect, 1, 0);
            this.tlpBottom.Controls.Add(this.tlpBurn, 1, 2);
            this.tlpBottom.Controls.Add(this.emptyTabCtrl, 1, 1);
            this.tlpBottom.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tlpBottom.Location = new global::System.Drawing.Point(0, 0);
            this.tlpBottom.Margin = new global::System.Windows.Forms.Padding(1);
            this.tlpBottom.Name = "tlpBottom";
            this.tlpBottom.RowCount = 4;
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.Size = new global::System.Drawing.Size(800, 600);
            this.tlpBottom.TabIndex = 3;
            // 
            // tlpBurnModeSelect
            // 
            this.tlpBurnModeSelect.BackColor = global::System.Drawing.Color.Transparent;
            this.tlpBurnModeSelect.ColumnCount = 3;
            this.tlpBurnModeSelect.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBurnModeSelect.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpBurnModeSelect.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpBurnModeSelect.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBurnModeSelect.Controls.Add(this.btnLogin, 2, 0);
            this.tlpBurnModeSelect.Controls.Add(this.btnLocal, 1, 0);
            this.tlpBurnModeSelect.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tlpBurnModeSelect.Location = new global::System.Drawing.Point(20, 0);
            this.tlpBurnModeSelect.Margin = new global::System.Windows.Forms.Padding(0);
            this.tlpBurnModeSelect.Name = "tlpBurnModeSelect";
            this.tlpBurnModeSelect.RowCount = 1;
            this.tlpBurnModeSelect.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBurnModeSelect.Size = new global::System.Drawing.Size(760, 26);
            this.tlpBurnModeSelect.TabIndex = 2;
            // 
            // btnLogin
            // 
            this.btnLogin.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.btnLogin.Location = new global::System.Drawing.Point(661, 1);
            this.btnLogin.Margin = new global::System.Windows.Forms.Padding(1);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new global::System.Drawing.Size(98, 24);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.TabStop = false;
            this.btnLogin.Text = "网络烧录";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnLogin.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnLogin.Click += new global::System.EventHandler(this.btnLogin_Click);
            // 
            // btnLocal
            // 
            this.btnLocal.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.btnLocal.Location = new global::System.Drawing.Point(561, 1);
            this.btnLocal.Margin = new global::System.Windows.Forms.Padding(1);
            this.btnLocal.Name = "btnLocal";
            this.btnLocal.Size = new global::System.Drawing.Size(98, 24);
            this.btnLocal.TabIndex = 5;
            this.btnLocal.TabStop = false;
            this.btnLocal.Text = "本地烧录";
            this.btnLocal.UseVisualStyleBackColor = true;
            this.btnLocal.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnLocal.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnLocal.Click += new global::System.EventHandler(this.btnSelLocalFile_Click);
            // 
            // tlpBurn
            // 
            this.tlpBurn.ColumnCount = 3;
            this.tlpBurn.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpBurn.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBurn.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpBurn.Controls.Add(this.btnBurn, 2, 0);
            this.tlpBurn.Controls.Add(this.pbBurn, 1, 0);
            this.tlpBurn.Controls.Add(this.lblBurnStatus, 0, 0);
            this.tlpBurn.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tlpBurn.Location = new global::System.Drawing.Point(20, 554);
            this.tlpBurn.Margin = new global::System.Windows.Forms.Padding(0);
            this.tlpBurn.Name = "tlpBurn";
            this.tlpBurn.RowCount = 1;
            this.tlpBurn.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBurn.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpBurn.Size = new global::System.Drawing.Size(760, 26);
            this.tlpBurn.TabIndex = 7;
            // 
            // btnBurn
            // 
            this.btnBurn.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.btnBurn.Location = new global::System.Drawing.Point(681, 1);
            this.btnBurn.Margin = new global::System.Windows.Forms.Padding(1);
            this.btnBurn.Name = "btnBurn";
            this.btnBurn.Size = new global::System.Drawing.Size(78, 24);
            this.btnBurn.TabIndex = 3;
            this.btnBurn.TabStop = false;
            this.btnBurn.Text = "开始烧写";
            this.btnBurn.UseVisualStyleBackColor = true;
            this.btnBurn.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnBurn.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnBurn.Click += new global::System.EventHandler(this.btnBurn_Click);
            // 
            // pbBurn
            // 
            this.pbBurn.BackColor = global::System.Drawing.SystemColors.Control;
            this.pbBurn.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.pbBurn.ForeColor = global::System.Drawing.SystemColors.Desktop;
            this.pbBurn.Location = new global::System.Drawing.Point(81, 1);
            this.pbBurn.Margin = new global::System.Windows.Forms.Padding(1);
            this.pbBurn.Name = "pbBurn";
            this.pbBurn.Size = new global::System.Drawing.Size(598, 24);
            this.pbBurn.Step = 1;
            this.pbBurn.Style = global::System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbBurn.TabIndex = 1;
            this.pbBurn.Visible = false;
            // 
            // lblBurnStatus
            // 
            this.lblBurnStatus.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.lblBurnStatus.Location = new global::System.Drawing.Point(1, 1);
            this.lblBurnStatus.Margin = new global::System.Windows.Forms.Padding(1);
            this.lblBurnStatus.Name = "lblBurnStatus";
            this.lblBurnStatus.Size = new global::System.Drawing.Size(78, 24);
            this.lblBurnStatus.TabIndex = 2;
            this.lblBurnStatus.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBurnStatus.Visible = false;
            // 
            // emptyTabCtrl
            // 
            this.emptyTabCtrl.Controls.Add(this.emptyTabPage);
            this.emptyTabCtrl.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.emptyTabCtrl.Location = new global::System.Drawing.Point(20, 26);
            this.emptyTabCtrl.Margin = new global::System.Windows.Forms.Padding(0);
            this.emptyTabCtrl.Name = "emptyTabCtrl";
            this.emptyTabCtrl.Size = new global::System.Drawing.Size(760, 528);
            this.emptyTabCtrl.TabIndex = 8;
            this.emptyTabCtrl.TabsSpacing = 5;
            this.emptyTabCtrl.TabStyle = C1.Win.C1Command.TabStyleEnum.VisualStudio;
            this.emptyTabCtrl.VisualStyle = C1.Win.C1Command.VisualStyle.Office2007Blue;
            this.emptyTabCtrl.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2007Blue;
            // 
            // emptyTabPage
            // 
            this.emptyTabPage.Controls.Add(this.pnlWorkArea);
            this.emptyTabPage.Location = new global::System.Drawing.Point(1, 25);
            this.emptyTabPage.Name = "emptyTabPage";
            this.emptyTabPage.Size = new global::System.Drawing.Size(758, 502);
            this.emptyTabPage.TabIndex = 0;
            this.emptyTabPage.Text = "第1页";
            // 
            // pnlWorkArea
            // 
            this.pnlWorkArea.Controls.Add(this.grid1);
            this.pnlWorkArea.Controls.Add(this._table_project_info);
            this.pnlWorkArea.Controls.Add(this._table_local_bcu_info);
            this.pnlWorkArea.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.pnlWorkArea.Location = new global::System.Drawing.Point(0, 0);
            this.pnlWorkArea.Margin = new global::System.Windows.Forms.Padding(0);
            this.pnlWorkArea.Name = "pnlWorkArea";
            this.pnlWorkArea.Size = new global::System.Drawing.Size(758, 502);
            this.pnlWorkArea.TabIndex = 10;
            this.pnlWorkArea.SizeChanged += new global::System.EventHandler(this.pnlWorkArea_SizeChanged);
            // 
            // grid1
            // 
            this.grid1.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid1.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            this.grid1.EnableSort = false;
            this.grid1.Location = new global::System.Drawing.Point(27, 224);
            this.grid1.Margin = new global::System.Windows.Forms.Padding(0);
            this.grid1.Name = "grid1";
            this.grid1.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.grid1.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.grid1.Size = new global::System.Drawing.Size(471, 230);
            this.grid1.TabIndex = 9;
            this.grid1.TabStop = true;
            this.grid1.ToolTipText = "";
            // 
            // _table_project_info
            // 
            this._table_project_info.ColumnHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.ColumnHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_project_info.HeadAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_project_info.HeaderFont = new global::System.Drawing.Font("宋体", 9F, global::System.Drawing.FontStyle.Bold);
            this._table_project_info.HeaderHight = 0;
            this._table_project_info.HighLightBackColor = global::System.Drawing.SystemColors.Control;
            this._table_project_info.KeyAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.KeyAlignV = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.Location = new global::System.Drawing.Point(27, 96);
            this._table_project_info.Margin = new global::System.Windows.Forms.Padding(0, 4, 0, 4);
            this._table_project_info.MultiHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.MultiRowHeadFont = new global::System.Drawing.Font("宋体", 11F, global::System.Drawing.FontStyle.Bold);
            this._table_project_info.MultiRowHeadWidth = 0;
            this._table_project_info.Name = "_table_project_info";
            this._table_project_info.RowHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.RowHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_project_info.RowHeadHeadAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_project_info.RowHeadHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_project_info.RowHeadHeadText = null;
            this._table_project_info.RowHeadWidth = 0;
            this._table_project_info.Size = new global::System.Drawing.Size(471, 112);
            this._table_project_info.TabIndex = 8;
            this._table_project_info.ValueAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_project_info.ValueAlignV = global::System.Drawing.StringAlignment.Center;
            // 
            // _table_local_bcu_info
            // 
            this._table_local_bcu_info.ColumnHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_local_bcu_info.ColumnHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_local_bcu_info.HeadAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_local_bcu_info.HeaderFont = new global::System.Drawing.Font("宋体", 9F, global::System.Drawing.FontStyle.Bold);
            this._table_local_bcu_info.HeaderHight = 0;
            this._table_local_bcu_info.HighLightBackColor = global::System.Drawing.SystemColors.Control;
            this._table_local_bcu_info.KeyAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_local_bcu_info.KeyAlignV = global::System.Drawing.StringAlignment.Center;
            this._table_local_bcu_info.Location = new global::System.Drawing.Point(27, 27);
            this._table_local_bcu_info.Margin = new global::System.Windows.Forms.Padding(0);
            this._table_local_bcu_info.MultiHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_local_bcu_info.MultiRowHeadFont = new global::System.Drawing.Font("宋体", 11F, global::System.Drawing.FontStyle.Bold);
            this._table_local_bcu_info.MultiRowHeadWidth = 0;
            this._table_local_bcu_info.Name = "_table_local_bcu_info";
            this._table_local_bcu_info.RowHeadAlignH = global::System.Drawing.StringAlignment.Center;
            this._table_local_bcu_info.RowHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_local_bcu_info.RowHeadHeadAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_local_bcu_info.RowHeadHeadFont = new global::System.Drawing.Font("宋体", 9F);
            this._table_local_bcu_info.RowHeadHeadText = null;
            this._table_local_bcu_info.RowHeadWidth = 0;
            this._table_local_bcu_info.Size = new global::System.Drawing.Size(471, 50);
            this._table_local_bcu_info.TabIndex = 7;
            this._table_local_bcu_info.ValueAlignH = global::System.Drawing.StringAlignment.Near;
            this._table_local_bcu_info.ValueAlignV = global::System.Drawing.StringAlignment.Center;
            // 
            // firmwareUpgradeForm
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(800, 600);
            this.Controls.Add(this.tlpBottom);
            this.Name = "firmwareUpgradeForm";
            this.Load += new global::System.EventHandler(this.form_Load);
            this.Shown += new global::System.EventHandler(this.firmwareUpgradeForm_Shown);
            this.VisibleChanged += new global::System.EventHandler(this.form_VisibleChanged);
            this.tlpBottom.ResumeLayout(false);
            this.tlpBurnModeSelect.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnLogin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLocal)).EndInit();
            this.tlpBurn.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnBurn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyTabCtrl)).EndInit();
            this.emptyTabCtrl.ResumeLayout(false);
            this.emptyTabPage.ResumeLayout(false);
            this.pnlWorkArea.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
