/*
 * Run-mode helpers for the controller: leave data mode (dongle back to normal, then a soft reset),
 * and query the run mode with the basic-state DID.
 */
using System;
using uds_comm;

namespace modules.mode_and_secure_tool
{
    public static class ModeSecureTool
    {
        public static void exit_data_mode(UDSComm udsComm)
        {
            udsComm.setDongleModeNormal();
            udsComm.Transmit(new UDSDIDResetBCU());
        }

        /// <summary>
        /// Whether the query got a positive response, and the run mode it reported.
        /// </summary>
        public static Tuple<bool, UDSDIDQueryBCUBasicState.HostRunModeEnum> uds_query_bcu_run_mode(UDSComm udsComm)
        {
            var cmd = new UDSDIDQueryBCUBasicState();
            udsComm.Transmit(cmd);
            return Tuple.Create(cmd.isPositiveResponse, cmd.getHostRunMode());
        }
    }
}
