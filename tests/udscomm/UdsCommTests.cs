/*
 * These tests drive UDSComm and the command classes directly against libudslib.so, with no main
 * window. xUnit builds a new instance for each test, so the constructor starts the shared UDSComm
 * singleton from the shipped CAN config and Dispose stops it. Tests that stop or restart the link
 * do so between those two calls. Expected values are decoded from the data file's own bytes
 * through data_file_bytes, so the tests follow any edits to that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using uds_comm;
using uds_comm.interop;
using Xunit;

namespace tests.udscomm
{
    // UDSComm and the command classes against the device stand-in libudslib.so, opened from the
    // shipped CAN config net_libs\uds_config.json (path as Frmmain.load_can_config_file builds it).
    public class UdsCommTests : IDisposable
    {
        private static readonly string _base = AppDomain.CurrentDomain.BaseDirectory;
        private readonly UDSComm _comm = UDSComm.getInstance();
        private readonly UDSWrapper.Can_piParam_Type_Json _cfg = UDSWrapper.Can_piParam_Type_Json.readFromJsonFile(Path.Combine(_base, "net_libs\\uds_config.json"));

        public UdsCommTests()
        {
            // Start must succeed before any Transmit; if it fails, every test fails during
            // construction.
            Assert.True(_comm.Start(_cfg, null));
        }

        public void Dispose()
        {
            _comm.Stop();
        }

        // the DID's bytes of the host node in the stand-in's data file
        private static byte[] data_file_bytes(string did)
        {
            // Text after '#' is dropped and each line is split on spaces and tabs. The first line
            // with "host", the DID in any letter case and at least one byte group is used, and
            // First throws if there is none.
            var tokens = File.ReadAllLines(Path.Combine(_base, "udslib_data.txt"))
                .Select(l => l.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .First(t => t.Length > 2 && t[0] == "host" && t[1].ToUpper() == did);
            var hex = string.Concat(tokens.Skip(2));
            // Byte groups are joined before parsing, so "host 1305 00 03" gives "0003" and the
            // bytes 0x00 0x03; an odd last digit is ignored.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        [Fact]
        public void link_opens_from_shipped_config_and_stops()
        {
            Assert.True(_comm.Transmit(new UDSDIDQueryBCUBasicState()));
            _comm.Stop();
            var cmd = new UDSDIDQueryBCUBasicState();
            // After Stop no request goes out, and the command is not marked positive.
            Assert.Equal(UDSComm.TryTxResult.uds_not_started, _comm.TryLockTransmit(cmd));
            Assert.False(cmd.isPositiveResponse);
        }

        [Fact]
        public void basic_state_gives_soc_and_run_mode_of_data_file()
        {
            var raw = data_file_bytes("2800");
            var cmd = new UDSDIDQueryBCUBasicState();
            Assert.True(_comm.Transmit(cmd));
            Assert.True(cmd.isPositiveResponse);
            // SOC is the first two bytes read big-endian in tenths: 0x02 0x8A is 650, which reads
            // as 65.0, compared to one decimal place.
            Assert.Equal(((raw[0] << 8) | raw[1]) / 10f, cmd.getSoc().Value, 1);
            Assert.Equal((UDSDIDQueryBCUBasicState.HostRunModeEnum)raw[11], cmd.getHostRunMode());
        }

        [Fact]
        public void rtc_write_is_read_back()
        {
            // The cast to uint comes before %, so the offset runs from 0 to 999; the value changes
            // between runs, which makes a match with a value left from an earlier run unlikely.
            uint now = 0x2F000000u + (uint)Environment.TickCount % 1000;
            var set = new UDSDIDSetRTC(now);
            Assert.True(_comm.Transmit(set));
            Assert.True(set.isPositiveResponse);

            var get = new UDSDIDBCUStateInfomationTime();
            Assert.True(_comm.Transmit(get));
            Assert.Equal(now, get.getDateTime().Value);
        }

        [Fact]
        public void unknown_did_is_negative()
        {
            // DID 0x7FFF is not in the data file, so the reply is negative; Transmit still returns
            // true, and the list stays empty.
            var cmd = new UDSDIDGetAlarm_Simple(0x7FFF);
            Assert.True(_comm.Transmit(cmd));
            Assert.True(cmd.isNegativeResponse);
            Assert.False(cmd.isPositiveResponse);
            Assert.Empty(cmd.getList());
        }

        [Fact]
        public void flash_exception_reply_of_the_two_status_bytes_is_read()
        {
            // The link is stopped so that the next Start loads the rewritten file named in
            // UDSLIB_DATA.
            _comm.Stop();
            var data = Path.GetTempFileName();
            File.WriteAllLines(data, File.ReadAllLines(Path.Combine(_base, "udslib_data.txt"))
                .Select(l => l.StartsWith("host 1305 ") ? "host 1305 00 03" : l));
            Environment.SetEnvironmentVariable("UDSLIB_DATA", data);
            try
            {
                Assert.True(_comm.Start(_cfg, null));
                var cmd = new UDSDIDGetExternFlashException();
                Assert.True(_comm.Transmit(cmd));
                Assert.True(cmd.isPositiveResponse);
                Assert.Equal(0, (int)cmd.commStatus.Value);
                Assert.Equal(3, (int)cmd.storageStatus.Value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UDSLIB_DATA", null);
            }
        }

        // the manager polls copies of the list's commands; each reply goes to the command with the
        // same type and request bytes (the temperature lists differ only in their DID)
        [Fact]
        public void registered_cmd_list_gets_responses()
        {
            var list = new udsCmdList(Guid.NewGuid(), "test");
            list.addCommandRange(new UDSCommandBase[] {
                new UDSDIDQueryBCUBasicState(),
                new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID260_Temp),
                new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID261_Temp) });
            var mgr = udsCmdListManager.getInstance();
            mgr.addCmdList(list);
            mgr.startTask();
            try
            {
                // A fresh command serves as a key: getCommandResponse fills it from the list's
                // command with the same type and request bytes.
                var state = new UDSDIDQueryBCUBasicState();
                var watch = Stopwatch.StartNew();
                // Every 50 ms the loop moves replies from the manager into the list and from the
                // list into state, until state is positive or 5 s have passed.
                while (!state.isPositiveResponse && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(50);
                    mgr.getCommandResponse(list);
                    list.getCommandResponse(state);
                }
                Assert.True(state.isPositiveResponse);
                var raw = data_file_bytes("2800");
                Assert.Equal(((raw[0] << 8) | raw[1]) / 10f, state.getSoc().Value, 1);

                var common = new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID260_Temp);
                var heat = new UDSDIDIndTempretureList(UDSDIDIndTempretureList.enumDid.DID261_Temp);
                // These two commands differ only in their DID, so each one gets the reply to its
                // own request.
                list.getCommandResponse(common);
                list.getCommandResponse(heat);
                // A temperature is the raw byte less 50, so 0x4B (75) gives 25.
                Assert.Equal(data_file_bytes("0260").Select(b => b - 50f), common.getList().Select(t => t.Value));
                Assert.Equal(data_file_bytes("0261").Select(b => b - 50f), heat.getList().Select(t => t.Value));
            }
            finally
            {
                // Stopped and removed even on failure, so the manager does not keep polling during
                // later tests.
                mgr.stopTask();
                mgr.rmCmdList(list);
            }
        }
    }
}
