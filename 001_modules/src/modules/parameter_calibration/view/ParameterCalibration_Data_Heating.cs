/*
 * Maps one stored heating level of eight floats onto a heating unit data item in a fixed slot
 * order. The order is open temperature, open temperature delta, open delay and open delta delay,
 * then the same four for closing. Temperatures go into udsTempreture16 and delays into udsTime6. A
 * level that is null, empty or holds a NaN produces null instead of an item.
 */
namespace modules.parameter_calibration.view {
  using Newtonsoft.Json;
  using uds_comm;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_Data_Heating : ParameterCalibration_FormatData {
    /// <summary>
    /// Eight values per level, matching the eight slots read below; a grid row supplies them in
    /// this same order.
    /// </summary>
    public override int MemberNum {
      get { return 8; }
    }

    public override object convert_to_uds_unit_data_item(int id) {
      var array = _list[id];

      if (!is_uint_data_valid(array)) {
        return null;
      }

      UDSDIDGetCalibrationArray_Heating.UnitData unit = new UDSDIDGetCalibrationArray_Heating.UnitData();

      // A slot equal to the temperature invalid marker is rebuilt from that marker rather than
      // from the raw float.
      if (array[0] == udsTempreture16.invValue) {
        unit._open_temp = new udsTempreture16(udsTempreture16.invValue);
      } else {
        unit._open_temp = new udsTempreture16(array[0]);
      }
      if (array[1] == udsTempreture16.invValue) {
        unit._open_temp_delta = new udsTempreture16(udsTempreture16.invValue);
      } else {
        unit._open_temp_delta = new udsTempreture16(array[1]);
      }

      // Delay slots are compared against udsTime6's own invalid marker, not the temperature one.
      if (array[2] == udsTime6.invValue) {
        unit._open_delay = new udsTime6(udsTime6.invValue);
      } else {
        unit._open_delay = new udsTime6(array[2]);
      }
      if (array[3] == udsTime6.invValue) {
        unit._open_delta_delay = new udsTime6(udsTime6.invValue);
      } else {
        unit._open_delta_delay = new udsTime6(array[3]);
      }

      if (array[4] == udsTempreture16.invValue) {
        unit._close_temp = new udsTempreture16(udsTempreture16.invValue);
      } else {
        unit._close_temp = new udsTempreture16(array[4]);
      }
      if (array[5] == udsTempreture16.invValue) {
        unit._close_temp_delta = new udsTempreture16(udsTempreture16.invValue);
      } else {
        unit._close_temp_delta = new udsTempreture16(array[5]);
      }

      if (array[6] == udsTime6.invValue) {
        unit._close_delay = new udsTime6(udsTime6.invValue);
      } else {
        unit._close_delay = new udsTime6(array[6]);
      }
      if (array[7] == udsTime6.invValue) {
        unit._close_delta_delay = new udsTime6(udsTime6.invValue);
      } else {
        unit._close_delta_delay = new udsTime6(array[7]);
      }

      return unit;
    }
  }
}
