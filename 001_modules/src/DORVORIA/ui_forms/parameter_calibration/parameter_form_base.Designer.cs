namespace DORVORIA.ui_forms.parameter_calibration
{
    partial class Parameter_Form_Base
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tablayoutpanel_bottom = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new C1.Win.C1Input.C1Button();
            this.btnLoad = new C1.Win.C1Input.C1Button();
            this.btnWrite = new C1.Win.C1Input.C1Button();
            this.btnRead = new C1.Win.C1Input.C1Button();
            this.btnEnterCalibration = new C1.Win.C1Input.C1Button();
            this.btnRestoreToSystemValue = new C1.Win.C1Input.C1Button();
            this.c1DockingTab1 = new C1.Win.C1Command.C1DockingTab();
            this.c1DockingTabPage1 = new C1.Win.C1Command.C1DockingTabPage();
            this.tablayoutpanel_bottom.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLoad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnWrite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRead)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEnterCalibration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreToSystemValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.c1DockingTab1)).BeginInit();
            this.c1DockingTab1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tablayoutpanel_bottom
            // 
            this.tablayoutpanel_bottom.BackColor = System.Drawing.Color.Transparent;
            this.tablayoutpanel_bottom.ColumnCount = 3;
            this.tablayoutpanel_bottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tablayoutpanel_bottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablayoutpanel_bottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tablayoutpanel_bottom.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.tablayoutpanel_bottom.Controls.Add(this.c1DockingTab1, 1, 1);
            this.tablayoutpanel_bottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablayoutpanel_bottom.Location = new System.Drawing.Point(0, 0);
            this.tablayoutpanel_bottom.Margin = new System.Windows.Forms.Padding(1);
            this.tablayoutpanel_bottom.Name = "tablayoutpanel_bottom";
            this.tablayoutpanel_bottom.RowCount = 3;
            this.tablayoutpanel_bottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tablayoutpanel_bottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablayoutpanel_bottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tablayoutpanel_bottom.Size = new System.Drawing.Size(737, 483);
            this.tablayoutpanel_bottom.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.Controls.Add(this.btnSave, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnLoad, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnWrite, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnRead, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnEnterCalibration, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnRestoreToSystemValue, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(20, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(697, 26);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSave.Location = new System.Drawing.Point(618, 1);
            this.btnSave.Margin = new System.Windows.Forms.Padding(1);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(78, 24);
            this.btnSave.TabIndex = 8;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "导出";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnSave.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLoad.Location = new System.Drawing.Point(538, 1);
            this.btnLoad.Margin = new System.Windows.Forms.Padding(1);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(78, 24);
            this.btnLoad.TabIndex = 9;
            this.btnLoad.TabStop = false;
            this.btnLoad.Text = "导入";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnLoad.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnWrite
            // 
            this.btnWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnWrite.Location = new System.Drawing.Point(458, 1);
            this.btnWrite.Margin = new System.Windows.Forms.Padding(1);
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Size = new System.Drawing.Size(78, 24);
            this.btnWrite.TabIndex = 10;
            this.btnWrite.TabStop = false;
            this.btnWrite.Text = "写入";
            this.btnWrite.UseVisualStyleBackColor = true;
            this.btnWrite.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnWrite.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // btnRead
            // 
            this.btnRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRead.Location = new System.Drawing.Point(378, 1);
            this.btnRead.Margin = new System.Windows.Forms.Padding(1);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(78, 24);
            this.btnRead.TabIndex = 11;
            this.btnRead.TabStop = false;
            this.btnRead.Text = "读取";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnRead.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // btnEnterCalibration
            // 
            this.btnEnterCalibration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEnterCalibration.Location = new System.Drawing.Point(198, 1);
            this.btnEnterCalibration.Margin = new System.Windows.Forms.Padding(1);
            this.btnEnterCalibration.Name = "btnEnterCalibration";
            this.btnEnterCalibration.Size = new System.Drawing.Size(98, 24);
            this.btnEnterCalibration.TabIndex = 13;
            this.btnEnterCalibration.TabStop = false;
            this.btnEnterCalibration.Text = "进入标定模式";
            this.btnEnterCalibration.UseVisualStyleBackColor = true;
            this.btnEnterCalibration.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnEnterCalibration.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnEnterCalibration.Click += new System.EventHandler(this.btnEnterCalibration_Click);
            // 
            // btnRestoreToSystemValue
            // 
            this.btnRestoreToSystemValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRestoreToSystemValue.Location = new System.Drawing.Point(298, 1);
            this.btnRestoreToSystemValue.Margin = new System.Windows.Forms.Padding(1);
            this.btnRestoreToSystemValue.Name = "btnRestoreToSystemValue";
            this.btnRestoreToSystemValue.Size = new System.Drawing.Size(78, 24);
            this.btnRestoreToSystemValue.TabIndex = 14;
            this.btnRestoreToSystemValue.TabStop = false;
            this.btnRestoreToSystemValue.Text = "同步";
            this.btnRestoreToSystemValue.UseVisualStyleBackColor = true;
            this.btnRestoreToSystemValue.VisualStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnRestoreToSystemValue.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2016White;
            this.btnRestoreToSystemValue.Click += new System.EventHandler(this.btnRestoreToSystemValue_Click);
            // 
            // c1DockingTab1
            // 
            this.c1DockingTab1.Controls.Add(this.c1DockingTabPage1);
            this.c1DockingTab1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1DockingTab1.Location = new System.Drawing.Point(20, 26);
            this.c1DockingTab1.Margin = new System.Windows.Forms.Padding(0);
            this.c1DockingTab1.Name = "c1DockingTab1";
            this.c1DockingTab1.Size = new System.Drawing.Size(697, 437);
            this.c1DockingTab1.TabIndex = 3;
            this.c1DockingTab1.TabsCanFocus = false;
            this.c1DockingTab1.TabsSpacing = 5;
            this.c1DockingTab1.TabStyle = C1.Win.C1Command.TabStyleEnum.Green;
            this.c1DockingTab1.VisualStyle = C1.Win.C1Command.VisualStyle.Office2016White;
            this.c1DockingTab1.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2016White;
            // 
            // c1DockingTabPage1
            // 
            this.c1DockingTabPage1.Location = new System.Drawing.Point(1, 25);
            this.c1DockingTabPage1.Name = "c1DockingTabPage1";
            this.c1DockingTabPage1.Size = new System.Drawing.Size(695, 411);
            this.c1DockingTabPage1.TabIndex = 0;
            this.c1DockingTabPage1.Text = "第1页";
            // 
            // Parameter_Form_Base
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(737, 483);
            this.Controls.Add(this.tablayoutpanel_bottom);
            this.DoubleBuffered = true;
            this.Name = "Parameter_Form_Base";
            this.Text = "Parameter_Form_Base";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.form_closing_event_handler);
            this.Load += new System.EventHandler(this.baseform_Load);
            this.Shown += new System.EventHandler(this.baseform_Shown);
            this.VisibleChanged += new System.EventHandler(this.baseform_VisibleChanged);
            this.tablayoutpanel_bottom.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnLoad)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnWrite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRead)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEnterCalibration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreToSystemValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.c1DockingTab1)).EndInit();
            this.c1DockingTab1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tablayoutpanel_bottom;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private C1.Win.C1Command.C1DockingTab c1DockingTab1;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage1;
        private C1.Win.C1Input.C1Button btnSave;
        private C1.Win.C1Input.C1Button btnLoad;
        private C1.Win.C1Input.C1Button btnWrite;
        private C1.Win.C1Input.C1Button btnRead;
        private C1.Win.C1Input.C1Button btnEnterCalibration;
        private C1.Win.C1Input.C1Button btnRestoreToSystemValue;
    }
}
