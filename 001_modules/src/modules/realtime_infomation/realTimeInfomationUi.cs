/*
 * Shows the real-time controller data in a two-column SourceGrid: column 0 holds the captions and
 * column 1 holds the values. realtimeInfomationUi owns a realTimeInfomationData, subscribes its
 * own handlers to that object's four events, and passes update calls through to it. Each handler
 * casts the event args and writes to its grid cells through the grid's Invoke, so the polling
 * thread never writes the cells directly. The run-mode row is filled from a separate run-mode
 * changed event, using the mode-to-resource-key map taken from the main form's heart processor.
 * Row 0 also carries a button that sets the controller clock to the PC time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DORVORIA;
using DORVORIA.Common;
using DomenicDenicola.Extensions;
using DevAge.Drawing;
using infomation_and_status.modules.bms_diagsis.uiprocess;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using support.enumextension;
using Button = SourceGrid.Cells.Button;
using Cell = SourceGrid.Cells.Cell;
using ContentAlignment = DevAge.Drawing.ContentAlignment;

namespace modules.realtime_infomation
{
    public class realtimeInfomationUi
    {
        /// <summary>
        /// The data object is created before init_grid, because the calibration button's handler
        /// uses it. The grid's handlers are subscribed last, so update raises no event into a grid
        /// that is still being built.
        /// </summary>
        public realtimeInfomationUi(Grid myGrid, uds_comm.UDSComm udsComm, Color backColor)
        {
            _my_grid = myGrid;
            _rt_data_process = new realTimeInfomationData(udsComm);
            init_grid(myGrid, backColor);

            Frmmain main_form = Frmmain.GetInstance();
            main_form.getHeartProcessor().addHostRunModeChangedEventHandler(host_run_mode_event_handler);
            _host_run_mode_dicts = main_form.getHeartProcessor().getHeartStateMapList();

            add_rt_bcu_dt_update_event_handler(bcu_dt_event_handler);
            add_rt_bcu_basic_stt_update_event_handler(soc_soh_event_handler);
            add_rt_bcu_peak_update_event_handler(peak_event_handler);
            add_rt_bcu_awake_signal_event_handler(awake_signal_event_handler);
        }

        /// <summary>
        /// Extra subscribers can be attached through these methods; they are called alongside the
        /// grid's own handlers.
        /// </summary>
        public void add_rt_bcu_dt_update_event_handler(EventHandler handler)
        {
            if (_rt_data_process == null) return;
            _rt_data_process.onRtiBcuDateTimeEvent += handler;
        }

        public void add_rt_bcu_basic_stt_update_event_handler(EventHandler handler)
        {
            if (_rt_data_process == null) return;
            _rt_data_process.onRtiBcuBasicStateEvent += handler;
        }

        public void add_rt_bcu_peak_update_event_handler(EventHandler handler)
        {
            if (_rt_data_process == null) return;
            _rt_data_process.onRtiBcuPeakDataEvent += handler;
        }

        public void add_rt_bcu_awake_signal_event_handler(EventHandler handler)
        {
            if (_rt_data_process == null) return;
            _rt_data_process.onRtiBcuAwakeSignalEvent += handler;
        }
        
        public bool setRtcTime(DateTime dt)
        {
            return _rt_data_process != null && _rt_data_process.setRtcTime(dt);
        }

        public void setRunMode(uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum newMode)
        {
            // A mode not defined in HostRunModeEnum is replaced by 0xFF before the lookup. The
            // dictionary indexer throws KeyNotFoundException for any key the heart-processor map
            // lacks, and the string it finds is used as a resource key.
            uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum _host_run_mode = Enum.IsDefined(typeof(uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum), newMode) ? newMode : (uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum)0xFF;
            _my_grid[(int)GridRowIDEnum.row_bcu_run_mode, 1].Value = ResourceCulture.GetString(_host_run_mode_dicts[_host_run_mode]);
        }
        
        public void host_run_mode_event_handler(object sender, EventArgs e)
        {
            // The run-mode event args come from the heart processor, not from
            // realTimeInfomationData.
            heart_state.hostRunModeChangedEventArgs args = e as heart_state.hostRunModeChangedEventArgs;
            _my_grid.Invoke(
                () => {
                    setRunMode(args.hostRunMode);
                }
            );
        }
        
        public void bcu_dt_event_handler(object sender, EventArgs e)
        {
            realTimeInfoMationEventArgs args = e as realTimeInfoMationEventArgs;
            _my_grid.Invoke(
                () => {
                    // The date is written into column 0 of row 0, replacing that row's caption,
                    // because column 1 of row 0 holds the calibration button.
                    _my_grid[(int)GridRowIDEnum.row_bcu_date_time, 0].Value = args.bcu_time_data.sysTime.ValueString;
                    _my_grid[(int)GridRowIDEnum.row_bcu_run_time, 1].Value = args.bcu_time_data.runTime.DeltaValueString;
                }
            );
        }

        private void soc_soh_event_handler(object sender, EventArgs e)
        {
            bcuBasicStateEventArgs args = e as bcuBasicStateEventArgs;
            _my_grid.Invoke(
                () => {
                    int idx;
                    idx = (int)GridRowIDEnum.row_curr_all;
                    // Three current texts are replaced by localized resource strings: "Short" and
                    // "Drop" use the upper-case keys "SHORT" and "DROP", and "INVALID" is its own
                    // key. Any other value is shown as it comes.
                    var li = args.curr.ValueString;
                    if (li == "Short")
                    {
                        li = ResourceCulture.GetString("SHORT");
                    }
                    else if (li == "Drop")
                    {
                        li = ResourceCulture.GetString("DROP");
                    }
                    else if (li == "INVALID")
                    {
                        li = ResourceCulture.GetString(li);
                    }
                    _my_grid[idx, 1].Value = li;
                    
                    idx = (int)GridRowIDEnum.row_vol_all;
                    // Only current, total voltage and SOC are shown here; soh and the two deltas
                    // in the args are not written.
                    _my_grid[idx, 1].Value =args.vol.ValueString2;

                    idx = (int)GridRowIDEnum.row_soc;
                    _my_grid[idx, 1].Value = args.soc.ValueString2;
                }
            );
        }

        private void awake_signal_event_handler(object sender, EventArgs e)
        {
            awakeSignalStatusEventArgs args = e as awakeSignalStatusEventArgs;
            _my_grid.Invoke(
                () => {
                    // Joins the source names with ", ". For example, "KL15", "DCC" first builds
                    // "KL15, DCC, ", and the step below trims it to "KL15, DCC".
                    StringBuilder sb = new StringBuilder();
                    foreach (var src in args.awakeSourceList)
                    {
                        sb.Append(src + ", ");
                    }

                    // The trim runs only when there is at least one name; with an empty list
                    // LastIndexOf would return -1. With no sources the row becomes an empty
                    // string.
                    if (args.awakeSourceList.Count > 0)
                    {
                        // Removes everything from the last comma to the end, which is the trailing
                        // ", " after the final name.
                        var irm = sb.ToString().LastIndexOf(",", System.StringComparison.Ordinal);
                        sb.Remove(irm, sb.Length - irm);
                    }
                    int idx1 = (int)GridRowIDEnum.row_awake_signal;
                    _my_grid[idx1, 1].Value = sb.ToString();
                }
            );
        }

        private void peak_event_handler(object sender, EventArgs e)
        {
            bcuPeakdataEventArgs args = e as bcuPeakdataEventArgs;
            _my_grid.Invoke(
                () => {
                    int idx;
                    idx = (int)GridRowIDEnum.row_ind_vol_high;
                    // Each peak row is updated only when its field is present, so a missing value
                    // leaves the previous text in place.
                    if (args._vol_high != null)
                        _my_grid[idx, 1].Value = util.filterI18n(args._vol_high.value.ValueString);
                    idx = (int)GridRowIDEnum.row_ind_vol_low;
                    if (args._vol_low != null)
                        _my_grid[idx, 1].Value = util.filterI18n(args._vol_low.value.ValueString);
                    idx = (int)GridRowIDEnum.row_ind_tmp_high;
                    if (args._tmp_high != null)
                        _my_grid[idx, 1].Value = util.filterI18n(args._tmp_high.value.ValueString);
                    idx = (int)GridRowIDEnum.row_ind_tmp_low;
                    if (args._tmp_low != null)
                        _my_grid[idx, 1].Value = util.filterI18n(args._tmp_low.value.ValueString);

                }
            );
        }

        /// <summary>
        /// Detaches the subscribers of the time, basic-state and peak events on the data object,
        /// and the grid's own awake-signal handler.
        /// </summary>
        public void removeAllRealTimeInfomationEvents()
        {
            if (_rt_data_process == null) return;
            _rt_data_process.onRtiBcuAwakeSignalEvent -= awake_signal_event_handler;
            _rt_data_process.rm_all_rti_bcu_dt_event_handler();
            _rt_data_process.remove_all_rti_bcu_basic_stt_event_handler();
            _rt_data_process.remove_all_rti_bcu_peak_data_event_handler();
        }

        public void update(uds_comm.udsCmdList cmdList)
        {
            if (_rt_data_process == null) return;
            _rt_data_process.update(cmdList);
        }

        Grid _my_grid;
        realTimeInfomationData _rt_data_process;

        Dictionary<uds_comm.UDSDIDQueryBCUBasicState.HostRunModeEnum, string> _host_run_mode_dicts;

        List<String> _grid_row_cap_list;

        SourceGrid.Cells.Controllers.Button _date_time_calibration_btn;

        internal class CenterAlignCellViewButton : SourceGrid.Cells.Views.Button
        {
            public CenterAlignCellViewButton() : base()
            {
                TextAlignment = ContentAlignment.MiddleCenter;
            }
        }

        /// <summary>
        /// Builds row_num rows by 2 columns. Row 0 has a caption cell and a button, and every other
        /// row has two left-aligned label cells sharing one view. Captions come from each row
        /// enum's Description used as a resource key.
        /// </summary>
        protected void init_grid(Grid myGrid, Color backColor)
        {
            myGrid.Rows.Clear();
            myGrid.Columns.Clear();
            myGrid.BackColor = backColor;

            SourceGrid.Cells.Views.Cell celLable = new SourceGrid.Cells.Views.Cell();
            celLable.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
            celLable.BackColor = backColor;

            myGrid.Redim((int)GridRowIDEnum.row_num, 2);
            myGrid.CustomSort = false;
            myGrid[0, 0] = new Cell(string.Empty) { View = celLable };
            // The button is centered through CenterAlignCellViewButton. Its Controllers.Button,
            // added to the cell's controller, raises Executed when the button is clicked.
            myGrid[0, 1] = new Button(ResourceCulture.GetString("calibration")) { View = new CenterAlignCellViewButton() };

            _date_time_calibration_btn = new SourceGrid.Cells.Controllers.Button();
            myGrid[0, 1].Controller.AddController(_date_time_calibration_btn);

            _date_time_calibration_btn.Executed += (object sender, EventArgs e) =>
            {
                // Sends the PC's current time. The returned success flag is not shown anywhere.
                _rt_data_process.setRtcTime(DateTime.Now);
            };

            // Starts at 1 because row 0 was filled above with the button cells.
            for (int i = 1; i < (int)GridRowIDEnum.row_num; i++)
            {
                myGrid[i, 0] = new Cell(string.Empty) { View = celLable };
                myGrid[i, 1] = new Cell(string.Empty) { View = celLable };
            }

            _grid_row_cap_list = new List<string>();
            // row_num only counts the rows and gets no caption. Every other value, including row
            // 0, gets its caption in column 0.
            foreach (GridRowIDEnum id in Enum.GetValues(typeof(GridRowIDEnum)))
            {
                if (id == GridRowIDEnum.row_num) continue;
                _grid_row_cap_list.Add(ResourceCulture.GetString(id.Description()));
                myGrid[(int)id, 0].Value = ResourceCulture.GetString(id.Description());
            }

            myGrid.SuspendLayout();
            myGrid.AutoSizeCells();

            myGrid.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;
            myGrid.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch | SourceGrid.AutoSizeMode.EnableAutoSize;

            // Column 0 takes half the grid width and column 1 stretches to fill the rest; for a
            // grid 400 pixels wide, column 0 is 200. The SizeChanged handler repeats this so the
            // split holds when the grid is resized.
            myGrid.Columns[0].Width = myGrid.Width / 2;
            myGrid.Columns.StretchToFit();
            myGrid.ResumeLayout(true);

            myGrid.SizeChanged += (object sender, EventArgs e) =>
            {
                myGrid.Columns[0].Width = myGrid.Width / 2;
                myGrid.Columns.StretchToFit();
            };
        }

        /// <summary>
        /// Each member's value is its grid row index, so the members must stay in display order.
        /// row_num, the last member, equals the row count of 11, and each Description is a resource
        /// key for the caption.
        /// </summary>
        enum GridRowIDEnum
        {
            [Description("SYSTEM_TIME")]
            row_bcu_date_time,
            [Description("RUN_TIME")]
            row_bcu_run_time,
            [Description("CURRENT_MODE")]
            row_bcu_run_mode,
            [Description("WAKE_UP_DIGNAL")]
            row_awake_signal,
            [Description("SOC")]
            row_soc,
            [Description("TOTAL_VOLTAGE")]
            row_vol_all,
            [Description("TOTAL_CURRENT")]
            row_curr_all,
            [Description("MAX_UNIT_VOLTAGE")]
            row_ind_vol_high,
            [Description("MIN_UNIT_VOLTAGE")]
            row_ind_vol_low,
            [Description("MAX_UNIT_TEMPERATURE")]
            row_ind_tmp_high,
            [Description("MIN_UNIT_TEMPERATURE")]
            row_ind_tmp_low,
            [Description("ROWS")]
            row_num
        }
    }
}
