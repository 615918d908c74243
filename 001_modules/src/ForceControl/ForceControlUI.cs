/*
 * Builds a SourceGrid table of force-control items loaded from JSON, sends force or cancel-force
 * requests for a row when its button is pressed, and shows the status read back by a polling
 * thread. The deserialized list goes through init_ui_item_data, which expands the single {HSS}
 * template item into one row per high-voltage output found in the BCU and slave profiles.
 * init_grid then builds one grid row per work item, and startThread begins the status loop. The
 * loop raises onGetForceControlStatusEvent, and its handler marshals the status strings into
 * column 3 on the UI thread. The HLSS rows form one contiguous block, given by _hlss_first_item_id
 * and _hlss_items_num_all, and the button handler uses that block to route each click to HLSS or
 * electronic-lock commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using System.Windows.Forms;

using DevAge.Drawing;
using DomenicDenicola.Extensions;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Virtual;

using support.enumextension;
using models.bcu_model;
using models.signal_manager;
using models.master_model;
using models.slave_model;
using models.config_base;
using models.color_config;
using uds_comm;
using DORVORIA;


namespace ForceControl
{
    /// <summary>
    /// OptIn means only the two members marked JsonProperty are read from or written to the file;
    /// the work list and all runtime state are rebuilt after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ForceControlUI : JsonConfig_Base
    {
        // 用于保存/读取整个界面的数据
        [JsonProperty("ColumnHeaders")]     // json对象, 必须保持格式一致性, 不能随意修改!!!
        protected List<string> _col_header_name_list;
        /// <summary>
        /// Kept untouched after loading so init_ui_item_data can rebuild the work list from it; the
        /// {HSS} template entry stays here and never goes into the work list itself.
        /// </summary>
        [JsonProperty("ItemList")]          // json对象, 必须保持格式一致性, 不能随意修改!!!
        protected List<forceControlUiItem> _load_item_list;     // 原装数据
        /// <summary>
        /// Grid row r+1 shows item r of this list, because row 0 is the header; every row-based
        /// helper applies that offset.
        /// </summary>
        protected readonly List<forceControlUiItem> _work_item_list;    // 工作数据

        // 整个界面的grid
        protected Grid _grid;
        // 高压放电特殊处理的json关键字
        private const string jsonKeyStrHss = "{HSS}";
        protected UInt16 _hlss_did;
        /// <summary>
        /// Index in the work list of the first expanded HLSS row; it equals the work list count
        /// when the {HSS} entry was reached, so the HLSS rows sit where that entry was.
        /// </summary>
        protected int _hlss_first_item_id;
        /// <summary>
        /// Total number of expanded HLSS rows (BCU outputs plus every BMU's outputs); it bounds
        /// both button routing and how many HLSS statuses the poll loop reports.
        /// </summary>
        protected int _hlss_items_num_all;
        // 通讯类
        protected readonly UDSComm _uds_comm;
        // 应用级的彩色配置
        private readonly AppColorConfig _color_config;


        // 状态反馈的线程及其标志
        protected Thread _status_read_thread;
        /// <summary>
        /// Written by the UI thread in start and stop and read by the poll thread, so volatile
        /// makes the poll thread see a stop request without caching the flag.
        /// </summary>
        protected volatile bool _status_read_thread_running;


        // 关联 get force control 事件
        public class getForceControlEventArgs : EventArgs
        { 
            /// <summary>
            /// Entry i is written into the status column of work item i, in the order the poll loop
            /// adds entries.
            /// </summary>
            public readonly List<string> _status_list = new List<string>(); 
        }
        public event EventHandler onGetForceControlStatusEvent;


        #region 公开函数
        // 构造函数
        public ForceControlUI()
        {
            // Starts empty so a JSON file without ItemList still leaves a non-null list;
            // deserialization replaces it when the key is present.
            _load_item_list = new List<forceControlUiItem>();
            _work_item_list = new List<forceControlUiItem>();
            _color_config = AppColorConfig.getInstance();
            _uds_comm = UDSComm.getInstance();
        }
        // 析构函数
        ~ForceControlUI()
        {
            // 将所有事件与相应对象脱钩, 否则会引起内存泄漏
            remove_all_model_id_changed_event();
        }


        // 初始化函数
        public bool init(Grid myGrid)
        {
            _grid = myGrid;
            // The work list must exist before init_grid, because the grid's row count comes from
            // it; on failure no grid is built and no handler is attached.
            if (false == init_ui_item_data())
            {
                return false;
            }
            init_grid(myGrid);
            // Subscribed only after the grid exists, because the handler writes into grid cells.
            onGetForceControlStatusEvent += new System.EventHandler(fc_status_feedback_handler);
            return true;
        }


        // 线程处理
        public void startThread()
        {
            start_status_read_thread();
        }
        public void stopThread()
        {
            stop_status_read_thread();
        }


        // 跨线程更新UI
        private void fc_status_feedback_handler(object sender, EventArgs e)
        {
            // Returns when no grid has been set yet, so an early notification does nothing.
            var args = e as getForceControlEventArgs;
            if (_grid == null)
            {
                return;
            }
            // Raised from a thread-pool thread by status_notify, so cell updates are marshalled
            // onto the grid's UI thread before touching the cells.
            _grid.Invoke(() =>
            {
                for (Int32 i = 0; i < args._status_list.Count; i++)
                {
                    set_fc_status_feedback(i, args._status_list[i]);
                }
            });
        }
        #endregion


        #region 受保护函数
        protected bool init_ui_item_data()
        {
            if (_load_item_list == null)
            {
                return false;
            }
            _work_item_list.Clear();
            foreach (var item in _load_item_list)
            {
                // Any item whose label contains {HSS} is a template, not a row: it is replaced by
                // the rows init_hlss_data generates, and one missing profile makes the whole init
                // fail.
                if (item._label_text.Contains(jsonKeyStrHss))
                {
                    if (!init_hlss_data())
                    {
                        return false;
                    }
                    continue;
                }
                _work_item_list.Add(item);
            }
            return true;
        }


        // 特殊处理: HLSS相关的item数据
        protected bool init_hlss_data()
        {
            _hlss_first_item_id = 0;
            _hlss_items_num_all = 0;
            // Every generated row copies the first {HSS} item, so it inherits that item's combobox
            // commands, button text and status text, and only the label changes.
            forceControlUiItem item_hlss = _load_item_list.FirstOrDefault(x => x._label_text.Contains(jsonKeyStrHss));
            if (item_hlss == null)
            {
                return false;      // 不是错误，只是没有高压附件而已。
            }
            _hlss_did = item_hlss._did;
            // Rows added from here up to _hlss_items_num_all are the HLSS block; for example, with
            // three ordinary items before the template, HLSS rows start at index 3.
            _hlss_first_item_id = _work_item_list.Count;
            // bcu
            {
                bcuProfileManager bcuManager = bcuProfileManager.getInstance();
                // BCU profile data is needed to know how many outputs exist, so an unestablished
                // BCU model stops initialisation.
                if (!bcuManager.isAvailableEstablishedState)
                {
                    return false;
                }
                bcuProfile bcu_prof = bcuManager.getProfile();
                if (bcu_prof == null)
                {
                    return false;
                }
                var hlssOutConfig = bcu_prof.hlssOutConfig;
                _hlss_items_num_all += hlssOutConfig.hlssOutList.Count;
                foreach (var hlss_item in hlssOutConfig.hlssOutList)
                {
                    forceControlUiItem new_item = item_hlss.Copy();
                    new_item._label_text = hlss_item.name;
                    _work_item_list.Add(new_item);
                }
            }
            // slave
            slaveModelListWithLrMap slaveModelList = slaveModelListWithLrMap.getInstance();
            if (!slaveModelList.isAvailableEstablishedState)
            {
                return false;
            }
            var bmu_list = new List<slaveMachineProfile>();
            for (int i = 0; i < slaveModelList.SlaveNumber; i++)
            {
                var slave_prof = slaveModelList.getProfile(i);
                // Only slaves with modelId below 128 count as BMUs with HLSS outputs, and j below
                // numbers just those; for example, if the second slave is skipped, the third
                // slave's outputs are labelled "2# BMU".
                if (slave_prof.modelId < 128)
                {
                    bmu_list.Add(slave_prof);
                }
            }
            for (int j = 0; j < bmu_list.Count; j++)
            {
                var hlssOutConfig = bmu_list[j].hlssOutConfig;
                // Example: a BCU with 2 outputs and two BMUs with 3 each gives a total of 8 rows,
                // labelled as the BCU names, then "1# BMU ..." and "2# BMU ...".
                _hlss_items_num_all += hlssOutConfig.hlssOutList.Count;
                foreach (var hlss_item in hlssOutConfig.hlssOutList)
                {
                    forceControlUiItem new_item = item_hlss.Copy();
                    new_item._label_text = (j + 1).ToString() + "# BMU " + hlss_item.name;
                    _work_item_list.Add(new_item);
                }
            }

            return true;
        }


        // 刷新Grid控件, 注意:BIG WORK!!!
        protected void init_grid(Grid myGrid)
        {
            Int32 rows = _work_item_list.Count;
            Int32 cols = _col_header_name_list.Count;

            // 初始化
            myGrid.Rows.Clear();
            myGrid.Columns.Clear();
            // One extra row holds the column headers, fixed at row 0.
            myGrid.Redim(rows + 1, cols);
            myGrid.FixedRows = 1;
            myGrid.CustomSort = myGrid.EnableSort = false;
            myGrid.OptimizeMode = CellOptimizeMode.ForRows;
            myGrid.SelectionMode = GridSelectionMode.Row;
            myGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            var color_config = AppColorConfig.getInstance();
            // Add header name to fixed rows
            for (Int32 i = 0; i < cols; i++)
            {
                myGrid[0, i] = new MyHeader(_col_header_name_list[i], myGrid.Font);
            }
            // view1 - text align middle
            var view_txt_align_middle = new SourceGrid.Cells.Views.Cell
            {
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                BackColor = myGrid.BackColor,
            };
            // view2
            MyButtonView myBtnView;
            if (color_config == null)
            {
                myBtnView = new MyButtonView();
            }
            else
            {
                myBtnView = new MyButtonView(color_config.c1TabHeaderBackColor);
            }
            for (Int32 i = 0; i < rows; i++)
            {
                // 0空格
                myGrid[i + 1, 0] = new Cell(_work_item_list[i]._label_text)
                {
                    View = view_txt_align_middle,
                };
                // 3状态唯独, 与1控件无关，纯独立使用
                myGrid[i + 1, 3] = new Cell(_work_item_list[i]._label_text_status)
                {
                    View = view_txt_align_middle,
                };
                // 2个button
                myGrid[i + 1, 2] = new SourceGrid.Cells.Button(_work_item_list[i]._btn_text);
                myGrid[i + 1, 2].View.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
                if (color_config != null)
                {
                    myGrid[i + 1, 2].View.BackColor = color_config.c1TabHeaderBackColor;
                }
                var btn_controller = new SourceGrid.Cells.Controllers.Button();
                // All buttons share one handler, which finds its item from the clicked cell's row.
                btn_controller.Executed += row_btn_click_event;
                myGrid[i + 1, 2].Controller.AddController(btn_controller);
                // 1个combobox
                string[] row_cmb_items = _work_item_list[i]._cmb_items.Select(item => item.cmdString).ToArray();
                var row_comboBox = new SourceGrid.Cells.Editors.ComboBox(typeof(String), row_cmb_items, true);
                // 加入combobox后，CellContext[item.Position.Row, item.Position.Column] 会出现NG的情况
                row_comboBox.EditableMode = EditableMode.Focus | EditableMode.SingleClick;
                // DropDownStyle设置为DropDownList，combobox中的值不可以手动编辑
                row_comboBox.Control.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                // 默认让它指向0号位
                row_comboBox.Control.SelectedIndex = 0;

                // combobox显示
                var view_align_middle_left = new SourceGrid.Cells.Views.Cell
                {
                    TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                    BackColor = myGrid.BackColor,
                };
                // Index 0 is selected by default, so the first command string is also the starting
                // cell value and the list must not be empty.
                myGrid[i + 1, 1] = new Cell(row_cmb_items[0], row_comboBox)
                {
                    View = view_align_middle_left,
                };
                // combobox的值发生变化时, 标记为未保存的颜色
                CustomEvents evt_controller = new CustomEvents();
                myGrid[i + 1, 1].AddController(evt_controller);
                // Any change of the selected command marks the cell with the not-saved colour
                // until a positive response restores it.
                evt_controller.ValueChanged += (object sender, EventArgs e) =>
                {
                    CellContext cell_context = (CellContext)sender;
                    _grid[cell_context.Position].View.BackColor = _color_config.clrNotSaved;
                    _grid.InvalidateCell(cell_context.Position);
                };
            }
            // Resize the grid
            // AutoSize the grid
            myGrid.AutoSizeCells();
            for (int i = 0; i < myGrid.ColumnsCount; i++)
            {
                myGrid.Columns[i].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize | SourceGrid.AutoSizeMode.EnableStretch;
            }
            myGrid.AutoStretchColumnsToFitWidth = true;
            myGrid.Columns.AutoSize(true);
            // Columns are stretched again on every resize so they keep filling the grid width.
            myGrid.SizeChanged += (object sender, EventArgs e) =>
            {
                myGrid.Columns.StretchToFit();
            };
        }

        protected Int32 get_row_control_value_cmb(Int32 row)
        {
            // 当前下拉框显示的字符串->调用结构->还原命令数字
            SourceGrid.Cells.Editors.ComboBox cmb_ctrl = _grid[row + 1, 1].Editor as SourceGrid.Cells.Editors.ComboBox;
            string ctrl_str_val = cmb_ctrl.Control.SelectedItem.ToString();
            // Returns 0 when no entry matches the selected text, and the button handlers treat 0
            // or less as a cancel request.
            return _work_item_list[row]._cmb_items.Where(item => item.cmdString == ctrl_str_val).Select(item => item.cmd).FirstOrDefault();
        }
        protected void set_row_control_value_cmb(Int32 row, Int32 value)
        {
            var cmb_ctrl = _grid[row + 1, 1].Editor as SourceGrid.Cells.Editors.ComboBox;
            // The value is a combobox index, not a cmd number; callers pass 0 to show the first
            // entry.
            cmb_ctrl.Control.SelectedIndex = value;
            // 连环刷新
            _grid[row + 1, 1].Value = cmb_ctrl.Control.Value;
            _grid.InvalidateCell(_grid[row + 1, 1]);
        }

        protected void restore_row_cmb_bk_color(Int32 row)
        {
            _grid[row + 1, 1].View.BackColor = _grid.BackColor;
            _grid.InvalidateCell(_grid[row + 1, 1]);
        }
        protected void set_fc_status_feedback(Int32 row, string value)
        {
            if (_grid == null)
            {
                return;
            }
            // Rows outside the grid are ignored, so a status list longer than the grid writes
            // nothing for the extra entries.
            if (row >= _grid.RowsCount - 1 || row < 0)
            {
                return;
            }
            _grid[row + 1, 3].Value = value;
            _grid.InvalidateCell(_grid[row + 1, 3]);
        }

        #region UDS请求响应处理函数
        // 统一的button事件回调函数
        private void row_btn_click_event(object sender, EventArgs e)
        {
            CellContext cell_context = (CellContext)sender;
            Int32 rowId = cell_context.Position.Row - 1;
            // Clicks inside [_hlss_first_item_id, _hlss_first_item_id + _hlss_items_num_all) are
            // HLSS rows; every other row is treated as an electronic lock.
            if (rowId >= _hlss_first_item_id &&
                rowId < _hlss_first_item_id + _hlss_items_num_all)
            {
                process_hlss_button_event(rowId);
            }
            else
            {
                process_elec_lock_button_event(rowId);
            }
        }
        // 高压放电按钮回调函数
        protected void process_hlss_button_event(Int32 rowId)
        {
            Int32 cmd_val = get_row_control_value_cmb(rowId);
            if (cmd_val > 0)
            {
                // The HLSS id is the row's position inside the HLSS block; for example, with the
                // block starting at row 3, row 5 sends id 2.
                var hlssForceCtrl = new UDSHLSSForceControl(hlssId: (byte)(rowId - _hlss_first_item_id), subCmd: (byte)cmd_val);
                _uds_comm.Transmit(hlssForceCtrl);
                if (hlssForceCtrl.isPositiveResponse)
                {
                    restore_row_cmb_bk_color(rowId);
                }
            }
            else
            {
                // Cancel takes no id, so after a positive response every HLSS row is reset to its
                // first command and its colour restored, not only the clicked row.
                var hlssCancelForceCtrl = new UDSHLSSCancelForceControl();
                _uds_comm.Transmit(hlssCancelForceCtrl);
                if (hlssCancelForceCtrl.isPositiveResponse)
                {
                    for (int i = _hlss_first_item_id; i < _hlss_items_num_all + _hlss_first_item_id; i++)
                    {
                        // Passing 0 selects the first combobox entry in each HLSS row.
                        set_row_control_value_cmb(i, 0);
                        restore_row_cmb_bk_color(i);
                    }
                }
            }
        }
        // 电子锁按钮回调函数
        protected void process_elec_lock_button_event(Int32 rowId)
        {
            Int32 cmd_val = get_row_control_value_cmb(rowId);
            if (cmd_val > 0)
            {
                // The lock index is always 0 here, whatever row was clicked.
                var elecLockForceCtrl = new UDSElecLockForceControl(0, (byte)cmd_val);
                _uds_comm.Transmit(elecLockForceCtrl);
                if (elecLockForceCtrl.isPositiveResponse)
                {
                    restore_row_cmb_bk_color(rowId);
                }
            }
            else
            {
                var elecLockCancelForceCtrl = new UDSElecLockCancelForceControl();
                _uds_comm.Transmit(elecLockCancelForceCtrl);
                if (elecLockCancelForceCtrl.isPositiveResponse)
                {
                    set_row_control_value_cmb(rowId, 0);
                    restore_row_cmb_bk_color(rowId);
                }
            }
        }
        #endregion
        #endregion


        #region 线程处理代码
        protected void start_status_read_thread()
        {
            // Any running loop is stopped and joined first, so at most one poll thread exists.
            if (_status_read_thread != null)
            {
                stop_status_read_thread();
            }
            // create a new thread and start it

            _status_read_thread_running = true;
            _status_read_thread = new Thread(new ThreadStart(status_read_thread))
            {
                IsBackground = true,
            };
            _status_read_thread.Start();
        }
        protected void stop_status_read_thread()
        {
            // harmless to call stop if the thread is already stopped
            // kill the thread if it's running
            _status_read_thread_running = false;
            if (_status_read_thread != null)
            {
                // Blocks until the loop exits, which takes at most one 50 ms sleep step plus any
                // request still in progress.
                _status_read_thread.Join();
                _status_read_thread = null;
            }
        }

        private void status_read_thread()
        {
            while (_status_read_thread_running)
            {
                var arg = new getForceControlEventArgs();
                // 读电子锁状态
                var elec_lock_status = new UDSDIDGetElecLockForceControlStatus();
                _uds_comm.Transmit(elec_lock_status);
                var elecLockStatus = elec_lock_status.getElecLockForceControlStatus();
                // No lock data gives a single NA entry, so the lock still takes the first slot in
                // the status list.
                if (elecLockStatus == null || elecLockStatus.Length == 0)
                {
                    arg._status_list.Add(udsByte.InstanceNA().ValueString);     // 表示观察不到
                }
                else
                {
                    // Only the first lock status is reported, giving exactly one lock entry per
                    // cycle.
                    arg._status_list.Add(get_fc_enum_string(elecLockStatus[0])); // 只需要观察bcu本身
                }

                // Checked again so a stop requested during the lock read skips the HLSS requests
                // and the notification.
                if (_status_read_thread_running)
                {
                    // 读高压状态
                    var hlss_status = new UDSDIDGetHLSSForceControlStatus();
                    _uds_comm.Transmit(hlss_status);
                    var HlssStatus = hlss_status.getHLSSForceControlStatus();
                    if (HlssStatus == null)
                    {
                        HlssStatus = new udsByte[0];        // 主要是兼容后面的固定观察长度值
                    }
                    Int32 i_hlss = 0;
                    // 单位是个HLSS
                    while (i_hlss < HlssStatus.Length && i_hlss < _hlss_items_num_all)
                    {
                        arg._status_list.Add(get_fc_enum_string(HlssStatus[i_hlss]));
                        i_hlss++;
                    }
                    // 如果状态的长度不够，则补齐显示
                    while (i_hlss < _hlss_items_num_all)
                    {
                        arg._status_list.Add(get_fc_enum_string(udsByte.InstanceNA()));
                        i_hlss++;
                    }

                    // 其实本不必调用下面的2个函数，但实测UDS未支持HSS时，不调用的话约20秒后会丢失通讯
                    var hssStatusCmd = new UDSDIDHssStatusList();
                    _uds_comm.Transmit(hssStatusCmd);
                    var hssVoltageCmd = new UDSDIDHssVoltageList();
                    _uds_comm.Transmit(hssVoltageCmd);

                    //状态变化通告
                    status_notify(arg);

                    // 延时: master对slave的请求，不能太快; 暂统一改为600ms
                    var swRefreshTime = System.Diagnostics.Stopwatch.StartNew();
                    // The 600 ms wait is split into 50 ms sleeps so a stop request ends the wait
                    // within about 50 ms.
                    while (swRefreshTime.ElapsedMilliseconds < 600 && _status_read_thread_running)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
        }
        protected static string get_fc_enum_string(udsByte value)
        {
            // Invalid bytes and bytes with no defined status value both show as NA, instead of
            // raising from the enum conversion.
            if (value.isDataValid && Enum.IsDefined(typeof(UDSDIDGetHLSSForceControlStatus.ForceControlStatusEnum), (System.Byte)value))
            {
                // The enum member's Description is used as a key into the localized resources, so
                // each status text follows the UI culture.
                return DORVORIA.Common.ResourceCulture.GetString(((System.Byte)value).ToEnum<UDSDIDGetHLSSForceControlStatus.ForceControlStatusEnum>().Description());
            }
            return udsByte.InstanceNA().ValueString;
        }
        
        #region 状态通知的观察者模式
        private void status_notify(getForceControlEventArgs args)
        {
            if (onGetForceControlStatusEvent == null)
            {
                return;
            }
            var handlerList = onGetForceControlStatusEvent.GetInvocationList();
            foreach (EventHandler handler in handlerList)
            {
                // Each subscriber runs on a thread-pool thread through BeginInvoke, so a slow
                // handler never delays the poll loop.
                handler.BeginInvoke(this, args, null, null);
            }
        }
        // 程序完全退出前，移除所有关联对象!!!
        public void remove_all_model_id_changed_event()
        {
            if(onGetForceControlStatusEvent == null)
            {
                return;
            }
            var handlerList = onGetForceControlStatusEvent.GetInvocationList();
            if (handlerList.Length == 0)
            {
                return;
            }
            foreach (EventHandler handler in handlerList)
            {
                // Unsubscribes each delegate one by one until the event has no handlers; the
                // finalizer calls this too.
                onGetForceControlStatusEvent -= handler as EventHandler;
            }
        }
        #endregion

        #endregion


        // 加载配置文件
        public static ForceControlUI loadFromFile()
        {
            // The file is read from a fixed path under the application base folder.
            return JsonConfig_Base.read_from_file<ForceControlUI>(Program.appBasePath + "force_control\\force_ui_item_list.json");
        }
    }
}
