/*
 * Reads a one-byte flag as a bool, where any non-zero byte is true.
 */
using System;

using support.enumextension;
using endian_conversion;

namespace uds_comm
{
	// uint8
	public class udsBool : udsTypeBase
	{
		private static readonly Type _s_type;
		private static readonly object _s_inv_value;
		
		static udsBool()
		{
			_s_type = typeof(Byte);
			_s_inv_value = _primitive_type_max_value_dict[_s_type];
		}
		
		public udsBool() : base(_s_type, _s_inv_value)
		{
		}

		// 构造函数
		public udsBool(byte[] buffer, int offset, bool isBe=true) : 
			base(_s_type, _s_inv_value, buffer, offset, isBe)
		{
		}

		/// <summary>
		/// Parsed data is always marked ok, so a 0xFF byte is not flagged invalid and reads as
		/// true.
		/// </summary>
		override protected void uds_bytes_parse_post_process()
		{
			this._flag = enumDataFlag.ok;
		}

		// 自定义属性
		public override object value
		{
			get
			{
				{
					// A too-short buffer leaves _value at 0xFF, so value is true while isDataNa
					// holds.
					return (Byte)_value > 0;
				}
			}
		}
		
		override protected string value_to_string()
		{
			return (this.value).ToString();
		}
	}
}
