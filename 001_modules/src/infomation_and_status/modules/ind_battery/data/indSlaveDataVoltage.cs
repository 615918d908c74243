/*
 * Holds one slave's voltage ports, built from a slave profile, and fills them from a flat array of
 * voltages and an array of balance bytes. Each port is given a start index and returns an int.
 * Through Aggregate, that int becomes the start index for the next port, in list order.
 */
using models.slave_model;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
	public class indSlaveDataVoltage : indSlaveDataBase
	{
		public indSlaveDataVoltage(int modelId, string modelName):
			base(modelId, modelName)
		{
		}

		public override void addPort(string portName, int sensorNum)
		{
			this._port_list.Add(new indPortDataVoltage(portName, sensorNum));
		}

		/// <summary>
		/// The value returned by the last port goes back to the caller. With no ports, startId
		/// comes back unchanged.
		/// </summary>
		public int update(uds_comm.udsIndVoltage[] volList, int startId)
		{
			// for each port
			return this._port_list.Aggregate(startId, (current, item) =>
			{
				return (item as indPortDataVoltage).update(volList, current);
			});
		}

		public int update_balance_list(udsByte[] baList, int startID)
		{
			return this._port_list.Aggregate(startID, (current, item) =>
			{
				return (item as indPortDataVoltage).update_balance_status(baList, current);
			});
		}

		#region static methods

		/// <summary>
		/// An index outside 0 to Count-1 gives null instead of throwing.
		/// </summary>
		public override indPortDataBase getPortData(int portId)
		{
			if (this._port_list != null && this._port_list.Count > portId && portId >= 0)
			{
				return this._port_list[portId] as indPortDataVoltage;
			}
			return null;
		}

		/// <summary>
		/// Ports whose config is null are skipped. Later ports then shift down, so list positions
		/// may differ from profile port numbers.
		/// </summary>
		internal static indSlaveDataBase createFromProfile(slaveMachineProfile profile)
		{
			var _slave = new indSlaveDataVoltage(profile.modelId, profile.modelName);

			for (int port = 0; port < profile.vPortNum; port++)
			{
				var portProf = profile.getPortVoltageConfig(port);
				if (portProf != null)
				{
					_slave.addPort(portProf.portName, portProf.sensorNumber);
				}
			}

			return _slave;
		}

		#endregion static methods
	}
}
