/*
 * Shows slave-unit diagnostics in an embedded form through a bmsDiagsisUiManager bound to
 * flowLayoutPanel1. Load builds the manager; if it cannot fetch the slave list, a message box
 * appears and the main window closes. While the form is visible, the manager's task and a 500 ms
 * timer run, and each tick pulls fresh data into the UI. rebuildUi replaces the manager in place
 * and restores the earlier timer state.
 */
using infomation_and_status.modules.bms_diagsis.uiprocess;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DORVORIA.ui_forms.infomation_and_status
{
    public class IS_BMS : embed_form.EmbededForm
    {
        private bmsDiagsisUiManager _diagsis_ui_logic;
        private readonly Frmmain _frm_main;
        /// <summary>
        /// Records whether the timer should be running, so rebuildUi can put it back after
        /// replacing the manager.
        /// </summary>
        private bool _timer_started;

        private IContainer components;
        private TableLayoutPanel tablayoutpanel_bottom;
        private FlowLayoutPanel flowLayoutPanel1;

        public IS_BMS()
        {
            InitializeComponent();
            _frm_main = Frmmain.GetInstance();
        }

        private void IS_BMS_Load(object sender, EventArgs e)
        {
            if (!init_diagsys_ui_logic())
            {
                _frm_main.Close();
            }
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
        }

        /// <summary>
        /// Each call creates a new manager, so callers dispose the old one first.
        /// </summary>
        private bool init_diagsys_ui_logic()
        {
            _diagsis_ui_logic = new bmsDiagsisUiManager(flowLayoutPanel1);

            if (!_diagsis_ui_logic.setup())
            {
                string 
                    caption = Common.ResourceCulture.GetString("PRODULT_NAME");
                MessageBox.Show("获取从机列表失败，点击确定退出。", caption);
                return false;
            }
            // Unsubscribing first keeps repeated rebuilds from attaching the tick handler twice.
            timer1.Tick -= timer1_Tick;
            timer1.Tick += timer1_Tick;

            return true;
        }

        public override bool rebuildUi(object parameter)
        {
            // Before Load, there is no manager yet, and Load will build one.
            if (!isLoaded)
                return true;
            var enabled = _timer_started;
            // Detached so layout events do not reach the disposed manager during the swap.
            flowLayoutPanel1.SizeChanged -= flow_layout_pnl_size_changed;
            enableTimer(false, 0);
            _diagsis_ui_logic.Dispose();
            if (!init_diagsys_ui_logic())
            {
                _frm_main.Close();
                return false;
            }
            _diagsis_ui_logic.startTask(true);
            _timer_started = enabled;
            // On restart after a rebuild, the interval is 1000 ms instead of the 500 ms set on
            // visibility.
            if (enabled) enableTimer(true, 1000);
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
            // Forces one layout pass, since no size change may follow the rebuild.
            _diagsis_ui_logic.onParentSizeChanged();
            return true;
        }

        public override void userClose()
        {
            enableTimer(false, 1000);
            _timer_started = false;
            if (_diagsis_ui_logic != null)
            {
                _diagsis_ui_logic.startTask(false);
            }
            base.userClose();
        }

        private void form_closing(object sender, FormClosingEventArgs e)
        {

        }

        private void flow_layout_pnl_size_changed(object sender, EventArgs e)
        {
            _diagsis_ui_logic.onParentSizeChanged();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            _diagsis_ui_logic.updateUiData();
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            _diagsis_ui_logic.startTask(Visible);
            enableTimer(Visible, 500);
            _timer_started = Visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && _diagsis_ui_logic != null)
            {
                _diagsis_ui_logic.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tablayoutpanel_bottom = new TableLayoutPanel();
            flowLayoutPanel1 = new FlowLayoutPanel();
            tablayoutpanel_bottom.SuspendLayout();
            SuspendLayout();
            // 
            // tablayoutpanel_bottom
            // 
            tablayoutpanel_bottom.BackColor = Color.Transparent;
            tablayoutpanel_bottom.ColumnCount = 3;
            tablayoutpanel_bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tablayoutpanel_bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tablayoutpanel_bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tablayoutpanel_bottom.Controls.Add(flowLayoutPanel1, 1, 1);
            tablayoutpanel_bottom.Dock = DockStyle.Fill;
            tablayoutpanel_bottom.Location = new Point(0, 0);
            tablayoutpanel_bottom.Margin = new Padding(0);
            tablayoutpanel_bottom.Name = "tablayoutpanel_bottom";
            tablayoutpanel_bottom.RowCount = 3;
            tablayoutpanel_bottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tablayoutpanel_bottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tablayoutpanel_bottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tablayoutpanel_bottom.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tablayoutpanel_bottom.Size = new Size(734, 613);
            tablayoutpanel_bottom.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.AutoScroll = true;
            flowLayoutPanel1.Dock = DockStyle.Fill;
            flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel1.Location = new Point(20, 26);
            flowLayoutPanel1.Margin = new Padding(0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(694, 567);
            flowLayoutPanel1.TabIndex = 0;
            flowLayoutPanel1.WrapContents = false;
            // 
            // IS_BMS
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(734, 613);
            Controls.Add(tablayoutpanel_bottom);
            Name = "IS_BMS";
            Text = "Embed_SS_BMS";
            FormClosing += form_closing;
            Load += IS_BMS_Load;
            VisibleChanged += form_VisibleChanged;
            tablayoutpanel_bottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }

}
