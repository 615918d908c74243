/*
 * Flashes the segments held by an s19BurnDataManager to the control unit, file by file and page by
 * page. For each page it sends a block-start request with the page address, then streams the bytes
 * in sections of at most 512 bytes, each followed by a CRC. It then sends a block-end request.
 * After every section it raises onProgressEvent, reporting bytes done across all files against the
 * manager's total. Any failed request aborts everything with -1. Cancellation of the owning
 * BackgroundWorker, or the owning thread ending, stops the loops early, and the manager's
 * current-file cursor is advanced as files complete.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using s19_process.burn_data;
using s19_process.s19_reader;
using uds_comm;
using udsSecure;

namespace s19_process.burn_worker
{
    /// <summary>
    /// S19 文件重烧（按需模式）线程体
    /// </summary>
    public class s19BurnWoker
    {
        /// <summary>
        /// The largest payload per data-transfer request before the CRC is appended.
        /// </summary>
        private const int progSizeConst = 512;
        
        private readonly s19BurnDataManager _s19_burn_data_mgr; // s19文件管理器
        private readonly UDSComm _uds_comm;
        private readonly BackgroundWorker _bw;
        private readonly Thread _thread;
        /// <summary>
        /// One reusable send buffer, sized for a full section plus its CRC. Each request is passed
        /// the count of bytes actually filled for that section.
        /// </summary>
        private readonly byte[] _s19_data_buffer_with_crc = new byte[progSizeConst + udsSecure.udsSecure.CRCSizeInBytes];


        public s19BurnWoker(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, BackgroundWorker bgWorker)
        {
            _s19_burn_data_mgr = s19BurnDataMgr;
            _uds_comm = udsComm;
            _bw = bgWorker;
        }

        public s19BurnWoker(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, Thread myThread)
        {
            _s19_burn_data_mgr = s19BurnDataMgr;
            _uds_comm = udsComm;
            _thread = myThread;
        }

        /// <summary>
        /// With neither a worker nor a thread, is_task_alive always reports true, and only a failed
        /// request stops the burn.
        /// </summary>
        public s19BurnWoker(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
        {
            _s19_burn_data_mgr = s19BurnDataMgr;
            _uds_comm = udsComm;
        }

        /// <summary>
        /// Runs on the finalizer thread and detaches every progress subscriber.
        /// </summary>
        ~s19BurnWoker()
        {
            remove_all_progress_event_handler();
        }

        public s19BurnDataManager s19BurnDataMgr { get { return _s19_burn_data_mgr; } }


        public class progressEventArgs : EventArgs
        {
            internal bool _fail_flag;
            internal int _total_size_in_bytes;
            internal int _burned_size_in_bytes;

            public bool isFail { get { return _fail_flag; } }
            public int totalSizeInBytes { get { return _total_size_in_bytes; } }
            public int burnedSizeInBytes { get { return _burned_size_in_bytes; } }
            /// <summary>
            /// Returns a fraction from 0 to 1, not a percent; for example, 384 of 1024 bytes gives
            /// 0.375. A zero total gives 0 instead of dividing by zero.
            /// </summary>
            public float percentage
            {
                get
                {
                    if (_total_size_in_bytes > 0)
                    {
                        return (float)((double)_burned_size_in_bytes / (double)_total_size_in_bytes);
                    }
                    else
                    {
                        return 0.0F;
                    }
                }
            }
        }

        public event EventHandler onProgressEvent;

        /// <summary>
        /// 解除掉所有onProgeress事件管道
        /// </summary>
        public void remove_all_progress_event_handler()
        {
            if (onProgressEvent == null)
                return;

            Delegate[] delegateList = onProgressEvent.GetInvocationList();
            if (delegateList.Length == 0)
                return;

            foreach (Delegate myDelegate in delegateList)
            {
                // Removes each delegate of the invocation list one by one, which leaves the event
                // null.
                onProgressEvent -= (myDelegate as EventHandler);
            }
        }

        /// <summary>
        /// Returns the sum of bytes burned over all remaining files, starting from the manager's
        /// current file, or -1 as soon as any page fails. If the task is no longer alive, the loop
        /// ends and returns the bytes counted so far.
        /// </summary>
        public int burn_all_s19_file_data()
        {
            int retValue = 0;
            bool operationIsOk = true;

            while (_s19_burn_data_mgr.currentBurnData != null && is_task_alive())
            {
                int ret = burn_s19_file_data(_s19_burn_data_mgr.currentBurnData);
                if (ret < 0)
                {
                    operationIsOk = false;
                    break;
                }
                retValue += ret;
                if (!is_task_alive())
                    break;

                // The loop ends once moveToNext leaves currentBurnData null.
                _s19_burn_data_mgr.moveToNext();
            }
            if (!operationIsOk)
            {
                return -1;
            }
            return retValue;
        }

        private int burn_s19_file_data(s19BurnData s19FileData)
        {
            int retValue = 0;
            bool operationIsOk = true;
            foreach (s19_section_data page in s19FileData.allDataList)
            {
                // The page length is narrowed to ushort and passed through this file's
                // convert_mem_size to form the size parameter of the block-start request.
                var memSizeParam = s19FileData.convert_mem_size((ushort)page.data.Length);

                int ret = burn_page(page, memSizeParam);

                if (ret < 0)
                {
                    operationIsOk = false;
                    break;
                }
                retValue += ret;
                // Checked after each page as well as inside burn_page, so a stop takes effect at
                // the next section boundary.
                if (!is_task_alive())
                    break;
            }
            if (!operationIsOk)
            {
                return -1;
            }
            return retValue;
        }

        private int burn_page(s19_section_data pageData, ushort memSizeParam)
        {
            // 通知BCU 开始烧程序
            uds_comm.UDSDataDownloadQueryBlockStart cmd = new uds_comm.UDSDataDownloadQueryBlockStart(pageData.start_addr, memSizeParam);

            _uds_comm.Transmit(cmd);
            // A rejected block start aborts before any section is sent.
            if (!cmd.isSuccess())
            {
                return -1;
            }

            int curPos = 0;
            // Sequence numbers restart at 1 for every page. Being a byte, they wrap from 255 to 0.
            byte Sequency = 1;
            // Example for a 1300-byte page: the offset advances from 0 to 512, 1024 and 1300, with
            // sequence numbers 1, 2 and 3. A -1 from burn_section ends the loop.
            while (curPos >= 0 && curPos < pageData.data.Length && is_task_alive())
            {
                curPos = burn_section(pageData.data, curPos, Sequency);
                Sequency++;

                if (curPos >= 0)
                {
                    progress_event_notify(pageData, curPos);
                }
            }

            // The block end is sent only after at least one section went through. An empty page
            // returns 0 without it, and a failed first section returns -1 without it.
            if (curPos > 0)
            {
                uds_comm.UDSDataDownloadQueryBlockEnd cmdQueryEnd = new uds_comm.UDSDataDownloadQueryBlockEnd();
                _uds_comm.Transmit(cmdQueryEnd);
                if (!cmdQueryEnd.isSuccess())
                {
                    return -1;
                }
            }

            // On success this equals the page length.
            return curPos;
        }

        private int burn_section(byte[] Data, int Offset, byte Sequency)
        {
            int dataLeft = Data.Length - Offset;
            // The last section of a page is the remainder; for example, 276 bytes of a 1300-byte
            // page.
            int sectionBytes = dataLeft > progSizeConst ? progSizeConst : dataLeft;

            var sectionCrc = BitConverter.GetBytes(udsSecure.udsSecure.CalculateCRC16_m(Data, Offset, sectionBytes, 0xFFFF));
            // BitConverter uses machine byte order, so on a little-endian machine this reversal
            // puts the most significant CRC byte first.
            Array.Reverse(sectionCrc);

            // The CRC covers only this section's bytes and is appended directly after them in the
            // buffer.
            Array.Copy(Data, Offset, _s19_data_buffer_with_crc, 0, sectionBytes); // copy S19 data
            Array.Copy(sectionCrc, 0, _s19_data_buffer_with_crc, sectionBytes, sectionCrc.Length); // copy CRC bytes

            var command = new UDSDataDownloadData(Sequency, _s19_data_buffer_with_crc, sectionBytes + sectionCrc.Length);
            // Each data request is given 3000 ms.
            command.TimeOutMs = 3000;

            _uds_comm.Transmit(command);
            if (!command.isSuccess())
            {
                return -1;
            }
            // Returns the offset where the next section starts; failure returned -1 above.
            return Offset + sectionBytes;
        }

        /// <summary>
        /// 获取已烧写文件数据数量（Byte）
        /// </summary>
        /// <param name="pageData"></param>
        /// <returns></returns>
        private int get_burned_size_in_bytes_page(s19_section_data pageData)
        {
            // Bytes of files already finished, as reported by burnDataFinishedInBytes.
            int retValue = _s19_burn_data_mgr.burnDataFinishedInBytes();

            var allPageList = _s19_burn_data_mgr.currentBurnData.allDataList;

            // Adds the lengths of the pages before pageData in the current file. The comparison is
            // by reference, so pageData must be the very object taken from allDataList. For
            // example, pages of 1000, 2000 and 500 bytes give 3000 while the third page burns.
            int curFileBurned = allPageList.TakeWhile(x => pageData != x).Sum(x => x.data.Length);

            return retValue + curFileBurned;
        }

        /// <summary>
        /// 进度通知
        /// </summary>
        /// <param name="pageData"></param>
        /// <param name="burnedNumInPage"></param>
        private void progress_event_notify(s19_section_data pageData, int burnedNumInPage)
        {
            int allFinishedSizeInBytes = get_burned_size_in_bytes_page(pageData); // 不包含本次烧写页

            // burnedNumInPage is the offset reached in the page, so the sum is the overall count
            // at the end of the section just sent.
            allFinishedSizeInBytes += burnedNumInPage; // 包含本次烧写页

            progressEventArgs eventArgs = new progressEventArgs
            {
                _fail_flag = false,
                _burned_size_in_bytes = allFinishedSizeInBytes,
                _total_size_in_bytes = _s19_burn_data_mgr.sizeOfAllS19DataInBytes
            };
            // Handlers run synchronously on the burning thread, so a slow handler delays the next
            // section.
            if (onProgressEvent != null)
                onProgressEvent(this, eventArgs);
        }

        private bool is_task_alive()
        {
            // A BackgroundWorker signals a stop through CancellationPending, while a plain thread
            // signals it only through IsAlive.
            if (_bw != null)
            {
                return !_bw.CancellationPending;
            }
            else if (_thread != null)
            {
                return _thread.IsAlive;
            }
            return true;
        }
    }
}
