/*
 * Represents a cell-balancing record: a cell count and a bitmap with one bit per cell, packed
 * eight to a byte. alarmList expands the bitmap into one localized balancing or not-balancing
 * string per cell.
 */
using modules.data_upload.data_parsing.extreme_data;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DORVORIA.Common;

namespace modules.data_upload.data_parsing {
  /// <summary>均衡过程状态概要数据。</summary>
  [Description("EQUILIBRIUM_STATE_DATA")]
  [JsonObject(MemberSerialization.OptIn)]
  public class dataUploadRecordBalanceStatus : dataUploadRecordBase {
    [streamFill]
    protected ushort _ind_num;

    [streamFill]
    protected List<byte> _alarm_list = new List<byte>();


    public dataUploadRecordBalanceStatus() {
      _type_id = 0x86;
      return;
    }

    [orderDisplay("NUMBER_OF_BATTERY", "digit", 200)]
    public string indNum {
      get {
        return _ind_num.ToString();
      }
    }

    [orderDisplay("EQUILIBRIUM_STATE", 300)]
    public List<string> alarmList {
      get {
        //里面存储的电池电芯的标志位的 0 或 1 。
        BitArray bitmap = new BitArray(_alarm_list.ToArray());
        List<string> alarm_list = new List<string>();
        // Stops at _ind_num, so the unused padding bits in the last byte are not shown.
        for (int i = 0; i < bitmap.Count && i < _ind_num; ++i) {
          string each = bitmap[i] ? ResourceCulture.GetString("EQUILIBRIUM_INFO") : ResourceCulture.GetString("UNEQUILIBRIUM_INFO");
          alarm_list.Add(each);
        }

        return alarm_list;
      }
    }

    public override bool hasVariableLengthData { get { return true; } }
    public override void updateInstanceSize() {
      _alarm_list = new List<byte>();
      // Rounds up to whole bytes: 10 cells need (10+7)/8 = 2 bytes, 16 cells need 2, and 0 cells
      // need none.
      int assert = (_ind_num + 7) / 8;
      for (int i = 0; i < assert; ++i) {
        _alarm_list.Add(0);
      }
    }
  }
}
