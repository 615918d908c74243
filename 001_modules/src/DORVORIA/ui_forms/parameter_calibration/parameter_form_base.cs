/*
 * Shows one tab per calibration processor from the shared JSON manager, each holding a grid that
 * the processor fills itself. The form keeps the controller's run mode in step through the heart
 * processor's mode-change event. A switch to calibration mode starts a session attempt, and its
 * completion callback decides whether the read, write, sync, import and export buttons appear and
 * whether the cells are valid. The enter/leave button only sets the dongle mode and sends a reset;
 * the mode-change event that follows updates the UI. The manager must be loaded before the tabs
 * are built or any grid operation runs.
 */
using models.app_config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using modules.parameter_calibration.typedef;
using System.Resources;
using DORVORIA.Common;
using DomenicDenicola.Extensions;


namespace DORVORIA.ui_forms.parameter_calibration
{
    public partial class Parameter_Form_Base : embed_form.EmbededForm
    {
        #region 成员变量

        protected global::modules.parameter_calibration.view.ParameterCalibrationViewbase _logic_process = null;
        /// <summary>
        /// Shared singleton set in Load; its processorList gives one tab and grid per entry, and
        /// its classificationList gives the subclassifications whose cells are toggled; most
        /// handlers return early while it is null.
        /// </summary>
        protected global::modules.parameter_calibration.typedef.ParameterCalibration_Json_Manager _pc_json_mgr = null;
        /// <summary>
        /// Created in Load from the UDS comm instance, started whenever calibration mode is seen
        /// and stopped in userClose.
        /// </summary>
        protected global::modules.parameter_calibration.parameterCalibrationSessionModeProcess _session_process = null;
        protected uds_comm.UDSComm _uds_comm = null;
        protected Frmmain _frm_main = null;

        /// <summary>
        /// The two captions the enter/leave button switches between, matching the controller's
        /// current run mode.
        /// </summary>
        protected string _btn_cap_enter_calibration = DORVORIA.Common.ResourceCulture.GetString("ENTER_CALIBRATION_MODE");
        protected string _btn_cap_leave_calibration = DORVORIA.Common.ResourceCulture.GetString("BACK_TO_NORMAL_MODE");
        #endregion

        #region 构造函数 析构函数

        public Parameter_Form_Base()
        {
            InitializeComponent();
            // Shows the enter caption until Load reads the real run mode.
            this.btnEnterCalibration.Text = this._btn_cap_enter_calibration;
        }

        #endregion





        #region 窗体功能函数

        private void form_closing_event_handler(object sender, FormClosingEventArgs e)
        {

        }

        #endregion

        #region 保护功能函数

        /// <summary>
        /// Stops any pending session-mode attempt before the base close, so its completion callback
        /// does not run against a closed form.
        /// </summary>
        public override void userClose()
        {
            if (this._session_process != null)
            {
                this._session_process.stopEnterSessionMode();
            }
            base.userClose();
        }

        /// <summary>
        /// Rebuilds the tab control from the manager: it clears every page, including the
        /// designer's placeholder page, then adds one page per processor with a fill-docked grid
        /// that the processor initialises.
        /// </summary>
        protected virtual void view_preload()
        {
            this.c1DockingTab1.SuspendLayout();
            if (null == this._pc_json_mgr)
            {
                return;
            }
            this.c1DockingTab1.TabPages.Clear();
            foreach (global::modules.parameter_calibration.view.ParameterCalibrationViewbase pageView in this._pc_json_mgr.processorList)
            {
                C1.Win.C1Command.C1DockingTabPage page = this.add_tab_page(this.c1DockingTab1, pageView.PageCaptionText);
                SourceGrid.Grid grid = new SourceGrid.Grid();
                grid.BackColor = page.BackColor;
                page.Controls.Add(grid);
                grid.Dock = DockStyle.Fill;
                grid.SuspendLayout();
                // init runs between SuspendLayout and ResumeLayout so that building rows and
                // columns does not relayout the grid after each change.
                pageView.init(grid);
                grid.ResumeLayout(false);
            }
            this.c1DockingTab1.ResumeLayout(false);

            // Focus goes to the first processor's grid, the first tab added in the loop above.
            this._pc_json_mgr.processorList[0].hostGrid.Focus();
        }


        /// <summary>
        /// Adds a page with the given caption; its TabIndex is the number of pages already present,
        /// so with two existing pages the new one gets 2. Only controls whose exact type is
        /// C1DockingTabPage are counted.
        /// </summary>
        protected C1.Win.C1Command.C1DockingTabPage add_tab_page(C1.Win.C1Command.C1DockingTab tabCtrl, string strCap)
        {
            List<C1.Win.C1Command.C1DockingTabPage> dockingTabPages = tabCtrl.Controls.ToList().Where(ctrl => (ctrl.GetType() == typeof(C1.Win.C1Command.C1DockingTabPage))).Select(ctrl => ctrl as C1.Win.C1Command.C1DockingTabPage).ToList();
            C1.Win.C1Command.C1DockingTabPage tabPage = new C1.Win.C1Command.C1DockingTabPage
            {
                Text = strCap,
                TabIndex = dockingTabPages.Count
            };
            tabCtrl.Controls.Add(tabPage);
            return tabPage;
        }


        #endregion

        #region 窗体载入 Load

        /// <summary>
        /// The manager and main form must be fetched before view_preload and before the heart
        /// processor is queried, because both depend on them.
        /// </summary>
        protected void baseform_Load(object sender, EventArgs e)
        {
            this._pc_json_mgr = global::modules.parameter_calibration.typedef.ParameterCalibration_Json_Manager.getInstance();
            this._frm_main = Frmmain.GetInstance();
            
            this.view_preload();

            var config = AppConfiguration.getInstance();
            // The button is shown only when the configuration exists and enables soft calibration
            // mode; a missing configuration hides it.
            if (null != config && config.enableSoftCalibrationMode)
            {
                this.btnEnterCalibration.Visible = true;
            }
            else
            {
                this.btnEnterCalibration.Visible = false;
            }

            this._uds_comm = uds_comm.UDSComm.getInstance();
            this._session_process = new global::modules.parameter_calibration.parameterCalibrationSessionModeProcess(this._uds_comm);



            // The data buttons stay hidden until a session attempt completes with a true result in
            // session_mode_event_handler.
            this.btnLoad.Visible = this.btnSave.Visible = this.btnWrite.Visible = this.btnRead.Visible = false;
            this.btnRestoreToSystemValue.Visible = false;

            var heart_processor = this._frm_main.getHeartProcessor();
            // Later mode changes reach host_run_mode_event_handler; the branch below handles the
            // mode that is already active when the form loads.
            heart_processor.addHostRunModeChangedEventHandler(this.host_run_mode_event_handler);


            // Already in calibration: this follows the event handler's calibration branch, locking
            // root tab changes until the session callback unlocks them. In any other mode the
            // cells are invalid, and the button is disabled unless the mode is NORMAL, where it
            // keeps its designer default.
            if (heart_processor.hostRunMode == uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.CALIBRATION)
            {
                this.btnEnterCalibration.Enabled = true;
                this.btnEnterCalibration.Text = this._btn_cap_leave_calibration;

                this._frm_main.enableRootTabChange = false;
                this._session_process.startEnterSessionMode(session_mode_event_handler);
                this.set_calibration_cells_valid_mode(false);               
            }
            else
            {
                this.set_calibration_cells_valid_mode(false);
                if (heart_processor.hostRunMode != uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.NORMAL)
                {
                    this.btnEnterCalibration.Enabled = false;
                    this.btnEnterCalibration.Text = this._btn_cap_enter_calibration;
                }
            }

            // Replaces the designer's fixed button texts with the localised strings.
            this.SetResourceCulture();
        }


        private void SetResourceCulture()
        {
            this.btnRestoreToSystemValue.Text = DORVORIA.Common.ResourceCulture.GetString("SYNCHRO");
            this.btnRead.Text = DORVORIA.Common.ResourceCulture.GetString("READ");
            this.btnWrite.Text = DORVORIA.Common.ResourceCulture.GetString("WRITE");
            this.btnLoad.Text = DORVORIA.Common.ResourceCulture.GetString("INPORT");
            this.btnSave.Text = DORVORIA.Common.ResourceCulture.GetString("EXPORT");
        }


        #endregion

        #region 窗体已被显示 Shown

        private void baseform_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each time the form becomes visible it reloads system and calibration values, except when
        /// hostRunMode casts to 255.
        /// </summary>
        private void baseform_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible && (int)this._frm_main.getHeartProcessor().hostRunMode != 255)
            {
                this.read_all_system_and_calibration();
            }
        }
        #endregion


        #region 功能函数


        /// <summary>
        /// Walks every subclassification of every classification and marks its calibration cells
        /// valid or invalid for the current mode.
        /// </summary>
        private void set_calibration_cells_valid_mode(bool bvalid)
        {
            if (null == this._pc_json_mgr) { return; }
            foreach (ParameterCalibration_Classification classification in this._pc_json_mgr.classificationList)
            {
                foreach (ParameterCalibration_SubClassification subClassification in classification.SubClassification)
                {
                    subClassification.setCalibrationModeValid(bvalid);
                }
            }
        }

        /// <summary>
        /// Same walk as above, but it enables or disables the calibration cells instead of changing
        /// their validity.
        /// </summary>
        private void enable_calibration_cells(bool bEnable)
        {
            if (null == this._pc_json_mgr) { return; }
            foreach (ParameterCalibration_Classification classification in this._pc_json_mgr.classificationList)
            {
                foreach (ParameterCalibration_SubClassification subClassification in classification.SubClassification)
                {
                    subClassification.enableAllCalibrationCell(bEnable);
                }
            }          
        }

        /// <summary>
        /// The body runs through Invoke so that control updates happen on the UI thread. Every mode
        /// change first hides the data buttons. Calibration starts a session attempt, and root tab
        /// changes are locked only while this form is visible. NORMAL and all other modes
        /// invalidate the cells and restore the grid back colours; the button stays enabled only in
        /// NORMAL.
        /// </summary>
        private void host_run_mode_event_handler(object sender, EventArgs e)
        {
            this.Invoke(() =>
            {
                heart_state.hostRunModeChangedEventArgs run_mode_evt = e as heart_state.hostRunModeChangedEventArgs;

                this.btnLoad.Visible = this.btnSave.Visible = this.btnWrite.Visible = this.btnRead.Visible = false;
                this.btnRestoreToSystemValue.Visible = false;

                if (run_mode_evt.hostRunMode == uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.CALIBRATION)
                {
                    this.btnEnterCalibration.Enabled = true;
                    this.btnEnterCalibration.Text = this._btn_cap_leave_calibration;
                    if (this.Visible)
                    {
                        this._frm_main.enableRootTabChange = false;
                    }
                      this._session_process.startEnterSessionMode(session_mode_event_handler);
                }
                else if(run_mode_evt.hostRunMode == uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.NORMAL)
                {
                    this.btnEnterCalibration.Enabled = true;
                    this.btnEnterCalibration.Text = this._btn_cap_enter_calibration;
                    this.set_calibration_cells_valid_mode(false);
                    foreach(var pageView in this._pc_json_mgr.processorList)
                    {
                        pageView.calibrationRestoreBackColor();
                    }
                }
                else
                {
                    this.btnEnterCalibration.Enabled = false;
                    this.btnEnterCalibration.Text = this._btn_cap_enter_calibration;
                    this.set_calibration_cells_valid_mode(false);
                    foreach (var pageView in this._pc_json_mgr.processorList)
                    {
                        pageView.calibrationRestoreBackColor();
                    }
                }
            });
        }

        /// <summary>
        /// Completion callback of the session attempt. Every outcome re-enables root tab changes.
        /// Result is read only when the attempt was neither cancelled nor failed, because
        /// RunWorkerCompletedEventArgs.Result throws in those cases.
        /// </summary>
        private void session_mode_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && null == e.Error)
            {
                this._frm_main.enableRootTabChange = true;

                // A true result unlocks calibration editing: it shows the buttons, validates the
                // cells, reloads all values and marks the differences.
                if ((bool)e.Result)
                {
                    this.btnLoad.Visible = this.btnSave.Visible = this.btnWrite.Visible = this.btnRead.Visible = true;
                    this.btnRestoreToSystemValue.Visible = true;
                    this.set_calibration_cells_valid_mode(true);
                    this.read_all_system_and_calibration();

                    foreach(var pageView in this._pc_json_mgr.processorList)
                    {
                        pageView.checkAndSetDiffColor();
                    }
                }
                else
                {
                    // A false result leaves the form in the same state as a cancelled or failed
                    // attempt: buttons hidden, cells invalid and colours restored.
                    this.btnLoad.Visible = this.btnSave.Visible = this.btnWrite.Visible = this.btnRead.Visible = false;
                    this.btnRestoreToSystemValue.Visible = false;
                    this.set_calibration_cells_valid_mode(false);
                    foreach (var pageView in this._pc_json_mgr.processorList)
                    {
                        pageView.calibrationRestoreBackColor();
                    }
                }
            }
            else
            {
                this._frm_main.enableRootTabChange = true;

                this.btnLoad.Visible = this.btnSave.Visible = this.btnWrite.Visible = this.btnRead.Visible = false;
                this.btnRestoreToSystemValue.Visible = false;

                this.set_calibration_cells_valid_mode(false);
                foreach (var pageView in this._pc_json_mgr.processorList)
                {
                    pageView.calibrationRestoreBackColor();
                }
            }
        }

        #endregion

        #region 控件触发事件

        /// <summary>
        /// Acts only in CALIBRATION or NORMAL: it sets the dongle to the opposite mode and sends a
        /// reset. The button stays disabled until the mode-change event re-enables it.
        /// </summary>
        private void btnEnterCalibration_Click(object sender, EventArgs e)
        {
            var heart_processor = this._frm_main.getHeartProcessor();
            if (heart_processor.hostRunMode == uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.CALIBRATION)
            {
                this.btnEnterCalibration.Enabled = false;
                this._uds_comm.setDongleModeNormal();

                uds_comm.UDSDIDResetBCU reset_bcu = new uds_comm.UDSDIDResetBCU();
                this._uds_comm.Transmit(reset_bcu);
            }
            else if(heart_processor.hostRunMode == uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum.NORMAL)
            {
                this.btnEnterCalibration.Enabled = false;
                this._uds_comm.setDongleModeCalibraton();

                uds_comm.UDSDIDResetBCU reset_bcu = new uds_comm.UDSDIDResetBCU();
                this._uds_comm.Transmit(reset_bcu);
            }
        }

        /// <summary>
        /// Each processor writes its page and returns a list of subclassifications, and any entries
        /// are shown under the write-failed message. For page A with subclassifications x and y,
        /// sb2 becomes "x, y, ", is cut at the last comma to "x, y" and wrapped as "A&lt; x,
        /// y&gt;".
        /// </summary>
        protected void on_write_to_dev_process()
        {
            if (null == this._pc_json_mgr) { return; }
            StringBuilder sb = new StringBuilder();
            foreach (global::modules.parameter_calibration.view.ParameterCalibrationViewbase pageView in this._pc_json_mgr.processorList)
            {
                List<ParameterCalibration_SubClassification> changedList = pageView.write_page_calibrataion_data_to_device();
                if (null != changedList && changedList.Count > 0)
                {
                    StringBuilder sb2 = new StringBuilder();
                    changedList.ForEach(sub => { sb2.AppendFormat("{0}, ", sub.classificationText); });
                    var lastIndex = sb2.ToString().LastIndexOf(',');
                    if (lastIndex >= 0)
                    {
                        sb2.Remove(lastIndex, sb2.Length - lastIndex);
                    }
                    sb2.Insert(0, string.Format("{0}< ", pageView.PageCaptionText)).Append(">");

                    // Each page adds "text;  "; after the loop everything from the last ';' on is
                    // removed, so pages A and B give "A< x>;  B< z>".
                    sb.AppendFormat("{0};  ", sb2);
                }
            }

            if (sb.Length > 0)
            {
                var lastIndex = sb.ToString().LastIndexOf(';');
                if (lastIndex >= 0)
                {
                    sb.Remove(lastIndex, sb.Length - lastIndex);
                }

                string caption = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME");
                System.Windows.Forms.MessageBox.Show(string.Format(DORVORIA.Common.ResourceCulture.GetString("THE_CALIBRATION_DATA_WRITE_FAILED") + "："+"{0}",
                    sb),
                    caption);
            }
        }

        /// <summary>
        /// Difference colours are refreshed from the current cells before the write, and the button
        /// stays disabled while this synchronous work runs.
        /// </summary>
        private void btnWrite_Click(object sender, EventArgs e)
        {
            this.btnWrite.Enabled = false;
            if (null != this._pc_json_mgr && null != this._pc_json_mgr.processorList)
            {
                foreach (var pageView in this._pc_json_mgr.processorList)
                {
                    pageView.checkAndSetDiffColor();
                }
            }
            this.on_write_to_dev_process();

            this.btnWrite.Enabled = true;
        }

        /// <summary>
        /// The export takes its version range from the first classification. The suggested name is
        /// calibration_data_ followed by min, max and the current time in the format
        /// yyyy_MM_dd_HH_mm.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (null == this._pc_json_mgr || null == this._pc_json_mgr.classificationList) { return; }
            var ver_min = this._pc_json_mgr.classificationList[0].VersionMin;
            var ver_max = this._pc_json_mgr.classificationList[0].VersionMax;
            var time_str = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm");

            SaveFileDialog sfdlg = new SaveFileDialog
            {
                Filter = "json files(*.json) | *.json | All files(*.*) | *.* ",
                Title = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME"),
                FileName = string.Format("calibration_data_{0}_{1}_{2}", ver_min, ver_max, time_str)
            };
            if (DialogResult.OK != sfdlg.ShowDialog(this)) { return; }

            var data_collection = new global::modules.parameter_calibration.view.ParameterCalibration_DataCollection
            {
                VersionMin = _pc_json_mgr.classificationList[0].VersionMin,
                VersionMax = _pc_json_mgr.classificationList[0].VersionMax,          
            };

            // Each processor adds its page's calibration values to the one collection, which is
            // written to the chosen file; writeToFile returning false shows the save-failed
            // message.
            foreach(var pageView in this._pc_json_mgr.processorList)
            {
                pageView.saveCalibrationToData(data_collection);
            }

            if(!data_collection.writeToFile(sfdlg.FileName))
            {
                string caption = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME");
                System.Windows.Forms.MessageBox.Show(DORVORIA.Common.ResourceCulture.GetString("DATA_FILE_SAVE_FAILED"), caption);
            }
        }

        /// <summary>
        /// Import rejects a file that readFromFile returns as null (corrupted) and any file whose
        /// VersionMin or VersionMax differs from the first classification's. Only then does each
        /// processor load its page from the collection.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            if (null == this._pc_json_mgr || null == this._pc_json_mgr.classificationList) { return; }
            OpenFileDialog fileDlg = new OpenFileDialog
            {
                Filter = "json files(*.json) | *.json | All files(*.*) | *.* ",
                Title = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME")
            };
            if (DialogResult.OK != fileDlg.ShowDialog(this)) { return; }

            var ver_min = this._pc_json_mgr.classificationList[0].VersionMin;
            var ver_max = this._pc_json_mgr.classificationList[0].VersionMax;
            var data_collection = global::modules.parameter_calibration.view.ParameterCalibration_DataCollection.readFromFile(fileDlg.FileName);

            if (null == data_collection)
            {
                string caption = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME");
                System.Windows.Forms.MessageBox.Show(DORVORIA.Common.ResourceCulture.GetString("DATA_FILE_CORRUPTED"), caption);
                return;
            }

            if (data_collection.VersionMin != ver_min || data_collection.VersionMax != ver_max)
            {
                string caption = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME");
                System.Windows.Forms.MessageBox.Show(DORVORIA.Common.ResourceCulture.GetString("DATA_VERSION_MISMATCH"), caption);
                return;
            }

            List<String> lostpageList = new List<string>();
            foreach (var pageView in this._pc_json_mgr.processorList)
            {
                pageView.loadCalibrationFromData(data_collection);
            }

            // Page names are joined with ", ", and the text from the last comma on is removed
            // before it is put into the message.
            if (lostpageList.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                lostpageList.ForEach(sub =>
                {
                    sb.AppendFormat("{0}, ", sub);
                });
                var lastIndex = sb.ToString().LastIndexOf(',');
                sb.Remove(lastIndex, sb.Length - lastIndex);

                string caption = DORVORIA.Common.ResourceCulture.GetString("PRODULT_NAME");
                System.Windows.Forms.MessageBox.Show(string.Format(DORVORIA.Common.ResourceCulture.GetString("DATA_WITHIN_BELOW_PAGE_NOT_FOUND"), sb), caption);
            }
        }


        /// <summary>
        /// For each processor it reads system values, then calibration values, then marks
        /// differences; the difference step must come last so that it compares two fresh sets of
        /// values.
        /// </summary>
        private void read_all_system_and_calibration()
        {
            if (null == this._pc_json_mgr || null == this._pc_json_mgr.processorList) { return; }
            foreach (var pageView in this._pc_json_mgr.processorList)
            {
                pageView.update_system_value();
                pageView.update_calibration_value();
                pageView.checkAndSetDiffColor();
            }
        }

        /// <summary>
        /// Reads synchronously on the UI thread, so the button is disabled for the whole read.
        /// </summary>
        private void btnRead_Click(object sender, EventArgs e)
        {
            this.btnRead.Enabled = false;
            this.read_all_system_and_calibration();
            this.btnRead.Enabled = true;
        }

        /// <summary>
        /// Copies system values into the calibration cells for every subclassification through
        /// batchSetCalibrationFromSystem_Float, skipping null classifications and null
        /// subclassifications.
        /// </summary>
        private void btnRestoreToSystemValue_Click(object sender, EventArgs e)
        {
            this.btnRestoreToSystemValue.Enabled = false;
            if (null != this._pc_json_mgr && null != this._pc_json_mgr.classificationList)
            {
                foreach (var classification in this._pc_json_mgr.classificationList)
                {
                    if (null == classification) { continue; }
                    foreach (var sub in classification.SubClassification)
                    {
                        if (null == sub) { continue; }
                        sub.batchSetCalibrationFromSystem_Float();
                    }
                }
            }
            this.btnRestoreToSystemValue.Enabled = true;
        }

        #endregion
    }
}
