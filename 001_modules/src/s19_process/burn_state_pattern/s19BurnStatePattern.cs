/*
 * Holds the shared context of one flashing session and drives its state machine one step per
 * process call. It splits the images into two managers, one for the flash program and one for the
 * data, and keeps the running total of bytes from finished stages. It forwards status and progress
 * to subscribers of onBurnStatusEvent. After each step the current state replaces itself through
 * burnState, and burnState ends as null after a success or failure end state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using n = System.Diagnostics;
using u = uds_comm;
using s19_process.burn_data;
using s19_process.s19_reader;
using s19_process.rw_length_converter;

namespace s19_process.burn_state_pattern
{
    public class s19BurnStatePattern
    {
        public class burnS19EventArgs : EventArgs
        {
            public float percent { get; internal set; }
            public s19BurnStatus burnStatus { get; internal set; }
        }
        
        // 状态
        internal s19BurnStateBase burnState { get; set; }
        // 已烧写文件大小
        internal int burnedFilesSizeInBytes { get; set; }

        /// <summary>
        /// 所有文件大小
        /// </summary>
        internal int allS19FileSizeInBytes
        {
            // The denominator for overall progress. It covers both stages, so the fraction runs
            // from 0 to 1 once across them.
            get
            {
                return s19BurnManagerFlashProg.sizeOfAllS19DataInBytes + s19BurnManagerData.sizeOfAllS19DataInBytes;
            }
        }
        internal s19BurnDataManager s19BurnManagerFlashProg { get; private set; }
        internal s19BurnDataManager s19BurnManagerData { get; private set; }
        internal Thread burnThread { get; private set; }
        internal u.UDSComm udsComm { get; private set; }

        // 事件
        public event System.EventHandler onBurnStatusEvent;

        public s19BurnStatePattern(Thread myThread, List<s19_section_data> flashProgList, IEnumerable<s19_section_data> dataList, u.UDSComm udsComm)
        { 
            
            // The program image is built with unit size_byte and the data image with size_512. The
            // worker forms each page's block-start size parameter through that s19BurnData's
            // convert_mem_size.
            s19BurnData s19Data = new s19BurnData(flashProgList, S19UnitMemSizeValueEnum.size_byte);
            s19BurnManagerFlashProg = new s19BurnDataManager();
            s19BurnManagerFlashProg.add(s19Data);

            s19Data = new s19BurnData(dataList, S19UnitMemSizeValueEnum.size_512);
            s19BurnManagerData = new s19BurnDataManager();
            s19BurnManagerData.add(s19Data);

            burnThread = myThread;

            this.udsComm = udsComm;
            // Only the first state is given the back-reference here; each later state receives it
            // from update_state.
            burnState = new s19BurnStateInit(s19BurnManagerFlashProg, this.udsComm) { burnStatePattern = this }; // 初始化 状态
        }

        ~s19BurnStatePattern()
        {
            remove_all_progress_event_handler();
        }

        /// <summary>
        /// Runs one state step. The caller repeats until it gets -1, which comes once an end state
        /// has set burnState to null.
        /// </summary>
        public int process()
        {
            if (burnState == null)
            {
                return -1;
            }
            burnState.process();
            return 0;
        }

        /// <summary>
        /// 解除快掉所有烧写状态通知事件
        /// </summary>
        public void remove_all_progress_event_handler()
        {
            if (onBurnStatusEvent == null)
                return;

            Delegate[] delegateList = onBurnStatusEvent.GetInvocationList();
            foreach (Delegate myDelegate in delegateList)
            {
                onBurnStatusEvent -= (myDelegate as EventHandler);
            }
        }

        /// <summary>
        /// 向界面发送通知
        /// </summary>
        /// <param name="burnStatus"></param>
        /// <param name="percent"></param>
        internal void burn_s19_notify(s19BurnStatus burnStatus, float percent)
        {
            try
            {
                if (onBurnStatusEvent == null)
                    return;
                burnS19EventArgs arg = new burnS19EventArgs { percent = percent, burnStatus = burnStatus };
                // The handlers run on a thread-pool thread, so the burn does not wait for
                // them and handlers must marshal to the UI thread themselves. Errors raised while
                // starting the call are only traced.
                System.EventHandler handler = onBurnStatusEvent;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        if (handler != null)
                            handler(this, arg);
                    }
                    catch (Exception e)
                    {
                        n.Trace.WriteLine(e);
                    }
                });
            }
            catch (Exception ex)
            {
                n.Trace.WriteLine(ex);
            }
        }
    }
}
