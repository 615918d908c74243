/*
 * Main window of the tool: it builds the shared link, monitor and profile objects when
 * constructed, then on Load starts the UDS link with received frames routed to the slave monitor.
 * Load also starts the command list task, the heart-state thread, the alarm and real-time grids
 * and the table of embedded sub-forms. A one-second timer refreshes the global task manager and
 * hands its command list to the real-time and alarm views. Root and sub-tab selection events are
 * routed into _sub_forms by tab position, tracking the current page and sub-page. Model-ID events
 * from the heart thread are moved onto the UI thread to update profiles or close the form. Power
 * suspend and resume stop and restart the link, and closing tears everything down in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DORVORIA.ui_forms.infomation_and_status;
using DORVORIA.ui_forms.parameter_calibration;
using DORVORIA.ui_forms.force_control;
using DORVORIA.ui_forms.data_upload;
using DORVORIA.ui_forms.firmware_upgrade;
using DORVORIA.Common;
using DomenicDenicola.Extensions;
using uds_comm;
using static uds_comm.interop.UDSWrapper;
using SupportLibs;

using heart_state;
using modules;
using modules.realtime_infomation;
using slave_uds;
using supportLibsNet.json.appJson;
using models.app_config;
using models.color_config;
using models.bcu_model;
using models.slave_model;

using DORVORIA.modules;


namespace DORVORIA
{
    /**
     * @brief main form ui object
     **/
    public class Frmmain : MetroFramework.Forms.MetroForm
    {
        /// @brief form Frmmain singleton instance
        static volatile Frmmain _instance;

        /// <summary>
        /// Shared UDS link; started in Load and on resume, stopped on suspend and as the last step
        /// of closing.
        /// </summary>
        private readonly UDSComm udsComm;

        /// @brief UDS slave monitor.
        private readonly slaveUdsDataProcess slaveMonitor;

        /// @brief UDS comm. command list management.
        private readonly udsCmdListManager udsCmdListMgr;

        /// @brief CAN configuration object.
        private readonly Can_piParam_Type_Json canConfig;

        /// <summary>
        /// Updated from heart model-ID events; a failed update makes the form close.
        /// </summary>
        private readonly slaveModelListWithLrMap slaveModelMgr;

        /// <summary>
        /// Updated with the BCU model ID from heart events; a failed update makes the form close.
        /// </summary>
        private readonly bcuProfileManager bcuProfileMgr;

        /// @brief unified task manager
        private globalTaskManager globalTaskMgr;

        /// @brief heart frame process object.
        private heartStatePattern heartProcess;

        /// @brief real time infomation ui object.
        private realtimeInfomationUi rtProcessUi;

        /// @brief alarm process object.
        private global::modules.alarm_process.alarmProcessManager alarmProcessMgr;

        /// @brief form timer to get infomation from BCU
        private readonly System.Windows.Forms.Timer timer;

        /// @brief application command mutex, used to provide interface between other application.
        private overlapped_namepipe.duplex.overlappedNamedPipeDuplexAppMutex ovNamedPipeDuplexAppMutex;

        /// @brief embed form configuration enumeration
        private const int OverviewSubFormArrayId   = 0;
        /// <summary>
        /// Each value is both a root tab position in c1TabCtrl and an index into _sub_forms, so the
        /// tab order, these values and the append order in embed_form_setup must stay in step.
        /// </summary>
        private const int IsSubFormArrayId = 1;
        private const int CaliSubFormArrayId       = 2;
        private const int FcSubFormArrayId         = 3;
        private const int FirmwareUpgradeSubFormArrayId      = 4;
        private const int HostDataUploadSubArrayId     = 5;

        /// <summary>
        /// Root page whose sub-forms are shown, -1 until the first root selection; the sub-tab
        /// handlers use it to pick the group in _sub_forms.
        /// </summary>
        private int _current_selected_tab_page    = -1;
        private int _current_selected_sub_tab_page = -1;
        /// <summary>
        /// One entry per root tab page, filled by embed_form_setup in index order.
        /// </summary>
        private readonly List<SubFormsDataClass> _sub_forms = new List<SubFormsDataClass>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer spcBottom;
        private System.Windows.Forms.TableLayoutPanel tlpInfomation;
        private System.Windows.Forms.Label lblRealTimeInfomation;
        private System.Windows.Forms.Label lblAlarmNum;
        private System.Windows.Forms.Label lblRealTimeAlarm;
        private SourceGrid.Grid gridRTInfo;
        private SourceGrid.Grid gridAlarm;
        private C1.Win.C1Command.C1DockingTab c1TabCtrl;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage1;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage2;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage3;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage4;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage5;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private C1.Win.C1Command.C1DockingTab c1TabRtInfos;
        private C1.Win.C1Command.C1DockingTabPage tpIndBatteryInfo;
        private C1.Win.C1Command.C1DockingTabPage tpChargingStatus;
        private C1.Win.C1Command.C1DockingTabPage tpBMS;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tlpBottom;
        private System.Windows.Forms.TableLayoutPanel tlpMainStatus;
        private System.Windows.Forms.Label lblAppVersion;

        /// @brief singleton instance.
        public static Frmmain GetInstance()
        {
            // Creates the form on the first call and returns that same object on later calls.
            if (_instance == null)
            {
                _instance = new Frmmain();
            }

            return _instance;
        }

        /// @brief constructor
        public Frmmain()
        {
            // Builds the controls; the communication link is not started here but in Load.
            InitializeComponent();

            // start trace
            SupportLibs.TraceRedirect.AddTraceListener();

            // to enble c1 root tab change operation
            this.enableRootTabChange = true;  // enable by default

            // load CAN configuration
            canConfig = load_can_config_file();

            // construct slave monitor object
            slaveMonitor = new slaveUdsDataProcess();

            // configuration object instance
            AppConfiguration appConfig = AppConfiguration.getInstance();

            // construct an instance of udsComm object
            udsComm = UDSComm.getInstance();

            // construct command list manager.
            udsCmdListMgr = udsCmdListManager.getInstance();

            // enable uds trace when configured.
            if (appConfig != null)
            {
                // The trace setting is applied only when the configuration instance exists.
                udsComm.EnableUDSTrace = appConfig.enableUdsTrace;
            }

            // Both profile managers are fetched once here; heart_event_process later updates them
            // with new model IDs.
            bcuProfileMgr = bcuProfileManager.getInstance();
            slaveModelMgr = slaveModelListWithLrMap.getInstance();

            // The return value is not kept; the call only makes the calibration manager instance
            // exist from construction onward.
            global::modules.parameter_calibration.typedef.ParameterCalibration_Json_Manager.getInstance();

            // The tick handler is attached here, but the timer only runs between startTask(true)
            // and startTask(false).
            timer = new Timer { Interval = 1 * 1000 };
            timer.Tick += tmr_Tick;
        }

        /// <summary>
        /// Sets localized captions; called from Load, after the designer layout has applied its own
        /// resources.
        /// </summary>
        private void SetResourceCulture()
        {
            // Window title.
            this.Text = ResourceCulture.GetString("PRODULT_NAME");

            this.lblAlarmNum.Text = ResourceCulture.GetString("ALARM_NUM");
            this.lblRealTimeInfomation.Text = Common.ResourceCulture.GetString("KEY_REAL_TIME_INFO");
            lblRealTimeAlarm.Text = Common.ResourceCulture.GetString("REAL_TIME_ALARM_INFO");

            this.c1DockingTabPage1.Text = ResourceCulture.GetString("SYSTEM_OVERVIEW");
            this.c1DockingTabPage2.CaptionText = Common.ResourceCulture.GetString("REAL_TIME_INFO");
            this.c1DockingTabPage2.Text = Common.ResourceCulture.GetString("REAL_TIME_INFO");
            this.c1DockingTabPage3.Text = Common.ResourceCulture.GetString("PARAMETER_CALIBRATION");
            this.c1DockingTabPage4.Text = Common.ResourceCulture.GetString("FORCE_CONTROL");
            this.c1DockingTabPage5.Text = Common.ResourceCulture.GetString("FIRMWARE_UPGRADE");
            this.c1DockingTabPage6.Text = Common.ResourceCulture.GetString("HISTORY_DATA");

            this.tpChargingStatus.Text = ResourceCulture.GetString("CHARGE_STATE");
            this.tpIndBatteryInfo.Text = ResourceCulture.GetString("BATTERY_UNIT");
        }

        /// <summary>
        /// Handler passed to the named-pipe app mutex server; it can run off the UI thread, so
        /// Invoke moves show_me onto the thread that owns the window.
        /// </summary>
        private void on_app_mutex_server_handler(object sender, EventArgs e)
        {
            this.Invoke(() => { show_me(); }); // put call in main ui thread.
        }

        /// <summary>
        /// Order matters: the alarm manager, real-time view and global task manager must exist
        /// before startTask starts the timer whose tick uses them. The sub-form table must exist
        /// before the heart thread can raise a model-ID event, which rebuilds
        /// _sub_forms[IsSubFormArrayId].
        /// </summary>
        private void frmmain_Load(object sender, EventArgs e)
        {
            // set form text.
            SetResourceCulture();

            // get the name of current application assembly.
            string toolName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

            // construct the overlapped named pipe duplex app mutex server.
            ovNamedPipeDuplexAppMutex = new overlapped_namepipe.duplex.overlappedNamedPipeDuplexAppMutex(toolName, on_app_mutex_server_handler, null);

            // start the app mutex server.
            ovNamedPipeDuplexAppMutex.startServer();

            // set application version.
            lblAppVersion.Text = string.Format(ResourceCulture.GetString("COPYRIGHT_AND_VERSION"), get_companey_name(), get_app_version_infomation());

            // initialize power mode change event
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            // Both section headers take the configured tab header color, replacing the designer's
            // fixed color.
            AppColorConfig colorConfig = AppColorConfig.getInstance();
            if (colorConfig != null)
            {
                this.lblRealTimeAlarm.BackColor = colorConfig.c1TabHeaderBackColor;
                this.lblRealTimeInfomation.BackColor = colorConfig.c1TabHeaderBackColor;
            }

            // start slaveMonitor process; on Cancel the form closes without starting any task.
            if (!start_uds_comm())
            {
                this.Close();
                return;
            }

            // start UDS command list task
            this.udsCmdListMgr.startTask();

            // enable root tab change.
            this.enableRootTabChange = true;

            // get an instance of heart state process object.
            this.heartProcess = new heartStatePattern(this.udsComm);

            // construct an instance of the alarm process manager.
            this.alarmProcessMgr = new global::modules.alarm_process.alarmProcessManager(this.gridAlarm, this.lblAlarmNum);
            // Grid background follows the first root tab page, or white when there is none.
            this.alarmProcessMgr.init(this.udsComm, this.get_tab_page_back_color());

            // construct an instance of the global manager
            this.globalTaskMgr = new globalTaskManager();

            // construct an instance of realtimeInfomationUi.
            this.rtProcessUi = new realtimeInfomationUi(this.gridRTInfo, this.udsComm, this.get_tab_page_back_color());

            // initialize device models.
            devModelData devModel = this.heartProcess.initDevModels();
            
            // Subscribed before startTask starts the heart thread, so events raised by that thread
            // reach this form.
            this.heartProcess.onModelIdChangedEvent += new EventHandler(form_OnHeartEvent);

            // setup embed form configuration
            embed_form_setup();

            // start all task
            startTask(true, devModel);
        }

        /// <summary>
        /// The form is not resizable, so when it is larger than the screen's working area it is
        /// maximized to fit.
        /// </summary>
        private void frmmain_Shown(object sender, EventArgs e)
        {
            // Load closes the form when the link does not start; Mono still raises Shown then.
            if (this.IsDisposed)
            {
                return;
            }

            Rectangle local_rect = Screen.GetWorkingArea(this);
            if ((this.Width > local_rect.Width) || (this.Height > local_rect.Height))
            {
                this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            }

            // Setting -1 first makes the assignment of 0 a real change even if 0 was already
            // selected, so root_tab_sel_index_changed runs and shows the overview sub-form; with
            // _current_selected_tab_page still -1 it is not skipped.
            c1TabCtrl.SelectedIndex = -1;            // reset to -1
            c1TabCtrl.SelectedIndex = OverviewSubFormArrayId;   // select the overview TabPage
        }

        private void frmmain_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the background image 140 px in from the right edge and 65 px down; e.g. a
            // width of 1280 gives a left padding of 1140. This also replaces the designer's
            // padding of 220 and size of 50.
            this.BackImagePadding = new Padding(this.Width - 140, 65, 0, 0);
            this.BackMaxSize = 100;
        }

        /// <summary>
        /// Power events are unhooked first so a resume during shutdown cannot restart the link.
        /// Timer, tasks and threads stop next, then event handlers, the command list task and the
        /// sub-forms, and the link stops last, after everything that sends over it.
        /// </summary>
        private void frmmain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // remove handler
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

            // stop al task
            startTask(false, null);

            // Null when Load did not get to create it.
            if (this.alarmProcessMgr != null)
            {
                this.alarmProcessMgr.removeAllAlarmEvents();
            }

            // Null when Load did not get to create it.
            if (this.rtProcessUi != null)
            {
                this.rtProcessUi.removeAllRealTimeInfomationEvents();
            }

            // stop UDS cmd. task
            this.udsCmdListMgr.stopTask();

            // close all sub forms
            close_all_sub_forms();
            
            // stop slave monitor
            this.udsComm.Stop();
        }

        private void frmmain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Retries starting the link until it succeeds or the user picks Cancel in the Retry/Cancel
        /// box; returns false on Cancel with the link left stopped.
        /// </summary>
        private bool start_uds_comm()
        {
            string caption = ResourceCulture.GetString("PRODULT_NAME");
            string message = ResourceCulture.GetString("CAN_OPEN_FAIL_MESSAGE");

            while(udsComm.Start(this.canConfig, this.slaveMonitor.rx_indication_cbk) == false)
            {
                if (MessageBox.Show(message, caption, MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * @brief power mode change event callback
         */
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Only Suspend and Resume are handled; other power mode changes leave the link as it
            // is.
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                //
                // suspend mode
                //
                udsComm.Stop();
            }
            else if(e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                //
                // wake up from suspend mode.
                //
                start_uds_comm();
            }
        }

        /// @brief show/hide resident panel
        public void showResidentPanel(bool bShow)
        {
        }

        /// @brief get a pointer to realTimeInfomationUi object
        public realtimeInfomationUi getRealTimeInfoUi()
        {
            // Null until Load has run.
            return this.rtProcessUi;
        }

        /// @brief get a pointer to alarmProcessManager object.
        public global::modules.alarm_process.alarmProcessManager getAlarmProcessMgr()
        {
            return this.alarmProcessMgr;
        }

        /// @brief set slave time and RTC time.
        public bool setRtcTime(DateTime dt)
        {
            // Delegates to the real-time view, so it can only be used after Load has created it.
            return (this.rtProcessUi.setRtcTime(dt));
        }

        /// @brief get a pointer to heart state processor.
        public heartStatePattern getHeartProcessor()
        {
            return this.heartProcess;
        }

        /// <summary>
        /// Returns the monitor whose rx_indication_cbk receives the link's frames.
        /// </summary>
        public slaveUdsDataProcess getSlaveDataProcess()
        {
            return this.slaveMonitor;
        }

        /// @brief get can configuration object.
        public Can_piParam_Type_Json getCanConfig()
        {
            return canConfig;
        }

        /// <summary>
        /// When false, root_tab_sel_index_changing cancels every root tab switch; it is set true
        /// both in the constructor and in Load.
        /// </summary>
        public bool enableRootTabChange
        {
            get; set;
        }

        /// <summary>
        /// First root page's background, or white when the root tab control has no pages.
        /// </summary>
        private Color get_tab_page_back_color()
        {
            if(c1TabCtrl.TabPages.Count != 0) // is not empty
            {
                return this.c1TabCtrl.TabPages[0].BackColor;
            }

            return Color.White;
        }


        /// <summary>
        /// Runs on the UI thread. Both updates are always attempted, since each result is stored
        /// before the check.
        /// </summary>
        private void heart_event_process(modelIdChangedEventArgs args)
        {
            bool bcuUpdated = bcuProfileMgr.updateModel(args.bcuModelId);
            bool slaveUpdated = slaveModelMgr.updateSlaveList(args.bcuModelId, args.slaveModelIdList);

            // On a failed update the heart thread is stopped so no further events arrive; Close
            // then runs the normal FormClosing teardown.
            if (!bcuUpdated || !slaveUpdated)
            {
                this.heartProcess.stopHeartThread();
                string caption = ResourceCulture.GetString("PRODULT_NAME");
                MessageBox.Show(ResourceCulture.GetString("EXITING_UPON_CONFIG_ERROR"), caption);
                this.Close();
                return;
            }

            // Rebuilds the real-time info group so its sub-forms match the new model list.
            this._sub_forms[IsSubFormArrayId].rebuid_sub_forms(null);
        }

        /// <summary>
        /// Raised from the heart thread; the work is moved onto the UI thread because it touches
        /// sub-forms and can close the form.
        /// </summary>
        private void form_OnHeartEvent(object sender, EventArgs e)
        {
            modelIdChangedEventArgs args = e as modelIdChangedEventArgs;

            this.Invoke(() => { heart_event_process(args); });
        }

        /// <summary>
        /// update runs first so both views read the same, freshly refreshed command list on this
        /// tick.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {
            this.globalTaskMgr.update();

            this.rtProcessUi.update(this.globalTaskMgr.cmdList);
            this.alarmProcessMgr.update(this.globalTaskMgr.cmdList);
        }

        /**
         * @brief start task.
         */
        public void startTask(bool bSetToRun, devModelData devModel = null)
        {
            // The heart thread is started only when it is not already running, so calling
            // startTask(true) again does not start it twice; devModel is used only at that start.
            if (bSetToRun == true)
            {
                if (this.heartProcess != null && !this.heartProcess.isHeartThreadStarted)
                {
                    this.heartProcess.startHeartThread(devModel);
                }

                this.globalTaskMgr.startTask();
                this.timer.Start();
            }
            else
            {
                // Stopping also clears the active alarms and stops the heart thread; the alarm and
                // heart objects are checked because they exist only after Load.
                if (this.globalTaskMgr != null)
                {
                    this.globalTaskMgr.stopTask();
                }
                this.timer.Stop();

                if (this.alarmProcessMgr != null)
                {
                    this.alarmProcessMgr.stopAlarmThreadAndClearAlarm();
                }

                if (this.heartProcess != null)
                {
                    this.heartProcess.stopHeartThread();
                }
            }
        }


        /// @brief setup embed form and tab page.
        private void embed_form_setup()
        {
            // Clearing first keeps a repeated call from appending a second set and shifting every
            // index.
            this._sub_forms.Clear();
            SubFormsDataClass sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] {this.c1TabCtrl}, OverviewSubFormArrayId, 
                new EventHandler(sub_tab_sel_index_changed), 
                new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                new Form[] {new IS_BatterySystemInfo() },
                new string[] {ResourceCulture.GetString("SYSTEM_OVERVIEW") });

            _sub_forms.Add(sub_forms);

            // The real-time info group gets both the root tab control and c1TabRtInfos, and its
            // three forms and captions follow that tab control's page order: battery unit,
            // charging state, BMS.
            sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] { this.c1TabCtrl, this.c1TabRtInfos },
                    IsSubFormArrayId, new EventHandler(sub_tab_sel_index_changed), new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                    new Form[] { new IS_IndBatteryInfo(), new IS_ChargingStatus(), new IS_BMS() },
                    new string[] { ResourceCulture.GetString("UNITINFO"), ResourceCulture.GetString("CHARGE_STATE"), "BMS" });

            _sub_forms.Add(sub_forms);

            sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] { this.c1TabCtrl },
                 CaliSubFormArrayId, new EventHandler(sub_tab_sel_index_changed), new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                 new Form[] { new Parameter_Form_Base() },
                 new string[] { ResourceCulture.GetString("PARAMETER_CALIBRATION") });

            _sub_forms.Add(sub_forms);

            sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] {this.c1TabCtrl},
                 FcSubFormArrayId, new EventHandler(sub_tab_sel_index_changed), new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                 new Form[] {new frmForceControl() },
                 new string[] {ResourceCulture.GetString("FORCE_CONTROL") });
            _sub_forms.Add(sub_forms);

            sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] { this.c1TabCtrl },
                 FirmwareUpgradeSubFormArrayId, new EventHandler(sub_tab_sel_index_changed), new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                 new Form[] { new firmwareUpgradeForm() },
                 new string[] { ResourceCulture.GetString("FIRMWARE_UPGRADE") });
            _sub_forms.Add(sub_forms);

            sub_forms = new SubFormsDataClass(new C1.Win.C1Command.C1DockingTab[] { this.c1TabCtrl },
                 HostDataUploadSubArrayId, new EventHandler(sub_tab_sel_index_changed), new C1.Win.C1Command.SelectedIndexChangingEventHandler(sub_tab_sel_index_changing),
                 new Form[] { new DataUploadForm() },
                 new string[] { ResourceCulture.GetString("HISTORY_DATA") });
            _sub_forms.Add(sub_forms);
        }
        
        /// <summary>
        /// During Changing, SelectedIndex is still the page being left, so that page's sub-forms
        /// are hidden; -1 is passed as the sub-tab index.
        /// </summary>
        private void root_tab_sel_index_changing(object sender, C1.Win.C1Command.SelectedIndexChangingEventArgs e)
        {
            if(this.enableRootTabChange == false)
            {
                e.Cancel = true;  // cancel change
                return;
            }

            //
            // hide sub-tab page
            //
            C1.Win.C1Command.C1DockingTab tab = sender as C1.Win.C1Command.C1DockingTab;

            // Nothing is selected yet, as during the -1 reset in frmmain_Shown, so there is
            // nothing to hide.
            if(tab.SelectedIndex < 0)
            {
                return; // do nothing
            }

            this._sub_forms[tab.SelectedIndex].hideSubForm(tab.SelectedIndex, -1);
        }

        /// <summary>
        /// Every root page opens at sub-tab 0; reselecting the page already shown is ignored so its
        /// sub-forms are not shown twice.
        /// </summary>
        private void root_tab_sel_index_changed(object sender, EventArgs e)
        {
            //
            // show selected sub-tab page
            //
            C1.Win.C1Command.C1DockingTab tab = sender as C1.Win.C1Command.C1DockingTab;

            if (tab.SelectedIndex < 0)
            {
                return; // do nothing
            }

            if(this._current_selected_tab_page == tab.SelectedIndex)
            {
                return;
            }

            this._current_selected_tab_page = tab.SelectedIndex;
            this._current_selected_sub_tab_page = 0;
            this._sub_forms[tab.SelectedIndex].showSubForm(tab.SelectedIndex, this._current_selected_sub_tab_page);
        }

        /// <summary>
        /// Hides the current group's sub-form at the sub-tab being left; skipped until a root page
        /// has been shown.
        /// </summary>
        private void sub_tab_sel_index_changing(object sender, C1.Win.C1Command.SelectedIndexChangingEventArgs e)
        {
            //
            // hide sub-tab page
            //
            C1.Win.C1Command.C1DockingTab tab = sender as C1.Win.C1Command.C1DockingTab;
            if (tab.SelectedIndex < 0 || this._current_selected_tab_page < 0)
            {
                return; // do nothing
            }

            this._sub_forms[this._current_selected_tab_page].hideSubForm(this._current_selected_tab_page, tab.SelectedIndex);
            
        }

        /// <summary>
        /// Shows the current group's sub-form at the new sub-tab and records it. Example: on page
        /// 1, moving from battery unit to charging calls hideSubForm(1, 0) during Changing and then
        /// showSubForm(1, 1) here, leaving the sub-page at 1.
        /// </summary>
        private void sub_tab_sel_index_changed(object sender, EventArgs e)
        {
            //
            // show selected sub-tab page
            //
            C1.Win.C1Command.C1DockingTab tab = sender as C1.Win.C1Command.C1DockingTab;
            if (tab.SelectedIndex < 0)
            {
                return; // do nothing
            }
            this._sub_forms[this._current_selected_tab_page].showSubForm(this._current_selected_tab_page, tab.SelectedIndex);

            this._current_selected_sub_tab_page = tab.SelectedIndex;
        }


        /// @brief overload of Dispose method.
        protected override void Dispose(bool disposing)
        {
            // Only the designer component container is disposed here; sub-forms are closed during
            // FormClosing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// @brief close all sub forms of embeded form controls.
        private void close_all_sub_forms()
        {
            // Null entries in the list are skipped.
            if(this._sub_forms == null)
            {
                return; // do nothing
            }

            foreach(SubFormsDataClass sub in this._sub_forms)
            {
                if(sub == null)
                {
                    continue;
                }

                sub.closeSubForms();
            }
        }

        /// <summary>
        /// Splits the entry assembly's informational version on spaces: the first token is the
        /// version, and if the second token contains '=', the text after its first '=' is appended
        /// in full-width parentheses. Example: "1.2.3 branch=dev" gives "1.2.3（dev）", "1.2.3 abc"
        /// gives "1.2.3", and no attribute gives an empty string.
        /// </summary>
        private string get_app_version_infomation()
        {
            System.Reflection.AssemblyInformationalVersionAttribute informational_version =
                    Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(System.Reflection.AssemblyInformationalVersionAttribute))
                    as System.Reflection.AssemblyInformationalVersionAttribute;

            if (informational_version == null)
            {
                return string.Empty;
            }

            string[] splits = informational_version.InformationalVersion.Split(' ');
            if (splits.Length <= 1)
            {
                return splits[0];
            }

            string version = splits[0];
            string[] branch = splits[1].Split('=');
            if (branch.Length > 1)
            {
                version += string.Format("（{0}）", branch[1]);
            }

            return version;
        }

        /// <summary>
        /// Company of the entry assembly, or an empty string when the attribute is missing; used
        /// together with the version in the bottom label.
        /// </summary>
        private string get_companey_name()
        {
            System.Reflection.AssemblyCompanyAttribute companey_attr =
                    Attribute.GetCustomAttribute(System.Reflection.Assembly.GetEntryAssembly(), typeof(System.Reflection.AssemblyCompanyAttribute))
                    as System.Reflection.AssemblyCompanyAttribute;
            if (companey_attr == null)
            {
                return string.Empty;
            }

            return companey_attr.Company;
        }

        /// <summary>
        /// Restores a minimized window, then sets TopMost and puts back its previous value, which
        /// brings the window to the front without leaving it top-most.
        /// </summary>
        private void show_me()
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }


            //get our current "TopMost" value (ours will always be false though)
            bool top = TopMost;

            
            TopMost = true;

            //revert to whatever it was before (which should be false)
            TopMost = top;
        }

        /// <summary>
        /// Static so the configuration can be read without a form instance; the path is relative to
        /// Program.appBasePath.
        /// </summary>
        public static Can_piParam_Type_Json load_can_config_file()
        {
            string cfgFile = Path.Combine(Program.appBasePath, "net_libs\\uds_config.json");
            return Can_piParam_Type_Json.readFromJsonFile(cfgFile);
        }

        /// <summary>
        /// Writes to the same path load_can_config_file reads, so the saved configuration is the
        /// one the next construction loads; returns writeToFile's result.
        /// </summary>
        public static bool save_can_config_file(Can_piParam_Type_Json canConfig)
        {
            string cfgFile = Path.Combine(Program.appBasePath, "net_libs\\uds_config.json");
            return canConfig.writeToFile(cfgFile);
        }

        /// <summary>
        /// Designer layout; the root tab and form lifecycle handlers are wired here, while the
        /// sub-tab handlers are handed to SubFormsDataClass in embed_form_setup.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frmmain));
            this.spcBottom = new System.Windows.Forms.SplitContainer();
            this.c1TabCtrl = new C1.Win.C1Command.C1DockingTab();
            this.c1DockingTabPage1 = new C1.Win.C1Command.C1DockingTabPage();
            this.c1DockingTabPage2 = new C1.Win.C1Command.C1DockingTabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.c1TabRtInfos = new C1.Win.C1Command.C1DockingTab();
            this.tpIndBatteryInfo = new C1.Win.C1Command.C1DockingTabPage();
            this.tpChargingStatus = new C1.Win.C1Command.C1DockingTabPage();
            this.tpBMS = new C1.Win.C1Command.C1DockingTabPage();
            this.c1DockingTabPage3 = new C1.Win.C1Command.C1DockingTabPage();
            this.c1DockingTabPage4 = new C1.Win.C1Command.C1DockingTabPage();
            this.c1DockingTabPage5 = new C1.Win.C1Command.C1DockingTabPage();
            this.c1DockingTabPage6 = new C1.Win.C1Command.C1DockingTabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tlpInfomation = new System.Windows.Forms.TableLayoutPanel();
            this.gridAlarm = new SourceGrid.Grid();
            this.lblAlarmNum = new System.Windows.Forms.Label();
            this.lblRealTimeAlarm = new System.Windows.Forms.Label();
            this.lblRealTimeInfomation = new System.Windows.Forms.Label();
            this.gridRTInfo = new SourceGrid.Grid();
            this.tlpBottom = new System.Windows.Forms.TableLayoutPanel();
            this.tlpMainStatus = new System.Windows.Forms.TableLayoutPanel();
            this.lblAppVersion = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.spcBottom)).BeginInit();
            this.spcBottom.Panel1.SuspendLayout();
            this.spcBottom.Panel2.SuspendLayout();
            this.spcBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1TabCtrl)).BeginInit();
            this.c1TabCtrl.SuspendLayout();
            this.c1DockingTabPage2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1TabRtInfos)).BeginInit();
            this.c1TabRtInfos.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tlpInfomation.SuspendLayout();
            this.tlpBottom.SuspendLayout();
            this.tlpMainStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // spcBottom
            // 
            resources.ApplyResources(this.spcBottom, "spcBottom");
            this.spcBottom.Name = "spcBottom";
            // 
            // spcBottom.Panel1
            // 
            this.spcBottom.Panel1.Controls.Add(this.c1TabCtrl);
            // 
            // spcBottom.Panel2
            // 
            this.spcBottom.Panel2.Controls.Add(this.tableLayoutPanel2);
            // 
            // c1TabCtrl
            // 
            this.c1TabCtrl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage1);
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage2);
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage3);
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage4);
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage5);
            this.c1TabCtrl.Controls.Add(this.c1DockingTabPage6);
            resources.ApplyResources(this.c1TabCtrl, "c1TabCtrl");
            this.c1TabCtrl.Name = "c1TabCtrl";
            this.c1TabCtrl.TabLook = C1.Win.C1Command.ButtonLookFlags.Office2007;
            this.c1TabCtrl.TabsCanFocus = false;
            this.c1TabCtrl.TabsSpacing = 1;
            this.c1TabCtrl.TabStyle = C1.Win.C1Command.TabStyleEnum.VS2012;
            this.c1TabCtrl.Tag = "根Tab控件";
            this.c1TabCtrl.VisualStyle = C1.Win.C1Command.VisualStyle.Office2010Blue;
            this.c1TabCtrl.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2010Blue;
            this.c1TabCtrl.SelectedIndexChanging += new C1.Win.C1Command.SelectedIndexChangingEventHandler(this.root_tab_sel_index_changing);
            this.c1TabCtrl.SelectedIndexChanged += new System.EventHandler(this.root_tab_sel_index_changed);
            // 
            // c1DockingTabPage1
            // 
            resources.ApplyResources(this.c1DockingTabPage1, "c1DockingTabPage1");
            this.c1DockingTabPage1.Name = "c1DockingTabPage1";
            // 
            // c1DockingTabPage2
            // 
            resources.ApplyResources(this.c1DockingTabPage2, "c1DockingTabPage2");
            this.c1DockingTabPage2.Controls.Add(this.tableLayoutPanel1);
            this.c1DockingTabPage2.Name = "c1DockingTabPage2";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.c1TabRtInfos, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // c1TabRtInfos
            // 
            this.c1TabRtInfos.Controls.Add(this.tpIndBatteryInfo);
            this.c1TabRtInfos.Controls.Add(this.tpChargingStatus);
            this.c1TabRtInfos.Controls.Add(this.tpBMS);
            resources.ApplyResources(this.c1TabRtInfos, "c1TabRtInfos");
            this.c1TabRtInfos.Name = "c1TabRtInfos";
            this.c1TabRtInfos.TabsCanFocus = false;
            this.c1TabRtInfos.TabsSpacing = 1;
            this.c1TabRtInfos.TabStyle = C1.Win.C1Command.TabStyleEnum.VS2012;
            this.c1TabRtInfos.Tag = "实时信息Tab控件";
            this.c1TabRtInfos.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2010Blue;
            // 
            // tpIndBatteryInfo
            // 
            resources.ApplyResources(this.tpIndBatteryInfo, "tpIndBatteryInfo");
            this.tpIndBatteryInfo.Name = "tpIndBatteryInfo";
            // 
            // tpChargingStatus
            // 
            resources.ApplyResources(this.tpChargingStatus, "tpChargingStatus");
            this.tpChargingStatus.Name = "tpChargingStatus";
            // 
            // tpBMS
            // 
            resources.ApplyResources(this.tpBMS, "tpBMS");
            this.tpBMS.Name = "tpBMS";
            // 
            // c1DockingTabPage3
            // 
            resources.ApplyResources(this.c1DockingTabPage3, "c1DockingTabPage3");
            this.c1DockingTabPage3.Name = "c1DockingTabPage3";
            // 
            // c1DockingTabPage4
            // 
            resources.ApplyResources(this.c1DockingTabPage4, "c1DockingTabPage4");
            this.c1DockingTabPage4.Name = "c1DockingTabPage4";
            // 
            // c1DockingTabPage5
            // 
            resources.ApplyResources(this.c1DockingTabPage5, "c1DockingTabPage5");
            this.c1DockingTabPage5.Name = "c1DockingTabPage5";
            // 
            // c1DockingTabPage6
            // 
            resources.ApplyResources(this.c1DockingTabPage6, "c1DockingTabPage6");
            this.c1DockingTabPage6.Name = "c1DockingTabPage6";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tlpInfomation, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tlpInfomation
            // 
            resources.ApplyResources(this.tlpInfomation, "tlpInfomation");
            this.tlpInfomation.Controls.Add(this.gridAlarm, 0, 3);
            this.tlpInfomation.Controls.Add(this.lblAlarmNum, 0, 4);
            this.tlpInfomation.Controls.Add(this.lblRealTimeAlarm, 0, 2);
            this.tlpInfomation.Controls.Add(this.lblRealTimeInfomation, 0, 0);
            this.tlpInfomation.Controls.Add(this.gridRTInfo, 0, 1);
            this.tlpInfomation.Name = "tlpInfomation";
            // 
            // gridAlarm
            // 
            this.gridAlarm.AutoStretchColumnsToFitWidth = true;
            resources.ApplyResources(this.gridAlarm, "gridAlarm");
            this.gridAlarm.EnableSort = false;
            this.gridAlarm.Name = "gridAlarm";
            this.gridAlarm.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.gridAlarm.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.gridAlarm.TabStop = true;
            this.gridAlarm.ToolTipText = "";
            // 
            // lblAlarmNum
            // 
            this.lblAlarmNum.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblAlarmNum, "lblAlarmNum");
            this.lblAlarmNum.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblAlarmNum.Name = "lblAlarmNum";
            // 
            // lblRealTimeAlarm
            // 
            this.lblRealTimeAlarm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(188)))), ((int)(((byte)(123)))));
            resources.ApplyResources(this.lblRealTimeAlarm, "lblRealTimeAlarm");
            this.lblRealTimeAlarm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblRealTimeAlarm.Name = "lblRealTimeAlarm";
            // 
            // lblRealTimeInfomation
            // 
            this.lblRealTimeInfomation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(188)))), ((int)(((byte)(123)))));
            resources.ApplyResources(this.lblRealTimeInfomation, "lblRealTimeInfomation");
            this.lblRealTimeInfomation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblRealTimeInfomation.Name = "lblRealTimeInfomation";
            // 
            // gridRTInfo
            // 
            this.gridRTInfo.AutoStretchColumnsToFitWidth = true;
            resources.ApplyResources(this.gridRTInfo, "gridRTInfo");
            this.gridRTInfo.EnableSort = false;
            this.gridRTInfo.Name = "gridRTInfo";
            this.gridRTInfo.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.gridRTInfo.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.gridRTInfo.TabStop = true;
            this.gridRTInfo.ToolTipText = "";
            // 
            // tlpBottom
            // 
            resources.ApplyResources(this.tlpBottom, "tlpBottom");
            this.tlpBottom.Controls.Add(this.spcBottom, 1, 0);
            this.tlpBottom.Controls.Add(this.tlpMainStatus, 1, 1);
            this.tlpBottom.Name = "tlpBottom";
            // 
            // tlpMainStatus
            // 
            this.tlpMainStatus.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tlpMainStatus, "tlpMainStatus");
            this.tlpMainStatus.Controls.Add(this.lblAppVersion, 1, 0);
            this.tlpMainStatus.Name = "tlpMainStatus";
            // 
            // lblAppVersion
            // 
            resources.ApplyResources(this.lblAppVersion, "lblAppVersion");
            this.lblAppVersion.Name = "lblAppVersion";
            // 
            // Frmmain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackImage = global::DORVORIA.Properties.Resources.peltelio_7d_592;
            this.BackImagePadding = new System.Windows.Forms.Padding(220, 30, 0, 0);
            this.BackMaxSize = 50;
            this.Controls.Add(this.tlpBottom);
            this.MaximizeBox = false;
            this.Name = "Frmmain";
            this.Resizable = false;
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.TextAlign = MetroFramework.Forms.MetroFormTextAlign.Center;
            this.TitleFont = new System.Drawing.Font("Segoe UI Light", 32F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmmain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmmain_FormClosed);
            this.Load += new System.EventHandler(this.frmmain_Load);
            this.Shown += new System.EventHandler(this.frmmain_Shown);
            this.SizeChanged += new System.EventHandler(this.frmmain_SizeChanged);
            this.spcBottom.Panel1.ResumeLayout(false);
            this.spcBottom.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spcBottom)).EndInit();
            this.spcBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1TabCtrl)).EndInit();
            this.c1TabCtrl.ResumeLayout(false);
            this.c1DockingTabPage2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1TabRtInfos)).EndInit();
            this.c1TabRtInfos.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tlpInfomation.ResumeLayout(false);
            this.tlpBottom.ResumeLayout(false);
            this.tlpMainStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
