/*
 * Shows the pack's extreme cell readings: the highest and lowest cell voltage and temperature,
 * each with a pack-wide point number, plus the largest voltage and temperature differences. The
 * real-time peak event fills the extreme values and their numbers. It turns each reading's slave
 * and per-slave index into a single 1-based number, using every slave's logical point counts from
 * slaveModelListWithLrMap. update separately pulls the two difference rows from
 * systemOverViewDataManager and refreshes the table. setup must run first, because the event
 * handler needs the slave model and the table that setup prepares.
 */
namespace infomation_and_status.modules.system_overview
{
    using DomenicDenicola.Extensions;
    using DORVORIA;
    using global::modules.realtime_infomation;
    using infomation_and_status.modules.bms_diagsis.uiprocess;
    using models.slave_model;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using uds_comm;

    public class overViewBattPeakInfomationUi : ISUIProcess_EnumBase
    {
        private Control _parent;
        private slaveModelListWithLrMap _slave_model;
        /// <summary>
        /// Logical voltage point count of each slave, indexed by slave. It is rebuilt on every peak
        /// event and read inside the Invoke callback to number cells.
        /// </summary>
        private readonly List<int> _slave_logic_vol_nums = new List<int>();
        /// <summary>
        /// The per-slave counts for temperature points, used to number the hottest and coldest
        /// sensors.
        /// </summary>
        private readonly List<int> _slave_logic_tmp_nums = new List<int>();
        //-----------------------------------------------------------------------------------------------------------------//
         enum enumId : int
        {                                     
            /// <summary>
            /// The rows are indexed by these explicit values, so each value row sits directly
            /// before its number row and the order must match the list that list_setup builds.
            /// </summary>
            [Description("MAX_UNIT_VOLTAGE")              ]   ind_batterary_voltage_high_value  = 0 ,
            [Description("BATTERY_NUMBER")                ]   ind_batterary_voltage_high_id     = 1 ,
            [Description("MIN_UNIT_VOLTAGE")              ]   ind_batterary_voltage_low_value   = 2 ,
            [Description("BATTERY_NUMBER")                ]   ind_batterary_voltage_low_id      = 3 ,
            [Description("MAX_ELECTRIC_CORE_TEMPERATURE"  )]   ind_tempreture_high_value        = 4 ,
            [Description("TEMPERATURE_SENSE_NUMBER_FLAG"  )]   ind_tempreture_high_id           = 5 ,
            [Description("MIN_ELECTRIC_CORE_TEMPERATURE"  )]   ind_tempreture_low_value         = 6 ,
            [Description("TEMPERATURE_SENSE_NUMBER_FLAG"  )]   ind_tempreture_low_id            = 7 ,
            [Description("VOLTAGE_DIFFERENCE"             )]   ind_voltage_delta                = 8 ,
            [Description("TEMPERATURE_DIFFERENCE"         )]   ind_tempreture_delta             = 9 ,
        }

        public overViewBattPeakInfomationUi()
        {
        }

        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            /* 生成 list */
            list_setup<enumId>() ;

            /* 获取界面实例 parent */
            _parent = parent               ;

            /* 创建界面表格 */
            _margin_left = 20;
            _margin_right = 45;
            table_setup(parent, 4);

            _table.Text = Common.ResourceCulture.GetString("EXTREMUM_INFO");
            _table.BackColor = parent.BackColor;
            _table.Margin = new Padding(_margin_left, _table.Margin.Top, _table.Margin.Right, 10);
            // Kept for the peak handler, which rereads the slave profiles from it on every event.
            _slave_model  = slaveModelListWithLrMap.getInstance();


            var ui = Frmmain.GetInstance().getRealTimeInfoUi();
            if (ui != null)
            {
                ui.add_rt_bcu_peak_update_event_handler(peak_event_handler);
            }

        }

        void peak_event_handler(object sender, EventArgs e)
        {
            var args = e as bcuPeakdataEventArgs;
            // The counts are cleared and rebuilt from the current slave profiles each time, so a
            // change in slave count or profile takes effect on the next event.
            _slave_logic_vol_nums.Clear();
            _slave_logic_tmp_nums.Clear();
            for (int j = 0; j < _slave_model.SlaveNumber; j++)
            {
                var profile = _slave_model.getProfile(j);
                _slave_logic_vol_nums.Add(profile.logicVolIndNumSlaveScope);
                _slave_logic_tmp_nums.Add(profile.logicTmpIndNumSlaveScope);
            }
            _table.Invoke(() =>
            {
                // A null peak entry leaves both its value row and its number row unchanged.
                if (args._vol_high != null)
                {
                    var high_vol = args._vol_high;
                    _list[(int)enumId.ind_batterary_voltage_high_value].Value = bms_diagsis.uiprocess.util.filterI18n(high_vol.value.ValueString);
                    // A slave id outside the known slaves cannot be numbered, so the number row
                    // shows N/A.
                    if (high_vol.slaveId >= 0 && high_vol.slaveId < _slave_logic_vol_nums.Count)
                    {
                        // The number is the 1-based index within the slave plus the point counts
                        // of every earlier slave. With counts 12, 12 and 10, slave 2 and index 3
                        // give 4 + 12 + 12 = 28.
                        var sn = high_vol.indId + 1;
                        for (int j = 0; j < high_vol.slaveId; j++)
                        {
                            sn += _slave_logic_vol_nums[j];
                        }
                        _list[(int)enumId.ind_batterary_voltage_high_id].Value = sn.ToString();
                    }
                    else
                    {
                        _list[(int)enumId.ind_batterary_voltage_high_id].Value = "N/A";
                    }
                }

                if (args._vol_low != null)
                {
                    var low_vol = args._vol_low;
                    _list[(int)enumId.ind_batterary_voltage_low_value].Value = args._vol_low.value.ValueString;
                    // Numbered the same way as the highest voltage, using the same voltage counts.
                    if (low_vol.slaveId >= 0 && low_vol.slaveId < _slave_logic_vol_nums.Count)
                    {
                        var sn = low_vol.indId + 1;
                        for (int j = 0; j < low_vol.slaveId; j++)
                        {
                            sn += _slave_logic_vol_nums[j];
                        }
                        _list[(int)enumId.ind_batterary_voltage_low_id].Value = sn.ToString();
                    }
                    else
                    {
                        _list[(int)enumId.ind_batterary_voltage_low_id].Value = "N/A";
                    }
                }

                if (args._tmp_high != null)
                {
                    var high_tmp = args._tmp_high;
                    _list[(int)enumId.ind_tempreture_high_value].Value = bms_diagsis.uiprocess.util.filterI18n(args._tmp_high.value.ValueString);
                    // Temperature points are numbered the same way, but from the temperature
                    // counts, since each slave has its own separate temperature count.
                    if (high_tmp.slaveId >= 0 && high_tmp.slaveId < _slave_logic_tmp_nums.Count)
                    {
                        var sn = high_tmp.indId + 1;
                        for (int j = 0; j < high_tmp.slaveId; j++)
                        {
                            sn += _slave_logic_tmp_nums[j];
                        }
                        _list[(int)enumId.ind_tempreture_high_id].Value = sn.ToString();
                    }
                    else
                    {
                        _list[(int)enumId.ind_tempreture_high_id].Value = "N/A";
                    }
                }

                if (args._tmp_low != null)
                {
                    var low_tmp = args._tmp_low;
                    _list[(int)enumId.ind_tempreture_low_value].Value = args._tmp_low.value.ValueString;
                    if (low_tmp.slaveId >= 0 && low_tmp.slaveId < _slave_logic_tmp_nums.Count)
                    {
                        var sn = low_tmp.indId + 1;
                        for (int j = 0; j < low_tmp.slaveId; j++)
                        {
                            sn += _slave_logic_tmp_nums[j];
                        }
                        _list[(int)enumId.ind_tempreture_low_id].Value = sn.ToString();
                    }
                    else
                    {
                        _list[(int)enumId.ind_tempreture_low_id].Value = "N/A";
                    }
                }
            });
        }


        public void update(systemOverViewDataManager dataMgr)
        {
            bcuStatisticData statisticData = dataMgr.getBcuStatisticData();

            // The two difference rows come from the statistic data, not from the peak event, and
            // change only when update runs.
            _list[(int)enumId.ind_voltage_delta              ].Value = bms_diagsis.uiprocess.util.filterI18n(statisticData.voltageDeltaMax.ValueString);
            _list[(int)enumId.ind_tempreture_delta           ].Value = bms_diagsis.uiprocess.util.filterI18n(statisticData.tempretureDeltaMax.ValueString);

            // Called after the two difference rows have been written.
            table_content_update();
        }

    }
}
