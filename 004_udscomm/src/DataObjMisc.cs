/*
 * Decodes 16-bit raw words into scaled readings for frequency, duty cycle and efficiency. Each
 * struct is filled by its constructor or setValue, which turns the all-ones word into an N/A state
 * and any other word into raw times resolution plus offset. Callers then read the float, the
 * validity flags or one of the formatted strings. The three structs share no state beyond their
 * own static constants.
 */
using System.Runtime.InteropServices;

namespace uds_comm{
    /// <summary>
    /// One raw unit is one hertz with no offset, so a raw 1200 reads back as 1200 and prints as
    /// "1200 Hz".
    /// </summary>
    public struct udsFrequency{
        public static readonly ushort invValue = 0xFFFF ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)1;
        public const float offset = (float)0;
        
        private EnumDataFlag flag;
        private float data;
        /// <summary>
        /// In a struct constructor every field must be assigned before an instance method such as
        /// setValue can be called, so data and flag are set here first.
        /// </summary>
        public udsFrequency(ushort Data16){
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }
        public void setValue(ushort Data16){
            // Only 0xFFFF is reserved. Every other word, 0 through 65534, is accepted as a valid
            // reading.
            if( invValue != Data16){
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }else{
                set_to_na();
            }
        }
        /// <summary>
        /// A default struct has flag OK, because OK is the enum's zero value, so the flag has to be
        /// set to NA explicitly here.
        /// </summary>
        public static udsFrequency InstanceNA(){
            udsFrequency tmp = new udsFrequency();
            tmp.flag = EnumDataFlag.NA ;
            return tmp;
        }
        void set_to_na(){
            data = 0 ;
            flag = EnumDataFlag.NA ;
        }
        /// <summary>
        /// Marshal.SizeOf of the ushort sentinel gives 2, the width of the raw field.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        /// <summary>
        /// The f0 format rounds to whole hertz for display, so 49.6 prints as "50 Hz".
        /// </summary>
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0} Hz",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0}",data);
        }}
    }
    /// <summary>
    /// Each raw unit is a tenth of a percent. A raw 523 becomes 52.3 after float scaling and prints
    /// as "52.3 %" through the one-decimal format.
    /// </summary>
    public struct udsDutyCycle{
        public static readonly ushort invValue = 0xFFFF ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)0.1;
        public const float offset = (float)0;
        
        private EnumDataFlag flag;
        private float data;

        public udsDutyCycle(ushort Data16){
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(ushort Data16){
            if( invValue != Data16){
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }else{
                set_to_na();
            }
        }
        /// <summary>
        /// An explicit NA is needed here too, because a default struct would otherwise report OK
        /// with a value of 0.
        /// </summary>
        public static udsDutyCycle InstanceNA(){
            udsDutyCycle tmp = new udsDutyCycle();
            tmp.flag = EnumDataFlag.NA ;
            return tmp;
        }
        void set_to_na(){
            data = 0 ;
            flag = EnumDataFlag.NA ;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f1} %",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f1}",data);
        }}
    }
    /// <summary>
    /// Uses the same 0.1 percent scaling and 0xFFFF sentinel as the duty cycle, with the N/A reset
    /// written inline instead of in a helper.
    /// </summary>
    public struct udsEfficiency{
        public static readonly ushort invValue = 0xFFFF ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)0.1;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private float data;

        public udsEfficiency(ushort Data16){
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(ushort Data16){
            if( invValue != Data16){
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }else{
                // Clearing data keeps Value at 0 whenever the reading is N/A.
                data = 0 ;
                flag = EnumDataFlag.NA ;
            }
        }
        /// <summary>
        /// Sets NA explicitly, because a default struct's zero flag means OK.
        /// </summary>
        public static udsEfficiency InstanceNA(){
            udsEfficiency tmp = new udsEfficiency();
            tmp.flag = EnumDataFlag.NA ;
            return tmp;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f1} %",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f1}",data);
        }}
    }
}
