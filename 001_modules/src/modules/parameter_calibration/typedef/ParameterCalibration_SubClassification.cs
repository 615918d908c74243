/*
 * One sub-classification of a calibration page: a caption, two 16-bit identifiers, and a
 * polymorphic list of calibration items. Most methods fan a call out to each item, either with one
 * value for all items or with an array that check_and_fill_with_na_tool first pads or cuts to
 * exactly the item count. Nothing here assigns the item list beyond what deserialization fills, so
 * most methods return early on null. Row indexes are positions in the item list, which is how
 * click events from value buttons are mapped back to items.
 */
using System.Collections.Generic;
using System.Linq;
using JsonExtSerialization;
using Newtonsoft.Json;
using System;

namespace modules.parameter_calibration.typedef
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_SubClassification
    {
        /// <summary>
        /// 0xFFFF in either identifier marks it as unset; see isSystemDidValid and isValueDidValid.
        /// </summary>
        [JsonProperty(PropertyName = "SystemDID")]
        protected UInt16 _system_did;
        [JsonProperty(PropertyName = "CalibrationDID")]
        protected UInt16 _calibration_did;
        [JsonProperty(PropertyName = "SubClassification")]
        protected string _classification;
        /// <summary>
        /// Each item carries its concrete type in the JSON, so items come back as their derived
        /// classes, such as the edit-in-place or float items.
        /// </summary>
        [JsonProperty(PropertyName = "CalibrationItemList", ItemTypeNameHandling = TypeNameHandling.Objects)]
        protected List<ParameterCalibration_Item_Base> _item_list;

        /// <summary>
        /// Only the caption is set; the item list stays null, so the item methods below do nothing
        /// until items are loaded.
        /// </summary>
        public ParameterCalibration_SubClassification(string strClassification)
        {
            _classification = strClassification;
        }

        public UInt16 systemDid
        {
            set { _system_did = value; }
            get { return _system_did; }
        }
        public UInt16 calibrationDid
        {
            set { _calibration_did = value; }
            get { return _calibration_did; }
        }
        public string classificationText { get { return _classification; } }
        public List<ParameterCalibration_Item_Base> itemList { get { return _item_list; } }
        public int itemNum { get { return _item_list != null ? _item_list.Count : 0; } }

        public bool isSystemDidValid { get { return !(_system_did == 0xFFFF); } }
        public bool isValueDidValid { get { return !(_calibration_did == 0xFFFF); } }

        public void addClickEvent(EventHandler handler)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.addClickEventForValueButton(handler);
            }
        }

        /// <summary>
        /// Asks each item whether the sender belongs to its row and returns that row's index, or -1
        /// when no item claims it or there are no items.
        /// </summary>
        public int findClickRowIdForValueButton(Object sender)
        {
            if (_item_list == null) return -1;
            // using for, because need return index.
            for (int i = 0; i < _item_list.Count; i++)
            {
                if (_item_list[i].isThisRowClickEvent(sender))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// find the clicked button.
        /// </summary>
        /// <param name="sender">clicked button</param>
        /// <returns>whole button with state.</returns>
        public Calibration_Value_Type_Button findClickValueData(Object sender)
        {
            // Null comes back both when no row matches and when the row's input data is not a
            // Calibration_Value_Type_Button.
            var idx = findClickRowIdForValueButton(sender);
            if (idx < 0) return null;
            return _item_list[idx].inputValueData as Calibration_Value_Type_Button;
        }

        /// <summary>
        /// Returns an array of exactly itemNum entries: a prefix of the input, then the filler.
        /// With 4 items, [a, b] gives [a, b, NA, NA], six values keep only the first four, and null
        /// gives four fillers.
        /// </summary>
        private T[] check_and_fill_with_na_tool<T>(T[] strArray, T strNA)
        {
            int iMinLength = strArray == null ? 0 : strArray.Length;
            var item_num = this.itemNum;
            if (iMinLength > item_num) iMinLength = item_num;

            var strAllValue = Enumerable.Repeat(strNA, item_num).ToArray<T>();
            if (strArray != null) Array.Copy(strArray, strAllValue, iMinLength);
            return strAllValue;
        }

        /// <summary>
        /// Rows beyond the given array get bValue, false by default, so a short array disables the
        /// rest.
        /// </summary>
        public void enableAllSystemCell(bool[] bArray, bool bValue = false)
        {
            var bAllValue = check_and_fill_with_na_tool(bArray, bValue);

            var bNum = this.itemNum;
            for (int i = 0; i < bNum; i++)
            {
                _item_list[i].enableSystemCell(bAllValue[i]);
            }
        }

        public void enableAllSystemCell(bool bEnable)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.enableSystemCell(bEnable);
            }
        }

        public void enableAllCalibrationCell(bool[] bArray, bool bValue = false)
        {
            var bAllValue = check_and_fill_with_na_tool(bArray, bValue);

            var bNum = this.itemNum;
            for (int i = 0; i < bNum; i++)
            {
                _item_list[i].enableValueCell(bAllValue[i]);
            }
        }

        public void enableAllCalibrationCell(bool bEnable)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.enableValueCell(bEnable);
            }
        }

        /// <summary>
        /// purpose:
        ///  item: a combined control contain both EditInPlace and DropDown mode, due to hide and show input editor is not user friendly.
        ///  </summary>
        /// <param name="bValid"></param>
        public void setCalibrationModeValid(bool bValid)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.setCalibrationModeValid(bValid);
            }
        }

        /// <summary>
        /// set all system value, 
        ///  value array less than item number, then filled with strNa
        /// </summary>
        /// <param name="strArray"></param>
        public void setAllSystemValue(string[] strArray, string strNa = "N/A")
        {
            if (_item_list == null) return;

            var strAllValue = check_and_fill_with_na_tool(strArray, strNa);

            var iItemNum = itemNum;
            for (int i = 0; i < iItemNum; i++)
            {
                _item_list[i].setSystemValue(strAllValue[i]);
            }
        }

        public void setAllSystemValue(string strValue)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.setSystemValue(strValue);
            }
        }

        /// <summary>
        /// Missing entries become ????, and each item applies its own not-saved check to the value
        /// it receives.
        /// </summary>
        public void setAllCalibrationValueWithNotSavedCheck(string[] strArray, string strNa = "????")
        {
            if (_item_list == null) return;

            var strAllValue = check_and_fill_with_na_tool(strArray, strNa);
            var iItemNum = itemNum;
            for (int i = 0; i < iItemNum; i++)
            {
                _item_list[i].setCalibrationValueWithNotSavedCheck(strAllValue[i]);
            }
        }

        /// <summary>
        /// Missing entries default to N/A; this calls each item's setCalibrationValue rather than
        /// the not-saved variant above.
        /// </summary>
        public void setAllCalibrationValue(string[] strArray, string strNa = "N/A")
        {
            if (_item_list == null) return;
            var strAllValue = check_and_fill_with_na_tool(strArray, strNa);

            var iItemNum = itemNum;
            for (int i = 0; i < iItemNum; i++)
            {
                _item_list[i].setCalibrationValue(strAllValue[i]);
            }
        }

        public void setAllCalibrationValue(string strValue)
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.setCalibrationValue(strValue);
            }
        }

        public void calibrationRestoreBackColor()
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.calibrationRestoreBackColor();
            }
        }

        public void checkAndSetDiffColor()
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.checkAndSetDiffColor();
            }
        }

        /// <summary>
        /// Each item supplies its own minimum as a string and parses it back through
        /// setSystemValue.
        /// </summary>
        public void setAllSystemValueToMinValue()
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.setSystemValue(item.getMinValue());
            }
        }

        public void setAllCalibrationValueToMinValue()
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                item.setCalibrationValue(item.getMinValue());
            }
        }

        /// <summary>
        /// The exact type match means only items whose runtime type is
        /// ParameterCalibration_Item_Float are touched, not subclasses of it. Their system value is
        /// copied into the calibration value with the not-saved check.
        /// </summary>
        public void batchSetCalibrationFromSystem_Float()
        {
            if (_item_list == null) return;
            foreach (var item in _item_list)
            {
                if (item.GetType() == typeof(ParameterCalibration_Item_Float))
                {
                    string strSystemValue = item.getSystemValue();
                    item.setCalibrationValueWithNotSavedCheck(strSystemValue);
                }
            }
        }

        /// <summary>
        /// True for a null or empty list, since All over no items is true.
        /// </summary>
        public bool isAllClibrationDataValid()
        {
            if (_item_list == null) return true;
            return _item_list.All(x => x.isCalibrationValueValid);
        }

        /// <summary>
        /// One string per item in list order, the same order in which setAllCalibrationValue
        /// applies an array.
        /// </summary>
        public List<string> getAllCalibrationValue()
        {
            return _item_list.Select(t => t.getCalibrationValue()).ToList();
        }

        public List<string> getAllSystemValue()
        {
            return _item_list.Select(t => t.getSystemValue()).ToList();
        }
    }
}
