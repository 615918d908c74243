/*
 * Represents one energy-storage voltage frame: a subsystem count and code, pack voltage and
 * current, the total cell count, the index of this frame's first cell, the number of cells in this
 * frame, and that many cell voltages. Cell voltages and current pass through converter types, and
 * the marker words for short, drop and invalid current readings are swapped for localized strings.
 * The cell voltage list is sized from the per-frame count, not the total, so each record covers
 * only the cells counted from its start index.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using uds_comm;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing
{
  /// <summary>能量存储装置电压。</summary>
  [Description("ENERGY_STORAGE_DEVICE_VOLTAGE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordEnergeStorageVol : dataUploadRecordBase
  {
    /// <summary>可充电储能子系统个数。</summary>
    [streamFill]
    protected byte _charge_sub_num;

    /// <summary>可充电储能子系统编码。</summary>
    [streamFill]
    protected byte _charge_sub_func_id;

    /// <summary>可充电储能装置电压。</summary>
    [streamFill]
    protected ushort _vol;

    /// <summary>可充电储能装置电流。</summary>
    [streamFill]
    protected ushort _current;

    /// <summary>单体电池总数。</summary>
    [streamFill]
    protected ushort _ind_vol_num;

    /// <summary>本帧起始電池序号。</summary>
    [streamFill]
    protected ushort _this_start_id;

    /// <summary>本帧单体电池总数。</summary>
    [streamFill]
    protected byte _this_ind_vol_num;

    /// <summary>单体电池电压。</summary>
    [streamFill]
    private List<ushort> _ind_vol_list = new List<ushort>();

    public dataUploadRecordEnergeStorageVol()
    {
      _type_id = 0x8;
    }

    /// <summary>可充电子系统个数。</summary>
    [orderDisplay("NUMBER_RECHARGEABLE_ENERGY_SUBSYSTEM", "digit", 200)]
    public string chargeSubNum
    {
      get
      {
        return _charge_sub_num.ToString();
      }
    }

    /// <summary>可充电子系统代码。</summary>
    [orderDisplay("RECHARGEABLE_ENERGY_SUBSYSTEM_NUMBER", "digit", 300)]
    public string chargeSubId
    {
      get
      {
        return _charge_sub_func_id.ToString();
      }
    }

    /// <summary>电压。</summary>
    [orderDisplay("RECHARGEABLE_ENERGY_DEVICE_VOLTAGE_V", "number", 400)]
    public string voltage
    {
      get
      {
        udsVoltage2 vol = new udsVoltage2(_vol);
        return vol.ValueStringNoUnit;
      }
    }

    /// <summary>电流。</summary>
    [orderDisplay("RECHARGEABLE_ENERGY_DEVICE_CURRENT_A", "number", 500)]
    public string current
    {
      get
      {
        // The converter's text is either a number or one of the marker words Short, Drop or
        // INVALID; only those exact words are replaced by localized text, and any other text is
        // returned unchanged.
        udsCurrent_100mA current = new udsCurrent_100mA(_current);
        string val = current.ValueStringNoUnit2;
        if (val == "Short") {
          val = ResourceCulture.GetString("SHORT");
        } else if (val == "Drop") {
          val = ResourceCulture.GetString("DROP");
        } else if (val == "INVALID") {
          val = ResourceCulture.GetString("INVALID");
        }

        return val;
      }
    }
    
    /// <summary>单体电池总数。</summary>
    [orderDisplay("CELL_NUMBER_OF_SINGLE_BATTERY", "digit", 600)]
    public string indVolNum
    {
      get
      {
        return _ind_vol_num.ToString();
      }
    }
    
    /// <summary>本帧起始電池序号。</summary>
    [orderDisplay("BATTERY_INDEX_OF_THIS_FRAME", "digit", 700)]
    public string thisFrameVolId
    {
      get
      {
        return _this_start_id.ToString();
      }
    }

    /// <summary>本帧单体电池总数。</summary>
    [orderDisplay("TOTAL_NUMBER_OF_BATTERIES_IN_THIS_FRAME", "digit", 800)]
    public string thisFrameVolNum
    {
      get
      {
        return _this_ind_vol_num.ToString();
      }
    }

    /// <summary>单体电池电压(V)。</summary>
    [orderDisplay("MONOMER_VOLTAGE_V", "number", 900)]
    public List<string> volList
    {
      get
      {
        // Each raw ushort becomes a udsIndVoltage, and its text is passed through util.filterI18n
        // before being listed; the order follows the stream.
        return _ind_vol_list.Select(x => new udsIndVoltage(x)).Select(val => 
          util.filterI18n(val.ValueStringNoUnit2)).ToList();
      }
    }

    public override bool hasVariableLengthData { get { return true; } }
    public override void updateInstanceSize() {
      // Sizes the list from _this_ind_vol_num, which must already be set. For example, a frame
      // that starts at cell 49 and holds 48 cells yields 48 zero slots, even if the pack total in
      // _ind_vol_num is 96.
      _ind_vol_list = new List<ushort>();
      for (int i = 0; i < _this_ind_vol_num; ++i) {
        _ind_vol_list.Add(0);
      }
    }
  }
}
