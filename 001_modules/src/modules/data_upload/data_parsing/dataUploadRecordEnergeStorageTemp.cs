/*
 * Represents an energy-storage temperature record: subsystem count and code, a probe count, and
 * one raw byte per probe, each shown through udsTempretureGB. The probe list has no initializer,
 * so updateInstanceSize must run after the probe count is set and before tempList is read.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using uds_comm;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>能量存储装置温度数据概要。</summary>
  [Description("ENERGY_STORAGE_DEVICE_TEMPERATURE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordEnergeStorageTemp : dataUploadRecordBase {
    /// <summary>可充电储能子系统个数。</summary>
    [streamFill]
    protected byte _charge_sub_num;

    /// <summary>可充电储能子系统编码。</summary>
    [streamFill]
    protected byte _charge_sub_func_id;

    /// <summary>可充电储能温度探针总数。</summary>
    [streamFill]
    protected ushort _charge_temp_sensor_num;

    /// <summary>可充电储能探针温度列表。</summary>
    [streamFill]
    protected List<byte> _charge_temp_list;


    public dataUploadRecordEnergeStorageTemp() {
      _type_id = 0x9;
    }

    /// <summary>可充电储能子系统个数。</summary>
    [orderDisplay("NUMBER_RECHARGEABLE_ENERGY_SUBSYSTEM", "digit", 200)]
    public string chargeSubNum {
      get {
        return _charge_sub_num.ToString();
      }
    }
    /// <summary>可充电储能子系统编码。</summary>
    [orderDisplay("RECHARGEABLE_ENERGY_SUBSYSTEM_NUMBER", "digit", 300)]
    public string chargeSubId {
      get {
        return _charge_sub_func_id.ToString();
      }
    }
    /// <summary>可充电储能温度探针总数。</summary>
    [orderDisplay("RECHARGE_ENERGY_STORAGE_TEMPERATURE_PROBE_NUMBER", "digit", 400)]
    public string probNum {
      get {
        return _charge_temp_sensor_num.ToString();
      }
    }
    /// <summary>探针温度列表。</summary>
    [orderDisplay("PROBE_TEMPERATURE", "number", 500)]
    public List<string> tempList {
      get {
        // Keeps probe order and converts each byte on its own, so the list length equals the probe
        // count used when sizing.
        return _charge_temp_list.Select(x => new udsTempretureGB(x)).Select(val =>
          val.ValueStringNoUnit).ToList();
      }
    }

    public override bool hasVariableLengthData { get { return true; } }
    public override void updateInstanceSize() {
      // A count of 0 yields an empty, non-null list, so tempList then returns no entries.
      _charge_temp_list = new List<byte>();
      for (int i = 0; i < _charge_temp_sensor_num; ++i) {
        _charge_temp_list.Add(0);
      }
    }
  }
}
