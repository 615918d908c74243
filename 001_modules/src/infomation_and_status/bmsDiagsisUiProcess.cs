/*
 * Builds the diagnosis tables of the status page: insulation resistance, wake-up sources, onboard
 * voltages and temperatures, high voltage and shunt readings. Each class pairs a data manager with
 * a two-column key/value table. setup creates the rows, either from a fixed enum or from the
 * entries of the loaded bcu profile, and has to run before update. localCmdList exposes the
 * manager's command list so responses can be gathered. update then has the manager parse those
 * responses, writes one display string per row and calls table_content_update. Status words that
 * arrive as fixed English strings are swapped for localized text, and rows without data show an
 * N/A or placeholder value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using MetroFramework;
using MetroFramework.Forms;

using uds_comm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Microsoft.Win32;

using models;
using models.bcu_model;
using coreProcess;
using utility;

using common;
using ControlLibs;
using DORVORIA.Common;


namespace infomation_and_status
{
    namespace modules
    {
        namespace bms_diagsis
        {
            namespace uiprocess
            {
                /// <summary>
                /// Maps the five fixed status strings a reading can carry to their localized text,
                /// and returns any other string, such as a formatted number, unchanged. Matching is
                /// exact and case-sensitive, so "short" passes through untranslated, and a null
                /// input comes back as null.
                /// </summary>
                public class util
                {
                    public static string filterI18n(string s)
                    {
                        if(s == "CycloidShed") {
                            return ResourceCulture.GetString("CYCLOID_SHEDDING");
                        } else if(s == "Short") {
                            return ResourceCulture.GetString("SHORT");
                        } else if(s == "Drop") {
                            return ResourceCulture.GetString("DROP");
                        } else if(s == "Temperature Sense Short") {
                            return ResourceCulture.GetString("TEMPERATURE_SENSE_SHORT"); 
                        } else if(s == "INVALID") {
                            return ResourceCulture.GetString("INVALID");
                        }
                        return s;
                    }
                }

                public class bmsDiagsisUiInsResistance : ISUIProcess_EnumBase
                {
                    public bmsDiagsisUiInsResistance()
                    {
                        _misc_info_manager = new data.bmsInsResistanceManager();
                    }

                    /// <summary>
                    /// update indexes _list by these values, so the rows must stay in this order: 0
                    /// positive pole, 1 negative pole, 2 system.
                    /// </summary>
                    enum enumId
                    {
                        [Description("INSULATION_RESISTANCE_OF_POSITIVE_POLE")]
                        resister_plus_id = 0,
                        [Description("NEGATIVE_INSULATION_RESISTANCE")]
                        resister_minus_id = 1,
                        [Description("SYSTEM_INSULATION_RESISTANCE")]
                        system_resister_id = 2
                    };

                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmsInsResistanceManager.localCmdList;
                    }

                    /// <summary>
                    /// Unlike the other tables in this file, this one sets marginHorizen to zero
                    /// after the table is placed.
                    /// </summary>
                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        list_setup<enumId>();
                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text        = ResourceCulture.GetString("INSULATION_RESISTANCE_STATE");
                        marginHorizen      = 0;
                    }

                    /// <summary>
                    /// Each of the three rows shows the matching entry of the resistance array when
                    /// the array reaches that index; otherwise it shows the N/A text of
                    /// udsIndVoltage. For example, a two-entry array fills the positive and
                    /// negative rows and leaves the system row at N/A.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _misc_info_manager.update(cmdList);

                        var r = _misc_info_manager._misc_info_data._ins_resistence_array.Copy();
                        foreach (int i in new int[] { (int)enumId.resister_plus_id,
                                                      (int)enumId.resister_minus_id,
                                                      (int)enumId.system_resister_id })
                        {
                            if (r != null && r.Length > i)
                            {
                                _list[i].Value = r[i].ValueString;
                            }
                            else
                            {
                                _list[i].Value = udsIndVoltage.InstanceNA().ValueString;
                            }
                        }
                        
                        table_content_update();
                    }

                    readonly data.bmsInsResistanceManager _misc_info_manager;
                };


                public class bmsDiagsisUiAwakeSignals : ISUIProcess_EnumBase
                {
                    public bmsDiagsisUiAwakeSignals()
                    {
                        _bms_awake_status_manager = new data.bmsAwakeStatusManager();
                    }

                    /// <summary>
                    /// Sets the row order of the wake-up table. update writes array entry i into
                    /// row i, so this order has to match the order of the manager's awake status
                    /// array.
                    /// </summary>
                    public enum enumId
                    {
                        [Description("KL15")]
                        on_awake_status_id = 0,
                        [Description("OBC")]
                        obc_awake_status_id = 1,
                        [Description("DCC")]
                        dcc_awake_status_id = 2,
                        [Description("RTC")]
                        rtc_awake_status_id = 3,
                        [Description("CP")]
                        cp_awake_status_id = 4,
                        [Description("CAN")]
                        can_awake_status_id = 5,
                    };

                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmsAwakeStatusManager.localCmdList;
                    }

                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        list_setup<enumId>();
                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text = ResourceCulture.GetString("AWAKEN_STATE");
                    }

                    /// <summary>
                    /// An entry with valid data becomes AWAKEN or UNAWAKEN according to its boolean
                    /// value, while an invalid entry shows its own ToString text. Rows beyond the
                    /// array are filled with UNAWAKEN rather than N/A. For example, a four-entry
                    /// array leaves the CP and CAN rows as UNAWAKEN, and a null array makes every
                    /// row UNAWAKEN.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _bms_awake_status_manager.update(cmdList);

                        var array = _bms_awake_status_manager._awake_status_array;

                        int len = (array is null) ? 0 : array.Length;
                        for (int i = 0; i < len && i < _list.Count; ++i)
                        {
                            var awake = array[i].ToString();
                            if(array[i].isDataOk) {
                                awake = (bool)array[i].value ? ResourceCulture.GetString("AWAKEN") : ResourceCulture.GetString("UNAWAKEN");
                            }

                            _list[i].Value = awake;
                        }

                        for(int i=len; i<_list.Count; ++i)
                        {
                            _list[i].Value = ResourceCulture.GetString("UNAWAKEN");
                        }
                        table_content_update();
                    }

                    readonly data.bmsAwakeStatusManager _bms_awake_status_manager;
                };

                /// <summary>
                /// Onboard voltage table whose rows come from the profile's obVoltageList. Entries
                /// that are not present keep their place in _ob_list but get no row.
                /// </summary>
                public class bmsDiagsisUiHostOnboardVol : ISUIProcess_EnumBase
                {
                    public bmsDiagsisUiHostOnboardVol()
                    {
                        _bms_onboard_vol_manager = new data.bmsOnboardVoltageManager();
                        // Each tuple pairs a profile entry with its row index, or with -1 when the
                        // entry is not present. Position in _ob_list therefore matches position in
                        // the host voltage array.
                        _ob_list = new List<Tuple<int, obVoltageMeasure>>();
                    }

                    /// <summary>
                    /// Position in obVoltageList whose row shows the separate _minus_5v_vol reading
                    /// instead of the host array entry.
                    /// </summary>
                    const int minus_5VSupplyId = 5;

                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmsOnboardVoltageManager.localCmdList;
                    }

                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        var profile = bcuProfileManager.getInstance().getProfile();
                        // Existing rows are cleared and rebuilt only when a profile is loaded.
                        // Without one, the rows are left as they were and the table is built
                        // anyway.
                        if (profile != null)
                        {
                            _list.Clear();
                            _ob_list.Clear();

                            // id counts only present entries, so those entries get consecutive row
                            // numbers. For example, entries present, absent, present become (0,
                            // e0), (-1, e1), (1, e2), giving two rows.
                            int id = 0;
                            foreach (var config in profile.obVoltageList)
                            {
                                if(config.present)
                                {
                                    _ob_list.Add(new Tuple<int, obVoltageMeasure>(id++, config));
                                    _list.Add(new KeyValuePairProperty(config.name, string.Empty));
                                }
                                else
                                {
                                    _ob_list.Add(new Tuple<int, obVoltageMeasure>(-1, config));
                                }
                            }
                        }

                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text = ResourceCulture.GetString("BCU_ONBOARD_VOLTAGE");
                    }

                    /// <summary>
                    /// Every row is first reset to N/A, then host entry i is written to the row
                    /// mapped for profile entry i, skipping entries that are not present. With the
                    /// mapping above, a three-entry host array fills row 0 from entry 0 and row 1
                    /// from entry 2. len is capped at the size of _ob_list, so host entries beyond
                    /// the profile are ignored.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _bms_onboard_vol_manager.update(cmdList);

                        var host_ob_array = _bms_onboard_vol_manager._ob_vol_data._host_ob_vol_array;

                        // Slave voltages are only stored here for getSlaveVolArray; this table
                        // does not show them.
                        _slave_vol_array = _bms_onboard_vol_manager.getSlaveVoltage();

                        int len = (host_ob_array is null) ? 0 : host_ob_array.Length;
                        len = len > _ob_list.Count ? _ob_list.Count : len;
                        foreach (var p in _list)
                        {
                            p.Value = udsIndVoltage.InstanceNA().ValueString;
                        }
                        for (int i = 0; i < len; ++i)
                        {
                            if (_ob_list[i].Item1 >= 0)
                            {
                                var id = _ob_list[i].Item1;
                                _list[id].Value = host_ob_array[i].ValueString;
                                if (_list[id].Value == "CycloidShed")
                                {
                                    _list[id].Value = ResourceCulture.GetString("CYCLOID_SHEDDING");
                                }
                            }
                        }
                        // This runs after the loop, so the -5V reading overrides whatever host
                        // entry was written to that row. It applies only when the profile has more
                        // than five entries and the one at that position is present.
                        if (_ob_list.Count > minus_5VSupplyId && _ob_list[minus_5VSupplyId].Item1 >= 0)
                        {
                            _list[_ob_list[minus_5VSupplyId].Item1].Value = _bms_onboard_vol_manager._ob_vol_data._minus_5v_vol.ValueString;
                        }

                        table_content_update();
                    }

                    /// <summary>
                    /// Returns the array captured by the last update, or null before the first
                    /// update.
                    /// </summary>
                    public udsIndVoltage[] getSlaveVolArray()
                    {
                        return _slave_vol_array;
                    }

                    readonly data.bmsOnboardVoltageManager _bms_onboard_vol_manager;
                    List<Tuple<int, obVoltageMeasure>> _ob_list;
                    udsIndVoltage[] _slave_vol_array;
                };

                public class bmsDiagsisUiHostOnboardTmp : ISUIProcess_EnumBase
                {
                    public bmsDiagsisUiHostOnboardTmp()
                    {
                        _bms_ob_temp_manager = new data.bmsOnboardTempretureManager();
                    }
                    public enum enumId
                    {
                        [Description("BOARD_NTC_TEMPERATURE")]
                        ob_ntc_tempreture_id = 0,
                        [Description("TEMPERATURE_IN_RTC")]
                        rtc_chip_tempreture_id = 1,
                        [Description("HIGH_PRESSURE_DETCTION_ADC1_TEMPERATURE")]
                        hv_adc1_chip_tempreture_id = 2,
                        [Description("HIGH_PRESSURE_DETCTION_ADC2_TEMPERATURE")]
                        hv_adc2_chip_tempreture_id = 3,
                        [Description("TEMPERATURE_IN_ADC")]
                        shunt_adc_chip_tempreture_id = 4,
                    };
                    /// <summary>
                    /// Size of tempValue in update; any slot the host array does not reach stays
                    /// "N/A".
                    /// </summary>
                    private const int EnumNum = 6;
                    readonly data.bmsOnboardTempretureManager _bms_ob_temp_manager;
                    udsTempreture[] _slave_temp_array;

                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        list_setup<enumId>();
                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text = ResourceCulture.GetString("BCU_ONBOARD_TEMPERATURE");
                    }

                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmsOnboardTempretureManager.localCmdList;
                    }

                    /// <summary>
                    /// A null host array makes the method return before any row or the table is
                    /// touched, so the previous values stay on screen. Otherwise up to six host
                    /// entries are formatted, the two fixed English status strings are localized,
                    /// and the remaining slots stay "N/A". For example, a three-entry array fills
                    /// the first three rows and leaves the ADC2 and shunt ADC rows at N/A.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _bms_ob_temp_manager.update(cmdList);

                        var hostobtmp = _bms_ob_temp_manager._ob_temp_data._host_ob_tmp_array;
                        // Stored before the null check, so getSlaveTempArray reflects this update
                        // even when the host array is missing.
                        _slave_temp_array = _bms_ob_temp_manager.getSlaveTempreture();

                        if (hostobtmp is null)
                        {
                            return;
                        }

                        var tempValue = Enumerable.Repeat("N/A", EnumNum).ToArray();

                        var len = hostobtmp.Length > tempValue.Length ? tempValue.Length : hostobtmp.Length;
                        for(int i=0; i<len; ++i)
                        {
                            tempValue[i] = hostobtmp[i].ValueString;
                            if(tempValue[i] == "Temperature Sense Short")
                            {
                                tempValue[i] = ResourceCulture.GetString("TEMPERATURE_SENSE_SHORT");
                                continue;
                            }
                            else if(tempValue[i] == "CycloidShed")
                            {
                                tempValue[i] = ResourceCulture.GetString("CYCLOID_SHEDDING");
                                continue;
                            }
                        }

                        _list[(int)enumId.ob_ntc_tempreture_id].Value      = tempValue[(int)enumId.ob_ntc_tempreture_id];
                        _list[(int)enumId.rtc_chip_tempreture_id].Value    = tempValue[(int)enumId.rtc_chip_tempreture_id];
                        _list[(int)enumId.hv_adc1_chip_tempreture_id].Value = tempValue[(int)enumId.hv_adc1_chip_tempreture_id];
                        _list[(int)enumId.hv_adc2_chip_tempreture_id].Value = tempValue[(int)enumId.hv_adc2_chip_tempreture_id];
                        _list[(int)enumId.shunt_adc_chip_tempreture_id].Value = tempValue[5];

                        table_content_update();
                    }

                    public udsTempreture[] getSlaveTempArray()
                    {
                        return _slave_temp_array;
                    }
                };

                public class bmsDiagsisUiHv : ISUIProcess_EnumBase
                {
                    public bmsDiagsisUiHv()
                    {
                        _hv_manager = new data.bmshvDataManager();
                    }

                    readonly data.bmshvDataManager _hv_manager;
                    
                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmshvDataManager.localCmdList;
                    }

                    /// <summary>
                    /// Rows are rebuilt from profile.hvList on every setup; with no profile the
                    /// table has no rows.
                    /// </summary>
                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        var profile = bcuProfileManager.getInstance().getProfile();
                        _list.Clear();
                        if (profile != null)
                        {
                            foreach (var config in profile.hvList)
                            {
                                _list.Add(new KeyValuePairProperty(config.name, string.Empty));
                            }
                        }

                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text = ResourceCulture.GetString("HIGH_VOLTAGE_DETECTION_VOLTAGE");
                    }

                    /// <summary>
                    /// Array entry i goes to row i using ValueString2, and array entries beyond the
                    /// row count are dropped. Rows beyond the array, or every row when the array is
                    /// null, show the N/A text of udsIndVoltage.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _hv_manager.update(cmdList);
                        
                        var array = _hv_manager.getHvData().getHvArray();

                        int len = (array is null) ? 0 : array.Length;
                        len = len > _list.Count ? _list.Count : len;
                        for (int i = 0; i < len; ++i)
                        {
                            _list[i].Value = array[i].ValueString2;
                        }

                        string value = udsIndVoltage.InstanceNA().ValueString;
                        for (int i = len; i < _list.Count; ++i)
                        {
                            _list[i].Value = value;
                        }

                        table_content_update();
                    }
                };

                public class bmsDiagsisUiShunt : ISUIProcess_EnumBase
                {
                    public enum enumId
                    {
                        [Description("CURRENT_VALUE")]
                        current_id = 0,
                        [Description("TEMPERATURE_VALUE")]
                        temp_id = 1,
                        [Description("ZERO_FILTER_RANGE")]
                        filter_range_current_id = 2,
                        [Description("ZERO_CALIBRATION_VALUE_CURRENT")]
                        zero_calibrate_current_id = 3,
                    };

                    public bmsDiagsisUiShunt()
                    {
                        _shunt_data_manager = new data.bmsShuntStatus();
                        _shunt_config_list = new List<shuntCurrentMeasure>();
                    }

                    public List<UDSCommandBase> localCmdList()
                    {
                        return data.bmsShuntStatus.localCmdList;
                    }

                    readonly data.bmsShuntStatus _shunt_data_manager;
                    List<shuntCurrentMeasure> _shunt_config_list;

                    /// <summary>
                    /// Rows come from profile.shuntCurrentMeasureList, one per entry and in the
                    /// same order. _shunt_config_list keeps that list so update can look up each
                    /// row's present flag by index. With no profile the list stays empty and no
                    /// rows are added.
                    /// </summary>
                    public override void setup(Control parent, ISUIProcess_Base prev)
                    {
                        var profile = bcuProfileManager.getInstance().getProfile();
                        if (profile != null)
                        {
                            _list.Clear();
                            _shunt_config_list = profile.shuntCurrentMeasureList;
                            foreach (var l in _shunt_config_list)
                            {
                                _list.Add(new KeyValuePairProperty(l.name, ""));
                            }
                        }

                        table_setup(parent, 2);
                        table_pos_setup(parent, prev);
                        _table.Text = ResourceCulture.GetString("SHUNT_STATE");
                    }
                    
                    /// <summary>
                    /// The four readings are localized through filterI18n in the fixed order
                    /// current, temperature, filter range, zero calibration, then padded with "N/A"
                    /// when the profile defines more rows. Row i shows reading i if profile entry i
                    /// is present and "-" otherwise. For example, with five rows and the second
                    /// entry absent, the rows read current, -, filter range, zero calibration, N/A.
                    /// </summary>
                    public void update(udsCmdList cmdList)
                    {
                        _shunt_data_manager.update(cmdList);
                        var shunttemp = new List<string>
                        {
                            util.filterI18n(_shunt_data_manager.current.ValueString),
                            util.filterI18n(_shunt_data_manager.tempreture.ValueString),
                            util.filterI18n(_shunt_data_manager.filterRangeCurrent.ValueString),
                            util.filterI18n(_shunt_data_manager.zeroCalibrateCurrent.ValueString),
                        };

                        for(int i=shunttemp.Count; i < _list.Count; ++i)
                        {
                            shunttemp.Add("N/A");
                        }

                        for (int i = 0; i < _list.Count; ++i)
                        {
                            _list[i].Value = _shunt_config_list[i].present ? shunttemp[i] : "-";
                        }

                        table_content_update();
                    }
                }
            }
        }
    }
}
