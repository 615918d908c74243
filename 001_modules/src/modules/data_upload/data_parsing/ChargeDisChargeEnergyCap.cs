/*
 * Represents a charge and discharge energy-cap record, with a type byte, a multiplier, a cap value
 * and an accumulated value for each direction. The two cap properties choose their text from the
 * type byte. The accumulated values are shown as raw integers, and the type and multiplier
 * properties carry no display attribute.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using uds_comm;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>充放电能量上限信息数据。</summary>
  [Description("CHARGE_DISCHARGE_ENERGY_CAP")]
  [JsonObject(MemberSerialization.OptIn)]
  public class ChargeDisChargeEnergyCap : dataUploadRecordBase {
    [streamFill]
    protected Byte btChargeEnergyCapType;

    [streamFill]
    protected UInt16 ushortChargeEnergyCapUint;

    [streamFill]
    protected UInt32 uintChargeEnergyCap;

    [streamFill]
    protected UInt32 uintAccumulatedChargeEnergyCap;

    [streamFill]
    protected Byte btDisChargeEnergyCapType;

    [streamFill]
    protected UInt16 ushortDisChargeEnergyCapUint;

    [streamFill]
    protected UInt32 uintDisChargeEnergyCap;

    [streamFill]
    protected UInt32 uintAccumulatedDischargeEnergyCap;

    public ChargeDisChargeEnergyCap() {
      this._type_id = 0x89;
      return;
    }

    public String BtChargeEnergyCapType {
      get {
        return btChargeEnergyCapType.ToString();
      }
    }
    public String UshortChargeEnergyCapUint {
      get {
        return ushortChargeEnergyCapUint.ToString();
      }
    }

    [orderDisplay("CHARGE_ENERGY_CAP", 400)]
    public String UintChargeEnergyCap {
      get {
        String strChargeEnergyCapType = "";
        String strChargeEnergyCap = "";
        // Type 0 gives an empty string, and type 1 prints the cap alone with (AH). Every other
        // type, 2 through 255, multiplies the cap by ushortChargeEnergyCapUint and adds (WH); for
        // example, type 2 with multiplier 10 and cap 500 gives 5000(WH).
        if (btChargeEnergyCapType.ToString() == "0") {
          strChargeEnergyCapType = "";
          strChargeEnergyCap = "";
        } else if (btChargeEnergyCapType.ToString() == "1") {
          strChargeEnergyCapType = "(AH)";
          strChargeEnergyCap = uintChargeEnergyCap.ToString() + strChargeEnergyCapType;
        } else {
          strChargeEnergyCapType = "(WH)";
          // The multiplier is applied only in this branch; the (AH) branch ignores it.
          strChargeEnergyCap = (ushortChargeEnergyCapUint * uintChargeEnergyCap).ToString() + strChargeEnergyCapType;
        }

        return strChargeEnergyCap;
      }
    }

    public String BtDisChargeEnergyCapType {
      get {
        return btDisChargeEnergyCapType.ToString();
      }
    }
    public String UshortDisChargeEnergyCapUint {
      get {
        return ushortDisChargeEnergyCapUint.ToString();
      }
    }

    [orderDisplay("DISCHARGE_ENERGY_CAP", 700)]
    public String UintDisChargeEnergyCap {
      get {
        String strDisChargeEnergyCapType = "";
        String strDisChargeEnergyCap = "";
        // Makes the same three-way choice as the charge cap, using the discharge type, multiplier
        // and cap; for example, type 1 with cap 120 gives 120(AH).
        if (btDisChargeEnergyCapType.ToString() == "0") {
          strDisChargeEnergyCapType = "";
          strDisChargeEnergyCap = "";
        } else if (btDisChargeEnergyCapType.ToString() == "1") {
          strDisChargeEnergyCapType = "(AH)";
          strDisChargeEnergyCap = uintDisChargeEnergyCap.ToString() + strDisChargeEnergyCapType;
        } else {
          strDisChargeEnergyCapType = "(WH)";
          strDisChargeEnergyCap = (ushortDisChargeEnergyCapUint * uintDisChargeEnergyCap).ToString() + strDisChargeEnergyCapType;
        }

        return strDisChargeEnergyCap;
      }
    }

    [orderDisplay("ACCUMULATED_DISCHARGE_ENERGY_CAP", 900)]
    public String UintAccumulatedDischargeEnergyCap {
      get {
        // Printed without any type or multiplier scaling, unlike the cap properties.
        return uintAccumulatedDischargeEnergyCap.ToString();
      }
    }

    [orderDisplay("ACCUMULATED_CHARGE_ENERGY_CAP", 1000)]
    public String UintAccumulatedChargeEnergyCap {
      get {
        return uintAccumulatedChargeEnergyCap.ToString();
      }
    }
  }
}
