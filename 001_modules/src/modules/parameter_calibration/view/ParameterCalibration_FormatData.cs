/*
 * Stores a calibration set as a list of float levels, each MemberNum values long, serialised under
 * "levels". Grid strings enter through add_from_string_list, one level per call, and
 * get_value_string_list flattens them back in the same order. convert_to_uds_unit_data turns each
 * level into a unit data item through the subclass's item conversion. Unparsable strings become
 * NaN, and a level holding NaN later converts to null.
 */
namespace modules.parameter_calibration.view {
  using System.Collections.Generic;
  using System.Linq;

  using Newtonsoft.Json;
  using uds_comm;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_FormatData : ParameterCalibration_Data_Base {
    [JsonProperty(PropertyName = "levels_comment")]
    protected string _levels_comment;

    /// <summary>
    /// Read and written through the custom converter, so each level appears as its own inner array.
    /// </summary>
    [JsonProperty(PropertyName = "levels"), JsonConverter(typeof(ListOfFloatArrayConverter))]
    protected List<float[]> _list; // one float [] per level

    public ParameterCalibration_FormatData()
      : base() {
      _list = new List<float[]>();
      _levels_comment = string.Empty;
    }

    public string LevelComments {
      get { return _levels_comment; }
    }

    /// <summary>
    /// Null or empty levels count as invalid along with any NaN.
    /// </summary>
    protected bool is_uint_data_valid(float[] array) {
      if (array == null) {
        return false;
      }

      if (array.Length == 0) {
        return false;
      }

      // a NaN in the float [] makes it invalid
      return array.All(val => !float.IsNaN(val));
    }

    /// <summary>
    /// all to a list like: 0, 1, 2, 3, 4, 5, 6, 7
    /// </summary>
    /// <param name="strList">0, 1, 2, 3, 4, 5, 6, 7</param>
    /// <param name="offset">start offset</param>
    public override bool add_from_string_list(List<string> strList, ref int offset) {
      if (strList == null) {
        return false;
      }

      // Fails without consuming anything when fewer than MemberNum strings remain: with 10
      // strings, offset 4 and MemberNum 8, 10 < 12.
      if (strList.Count < offset + MemberNum) {
        return false;
      }

      float value;
      float[] array = new float[MemberNum];
      for (int i = 0; i < MemberNum; ++i) {
        // offset advances for every string, parsed or not, so the caller's next call starts at the
        // next level; parsing follows the current culture.
        if (float.TryParse(strList[offset++], out value)) {
          array[i] = value;
        } else {
          array[i] = float.NaN;
        }
      }
      _list.Add(array);
      return true;
    }

    /// <summary>
    /// in float [] to UDSUnitData
    /// </summary>
    public virtual List<object> convert_to_uds_unit_data() {
      List<object> dataList = new List<object>();

      // Adds one entry per level even when the entry is null, so list indexes line up with levels.
      for (int i = 0; i < _list.Count; ++i) {
        object data = convert_to_uds_unit_data_item(i);
        dataList.Add(data);
      }
      return dataList;
    }

    /// <summary>
    /// to a list like: 0, 1, 2, 3, 4, 5, 6, 7
    /// </summary>
    /// <returns>0, 1, 2, 3, 4, 5, 6, 7</returns>
    public override List<string> get_value_string_list() {
      List<string> list = new List<string>();
      if (_list == null) {
        return list;
      }

      if (_list.Count <= 0) {
        return list;
      }

      foreach (float[] array in _list) {
        if (array == null) {
          continue;
        }

        // ToString uses the current culture, matching the TryParse used on the way in.
        list.AddRange(array.Select(f => f.ToString()));
      }

      return list;
    }
  }
}
