/*
 * Holds one port's cell voltages and balancing flags in physical sensor order. Each update takes
 * the port's slice of a flat command response starting at startId and maps it through the lrMap's
 * common entries. It returns the next start position so the caller can chain ports.
 */
using models.slave_model;
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
    public class indPortDataVoltage : indPortDataBase
    {
        /// <summary>
        /// Indexed by physical position with length size; every slot holds a value, and a slot
        /// keeps the InstanceNA value until a reading maps to it.
        /// </summary>
        internal udsIndVoltage[] _data_list;
        internal udsByte[] _balance_flag_list;

        public indPortDataVoltage(string portName, int Size)
            : base(portName, Size)
        {
            _data_list = new udsIndVoltage[size];
            for (int i = 0; i < size; i++)
            {
                _data_list[i] = udsIndVoltage.InstanceNA();
            }
            _balance_flag_list = new udsByte[size];
            for (int i = 0; i < _balance_flag_list.Length; i++)
            {
                _balance_flag_list[i] = new udsByte(0);
            }
        }

        public int update(udsIndVoltage[] volList, int startId)
        {
            if (_data_list == null) return startId;
            for (int i = 0; i < _data_list.Length; i++)
            {
                // Cleared before any other check, so a failed or short read leaves NA values
                // rather than the previous readings.
                _data_list[i] = udsIndVoltage.InstanceNA();
            }

            if (volList == null || _data_list == null || _lrmap == null) return startId;
            // When earlier ports have used up the list, this port stays NA and the position is
            // passed through unchanged.
            if (startId >= volList.Length) return startId;
            udsIndVoltage[] voltageArray;
            startId = ind_update_from_cmd_tool_logic(volList, startId, out voltageArray, udsIndVoltage.InstanceNA(), logicIndMapType.common);
            if (voltageArray == null) return startId;
            ind_logic_array_to_real_array(voltageArray, _data_list, udsIndVoltage.InstanceNA(), logicIndMapType.common);
            return startId;
        }

        /// <summary>
        /// Same flow as update, but flags reset to zero bytes. Mapped positions with no logical
        /// data become the NA byte, and unmapped positions stay zero.
        /// </summary>
        public int update_balance_status(udsByte[] baList, int startId)
        {
            if (_balance_flag_list == null) return startId;
            for (int i = 0; i < _balance_flag_list.Length; i++)
            {
                _balance_flag_list[i] = new udsByte(0);
            }

            if (baList == null || _balance_flag_list == null || _lrmap == null) return startId;
            if (startId >= baList.Length) return startId;

            udsByte[] balanceStatusArray;
            startId = ind_update_from_cmd_tool_logic(baList, startId, out balanceStatusArray, udsByte.InstanceNA(), logicIndMapType.common);
            if (balanceStatusArray == null) return startId;
            ind_logic_array_to_real_array(balanceStatusArray, _balance_flag_list, udsByte.InstanceNA(), logicIndMapType.common);

            return startId;
        }

        public udsIndVoltage[] List { get { return _data_list; } }

        /// <summary>
        /// Builds a new List on each call, so adding or removing items does not change the stored
        /// array.
        /// </summary>
        public List<udsByte> balanceIdList { get { return _balance_flag_list.ToList<udsByte>(); } }
    }
}
