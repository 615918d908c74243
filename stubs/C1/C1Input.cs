/*
 * Stand-in for the ComponentOne C1Input button: a WinForms Button with the style properties the
 * designers set.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.C1Input
{
    public enum VisualStyle { Office2010Blue, Office2016White }

    public class C1Button : Button, ISupportInitialize
    {
        public VisualStyle VisualStyle { get; set; }
        public VisualStyle VisualStyleBaseStyle { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
