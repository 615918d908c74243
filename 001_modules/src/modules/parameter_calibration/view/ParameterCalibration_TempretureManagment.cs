/*
 * Reads and writes per-sub-classification calibration tables through diagnostics requests and
 * fills the grid from the responses. Both update methods walk every sub-classification of the
 * loaded JSON config. For each one they build a heating calibration array request for its
 * calibration or system DID and send it only when that DID is valid. They then push the request's
 * string and validity arrays into the view either way. Writing goes the other way: grid strings
 * are parsed into a heating data set, converted to unit data items and sent in one set request.
 * init needs a config to be loaded before the base grid setup runs.
 */
using System.Collections.Generic;

namespace modules.parameter_calibration.view {

  using modules.parameter_calibration.typedef;
  using SourceGrid;
  using uds_comm;
  using Newtonsoft.Json;

  [JsonObject(MemberSerialization.OptIn)]
  public class ParameterCalibration_TempretureManagment : ParameterCalibrationViewbase {
    public ParameterCalibration_TempretureManagment()
      : base() {
    }

    ~ParameterCalibration_TempretureManagment() {
    }

    /// <summary>
    /// Returns false without touching the grid when no config is loaded, so the grid stays
    /// uninitialised.
    /// </summary>
    public override bool init(Grid uiGrid) {
      if (_json_config == null) {
        return false;
      }

      base.init(uiGrid);
      return true;
    }

    public override void update_calibration_value() {
      if (_json_config == null) {
        return;
      }

      for (int i = 0; i < _json_config.SubClassificationNum; ++i) {
        var view = _json_config.getSubClassification(i);
        if (view == null) {
          continue;
        }

        if (view.itemNum <= 0) {
          continue;
        }

        // The arrays below are read even when nothing was transmitted, so the cells are filled
        // from an unsent request, with "N/A" passed along as fallback text.
        var uds = new UDSDIDGetCalibrationArray_Heating(view.calibrationDid);
        if (view.isValueDidValid) {
          _uds_comm.Transmit(uds);
        }
        view.setAllCalibrationValue(uds.getStringArray(), "N/A");
        view.enableAllCalibrationCell(uds.getValidArray(), false);
      }
    }

    public override void update_system_value() {
      if (_json_config == null) {
        return;
      }

      for (int i = 0; i < _json_config.SubClassificationNum; ++i) {
        var view = _json_config.getSubClassification(i);
        if (view == null) {
          continue;
        }

        if (view.itemNum <= 0) {
          continue;
        }

        var uds = new UDSDIDGetCalibrationArray_Heating(view.systemDid);
        if (view.isSystemDidValid) {
          _uds_comm.Transmit(uds);
        }
        view.setAllSystemValue(uds.getStringArray(), "N/A");
        view.enableAllSystemCell(uds.getValidArray(), false);
      }
    }

    public override ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification) {
      var list = subClassification.getAllCalibrationValue();

      ParameterCalibration_Data_Heating data = new ParameterCalibration_Data_Heating();
      int offset = 0;
      // Integer division drops a trailing partial level: 17 strings with 8 members each give 2
      // levels, and the last string is ignored.
      int number = list.Count / data.MemberNum;
      for (int i = 0; i < number; ++i) {
        // The count above leaves MemberNum strings for every call, so offset advances by 8 per
        // level through the list.
        if (!data.add_from_string_list(list, ref offset)) {
          return null;
        }
      }

      return data;
    }

    public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification) {
      // Unselected sub-classifications count as success, so a caller looping over nodes is not
      // stopped by them.
      if (!should_write_sub_classification(subClassification)) {// this node is not selected
        return true;
      }

      var list = subClassification.getAllCalibrationValue();

      List<UDSDIDGetCalibrationArray_Heating.UnitData> unitDataList = new List<UDSDIDGetCalibrationArray_Heating.UnitData>();
      // Each item is cast with as, so a null item from an invalid level enters the list as null.
      var saveData = convert_to_save_data(subClassification);
      if (saveData == null) {
        return false;
      }
      foreach (var item in saveData.convert_to_uds_unit_data()) {
        unitDataList.Add(item as UDSDIDGetCalibrationArray_Heating.UnitData);
      }

      var uds = new UDSDIDSetCalibrationArray_Heating(subClassification.calibrationDid, unitDataList);
      _uds_comm.Transmit(uds);

      // Only a positive response counts as a successful write.
      if (!uds.isPositiveResponse) {
        return false;
      }

      return true;
    }
  }
}
