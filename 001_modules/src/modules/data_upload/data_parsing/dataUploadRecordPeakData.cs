/*
 * Represents an extreme-values record covering the highest and lowest cell voltage and the highest
 * and lowest probe temperature. Each of the four carries a subsystem number, a cell or probe
 * serial number, and the raw value. All fields are scalars, so unlike the list-bearing records
 * this class does not override hasVariableLengthData or updateInstanceSize. Identifiers are shown
 * as plain integers, voltages go through udsIndVoltage, and temperatures go through udsTempreture
 * after an offset-and-clamp step.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System.ComponentModel;
using uds_comm;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>极值数据概要。</summary>
  [Description("EXTREMUM_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordPeakData : dataUploadRecordBase {
    /// <summary>单体电池最高电压子系统号概要。</summary>
    [streamFill]
    protected byte _vol_high_peak_sub_sys_id;//“单体电池最高电压子系统号”概要
    /// <summary>单体电池最高电压序列号概要。</summary>
    [streamFill]
    protected byte _vol_high_peak_id;
    /// <summary>单体电池最高电压。</summary>
    [streamFill]
    protected ushort _vol_high_peak_value;//“单体电池最高电压”概要
    /// <summary>单体电池最低电压子系统号概要。</summary>
    [streamFill]
    protected byte _vol_low_peak_sub_sys_id;//“单体电池最低电压子系统号”概要
    /// <summary>单体电池最低电压序列号概要。</summary>
    [streamFill]
    protected byte _vol_low_peak_id;
    /// <summary>单体电池最低电压。</summary>
    [streamFill]
    protected ushort _vol_low_peak_value;//“单体电池最低电压”概要
    /// <summary>单体电池电压最高温度子系统号概要。</summary>
    [streamFill]
    protected byte _tmp_high_peak_sub_sys_id;//“电池单体电压最高温度子系统号”概要
    /// <summary>单体电池电压最高温度探针序列号概要。</summary>
    [streamFill]
    protected byte _tmp_high_peak_id;
    /// <summary>单体电池电压最高温度。</summary>
    [streamFill]
    protected byte _tmp_high_peak_value;
    /// <summary>单体电池电压最低温度子系统号概要。</summary>
    [streamFill]
    protected byte _tmp_low_peak_sub_sys_id;//“电池单体电压最低温度子系统号”概要
    /// <summary>单体电池电压最低温度探针序列号概要。</summary>
    [streamFill]
    protected byte _tmp_low_peak_id;
    /// <summary>单体电池电压最低温度概要。</summary>
    [streamFill]
    protected byte _tmp_low_peak_value;

    public dataUploadRecordPeakData() {
      this._type_id = 0x06;
      return;
    }

    /// <summary>单体电池最高电压子系统号概要。</summary>
    [orderDisplay("MAX_BATTERY_VOLTAGE_SYBSYSTEM_NUMBER", "digit", 200)]
    public string volHighSubSysId {
      get {
        return _vol_high_peak_sub_sys_id.ToString();
      }
    }
    /// <summary>单体电池最高电压序列号概要。</summary>
    [orderDisplay("MAX_VOLTAGE_BATTERY_MONOMER_CODE", "digit", 300)]
    public string volHighId {
      get {
        return _vol_high_peak_id.ToString();
      }
    }
    /// <summary>单体电池最高电压概要。</summary>
    [orderDisplay("MAX_VOLTAGE_OF_CELL_MONOMER_V", "number", 400)]
    public string volHighPeakValue {
      get {
        // Both voltage extremes use udsIndVoltage's second text form, the same conversion the
        // energy-storage voltage record uses for single cell voltages, so the values read alike.
        udsIndVoltage ind_vol = new udsIndVoltage(_vol_high_peak_value);
        return ind_vol.ValueStringNoUnit2;
      }
    }
    /// <summary>单体电池最低电压子系统号概要。</summary>
    [orderDisplay("MIN_BATTERY_VOLTAGE_SUBSYSTEM_NUMBER", "digit", 500)]
    public string volLowSubSysId {
      get {
        return _vol_low_peak_sub_sys_id.ToString();
      }
    }
    /// <summary>单体电池最低电池序列号概要。</summary>
    [orderDisplay("MIN_VOLTAGE_BATTERY_MONOMER_CODE", "digit", 600)]
    public string volLowId {
      get {
        return _vol_low_peak_id.ToString();
      }
    }
    /// <summary>单体电池最低电压概要。</summary>
    [orderDisplay("MIN_CELL_VOLTAGE_OF_MONOMER_V", "number", 700)]
    public string volLowValue {
      get {
        udsIndVoltage ind_vol = new udsIndVoltage(_vol_low_peak_value);
        return ind_vol.ValueStringNoUnit2;
      }
    }
    /// <summary>单体电压最高温度子系统号概要。</summary>
    [orderDisplay("MAX_TEMPERATURE_SUBSYSTEM_NUMBER", "digit", 800)]
    public string tempHighSubSysId {
      get {
        return _tmp_high_peak_sub_sys_id.ToString();
      }
    }
    /// <summary>单体电压最高温度探针序列号。</summary>
    [orderDisplay("MAX_TEMPERATURE_PROBE_SEQUENCE_NUMBER", "digit", 900)]
    public string tempHighId {
      get {
        return _tmp_high_peak_id.ToString();
      }
    }
    /// <summary>单体电压最高温度概要。</summary>
    [orderDisplay("MAX_TEMPERATURE_C", "number", 1000)]
    public string tempHighValue {
      get {
        // The raw byte is raised by 10 in int arithmetic before conversion; for example, raw 40
        // becomes 50.
        int real_value = _tmp_high_peak_value + 0x0A;
        // Clamping stops the later byte cast from wrapping: raw 250 gives 260, which would cast to
        // 4, but it is held at 255 instead.
        if (real_value > 0x0FF) {
          real_value = 0x0FF;
        }
        // The shift by 10 is applied only on this path; the probe lists in the other records pass
        // raw bytes to udsTempretureGB.
        udsTempreture temp_high = new udsTempreture((byte)real_value);
        // The converted text is passed through util.filterI18n before display.
        return util.filterI18n(temp_high.ValueStringNoUnit);
      }
    }
    /// <summary>单体电压最低温度子系统号概要。</summary>
    [orderDisplay("MIN_TEMPERATURE_SUBSYSTEM_NUMBER", "digit", 1100)]
    public string tempLowSubSysId {
      get {
        return _tmp_low_peak_sub_sys_id.ToString();
      }
    }
    /// <summary>单体电压最低温度探针序列号。</summary>
    [orderDisplay("MIN_TEMPERATURE_PROBE_SERIAL_NUMBER", "digit", 1200)]
    public string tempLowProbId {
      get {
        return _tmp_low_peak_id.ToString();
      }
    }
    /// <summary>单体电压最低温度概要。</summary>
    [orderDisplay("MIN_TEMPERATURE_C", "number", 1300)]
    public string tempLowPeakValue {
      get {
        // Uses the same offset-and-clamp steps as tempHighValue. Raw 0 becomes 10, and raw 245
        // through 255 all become 255, so such values cannot be told apart in the output.
        int real_value = _tmp_low_peak_value + 0x0A;
        if (real_value > 0x0FF) {
          real_value = 0x0FF;
        }
        udsTempreture temp_low = new udsTempreture((byte)real_value);
        return util.filterI18n(temp_low.ValueStringNoUnit);
      }
    }
  }
}
