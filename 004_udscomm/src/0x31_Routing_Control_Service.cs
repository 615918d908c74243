/*
 * Builds UDS routine control requests in layers, because base constructors run first. Every
 * request starts with 0x31, then the sub-function byte: 0x01 start from
 * UDSRoutingServiceStartBase, or 0x03 results query from UDSRoutingServiceQueryBase. After that
 * come the subclass's 16-bit routine id and any payload. UDSRoutingServiceExternFlashErase and its
 * _Query class share id 0xF006, so the first starts that routine and the second asks for its
 * result.
 */
using System;
using System.Linq;
using sky.csharp;

using uds_comm;

namespace uds_comm
{
	// 0x31
	public class UDSRoutingServiceBase : UDSCommandBase
	{
		public UDSRoutingServiceBase()
		{
			Add((byte)0x31);
		}
	}
	public class UDSRoutingServiceStartBase : UDSRoutingServiceBase
	{
		public UDSRoutingServiceStartBase()
		{
			Add((byte)0x01);
		}
	}
	public class UDSRoutingServiceQueryBase : UDSRoutingServiceBase
	{
		public UDSRoutingServiceQueryBase()
		{
			Add((byte)0x03);
		}
	}


	// 0x31 01
	public class UDSQueryBMUData : UDSRoutingServiceStartBase
	{
		public static readonly UInt16 _did = 0xF004;

		public UDSQueryBMUData(byte[] data)
		{
			_debug_print_switch = false;

			Add(_did);
			Add(data);
		}

		public UDSQueryBMUData(UDSDIDGetCommandBase cmd)
		{
			// 此处要特别注意，不能直接用cmd.TxData作为此指令的参数，因为指令的首部已经不是0x22 id，此处要去掉0x22这个字节
			var data = cmd.TxData.Skip(1).ToArray();
			
			_debug_print_switch = false;

			Add(_did);
			// data is TxData minus its first byte, so the remaining bytes of the wrapped read
			// request follow 0xF004 as the routine payload.
			Add(data);
		}
	}
	
	public class UDSRoutingServiceShuntAutoCalibrate : UDSRoutingServiceStartBase
	{
		public static readonly UInt16 _did = 0xF001;

		public UDSRoutingServiceShuntAutoCalibrate()
		{
			_debug_print_switch = false;

			Add(_did);
		}
	}
	
	public class UDSRoutingServiceHallSmallCalibrate : UDSRoutingServiceStartBase
	{
		public static readonly UInt16 _did = 0xF002;

		public UDSRoutingServiceHallSmallCalibrate()
		{
			_debug_print_switch = false;

			Add(_did);
		}
	}
	
	public class UDSRoutingServiceHallLargeCalibrate : UDSRoutingServiceStartBase
	{
		public static readonly UInt16 _did = 0xF003;

		public UDSRoutingServiceHallLargeCalibrate()
		{
			_debug_print_switch = false;

			Add(_did);
		}
	}
	
	public class UDSRoutingServiceFlashErase : UDSRoutingServiceStartBase
	{
		public UDSRoutingServiceFlashErase()
		{
			_debug_print_switch = false;

			Add((UInt16)0xF005);
			// One option byte follows id 0xF005, so the request is 0x31, 0x01, the two id bytes,
			// 0x03.
			Add((byte)0x03);
		}
	}
	
	
	public class UDSRoutingServiceExternFlashErase : UDSRoutingServiceStartBase
	{
		public UDSRoutingServiceExternFlashErase()
		{
			_debug_print_switch = false;

			Add((UInt16)0xF006);
		}
	}
	
	public class UDSRoutingServiceExternFlashErase_Query : UDSRoutingServiceQueryBase
	{
		public UDSRoutingServiceExternFlashErase_Query()
		{
			_debug_print_switch = false;

			Add((UInt16)0xF006);
		}
	}
	
}
