/*
 * Lightweight save records for calibration values. Per page they keep only the caption, and per
 * sub-classification its caption and the calibration value strings in item order.
 * Classification_SaveList is the file root: addClassificationData snapshots a live page through
 * Classification_Save.create, which calls SubClassification_Save.create for each
 * sub-classification. On load, lookup goes page by trimmed caption, then sub-classification by
 * exact caption, and writeToParameters pushes the stored strings back into the matching live
 * sub-classification.
 */
using JsonExtSerialization;
using models.config_base;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace modules.parameter_calibration.typedef
{
    #region Value Holder, not save all information

    [JsonObject(MemberSerialization.OptIn)]
    public class SubClassification_Save
    {
        [JsonProperty(PropertyName = "SubClassification")]
        protected string _classification;
        [JsonProperty(PropertyName = "CalibrationValueList")]
        protected List<string> _value_list;

        public SubClassification_Save()
        {
            _value_list = new List<string>();
        }

        public string classificationText { get { return _classification; } }
        public List<string> valueList { get { return _value_list; } }
        public void clearValueList() { if (_value_list != null) _value_list.Clear(); }
        public void addValueToList(string strValue) { if (_value_list != null) _value_list.Add(strValue); }

        /// <summary>
        /// Returns false without writing when the target is null or has no item list, its caption
        /// differs, or its item count differs from the stored count, so values never land on the
        /// wrong rows.
        /// </summary>
        public bool writeToParameters(ParameterCalibration_SubClassification subClassification)
        {
            if (subClassification == null || subClassification.itemList == null) return false;
            if (_classification != subClassification.classificationText) return false;
            if (_value_list.Count != subClassification.itemNum) return false;

            for (int i = 0; i < _value_list.Count; i++)
            {
                // Values are applied by position; the ???? filler would only cover missing slots,
                // which the count check above rules out.
                subClassification.setAllCalibrationValue(_value_list.ToArray(), "????");
            }
            return true;
        }

        /// <summary>
        /// Always returns an object; a null sub-classification or item list gives an empty value
        /// list and a null caption.
        /// </summary>
        public static SubClassification_Save create(ParameterCalibration_SubClassification subClassification)
        {
            var subSave = new SubClassification_Save();
            if (subClassification != null && subClassification.itemList != null)
            {
                subSave._classification = subClassification.classificationText;
                foreach (var item in subClassification.itemList)
                {
                    subSave.addValueToList(item.getCalibrationValue());
                }
            }
            return subSave;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Classification_Save
    {
        [JsonProperty(PropertyName = "Classification")]
        protected string _page_caption;
        [JsonProperty(PropertyName = "SubClassificationCollection")]
        protected List<SubClassification_Save> _sub_classification_list;

        /// <summary>
        /// The list starts empty so create can append without a null check.
        /// </summary>
        public Classification_Save() { _sub_classification_list = new List<SubClassification_Save>(); }
        public string pageCaptionText { get { return _page_caption; } }
        public List<SubClassification_Save> subClassificationList { get { return _sub_classification_list; } }
        public int subClassificationNum { get { return _sub_classification_list != null ? _sub_classification_list.Count : 0; } }

        /// <summary>
        /// Exact, case-sensitive caption match; the first match wins and null means none was found.
        /// </summary>
        public SubClassification_Save getSubClassification(string subClassificationName)
        {
            if (_sub_classification_list == null) return null;
            return _sub_classification_list.FirstOrDefault(
                (sub_cls) =>
                {
                    return sub_cls.classificationText == subClassificationName;
                });
        }

        /// <summary>
        /// Returns null for a null page or one without a sub-classification array, and
        /// addClassificationData then skips it.
        /// </summary>
        internal static Classification_Save create(ParameterCalibration_Classification pcClassificaton)
        {
            var page_save = new Classification_Save();
            if (pcClassificaton == null) return null;
            if (pcClassificaton.SubClassification == null) return null;

            page_save._page_caption = pcClassificaton.PageCaptionText;
            foreach (var subClass in pcClassificaton.SubClassification)
            {
                var subClassSave = SubClassification_Save.create(subClass);
                if (subClassSave != null) page_save._sub_classification_list.Add(subClassSave);
            }

            return page_save;
        }
    }

    /// <summary>
    /// Root object of a saved calibration file; addClassificationData does not fill the version
    /// bounds, so the caller sets them through the properties.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Classification_SaveList : JsonConfig_Base
    {
        [JsonProperty(PropertyName = "ClassificationDataCollection")]
        protected List<Classification_Save> _classification_list;
        [JsonProperty(PropertyName = "VersionMin")]
        protected string _version_min;
        [JsonProperty(PropertyName = "VersionMax")]
        protected string _version_max;

        public Classification_SaveList() { _classification_list = new List<Classification_Save>(); }
        public bool writeToFile(string filePath)
        {
            return this.write_to_file_tool<Classification_SaveList>(filePath);
        }

        /// <summary>
        /// Static entry point; reading goes through the base class's generic read helper with this
        /// type.
        /// </summary>
        public static Classification_SaveList readFromFile(string filePath)
        {
            return Classification_SaveList.read_from_file<Classification_SaveList>(filePath);
        }

        public void addClassificationData(ParameterCalibration_Classification pcClassificaton)
        {
            var page = Classification_Save.create(pcClassificaton);
            if (page != null)
                _classification_list.Add(page);
        }

        /// <summary>
        /// Both sides are trimmed before comparing, e.g. a stored caption " Page A " matches "Page
        /// A"; an empty list returns null.
        /// </summary>
        public Classification_Save getClassificationData(string classificationName)
        {
            if (_classification_list == null || _classification_list.Count <= 0) return null;
            return _classification_list.
                Select(c => new { c, str = c.pageCaptionText.Trim() }).
                Where(c => c.str == classificationName.Trim()).
                Select(c => c.c).FirstOrDefault();
        }

        public List<Classification_Save> classificationList { get { return _classification_list; } }
        public string versionMin
        {
            get { return _version_min; }
            set { _version_min = value; }
        }

        public string versionMax
        {
            get { return _version_max; }
            set { _version_max = value; }
        }
    }

    #endregion
}
