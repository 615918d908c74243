/*
 * Shows the battery system overview inside an embedded form and keeps it current while the form is
 * visible. The constructor creates a systemOverviewUiManager over flpWorkArea, and the load
 * handler sets it up and subscribes to real-time BCU data, host run-mode changes and DTU updates.
 * Those events arrive off the UI thread and are marshalled through Invoke before labels change.
 * Visibility drives the background task and the base-class timer, whose ticks call the manager's
 * update; userClose stops both. The calibration button sends the PC's current local time to the
 * controller through Frmmain.
 */
using DomenicDenicola.Extensions;
using infomation_and_status.modules.system_overview;
using modules.realtime_infomation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace DORVORIA.ui_forms.infomation_and_status
{
    public class IS_BatterySystemInfo : embed_form.EmbededForm
    {
        /// <summary>
        /// Maps each run mode to its display text; must hold an entry for RUN_MODE_DUMMY, which
        /// set_host_run_mode_text_tool uses as the fallback.
        /// </summary>
        private Dictionary<uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum, string> _host_run_mode_dicts;
        private readonly systemOverviewUiManager _overview_ui_mgr;
        private readonly Frmmain _frm_main;

        private IContainer components;
        private TableLayoutPanel tlpBottom;
        private TableLayoutPanel tlpTopInfo;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label txtBCUSysTime;
        private Label txtBcuRunTime;
        private Label txtBcuRunMode;
        private Label label4;
        private Label txtDTUIntensity;
        private C1.Win.C1Input.C1Button btnBcuSysTimeCalibration;
        private C1.Win.C1Command.C1DockingTab emptyTabCtrl;
        private C1.Win.C1Command.C1DockingTabPage emptyTabPage;
        private FlowLayoutPanel flpWorkArea;

        public IS_BatterySystemInfo()
        {
            InitializeComponent();
            _frm_main = Frmmain.GetInstance();
            _overview_ui_mgr = new systemOverviewUiManager(flpWorkArea);
            // Filled here so the field is never null; form_load_event fetches it again before
            // first use.
            _host_run_mode_dicts = _frm_main.getHeartProcessor().getHeartStateMapList();
        }

        private void form_load_event(object sender, EventArgs e)
        {
            // The final colour comes from emptyTabPage further down.
            flpWorkArea.BackColor = BackColor;
            _overview_ui_mgr.setup();
            // The header row is hidden, but the event handlers subscribed below still write to its
            // labels.
            hide_top_info();
            init_empty_c1_tab_color();
            flpWorkArea.BackColor = emptyTabPage.BackColor;
            _host_run_mode_dicts = _frm_main.getHeartProcessor().getHeartStateMapList();
            _frm_main.getRealTimeInfoUi().add_rt_bcu_dt_update_event_handler(realtime_info_event_handler);
            set_host_run_mode_text_tool(_frm_main.getHeartProcessor().hostRunMode);
            _frm_main.getHeartProcessor().addHostRunModeChangedEventHandler(host_run_mode_event_handler);
            _overview_ui_mgr.addDTUUpdateEventHandler(update_dtu_intensity_event_handler);
            flpWorkArea.SizeChanged += flpWorkArea_SizeChanged;
            timer1.Tick += timer1_Tick;
        }

        private void hide_top_info()
        {
            // x walks rows and y walks columns, so GetControlFromPosition takes (column, row).
            for (var x = 0; x < tlpTopInfo.RowCount; ++x)
            {
                for (var y = 0; y < tlpTopInfo.ColumnCount; ++y)
                {
                    var ctrl = tlpTopInfo.GetControlFromPosition(y, x);
                    if (ctrl != null)
                        ctrl.Visible = false;
                }
            }
            tlpTopInfo.Visible = false;
        }

        private void host_run_mode_event_handler(object sender, EventArgs e)
        {
            heart_state.hostRunModeChangedEventArgs args = e as heart_state.hostRunModeChangedEventArgs;
            // args is null if the event carries another EventArgs type, and the lambda would then
            // throw.
            txtBcuRunMode.Invoke(() => { set_host_run_mode_text_tool(args.hostRunMode); });
        }

        private void set_host_run_mode_text_tool(
            uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum mode)
        {
            // An undefined value, such as a raw number from the controller, shows the
            // RUN_MODE_DUMMY text. A defined mode missing from the map throws
            // KeyNotFoundException.
            txtBcuRunMode.Text = Enum.IsDefined(typeof(uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum), mode) ? _host_run_mode_dicts[mode] : _host_run_mode_dicts[uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.RUN_MODE_DUMMY];
        }

        private void update_dtu_intensity_event_handler(object sender, EventArgs e)
        {
            dtuStatusAndDiagsysUi.dtuStatusEventArgs args = e as dtuStatusAndDiagsysUi.dtuStatusEventArgs;
            txtDTUIntensity.Invoke(() => {
                txtDTUIntensity.Text = args._intensity_percent;
            });
        }

        private void realtime_info_event_handler(object sender, EventArgs e)
        {
            realTimeInfoMationEventArgs args = e as realTimeInfoMationEventArgs;
            try
            {
                // Any failure while marshalling or reading args is swallowed, so a missed update
                // leaves the previous time on screen.
                this.Invoke(() =>
                {
                    txtBCUSysTime.Text = args.bcu_time_data.sysTime.ValueString;
                    txtBcuRunTime.Text = args.bcu_time_data.runTime.DeltaValueString;
                });
            }
            catch (Exception) { }
        }

        void timer1_Tick(object sender, EventArgs e)
        {
            _overview_ui_mgr.update();
        }

        public override void userClose()
        {
            // Stops the refresh timer before the task so no tick reaches a stopped manager.
            enableTimer(false, 1000);
            if (_overview_ui_mgr != null)
            {
                _overview_ui_mgr.startTask(false);
            }
            base.userClose();
        }

        private void form_closing_event_handler(object sender, FormClosingEventArgs e)
        {
        }


        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                flpWorkArea.Focus();
            }
            // The resident panel is shown exactly when this form is hidden.
            _frm_main.showResidentPanel(!Visible);
            // The task and the 1000 ms timer run only while the form is visible.
            _overview_ui_mgr.startTask(Visible);
            enableTimer(Visible, 1000);
        }

        private void btnBcuSysTimeCalibration_Click(object sender, EventArgs e)
        {
            // Drops cached time-zone data so DateTime.Now reflects a zone change made while the
            // program is running.
            TimeZoneInfo.ClearCachedData();
            _frm_main.setRtcTime(DateTime.Now);
        }

        private void flpWorkArea_SizeChanged(object sender, EventArgs e)
        {
            _overview_ui_mgr.onParentSizeChanged();
        }

        private void init_empty_c1_tab_color()
        {
            // Giving the selected and unselected tab the same colour, with blank text, makes the
            // single tab look like a plain header strip.
            emptyTabPage.TabBackColorSelected = Color.FromArgb(187, 206, 230);
            emptyTabPage.TabBackColor = Color.FromArgb(187, 206, 230);
            emptyTabPage.Text = " ";
            emptyTabPage.TabStop = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tlpBottom = new TableLayoutPanel();
            tlpTopInfo = new TableLayoutPanel();
            label3 = new Label();
            txtBCUSysTime = new Label();
            label1 = new Label();
            label2 = new Label();
            txtBcuRunMode = new Label();
            label4 = new Label();
            txtDTUIntensity = new Label();
            btnBcuSysTimeCalibration = new C1.Win.C1Input.C1Button();
            txtBcuRunTime = new Label();
            emptyTabCtrl = new C1.Win.C1Command.C1DockingTab();
            emptyTabPage = new C1.Win.C1Command.C1DockingTabPage();
            flpWorkArea = new FlowLayoutPanel();
            tlpBottom.SuspendLayout();
            tlpTopInfo.SuspendLayout();
            ((ISupportInitialize)btnBcuSysTimeCalibration).BeginInit();
            ((ISupportInitialize)emptyTabCtrl).BeginInit();
            emptyTabCtrl.SuspendLayout();
            emptyTabPage.SuspendLayout();
            SuspendLayout();
            // 
            // tlpBottom
            // 
            tlpBottom.BackColor = Color.Transparent;
            tlpBottom.ColumnCount = 3;
            tlpBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tlpBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tlpBottom.Controls.Add(tlpTopInfo, 1, 0);
            tlpBottom.Controls.Add(emptyTabCtrl, 1, 1);
            tlpBottom.Dock = DockStyle.Fill;
            tlpBottom.Location = new Point(0, 0);
            tlpBottom.Margin = new Padding(1);
            tlpBottom.Name = "tlpBottom";
            tlpBottom.RowCount = 3;
            tlpBottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tlpBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpBottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpBottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpBottom.Size = new Size(896, 614);
            tlpBottom.TabIndex = 7;
            // 
            // tlpTopInfo
            // 
            tlpTopInfo.ColumnCount = 10;
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle());
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle());
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle());
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle());
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle());
            tlpTopInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tlpTopInfo.Controls.Add(label3, 5, 0);
            tlpTopInfo.Controls.Add(txtBCUSysTime, 1, 0);
            tlpTopInfo.Controls.Add(label1, 0, 0);
            tlpTopInfo.Controls.Add(label2, 3, 0);
            tlpTopInfo.Controls.Add(txtBcuRunMode, 6, 0);
            tlpTopInfo.Controls.Add(label4, 8, 0);
            tlpTopInfo.Controls.Add(txtDTUIntensity, 9, 0);
            tlpTopInfo.Controls.Add(btnBcuSysTimeCalibration, 2, 0);
            tlpTopInfo.Controls.Add(txtBcuRunTime, 4, 0);
            tlpTopInfo.Dock = DockStyle.Fill;
            tlpTopInfo.Location = new Point(20, 0);
            tlpTopInfo.Margin = new Padding(0);
            tlpTopInfo.Name = "tlpTopInfo";
            tlpTopInfo.RowCount = 1;
            tlpTopInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpTopInfo.Size = new Size(856, 26);
            tlpTopInfo.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Location = new Point(482, 1);
            label3.Margin = new Padding(1);
            label3.Name = "label3";
            label3.Size = new Size(65, 24);
            label3.TabIndex = 5;
            label3.Text = "当前模式：";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtBCUSysTime
            // 
            txtBCUSysTime.Dock = DockStyle.Fill;
            txtBCUSysTime.Location = new Point(68, 1);
            txtBCUSysTime.Margin = new Padding(1);
            txtBCUSysTime.Name = "txtBCUSysTime";
            txtBCUSysTime.Size = new Size(128, 24);
            txtBCUSysTime.TabIndex = 7;
            txtBCUSysTime.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(1, 1);
            label1.Margin = new Padding(1);
            label1.Name = "label1";
            label1.Size = new Size(65, 24);
            label1.TabIndex = 0;
            label1.Text = "系统时间：";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Location = new Point(275, 1);
            label2.Margin = new Padding(1);
            label2.Name = "label2";
            label2.Size = new Size(65, 24);
            label2.TabIndex = 3;
            label2.Text = "运行时长：";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtBcuRunMode
            // 
            txtBcuRunMode.Dock = DockStyle.Fill;
            txtBcuRunMode.Location = new Point(549, 1);
            txtBcuRunMode.Margin = new Padding(1);
            txtBcuRunMode.Name = "txtBcuRunMode";
            txtBcuRunMode.Size = new Size(98, 24);
            txtBcuRunMode.TabIndex = 9;
            txtBcuRunMode.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Location = new Point(712, 1);
            label4.Margin = new Padding(1);
            label4.Name = "label4";
            label4.Size = new Size(83, 24);
            label4.TabIndex = 10;
            label4.Text = "DTU信号强度：";
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtDTUIntensity
            // 
            txtDTUIntensity.Dock = DockStyle.Fill;
            txtDTUIntensity.Location = new Point(797, 1);
            txtDTUIntensity.Margin = new Padding(1);
            txtDTUIntensity.Name = "txtDTUIntensity";
            txtDTUIntensity.Size = new Size(58, 24);
            txtDTUIntensity.TabIndex = 11;
            txtDTUIntensity.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnBcuSysTimeCalibration
            // 
            btnBcuSysTimeCalibration.Dock = DockStyle.Fill;
            btnBcuSysTimeCalibration.Location = new Point(198, 1);
            btnBcuSysTimeCalibration.Margin = new Padding(1);
            btnBcuSysTimeCalibration.Name = "btnBcuSysTimeCalibration";
            btnBcuSysTimeCalibration.Size = new Size(75, 24);
            btnBcuSysTimeCalibration.TabIndex = 12;
            btnBcuSysTimeCalibration.TabStop = false;
            btnBcuSysTimeCalibration.Text = "校准";
            btnBcuSysTimeCalibration.UseVisualStyleBackColor = true;
            btnBcuSysTimeCalibration.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            btnBcuSysTimeCalibration.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            btnBcuSysTimeCalibration.Click += btnBcuSysTimeCalibration_Click;
            // 
            // txtBcuRunTime
            // 
            txtBcuRunTime.Dock = DockStyle.Fill;
            txtBcuRunTime.Location = new Point(342, 1);
            txtBcuRunTime.Margin = new Padding(1);
            txtBcuRunTime.Name = "txtBcuRunTime";
            txtBcuRunTime.Size = new Size(138, 24);
            txtBcuRunTime.TabIndex = 8;
            txtBcuRunTime.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // emptyTabCtrl
            // 
            emptyTabCtrl.Controls.Add(emptyTabPage);
            emptyTabCtrl.Dock = DockStyle.Fill;
            emptyTabCtrl.Location = new Point(20, 26);
            emptyTabCtrl.Margin = new Padding(0);
            emptyTabCtrl.Name = "emptyTabCtrl";
            emptyTabCtrl.Size = new Size(856, 568);
            emptyTabCtrl.TabIndex = 2;
            emptyTabCtrl.TabsSpacing = 5;
            emptyTabCtrl.TabStyle = C1.Win.C1Command.TabStyleEnum.Office2007;
            emptyTabCtrl.VisualStyle = C1.Win.C1Command.VisualStyle.Office2007Blue;
            emptyTabCtrl.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2007Blue;
            // 
            // emptyTabPage
            // 
            emptyTabPage.Controls.Add(flpWorkArea);
            emptyTabPage.Location = new Point(1, 25);
            emptyTabPage.Name = "emptyTabPage";
            emptyTabPage.Size = new Size(854, 542);
            emptyTabPage.TabIndex = 0;
            emptyTabPage.Text = "第1页";
            // 
            // flpWorkArea
            // 
            flpWorkArea.AutoScroll = true;
            flpWorkArea.Dock = DockStyle.Fill;
            flpWorkArea.FlowDirection = FlowDirection.TopDown;
            flpWorkArea.Location = new Point(0, 0);
            flpWorkArea.Margin = new Padding(0);
            flpWorkArea.Name = "flpWorkArea";
            flpWorkArea.Size = new Size(854, 542);
            flpWorkArea.TabIndex = 4;
            flpWorkArea.WrapContents = false;
            // 
            // IS_BatterySystemInfo
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(896, 614);
            Controls.Add(tlpBottom);
            Name = "IS_BatterySystemInfo";
            Text = "BatterySystemInfomation";
            FormClosing += form_closing_event_handler;
            Load += form_load_event;
            VisibleChanged += form_VisibleChanged;
            tlpBottom.ResumeLayout(false);
            tlpTopInfo.ResumeLayout(false);
            tlpTopInfo.PerformLayout();
            ((ISupportInitialize)btnBcuSysTimeCalibration).EndInit();
            ((ISupportInitialize)emptyTabCtrl).EndInit();
            emptyTabCtrl.ResumeLayout(false);
            emptyTabPage.ResumeLayout(false);
            ResumeLayout(false);
        }

    }
}
