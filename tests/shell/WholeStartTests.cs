/*
 * Each test starts the whole program as a separate process through WholeStart.run, gives it a list
 * of step words and then checks the text it printed and its exit code. Tests that edit a config
 * file work on a private copy from WholeStart.copy_program and delete it afterwards. The others
 * run the build folder as it is. The assertions search the first item of each result as output
 * text and compare the second with 0 as the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using uds_comm.interop;
using Xunit;
using static tests.status.ProgramFixture;

namespace tests.shell
{
    // The shell's jobs that want a whole start of the program, each run as a process of its own
    // (WholeStart): the adapter choice, the second start, the close, the model change and the UDS
    // trace.
    public class WholeStartTests
    {
        /// <summary>
        /// Trimmed and given one '/', so paths can be appended by plain concatenation whether or
        /// not BaseDirectory ends with a separator.
        /// </summary>
        private static readonly string _base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
        /// <summary>
        /// The shutdown summary the program prints once everything it started has stopped: both
        /// flags are False and every count is 0.
        /// </summary>
        private const string Ended = "ended: heart False, command task False, command lists 0, link answers 0, open forms 0";

        /// <summary>
        /// Reads back the adapter type saved in the CAN config, so a test can check what a run
        /// wrote.
        /// </summary>
        private static uint adapter_type(string config)
        {
            return UDSWrapper.Can_piParam_Type_Json.readFromJsonFile(config).can_device_type;
        }

        [Fact]
        public void an_adapter_that_does_not_open_offers_the_adapter_choice_and_saves_the_chosen_type()
        {
            // This test rewrites the CAN config, so it works on a private copy; the paths below
            // are joined by concatenation, so dir ends with a separator.
            var dir = WholeStart.copy_program();
            var config = dir + "net_libs/uds_config.json";
            try
            {
                // the stand-in opens type 4 (wbducx) only
                File.WriteAllText(config, File.ReadAllText(config).Replace("\"CanDeviceType\": 4", "\"CanDeviceType\": 1"));

                // With type 1 configured, cancelling the choice shows no window, exits with 0 and
                // leaves the saved type at 1.
                var cancel = WholeStart.run(dir, null, "cancel");
                Assert.Contains("adapter choice: nicanfd,kvaser,zgc libusb-0.1,libusb-1.0,wbducx; selected kvaser", cancel.Item1);
                Assert.Contains("no window", cancel.Item1);
                Assert.Equal(0, cancel.Item2);
                Assert.Equal(1u, adapter_type(config));

                // Choosing wbducx opens the window and writes type 4 into the same config file.
                var chosen = WholeStart.run(dir, null, "choose:wbducx", "window", "close");
                Assert.Contains("window: " + L("PRODULT_NAME"), chosen.Item1);
                Assert.Equal(0, chosen.Item2);
                Assert.Equal(4u, adapter_type(config));

                // a configured type that the list does not hold: told, and no window
                File.WriteAllText(config, File.ReadAllText(config).Replace("\"CanDeviceType\": 4", "\"CanDeviceType\": 7"));
                // The Replace above only matches because the previous run saved 4; otherwise the
                // config would still hold 1 and this step would test something else.
                var unlisted = WholeStart.run(dir, null, "box");
                Assert.Contains("box: " + L("PRODULT_NAME") + ": " + L("CAN_OPEN_FAIL_MESSAGE"), unlisted.Item1);
                Assert.Contains("no window", unlisted.Item1);
            }
            finally
            {
                Process.Start("rm", "-rf " + dir).WaitForExit();
            }
        }

        [Fact]
        public void a_second_start_ends_at_once_and_calls_the_first_window_to_the_front()
        {
            // Nothing is edited here, so this runs the build folder itself; the second step starts
            // another instance while the first window is open.
            var result = WholeStart.run(_base, null, "window", "second", "close");

            // The \d matches a single digit, so the second start must exit within 0 to 9 seconds.
            Assert.Matches("second start: exit 0 after \\d s, first window to the front True", result.Item1);
            Assert.Contains(Ended, result.Item1);
        }

        [Fact]
        public void closing_the_window_stops_the_heart_the_polling_the_pages_and_the_link_and_the_process_ends()
        {
            var result = WholeStart.run(_base, null, "window", "close");

            Assert.Contains(Ended, result.Item1);
            Assert.Equal(0, result.Item2);
            // the trace is off as shipped
            Assert.DoesNotContain("UDS TX", result.Item1);
        }

        [Fact]
        public void a_changed_model_rebuilds_the_pages_and_a_model_with_no_profile_closes_the_program()
        {
            // the device starts with one slave, then reports two (the ids the stand-in's data holds), then a controller model 9
            var data = Path.GetTempFileName();
            File.WriteAllText(data, Regex.Replace(File.ReadAllText(_base + "udslib_data.txt"), "(?m)^host A510 .*$", "host A510 0001 0001"));
            try
            {
                // 0x2E is the UDS WriteDataByIdentifier service, and both sends write DID A510
                // while the window is open.
                var result = WholeStart.run(_base, data, "window", "tab:1", "slaves:1", "send:2EA510000100010001", "slaves:1,1", "send:2EA510000900010001", "box");

                Assert.Contains("slaves 1: cell tables 2", result.Item1);
                // Once the second slave is reported, the cell tables grow from 2 to 4, which shows
                // the pages were rebuilt.
                Assert.Contains("slaves 1,1: cell tables 4", result.Item1);
                Assert.Contains("box: " + L("PRODULT_NAME") + ": " + L("EXITING_UPON_CONFIG_ERROR"), result.Item1);
                Assert.Contains(Ended, result.Item1);
                Assert.Equal(0, result.Item2);

                // a device that reports the model with no profile from its first answer: the box, then the end
                File.WriteAllText(data, Regex.Replace(File.ReadAllText(_base + "udslib_data.txt"), "(?m)^host A510 .*$", "host A510 0009 0001 0001"));
                // Here the very first answer already carries the model with no profile, so the box
                // comes without a window step.
                result = WholeStart.run(_base, data, "box");

                Assert.Contains("box: " + L("PRODULT_NAME") + ": " + L("EXITING_UPON_CONFIG_ERROR"), result.Item1);
                Assert.Contains(Ended, result.Item1);
                Assert.Equal(0, result.Item2);
            }
            finally
            {
                File.Delete(data);
            }
        }

        [Fact]
        public void uds_trace_switched_on_in_app_config_writes_the_requests_and_replies()
        {
            var dir = WholeStart.copy_program();
            var config = dir + "app_config_file/app_config.json";
            try
            {
                // The Replace needs the exact text with one space after the colon; otherwise the
                // file is unchanged and both Matches below fail.
                File.WriteAllText(config, File.ReadAllText(config).Replace("\"EnableUDSTrace\": false", "\"EnableUDSTrace\": true"));

                var result = WholeStart.run(dir, null, "window", "close");

                // 0x22 is the UDS ReadDataByIdentifier request and 0x62 its positive reply (0x22 +
                // 0x40); each is followed by the two DID bytes.
                Assert.Matches("UDS TX: 22 [0-9A-F]{2} [0-9A-F]{2}", result.Item1);
                Assert.Matches("UDS RX: 62 [0-9A-F]{2} [0-9A-F]{2}", result.Item1);
            }
            finally
            {
                Process.Start("rm", "-rf " + dir).WaitForExit();
            }
        }
    }
}
