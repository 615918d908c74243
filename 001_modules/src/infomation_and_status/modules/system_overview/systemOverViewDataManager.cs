/*
 * Gathers the system overview values from the responses in a diagnostic command list and keeps
 * them for the overview page. update runs its steps in a fixed order. Each step builds a fresh
 * command, passes it to cmdList.getCommandResponse and copies the command's getter results into a
 * held data object. The charger, statistics and diagnosis objects are changed in place, and the
 * battery basics data and relay list are swapped inside objects that stay the same. The DTU status
 * object itself is replaced on every update, so a reference returned earlier by getDtuStatusData
 * keeps its old values.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using uds_comm;

namespace infomation_and_status.modules.system_overview
{
    public class systemOverViewDataManager
    {

        #region p_fields

        readonly private batteryBasicInfomation _batt_basic_info;
        readonly private ovChargerStatus _charger_status;
        readonly private bcuStatisticData _bcu_statistic_data;

        private udsDTUStatusData _dtu_status_data;

        readonly private dtuDiagsysData _dtu_diagsys_data;

        readonly private relayStatusData _relay_status_data;

        #endregion


        #region public 

        #region static public

        /// <summary>
        /// Static list shared by all instances, with one command per DID that update reads, in the
        /// same order, each with a 400 ms timeout.
        /// </summary>
        static public List<UDSCommandBase> localCmdList { get; private set; } = new List<UDSCommandBase>
            {
                new UDSDIDBatteryBasicInfomation() { TimeOutMs = 400 },
                new UDSDIDChargerStatus() { TimeOutMs = 400 },
                new UDSDIDQueryBCUBasicStatisticInfo() { TimeOutMs = 400 },
                new UDSDIDInsResistance() { TimeOutMs = 400 },
                new UDSDIDQueryDTUSStatus() { TimeOutMs = 400 },
                new UDSDIDQueryDTUDiagsysInfo() { TimeOutMs = 400 },
                new UDSDIDGetRelayStatus() { TimeOutMs = 400 }
            };

        #endregion


        public systemOverViewDataManager()
        {
            // Every field gets an object at construction, so the getters have something to return
            // before the first update.
            _batt_basic_info = batteryBasicInfomation.InstanceNA();
            _charger_status = new ovChargerStatus();
            _bcu_statistic_data = bcuStatisticData.InstanceNA();
            _dtu_status_data = new udsDTUStatusData();
            _dtu_diagsys_data = new dtuDiagsysData();
            _relay_status_data = new relayStatusData();
        }


        ~systemOverViewDataManager()
        {

        }



        /// <summary>
        /// Each step queries the same cmdList on its own. A step reads only its own commands'
        /// results and does not depend on the steps before it.
        /// </summary>
        public void update( udsCmdList cmdList )
        {
            update_batt_basic_info( cmdList );

            update_charger_status( cmdList );

            update_bcu_statistic_data( cmdList );

            update_dtu_status_data( cmdList );


            update_dtu_diagsys_data( cmdList );

            update_relay_status_data( cmdList );
        }

        public batteryBasicInfomation getBatterryBasicInfo()
        {
            return _batt_basic_info;
        }


        public ovChargerStatus getChargerStatus()
        {
            return _charger_status;
        }

        public bcuStatisticData getBcuStatisticData()
        {
            return _bcu_statistic_data;
        }

        public udsDTUStatusData getDtuStatusData()
        {
            return _dtu_status_data;
        }

        public dtuDiagsysData getDtuDiagsysData()
        {
            return _dtu_diagsys_data;
        }

        public relayStatusData getRelayStatusData()
        {
            return _relay_status_data;
        }


        #endregion



        #region private 


        protected void update_batt_basic_info( udsCmdList cmdList )
        {
            // This request object is built with a 600 ms timeout, while the other steps create
            // their commands without setting one.
            var cmdBI = new UDSDIDBatteryBasicInfomation() { TimeOutMs = 600 };
            cmdList.getCommandResponse( cmdBI );
            _batt_basic_info._data = cmdBI.getBatteryBasicInfoData();
        }


        protected void update_charger_status( udsCmdList cmdList )
        {
            var cmdCS = new UDSDIDChargerStatus();
            cmdList.getCommandResponse( cmdCS );

            _charger_status._conn_status = cmdCS.getConnectStatus();
            _charger_status._online_status = cmdCS.getOnlineStatus();
            _charger_status._charging_vol = cmdCS.getVoltage2();
            _charger_status._charging_current = cmdCS.getCurrent();
            _charger_status._charging_time_used = cmdCS.getTimeUsed();
            _charger_status._charging_time_left = cmdCS.getTimeLeft();
        }

        protected void update_bcu_statistic_data( udsCmdList cmdList )
        {
            var cmdBSI = new UDSDIDQueryBCUBasicStatisticInfo();
            cmdList.getCommandResponse( cmdBSI );

            // The insulation resistance is read in this step because both of its values end up in
            // _bcu_statistic_data next to the cell statistics.
            var cmdIR = new UDSDIDInsResistance();
            cmdList.getCommandResponse( cmdIR );

            // bcu_statistic_data

            _bcu_statistic_data._online_indvol_num = cmdBSI.getOnlineIndVolNum();
            _bcu_statistic_data._onlien_indtmp_num = cmdBSI.getOnlineIndTmpNum();

            _bcu_statistic_data._ave_voltage = cmdBSI.getAveVoltage();
            _bcu_statistic_data._ave_tempreture = cmdBSI.getAveTempreture();

            _bcu_statistic_data._voltage_delta_max = cmdBSI.getVoltageDeltaMax();
            _bcu_statistic_data._tempreture_delta_max = cmdBSI.getTemretureDeltaMax();

            _bcu_statistic_data._chargedischarge_num = cmdBSI.getChargeDischargCycleNum();

            // Index 0 of the insulation command is stored as the plus value and index 1 as the
            // minus value.
            _bcu_statistic_data._ins_resistentace_plus = cmdIR.getAt( 0 );
            _bcu_statistic_data._ins_resistentace_minus = cmdIR.getAt( 1 );
        }

        protected void update_dtu_status_data( udsCmdList cmdList )
        {
            var cmdDSSI = new UDSDIDQueryDTUSStatus();
            cmdList.getCommandResponse( cmdDSSI );

            // The field is reassigned rather than filled in, which is why it is not readonly like
            // the others.
            _dtu_status_data = cmdDSSI.getStatusData();
        }

        protected void update_dtu_diagsys_data( udsCmdList cmdList )
        {
            var cmd = new UDSDIDQueryDTUDiagsysInfo();
            cmdList.getCommandResponse( cmd );

            _dtu_diagsys_data._sim_conn_status = cmd.getSimConnStatus();
            _dtu_diagsys_data._intensity = cmd.getIntensity();
            _dtu_diagsys_data._error_rate = cmd.getErrorRate();
        }

        protected void update_relay_status_data( udsCmdList cmdList )
        {
            var cmd = new UDSDIDGetRelayStatus();
            cmdList.getCommandResponse( cmd );

            // The whole relay status list is replaced with the command's result instead of being
            // merged with the previous one.
            _relay_status_data._relay_status_list = cmd.getRelayStatus();
        }

        #endregion
    }
}
