/*
 * Holds a 16-bit millisecond count with an OK or NA flag, where the invValue marker itself means
 * NA. Values come in as raw counts or as seconds, leave as two bytes in either byte order, and
 * format as milliseconds or seconds, with or without units.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;

namespace uds_comm
{
    // use for 0x1b63 Time5
    public struct udsTime5
    {
        public enum EnumDataFlag
        {
            OK = 0,
            NA = 1,
        }

        private EnumDataFlag flag;

        private UInt16 data;   

        public const float resolution = 1;
        public const float offset = 0;

        public udsTime5(UInt16 Data16)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public udsTime5(float fSeconds)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            UInt16 value_ = 0;
            try
            {
                // Seconds are scaled by 1000 and rounded by Convert.ToUInt16, so 1.5 gives 1500;
                // results outside the UInt16 range throw, and the catch stores invValue, which
                // setValue marks NA.
                value_ = Convert.ToUInt16(fSeconds * 1000);              
                setValue(value_);
            }
            catch (Exception)
            {
                setValue(invValue);
            }
        }

        public void setValue(UInt16 Data16)
        {

            data = Data16;

            // Data keeps the marker even when NA, so toByteArray still emits FF FF for it.
            if (Data16 == invValue)
            {
                flag = EnumDataFlag.NA;
                return;
            }

            flag = EnumDataFlag.OK;
        }

        public byte[] toByteArray(bool bBigEndian = true)
        {
            if (true == bBigEndian)   //bigEndian
            {
                // Reversing the machine-order bytes gives big-endian on little-endian hosts: 1500
                // (0x05DC) becomes 05 DC.
                return BitConverter.GetBytes(data).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(data);
            }
        }
        //add func
        public static udsTime5 InstanceNA()
        {
            // A default struct would read as a valid zero because OK is 0, so NA is set explicitly
            // while data stays 0.
            udsTime5 t_ = new udsTime5();
            t_.flag = EnumDataFlag.NA;
            return t_;
        }

        public static readonly UInt16 invValue = 0xffff;


        public static int SizeInBytes
        {
            get
            {
                return Marshal.SizeOf(invValue);
            }
        }

        public bool isDataValid
        {
            get { return flag == EnumDataFlag.OK; }
        }

        public bool isDataNA
        {
            get { return flag == EnumDataFlag.NA; }
        }
        /// <summary>
        /// Returns the raw millisecond count as a float, not seconds.
        /// </summary>
        public float Value
        {
            get { return data; }
        }

        public string ValueString   // show in milliseconds
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }
                return data.ToString() + " Milliseconds";
            }
        }
        public string ValueStringNoUnit
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }
                return data.ToString();
            }
        }
        public string ValueString_Second
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }

                // 1500 gives "1.500 Seconds"; the largest valid count, 65534, gives 65.534.
                float fV = (float)data / 1000;
                return string.Format("{0:f3} Seconds", fV);
            }
        }

        public string ValueString_Second_NoUnit
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }

                float fV = (float)data / 1000;
                return string.Format("{0:f3}", fV);
            }
        }
    }



}
