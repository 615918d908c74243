using System;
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
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attrs.Length > 0 ? attrs[0].Description : value.ToString();
        }
    }
}
