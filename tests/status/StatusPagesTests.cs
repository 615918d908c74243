/*
 * These tests read the live pages of the running program through ProgramHost and compare them with
 * the values in the device library's data file. All tests in the "program" collection share one
 * fixture, so a single program and device link serve every test. A test that changes device data
 * writes the original back in a finally block. The pages refresh from timers, so each check polls
 * until the expected text appears or poll times out. It then asserts on the last value read, which
 * makes a mismatch readable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;
using static tests.status.ProgramFixture;

namespace tests.status
{
    // The live status pages of the running program, read back from what their tables show; the
    // values are those of the device stand-in's data file (stubs/udslib/udslib_data.txt).
    [Collection("program")]
    public class StatusPagesTests
    {
        /// <summary>
        /// These are the root tab indices of c1TabCtrl passed to select; the second argument of
        /// select chooses a sub-tab of the real-time group.
        /// </summary>
        private const int OverviewTab = 0, RealTimeTab = 1;
        private readonly ProgramHost _host;

        public StatusPagesTests(ProgramFixture program)
        {
            _host = program.Host;
        }

        /// <summary>
        /// Returns null when the row is past the grid's rows or the cell object is null.
        /// </summary>
        private string rt(int row, int col)
        {
            return _host.grid_text("gridRTInfo", row, col);
        }

        // waits until the key/value tables with this caption show every expected pair
        private void expect_pairs(string title, params string[] keyValues)
        {
            // The arguments alternate key and value, so ("A", "1", "B", "2") gives A=1 and B=2; an
            // odd last argument is dropped.
            var expected = Enumerable.Range(0, keyValues.Length / 2).Select(i => new KeyValuePair<string, string>(keyValues[2 * i], keyValues[2 * i + 1])).ToList();
            var shown = poll(() => _host.pairs(title), p => expected.All(e => p.ContainsKey(e.Key) && p[e.Key] == e.Value));
            // After a timeout each pair is checked on its own, with a missing key as null, so the
            // first failing key is the one reported.
            foreach (var e in expected)
                Assert.Equal(e.Value, shown.ContainsKey(e.Key) ? shown[e.Key] : null);
        }

        // waits until a row of the n-th table with this caption (null: any) shows the texts, row head first
        private void expect_row(string title, int n, int row, params string[] texts)
        {
            // The row index counts table rows, and texts must match the whole row, head included.
            var shown = poll(() => _host.rows(title, n), r => r.Count > row && r[row].SequenceEqual(texts));
            Assert.Equal(texts, shown.Count > row ? shown[row] : null);
        }

        [Fact]
        public void realtime_panel_shows_the_controller_state_and_the_clock_button_sets_pc_time()
        {
            var expected = new[] { "4d 4h 0m 0s", L("nomal"), "KL15", "65.0%", "79.0 V", "-12.5 A", "3.301 V", "3.284 V", "31 ℃", "24 ℃" };
            Assert.Equal(expected, poll(() => Enumerable.Range(1, 10).Select(r => rt(r, 1)).ToArray(), v => v.SequenceEqual(expected)));
            // Row 0, column 0 holds the controller clock as the data file gives it.
            Assert.Equal("2024-05-01 08:00:00", rt(0, 0));

            _host.press_clock_button();

            // Waits until the shown time leaves the data file's value after the button has set the
            // PC time.
            var shown = poll(() => rt(0, 0), v => v != "2024-05-01 08:00:00");
            var time = DateTime.ParseExact(shown, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Allows the shown time to be up to 5 s ahead and up to a minute behind, which covers
            // the polling delay.
            Assert.InRange((DateTime.Now - time).TotalSeconds, -5, 60);
        }

        [Fact]
        public void alarm_list_shows_names_and_levels_and_drops_a_cleared_alarm()
        {
            // Joins name and level with '/'; an empty or missing row gives just "/", since both
            // texts are then null or empty.
            string alarm(int row) => _host.grid_text("gridAlarm", row, 0) + "/" + _host.grid_text("gridAlarm", row, 1);
            Assert.Equal("Cell voltage difference too large/Warning", poll(() => alarm(1), v => v.Length > 1));
            Assert.Equal("Insulation resistance low/Serious", alarm(2));
            Assert.EndsWith("2", _host.label_text("lblAlarmNum"));

            // one alarm left: code 12, level 1
            _host.transmit(new byte[] { 0x2E, 0x28, 0x50, 0x00, 0x01, 0x0C, 0x01 });
            try
            {
                // The write drops the first alarm, so the remaining one moves up to row 1.
                Assert.Equal("Insulation resistance low/Serious", poll(() => alarm(1), v => v.StartsWith("Insulation")));
                Assert.Equal("/", alarm(2));
                Assert.EndsWith("1", _host.label_text("lblAlarmNum"));
            }
            finally
            {
                // Writes the two-alarm list back, so later tests on the shared program see the
                // original alarms.
                _host.transmit(new byte[] { 0x2E, 0x28, 0x50, 0x00, 0x02, 0x03, 0x02, 0x0C, 0x01 });
            }
        }

        [Fact]
        public void system_overview_shows_charger_state_configuration_peaks_and_dtu()
        {
            _host.select(OverviewTab);
            expect_pairs(L("SYSTEM_CONFIG"), L("BATTERY_TYPE"), L("LEAD_ACID_BATTERY"), L("RATED_CAPACITY"), "100.0 Ah", L("BATTERYS_NUM"), "24");
            expect_pairs("Table", L("CHARGER_CONNECTION_STATE"), L("CONNECT"), L("INSULATION_RESISTANCE_OF_POSITIVE_POLE"), "5000 kohm");
            // Not polled, because the expect_pairs calls above already waited for the page;
            // card_text uses First, so it throws if no visible card has this caption.
            Assert.Equal("79.0 V", _host.card_text(L("TOTAL_VOLTAGE")));
            Assert.Equal("-12.5 A", _host.card_text(L("TOTAL_CURRENT")));
            // the peak cells are numbered across the slaves: slave 2 cell 4 is cell 16
            expect_pairs(L("EXTREMUM_INFO"), L("MAX_UNIT_VOLTAGE"), "3.301 V", L("BATTERY_NUMBER"), "16");
            expect_pairs(L("DTU_STATE_DATA"), L("IMEI"), "860000000000001", L("GSM_NETWORK"), "Registered", L("GPRS_NETWORKE"), "Unregistered");
        }

        [Fact]
        public void cell_tables_show_each_slave_port_with_balancing_marks()
        {
            _host.select(RealTimeTab, 0);
            expect_row(null, 0, 0, "Port1(B01 ~ B12)", "3.285 V", "3.290 V", "3.288 V", "3.292 V", "3.287 V", "3.291 V", "3.289 V", "3.294 V", "3.286 V", "3.290 V", "3.293 V", "3.288 V");
            // Read without polling, since the wait above has filled the page; index 4 is the
            // fourth value after the row head.
            Assert.Equal("3.301 V", _host.rows(null, 1)[0][4]);
            expect_row(null, 3, 0, "Port1(T01 ~ T07)", "26 ℃", "28 ℃", "25 ℃", "26 ℃", "31 ℃", "29 ℃", "27 ℃");

            // slave 1 balances cell 8 only
            int plain = _host.back_color(null, 0, 0, 0);
            // The colour columns have no row head, so cell 8 is column 7; column 0 gives the plain
            // colour to compare against.
            Assert.NotEqual(plain, poll(() => _host.back_color(null, 0, 0, 7), c => c != plain));
            Assert.Equal(plain, _host.back_color(null, 0, 0, 6));
        }

        [Fact]
        public void charging_status_shows_lock_socket_charger_and_diagnosis()
        {
            _host.select(RealTimeTab, 1);
            expect_pairs(L("ELECTRONIC_LOCK_STATE"), L("ELECTRONIC_LOCK_DRIVE_STATE"), L("UNLOCK"), L("ELECTRONIC_LOCK_REAL_STATE"), L("UNLOCK"));
            expect_row(L("CHARGE_SOCKET_TEMPERATURE"), 0, 0, "DC+", "25 ℃", "0.000 V");
            expect_pairs(L("CHARGER_STATE"), L("CC_RESISTANCE_VALUE"), "1000 ohm", L("CP_PWM_DUTY_CYCLE"), "53.0 %");
            expect_pairs(L("CHARGE_AND_DISCHARGE_DIAGNOSIS"), L("CHARGE_SELF_CHECK_ERROR"), L("NO_ERROR"), L("CHARGE_INTERNATIONAL_COMMUNICATION_ERROR"), "Normal");
        }

        [Fact]
        public void bms_diagnosis_shows_insulation_wakeup_voltages_and_io()
        {
            _host.select(RealTimeTab, 2);
            expect_pairs(L("INSULATION_RESISTANCE_STATE"), L("SYSTEM_INSULATION_RESISTANCE"), "4800 kohm");
            expect_pairs(L("AWAKEN_STATE"), "KL15", L("AWAKEN"), "OBC", L("UNAWAKEN"));
            expect_pairs(L("BCU_ONBOARD_VOLTAGE"), "-5V", "-5.000 V");
            expect_pairs(L("HIGH_VOLTAGE_DETECTION_VOLTAGE"), "HV1 Battery", "79.0 V");
            expect_row(L("HALL_STATE"), 0, 0, "Hall1", "-12.6 A", "2.500 V", "0.5 A", "0.0 A");
            // Row 1 is the second slave board, headed "2# BMU".
            expect_row(L("BMU_BOARD_VOLTAGE_TEMPERATURE"), 0, 1, "2# BMU", "12.000 V", "3.300 V", "26 ℃");
            // inputs: the controller's rows first, then each slave's
            expect_row(L("INPUT_SIGNAL_DETECTION"), 0, 0, "1 #", "3.300 V", L("HIGH"), L("BREAK_OFF"));
            // Row 7 is headed "2 #" again, so the numbering starts over for the next board's
            // inputs.
            expect_row(L("INPUT_SIGNAL_DETECTION"), 0, 7, "2 #", "0.000 V", L("HIGH"), "-");
        }

        [Fact]
        public void basic_information_of_the_controller_and_each_slave()
        {
            _host.select(RealTimeTab, 2);
            expect_pairs(L("BCU_BASIC_INFORMATION"), L("BUC_TYPE"), "BCU-2S", L("FWID"), "BCU-FW-0001", L("SOFTWARE_VERSION_NUMBER"), "1.0.2", L("HARDWARE_VERSION_NUMBER"), "HW-A1");
            // the slaves answer through the rx callback, keyed by their channel ids
            expect_row(L("BMU_BASIC_INFORMATION"), 0, 0, "1# BMU", "BMU-12S7T", "1.0.1", "424D55000001");
            // Row 1 differs from row 0 only in the serial, so each slave's answer lands in its own
            // row.
            expect_row(L("BMU_BASIC_INFORMATION"), 0, 1, "2# BMU", "BMU-12S7T", "1.0.1", "424D55000002");
        }
    }
}
