/*
 * Gathers digital, switch and analog input states for the host unit and every slave unit from
 * three diagnostic responses. bmsDataListSetup must run first. It builds one host record and one
 * record per slave from the established profiles. updateData then reads the three responses from a
 * command list and spreads each array across those records. Host and slaves share one flat array
 * per input kind: each record takes its slice and returns the index where the next slice starts.
 */
using models.bcu_model;
using models.slave_model;
using System;
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsdiaiDataManager
    {
        private bcuaidiDetectData _bcu_aidi_data;
        private readonly List<bmuaidiDetectData> _bmu_aidi_data_list;

        /// <summary>
        /// Filled once by the static constructor; callers use it to know which requests must be in
        /// the command list passed to updateData.
        /// </summary>
        public static List<UDSCommandBase> localCmdList { get; private set; }
        static bmsdiaiDataManager()
        {
            List<UDSCommandBase> work_cmd = new List<UDSCommandBase>();
            // Every one of the three commands gets the same timeout of 50 * 8 = 400.
            work_cmd.Add(new UDSDIDDiStatusList() { TimeOutMs = 50 * 8 });
            work_cmd.Add(new UDSDIDSwStatusList() { TimeOutMs = 50 * 8 });
            work_cmd.Add(new UDSDIDAiStatusList() { TimeOutMs = 50 * 8 });

            localCmdList = work_cmd;
        }

        public bmsdiaiDataManager()
        {
            _bmu_aidi_data_list = new List<bmuaidiDetectData>();
            _bcu_aidi_data = new bcuaidiDetectData();
        }

        public bool bmsDataListSetup()
        {
            // Cleared first so that calling setup again never adds the slaves twice. On any later
            // failure the method returns false and leaves the list partly filled.
            _bmu_aidi_data_list.Clear();
            // Data Setup by Profile;
            bcuProfileManager mgr = bcuProfileManager.getInstance();
            if (!mgr.isAvailableEstablishedState) return false;
            bcuProfile profile = mgr.getProfile();
            if (profile == null) return false;
            // The host record is replaced only after both profile checks pass. An unestablished
            // profile keeps the previous host record.
            _bcu_aidi_data = bcuaidiDetectData.createFromProfile(profile);
            if (_bcu_aidi_data == null) return false;
            slaveModelListWithLrMap mgrMap = slaveModelListWithLrMap.getInstance();
            if (!mgrMap.isAvailableEstablishedState) return false;
            // Records are added in slave index order, so list position i is slave i of the map and
            // the ID used by getSlaveAiDiData.
            for (int i = 0; i < mgrMap.SlaveNumber; i++)
            {
                slaveMachineProfile proTemp = mgrMap.getProfile(i);
                if (proTemp == null) return false;
                bmuaidiDetectData dataTemp = bmuaidiDetectData.createFromProfile(proTemp);
                if (dataTemp == null) return false;
                _bmu_aidi_data_list.Add(dataTemp);
            }
            return true;
        }

        public int slaveNum { get { return _bmu_aidi_data_list.Count; } }

        public bcuaidiDetectData getHostAiDiData()
        {
            return _bcu_aidi_data;
        }

        public bmuaidiDetectData getSlaveAiDiData(int ID)
        {
            // Returns null for any out-of-range ID, negative ones included, rather than throwing.
            return ((ID >= 0) && (ID < _bmu_aidi_data_list.Count)) ? _bmu_aidi_data_list[ID] : null;
        }

        public void updateData(udsCmdList cmdList)
        {
            UDSDIDDiStatusList di; UDSDIDSwStatusList sw; UDSDIDAiStatusList ai;
            // New command objects are handed to getCommandResponse and their lists are read only
            // after all three calls.
            cmdList.getCommandResponse(di = new UDSDIDDiStatusList());
            cmdList.getCommandResponse(sw = new UDSDIDSwStatusList());
            cmdList.getCommandResponse(ai = new UDSDIDAiStatusList());
            udsBool[] diArray = di.getList();
            udsBool[] swArray = sw.getList();
            udsIndVoltage[] aiArray = ai.getList();
            update_di_status(diArray);
            update_sw_status(swArray);
            update_ai_status(aiArray);
        }

        protected void update_di_status(udsBool[] diArray)
        {
            // The host is updated first, starting at index 0. Its return value seeds the slave
            // chain.
            int indexBase = _bcu_aidi_data.update_di_data_status(diArray, 0);
            // Aggregate passes the start index through the slaves, and each update returns the
            // index after its slice. For example, if the host returns 8, slave 0 reads from 8; if
            // it returns 12, slave 1 reads from 12.
            _bmu_aidi_data_list.Aggregate(indexBase, (current, x)=> x.update_di_data_status(diArray, current));
        }

        protected void update_sw_status(udsBool[] swArray)
        {
            // Switch states go to the host only; no slave record receives any.
            _bcu_aidi_data.update_sw_data_status(swArray, 0);
        }

        protected void update_ai_status(udsIndVoltage[] aiArray)
        {
            int indexBase = _bcu_aidi_data.update_ai_data_status(aiArray, 0);
            _bmu_aidi_data_list.Aggregate(indexBase, (current, x) => x.update_ai_data_status(aiArray, current));
        }

        /// <summary>
        /// Pairs NA template arrays (_inv_*) with working arrays of the same size. This lets
        /// set_to_na_value reset the working arrays to NA by copying, without allocating.
        /// </summary>
        private class threadSwapDataStruct
        {
            udsBool[] _inv_di_array;
            udsBool[] _inv_sw_array;
            udsIndVoltage[] _inv_ai_array;
            internal udsBool[] _di_array;
            internal udsBool[] _sw_array;
            internal udsIndVoltage[] _ai_array;
            int _array_alloc_size;
            internal threadSwapDataStruct()
            {
                // Starts at 32 entries; check_if_resize_required grows it later.
                _array_alloc_size = 32;
                alloc_internal_array(_array_alloc_size);
            }
            void alloc_internal_array(int arraySize)
            {
                _inv_di_array = ClassDeepRepeat.Repeat<udsBool>(new udsBool(), arraySize).ToArray();
                _inv_sw_array = ClassDeepRepeat.Repeat<udsBool>(new udsBool(), arraySize).ToArray();
                // Enumerable.Repeat repeats one reference, so every template AI slot holds the
                // same NA instance. The Array.Copy calls then share that instance as well.
                _inv_ai_array = Enumerable.Repeat<udsIndVoltage>(udsIndVoltage.InstanceNA(), arraySize).ToArray();

                _di_array = new udsBool[arraySize];
                ClassArrayDeepCopy.DeepCopy<udsBool>(_inv_di_array, _di_array, _di_array.Length);
                _sw_array = new udsBool[arraySize];
                ClassArrayDeepCopy.DeepCopy<udsBool>(_inv_sw_array, _sw_array, _sw_array.Length);
                _ai_array = new udsIndVoltage[arraySize];
                Array.Copy(_inv_ai_array, _ai_array, _ai_array.Length);
            }

            internal void set_to_na_value()
            {
                ClassArrayDeepCopy.DeepCopy<udsBool>(_inv_di_array, _di_array, _di_array.Length);
                ClassArrayDeepCopy.DeepCopy<udsBool>(_inv_sw_array, _sw_array, _sw_array.Length);
                Array.Copy(_inv_ai_array, _ai_array, _ai_array.Length);
            }

            /// <summary>
            /// Only grows the arrays. A longer input reallocates all six arrays at its length and
            /// resets the working arrays to NA. For example, from 32 entries a 40-entry array
            /// reallocates to 40, while a later 20-entry array changes nothing. A null input is
            /// ignored.
            /// </summary>
            internal void check_if_resize_required<T>(T[] dataArray)
            {
                if ((dataArray == null) || (dataArray.Length <= _array_alloc_size)) return;
                _array_alloc_size = dataArray.Length;
                alloc_internal_array(_array_alloc_size);
            }

        }
    }
}
