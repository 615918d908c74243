/*
 * Declares the uploaded record types that the exporter turns into rows: a base class with a record
 * timestamp, and two concrete records, device information and device list. Their raw fields,
 * marked streamFill, are exposed as string properties. orderDisplay on a property gives its column
 * header, optional data type and position; unmarked properties, fields, and nested types reached
 * only through fields stay out of the export. The device-list record holds a variable number of
 * entries, sized from its count field by updateInstanceSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Newtonsoft.Json;

using System.Text.RegularExpressions;


using uds_comm;

namespace modules.data_upload.data_parsing
{
    /// <summary>
    /// Under opt-in member serialization, Newtonsoft.Json writes only members explicitly marked for
    /// serialization.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class dataUploadRecordBase
    {
        public virtual int getDataSize() 
        {
            return dataUploadStreamParseSupport.getSizeOfPrimitive(this);
        }

        /// <summary>
        /// False by default; only the device-list record returns true and rebuilds its list in
        /// updateInstanceSize.
        /// </summary>
        public virtual bool hasVariableLengthData { get { return false; } }
        public virtual bool saveFilterOut         { get { return false; } }
        public virtual bool displayfilterOut      { get { return false; } }

        /// <summary>
        /// Does nothing here, because the base record has no variable-length part.
        /// </summary>
        public virtual void updateInstanceSize()
        {
        }

        /// <summary>
        /// Each derived constructor sets this value, and typeId reads it.
        /// </summary>
        protected UInt16 _type_id = new UInt16();

        public UInt16 typeId { get { return _type_id; } }


        /// <summary>
        /// Raw 32-bit record time; recDateTime converts it with udsTime1.
        /// </summary>
        internal UInt32 _record_time;


        /// <summary>
        /// Order 100 makes the timestamp the first column of every record, ahead of the derived
        /// records' columns, which start at 200. The format uses a 24-hour clock with seconds.
        /// </summary>
        [orderDisplay("DATETIME", "datetime", 100)]
        public string recDateTimeStr { get { return recDateTime.ToString("yyyy-MM-dd HH:mm:ss"); } }

        public DateTime recDateTime   { get { return udsTime1.convert_dt32_to_datetime(_record_time); } }
        public UInt32   recDateTime32 { get { return _record_time; } }
    }

    [DescriptionAttribute("DEVICE_INFO")]
    [JsonObject(MemberSerialization.OptIn)]
    public class dataUploadRecordBcuInfo : dataUploadRecordBase
    {
        public dataUploadRecordBcuInfo()
        {
            _type_id = 129;
        }

        [orderDisplay("CUSTOM_INFORMATION_VERSION", 200)]
        public string userDefinedInfoVer { get { return _user_defined_info_ver.ToString(); } }

        [orderDisplay("FW_ADDRESS_SPACE", "number", 300)]
        public string firmwareAddressSpace { get { return _fw_address_space.ToString(); } }

        /// <summary>
        /// Has no orderDisplay attribute, so it is left out of the export.
        /// </summary>
        public string runTimeEllapsed
        {
            get
            {
                var _udsTime = new udsTime1(_run_time_elappsed);

                return _udsTime.DeltaValueString;
            }
        }

        [orderDisplay("CURRENT_RUN_MODE", 500)]
        public string runMode { get { return _bcu_run_mode.ToString(); } }

        [orderDisplay("CHARGE_DISCHARGE_NUMBERS", "digit", 600)]
        public string chargeDischargeCount { get { return _charge_discharge_times.ToString(); } }


        /// <summary>
        /// The exporter reads only properties, so it never walks into this type through the field
        /// _fwid. The FWID property below supplies the column, and order 1000 here is not used on
        /// that path.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class fwidType
        {
            [orderDisplay("FWID", 1000)]
            public string fwidString
            {
                get
                {
                    if (null != _fwid)
                    {
                        return new udsString(_fwid, 0, _fwid.Length).ValueString;
                    }
                    else
                    {
                        return udsString.InstanceNA().ValueString;
                    }
                }
            }

            /// <summary>
            /// readonly fixes only the array reference; the 16 bytes themselves can still be
            /// written.
            /// </summary>
            [streamFill]
            readonly private byte[] _fwid = new byte[16];
        }

        [orderDisplay("FWID", 700)]
        public string FWID { get { return _fwid.fwidString; } }

        [streamFill]
        protected fwidType _fwid = new fwidType();


        /// <summary>
        /// As with fwidType, this type is reachable only through a field, so the burnId property
        /// below provides the exported column.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class burnIdType
        {
            [orderDisplay("BurnID", 1100)]
            public string burnIdString
            {
                get
                {
                    if (null != _burn_id)
                    {
                        return new udsString(_burn_id, 0, _burn_id.Length).ValueString;
                    }
                    else
                    {
                        return udsString.InstanceNA().ValueString;
                    }
                }
            }

            [streamFill]
            readonly private byte[] _burn_id = new byte[16];
        }

        [orderDisplay("BurnID", 800)]
        public string burnId { get { return _burn_id.burnIdString; } }


        [streamFill]
        protected UInt16 _user_defined_info_ver       = new UInt16();

        [streamFill]
        protected Byte   _fw_address_space            = new Byte();

        [streamFill]
        protected UInt32 _run_time_elappsed           = new UInt32();

        [streamFill]
        protected Byte   _bcu_run_mode                = new Byte();

        [streamFill]
        protected UInt16 _charge_discharge_times      = new UInt16();

        [streamFill]
        protected burnIdType  _burn_id = new burnIdType();
    }


    /// <summary>
    /// Device-list record whose length depends on its device count.
    /// </summary>
    [DescriptionAttribute("DEVICE_LIST")]
    [JsonObject(MemberSerialization.OptIn)]
    public class dataUploadRecordDevList : dataUploadRecordBase
    {
        public dataUploadRecordDevList()
        {
            _type_id = 130;
        }

        public class hwidSwVerType
        {
            // 去除部分控制字符
            static private readonly Regex _re = new Regex("[\x00-\x1F\x7F]", RegexOptions.Compiled);

            /// <summary>
            /// Returns the not-available text when the array is null. The shared static regex
            /// cleans both strings, so the exported cells never hold control characters.
            /// </summary>
            [orderDisplay("HWID", 500)]
            public string hwidString
            {
                get
                {
                    string _str = null == _hwid ? udsByte.InstanceNA().ValueString : new udsByteArray(_hwid, 0, _hwid.Length).ValueString;

                    return _re.Replace(_str, "");
                }
            }
            [orderDisplay("SOFTWARE_VERSION_NUMBER", 600)]
            public string swVerString
            {
                get
                {
                    string _str = null == _swver ? udsString.InstanceNA().ValueString : new udsString(_swver, 0, _swver.Length).ValueString;

                    return _re.Replace(_str, "");
                }
            }

            [streamFill]
            readonly private byte[] _hwid = new byte[16];
            [streamFill]
            readonly private byte[] _swver = new byte[10];
        }

        /// <summary>
        /// BitConverter.ToString writes each byte as two hex digits separated by hyphens; bytes
        /// 0x4C and 0x53 give 4C-53, and the 17 bytes give 50 characters.
        /// </summary>
        [orderDisplay("VIN", 200)]
        public string vin { get { return BitConverter.ToString(_vin_code); } }

        [orderDisplay("NUMBER_OF_HARDWARE_DEVICES", "digit", 300)]
        public string devNum { get { return _dev_num.ToString(); } }

        /// <summary>
        /// Exported per element: each entry adds HWID and SOFTWARE_VERSION_NUMBER columns, which
        /// flatten_dumplicate_rename then numbers. The data-type list gets one DEVICE_INFO_LIST
        /// pair for the whole list. A null or empty list produces no columns.
        /// </summary>
        [orderDisplay("DEVICE_INFO_LIST", 400)]
        public List<hwidSwVerType> devInfoList { get { return _hwid_swver_list; } }



        public override bool hasVariableLengthData
        {
            get { return true; }
        }

        /// <summary>
        /// Replaces the list with _dev_num new entries, each with zeroed 16-byte HWID and 10-byte
        /// version buffers. A _dev_num of 0 gives an empty list, and the list stays null until this
        /// method runs.
        /// </summary>
        public override void updateInstanceSize()
        {
            _hwid_swver_list = new List<hwidSwVerType>();

            for (int i = 0; i < _dev_num; i++)
            {
                hwidSwVerType t = new hwidSwVerType();
                _hwid_swver_list.Add(t);
            }
        }

        [streamFill]
        protected Byte _dev_num = new Byte();
        /// <summary>
        /// Null until updateInstanceSize runs; the public devInfoList returns this same reference.
        /// </summary>
        [streamFill]
        protected List<hwidSwVerType> _hwid_swver_list = null;

        /// <summary>
        /// Fixed at 17 bytes; vin formats all of them.
        /// </summary>
        [streamFill]
        protected Byte[] _vin_code = new Byte[17];
    }
}
