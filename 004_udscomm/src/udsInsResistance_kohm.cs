/*
 * Decodes a 16-bit insulation resistance in kilohms. setValue accepts raw values up to 0xFFDC
 * (65500) as OK and treats everything above, including the 0xFFFF sentinel, as N/A with value 0.
 */
using System.Runtime.InteropServices;

namespace uds_comm{
    public struct udsInsResistance_kohm{
        public static readonly ushort invValue = 0xFFFF ;
        public static readonly ushort maxInsResistance = 0xFFDC ;
        public enum EnumDataFlag{ OK=0, NA};
        public const float resolution = (float)1;
        public const float offset = (float)0;

        private EnumDataFlag flag;
        private float data;

        public udsInsResistance_kohm(ushort Data16){
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(ushort Data16){
            // The single upper bound covers every reserved code above 65500, so 0xFFFF needs no
            // separate check.
            if( Data16 <= maxInsResistance){
                data = (Data16 * resolution) + offset ;
                flag = EnumDataFlag.OK; 
            }else{
                set_to_na();
            }
        }

        /// <summary>
        /// Builds through the constructor, so the sentinel lands above the limit and the result is
        /// N/A.
        /// </summary>
        public static udsInsResistance_kohm InstanceNA(){
            return new udsInsResistance_kohm(invValue);
        }
        void set_to_na(){
            data = 0 ;
            flag = EnumDataFlag.NA ;
        }
        /// <summary>
        /// The sentinel is a ushort, so this returns 2.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf( invValue ); } }
        public bool isDataValid{ get{ return flag == EnumDataFlag.OK ? true : false  ;} }
        public bool isDataNA{ get{ return flag == EnumDataFlag.NA ? true : false  ;} }
        public float Value{ get{ return data;}}
        public string ValueString{ get{
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0} kohm",data);
        }}
        public string ValueStringNoUnit{ get{ 
            if( isDataNA ) return "N/A" ;
            return string.Format("{0:f0}",data);
        }}
    }
}
