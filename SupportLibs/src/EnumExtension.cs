/*
 * Reads enum display text from DescriptionAttribute and converts between enums, bytes and lists of
 * value and text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace support.enumextension
{
    /// <summary>
    /// 枚举扩展：取 DescriptionAttribute 的文本，没有时返回枚举名
    /// </summary>
    public static class EnumExtension
    {
        public static string Description(this Enum value)
        {
            // Null for a value with no named member, such as a combined flag or an out-of-range
            // number, which then falls back to its ToString text.
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attrs.Length > 0 ? attrs[0].Description : value.ToString();
        }

        /// <summary>
        /// 字节值转成枚举值
        /// </summary>
        public static T ToEnum<T>(this byte value)
        {
            // No range check: a byte with no matching member still yields that number as T.
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// 枚举的全部成员：键为数值，值为 Description 文本
        /// </summary>
        public static List<KeyValuePair<int, string>> ToList<T>()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            foreach (Enum item in Enum.GetValues(typeof(T)))
            {
                // Convert.ToInt32 throws OverflowException for an underlying value outside the int
                // range, such as a large uint.
                list.Add(new KeyValuePair<int, string>(Convert.ToInt32(item), item.Description()));
            }
            return list;
        }
    }
}
