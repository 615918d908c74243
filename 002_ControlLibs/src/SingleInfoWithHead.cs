/*
 * An InfoHeader that shows one value text: the caption band on top, and under it InfoText centred
 * in InfoFont, framed in FrameColor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLibs
{
    [ToolboxItem( true )]
    public class SingleInfoWithHead : InfoHeader
    {
        /// <summary>
        /// Margin in pixels around the info text, added on both sides by both fitting methods.
        /// </summary>
        private const int _padding = 6;

        private string _info_text = string.Empty;

        private Font _info_font = new Font( "宋体", 12, FontStyle.Bold );

        [Category( "外观" ), Browsable( true ), Description( "显示的信息文本" )]
        public string InfoText
        {
            get { return _info_text; }
            set {
                // Null becomes an empty string, so the length check and the measuring in the
                // fitting methods never see null.
                _info_text = value ?? string.Empty;
                _refresh( );
            }
        }

        [Category( "外观" ), Browsable( true ), Description( "信息文本字体" )]
        public Font InfoFont
        {
            get { return _info_font; }
            set {
                _info_font = value;
                _refresh( );
            }
        }

        public int getFittedTableHeight( )
        {
            using( Graphics g = this.CreateGraphics( ) )
            {
                RectangleF rf = measure_head_size( g );
                // Empty text is measured as a single space, so the fitted height still leaves room
                // for one line of the font.
                SizeF sz = g.MeasureString( _info_text.Length > 0 ? _info_text : " ", _info_font );
                // Head height plus text height plus padding above and below, rounded up; e.g. 22 +
                // 16.3 + 12 gives ceil(50.3) = 51.
                return Convert.ToInt32( Math.Ceiling( rf.Height + sz.Height + _padding * 2 ) );
            }
        }

        public int getFittedTableWidth( )
        {
            using( Graphics g = this.CreateGraphics( ) )
            {
                SizeF szHead = g.MeasureString( Text, HeaderFont );
                SizeF szInfo = g.MeasureString( _info_text, _info_font );
                // Wide enough for the longer of the caption, measured in HeaderFont, and the info
                // text, plus padding on each side.
                return Convert.ToInt32( Math.Ceiling( Math.Max( szHead.Width, szInfo.Width ) + _padding * 2 ) );
            }
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            userctrl_paint( e );
            Graphics g = e.Graphics;
            RectangleF rf_head = draw_head( g );
            RectangleF rf_body = new RectangleF( 0, rf_head.Bottom, Width - 1, Height - rf_head.Height - 1 );
            // NoWrap keeps the text on one line centred in the body; text longer than the body is
            // not wrapped.
            using( var fmt = new StringFormat( StringFormatFlags.NoWrap ) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center } )
            using( var fore_brush = new SolidBrush( ForeColor ) )
                g.DrawString( _info_text, _info_font, fore_brush, rf_body, fmt );
            // Drawn after the text, so the frame lies over it.
            if( HeaderFrameEnable )
                using( var frame_pen = new Pen( _clr_frame ) )
                    g.DrawRectangle( frame_pen, rf_body.Left, rf_body.Top, rf_body.Width, rf_body.Height );
        }
    }
}
