/*
 * Supplies grid header cells: a non-sorting column header with centred text in a given font, and a
 * text element that draws its string rotated about the centre of its area.
 */
namespace modules.parameter_calibration.view {
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using DevAge.Drawing;
  using DevAge.Drawing.VisualElements;

  using SourceGrid.Cells;
  using SourceGrid.Cells.Views;
  using SourceGrid.Cells.Virtual;
  using SourceGrid.Cells.Models;

  using ContentAlignment = DevAge.Drawing.ContentAlignment;

  class MyHeader : SourceGrid.Cells.ColumnHeader {

    public MyHeader(object value, Font font)
      : base(value) {
      // Each header gets its own view, so setting its font does not change other headers.
      SourceGrid.Cells.Views.ColumnHeader view = new SourceGrid.Cells.Views.ColumnHeader();
      view.Font = font;
      view.TextAlignment = ContentAlignment.MiddleCenter;

      this.View = view;

      // Clicking this header will not reorder the grid rows.
      this.AutomaticSortEnabled = false;
    }

  } //class

  class RotatedText : TextGDI {

    /// <summary>
    /// Degrees, as passed to RotateTransform; positive values turn clockwise in the default GDI+
    /// coordinate space.
    /// </summary>
    public float Angle;

    public RotatedText(float angle) {
      Angle = angle;
    }

    protected override void OnDraw(GraphicsCache graphics, RectangleF area) {
      GraphicsState state = graphics.Graphics.Save();
      try {
        float xCentering = area.Width / 2;
        float yCentering = area.Height / 2;

        graphics.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        // Moving the origin to the area's centre and drawing at (0, 0) with centred alignment
        // makes the text turn about that centre.
        graphics.Graphics.TranslateTransform(area.X + xCentering, area.Y + yCentering);
        graphics.Graphics.RotateTransform(Angle);
        this.StringFormat.Alignment = StringAlignment.Center;
        this.StringFormat.LineAlignment = StringAlignment.Center;
        graphics.Graphics.DrawString(this.Value, this.Font, graphics.BrushsCache.GetBrush(this.ForeColor), 0, 0, this.StringFormat);
      } finally {
        // Restoring the saved state undoes the translation, rotation and text hint, so later
        // drawing on the same Graphics is unaffected.
        graphics.Graphics.Restore(state);
      }
    }
  }
}
