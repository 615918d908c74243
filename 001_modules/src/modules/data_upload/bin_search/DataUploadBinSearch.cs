/*
 * Locates history records in controller flash by their 32-bit timestamps, probing one stored time
 * per step over the diagnostic link instead of reading whole blocks. Search lists hold positions
 * in the flash model's sortTable, and each probe runs read_date_time, then read_date_time_uds,
 * then dataUploadWorker.qreadAddressData, so every step costs a round trip. search_l and search_r
 * return the nearest record at or below, or at or above, a key time. search_max and search_min
 * walk sortSortTable to find the newest and oldest readable entries. Every loop stops when the
 * BackgroundWorker is cancelled and returns a result with sort id -1.
 */
using models.app_config;
using models.flash_partition_model;
using modules.data_upload.upload_worker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using uds_comm;

namespace modules.data_upload.bin_search
{
    /// <summary>
    /// Keeps no search state between calls; each search starts from its arguments and the shared
    /// flash model, so one instance can run several searches in turn.
    /// </summary>
    public class DataUploadBinSearch
    {
        #region chip storage model
        /// <summary>
        /// Shared flash layout singleton that supplies sortTable, sortSortTable, the page and block
        /// geometry, and the byte addresses used by the reads below.
        /// </summary>
        private readonly flashPartitionModel _model;

        #region data upload module
        /// <summary>
        /// Turns an address and a length into one diagnostic read; built per instance from the
        /// UDSComm passed to the constructor.
        /// </summary>
        private readonly dataUploadWorker _upload_reader;
        #endregion
        #endregion

        #region cancel support
        /// <summary>
        /// May be null, and then nothing can cancel a search or a dump.
        /// </summary>
        private readonly BackgroundWorker _bw;
        #endregion

        #region app config
        /// <summary>
        /// Fetched once in the constructor; if it is null, dumping stays off and read_all_date_time
        /// returns at once.
        /// </summary>
        private readonly AppConfiguration _app_config;

        #region log file dump
        private FileStream _fs_dump_log;
        private StreamWriter _writer_dump_log;
        /// <summary>
        /// Copied from the configuration at construction, so changing the setting later does not
        /// affect this instance; it gates the logging inside every search and
        /// read_all_date_time_block.
        /// </summary>
        private readonly bool _enable_dump;
        #endregion
        #endregion

        /// <summary>
        /// The worker is only polled for CancellationPending through is_bw_running; this class
        /// never starts it or reports progress to it.
        /// </summary>
        public DataUploadBinSearch(UDSComm udsComm, BackgroundWorker bw)
        {
            _bw = bw;

            _app_config = AppConfiguration.getInstance();

            #region data upload module init
            _upload_reader = new dataUploadWorker(udsComm);
            #endregion

            #region chip storage model init
            _model = flashPartitionModel.getInstance();
            #endregion

            _enable_dump = _app_config != null && _app_config.enableReadAllHistoryIdDump;

            init_load_simu_data();
        }

        #region dump log
        /// <summary>
        /// Creates a new log file in a folder at the root of the system drive and makes the folder
        /// first if it is missing; pair each call with closeDumpFile to release the file.
        /// </summary>
        public void createDumpFile()
        {
            string s_compDataDir = System.IO.Path.GetPathRoot(Environment.SystemDirectory) + "udan_history_data_dump\\";
            if (!Directory.Exists(s_compDataDir))
            {
                Directory.CreateDirectory(s_compDataDir);
            }

            string fileName = "bin_search_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_ms");
            // Eight hex characters of a fresh GUID are appended, so two files created within the
            // same second still get different names.
            fileName += "_" + Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 8);

            var fileNameFull = s_compDataDir + fileName + ".log";

            // FileMode.Create truncates an existing file of the same name instead of failing.
            _fs_dump_log = new FileStream(fileNameFull, FileMode.Create);
            _writer_dump_log = new StreamWriter(_fs_dump_log);
        }

        /// <summary>
        /// Either handle may be null if createDumpFile never ran. Closing the writer also closes
        /// its stream, so the later Close on _fs_dump_log has no further effect.
        /// </summary>
        public void closeDumpFile()
        {
            if (_writer_dump_log != null)
            {
                _writer_dump_log.Close();
            }

            if (_fs_dump_log != null)
            {
                _fs_dump_log.Close();
            }
        }

        #endregion
        /// <summary>
        /// Logs the time of every section in the first page of each storage block, optionally
        /// limited to a configured block range, and returns immediately unless dumping is enabled.
        /// </summary>
        public void read_all_date_time_block()
        {
            if (!_enable_dump) return;

            var log = "====================== read_all_date_time_block start ======================";
            Trace.WriteLine(log);
            Console.WriteLine(log);

            // Keeps only entries for section 0 of page 0 at or above storageBlocksStartId, which
            // gives one entry per storage block in sortTable order.
            var allIndexList = _model.sortTable.Where(fsid => fsid.sid == 0 && fsid.pid == 0 && fsid.bid >= _model.storageBlocksStartId).ToList();

            var fsidList = allIndexList;

            #region specified start and end

            var dump_start_blk_id = _app_config.allBlockHistoryIdDumpStartBlockId;
            var dump_end_blk_id = _app_config.allBlockHistoryIdDumpEndBlockId;

            // Clamps the end of the configured range to the last block on the chip; with
            // blocksPerChip 1024 and a configured end of 5000, the end becomes 1023.
            if (dump_end_blk_id >= _model.blocksPerChip)
            {
                dump_end_blk_id = _model.blocksPerChip - 1;
            }

            // The range is applied only when it is usable. A start below storageBlocksStartId, or
            // an end before the start, keeps the whole list; for example, start 0 with
            // storageBlocksStartId 4 dumps every storage block.
            if (dump_start_blk_id >= _model.storageBlocksStartId && dump_end_blk_id >= dump_start_blk_id)
            {
                fsidList = allIndexList.Where(fsid =>
                    fsid.bid >= dump_start_blk_id && fsid.bid <= dump_end_blk_id).ToList();
            }

            #endregion

            read_all_date_time_imp(fsidList);

            log = "====================== read_all_date_time_block end ======================";
            Trace.WriteLine(log);
            Console.WriteLine(log);
        }

        /// <summary>
        /// Same as read_all_date_time_block but covers every page of each storage block, so it
        /// makes one spare-area read per page instead of one per block.
        /// </summary>
        public void read_all_date_time()
        {
            if (_app_config == null || !_app_config.enableReadAllHistoryIdDump) return;

            var log = "====================== read_all_date_time start ======================";
            Trace.WriteLine(log);
            Console.WriteLine(log);

            // Same filter without the page 0 condition, so each storage block contributes one
            // entry per page.
            var allIndexList = _model.sortTable.Where(fsid => fsid.sid == 0 && fsid.bid >= _model.storageBlocksStartId).ToList();

            var fsidList = allIndexList;

            #region specified start and end

            var dump_start_blk_id = _app_config.allBlockHistoryIdDumpStartBlockId;
            var dump_end_blk_id = _app_config.allBlockHistoryIdDumpEndBlockId;

            if (dump_end_blk_id >= _model.blocksPerChip)
            {
                dump_end_blk_id = _model.blocksPerChip - 1;
            }

            if (dump_start_blk_id >= _model.storageBlocksStartId && dump_end_blk_id >= dump_start_blk_id)
            {
                fsidList = allIndexList.Where(fsid =>
                    fsid.bid >= dump_start_blk_id && fsid.bid <= dump_end_blk_id).ToList();
            }

            #endregion

            read_all_date_time_imp(fsidList);

            log = "====================== read_all_date_time end ======================";
            Trace.WriteLine(log);
            Console.WriteLine(log);
        }

        /// <summary>
        /// Reads each listed page's spare area in one request and logs, for every section of that
        /// page, the reboot id and the stored time both as a raw 32-bit value and as a DateTime. A
        /// failed page read is logged, and the loop goes on with the next page.
        /// </summary>
        private void read_all_date_time_imp(IEnumerable<flashSortIndex> sortIndexList)
        {
            bool bReadOk;

            foreach (var blk in sortIndexList)
            {
                // Checked once per page, so a cancel stops the dump between reads and never
                // partway through a page's sections.
                if (!is_bw_running()) return;

                // 读一个page的所有数据，包括 page spare data
                var ff = read_page_spare_data_uds(blk.bid, blk.pid, out bReadOk);

                // null means the read failed or returned fewer bytes than a spare area holds.
                if (ff != null)
                {
                    for (int s = 0; s < _model.sectionsPerPage; s++)
                    {
                        var rbtId = ff.getRebootId((ushort)s);

                        // section level date time
                        var dt32 = ff.getDateTime32((ushort)s);
                        var dt = ff.getDateTime((ushort)s);

                        var idx = blk + (ushort)s;

                        var log = string.Format("read_all_date_time_imp: {0}, {1}, {2}, {3}, reboot_id: {4}", idx, dt32,
                            dt32.ToString("X8"), dt, rbtId.ToString("X4"));

                        Trace.WriteLine(log);
                        Console.WriteLine(log);
                    }
                }
                else
                {
                    var log = string.Format("read_all_date_time_imp, read_page_spare_data_uds fail at {0}", blk);

                    Trace.WriteLine(log);
                    Console.WriteLine(log);
                }
            }
        }

        #region v2.0
        /// <summary>
        /// Finds the record whose time equals keyDT, or else the closest one below it; udsTime1
        /// first converts keyDT to the controller's 32-bit time encoding.
        /// </summary>
        public flashBinSearchResult search_l(DateTime keyDT, List<int> seqList)
        {
            udsTime1 dt1 = new udsTime1(keyDT);
            return search_l_imp(dt1.Value, seqList);
        }

        /// <summary>
        /// Same search for a key already in the 32-bit encoding.
        /// </summary>
        public flashBinSearchResult search_l(uint keyDt32, List<int> seqList)
        {
            return search_l_imp(keyDt32, seqList);
        }

        /// <summary>
        /// Binary search for the floor of keyDt32 in seqList, whose entries are positions in
        /// sortTable with ascending times. It returns an exact match as soon as one is probed;
        /// otherwise it narrows to two neighbours and returns the left one when the key lies
        /// between them. A key below the first time or above the last time, an empty list, a single
        /// non-matching entry, a failed read or a cancellation all give the result (0, -1).
        /// </summary>
        protected flashBinSearchResult search_l_imp(uint keyDt32, List<int> seqList)
        {
            int left = 0;
            int right = seqList.Count - 1;
            bool bReadOk;

            if (_enable_dump)
            {
                Trace.WriteLine("search_l_imp start====================================");
            }

            while (left <= right && is_bw_running())
            {
                // Rounds down, so in a two-wide window mid equals left and the right neighbour has
                // to be read separately below.
                var mid = (left + right) / 2;

                var valMid = read_date_time(seqList[mid], out bReadOk); // 读取中间时间
                if (!bReadOk) break;

                if (_enable_dump)
                {
                    var log = string.Format("search_l_imp, read_date_time, val_mid: {0}, {1}, {2}, {3}",
                        _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                        valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                    Trace.WriteLine(log);
                    Console.WriteLine(log);
                }

                if (keyDt32 == valMid) // 如果有这个时间，直接返回
                {
                    if (_enable_dump)
                    {
                        var log = string.Format("search_l_imp OK (equal), val_mid {0}, {1}, {2}, {3}",
                            _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                            valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                        Trace.WriteLine(log);
                        Console.WriteLine(log);
                    }

                    return new flashBinSearchResult(valMid, seqList[mid]);
                }

                if (right - left <= 1) // 到了最后一次循环
                {
                    // Worked example with times [10,20,30,40] and key 25: mid 1 (20) sets left to
                    // 1, mid 2 (30) sets right to 2, and the window 1..2 then reads 30 on the
                    // right; since 20 <= 25 < 30 it returns seqList[1] with time 20.
                    var valRight = read_date_time(seqList[right], out bReadOk);
                    if (!bReadOk) break;

                    if (_enable_dump)
                    {
                        var log = string.Format("search_l_imp, read_date_time, val_right: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(seqList[right]),
                                valRight, valRight.ToString("X8"), udsTime1.convert_dt32_to_datetime(valRight));

                        Trace.WriteLine(log);
                        Console.WriteLine(log);
                    }


                    if (keyDt32 == valRight) // 如果有这个时间，直接返回
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_l_imp OK, val_right: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(seqList[right]),
                                valRight, valRight.ToString("X8"), udsTime1.convert_dt32_to_datetime(valRight));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(valRight, seqList[right]);
                    }

                    // 存在这样的条件，说明找到近似比较结果的时间
                    if (keyDt32 >= valMid && keyDt32 < valRight)
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_l_imp OK, val_mid: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                                valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(valMid, seqList[mid]);
                    }

                    // Reached when the key lies outside [valMid, valRight); with the times above,
                    // keys 5 and 45 end here and the search fails.
                    break; // 退出循环
                }

                // 如果中间的时间
                if (keyDt32 < valMid)
                {
                    // Both bounds move to mid, not past it, so mid stays a candidate; the window
                    // still shrinks because it is at least three entries wide at this point.
                    right = mid; // 调整右边界，在左边再取中间点进行比较
                }
                else
                {
                    left = mid; // 调整左边界，在右边再取中间点进行比较
                }
            }

            if (_enable_dump)
            {
                Trace.WriteLine("search_l_imp fail");
                Console.WriteLine("search_l_imp fail");
                Trace.WriteLine("search_l_imp end====================================");
            }

            // Also reached on cancellation, so this result does not prove that the key is absent.
            return new flashBinSearchResult(0, -1);
        }

        /// <summary>
        /// Ceiling counterpart of search_l: returns the exact match, or else the closest time above
        /// keyDt.
        /// </summary>
        public flashBinSearchResult search_r(DateTime keyDt, List<int> seqList)
        {
            udsTime1 dt1 = new udsTime1(keyDt);
            return search_r_imp(dt1.Value, seqList);
        }

        public flashBinSearchResult search_r(uint keyDt32, List<int> seqList)
        {
            return search_r_imp(keyDt32, seqList);
        }

        /// <summary>
        /// Mirror of search_l_imp. With times [10,20,30,40] and key 25: mid 2 (30) sets right to 2,
        /// mid 1 (20) sets left to 1, and the window 1..2 has 20 &lt; 25 &lt;= 30, so it returns
        /// seqList[2]. A key below the first time or above the last time fails with (0, -1), as do
        /// an empty list, a failed read and a cancellation.
        /// </summary>
        protected flashBinSearchResult search_r_imp(uint keyDt32, List<int> seqList)
        {
            int left = 0;
            int right = seqList.Count - 1;
            bool bReadOk;

            if (_enable_dump)
            {
                Trace.WriteLine("search_r_imp start====================================");
            }

            while (left <= right && is_bw_running())
            {
                // Rounds up, so in the final two-wide window mid is the right element and the left
                // neighbour is read separately.
                var mid = (left + right + 1) / 2;

                var valMid = read_date_time(seqList[mid], out bReadOk); // 读取中间时间
                if (!bReadOk) break;

                if (_enable_dump)
                {
                    var log = string.Format("search_r_imp, read_date_time, val_mid: {0}, {1}, {2}, {3}",
                        _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                        valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                    Trace.WriteLine(log);
                    Console.WriteLine(log);
                }

                if (keyDt32 == valMid) // 如果有这个时间，直接返回
                {
                    if (_enable_dump)
                    {
                        var log = string.Format("search_r_imp OK (equal) {0}, {1}, {2}, {3}",
                            _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                            valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                        Trace.WriteLine(log);
                        Console.WriteLine(log);
                    }

                    return new flashBinSearchResult(valMid, seqList[mid]);
                }

                if (right - left <= 1) // 到了最后一次循环
                {
                    var valLeft = read_date_time(seqList[left], out bReadOk);
                    if (!bReadOk) break;
                    if (_enable_dump)
                    {
                        var log = string.Format("search_r_imp, read_date_time, val_left: {0}, {1}, {2}, {3}",
                            _model.lineSectionIdToFlashSortIndex(seqList[left]),
                            valLeft, valLeft.ToString("X8"), udsTime1.convert_dt32_to_datetime(valLeft));

                        Trace.WriteLine(log);
                        Console.WriteLine(log);
                    }

                    if (keyDt32 == valLeft) // 如果有这个时间，直接返回
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_r_imp OK, val_left: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(seqList[left]),
                                valLeft, valLeft.ToString("X8"), udsTime1.convert_dt32_to_datetime(valLeft));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(valLeft, seqList[left]);
                    }

                    // 存在这样的条件，说明找到近似比较结果的时间
                    if (keyDt32 > valLeft && keyDt32 <= valMid)
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_r_imp OK, val_mid: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(seqList[mid]),
                                valMid, valMid.ToString("X8"), udsTime1.convert_dt32_to_datetime(valMid));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(valMid, seqList[mid]);
                    }

                    // Reached when the key is not in (valLeft, valMid].
                    break; // 退出循环
                }

                // 如果中间的时间
                if (keyDt32 < valMid)
                {
                    right = mid; // 调整右边界，在左边再取中间点进行比较
                }
                else
                {
                    left = mid; // 调整左边界，在右边再取中间点进行比较
                }
            }

            if (_enable_dump)
            {
                Trace.WriteLine("search_r_imp fail");
                Console.WriteLine("search_r_imp fail");
                Trace.WriteLine("search_r_imp end====================================");
            }

            return new flashBinSearchResult(0, -1);
        }

        /// <summary>
        /// Newest readable entry over the whole of sortSortTable.
        /// </summary>
        public flashBinSearchResult search_max()
        {
            return search_max_imp(_model.sortSortTable);
        }

        /// <summary>
        /// Assumes times rise from the start of posList and may be followed by entries that
        /// is_dt_invalid rejects. Each step reads both left and mid, two round trips. An invalid
        /// mid, or a mid no later than left, sets right to mid; otherwise left moves to mid. With
        /// times [10,20,30,FF,FF]: mid 2 (30 &gt; 10) sets left to 2, mid 3 is invalid and sets
        /// right to 3, and the final window returns posList[2] with 30. A list of fewer than two
        /// entries never enters the loop and gives (0, -1), as does a failed read.
        /// </summary>
        protected flashBinSearchResult search_max_imp(List<int> posList)
        {
            int left = 0;
            int right = posList.Count - 1;
            bool bReadOk1, bReadOk2;
            int mid;
            uint val_left = 0, val_mid = 0;

            if (_enable_dump)
            {
                Trace.WriteLine("search_max_imp start====================================");
            }

            while (left < right && is_bw_running())
            {
                // Rounds up, so mid is strictly after left and the window always shrinks; in a
                // two-wide window mid is right.
                mid = (left + right + 1) / 2;

                val_left = read_date_time(posList[left], out bReadOk1);
                val_mid = read_date_time(posList[mid], out bReadOk2);
                if (!bReadOk1 || !bReadOk2) break;

                if (_enable_dump)
                {
                    var log = string.Format(
                        "search_max_imp, read_date_time, val_left: {0}, {1}, {2}, {3}; val_mid: {4}, {5}, {6}, {7}",
                        _model.lineSectionIdToFlashSortIndex(posList[left]),
                        val_left, val_left.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_left),
                        _model.lineSectionIdToFlashSortIndex(posList[mid]),
                        val_mid, val_mid.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_mid));

                    Trace.WriteLine(log);
                    Console.WriteLine(log);
                }

                // In the final window mid is preferred whenever it is readable; [10,20,30,40,50]
                // ends on window 3..4 and returns 50. If both ends are unreadable, the search
                // fails.
                if (right - left <= 1) // 到了倒数第二次循环
                {
                    // 最后一个时间比较可用，直接返回
                    if (!is_dt_invalid(val_mid))
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_max_imp OK val_mid: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(posList[mid]),
                                val_mid, val_mid.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_mid));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(val_mid, posList[mid]);
                    }

                    // 下一个时间可用，直接返回
                    if (!is_dt_invalid(val_left))
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_max_imp OK val_left: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(posList[left]),
                                val_left, val_left.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_left));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(val_left, posList[left]);
                    }

                    if (_enable_dump)
                    {
                        Trace.WriteLine("search_max_imp fail");
                        Console.WriteLine("search_max_imp fail");
                        Trace.WriteLine("search_max_imp end====================================");
                    }

                    return new flashBinSearchResult(0, -1);
                }

                if (is_dt_invalid(val_mid))
                {
                    right = mid;
                }
                else if (is_dt_invalid(val_left))
                {
                    left = mid;
                }
                else
                {
                    // Equal times count as not later, so a tie moves the search left.
                    if (val_mid <= val_left)
                    {
                        right = mid;
                    }
                    else
                    {
                        left = mid;
                    }
                }
            }

            if (_enable_dump)
            {
                Trace.WriteLine("search_max_imp fail");
                Console.WriteLine("search_max_imp fail");
                Trace.WriteLine("search_max_imp end====================================");
            }

            // Reached when the list had fewer than two entries, a read failed or the search was cancelled.
            return new flashBinSearchResult(0, -1);
        }

        /// <summary>
        /// Oldest readable entry over the whole of sortSortTable.
        /// </summary>
        public flashBinSearchResult search_min()
        {
            return search_min_imp(_model.sortSortTable);
        }

        /// <summary>
        /// Reads right and mid on each step, with mid rounded down, and moves toward the smaller
        /// time: a readable mid no later than right sets right to mid, and otherwise left moves to
        /// mid. With times [FF,FF,10,20]: mid 1 is unreadable so left becomes 1, mid 2 (10 &lt;=
        /// 20) sets right to 2, and the window 1..2 falls back to posList[2] with time 10. A list
        /// of fewer than two entries gives (0, -1), as does a failed read.
        /// </summary>
        protected flashBinSearchResult search_min_imp(List<int> posList)
        {
            int left = 0;
            int right = posList.Count - 1;
            bool bReadOk1, bReadOk2;
            int mid;
            uint val_right = 0, val_mid = 0;
            // Collects each readable right-end time; only whether it is empty is used, to choose a
            // direction when right is unreadable.
            var valid_first = new List<uint>();

            if (_enable_dump)
            {
                Trace.WriteLine("search_min_imp start====================================");
            }

            while (left < right && is_bw_running())
            {
                mid = (left + right) / 2;

                val_right = read_date_time(posList[right], out bReadOk1);
                val_mid = read_date_time(posList[mid], out bReadOk2);
                if (!bReadOk1 || !bReadOk2) break;

                if (_enable_dump)
                {
                    var log = string.Format(
                        "search_min_imp, read_date_time, val_right: {0}, {1}, {2}, {3}; val_mid: {4}, {5}, {6}, {7}",
                        _model.lineSectionIdToFlashSortIndex(posList[right]),
                        val_right, val_right.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_right),
                        _model.lineSectionIdToFlashSortIndex(posList[mid]),
                        val_mid, val_mid.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_mid));

                    Trace.WriteLine(log);
                    Console.WriteLine(log);
                }

                if (!is_dt_invalid(val_right)) // 收集更新合成的有效时间
                {
                    valid_first.Add(val_right);
                }

                // Here right is left + 1 and mid equals left. A readable mid wins, then a readable
                // right, and if both are unreadable the search fails.
                if (right - left <= 1) // 到了最后一次循环
                {
                    if (!is_dt_invalid(val_mid))
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_min_imp OK val_mid: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(posList[mid]),
                                val_mid, val_mid.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_mid));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(val_mid, posList[mid]);
                    }

                    if (!is_dt_invalid(val_right))
                    {
                        if (_enable_dump)
                        {
                            var log = string.Format("search_min_imp OK val_right: {0}, {1}, {2}, {3}",
                                _model.lineSectionIdToFlashSortIndex(posList[right]),
                                val_right, val_right.ToString("X8"), udsTime1.convert_dt32_to_datetime(val_right));

                            Trace.WriteLine(log);
                            Console.WriteLine(log);
                        }

                        return new flashBinSearchResult(val_right, posList[right]);
                    }

                    if (_enable_dump)
                    {
                        Trace.WriteLine("search_min_imp fail");
                        Console.WriteLine("search_min_imp fail");
                        Trace.WriteLine("search_min_imp end====================================");
                    }

                    return new flashBinSearchResult(0, -1);
                }

                // An unreadable right end pulls right inward until some readable right end has
                // been seen; after that it pushes left outward instead. With [10,20,FF,FF] the
                // first step sets right to 1 and the search returns 10.
                if (is_dt_invalid(val_right))
                {
                    if (valid_first.Count == 0) // 如果之前全部读不出来
                        right = mid;
                    else // 说明可读的时间部分是真值，一致向右边前进找验最右真值
                        left = mid;
                }
                else if (is_dt_invalid(val_mid))
                {
                    left = mid;
                }
                else
                {
                    if (val_mid <= val_right)
                    {
                        right = mid;
                    }
                    else
                    {
                        left = mid;
                    }
                }
            }

            if (_enable_dump)
            {
                Trace.WriteLine("search_min_imp fail");
                Console.WriteLine("search_min_imp fail");
                Trace.WriteLine("search_min_imp end====================================");
            }
            return new flashBinSearchResult(0, -1);
        }
        #endregion

        #region read date time
        /// <summary>
        /// Resolves a search-list position through sortTable to block, page and section, then reads
        /// that section's stored time.
        /// </summary>
        protected uint read_date_time(int sortId, out bool bReadOk)
        {
            var fsid = _model.sortTable[sortId];
            return read_date_time(fsid.bid, fsid.pid, fsid.sid, out bReadOk);
        }

        /// <summary>
        /// Every time read goes through the diagnostic path.
        /// </summary>
        protected uint read_date_time(ushort blockId, ushort pageIdInBlock, ushort sectionIdInPage, out bool bReadOk)
        {
            return read_date_time_uds(blockId, pageIdInBlock, sectionIdInPage, out bReadOk);
        }

        /// <summary>
        /// Reads dateTimeLength bytes at the section's time address. On success it sets bReadOk to
        /// true; on a failed or short read it sets bReadOk to false and returns 0.
        /// </summary>
        protected uint read_date_time_uds(ushort blockId, ushort pageIdInBlock, ushort sectionIdInPage, out bool bReadOk)
        {
            var daddr = _model.getDateTimeAddress(blockId, pageIdInBlock, sectionIdInPage);
            var dtlen = _model.oobFreeTypeData[0].dateTimeLength;
            var ret = _upload_reader.qreadAddressData(daddr, dtlen);

            if (ret != null && ret.Length >= dtlen)
            {
                // Treats the bytes as most significant first. Reversing them lets BitConverter on
                // a little-endian host build the value, so 12 34 56 78 becomes 0x12345678. Only
                // the first four bytes after reversal, which are the last four read, are used.
                Array.Reverse(ret);
                var dt = BitConverter.ToUInt32(ret, 0);
                bReadOk = true;
                return dt;
            }

            bReadOk = false;
            return 0;
        }

        /// <summary>
        /// Reads a page's whole spare area in one request and wraps it in flashPageSpareData. On a
        /// failed or short read it returns null with bReadOk false.
        /// </summary>
        protected flashPageSpareData read_page_spare_data_uds(ushort bid, ushort pid, out bool bReadOk)
        {
            var addr = _model.getPageSpareStartAddress(bid, pid);
            var spareLen = _model.bytesPerPageSpare;

            var ret = _upload_reader.qreadAddressData(addr, spareLen);

            if (ret != null && ret.Length >= spareLen)
            {
                var psd = new flashPageSpareData(_model, bid, pid);

                psd.fillData(ret, 0);

                bReadOk = true;
                return psd;
            }

            bReadOk = false;
            return null;
        }
        #endregion

        #region is bw running
        protected bool is_bw_running_uds()
        {
            return _bw == null || !_bw.CancellationPending;
        }

        protected bool is_bw_running_simu()
        {
            return true;
        }

        /// <summary>
        /// Polled by every loop; reports running when there is no worker or no cancel has been
        /// requested.
        /// </summary>
        protected bool is_bw_running()
        {
            return is_bw_running_uds();
        }
        #endregion
        #region simulation
        private void init_load_simu_data()
        {
        }
        #endregion

        #region utils
        /// <summary>
        /// Only the all-ones value counts as invalid; 0, which a failed read returns, is caught by
        /// the searches through the read flag instead.
        /// </summary>
        protected bool is_dt_invalid(uint dt)
        {
            return dt == udsTime1.invValue;
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 is the caller, whose
        /// name is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string get_my_method_name()
        {
            var st = new StackTrace(new StackFrame(1));
            return st.GetFrame(0).GetMethod().Name;
        }
        #endregion
    }

    #region flashBinSearchResult
    /// <summary>
    /// Result of every search: the 32-bit time found and its position in sortTable, with -1 marking
    /// a failed or cancelled search and time 0.
    /// </summary>
    public struct flashBinSearchResult
    {

        private readonly uint _dt32;
        private readonly int _sort_id;
        public flashBinSearchResult(uint dt32, int sortId)
        {
            _dt32 = dt32;
            _sort_id = sortId;
        }

        public override string ToString()
        {
            var dt = udsTime1.convert_dt32_to_datetime(_dt32);
            return string.Format("<{0}({1}), {2}>", dt, _dt32, _sort_id);
        }

        /// <summary>
        /// format applies only to the raw time value, so ToString("X8") shows it in hex.
        /// </summary>
        public string ToString(string format)
        {
            var dt = udsTime1.convert_dt32_to_datetime(_dt32);
            return string.Format("<{0}({1}), {2}>", dt, _dt32.ToString(format), _sort_id);
        }

        public int sortId
        {
            get { return _sort_id; }
        }

        /// <summary>
        /// Only a negative sort id is invalid, so a default-constructed value with sort id 0 and
        /// time 0 counts as valid.
        /// </summary>
        public bool isInvalid
        {
            get { return _sort_id < 0; }
        }

        public uint dateTime32
        {
            get { return _dt32; }
        }

        public DateTime dateTime
        {
            get { return udsTime1.convert_dt32_to_datetime(_dt32); }
        }
    }
    #endregion
}
