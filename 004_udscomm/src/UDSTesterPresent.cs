using sky.csharp;

using uds_comm;

namespace uds_comm
{
	// 摇一摇
	public class UDSTesterPresent : UDSCommandBase
	{
		public UDSTesterPresent()
		{
			_debug_print_switch = false;

			// service id
			Add((byte)0x3E);

			// sub service id
			Add((byte)0x00);
		}
	}
}
