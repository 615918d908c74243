/*
 * Base of the pages that the main window embeds in its tab pages: a borderless form with a refresh
 * timer that the pages attach to, a Load flag, and the hide/close/rebuild hooks the sub-form
 * groups call.
 */
using System;
using System.Windows.Forms;

namespace embed_form
{
    public class EmbededForm : Form
    {
        protected Timer timer1 = new Timer();

        protected bool isLoaded { get; private set; }

        protected bool closingFlag { get; private set; }

        public EmbededForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Shows the page; subIndex is the page's index in its group, for information only.
        /// </summary>
        public void Show(int subIndex)
        {
            Show();
        }

        public virtual void userHide()
        {
            Hide();
        }

        public virtual void userClose()
        {
            closingFlag = true;
            timer1.Stop();
            Close();
        }

        public virtual bool rebuildUi(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Starts the timer with the interval, or stops it (the interval is then left as it is).
        /// </summary>
        protected void enableTimer(bool enable, int intervalMs)
        {
            if (enable)
            {
                timer1.Interval = intervalMs;
                timer1.Start();
            }
            else
            {
                timer1.Stop();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            isLoaded = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer1.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
