/*
 * Holds output status, voltage and current for the host board and for each slave board that has
 * outputs. bmsDataListSetup builds the host holder from the BCU profile and one holder per such
 * slave from its profile. updateData takes the three replies named in localCmdList from the given
 * udsCmdList and deals their entries out in one pass. The host goes first, then the slaves in list
 * order; each holder starts at a running index and returns where it stopped. A private nested
 * structure keeps matching arrays of invalid markers that can be reset or grown together.
 */
using System;
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using System.Linq;
using models.bcu_model;
using models.slave_model;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsHssDataManager
    {
        static bmsHssDataManager()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDHssStatusList() {TimeOutMs = 400,},
                    new UDSDIDHssVoltageList() { TimeOutMs = 400,},
                    new UDSDIDHssCurrentList() { TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmsHssDataManager()
        {
            _hss_data_slave_list = new List<hssDataBmu>();
            // Until bmsDataListSetup succeeds, the host holder is this default one and the slave
            // list is empty.
            _hss_data_host = new hssDataBcu();
        }

        /// <summary>
        /// 初始化从板数据。
        /// </summary>
        /// <returns></returns>
        public bool bmsDataListSetup()
        {
            // The list is cleared first, so a false return leaves it empty or partly filled; a
            // failure inside the loop keeps the slaves added before it.
            _hss_data_slave_list.Clear();

            slaveModelListWithLrMap slvmLst = slaveModelListWithLrMap.getInstance();
            if (!slvmLst.isAvailableEstablishedState)
            {
                return false;
            }

            bcuProfileManager bcuMgr = bcuProfileManager.getInstance();
            if (!bcuMgr.isAvailableEstablishedState)
            {
                return false;
            }

            bcuProfile bcuProf = bcuMgr.getProfile();
            // The host holder is replaced before the slave loop, so it is rebuilt even when a
            // later slave fails.
            _hss_data_host = hssDataBcu.createFromProfile(bcuProf);

            for (int i = 0; i < slvmLst.SlaveNumber; i++)
            {
                slaveMachineProfile smProf = slvmLst.getProfile(i);
                if (smProf == null)
                {//未获得profile，意味着解析失败.
                    return false;
                }
                // Slaves without outputs get no holder, so list positions are not slave numbers:
                // with slaves 0–2 where only 0 and 2 have outputs, slave 2 sits at index 1.
                if (smProf.hlssOutConfig.hlssOutList.Count > 0)
                {
                    hssDataBmu hlssDt = hssDataBmu.createFromProfile(smProf);

                    if (hlssDt == null)
                    {
                        return false;
                    }
                    _hss_data_slave_list.Add(hlssDt);
                }
            }
            return true;
        }

        /// <summary>
        /// 正在使用的从板数量。
        /// </summary>
        public int slaveNum { get { return _hss_data_slave_list.Count; } }

        /// <summary>
        /// 获取新号从板的HLSS数据。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public hssDataBmu getSlaveHssData(int id)
        {
            // id is a list position as built by bmsDataListSetup, not a slave number; an
            // out-of-range id gives null.
            if ((id >= 0) && (id < _hss_data_slave_list.Count))
            {
                return _hss_data_slave_list[id];
            }
            return null;
        }

        /// <summary>
        /// 获取本底的HLSS数据。
        /// </summary>
        /// <returns></returns>
        public hssDataBcu getHostHlssData()
        {
            return _hss_data_host;
        }

        /// <summary>
        /// 更新数据的接口。
        /// </summary>
        /// <param name="cmdList"></param>
        public void updateData(udsCmdList cmdList)
        {
            update_hss_data(cmdList);
        }

        /// <summary>
        /// 更新数据的具体接口。
        /// </summary>
        /// <param name="cmdList"></param>
        private void update_hss_data(udsCmdList cmdList)
        {
            UDSDIDHssStatusList status_list = new UDSDIDHssStatusList();
            cmdList.getCommandResponse(status_list);
            udsBool[] status_array = status_list.getList();

            UDSDIDHssVoltageList voltage_list = new UDSDIDHssVoltageList();
            cmdList.getCommandResponse(voltage_list);
            udsIndVoltage[] vol_array = voltage_list.getList();

            UDSDIDHssCurrentList current_list = new UDSDIDHssCurrentList();
            cmdList.getCommandResponse(current_list);
            udsCurrent_mA[] cur_array = current_list.getList();

            // Each reply is one array shared by all boards, and these three indexes advance
            // independently as each holder consumes its entries.
            int __hss_crnt_idx = 0;
            int __hss_vol_idx = 0;
            int __hss_stts_idx = 0;

            __hss_stts_idx = _hss_data_host.upate_hss_data_status(status_array, __hss_stts_idx);
            __hss_vol_idx = _hss_data_host.update_hss_data_voltage(vol_array, __hss_vol_idx);
            __hss_crnt_idx = _hss_data_host.update_hss_data_current(cur_array, __hss_crnt_idx);

            // Slaves continue from where the host stopped, in list order. E.g. if the host's
            // status update returns 2 and the first slave's returns 6, that slave read entries 2–5
            // and the next slave starts at 6.
            foreach (hssDataBmu hdt in _hss_data_slave_list)
            {
                __hss_stts_idx = hdt.upate_hss_data_status(status_array, __hss_stts_idx);
                __hss_vol_idx = hdt.update_hss_data_voltage(vol_array, __hss_vol_idx);
                __hss_crnt_idx = hdt.update_hss_data_current(cur_array, __hss_crnt_idx);
            }


        }
        /// <summary>
        /// 用于线程之间协同工作的数据结构。
        /// </summary>
        private class threadSwapDataStruct
        {
            internal threadSwapDataStruct()
            {
                // Starts with 32 slots in all six arrays, with every working slot holding the
                // invalid marker.
                _array_alloc_size = 32;
                alloc_internal_array(_array_alloc_size);
            }

            private void alloc_internal_array(int arraySize)
            {
                _inv_status_array = ClassDeepRepeat.Repeat(new udsBool(), arraySize);
                _inv_vol_array = Enumerable.Repeat(udsIndVoltage.InstanceNA(), arraySize).ToArray();
                _inv_current_array = Enumerable.Repeat(udsCurrent_mA.InstanceNA(), arraySize).ToArray();

                _hlss_status_array = new udsBool[arraySize];
                _hlss_vol_array = new udsIndVoltage[arraySize];
                _hlss_current_array = new udsCurrent_mA[arraySize];

                ClassArrayDeepCopy.DeepCopy(_inv_status_array, _hlss_status_array, _hlss_status_array.Length);
                Array.Copy(_inv_vol_array, _hlss_vol_array, _hlss_vol_array.Length);
                Array.Copy(_inv_current_array, _hlss_current_array, _hlss_current_array.Length);
            }

            internal void set_to_na_value()
            {
                // Resets the working arrays to invalid markers without reallocating; the lengths
                // match because alloc_internal_array rebuilds all six arrays together.
                ClassArrayDeepCopy.DeepCopy(_inv_status_array, _hlss_status_array, _inv_status_array.Length);
                Array.Copy(_inv_vol_array, _hlss_vol_array, _inv_vol_array.Length);
                Array.Copy(_inv_current_array, _hlss_current_array, _inv_current_array.Length);
            }

            internal void check_if_resize_required<T>(T[] dataArray)
            {//判断是否要重建数组
                // Grows only when the array is longer than the current size. E.g. with 32 slots, a
                // 40-entry array rebuilds all six arrays at 40 and drops their contents, and a
                // later 35-entry array changes nothing.
                if (dataArray == null || dataArray.Length <= _array_alloc_size)
                {
                    return;
                }
                _array_alloc_size = dataArray.Length;
                alloc_internal_array(_array_alloc_size);
            }

            udsBool[] _inv_status_array;
            udsIndVoltage[] _inv_vol_array;
            udsCurrent_mA[] _inv_current_array;

            internal udsBool[] _hlss_status_array;
            internal udsIndVoltage[] _hlss_vol_array;
            internal udsCurrent_mA[] _hlss_current_array;

            /// <summary>
            /// Current length of all six arrays; it grows and never shrinks.
            /// </summary>
            private int _array_alloc_size;
        }
        
        /// <summary>
        /// 本底的数据列表。
        /// </summary>
        private hssDataBcu _hss_data_host;
        /// <summary>
        /// 从板的数据列表
        /// </summary>
        private readonly List<hssDataBmu> _hss_data_slave_list;


    }
}
