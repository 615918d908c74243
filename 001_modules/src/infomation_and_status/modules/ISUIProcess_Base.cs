/*
 * Base class for the status page's table blocks. Each block owns one UDTable control, which
 * create_table adds to a parent control. setup stores the preceding block, sets the bottom margin
 * to 10 and sizes the table to fit the parent. The margin properties, updateSize and tableRect do
 * nothing, or return 0 or an empty rectangle, while no table exists, so anything set before
 * create_table is lost. Disposal uses the standard pattern and disposes the table only through an
 * explicit Dispose call.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ControlLibs;
using appframe;

namespace infomation_and_status.modules
{
    public class ISUIProcess_Base : IDisposable
    {
        #region p_fields

        /// <summary>
        /// The single table control of this block; it stays null until create_table runs.
        /// </summary>
        protected UDTable _table;
        /// <summary>
        /// Block that precedes this one, received by setup; this class only stores it.
        /// </summary>
        protected ISUIProcess_Base _prev;
        protected bool _disposed = false;

        // 配置
        protected int _margin_top = 20;
        protected int _margin_bottom = 20;
        protected int _margin_right = 25;
        protected int _hgap = 20;

        protected int _margin_left;
        protected int _row_head_pos;

        #endregion

        public enum enumListMargin
        { 
            left = 0, right = 25, top = 20, bottom = 20, hgap = 20
        }

        #region 构析函数

        /// <summary>
        /// Passing false keeps the finalizer away from the managed table, which may already have
        /// been finalized by then.
        /// </summary>
        ~ISUIProcess_Base()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );
            // The table has already been released at this point, so the finalizer is not needed.
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
            // This guard makes a second Dispose call do nothing.
            if ( !_disposed )
            {
                if ( disposing )
                {
                    if ( _table != null )
                        _table.Dispose();
                }

                _disposed = true;
            }
        }

        #endregion


        #region 配置项总入口，virtual



        /// <summary>
        /// 配置项初始化
        /// </summary>
        /// <param name="parent">parent</param>
        /// <param name="prev">前一个ISUIProcess_Base*</param>
        public virtual void setup( Control parent, ISUIProcess_Base prev )
        {
            _prev = prev;

            marginBottom = 10;

            updateSize( parent );
        }

        #endregion


        #region property

        #region margin


        public virtual int marginTop
        {
            get
            {
                if ( _table == null )
                    return 0;

                return _table.Margin.Top;
            }
            set
            {
                if ( _table == null )
                    return;;

                // Margin is a Padding struct, so the code builds a whole new value that copies the
                // other three sides and changes only the top.
                _table.Margin = new Padding(
                        _table.Margin.Left, value, _table.Margin.Right, _table.Margin.Bottom );
            }
        }


        public virtual int marginBottom
        {
            get
            {
                if ( _table == null )
                    return 0;

                return _table.Margin.Bottom;
            }
            set
            {
                if ( _table == null )
                    return;

                _table.Margin = new Padding(
                    _table.Margin.Left, _table.Margin.Top, _table.Margin.Right, value );
            }
        }

        public virtual int marginHorizen
        {
            get
            {
                if ( _table == null )
                    return 0;

                return _table.Margin.Left;
            }
            set
            {
                if ( _table == null )
                    return;

                // Sets left and right to the same value, while the getter reads back only the left
                // side.
                _table.Margin = new Padding(
                    value, _table.Margin.Top, value, _table.Margin.Bottom );
            }
        }

        #endregion

        public virtual void updateSize( Control parent )
        {
            if ( _table == null )
                return;

            // The width leaves _margin_right pixels free, so a parent 800 wide gives a table 775
            // wide. The height is whatever the table reports as its fitted height.
            _table.Size = new Size( parent.Width - _margin_right, _table.getFittedTableHeight() );
        }


        public virtual int rowHeadPos
        {
            set
            {
                _row_head_pos = value;
            }
        }


        public virtual Rectangle tableRect
        {
            get
            {
                if ( _table == null )
                    return new Rectangle();

                // Gives only the table's size, placed at the origin rather than at its real
                // location.
                return new Rectangle( 0, 0, _table.Width, _table.Height );
            }
        }


        #endregion


        protected virtual void create_table( Control parent )
        {
            // Returns early so that repeated calls never add a second table to the parent.
            if ( _table != null )
                return;

            _table = new UDTable();
            _table.Text = "Table";

            parent.Controls.Add( _table );

            _table.RowHeadAlignH = StringAlignment.Center;
            _table.ColumnHeadAlignH = StringAlignment.Center;
            _table.ValueAlignH = StringAlignment.Center;
        }
    }
}
