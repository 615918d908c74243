/*
 * Sizes and fills objects from a byte buffer by reflection, and supplies display attributes and a
 * fault-label translator. Only fields marked streamFillAttribute take part. A class object's
 * marked fields are visited in the order get_filtered_order_fields returns, primitives are decoded
 * through binaryReaderEx at a running offset, arrays and List<T> go element by element, and other
 * classes recurse. Sizing and filling walk the same fields in the same order, so while array and
 * list lengths stay fixed the reported size equals the bytes a fill consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using stringSupport;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing
{
	#region util methods for class(DriverInfoSectionEntry)
	class util
	{
		/// <summary>
		/// Maps four known fault labels to resource keys and returns the localized text. "INVALID"
		/// is looked up as its own key, and any other label comes back unchanged.
		/// </summary>
		public static string filterI18n(string s)
		{
			if (s == "CycloidShed")
			{
				return ResourceCulture.GetString("CYCLOID_SHEDDING");
			}
			else if (s == "Short")
			{
				return ResourceCulture.GetString("SHORT");
			}
			else if (s == "Drop")
			{
				return ResourceCulture.GetString("DROP");
			}
			else if (s == "Temperature Sense Short")
			{
				return ResourceCulture.GetString("TEMPERATURE_SENSE_SHORT");
			}
			else if (s == "INVALID")
			{
				return ResourceCulture.GetString(s);
			}

			return s;
		}

	}
	#endregion

	#region custom attribute

	[System.AttributeUsageAttribute(System.AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class orderDisplayAttribute : Attribute
	{
		readonly int _order;
		readonly string _display_name;
		readonly string _ole_data_type;

		public orderDisplayAttribute(string displayName, int order = 0)
		{
			this._display_name = displayName;
			this._ole_data_type = "string";
			this._order = order;
		}
		public orderDisplayAttribute(string displayName, string dataType, int order = 0)
		{
			this._display_name = displayName;
			this._ole_data_type = dataType;
			this._order = order;
		}

		public int order
		{
			get { return this._order; }
		}

		public string displayName
		{
			get { return this._display_name; }
		}

		public string oleDataType
		{
			get { return this._ole_data_type; }
		}
	}

	/// <summary>
	/// Marker only: get_filtered_order_fields checks it on fields, and a field without it is
	/// neither sized nor filled.
	/// </summary>
	[System.AttributeUsageAttribute(System.AttributeTargets.Property|System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class streamFillAttribute : Attribute
	{
		public streamFillAttribute()
		{
		}
	}

	public static class skipParsingAttribHelper
	{
		/// <summary>
		/// Returns true when fi carries streamFillAttribute, directly or inherited, and false for a
		/// null fi; bindingFlags does not affect the result.
		/// </summary>
		public static bool findSkipParsingAttrib(this FieldInfo fi, BindingFlags bindingFlags)
		{
			return (null != fi) ? fi.IsDefined(typeof(streamFillAttribute), true) : false;
		}
	}

	#endregion

	public static class binaryReaderEx
	{
		/// <summary>
		/// Decodes one value of the given type at offset with the Big converter; callers check the
		/// buffer length first. Types not listed throw ArgumentException.
		/// </summary>
		public static object readFromBytes(Type type, byte[] buffer, int offset)
		{
			if (type == typeof(byte))
			{
				return buffer[offset];
			}
			else if (type == typeof(sbyte))
			{
				// The byte is reinterpreted, so 0xFF becomes -1.
				return (sbyte)buffer[offset];
			}
			else if (type == typeof(bool))
			{
				return endian_conversion.EndianBitConverter.Big.ToBoolean(buffer, offset);
			}
			else if (type == typeof(char))
			{
				return endian_conversion.EndianBitConverter.Big.ToChar(buffer, offset);
			}
			else if (type == typeof(short))
			{
				return endian_conversion.EndianBitConverter.Big.ToInt16(buffer, offset);
			}
			else if (type == typeof(int))
			{
				return endian_conversion.EndianBitConverter.Big.ToInt32(buffer, offset);
			}
			else if (type == typeof(long))
			{
				return endian_conversion.EndianBitConverter.Big.ToInt64(buffer, offset);
			}
			else if (type == typeof(ushort))
			{
				return endian_conversion.EndianBitConverter.Big.ToUInt16(buffer, offset);
			}
			else if (type == typeof(uint))
			{
				return endian_conversion.EndianBitConverter.Big.ToUInt32(buffer, offset);
			}
			else if (type == typeof(ulong))
			{
				return endian_conversion.EndianBitConverter.Big.ToUInt64(buffer, offset);
			}
			else if (type == typeof(float))
			{
				return endian_conversion.EndianBitConverter.Big.ToSingle(buffer, offset);
			}
			else if (type == typeof(double))
			{
				return endian_conversion.EndianBitConverter.Big.ToDouble(buffer, offset);
			}
			else if (type == typeof(decimal))
			{
				return endian_conversion.EndianBitConverter.Big.ToDecimal(buffer, offset);
			}

			throw new ArgumentException();
		}
	}

	public static class dataUploadStreamParseSupport
	{
		#region private behavior of parsing object
		private static bool is_primitive(this Type type)
		{
			// True for built-in numeric types, bool and char. Decimal, enums and structs are not
			// primitive, so they fall through to the marked-field walk.
			return type.IsValueType & type.IsPrimitive;
		}
		private static bool is_generic_type(this Type type)
		{
			return type.IsGenericType;
		}
		private static bool is_generic_list_type(this Type type)
		{
			if (false == type.is_generic_type()) return false;
			return type.GetGenericTypeDefinition() == typeof(List<>);
		}
		private static bool is_stream_fill_member(this FieldInfo fi)
		{
			return fi.IsDefined(typeof(streamFillAttribute), true);
		}

		/// <summary>
		/// find all of FieldInfo of origin object's type, 
		/// return the order FieldInfo[], the order field are arranged in class(definition order by default)
		/// </summary>
		/// <param name="originalObject">intended object</param>
		/// <param name="bindingFlags">binding flags to find fields</param>
		/// <returns>order FieldInfo[]</returns>
		private static IEnumerable<FieldInfo> get_filtered_order_fields(object originalObject, BindingFlags bindingFlags)
		{
			// Sorted by the numeric value of each field's runtime handle and materialised once.
			// Sizing and filling both call this, so they see the fields in the same order.
			return originalObject.GetType().GetFields(bindingFlags).Where(is_stream_fill_member)
				.OrderBy(f => f.FieldHandle.Value.ToInt64())
				.ToArray()
				;
		}

		#endregion
		
		#region class object requirement
		/// <summary>
		/// Sums the marshalled size of every primitive reached through marked fields, arrays and
		/// lists; null, strings and non-List generics add 0. Example: marked fields ushort, uint
		/// and a byte[3] give 2 + 4 + 3 = 9. A bool counts 4, since Marshal.SizeOf reports its
		/// marshalled size.
		/// </summary>
		public static int getSizeOfPrimitive(this object originalObject)
		{
			return internal_get_size_primitive(originalObject, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Returns the bytes consumed, or -1 if the buffer ran short. The object is passed by value
		/// here, so only changes made to its fields reach the caller; a boxed primitive or struct
		/// passed directly is filled on a copy.
		/// </summary>
		public static int setValueOfPrimitive(this object originalObject, byte[] buffer, int offset)
		{
			return internal_set_value_primitive(ref originalObject, buffer, offset, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		#endregion

		#region internal get size of primitive
		private static int internal_get_size_primitive(this object originalObject, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		{
			if (null == originalObject)
			{
				return 0;
			}

			var t = originalObject.GetType();

			if (t == typeof(string))
			{
				return 0;
			}

			if (t.is_primitive())
			{
				return Marshal.SizeOf(t);
			}
			else if (t.IsArray)
			{
				return internal_get_array_size_primitive((Array)originalObject, bindingFlags);
			}
			else if (t.is_generic_list_type())
			{
				return internal_get_generic_size_primitive(originalObject, bindingFlags);
			}
			else if (t.is_generic_type())
			{
				return 0;
			}

			return get_filtered_order_fields(originalObject, bindingFlags).Select(fieldInfo => fieldInfo.GetValue(originalObject)).Select(originalFieldValue => internal_get_size_primitive(originalFieldValue, bindingFlags)).Sum();
		}

		private static int internal_get_array_size_primitive(this Array originalObject, BindingFlags bindingFlags)
		{
			if (null == originalObject || originalObject.Length <= 0)
			{
				return 0;
			}

			return originalObject.Cast<Object>().Sum(element => internal_get_size_primitive(element, bindingFlags));
		}

		private static int internal_get_generic_size_primitive(this object originalObject, BindingFlags bindingFlags)
		{
			var listObject = originalObject as System.Collections.IList;
			if (null == listObject)
			{
				return 0;
			}

			return listObject.Cast<object>().Sum(obj => internal_get_size_primitive(obj, bindingFlags));
		}
		#endregion

		#region internal set value primitive

		private static int internal_set_value_primitive(ref object originalObject, byte[] buffer, int offset, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		{
			if (null == originalObject)
			{
				return 0;
			}

			var originalType = originalObject.GetType();

			if (originalType == typeof(string))
			{
				return 0;
			}

			// primitive
			if (originalType.is_primitive())
			{
				int size = Marshal.SizeOf(originalObject);
				// Example: a uint at offset 6 in an 8-byte buffer needs 4 + 6 = 10 bytes, so the
				// result is -1 and nothing is read.
				if (null == buffer || buffer.Length < size + offset)
				{
					return -1;
				}

				originalObject = binaryReaderEx.readFromBytes(originalType, buffer, offset);
				return size;
			}
			// array
			else if (originalType.IsArray)
			{
				return internal_set_array_value_primitive((Array)originalObject, buffer, offset, bindingFlags);
			}
			// list
			else if (originalType.is_generic_list_type())
			{
				return internal_set_generic_list_value_primitive(originalObject, buffer, offset, bindingFlags);
			}
			// other generic type is not supported
			else if (originalType.is_generic_type())
			{
				return 0;
			}

			int size_to_read = 0;
			var fields = get_filtered_order_fields(originalObject, bindingFlags);
			foreach (FieldInfo originalFieldInfo in fields)
			{
				object originalFieldValue = originalFieldInfo.GetValue(originalObject);
				// The offset advances by the bytes consumed so far, so fields are packed back to
				// back with no padding.
				int ret_size = internal_set_value_primitive(ref originalFieldValue, buffer, offset + size_to_read, bindingFlags);
				if (ret_size < 0)
				{
					return -1;
				}

				size_to_read += ret_size;
				// Needed because GetValue returns a boxed copy for primitive and struct fields. A
				// class field was filled in place and is set back to the same reference.
				originalFieldInfo.SetValue(originalObject, originalFieldValue);
			}

			return size_to_read;
		}

		private static int internal_set_array_value_primitive(Array originalObject, byte[] buffer, int offset, BindingFlags bindingFlags)
		{
			if (null == originalObject || originalObject.Length <= 0)
			{
				return 0;
			}

			int size_to_read = 0;
			for (int i = 0; i < originalObject.Length; i++)
			{
				// Each element is replaced by a fresh instance of its current runtime type, so a
				// null element throws, and the array's existing length sets how many are read.
				// Example: a ushort[3] at offset 10 reads offsets 10, 12 and 14 and returns 6.
				object element = Activator.CreateInstance(originalObject.GetValue(i).GetType());

				int ret_size = internal_set_value_primitive(ref element, buffer, offset + size_to_read, bindingFlags);
				if (ret_size < 0)
				{
					return -1;
				}

				originalObject.SetValue(element, i);

				size_to_read += ret_size;
			}

			return size_to_read;
		}

		private static int internal_set_generic_list_value_primitive(object originalObject, byte[] buffer, int offset, BindingFlags bindingFlags)
		{
			if (null == originalObject)
			{
				return 0;
			}

			int size_to_read = 0;

			var listObject = (System.Collections.IList)originalObject;

			for (int i = 0; i < listObject.Count; i++)
			{
				// As with arrays, the list's current Count sets how many elements are read, and
				// each is replaced by a new filled instance of its runtime type.
				object element = Activator.CreateInstance(listObject[i].GetType());

				int ret_size = internal_set_value_primitive(ref element, buffer, offset + size_to_read, bindingFlags);
				if (ret_size < 0)
				{
					return -1;
				}

				size_to_read += ret_size;
				listObject[i] = element;
			}

			return size_to_read;
		}
		#endregion
	}
}
