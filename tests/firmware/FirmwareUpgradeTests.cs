/*
 * Drives the running program's firmware upgrade page through ProgramHost and checks what the
 * device side received by reading the file named in UDSLIB_DOWNLOAD, one line per block with a hex
 * address and hex bytes. One test writes an S19 file by hand, burns it locally, checks that the
 * driver block comes before the image blocks, and checks that a file with a broken checksum starts
 * no download. The other starts s3server.exe on a free loopback port, signs in, burns the listed
 * firmware and compares the device blocks with the server's JSON segments patched with the logged
 * burn ID. Each test instance gets its own temp folder, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static tests.status.ProgramFixture;
using ProgramHost = tests.status.ProgramHost;
using ProgramFixture = tests.status.ProgramFixture;

namespace tests.firmware
{
    // The firmware upgrade page of the running program: a local S19 burn through the S19ToBin
    // stand-in and a server burn through the s3server stand-in, both into the device stand-in,
    // which writes every block it receives to $UDSLIB_DOWNLOAD.
    [Collection("program")]
    public class FirmwareUpgradeTests : IDisposable
    {
        /// <summary>
        /// These are root tab indexes passed to select, so they must match the page positions in
        /// the main tab control.
        /// </summary>
        private const int OverviewTab = 0, FirmwareTab = 4;
        /// <summary>
        /// In a local burn, the first of the last three blocks received must start at this address,
        /// ahead of the image blocks.
        /// </summary>
        private const uint DriverAddress = 0x20000000; // flash_prog_data_json/fbl_driver_exp.json
        private readonly ProgramHost _host;
        /// <summary>
        /// A new GUID folder per test instance keeps the download files of different tests apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fw_" + Guid.NewGuid().ToString("N"));
        private readonly string _download;

        public FirmwareUpgradeTests(ProgramFixture program)
        {
            _host = program.Host;
            Directory.CreateDirectory(_dir);
            _download = Path.Combine(_dir, "download.txt");
            // The variable is set before any page action, so every block of this test is written
            // to its own file.
            Environment.SetEnvironmentVariable("UDSLIB_DOWNLOAD", _download);
        }

        // back to the overview once the page has unlocked the root tabs (a failed burn unlocks them
        // after its status text shows)
        public void Dispose()
        {
            poll(() => { _host.select(OverviewTab); return _host.selected_root(); }, tab => tab == OverviewTab);
            Environment.SetEnvironmentVariable("UDSLIB_DOWNLOAD", null);
            Directory.Delete(_dir, true);
        }

        // an S-record: count, address, data, checksum
        private static string record(int type, uint address, int addressLength, byte[] data)
        {
            // The count byte covers the address, data and checksum bytes: a 2-byte address with 10
            // data bytes gives 13.
            var bytes = new List<byte> { (byte)(addressLength + data.Length + 1) };
            // On a little-endian machine, taking the low addressLength bytes and reversing them
            // writes the address big-endian, so 0x3000 with length 2 becomes 30 00.
            bytes.AddRange(BitConverter.GetBytes(address).Take(addressLength).Reverse());
            bytes.AddRange(data);
            // The checksum is the ones' complement of the byte sum; the cast to byte keeps only
            // the low 8 bits of the int total.
            bytes.Add((byte)~bytes.Sum(b => b));
            return "S" + type + BitConverter.ToString(bytes.ToArray()).Replace("-", "");
        }

        // the blocks the device received, in order: address and bytes
        private List<KeyValuePair<uint, byte[]>> received()
        {
            // Each line is split on single spaces: the first token is the block address in hex,
            // and the remaining tokens are its bytes.
            return File.ReadAllLines(_download).Select(l => l.Split(' ')).Select(t => new KeyValuePair<uint, byte[]>(
                Convert.ToUInt32(t[0], 16), t.Skip(1).Select(h => Convert.ToByte(h, 16)).ToArray())).ToList();
        }

        // shows the page once no other page locks the root tabs
        private void show_page()
        {
            // select is retried until the root tab reports the firmware page, because another page
            // may still hold the tabs locked.
            Assert.Equal(FirmwareTab, poll(() => { _host.select(FirmwareTab); return _host.selected_root(); }, tab => tab == FirmwareTab));
        }

        private string burn_message()
        {
            // The message box appears only after the whole burn, so the wait is 60 seconds instead
            // of the default 15.
            return _host.take_message(60);
        }

        private void choose_file(string path)
        {
            _host.fw_click("btnLocal");
            _host.choose_file(path);
            // The page shows the chosen path in row 1, column 0 of its grid; polling for it keeps
            // the burn from starting before the file is taken.
            Assert.Equal(path, poll(() => _host.fw_grid_text(1, 0), t => t == path));
        }

        [Fact]
        public void local_burn_converts_the_s19_and_flashes_driver_then_image_and_a_broken_s19_is_refused()
        {
            show_page();
            var device = new[] { "BCU-2S", L("READY"), "424355000001", "BCU-FW-0001", "BOM-BCU-0001", "1.0.2", "", "" };
            // fw_table flattens the table row by row, and the poll waits until the device has
            // filled in every expected cell.
            Assert.Equal(device, poll(() => _host.fw_table("_table_local_bcu_info"), v => v.SequenceEqual(device)));

            // 0x3000: two S1 records of 10 bytes; 0x40000: one S3 record of 40 bytes, after a gap
            var low = Enumerable.Range(0, 20).Select(i => (byte)(0x30 + i)).ToArray();
            var high = Enumerable.Range(0, 40).Select(i => (byte)(0xC0 + i)).ToArray();
            // The lines are an S0 header, two S1 records that together cover 20 contiguous bytes
            // from 0x3000 to 0x3013, an S3 record at 0x40000, and an S9 end record.
            var lines = new[] { record(0, 0, 2, Encoding.ASCII.GetBytes("test")), record(1, 0x3000, 2, low.Take(10).ToArray()),
                record(1, 0x300A, 2, low.Skip(10).ToArray()), record(3, 0x40000, 4, high), record(9, 0, 2, new byte[0]) };
            var s19 = Path.Combine(_dir, "app.s19");
            File.WriteAllLines(s19, lines);

            choose_file(s19);
            _host.fw_click("btnBurn");

            Assert.Equal(L("BURNNING_COMPLETE"), burn_message());
            // Only the last three blocks are compared: the two contiguous S1 records must arrive
            // as one 20-byte block, and the gap before 0x40000 starts another.
            var blocks = received().Skip(received().Count - 3).ToList();
            Assert.Equal(new[] { DriverAddress, 0x3000u, 0x40000u }, blocks.Select(b => b.Key));
            Assert.Equal(low, blocks[1].Value);
            Assert.Equal(high, blocks[2].Value);

            // a checksum off by one: the converter fails and the burn does not start
            lines[2] = lines[2].Substring(0, lines[2].Length - 2) + "00";
            File.WriteAllLines(s19, lines);
            // The file contents are captured before the retry, so any block written by the refused
            // burn shows up as a difference.
            var before = File.ReadAllText(_download);
            choose_file(s19);
            _host.fw_click("btnBurn");
            Assert.Equal("S19文件读取失败", poll(() => _host.fw_status(), s => s == "S19文件读取失败"));
            Assert.Equal(before, File.ReadAllText(_download));
        }

        [Fact]
        public void server_burn_signs_in_lists_the_project_and_firmware_flashes_it_with_its_burn_id_and_reports_it()
        {
            // The server folder is found relative to the test output folder, and the burn log and
            // firmware JSON are read from it.
            var server_dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/s3server/bin/Debug/"));
            var results = Path.Combine(server_dir, "burn_results.txt");
            // Binding to port 0 lets the OS pick a free port, which is read and then released so
            // the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = Process.Start(new ProcessStartInfo(server_dir + "s3server.exe", port.ToString()) { UseShellExecute = false, RedirectStandardOutput = true });
            var old_server = _host.fw_set_server("http://127.0.0.1:" + port + "/");
            try
            {
                // The first output line confirms the server is listening before the page contacts
                // it.
                Assert.StartsWith("s3server listening", server.StandardOutput.ReadLine());
                // The rest of the server's output is drained in the background, so the redirected
                // pipe cannot fill up and stall the server.
                server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
                // The burn log outlives test runs, so its line count before the test marks where
                // this run's entries begin.
                var results_before = File.Exists(results) ? File.ReadAllLines(results).Length : 0;
                show_page();
                poll(() => _host.fw_table("_table_local_bcu_info")[2], h => h == "424355000001");

                _host.fw_click("btnLogin");
                // A wrong password must first bring up the refusal message before the correct
                // sign-in is tried.
                _host.fw_enter_login("demo", "wrong");
                Assert.Equal("Wrong user name or password", _host.take_message());

                _host.fw_click("btnLogin");
                _host.fw_enter_login("demo", "demo123");
                var project = poll(() => _host.fw_table("_table_project_info"), v => v.Contains("Demo bus pack"));
                Assert.Contains("Demo bus pack", project);
                // the cell type row, then the cell package row
                Assert.Equal(new[] { "LFP", "Prismatic" }, project.Skip(3).Take(2));
                // Row 1, column 1 of the page grid shows the firmware that the server lists for
                // the project.
                Assert.Equal("BCU-FW-0002", _host.fw_grid_text(1, 1));

                _host.fw_click("btnBurn");
                Assert.Equal(L("BURNNING_COMPLETE"), burn_message());

                // the server recorded one burn, and the device got the firmware file with that burn
                // ID written over bytes 28.. of its last segment
                var recorded = File.ReadAllLines(results).Skip(results_before).ToArray();
                Assert.Single(recorded);
                // The log line must show result 1 and user 7, and the burn ID is the run of
                // non-space characters after burnId=.
                var burn_id = Regex.Match(recorded[0], "burnId=(\\S+) result=1 userId=7 ").Groups[1].Value;
                Assert.StartsWith("BID", burn_id);
                var firmware = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(server_dir + "bcu_r1.0.3.json"));
                // Each segment's hex data string is turned into bytes two characters at a time, so
                // "C0C1" gives 0xC0 and 0xC1.
                var expected = firmware.Select(s => Enumerable.Range(0, ((string)s["data"]).Length / 2).Select(i => Convert.ToByte(((string)s["data"]).Substring(2 * i, 2), 16)).ToArray()).ToList();
                Encoding.ASCII.GetBytes(burn_id).CopyTo(expected.Last(), 28);
                // The last firmware.Count blocks are matched to the JSON segments in order, by
                // start address and by content.
                var blocks = received().Skip(received().Count - firmware.Count).ToList();
                Assert.Equal(firmware.Select(s => (uint)s["start_addr"]), blocks.Select(b => b.Key));
                Assert.Equal(expected, blocks.Select(b => b.Value));
            }
            finally
            {
                // The old server setting is restored and the server is killed even when an
                // assertion above fails.
                _host.fw_set_server(old_server);
                server.Kill();
            }
        }
    }
}
