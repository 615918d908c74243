/*
 * Describes one calibration page loaded from JSON: its caption, numeric ID, version bounds, column
 * captions, the view object that draws it, and an ordered array of sub-classifications that own
 * the actual items. After Json.NET fills the fields, the deserialization hook hands this object to
 * the view processor so the view can reach back to the page. Callers read items either per
 * sub-classification by array index or flattened across all of them. The whole page can be written
 * back out through the base class's file helper.
 */
using System.Windows.Forms;
using JsonExtSerialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using modules.parameter_calibration.view;
using models.config_base;
using System.Runtime.Serialization;

namespace modules.parameter_calibration.typedef
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Classification : JsonConfig_Base
    {
        [JsonProperty(PropertyName = "Classification")]
        protected string _page_caption;
        [JsonProperty(PropertyName = "ClassificationID")]
        protected int _page_id;
        /// <summary>
        /// TypeNameHandling.Objects makes the JSON carry the concrete view type, so the processor
        /// is rebuilt as the derived view class rather than the base type.
        /// </summary>
        [JsonProperty(PropertyName = "Processor", TypeNameHandling = TypeNameHandling.Objects)]
        protected ParameterCalibrationViewbase _view_processor;
        [JsonProperty(PropertyName = "VersionMin")]
        protected string _version_min;
        [JsonProperty(PropertyName = "VersionMax")]
        protected string _version_max;
        [JsonProperty(PropertyName = "ColumnCaptionList")]
        protected string[] _column_caption_list;
        [JsonProperty(PropertyName = "SubClassificationList")]
        protected ParameterCalibration_SubClassification[] _sub_classification_list;

        /// <summary>
        /// Json.NET calls this after all opted-in fields are set, so the processor and the
        /// sub-classification array are already populated when the view is linked.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // link the Parameters back to the Page...
            _view_processor.init_link_classification(this);
        }


        #region Properties
        public string PageCaptionText { get { return _page_caption; } }
        public int ClassificationID { get { return _page_id; } }
        public ParameterCalibrationViewbase ProcessView { get { return _view_processor; } set { _view_processor = value; } }
        public string VersionMin { get { return _version_min; } }
        public string VersionMax { get { return _version_max; } }
        public string[] Columns { get { return _column_caption_list.Copy(); } }
        public int SubClassificationNum { get { return _sub_classification_list != null ? _sub_classification_list.Length : 0; } }
        /// <summary>
        /// Sums each sub-classification's itemNum, which counts a null item list as zero; a null
        /// sub-classification array gives 0.
        /// </summary>
        public int TotalItemNumOfSubClassification
        {
            get
            {
                var res = 0;
                if (_sub_classification_list == null) return res;


                foreach (var sub in _sub_classification_list)
                {
                    res += sub.itemNum;
                }
                return res;
            }
        }
        /// <summary>
        /// Concatenates item lists in sub-classification order, e.g. subs with 3 and 2 items yield
        /// 5 items, the first sub's three coming first.
        /// </summary>
        public ParameterCalibration_Item_Base[] TotalItemOfAllSubClassification
        {
            get
            {
                var iSubNum = SubClassificationNum;
                var items = new List<ParameterCalibration_Item_Base>();
                for (int i = 0; i < iSubNum; i++)
                {
                    items.AddRange(_sub_classification_list[i].itemList);
                }
                return items.ToArray();
            }
        }

        public ParameterCalibration_SubClassification[] SubClassification { get { return _sub_classification_list; } }
        /// <summary>
        /// ID is the array position, not ClassificationID; e.g. with 3 sub-classifications, ID 3 or
        /// -1 returns null instead of throwing.
        /// </summary>
        public ParameterCalibration_SubClassification getSubClassification(int ID)
        {
            if (_sub_classification_list == null || (ID < 0) || ID >= _sub_classification_list.Length)
            {
                return null;
            }

            return _sub_classification_list[ID];
        }
        #endregion

        /// <summary>
        /// 寫入檔案, 相當於SAVE, 不像Readfile有static Instance方法, 以subinstance的方式直接使用.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool writeToFile(string filePath)
        {
            return this.write_to_file_tool<ParameterCalibration_Classification>(filePath);
        }
    }
}
