/*
 * Builds a voltage table and then a temperature table for each slave controller in one scrolling
 * flow panel, links every table to the one before it, and refreshes them from diagnostic
 * responses. setup must run first: it creates the measurement data, adds the tables, links them
 * and applies the colour configuration. startTask adds this manager's command list to the shared
 * command manager or removes it. updateData fills that list with responses and pushes voltage
 * readings, then temperature readings, into the data and the tables. Dispose releases the tables
 * and always removes the command list from the manager.
 */
using DORVORIA.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using uds_comm;
using uds_comm.cmd;

namespace infomation_and_status.modules.ind_battery.uiprocess
{
	public sealed class indSlaveViewManager : IDisposable
	{
		/// <summary>
		/// One Guid is shared by every instance and created once per process; it identifies this
		/// manager's command list to the command manager.
		/// </summary>
		private static readonly Guid _guid = System.Guid.NewGuid();

		#region fields

		private bool _disposed = false;

		private data.indDataMeasureManager _data_mgr;

		private readonly List<indSlaveViewTempreture> _view_temp_list;
		/// <summary>
		/// Index i in each list holds the table for slave i, and the update loops rely on that
		/// order.
		/// </summary>
		private readonly List<indSlaveViewVoltage> _view_vol_list;

		/// <summary>
		/// Both the voltage tables and the temperature tables are added to this one panel.
		/// </summary>
		private readonly FlowLayoutPanel _parent_vol;

		private readonly udsCmdList _cmd_list;
		private readonly udsCmdListManager _cmd_list_mgr;

		#endregion field

		#region constructor

		public indSlaveViewManager(FlowLayoutPanel parentVol)
		{
			this._parent_vol = parentVol;
			this._parent_vol.AutoScroll = true;

			this._view_temp_list = new List<indSlaveViewTempreture>();
			this._view_vol_list = new List<indSlaveViewVoltage>();

			this._cmd_list_mgr = udsCmdListManager.getInstance();
			this._cmd_list = new udsCmdList(_guid, "indSlaveViewManager");
			// The list holds the measurement commands from indDataMeasureManager, but they go to
			// the manager only after startTask(true) registers it.
			this._cmd_list.addCommandRange(data.indDataMeasureManager.localCmdList);
		}

		~indSlaveViewManager()
		{
			this.Dispose(false);
		}

		#endregion constructor

		#region methods

		#region interface IDisposable

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// disposing is false when called from the finalizer, so the tables are left alone and only
		/// the command list is removed.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				if (disposing)
				{
					if (this._view_temp_list != null)
					{
						foreach (var item in this._view_temp_list)
						{
							item.Dispose();
						}
					}

					if (this._view_vol_list != null)
					{
						foreach (var item in this._view_vol_list)
						{
							item.Dispose();
						}
					}
				}

				this._cmd_list_mgr.rmCmdList(this._cmd_list);

				this._disposed = true;
			}
		}

		#endregion interface IDisposable
		
		/// <summary>
		/// Returns false before any table is built if the measurement list setup fails. The table
		/// lists then stay empty, so the size and update loops do nothing.
		/// </summary>
		public bool setup()
		{
			// set data
			this._data_mgr = new data.indDataMeasureManager();
			if (!this._data_mgr.indMeasureListSetup())
			{
				return false;
			}
			// create objects, and set into parent
			this._parent_vol.SuspendLayout();
			init_ind_vol(this._data_mgr, this._parent_vol);
			init_ind_temp(this._data_mgr, this._parent_vol);
			this._parent_vol.ResumeLayout(false);

			// set prev of each view
			for (int i = 1; i < this._view_vol_list.Count; i++)
			{
				this._view_vol_list[i].setPrevSlaveView(this._view_vol_list[i - 1]);
			}
			// connect tmp and vol
			if (this._view_vol_list.Count > 0 && this._view_temp_list.Count > 0)
			{
				// The first temperature table is linked to the last voltage table, so the chain
				// runs across both kinds in panel order. With 3 slaves the chain is vol0, vol1,
				// vol2, temp0, temp1, temp2, each linked to the one before it.
				this._view_temp_list[0].setPrevSlaveView(this._view_vol_list[this._view_vol_list.Count - 1]);
			}
			for (int i = 1; i < this._view_temp_list.Count; i++)
			{
				this._view_temp_list[i].setPrevSlaveView(this._view_temp_list[i - 1]);
			}
			// set appearance
			var colorConfig = models.color_config.AppColorConfig.getInstance();
			if (colorConfig != null)
			{
				var header_list = this._parent_vol.Controls.ToList(true)
					.Where((ctrl) =>
				{
					// IsSubclassOf excludes the type itself, so a plain InfoHeader instance is
					// skipped and only derived header types get the colours.
					return ctrl.GetType().IsSubclassOf(typeof(ControlLibs.InfoHeader));
				}).ToList();

				foreach (var header in header_list)
				{
					(header as ControlLibs.InfoHeader).HighLightBackColor = colorConfig.clrInfoTableHighLight;
					(header as ControlLibs.InfoHeader).FrameColor = colorConfig.clrInfoTableFrame;
				}
			}
			return true;
		}

		private void init_ind_vol(data.indDataMeasureManager dataMgr, FlowLayoutPanel parent)
		{
			// create vol table
			for (int slave_id = 0; slave_id < dataMgr.indSlaveNum; slave_id++)
			{
				var slaveData = dataMgr.getSlaveVoltageData(slave_id);

				// The table is sized from the slave's port count and its largest port size.
				var slaveView = new indSlaveViewVoltage(slaveData.portNum, slaveData.getMaxPortSize(), parent);
				// Slave ids start at 0, so slave 0 is labelled "1# BMU".
				slaveView.setRowHeadHeadText((slave_id + 1).ToString() + "# BMU");
				slaveView.bottomMargin = 10;
				// Only the first table carries the unit caption; the others get an empty string.
				slaveView.setTableCaption(slave_id == 0 ? DORVORIA.Common.ResourceCulture.GetString("UNIT_VOLTAGE") : "");

				for (int port_id = 0; port_id < slaveData.portNum; port_id++)
				{
					var portData = slaveData.getPortData(port_id) as data.indPortDataVoltage;
					// Port views are added in port order, each with the port's name and its sensor
					// count.
					slaveView.addPortView("B", portData._port_name, portData.List.Length);
				}

				// This runs after all port views exist and receives the whole slave's data.
				slaveView.initPortNc(slaveData);

				this._view_vol_list.Add(slaveView);
			}

		}

		private void init_ind_temp(data.indDataMeasureManager dataMgr, FlowLayoutPanel parent)
		{
			// create temp table
			for (int slave_id = 0; slave_id < dataMgr.indSlaveNum; slave_id++)
			{
				var slaveData = dataMgr.getSlaveTempretureData(slave_id);

				var slaveView = new indSlaveViewTempreture(slaveData.portNum, slaveData.getMaxPortSize(), parent);
				slaveView.setRowHeadHeadText((slave_id + 1).ToString() + "# BMU");
				slaveView.bottomMargin = 10;
				slaveView.setTableCaption(slave_id == 0 ? DORVORIA.Common.ResourceCulture.GetString("UNIT_TEMPERATURE") : "");

				for (int port_id = 0; port_id < slaveData.portNum; port_id++)
				{
					var portData = slaveData.getPortData(port_id) as data.indPortDataTempreture;
					slaveView.addPortView("T", portData._port_name, portData.List.Length);
				}

				slaveView.initPortNc(slaveData);

				this._view_temp_list.Add(slaveView);
			}
		}

		public void volViewSizeChanged()
		{
			// Only the voltage list is checked. Both lists are built from the same slave count, so
			// they are empty together.
			if(this._view_vol_list.Count <= 0)
			{
				return;
			}

			foreach(var item in this._view_vol_list)
			{
				item.updateSize();
			}

			foreach (var item in this._view_temp_list)
			{
				item.updateSize();
			}
		}

		/// <summary>
		/// Dispose also removes the list, so a list that was started never stays registered after
		/// disposal.
		/// </summary>
		public void startTask(bool start)
		{
			if (start)
			{
				this._cmd_list_mgr.addCmdList(this._cmd_list);
			}
			else
			{
				this._cmd_list_mgr.rmCmdList(this._cmd_list);
			}
		}

		/// <summary>
		/// Needs setup to have run, because _data_mgr is created there. Responses are read into
		/// _cmd_list before either update uses it.
		/// </summary>
		public void updateData()
		{
			// get command list
			this._cmd_list_mgr.getCommandResponse(this._cmd_list);

			// update
			updateVolData(this._cmd_list);

			updateTmpData(this._cmd_list);
		}

		private void updateVolData(udsCmdList cmdList)
		{
			this._data_mgr.indVolDataUpdate(cmdList);
			// The bound checks both the slave count and the table count, so the table list is
			// never indexed past its end.
			for (int slave_id = 0; slave_id < this._data_mgr.indSlaveNum && slave_id < this._view_vol_list.Count; slave_id++)
			{
				this._view_vol_list[slave_id].updateViewData(this._data_mgr.getSlaveVoltageData(slave_id));
			}
		}

		private void updateTmpData(udsCmdList cmdList)
		{
			this._data_mgr.indTmpDataUpdate(cmdList);
			for (int slave_id = 0; slave_id < this._data_mgr.indSlaveNum && slave_id < this._view_temp_list.Count; slave_id++)
			{
				this._view_temp_list[slave_id].updateViewData(this._data_mgr.getSlaveTempretureData(slave_id));
			}
		}
		#endregion methods
	}
}
