/*
 * Builds UDS input/output control requests: the base constructor writes service 0x2F, and each
 * subclass then adds a 16-bit DID followed by a control parameter. Force classes use parameter 3
 * with an id byte and a sub-command. The matching cancel classes reuse the same DID with parameter
 * 0, so a force and its cancel must agree on the DID.
 */
using System;
using sky.csharp;

using uds_comm;

namespace uds_comm
{
	// 0x2F
	public class UDSIOControlBase : UDSCommandBase
	{
		public UDSIOControlBase()
		{
			Add((byte)0x2f);
		}
		
	}

	
	
	// 0x2F HLSS强制目标
	public class UDSHLSSForceControl : UDSIOControlBase
	{
		public static readonly UInt16 _hlss_force_control_did = 0x918;

		// hlssId: 固定为0x0
		// subCmd: 0：无操作   1：强制闭合  2：强制断开      
		public UDSHLSSForceControl(byte hlssId, byte subCmd)
		{
			_debug_print_switch = false;
			Add(_hlss_force_control_did);
			Add((byte)3);
			Add(hlssId);
			Add(subCmd);
		}
	}

	public class UDSHLSSCancelForceControl : UDSIOControlBase
	{
		public UDSHLSSCancelForceControl()
		{
			_debug_print_switch = false;
			Add(UDSHLSSForceControl._hlss_force_control_did);
			Add((byte)0);
		}
	}



	// 0x2F 电子锁DIF强制目标
	public class UDSElecLockForceControl : UDSIOControlBase
	{
		public static readonly UInt16 _elec_lock_force_control_did = 0x968;

		// elecID: 固定为0x0
		// subCmd: 0x0: 无操作；0x1：强制闭合；0x2：强制断开
		public UDSElecLockForceControl(byte elecID, byte subCmd)
		{
			_debug_print_switch = false;
			Add(_elec_lock_force_control_did);
			Add((byte)3);
			Add(elecID);
			Add(subCmd);
		}
	}

	public class UDSElecLockCancelForceControl : UDSIOControlBase
	{
		public UDSElecLockCancelForceControl()
		{
			_debug_print_switch = false;
			Add(UDSElecLockForceControl._elec_lock_force_control_did);
			Add((byte)0);
		}
	}
	
}
