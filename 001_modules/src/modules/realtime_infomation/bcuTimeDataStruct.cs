/*
 * Holds a control unit's system time and run time as udsTime1 values; with opt-in serialisation,
 * only their ValueString texts reach JSON, under SYSTEM_TIME and RUN_TIME.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using modules.json_tools;
using uds_comm;

namespace modules.realtime_infomation
{
	[JsonObject(MemberSerialization.OptIn)]
	public class bcuTimeDataStruct : JsonListableItem
	{
		internal udsTime1 _sys_time;
		public uds_comm.udsTime1 sysTime
		{
			get { return _sys_time; }
		}

		internal udsTime1 _run_time;
		public uds_comm.udsTime1 runTime
		{
			get { return _run_time; }
		}

		[JsonProperty(PropertyName = "SYSTEM_TIME")]
		public string sysTimeString
		{
			get { return _sys_time.ValueString; }
		}

		[JsonProperty(PropertyName = "RUN_TIME")]
		public string runTimeString
		{
			get { return _run_time.ValueString; }
		}


		/// <summary>
		/// Builds a placeholder item whose two times both come from udsTime1.InstanceNA().
		/// </summary>
		public static bcuTimeDataStruct na_value()
		{
			return new bcuTimeDataStruct()
			{
				_sys_time = uds_comm.udsTime1.InstanceNA(),
				_run_time = uds_comm.udsTime1.InstanceNA()
			};
		}


		/// <summary>
		/// Returns get_key_list from a fresh, empty instance, so no real reading is needed.
		/// </summary>
		public static List<string> get_keyStringList()
		{
			bcuTimeDataStruct inst = new bcuTimeDataStruct();
			return inst.get_key_list();
		}
	}
}
