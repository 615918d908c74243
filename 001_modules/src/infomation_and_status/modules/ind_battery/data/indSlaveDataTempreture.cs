/*
 * Holds one slave's temperature ports, built from a slave profile. update fills them from a flat
 * array, passing each port's returned int to the next port as its start index, and also passes the
 * map type on to every port. setToNa forwards to every port.
 */
using models.slave_model;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
	public class indSlaveDataTempreture : indSlaveDataBase
	{
		public indSlaveDataTempreture(int modelId, string modelName):
			base(modelId, modelName)
		{
		}

		public override void addPort(string portName, int sensorNum)
		{
			this._port_list.Add(new indPortDataTempreture(portName, sensorNum));
		}

		public void setToNa()
		{
			this._port_list.ForEach(x =>
			{
				(x as indPortDataTempreture).setToNa();
			});
		}

		/// <summary>
		/// Returns the value from the last port; with no ports, startId comes back unchanged.
		/// </summary>
		public int update(udsTempreture[] tmpList, int startId, logicIndMapType type)
		{
			// for each port
			return this._port_list.Aggregate(startId, (current, x) =>
			{
				return (x as indPortDataTempreture).update(tmpList, current, type);
			});
		}

		#region static methods

		public override indPortDataBase getPortData(int portId)
		{
			// An index outside 0 to Count-1 gives null instead of throwing.
			if (this._port_list.Count > portId && portId >= 0)
			{
				return this._port_list[portId] as indPortDataTempreture;
			}
			return null;
		}

		internal static indSlaveDataBase createFromProfile(slaveMachineProfile profile)
		{
			// A null profile gives a null slave, which callers have to handle.
			if (profile == null)
			{
				return null;
			}

			var _slave = new indSlaveDataTempreture(profile.modelId, profile.modelName);

			// Ports with a null config are skipped, so list positions may differ from profile port
			// numbers.
			for (int port = 0; port < profile.tPortNum; port++)
			{
				var portProf = profile.getPortTempretureConfig(port);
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
