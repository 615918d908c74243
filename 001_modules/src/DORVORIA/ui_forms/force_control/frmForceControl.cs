/*
 * Hosts the force-control table in an embedded form. Load reads the item list through
 * ForceControlUI.loadFromFile; the grid is built the first time the form is visible with the
 * controller and slave profiles established (init fails before, and is tried again on the next
 * showing). While the form is visible, the status thread polls the device; hiding or closing the
 * form stops it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ForceControl;

namespace DORVORIA.ui_forms.force_control
{
    public class frmForceControl : embed_form.EmbededForm
    {
        private ForceControlUI _fc_ui;
        /// <summary>
        /// True once init built the grid; the status thread runs only then.
        /// </summary>
        private bool _fc_ui_inited;

        private IContainer components;
        private TableLayoutPanel tablayoutpanel_bottom;
        private SourceGrid.Grid grid1;

        public frmForceControl()
        {
            InitializeComponent();
        }

        private void frmForceControl_Load(object sender, EventArgs e)
        {
            // Null when the file is missing or unreadable; the page then stays empty.
            _fc_ui = ForceControlUI.loadFromFile();
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (_fc_ui == null)
            {
                return;
            }
            if (Visible)
            {
                if (!_fc_ui_inited)
                {
                    _fc_ui_inited = _fc_ui.init(grid1);
                }
                if (_fc_ui_inited)
                {
                    _fc_ui.startThread();
                }
            }
            else if (_fc_ui_inited)
            {
                _fc_ui.stopThread();
            }
        }

        public override void userClose()
        {
            if (_fc_ui != null)
            {
                _fc_ui.stopThread();
                _fc_ui.remove_all_model_id_changed_event();
            }
            base.userClose();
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
            tablayoutpanel_bottom = new TableLayoutPanel();
            grid1 = new SourceGrid.Grid();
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
            tablayoutpanel_bottom.Controls.Add(grid1, 1, 1);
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
            // grid1
            // 
            grid1.Dock = DockStyle.Fill;
            grid1.Location = new Point(20, 26);
            grid1.Margin = new Padding(0);
            grid1.Name = "grid1";
            grid1.Size = new Size(694, 567);
            grid1.TabIndex = 0;
            // 
            // frmForceControl
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(734, 613);
            Controls.Add(tablayoutpanel_bottom);
            Name = "frmForceControl";
            Text = "Embed_ForceControl";
            Load += frmForceControl_Load;
            VisibleChanged += form_VisibleChanged;
            tablayoutpanel_bottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
