using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System;

namespace uds_comm
{
    public class udsByte2NoInv : udsTypeBase
    {
        private static readonly System.Type _s_type;  
        private static readonly object _s_inv_value;
        static udsByte2NoInv()
        {
            _s_type = typeof(byte);
            _s_inv_value = udsTypeBase._primitive_type_max_value_dict[_s_type];
        }

        public udsByte2NoInv() : base(_s_type, _s_inv_value) { }
        public udsByte2NoInv(byte[] buffer, int offset) : base(_s_type, _s_inv_value, buffer, offset, true) { }
        public udsByte2NoInv(byte v) : base(_s_type, _s_inv_value, new byte[] { v }, 0, true) { }

         protected override void uds_bytes_parse_post_process()
        {
            //no check about 0xff(inv)...
            _flag = enumDataFlag.ok;
        }
        
    }

    public class udsUint16v2 : udsTypeBase
    {
        private static readonly System.Type _s_type;  
        private static readonly object _s_inv_value;
        static udsUint16v2()
        {
            _s_type = typeof(ushort);
            _s_inv_value = udsTypeBase._primitive_type_max_value_dict[_s_type];
        }
        public udsUint16v2() : base(_s_type, _s_inv_value) { }
        public udsUint16v2(byte[] buffer, int offset) : base(_s_type, _s_inv_value, buffer, offset, true) { }
    }

    public class udsUint16NoInv2 : udsTypeBase
    {
        private static readonly System.Type _s_type;  
        private static readonly object _s_inv_value;
        static udsUint16NoInv2()
        {
            _s_type = typeof(ushort);
            _s_inv_value = udsTypeBase._primitive_type_max_value_dict[_s_type];
        }
        public udsUint16NoInv2() : base(_s_type, _s_inv_value) { }
        public udsUint16NoInv2(byte[] buffer, int offset) : base(_s_type, _s_inv_value, buffer, offset, true) { }


        protected override void uds_bytes_parse_post_process()
        {
            //no check about 0xff(inv)...
            _flag = enumDataFlag.ok;
        }
    }

    public struct udsByte
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly byte invValue = 255;

        byte data;
        EnumDataFlag flag;

        public udsByte(byte Data8)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data8);
        }

        public void setValue(byte Data8)
        {
            if (invValue == Data8)
            {
                flag = EnumDataFlag.NA;
                data = 0;
            }
            else
            {
                flag = EnumDataFlag.OK;
                data = Data8;
            }
        }

        public static udsByte InstanceNA() { return new udsByte{ flag = EnumDataFlag.NA, data = invValue }; }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(invValue); }
        }
        public bool isDataValid
        {
            get { return flag == EnumDataFlag.OK; }
        }
        
        public bool isDataNA
        {
            get { return flag == EnumDataFlag.NA; }
        }
        public byte Value
        {
            get { return data; }
        }
        public string ValueString
        {
            get { return isDataNA ? "N/A" : Convert.ToUInt32(data).ToString(); }
        }
        public static explicit operator byte(udsByte v)
        {
            return v.Value;
        }
    }

    public struct udsByteArray
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly byte invValue = 255;

        byte[] array;
        EnumDataFlag flag;

        public udsByteArray(byte[] u8Array, int offset, int len)
        {
            flag = EnumDataFlag.OK;
            if (null == u8Array)
            {
                flag = EnumDataFlag.NA;
                array = null;
            }
            else if (offset < u8Array.Length && len > 0)
            {
                if (offset + len > u8Array.Length)
                {
                    len = u8Array.Length - offset;
                }
                array = new byte[len];
                System.Array.Copy(u8Array, offset, array, 0, len);
            }
            else
            {
                array = new byte[0];
            }
        }

        public static udsByteArray InstanceNA() { return new udsByteArray { flag = EnumDataFlag.NA, array= new byte[0]}; }
        public int SizeInBytes
        {
            get { return isDataValid ? array.Length : 0; }
        }
        public bool isDataValid
        {
            get { return flag == EnumDataFlag.OK && null != array && 0 != array.Length; }
        }
        public bool isDataNA
        {
            get { return !isDataValid; }
        }
        public byte[] Value
        {
            get { return array; }
        }
        public string ValueString
        {
            get { return isDataNA ? "N/A" : StringConvert.ToHexString(array); }
        }
    }

    public struct udsUInt16
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly UInt16 invValue = 0xffff;

        EnumDataFlag flag;
        UInt16 data;

        public udsUInt16(System.UInt16 Data16)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(System.UInt16 Data16)
        {
            if (invValue != Data16)
            {
                data = Data16;
                flag = EnumDataFlag.OK;
            }
            else
            {
                flag = EnumDataFlag.NA;
                data = 0;
            }
        }

        public static udsUInt16 InstanceNA() { 
            udsUInt16 instance;
            instance.flag = EnumDataFlag.NA;
            instance.data = 0;
            return instance;
        }

        public static int SizeInBytes
        {
            get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue); 
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }
        
        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public UInt16 Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : data.ToString();
            }
        }
    }

    public struct udsUInt16NoInvValue
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly UInt16 invValue = 0xffff;

        EnumDataFlag flag;
        UInt16 data;

        public udsUInt16NoInvValue(System.UInt16 Data16)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data16);
        }

        public void setValue(System.UInt16 Data16)
        {
            data = Data16;
            flag = EnumDataFlag.OK;
        }

        public static udsUInt16NoInvValue InstanceNA()
        {
            udsUInt16NoInvValue instance;
            instance.flag = EnumDataFlag.NA;
            instance.data = 0;
            return instance;
        }

        public static int SizeInBytes
        {
            get {
#if NET_40
                return Marshal.SizeOf((object)invValue);
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public UInt16 Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : data.ToString();
            }
        }
    }

    public struct udsUInt32NoInvValue
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly UInt32 invValue = 0xffffffff;

        EnumDataFlag flag;
        UInt32 data;

        public udsUInt32NoInvValue(System.UInt32 Data32)
        {
            data = 0;
            flag = EnumDataFlag.NA;
            setValue(Data32);
        }

        public void setValue(System.UInt32 Data32)
        {
            data = Data32;
            flag = EnumDataFlag.OK;
        }

        public static udsUInt32NoInvValue InstanceNA()
        {
            udsUInt32NoInvValue instance;
            instance.flag = EnumDataFlag.NA;
            instance.data = 0;
            return instance;
        }

        public static int SizeInBytes
        {
            get {
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public UInt32 Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : data.ToString();
            }
        }
    }

    public struct udsU16Array
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly UInt16 invValue = 0xff;

        UInt16[] array;
        EnumDataFlag flag;

        public udsU16Array(UInt16[] u16Array, int offset, int len)
        {
            if (null != u16Array && offset < u16Array.Length && len > 0)
            {
                flag = EnumDataFlag.OK;
                if (offset + len > u16Array.Length)
                {
                    len = u16Array.Length - offset;
                }

                array = new ushort[len];
                System.Array.Copy(u16Array, offset, array, 0, len);
            }
            else
            {
                flag = EnumDataFlag.NA;
                array = null;
            }
        }

        public static udsU16Array InstanceNA() { return new udsU16Array { flag = EnumDataFlag.NA }; }

        public int SizeInBytes
        {
            get { return isDataValid ? array.Length * sizeof(UInt16) : 0; }
        }
        public bool isDataValid
        {
            get { return flag == EnumDataFlag.OK && null != array && 0 != array.Length; }
        }

        public bool isDataNA
        {
            get { return !isDataValid; }
        }
        public UInt16[] Value
        {
            get
            {
                return array;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : StringConvert.ToHexString(array);
            }
        }
    }

    public struct udsString
    {
        public enum EnumDataFlag { OK, NA }
        public static readonly byte invValue = 0xff;

        readonly char[] _array;
        EnumDataFlag _flag;

        public udsString(byte[] u8Array, int offset, int len)
        {
            if (null != u8Array && offset < u8Array.Length && len > 0)
            {
                _flag = EnumDataFlag.OK;
                if (offset + len > u8Array.Length)
                {
                    len = u8Array.Length - offset;
                }
                _array = Encoding.ASCII.GetChars(u8Array, offset, len); 
            }
            else
            {
                _flag = EnumDataFlag.NA;
                _array = null;
            }
        }

        public static udsString InstanceNA() { return new udsString { _flag = EnumDataFlag.NA }; }

        public int SizeInBytes
        {
            get { return isDataValid ? _array.Length : 0; }
        }

        public bool isDataValid
        {
            get { return _flag == EnumDataFlag.OK && null != _array && 0 != _array.Length; }
        }
        

        public bool isDataNA
        {
            get { return !isDataValid; }
        }
        
        public string Value
        {
            get { return ValueString; }
        }
        public string ValueString
        {
            get {
                if (isDataNA)
                {
                    return "N/A";
                }
                var list = new List<char>();
                for (int i = 0; i < _array.Length && 0 != _array[i]; i++)
                {
                    list.Add(_array[i]);
                }
                return new string(list.ToArray());
            }
        }
    }
    
    //common
    public struct udsIndVoltage
    {
        public enum EnumDataFlag { OK, NA, Drop, INV, }
        public static readonly UInt16 invValue = 0xffff;
        public static readonly UInt16 dropValue = 0xfffe;
        public const float resolution = 0.001f;
        public const float offset = 0f;
        public UInt16 rawData { get { return raw_data16; } }
        

        EnumDataFlag flag;
        float data;
        UInt16 raw_data16;

        public udsIndVoltage(System.UInt16 Data16)
        {
            raw_data16 = Data16;
            data = 0;
            this.flag = EnumDataFlag.INV;
            setValue(Data16);
        }
        public udsIndVoltage(float fData)
        {
            raw_data16 = 0;
            data = 0;
            this.flag = EnumDataFlag.INV;
            try
            {
                UInt16 u16 = System.Convert.ToUInt16(fData/resolution);
                setValue(u16);
            }
            catch(System.Exception)
            {
                setValue(invValue);
            }
		}
        public void setValue(UInt16 Data16)
        {
            raw_data16 = Data16;
            if (invValue == Data16)
            {
                data = 0;
                flag = EnumDataFlag.INV;
            }
            else if (dropValue == Data16)
            {
                data = 0;
                flag = EnumDataFlag.Drop;
            }
            else
            {
                data = Data16 * resolution + offset;
                flag = EnumDataFlag.OK;
            }
        }

        public byte[] toByteArray(bool bBigEndian=true)
        {
            if(bBigEndian)
            {
                return  BitConverter.GetBytes(raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(raw_data16);
            }
		}


        public static udsIndVoltage InstanceNA() { return new udsIndVoltage(invValue); }

        /// <summary>
        /// udsIndVoltage(UInt16 Data16)
        /// </summary>
        public static int SizeInBytes
        {
            get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK; 
            }
        }
        
        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }

        public bool isDrop
        {
            get { return flag == EnumDataFlag.Drop; }
        }

        public bool isDataInv
        {
            get { return flag == EnumDataFlag.INV; }
        }


        public float Value
        {
            get
            {
                return data;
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
                if (isDataInv)
                {
                    return "N/A";
                }

                if (isDrop)
                {
                    return "CycloidShed";
                }

                //f3: 14.3567 -> 14.357 ! not 14.356 !! when call uds_func_ioctrl to test output signal
                return string.Format("{0:f3} V", data);

            }
        }
        public string ValueStringNoUnit2
        {
            get
            {
                if (isDataNA)
                {
                    return "N/A";
                }
                if (isDataInv)
                {
                    return "N/A";
                }

                if (isDrop)
                {
                    return "CycloidShed";
                }

                //f3: 14.3567 -> 14.357 ! not 14.356 !! when call uds_func_ioctrl to test output signal
                return string.Format("{0:f3}", data);

            }
        }

        public string ValueStringNoUnit
        {
            get
            {
                if(	isDataNA ) 
                {
					return "N/A";
                }
                if(isDataInv )
                {
                    return raw_data16.ToString();
                }

                if(isDrop)
                {
					return "CycloidShed";
                }

                return string.Format("{0:f3}", data);
            }
        }
    }

    //common
    public struct udsIndVoltageSigned
    {
        public enum EnumDataFlag { OK, NA };
        public static readonly UInt16 invValue = 0xffff;
        public const float resolution = 0.001f;
        public const float offset = 0f;

        EnumDataFlag flag;
        float data;
        public udsIndVoltageSigned(System.UInt16 Data16)
        {
            data = 0;
            this.flag = EnumDataFlag.NA;
            setValue(Data16);
        }
        public void setValue(UInt16 Data16)
        {
            short i16 = (short)Data16;
            data = i16 * resolution + offset;
            flag = EnumDataFlag.OK;
        }

        public static udsIndVoltageSigned InstanceNA() { return new udsIndVoltageSigned { flag = EnumDataFlag.NA }; }
        void set_to_na()
        {
            data = 0;
            flag = EnumDataFlag.NA;
        }
        public static int SizeInBytes
        {
            get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public float Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : string.Format("{0:f3} V", data);
            }
        }
    };

    public struct udsGainError
    {
        public enum EnumDataFlag { OK, NA, INV }
        public static readonly UInt16 invValue = 0xffff;
        public const float resolution = 0.1f;
        public const float offset = 0f;
        public UInt16 rawData { get { return raw_data16; } }

        EnumDataFlag flag;
        private float data;
        UInt16 raw_data16;
        public udsGainError(System.UInt16 data16)
        {
            data = 0;
            this.raw_data16 = 0;
            flag = EnumDataFlag.OK;
            setValue(data16);
        }
        public udsGainError(Single fData)
        {
            this.data = 0;
            this.raw_data16 = 0;
            flag = EnumDataFlag.OK;
            try
            {
                UInt16 u16 = System.Convert.ToUInt16(fData/resolution);
                setValue(u16);
            }
            catch(System.Exception)
            {
                setValue(invValue);
            }
        }
        public void setValue(UInt16 data16)
        {
            if (invValue == data16)
            {
                this.raw_data16 = data16;
                data = data16;
                flag = EnumDataFlag.INV;
            }
            else
            {
                this.raw_data16 = data16;
                data = (float)(data16 * resolution + offset);
                flag = EnumDataFlag.OK;
            }
        }

        public byte[] toByteArray(bool bBigEndian=true)
        {
            if(bBigEndian)
            {
                return  BitConverter.GetBytes(this.raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(this.raw_data16);
            }
		}

        public static udsGainError InstanceNA()
        {
            udsGainError instance = new udsGainError();
            instance.flag = EnumDataFlag.NA;
            instance.data = udsGainError.invValue;
            instance.raw_data16 = udsGainError.invValue;

            return instance;
        }

        void set_to_na()
        {
            data = 0; raw_data16 = 0;
            flag = EnumDataFlag.NA;
        }
        public static int SizeInBytes
        {
            get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }

        public bool isDataINV
        {
            get
            {
                return flag == EnumDataFlag.INV;
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public float Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : string.Format("{0:f1} V", data);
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
                return isDataINV ? invValue.ToString() : string.Format("{0:f1}", data);
            }
        }
    };

    public struct udsVoltage2
    {
        public enum EnumDataFlag { OK, NA, INV };
        public static readonly UInt16 invValue = 0xffff;
        public const float resolution = 0.1f;
        public const float offset = 0f;
        public UInt16 rawData { get { return raw_data16; } }

        EnumDataFlag flag;
        private float data;
        UInt16 raw_data16;
        public udsVoltage2(System.UInt16 data16)
        {
            data = 0;
            this.raw_data16 = 0;
            flag = EnumDataFlag.OK;
            setValue(data16);
        }
        public udsVoltage2(Single fData)
        {
            this.data = 0;
            this.raw_data16 = 0;
            flag = EnumDataFlag.OK;
            try
            {
                UInt16 u16 = System.Convert.ToUInt16(fData/resolution);
                setValue(u16);
            }
            catch(System.Exception)
            {
                setValue(invValue);
            }
        }
        public void setValue(UInt16 Data16)
        {
            if(  invValue == Data16)
            {
                this.raw_data16 = Data16;
                data = Data16;
                flag = EnumDataFlag.INV;
            }
            else
            {
                this.raw_data16 = Data16;
                data = (float) (Data16 * resolution + offset);
                flag = EnumDataFlag.OK;
            }
        }

        public byte[] toByteArray(bool bBigEndian=true)
        {
            if(bBigEndian)
            {
                return  BitConverter.GetBytes(this.raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(this.raw_data16);
            }
		}

        public static udsVoltage2 InstanceNA()
        {
            udsVoltage2 instance = new udsVoltage2();
            instance.flag = EnumDataFlag.NA;
            instance.data = udsVoltage2.invValue;
            instance.raw_data16 = udsVoltage2.invValue;

            return instance;
        }

        void set_to_na()
        {
            data = 0; raw_data16 = 0;
            flag = EnumDataFlag.NA;
        }
        public static int SizeInBytes
        {
            get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK; 
            }
        }
        
        public bool isDataINV
        {
            get
            {
                return flag == EnumDataFlag.INV; 
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public float Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : string.Format("{0:f1} V", data);
            }
        }

        public string ValueString2
        {
            get
            {
                return (isDataNA || isDataINV) ? "N/A" : string.Format("{0:f1} V", data);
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
                return isDataINV ?  invValue.ToString() : string.Format("{0:f1}", data);
            }
        }
    };

    //common
    public struct udsCapacity1
    {
        public enum EnumDataFlag { OK, NA, INV };
        public static readonly UInt16 invValue = 0xffff;
        public const float resolution = 0.1f;
        public const float offset = 0f;

        EnumDataFlag flag;
        float data;
        UInt16 raw_data16;
        public udsCapacity1(System.UInt16 Data16)
        {
            raw_data16 = 0;
            data = 0;
            this.flag = EnumDataFlag.INV;
            setValue(Data16);
        }
        public udsCapacity1(Single fValue)
        {
            raw_data16 = 0;
            data = 0;
            this.flag = EnumDataFlag.INV;
            try
            {
                UInt16 u16 = System.Convert.ToUInt16(fValue/resolution);
                setValue(u16);
            }
            catch(System.Exception)
            {
                setValue(invValue);
            }
        }
        public void setValue(UInt16 Data16)
        {
            if (Data16 == invValue)
            {
                data = raw_data16 = Data16;
                flag = EnumDataFlag.INV;
            }
            else
            {
                this.raw_data16 = Data16;
                data = Data16 * resolution + offset;
                flag = EnumDataFlag.OK;
            }
        }

        public byte[] toByteArray(bool bBigEndian=true)
        {
            if(bBigEndian)
            {
                return  BitConverter.GetBytes(this.raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(this.raw_data16);
            }
		}

        public static udsCapacity1 InstanceNA() { return new udsCapacity1 { flag = EnumDataFlag.NA, data = 0 }; }
        void set_to_na()
        {
            this.data = 0;
            this.flag = EnumDataFlag.NA;
        }
        public static int SizeInBytes
		{
			get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
		}
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }
        
        public bool isDataInv
        {
            get
            {
                return flag == EnumDataFlag.INV;
            }
        }

        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public float Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                if(isDataNA) 
                {
                   return "N/A";
                }
                return string.Format("{0:f1} Ah", data);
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
                return isDataInv ? raw_data16.ToString() : string.Format("{0:f1}", data);
            }
        }
    }

    //common
    public struct udsCapacity2
    {
        public enum EnumDataFlag { OK, NA };
        public static readonly UInt16 invValue = 0xffff;
        public const float resolution = 0.1f;
        public const float offset = 0f;

        EnumDataFlag flag;
        float data;

        public udsCapacity2(System.UInt16 Data16)
        {
            data = 0;
            this.flag = EnumDataFlag.NA;
            setValue(Data16);
        }
        public void setValue(UInt16 Data16)
        {
            data = Data16 * resolution + offset;
            flag = EnumDataFlag.OK;
        }

        public static udsCapacity2 InstanceNA() { return new udsCapacity2 { flag = EnumDataFlag.NA, data = 0 }; }
        void set_to_na()
        {
            this.data = 0;
            this.flag = EnumDataFlag.NA;
        }
        public static int SizeInBytes
        {
			get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK;
            }
        }
        
        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }
        public float Value
        {
            get
            {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                return isDataNA ? "N/A" : string.Format("{0:f1} Ah", data);
            }
        }
    };

    //common
    public struct udsCurrent_100mA
    {
        public enum EnumDataFlag { OK, NA, Short, Drop ,INV};
        public static readonly Int16 invValue = -32768;
        public static readonly Int16 shortValue = -32767;
        public static readonly Int16 dropValue = -32766;
        public const float resolution = 0.1f;
        public const float offset = 0f;

        EnumDataFlag flag;
        float data;
        UInt16 raw_data16;
        public udsCurrent_100mA(System.UInt16 Data16)
        {
            raw_data16 = Data16;
            data = 0;
            this.flag = EnumDataFlag.INV;
            setValue(Data16);
        }
        public udsCurrent_100mA(Single fData)
        {
            raw_data16 = 0; data = 0;
            this.flag = EnumDataFlag.INV;
            try
            {
                UInt16 u16 = unchecked((UInt16)System.Convert.ToInt16(fData/resolution));
                setValue(u16);
            }
            catch(System.Exception)
            {
                setValue(unchecked((UInt16)invValue));
            }
        }
        public void setValue(UInt16 Data16)
        {
            raw_data16 = Data16;
            data = 0;
            //test for INV, Short, and Drop
            Int16 i16 = (Int16)Data16;
            if (i16 == invValue)
            {
                flag = EnumDataFlag.INV;
            }
            else if (i16 == shortValue)
            {
                flag = EnumDataFlag.Short;
            }
            else if (i16 == dropValue)
            {
                flag = EnumDataFlag.Drop;
            }
            else
            {
                data = i16 * resolution + offset;
                flag = EnumDataFlag.OK;
            }
        }

        public byte[] toByteArray(bool bBigEndian=true)
        {
            if(bBigEndian)
            {
                return  BitConverter.GetBytes(this.raw_data16).Reverse().ToArray();
            }
            else
            {
                return BitConverter.GetBytes(this.raw_data16);
            }
		}

        public static udsCurrent_100mA InstanceNA() { return new udsCurrent_100mA { flag = EnumDataFlag.NA }; }

        public static int SizeInBytes
        {
			get { 
#if NET_40
                return Marshal.SizeOf((object)invValue); 
#else
                return Marshal.SizeOf(invValue);
#endif
            }
        }
        public bool isDataValid
        {
            get
            {
                return flag == EnumDataFlag.OK; 
            }
        }
        
        public bool isDataNA
        {
            get
            {
                return flag == EnumDataFlag.NA;
            }
        }

        public bool isDataShort
        {
            get
            {
                return flag == EnumDataFlag.Short;
            }
        }

        public bool isDataDrop
        {
            get
            {
                return flag == EnumDataFlag.Drop;
            }
        }

        public bool isDataInv
        {
            get
            {
                return flag == EnumDataFlag.INV;
            }
        }

        public float Value
        {
            get {
                return data;
            }
        }
        public string ValueString
        {
            get
            {
                if (isDataNA) {
                    return "N/A";
                }
                if (isDataShort)
                {
                    return "Short";
                }
                if (isDataDrop)
                {
                    return "Drop";
                }
                if (isDataInv)
                {
                    return "INVALID";
                }

                return string.Format("{0:f1} A", data);
            }
        }

        public string ValueStringNoUnit2
        {
            get
            {
                if (isDataNA) {
                    return "N/A";
                }
                if (isDataShort)
                {
                    return "Short";
                }
                if (isDataDrop)
                {
                    return "Drop";
                }
                if (isDataInv)
                {
                    return "INVALID";
                }

                return string.Format("{0:f1}", data);
            }
        }

        public string ValueStringNoUnit
        {
            get
            {
                if(isDataNA) {
                  return "N/A";
                }
                if (isDataInv) 
                {
                   return "INVALID";
                }
                if (isDataShort) 
                {
                   return "Short";
                }
                if (isDataDrop) 
                {
                   return "Drop";
                }

                return string.Format("{0:f1}", data); 
            }
        }
    };
}
