/*
 * Builds the list of slave entries shown in the BMU table from the shared slave model list, and
 * hands it out whole or by index. bmsDataListSetup must run before the list is read. Each call
 * clears the list first, so calling it again rebuilds rather than appends, and slaveNum always
 * reports the latest build.
 */
using models.bcu_model;
using models.slave_model;
using slave_uds;
using System;
using System.Collections.Generic;

namespace BCFS.modules.infomation_and_status.bms_basic
{
    public class bmuBasicInfomationDataManager
    {
        private readonly List<bmuBasicInfomationData> _bms_slave_list;

        public bmuBasicInfomationDataManager()
        {
            this._bms_slave_list = new List<bmuBasicInfomationData>();
        }

        /// <summary>
        /// Returns false if the model list is not established, or if a profile or a created entry
        /// is null; whatever was added before the failure stays in the list. Only profiles with
        /// modelId below 0x80 are kept, so slaveNum can be less than SlaveNumber.
        /// </summary>
        public bool bmsDataListSetup()
        {
            _bms_slave_list.Clear();

            slaveModelListWithLrMap machine_list = slaveModelListWithLrMap.getInstance();

            if (!machine_list.isAvailableEstablishedState) return false;

            for (int index = 0; index < machine_list.SlaveNumber; ++index)
            {
                slaveMachineProfile profile = machine_list.getProfile(index);

                if (profile == null) return false;

                if (profile.modelId < 0x80)
                {
                    bmuBasicInfomationData data = bmuBasicInfomationData.createFromProfile(profile);

                    if (data == null) return false;

                    _bms_slave_list.Add(data);
                }
            }

            return true;
        }

        public void update()
        {
            bmu_basic_data_update();
        }


        public Int32 slaveNum
        {
            get { return _bms_slave_list.Count; }
        }

        public List<bmuBasicInfomationData> getBmuData()
        {
            return _bms_slave_list;
        }

        public bmuBasicInfomationData getBmuData(Int32 id)
        {
            if (id < 0 || id >= _bms_slave_list.Count) return null;
            return _bms_slave_list[id];
        }

        protected void bmu_basic_data_update()
        {
        }
    }
}
