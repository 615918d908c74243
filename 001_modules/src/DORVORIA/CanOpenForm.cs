/*
 * Dialog shown when the CAN adapter does not open: lists the adapter types of the CAN configuration
 * with the current one preselected. OK keeps the chosen index in selId (-1 when none is chosen);
 * Cancel ends the start-up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DORVORIA.Common;

namespace DORVORIA
{
    /// <summary>
    /// Callers fill the list with setList before ShowDialog and read selId only after ShowDialog
    /// returns OK.
    /// </summary>
    public class CanOpenForm : Form
    {
        private ComboBox cmbDevType;
        private Label lblMessage;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Index of the chosen adapter type in the list given to setList; -1 until OK with a choice.
        /// </summary>
        public int selId { get; private set; }

        public CanOpenForm()
        {
            // Set before the controls exist, so closing the window or pressing Cancel leaves selId
            // at -1.
            selId = -1;
            InitializeComponent();
            this.Text = ResourceCulture.GetString("PRODULT_NAME");
            this.lblMessage.Text = ResourceCulture.GetString("CAN_OPEN_FAIL_MESSAGE");
        }

        public void setList(List<string> devNames, int selectedIndex)
        {
            // Clearing first lets a second call replace the list instead of appending to it.
            cmbDevType.Items.Clear();
            foreach (string name in devNames)
            {
                cmbDevType.Items.Add(name);
            }

            // An out-of-range index leaves nothing selected: with three names and index 3, the box
            // stays empty and OK then gives -1.
            if (selectedIndex >= 0 && selectedIndex < cmbDevType.Items.Count)
            {
                cmbDevType.SelectedIndex = selectedIndex;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // This handler runs before ShowDialog returns, so selId is ready when the caller reads
            // it; OK with no selection stores -1.
            selId = cmbDevType.SelectedIndex;
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.cmbDevType = new ComboBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 12);
            this.lblMessage.Size = new System.Drawing.Size(360, 48);
            // 
            // cmbDevType
            // 
            this.cmbDevType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDevType.Location = new System.Drawing.Point(12, 66);
            this.cmbDevType.Size = new System.Drawing.Size(360, 21);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(216, 100);
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 100);
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.Text = "Cancel";
            // 
            // CanOpenForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 137);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.cmbDevType);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
