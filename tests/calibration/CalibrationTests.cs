using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static uds_comm.UDSDIDQueryBCUBasicState;
using static tests.status.ProgramFixture;

namespace tests.status
{
    // The Parameter calibration and Force control tabs of the running program on the device
    // stand-in (the pages of 001_modules/parameter_calibration_config, the DIDs of the stand-in's
    // data file). Each calibration test enters calibration mode and leaves it again.
    [Collection("program")]
    public class CalibrationTests
    {
        /// <summary>
        /// Page indexes passed as the first argument of the host's cell helpers; the page at
        /// CellVoltage + 1 is used without a name of its own.
        /// </summary>
        private const int Current = 0, Soc = 2, CellVoltage = 3, Heating = 5, Charging = 6, Insulation = 7;
        private const int SystemColumn = 2, CalibrationColumn = 3;
        private readonly ProgramHost _host;

        public CalibrationTests(ProgramFixture program)
        {
            _host = program.Host;
        }

        private string device(ushort did)
        {
            // UDS ReadDataByIdentifier (22 plus the two DID bytes). The first 3 bytes of the reply
            // echo the positive response code and the DID, so only the data bytes after them are
            // returned, as hex without dashes; for 0x3021 that gives "0E100DAC00C800C8".
            var rsp = _host.transmit(new byte[] { 0x22, (byte)(did >> 8), (byte)did });
            return BitConverter.ToString(rsp.Skip(3).ToArray()).Replace("-", "");
        }

        private void write_device(ushort did, params byte[] data)
        {
            // UDS WriteDataByIdentifier (2E, the DID, then the data); the reply is not checked.
            _host.transmit(new byte[] { 0x2E, (byte)(did >> 8), (byte)did }.Concat(data).ToArray());
        }

        // presses the enter/leave button and waits until the session shows the data buttons, or
        // until normal mode hides them again
        private void calibration_mode(bool on)
        {
            _host.open_calibration();
            _host.press("btnEnterCalibration");
            var mode = on ? HostRunModeEnum.CALIBRATION : HostRunModeEnum.NORMAL;
            // The mode is checked first, then the buttons, because the data buttons appear or
            // disappear only some time after the run mode changes.
            Assert.Equal(mode, poll(() => _host.run_mode(), m => m == mode, 20000));
            Assert.Equal(on, poll(() => _host.shown("btnRead"), v => v == on, 30000));
        }

        // runs the job in calibration mode, then leaves it and shows the page that was shown before
        private void in_calibration_mode(Action job)
        {
            int tab = _host.root_tab();
            calibration_mode(true);
            try
            {
                job();
            }
            finally
            {
                calibration_mode(false);
                // Leaving the mode shows the calibration page, so the tab saved before entering is
                // selected again.
                _host.select(tab);
            }
        }

        [Fact]
        public void enter_and_leave_calibration_mode()
        {
            in_calibration_mode(() =>
            {
                Assert.Equal(L("BACK_TO_NORMAL_MODE"), _host.text("btnEnterCalibration"));
                Assert.True(new[] { "btnWrite", "btnRestoreToSystemValue", "btnLoad", "btnSave" }.All(_host.shown));
            });
            Assert.Equal(L("ENTER_CALIBRATION_MODE"), _host.text("btnEnterCalibration"));
            // Outside calibration mode the calibration column shows "-" instead of a value.
            Assert.Equal("-", _host.cell(CellVoltage, 1, CalibrationColumn));
        }

        [Fact]
        public void each_page_reads_system_and_calibration_values_and_colours_a_difference()
        {
            in_calibration_mode(() =>
            {
                Assert.Equal("0.5", _host.cell(Current, 1, SystemColumn));
                // On the SOC page, rows 1 and 2 are read from the calibration column and rows 5
                // and 6 from the system column.
                Assert.Equal(new[] { "3.6", "2.9", "100", "65" }, new[] { 1, 2, 5, 6 }.Select(r => _host.cell(Soc, r, r < 5 ? CalibrationColumn : SystemColumn)));
                Assert.Equal(new[] { "3.65", "3.6", "3.55", "3.55" }, new[] { 1, 2 }.SelectMany(r => new[] { _host.cell(CellVoltage, r, SystemColumn), _host.cell(CellVoltage, r, CalibrationColumn) }));
                Assert.Equal(new[] { "55", "50", "5", "5" }, Enumerable.Range(1, 4).Select(r => _host.cell(CellVoltage + 1, r, CalibrationColumn)));
                Assert.Equal(new[] { "0", "5", "2", "2", "15", "5", "2", "2" }, Enumerable.Range(1, 8).Select(r => _host.cell(Heating, r, CalibrationColumn)));
                Assert.Equal(new[] { "86.4", "50", "2", "84" }, Enumerable.Range(1, 4).Select(r => _host.cell(Charging, r, SystemColumn)));
                Assert.Equal(new[] { "500", "600", "5", "5" }, Enumerable.Range(1, 4).Select(r => _host.cell(Insulation, r, CalibrationColumn)));

                // Row 1 has system value 3.65 and calibration value 3.6, so it takes the
                // difference colour; row 2 has 3.55 in both columns, so it does not.
                Assert.Equal(_host.diff_color(), _host.cell_color(CellVoltage, 1, CalibrationColumn));
                Assert.NotEqual(_host.diff_color(), _host.cell_color(CellVoltage, 2, CalibrationColumn));
            });
        }

        [Fact]
        public void an_edited_value_is_written_and_a_refused_group_is_named()
        {
            in_calibration_mode(() =>
            {
                try
                {
                    _host.edit(CellVoltage, 2, CalibrationColumn, "3.5");
                    // leaving it again unchanged keeps the edit marked as not saved
                    var not_saved = _host.cell_color(CellVoltage, 2, CalibrationColumn);
                    _host.edit(CellVoltage, 2, CalibrationColumn, "3.5");
                    Assert.Equal(not_saved, _host.cell_color(CellVoltage, 2, CalibrationColumn));
                    _host.press("btnWrite");
                    // 0x0DAC is 3500, the edited 3.5 times 1000, and 0x0E10 is 3600 for row 1's
                    // 3.6. The whole group is written as one DID.
                    Assert.Equal("0E100DAC00C800C8", device(0x3021));

                    // a new session locks the device's writes until the key is given again
                    _host.transmit(new byte[] { 0x10, 0x03 });
                    // The write-failed message is a dialog, so the button is pressed without
                    // waiting, and take_message reads the dialog's text.
                    _host.press_later("btnWrite");
                    var message = _host.take_message();
                    Assert.StartsWith(L("THE_CALIBRATION_DATA_WRITE_FAILED"), message);
                    // The failure message names the refused group by its page and its alarm name.
                    Assert.Contains("Cell voltage< Cell overvoltage alarm>", message);
                }
                finally
                {
                    // A seed request has to come before the key, and the key unlocks writes again
                    // so that the restore below is accepted.
                    _host.transmit(new byte[] { 0x27, 0x01 });
                    _host.transmit(new byte[] { 0x27, 0x02, 0, 0, 0, 0 });
                    // Puts back 0x0DDE (3550), row 2's former 3.55.
                    write_device(0x3021, 0x0E, 0x10, 0x0D, 0xDE, 0x00, 0xC8, 0x00, 0xC8);
                }
            });
        }

        [Fact]
        public void sync_export_and_import_of_the_calibration_values()
        {
            // A new folder for each run, removed with everything in it by the finally block.
            var dir = Path.Combine(Path.GetTempPath(), "calibration-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                in_calibration_mode(() =>
                {
                    _host.press("btnRestoreToSystemValue");
                    // Restoring copies the system value into the calibration column, so row 1 goes
                    // from 3.6 to 3.65.
                    Assert.Equal("3.65", _host.cell(CellVoltage, 1, CalibrationColumn));

                    var file = Path.Combine(dir, "export.json");
                    _host.press_later("btnSave");
                    _host.choose_file(file);
                    // The file is polled until it has content, since the save finishes after the
                    // file dialog is answered.
                    var json = JObject.Parse(poll(() => File.Exists(file) ? File.ReadAllText(file) : "", t => t.Length > 0));
                    Assert.Equal(98.0, (double)json["SocEfficiency"]["chargeIntegralEfficiency"], 3);
                    Assert.Equal(97.5, (double)json["SocEfficiency"]["dischargeIntegralEfficiency"], 3);
                    Assert.Equal(3.65, (double)json["Diagnosis"].First(d => (string)d["name"] == "Cell overvoltage alarm")["levels"][0][0], 3);

                    // The value is changed to 4 before loading, so the poll below shows that the
                    // load, not the earlier restore, brought back 3.65.
                    _host.edit(CellVoltage, 1, CalibrationColumn, "4");
                    _host.press_later("btnLoad");
                    _host.choose_file(file);
                    Assert.Equal("3.65", poll(() => _host.cell(CellVoltage, 1, CalibrationColumn), v => v == "3.65"));

                    // The same export with only its maximum version raised is refused, as is a
                    // file cut off in the middle of its JSON.
                    json["VersionMax"] = "2.0.0";
                    File.WriteAllText(Path.Combine(dir, "other.json"), json.ToString());
                    File.WriteAllText(Path.Combine(dir, "corrupted.json"), "{ \"VersionMin\": ");
                    foreach (var refused in new[] { new[] { "other.json", "DATA_VERSION_MISMATCH" }, new[] { "corrupted.json", "DATA_FILE_CORRUPTED" } })
                    {
                        _host.press_later("btnLoad");
                        _host.choose_file(Path.Combine(dir, refused[0]));
                        Assert.Equal(L(refused[1]), _host.take_message());
                    }
                });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void row_buttons_write_gain_error_and_capacity_and_start_the_routines()
        {
            in_calibration_mode(() =>
            {
                try
                {
                    _host.edit(Current, 1, SystemColumn, "0.7");
                    _host.press_row_button(Current, 1);
                    // The edited 0.7 is written as 0x0007, the value times 10.
                    Assert.Equal("0007", device(0x0E61));
                    foreach (ushort routine in new ushort[] { 0xF001, 0xF002, 0xF003 })
                    {
                        // Routines 0xF001 to 0xF003 belong to rows 2 to 4, for example 0xF002 -
                        // 0xF001 + 2 = 3.
                        _host.press_row_button(Current, routine - 0xF001 + 2);
                        Assert.True(_host.routine_answered(routine));
                    }

                    // 80 % of the 100 Ah battery, 65 % of that remaining
                    _host.edit(Soc, 5, SystemColumn, "80");
                    _host.press_row_button(Soc, 5);
                    // 0x0320 is 800, that is 80 Ah in tenths, and 0x0208 is 520, 65 % of 80 Ah in
                    // tenths.
                    Assert.Equal("03200208", device(0x30E0));
                }
                finally
                {
                    write_device(0x0E61, 0x00, 0x05);
                    // Puts back 0x03E8 (1000) and 0x028A (650), the full 100 Ah and 65 % of it.
                    write_device(0x30E0, 0x03, 0xE8, 0x02, 0x8A);
                }
            });
        }

        [Fact]
        public void force_control_shows_the_forced_state_and_cancel_returns_it()
        {
            int tab = _host.root_tab();
            _host.open_force_control();
            try
            {
                // the lock, the controller's 4 HSS + 2 LSS, then 2 HSS per slave
                Assert.Equal("2# BMU HSS2", poll(() => _host.force_cell(11, 0), v => v == "2# BMU HSS2"));
                Assert.Equal("HSS1", _host.force_cell(2, 0));
                Assert.Equal(L("NO_FORCE_CONTROL"), poll(() => _host.force_cell(2, 3), v => v == L("NO_FORCE_CONTROL")));

                // The second argument chooses the forced state: 1 closes, 2 breaks off, 0 cancels,
                // and column 3 then shows the matching text.
                _host.force(2, 1);
                Assert.Equal(L("FORCE_CONTROL_CLOSE"), poll(() => _host.force_cell(2, 3), v => v == L("FORCE_CONTROL_CLOSE")));
                _host.force(1, 2);
                Assert.Equal(L("FORCE_CONTROL_BREAK_OFF"), poll(() => _host.force_cell(1, 3), v => v == L("FORCE_CONTROL_BREAK_OFF")));

                _host.force(2, 0);
                _host.force(1, 0);
                Assert.Equal(L("NO_FORCE_CONTROL"), poll(() => _host.force_cell(2, 3), v => v == L("NO_FORCE_CONTROL")));
                Assert.Equal(L("NO_FORCE_CONTROL"), poll(() => _host.force_cell(1, 3), v => v == L("NO_FORCE_CONTROL")));
            }
            finally
            {
                // UDS InputOutputControlByIdentifier with option 00 for DIDs 0x0918 and 0x0968, so
                // that nothing stays forced even if an assertion failed before the cancels.
                _host.transmit(new byte[] { 0x2F, 0x09, 0x18, 0x00 });
                _host.transmit(new byte[] { 0x2F, 0x09, 0x68, 0x00 });
                _host.select(tab);
            }
        }
    }
}
