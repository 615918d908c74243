/*
 * Holds a 16-bit index with an OK or NA flag and splits it into a high-byte slave index and a
 * low-byte index for display; any value set through the constructor or setValue is OK, and only
 * InstanceNA produces NA.
 */
using System;
using System.Runtime.InteropServices;

namespace uds_comm
{

    // for IND Index data
    public struct udsIndIndex
    {
        public enum EnumDataFlag
        {
            OK = 0,
            NA = 1,
        }

        private EnumDataFlag flag;

        private UInt16 data;

        public udsIndIndex(UInt16 Data16)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(UInt16 Data16)
        {
            data = Data16;
            flag = EnumDataFlag.OK;
        }

        /// <summary>
        /// Needed because default(udsIndIndex) reads as a valid zero, since OK is the enum's 0
        /// value.
        /// </summary>
        public static udsIndIndex InstanceNA()
        {
            udsIndIndex t_;
            t_.data = 0;
            t_.flag = EnumDataFlag.NA;
            return t_;
        }

        public static readonly UInt16 invValue = 0xffff;


        public static int SizeInBytes
        {
            get
            {
                // Marshal.SizeOf of a UInt16 gives 2.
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
        public UInt16 Value
        {
            get { return data; }
        }

        public UInt16 SlaveIndex
        {
            get { return (UInt16)(data >> 8); }
        }

        public UInt16 IndIndex
        {
            get
            {
                return (UInt16)(data & 0xff);
            }
        }

        public string ValueString
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }
                // For data 0x0203 the slave index is 2 and the index is 3, shown as "2| 3".
                return SlaveIndex + "| " + IndIndex;
            }
        }
    }



}
