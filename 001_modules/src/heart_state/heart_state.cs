/*
 * Defines the event argument types raised when the connected controller's model ids, its host run
 * mode, or the logical-to-physical map change. It also defines devModelData, a snapshot of model
 * ids that can be compared with another snapshot. The model-id arguments store the result of
 * Copy() on the list they are given, not the list object itself.
 */
using System;
using System.Collections.Generic;


using models;
using models.bcu_model;
using models.slave_model;

using uds_comm;

using Newtonsoft.Json;
using DORVORIA;

namespace heart_state
{
    public class modelIdChangedEventArgs : EventArgs
    {
        public int bcuModelId { get; private set; }
        public List<int> slaveModelIdList { get; private set; }

        public modelIdChangedEventArgs(int bcuModelId, List<int>slaveModelIdList)
        {
            this.bcuModelId = bcuModelId;
            this.slaveModelIdList = slaveModelIdList.Copy();
        }
    }

    public class hostRunModeChangedEventArgs : EventArgs
    {
        public UDSDIDQueryBCUBasicState.HostRunModeEnum hostRunMode { get; private set; }

        public hostRunModeChangedEventArgs(UDSDIDQueryBCUBasicState.HostRunModeEnum hostRunMode)
        {
            this.hostRunMode = hostRunMode;
        }
    }
	// 2018-4-2 增加逻辑到物理地址映射改变的重绘版本
	// 地图测绘过程中有新的slave数量到来，或者所有被测绘过的映射关系丢失时触发此事件，优化画面重绘速度，仅丢失时重绘
    public class logicToRealMapChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data: raising the event is the whole signal.
        /// </summary>
        public logicToRealMapChangedEventArgs()
        {
        }
    }

    // 以下这个类用于心跳函数中以检测型号是否发生了变化
    // 曾经设计着方便从堆栈里获取心跳信息
    // 但是性能不足，而且对心跳区分和公用优化收效甚微
    // 所以暂时先不用，放置在这里为以后重构所用
    public class devModelData
    {
        internal int _bcu_model_id;
        internal List<int> _slave_model_id_list;
        internal profileEstablishState _profile_established;
        /// <summary>
        /// Starts with model id -1, an empty list and state no, so two fresh snapshots compare
        /// equal.
        /// </summary>
        public devModelData()
        {
            this._bcu_model_id = -1;
            this._slave_model_id_list = new List<int>();
            this._profile_established = profileEstablishState.no;
        }

        /// <summary>
        /// True only when the other snapshot is not null, has the same BCU id, and lists the same
        /// slave ids in the same order; _profile_established is not compared. Example: [3, 4]
        /// against [4, 3] gives false.
        /// </summary>
        public bool compare_model_ids(devModelData state)
        {
            if( state == null)
            {
                return false;
            }
            if( state._bcu_model_id != this._bcu_model_id)
            {
                return false;
            }
            if( state._slave_model_id_list.Count != this._slave_model_id_list.Count)
            {
                return false;
            }
            for(int i = 0;i < _slave_model_id_list.Count;++i)
            {
                if(_slave_model_id_list[i] != state._slave_model_id_list[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
