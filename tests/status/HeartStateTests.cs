using System;
using System.Threading;
using DORVORIA;
using heart_state;
using uds_comm;
using Xunit;

namespace tests.status
{
    // The heart thread on its own link to the device stand-in (no main window, whose own heart
    // would close the program on the changed ids).
    public class HeartStateTests
    {
        public class HeartHost : MarshalByRefObject
        {
            // the first reported run mode, then the model ids of the first model-id event (or
            // "none") before and after the device's id list changes
            public string[] run()
            {
                var comm = UDSComm.getInstance();
                comm.Start(Frmmain.load_can_config_file(), null);
                try
                {
                    var heart = new heartStatePattern(comm);
                    var dev = heart.initDevModels();
                    var mode = "none";
                    var modeSeen = new ManualResetEvent(false);
                    heart.addHostRunModeChangedEventHandler((s, e) => { mode = ((hostRunModeChangedEventArgs)e).hostRunMode.ToString(); modeSeen.Set(); });
                    modelIdChangedEventArgs ids = null;
                    var idsSeen = new ManualResetEvent(false);
                    heart.onModelIdChangedEvent += (s, e) => { ids = (modelIdChangedEventArgs)e; idsSeen.Set(); };
                    heart.startHeartThread(dev);

                    modeSeen.WaitOne(5000);
                    var unchanged = idsSeen.WaitOne(2500) ? "raised" : "none";
                    comm.Transmit(new byte[] { 0x2E, 0xA5, 0x10, 0x00, 0x01, 0x00, 0x01, 0x00, 0x02 }, 600, false);
                    var changed = idsSeen.WaitOne(5000) ? ids.bcuModelId + ":" + string.Join(",", ids.slaveModelIdList) : "none";
                    heart.stopHeartThread();
                    return new[] { mode, unchanged, changed };
                }
                finally
                {
                    comm.Stop();
                }
            }
        }

        [Fact]
        public void heart_reports_the_run_mode_and_a_changed_model_id_list()
        {
            var result = ProgramFixture.create<HeartHost>().run();

            Assert.Equal(UDSDIDQueryBCUBasicState.HostRunModeEnum.NORMAL.ToString(), result[0]);
            Assert.Equal("none", result[1]);
            Assert.Equal("1:1,2", result[2]);
        }
    }
}
