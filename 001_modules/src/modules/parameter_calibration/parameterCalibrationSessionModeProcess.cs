/*
 * Runs entry into a programming session on a BackgroundWorker and then flashes a driver image read
 * from a JSON file. startEnterSessionMode starts the worker, and the caller's callback receives
 * true or false in Result. stopEnterSessionMode cancels the worker and blocks until the worker
 * signals the ManualResetEvent. The worker steps a session state machine until it stops, and
 * flashes only when the upload finished and no cancellation was requested.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using DORVORIA;

namespace modules.parameter_calibration
{
    public class parameterCalibrationSessionModeProcess
    {
        protected uds_comm.UDSComm _uds_comm;

        public parameterCalibrationSessionModeProcess(uds_comm.UDSComm udsComm)
        {
            _uds_comm = udsComm;
        }

        private bool is_session_mode_bw_running()
        {
            BackgroundWorker worker = _session_mode_worker;
            if (worker == null) return false;
            if (worker.IsBusy) return true;
            return false;
        }

        public void startEnterSessionMode(RunWorkerCompletedEventHandler workerCallback)
        {
            // A second start while the worker is busy is ignored, so at most one session attempt
            // runs at a time.
            if (is_session_mode_bw_running()) return;
            // The event is reset before the new worker starts, so a later stopEnterSessionMode
            // waits for this run rather than for an earlier one.
            _session_mode_event.Reset();
            _session_mode_worker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            _session_mode_worker.DoWork += bgworker_session_mode;
            _session_mode_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerCallback);
            _session_mode_worker.RunWorkerAsync(_uds_comm);
        }

        public void stopEnterSessionMode()
        {
            BackgroundWorker worker = _session_mode_worker;
            if (worker == null || !worker.IsBusy) return;
            worker.CancelAsync();
            // Blocks the caller until the worker's DoWork sets the event at its end.
            _session_mode_event.WaitOne();
        }

        BackgroundWorker _session_mode_worker;
        ManualResetEvent _session_mode_event = new ManualResetEvent(false);

        private void bgworker_session_mode(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            uds_comm.UDSComm udsComm = e.Argument as uds_comm.UDSComm;
            bool result = true;
            session_mode_state_pattern.sessionModeStatePattern sessionState = new session_mode_state_pattern.sessionModeStatePattern(bw, udsComm, session_mode_state_pattern.dataUploadSessionStateOption.need_validate);
            // Each process call advances the state machine one step; any non-zero return ends the
            // loop, as does a cancellation request.
            while (!bw.CancellationPending)
            {
                if (sessionState.process() != 0) break;
            }

            // Success requires the final state to be upload_finish, however the loop ended.
            if (sessionState.state != session_mode_state_pattern.dataUploadSessionStateEnum.upload_finish)
            {
                result = false;
            }

            if (result && !bw.CancellationPending)
            {
                // A negative result from flashing counts as failure; zero or positive counts as
                // success.
                int burnFlashResult = burn_flash_prog(udsComm, bw);
                if (burnFlashResult < 0)
                {
                    result = false;
                }
            }

            e.Result = result;
            if (bw.CancellationPending)
            {
                e.Cancel = true;
            }
            // Set only after Result and Cancel are filled, so a caller waiting in
            // stopEnterSessionMode resumes once the work is done.
            _session_mode_event.Set();
            _session_mode_worker = null;
        }

        protected int burn_flash_prog(uds_comm.UDSComm udsComm, BackgroundWorker bw)
        {
            // A cancellation requested before flashing returns 0, which the caller treats as
            // success. The worker still reports the run as cancelled through Cancel.
            if (bw.CancellationPending) return 0;
            // The image is read from fbl_driver_exp.json under the application base path, using
            // byte-sized memory units.
            s19_process.burn_data.s19BurnData s19BurnData = new s19_process.burn_data.s19BurnData(s19_process.s19_reader.S19Reader.read_data_list_from_json_file($"{Program.appBasePath}flash_prog_data_json\\fbl_driver_exp.json"), s19_process.rw_length_converter.S19UnitMemSizeValueEnum.size_byte);
            s19_process.burn_data.s19BurnDataManager s19BurnManager = new s19_process.burn_data.s19BurnDataManager();
            s19BurnManager.add(s19BurnData);
            s19_process.burn_worker.s19BurnWoker burnWorker = new s19_process.burn_worker.s19BurnWoker(s19BurnManager, udsComm, bw);
            int res = burnWorker.burn_all_s19_file_data();

            System.Diagnostics.Trace.WriteLine($"burn flash prog: {res}");
            return res;
        }


    }
}
