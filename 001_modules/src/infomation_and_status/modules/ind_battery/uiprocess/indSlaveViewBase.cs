/*
 * Builds and manages one slave unit's display as a table control hosted in a flow layout panel,
 * with one port view per column. The constructor checks its sizes, creates the table, then shapes
 * its rows and columns. Subclasses add the port views through addPortView. They can then chain the
 * views with update_port_link and fill them from slave data with initPortNc. bottomPos and
 * updateSize let neighbouring views stack and size themselves within the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ControlLibs;
using infomation_and_status.modules.ind_battery.data;

namespace infomation_and_status.modules.ind_battery.uiprocess
{
    public abstract class indSlaveViewBase : IDisposable
    {
        protected bool _disposed = false;
        protected List<indPortViewBase> _port_view_list = new List<indPortViewBase>();
        /// <summary>
        /// Stored by setPrevSlaveView, which also resizes this view's table at the same time.
        /// </summary>
        protected indSlaveViewBase _prev = null;

        protected FlowLayoutPanel _parent;
        protected int _row_num;
        protected int _col_num;
        protected UDTable _table;

        public abstract void addPortView(string typePrefix, string portPrefix, int colNum);
         
        protected indSlaveViewBase(int rowNum, int colNum, FlowLayoutPanel parent)
        {
            // Any zero or negative size, or a null parent, throws ArgumentOutOfRangeException
            // before any field is set.
            if(rowNum <= 0 || colNum <= 0 || parent == null)
            {
                throw new ArgumentOutOfRangeException();
            }

            _row_num = rowNum;
            _col_num = colNum;
            _parent = parent;

            bottomMargin = 20;

            // create_table must come first, because ui_table_setup calls setTableMatrix on _table.
            create_table(parent);
            ui_table_setup();
        } 
        ~indSlaveViewBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// _disposed makes repeated calls do nothing. The finalizer passes false and so leaves the
        /// managed table alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!this._disposed)
            {
                if(disposing && _table != null) 
                {
                    _table.Dispose();
                }
                _disposed = true;
            }
        }

        public virtual int tableId { get; set; }

        public enum enumListMargin
        {
            left = 0, right = 25, top = 20, bottom = 20
        }
        /// <summary>
        /// With no table the getter reports 0 and the setter does nothing. A set replaces only the
        /// bottom margin and keeps the left, top and right margins.
        /// </summary>
        public virtual int bottomMargin
        {
            get 
            {
                if (this._table == null) 
                {
                    return 0;
                }
                return this._table.Margin.Bottom;
            }
            set 
            {
                if (this._table != null) 
                {
                    this._table.Margin = new System.Windows.Forms.Padding(this._table.Margin.Left, this._table.Margin.Top, this._table.Margin.Right, value);
                }
            }
        }

        public virtual void setPrevSlaveView(indSlaveViewBase prev)
        {
            _prev = prev;
            updateSize();
        }
        public void setTableCaption(string cap)
        {
            _table.Text = cap;
        }

        public void setRowHeadHeadText(string text)
        {
            _table.enableDraw(false);
            _table.RowHeadHeadText = text;
            _table.RowHeadHeadAlignH = StringAlignment.Center;
            _table.enableDraw(true);
        }

        public virtual void updateSize()
        {
            if (this._table == null) return;
            // Width follows the parent, so a panel 800 wide gives a table 775 wide. Height is
            // whatever the table reports as its fitted height.
            this._table.Size = new System.Drawing.Size(_parent.Width - 25, this._table.getFittedTableHeight());
        }
         
        public int bottomPos
        {
            get
            {
                if (this._table == null) 
                {
                    return 0;
                }
                // A table bottom of 300 with a margin of 20 gives 320, a y position just below
                // this view plus its margin.
                return this._table.Bottom + bottomMargin;
            }
        }

        public indPortViewBase getPort(int id)
        {
            // An out-of-range id returns null rather than throwing, so callers must check for
            // null.
            if(id<0 || id>=_port_view_list.Count)
            {
                return null;
            }
            return _port_view_list[id];
        }

        public virtual void initPortNc(indSlaveDataBase slaveData)
        { 
            // Stops at the shorter of the view list and portNum, so 8 views with 6 ports
            // initialise only the first 6.
            for(int c=0; c< _port_view_list.Count && c< slaveData.portNum; c++)
            {
                _port_view_list[c].bar_nc_init(slaveData.getPortData(c));
            }
        }

        protected virtual void ui_table_setup()
        {
            _table.setTableMatrix(_row_num, _col_num);

            _table.enableDraw(false);
            for(int c=0;c<_col_num;c++)
            {
                // Headers are 1-based, so column 0 reads "# 1".
                _table.setColumnHeadText(c, $"# {c+1}");
            }
            _table.enableDraw(true);
        }

        protected void update_port_link()
        {
            // Each view links to its successor and the last links to none. With zero or one views
            // the loop never runs.
            for(int c=0; c<_port_view_list.Count-1; c++)
            {
                _port_view_list[c].link_to_next_view_port(_port_view_list[c+1]);
            }
        }

        protected virtual void create_table(Panel parent)
        {
            // The early return keeps a repeat call from adding a second table to the parent.
            if(this._table!=null)
            {
                return;
            }
            this._table = new UDTable();

            this._table.Text = "Table";
            parent.Controls.Add(this._table);

            this._table.enableDraw(false);
            this._table.RowHeadAlignH = StringAlignment.Center;
            this._table.ColumnHeadAlignH = StringAlignment.Center;
            this._table.ValueAlignH = StringAlignment.Center;
            this._table.enableDraw(true);
        }
    }
}
