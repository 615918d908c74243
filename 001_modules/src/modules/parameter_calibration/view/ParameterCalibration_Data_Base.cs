/*
 * Base for named calibration data sets serialised to JSON. Its virtual members do nothing by
 * default, so subclasses decide how strings are parsed, how levels become unit data items and how
 * many values make up one level.
 */
namespace modules.parameter_calibration.view {
  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_Data_Base {
    /// <summary>
    /// Int32.MinValue as the order writes "name" before every other property.
    /// </summary>
    [JsonProperty(PropertyName = "name", Order = Int32.MinValue)]
    public string Name {
      get;
      set;
    }

    /// <summary>
    /// string list 2 data
    /// </summary>
    /// <param name="strList">string list</param>
    /// <param name="Offset">offset in string list</param>
    public virtual bool add_from_string_list(List<string> strList, ref int Offset) {
      // The base version consumes nothing and reports failure.
      return false;
    }

    /// <summary>
    /// ui 2 uds
    /// </summary>
    public virtual object convert_to_uds_unit_data_item(int ID) {
      return null;
    }

    /// <summary>
    /// object to a list of strings, for displaying and saving
    /// </summary>
    public virtual List<string> get_value_string_list() {
      return new List<string>();
    }

    /// <summary>
    /// how many members one element inside _list
    /// </summary>
    public virtual int MemberNum {
      get { return 0; }
    }
  };
}
