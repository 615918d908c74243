/*
 * Represents a remote-terminal status record: supply voltage, carrier code, signal strength, error
 * rate, location area and cell id, and signed longitude and latitude stored as integers in
 * millionths of a degree. Most fields print as plain integers. The carrier code is named through
 * the DtuConfig singleton that each instance holds, and the coordinates are scaled to degrees.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>远程信息终端状态信息。</summary>
  [Description("DTU_STATE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordDtuState : dataUploadRecordBase {
    private readonly models.dtu_config.DtuConfig _dtu_config 
      = models.dtu_config.DtuConfig.getInstance();

    [streamFill]
    protected ushort _power_vol_value;

    /// <summary>电信运营商。</summary>
    [streamFill]
    protected byte _vender;

    /// <summary>信号强度。</summary>
    [streamFill]
    protected byte _intensity;

    /// <summary>误码率。</summary>
    [streamFill]
    protected byte _error_rate;

    /// <summary>位置区[lac]。</summary>
    [streamFill]
    protected ushort _lac;

    /// <summary>基站编号[ci]。</summary>
    [streamFill]
    protected ushort _ci;

    /// <summary>经度。</summary>
    [streamFill]
    protected int _longtitude;

    /// <summary>纬度。</summary>
    [streamFill]
    protected int _latitude;

    public dataUploadRecordDtuState() {
      _type_id = 0x84;
      return;
    }

    /// <summary>供电电压。</summary>
    [orderDisplay("POWER_SUPPLY_VOLTAGE_V", "number", 200)]
    public string supplyVol {
      get {
        uds_comm.udsIndVoltage val = new uds_comm.udsIndVoltage(_power_vol_value);
        return val.ValueStringNoUnit2;
      }
    }
    /// <summary>信号运营商。</summary>
    [orderDisplay("OPERATOR", 300)]
    public string vender {
      get {
        string vender = "N/A";
        // If DtuConfig.getInstance returned null, the carrier shows as N/A instead of causing an
        // exception.
        if (null != _dtu_config) {
          vender = _dtu_config.parseVender(_vender);
        }
        return vender;
      }
    }
    /// <summary>信号强度。</summary>
    [orderDisplay("SIGNAL_INTENSITY", "digit", 400)]
    public String intensity {
      get {
        return _intensity.ToString();
      }
    }
    /// <summary>误码率。</summary>
    [orderDisplay("ERROR_RATE", "digit", 500)]
    public string errorRate {
      get {
        return _error_rate.ToString();
      }
    }
    /// <summary>位置区[lac]。</summary>
    [orderDisplay("LAC", "digit", 600)]
    public string lac {
      get {
        return _lac.ToString();
      }
    }
    /// <summary>基站编号[ci]。</summary>
    [orderDisplay("CI", "digit", 700)]
    public string ci {
      get {
        return _ci.ToString();
      }
    }
    /// <summary>经度。</summary>
    [orderDisplay("LONGITUDE_DEGREE", "number", 800)]
    public string longitude {
      get {
        // Dividing by 1000000 as a float turns, for example, 121473700 into 121.4737, which {0:f3}
        // prints as 121.474 with the current culture's decimal separator. Negative values keep
        // their sign.
        float val = _longtitude / 1000000.0f;
        return String.Format("{0:f3}", val);
      }
    }
    /// <summary>纬度。</summary>
    [orderDisplay("LATITUDES_DEGREES", "number", 900)]
    public string latitude {
      get {
        // Uses the same scaling as longitude; for example, 31230400 becomes 31.230.
        float val = _latitude / 1000000.0f;
        return String.Format("{0:f3}", val);
      }
    }
  }
}
