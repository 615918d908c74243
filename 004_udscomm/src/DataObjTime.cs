/*
 * Converts 32-bit and 16-bit raw time words into flagged values. udsTime1 counts seconds from a
 * fixed epoch and converts to and from DateTime and big- or little-endian byte arrays. udsTime3
 * and udsTime4_16 hold plain 16-bit counts in which 0xFFFF means N/A. Formatting as durations is
 * left to TimeConvertTool.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace uds_comm{
    public struct udsTime1{
        public static readonly uint invValue = 0xFFFFFFFF ;
        /// <summary>
        /// The format string has no fields that read from Now, so the parsed result is the fixed
        /// moment written in the literal. That moment is the zero point for every second count in
        /// this struct.
        /// </summary>
        private static readonly DateTime _start_dt = DateTime.Parse(DateTime.Now.ToString("2000-01-01 00:00:00")) ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)1;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private uint data;

        /// <summary>
        /// Only the all-ones word stays N/A, and data still holds it. Every other uint is stored
        /// and marked OK with no range check.
        /// </summary>
        public udsTime1(uint Data32){
            data = Data32;
            flag = EnumDataFlag.NA ;
            if( Data32 != invValue ) setValue(Data32);
        }
        /// <summary>
        /// The difference from the epoch is cast to uint, which drops any fractional second. For
        /// example, epoch plus 90.7 seconds stores 90.
        /// </summary>
        public udsTime1(DateTime dtValue){
            data = 0;
            flag = EnumDataFlag.NA ;
            setValue(dtValue);
        }
        public static DateTime convert_dt32_to_datetime(uint dt32){
            return _start_dt.AddSeconds( dt32 );
        }

        /// <summary>
        /// The array is cloned so that reversing it for big-endian input does not change the
        /// caller's array. ToUInt32 reads the first four bytes and throws if there are fewer. A
        /// null array leaves the value N/A.
        /// </summary>
        public udsTime1(byte[] btArray, bool bBigEndian=true){
            data = 0;
            flag = EnumDataFlag.NA ;
            if(  btArray != null ){
                byte[] bytes = (byte[])btArray.Clone() ;
                if( bBigEndian ) Array.Reverse(bytes);
                setValue( BitConverter.ToUInt32(bytes,0) );
            }
        }

        /// <summary>
        /// Marks any value OK, including 0xFFFFFFFF. Only the uint constructor treats the sentinel
        /// as N/A.
        /// </summary>
        public void setValue(uint Data32){
            data = Data32 ;
            flag = EnumDataFlag.OK; 
        }
        public void setValue(DateTime dtValue){
            TimeSpan ts = dtValue.Subtract(_start_dt);
            data = (uint)ts.TotalSeconds ;
            flag = EnumDataFlag.OK; 
        }
        public byte[] toByteArray(bool bBigEndian=true){
            if( bBigEndian ) return BitConverter.GetBytes(data).Reverse().ToArray() ;
            else return BitConverter.GetBytes(data) ; 
        }

        /// <summary>
        /// Sets NA explicitly, because a default struct's zero flag means OK.
        /// </summary>
        public static udsTime1 InstanceNA(){
            udsTime1 tmp = new udsTime1();
            tmp.flag = EnumDataFlag.NA ;
            tmp.data = 0;
            return tmp;
        }
        /// <summary>
        /// The sentinel is a uint, so this returns 4.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public uint Value{ get{ return data;}}
        public DateTime ValueDT{ get{ 
            return _start_dt.AddSeconds( data );
        }}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return ValueDT.ToString("yyyy-MM-dd HH:mm:ss");
        }}
        /// <summary>
        /// Treats data as a duration in seconds instead of an offset from the epoch.
        /// </summary>
        public string DeltaValueString{ get{
            if( isDataNA ) return "N/A" ;
            return TimeConvertTool.seconds_to_time_string(data);
        }}
    }
    /// <summary>
    /// Holds a raw 16-bit count that is passed unscaled to TimeConvertTool. The sentinel is kept in
    /// data even when the flag is NA.
    /// </summary>
    public struct udsTime3{
        public static readonly ushort invValue = 0xFFFF ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)1;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private ushort data;
        public udsTime3(ushort Data16){
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }
        public void setValue(ushort Data16){
            data = Data16 ;
            if( Data16 == invValue){
                flag = EnumDataFlag.NA ;
            }else{
                flag = EnumDataFlag.OK; 
            }
        }
        /// <summary>
        /// Sets NA explicitly, because a default struct would report OK with a count of 0.
        /// </summary>
        public static udsTime3 InstanceNA(){
            udsTime3 tmp = new udsTime3();
            tmp.flag = EnumDataFlag.NA ;
            return tmp;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return TimeConvertTool.seconds_to_time_string(data);
        }}
    }
    /// <summary>
    /// A raw 16-bit count displayed with an "Hours" suffix and no space, so 12 prints as "12Hours".
    /// </summary>
    public struct udsTime4_16{
        public static readonly ushort invValue = 0xFFFF ;
        public enum EnumDataFlag{ OK=0, NA}
        public const float resolution = (float)1;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private ushort data;
        public udsTime4_16(ushort Data16){
            data = Data16;
            flag = EnumDataFlag.NA ;
            if( Data16 != invValue ) setValue(Data16);
        }
        /// <summary>
        /// Convert.ToUInt16 rounds and throws for values outside 0..65535. There is no catch here,
        /// so the exception reaches the caller.
        /// </summary>
        public udsTime4_16(float fValue){
            data = 0; 
            flag = EnumDataFlag.NA;
            ushort fval = System.Convert.ToUInt16( fValue );
            setValue(fval);
        }
        public void setValue(ushort Data16){
            data = Data16 ;
            if( Data16 == invValue){
                flag = EnumDataFlag.NA ;
            }else{
                flag = EnumDataFlag.OK; 
            }
        }
        /// <summary>
        /// Encodes the stored count. On a little-endian host, 300 (0x012C) becomes {0x01, 0x2C} in
        /// big-endian mode.
        /// </summary>
        public byte[] toByteArray(bool bBigEndian=true){
            if( bBigEndian ) return BitConverter.GetBytes(data).Reverse().ToArray() ;
            else return BitConverter.GetBytes(data) ; 
        }

        /// <summary>
        /// Clears data to 0, so an N/A instance encodes as zero bytes, not as 0xFFFF.
        /// </summary>
        public static udsTime4_16 InstanceNA(){
            udsTime4_16 tmp = new udsTime4_16();
            tmp.flag = EnumDataFlag.NA ;
            tmp.data = 0; 
            return tmp;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public ushort Value{ get{ return data;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            else{ return data.ToString() + "Hours" ; }
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            else{ return data.ToString(); }
        }}
    }
}
