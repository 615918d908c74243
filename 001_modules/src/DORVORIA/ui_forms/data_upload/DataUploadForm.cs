/*
 * Lets the user browse and export history and fault records read from a connected device. Showing
 * the form pauses the main window's task, opens a wait dialog and asks dataUploadUi to enter data
 * mode. bw_mode_changed_event then sizes flashPageDataList, starts the background page read and
 * requests the first page. The Prev and Next buttons move through flashPageDataList and redraw the
 * grid through dataUploadGridUi. Export writes CSV files into a timestamped temp subfolder, either
 * from pages already in memory or from a ranged device read, then a BackgroundWorker runs
 * csv_to_xls.exe. dataUploadUi.debugPauseReading is set while an export runs and cleared on every
 * way out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using embed_form;
using modules.realtime_infomation;
using DORVORIA.Common;
using modules.data_upload.business;
using models.flash_partition_model;
using support.enumextension;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using DomenicDenicola.Extensions;
using uds_comm;
using AnimatedProgressIndicator;
using modules.data_upload.export;
using modules.data_upload.data_parsing;
using System.IO;
using modules.data_upload.grid_ui;
using System.Threading;
using System.Diagnostics.Contracts;



namespace DORVORIA.ui_forms.data_upload
{
    public class DataUploadForm : EmbededForm
    {
        /// <summary>
        /// File filter for the save dialog. It offers only .xlsx, which is what csv_to_xls.exe is
        /// asked to write.
        /// </summary>
        private const string _xls_save_ext_string = "xls files(*.xlsx)|*.xlsx";
        /// <summary>
        /// Root of the per-export CSV subfolders. The constructor sets it and makes sure it exists.
        /// </summary>
        private readonly string _temp_save_parent_folder;
        private readonly flashPartitionModel _model;
        /// <summary>
        /// Target .xlsx path for a ranged or all-records export. It is kept here because the
        /// conversion starts later, in user_data_parse_finished_event_handler.
        /// </summary>
        private string _user_export_xls_path;
        /// <summary>
        /// Non-null only while a ranged read is being exported.
        /// user_data_parse_record_event_handler drops incoming records whenever this is null.
        /// </summary>
        private dataUploadExport _user_data_exporter;
        private dataUploadParsingWorker _parsing_worker;
        private dataUploadUi _data_upload_ui;  //界面回调的操作
        private flashPageDataList _page_data_list;  //历史故障记录一页页的数据
        private dataUploadGridUi _grid_ui_process;  //故障显示列表的操作
        private UDSComm _uds_comm;  //eeprom读取和上传通讯
        private Frmmain _frm_main;  //设备进入主窗口
        /// <summary>
        /// Read progress as a fraction. user_data_read_waiting_cb multiplies it by 100 for display.
        /// </summary>
        private float _user_data_read_percent; //历史故障记录读取过程中的百分比
        private int _user_data_debug_all_sections_num;//debug历史数据个数
        /// <summary>
        /// At most one conversion worker runs at a time, because startXlsxExport refuses to start
        /// while this one is busy.
        /// </summary>
        private BackgroundWorker _xlsx_export_worker;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpBottom;
        private System.Windows.Forms.TableLayoutPanel tlpCaption;
        private ControlLibs.TextProgressBar progressBar1;
        private System.Windows.Forms.Label lblStatusInfo;
        private C1.Win.C1Input.C1Button btnReadPrev;
        private C1.Win.C1Input.C1Button btnReadNext;
        private C1.Win.C1Command.C1DockingTab tabCsvData;
        private C1.Win.C1Command.C1DockingTabPage c1DockingTabPage1;
        private C1.Win.C1Input.C1Button btnExport;
        private C1.Win.C1Input.C1Button btnErase;
        private System.Windows.Forms.Label lblPageId;

        public DataUploadForm()
        {
            InitializeComponent();
            _model = flashPartitionModel.getInstance();
            // The path ends in a backslash, so create_common_temp_sub_folder can append a
            // subfolder name directly.
            _temp_save_parent_folder = string.Format("{0}history_data_temp\\", Program.systemApplicationDataPathAppSub);
            if (!Directory.Exists(_temp_save_parent_folder))
            {
                Directory.CreateDirectory(_temp_save_parent_folder);
            }
        }

        private void SetResourceCulture()
        {
            btnReadPrev.Text = ResourceCulture.GetString("PREVIOUSPAGE");
            btnReadNext.Text = ResourceCulture.GetString("NEXTPAGE");
            btnExport.Text = ResourceCulture.GetString("EXPORT_RECORD");
        }

        /// <summary>
        /// Creates the collaborators once the form loads. The parsed-record event is wired twice:
        /// to the page list for browsing, and to the export handler, which only keeps records while
        /// an export is active.
        /// </summary>
        private void form_Load(object sender, EventArgs e)
        {
            SetResourceCulture();
            _uds_comm = UDSComm.getInstance();
            _frm_main = Frmmain.GetInstance();
            _data_upload_ui = new dataUploadUi(_uds_comm);
            _page_data_list = new flashPageDataList(_model, this);
            _parsing_worker = dataUploadParsingWorker.loadTypeList();
            _grid_ui_process = new dataUploadGridUi(tabCsvData, this);

            _grid_ui_process.initTabCtrl();
            _data_upload_ui.onFlashDataParseRecordEvent += _page_data_list.addRecordEventHandler;
            _data_upload_ui.onRangeDataParseRecordEvent += user_data_parse_record_event_handler;
        }

        /// <summary>
        /// Hiding the form stops the page read and the heartbeat before the device leaves data
        /// mode, so no read keeps running against it, and then resumes the main window's task.
        /// closingFlag skips all of this while the form is closing.
        /// </summary>
        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (base.closingFlag)
                return;
            if (!Visible)
            {
                _data_upload_ui.stopPageRead();
                _data_upload_ui.stopDataModeHeart();

                _grid_ui_process.clearAllGridTable();
                _data_upload_ui.exitDataMode();
                _frm_main.startTask(true, null);
            }
            else
            {
                lblPageId.Text = string.Empty;
                // Paging and export stay disabled until the first page arrives in
                // asyncGetFirstPageDataCallBack.
                btnReadNext.Enabled = btnReadPrev.Enabled = btnExport.Enabled = false;

                // The first delegate always returns false, so this dialog stays open until
                // tryClose is called. It is passed to startEnterDataMode and comes back as
                // result[5] in bw_mode_changed_event.
                var waitDlg = waitForm.asyncShowDialog(this, () =>
                {
                    return false;
                }, () =>
                {
                    return ResourceCulture.GetString("WAIT_FOR_ENTER_DATA_MODE");
                }, () => { return ""; }, -1, false, null);


                // The main task is paused before data mode is entered, and restarted with true
                // when the form is hidden.
                _frm_main.startTask(false, null);
                dataUploadUi.debugPauseReading = false;
                // Uses the same MaxValue reset as bw_mode_changed_event when no history is to be
                // read, so no pages from an earlier visit remain.
                _page_data_list.init(UInt32.MaxValue, UInt32.MaxValue, null);
                _data_upload_ui.startEnterDataMode(bw_mode_changed_event, true, waitDlg);
                _data_upload_ui.startDataModeHeart(data_mode_heart_finished_event_handler);
            }
        }

        private void form_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Stops mode entry and page reads. Data mode is exited here only if the form is visible,
        /// because a hidden form already exited it in form_VisibleChanged.
        /// </summary>
        public override void userClose()
        {
            if (_data_upload_ui != null)
            {
                _data_upload_ui.stopEnterDataMode();
                _data_upload_ui.stopPageRead();
                if (Visible)
                {
                    _data_upload_ui.exitDataMode();
                }
            }
            base.userClose();
        }

        /// <summary>
        /// Handles the end of data-mode entry. The result array holds: [0] the read error, [1] the
        /// device run mode, [2] and [3] the lowest and highest sort section ids,
        /// [4] the flash sort list and [5] the wait dialog.
        /// </summary>
        private void bw_mode_changed_event(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                object[] result = e.Result as object[];
                var read_error_type = (dataUploadUi.readErrorEnum)result[0];
                var sessionType = (UDSDIDQueryBCUBasicState.HostRunModeEnum)result[1];
                uint ssidMin = (uint)result[2];
                uint ssidMax = (uint)result[3];
                var flashSortList = (result[4] as List<KeyValuePair<flashSortIndex, uint>>);
                var waitDlg = result[5] as waitForm;

                waitForm.tryClose(waitDlg);

                var uiRealtimeInfo = _frm_main.getRealTimeInfoUi();
                if (uiRealtimeInfo != null)
                {
                    uiRealtimeInfo.setRunMode(sessionType);
                } 

                // History is read only when the device reports the basic-status mode and no error.
                // Any other outcome resets the page list and clears the grid.
                if (UDSDIDQueryBCUBasicState.HostRunModeEnum.UDS_REQ_HOST_MODE_BASIC_STATUS == sessionType && dataUploadUi.readErrorEnum.ERROR_NONE == read_error_type)
                {
                    _page_data_list.init(ssidMin, ssidMax, flashSortList);
                    _grid_ui_process.clearAllGridTable();
                    _data_upload_ui.startPageRead(page_data_finished_event_handler, _page_data_list.sectionIdMin, _page_data_list.sectionIdMax);
                    // The page read runs in the background across sectionIdMin to sectionIdMax.
                    // The first page is requested asynchronously, and its result lands in
                    // asyncGetFirstPageDataCallBack.
                    _page_data_list.asyncGetFirstPageRecords(this.asyncGetFirstPageDataCallBack);
                }
                else
                {
                    // no need to read history data.
                    _data_upload_ui.stopPageRead();
                    _page_data_list.init(UInt32.MaxValue, UInt32.MaxValue, null);
                    _grid_ui_process.clearAllGridTable();
                }

                // The error message is shown whatever run mode was reported. The text key is the
                // error's Description.
                if (dataUploadUi.readErrorEnum.ERROR_NONE != read_error_type)
                {
                    string prodText = ResourceCulture.GetString("PRODULT_NAME");
                    MessageBox.Show(ResourceCulture.GetString(read_error_type.Description()), prodText);
                }
                // Root tab switching is re-enabled on every outcome, including a cancelled or
                // failed worker.
                _frm_main.enableRootTabChange = true;
            }
            else
            {
                _frm_main.enableRootTabChange = true;
            }
        }

        /// <summary>
        /// Result layout: [0] the error and [1] the run mode after the erase. The user sees either
        /// the error text or a completion message.
        /// </summary>
        private void erase_finished_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                object[] result = e.Result as object[];
                var read_error_type = (dataUploadUi.readErrorEnum)result[0];
                var sessionType = (UDSDIDQueryBCUBasicState.HostRunModeEnum)result[1];

                var uiRealtimeInfo = _frm_main.getRealTimeInfoUi();
                if (uiRealtimeInfo != null)
                {
                    uiRealtimeInfo.setRunMode(sessionType);
                }
                if (dataUploadUi.readErrorEnum.ERROR_NONE != read_error_type)
                {
                    string prodText = ResourceCulture.GetString("PRODULT_NAME");

                    MessageBox.Show(read_error_type.Description(), prodText);
                }
                else
                {
                    string prodText = ResourceCulture.GetString("PRODULT_NAME");

                    MessageBox.Show(ResourceCulture.GetString("ERASURE_COMPLETE"), prodText);
                }
                // Paging and export are re-enabled only if the device is still in basic-status
                // mode.
                bool flag = sessionType == UDSDIDQueryBCUBasicState.HostRunModeEnum.UDS_REQ_HOST_MODE_BASIC_STATUS;
                btnReadNext.Enabled = btnReadPrev.Enabled = btnExport.Enabled = flag;
            }
        }

        private void btnErase_Click(object sender, EventArgs e)
        {
            // The page read is stopped before the erase starts. Paging stays disabled until
            // erase_finished_event_handler runs.
            btnReadNext.Enabled = btnReadPrev.Enabled = false;
            _data_upload_ui.stopPageRead();
            _data_upload_ui.startEraseExternFlash(erase_finished_event_handler);
        }

        /// <summary>
        /// Both paging buttons are disabled while the request is in flight. A null result leaves
        /// the grid as it is, and any later re-enabling comes from the callbacks.
        /// </summary>
        private void btnReadNext_Click(object sender, EventArgs e)
        {
            btnReadNext.Enabled = btnReadPrev.Enabled = false;
            btnExport.Enabled = true;

            var records = _page_data_list.asyncGetNextPageRecords(asyncGetNextPageDataCallBack);
            if (records == null)
            {
                //end of the list
                return;
            }
            if (_page_data_list.currentPageId.HasValue)
            {
                int curPageIdx = _page_data_list.currentPageId.Value;
                // currentPageId is zero-based, so an index of 2 is shown as page 3.
                lblPageId.Text = string.Format(ResourceCulture.GetString("PAGE"), curPageIdx + 1);
                _grid_ui_process.clearAllGridTable();
                _grid_ui_process.addRecords(records);
                btnReadPrev.Enabled = curPageIdx > 0;
                btnReadNext.Enabled = true;
                btnExport.Enabled = true;
            }
            else
            {
                lblPageId.Text = string.Empty;
            }
        }

        /// <summary>
        /// Moves back one page, using pages already held in memory. Nothing happens if there are no
        /// pages or no current page, and the buttons stay disabled in that case.
        /// </summary>
        private void btnReadPrev_Click(object sender, EventArgs e)
        {
            btnReadPrev.Enabled = btnReadNext.Enabled = false;
            btnExport.Enabled = false;
            if (_page_data_list.dspPageListCount <= 0)
            {
                return;
            }

            if (!_page_data_list.currentPageId.HasValue)
            {
                return;
            }

            var records = _page_data_list.moveAndGetPrevPageRecords();
            int curPageIdx = _page_data_list.currentPageId.Value;
            _grid_ui_process.clearAllGridTable();
            _grid_ui_process.addRecords(records);
            lblPageId.Text = string.Format(ResourceCulture.GetString("PAGE"), curPageIdx + 1);
            btnReadPrev.Enabled = curPageIdx > 0;
            // Next is offered unless this is the last page already held for display.
            btnReadNext.Enabled = !_page_data_list.isAtEndDisplayPage();
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Runs on the thread that finished the async delegate. EndInvoke completes that call, and
        /// the UI work is then marshalled to the form's thread. AsyncState carries the wait dialog
        /// to close.
        /// </summary>
        private void asyncGetFirstPageDataCallBack(IAsyncResult result)
        {
            var showDialogCall = (waitForm.asyncShowDialogDelegate)((AsyncResult)result).AsyncDelegate;
            showDialogCall.EndInvoke(result);
            WindowsFormsControlInvoke.Invoke(this, new Action(() =>
            {
                waitForm waitDlg = result.AsyncState as waitForm;
                if (_page_data_list.dspPageListCount <= 0)
                {
                    lblPageId.Text = string.Empty;
                    return;
                }
                var records = _page_data_list.getPageRecords();
                _grid_ui_process.clearAllGridTable();
                _grid_ui_process.addRecords(records);
                // The first page is always shown as page 1. Prev stays disabled from
                // form_VisibleChanged.
                lblPageId.Text = string.Format(ResourceCulture.GetString("PAGE"), 1);
                btnReadNext.Enabled = true;
                btnExport.Enabled = true;

                waitForm.tryClose(waitDlg);
            }));
        }

        /// <summary>
        /// Completes a Next request on the UI thread, the same way asyncGetFirstPageDataCallBack
        /// does.
        /// </summary>
        private void asyncGetNextPageDataCallBack(IAsyncResult result)
        {
            var showDialogCall = (waitForm.asyncShowDialogDelegate)((AsyncResult)result).AsyncDelegate;
            showDialogCall.EndInvoke(result);
            WindowsFormsControlInvoke.Invoke(this, new Action(() =>
            {
                waitForm waitDlg = result.AsyncState as waitForm;
                if (_page_data_list.dspPageListCount <= 0)
                {
                    lblPageId.Text = string.Empty;
                    return;
                }
                // When the next page cannot be read yet, the view stays on the current page and
                // Next is re-enabled so the user can try again.
                if (_page_data_list.isNextPageAvail() == false)
                {
                    //exist pages, but can't read next page, stop at the end page
                    if (_page_data_list.currentPageId.HasValue)
                    {
                        int curPageIdx2 = _page_data_list.currentPageId.Value;
                        lblPageId.Text = string.Format(ResourceCulture.GetString("PAGE"), curPageIdx2 + 1);
                    }

                    btnReadNext.Enabled = true;
                    btnExport.Enabled = true;
                    return;
                }

                var records = _page_data_list.moveAndGetNextPageRecords();
                _grid_ui_process.clearAllGridTable();
                _grid_ui_process.addRecords(records);
                int curPageIdx = _page_data_list.currentPageId.Value;
                lblPageId.Text = string.Format(ResourceCulture.GetString("PAGE"), curPageIdx + 1);
                btnReadPrev.Enabled = curPageIdx > 0;
                btnReadNext.Enabled = !_page_data_list.isAtEndDisplayPage();
                btnExport.Enabled = true;

                waitForm.tryClose(waitDlg);
            }));
        }

        /// <summary>
        /// Runs when the background page read ends. The wait dialog is closed whether the read
        /// failed or succeeded, once the records left in the list's buffer are its last page, and
        /// the list is marked as no longer reading.
        /// </summary>
        private void page_data_finished_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                _page_data_list.addRemainingRecordsPage();
                var read_error_type = (dataUploadUi.readErrorEnum)e.Result;
                if (dataUploadUi.readErrorEnum.ERROR_NONE != read_error_type)
                {
                    waitForm.tryClose();
                    string prodText = ResourceCulture.GetString("PRODULT_NAME");
                    MessageBox.Show(ResourceCulture.GetString("READ_DATA_ERROR"), prodText);
                }
                else
                {
                    waitForm.tryClose();
                }

                _page_data_list.isReadingTaskStopped = true;
                // Next stays available only if pages beyond the shown one are already held.
                btnReadNext.Enabled = !_page_data_list.isAtEndDisplayPage();
            }
        }

        private void data_mode_heart_finished_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
            }
        }

        /// <summary>
        /// Polled by the ranged-read wait dialog for its text. A stored fraction of 0.425 becomes
        /// 42.5 and is shown as "...42.5%" because of the f1 format.
        /// </summary>
        private string user_data_read_waiting_cb()
        {
            var f = (float)(this._user_data_read_percent * 100);
            /*读取数据中...*/
            return string.Format(ResourceCulture.GetString("READDING_DATA") + "...{0:f1}%", f);
        }

        /// <summary>
        /// Registered as the async callback of the ranged-read wait dialog. When that dialog's call
        /// ends, the ranged history read is stopped on the UI thread.
        /// </summary>
        private void user_data_waiting_dlg_cb(IAsyncResult result)
        {
            var showDialogCall = (waitForm.asyncShowDialogDelegate)((AsyncResult)result).AsyncDelegate;
            showDialogCall.EndInvoke(result);
            WindowsFormsControlInvoke.Invoke(this, new Action(() =>
            {
                _data_upload_ui.stopRangeHistoryRead();
            }));
        }

        /// <summary>
        /// Marshalled to the UI thread so that CSV writes cannot overlap
        /// user_data_parse_finished_event_handler, which disposes the exporter. The event also
        /// fires during ordinary page reads, which the null check discards.
        /// </summary>
        private void user_data_parse_record_event_handler(object sender, EventArgs e)
        {
            WindowsFormsControlInvoke.Invoke(this, new Action(() =>
            {
                if (_user_data_exporter == null)
                    return;
                var args = e as dataUploadUi.flashDataParseRecordEventArgs;
                _user_data_read_percent = args.percentage;
                var dbgInfos1 = args.debugObject as object[];
                // debugObject is expected to be an object array whose first element is an int.
                _user_data_debug_all_sections_num = (int)dbgInfos1[0];
                _user_data_exporter.writeRecordsToCsv(args.dataList);
            }));
        }

        /// <summary>
        /// Ends a ranged read. An error disposes the exporter and reports it. Success hands the CSV
        /// folder to the xlsx conversion. A cancel or worker exception disposes the exporter
        /// silently. In every branch the finally blocks leave _user_data_exporter null, even if
        /// Dispose throws.
        /// </summary>
        private void user_data_parse_finished_event_handler(object sender, RunWorkerCompletedEventArgs e)
        {
            waitForm.tryClose();
            string prodText = ResourceCulture.GetString("PRODULT_NAME");
            if (!e.Cancelled && e.Error == null)
            {
                var read_error_type = (dataUploadUi.readErrorEnum)e.Result;
                if (dataUploadUi.readErrorEnum.ERROR_NONE != read_error_type)
                {
                    try
                    {
                        if (_user_data_exporter != null)
                            _user_data_exporter.Dispose();
                    }
                    finally
                    {
                        _user_data_exporter = null;
                    }

                    MessageBox.Show(ResourceCulture.GetString("READ_DATA_ERROR"), prodText);
                    dataUploadUi.debugPauseReading = false;
                }
                else
                {
                    try
                    {
                        // The folder path is read before Dispose, so it is still available for the
                        // conversion.
                        string folder_path = _user_data_exporter.folderPath;
                        _user_data_exporter.Dispose();
                        waitForm.asyncShowDialog(this, delegate
                        {
                            return false;
                        }, delegate
                        {
                            return ResourceCulture.GetString("CONVERT_AND_SAVED");
                        }, delegate
                        {
                            return string.Empty;
                        }, -1, false, null);

                        // debugPauseReading stays set through the conversion.
                        // user_data_export_to_xlsx_finished clears it.
                        startXlsxExport(this.user_data_export_to_xlsx_finished,
                            folder_path,
                            _user_export_xls_path,
                            _grid_ui_process.str_listOfRecMemberTypeList
                            );
                    }
                    finally
                    {
                        _user_data_exporter = null;
                    }
                }
            }
            else
            {
                try
                {
                    if (_user_data_exporter != null)
                        _user_data_exporter.Dispose();
                }
                finally
                {
                    _user_data_exporter = null;
                }
                dataUploadUi.debugPauseReading = false;
            }
        }

        /// <summary>
        /// Closes the conversion wait dialog and tells the user whether the conversion succeeded or
        /// was cancelled or failed. Reading is unpaused afterwards.
        /// </summary>
        private void user_data_export_to_xlsx_finished(object sender, RunWorkerCompletedEventArgs e)
        {
            string prodText = ResourceCulture.GetString("PRODULT_NAME");

            waitForm.tryClose();
            if (!e.Cancelled && e.Error == null)
            {
                object[] result = e.Result as object[];
                bool convert_success = (bool)result[0];
                string folder_path = (string)result[1];
                string xlsx_file_path = (string)result[2];
                MessageBox.Show(ResourceCulture.GetString(convert_success ? "HISTORY_DATA_SAVED_COMPLETE" : "HISTORY_DATA_SAVED_OPERATION_CANCEL"), prodText);
            }
            else
            {
                //convert failed.
                MessageBox.Show(ResourceCulture.GetString("HISTORY_DATA_SAVED_OPERATION_CANCEL"), prodText);
            }
            dataUploadUi.debugPauseReading = false;
        }


        /// <summary>
        /// Returns only the immediate subdirectories of rootDir, not files and not deeper levels.
        /// </summary>
        List<FileSystemInfo> get_all_sub_dirs(string rootDir)
        {
            DirectoryInfo di = new DirectoryInfo(rootDir);
            // 获取本级目录下面的所有子目录
            var infos = di.GetFileSystemInfos();
            var files = infos.OfType<DirectoryInfo>();
            var infoOfList = files.Cast<FileSystemInfo>().ToList();
            return infoOfList;
        }

        /// <summary>
        /// Copies srcDir into dstDir recursively. A new destination folder takes the source
        /// folder's attributes. Files that already exist at the destination are skipped, and copied
        /// files are set to Normal attributes. Any exception ends that directory's copy quietly, so
        /// the result can be partial.
        /// </summary>
        void copy_directory(string srcDir, string dstDir)
        {
            {
                try
                {
                    if (!Directory.Exists(dstDir))
                    {
                        Directory.CreateDirectory(dstDir);
                        File.SetAttributes(dstDir, File.GetAttributes(srcDir));
                    }
                    if (dstDir[dstDir.Length - 1] != Path.DirectorySeparatorChar)
                    {
                        dstDir += $"{Path.DirectorySeparatorChar}";
                    }
                    string[] strings = Directory.GetFiles(srcDir);
                    foreach (string path in strings)
                    {
                        if (!File.Exists(dstDir + Path.GetFileName(path)))
                        {
                            File.Copy(path, dstDir + Path.GetFileName(path), true);
                            File.SetAttributes(dstDir + Path.GetFileName(path), FileAttributes.Normal);
                        }
                    }
                    var strings2 = Directory.GetDirectories(srcDir);
                    foreach (string src in strings2)
                    {
                        copy_directory(src, dstDir + Path.GetFileName(src));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            btnExport.Enabled = false;
            waitForm.tryClose();
            // The same minute-level timestamp names both the default .xlsx file and the temp CSV
            // subfolder. Two exports started in the same minute therefore share a subfolder.
            var nowtime = DateTime.Now.ToString("yyyy_MM_dd_HH_mm");
            //default save path:desktop
            string xlsfile_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            if (!xlsfile_path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                xlsfile_path += Path.DirectorySeparatorChar;
            }
            xlsfile_path = xlsfile_path + nowtime + ".xlsx";
            string common_temp_save_sub_folder = create_common_temp_sub_folder(nowtime);

            // Reading is paused from here on. Every exit path clears the pause, either directly or
            // in the completion handlers.
            dataUploadUi.debugPauseReading = true;
            var saveDlg = new historyDataExportSelection(_xls_save_ext_string) { selectedSaveFilePath = xlsfile_path };
            if (DialogResult.OK != saveDlg.ShowDialog(this))
            {
                dataUploadUi.debugPauseReading = false;
                btnExport.Enabled = true;
                return;
            }
            xlsfile_path = saveDlg.selectedSaveFilePath;

            // Already-read pages are written to CSV synchronously on the UI thread and then
            // converted. The other choices need a fresh read from the device.
            if (saveDlg.selectionType == selTypeEnum.allReadedPages)
            {
                //--------------------------------------------
                waitForm.asyncShowDialog(this, () =>
                {
                    return false;
                }, () =>
                {
                    return ResourceCulture.GetString(
                        "CONVERT_AND_SAVED"); //转换并保存中
                }, () => { return ""; }, -1, false, null);

                var parent_folder_path = save_page_data_to_csv(
                    common_temp_save_sub_folder);

                Trace.WriteLine("will export readed pages");
                startXlsxExport(readed_pages_export_finished_event, parent_folder_path, xlsfile_path,
                    _grid_ui_process.str_listOfRecMemberTypeList);
            }
            else
            {
                _user_export_xls_path = xlsfile_path;
                // The exporter must exist before the ranged read starts, because
                // user_data_parse_record_event_handler drops records while it is null.
                _user_data_exporter = new dataUploadExport(common_temp_save_sub_folder, _parsing_worker.recordTypeList);

                var selDateTimeMin = saveDlg.selectedDateTimeMin;
                var selDateTimeMax = saveDlg.selectedDateTimeMax;
                var readAllPages = (saveDlg.selectionType == selTypeEnum.all);
                if (readAllPages)
                {
                    string prodText = ResourceCulture.GetString("PRODULT_NAME");
                    if (DialogResult.OK !=
                        MessageBox.Show(ResourceCulture.GetString("READ_ALL_DATA_LOONG_TIME_CONFIRM"),
                            prodText))
                    {
                        dataUploadUi.debugPauseReading = false;
                        btnExport.Enabled = false;
                        return;
                    }
                }

                // Progress is reset so the wait text starts at 0.0%.
                this._user_data_read_percent = 0;
                var dlgReadingData = waitForm.asyncShowDialog(this, delegate
                {
                    return false;
                }, new waitForm.waitingDelegate(this.user_data_read_waiting_cb), delegate
                {
                    return string.Empty;
                }, -1, true, new AsyncCallback(this.user_data_waiting_dlg_cb));
                _data_upload_ui.startRangeHistoryRead(user_data_parse_finished_event_handler, _page_data_list,
                    selDateTimeMin, selDateTimeMax, readAllPages);
            }

            // Reached after the ranged read or conversion has only been started, so Export becomes
            // clickable again while that work continues.
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Same ending as user_data_export_to_xlsx_finished, but for the already-read-pages path.
        /// </summary>
        private void readed_pages_export_finished_event(object sender, RunWorkerCompletedEventArgs e)
        {
            string prodText = ResourceCulture.GetString("PRODULT_NAME");

            waitForm.tryClose();
            if (!e.Cancelled && e.Error == null)
            {
                object[] result = e.Result as object[];
                bool convert_success = (bool)result[0];
                string folder_path = (string)result[1];
                string xlsx_file_path = (string)result[2];
                MessageBox.Show(ResourceCulture.GetString(convert_success ? "HISTORY_DATA_SAVED_COMPLETE" : "HISTORY_DATA_SAVED_OPERATION_CANCEL"),
                    prodText);
            }
            else
            {
                //convert failed.
                MessageBox.Show(ResourceCulture.GetString("HISTORY_DATA_SAVED_OPERATION_CANCEL"),
                    prodText);
            }

            dataUploadUi.debugPauseReading = false;
        }

        /// <summary>
        /// Creates the folder if needed and returns it with a trailing backslash. The
        /// dataUploadExport instances and the converter use it as their folder.
        /// </summary>
        string create_common_temp_sub_folder(string subName)
        {
            var subFolder = string.Format("{0}{1}\\", _temp_save_parent_folder, subName);
            if (!Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }

            return subFolder;
        }

        /// <summary>
        /// If the folder is missing, the path is returned without writing anything, and the
        /// conversion worker then reports failure. Pages are written from the last index down to 0,
        /// each in reverse, so the output is the full reverse of display order. Pages {a,b} and
        /// {c,d} are written as d, c, b, a.
        /// </summary>
        private string save_page_data_to_csv(string csvDirPath)
        {
            if (!Directory.Exists(csvDirPath))
                return csvDirPath;
            var exporter = new dataUploadExport(csvDirPath, _parsing_worker.recordTypeList);
            for (var i = _page_data_list.dspPageListCount - 1; i >= 0; i--)
            {
                var reverseList = Enumerable.Reverse(_page_data_list.dspPageList[i].recList);
                exporter.writeRecordsToCsv(reverseList.ToList());
            }

            exporter.Dispose();
            return csvDirPath;
        }

        /// <summary>
        /// A null worker counts as not running.
        /// </summary>
        private bool is_xlsx_export_bw_running()
        {
            try
            {
                return _xlsx_export_worker != null && _xlsx_export_worker.IsBusy;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns silently if a conversion is already running, and in that case workerCallback is
        /// never raised. Each run gets a fresh worker, and the argument array order must match what
        /// bgworker_xlsx_export reads.
        /// </summary>
        public void startXlsxExport(RunWorkerCompletedEventHandler workerCallback, string csvDirPath, string xlsFilePath,
            string typeListStr)
        {
            if (is_xlsx_export_bw_running())
            {
                return;
            }
            //----------
            _xlsx_export_worker = new System.ComponentModel.BackgroundWorker();
            _xlsx_export_worker.WorkerSupportsCancellation = true;
            _xlsx_export_worker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(this.bgworker_xlsx_export);
            _xlsx_export_worker.RunWorkerCompleted += workerCallback;
            object[] parmArray = new object[]
            {
                csvDirPath,
                xlsFilePath,
                typeListStr
            };
            Trace.WriteLine("==>" + csvDirPath + " | " + xlsFilePath + " | " + typeListStr);
            _xlsx_export_worker.RunWorkerAsync(parmArray);
        }

        public void stopXlsxExport()
        {
            if (!is_xlsx_export_bw_running())
            {
                return;
            }

            // CancelAsync only sets a flag, which the worker checks after the converter exits.
            // IsBusy is cleared only when the completion is posted back to this thread, so
            // DoEvents must pump messages or the loop would never end.
            _xlsx_export_worker.CancelAsync();
            while (is_xlsx_export_bw_running())
            {
                System.Windows.Forms.Application.DoEvents();
            }

            _xlsx_export_worker = null;
        }
        /// <summary>
        /// Runs on a worker thread. It passes four arguments to csv_to_xls.exe: the CSV folder, the
        /// .xlsx path, the comma-joined record type names, and the grid's member type list, each
        /// as it is (a leading space made the .xlsx path relative under Mono).
        /// </summary>
        private void bgworker_xlsx_export(object sender, DoWorkEventArgs e)
        {
            var bw = sender as BackgroundWorker;
            object[] args = e.Argument as object[];
            string csvDirPathStr = (string)args[0];
            string xlsxFilePath = (string)args[1];
            string typeListStr = (string)args[2];
            Thread.Sleep(300);
            bool convert_success = true;

            string csv_to_xls_cli_path = Path.Combine(Program.appBasePath, "csv_to_xls", "csv_to_xls.exe");
            var dirOrFile = string.Format("{0}", csvDirPathStr);
            var saveFileName = string.Format("{0}", xlsxFilePath);
            var typeList = string.Format("{0}", build_order_list_string());
            var param = string.Format("{0}", typeListStr);

            string argument = argumentCombine.escapeArguments(new string[] { dirOrFile, saveFileName, typeList, param });
            Trace.WriteLine(argument);
            // With no CSV folder or no converter executable, the worker reports failure without
            // starting a process.
            if (!Directory.Exists(csvDirPathStr) || !File.Exists(csv_to_xls_cli_path))
            {
                Thread.Sleep(300);
                convert_success = false;
            }
            else
            {
                ProcessStartInfo ps = new ProcessStartInfo(csv_to_xls_cli_path, argument)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                Process proc = new Process
                {
                    StartInfo = ps,
                };



                proc.OutputDataReceived += proc_OutputDataReceived;

                proc.Start();
                // Stdout is read asynchronously, so the converter cannot block on a full output
                // pipe while this thread waits.
                proc.BeginOutputReadLine();
                try
                {
                    // Waits up to 900000 ms, which is 15 minutes. On timeout, reading ExitCode
                    // throws because the process has not exited, and the catch reports failure;
                    // a converter that ends with an error code fails too.
                    convert_success = proc.WaitForExit(900000);
                    convert_success = convert_success && proc.ExitCode == 0;
                    proc.Close();
                }
                catch (Exception)
                {
                    convert_success = false;
                }
            }

            // Result is set before the cancellation check. When Cancel is set, the completion
            // handlers must not read Result, and they check Cancelled first.
            e.Result = new object[] { convert_success, csvDirPathStr, xlsxFilePath };
            if (bw.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Names each record type by its trimmed Description attribute, falling back to the class
        /// name, localised as csvWriter names the CSV files, so that csv_to_xls finds each name in
        /// a file name. For example, a type described as " Alarm " gives the text of "Alarm".
        /// </summary>
        private string build_order_list_string()
        {
            List<string> list = new List<string>();
            foreach (var recordType in _parsing_worker.recordTypeList)
            {
                var type = recordType.GetType();
                var cusAttribute = type.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault() as DescriptionAttribute;
                var typeDescription = cusAttribute != null && cusAttribute.Description.Trim().Length > 0 ? cusAttribute.Description.Trim() : type.Name;
                list.Add(ResourceCulture.GetString(typeDescription));
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Echoes the converter's stdout lines to the trace output. Data is null once the stream
        /// ends.
        /// </summary>
        private static void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Trace.WriteLine(e.Data);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 3x3 grid: a 26 px caption row with the status, progress, Prev, Next and
        /// Export controls, the record tabs filling the middle, and a 20 px page label row. The
        /// erase button sits in the right margin column and is created hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpBottom = new System.Windows.Forms.TableLayoutPanel();
            this.tlpCaption = new System.Windows.Forms.TableLayoutPanel();
            this.btnReadPrev = new C1.Win.C1Input.C1Button();
            this.progressBar1 = new ControlLibs.TextProgressBar(this.components);
            this.btnReadNext = new C1.Win.C1Input.C1Button();
            this.lblStatusInfo = new System.Windows.Forms.Label();
            this.btnExport = new C1.Win.C1Input.C1Button();
            this.tabCsvData = new C1.Win.C1Command.C1DockingTab();
            this.c1DockingTabPage1 = new C1.Win.C1Command.C1DockingTabPage();
            this.btnErase = new C1.Win.C1Input.C1Button();
            this.lblPageId = new System.Windows.Forms.Label();
            this.tlpBottom.SuspendLayout();
            this.tlpCaption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnReadPrev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnReadNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnExport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabCsvData)).BeginInit();
            this.tabCsvData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnErase)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpBottom
            // 
            this.tlpBottom.BackColor = System.Drawing.Color.Transparent;
            this.tlpBottom.ColumnCount = 3;
            this.tlpBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.Controls.Add(this.tlpCaption, 1, 0);
            this.tlpBottom.Controls.Add(this.tabCsvData, 1, 1);
            this.tlpBottom.Controls.Add(this.btnErase, 2, 0);
            this.tlpBottom.Controls.Add(this.lblPageId, 1, 2);
            this.tlpBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpBottom.Location = new System.Drawing.Point(0, 0);
            this.tlpBottom.Margin = new System.Windows.Forms.Padding(1);
            this.tlpBottom.Name = "tlpBottom";
            this.tlpBottom.RowCount = 3;
            this.tlpBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpBottom.Size = new System.Drawing.Size(800, 600);
            this.tlpBottom.TabIndex = 2;
            // 
            // tlpCaption
            // 
            this.tlpCaption.ColumnCount = 5;
            this.tlpCaption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpCaption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCaption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpCaption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpCaption.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpCaption.Controls.Add(this.btnReadPrev, 2, 0);
            this.tlpCaption.Controls.Add(this.progressBar1, 1, 0);
            this.tlpCaption.Controls.Add(this.btnReadNext, 3, 0);
            this.tlpCaption.Controls.Add(this.lblStatusInfo, 0, 0);
            this.tlpCaption.Controls.Add(this.btnExport, 4, 0);
            this.tlpCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpCaption.Location = new System.Drawing.Point(20, 0);
            this.tlpCaption.Margin = new System.Windows.Forms.Padding(0);
            this.tlpCaption.Name = "tlpCaption";
            this.tlpCaption.RowCount = 1;
            this.tlpCaption.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCaption.Size = new System.Drawing.Size(760, 26);
            this.tlpCaption.TabIndex = 1;
            // 
            // btnReadPrev
            // 
            this.btnReadPrev.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnReadPrev.Location = new System.Drawing.Point(461, 1);
            this.btnReadPrev.Margin = new System.Windows.Forms.Padding(1);
            this.btnReadPrev.Name = "btnReadPrev";
            this.btnReadPrev.Size = new System.Drawing.Size(98, 24);
            this.btnReadPrev.TabIndex = 5;
            this.btnReadPrev.TabStop = false;
            this.btnReadPrev.Text = "上一页";
            this.btnReadPrev.UseVisualStyleBackColor = true;
            this.btnReadPrev.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnReadPrev.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnReadPrev.Click += new System.EventHandler(this.btnReadPrev_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar1.Location = new System.Drawing.Point(80, 0);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(380, 26);
            this.progressBar1.TabIndex = 1;
            this.progressBar1.Visible = false;
            // 
            // btnReadNext
            // 
            this.btnReadNext.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnReadNext.Location = new System.Drawing.Point(561, 1);
            this.btnReadNext.Margin = new System.Windows.Forms.Padding(1);
            this.btnReadNext.Name = "btnReadNext";
            this.btnReadNext.Size = new System.Drawing.Size(98, 24);
            this.btnReadNext.TabIndex = 6;
            this.btnReadNext.TabStop = false;
            this.btnReadNext.Text = "下一页";
            this.btnReadNext.UseVisualStyleBackColor = true;
            this.btnReadNext.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnReadNext.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnReadNext.Click += new System.EventHandler(this.btnReadNext_Click);
            // 
            // lblStatusInfo
            // 
            this.lblStatusInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatusInfo.Location = new System.Drawing.Point(1, 1);
            this.lblStatusInfo.Margin = new System.Windows.Forms.Padding(1);
            this.lblStatusInfo.Name = "lblStatusInfo";
            this.lblStatusInfo.Size = new System.Drawing.Size(78, 24);
            this.lblStatusInfo.TabIndex = 2;
            this.lblStatusInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnExport
            // 
            this.btnExport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnExport.Location = new System.Drawing.Point(661, 1);
            this.btnExport.Margin = new System.Windows.Forms.Padding(1);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(98, 24);
            this.btnExport.TabIndex = 7;
            this.btnExport.TabStop = false;
            this.btnExport.Text = "导出记录";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnExport.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // tabCsvData
            // 
            this.tabCsvData.Controls.Add(this.c1DockingTabPage1);
            this.tabCsvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCsvData.Location = new System.Drawing.Point(20, 26);
            this.tabCsvData.Margin = new System.Windows.Forms.Padding(0);
            this.tabCsvData.Name = "tabCsvData";
            this.tabCsvData.Size = new System.Drawing.Size(760, 554);
            this.tabCsvData.TabIndex = 2;
            this.tabCsvData.TabLook = C1.Win.C1Command.ButtonLookFlags.Text;
            this.tabCsvData.TabsCanFocus = false;
            this.tabCsvData.TabsSpacing = 1;
            this.tabCsvData.TabStyle = (C1.Win.C1Command.TabStyleEnum)7;
            this.tabCsvData.VisualStyle = (C1.Win.C1Command.VisualStyle)2;
            this.tabCsvData.VisualStyleBase = (C1.Win.C1Command.VisualStyle)2;
            // 
            // c1DockingTabPage1
            // 
            this.c1DockingTabPage1.Location = new System.Drawing.Point(1, 25);
            this.c1DockingTabPage1.Name = "c1DockingTabPage1";
            this.c1DockingTabPage1.Size = new System.Drawing.Size(758, 528);
            this.c1DockingTabPage1.TabIndex = 0;
            this.c1DockingTabPage1.Text = "第1页";
            // 
            // btnErase
            // 
            this.btnErase.Location = new System.Drawing.Point(780, 0);
            this.btnErase.Margin = new System.Windows.Forms.Padding(0);
            this.btnErase.Name = "btnErase";
            this.btnErase.Size = new System.Drawing.Size(20, 23);
            this.btnErase.TabIndex = 3;
            this.btnErase.UseVisualStyleBackColor = true;
            this.btnErase.Visible = false;
            this.btnErase.VisualStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnErase.VisualStyleBaseStyle = C1.Win.C1Input.VisualStyle.Office2010Blue;
            this.btnErase.Click += new System.EventHandler(this.btnErase_Click);
            // 
            // lblPageId
            // 
            this.lblPageId.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPageId.Font = new System.Drawing.Font("宋体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblPageId.Location = new System.Drawing.Point(21, 581);
            this.lblPageId.Margin = new System.Windows.Forms.Padding(1);
            this.lblPageId.Name = "lblPageId";
            this.lblPageId.Size = new System.Drawing.Size(758, 18);
            this.lblPageId.TabIndex = 4;
            this.lblPageId.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DataUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.tlpBottom);
            this.Name = "DataUploadForm";
            this.Text = "DataUploadForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.form_FormClosing);
            this.Load += new System.EventHandler(this.form_Load);
            this.VisibleChanged += new System.EventHandler(this.form_VisibleChanged);
            this.tlpBottom.ResumeLayout(false);
            this.tlpCaption.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnReadPrev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnReadNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnExport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabCsvData)).EndInit();
            this.tabCsvData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnErase)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
