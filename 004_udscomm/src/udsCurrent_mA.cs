/*
 * Decodes a signed 16-bit current with 1 mA resolution, reporting three reserved codes as N/A,
 * Short or Drop. The raw word is reinterpreted as a signed short, classified against the
 * sentinels, and otherwise scaled to amperes.
 */
using System.Runtime.InteropServices;

namespace uds_comm
{
    /// <summary>
    /// The three most negative codes are reserved: 0x8000 is N/A, 0x8001 is Short and 0x8002 is
    /// Drop. Every other code is a signed reading.
    /// </summary>
    public struct udsCurrent_mA
    {
        public static readonly short invValue = -32768;
        public static readonly short shortValue = -32767;
        public static readonly short dropValue = -32766;
        public enum EnumDataFlag { OK = 0, NA, Short, Drop };
        public const float resolution = (float)0.001;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private float data;

        public udsCurrent_mA(ushort Data16)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(ushort Data16)
        {
            // The cast keeps the bit pattern in the default unchecked context. For example, 0xFFF6
            // becomes -10 and scales to -0.010 A.
            short sval = (short)Data16;
            data = 0;
            if (sval == invValue)
            {
                flag = EnumDataFlag.NA;
            }
            else if (sval == shortValue)
            {
                flag = EnumDataFlag.Short;
            }
            else if (sval == dropValue)
            {
                flag = EnumDataFlag.Drop;
            }
            else
            {
                // Each step is one milliampere, so 1500 gives 1.5, which prints as "1.500 A".
                data = (sval * resolution) + offset;
                flag = EnumDataFlag.OK;
            }
        }

        public static udsCurrent_mA InstanceNA()
        {
            // Sets NA explicitly, because the enum's zero value is OK.
            udsCurrent_mA tmp = new udsCurrent_mA();
            tmp.flag = EnumDataFlag.NA;
            return tmp;
        }

        /// <summary>
        /// The sentinel is a short, so this returns 2.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf(invValue); } }
        public bool isDataValid { get { return flag == EnumDataFlag.OK ? true : false; } }
        public bool isDataNA { get { return flag == EnumDataFlag.NA ? true : false; } }
        public bool isDataShort { get { return flag == EnumDataFlag.Short ? true : false; } }
        public bool isDataDrop { get { return flag == EnumDataFlag.Drop ? true : false; } }
        public float Value { get { return data; } }
        public string ValueString
        {
            get
            {
                if (isDataNA) return "N/A";
                if (isDataShort) return "Short";
                if (isDataDrop) return "Drop";
                return string.Format("{0:f3} A", data);
            }
        }
    }
}
