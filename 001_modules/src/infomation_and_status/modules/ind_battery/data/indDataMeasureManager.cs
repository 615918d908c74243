/*
 * Builds voltage and temperature data objects for every slave unit and refreshes them from
 * diagnostic command responses. indMeasureListSetup must succeed first: it reads the slave model
 * profile, creates one voltage object and one temperature object per slave, and assigns their port
 * lrMaps. The update methods then pull the matching responses from a udsCmdList. They walk the
 * slaves in order, and through Aggregate each slave gets the previous slave's returned position as
 * its start in one flat array. Results are read back per slave by index.
 */
using models.slave_model;
using DORVORIA.Forms;
using DORVORIA.Forms.form_main;
using EmbedForm;
using infomation_and_status.modules;
using infomation_and_status.modules.charging_status;
using infomation_and_status.modules.charging_status.data;
using System;
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
    public class indDataMeasureManager
    {
        /// <summary>
        /// Indexed by slave number and parallel to the voltage list; after a successful setup, each
        /// list holds one entry per slave.
        /// </summary>
        private readonly List<indSlaveDataBase> _slave_temp_list;
        private readonly List<indSlaveDataBase> _slave_vol_list;

        /// <summary>
        /// Built once by the static constructor and shared by all instances: five read commands,
        /// each with a 400 ms timeout.
        /// </summary>
        public static List<UDSCommandBase> localCmdList { get; private set; }
        static indDataMeasureManager()
        {
            List<UDSCommandBase> list = new List<UDSCommandBase>();
            list.Add(new UDSDIDIndVoltageList() { TimeOutMs = 400 });
            list.Add(new UDSDIDIndBalanceList() { TimeOutMs = 400 });
            list.Add(new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID260_Temp) { TimeOutMs = 400 });
            list.Add(new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID261_Temp) { TimeOutMs = 400 });
            list.Add(new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID262_Temp) { TimeOutMs = 400 });
            localCmdList = list;
        }

        /// <summary>
        /// ind指定モデルチェックを行わず全てのモデルタイプを生成するインスタンス生成子
        /// </summary>
        public indDataMeasureManager()
        {
            _slave_temp_list = new List<indSlaveDataBase>();
            _slave_vol_list = new List<indSlaveDataBase>();
        }

        /// <summary>
        /// Both lists are cleared first so a rerun does not append duplicates. A false result, when
        /// the profile is not established or a slave cannot be built, can leave the lists partly
        /// filled.
        /// </summary>
        public bool indMeasureListSetup()
        {
            _slave_vol_list.Clear();
            _slave_temp_list.Clear();

            var _slave_profile = models.slave_model.slaveModelListWithLrMap.getInstance();
            if (_slave_profile.isAvailableEstablishedState == false )
            { 
                return false;
            }

            // Set before the loop, so it holds the profile's count even if setup stops partway.
            indSlaveNum = _slave_profile.SlaveNumber;
            for (int i1 = 0; i1 < _slave_profile.SlaveNumber; i1++)
            {
                slaveMachineProfile slaveProfile = _slave_profile.getProfile(i1);
                if (slaveProfile == null)
                {
                    return false;
                }

                var tmpSlave = indSlaveDataTempreture.createFromProfile(slaveProfile);
                if (tmpSlave == null)
                {
                    return false;
                }
                _slave_temp_list.Add(tmpSlave);

                var voltSlave = indSlaveDataVoltage.createFromProfile(slaveProfile);
                if (voltSlave == null)
                {
                    return false;
                }
                _slave_vol_list.Add(voltSlave);
            }

            // Each slave's port maps come from the profile with the same index, and the setter
            // pairs them with ports by position.
            for (int i1 = 0; i1 < _slave_vol_list.Count && i1 < _slave_profile.SlaveNumber; i1++)
            {
                var profile = _slave_profile.getProfile(i1);
                _slave_vol_list[i1].lrMap = profile.indPortVolLrMapList;
            }
            for (int i1 = 0; i1 < _slave_temp_list.Count && i1 < _slave_profile.SlaveNumber; i1++)
            {
                var profile = _slave_profile.getProfile(i1);
                _slave_temp_list[i1].lrMap = profile.indPortTempLrMapList;
            }

            return true;

        }

        public void indVolDataUpdate(udsCmdList cmdList)
        {
            ind_vol_data_update(cmdList);
        }

        public void indTmpDataUpdate(udsCmdList cmdList)
        {
            ind_tmp_data_update(cmdList);
        }

        /// <summary>
        /// 測定対象となっているindバッテリ数
        /// </summary>
        public int indSlaveNum { get; private set; }

        /// <summary>
        /// Returns null for an out-of-range id, including any id before setup; the as cast also
        /// yields null if the entry is not a voltage object.
        /// </summary>
        public indSlaveDataVoltage getSlaveVoltageData(int id)
        {
            if (id >= 0 && id < _slave_vol_list.Count)
            {
                return _slave_vol_list[id] as indSlaveDataVoltage;
            }
            return null;
        }

        public indSlaveDataTempreture getSlaveTempretureData(int id)
        {
            if (id >= 0 && id < _slave_temp_list.Count)
            {
                return _slave_temp_list[id] as indSlaveDataTempreture;
            }
            return null;
        }

        #region data更新用

        private void ind_vol_data_update(udsCmdList cmdList)
        {
            UDSDIDIndVoltageList volData = new UDSDIDIndVoltageList();
            cmdList.getCommandResponse(volData);
            var vol_arr = volData.getList();

            // Aggregate threads the read position: the first slave starts at 0 and each later
            // slave receives the previous update's return value.
            _slave_vol_list.Aggregate(0, (int current, indSlaveDataBase item) => (item as indSlaveDataVoltage).update(vol_arr, current));
            UDSDIDIndBalanceList balanceList = new UDSDIDIndBalanceList();
            cmdList.getCommandResponse(balanceList);
            var balance_arr = balanceList.getBalanceList();
            // The balance walk starts at position 0 again, independent of the voltage walk.
            _slave_vol_list.Aggregate(0, (int current, indSlaveDataBase item) => (item as indSlaveDataVoltage).update_balance_list(balance_arr, current));

        }

        private void ind_tmp_data_update(udsCmdList cmdList)
        {
            // Each of the three temperature DIDs is read into its own array, and each array is
            // mapped with its own map type below.
            UDSDIDIndTempretureList tmpData = new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID260_Temp);
            UDSDIDIndTempretureList tmpHeatData = new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID261_Temp);
            UDSDIDIndTempretureList tmpPoleData = new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID262_Temp);

            cmdList.getCommandResponse(tmpData);
            cmdList.getCommandResponse(tmpHeatData);
            cmdList.getCommandResponse(tmpPoleData);
            var commonlist = tmpData.getList();
            var heatlist = tmpHeatData.getList();
            var polelist = tmpPoleData.getList();

            // Resetting first matters because the port update leaves earlier values in place, and
            // the three passes below write into the same arrays.
            _slave_temp_list.ForEach( x =>
            {
                (x as indSlaveDataTempreture).setToNa();
                });
            // Each pass restarts at 0 in its own list: common readings fill common-mapped slots,
            // then heat readings, then pole readings.
            _slave_temp_list.Aggregate(0, (int current, indSlaveDataBase x) => (x as indSlaveDataTempreture).update(commonlist, current, logicIndMapType.common));
            _slave_temp_list.Aggregate(0, (int current, indSlaveDataBase x) => (x as indSlaveDataTempreture).update(heatlist, current, logicIndMapType.heat));
            _slave_temp_list.Aggregate(0, (int current, indSlaveDataBase item) => (item as indSlaveDataTempreture).update(polelist, current, logicIndMapType.pole));
        }

        #endregion
    }
}
