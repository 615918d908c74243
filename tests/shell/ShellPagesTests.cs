/*
 * Tests the main window's shell through the shared ProgramHost. One test walks each root tab and
 * sub-tab and checks that only that page is visible and that only its command list is polled
 * besides the global one. It then checks that a root tab lock keeps the overview. The other test
 * reads the overview's relay cards, changes their state with a device request, and sends another
 * request in a finally.
 */
using System.Linq;
using tests.status;
using Xunit;
using static tests.status.ProgramFixture;

namespace tests.shell
{
    // The shell's jobs on the running window: the tab routing with the pages' polling, and the
    // overview's relay cards.
    [Collection("program")]
    public class ShellPagesTests
    {
        private readonly ProgramHost _host;

        public ShellPagesTests(ProgramFixture program)
        {
            _host = program.Host;
        }

        [Fact]
        public void each_tab_shows_its_page_and_only_the_page_shown_polls()
        {
            // root tab, sub-tab, page, its command list (the global one always runs)
            var routes = new[]
            {
                new object[] { 1, 0, "IS_IndBatteryInfo", "indSlaveViewManager" },
                new object[] { 1, 1, "IS_ChargingStatus", "chargingUiManager" },
                new object[] { 1, 2, "IS_BMS", "bmsDiagsisUiManager" },
                new object[] { 2, -1, "Parameter_Form_Base", null },
                new object[] { 3, -1, "frmForceControl", null },
                new object[] { 4, -1, "firmwareUpgradeForm", null },
                new object[] { 0, -1, "IS_BatterySystemInfo", "systemOverviewUiManager" },
            };
            foreach (var r in routes)
            {
                // Where the sub-tab is −1, only the root tab is selected.
                _host.select((int)r[0], (int)r[1]);
                Assert.Equal(new[] { (string)r[2] }, _host.shown_pages());
                // Pages with a null list poll nothing of their own. Both sides are sorted because
                // polled() returns the names sorted.
                Assert.Equal(new[] { "globalTaskManager", (string)r[3] }.Where(n => n != null).OrderBy(n => n), _host.polled());
            }

            // a page that locks the root tabs keeps them
            _host.lock_root_tabs(true);
            try
            {
                // While the lock is on, the attempt to select tab 2 must leave the overview, the
                // last route above, selected and shown.
                _host.select(2);
                Assert.Equal(0, _host.selected_root());
                Assert.Equal(new[] { "IS_BatterySystemInfo" }, _host.shown_pages());
            }
            finally
            {
                // Unlocked in the finally so that a failed assert does not leave later tests
                // unable to change tabs.
                _host.lock_root_tabs(false);
            }
        }

        [Fact]
        public void overview_shows_a_card_per_relay_with_its_state()
        {
            _host.select(0);
            // Polled because the card states are only shown once the overview has read them from
            // the device.
            Assert.Equal(L("ACTUATION"), poll(() => _host.card_text("Main positive relay"), v => v == L("ACTUATION")));
            Assert.Equal(L("ACTUATION"), _host.card_text("Main negative relay"));
            Assert.Equal(L("BREAK_OFF"), _host.card_text("Precharge relay"));
            Assert.Equal(L("BREAK_OFF"), _host.card_text("Charge relay"));

            // main positive opens, precharge closes
            _host.transmit(new byte[] { 0x2E, 0x09, 0x20, 0x00, 0x01, 0x01, 0x00 });
            try
            {
                Assert.Equal(L("ACTUATION"), poll(() => _host.card_text("Precharge relay"), v => v == L("ACTUATION")));
                Assert.Equal(L("BREAK_OFF"), _host.card_text("Main positive relay"));
            }
            finally
            {
                // The second request is sent even when an assert fails.
                _host.transmit(new byte[] { 0x2E, 0x09, 0x20, 0x01, 0x01, 0x00, 0x00 });
            }
        }
    }
}
