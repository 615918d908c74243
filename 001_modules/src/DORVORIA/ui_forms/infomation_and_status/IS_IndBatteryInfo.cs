/*
 * Shows the cell voltage tables and then the cell temperature tables of every slave unit in an
 * embedded form, through an indSlaveViewManager bound to flowLayoutPanel1 (one table per slave,
 * one row per port, with balancing and fault marks). Load builds the manager; if it cannot set up
 * the slave measurement lists, a message box appears and the main window closes, as on the BMS
 * page. While the form is visible, the manager's task and a 500 ms timer run, and each tick pulls
 * fresh readings into the tables. rebuildUi replaces the manager after a model change and restores
 * the earlier timer state.
 */
using infomation_and_status.modules.ind_battery.uiprocess;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DORVORIA.ui_forms.infomation_and_status
{
    public class IS_IndBatteryInfo : embed_form.EmbededForm
    {
        private indSlaveViewManager _ind_view_mgr;
        private readonly Frmmain _frm_main;

        private IContainer components;
        private TableLayoutPanel tablayoutpanel_bottom;
        private FlowLayoutPanel flowLayoutPanel1;

        public IS_IndBatteryInfo()
        {
            InitializeComponent();
            _frm_main = Frmmain.GetInstance();
        }

        private void IS_IndBatteryInfo_Load(object sender, EventArgs e)
        {
            if (!init_ind_view_mgr())
            {
                _frm_main.Close();
                return;
            }
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
            // setup sizes only the tables after the first, so one layout pass sizes them all.
            _ind_view_mgr.volViewSizeChanged();
        }

        /// <summary>
        /// Each call creates a new manager, so callers dispose the old one first.
        /// </summary>
        private bool init_ind_view_mgr()
        {
            _ind_view_mgr = new indSlaveViewManager(flowLayoutPanel1);

            if (!_ind_view_mgr.setup())
            {
                string
                    caption = Common.ResourceCulture.GetString("PRODULT_NAME");
                MessageBox.Show("获取从机列表失败，点击确定退出。", caption);
                return false;
            }
            timer1.Tick -= timer1_Tick;
            timer1.Tick += timer1_Tick;

            return true;
        }

        public override bool rebuildUi(object parameter)
        {
            // Before Load, there is no manager yet, and Load will build one.
            if (!isLoaded)
                return true;
            var enabled = timer1.Enabled;
            flowLayoutPanel1.SizeChanged -= flow_layout_pnl_size_changed;
            enableTimer(false, 0);
            // Dispose also removes the manager's command list.
            _ind_view_mgr.Dispose();
            if (!init_ind_view_mgr())
            {
                _frm_main.Close();
                return false;
            }
            _ind_view_mgr.startTask(enabled);
            if (enabled) enableTimer(true, 500);
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
            _ind_view_mgr.volViewSizeChanged();
            return true;
        }

        public override void userClose()
        {
            enableTimer(false, 500);
            if (_ind_view_mgr != null)
            {
                _ind_view_mgr.startTask(false);
            }
            base.userClose();
        }

        private void flow_layout_pnl_size_changed(object sender, EventArgs e)
        {
            _ind_view_mgr.volViewSizeChanged();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            _ind_view_mgr.updateData();
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (_ind_view_mgr == null)
                return;
            _ind_view_mgr.startTask(Visible);
            enableTimer(Visible, 500);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && _ind_view_mgr != null)
            {
                _ind_view_mgr.Dispose();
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
            // IS_IndBatteryInfo
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(734, 613);
            Controls.Add(tablayoutpanel_bottom);
            Name = "IS_IndBatteryInfo";
            Text = "Embed_IS_IndBatteryInfo";
            Load += IS_IndBatteryInfo_Load;
            VisibleChanged += form_VisibleChanged;
            tablayoutpanel_bottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
