/*
 * Holds a single byte in the udsTypeBase scheme, where 0xFF marks it invalid; the byte constructor
 * wraps v in a one-element buffer, so passing 0xFF gives isDataInv.
 */
using System;

using support.enumextension;
using endian_conversion;

namespace uds_comm
{
	public class udsByte2 : udsTypeBase
	{
		static readonly Type _s_type;
		static readonly object _s_inv_value;
		
		static udsByte2()
		{
			_s_type = typeof(Byte);
			_s_inv_value = _primitive_type_max_value_dict[_s_type];
		}
		
		public udsByte2() : base(_s_type, _s_inv_value)
		{
		}

		// 构造函数
		public udsByte2(byte[] buffer, int offset) : base(_s_type, _s_inv_value, buffer, offset, true)
		{
		}
		
		// 构造函数
		public udsByte2(byte v) : base(_s_type, _s_inv_value, new byte[] {v}, 0, true)
		{
		}
	}
}
