/*
 * Turns one stored level of four floats into a battery-temperature unit data item for a
 * diagnostics write, as two temperatures followed by two times. A level that fails the shared
 * validity check yields null instead of an item, so callers collecting items may receive nulls.
 */
namespace modules.parameter_calibration.view {
  using Newtonsoft.Json;
  using uds_comm;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_Data_TempretureBattery : ParameterCalibration_FormatData {
    /// <summary>
    /// Each level holds exactly four values, so add_from_string_list consumes four strings per
    /// level.
    /// </summary>
    public override int MemberNum {
      get { return 4; }
    }

    public override object convert_to_uds_unit_data_item(int ID) {
      var value = _list[ID];

      if (!is_uint_data_valid(value)) {
        return null;
      }

      UDSDIDGetCalibrationArray_BatteryTempreture.UnitData data = new UDSDIDGetCalibrationArray_BatteryTempreture.UnitData();

      // A slot equal to the temperature invalid marker is rebuilt from the marker itself, not from
      // the raw float.
      if (value[0] == udsTempreture16.invValue) {
        data._value1 = new udsTempreture16(udsTempreture16.invValue);
      } else {
        data._value1 = new udsTempreture16(value[0]);
      }
      if (value[1] == udsTempreture16.invValue) {
        data._value2 = new udsTempreture16(udsTempreture16.invValue);
      } else {
        data._value2 = new udsTempreture16(value[1]);
      }

      // Time slots are compared against udsTime6's own invalid marker, not the temperature one.
      if (value[2] == udsTime6.invValue) {
        data._time1 = new udsTime6(udsTime6.invValue);
      } else {
        data._time1 = new udsTime6(value[2]);
      }
      if (value[3] == udsTime6.invValue) {
        data._time2 = new udsTime6(udsTime6.invValue);
      } else {
        data._time2 = new udsTime6(value[3]);
      }

      return data;
    }
  }
}
