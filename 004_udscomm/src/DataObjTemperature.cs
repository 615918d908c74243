/*
 * Decodes temperature readings from 8-bit or 16-bit raw codes, and encodes them back. Each struct
 * keeps the raw code next to the decoded float and a status flag, so toByteArray returns exactly
 * what setValue last received. Reserved codes near the top of the byte range are mapped to N/A,
 * Drop or Short before any linear scaling is done. The float constructors run the scaling in
 * reverse and then pass the result through setValue, so both directions share one classification.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace uds_comm{
    /// <summary>
    /// Raw bytes are offset by -50 degrees: 0 gives -50, 75 gives 25, and 252 gives 202, the
    /// highest normal reading. Codes 0xFD, 0xFE and 0xFF are status codes, not temperatures.
    /// </summary>
    public struct udsTempreture{
        public static readonly byte invValue = 0xFF ;
        public static readonly byte dropValue = 0xFE ;
        public static readonly byte shortValue = 0xFD ;
        public enum EnumDataFlag{ OK=0, NA, Drop, Short};
        public const float resolution = (float)1;
        public const float offset = (float)-50;

        /// <summary>
        /// The raw byte is kept even for non-OK states, so re-encoding gives back the exact status
        /// code.
        /// </summary>
        private byte raw_data8 ;
        private EnumDataFlag flag ;
        private float data;

        public udsTempreture(byte Data8){
            raw_data8 = Data8 ;
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data8);
        }
        /// <summary>
        /// The inverse mapping is fData / 1 - (-50), so 25.0 becomes byte 75. Convert.ToByte rounds
        /// to the nearest integer and throws outside 0..255. For example, -60 gives -10, which
        /// throws and falls back to invValue (N/A). An input of 203 gives 253, which setValue then
        /// treats as Short.
        /// </summary>
        public udsTempreture(float fData){
            raw_data8 = 0 ;
            data = 0 ;
            flag = EnumDataFlag.NA;
            try{
                byte bval = System.Convert.ToByte( fData / resolution - offset );
                setValue(bval);
            }catch(System.Exception ){ setValue(invValue); }
 
        }

        /// <summary>
        /// The reserved codes are checked before scaling, so they never produce a temperature
        /// value. Each of them leaves data at 0.
        /// </summary>
        public void setValue(byte Data8){
            raw_data8 = Data8 ;
            if( invValue == Data8){
                data = 0;
                flag = EnumDataFlag.NA;
            }else if(dropValue == Data8){
                data = 0;
                flag = EnumDataFlag.Drop;
            }else if(shortValue == Data8){
                data = 0; 
                flag = EnumDataFlag.Short;
           }else{
                data = (Data8 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }
        }
        /// <summary>
        /// The endianness argument has no effect, because a one-byte value has no byte order.
        /// </summary>
        public byte[] toByteArray(bool bBigEndian=true){
            return new byte[] { raw_data8 } ;
        }

        /// <summary>
        /// Goes through the constructor, so raw_data8 is 0xFF and toByteArray returns that
        /// sentinel.
        /// </summary>
        public static udsTempreture InstanceNA(){
            return new udsTempreture(invValue);
        }

        /// <summary>
        /// The sentinel is a byte, so this returns 1.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public bool isDrop{ get{ return flag == EnumDataFlag.Drop ? true : false  ;} }
        public bool isShort{ get{ return flag == EnumDataFlag.Short ? true : false  ;} }
        public float Value{ get{ return data;}}
        /// <summary>
        /// Convert.ToInt32 on a float rounds to the nearest integer, with halves going to the even
        /// neighbour.
        /// </summary>
        public int ValueInt32{ get{ return System.Convert.ToInt32( data ) ;}}
        /// <summary>
        /// The status checks come before formatting, so a Short or Drop reading shows its own text
        /// instead of "0 ℃".
        /// </summary>
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            if( isShort ) return "Temperature Sense Short";
            if( isDrop ) return "CycloidShed";
            return string.Format("{0:f0} ℃",data);
         }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            if( isShort ) return "Temperature Sense Short";
            if( isDrop ) return "CycloidShed";
            return string.Format("{0:f0}",data);
        }}
    }
    /// <summary>
    /// Uses a -40 degree offset and reserves only 0xFF. Raw 0 reads as -40 and raw 254 as 214, and
    /// 0xFD and 0xFE are ordinary temperatures here.
    /// </summary>
    public struct udsTempretureGB{
        public static readonly byte invValue = 0xFF ;
        public enum EnumDataFlag{ OK=0, NA };
        public const float resolution = (float)1;
        public const float offset = (float)-40;

        private byte raw_data8 ;
        private EnumDataFlag flag ;
        private float data;

        public udsTempretureGB(byte Data8){
            raw_data8 = Data8 ;
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data8);
        }

        /// <summary>
        /// Any byte other than 0xFF is scaled and marked OK. The raw byte is kept for re-encoding.
        /// </summary>
        public void setValue(byte Data8){
            raw_data8 = Data8 ;
            if( invValue == Data8){
                data = 0;
                flag = EnumDataFlag.NA;
            }else{
                data = (Data8 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }
        }
        public byte[] toByteArray(bool bBigEndian=true){
            return new byte[] { raw_data8 } ;
        }

        public static udsTempretureGB InstanceNA(){
            return new udsTempretureGB(invValue);
        }

        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        public int ValueInt32{ get{ return System.Convert.ToInt32( data ) ;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0} ℃",data);
         }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0}",data);
        }}
    }
    /// <summary>
    /// The raw field is 16 bits wide, but the reserved codes are the same byte-range values 0xFF,
    /// 0xFE and 0xFD. Any other value is scaled linearly, so a raw 300 reads as 250.
    /// </summary>
    public struct udsTempreture16{
        public static readonly ushort invValue = 0xFF ;
        public static readonly ushort dropValue = 0xFE ;
        public static readonly ushort shortValue = 0xFD ;
        public enum EnumDataFlag{ OK=0, NA, Drop, Short, INV};
        public const float resolution = (float)1;
        public const float offset = (float)-50;

        private ushort raw_data16 ;
        private EnumDataFlag flag ;
        private float data;

        /// <summary>
        /// The flag starts as INV instead of NA, and setValue then reclassifies it.
        /// </summary>
        public udsTempreture16(ushort Data16){
            raw_data16 = Data16 ;
            data = 0;
            flag = EnumDataFlag.INV;
            setValue(Data16);
        }

        public udsTempreture16(float fData){
            raw_data16 = 0 ;
            data = 0 ;
            flag = EnumDataFlag.INV;
            try{
                // Convert.ToUInt16 rounds and throws outside 0..65535. For example, -60.0 gives
                // -10, which throws and stores invValue with the INV flag.
                ushort fval = System.Convert.ToUInt16( fData / resolution - offset );
                setValue(fval);
            }catch(System.Exception ){ setValue(invValue); }
 
        }

        /// <summary>
        /// Unlike the 8-bit version, the sentinel maps to INV, not NA. For status codes, data holds
        /// the code itself (255, 254 or 253) instead of 0, so Value and ValueInt32 return that
        /// code.
        /// </summary>
        public void setValue(ushort Data16){
            raw_data16 = Data16 ;
            if( invValue == Data16){
                data = invValue;
                flag = EnumDataFlag.INV;
            }else if(dropValue == Data16){
                data = dropValue; 
                flag = EnumDataFlag.Drop;
            }else if(shortValue == Data16){
                data = shortValue;
                flag = EnumDataFlag.Short;
           }else{
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }
        }
        /// <summary>
        /// BitConverter emits bytes in host order. On a little-endian host, reversing turns raw
        /// 0x0123 into {0x01, 0x23}.
        /// </summary>
        public byte[] toByteArray(bool bBigEndian=true){
            if( bBigEndian ) return BitConverter.GetBytes(raw_data16).Reverse().ToArray() ;
            else return BitConverter.GetBytes(raw_data16) ; 
        }

        /// <summary>
        /// Because the constructor classifies 0xFF as INV, the instance returned here has isDataInv
        /// true and isDataNA false.
        /// </summary>
        public static udsTempreture16 InstanceNA(){
            return new udsTempreture16(invValue);
        }

        /// <summary>
        /// The sentinel is declared as ushort, so this returns 2.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public bool isDrop{ get{ return flag == EnumDataFlag.Drop ? true : false  ;} }
        public bool isShort{ get{ return flag == EnumDataFlag.Short ? true : false  ;} }
        public bool isDataInv{ get{ return flag == EnumDataFlag.INV ? true : false  ;} }
        public float Value{ get{ return data;}}
        public int ValueInt32{ get{ return System.Convert.ToInt32( data ) ;}}
        /// <summary>
        /// INV and NA both display as "N/A", but ValueStringNoUnit shows INV as the raw number, for
        /// example "255".
        /// </summary>
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            if( isDataInv ) return "N/A" ;
            if( isShort ) return "Temperature Sense Short";
            if( isDrop ) return "CycloidShed";
            return string.Format("{0:f0} ℃",data);
         }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            if( isDataInv ) return raw_data16.ToString() ;
            if( isShort ) return "Temperature Sense Short";
            if( isDrop ) return "CycloidShed";
            return string.Format("{0:f0}",data);
        }}
    }
}
