/*
 * Column header cell for the force-control grid with its own view, the given font and centered
 * text; automatic sorting is off, so clicking the header does not reorder rows.
 */
using System.Linq;
using System.Drawing;

namespace ForceControl
{
    //Cutomize a class derive from ColumnHeader
    class MyHeader : SourceGrid.Cells.ColumnHeader
    {

        public MyHeader(object value, Font font)
            : base(value)
        {
            SourceGrid.Cells.Views.ColumnHeader h = new SourceGrid.Cells.Views.ColumnHeader();
            View = h;
            h.Font = font;
            h.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

            //This code remove the client area of sorting.
            AutomaticSortEnabled = false;

        }
    }
}
