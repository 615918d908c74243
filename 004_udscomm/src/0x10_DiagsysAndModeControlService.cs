/*
 * Builds UDS diagnostic session control requests. The base constructor runs first and puts service
 * 0x10 at the front; each subclass then adds one sub-function byte: 0x03 for extended, 0x02 for
 * programming, 0x01 for default. The shared isSuccess accepts any non-empty reply that is not
 * negative.
 */
using sky.csharp;

using uds_comm;

namespace uds_comm
{
	// 0x10
	public class UDSDiagsysAndModeControlServiceBase : UDSCommandBase
	{
		public UDSDiagsysAndModeControlServiceBase()
		{
			Add((byte)0x10);
		}

		public virtual bool isSuccess()
		{
			if (_rx_buffer == null || _rx_buffer.Length <= 0)
			{
				return false;
			}

			if (isNegativeResponse)
			{
				return false;
			}
			
			return true;
		}
	}

	public class UDSDefaultModeToDiagsysExtMode : UDSDiagsysAndModeControlServiceBase
	{
		public UDSDefaultModeToDiagsysExtMode()
		{
			_debug_print_switch = false;

			Add((byte)0x03);
		}
	}

	public class UDSDiagsysExtModeToProgMode : UDSDiagsysAndModeControlServiceBase
	{
		public UDSDiagsysExtModeToProgMode()
		{
			_debug_print_switch = false;

			Add((byte)0x02);
		}
	}

	public class UDSDiagsysextToDefaultMode : UDSDiagsysAndModeControlServiceBase
	{
		public UDSDiagsysextToDefaultMode()
		{
			_debug_print_switch = false;

			Add((byte)0x01);
		}
	}
}
