/*
 * Serves as the base for every step of the flashing state machine. Each step does its bus work in
 * process_imp, reports its status through the pattern, and then installs the state it returned as
 * the pattern's current state. Subclasses set _s19_burn_stt in their constructors so the report
 * names them.
 */
using s19_process.burn_data;
using uds_comm;

namespace s19_process.burn_state_pattern
{
    /// <summary>
    /// 中间状态基类
    /// </summary>
    public abstract class s19BurnStateBase
    {
        protected s19BurnStatus _s19_burn_stt;
        protected UDSComm _uds_comm;
        protected s19BurnDataManager _burn_data_mgr;

        protected s19BurnStateBase(s19BurnDataManager s19BurnDataMgr, UDSComm udsComm)
        {
            _uds_comm = udsComm;
            _burn_data_mgr = s19BurnDataMgr;
        }

        public s19BurnStatePattern burnStatePattern { get; set; }

        public virtual void process()
        {
            var retState = process_imp();
            // Runs after process_imp, so the status reported belongs to the step just completed,
            // with percent 0.
            burn_progress_notify();
            // Handing the back-reference to the next state is what lets that state reach the
            // pattern. A null new state ends the machine.
            update_state(retState);
        }

        protected virtual void update_state(s19BurnStateBase newState)
        {
            if (burnStatePattern == null)
                return;
            burnStatePattern.burnState = newState;
            if (newState != null)
            {
                newState.burnStatePattern = burnStatePattern;
            }
        }

        protected virtual void burn_progress_notify(float percentage=0f)
        {
            if (burnStatePattern == null)
                return;
            burnStatePattern.burn_s19_notify(_s19_burn_stt, percentage);
        }

        protected void print_current_state()
        {
        }

        protected void print_error_state()
        {
        }

        protected abstract s19BurnStateBase process_imp();
    }
}
