/*
 * Downloads history records from a battery control unit's external flash over a UDS link, running
 * each long operation on its own BackgroundWorker. startEnterDataMode resets the unit into data
 * mode, opens the session, checks storage status, and hands the valid section-ID range and block
 * head timestamps to its completion handler. The range and page readers turn line section IDs into
 * flash positions through the shared flashPartitionModel singleton. They read one flash page per
 * batch, parse it, and raise record events asynchronously with progress. Erase and a one-second
 * keep-alive run on their own workers, each start method returns silently while its worker is
 * busy, and each stop method cancels and pumps UI messages until the worker ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using modules.data_upload.bin_search;
using modules.data_upload.data_process;
using modules.data_upload.session_mode_state_pattern;
using session_mode_state_pattern;
using models.app_config;
using modules.data_upload.data_extrapolator;
using modules.data_upload.data_parsing;
using modules.flash_partition_model;
using uds_comm;
using models.flash_partition_model;
using modules.data_upload.data_packet;
using modules.mode_and_secure_tool;
using modules.data_upload.history_host_store;
using modules.history_host_store;
using heart_state;
using models.canid_model;
using helpers;
using System.ComponentModel;

namespace modules.data_upload.business
{
    /// <summary>
    /// Owns the UDS link reference and five independent workers; several may run at once, and all
    /// share _uds_comm and the partition model.
    /// </summary>
    public class dataUploadUi : IDisposable
    {
        /// <summary>
        /// Set at the end of Dispose(bool) so a second Dispose or the finalizer after Dispose does
        /// nothing.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Debug switches default to false and stay false unless the constructor finds a
        /// configuration instance; being readonly, they are fixed for the object's lifetime.
        /// </summary>
        private readonly bool _enable_data_dump = false;
        private readonly bool _enable_read_all_history_ids = false;
        private readonly bool _enable_read_all_block_history_ids = false;

        private readonly UDSComm _uds_comm;
        private readonly flashPartitionModel _model;

        /// <summary>
        /// Each field holds the most recent worker for one operation; a start call replaces it and
        /// the matching stop call sets it back to null.
        /// </summary>
        private BackgroundWorker _range_history_read_worker = null;
        private BackgroundWorker _page_history_read_worker = null;
        private BackgroundWorker _enter_data_mode_worker = null;
        private BackgroundWorker _erase_extern_flash_worker = null;
        private BackgroundWorker _data_mode_heart_worker = null;

        /// <summary>
        /// Static, so it pauses page reading for every instance at once; the page loop sleeps in
        /// 100 ms steps while it is set.
        /// </summary>
        public static bool debugPauseReading { get; set; }

        /// <summary>
        /// The partition model is a process-wide singleton, so section-ID mappings used here are
        /// shared with any other user of that instance.
        /// </summary>
        public dataUploadUi(UDSComm udsComm)
        {
            this._uds_comm = udsComm;
            this._model = flashPartitionModel.getInstance();

            // A null configuration leaves all three debug switches off.
            var cfg = AppConfiguration.getInstance();
            if (cfg != null)
            {
                this._enable_data_dump = cfg.enableHistoryDataDump;
                this._enable_read_all_history_ids = cfg.enableReadAllHistoryIdDump;
                this._enable_read_all_block_history_ids = cfg.enableReadAllBlockHistoryIdDump;
            }
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose, including the page-read stop loop.
        /// </summary>
        ~dataUploadUi()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears all three event subscriber lists so the UI no longer receives notifications, then
        /// stops a running page read; other workers are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Unsubscribing first keeps a cancelled page read from delivering late batches to
            // handlers.
            remove_all_data_parse_record_event();
            remove_all_range_data_parse_record_event();
            remove_all_host_run_mode_update_event();

            // COM port should do clean up before this
            stopPageRead();

            _disposed = true;
        }

        #region event handlers
        /// <summary>
        /// onRangeDataParseRecordEvent carries range-read batches and onFlashDataParseRecordEvent
        /// page-read batches, both raised on the reading worker's thread, so handlers run off the
        /// UI thread.
        /// </summary>
        public event EventHandler onRangeDataParseRecordEvent;
        public event EventHandler onFlashDataParseRecordEvent;
        public event EventHandler onHostRunModeUpdateEvent;

        public void addHostRunModeEventHandler(EventHandler handler)
        {
            onHostRunModeUpdateEvent += handler;
        }
        #endregion

        /// <summary>
        /// Runs synchronously on the calling thread and does not stop any running worker.
        /// </summary>
        public void exitDataMode()
        {
            ModeSecureTool.exit_data_mode(this._uds_comm);
            Trace.WriteLine("exit data mode");
        }

        #region async read flash record
        #region async range read flash record
        // data upload section available data range
        // support to chose begin and end date of history data
        public class flashDataParseRecordEventArgs : EventArgs
        {
            /// <summary>
            /// One batch of parsed records with progress data; the list starts empty and callers
            /// can only append to it through addData and addRange.
            /// </summary>
            public List<dataUploadRecordBase> dataList { get; private set; }
            public Nullable<int> latestSectionId { get; set; }
            public uint debugId { get; set; }
            public float percentage { get; set; }
            public string statusText { get; set; }
            public object debugObject { get; set; }
            public flashDataParseRecordEventArgs()
            {
                dataList = new List<dataUploadRecordBase>();
            }
            public void addData(dataUploadRecordBase data)
            {
                dataList.Add(data);
            }
            public void addRange(List<dataUploadRecordBase> list)
            {
                dataList.AddRange(list);
            }
        }

        /// <summary>
        /// Any exception while checking the worker is swallowed and reported as not running.
        /// </summary>
        private bool is_range_history_read_bw_running()
        {
            try
            {
                if (this._range_history_read_worker != null)
                {
                    if (this._range_history_read_worker.IsBusy)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        // if readAll == true, ignore dtLeft, dtRight
        public void startRangeHistoryRead(
            RunWorkerCompletedEventHandler workerCallback,
            flashPageDataList fpdl,
            DateTime dtLeft, DateTime dtRight,
            bool readAll
        )
        {
            // A second request while busy is dropped without calling workerCallback.
            if (this.is_range_history_read_bw_running())
                return;

            // Background worker to read and parse flash card
            this._range_history_read_worker = new BackgroundWorker();
            // The DoWork method polls CancellationPending between batches, so cancellation takes
            // effect only after the current flash page is read.
            this._range_history_read_worker.WorkerSupportsCancellation = true;
            this._range_history_read_worker.DoWork += new DoWorkEventHandler(bgworker_range_data_read);
            // The caller's callback receives e.Result as a readErrorEnum; when the worker was
            // cancelled, e.Cancelled is true and reading e.Result throws, so the handler must
            // check Cancelled first.
            this._range_history_read_worker.RunWorkerCompleted += workerCallback;
            // The element order here must match the casts at the top of bgworker_range_data_read.
            object[] bwArg = new object[] { this._uds_comm, fpdl, dtLeft, dtRight, readAll };
            this._range_history_read_worker.RunWorkerAsync(bwArg);
        }

        // force stop background reading
        public void stopRangeHistoryRead()
        {
            // Waits for completion even though cancellation is only seen between batches, so this
            // call can block the UI for up to one page read.
            if (false == this.is_range_history_read_bw_running())
                return;
            // issue cancellation and wait
            this._range_history_read_worker.CancelAsync();
            // IsBusy clears only once the completion is posted back to the thread that started the
            // worker, so this loop pumps messages; a plain blocking wait on the UI thread would
            // never end.
            while (is_range_history_read_bw_running())
                Application.DoEvents();
            // Dropping the reference lets the next start create a fresh worker.
            this._range_history_read_worker = null;
        }

        /// <summary>
        /// Reads flash pages batch by batch over the selected section range in ascending order,
        /// parses each batch, filters by date unless readAll is set, and raises
        /// onRangeDataParseRecordEvent with progress after each batch.
        /// </summary>
        private void bgworker_range_data_read(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            object[] array = e.Argument as object[];
            UDSComm udsComm = array[0] as UDSComm;
            flashPageDataList fpdl = array[1] as flashPageDataList;
            DateTime dtLeft = (DateTime)array[2];
            DateTime dtRight = (DateTime)array[3];
            bool readAll = (bool)array[4];

            readErrorEnum e_ret = readErrorEnum.ok;
            uint dt32_left = 0;
            uint dt32_right = 0;

            List<Int32> subSsidTable = new List<int>();

            // With readAll the date arguments are ignored and the whole valid range from
            // sectionIdMin to sectionIdMax is read without date filtering.
            if (readAll == false)
            {
                // Dates are converted to the unit's 32-bit time encoding so they compare directly
                // with milestone values and record timestamps.
                dt32_left = dt_to_dt32(dtLeft);
                dt32_right = dt_to_dt32(dtRight);

                // A reversed range collapses to a single instant at the left date instead of
                // failing.
                if (dt32_right < dt32_left)
                    dt32_right = dt32_left;

                // Each bound is mapped to a line section ID through the block head timestamps
                // (milestones) rather than by scanning records.
                int ssidLeft = range_read_get_left_ssid(_model, fpdl, dt32_left);
                int ssidRight = range_read_get_right_ssid(_model, fpdl, dt32_right);

                // test
                if (false == range_read_check_ssid_calc_valid(fpdl, ssidLeft, ssidRight))
                {
                    // Both computed IDs must appear in fpdl.ssidTable; otherwise the worker ends
                    // with user_range_invalid before any flash read.
                    e_ret = readErrorEnum.user_range_invalid;
                    goto out1;
                }

                // generate sub ssid table
                // the subSsidTable contains sids of one and only one cycle
                subSsidTable = this._model.buildSubSortSortTable(ssidLeft, ssidRight);

                // Debug trace prints only the first and last entries of the table, mapped to flash
                // positions.
                if (this._enable_read_all_history_ids)
                {
                    Trace.WriteLine("=============bgworker_range_data_read reading ssid table dump begin===============");
                    if (subSsidTable.Count > 0)
                        Trace.WriteLine(this._model.lineSectionIdToFlashSortIndex(subSsidTable[0]));
                    if (subSsidTable.Count >= 1)
                        Trace.WriteLine(this._model.lineSectionIdToFlashSortIndex(subSsidTable[subSsidTable.Count - 1]));
                    Trace.WriteLine("=============bgworker_range_data_read reading ssid table dump end===============");
                }
            }
            else
            {
                // For readAll the bounds come straight from the list's section ID limits.
                int ssidLeft = fpdl.sectionIdMin;
                int ssidRight = fpdl.sectionIdMax;

                // generate sub ssid table
                // the subSsidTable contains sids of one and only one cycle
                subSsidTable = this._model.buildSubSortSortTable(ssidLeft, ssidRight);
            }

            // An empty table from either branch ends the worker with user_range_invalid and no
            // flash access.
            if (subSsidTable.Count <= 0)
            {
                e_ret = readErrorEnum.user_range_invalid;
                goto out1;
            }

            // create processer
            dataUploadDataProcess processer = new dataUploadDataProcess(udsComm, worker);

            // create parse worker
            dataUploadParsingWorker parser = dataUploadParsingWorker.loadTypeList();
            // One parse session spans the whole range read and is stopped after the loop.
            parser.startParse();
            if (this._enable_data_dump)
            {
                processer.createDumpFile();
            }

            // pos walks the table one page-sized batch at a time; cancellation is checked only
            // here, before each batch.
            for (int pos = 0; !worker.CancellationPending && pos < subSsidTable.Count; )
            {
                // o1 is the last table index inside the same flash page as pos, so p1 to p2 spans
                // at most one page.
                int o1 = this.get_ssid_table_page_end_pos(subSsidTable, pos);

                flashSortIndex p1 = _model.lineSectionIdToFlashSortIndex(subSsidTable[pos]);
                flashSortIndex p2 = _model.lineSectionIdToFlashSortIndex(subSsidTable[o1]);

                // A batch that returns no sections is retried once with the last argument raised
                // from 2 to 10; a second empty result ends the worker with read_data_fail.
                List<flashSectionData> readArray = processer.readPageData(p1, p1.sid, p2.sid, 2);
                if (readArray.Count <= 0)
                {
                    readArray = processer.readPageData(p1, p1.sid, p2.sid, 10);
                    if (readArray.Count <= 0)
                    {
                        e_ret = readErrorEnum.read_data_fail;
                        processer.Dispose();
                        goto out1;
                    }
                }

                flashDataParseRecordEventArgs args = new flashDataParseRecordEventArgs();
                // Reports the line section ID at the end of the batch, so a handler knows how far
                // reading has reached.
                args.latestSectionId = _model.flashSortIndexToLineSectionId(p2);

                foreach (flashSectionData flashSecData in readArray)
                {
                    List<dataUploadRecordBase> records = parser.parseSectionData(flashSecData);

                    if (readAll == false)
                    {
                        // Local copies give the lambda plain values to capture; the bounds are
                        // inclusive on both ends.
                        var dt32Left = dt32_left;
                        var dt32Right = dt32_right;
                        // delete record out of date range
                        var inRange = records.Where(x => (x.recDateTime32 >= dt32Left && x.recDateTime32 <= dt32Right)).ToList();
                        // Only records whose timestamp lies inside the range are reported; a batch
                        // may therefore arrive with an empty list but still carry progress.
                        args.addRange(inRange);
                    }
                    else
                    {
                        args.addRange(records);
                    }
                }

                // Debug payload is the table size and the batch end index.
                args.debugObject = new object[] { subSsidTable.Count, o1 };

                // Progress is batch end over table size, e.g. o1 = 4 with 20 entries gives 0.2;
                // the final batch (o1 = 19) is forced to exactly 1.
                args.percentage = (float)o1 / (float)subSsidTable.Count;
                if (o1 >= subSsidTable.Count - 1)
                    args.percentage = 1f;

                if (args.percentage > 1f)
                    args.percentage = 1f;

                range_data_parse_record_notify(args);

                // The next batch starts right after this one's end index.
                pos = o1 + 1;
            }

            parser.stopParse();

            processer.Dispose();

        // Every failure path jumps here, so e.Result is always set, even on the early
        // user_range_invalid exit.
        out1:

            e.Result = e_ret;

            // Marking the run cancelled makes the completion handler see Cancelled even when the
            // loop ended cleanly on its last batch.
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Wraps the udsTime1 conversion; the same encoding is compared against milestone values
        /// and recDateTime32.
        /// </summary>
        private static uint dt_to_dt32(DateTime dt)
        {
            var ut = new udsTime1(dt);
            return ut.Value;
        }

        /// <summary>
        /// Finds the start section for a left date by walking the milestones backward to the last
        /// one at or before the date. With milestone times 100, 200, 300 and dt32Left = 250, index
        /// 2 fails (250 &lt; 300) and index 1 passes (250 &gt;= 200), giving the section at
        /// milestone 1; dt32Left = 150 gives milestone 0; a date at or before the first milestone
        /// returns sectionIdMin.
        /// </summary>
        private static int range_read_get_left_ssid(flashPartitionModel model, flashPageDataList fpdl, uint dt32Left)
        {
            int ssidLeft = fpdl.sectionIdMin;

            var mileStones = fpdl.mileStones;
            if (mileStones == null || mileStones.Count <= 0)
                return ssidLeft;

            // determine start and end value
            if (dt32Left <= mileStones[0].Value)
                return ssidLeft;

            for (int i = mileStones.Count - 1; i >= 0; i--)
            {
                ssidLeft = model.flashSortIndexToLineSectionId(mileStones[i].Key);
                uint cursor = mileStones[i].Value;
                if (dt32Left >= cursor)
                    break;
            }

            return ssidLeft;
        }

        /// <summary>
        /// Mirror of the left search. No milestones, or a date at or after the last milestone,
        /// returns sectionIdMax; otherwise it walks forward to the first milestone after the date,
        /// so the block holding the date is read to its end.
        /// </summary>
        private static int range_read_get_right_ssid(flashPartitionModel model, flashPageDataList fpdl, uint dt32Right)
        {
            int ssidRight = fpdl.sectionIdMax;

            var mileStones = fpdl.mileStones;
            if (mileStones == null || mileStones.Count <= 0)
                return ssidRight;

            // determine start and end value
            if (dt32Right >= mileStones[mileStones.Count - 1].Value)
                return ssidRight;

            for (int i = 0; i < mileStones.Count; i++)
            {
                ssidRight = model.flashSortIndexToLineSectionId(mileStones[i].Key);
                uint cursor = mileStones[i].Value;
                if (dt32Right < cursor)
                    break;
            }

            return ssidRight;
        }

        /// <summary>
        /// Only checks that both IDs are present in the list's section table; their order is not
        /// compared.
        /// </summary>
        private static bool range_read_check_ssid_calc_valid(flashPageDataList fpdl, int ssidLeft, int ssidRight)
        {
            int n1 = fpdl.ssidTable.IndexOf(ssidLeft);
            int n2 = fpdl.ssidTable.IndexOf(ssidRight);
            if (n1 < 0 || n2 < 0)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the last table index of the flash page containing ssidTable[pos]. With 8
        /// sections per page, 20 entries, pos = 0 and that entry's sid = 3, the result is 0 + 8 - 3
        /// - 1 = 4.
        /// </summary>
        private int get_ssid_table_page_end_pos(IList<int> ssidTable, int pos)
        {
            flashSortIndex p0 = this._model.lineSectionIdToFlashSortIndex(ssidTable[pos]);
            int n_sid_per_page = this._model.sectionsPerPage;

            // Near the end of the table the batch simply runs to the last entry.
            if (pos + n_sid_per_page >= ssidTable.Count)
                return ssidTable.Count - 1;
            else
                return pos + n_sid_per_page - p0.sid - 1;
        }
        #endregion
        #region async page read flash record
        private bool is_page_history_bw_running()
        {
            try
            {
                if (this._page_history_read_worker != null)
                {
                    if (this._page_history_read_worker.IsBusy)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Reads sections sidMin to sidMax from newest to oldest, one flash page per batch; the
        /// callback gets a readErrorEnum in e.Result under the same Cancelled rule as the range
        /// read.
        /// </summary>
        public void startPageRead(
            RunWorkerCompletedEventHandler workerCallback,
            int sidMin,
            int sidMax
        )
        {
            // Busy requests are dropped without calling workerCallback.
            if (this.is_page_history_bw_running())
                return;

            // Background worker to read and parse flash card
            this._page_history_read_worker = new BackgroundWorker();
            this._page_history_read_worker.WorkerSupportsCancellation = true;
            this._page_history_read_worker.DoWork += new DoWorkEventHandler(bgworker_page_data_read);
            this._page_history_read_worker.RunWorkerCompleted += workerCallback;
            // The element order must match the casts in bgworker_page_data_read.
            object[] bwArg = new object[] { this._uds_comm, sidMin, sidMax };
            this._page_history_read_worker.RunWorkerAsync(bwArg);
        }

        // force stop background reading
        public void stopPageRead()
        {
            if (false == this.is_page_history_bw_running())
                return;

            // issue cancellation and wait
            this._page_history_read_worker.CancelAsync();
            while (is_page_history_bw_running())
                Application.DoEvents();
            this._page_history_read_worker = null;
        }

        /// <summary>
        /// Waits up to 2.5 s for data mode, then walks the section table backward one page at a
        /// time. Each batch is held until the next read succeeds and is only then parsed and
        /// reported through onFlashDataParseRecordEvent; the oldest page is reported once the
        /// table is read through.
        /// </summary>
        private void bgworker_page_data_read(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            object[] array = e.Argument as object[];
            UDSComm udsComm = array[0] as UDSComm;
            int sidMin = (int)array[1];
            int sidMax = (int)array[2];

            // generate sub ssid table
            // the subSsidTable contains sids of one and only one cycle
            List<Int32> subSsidTable = this._model.buildSubSortSortTable(sidMin, sidMax);

            // Unlike the range read, this worker first confirms the unit is already in development
            // mode and fails with wait_data_mode_timeout otherwise.
            readErrorEnum e_ret = readErrorEnum.ok;

            // wait for bcu to be in data mode
            UDSDIDQueryBCUBasicState.HostRunModeEnum host_run_mode = wait_host_dest_mode(udsComm, worker, 2500,
                UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode);
            // The mode check happens before the empty-table check, so an empty range on a unit not
            // in data mode reports the timeout.
            if (host_run_mode != UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode)
            {
                e_ret = readErrorEnum.wait_data_mode_timeout;
                goto out1;
            }

            // An empty section table ends with user_range_invalid after the mode wait.
            if (subSsidTable.Count <= 0)
            {
                e_ret = readErrorEnum.user_range_invalid;
                goto out1;
            }

            // create processer
            dataUploadDataProcess processer = new dataUploadDataProcess(udsComm, worker);
            // Counts reported batches; each value goes out as debugId, starting at 0.
            UInt32 n_processed = 0;
            // Holds the previous iteration's sections; it is empty on the first pass, so nothing
            // is reported until the second page is read.
            List<flashSectionData> readSecData = new List<flashSectionData>();

            // create parse worker
            dataUploadParsingWorker parser = dataUploadParsingWorker.loadTypeList();

            if (this._enable_data_dump)
            {
                processer.createDumpFile();
            }

            // Starts at the newest entry and moves toward index 0; cancellation is checked before
            // every batch, including while paused.
            for (int pos = subSsidTable.Count - 1; !worker.CancellationPending && pos >= 0; )
            {
                // While paused, the loop only sleeps, and cancellation is still seen through the
                // loop condition.
                if (debugPauseReading)
                {
                    System.Threading.Thread.Sleep(100);
                    continue;
                }

                // try to read just one page data(0.7M) per batch
                int o1 = this.get_ssid_table_page_start_pos(subSsidTable, pos);

                // p1 is the current (newer) end and p2 the page start, so the read below passes
                // p2.sid before p1.sid.
                flashSortIndex p1 = _model.lineSectionIdToFlashSortIndex(subSsidTable[pos]);
                flashSortIndex p2 = _model.lineSectionIdToFlashSortIndex(subSsidTable[o1]);

                // No retry here: one empty read ends the worker with read_data_fail.
                List<flashSectionData> readArray = processer.readPageData(p1, p2.sid, p1.sid, 2);
                if (readArray.Count <= 0)
                {
                    e_ret = readErrorEnum.read_data_fail;
                    processer.Dispose();
                    goto out1;
                }

                // Each notification carries the sections read in the previous iteration;
                // latestSectionId is the start of the page just read, the lowest ID reached so
                // far.
                if (readSecData.Count > 0)
                {
                    flashDataParseRecordEventArgs args = new flashDataParseRecordEventArgs();
                    args.debugId = n_processed++;
                    args.latestSectionId = _model.flashSortIndexToLineSectionId(p2);

                    // A fresh parse session is opened and closed for every reported batch.
                    parser.startParse();
                    // The newest section of the page just read is parsed first and its records are
                    // discarded; only the held sections are added to the event.
                    parser.parseSectionData(readArray[readArray.Count - 1]);
                    foreach (flashSectionData flashSecData in readSecData)
                    {
                        List<dataUploadRecordBase> records = parser.parseSectionData(flashSecData);
                        args.addRange(records);
                    }
                    parser.stopParse();

                    flash_data_parse_record_notify(args);
                }

                // to avoid memory exhausted
                readSecData.Clear();
                // The new page replaces the held one after the old list is cleared, so at most two
                // pages of sections are kept in memory.
                readSecData = readArray;

                // The next batch ends just below this page's start index.
                pos = o1 - 1;
            }

            // The oldest page read has no older page after it: its held sections are reported here.
            if (!worker.CancellationPending && readSecData.Count > 0)
            {
                flashDataParseRecordEventArgs args = new flashDataParseRecordEventArgs();
                args.debugId = n_processed++;
                parser.startParse();
                foreach (flashSectionData flashSecData in readSecData)
                {
                    args.addRange(parser.parseSectionData(flashSecData));
                }
                parser.stopParse();
                flash_data_parse_record_notify(args);
            }

            processer.Dispose();

        out1:

            e.Result = e_ret;

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns the first table index in the same flash page as ssidTable[pos]: with pos = 19
        /// and sid = 3 it returns 16; with pos = 2 and sid = 3 it clamps to 0.
        /// </summary>
        private int get_ssid_table_page_start_pos(IList<int> ssidTable, int pos)
        {
            flashSortIndex p0 = this._model.lineSectionIdToFlashSortIndex(ssidTable[pos]);
            if (pos <= p0.sid)
                return 0;
            else
                return pos - p0.sid;
        }
        #endregion
        #region async mode switch
        private bool is_enter_mode_bw_running()
        {
            try
            {
                if (this._enter_data_mode_worker != null)
                {
                    if (this._enter_data_mode_worker.IsBusy)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// bEnterDataMode selects data mode or a return to normal mode; the completion handler
        /// receives an object array of status, final mode, section ID range, block head times and
        /// the wait dialog.
        /// </summary>
        public void startEnterDataMode(
            RunWorkerCompletedEventHandler workerCallback,
            bool bEnterDataMode,
            Form waitDialog
        )
        {
            if (this.is_enter_mode_bw_running())
                return;

            this._enter_data_mode_worker = new BackgroundWorker();
            this._enter_data_mode_worker.WorkerSupportsCancellation = true;
            this._enter_data_mode_worker.DoWork += new DoWorkEventHandler(bgworker_enter_data_mode);
            this._enter_data_mode_worker.RunWorkerCompleted += workerCallback;
            // The wait dialog is not used by the worker; it is passed through unchanged into
            // e.Result for the completion handler.
            object[] bwArg = new object[] { this._uds_comm, bEnterDataMode, waitDialog };
            this._enter_data_mode_worker.RunWorkerAsync(bwArg);
        }

        public void stopEnterDataMode()
        {
            if (false == this.is_enter_mode_bw_running())
                return;

            // issueand wait
            this._enter_data_mode_worker.CancelAsync();
            while (is_enter_mode_bw_running())
                Application.DoEvents();
            this._enter_data_mode_worker = null;
        }

        /// <summary>
        /// Resets the unit into the requested mode, and for data mode opens the session, checks
        /// external flash status, fetches the valid section ID range and reads every block head
        /// timestamp.
        /// </summary>
        private void bgworker_enter_data_mode(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            object[] array = e.Argument as object[];
            UDSComm udsComm = array[0] as UDSComm;
            bool bEnterDataMode = (bool)array[1];
            Form waitDialog = array[2] as Form;

            readErrorEnum e_ret = readErrorEnum.ok;

            // The target mode decides both the success check and which timeout error is reported.
            UDSDIDQueryBCUBasicState.HostRunModeEnum mode_dest =
                bEnterDataMode ?
                UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode :
                UDSDIDQueryBCUBasicState.HostRunModeEnum.normal_working_mode;

            // All-ones markers stay in the result when the run exits before the range query
            // succeeds, and blockDT stays null.
            uint ssidMin = 0xFFFFFFFF;
            uint ssidMax = 0xFFFFFFFF;
            List<KeyValuePair<flashSortIndex, uint>> blockDT = null;

            // issue enter or reset mode request
            UDSDIDQueryBCUBasicState.HostRunModeEnum host_run_mode_cur = enter_and_wait_data_mode(worker, udsComm, 2500, bEnterDataMode);
            // A mismatch after the wait gives wait_data_mode_timeout or wait_nomal_mode_timeout
            // depending on direction.
            if (host_run_mode_cur != mode_dest)
            {
                e_ret = bEnterDataMode == true ? readErrorEnum.wait_data_mode_timeout : readErrorEnum.wait_nomal_mode_timeout;
                goto out1;
            }

            // A fixed 3 s pause runs whenever the target mode was reached, including the return to
            // normal mode.
            System.Threading.Thread.Sleep(3000);
            if (mode_dest == UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode)
            {
                if (false == enter_session_mode(udsComm, worker))
                {
                    e_ret = readErrorEnum.enter_session_fail;
                    goto out1;
                }
            }

            // check storage error
            int ext_flash_exception = read_and_check_storge_exception(udsComm);
            // A storage status of zero proceeds; so does -1, returned when no positive response
            // came back in three tries; only positive statuses give flash_exception.
            if (ext_flash_exception != 0 && ext_flash_exception >= 0)
            {
                e_ret = readErrorEnum.flash_exception;
            }
            else
            {
                // query min and max of ssid
                if (false == get_valid_section_id_range(ref ssidMin, ref ssidMax))
                {
                    e_ret = readErrorEnum.get_history_fail_1;
                    goto out1;
                }

                // create processer
                dataUploadDataProcess processer = new dataUploadDataProcess(udsComm, worker);
                if (this._enable_read_all_history_ids)
                {
                    dump_all_block_head_section_dt(processer);
                }

                // The block head timestamps for the valid range become the milestones the range
                // read later searches; null gives get_history_fail_2.
                blockDT = processer.readAllBlockHeadDateTime((int)ssidMin, (int)ssidMax);
                if (blockDT == null)
                {
                    e_ret = readErrorEnum.get_history_fail_2;
                    goto out1;
                }
            }

        out1:

            e.Result = new object[] { e_ret, host_run_mode_cur, ssidMin, ssidMax, blockDT, waitDialog };

            // When cancelled, the completion handler cannot read the result array, since e.Result
            // throws on a cancelled run.
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sends the flash exception query up to three times back to back with no delay; returns -1
        /// without a positive response, otherwise the reported status.
        /// </summary>
        private static int read_and_check_storge_exception(UDSComm udsComm)
        {
            UDSDIDGetExternFlashException req = new UDSDIDGetExternFlashException();
            for (int i = 0; i < 3; i++)
            {
                udsComm.Transmit(req);
                if (req.isPositiveResponse)
                    break;
            }

            if (false == req.isPositiveResponse)
                return -1;

            return (int)req.storageStatus.Value;
        }

        /// <summary>
        /// Debug trace of every block head timestamp, read without range limits and printed with
        /// its decoded date.
        /// </summary>
        private static void dump_all_block_head_section_dt(dataUploadDataProcess processer)
        {
            var list = processer.readAllBlockHeadDateTime();
            foreach (var arg in list)
            {
                var ut = new udsTime1(arg.Value);
                Trace.WriteLine(string.Format("readAllBlockHeadDateTime:{0}, {1}, {2}",
                    arg.Key, arg.Value, ut.ValueDT));
            }
        }
        #endregion
        #region async erase extern flash
        private bool is_erase_extern_flash_bw_running()
        {
            try
            {
                if (this._erase_extern_flash_worker != null)
                {
                    if (this._erase_extern_flash_worker.IsBusy)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Erases the external flash: enters data mode, issues the erase routine, polls for 2 s,
        /// then re-enters data mode; e.Result holds the status and the last read mode.
        /// </summary>
        public void startEraseExternFlash(
            RunWorkerCompletedEventHandler workerCallback
        )
        {
            if (this.is_erase_extern_flash_bw_running())
                return;

            this._erase_extern_flash_worker = new BackgroundWorker();
            this._erase_extern_flash_worker.WorkerSupportsCancellation = true;
            this._erase_extern_flash_worker.DoWork += new DoWorkEventHandler(bgworker_erase_extern_flash);
            this._erase_extern_flash_worker.RunWorkerCompleted += workerCallback;
            object[] bwArg = new object[] { this._uds_comm };
            this._erase_extern_flash_worker.RunWorkerAsync(bwArg);
        }

        public void stopEraseExternFlash()
        {
            if (false == this.is_erase_extern_flash_bw_running())
                return;

            // issueand wait
            this._erase_extern_flash_worker.CancelAsync();
            while (is_erase_extern_flash_bw_running())
                Application.DoEvents();
            this._erase_extern_flash_worker = null;
        }

        /// <summary>
        /// Cancellation is seen only inside the mode and poll waits; the fixed sleeps always run in
        /// full.
        /// </summary>
        private void bgworker_erase_extern_flash(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            object[] array = e.Argument as object[];
            UDSComm udsComm = array[0] as UDSComm;


            readErrorEnum e_ret = readErrorEnum.ok;

            // route control bcu to enter data mode and wait
            // ctrl works could deny entry otherwise
            UDSDIDQueryBCUBasicState.HostRunModeEnum host_run_mode_cur = enter_and_wait_data_mode(worker, udsComm, 2500, true);
            // The erase is never sent unless the unit reports development mode first.
            if (host_run_mode_cur != UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode)
            {
                e_ret = readErrorEnum.wait_data_mode_timeout;
                goto out1;
            }

            // wait bcu to reset,else erase failed
            System.Threading.Thread.Sleep(5000);

            // issue rouinte control request
            UDSRoutingServiceExternFlashErase ctrl = new UDSRoutingServiceExternFlashErase();
            // The erase request times out after 1.2 s; anything but a positive response ends with
            // erase_flash_fail.
            ctrl.TimeOutMs = 1200;//tx time out
            udsComm.Transmit(ctrl);
            if (false == ctrl.isPositiveResponse)
            {
                e_ret = readErrorEnum.erase_flash_fail;
                goto out1;
            }

            System.Threading.Thread.Sleep(800);

            // polling routine complete status
            wait_erase_finish(worker, udsComm, 2000);

            // After polling, the unit is switched into data mode again, and that final mode check
            // decides the reported status.
            System.Threading.Thread.Sleep(800);

            // issue enter or reset mode request
            host_run_mode_cur = enter_and_wait_data_mode(worker, udsComm, 2500, true);
            if (host_run_mode_cur != UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode)
            {
                e_ret = readErrorEnum.wait_data_mode_timeout;
                goto out1;
            }

        out1:

            e.Result = new object[] { e_ret, host_run_mode_cur };

            // As with the other workers, a cancelled run hides e.Result from the completion
            // handler.
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sets the dongle mode first, sends the reset for the requested mode, waits a fixed 1.5 s
        /// and then polls the run mode for up to waitms, so one call takes roughly 1.5 s plus
        /// waitms at most.
        /// </summary>
        private UDSDIDQueryBCUBasicState.HostRunModeEnum enter_and_wait_data_mode(
            BackgroundWorker bw,
            UDSComm udscomm,
            int waitms,
            bool enterDataMode)
        {
            // The dongle is switched before any request is sent, so the reset goes out in the new
            // mode.
            if (enterDataMode)
                udscomm.setDongleModeData();
            else
                udscomm.setDongleModeNormal();

            if (enterDataMode)
            {
                // try to send new ota fast reset mode, such as cabriolet
                UDSDIDDataModeResetBCU resetcmd = new UDSDIDDataModeResetBCU();
                // For data mode the newer reset is tried first, and the older reset is sent only
                // when the unit rejects it with the not-supported code.
                udscomm.Transmit(resetcmd);

                // try to send old service, such as gen2
                if (resetcmd.isNegativeResponse && resetcmd.getNrcCode() == UDSDIDResetBCUBase._nrc_not_support)
                {
                    // The fallback's response is not checked; the mode poll below decides success.
                    UDSDIDResetBCU old_reset_cmd = new UDSDIDResetBCU();
                    udscomm.Transmit(old_reset_cmd);
                }
            }
            else
            {
                // issue basic soft reset request
                UDSDIDResetBCU resetcmd = new UDSDIDResetBCU();
                udscomm.Transmit(resetcmd);
            }


            // wait bcu to reset or enter new mode
            System.Threading.Thread.Sleep(1500);

            // The returned mode is whatever the last poll saw, so callers compare it with their
            // own target.
            UDSDIDQueryBCUBasicState.HostRunModeEnum expectedDestMode =
                enterDataMode ?
                    UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode :
                    UDSDIDQueryBCUBasicState.HostRunModeEnum.normal_working_mode;

            return wait_host_dest_mode(udscomm, bw, waitms, expectedDestMode);
        }

        /// <summary>
        /// Sends the erase status query about every 200 ms until 2000 ms pass or cancellation;
        /// replies are not examined and it returns true in every case, so the erase path always
        /// goes on to re-enter data mode.
        /// </summary>
        private static bool wait_erase_finish(BackgroundWorker bw, UDSComm udscomm, int waitms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while ((!bw.CancellationPending) && (sw.ElapsedMilliseconds < waitms))
            {
                UDSRoutingServiceExternFlashErase_Query ctrl = new UDSRoutingServiceExternFlashErase_Query();
                udscomm.Transmit(ctrl);
                System.Threading.Thread.Sleep(200);
            }
            return true;
        }
        #endregion
        #region async data mode heart
        private bool is_data_mode_heart_bw_running()
        {
            try
            {
                if (this._data_mode_heart_worker != null)
                {
                    if (this._data_mode_heart_worker.IsBusy)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Keep-alive loop that runs until stopDataModeHeart; e.Result is never set, and the
        /// callback fires only after cancellation.
        /// </summary>
        public void startDataModeHeart(RunWorkerCompletedEventHandler workerCallback)
        {
            if (this.is_data_mode_heart_bw_running())
                return;

            this._data_mode_heart_worker = new BackgroundWorker();
            this._data_mode_heart_worker.WorkerSupportsCancellation = true;
            this._data_mode_heart_worker.DoWork += new DoWorkEventHandler(bgworker_data_mode_heart);
            this._data_mode_heart_worker.RunWorkerCompleted += workerCallback;
            object[] bwArg = new object[] { this._uds_comm };
            this._data_mode_heart_worker.RunWorkerAsync(bwArg);
        }

        public void stopDataModeHeart()
        {
            if (false == this.is_data_mode_heart_bw_running())
                return;

            // issueand wait
            this._data_mode_heart_worker.CancelAsync();
            while (is_data_mode_heart_bw_running())
                Application.DoEvents();
            this._data_mode_heart_worker = null;
        }

        /// <summary>
        /// Sends one state request per second for as long as the worker is not cancelled.
        /// </summary>
        private void bgworker_data_mode_heart(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            object[] array = e.Argument as object[];
            UDSComm udsComm = array[0] as UDSComm;

            while (!worker.CancellationPending)
            {
                UDSDIDBCUStateInfomationTime heartCmd = new UDSDIDBCUStateInfomationTime();
                // TryLockTransmit is used here instead of Transmit, as this loop runs while other
                // workers use the same link.
                udsComm.TryLockTransmit(heartCmd);

                Stopwatch sw = Stopwatch.StartNew();
                // Waiting in 100 ms steps lets cancellation end the loop within about a tenth of a
                // second instead of a full second.
                while ((!worker.CancellationPending) && (sw.ElapsedMilliseconds < 1000))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }
        #endregion
        #endregion

        #region flash history record read helper functions
        /// <summary>
        /// Queries the flash sort range up to three times with 100 ms between failed tries; on
        /// success the refs get the reported minimum and maximum section IDs.
        /// </summary>
        private bool get_valid_section_id_range(ref uint minId, ref uint maxId)
        {
            // issue block dump request
            int retry = 0;
            UDSDIDGetExternFlashSortRange cmd = new UDSDIDGetExternFlashSortRange();
            do
            {
                this._uds_comm.Transmit(cmd);
                retry++;

                if (cmd.isPositiveResponse)
                    break;

                System.Threading.Thread.Sleep(100);

            } while (retry < 3);

            if (cmd.isPositiveResponse)
            {
                minId = cmd.SectionIDMin.Value;
                maxId = cmd.SectionIDMax.Value;
                return true;
            }
            else
            {
                // Failure sets both refs to uint.MaxValue, the same marker
                // bgworker_enter_data_mode starts with.
                minId = maxId = uint.MaxValue;
                return false;
            }
        }

        // wait for bcu reset to right mode
        protected UDSDIDQueryBCUBasicState.HostRunModeEnum wait_host_dest_mode(
            UDSComm udsComm, BackgroundWorker bw, int waitTimeMs,
            UDSDIDQueryBCUBasicState.HostRunModeEnum destMode = UDSDIDQueryBCUBasicState.HostRunModeEnum.sys_development_mode)
        {
            // Starts as INVALID, which is returned unchanged if the worker is cancelled before the
            // first query.
            UDSDIDQueryBCUBasicState.HostRunModeEnum hostRunMode = UDSDIDQueryBCUBasicState.HostRunModeEnum.INVALID;

            Stopwatch sw = Stopwatch.StartNew();
            while ((sw.ElapsedMilliseconds < waitTimeMs) && (bw.CancellationPending == false))
            {
                var result = ModeSecureTool.uds_query_bcu_run_mode(udsComm);
                bool ret = result.Item1;
                hostRunMode = result.Item2;

                // A mode match counts only when the query itself also succeeded; otherwise polling
                // continues every 200 ms until waitTimeMs passes.
                if (hostRunMode == destMode)
                {
                    if (ret == true)
                        break;
                }

                // wait a moment
                System.Threading.Thread.Sleep(200);
            }
            sw.Stop();

            // On timeout this is the last mode read, which the caller compares against its target.
            return hostRunMode;
        }

        // utility of enter session mode state machine
        protected bool enter_session_mode(UDSComm udsComm, BackgroundWorker bw)
        {
            // Steps the session state machine with validation required until process() reports
            // that it has ended or the worker is cancelled.
            sessionModeStatePattern sm = new sessionModeStatePattern(bw, udsComm,
                dataUploadSessionStateOption.need_validate);

            // The loop has no timeout of its own; it ends only when the state machine has ended
            // or the worker is cancelled.
            while (bw.CancellationPending == false)
            {
                if (sm.process() != 0)
                    break;
            }

            if (bw.CancellationPending == true)
                return false;

            // Only upload_finish counts as success; any other end state or a cancellation returns
            // false.
            if (sm.state == dataUploadSessionStateEnum.upload_finish)
                return true;

            return false;
        }

        // read history data range
        protected List<flashBinSearchResult> get_history_data_range(UDSComm udsComm, BackgroundWorker bw)
        {
            // create read method
            DataUploadBinSearch bs = new DataUploadBinSearch(udsComm, bw);
            // Minimum is searched before maximum, and the returned list always holds exactly those
            // two results in that order.
            flashBinSearchResult min = bs.search_min();
            flashBinSearchResult max = bs.search_max();

            List<flashBinSearchResult> list = new List<flashBinSearchResult>();
            list.Add(min);
            list.Add(max);
            return list;
        }

        /// <summary>
        /// Calls each subscriber in turn with the same args object, off the UI thread, so handlers
        /// marshal before touching controls, and the pages reach the list in order and before the
        /// read's completion handler.
        /// </summary>
        internal void flash_data_parse_record_notify(flashDataParseRecordEventArgs args)
        {
            if (this.onFlashDataParseRecordEvent == null)
                return;

            foreach (EventHandler d in this.onFlashDataParseRecordEvent.GetInvocationList())
            {
                d(this, args);
            }
        }

        /// <summary>
        /// Used by the range read. As with the page-read event, each subscriber is called in turn
        /// and waited for, so the batches reach the exporter in order and before the read's
        /// completion handler closes it.
        /// </summary>
        internal void range_data_parse_record_notify(flashDataParseRecordEventArgs args)
        {
            if (this.onRangeDataParseRecordEvent == null)
                return;

            foreach (EventHandler d in this.onRangeDataParseRecordEvent.GetInvocationList())
            {
                d(this, args);
            }
        }

        /// <summary>
        /// Dispatches run mode changes the same way, one asynchronous call per subscriber.
        /// </summary>
        internal void host_run_mode_update_notify(hostRunModeChangedEventArgs args)
        {
            if (this.onHostRunModeUpdateEvent == null)
                return;

            foreach (EventHandler d in this.onHostRunModeUpdateEvent.GetInvocationList())
            {
                d.BeginInvoke(this, args, null, null);
            }
        }

        /// <summary>
        /// Removes every current subscriber one by one, leaving the event null.
        /// </summary>
        protected void remove_all_data_parse_record_event()
        {
            if (this.onFlashDataParseRecordEvent == null)
                return;

            Delegate[] subscribers = this.onFlashDataParseRecordEvent.GetInvocationList();
            if (subscribers.Length == 0)
                return;

            foreach (Delegate del in subscribers)
            {
                // Subscribers are removed from a snapshot of the invocation list, so removing
                // inside the loop is allowed.
                this.onFlashDataParseRecordEvent -= (del as EventHandler);
            }
        }

        protected void remove_all_range_data_parse_record_event()
        {
            if (this.onRangeDataParseRecordEvent == null)
                return;

            Delegate[] subscribers = this.onRangeDataParseRecordEvent.GetInvocationList();
            if (subscribers.Length == 0)
                return;

            foreach (Delegate del in subscribers)
            {
                this.onRangeDataParseRecordEvent -= (del as EventHandler);
            }
        }

        protected void remove_all_host_run_mode_update_event()
        {
            if (this.onHostRunModeUpdateEvent == null)
                return;

            Delegate[] subscribers = this.onHostRunModeUpdateEvent.GetInvocationList();
            if (subscribers.Length == 0)
                return;

            foreach (Delegate del in subscribers)
            {
                this.onHostRunModeUpdateEvent -= (del as EventHandler);
            }
        }

        /// <summary>
        /// Status codes for all worker results: zero means success and each failure is a distinct
        /// negative value, with the Description attribute holding the text for display.
        /// </summary>
        public enum readErrorEnum
        {
            [Description("FINISH")]
            ok = 0,
            ERROR_NONE = ok,
            [Description("WAIT_TO_ENTER_DATA_MODE_TIMEOUT")]
            wait_data_mode_timeout = -1,
            [Description("RESET_NORMAL_MODE_TIMEOUT")]
            wait_nomal_mode_timeout = -2,
            [Description("ENTER_SESSION_MODE_ERROR")]
            enter_session_fail = -3,
            [Description("FAILURE_SEARCH_VALID_HISTORCAL_DATA_RANGE")]
            get_history_fail_1 = -4,
            [Description("FAILURE_SEARCH_VALID_HISTORCAL_DATA_RANGE(2)")]
            get_history_fail_2 = -5,
            [Description("NO_DATA_IN_SEARCH_RANGE")]
            user_range_invalid = -6,
            [Description("READ_DATA_ERROR")]
            read_data_fail = -7,
            [Description("ERASING_FLASH_ERROR")]
            erase_flash_fail = -8,
            [Description("STORAGE_ERROR")]
            flash_exception = -9
        }
        #endregion
    }

}
