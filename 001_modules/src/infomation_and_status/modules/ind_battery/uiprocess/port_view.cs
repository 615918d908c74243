/*
 * Draws per-cell voltage and temperature tables for each slave board, one table row per port.
 * indPortViewBase keeps a status per column and colours cells from a shared status-to-appearance
 * list. It also writes a row head giving the range of used cell numbers; bar and NC columns are
 * sticky, skipped by every data update and left out of that range. Ports are chained through
 * _next_port, so a change in one port's used count renumbers every later row. The slave views
 * create one port view per added port, using the add order as the row, and pass each port's data
 * to it inside one suspended redraw.
 */
using ControlLibs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DORVORIA.Common;
using models.slave_model;
using infomation_and_status.modules.ind_battery.data;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.uiprocess
{
    #region index-port

    public abstract class indPortViewBase
    {
        /// <summary>
        /// Values index _ind_status_sorting_list, so the enum order and the list order must match;
        /// indOK is last.
        /// </summary>
        public enum StatusEnum { indHigh = 0,
                                 indLow,
                                 indDrop,
                                 indTempSensorShort,
                                 indBalancing,
                                 indIsBar,
                                 indNC,
                                 indOK,
        }
        public struct StatusProperty
        {
            public System.Drawing.Color clrfore;
            public System.Drawing.Color clrback;
            public string display_text;
        }
        /// <summary>
        /// Appearance per status: bar and NC cells show their fixed text, the others show the
        /// measured value, and indOK uses the default control colours with empty text.
        /// </summary>
        protected static readonly List<StatusProperty> _ind_status_sorting_list = new List<StatusProperty>
        {
            new StatusProperty{clrback=System.Drawing.Color.Red,clrfore=System.Drawing.SystemColors.ControlText,display_text=ResourceCulture.GetString("UNITHIGH")},
            new StatusProperty{clrback=System.Drawing.Color.Aqua,clrfore=System.Drawing.SystemColors.ControlText,display_text=ResourceCulture.GetString("UNITLOW")},
            new StatusProperty{clrback=System.Drawing.Color.Yellow,clrfore=System.Drawing.SystemColors.ControlText,display_text=ResourceCulture.GetString("CYCLOID_SHEDDING")},
            new StatusProperty{clrback=System.Drawing.Color.OrangeRed,clrfore=System.Drawing.Color.FromArgb(139,0,139),display_text=ResourceCulture.GetString("TEMPERATURE_SENSE_SHORT")},
            new StatusProperty{clrback=System.Drawing.Color.Blue,clrfore=System.Drawing.SystemColors.HighlightText,display_text=ResourceCulture.GetString("EQUILIBRIUM")},
            new StatusProperty{clrback=System.Drawing.Color.FromArgb(153,153,153),clrfore=System.Drawing.SystemColors.HighlightText,display_text="bar"},
            new StatusProperty{clrback=System.Drawing.Color.FromArgb(153,153,153),clrfore=System.Drawing.SystemColors.HighlightText,display_text="NC"},
            new StatusProperty{clrback=System.Drawing.SystemColors.Control,clrfore=System.Drawing.SystemColors.ControlText,display_text=string.Empty},
        };

        protected string _type_prefix;
        protected string _port_prefix; //base 0,
        protected int _col_num;//base 1
        protected int _used_start_id; //base 0
        protected indPortViewBase _next_port;

        protected UDTable _ui_table;
        protected int _id_ui_table;
        /// <summary>
        /// One entry per column, written only when a column enters or leaves bar or NC; other
        /// values leave the stored status as it was.
        /// </summary>
        protected StatusEnum[] _status_arr;

        public abstract void update(data.indPortDataBase data);
        protected abstract string getItemValueString(float fValue);
        public indPortViewBase(string typePrefix, string portPrefix, int colNum, UDTable listCtrl, int rowID)
        {
            // A zero or negative column count or a missing table throws; every column starts as
            // indOK, so the first row head counts all columns.
            if (colNum <= 0 || listCtrl==null)
            {
                throw new ArgumentOutOfRangeException();
            }
            _status_arr = new StatusEnum[colNum];
            for (int i = 0; i < _status_arr.Length; i++)
            {
                _status_arr[i] = StatusEnum.indOK;
            }
            _type_prefix = typePrefix;
            _port_prefix = portPrefix;
            _col_num = colNum;
            _ui_table = listCtrl;
            _id_ui_table = rowID;
            ui_table_setup();
        }
        protected virtual void ui_table_setup()
        {
            string strAll = RowHeadKeyString + "(" + RowHeadValueString + ")";
            _ui_table.setRowHeadText(_id_ui_table, strAll);
        }
        /// <summary>
        /// Counts the columns not marked bar or NC, e.g. 12 columns with 2 NC give 10.
        /// </summary>
        public int UsedPinNum
        {
            get 
            {
                int num = _status_arr.Length;
                for (int i = 0; i < _status_arr.Length; i++)
                {
                    if (is_bar_or_nc(_status_arr[i]))
                    {
                        num--;
                    }
                }
                return num;
            }
        }
        /// <summary>
        /// Linking recomputes this row head and pushes the next port's start number down the chain.
        /// </summary>
        public virtual void link_to_next_view_port(indPortViewBase next)
        {
            _next_port = next;
            update_row_head_value();
        }
        /// <summary>
        /// Formats the value through the subclass, e.g. voltage 3.2 becomes "3.200" and temperature
        /// 25.6 becomes "26".
        /// </summary>
        public virtual void SetItemValue(int col, StatusEnum stt, float value)
        {
            SetItemValue(col, stt, getItemValueString(value));
        }
        public virtual void SetItemValue(int col, StatusEnum stt, string strvalue)
        {
            // Columns beyond the port's count and status values outside the enum are ignored.
            if (col >= _col_num) return;
            if (!Enum.IsDefined(typeof(StatusEnum), stt))
            {
                return;
            }
            // Entering bar or NC is stored and renumbers the rows; the cell shows the status's own
            // text and colours, not strvalue.
            if (is_bar_or_nc(stt))
            {
                if (!is_bar_or_nc(_status_arr[col]))
                {
                    _status_arr[col] = stt;
                    update_row_head_value();
                }
                if (_ui_table != null)
                {
                    _ui_table.SetItemColor(_id_ui_table, col, _ind_status_sorting_list[(int)stt].clrback, _ind_status_sorting_list[(int)stt].clrfore);
                    _ui_table.setItem(_id_ui_table, col, _ind_status_sorting_list[(int)stt].display_text);
                    return;
                }
            }
            else
            {
                // Any other status on a bar or NC column replaces it and renumbers; indOK restores
                // the default colours, and other statuses use their colour with the given text.
                if (is_bar_or_nc(_status_arr[col]))
                {
                    _status_arr[col] = stt;
                    update_row_head_value();
                }
                if (_ui_table != null)
                {
                    if (stt == StatusEnum.indOK)
                    {
                        _ui_table.RestoreItemColor(_id_ui_table, col);
                        _ui_table.setItem(_id_ui_table, col, strvalue);
                        return;
                    }
                    _ui_table.SetItemColor(_id_ui_table, col, _ind_status_sorting_list[(int)stt].clrback, _ind_status_sorting_list[(int)stt].clrfore);
                    _ui_table.setItem(_id_ui_table, col, strvalue);
                }
            }
        }

        /// <summary>
        /// Marks the columns the board map reports as not connected; the 0 never shows because NC
        /// cells display their own text, and without a map nothing is marked.
        /// </summary>
        public virtual void bar_nc_init(data.indPortDataBase data)
        {
            indBrdLrMap map=data.lrMap;
            for (int i = 0; i < _col_num; i++)
            {
                if ((map!=null) && map.isRealPosNc(i))
                {
                    SetItemValue(i, StatusEnum.indNC, 0);
                }
            }
        }
        /// <summary>
        /// Values outside the enum fall back to the indOK appearance.
        /// </summary>
        public static StatusProperty getIndicatorProperty(StatusEnum id)
        {
            StatusProperty rlt = _ind_status_sorting_list[(int)StatusEnum.indOK];
            if (Enum.IsDefined(typeof(StatusEnum), id))
            {
                rlt = _ind_status_sorting_list[(int)id];
            }
            return rlt;
        }

        protected bool is_bar_or_nc(StatusEnum stt)
        {
            if (stt == StatusEnum.indIsBar || stt == StatusEnum.indNC)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rewrites this row head, then each later one: the next port starts after this port's used
        /// cells, e.g. start 0 with 10 used gives the next port start 10.
        /// </summary>
        protected void update_row_head_value()
        {
            if (_ui_table != null)
            {
                string strAll = RowHeadKeyString + "(" + RowHeadValueString + ")";
                _ui_table.setRowHeadText(_id_ui_table, strAll);
            }
            if (_next_port != null)
            {
                _next_port._used_start_id = _used_start_id + UsedPinNum;
                _next_port.update_row_head_value();
            }
        }

        protected string RowHeadKeyString
        {
            get
            {
                    return "Port" + _port_prefix;
            }
        }
        /// <summary>
        /// E.g. type prefix "V", start 10 and 8 used give "V11 ~ V18", which the row head shows as
        /// "Port" plus the port prefix, then "(V11 ~ V18)".
        /// </summary>
        protected string RowHeadValueString
        {
            get
            {
                string str1 = _type_prefix + (_used_start_id + 1).ToString("D2");
                string str2 = _type_prefix + (_used_start_id + UsedPinNum).ToString("D2");
                return str1 + " ~ " + str2;
            }
        }

        /// <summary>
        /// E.g. type prefix "V", port prefix "2" and id 0 give "V201"; ids outside the columns give
        /// an empty string.
        /// </summary>
        protected string genItemHeadString(int id)
        {
            if (id<0 || id>=_col_num)
            {
                return string.Empty;
            }
            return _type_prefix + _port_prefix + (id + 1).ToString("D2");
        }
    }

    public class indPortViewVoltage : indPortViewBase
    {
        public indPortViewVoltage(string typePrefix, string portPrefix, int colNum, UDTable listCtrl, int rowID)
            : base(typePrefix, portPrefix, colNum, listCtrl, rowID)
        {}
        protected override string getItemValueString(float fValue)
        {
            return string.Format("{0:f3}", fValue);
        }
        /// <summary>
        /// Expects indPortDataVoltage, with balanceIdList at least as long as _data_list and
        /// _data_list no longer than the column count; drawing is suspended for the loop.
        /// </summary>
        public override void update(data.indPortDataBase data)
        {
            indPortDataVoltage portData = data as indPortDataVoltage;
            udsIndVoltage[] vlist = portData._data_list;
            var bllist = (data as indPortDataVoltage).balanceIdList;
            _ui_table.enableDraw(false);
            for (int i = 0; i < vlist.Length; i++)
            {
                // Bar and NC columns keep their marking whatever data arrives.
                if (is_bar_or_nc(_status_arr[i]))
                {
                    continue;
                }
                // Readings that are not available are shown with the default colours.
                if (vlist[i].isDataNA)
                {
                    SetItemValue(i, StatusEnum.indOK, modules.bms_diagsis.uiprocess.util.filterI18n(vlist[i].ValueString));
                    continue;
                }
                // A dropped cell shows the drop text; otherwise a non-zero balance entry colours
                // the cell as balancing, e.g. entry 1 with "3.312" shows "3.312" on blue.
                if (vlist[i].isDrop)
                {
                    string text = _ind_status_sorting_list[(int)StatusEnum.indDrop].display_text;
                    SetItemValue(i, StatusEnum.indDrop, text);
                }
                else
                {
                    SetItemValue(i, bllist[i].Value != 0 ? StatusEnum.indBalancing : StatusEnum.indOK, vlist[i].ValueString);
                }
            }
            _ui_table.enableDraw(true);
        }
    }

    public class indPortViewTempreture : indPortViewBase
    {
        public indPortViewTempreture(string typePrefix, string portPrefix, int colNum, UDTable listCtrl, int rowId)
            : base(typePrefix, portPrefix, colNum, listCtrl, rowId)
        {}
        protected override string getItemValueString(float fValue)
        {
            return string.Format("{0:0}", fValue);
        }
        /// <summary>
        /// Same column rules as voltage; drop is checked before short, so a sensor flagged as both
        /// shows as dropped, and redraw suspension is left to the slave view.
        /// </summary>
        public override void update(data.indPortDataBase data)
        {
            indPortDataTempreture portData = (indPortDataTempreture)data;
            udsTempreture[] vlist = portData._data_list;
            for (int i = 0; i < vlist.Length; i++)
            {
                if (is_bar_or_nc(_status_arr[i]))
                {
                    continue;
                }
                if (vlist[i].isDataNA)
                {
                    SetItemValue(i, StatusEnum.indOK, vlist[i].ValueString);
                    continue;
                }
                if (vlist[i].isDrop)
                {
                    string text = _ind_status_sorting_list[(int)StatusEnum.indDrop].display_text;
                    SetItemValue(i, StatusEnum.indDrop, text);
                }
                else if (vlist[i].isShort)
                {
                    string text = _ind_status_sorting_list[(int)StatusEnum.indTempSensorShort].display_text;
                    SetItemValue(i, StatusEnum.indTempSensorShort, text);
                }
                else
                {
                    // Keeps the column's stored status, which is indOK unless the column left bar
                    // or NC with another status.
                    SetItemValue(i, _status_arr[i], modules.bms_diagsis.uiprocess.util.filterI18n(vlist[i].ValueString));
                }
            }
        }
    }
    #endregion

    #region index-slave
    public class indSlaveViewVoltage : indSlaveViewBase
    {
        public indSlaveViewVoltage(int rowNum, int colNum, FlowLayoutPanel parent) 
            : base(rowNum, colNum, parent) { }
        /// <summary>
        /// The new port's row is the number of ports already added, so rows follow add order.
        /// </summary>
        public override void addPortView(string typePrefix, string portPrefix, int colNum)
        {
            indPortViewVoltage port = new indPortViewVoltage(typePrefix, portPrefix, colNum, this._table, _port_view_list.Count);
            _port_view_list.Add(port);
            update_port_link();
        }
        /// <summary>
        /// Port i gets the slave's port i data, so at least portNum port views must have been
        /// added.
        /// </summary>
        public void updateViewData(indSlaveDataVoltage slave)
        {
            this._table.enableDraw(false);
            for (int i = 0; i < slave.portNum; i++)
            {
                _port_view_list[i].update(slave.getPortData(i));
            }
            this._table.enableDraw(true);
        }
        /// <summary>
        /// Sizes the table and labels the columns "B 1" to "B n".
        /// </summary>
        protected override void ui_table_setup()
        {
            this._table.setTableMatrix(_row_num, _col_num);
            this._table.enableDraw(false);
            for (int i = 0; i < _col_num; i++)
            {
                this._table.setColumnHeadText(i, "B " + (i + 1).ToString());
            }
            this._table.enableDraw(true);
        }
    }

    public class indSlaveViewTempreture : indSlaveViewBase
    {
        public indSlaveViewTempreture(int rowNum, int colNum, FlowLayoutPanel parent) 
            : base(rowNum, colNum, parent) { }
        public override void addPortView(string typePrefix, string portPrefix, int colNum)
        {
            indPortViewTempreture port = new indPortViewTempreture(typePrefix, portPrefix, colNum, this._table, _port_view_list.Count);
            // Called before the port is added, so the row id matches the new port's row; colNum is
            // passed as the first unused column.
            mark_unused_position(_port_view_list.Count, colNum);
            _port_view_list.Add(port);
            update_port_link();
        }
        public void updateViewData(indSlaveDataTempreture UnitData)
        {
            this._table.enableDraw(false);
            for (int i = 0; i < UnitData.portNum; i++)
            {
                _port_view_list[i].update(UnitData.getPortData(i));
            }
            this._table.enableDraw(true);
        }
        /// <summary>
        /// Fills the columns from colStartID to the table's last with "-", e.g. a 5-sensor port in
        /// an 8-column table marks columns 5 to 7.
        /// </summary>
        private void mark_unused_position(int rowID, int colStartID)
        {
            if (_table == null)
            {
                return;
            }
            for (int i = colStartID; i < _table.ColNum; i++)
            {
                _table.setItem(rowID, i, "-");
            }
        }
        /// <summary>
        /// Same layout as the voltage table, with heads "T 1" to "T n".
        /// </summary>
        protected override void ui_table_setup()
        {
            this._table.setTableMatrix(_row_num, _col_num);
            this._table.enableDraw(false);
            for (int i = 0; i < _col_num; i++)
            {
                this._table.setColumnHeadText(i, "T " + (i + 1).ToString());
            }
            this._table.enableDraw(true);
        }
    }
    #endregion
}
