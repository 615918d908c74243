using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using uds_comm;

namespace tests.status
{
    // The shell's calls on the running program: the pages on screen, the command lists the
    // command-list task polls, the root tab lock.
    public partial class ProgramHost
    {
        // the types of the embedded pages on screen
        public string[] shown_pages()
        {
            return ui(() => _form.Controls.ToList(true).OfType<embed_form.EmbededForm>().Where(f => f.Visible).Select(f => f.GetType().Name).ToArray());
        }

        // the names of the command lists registered with udsCmdListManager, sorted
        public string[] polled()
        {
            return ui(() =>
            {
                var lists = (Dictionary<Guid, udsCmdList>)typeof(udsCmdListManager).GetField("_cmd_lists", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(udsCmdListManager.getInstance());
                return lists.Values.Select(l => l.name).OrderBy(n => n).ToArray();
            });
        }

        public int selected_root()
        {
            return ui(() => field<C1.Win.C1Command.C1DockingTab>("c1TabCtrl").SelectedIndex);
        }

        // what a page does while it must not be left (calibration, firmware, history data)
        public void lock_root_tabs(bool locked)
        {
            ui(() => _form.enableRootTabChange = !locked);
        }
    }
}
