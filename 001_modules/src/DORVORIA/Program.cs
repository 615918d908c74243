/*
 * Starts the application. A named-pipe client first checks whether another instance answers and
 * exits if one does. It then makes sure the per-user application data folder exists and keeps
 * trying to open the CAN adapter with the saved configuration, offering an adapter-type choice
 * after each failure, before running the main form. The pipe callback only signals a
 * ManualResetEvent that Main waits on. The path properties return directory strings that end with
 * a separator.
 */
using DORVORIA.Common;
using overlapped_namepipe.duplex;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using uds_comm;
using uds_comm.interop;

namespace DORVORIA
{
    static class Program
    {
        /// <summary>
        /// Signalled by onAppMutexClientHandler from the pipe client; Main waits on it once, right
        /// after starting the client.
        /// </summary>
        private static ManualResetEvent mre;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            ResourceCulture.SetCurrentCulture("en-US");
            mre = new ManualResetEvent(false);

            // The assembly name serves as the pipe mutex name, so every running copy of the same
            // assembly uses the same name.
            string appMutex = Assembly.GetExecutingAssembly().GetName().Name;
            overlappedNamedPipeDuplexAppMutex namedPipeAppMutex = new overlappedNamedPipeDuplexAppMutex(appMutex, null, onAppMutexClientHandler);
            namedPipeAppMutex.startClient();
            // If the handler fires within 200 ms, another instance is taken to be running, and
            // this process closes the client and exits with code 0.
            if (mre.WaitOne(200))
            {
                Thread.Sleep(60);
                namedPipeAppMutex.stopClient();
                namedPipeAppMutex.Dispose();
                Environment.Exit(0);
            }
            namedPipeAppMutex.stopClient();
            namedPipeAppMutex.Dispose();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (!Directory.Exists(systemApplicationDataPathAppSub))
            {
                Directory.CreateDirectory(systemApplicationDataPathAppSub);
            }

            // If the adapter never opens and the user gives up, Main returns without showing any
            // window.
            if (!test_can_open(UDSComm.getInstance()))
            {
                return;
            }

            Application.Run(Frmmain.GetInstance());
        }

        /// <summary>
        /// Returns true only after a Start succeeds. That open is then closed again after 100 ms,
        /// so it serves only as a probe. Returns false if the user cancels or the configured device
        /// type is not in the list. Otherwise it loops and retries.
        /// </summary>
        private static Boolean test_can_open(UDSComm udsComm)
        {
            String caption = ResourceCulture.GetString("PRODULT_NAME");
            String messageText = ResourceCulture.GetString("CAN_OPEN_FAIL_MESSAGE");
            UDSWrapper.Can_piParam_Type_Json can_config = Frmmain.load_can_config_file();

            while (true)
            {
                bool result = udsComm.Start(can_config, null);
                if (result)
                {
                    System.Threading.Thread.Sleep(100);
                    udsComm.Stop();
                    return true;
                }

                CanOpenForm frm = new CanOpenForm();
                var list = can_config.can_devtype_list;
                var selectedTpye = list.Where(x => x.type == can_config.can_device_type).FirstOrDefault();
                // The configured device type must appear in can_devtype_list; otherwise the user
                // is told and the probe fails.
                if (selectedTpye == null)
                {
                    MessageBox.Show(messageText, caption, MessageBoxButtons.OK);
                    return false;
                }
                var hwList = list.Select(x => x.dev).ToList();

                // Preselects the current device type in the dialog, using its position in the
                // list.
                int idx = list.IndexOf(selectedTpye);
                frm.setList(hwList, idx);
                if(frm.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }
                else if (frm.selId >= 0)
                {
                    if(frm.selId < list.Count)
                    {
                        selectedTpye = list[frm.selId];
                        can_config.can_device_type = selectedTpye.type;
                        Frmmain.save_can_config_file(can_config);
                    }
                }
            }
        }

        private static void onAppMutexClientHandler(object sender, EventArgs e) 
        {
            mre.Set();
        }

        /// <summary>
        /// Always ends with the directory separator. For example, a base of C:\App becomes C:\App\,
        /// so callers can append file names directly.
        /// </summary>
        public static String appBasePath
        {
            get
            {
                String slash = new string(System.IO.Path.DirectorySeparatorChar, 1);
                String appBaseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                if (!appBaseDir.EndsWith(slash))
                {
                    appBaseDir += slash;
                }
                return appBaseDir;
            }
        }

        public static String systemApplicationDataPath
        {
            get
            {
                String slash = new string(System.IO.Path.DirectorySeparatorChar, 1);
                String appBaseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (!appBaseDir.EndsWith(slash))
                {
                    appBaseDir += slash;
                }
                return appBaseDir;
            }
        }

        /// <summary>
        /// Subfolder of the roaming application data path, with a trailing backslash; Main creates
        /// it if it is missing.
        /// </summary>
        public static String systemApplicationDataPathAppSub
        {
            get
            {
                return systemApplicationDataPath + "PELTELIO\\";
            }
        }
    }
}
