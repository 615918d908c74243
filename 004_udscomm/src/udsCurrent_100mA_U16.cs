/*
 * Decodes a 16-bit current in 100 mA steps and encodes it back from the kept raw word. The float
 * constructor divides by the resolution and sends the result through the same setValue
 * classification. Only the all-ones word is reserved, and it is reported as INVALID, separately
 * from N/A.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace uds_comm{
    /// <summary>
    /// A raw 125 is 12.5 A. setValue never produces the Short and Drop members.
    /// </summary>
    public struct udsCurrent_100mA_U16{
        public static readonly ushort invValue = 0xFFFF;
        public enum EnumDataFlag{ OK=0, NA, Short, Drop, INV};
        public const float resolution = (float)0.1;
        public const float offset = (float)0;

        private EnumDataFlag flag ;
        private float data;
        private ushort raw_data16;

        public udsCurrent_100mA_U16(ushort Data16){
            raw_data16 = Data16 ;
            data = 0;
            flag = EnumDataFlag.INV;
            setValue(Data16);
        }
        /// <summary>
        /// 12.5 / 0.1 may come out slightly below 125 in float arithmetic, but Convert.ToUInt16
        /// rounds to 125. Values out of range throw and are stored as invValue with the INV flag.
        /// </summary>
        public udsCurrent_100mA_U16(float fData){
            raw_data16 = 0 ;
            data = 0;
            flag = EnumDataFlag.INV;
            try{
                ushort fval = System.Convert.ToUInt16( fData / resolution );
                setValue(fval);
            }catch(System.Exception ){ setValue(invValue); }
         }
        public void setValue(ushort Data16){
            raw_data16 = Data16 ;
            // data is reset to 0 first, so an INV reading has Value 0.
            data = 0;
            if( Data16 == invValue ){
                flag = EnumDataFlag.INV;
            }else{
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }
        }
        /// <summary>
        /// Encodes the kept raw word, so an INV reading re-encodes as 0xFFFF.
        /// </summary>
        public byte[] toByteArray(bool bBigEndian=true){
            if( bBigEndian ) return BitConverter.GetBytes(raw_data16).Reverse().ToArray() ;
            else return BitConverter.GetBytes(raw_data16) ; 
        }

        /// <summary>
        /// Sets NA explicitly, because a default struct has flag OK. raw_data16 stays 0.
        /// </summary>
        public static udsCurrent_100mA_U16 InstanceNA(){
            udsCurrent_100mA_U16 tmp = new udsCurrent_100mA_U16();
            tmp.flag = EnumDataFlag.NA ;
            return tmp;
        }
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public bool isDataInv{ get{ return flag == EnumDataFlag.INV ? true : false  ;} }
        public float Value{ get{ return data;}}
        /// <summary>
        /// NA prints "N/A" and INV prints "INVALID", and both are checked before the number is
        /// formatted.
        /// </summary>
        public string ValueString{ get{ 
            if( isDataNA ) return "N/A" ;
            if( isDataInv ) return "INVALID" ;
            return string.Format("{0:f1} A",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            if( isDataInv ) return "INVALID" ;
            return string.Format("{0:f1}",data);
        }}
    }
}
