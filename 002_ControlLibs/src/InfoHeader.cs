/*
 * Draws a caption band across the full width of the top of the control, then leaves the rest of
 * the surface to the base control's painting. Every appearance property setter stores its value
 * and calls _refresh, which invalidates the control, so the next OnPaint redraws the band through
 * draw_head. draw_head asks measure_head_size for the band rectangle, then fills the background,
 * draws the caption text and adds the frame, in that order. The band's height is either a fixed
 * value from HeaderHight or, while that stays negative, a height measured from the current Text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ControlLibs
{
    [ToolboxItem( true )]
    public class InfoHeader: UserControl
    {
        private IContainer components;

        /// <summary>
        /// Fills the band only while _header_backgnd_enable is true, so changing this colour alone
        /// has no visible effect otherwise.
        /// </summary>
        protected Color _clr_hightlight_back = SystemColors.Control;

        protected Color _clr_frame = Color.FromArgb( 121, 121, 121 );

        private StringAlignment _head_align_h;

        private Font _header_font = new Font( "宋体", 9, FontStyle.Bold );

        private bool _header_backgnd_enable;

        private bool _header_frame_enable;

        /// <summary>
        /// Any negative value means the height is measured from the text. Zero or more is used as a
        /// fixed pixel height.
        /// </summary>
        private int _header_hight_set = -1;

        public InfoHeader( )
        {
            InitializeComponent( );
        }

        [DefaultValue( typeof( Color ), "SystemColors.Control" ), Category( "外观" )]
        [Browsable( true ), Description( "标题单元格背景色" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public virtual Color HighLightBackColor
        {
            get { return _clr_hightlight_back; }
            set {
                _clr_hightlight_back = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( Color ), "0x797979" ), Category( "外观" )]
        [Browsable( true ), Description( "边框颜色" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public virtual Color FrameColor
        {
            get { return _clr_frame; }
            set {
                _clr_frame = value;
                _refresh( );
            }
        }

        [Category( "外观" )]
        [Browsable( true ), Description( "设置表格标题文本" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public override string Text
        {
            get { return base.Text; }
            set {
                base.Text = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( StringAlignment ), "StringAlignment.Near" )]
        [Category( "外观" )]
        [Browsable( true ), Description( "设置表格标题文本水平对齐方式" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public StringAlignment HeadAlignH
        {
            get { return _head_align_h; }
            set {
                _head_align_h = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( Font ), "宋体, 9pt, FontStyle.Bold" )]
        [Category( "外观" )]
        [Browsable( true ), Description( "设置表格标题字体" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public Font HeaderFont
        {
            get { return _header_font; }
            set {
                // A null font is ignored, so _header_font always has a font for DrawString to use.
                if( value != null )
                {
                    _header_font = value;
                    _refresh( );
                }
            }
        }

        [DefaultValue( typeof( bool ), "false" )]
        [Category( "外观" ), Browsable( true ), Description( "设置是否使用表格标题高亮背景" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public bool HeaderBackGroundEnable
        {
            get {
                return _header_backgnd_enable;
            }
            set {
                _header_backgnd_enable = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( bool ), "false" )]
        [Category( "外观" ), Browsable( true ), Description( "设置是否绘制表格标题边框" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public bool HeaderFrameEnable
        {
            get {
                return _header_frame_enable;
            }
            set {
                _header_frame_enable = value;
                _refresh( );
            }
        }

        [DefaultValue( typeof( int ), "-1" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
        public int HeaderHight
        {
            get {
                // Zero and negative values both report the measured height here. A temporary
                // Graphics from CreateGraphics is needed because no paint event is running, and it
                // is disposed straight after measuring.
                if( _header_hight_set <= 0 )
                {
                    Graphics g = this.CreateGraphics( );
                    int ret = Convert.ToInt32( Math.Ceiling( measure_head_size( g ).Height ) );
                    g.Dispose( );
                    return ret;
                }
                return _header_hight_set;
            }
            set {
                _header_hight_set = value;
                _refresh( );
            }
        }

        #region protected methods

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
            Graphics g = e.Graphics;

            draw_head( g );
        }

        protected virtual RectangleF draw_head( Graphics g )
        {
            // The text is laid out in this same rectangle, so the caption is centred within the
            // band's height rather than within the whole control.
            RectangleF r = measure_head_size( g );

            // The background is filled before the text is drawn, so the text stays on top of the
            // highlight.
            if( _header_backgnd_enable )
            {
                using( SolidBrush back_brush = new SolidBrush( _clr_hightlight_back ) )
                    g.FillRectangle( back_brush, r );
            }

            // NoWrap keeps a long caption on one line inside the band instead of letting it wrap
            // below the band.
            StringFormat sf = new StringFormat( StringFormatFlags.NoWrap );
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = _head_align_h;
            using( SolidBrush text_brush = new SolidBrush( this.ForeColor ) )
                g.DrawString( Text, _header_font, text_brush, r, sf );
            sf.Dispose( );

            if( _header_frame_enable )
            {
                Pen pen = new Pen( _clr_frame, 1 );
                // The frame is one pixel narrower than the band, so its right edge stays inside
                // the client area.
                g.DrawRectangle( pen, r.Left, r.Top, r.Width - 1, r.Height );
                pen.Dispose( );
            }

            // Returns the band rectangle so that subclasses can place their own drawing below it.
            return r;
        }

        protected virtual RectangleF measure_head_size( Graphics g )
        {
            // The measurement uses the control's Font, not HeaderFont, and the band is twice the
            // height of one text line. For example, a text height of 14.6 gives 29.2, which is
            // truncated to 29.
            if( _header_hight_set < 0 )
            {
                string text = Text;
                SizeF size = g.MeasureString( text, this.Font );
                RectangleF r = new RectangleF( 0, 0, Width, size.Height * 2 );
                r.Height = (float)((int)r.Height);
                return r;
            }

            // A fixed height of zero gives an empty band, so nothing is filled or drawn.
            return new RectangleF( 0, 0, Width, _header_hight_set );
        }

        #region replace methods, only for subclass call
        //use these instead of method override
        protected void userctrl_paint( PaintEventArgs e )
        {
            // Runs only the UserControl painting, so a subclass can paint its base surface without
            // drawing this header again.
            base.OnPaint( e );
        }
        #endregion

        #endregion protected methods

        #region private methods

        protected virtual void _refresh( )
        {
            // Invalidate only marks the control for repainting; the band is redrawn in the next
            // OnPaint.
            this.Invalidate( );
        }

        #endregion private methods

        protected override void Dispose( bool disposing )
        {
            // Only disposes the container when called from Dispose, not from the finalizer.
            if( disposing && components != null )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent( )
        {
            components = new Container( );
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
