/*
 * A ProgressBar that paints itself and draws its Text centred on the bar; with an empty Text it
 * shows the percentage.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLibs
{
    [ToolboxItem( true )]
    public class TextProgressBar : ProgressBar
    {
        public TextProgressBar( )
        {
            // UserPaint hands all drawing to OnPaint; AllPaintingInWmPaint with the double buffer
            // skips the separate background erase, so the bar does not flicker.
            SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
        }

        public TextProgressBar( IContainer container ) : this( )
        {
            // The container then disposes the bar together with its other components.
            container.Add( this );
        }

        [Browsable( true ), EditorBrowsable( EditorBrowsableState.Always )]
        public override string Text
        {
            get { return base.Text; }
            set {
                base.Text = value;
                // Repaints so the new Text, or the percentage once Text is emptied, shows at once.
                Invalidate( );
            }
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            Graphics g = e.Graphics;
            Rectangle rect = ClientRectangle;
            using( var back_brush = new SolidBrush( BackColor ) )
                g.FillRectangle( back_brush, rect );
            int range = Maximum - Minimum;
            // Fraction of the range reached, e.g. Minimum 0, Maximum 200, Value 50 gives 0.25; an
            // empty range gives 0 instead of dividing by zero.
            float ratio = range > 0 ? (float)( Value - Minimum ) / range : 0f;
            using( var fore_brush = new SolidBrush( ForeColor ) )
                g.FillRectangle( fore_brush, rect.Left, rect.Top, rect.Width * ratio, rect.Height );
            // Width and height less one keep the right and bottom edges of the frame inside the
            // client area.
            g.DrawRectangle( SystemPens.ControlDark, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1 );
            // The percentage is truncated, so a ratio of 0.256 shows 25%.
            string text = string.IsNullOrEmpty( Text ) ? string.Format( "{0}%", (int)( ratio * 100 ) ) : Text;
            using( var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center } )
                g.DrawString( text, Font, SystemBrushes.ControlText, rect, fmt );
        }
    }
}
