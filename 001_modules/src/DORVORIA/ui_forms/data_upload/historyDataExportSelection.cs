/*
 * Dialog of the history-data export: choose what to export (all records on the device, the pages
 * already read, or the records of a time range), the time range, and the .xlsx file to write,
 * picked through a save dialog with the given filter. OK confirms.
 */
using System;
using System.Windows.Forms;

namespace DORVORIA.ui_forms.data_upload
{
    /// <summary>
    /// The caller passes the file filter, shows the form modally, and on OK reads selectionType,
    /// the two times and selectedSaveFilePath.
    /// </summary>
    public class historyDataExportSelection : Form
    {
        /// <summary>
        /// Uses the SaveFileDialog filter format, handed to the dialog unchanged on each browse.
        /// </summary>
        private readonly string _save_file_filter;

        private System.Windows.Forms.RadioButton rbAll;
        private System.Windows.Forms.RadioButton rbReadedPages;
        private System.Windows.Forms.RadioButton rbTimeSelection;
        private System.Windows.Forms.DateTimePicker dtpMin;
        private System.Windows.Forms.DateTimePicker dtpMax;
        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public historyDataExportSelection(string saveFileFilter)
        {
            InitializeComponent();
            // Set after InitializeComponent, so this localized title replaces the designer's fixed
            // text.
            Text = DORVORIA.Common.ResourceCulture.GetString("EXPORT_RECORD");
            _save_file_filter = saveFileFilter;
            // The default range runs from midnight today to the moment of opening: opened at
            // 14:30, From shows 00:00:00 and To shows 14:30:00 of today.
            dtpMin.Value = DateTime.Today;
            dtpMax.Value = DateTime.Now;
            // rbReadedPages is checked before its handler is attached, so no event fires; this
            // call disables the pickers to match the default choice.
            rb_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nothing checks the path, and the text box can be edited by hand, so callers may get an
        /// empty or invalid path.
        /// </summary>
        public string selectedSaveFilePath
        {
            get { return txtFile.Text; }
            set { txtFile.Text = value; }
        }

        public selTypeEnum selectionType
        {
            get
            {
                if (rbAll.Checked)
                    return selTypeEnum.all;
                if (rbTimeSelection.Checked)
                    return selTypeEnum.timeSelection;
                // Reached when neither of the other two buttons is checked, which includes the
                // default state.
                return selTypeEnum.allReadedPages;
            }
        }

        public DateTime selectedDateTimeMin { get { return dtpMin.Value; } }
        /// <summary>
        /// Nothing ensures Min is not later than Max.
        /// </summary>
        public DateTime selectedDateTimeMax { get { return dtpMax.Value; } }

        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            // All three radio buttons share this handler, so any change in choice enables the
            // pickers only for a time range.
            dtpMin.Enabled = dtpMax.Enabled = rbTimeSelection.Checked;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = _save_file_filter;
                dlg.FileName = System.IO.Path.GetFileName(selectedSaveFilePath);
                var dir = System.IO.Path.GetDirectoryName(selectedSaveFilePath);
                // The starting folder is set only when the current path names a folder that
                // exists; otherwise the dialog picks its own.
                if (!string.IsNullOrEmpty(dir) && System.IO.Directory.Exists(dir))
                {
                    dlg.InitialDirectory = dir;
                }
                // Cancel in the save dialog keeps the earlier path.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    selectedSaveFilePath = dlg.FileName;
                }
            }
        }

        private void InitializeComponent()
        {
            this.rbAll = new System.Windows.Forms.RadioButton();
            this.rbReadedPages = new System.Windows.Forms.RadioButton();
            this.rbTimeSelection = new System.Windows.Forms.RadioButton();
            this.dtpMin = new System.Windows.Forms.DateTimePicker();
            this.dtpMax = new System.Windows.Forms.DateTimePicker();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rbAll
            // 
            this.rbAll.Location = new System.Drawing.Point(12, 12);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(360, 20);
            this.rbAll.TabIndex = 0;
            this.rbAll.Text = "All records on the device";
            this.rbAll.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbReadedPages
            // 
            this.rbReadedPages.Checked = true;
            this.rbReadedPages.Location = new System.Drawing.Point(12, 36);
            this.rbReadedPages.Name = "rbReadedPages";
            this.rbReadedPages.Size = new System.Drawing.Size(360, 20);
            this.rbReadedPages.TabIndex = 1;
            this.rbReadedPages.TabStop = true;
            this.rbReadedPages.Text = "Pages already read";
            this.rbReadedPages.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbTimeSelection
            // 
            this.rbTimeSelection.Location = new System.Drawing.Point(12, 60);
            this.rbTimeSelection.Name = "rbTimeSelection";
            this.rbTimeSelection.Size = new System.Drawing.Size(360, 20);
            this.rbTimeSelection.TabIndex = 2;
            this.rbTimeSelection.Text = "Records of a time range";
            this.rbTimeSelection.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // lblMin
            // 
            this.lblMin.Location = new System.Drawing.Point(30, 88);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(60, 20);
            this.lblMin.Text = "From";
            // 
            // dtpMin
            // 
            this.dtpMin.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtpMin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpMin.Location = new System.Drawing.Point(96, 86);
            this.dtpMin.Name = "dtpMin";
            this.dtpMin.Size = new System.Drawing.Size(180, 21);
            this.dtpMin.TabIndex = 3;
            // 
            // lblMax
            // 
            this.lblMax.Location = new System.Drawing.Point(30, 116);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(60, 20);
            this.lblMax.Text = "To";
            // 
            // dtpMax
            // 
            this.dtpMax.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtpMax.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpMax.Location = new System.Drawing.Point(96, 114);
            this.dtpMax.Name = "dtpMax";
            this.dtpMax.Size = new System.Drawing.Size(180, 21);
            this.dtpMax.TabIndex = 4;
            // 
            // lblFile
            // 
            this.lblFile.Location = new System.Drawing.Point(12, 148);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(60, 20);
            this.lblFile.Text = "File";
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(78, 146);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(256, 21);
            this.txtFile.TabIndex = 5;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(340, 145);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(32, 23);
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(216, 184);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 184);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            // 
            // historyDataExportSelection
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 219);
            this.Controls.Add(this.rbAll);
            this.Controls.Add(this.rbReadedPages);
            this.Controls.Add(this.rbTimeSelection);
            this.Controls.Add(this.lblMin);
            this.Controls.Add(this.dtpMin);
            this.Controls.Add(this.lblMax);
            this.Controls.Add(this.dtpMax);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "historyDataExportSelection";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export records";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
