/*
 * Keeps hall current sensor readings, one bmsHallData for each hall ID the UDS library defines. A
 * static list of IDs and matching request commands is built once. Each manager keeps one slot per
 * ID at the same index, and updateHallData copies four readings from each ID's response into its
 * slot.
 */
using uds_comm;
using System.Collections.Generic;

namespace infomation_and_status.modules.bms_diagsis.data
{
	public class bmsHallData
	{
		public udsCurrent_100mA _current = udsCurrent_100mA.InstanceNA();
		public udsIndVoltage _detect_point_vol = udsIndVoltage.InstanceNA();
		public udsCurrent_100mA _current_filter_range = udsCurrent_100mA.InstanceNA();
		public udsCurrent_100mA _current_zero_calibrate = udsCurrent_100mA.InstanceNA();
	}

	public class bmsHallDataManager
	{
		public bmsHallData[] _hall_data_array;
		static readonly List<UDSDIDHallCurrentStatus.EnumHallID> _enum_id_list;//内部不能变的量（初始化一次后就不会变的量）
		static public List<UDSCommandBase> localCmdList { get; private set; }

		static bmsHallDataManager()
		{
			_enum_id_list = new List<UDSDIDHallCurrentStatus.EnumHallID>();
			// Enum.GetValues returns the IDs sorted by value, and the slot indexes follow this
			// order.
			foreach (object v in System.Enum.GetValues(typeof(UDSDIDHallCurrentStatus.EnumHallID)))
			{
				_enum_id_list.Add((UDSDIDHallCurrentStatus.EnumHallID)v);
			}
			localCmdList = new List<UDSCommandBase>();
			foreach (UDSDIDHallCurrentStatus.EnumHallID id in _enum_id_list)
			{
				// One request per ID with a 400 ms timeout, shared by all managers.
				localCmdList.Add(new UDSDIDHallCurrentStatus(id) { TimeOutMs = 400 });
			}
		}

		public bmsHallDataManager()
		{
			_hall_data_array = new bmsHallData[_enum_id_list.Count];
			for (int idx = 0; idx < _hall_data_array.Length; ++idx)
			{
				_hall_data_array[idx] = new bmsHallData();
			}
		}

		public void updateHallData(udsCmdList cmdList)
		{
			for (int idx = 0; idx < _enum_id_list.Count; ++idx)
			{
				UDSDIDHallCurrentStatus cmd = new UDSDIDHallCurrentStatus(_enum_id_list[idx]);
				// A new command for each ID is passed to cmdList to receive the response, and its
				// getters then supply all four fields of slot idx.
				cmdList.getCommandResponse(cmd);
				_hall_data_array[idx]._current = cmd.getCurrent();
				_hall_data_array[idx]._detect_point_vol = cmd.getInspectVoltage();
				_hall_data_array[idx]._current_filter_range = cmd.getFilterRangeCurrent();
				_hall_data_array[idx]._current_zero_calibrate = cmd.getZeroCalibrateCurrent();
			}
		}
	}
}
