/*
 * Holds one port's temperatures in physical sensor order, filled from flat response arrays through
 * the port's lrMap. Unlike the voltage port, update does not clear old values. setToNa must
 * therefore run before a round of updates that fill the same array from several map types.
 */
using models.slave_model;
using System.Collections.Generic;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
    public class indPortDataTempreture : indPortDataBase
    {
        internal udsTempreture[] _data_list;

        public indPortDataTempreture(string portName, int Size)
            : base(portName, Size)
        {
            _data_list = new udsTempreture[size];
            for (int i = 0; i < Size; i++)
            {
                _data_list[i] = udsTempreture.InstanceNA();
            }
        }
        public void setToNa()
        {
            if (_data_list == null) return;
            for (int i = 0; i < _data_list.Length; i++)
            {
                _data_list[i] = udsTempreture.InstanceNA();
            }
        }

        /// <summary>
        /// Only map entries of the given type are read and written, so common, heat and pole
        /// readings land in their own physical slots of one array. The return value is the next
        /// read position.
        /// </summary>
        public int update(udsTempreture[] tmpList, int startId, logicIndMapType type)
        {
            if (_data_list == null) return startId;
            if (tmpList == null || _data_list == null || _lrmap == null) return startId;
            if (startId >= tmpList.Length) return startId;
            int currentStartId = startId;
            udsTempreture[] tempretureArray;
            currentStartId = ind_update_from_cmd_tool_logic(tmpList, currentStartId, out tempretureArray, udsTempreture.InstanceNA(), type);
            if (tempretureArray == null) return currentStartId;
            ind_logic_array_to_real_array(tempretureArray, _data_list, udsTempreture.InstanceNA(), type);
            return currentStartId;
        }

        public udsTempreture[] List { get { return _data_list; } }
    }
}
