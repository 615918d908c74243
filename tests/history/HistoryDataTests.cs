/*
 * Tests the history data tab through the shared ProgramHost. Each test opens the tab and waits for
 * the first page of device records, then checks the grids, the Prev/Next paging or an export.
 * on_history_tab then goes back to the overview and waits for normal run mode, so the next test in
 * the collection starts outside data mode. export answers the export dialog through the host and
 * reads the resulting .xlsx into rows per sheet; times builds the expected date-time columns those
 * rows are compared with. The constructor starts the dialog watching and Dispose stops it, so
 * message boxes are closed with OK and their texts are collected for next_message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using tests.status;
using Xunit;
using static tests.status.ProgramFixture;

namespace tests.history
{
    // The history data tab of the running program on the device stand-in, whose flash holds the
    // records of stubs/udslib/udslib_memory.txt: one run from 07:00:00 to 07:34:50 on 2024-05-01,
    // voltages and temperatures every 10 s, peaks and state every minute.
    [Collection("program")]
    public class HistoryDataTests : IDisposable
    {
        /// <summary>
        /// Root tab indexes handed to _host.select: the overview tab and the history data tab.
        /// </summary>
        private const int OverviewTab = 0, HistoryTab = 5;
        /// <summary>
        /// Passed as both min and max when the export choice does not use the range; the asserts
        /// show those exports still hold records from the whole run.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 5, 1);
        private readonly ProgramHost _host;

        public HistoryDataTests(ProgramFixture program)
        {
            _host = program.Host;
            // From here on, every message box is closed with OK and its text is recorded, which
            // next_message and export depend on.
            _host.watch_dialogs();
        }

        public void Dispose()
        {
            _host.stop_watching_dialogs();
        }

        private string run_mode()
        {
            // Cell row 2, column 1 of gridRTInfo holds the run mode text that the tests compare
            // with L("data_mode") and L("nomal").
            return _host.grid_text("gridRTInfo", 2, 1);
        }

        // shows the tab, runs the body and leaves the tab, which leaves data mode
        private void on_history_tab(Action body)
        {
            _host.select(HistoryTab);
            try
            {
                body();
            }
            finally
            {
                _host.select(OverviewTab);
                // This runs in the finally even when the body fails, and blocks until the device
                // is back in normal mode, so a failing test does not leave the shared program in
                // data mode.
                poll(run_mode, m => m == L("nomal"));
            }
        }

        // waits until the first page is shown and the background read has ended
        private void wait_first_page()
        {
            // Waits up to 40 s for the label to read page 1 and the reading task to report
            // stopped. The assert then fixes the rest: Prev disabled, Next and Export enabled.
            var state = poll(() => _host.history_state(), s => s[0] == string.Format(L("PAGE"), 1) && s[4] == "True", 40000);
            Assert.Equal(new[] { string.Format(L("PAGE"), 1), "False", "True", "True", "True" }, state);
        }

        // the text of the message box shown after the ones seen so far
        private string next_message(int seen)
        {
            // Waits up to 60 s for more than seen texts and returns the one at index seen, that
            // is, the first box closed after the count was taken.
            return poll(() => _host.messages(), m => m.Length > seen, 60000).ElementAtOrDefault(seen);
        }

        // exports and returns the sheets of the .xlsx: name -> rows (header first) of cell texts, the
        // date-times of the first column as yyyy-MM-dd HH:mm:ss (they are text in the sheets of types
        // no page shown held, as the program hands csv_to_xls the column types of the grids)
        private Dictionary<string, List<string[]>> export(string what, DateTime min, DateTime max, params string[] expectedMessages)
        {
            // A fixed temp name per choice. It is deleted first so that a file left by an earlier
            // run cannot be read in place of this export.
            var file = Path.Combine(Path.GetTempPath(), "history_" + what + ".xlsx");
            File.Delete(file);
            // Counted before the export so that each expected message is matched in order against
            // boxes that this export opened.
            var seen = _host.messages().Length;
            _host.history_export(what, min, max, file);
            foreach (var text in expectedMessages)
                Assert.Equal(text, next_message(seen++));
            try
            {
                using (var doc = SpreadsheetDocument.Open(file, false))
                {
                    var wb = doc.WorkbookPart;
                    var shared = wb.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                    return wb.Workbook.Descendants<Sheet>().ToDictionary(s => s.Name.Value, s =>
                        ((WorksheetPart)wb.GetPartById(s.Id)).Worksheet.Descendants<Row>().Select((row, r) => row.Elements<Cell>().Select((c, i) =>
                            c.DataType?.Value == CellValues.SharedString ? shared[int.Parse(c.InnerText)]
                            : r > 0 && i == 0 && c.DataType == null ? DateTime.FromOADate(double.Parse(c.InnerText, CultureInfo.InvariantCulture)).AddMilliseconds(500).ToString("yyyy-MM-dd HH:mm:ss")
                            : c.InnerText).ToArray()).ToList());
                }
            }
            finally
            {
                // Deleted even when reading fails, after the document has been disposed.
                File.Delete(file);
            }
        }

        // the date-times from first, count records step seconds apart
        private static string[] times(string first, int count, int step)
        {
            // Example: times("07:29:40", 32, 10) gives 07:29:40, 07:29:50, … up to 07:34:50, since
            // the last one is 31 × 10 = 310 s after the first.
            var t = DateTime.Parse("2024-05-01 " + first, CultureInfo.InvariantCulture);
            return Enumerable.Range(0, count).Select(i => t.AddSeconds(i * step).ToString("yyyy-MM-dd HH:mm:ss")).ToArray();
        }

        // the sheet of a record type (Excel keeps the first 31 characters of its name)
        private static List<string[]> sheet(Dictionary<string, List<string[]>> sheets, string key)
        {
            // Matches by prefix because sheet names can be cut short of the full text. Single
            // throws when no sheet, or more than one, matches.
            return sheets.Single(s => L(key).StartsWith(s.Key)).Value;
        }

        private static string[] column(List<string[]> rows, int col)
        {
            // Skips the header row, leaving one value per record.
            return rows.Skip(1).Select(r => r[col]).ToArray();
        }

        [Fact]
        public void showing_the_tab_enters_data_mode_and_pages_through_the_newest_records()
        {
            on_history_tab(() =>
            {
                wait_first_page();
                Assert.Equal(L("data_mode"), run_mode());
                var tab = L("ENERGY_STORAGE_DEVICE_VOLTAGE_DATA");
                var page1 = _host.history_grid(tab);
                Assert.Equal(L("DATETIME"), page1[0][0]);
                // The grid lists newest first, hence the reverse. Page 1 holds the newest 32
                // voltage records, 07:29:40 to 07:34:50, the last of the run.
                Assert.Equal(Enumerable.Reverse(times("07:29:40", 32, 10)), column(page1, 0));
                Assert.Equal("79.0", page1[1][3]);
                Assert.Equal(Enumerable.Reverse(times("07:29:40", 32, 10)), column(_host.history_grid(L("ENERGY_STORAGE_DEVICE_TEMPERATURE_DATA")), 0));
                // Peaks come once a minute, so the newest extremum row is 07:34:00.
                Assert.Equal("2024-05-01 07:34:00", _host.history_grid(L("EXTREMUM_DATA"))[1][0]);

                _host.history_click("btnReadNext");
                // On page 2 Prev is enabled as well. Page 2 ends at 07:29:30, 10 s before page 1
                // begins.
                Assert.Equal(new[] { string.Format(L("PAGE"), 2), "True", "True", "True", "True" }, _host.history_state());
                var page2 = _host.history_grid(tab);
                Assert.Equal(Enumerable.Reverse(times("07:24:20", 32, 10)), column(page2, 0));
                Assert.Equal("79.1", page2[1][3]);

                _host.history_click("btnReadPrev");
                Assert.Equal(string.Format(L("PAGE"), 1), _host.history_state()[0]);
                // Back on page 1, the newest row is the same as when it was first read.
                Assert.Equal(page1[1], _host.history_grid(tab)[1]);

                // Next to the end: the last page holds the records left, the oldest of the device,
                // and the pages-read export then holds them too
                for (var page = 2; page <= 7; page++)
                    _host.history_click("btnReadNext");
                // Six clicks from page 1 reach page 7. Pages 1 to 6 hold 6 × 32 = 192 records,
                // leaving 210 − 192 = 18 for the last page, 07:00:00 to 07:02:50.
                Assert.Equal(string.Format(L("PAGE"), 7), _host.history_state()[0]);
                Assert.Equal(Enumerable.Reverse(times("07:00:00", 18, 10)), column(_host.history_grid(tab), 0));
                var read = export("allReadedPages", Day, Day, L("HISTORY_DATA_SAVED_COMPLETE"));
                // The export lists the records oldest first: all 210 voltage records (35 minutes
                // at 10 s), and for peaks 35 at 60 s.
                Assert.Equal(times("07:00:00", 210, 10), column(sheet(read, "ENERGY_STORAGE_DEVICE_VOLTAGE_DATA"), 0));
                Assert.Equal(times("07:00:00", 35, 60), column(sheet(read, "EXTREMUM_DATA"), 0));
            });
        }

        [Fact]
        public void a_storage_error_ends_in_its_message_and_no_page()
        {
            // Counted before the request so that the storage error box is the first one after it.
            var seen = _host.messages().Length;
            _host.transmit(new byte[] { 0x2E, 0x13, 0x05, 0x00, 0x01, 0, 0, 0, 0, 0, 0 });
            try
            {
                on_history_tab(() =>
                {
                    Assert.Equal(L("STORAGE_ERROR"), next_message(seen));
                    // No page label, and Prev, Next and Export are all disabled. Take(4) leaves
                    // out the read-ended flag.
                    Assert.Equal(new[] { "", "False", "False", "False" }, _host.history_state().Take(4));
                });
            }
            finally
            {
                _host.transmit(new byte[] { 0x2E, 0x13, 0x05, 0x00, 0x00, 0, 0, 0, 0, 0, 0 });
            }
        }

        // a controller that never reports the data mode (its state holds no run mode byte), in a
        // program of its own: the timeout message
        [Fact]
        public void a_device_that_does_not_enter_data_mode_ends_in_its_message()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            var data = Path.GetTempFileName();
            // Multiline mode: on each line that starts with "host 2800", a trailing " 01" is
            // removed, and a temp copy of the data file is written with that change.
            File.WriteAllText(data, Regex.Replace(File.ReadAllText(folder + "udslib_data.txt"), "(?m)^(host 2800 .*) 01$", "$1"));
            try
            {
                // A separate process fed the edited data file. It waits for the window, selects
                // the history tab, expects one message box and answers it with OK, pauses 8 s,
                // then closes the window.
                var result = tests.shell.WholeStart.run(folder, data, "window", "tab:" + HistoryTab, "box", "sleep:8000", "close");

                // The process prints each box as "box: caption: text", so this finds the timeout
                // message under the product caption.
                Assert.Contains("box: " + L("PRODULT_NAME") + ": " + L("WAIT_TO_ENTER_DATA_MODE_TIMEOUT"), result.Item1);
                // Exit code 0 means the program's UI thread had ended once the window was closed.
                // It would be null if the process had not ended in time.
                Assert.Equal(0, result.Item2);
            }
            finally
            {
                File.Delete(data);
            }
        }

        [Fact]
        public void export_of_the_pages_read_holds_their_records_one_sheet_a_type()
        {
            on_history_tab(() =>
            {
                wait_first_page();
                // Only page 1 has been read, so the export holds the records of that page.
                var sheets = export("allReadedPages", Day, Day, L("HISTORY_DATA_SAVED_COMPLETE"));

                Assert.Equal(L("EXTREMUM_DATA"), sheets.Keys.First());
                var vol = sheet(sheets, "ENERGY_STORAGE_DEVICE_VOLTAGE_DATA");
                // history_pages_read returns oldest first, as the sheet does. Its newest voltage
                // row is therefore the last one, with the same 79.0 that heads page 1.
                Assert.Equal(_host.history_pages_read("dataUploadRecordEnergeStorageVol"), column(vol, 0));
                Assert.Equal("79.0", vol.Last()[3]);
                Assert.Equal(_host.history_pages_read("dataUploadRecordPeakData"), column(sheet(sheets, "EXTREMUM_DATA"), 0));
                Assert.Equal("Max temperature subsystem number", sheet(sheets, "EXTREMUM_DATA")[0][7]);
                var alarm = sheet(sheets, "ALARM_STATE_DATA");
                // The first three headers of the alarm sheet.
                Assert.Equal(new[] { L("DATETIME"), L("ALARM_NUM"), "Cell overvoltage" }, alarm[0].Take(3));
                Assert.Equal(_host.history_pages_read("dataUploadRecordAlarm"), column(alarm, 0));
            });
        }

        [Fact]
        public void export_of_a_time_range_and_of_all_records_reads_them_from_the_device()
        {
            on_history_tab(() =>
            {
                wait_first_page();
                // The range 07:05 to 07:10 includes both ends. That gives 31 records at 10 s (301
                // s / 10 + 1) and 6 peaks at 60 s.
                var range = export("timeSelection", Day.AddHours(7).AddMinutes(5), Day.AddHours(7).AddMinutes(10), L("HISTORY_DATA_SAVED_COMPLETE"));
                Assert.Equal(times("07:05:00", 31, 10), column(sheet(range, "ENERGY_STORAGE_DEVICE_VOLTAGE_DATA"), 0));
                Assert.Equal(times("07:05:00", 31, 10), column(sheet(range, "ENERGY_STORAGE_DEVICE_TEMPERATURE_DATA"), 0));
                Assert.Equal(times("07:05:00", 6, 60), column(sheet(range, "EXTREMUM_DATA"), 0));
                Assert.Equal(new[] { "2024-05-01 07:07:00" }, column(sheet(range, "EQUILIBRIUM_STATE_DATA"), 0));
                // Both alarms are outside the range (see the all export below), so no alarm sheet
                // is written at all.
                Assert.DoesNotContain(L("ALARM_STATE_DATA"), range.Keys);

                // Reading everything first opens a confirmation box. The watcher answers it with
                // OK before the saved message appears.
                var all = export("all", Day, Day, L("READ_ALL_DATA_LOONG_TIME_CONFIRM"), L("HISTORY_DATA_SAVED_COMPLETE"));
                Assert.Equal(times("07:00:00", 210, 10), column(sheet(all, "ENERGY_STORAGE_DEVICE_VOLTAGE_DATA"), 0));
                Assert.Equal(times("07:00:00", 35, 60), column(sheet(all, "SYSTEM_STATE"), 0));
                Assert.Equal(new[] { "2024-05-01 07:12:30", "2024-05-01 07:27:30" }, column(sheet(all, "ALARM_STATE_DATA"), 0));
                Assert.Equal(new[] { "2024-05-01 07:00:00" }, column(sheet(all, "DEVICE_INFO"), 0));
                // Charge state records come every 600 s from 07:04: 07:04, 07:14, 07:24 and 07:34.
                Assert.Equal(times("07:04:00", 4, 600), column(sheet(all, "CHARGE_STATE_DATA"), 0));
            });
        }

        [Fact]
        public void leaving_the_tab_exits_data_mode_and_the_live_pages_poll_again()
        {
            // The tab is selected directly rather than through on_history_tab, because leaving it
            // is what this test checks.
            _host.select(HistoryTab);
            wait_first_page();
            Assert.Equal(L("data_mode"), run_mode());

            _host.select(OverviewTab);

            Assert.Equal(L("nomal"), poll(run_mode, m => m == L("nomal")));
            // A direct request must still be answered, with 0x01 at offset 3 + 11 of the reply.
            Assert.Equal(0x01, _host.transmit(new byte[] { 0x22, 0x28, 0x00 })[3 + 11]);
        }

        [Fact]
        public void dump_switches_write_the_dump_file_and_trace_the_block_heads()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PELTELIO", "udan_history_data_dump");
            // Files already present are recorded, so the dump this test writes can be told apart
            // from them.
            var before = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
            // Besides setting the switches, this reloads the tab and starts collecting trace
            // output for trace().
            _host.set_history_dumps(true);
            try
            {
                on_history_tab(wait_first_page);
            }
            finally
            {
                // The switches are turned off again even if waiting fails, so other tests do not
                // write dumps.
                _host.set_history_dumps(false);
            }

            Assert.Contains("readAllBlockHeadDateTime:FlashSortIndex <2, 0, 0>, 767862000, ", _host.trace());
            // Single requires exactly one new file in the folder.
            var dump = Directory.GetFiles(dir).Except(before).Single();
            Assert.Contains("FlashSortIndex <3, 1, 0>, reboot_id: 0001", File.ReadAllText(dump));
            // Removed so that the next run's before list does not include it.
            File.Delete(dump);
        }
    }
}
