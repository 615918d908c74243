/*
 * Decodes one primitive value from a byte buffer and tracks whether it is usable. A subclass
 * passes its C# type and an invalid-marker value. setValue reads udsSize bytes at an offset in
 * big- or little-endian order; uds_bytes_parse_post_process then sets the flag to inv when the
 * value equals the marker and to ok otherwise. A null or too-short buffer gives the type's entry
 * in _primitive_type_max_value_dict and the na flag. ToString prints the flag's description
 * instead of the value whenever the flag is not ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

using support.enumextension;
using endian_conversion;

namespace uds_comm
{
	public class udsTypeBase
	{
		/// <summary>
		/// The default of an enum field is ok (0), which is what _flag holds before the buffer
		/// constructor's setValue assigns it.
		/// </summary>
		protected enum enumDataFlag : int
		{
			[Description("OK")]
			ok = 0,
			[Description("Invalid Value")]
			inv = 1,
			[Description("N/A")]
			na =2,
		}

		protected udsTypeBase.enumDataFlag _flag;
		protected object _value;
		protected readonly Type _type;
		protected readonly object _inv_value;


		/// <summary>
		/// Per-type fill values: the maximum for numeric and char types, and false for Boolean.
		/// Subclasses take their invalid marker from here, and setValue fills with it on short
		/// input.
		/// </summary>
		protected readonly	static Dictionary<Type, object> _primitive_type_max_value_dict =
			new Dictionary<Type, object> ()
			{
				{typeof(Byte),		Byte.MaxValue},
				{typeof(SByte),		SByte.MaxValue},
				{typeof(Boolean),	false},
				{typeof(Char),		Char.MaxValue},
				{typeof(Int16),		Int16.MaxValue},
				{typeof(Int32),		Int32.MaxValue},
				{typeof(Int64),		Int64.MaxValue},
				{typeof(UInt16),	UInt16.MaxValue},
				{typeof(UInt32),	UInt32.MaxValue},
				{typeof(UInt64),	UInt64.MaxValue},
				{typeof(Single),	Single.MaxValue},
				{typeof(Double),	Double.MaxValue},
				{typeof(Decimal),	Decimal.MaxValue},
			};
		

		
		// 构造函数
		protected udsTypeBase(Type type, object invValue)
		{
			_type		= type;
			_inv_value	= invValue;
			_flag		= enumDataFlag.na;
			// Without a buffer, the object starts as na holding the invalid marker.
			_value		= _inv_value;
		}

		// 构造函数
		protected udsTypeBase(Type type, object invValue, byte[] buffer, int offset, bool isBe=true)
		{
			_type		= type;
			_inv_value	= invValue;
			setValue(buffer, offset, isBe);
		}

		// 从数据流设置值
		public virtual void setValue(byte[] buffer, int offset, bool isBe=true)
		{
			// Needs offset plus udsSize bytes: a Byte at offset 3 reads from a 4-byte buffer,
			// while a UInt32 at offset 2 needs at least 6.
			if (buffer != null && buffer.Length >= offset + udsSize)
			{
				// 读取内容
				_value = read_from_bytes(_type, buffer, offset, isBe);
				// 后处理
				uds_bytes_parse_post_process();
			}
			else
			{
				// 初始化为全F
				_value = _primitive_type_max_value_dict[_type];
				// 无效标志
				_flag = enumDataFlag.na;
			}
		}

		// 值属性
		public virtual object value
		{
			get
			{
				return _value;
			}
		}

		// 数据无效标志
		public virtual bool	isDataInv
		{
			get
			{
				return _flag == enumDataFlag.inv;
			}
		}
		
		// 数据N/A
		public virtual bool isDataNa
		{
			get
			{
				return _flag == enumDataFlag.na;
			}
		}

		// 数据ok
		public virtual bool isDataOk
		{
			get
			{
				return _flag == enumDataFlag.ok;
			}
		}
		
		public int udsSize
		{
			get
			{
				// The size comes from the boxed invalid marker, not from _type: 1 for Boolean and
				// Marshal.SizeOf otherwise. A non-primitive marker such as Decimal throws
				// ArgumentException.
				if (is_primitive_type(_inv_value))
				{
					if (_inv_value is Boolean)
					{
						return sizeof(Boolean);
					}
					return Marshal.SizeOf(_inv_value);
				}
				throw new ArgumentException();
			}
		}
		
		

		// 从数据流解析完成之后的后处理
		virtual protected void uds_bytes_parse_post_process()
		{
			// Boxed values are compared with Equals, so the types must match: a Byte 255 read
			// against Byte.MaxValue is inv.
			if (Equals(_value, _inv_value))
			{
				_flag = enumDataFlag.inv;
			}
			else
			{
				_flag = enumDataFlag.ok;
			}
		}

		public override string ToString()
		{
			// Both inv and na print the flag's Description text rather than the stored value.
			if (this.isDataInv || isDataNa)
			{
				return _flag.Description();
			}

			return value_to_string();
		}

		protected virtual string value_to_string()
		{
			return _value.ToString();
		}
		
		
		
		

		// 从数据流读取值
		protected static object read_from_bytes(Type type, byte[] buffer, int offset, bool isBe)
		{
		    // isBe false picks the little-endian converter and true picks big-endian; Byte and
		    // SByte ignore it, and unlisted types throw ArgumentException.
		    var endianBconvert = (isBe == false) 
				? EndianBitConverter.Little 
				: EndianBitConverter.Big;

			if (type == typeof(Byte))
		    {
				return buffer[offset];
		    }
		    else if (type == typeof(SByte))
		    {
				return (SByte)buffer[offset];
		    }
		    else if (type == typeof(Boolean))
		    {
				return endianBconvert.ToBoolean(buffer, offset);
		    }
		    else if (type == typeof(Char))
		    {
				return endianBconvert.ToChar(buffer, offset);
		    }
		    else if (type == typeof(Int16))
		    {
				return endianBconvert.ToInt16(buffer, offset);
		    }
		    else if (type == typeof(Int32))
		    {
				return endianBconvert.ToInt32(buffer, offset);
		    }
		    else if (type == typeof(Int64))
		    {
				return endianBconvert.ToInt64(buffer, offset);
		    }
		    else if (type == typeof(UInt16))
		    {
				return endianBconvert.ToUInt16(buffer, offset);
		    }
		    else if (type == typeof(UInt32))
		    {
				return endianBconvert.ToUInt32(buffer, offset);
		    }
		    else if (type == typeof(UInt64))
		    {
				return endianBconvert.ToUInt64(buffer, offset);
		    }
		    else if (type == typeof(Single))
		    {
				return endianBconvert.ToSingle(buffer, offset);
		    }
		    else if (type == typeof(Double))
		    {
				return endianBconvert.ToDouble(buffer, offset);
		    }
		    else if (type == typeof(Decimal))
		    {
				return endianBconvert.ToDecimal(buffer, offset);
		    }

			throw new ArgumentException();
		}

		// 把C#的数据转换成Linux大端数组
		protected byte[] get_bytes(object value, bool isBe)
		{
			// Turns a value back into bytes; types outside the list below, Decimal included, throw
			// ArgumentException.
			if ( ! is_primitive_type(value))
			{
				throw new ArgumentException();
			}

			byte[] oVal;
		    var s_type = value.GetType();
		    if(s_type == typeof(Byte)){ 
				oVal = new byte[] {(byte) value};
		    }
		    else if(s_type == typeof(SByte)){ 
				oVal = new byte[] {(byte)(sbyte) value};
		    }
		    else if(s_type == typeof(Boolean)){ 
				oVal = new byte[] {((bool)value) ?(byte)1:(byte)0};
		    }
		    else if(s_type == typeof(Char)){ 
				oVal = new byte[] {(byte)(char) value};
			}
		    else if (s_type == typeof(UInt16))
		    {
				oVal =  BitConverter.GetBytes((UInt16)value);
		    }
		    else if (s_type == typeof(UInt32))
		    {
				oVal =  BitConverter.GetBytes((UInt32)value);
		    }
		    else if (s_type == typeof(UInt64))
		    {
				oVal =  BitConverter.GetBytes((UInt64)value);
		    }
		    else if (s_type == typeof(Int16))
		    {
				oVal =  BitConverter.GetBytes((Int16)value);
		    }
		    else if (s_type == typeof(Int32))
		    {
				oVal =  BitConverter.GetBytes((Int32)value);
		    }
		    else if (s_type == typeof(Int64))
		    {
				oVal =  BitConverter.GetBytes((Int64)value);
		    }
		    else if (s_type == typeof(Single))
		    {
				oVal =  BitConverter.GetBytes((Single)value);
		    }
		    else if (s_type == typeof(Double))
		    {
				oVal =  BitConverter.GetBytes((Double)value);
		    }
		    else{ 
				throw new ArgumentException(); 
		    }

			// BitConverter emits host order, so reversing gives big-endian on a little-endian
			// host; for example, UInt16 0x1234 becomes 12 34. Single-byte results are unaffected.
			if (isBe)
			{
				Array.Reverse(oVal);
			}
			return oVal;
		}
		
		// 判断C#类型是基础类型
		protected static bool is_primitive_type(object value)
		{
			// primitive 包含：
			// Boolean、Byte、SByte、Int16、UInt16、Int32、UInt32、Int64、UInt64、IntPtr、UIntPtr、Char、Double 和 Single
			var mType = value.GetType();
			// IsPrimitive already implies a value type; Decimal and string are not primitive, and
			// a null value throws from GetType.
			return	mType.IsPrimitive && mType.IsValueType;
		}
	}
}
