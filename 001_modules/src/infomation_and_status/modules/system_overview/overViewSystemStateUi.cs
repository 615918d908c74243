/*
 * Shows SOC, SOH, insulation resistances, average cell voltage and temperature, and online sensor
 * counts in a two-column table that fills the right half of a host panel. Two sources feed it: the
 * real-time basic-state event writes SOC and SOH, and update pulls the remaining rows from
 * systemOverViewDataManager's statistic data. setup must run before updateSize or the event,
 * because both rely on the host panel and table it creates.
 */
namespace infomation_and_status.modules.system_overview
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using global::modules.realtime_infomation;
    using DORVORIA;
    using global::modules.alarm_process;
    using SourceGrid;
    using SourceGrid.Cells;
    using DomenicDenicola.Extensions;
    using System.Drawing;
    using support.enumextension;
    using ControlLibs;

    public class overViewSystemStateUi : ISUIProcess_EnumBase
    {
        protected alarmProcessUi _alarm_process_ui;
        protected Grid           _grid             ;
        protected Control        _parent           ;
        protected Panel _host_pnl;
        //-----------------------------------------------------------------------------------------------------------------//
        enum enumId : int
        {
            /// <summary>
            /// update and the event handler index _list by these values cast to int, so the order
            /// must match the list that list_setup builds.
            /// </summary>
            [Description("SOC"                              )] soc,
            [Description("SOH"                              )] soh,
            [Description("INSULATION_RESISTANCE_OF_POSITIVE_POLE")] insulation_resistance_positive ,
            [Description("NEGATIVE_INSULATION_RESISTANCE"   )] insulation_resistance_negative ,
            [Description("AVERAGE_VOLTAGE"                  )] average_voltage                ,
            [Description("AVERAGE_TEMPERATURE"              )] average_tempreture             ,
            [Description("ONLINE_BATTERYS_NUM"              )] online_num_ind_vol             ,
            [Description("ONLINE_ELECTRIC_CORE_TEMPERATURE_NUMBER" )] online_num_ind_temp      ,
        }
        //-----------------------------------------------------------------------------------------------------------------//
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            list_setup<enumId>();    // 构造list

            _parent = parent;

            var panel = new Panel() { BackColor = parent.BackColor };
            _host_pnl = panel;
            _parent.Controls.Add(_host_pnl);

            _margin_left = 20;
            _margin_right = 45;
            _host_pnl.Margin = new Padding(_margin_left, _host_pnl.Margin.Right, _host_pnl.Margin.Right, 10);
            
            // The table lives inside the host panel, so updateSize positions it in panel
            // coordinates.
            table_setup(_host_pnl, 2);


            var ui = Frmmain.GetInstance().getRealTimeInfoUi();

            // Without the real-time info screen, this class never writes the SOC and SOH rows.
            if (ui != null)
            {
                ui.add_rt_bcu_basic_stt_update_event_handler(soc_soh_event_handler);               
            }
        }
        protected override void create_table(Control parent)
        {
            base.create_table(parent);
            _table.BackColor = parent.BackColor;
        }

        public override void updateSize(Control parent)
        {
            int hostHeight = _table.getFittedTableHeight();
            _host_pnl.Size = new Size(parent.Width - _margin_right, hostHeight);

            // The table starts 10 pixels right of the panel's middle and fills the rest. At a
            // panel width of 800 it sits at x = 410 with width 390, leaving the left half empty.
            _table.Location = new Point(_host_pnl.Width / 2 + 10, 0);
            _table.Size = new Size(_host_pnl.Width - _table.Left, hostHeight);
        }

        private void soc_soh_event_handler(object sender, EventArgs e)
        {
            // If e is not bcuBasicStateEventArgs, args is null and the exception that follows is
            // discarded by the empty catch.
            var args = e as bcuBasicStateEventArgs;
            try
            {
                _table.Invoke(() =>
                {
                    // The handler only writes _list values; table_content_update is called from
                    // update, not here.
                    _list[(int)enumId.soc].Value = args.soc.ValueString2;
                    _list[(int)enumId.soh].Value = args.soh.ValueString2;
                });
            }
            catch (Exception) { }

        }

        public void update(systemOverViewDataManager dataMgr)
        {
            bcuStatisticData statisticData = dataMgr.getBcuStatisticData();
            // The averages go through filterI18n, while the counts and insulation resistances are
            // shown as their raw ValueString.
            _list[(int)enumId.average_voltage             ].Value = bms_diagsis.uiprocess.util.filterI18n(statisticData.aveVoltage.ValueString);
            _list[(int)enumId.average_tempreture          ].Value = bms_diagsis.uiprocess.util.filterI18n(statisticData.aveTempreture.ValueString);
            _list[(int)enumId.online_num_ind_vol          ].Value = statisticData.onlineIndVoltageNum.ValueString;
            _list[(int)enumId.online_num_ind_temp         ].Value = statisticData.onlineIndTempretureNum.ValueString;
            _list[(int)enumId.insulation_resistance_positive  ].Value = statisticData.insResistancePlus .ValueString;
            _list[(int)enumId.insulation_resistance_negative  ].Value = statisticData.insResistanceMinus.ValueString;
            
            // Called once, after all six statistic rows have been written.
            table_content_update();
        }
    }
}
