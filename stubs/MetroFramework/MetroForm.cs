/*
 * Stand-in for the MetroFramework form: a WinForms Form that paints BackImage at the top left corner
 * of BackImagePadding, scaled down so that its larger side is at most BackMaxSize. Resizable false
 * gives a fixed border.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    // The namespace is only imported by the program; this keeps it in the assembly.
    internal static class metro_namespace
    {
    }
}

namespace MetroFramework.Controls
{
    // The namespace is only imported by the program; this keeps it in the assembly.
    internal static class controls_namespace
    {
    }
}

namespace MetroFramework.Forms
{
    public enum MetroFormShadowType { None }

    public enum MetroFormTextAlign { Left, Center, Right }

    public class MetroForm : Form
    {
        Image _back_image;
        Padding _back_image_padding;
        int _back_max_size;
        bool _resizable = true;

        public MetroForm()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Image BackImage
        {
            get { return _back_image; }
            set { _back_image = value; Invalidate(); }
        }

        public Padding BackImagePadding
        {
            get { return _back_image_padding; }
            set { _back_image_padding = value; Invalidate(); }
        }

        public int BackMaxSize
        {
            get { return _back_max_size; }
            set { _back_max_size = value; Invalidate(); }
        }

        public bool Resizable
        {
            get { return _resizable; }
            set
            {
                _resizable = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }

        public MetroFormShadowType ShadowType { get; set; }
        public MetroFormTextAlign TextAlign { get; set; }
        public Font TitleFont { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_back_image == null)
            {
                return;
            }
            int w = _back_image.Width, h = _back_image.Height;
            int larger = Math.Max(w, h);
            if (_back_max_size > 0 && larger > _back_max_size)
            {
                w = w * _back_max_size / larger;
                h = h * _back_max_size / larger;
            }
            e.Graphics.DrawImage(_back_image, new Rectangle(_back_image_padding.Left, _back_image_padding.Top, w, h));
        }
    }
}
