/*
 * Represents a fault record: a fault count followed by that many 16-bit entries, each packing a
 * fault point id in the high byte and a level in the low byte. alarmList and alarmHeaderList both
 * walk alarmMaps of the shared alarmMapTable singleton. As a result, each level string lines up
 * with the header column for the same fault point, after the header's leading date and count
 * columns.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>故障信息数据。</summary>
  [Description("ALARM_STATE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordAlarm : dataUploadRecordBase {
    private readonly static modules.alarm_process.alarmMapTable _dtu_alarm_map_tbl
      = modules.alarm_process.alarmMapTable.getInstance();

    /// <summary>故障总数。</summary>
    [streamFill]
    protected ushort _alarm_num;
    /// <summary>故障代码列表。</summary>
    [streamFill]
    protected List<ushort> _alarm_list = new List<ushort>();

    public dataUploadRecordAlarm() {
      _type_id = 0x87;
      return;
    }
    /// <summary>故障总数。</summary>
    [orderDisplay("ALARM_NUM", "digit", 200)]
    public string alarmNum {
      get {
        return _alarm_num.ToString();
      }
    }

    /// <summary>故障代码列表。</summary>
    [orderDisplay("ALARM_CODE", 300)]
    public List<string> alarmList {
      get {
        List<Int32> alarm_point_id_lst = new List<int>();
        List<Int32> alarm_level_lst = new List<int>();
        foreach (var alarm in _alarm_list) {
          //首先取得嵌套在报文里面的告警点的ID。
          Int32 alarm_point_id = ((alarm & 0xFF00) >> 8);
          alarm_point_id_lst.Add(alarm_point_id);
          //取得对应的级别。
          Int32 alarm_level = (alarm & 0x00FF);
          alarm_level_lst.Add(alarm_level);
        }

        List<String> alarm_code_lst = new List<string>();
        foreach (var alarm_point in _dtu_alarm_map_tbl.alarmMaps) {
          // IndexOf finds only the first entry with this id, so if a record repeats a point only
          // its first level is shown; ids that are not in alarmMaps are never shown.
          Int32 seat = alarm_point_id_lst.IndexOf(alarm_point.Key);
          if (seat >= 0) {
            Int32 alarm_level = alarm_level_lst[seat];
            if (_dtu_alarm_map_tbl.levelMaps.ContainsKey(alarm_level)) {
              String each_lvl = _dtu_alarm_map_tbl.levelMaps[alarm_level];
              alarm_code_lst.Add(each_lvl);
            } else {
              // A level missing from levelMaps is shown as its number.
              alarm_code_lst.Add(alarm_level.ToString());
            }
          } else {
            // Points absent from the record still get an empty entry, which keeps the list as long
            // as alarmMaps.
            alarm_code_lst.Add("");
          }
        }

        return alarm_code_lst;
      }
    }

    /// <summary>告警信息表头列表。</summary>
    public List<String> alarmHeaderList {
      get {
        List<string> alarm_code_lst = new List<string>{
          ResourceCulture.GetString("DATETIME"), ResourceCulture.GetString("ALARM_NUM")}; //创建信息的时间。
        alarm_code_lst.AddRange(
          _dtu_alarm_map_tbl.alarmMaps.Select(x => x.Value));
        return alarm_code_lst;
      }
    }

    public override bool hasVariableLengthData { get { return true; } }
    public override void updateInstanceSize() {
      _alarm_list = new List<ushort>();
      for (int i = 0; i < _alarm_num; ++i) {
        _alarm_list.Add(0);
      }
    }
  }
}
