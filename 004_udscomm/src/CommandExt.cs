/*
 * Builds set-DID calibration requests: each constructor adds the 16-bit DID given by the caller,
 * then the payload produced by the matching get-command's UnitData.toByteArray. The list-based
 * classes join every unit's bytes in list order into one block, while the two config classes send
 * a single unit. A null list or a null unit leaves the request holding only the DID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sky.csharp;
using libdebug.logging.log;

using uds_comm;

namespace uds_comm
{
	public class UDSDIDSetCalibrationArray_SOC : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_SOC(UInt16 DID, List<UDSDIDGetCalibrationArray_SOC.UnitData> dataList)
		{
			_debug_print_switch = false;
			Add(DID);
			var ls = new List<byte>();
			// An empty list still passes through, adding a zero-length array after the DID.
			if (dataList != null)
			{
				foreach (var unitData in dataList)
				{
					// Example: two units of 6 bytes each give the DID followed by 12 bytes, first
					// unit first.
					ls.AddRange(unitData.toByteArray());
				}
				Add(ls.ToArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_SOCCalibrationConfig : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_SOCCalibrationConfig(UInt16 DID,
			UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData unitData)
		{
			_debug_print_switch = false;
			Add(DID);
			// A single unit is written as-is, with no count or separator.
			if (unitData != null)
			{
				Add(unitData.toByteArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_SOCConfig : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_SOCConfig(UInt16 DID,
			UDSDIDGetCalibrationArray_SOCConfig.UnitData unitData)
		{
			_debug_print_switch = false;
			Add(DID);
			if (unitData != null)
			{
				Add(unitData.toByteArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_Insulation : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_Insulation(UInt16 DID, List<UDSDIDGetCalibrationArray_Insulation.UnitData> dataList)
		{
			_debug_print_switch = false;
			Add(DID);
			var ls = new List<byte>();
			if (dataList != null)
			{
				foreach (var unitData in dataList)
				{
					ls.AddRange(unitData.toByteArray());
				}
				Add(ls.ToArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_Current : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_Current(UInt16 DID, List<UDSDIDGetCalibrationArray_Current.UnitData> dataList)
		{
			_debug_print_switch = false;
			Add(DID);
			var ls = new List<byte>();
			if (dataList != null)
			{
				foreach (var unitData in dataList)
				{
					ls.AddRange(unitData.toByteArray());
				}
				Add(ls.ToArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_Charging : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_Charging(UInt16 DID, List<UDSDIDGetCalibrationArray_Charging.UnitData> dataList)
		{
			_debug_print_switch = false;
			Add(DID);
			var ls = new List<byte>();
			if (dataList != null)
			{
				foreach (var unitData in dataList)
				{
					// toByteArray is called on each element, so a null element in the list throws
					// before anything past the DID is added.
					ls.AddRange(unitData.toByteArray());
				}
				Add(ls.ToArray());
			}
		}
	}
	
	public class UDSDIDSetCalibrationArray_Heating : UDSDIDSetCommandBase
	{
		public UDSDIDSetCalibrationArray_Heating(UInt16 DID, List<UDSDIDGetCalibrationArray_Heating.UnitData> dataList)
		{
			_debug_print_switch = false;
			Add(DID);
			var ls = new List<byte>();
			if (dataList != null)
			{
				foreach (var unitData in dataList)
				{
					ls.AddRange(unitData.toByteArray());
				}
				Add(ls.ToArray());
			}
		}
	}
	
}
