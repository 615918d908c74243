/*
 * Represents a vehicle charging status record. It holds a connection flag, elapsed charge time,
 * charger output voltage and current, a 32-bit error word, S2 switch state, CC and CC2
 * resistances, CP frequency and duty cycle, electronic lock state, and three charging-port
 * temperature bytes. Scalar values are formatted through converter types. The error word and lock
 * byte are turned into text by protocol parsers fetched once in the static constructor and shared
 * by all instances. The port temperatures live in a fixed three-byte array, so this record has no
 * variable-length part and no resizing step.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using uds_comm;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>车辆充电状态概要数据。</summary>
  [Description("CHARGE_STATE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordChargingStatue : dataUploadRecordBase {
    private readonly static models.protocol.ptcElecLockStatus _e_lock_parser;
    private readonly static models.protocol.ptcChargeStatus _charge_status;
    static dataUploadRecordChargingStatue() {
      models.protocol.protocolParser ptl = models.protocol.protocolParser.getInstance();
      _e_lock_parser = ptl.getELockStatus();
      _charge_status = ptl.getChargeStatus();
    }

    [streamFill]
    protected byte _charge_conn_status;

    [streamFill]
    protected ushort _charge_time_ellapsed;

    [streamFill]
    protected ushort _charging_vol;

    [streamFill]
    protected ushort _charging_current;

    [streamFill]
    protected uint _charging_error_status;

    [streamFill]
    protected byte _s2_status;

    [streamFill]
    protected ushort _resistance_cc;

    [streamFill]
    protected ushort _resistance_cc2;

    [streamFill]
    protected ushort _freq_cp;

    [streamFill]
    protected ushort _dutycycle_cp;

    [streamFill]
    protected byte _elec_lock_status;

    [streamFill]
    protected byte[] _charging_port_temp_array = new byte[3];


    public dataUploadRecordChargingStatue() {
      this._type_id = 0x85;
    }

    [orderDisplay("CHARGE_CONNECTION_STATE", 200)]
    public string chargeConnStatus {
      get {
        // The byte is read through udsBool; false gives the no-connection text and true gives the
        // connect text.
        udsBool conn_status = new udsBool(new byte[]{_charge_conn_status}, 0, true);
        if (!((bool)((udsTypeBase)conn_status).value)) {
          return ResourceCulture.GetString("NO_CONNECTION");
        }
        return ResourceCulture.GetString("CONNECT");
      }
    }
    [orderDisplay("CHARGE_TIME", 300)]
    public string chargingTimeUsed {
      get {
        udsTime3 chrg_time = new udsTime3(_charge_time_ellapsed);
        return chrg_time.ValueString;
      }
    }
    [orderDisplay("CHARGER_OUTPUT_VOLTAGE_V", "number", 400)]
    public string chargeVol {
      get {
        udsVoltage2 chrg_vol = new udsVoltage2(_charging_vol);
        return chrg_vol.ValueStringNoUnit;
      }
    }
    [orderDisplay("CHARGER_OUTPUT_CURRENT_A", "number", 500)]
    public string chargeCurrent {
      get {
        udsCurrent_100mA current = new udsCurrent_100mA(_charging_current);
        // Unlike the storage current in the voltage record, which maps marker words one by one,
        // this text goes straight through util.filterI18n.
        return util.filterI18n(current.ValueStringNoUnit2);
      }
    }
    [orderDisplay("CHARGER_ERROR_STATE", 600)]
    public string chargingErrorCode {
	    get {
        // BitConverter.GetBytes gives the four bytes of the word in the machine's byte order,
        // which is little-endian on typical Windows hardware, so byte 0 is the least significant;
        // the parser receives that array.
        byte[] status_bytes = BitConverter.GetBytes(_charging_error_status);
        return _charge_status.getChargeStatusJoinString2(status_bytes);
      }
    }
    [orderDisplay("S2_STATE", 700)]
    public string s2Status {
      get {
        // Only 0 is treated as open; any other value, such as 1 or 255, shows as closed.
        if (0 == _s2_status) {
          return ResourceCulture.GetString("BREAK_OFF");
        }
        return ResourceCulture.GetString("CLOSE");
      }
    }
    [orderDisplay("CC_RESISTANCE_VALUE_OHM", "number", 800)]
    public string ccResister {
      get {
        udsInsResistance_ohm ins_res = new udsInsResistance_ohm(_resistance_cc);
        return ins_res.ValueStringNoUnit;
      }
    }
    [orderDisplay("CC2_RESISTANCE_VALUE_OHM", "number", 900)]
    public string cc2Resister {
      get {
        udsInsResistance_ohm ins_res = new udsInsResistance_ohm(_resistance_cc2);
        return ins_res.ValueStringNoUnit;
      }
    }
    [orderDisplay("CP_FREQUENCY_HZ", "number", 1000)]
    public string cpFreq {
      get {
        udsFrequency freq = new udsFrequency(_freq_cp);
        return freq.ValueStringNoUnit;
      }
    }
    [orderDisplay("CP_DUTY_CYCLE_PERCENT", "number", 1100)]
    public string cpDutyCycle {
      get {
        udsDutyCycle duty_cycle = new udsDutyCycle(_dutycycle_cp);
        return duty_cycle.ValueStringNoUnit;
      }
    }
    [orderDisplay("ELECTRONIC_LOCK_STATE", 1200)]
    public string elecStatus {
      get {
        return _e_lock_parser.geteLockStatusStrings(_elec_lock_status);
      }
    }
    [orderDisplay("RECHARGEABLE_TEMPERATURE", "number", 1300)]
    public List<string> portTempList {
      get {
        // Always yields exactly three strings, one per port temperature byte in array order,
        // converted through udsTempretureGB as the probe temperatures are elsewhere.
        return this._charging_port_temp_array.Select(x => 
          new udsTempretureGB(x)).Select(val => val.ValueStringNoUnit).ToList();
      }
    }
  }
}
