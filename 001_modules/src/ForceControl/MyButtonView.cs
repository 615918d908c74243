/*
 * Cell view for the force-control grid that places text at the middle left; the second constructor
 * also sets a background color.
 */
using System.Drawing;

namespace ForceControl
{
    class MyButtonView : SourceGrid.Cells.Views.Cell
    {
        public MyButtonView()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        }

        public MyButtonView(Color backColor)
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
            BackColor = backColor;
        }
    }
}
