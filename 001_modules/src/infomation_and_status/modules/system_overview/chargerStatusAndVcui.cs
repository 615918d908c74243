/*
 * Shows charger state beside the pack's total voltage and current on the system overview. setup
 * builds a host panel that holds two large info boxes and a two-column table, and subscribes to
 * the real-time basic-state event. That event fills the voltage and current boxes as readings
 * arrive, while update pulls charger status from systemOverViewDataManager into the table rows.
 * updateSize puts the boxes on the left half of the panel and the table on the right, so setup
 * must have created all three controls first.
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

    public class chargerStatusAndVcui : ISUIProcess_EnumBase
    {
        /// <summary>
        /// Large-font box for pack current; only the basic-state event handler writes it.
        /// </summary>
        protected SingleInfoWithHead  _info_curr_all     ;
        protected SingleInfoWithHead  _info_vol_all      ;
        protected Control             _parent            ;
        private   Panel               _host_pnl          ;
        //-----------------------------------------------------------------------------------------------------------------//
        enum enumId : int
        {
            /// <summary>
            /// update indexes _list by these values cast to int, so the member order here must
            /// match the list that list_setup builds from this enum.
            /// </summary>
            [Description("CHARGER_CONNECTION_STATE")           ] charging_conn_status        ,
            [Description("CHARGER_CHARGE_STATE")               ] charger_online_status       ,
            [Description("CHARGE_VOLTAGE")                     ] charging_vol                ,
            [Description("CHARGE_CURRENT")                     ] charging_current            ,
            [Description("CHARGE_TIME_OF_THIS_TIME")           ] charging_time               ,
            [Description("REMAINDER_CHARGE_TIME")              ] charging_time_left          ,
        }
        //-----------------------------------------------------------------------------------------------------------------//
        public override void setup(Control parent, ISUIProcess_Base prev)
        {
            /* 生成list */
            list_setup<enumId>();

            _parent = parent;
            _margin_left     = 20;
            _margin_right    = 45;
            // The host panel copies the parent's background so the boxes and table sit on one
            // continuous surface. It is added to the parent before the table is built inside it.
            var panel = new Panel() { BackColor = parent.BackColor };
            _host_pnl = panel;
            _parent.Controls.Add(_host_pnl);
            _host_pnl.Margin = new Padding(_margin_left, 20, _host_pnl.Margin.Right, 20);
            // The table is built inside the host panel rather than the parent, so updateSize
            // positions it in panel coordinates.
            table_setup(_host_pnl, 2);

            // If the real-time info screen is absent, no handler is attached and the voltage and
            // current boxes keep their initial text.
            var ui = Frmmain.GetInstance().getRealTimeInfoUi();
            if (ui != null)
            {
                ui.add_rt_bcu_basic_stt_update_event_handler(soc_soh_event_handler);
            } 

        }

        private void soc_soh_event_handler(object sender, EventArgs e)
        {
            // If e is not bcuBasicStateEventArgs, args is null and the exception that follows is
            // discarded by the empty catch, as is any failure raised inside Invoke.
            var args = e as bcuBasicStateEventArgs;
            try
            {
                _info_curr_all.Invoke(() =>
                {
                    var cstr = args.curr.ValueString;
                    // Sentinel current texts are swapped for localized words: "Short" and "Drop"
                    // map to the SHORT and DROP keys, "INVALID" is looked up under its own text,
                    // and any other reading is shown unchanged.
                    if (cstr == "Short")
                    {
                        cstr = Common.ResourceCulture.GetString("SHORT");
                    }
                    else if (cstr == "Drop")
                    {
                        cstr = Common.ResourceCulture.GetString("DROP");
                    }
                    else if (cstr == "INVALID")
                    {
                        cstr = Common.ResourceCulture.GetString(cstr);
                    }

                    _info_curr_all.InfoText = cstr;
                    _info_vol_all .InfoText = args.vol .ValueString2;
                });
            }
            catch (Exception) { }
        }

        public override void updateSize(Control parent)
        {
            // The panel height follows the table's fitted height, and both boxes and the table
            // share that height.
            int hostHeight = _table.getFittedTableHeight();
            _host_pnl.Size = new Size(parent.Width - _margin_right, hostHeight);

            // Each box gets half of the left half, minus a 10-pixel gap. At a panel width of 1000:
            // (500 - 10) / 2 = 245, so voltage spans 0 to 245 and current spans 255 to 500.
            int dxy_w = ((_host_pnl.Width / 2) - 10) / 2;

            _info_vol_all .Location = new Point(0, 0);
            _info_vol_all .Size = new Size(dxy_w, hostHeight);

            _info_curr_all.Location = new Point(_info_vol_all.Right + 10, 0);
            _info_curr_all.Size = new Size(dxy_w, hostHeight);

            // The table starts 10 pixels past the panel's midpoint and fills the rest; at width
            // 1000 it sits at x = 510 with width 490.
            var min_width = (_host_pnl.Width / 2) + 10;

            _table.Location = new Point(min_width, 0);
            _table.Size = new Size(_host_pnl.Width - min_width, hostHeight);
        }
        protected override void create_table(Control parent)
        {
            base.create_table(parent);
            _table.BackColor = parent.BackColor;

            _info_vol_all  = new SingleInfoWithHead() { Text = Common.ResourceCulture.GetString("TOTAL_VOLTAGE"), HeadAlignH = StringAlignment.Center, BackColor = parent.BackColor } ;
            _info_curr_all = new SingleInfoWithHead() { Text = Common.ResourceCulture.GetString("TOTAL_CURRENT"), HeadAlignH = StringAlignment.Center, BackColor = parent.BackColor } ;
            _info_curr_all.HeaderBackGroundEnable = _info_curr_all.HeaderFrameEnable = _info_vol_all.HeaderBackGroundEnable = _info_vol_all.HeaderFrameEnable = true;
            // Values use the table's font family at 8 points larger than the table font, while
            // headers keep the table font itself.
            var infoFont = new Font(_table.Font.FontFamily, _table.Font.Size + 8, FontStyle.Regular);
            _info_curr_all.InfoFont = _info_vol_all.InfoFont = infoFont;
            _info_curr_all.HeaderFont = _info_vol_all.HeaderFont = _table.Font;


            // Both boxes go into the control passed in, which is the same control the table was
            // created for.
            parent.Controls.Add(_info_curr_all);
            parent.Controls.Add(_info_vol_all );
        }
        public void update(systemOverViewDataManager dataMgr)
        {
            var chargerStatus = dataMgr.getChargerStatus();

            _list[(int)enumId.charging_vol        ].Value = chargerStatus._charging_vol.ValueString2;
            _list[(int)enumId.charging_current    ].Value = bms_diagsis.uiprocess.util.filterI18n(chargerStatus._charging_current.ValueString);
            _list[(int)enumId.charging_time_left  ].Value = chargerStatus._charging_time_left.ValueString;
            _list[(int)enumId.charging_time       ].Value = chargerStatus._charging_time_used.ValueString;

            // Unavailable data shows the data object's own ToString text; otherwise true reads
            // CONNECT and false reads NO_CONNECTION.
            if (chargerStatus._conn_status.isDataNa == true)
                _list[(int)enumId.charging_conn_status  ].Value = chargerStatus._conn_status.ToString();
            else
                _list[(int)enumId.charging_conn_status  ].Value = (((bool)chargerStatus._conn_status.value == true)  ?  Common.ResourceCulture.GetString("CONNECT")      :           Common.ResourceCulture.GetString("NO_CONNECTION"));

            // The online flag is shown as charging versus discharging: true gives CHARGING and
            // false gives DISCHARGE.
            if (chargerStatus._online_status.isDataNa == true)
                _list[(int)enumId.charger_online_status ].Value = chargerStatus._online_status.ToString();
            else
                _list[(int)enumId.charger_online_status ].Value = (((bool)chargerStatus._online_status.value == true) ?  Common.ResourceCulture.GetString("CHARGING")     :           Common.ResourceCulture.GetString("DISCHARGE"));

            // Called once, after every row value has been written.
            table_content_update();
        }
    }
}
