/*
 * Represents a percentage carried as a 16-bit raw count at 0.1 per count, with a flag separating
 * valid data, a not-available state and the invValue marker. Values enter as raw counts or as
 * percentages and are kept both raw and scaled. They leave as two bytes in either byte order, and
 * three text properties format them while treating the invalid state differently.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;

namespace uds_comm
{
    // SOC or SOH 
    public struct udsSOCSOH
    {
        public enum EnumDataFlag
        {
            OK = 0,
            NA = 1,
            INV = 2
        }

        public static readonly UInt16 invValue = 0xffff;



        public static int SizeInBytes
        {
            get
            {
                return Marshal.SizeOf(invValue);
            }
        }
        private EnumDataFlag flag;

        private float data;   // %  0.1 resolution 0 offset

        private UInt16 raw_data16;

        public const float resolution = 0.1f;
        public const float offset = 0;

        /// <summary>
        /// Starts as INV and lets setValue decide; raw 555 becomes 55.5 and OK, while raw invValue
        /// stays INV.
        /// </summary>
        public udsSOCSOH(UInt16 Data16)
        {
            raw_data16 = Data16;
            data = 0;
            flag = EnumDataFlag.INV;
            setValue(Data16);
        }

        public udsSOCSOH(float fData)
        {
            raw_data16 = 0;
            data = 0;
            flag = EnumDataFlag.INV;

            try
            {
                // Convert.ToUInt16 rounds to the nearest integer, so 55.5 gives about 555; results
                // outside the UInt16 range throw, and the catch stores the invalid raw value while
                // data stays 0 and the flag stays INV.
                UInt16 value_ = Convert.ToUInt16(fData / resolution);
                setValue(value_);
            }
            catch (Exception)
            {
                raw_data16 = invValue;
            }
        }

        public void setValue(UInt16 Data16)
        {
            // The invalid marker keeps the INV flag, yet data still becomes its scaled value
            // 6553.5.
            if (Data16 == invValue)
            {
                raw_data16 = invValue;
                data = Data16 * resolution + offset;
                flag = EnumDataFlag.INV;
                return;
            }

            raw_data16 = Data16;
            data = Data16 * resolution + offset;
            flag = EnumDataFlag.OK;
        }

        public byte[] toByteArray(bool bBigEndian = true)
        {
            if (true == bBigEndian)   //bigEndian
            {
                // BitConverter gives machine order, low byte first on little-endian hosts;
                // reversing yields big-endian there, so 555 (0x022B) becomes 02 2B.
                return BitConverter.GetBytes(raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(raw_data16);
            }
        }
        //add func
        public static udsSOCSOH InstanceNA()
        {
            // new udsSOCSOH() has flag OK and raw 0, so the flag is forced to NA; toByteArray then
            // gives two zero bytes.
            udsSOCSOH t_ = new udsSOCSOH();
            t_.flag = EnumDataFlag.NA;
            t_.data = 0;
            return t_;
        }

        private void set_to_na()
        {
            data = 0;
            flag = EnumDataFlag.NA;
        }
        public bool isDataValid
        {
            get { return flag == EnumDataFlag.OK; }
        }

        public bool isDataNA
        {
            get { return flag == EnumDataFlag.NA; }
        }

        public bool isDataInv
        {
            get { return flag == EnumDataFlag.INV; }
        }
        public float Value
        {
            get { return data; }
        }

        public string ValueString
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }
                // Only NA is replaced here; an INV value is formatted from Value.
                return string.Format("{0:f1}%", Value);
            }
        }

        public string ValueString2   // value=inv will show N/A
        {
            get
            {
                if (isDataNA || isDataInv)  
                {
                    return "N/A";
                }
                return string.Format("{0:f1}%", Value);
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
                if (isDataInv)
                {
                    // INV shows the raw marker as the decimal text 65535 instead of a percentage.
                    return invValue.ToString(); 
                }
                return string.Format("{0:f1}", Value);
            }
        }

    }



}
