/*
 * Defines the steps of a flash session, chained in this order: default to extended diagnostic
 * mode, extended to programming mode, a 30 ms pause, seed request, key send, flash-program
 * download, flash erase, data download and control unit reset. Each step returns the next state,
 * or s19BurnStateFailEnd when a request fails. The two end states return null, which stops the
 * machine. A retry count travels from Init to the seed step, so one seed failure can restart the
 * sequence from Init. The two download steps share a byte count on the pattern, so their progress
 * adds up to one overall fraction.
 */
using System.Diagnostics;
using uds_comm;
using n = System.Diagnostics;
using s19_process.burn_data;
using s19_process.burn_worker;

namespace s19_process.burn_state_pattern
{
    /// <summary>
    ///  初始化-进入默认模式
    /// </summary>
    public class s19BurnStateInit : s19BurnStateBase
    {
        /// <summary>
        /// Counts the restarts from Init already made in this session. It is carried into each
        /// later state up to the seed step.
        /// </summary>
        protected int _mode_retry_count;
        public s19BurnStateInit(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, int retryCount=0)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.init;
            _mode_retry_count = retryCount;
        }

        /// <summary>
        /// Starts each session, and the single restart from the seed step, by asking for the switch
        /// from default to extended diagnostic mode.
        /// </summary>
        protected override s19BurnStateBase process_imp()
        {
            var cmd = new UDSDefaultModeToDiagsysExtMode();

            _uds_comm.Transmit(cmd);
            // Only a negative response fails this step; anything else moves on.
            if (!cmd.isNegativeResponse)
            {
                return new s19BurnStateDiagsysExtMode(_burn_data_mgr, _uds_comm, _mode_retry_count);//进入下一状态
            }
            print_error_state();
            return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);//进入失败状态
        }
    }

    /// <summary>
    /// 等待BCU跳转到DiagSys BootLoader扩展模式
    /// </summary>
    public class s19BurnStateDiagsysExtMode : s19BurnStateBase
    {
        protected int _mode_retry_count;
        public s19BurnStateDiagsysExtMode(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, int retryCount)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.diagsysextMode;
            _mode_retry_count = retryCount;
        }

        protected override s19BurnStateBase process_imp()
        {
            var cmd = new UDSDiagsysExtModeToProgMode();
            _uds_comm.Transmit(cmd);
            // As in Init, only a negative response fails the switch to programming mode.
            if (cmd.isNegativeResponse)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);//进入失败状态
            }
            return new s19BurnStateProgMode(_burn_data_mgr, _uds_comm, _mode_retry_count);
        }
    }

    /// <summary>
    ///  节制，等BCU 切换到编程模式 30ms
    /// </summary>
    public class s19BurnStateProgMode : s19BurnStateBase
    {
        protected int _mode_retry_count;
        public s19BurnStateProgMode(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, int retryCount)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.progMode;
            _mode_retry_count = retryCount;
        }

        protected override s19BurnStateBase process_imp()
        {
            // A fixed 30 ms pause on the burn thread before the first seed request.
            System.Threading.Thread.Sleep(30);
            return new s19BurnStateQuerySeed(_burn_data_mgr, _uds_comm, _mode_retry_count);
        }
    }

    /// <summary>
    /// 编程模式　－　查询种子
    /// </summary>
    public class s19BurnStateQuerySeed : s19BurnStateBase
    {
        protected int _mode_retry_count;
        public s19BurnStateQuerySeed(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, int retryCount)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.seed;
            _mode_retry_count = retryCount;
        }

        protected override s19_process.burn_state_pattern.s19BurnStateBase process_imp()
        {
            UDSSecureAccessQuerySeed seedRequest = null;

            var seedTimeWatcher = Stopwatch.StartNew();
            // Retries for up to NeedWaitTimeInMs. Each attempt may wait up to 1200 ms for its
            // answer, and a refused attempt is followed by a 1000 ms pause. As a result, the last
            // attempt can finish after the limit.
            while (seedTimeWatcher.ElapsedMilliseconds < UDSSecureAccessQuerySeed.NeedWaitTimeInMs)
            {
                var cmd = new UDSSecureAccessQuerySeed();
                cmd.TimeOutMs = 1200;
                seedRequest  = cmd;

                _uds_comm.Transmit(seedRequest);
                if (seedRequest.isPositiveResponse)
                {
                    // OK seedRequest done
                    break;
                }
                System.Threading.Thread.Sleep(1000);
            }

            // If the retry window ends with no positive answer, the sequence restarts from Init
            // once, moving the count from 0 to 1. A second failure, or a stopped burn thread, ends
            // in failure.
            if (!seedRequest.isPositiveResponse)
            {
                if (_mode_retry_count < 1 && burnStatePattern.burnThread.IsAlive)
                {
                    return new s19BurnStateInit(_burn_data_mgr, _uds_comm, _mode_retry_count + 1);
                }
                else
                {
                    return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
                }
            }

            // A seed is accepted only if it has at least as many bytes as a UInt32, which is four.
            // Longer seeds are passed on whole.
            var seedArray = check_seed_ok(seedRequest);
            if (seedArray == null)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }

            return new s19BurnStateAuthentication(_burn_data_mgr, _uds_comm, seedArray);
        }

        /// <summary>
        /// Waits up to waitMS in 50 ms steps, returning early once the burn thread has stopped.
        /// </summary>
        protected void seed_wait(int waitMS)
        {
            var seedTimeWatcher = Stopwatch.StartNew();
            while (seedTimeWatcher.ElapsedMilliseconds < waitMS && burnStatePattern.burnThread.IsAlive)
            {
                System.Threading.Thread.Sleep(50);
            }
        }
        private byte[] check_seed_ok(UDSSecureAccessQuerySeed cmd)
        {
            byte[] seedArray = cmd.getSeed();

            int intSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.UInt32));

            if (seedArray == null || seedArray.Length < intSize)
            {
                return null;
            }
            return seedArray;
        }
    }

    /// <summary>
    /// 编程模式-解密
    /// </summary>
    public class s19BurnStateAuthentication : s19BurnStateBase
    {
        private readonly byte[] _seed_array;
        /// <summary>
        /// Holds the seed from the previous step for the key calculation.
        /// </summary>
        public s19BurnStateAuthentication(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, byte[] seedArray)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _seed_array = seedArray;
            _s19_burn_stt = s19BurnStatus.authentication;
        }

        protected override s19BurnStateBase process_imp()
        {
            // The key is derived from the seed by udsSecure.CalculateKey_m and sent back in one
            // request that must succeed.
            var cmd = new UDSSecureSendKey(udsSecure.udsSecure.CalculateKey_m(_seed_array));
            _uds_comm.Transmit(cmd);
            if (!cmd.isSuccess())
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }

            // The download stage switches to the pattern's flash-program manager and thread rather
            // than using the manager passed along so far.
            return new s19BurnStateFlashProg(burnStatePattern.s19BurnManagerFlashProg, _uds_comm, burnStatePattern.burnThread);
        }
    }

    /// <summary>
    /// 文本状态-烧写程序数据
    /// </summary>
    public class s19BurnStateFlashProg : s19BurnStateBase
    {
        private readonly s19BurnWoker _burn_woker;
        private readonly System.Threading.Thread _thread;

        /// <summary>
        /// burnStatePattern is still null here. update_state sets it before process runs, and
        /// process is when the progress handler first reads it.
        /// </summary>
        public s19BurnStateFlashProg(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, System.Threading.Thread myThread)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _thread = myThread;
            _s19_burn_stt = s19BurnStatus.burnningFlashProg;

            _burn_woker = new s19BurnWoker(s19BurnDataMgr, udsComm, _thread);
            _burn_woker.onProgressEvent += _burn_woker_OnProgressEvent;
        }

        private void _burn_woker_OnProgressEvent(object sender, System.EventArgs e)
        {
            var args = e as burn_worker.s19BurnWoker.progressEventArgs;

            var curBurnedSize = burnStatePattern.burnedFilesSizeInBytes;
            // Computes the overall fraction: earlier stages' bytes plus this worker's reported
            // bytes, over both stages' total. Example with a 10000-byte program and 90000 bytes of
            // data: once 45000 data bytes are done, (45000 + 10000) / 100000 gives 0.55.
            var percent = (float)(args.burnedSizeInBytes + curBurnedSize) / (float)burnStatePattern.allS19FileSizeInBytes;

            burn_progress_notify(percent);
        }

        /// <summary>
        /// Skips the base status report after the step, because progress already went out from the
        /// worker's events during the burn.
        /// </summary>
        public override void process()
        {
            var retState = process_imp();
            update_state(retState);
        }

        protected override s19BurnStateBase process_imp()
        {
            // Only -1 counts as failure. Any byte count, complete or not, moves on to the erase
            // step.
            int ret = _burn_woker.burn_all_s19_file_data();
            if (ret < 0)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }
            // 把已经烧写文件大小 增加 已经烧写文件的大小
            burnStatePattern.burnedFilesSizeInBytes += _burn_woker.s19BurnDataMgr.sizeOfAllS19DataInBytes;
            // 切换到下一个状态
            return new s19BurnStateEraseFlash(_burn_data_mgr, _uds_comm);
        }

    }

    /// <summary>
    /// 请求擦除，擦除所有页
    /// </summary>
    public class s19BurnStateEraseFlash : s19BurnStateBase
    {
        public s19BurnStateEraseFlash(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.eraseFlash;
        }

        protected override s19BurnStateBase process_imp()
        {
            // The erase request is built without arguments, and only a positive response lets the
            // data stage start.
            var cmd = new UDSRoutingServiceFlashErase();
            _uds_comm.Transmit(cmd);
            if (!cmd.isPositiveResponse)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }
            // Switches to the data manager. The program bytes are already added to
            // burnedFilesSizeInBytes, so data progress starts from their share.
            return new s19BurnStateFlashData(burnStatePattern.s19BurnManagerData, _uds_comm, burnStatePattern.burnThread);
        }

        /// <summary>
        /// 擦除状态不发送烧写进度
        /// </summary>
        protected override void burn_progress_notify(float percentage=0f)
        {
        }
    }


    /// <summary>
    /// 烧写数据内容
    /// </summary>
    public class s19BurnStateFlashData : s19BurnStateBase
    {
        private System.Threading.Thread _thread;
        private readonly s19BurnWoker _burn_woker;
        
        /// <summary>
        /// Mirrors s19BurnStateFlashProg, but for the data manager chosen by the erase step.
        /// </summary>
        public s19BurnStateFlashData(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm, System.Threading.Thread myThread)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _thread = myThread;
            _s19_burn_stt = s19BurnStatus.burnningData;

            _burn_woker = new s19BurnWoker(s19BurnDataMgr, udsComm, _thread);
            _burn_woker.onProgressEvent += _burn_woker_OnProgressEvent;
        }

        private void _burn_woker_OnProgressEvent(object sender, System.EventArgs e)
        {
            var args = e as burn_worker.s19BurnWoker.progressEventArgs;

            var curBurnedSize = burnStatePattern.burnedFilesSizeInBytes;
            var percent = (float)(args.burnedSizeInBytes + curBurnedSize) / (float)burnStatePattern.allS19FileSizeInBytes;
            
            burn_progress_notify(percent);
        }
        
        /// <summary>
        /// As in the program stage, no base report is sent after the step.
        /// </summary>
        public override void process()
        {
            var retState = process_imp();
            update_state(retState);
        }

        protected override s19BurnStateBase process_imp()
        {
            // Success leads to the reset request; failure ends the machine.
            int ret = _burn_woker.burn_all_s19_file_data();
            if (ret < 0)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }
            // 把已经烧写文件大小 增加 已经烧写文件的大小
            burnStatePattern.burnedFilesSizeInBytes += _burn_woker.s19BurnDataMgr.sizeOfAllS19DataInBytes;
            // 切换到下一个状态
            return new s19BurnStateResetBcu(_burn_data_mgr, _uds_comm);
        }
    }

    /// <summary>
    /// 文件烧写成功，复位BCU
    /// </summary>
    public class s19BurnStateResetBcu : s19BurnStateBase
    {
        public s19BurnStateResetBcu(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.reset;
        }

        protected override s19BurnStateBase process_imp()
        {
            var cmd = new UDSDIDResetBCU();
            _uds_comm.Transmit(cmd);

            // The reset counts as done only on a positive response.
            if (!cmd.isPositiveResponse)
            {
                print_error_state();
                return new s19BurnStateFailEnd(_burn_data_mgr, _uds_comm);
            }

            return new s19BurnStateSuccessEnd(_burn_data_mgr, _uds_comm);
        }

        /// <summary>
        /// The reset step sends no report of its own. The next report comes from the success or
        /// failure end state.
        /// </summary>
        protected override void burn_progress_notify(float Percentage = 0)
        {
            // do nothing
        }
    }

    /// <summary>
    /// 烧写失败
    /// </summary>
    public class s19BurnStateFailEnd : s19BurnStateBase
    {
        public s19BurnStateFailEnd(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.burnFail;
        }

        /// <summary>
        /// Returning null makes update_state clear the pattern's state, so the next process call
        /// returns -1.
        /// </summary>
        protected override s19BurnStateBase process_imp()
        {
            return null;
        }

        /// <summary>
        /// Always reports the failure status with 0, whatever percentage is passed in.
        /// </summary>
        protected override void burn_progress_notify(float Percent = 0)
        {
            if (burnStatePattern == null)
                return;
            burnStatePattern.burn_s19_notify(_s19_burn_stt, 0);
        }
    }

    /// <summary>
    /// 烧写成功完成
    /// </summary>
    public class s19BurnStateSuccessEnd : s19BurnStateBase
    {
        public s19BurnStateSuccessEnd(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
            : base(s19BurnDataMgr, udsComm)
        {
            print_current_state();
            _s19_burn_stt = s19BurnStatus.burnFinish;
        }

        protected override s19BurnStateBase process_imp()
        {
            return null;
        }

        /// <summary>
        /// Reports completion with a full fraction of 1, whatever percentage is passed in.
        /// </summary>
        protected override void burn_progress_notify(float Percent = 0)
        {
            if (burnStatePattern == null)
                return;
            burnStatePattern.burn_s19_notify(_s19_burn_stt, 1);
        }

    }
}
