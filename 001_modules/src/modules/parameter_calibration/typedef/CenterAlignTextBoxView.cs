/*
 * A SourceGrid cell view that centers its text both horizontally and vertically.
 */
using DevAge.Drawing;
using SourceGrid.Cells.Views;

namespace modules.parameter_calibration.typedef
{
    class CenterAlignTextBoxView : Cell
    {
        internal CenterAlignTextBoxView()
            : base()
        {
            TextAlignment = ContentAlignment.MiddleCenter;//调用基类的属性
        }
    }
}
