/*
 * A key/value table: every cell of the UDTable shows its key on the left half, on the highlight
 * colour, and its value on the right half. It has no row or column head bars; the cells fill the
 * area under the InfoHeader band.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLibs
{
    [ToolboxItem( true )]
    public class ListEx : UDTable
    {
        /// <summary>
        /// Alignments of the key text inside the key half of each cell; draw_item builds its
        /// StringFormat from these two fields on every paint.
        /// </summary>
        private StringAlignment _key_align_h = StringAlignment.Near;

        private StringAlignment _key_align_v = StringAlignment.Center;

        [DefaultValue( typeof( StringAlignment ), "StringAlignment.Near" ), Category( "外观" )]
        [Browsable( true ), Description( "键栏文本水平对齐方式" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public StringAlignment KeyAlignH
        {
            get { return _key_align_h; }
            set {
                _key_align_h = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( StringAlignment ), "StringAlignment.Center" ), Category( "外观" )]
        [Browsable( true ), Description( "键栏文本垂直对齐方式" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public StringAlignment KeyAlignV
        {
            get { return _key_align_v; }
            set {
                _key_align_v = value;
                _refresh( );
            }
        }

        /// <summary>
        /// 设置id处的键和值，id 按内存连续方式计算
        /// </summary>
        public void setItem( int id, string key, string value )
        {
            // Ids count cells row by row: the row is id / _col_num and the column is id %
            // _col_num. With 3 columns, id 7 lands on row 2, column 1. An id the validity check
            // rejects, or a missing table, leaves everything unchanged.
            if( _table == null || !is_id_valid_tool( id ) )
                return;
            var kvp = _table[id / _col_num][id % _col_num];
            kvp.Key = key;
            kvp.Value = value;
            // With _draw_enable off, the change is stored but not painted until a later repaint.
            if( _draw_enable )
                Refresh( );
        }

        /// <summary>
        /// 按内存连续的方式放置键值对，到最后一个格子结束
        /// </summary>
        public void setItemRange( ICollection<KeyValuePairProperty> items )
        {
            if( items == null || _table == null )
                return;
            // Items fill the cells from id 0 in the same row-by-row order. Once an id fails the
            // check, the remaining items are dropped. Cells beyond the last item keep their old
            // key and value.
            int id = 0;
            foreach( var item in items )
            {
                if( !is_id_valid_tool( id ) )
                    break;
                var kvp = _table[id / _col_num][id % _col_num];
                kvp.Key = item.Key;
                kvp.Value = item.Value;
                id++;
            }
            // Repaints once after all the cells are set, not once per item.
            if( _draw_enable )
                Refresh( );
        }

        public override int getFittedTableHeight( )
        {
            Graphics g = this.CreateGraphics( );
            RectangleF rf = this.measure_head_size( g );
            int h_row = calc_fitted_row_height( g );
            g.Dispose( );
            // Head height plus every row at the fitted height, rounded up, plus one pixel; e.g. a
            // 20.4 head and three rows of 18 give ceil(74.4) + 1 = 76.
            return Convert.ToInt32( Math.Ceiling( rf.Height + h_row * _row_num ) ) + 1;
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            Graphics g = e.Graphics;
            RectangleF rf_head = draw_head( g );
            // The body starts under the head band and is one pixel narrower and shorter than the
            // control, so lines on its right and bottom edges stay visible.
            RectangleF rf_body = new RectangleF( 0, rf_head.Bottom, Width - 1, Height - rf_head.Height - 1 );
            // vt holds one rectangle per cell, indexed ri * _col_num + ci.
            List<Rectangle> vt = calculate_all_item_rect( rf_body );
            for( int ri = 0; ri < _row_num; ri++ )
                for( int ci = 0; ci < _col_num; ci++ )
                    draw_item( g, vt[ri * _col_num + ci], ri, ci, _item_color_table[ri][ci].clrback, _item_color_table[ri][ci].clrfore );
            // Grid lines and the frame come after the cells so they are drawn over the cell fills.
            draw_grid_lines( g, vt );
            draw_frame( g, rf_body );
        }

        protected override void draw_item( Graphics g, Rectangle rect, int row, int col, Color clrValueBack, Color clrValueFore )
        {
            if( _table == null || row >= _row_num || col >= _col_num )
                return;
            var kvp = _table[row][col];
            // The key half is rect.Width / 2 and the value half takes the rest, so an odd width of
            // 101 gives a key of 50 and a value of 51.
            Rectangle rect_key = new Rectangle( rect.Left, rect.Top, rect.Width / 2, rect.Height );
            Rectangle rect_value = new Rectangle( rect_key.Right, rect.Top, rect.Width - rect_key.Width, rect.Height );
            // The base draws the value half with the cell's colours; the key half is drawn here.
            base.draw_item( g, rect_value, row, col, clrValueBack, clrValueFore );
            // Shrunk by one pixel on each side so the key fill does not cover the grid lines
            // around the cell.
            rect_key.Inflate( -1, -1 );
            using( var back_brush = new SolidBrush( _clr_hightlight_back ) )
            using( var fmt = new StringFormat( StringFormatFlags.NoWrap ) { Alignment = _key_align_h, LineAlignment = _key_align_v } )
            using( var fore_brush = new SolidBrush( ForeColor ) )
            using( var frame_pen = new Pen( _clr_frame ) )
            {
                g.FillRectangle( back_brush, rect_key );
                g.DrawString( kvp.Key ?? string.Empty, _cell_font, fore_brush, rect_key, fmt );
                g.DrawLine( frame_pen, rect_value.Left, rect.Top, rect_value.Left, rect.Bottom );
            }
        }
    }
}
