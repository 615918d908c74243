/*
 * Holds a 16-bit insulation resistance alarm value in Ω/V, classified into three ranges. The
 * constructors pass through setValue, and toByteArray encodes the stored word in either byte
 * order.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace uds_comm{
    /// <summary>
    /// 0xFDE8 is 65000. Values 0..65000 are OK, 0xFFFF is INV, and 65001..65534 are N/A.
    /// </summary>
    public struct udsInsResistanceAlarm_ohmV{
        public static readonly ushort invValue = 0xFFFF ;
        public static readonly ushort maxInsResistance = 0xFDE8 ;
        public enum EnumDataFlag{ OK=0, NA, INV };

        private EnumDataFlag flag;
        private ushort data;

        public udsInsResistanceAlarm_ohmV(ushort Data16){
            data = 0;
            flag = EnumDataFlag.INV;
            setValue(Data16);
        }
        /// <summary>
        /// Convert.ToUInt16 rounds, and with no catch it throws to the caller for values outside
        /// 0..65535.
        /// </summary>
        public udsInsResistanceAlarm_ohmV(float fData){
            data = 0;
            flag = EnumDataFlag.INV;
            ushort fval = System.Convert.ToUInt16( fData );
            setValue(fval);
        }
        public byte[] toByteArray(bool bBigEndian=true){
            if( bBigEndian ) return BitConverter.GetBytes(data).Reverse().ToArray() ;
            else return BitConverter.GetBytes(data) ; 
        }

        public void setValue(ushort Data16){
            // The range test runs first, so the sentinel comparison is only reached for values
            // above 65000.
            if( Data16 <= maxInsResistance){
                data = Data16 ;
                flag = EnumDataFlag.OK; 
            }else if( Data16 == invValue){ 
                data = Data16 ;
                flag = EnumDataFlag.INV; 
            }else{
                set_to_na();
            }
        }

        /// <summary>
        /// The constructor leaves data at 0xFFFF. Only the flag is changed to NA, so toByteArray
        /// still returns {0xFF, 0xFF}.
        /// </summary>
        public static udsInsResistanceAlarm_ohmV InstanceNA(){
            udsInsResistanceAlarm_ohmV v = new udsInsResistanceAlarm_ohmV(invValue);
            v.flag = EnumDataFlag.NA;
            return v;
        }
        void set_to_na(){
            data = 0 ;
            flag = EnumDataFlag.NA ;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public bool isDataInv{ get{ return flag == EnumDataFlag.INV ? true : false  ;} }
        public ushort Value{ get{ return data;}}
        /// <summary>
        /// ValueString does not check INV, so an INV reading prints "65535 Ω/V". ValueStringNoUnit
        /// prints the sentinel as "65535".
        /// </summary>
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0} Ω/V",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            if( isDataInv ) return invValue.ToString() ;
            return string.Format("{0:f0}",data);
        }}
    }
}
