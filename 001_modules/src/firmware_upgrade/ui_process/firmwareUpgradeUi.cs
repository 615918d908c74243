/*
 * Connects a table control to a battery control unit reached over a diagnostic protocol, and runs
 * firmware flashing on a separate thread. A background poll thread repeatedly reads the unit's
 * model, identifiers and versions into a devInfoData record. It raises a private event
 * asynchronously, and the handler marshals the values onto the table's UI thread and keeps a copy
 * for getLocalBcuInfo. startBurnS19 starts one flashing thread at a time: it loads the firmware
 * and driver images, reports load failures through onS19TranslateEvent, and otherwise runs the
 * burn state machine until it ends. Dispose stops polling and detaches all event handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DORVORIA;
using DORVORIA.Common;
using models.protocol;
using modules.json_tools;
using Newtonsoft.Json;
using s19_process.burn_state_pattern;
using s19_process.s19_reader;
using uds_comm;
using DomenicDenicola.Extensions;

namespace firmware_upgrade.ui_process
{
    public sealed class firmwareUpgradeUi: IDisposable
    {
        private bool _disposed = false;

        private readonly ControlLibs.ListEx _lst_table;
        private readonly UDSComm _uds_comm;
        /// <summary>
        /// Loaded once by the static constructor and shared by all instances; it turns the raw
        /// hardware version string into its display text.
        /// </summary>
        private static readonly ptcHwVersionMap _hw_ver_map;
        private readonly List<KeyValuePair<int, string>> _host_profile_id_name_pair_list;
        private readonly List<KeyValuePair<int, string>> _slave_profile_id_name_pair_list;

        private Thread _read_status_thread;
        /// <summary>
        /// Volatile because the UI thread clears it while the poll thread reads it between
        /// requests.
        /// </summary>
        private volatile bool _read_status_thread_running;

        /// <summary>
        /// Set by startBurnS19 and cleared by the burn thread itself when it finishes, so
        /// isBurnThreadAlive and the single-burn check both read it.
        /// </summary>
        private volatile Thread _thread_s19_burn;

        static firmwareUpgradeUi()
        {
            _hw_ver_map = protocolParser.getInstance().getHwVerMap();
        }
        private devInfoData _local_bcu_info = devInfoData.na_value();
        public firmwareUpgradeUi(ControlLibs.ListEx lstTable)
        {
            _lst_table = lstTable;
            // The table's row labels come from the key list of a placeholder record, so they
            // follow the record's serialized fields in order.
            var info_keys_list = devInfoData.na_value().get_key_list().Copy<List<string>>();
            _lst_table.KeyAlignH = _lst_table.ValueAlignH = StringAlignment.Center;
            // Two columns, with the row count rounded up so an odd key count still fits; for
            // example 7 keys give ceil(3.5) = 4 rows, one cell left over.
            _lst_table.setTableMatrix(Convert.ToInt32(Math.Ceiling(info_keys_list.Count / 2f)), 2);
            for (int index = 0; index < info_keys_list.Count; index++)
            {
                _lst_table.setItem(index, info_keys_list[index], string.Empty);
            }

            _uds_comm = UDSComm.getInstance();
            _host_profile_id_name_pair_list = new List<KeyValuePair<int, string>>();
            _slave_profile_id_name_pair_list = new List<KeyValuePair<int, string>>();
            establish_dev_id_name_pair_list();
            // This internal handler is the only subscriber added here; Dispose removes it along
            // with any others.
            onDevInfoUpdateEvent += OnDevInfoUpdateEventHandler;
        }

        ~firmwareUpgradeUi()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. The same steps run from the finalizer,
        /// so the poll thread is joined on either path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                stop_read_status_thread();
                remove_all_s19_translate_event_handler();
                remove_all_devinfo_update_event_handler();
                _disposed = true;
            }
        }
        [JsonObject(MemberSerialization.OptIn)]
        public class devInfoData : JsonListableItem
        {
            [JsonProperty(PropertyName = "DEVICE_TYPE")]
            public string _dev_model;
            [JsonProperty(PropertyName = "STATE")]
            public string _dev_status;
            [JsonProperty(PropertyName = "HWID")]
            public string _hwid;
            [JsonProperty(PropertyName = "FWID")]
            public string _fwid;
            [JsonProperty(PropertyName = "HARDWARE_VERSION_NUMBER")]
            public string _hw_version;
            [JsonProperty(PropertyName = "SOFTWARE_VERSION_NUMBER")]
            public string _sw_version;
            [JsonProperty(PropertyName = "BOOTLOADER_VERSION")]
            public string _bootloader_version;
            /// <summary>
            /// Every field except _bootloader_version starts as the protocol types' NA text, so any
            /// read that is skipped or fails still shows a placeholder.
            /// </summary>
            public static devInfoData na_value()
            {
                devInfoData obj = new devInfoData
                {
                    _dev_model = udsString.InstanceNA().Value,
                    _dev_status = udsString.InstanceNA().Value,
                    _hwid = udsByteArray.InstanceNA().ValueString,
                    _fwid = udsString.InstanceNA().ValueString,
                    _hw_version = udsString.InstanceNA().ValueString,
                    _sw_version = udsString.InstanceNA().ValueString,
                };
                return obj;
            }
        }

        public bool startUpdateDevList()
        {
            start_read_status_thread();
            return true;
        }

        public void stopUpdateDevList()
        {
            stop_read_status_thread();
        }
        public class devInfoUpdateEventArgs : EventArgs
        {
            public devInfoData _bcu_info;
        }
        private event EventHandler onDevInfoUpdateEvent;
        private void devinfo_update_notify(devInfoUpdateEventArgs args)
        {
            // There is nothing to do when no handler is attached.
            if (onDevInfoUpdateEvent == null) { return; }

            Delegate[] invokeList = onDevInfoUpdateEvent.GetInvocationList();
            foreach (EventHandler methodSlotDelegate in invokeList)
            {
                // Each handler runs asynchronously on a thread-pool thread, so the poll thread
                // never waits for the UI to update the table.
                methodSlotDelegate.BeginInvoke(this, args, null, null);
            }
        }

        private void remove_all_devinfo_update_event_handler()
        {
            if (onDevInfoUpdateEvent == null) { return; }
            Delegate[] invokeList = onDevInfoUpdateEvent.GetInvocationList();
            if (invokeList.Length == 0) { return; }

            // Removes handlers one by one from a snapshot of the invocation list, so the loop is
            // not affected by its own changes to the event.
            foreach (Delegate methodSlotDelegate in invokeList)
            {
                onDevInfoUpdateEvent -= methodSlotDelegate as EventHandler;
            }
        }
        private void establish_dev_id_name_pair_list()
        {
            if (_host_profile_id_name_pair_list == null) { return; }

            _host_profile_id_name_pair_list.Clear();
            foreach (var profile in models.bcu_model.bcuProfileManager.getInstance().getAllProfiles())
            {
                KeyValuePair<int, string> id_name_pair = new KeyValuePair<int, string>(profile.modelId, profile.modelName);
                _host_profile_id_name_pair_list.Add(id_name_pair);
            }

            // Skipped only when the host list was null; otherwise the slave list is rebuilt too.
            if (_slave_profile_id_name_pair_list == null) { return; }

            _slave_profile_id_name_pair_list.Clear();
            foreach (var slave_profile in models.slave_model.slaveProfileManager.getAllProfiles())
            {
                // Slave profiles with an id of 0x80 or more are left out of the list.
                if (slave_profile.modelId >= 0x80) { continue; }

                KeyValuePair<int, string> id_name_pair = new KeyValuePair<int, string>(slave_profile.modelId, slave_profile.modelName);
                _slave_profile_id_name_pair_list.Add(id_name_pair);
            }
        }

        private void OnDevInfoUpdateEventHandler(object sender, EventArgs e)
        {
            try
            {
                devInfoUpdateEventArgs args = e as devInfoUpdateEventArgs;
                // The event arrives on a thread-pool thread, so the table is updated through an
                // invoke on the control's own thread. The catch discards any exception from this.
                WindowsFormsControlInvoke.Invoke(_lst_table, new Action(() =>
                {
                    if (args._bcu_info == null) { return; }
                    // The copy is taken before the version is parsed, so getLocalBcuInfo returns
                    // the raw release-info string while the table shows the parsed version.
                    _local_bcu_info = args._bcu_info.Copy<devInfoData>();
                    args._bcu_info._sw_version = modules.mode_and_secure_tool.parseVerFromInfo.getVersionFromSystemInfoString(args._bcu_info._sw_version);
                    List<string> value_list = args._bcu_info.get_value_list();
                    _lst_table.setItemRange(value_list);
                }));

            }catch(Exception) { }

        }

        public devInfoData getLocalBcuInfo()
        {
            return _local_bcu_info;
        }
        private void start_read_status_thread()
        {
            // Only one poll thread runs at a time; a second start while one exists does nothing.
            if (_read_status_thread != null) { return; }

            _read_status_thread_running = true;
            _read_status_thread = new Thread(read_status_thread) { IsBackground = true };
            _read_status_thread.Start();
        }

        private void stop_read_status_thread()
        {
            if (_read_status_thread == null) { return; }

            _read_status_thread_running = false;
            // Join blocks the caller until the current poll pass notices the cleared flag. The
            // per-request flag checks in get_bcu_data keep this wait short.
            _read_status_thread.Join();
            _read_status_thread = null;
        }

        private void read_status_thread()
        {
            while (_read_status_thread_running)
            {
                var bcu_data = get_bcu_data();
                // The handler gets its own copy, so later passes cannot change a record that is
                // still being shown.
                devInfoUpdateEventArgs args = new devInfoUpdateEventArgs
                {
                    _bcu_info = bcu_data.Copy<devInfoData>()
                };

                devinfo_update_notify(args);

                Stopwatch sw = Stopwatch.StartNew();
                // Waits about 600 ms between passes in 50 ms steps, so a stop request is seen
                // within one step rather than after the full pause.
                while (sw.ElapsedMilliseconds < 600)
                {
                    if (!_read_status_thread_running) { break; }
                    Thread.Sleep(50);
                }
            }
        }
       
        private devInfoData get_bcu_data()
        {
            devInfoData data = devInfoData.na_value();

            UDSDIDSystemDevIDList uds_dev_id = new UDSDIDSystemDevIDList();
            _uds_comm.Transmit(uds_dev_id);
            // Model and state are set only when the response is positive and its model id matches
            // a host profile; the first match wins. Otherwise both stay NA.
            if(uds_dev_id.isPositiveResponse)
            {
                int bcu_model_id = uds_dev_id.getBCUModelID();
                if(_host_profile_id_name_pair_list != null)
                {
                    foreach(var id_name_pair in _host_profile_id_name_pair_list)
                    {
                        if(id_name_pair.Key == bcu_model_id)
                        {
                            data._dev_model = id_name_pair.Value;
                            data._dev_status = ResourceCulture.GetString("READY");
                            break;
                        }
                    }
                }
            }
            

            // Each later request is skipped once stopping has begun, so a stop waits for at most
            // the request already in progress.
            if (_read_status_thread_running)
            {
                // Each identifier read uses a 400 ms timeout. The value is stored from the request
                // object whether or not the reply was positive.
                UDSDIDBCUFWIDString bcu_fw_id = new UDSDIDBCUFWIDString { TimeOutMs = 400 };
                _uds_comm.TransmitIgnoreHeartFailFlag(bcu_fw_id);
                udsString temp_dev_id = bcu_fw_id.getFwidString();
                data._fwid = temp_dev_id.ValueString;
            }

            if(_read_status_thread_running)
            {
                UDSDIDBCUHWIDString bcu_hw_id = new UDSDIDBCUHWIDString { TimeOutMs = 400 };
                _uds_comm.TransmitIgnoreHeartFailFlag(bcu_hw_id);
                var temp_hw_id = bcu_hw_id.getHwidString();
                data._hwid = temp_hw_id.ValueString;
            }

            if (_read_status_thread_running)
            {
                UDSDIDBCUHWVersionString hw_version_id = new UDSDIDBCUHWVersionString { TimeOutMs = 400 };
                _uds_comm.TransmitIgnoreHeartFailFlag(hw_version_id);
                udsString temp_hw_version = hw_version_id.getHWVersionString();
                // The raw hardware version is passed through the shared map before it is stored.
                data._hw_version = _hw_ver_map.getHwVersionStr(temp_hw_version.ValueString);
            }

            if (_read_status_thread_running)
            {
                UDSDIDBCUReleaseInfoString sw_release_id = new UDSDIDBCUReleaseInfoString { TimeOutMs = 400 };
                _uds_comm.TransmitIgnoreHeartFailFlag(sw_release_id);
                udsString sw_release_str = sw_release_id.getReaseInfoString();
                data._sw_version = sw_release_str.ValueString;
            }

            if (_read_status_thread_running)
            {
                UDSDIDBCUFwAddressSpace address_space_read = new UDSDIDBCUFwAddressSpace();
                _uds_comm.TransmitIgnoreHeartFailFlag(address_space_read);
                if (address_space_read.isPositiveResponse)
                {
                    int address_space = address_space_read.getFwAddressSpace();
                    // Address space 0 copies the software version read just above into the
                    // bootloader field, so this read must stay after the release-info read. Any
                    // other value, or a negative reply, leaves the field empty.
                    if (address_space == 0)
                    {
                        data._bootloader_version = data._sw_version;
                    }
                    else
                    {
                        data._bootloader_version = string.Empty;
                    }
                }
                else
                {
                    data._bootloader_version = string.Empty;
                }
            }
            return data;
        }

        public bool isBurnThreadAlive
        {
            // False when no burn was ever started or the last one has finished and cleared the
            // field.
            get { Thread burn_thread = _thread_s19_burn; return burn_thread == null ? false : burn_thread.IsAlive; }
        }
        public class S19ThreadParamIn
        {
            public string                    flash_prog_file_path;
            public EventHandler             translate_notify_handler;
            public EventHandler             burn_notify_handler;
        }
        public bool startBurnS19(S19ThreadParamIn threaParam)
        {
            // Refuses a second burn while one is running and returns false; the caller must check
            // the result.
            if(isBurnThreadAlive) { return false; }

            // The burn thread is not set as a background thread.
            _thread_s19_burn = new Thread(burn_s19_thread);
            _thread_s19_burn.Start(threaParam);

            return true;
        }

        private void burn_s19_thread(object obj)
        {
            S19ThreadParamIn paramIn = obj as S19ThreadParamIn;
            string s19_file_name = paramIn.flash_prog_file_path;
            EventHandler translate_notify_handler = paramIn.translate_notify_handler;
            EventHandler burn_notify_handler = paramIn.burn_notify_handler;

            // The caller's handler is attached only for this run and removed at the end, so load
            // errors from one run never reach a later caller.
            onS19TranslateEvent += translate_notify_handler;
           
            // The driver image always comes from a fixed JSON file under the application base
            // path, whatever firmware file is chosen.
            string exp_driver_file_path = string.Format("{0}flash_prog_data_json\\fbl_driver_exp.json", Program.appBasePath);

            var s19_data_list = S19Reader.read_data_list_from_s19_or_json_file(s19_file_name, true);
            var drv_data_list = S19Reader.read_data_list_from_json_file(exp_driver_file_path);

            // A null or empty firmware image is checked before the driver image, so only one error
            // is reported per run. The state machine is never started in either case.
            if (s19_data_list == null || s19_data_list.Count <= 0)
            {
                s19_translate_notify(new S19TranslateEventArgs { result = false, err_msg = "S19文件读取失败" });
            }else if(drv_data_list == null || drv_data_list.Count <= 0)
            {
                s19_translate_notify(new S19TranslateEventArgs { result = false, err_msg = "编程驱动读取失败" });
            }
            else
            {
                // The state machine is given this thread's reference and the shared diagnostic
                // connection.
                s19BurnStatePattern burn_state_pattern = new s19BurnStatePattern(_thread_s19_burn, drv_data_list, s19_data_list, _uds_comm);
                burn_state_pattern.onBurnStatusEvent += burn_notify_handler;
                int result;
                do
                {
                    // process() is called repeatedly until it returns a negative value, which ends
                    // the burn.
                    result = burn_state_pattern.process();
                } while (result >=0);
            }
            remove_all_s19_translate_event_handler();
            // Clearing the field is the last step, so startBurnS19 accepts a new burn once this
            // has run.
            _thread_s19_burn = null;
        }

        public class S19TranslateEventArgs : EventArgs {
            public bool result;
            public string err_msg;
        }

        public event EventHandler      onS19TranslateEvent;

        private void s19_translate_notify(S19TranslateEventArgs args)
        {
            if (onS19TranslateEvent == null) { return; }

            Delegate[] invokeList = onS19TranslateEvent.GetInvocationList();
            foreach (EventHandler methodSlotDelegate in invokeList)
            {
                // As with device-info updates, each handler runs asynchronously and does not block
                // the burn thread.
                methodSlotDelegate.BeginInvoke(this, args, null, null);
            }
        }

        private void remove_all_s19_translate_event_handler()
        {
            if (onS19TranslateEvent == null) { return; }
            Delegate[] invokeList = onS19TranslateEvent.GetInvocationList();
            if (invokeList.Length == 0) { return; }

            foreach (Delegate methodSlotDelegate in invokeList)
            {
                onS19TranslateEvent -= methodSlotDelegate as EventHandler;
            }
        }
    }
}
