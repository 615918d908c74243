/*
 * Shows the charging state in an embedded form, through a chargingUiManager bound to
 * flowLayoutPanel1: electronic lock, charge socket temperatures and voltages, charger state, and
 * the charge/discharge diagnosis. While the form is visible, the manager's task and a 500 ms timer
 * run, and each tick pulls fresh data into the tables. rebuildUi replaces the manager after a
 * model change and restores the earlier timer state.
 */
using BCFS.modules.infomation_and_status.charging_status.uiprocess;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DORVORIA.ui_forms.infomation_and_status
{
    public class IS_ChargingStatus : embed_form.EmbededForm
    {
        /// <summary>
        /// Null until Load; the visibility handler checks for null because it can run earlier, and
        /// rebuildUi swaps this for a new instance.
        /// </summary>
        private chargingUiManager _charging_ui_mgr;

        private IContainer components;
        private TableLayoutPanel tablayoutpanel_bottom;
        private FlowLayoutPanel flowLayoutPanel1;

        public IS_ChargingStatus()
        {
            InitializeComponent();
        }

        private void IS_ChargingStatus_Load(object sender, EventArgs e)
        {
            // The manager must exist before SizeChanged is subscribed, since that handler calls
            // into it; the explicit call then fits the tables to the panel's current size.
            init_charging_ui_mgr();
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
            _charging_ui_mgr.onParentSizeChanged();
        }

        /// <summary>
        /// Each call creates a new manager, so callers dispose the old one first.
        /// </summary>
        private void init_charging_ui_mgr()
        {
            _charging_ui_mgr = new chargingUiManager(flowLayoutPanel1);
            _charging_ui_mgr.setup();
            // Removing before adding keeps exactly one Tick handler after each rebuild; without
            // it, every rebuild would add one more update per tick.
            timer1.Tick -= timer1_Tick;
            timer1.Tick += timer1_Tick;
        }

        public override bool rebuildUi(object parameter)
        {
            // Before Load, there is no manager yet, and Load will build one.
            if (!isLoaded)
                return true;
            // Captured before stopping, so a visible page gets its task and 500 ms timer back
            // after the swap, while a hidden page stays idle.
            var enabled = timer1.Enabled;
            // Unsubscribed for the swap so a resize cannot reach the manager being disposed.
            flowLayoutPanel1.SizeChanged -= flow_layout_pnl_size_changed;
            enableTimer(false, 0);
            // chargingUiManager.Dispose leaves its command list registered, so it is removed first.
            _charging_ui_mgr.startTask(false);
            _charging_ui_mgr.Dispose();
            init_charging_ui_mgr();
            // The new task follows the saved timer state, keeping task and timer on or off
            // together.
            _charging_ui_mgr.startTask(enabled);
            if (enabled) enableTimer(true, 500);
            flowLayoutPanel1.SizeChanged += flow_layout_pnl_size_changed;
            _charging_ui_mgr.onParentSizeChanged();
            return true;
        }

        public override void userClose()
        {
            // The timer stops before the task, so no tick asks for data after the task has ended.
            enableTimer(false, 500);
            if (_charging_ui_mgr != null)
            {
                _charging_ui_mgr.startTask(false);
            }
            base.userClose();
        }

        private void flow_layout_pnl_size_changed(object sender, EventArgs e)
        {
            // Subscribed only while a manager exists, so the manager is never null here.
            _charging_ui_mgr.onParentSizeChanged();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Each 500 ms tick pulls the latest data into the tables.
            _charging_ui_mgr.update();
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (_charging_ui_mgr == null)
                return;
            // Showing the form starts both the task and the timer; hiding it stops both.
            _charging_ui_mgr.startTask(Visible);
            enableTimer(Visible, 500);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Only the current manager is still live here, because rebuildUi disposed each earlier
            // one.
            if (disposing && _charging_ui_mgr != null)
            {
                _charging_ui_mgr.Dispose();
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
            // IS_ChargingStatus
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(734, 613);
            Controls.Add(tablayoutpanel_bottom);
            Name = "IS_ChargingStatus";
            Text = "Embed_IS_ChargingStatus";
            Load += IS_ChargingStatus_Load;
            VisibleChanged += form_VisibleChanged;
            tablayoutpanel_bottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
