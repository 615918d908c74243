/*
 * AnimatedProgressIndicator.waitForm: a small "please wait" dialog with a text line, a sub-text
 * line and a moving bar. asyncShowDialog returns at once: the dialog is shown modally on the
 * caller's UI thread, while an asynchronous call of asyncShowDialogDelegate (begun with
 * BeginInvoke, AsyncState = the dialog) waits on a pool thread until isDone() is true, timeOut
 * seconds pass (-1: no limit), tryClose is called or the user closes the dialog. It then closes the
 * dialog and cbFunc runs with that call's IAsyncResult. With useTimer the texts are refreshed from
 * their delegates while the dialog is open, and the dialog has a close box so the user can stop
 * the work it waits for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AnimatedProgressIndicator
{
    public class waitForm : Form
    {
        public delegate string waitingDelegate();
        public delegate DialogResult asyncShowDialogDelegate();

        private static readonly List<waitForm> _open_forms = new List<waitForm>();

        private readonly Form _owner;
        private readonly Func<bool> _is_done;
        private readonly waitingDelegate _text;
        private readonly waitingDelegate _sub_text;
        private readonly int _time_out;
        private readonly SynchronizationContext _ui_context;
        private volatile bool _close_requested;
        private bool _shown;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer tmrRefresh;
        private Label lblText;
        private Label lblSubText;
        private ProgressBar pbWait;

        private waitForm(Form owner, Func<bool> isDone, waitingDelegate text, waitingDelegate subText, int timeOut, bool useTimer)
        {
            InitializeComponent();
            _owner = owner;
            _is_done = isDone;
            _text = text;
            _sub_text = subText;
            _time_out = timeOut;
            _ui_context = SynchronizationContext.Current;
            ControlBox = useTimer;
            tmrRefresh.Enabled = useTimer;
        }

        /// <summary>
        /// Call on the UI thread; the dialog appears once that thread is back in its message loop.
        /// </summary>
        public static waitForm asyncShowDialog(Form owner, Func<bool> isDone, waitingDelegate text, waitingDelegate subText,
            int timeOut, bool useTimer, AsyncCallback cbFunc)
        {
            var frm = new waitForm(owner, isDone, text, subText, timeOut, useTimer);
            lock (_open_forms)
            {
                _open_forms.Add(frm);
            }
            if (frm._ui_context != null)
            {
                frm._ui_context.Post(state => frm.show_dialog(), null);
            }
            asyncShowDialogDelegate wait = frm.wait_for_end;
            wait.BeginInvoke(cbFunc, frm);
            return frm;
        }

        /// <summary>
        /// Closes every wait dialog still open; safe from any thread.
        /// </summary>
        public static void tryClose()
        {
            lock (_open_forms)
            {
                foreach (var frm in _open_forms)
                {
                    frm._close_requested = true;
                }
            }
        }

        public static void tryClose(Form f)
        {
            var frm = f as waitForm;
            if (frm != null)
            {
                frm._close_requested = true;
            }
        }

        private void refresh_texts()
        {
            lblText.Text = _text != null ? _text() : string.Empty;
            lblSubText.Text = _sub_text != null ? _sub_text() : string.Empty;
        }

        private void show_dialog()
        {
            _shown = true;
            if (_close_requested)
            {
                Dispose();
                return;
            }
            refresh_texts();
            try
            {
                Control owner = _owner != null && !_owner.IsDisposed ? (_owner.TopLevelControl ?? _owner) : null;
                if (owner != null && owner.Visible)
                    ShowDialog(owner);
                else
                    ShowDialog();
            }
            catch (InvalidOperationException ex)
            {
                Trace.WriteLine(ex);
            }
            Dispose();
        }

        private void close_dialog()
        {
            tmrRefresh.Enabled = false;
            if (_shown && !IsDisposed && Visible)
            {
                // Ends the modal loop even while a later wait dialog is open over this one: Mono
                // ignores Close on the form that dialog has disabled.
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Runs on a pool thread and ends the dialog.
        /// </summary>
        private DialogResult wait_for_end()
        {
            var result = DialogResult.OK;
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (_close_requested)
                {
                    result = DialogResult.Cancel;
                    break;
                }
                if (_is_done != null && _is_done())
                {
                    break;
                }
                if (_time_out >= 0 && sw.Elapsed.TotalSeconds >= _time_out)
                {
                    result = DialogResult.Abort;
                    break;
                }
                Thread.Sleep(100);
            }

            _close_requested = true;
            lock (_open_forms)
            {
                _open_forms.Remove(this);
            }
            if (_ui_context != null)
            {
                _ui_context.Post(state => close_dialog(), null);
            }
            return result;
        }

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            refresh_texts();
        }

        private void waitForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _close_requested = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.lblText = new System.Windows.Forms.Label();
            this.lblSubText = new System.Windows.Forms.Label();
            this.pbWait = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Interval = 200;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(12, 12);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(296, 20);
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbWait
            // 
            this.pbWait.Location = new System.Drawing.Point(12, 38);
            this.pbWait.Name = "pbWait";
            this.pbWait.Size = new System.Drawing.Size(296, 16);
            this.pbWait.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // lblSubText
            // 
            this.lblSubText.Location = new System.Drawing.Point(12, 60);
            this.lblSubText.Name = "lblSubText";
            this.lblSubText.Size = new System.Drawing.Size(296, 20);
            this.lblSubText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // waitForm
            // 
            this.ClientSize = new System.Drawing.Size(320, 90);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.pbWait);
            this.Controls.Add(this.lblSubText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "waitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.waitForm_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
