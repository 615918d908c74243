/*
 * Merges the shared commands of the real-time information and alarm processing modules into one
 * command list. startTask registers that list with the shared command queue manager, and stopTask
 * removes it. update asks the manager for the list's responses.
 */
namespace DORVORIA.modules
{
    using System;
    using uds_comm;

    public class globalTaskManager
    {
        public globalTaskManager()
        {
            _cmd_list_mgr = udsCmdListManager.getInstance();

            cmdList = new udsCmdList(GUID, "globalTaskManager");


            cmdList.addCommandRange(global::modules.realtime_infomation.realTimeInfomationData.localCmdList);
            cmdList.addCommandRange(global::modules.alarm_process.alarmProcess.localCmdList);
        }


        public void startTask()
        {
            _cmd_list_mgr.addCmdList(cmdList);
        }

        public void stopTask()
        {
            _cmd_list_mgr.rmCmdList(cmdList);
        }

        public void update()
        {
            _cmd_list_mgr.getCommandResponse(cmdList);
        }

        #region var
        /// <summary>
        /// Static, so the lists of all instances carry the same identifier.
        /// </summary>
        static readonly Guid GUID = Guid.NewGuid();

        readonly uds_comm.udsCmdListManager _cmd_list_mgr;

        public uds_comm.udsCmdList cmdList { get; private set; }
        #endregion
    }
}
