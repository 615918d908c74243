/*
 * Holds a full calibration file: version bounds, the generic format data sets, SOC efficiency, SOC
 * calibration and config parameters, and charging sets, all written and read through
 * JsonConfig_Base. Sub-classification views find their saved data by caption with
 * get_sub_classification_data. The three SOC members are left out of the JSON when null. The two
 * lists are created empty in the constructor, so a new collection always writes them. Loading uses
 * the static readFromFile and saving uses the instance writeToFile.
 */
namespace modules.parameter_calibration.view {
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using models.config_base;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_DataCollection : JsonConfig_Base {
    [JsonProperty(PropertyName = "VersionMin")]
    protected string _version_min;

    [JsonProperty(PropertyName = "VersionMax")]
    protected string _version_max;

    // equals to sub-classification list
    [JsonProperty(PropertyName = "Diagnosis")]
    protected List<ParameterCalibration_FormatData> _format_data_list;

    [JsonProperty(PropertyName = "SocEfficiency", NullValueHandling = NullValueHandling.Ignore)]
    // ref ParameterCalibration_SocEfficiency
    protected ParameterCalibration_SocEfficiency _soc_efficiency;

    [JsonProperty(PropertyName = "SocCalibParam", NullValueHandling = NullValueHandling.Ignore)]
    protected ParameterCalibration_SOCCalibrationConfig _soc_cali_param;

    [JsonProperty(PropertyName = "SocConfigParam", NullValueHandling = NullValueHandling.Ignore)]
    protected ParameterCalibration_SOCConfig _soc_config_param;

    // equals to sub-classification list
    [JsonProperty(PropertyName = "ChargeParam")]
    protected List<ParameterCalibration_Data_ChargingManagment> _charge_list;

    public ParameterCalibration_DataCollection()
      : base() {
      // The lists start empty rather than null, and the lookup below still checks them for null.
      _format_data_list = new List<ParameterCalibration_FormatData>();
      _charge_list = new List<ParameterCalibration_Data_ChargingManagment>();
    }

    /// <summary>
    /// Returns the first data set whose Name equals the caption exactly, searching the format list,
    /// the charge list, SOC calibration and then SOC config; SOC efficiency is never searched.
    /// Returns null when nothing matches, and a name found in two places resolves to the earlier
    /// one.
    /// </summary>
    public ParameterCalibration_Data_Base get_sub_classification_data(string subCaption) {
      // search format data
      if (_format_data_list != null) {
        foreach (var data in _format_data_list) {
          if (data.Name == subCaption) {
            return data;
          }
        }
      }

      // search charge
      if (_charge_list != null) {
        foreach (var data in _charge_list) {
          if (data.Name == subCaption) {
            return data;
          }
        }
      }

      // search soc calibration param
      if (_soc_cali_param != null) {
        if (_soc_cali_param.Name == subCaption) {
          return _soc_cali_param;
        }
      }

      // search soc config param
      if (_soc_config_param != null) {
        if (_soc_config_param.Name == subCaption) {
          return _soc_config_param;
        }
      }

      return null;
    }

    public bool writeToFile(string strFilePath) {
      return base.write_to_file_tool<ParameterCalibration_DataCollection>(strFilePath);
    }
    public static ParameterCalibration_DataCollection readFromFile(string strFilePath) {
      return JsonConfig_Base.read_from_file<ParameterCalibration_DataCollection>(strFilePath);
    }

    public string VersionMin {
      get { return _version_min; }
      set { _version_min = value; }
    }

    public string VersionMax {
      get { return _version_max; }
      set { _version_max = value; }
    }

    /// <summary>
    /// Exposes the live list, so callers that add entries change what is saved.
    /// </summary>
    public List<ParameterCalibration_FormatData> FormatDataList {
      get { return _format_data_list; }
    }

    public ParameterCalibration_SocEfficiency SocEfficiency {
      get { return _soc_efficiency; }
      set { _soc_efficiency = value; }
    }

    public ParameterCalibration_SOCCalibrationConfig SocCalibrationParam {
      get { return _soc_cali_param; }
      set { _soc_cali_param = value; }
    }

    public ParameterCalibration_SOCConfig SocConfigParam {
      get { return _soc_config_param; }
      set { _soc_config_param = value; }
    }

    /// <summary>
    /// Exposes the live list, like FormatDataList.
    /// </summary>
    public List<ParameterCalibration_Data_ChargingManagment> ChargeList {
      get { return _charge_list; }
    }
  } // class
}
