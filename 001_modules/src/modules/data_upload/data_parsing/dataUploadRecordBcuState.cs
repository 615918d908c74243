/*
 * Holds one battery-manager state record whose raw fields become display strings through converter
 * types and protocol parsers. The fields are charge and health percentages, three insulation
 * resistances, a system state byte, wake-up flags, and a relay count followed by one byte per
 * relay. The state and wake-signal parsers are fetched once per type by the static constructor and
 * shared by every instance. The relay list's length comes from the relay count, so that count must
 * already hold its decoded value when updateInstanceSize runs; the list is then replaced by that
 * many zero bytes, ready to be overwritten.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>电池管理器状态信息。</summary>
  [Description("SYSTEM_STATE")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordBcuState : dataUploadRecordBase {
    private readonly static models.protocol.ptcSystemState _ptc_system_state;
    private readonly static models.protocol.ptcSystemAwakeSignal _ptc_system_awake_signal;
    /// <summary>
    /// Runs once, before the type is first used, so every record reuses the same state and
    /// wake-signal parsers from the protocolParser singleton instead of looking them up on each
    /// property read.
    /// </summary>
    static dataUploadRecordBcuState() {
      models.protocol.protocolParser ptl = models.protocol.protocolParser.getInstance();
      _ptc_system_state = ptl.getSystemState();
      _ptc_system_awake_signal = ptl.getSystemAwakeSignal();
    }

    [streamFill]
    protected ushort _soc;
    [streamFill]
    protected ushort _soh;

    /// <summary>系统绝缘电阻。</summary>
    [streamFill]
    protected ushort _sys_ins_resistance;
    /// <summary>正极绝缘电阻。</summary>
    [streamFill]
    protected ushort _plus_ins_resistance;
    /// <summary>负极绝缘电阻。</summary>
    [streamFill]
    protected ushort _minus_ins_resistance;
    /// <summary>系统状态。</summary>
    [streamFill]
    protected byte _system_state;
    /// <summary>唤醒信号指示。</summary>
    [streamFill]
    protected byte _awake_indication;
    /// <summary>继电器总数。</summary>
    [streamFill]
    protected byte _relay_num;
    /// <summary>继电器状态列表。</summary>
    [streamFill]
    protected List<byte> _relay_state_list = new List<byte>();


    public dataUploadRecordBcuState() {
      // Tags this record kind as 0x83; each record class here sets its own distinct id in its
      // constructor.
      _type_id = 0x83;
      return;
    }

    [orderDisplay("SOC_PERCENT", "number", 200)]
    public string soc {
      get {
        // Both percentages go through udsSOCSOH, so the raw values are converted and formatted the
        // same way, without a unit suffix.
        uds_comm.udsSOCSOH soc = new uds_comm.udsSOCSOH(_soc);
        return soc.ValueStringNoUnit;
      }
    }
    [orderDisplay("SOH_PERCENT", "number", 300)]
    public string soh {
      get {
        uds_comm.udsSOCSOH soh = new uds_comm.udsSOCSOH(_soh);
        return soh.ValueStringNoUnit;
      }
    }
    /// <summary>绝缘阻值summary。</summary>
    [orderDisplay("SYSTEM_INSULATION_RESISTANCE_KOHM", "number", 400)]
    public String sysInsResistance {
      get {
        uds_comm.udsInsResistance_kohm ins_resistance 
          = new uds_comm.udsInsResistance_kohm(_sys_ins_resistance);
        return ins_resistance.ValueStringNoUnit;
      }
    }
    /// <summary>正极绝缘阻值summary。</summary>
    [orderDisplay("POSITIVE_END_INSULATION_RESISTANCE_KOHM", "number", 500)]
    public String plusInsResistance {
      get {
        uds_comm.udsInsResistance_kohm ins_resistance 
          = new uds_comm.udsInsResistance_kohm(_plus_ins_resistance);
        return ins_resistance.ValueStringNoUnit;
      }
    }
    /// <summary>负极绝缘阻值summary。</summary>
    [orderDisplay("NEGATIVE_END_INSULATION_RESISTANCE_KOHM", "number", 600)]
    public String minusInsResistance {
      get {
        uds_comm.udsInsResistance_kohm ins_resistance 
          = new uds_comm.udsInsResistance_kohm(_minus_ins_resistance);
        return ins_resistance.ValueStringNoUnit;
      }
    }

    /// <summary>系统状态summary。</summary>
    [orderDisplay("SYSTEM_STATE", 700)]
    public String systemState {
      get {
        return _ptc_system_state.getStateString(_system_state);
      }
    }
    /// <summary>当前唤醒状态summary。</summary>
    [orderDisplay("CURRENT_WAKE_UP_STATE", 800)]
    public String awakeStatus {
      get {
        // The wake indication byte can hold several signals; the parser's text for them is joined
        // with a comma and a space.
        return _ptc_system_awake_signal.getSignalCombineString(_awake_indication, ", ");
      }
    }
    /// <summary>继电器数量summary。</summary>
    [orderDisplay("NUMBER_OF_RELAY", "digit", 900)]
    public String relayNum {
      get {
        return _relay_num.ToString();
      }
    }
    /// <summary>继电器状态列表。</summary>
    [orderDisplay("RELAY", 1000)]
    public List<string> relayStatusList {
      get {
        List<string> relayStatusList = new List<string>();
        foreach (var rly_s in _relay_state_list) {
          // Each relay byte is read as a boolean through udsBool; true shows as the actuation text
          // and false as the break-off text, giving one string per relay in stream order.
          uds_comm.udsBool relayBool 
            = new uds_comm.udsBool(new byte[] { rly_s }, 0, true);
          relayStatusList.Add((bool)((uds_comm.udsTypeBase)relayBool).value
            ? ResourceCulture.GetString("ACTUATION")
            : ResourceCulture.GetString("BREAK_OFF"));
        }

        return relayStatusList;
      }
    }

    public override bool hasVariableLengthData { get { return true; } }
    public override void updateInstanceSize() {
      // Replacing the list drops any entries from an earlier decode; with _relay_num 4 the list
      // becomes four zeros, and with 0 it is empty.
      _relay_state_list = new List<byte>();
      for (int i = 0; i < _relay_num; ++i) {
        _relay_state_list.Add(0);
      }
    }
  }
}
