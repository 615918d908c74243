/*
 * Drives the state-of-charge calibration screen. It reads controller values into the grid's system
 * and calibration columns, writes edited values back over the diagnostic link, and moves values to
 * and from the data file. Each sub-classification is routed by its DID to one of three shapes: the
 * capacity pair, the four-value calibration configuration, or a list of four-value calibration
 * records, each with its own serialised class below. The capacity pair is held in amp-hours but
 * shown as percentages, so every path that touches it rescales through the rated capacity from
 * get_capacity. update_system_value also caches the efficiencies that saveCalibrationToData adds
 * to the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using modules.parameter_calibration.typedef;
using Newtonsoft.Json;
using SourceGrid;
using uds_comm;

namespace modules.parameter_calibration.view
{
    /// <summary>
    /// Screen controller for the SOC page; it overrides the base view's read, write, load and save
    /// hooks and adds the capacity-percentage conversion and the efficiency snapshot.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Soc : ParameterCalibrationViewbase
    {
        /// <summary>
        /// Efficiency snapshot, replaced by read_efficiency_config at the end of every
        /// update_system_value and read by save_efficiency_data, so saved efficiencies are those of
        /// the last system refresh. The constructor gives it an initial object so that saving
        /// before any refresh still has something to inspect.
        /// </summary>
        protected UDSDIDGetBcuBasicInfo.DataStruct _charge_discharge_efficiency;
        public ParameterCalibration_Soc()
        {
            _charge_discharge_efficiency = new UDSDIDGetBcuBasicInfo.DataStruct();
        }

        ~ParameterCalibration_Soc()
        {
        }

        /// <summary>
        /// Returns false without touching the grid when no JSON configuration is loaded; otherwise
        /// the base setup runs first and only then are the row buttons hooked, the ones
        /// row_btn_click_event answers.
        /// </summary>
        public override bool init(Grid uiGrid)
        {
            if (_json_config == null)
            {
                return false;
            }

            base.init(uiGrid);
            add_all_button_event();
            return true;
        }

        /// <summary>
        /// Reads the battery basic information that carries the rated capacity, trying up to three
        /// times with a 600 ms timeout each and stopping at the first positive response. The DID
        /// object is returned even when all three attempts fail, so callers must check
        /// isPositiveResponse or the capacity's isDataValid themselves.
        /// </summary>
        UDSDIDBatteryBasicInfomation get_capacity()
        {
            UDSDIDBatteryBasicInfomation soh_did = new UDSDIDBatteryBasicInfomation();
            soh_did.TimeOutMs = 600;

            for (int i = 0; i < 3; i++)
            {
                _uds_comm.Transmit(soh_did);
                if (soh_did.isPositiveResponse)
                {
                    break;
                }
            }

            return soh_did;
        }

        /// <summary>
        /// Finds the sub-classification that owns the clicked button by asking each one in turn,
        /// and ignores clicks from any other sender.
        /// </summary>
        public override void row_btn_click_event(object sender, EventArgs e)
        {
            // 优先执行校准btn对应的命令
            Calibration_Value_Type_Button calibrationButton = null;
            ParameterCalibration_SubClassification buttonSubClassification = null;

            foreach (var sub in _json_config.SubClassification)
            {
                calibrationButton = sub.findClickValueData(sender);
                if (calibrationButton != null)
                {
                    buttonSubClassification = sub;
                    break;
                }
            }

            if (calibrationButton == null)
            {
                return;
            }

            // Only the capacity-configuration button is handled, because write_calibration_value
            // skips that DID during bulk writes; this click is the only path that sends the pair
            // to the controller.
            if (calibrationButton.buttonDid == UDSDIDGetCalibrationArray_SOCConfig._ca_did)
            {
                if (!write_soc_config_value(buttonSubClassification))
                {
                    System.Windows.Forms.MessageBox.Show(DORVORIA.Common.ResourceCulture.GetString("WRITE_SOC_SOH_FAILED"), DORVORIA.Common.ResourceCulture.GetString("CALIBRATION"));
                    return;
                }
                // Reached only after a successful write; on failure the early return leaves the
                // background colour as it was.
                buttonSubClassification.calibrationRestoreBackColor();
            }
        }

        /// <summary>
        /// Makes one transmission with no retry. The result of getData replaces the cache whatever
        /// the response, so the next save sees exactly what this read produced.
        /// </summary>
        protected void read_efficiency_config()
        {
            var config_uds = new UDSDIDGetBcuBasicInfo();

            _uds_comm.Transmit(config_uds);
            _charge_discharge_efficiency = config_uds.getData();
        }
        /// <summary>
        /// Adds the cached charge and discharge efficiencies to the collection as a two-value
        /// record. If either is flagged not available, nothing is added and any SocEfficiency
        /// already in the collection stays as it was.
        /// </summary>
        protected void save_efficiency_data(ParameterCalibration_DataCollection dataCollection)
        {
            if (_charge_discharge_efficiency._charge_efficiency.isDataNA)
            {
                return;
            }

            if (_charge_discharge_efficiency._discharge_efficiency.isDataNA)
            {
                return;
            }

            List<string> strList = new List<string>();
            strList.Add(_charge_discharge_efficiency._charge_efficiency.ValueStringNoUnit);
            strList.Add(_charge_discharge_efficiency._discharge_efficiency.ValueStringNoUnit);

            // The record reads its two values from the start of strList, charge first and
            // discharge second, matching the order they were added above.
            int offset = 0;
            ParameterCalibration_SocEfficiency socEfficiency = new ParameterCalibration_SocEfficiency();
            socEfficiency.add_from_string_list(strList, ref offset);
            socEfficiency.Name = "SOC效率因子";

            dataCollection.SocEfficiency = socEfficiency;
        }

        /// <summary>
        /// Copies file values into the calibration column of every sub-classification that has data
        /// under its classification text; the others are left unchanged. Returns false only when
        /// the collection or configuration is missing, never because of bad individual values.
        /// </summary>
        public override bool loadCalibrationFromData(ParameterCalibration_DataCollection dataCollection)
        {
            if (dataCollection == null || _json_config == null || _json_config.SubClassification == null)
            {
                return false;
            }

            foreach (var sub in _json_config.SubClassification)
            {
                var did = sub.systemDid;
                var calibData = dataCollection.get_sub_classification_data(sub.classificationText);
                if (calibData != null)
                {
                    // 特殊处理SOC校准配置值，将绝对值转换为百分比
                    if (did == UDSDIDGetCalibrationArray_SOCConfig._sys_did)
                    {
                        // The file stores the capacity pair in amp-hours, so before display it is
                        // converted with the live rated capacity, which must read as valid at load
                        // time.
                        string[] strArray = calibData.get_value_string_list().ToArray();
                        bool[] validArray = new bool[strArray.Length];

                        for (int i = 0; i < strArray.Length; i++)
                        {
                            float fvalue;
                            // Marks which entries are numeric; the conversion refuses the whole
                            // pair if any entry is not.
                            validArray[i] = float.TryParse(strArray[i], out fvalue);
                        }

                        // With a rated 100 Ah and file values 80 and 40, this yields 80 and 50. If
                        // the conversion is refused, an empty array is passed on instead of the
                        // raw amp-hours.
                        strArray = convert_soc_config_to_percentage_config(strArray, validArray, out validArray);

                        sub.setAllCalibrationValueWithNotSavedCheck(strArray);
                    }
                    else
                    {
                        sub.setAllCalibrationValueWithNotSavedCheck(calibData.get_value_string_list().ToArray());
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns the amp-hour pair into percentages: the first value relative to the rated
        /// capacity, the second relative to the first value. It overwrites strArray in place and
        /// returns empty arrays when the capacity is not valid, fewer than two values are present,
        /// or any value was flagged invalid. Example: rated 100 Ah with 80 and 40 gives 80 / 100 =
        /// 0.8, shown as 80, then 40 / (100 × 0.8) = 0.5, shown as 50.
        /// </summary>
        string[] convert_soc_config_to_percentage_config(string[] strArray, bool[] validArray, out bool[] newValidArray)
        {
            var capacityStruct = get_capacity().getBatteryBasicInfoData()._capacity;
            bool dataValid = !validArray.Any(x => x == false);

            if (!capacityStruct.isDataValid 
                || strArray.Length < 2
                || !dataValid)
            {
                newValidArray = new bool[0];
                return new string[0];
            }

            float propretion = 1;

            float fvalue;
            float fvalue2;

            if (!float.TryParse(strArray[0], out fvalue))
            {
                newValidArray = new bool[0];
                return new string[0];
            }

            propretion = capacityStruct.Value == 0 ? 0 : fvalue / capacityStruct.Value;

            strArray[0] = string.Format("{0}", propretion * 100);

            // The second value is measured against the first value in amp-hours, which is rated
            // capacity times the proportion just found. A non-positive base gives 0 instead of
            // being divided by.
            if (float.TryParse(strArray[1], out fvalue2))
            {
                if (capacityStruct.Value * propretion <= 0)
                {
                    propretion = 0;
                }
                else
                {
                    propretion = (fvalue2) / (capacityStruct.Value * propretion);
                }

                strArray[1] = string.Format("{0}", propretion * 100);
            }
            else
            {
                // An unparseable second value is shown as 0, while the first value stays
                // converted.
                strArray[1] = string.Format("{0}", 0f);
            }

            newValidArray = validArray;
            return strArray;
        }

        /// <summary>
        /// Shows the capacity pair as percentages; when the conversion is refused, both the value
        /// array and the enable array are empty.
        /// </summary>
        void update_system_value_soc_config(ParameterCalibration_SubClassification sub, string[] strArray, bool[] validArray)
        {
            bool[] newValidArray;
            var newStrArray = convert_soc_config_to_percentage_config(strArray, validArray, out newValidArray);

            sub.setAllSystemValue(newStrArray);
            sub.enableAllSystemCell(newValidArray);
        }

        /// <summary>
        /// Refreshes the system column. For each sub-classification with items, it picks the reader
        /// class that matches its system DID (calibration configuration, capacity pair, or
        /// calibration records by default), reads it and fills the grid. The efficiency snapshot is
        /// refreshed last, after every sub-classification.
        /// </summary>
        public override void update_system_value()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int i = 0; i < _json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                if (sub != null && sub.itemNum > 0)
                {
                    var did = sub.systemDid;

                    UDSDIDGetCalibrationArray_SOC_VirtualBase readdid;

                    if ((did == UDSDIDGetCalibrationArray_SOCCalibrationConfig._sys_did))
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOCCalibrationConfig(did);
                    }
                    else if (did == UDSDIDGetCalibrationArray_SOCConfig._sys_did)
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOCConfig(did);
                    }
                    else
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOC(did);
                    }

                    // Rows whose system DID is flagged invalid are not sent, but they are still
                    // filled below from a reader that never transmitted.
                    if (sub.isSystemDidValid)
                    {
                        _uds_comm.Transmit(readdid);
                    }

                    //特殊处理SOC校准配置值，将绝对值转换为百分比
                    if (did == UDSDIDGetCalibrationArray_SOCConfig._sys_did)
                    {
                        update_system_value_soc_config(sub, readdid.getStringArray(), readdid.getValidArray());
                    }
                    else
                    {
                        sub.setAllSystemValue(readdid.getStringArray());
                        sub.enableAllSystemCell(readdid.getValidArray());
                    }
                }
            }

            read_efficiency_config();
        }


        /// <summary>
        /// Mirror of update_system_value for the calibration column, choosing the reader by
        /// calibration DID; no efficiency read happens here.
        /// </summary>
        public override void update_calibration_value()
        {
            if (_json_config == null)
            {
                return;
            }

            for (int i = 0; i < _json_config.SubClassificationNum; i++)
            {
                ParameterCalibration_SubClassification sub = _json_config.getSubClassification(i);
                if (sub != null && sub.itemNum > 0)
                {
                    var did = sub.calibrationDid;
                    UDSDIDGetCalibrationArray_SOC_VirtualBase readdid;

                    if ((did == UDSDIDGetCalibrationArray_SOCCalibrationConfig._ca_did))
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOCCalibrationConfig(did);
                    }
                    else if (did == UDSDIDGetCalibrationArray_SOCConfig._ca_did)
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOCConfig(did);
                    }
                    else
                    {
                        readdid = new UDSDIDGetCalibrationArray_SOC(did);
                    }
                    if (sub.isValueDidValid)
                    {
                        _uds_comm.Transmit(readdid);
                    }

                    if (did != UDSDIDGetCalibrationArray_SOCConfig._ca_did)//SOC校准配置的显示没有实际意义，屏蔽掉
                    {
                        sub.setAllCalibrationValue(readdid.getStringArray());
                        sub.enableAllCalibrationCell(readdid.getValidArray());
                    }
                }
            }
        }

        /// <summary>
        /// Always returns null in this view; saving goes through the per-shape converters called
        /// from saveCalibrationToData.
        /// </summary>
        public override ParameterCalibration_FormatData convert_to_save_data(ParameterCalibration_SubClassification subClassification)
        {
            return null;
        }

        /// <summary>
        /// Writes one sub-classification during a bulk write. A null argument, an invalid value DID
        /// or incomplete calibration data count as nothing to do and return true, so they never
        /// report failure. False comes only from the writers, on a failed conversion or a negative
        /// response.
        /// </summary>
        public override bool write_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (subClassification == null)
            {
                return true;
            }

            if (!subClassification.isValueDidValid)
            {
                return true;
            }

            if (!subClassification.isAllClibrationDataValid())
            {
                return true;
            }

            var id = subClassification.calibrationDid;
            if (id == UDSDIDGetCalibrationArray_SOCCalibrationConfig._ca_did)
            {
                return write_soc_calibration_config_value(subClassification);
            }
            else if (id == UDSDIDGetCalibrationArray_SOCConfig._ca_did)
            {
                // The capacity pair is skipped here and reaches the controller only through its
                // own row button.
                return true;
            }
            else
            {
                return write_soc_calibration_value(subClassification);
            }
        }

        /// <summary>
        /// Builds the file contents. The calibration configuration and the capacity pair each
        /// become a single named record, other sub-classifications are appended to FormatDataList,
        /// and any whose conversion returns null are left out. Efficiencies are added last, from
        /// the snapshot taken by update_system_value.
        /// </summary>
        public override void saveCalibrationToData(ParameterCalibration_DataCollection dataCollection)
        {
            if (dataCollection == null || _json_config == null || _json_config.SubClassification == null)
            {
                return;
            }

            foreach (var sub in _json_config.SubClassification)
            {
                var id = sub.calibrationDid;
                if (id == UDSDIDGetCalibrationArray_SOCCalibrationConfig._ca_did)
                {
                    ParameterCalibration_SOCCalibrationConfig socCalibrationConfig = convert_to_save_data_calibration_config(sub);
                    if (socCalibrationConfig != null)
                    {
                        socCalibrationConfig.Name = sub.classificationText;
                        dataCollection.SocCalibrationParam = socCalibrationConfig;
                    }
                }
                else if (id == UDSDIDGetCalibrationArray_SOCConfig._ca_did)
                {
                    // Unlike the other shapes, the capacity pair is taken from the system column
                    // and rescaled to amp-hours, so saving it needs a successful live capacity
                    // read.
                    ParameterCalibration_SOCConfig socConfig = convert_to_save_data_soc_config(sub);
                    if (socConfig != null)
                    {
                        socConfig.Name = sub.classificationText;
                        dataCollection.SocConfigParam = socConfig;
                    }
                }
                else
                {
                    ParameterCalibration_FormatData calibrationData = convert_to_save_data_calibration_data(sub);
                    if (calibrationData != null)
                    {
                        calibrationData.Name = sub.classificationText;
                        dataCollection.FormatDataList.Add(calibrationData);
                    }
                }
            }

            save_efficiency_data(dataCollection);
        }

        /// <summary>
        /// Needs at least four calibration values, otherwise returns null. Values that do not parse
        /// are stored as NaN, so the record still serialises but cannot be written.
        /// </summary>
        public ParameterCalibration_SOCCalibrationConfig convert_to_save_data_calibration_config(ParameterCalibration_SubClassification subClassification)
        {
            int Offset = 0;
            var value = subClassification.getAllCalibrationValue();
            ParameterCalibration_SOCCalibrationConfig socCalibrationConfig = new ParameterCalibration_SOCCalibrationConfig();

            if (value == null || value.Count < socCalibrationConfig.MemberNum)
            {
                return null;
            }

            socCalibrationConfig.add_from_string_list(value, ref Offset);

            return socCalibrationConfig;
        }

        /// <summary>
        /// Writes the four-value configuration. Returns true when should_write_sub_classification
        /// finds nothing to write, and false when conversion yields nothing, any value is NaN, or
        /// the controller answers negatively.
        /// </summary>
        bool write_soc_calibration_config_value(ParameterCalibration_SubClassification subClassification)
        {
            if (!should_write_sub_classification(subClassification))
            {
                return true;
            }

            var calibrationConfig = convert_to_save_data_calibration_config(subClassification);
            if (calibrationConfig == null)
            {
                return false;
            }

            // The as cast leaves data null when any member is NaN, because the converter then
            // returns null.
            var data = calibrationConfig.convert_to_uds_unit_data_item(0) as UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData;
            if (data == null)
            {
                return false;
            }

            UDSDIDSetCalibrationArray_SOCCalibrationConfig Did2E = new UDSDIDSetCalibrationArray_SOCCalibrationConfig(subClassification.calibrationDid, data);

            _uds_comm.Transmit(Did2E);

            if (!Did2E.isPositiveResponse)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Groups calibration values into four-value records and drops any incomplete tail: 10
        /// values give 10 / 4 = 2 records, and the last two values are ignored. Offset is shared
        /// across the calls, and one failed record makes the whole result null.
        /// </summary>
        public ParameterCalibration_FormatData convert_to_save_data_calibration_data(ParameterCalibration_SubClassification subClassification)
        {
            var value = subClassification.getAllCalibrationValue();

            ParameterCalibration_Data_SOCCalibration soc_calibration = new ParameterCalibration_Data_SOCCalibration();

            int Offset = 0;
            int times = value.Count / soc_calibration.MemberNum;
            for (int i = 0; i < times; i++)
            {
                if (!soc_calibration.add_from_string_list(value, ref Offset))
                {
                    return null;
                }
            }

            return soc_calibration;
        }

        /// <summary>
        /// Writes all calibration records in one request built from
        /// convert_to_save_data_calibration_data. Returns true when there is nothing to write and
        /// false on a negative response.
        /// </summary>
        bool write_soc_calibration_value(ParameterCalibration_SubClassification subClassification)
        {
            if (!should_write_sub_classification(subClassification))
            {
                return true;
            }

            var value = subClassification.getAllCalibrationValue();

            List<UDSDIDGetCalibrationArray_SOC.UnitData> udsDatas = new List<UDSDIDGetCalibrationArray_SOC.UnitData>();
            foreach (var item in convert_to_save_data_calibration_data(subClassification).convert_to_uds_unit_data())
            {
                udsDatas.Add(item as UDSDIDGetCalibrationArray_SOC.UnitData);
            }

            UDSDIDSetCalibrationArray_SOC Did2E = new UDSDIDSetCalibrationArray_SOC(subClassification.calibrationDid, udsDatas);

            _uds_comm.Transmit(Did2E);

            if (!Did2E.isPositiveResponse)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the amp-hour pair from the percentages in the system column, the inverse of
        /// convert_soc_config_to_percentage_config. Returns null when there are fewer than two
        /// values, the capacity read fails or is invalid, or any value is not numeric. Example:
        /// rated 100 Ah with 80 and 50 gives 80 × 100 / 100 = 80 Ah, then 50 × 80 / 100 = 40 Ah.
        /// </summary>
        public ParameterCalibration_SOCConfig convert_to_save_data_soc_config(ParameterCalibration_SubClassification subClassification)
        {
            float fvalue;
            int Offset = 0;
            ParameterCalibration_SOCConfig socConfig = new ParameterCalibration_SOCConfig();

            var value = subClassification.getAllSystemValue();
            if (value == null || value.Count < socConfig.MemberNum)
            {
                return null;
            }

            var capacityDid = get_capacity();
            if (!capacityDid.isPositiveResponse)
            {
                return null;
            }

            var capacityData = capacityDid.getBatteryBasicInfoData()._capacity;
            if (!capacityData.isDataValid)
            {
                return null;
            }

            if (value.Any(x => !float.TryParse(x, out fvalue)))
            {
                return null;
            }

            if (capacityData.Value == 0) // 容量 == 0时数据无意义
            {
                // Stores a zero pair instead of scaling, so a zero capacity always saves 0 and 0
                // whatever the percentages are.
                socConfig.add_from_string_list(new List<string> { "0", "0" }, ref Offset);
                return socConfig;
            }

            List<string> x1x2 = new List<string>();
            float.TryParse(value[0], out fvalue);
            fvalue = (fvalue * capacityData.Value) / 100.0f;
            x1x2.Add(string.Format("{0}", fvalue));

            float fvalue2;
            float.TryParse(value[1], out fvalue2);
            // Scaled by the total just computed, not by the rated capacity, because the second
            // percentage is relative to the first value.
            fvalue2 = (fvalue2 * fvalue) / 100.0f;
            x1x2.Add(string.Format("{0}", fvalue2));

            socConfig.add_from_string_list(x1x2, ref Offset);
            return socConfig;
        }

        /// <summary>
        /// Sends the capacity pair when its row button is clicked. It follows the same gate and
        /// failure rules as the configuration writer, with values taken from the system column
        /// through convert_to_save_data_soc_config.
        /// </summary>
        bool write_soc_config_value(ParameterCalibration_SubClassification subClassification)
        {
            if (!should_write_sub_classification(subClassification))
            {
                return true;
            }

            var calibrationConfig = convert_to_save_data_soc_config(subClassification);
            if (calibrationConfig == null)
            {
                return false;
            }

            var data = calibrationConfig.convert_to_uds_unit_data_item(0) as UDSDIDGetCalibrationArray_SOCConfig.UnitData;
            if (data == null)
            {
                return false;
            }

            UDSDIDSetCalibrationArray_SOCConfig Did2E = new UDSDIDSetCalibrationArray_SOCConfig(subClassification.calibrationDid, data);

            _uds_comm.Transmit(Did2E);

            if (!Did2E.isPositiveResponse)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// One calibration record of four values, two udsSOCSOH values followed by two udsTime6 values,
    /// each converted to its wire type for a write.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_Data_SOCCalibration : ParameterCalibration_FormatData
    {
        public ParameterCalibration_Data_SOCCalibration()
        {
        }

        public override int MemberNum
        {
            get { return 4; }
        }

        /// <summary>
        /// Returns null when the record fails is_uint_data_valid. A field equal to its type's
        /// invValue is passed through as that marker rather than converted as a number.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            var values = _list[ID];
            if (!is_uint_data_valid(values))
            {
                return null;
            }

            UDSDIDGetCalibrationArray_SOC.UnitData unitData = new UDSDIDGetCalibrationArray_SOC.UnitData();
            if (values[0] == udsSOCSOH.invValue)
            {
                unitData._value1 = new udsSOCSOH(udsSOCSOH.invValue);
            }
            else
            {
                unitData._value1 = new udsSOCSOH(values[0]);
            }

            if (values[1] == udsSOCSOH.invValue)
            {
                unitData._value2 = new udsSOCSOH(udsSOCSOH.invValue);
            }
            else
            {
                unitData._value2 = new udsSOCSOH(values[1]);
            }

            if (values[2] == udsTime6.invValue)
            {
                unitData._time1 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                unitData._time1 = new udsTime6(values[2]);
            }

            if (values[3] == udsTime6.invValue)
            {
                unitData._time2 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                unitData._time2 = new udsTime6(values[3]);
            }

            return unitData;
        }
    }
    /// <summary>
    /// The four-value calibration configuration as stored in the file. Parse failures are kept as
    /// NaN, which blocks conversion for writing.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_SOCCalibrationConfig : ParameterCalibration_Data_Base
    {
        [JsonProperty(PropertyName = "capHighCalibAverageVolt")]
        protected float _cap_high_calib_average_volt;

        [JsonProperty(PropertyName = "capLowCalibAverageVolt")]
        protected float _cap_low_calib_average_volt;

        [JsonProperty(PropertyName = "capLowCalibSoc")]
        protected float _cap_low_calib_soc;

        [JsonProperty(PropertyName = "capLowCalibDelay")]
        protected float _cap_low_calib_delay;

        public ParameterCalibration_SOCCalibrationConfig()
        {
        }

        public override int MemberNum
        {
            get { return 4; }
        }

        /// <summary>
        /// Reads the first four entries in order. Returns false only when fewer than MemberNum
        /// entries are given, never because of unparseable text.
        /// </summary>
        public override bool add_from_string_list(List<string> strList, ref int Offset)
        {
            if (strList == null || strList.Count < MemberNum)
            {
                return false;
            }

            if (!float.TryParse(strList[0], out _cap_high_calib_average_volt))
            {
                _cap_high_calib_average_volt = float.NaN;
            }

            if (!float.TryParse(strList[1], out _cap_low_calib_average_volt))
            {
                _cap_low_calib_average_volt = float.NaN;
            }

            if (!float.TryParse(strList[2], out _cap_low_calib_soc))
            {
                _cap_low_calib_soc = float.NaN;
            }

            if (!float.TryParse(strList[3], out _cap_low_calib_delay))
            {
                _cap_low_calib_delay = float.NaN;
            }

            return true;
        }

        /// <summary>
        /// Returns null if any member is NaN. Otherwise it builds the unit data (two voltages, an
        /// SOC value and a delay) and keeps each type's invalid marker as it is.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {

            if (float.IsNaN(_cap_high_calib_average_volt))
            {
                return null;
            }

            if (float.IsNaN(_cap_low_calib_average_volt))
            {
                return null;
            }

            if (float.IsNaN(_cap_low_calib_soc))
            {
                return null;
            }

            if (float.IsNaN(_cap_low_calib_delay))
            {
                return null;
            }

            UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData unitData = new UDSDIDGetCalibrationArray_SOCCalibrationConfig.UnitData();
            if (_cap_high_calib_average_volt == udsIndVoltage.invValue)
            {
                unitData._value1 = new udsIndVoltage(udsIndVoltage.invValue);
            }
            else
            {
                unitData._value1 = new udsIndVoltage(_cap_high_calib_average_volt);
            }

            if (_cap_low_calib_average_volt == udsIndVoltage.invValue)
            {
                unitData._value2 = new udsIndVoltage(udsIndVoltage.invValue);
            }
            else
            {
                unitData._value2 = new udsIndVoltage(_cap_low_calib_average_volt);
            }

            if (_cap_low_calib_soc == udsSOCSOH.invValue)
            {
                unitData._value3 = new udsSOCSOH(udsSOCSOH.invValue);
            }
            else
            {
                unitData._value3 = new udsSOCSOH(_cap_low_calib_soc);
            }

            if (_cap_low_calib_delay == udsTime6.invValue)
            {
                unitData._value4 = new udsTime6(udsTime6.invValue);
            }
            else
            {
                unitData._value4 = new udsTime6(_cap_low_calib_delay);
            }

            return unitData;
        }

        public override List<string> get_value_string_list()
        {
            return new List<string>()
            {
                _cap_high_calib_average_volt.ToString(), _cap_low_calib_average_volt.ToString(), _cap_low_calib_soc.ToString(), _cap_low_calib_delay.ToString()
            };
        }

        /// <summary>
        /// These text fields are serialised next to the values, so the file carries a readable
        /// description and unit for each one.
        /// </summary>
        [JsonProperty(PropertyName = "capHighCalibAverageVolt_comment")]
        internal string _cap_high_calib_average_volt_comment = "过充容量校正平均电压阀值，V";

        [JsonProperty(PropertyName = "capLowCalibAverageVolt_comment")]
        internal string _cap_low_calib_average_volt_comment = "过放容量校正平均电压阀值，V";

        [JsonProperty(PropertyName = "capLowCalibSoc_comment")]
        internal string _cap_low_calib_soc_comment = "过放容量校正SOC阈值，1%";

        [JsonProperty(PropertyName = "capLowCalibDelay_comment")]
        internal string _cap_low_calib_delay_comment = "过放容量校正延时，秒";
    }

    /// <summary>
    /// The capacity pair, total first and remaining second, in amp-hours as written to the file and
    /// sent to the controller.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_SOCConfig : ParameterCalibration_Data_Base
    {
        [JsonProperty(PropertyName = "capacityTotal")]
        protected float _capacity_total;

        [JsonProperty(PropertyName = "capacityRemain")]
        protected float _capacity_remain;

        public ParameterCalibration_SOCConfig()
        {
        }

        public override int MemberNum
        {
            get { return 2; }
        }

        public override bool add_from_string_list(List<string> strList, ref int Offset)
        {
            if (strList == null || strList.Count < MemberNum)
            {
                return false;
            }

            if (!float.TryParse(strList[0], out _capacity_total))
            {
                _capacity_total = float.NaN;
            }

            if (!float.TryParse(strList[1], out _capacity_remain))
            {
                _capacity_remain = float.NaN;
            }

            return true;
        }

        /// <summary>
        /// Returns null if either value is NaN; otherwise both values go out as udsCapacity1, with
        /// the invalid marker preserved.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int id)
        {
            if (float.IsNaN(_capacity_remain))
            {
                return null;
            }

            if (float.IsNaN(_capacity_total))
            {
                return null;
            }

            UDSDIDGetCalibrationArray_SOCConfig.UnitData unitData = new UDSDIDGetCalibrationArray_SOCConfig.UnitData();
            if (_capacity_total == udsCapacity1.invValue)
            {
                unitData._value1 = new udsCapacity1(udsCapacity1.invValue);
            }
            else
            {
                unitData._value1 = new udsCapacity1(_capacity_total);
            }

            if (_capacity_remain == udsCapacity1.invValue)
            {
                unitData._value2 = new udsCapacity1(udsCapacity1.invValue);
            }
            else
            {
                unitData._value2 = new udsCapacity1(_capacity_remain);
            }


            return unitData;
        }

        public override List<string> get_value_string_list()
        {
            return new List<string>()
            {
                _capacity_total.ToString(), _capacity_remain.ToString(),
            };
        }

        [JsonProperty(PropertyName = "capacityTotal_comments")]
        internal string _capacity_total_comments = "总容量，Ah";

        [JsonProperty(PropertyName = "capacityRemain_comments")]
        internal string _capacity_remain_comments = "剩余容量，Ah";
    }

    /// <summary>
    /// Charge and discharge efficiencies, kept only for the data file.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterCalibration_SocEfficiency : ParameterCalibration_Data_Base
    {
        [JsonProperty(PropertyName = "chargeIntegralEfficiency")]
        protected float _charge_integral_efficiency;

        [JsonProperty(PropertyName = "dischargeIntegralEfficiency")]
        protected float _discharge_integral_efficiency;

        [JsonProperty(PropertyName = "chargeIntegralEfficiency_comments")]
        internal string _charge_integral_efficiency_comments= "充电效率因子, 单位1%";
        [JsonProperty(PropertyName = "dischargeIntegralEfficiency_comments")]
        protected string _discharge_integral_efficiency_comments = "放电效率因子, 单位1%";

        public ParameterCalibration_SocEfficiency()
        {
        }

        public override int MemberNum
        {
            get { return 2; }
        }

        public override bool add_from_string_list(List<string> strList, ref int Offset)
        {
            if (strList == null || strList.Count < MemberNum)
            {
                return false;
            }

            if (!float.TryParse(strList[0], out _charge_integral_efficiency))
            {
                _charge_integral_efficiency = float.NaN;
            }

            if (!float.TryParse(strList[1], out _discharge_integral_efficiency))
            {
                _discharge_integral_efficiency = float.NaN;
            }

            return true;
        }

        /// <summary>
        /// Produces no unit data, so this class never writes efficiencies back to the controller.
        /// </summary>
        public override object convert_to_uds_unit_data_item(int ID)
        {
            return null;
        }

        public override List<string> get_value_string_list()
        {
            return new List<string>()
            {
                _charge_integral_efficiency.ToString(), _discharge_integral_efficiency.ToString(), 
            };
        }
    }
}
