/*
 * Polls the controller's real-time state and hands each decoded group to subscribers through a
 * separate event: controller time, basic state, cell voltage and temperature peaks, and active
 * wake-up sources. The caller passes a udsCmdList to update, which reads each group in a fixed
 * order and raises the matching event synchronously on the calling thread. setRtcTime is the only
 * method here that writes to the controller; it sends one command through the shared UDSComm. The
 * event-args classes below carry the decoded values to handlers, which cast EventArgs back to the
 * matching type.
 */
using System;
using System.Collections.Generic;
using uds_comm;

namespace modules.realtime_infomation
{
    public class realTimeInfomationData
    {
        /// <summary>
        /// The queries whose results update reads back, each with its own timeout in milliseconds.
        /// The peak queries appear twice, once with the max id and once with the min id, matching
        /// the four peak reads in update_peak_data.
        /// </summary>
        public static List<UDSCommandBase> localCmdList { get; private set; }
            = new List<UDSCommandBase>()
            {
                new UDSDIDBCUStateInfomationTime{ TimeOutMs = 400u },
                new UDSDIDQueryBCUBasicState{ TimeOutMs = 600u },
                new UDSDIDQueryIndVoltagePeak_Array(UDSDIDQueryIndVoltagePeak_Array.EnumID.high){ TimeOutMs = 600u },
                new UDSDIDQueryIndVoltagePeak_Array(UDSDIDQueryIndVoltagePeak_Array.EnumID.low){ TimeOutMs = 600u },
                new UDSDIDQueryIndTempreturePeak(UDSDIDQueryIndTempreturePeak.EnumID.high){ TimeOutMs = 600u },
                new UDSDIDQueryIndTempreturePeak(UDSDIDQueryIndTempreturePeak.EnumID.low){ TimeOutMs = 600u },
                new UDSDIDAwakeStatusList{ TimeOutMs = 600u }
            };

        public realTimeInfomationData(UDSComm udsComm)
        {
            _uds_comm = udsComm;
        }

        /// <summary>
        /// Detaches every subscriber from the four events when this object is finalized.
        /// </summary>
        ~realTimeInfomationData()
        {
            rm_all_rti_bcu_dt_event_handler();
            remove_all_rti_bcu_basic_stt_event_handler();
            remove_all_rti_bcu_peak_data_event_handler();
            remove_all_rti_bcu_awake_signal_event_handler();
        }

        /// <summary>
        /// Encodes the DateTime through udsTime1 and sends it as a single set-clock command. The
        /// result is read from isPositiveResponse right after Transmit returns, so it is true only
        /// when the controller answered positively.
        /// </summary>
        public bool setRtcTime(DateTime dtValue)
        {
            udsTime1 udst;
            udst = new udsTime1();
            udst.setValue(dtValue);
            UDSDIDSetRTC cmd = new UDSDIDSetRTC(udst.Value) { TimeOutMs = 600u };
            _uds_comm.Transmit(cmd);
            return cmd.isPositiveResponse;
        }

        UDSComm _uds_comm;

        /// <summary>
        /// Each step builds its own event args and raises its event before the next step starts, so
        /// handlers always see time, then basic state, then peaks, then wake-up sources. An
        /// exception thrown by a handler leaves this method and skips the later steps.
        /// </summary>
        public void update(udsCmdList cmdList)
        {
            update_bcu_time(cmdList);
            update_bcu_basic_stt(cmdList);
            update_peak_data(cmdList);
            update_awake_signal(cmdList);
        }

        public event EventHandler onRtiBcuDateTimeEvent;
        /// <summary>
        /// Removes each delegate in the invocation list one at a time; once all are removed the
        /// event is null, and the early return covers an event with no subscribers.
        /// </summary>
        public void rm_all_rti_bcu_dt_event_handler()
        {
            if (onRtiBcuDateTimeEvent == null) return;
            foreach (Delegate del in onRtiBcuDateTimeEvent.GetInvocationList())
            {
                onRtiBcuDateTimeEvent -= del as EventHandler;
            }
        }

        /// <summary>
        /// Calls every subscriber in turn with this object as sender. The other three notify
        /// methods below work the same way for their own events.
        /// </summary>
        void rti_bcu_dt_notify(EventArgs args)
        {
            if (onRtiBcuDateTimeEvent == null) return;
            foreach (Delegate del in onRtiBcuDateTimeEvent.GetInvocationList())
            {
                (del as EventHandler)(this, args);
            }
        }

        public event EventHandler onRtiBcuBasicStateEvent;
        public void remove_all_rti_bcu_basic_stt_event_handler()
        {
            if (onRtiBcuBasicStateEvent == null) return;
            foreach (Delegate del in onRtiBcuBasicStateEvent.GetInvocationList())
            {
                onRtiBcuBasicStateEvent -= del as EventHandler;
            }
        }

        void rti_bcu_basic_stt_notify(bcuBasicStateEventArgs args)
        {
            if (onRtiBcuBasicStateEvent == null) return;
            foreach (Delegate del in onRtiBcuBasicStateEvent.GetInvocationList())
            {
                (del as EventHandler)(this, args);
            }
        }

        public event EventHandler onRtiBcuPeakDataEvent;
        public void remove_all_rti_bcu_peak_data_event_handler()
        {
            if (onRtiBcuPeakDataEvent == null) return;
            foreach (Delegate del in onRtiBcuPeakDataEvent.GetInvocationList())
            {
                onRtiBcuPeakDataEvent -= del as EventHandler;
            }
        }

        void rti_bcu_peak_data_notify(bcuPeakdataEventArgs args)
        {
            if (onRtiBcuPeakDataEvent == null) return;
            foreach (Delegate del in onRtiBcuPeakDataEvent.GetInvocationList())
            {
                (del as EventHandler)(this, args);
            }
        }

        public event EventHandler onRtiBcuAwakeSignalEvent;
        public void remove_all_rti_bcu_awake_signal_event_handler()
        {
            if (onRtiBcuAwakeSignalEvent == null) return;
            foreach (Delegate del in onRtiBcuAwakeSignalEvent.GetInvocationList())
            {
                onRtiBcuAwakeSignalEvent -= del as EventHandler;
            }
        }

        void rti_bcu_awake_signal_notify(awakeSignalStatusEventArgs args)
        {
            if (onRtiBcuAwakeSignalEvent == null) return;
            foreach (Delegate del in onRtiBcuAwakeSignalEvent.GetInvocationList())
            {
                (del as EventHandler)(this, args);
            }
        }

        /// <summary>
        /// A new command object of the same type is passed to cmdList.getCommandResponse, and its
        /// getters are read after that call, so the time values come from whatever that call puts
        /// into it.
        /// </summary>
        void update_bcu_time(udsCmdList cmdList)
        {
            UDSDIDBCUStateInfomationTime cmd = new UDSDIDBCUStateInfomationTime();
            cmdList.getCommandResponse(cmd);
            bcuTimeDataStruct bkdt = new bcuTimeDataStruct()
            {
                _sys_time = cmd.getDateTime(),
                _run_time = cmd.getRunTime()
            };

            realTimeInfoMationEventArgs rargs = new realTimeInfoMationEventArgs { bcu_time_data = bkdt };
            rti_bcu_dt_notify(rargs);
        }

        void update_bcu_basic_stt(udsCmdList cmdList)
        {
            // The same pattern for basic state. The args carry soh, voltage delta and temperature
            // delta too, even though not every subscriber shows them.
            UDSDIDQueryBCUBasicState cmd = new UDSDIDQueryBCUBasicState() { TimeOutMs = 600u };
            cmdList.getCommandResponse(cmd);
            bcuBasicStateEventArgs args = new bcuBasicStateEventArgs()
            {
                soc = cmd.getSoc(),
                soh = cmd.getSoh(),
                vol = cmd.getVoltage(),
                curr = cmd.getCurrent(),
                vol_delta = cmd.getVoltageDelta(),
                tmp_delta = cmd.getTempretureDelta()
            };
            rti_bcu_basic_stt_notify(args);
        }

        protected void update_peak_data(udsCmdList cmdList)
        {
            // All four peak fields are always filled here, so subscribers that check these fields
            // for null never find null when the args come from this method.
            bcuPeakdataEventArgs args = new bcuPeakdataEventArgs();

            UDSDIDQueryIndVoltagePeak_Array cmd_max = new UDSDIDQueryIndVoltagePeak_Array(UDSDIDQueryIndVoltagePeak_Array.EnumID.high);
            UDSDIDQueryIndVoltagePeak_Array cmd_min = new UDSDIDQueryIndVoltagePeak_Array(UDSDIDQueryIndVoltagePeak_Array.EnumID.low);
            UDSDIDQueryIndTempreturePeak cmd_temp_max = new UDSDIDQueryIndTempreturePeak(UDSDIDQueryIndTempreturePeak.EnumID.high);
            UDSDIDQueryIndTempreturePeak cmd_temp_min = new UDSDIDQueryIndTempreturePeak(UDSDIDQueryIndTempreturePeak.EnumID.low);

            cmdList.getCommandResponse(cmd_max);
            cmdList.getCommandResponse(cmd_min);
            cmdList.getCommandResponse(cmd_temp_max);
            cmdList.getCommandResponse(cmd_temp_min);

            // Only element 0 of each peak response is used: its value and the index that goes with
            // it. For example, the max-voltage query yields a single highest cell voltage together
            // with that cell's index.
            args._vol_high = new infomation_and_status.modules.system_overview.batterySystemPeakDataVol(cmd_max.getVoltage(0), cmd_max.getIndex(0));
            args._vol_low = new infomation_and_status.modules.system_overview.batterySystemPeakDataVol(cmd_min.getVoltage(0), cmd_min.getIndex(0));
            args._tmp_high = new infomation_and_status.modules.system_overview.batterySystemPeakDataTmp(cmd_temp_max.getTempreture(0), cmd_temp_max.getIndex(0));
            args._tmp_low = new infomation_and_status.modules.system_overview.batterySystemPeakDataTmp(cmd_temp_min.getTempreture(0), cmd_temp_min.getIndex(0));

            rti_bcu_peak_data_notify(args);
        }

        void update_awake_signal(udsCmdList cmdList)
        {
            // The response's udsBool list is converted into readable source names by the
            // awakeSignalStatusEventArgs constructor.
            UDSDIDAwakeStatusList cmd = new UDSDIDAwakeStatusList();
            cmdList.getCommandResponse(cmd);
            awakeSignalStatusEventArgs args = new awakeSignalStatusEventArgs(cmd.getList());
            rti_bcu_awake_signal_notify(args);
        }
    }

    public class realTimeInfoMationEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the controller system time and run time read in update_bcu_time.
        /// </summary>
        public bcuTimeDataStruct bcu_time_data;
    }

    public class bcuBasicStateEventArgs : EventArgs
    {
        public udsSOCSOH soc;
        public udsSOCSOH soh;
        public udsVoltage2 vol;
        public udsCurrent_100mA curr;
        public udsIndVoltage vol_delta;
        public udsTempreture tmp_delta;
    }

    public class bcuPeakdataEventArgs : EventArgs
    {
        public infomation_and_status.modules.system_overview.batterySystemPeakDataVol _vol_high;
        public infomation_and_status.modules.system_overview.batterySystemPeakDataVol _vol_low;
        public infomation_and_status.modules.system_overview.batterySystemPeakDataTmp _tmp_high;
        public infomation_and_status.modules.system_overview.batterySystemPeakDataTmp _tmp_low;
    }

    public class awakeSignalStatusEventArgs : EventArgs
    {
        /// <summary>
        /// The position of each member is the index of its flag in the response list, and each
        /// Description is the text shown for that source.
        /// </summary>
        public enum EnumId
        {
            [System.ComponentModel.Description("KL15")]
            on_awake_status_id,
            [System.ComponentModel.Description("OBC")]
            obc_awake_status_id,
            [System.ComponentModel.Description("DCC")]
            dcc_awake_status_id,
            [System.ComponentModel.Description("RTC")]
            rtc_awake_status_id,
            [System.ComponentModel.Description("CP")]
            cp_awake_status_id,
            [System.ComponentModel.Description("CAN")]
            can_awake_status_id
        };

        /// <summary>
        /// Left empty when the response list is null or empty, or when no valid flag is set.
        /// </summary>
        private List<String> _awake_src_list = new List<string>();

        public List<string> awakeSourceList
        {
            get { return _awake_src_list; }
        }

        /// <summary>
        /// Walks the flags by position and adds the Description of each valid flag that is set. For
        /// example, the list [true, false, true] with every entry valid gives "KL15", "DCC".
        /// </summary>
        public awakeSignalStatusEventArgs(IList<udsBool> array)
        {
            // The number of enum members limits the loop, so response entries beyond the sixth are
            // ignored, and a shorter list is read only as far as it goes.
            int cnt = Enum.GetValues(typeof(EnumId)).Length;
            if (array == null || array.Count <= 0) return;
            for (int i = 0; i < cnt && i < array.Count; i++)
            {
                // Entries whose data is not valid are skipped and never count as active.
                if (!array[i].isDataOk) continue;
                if ((bool)array[i].value)
                {
                    EnumId id = (EnumId)i;
                    _awake_src_list.Add(support.enumextension.EnumExtension.Description(id));
                }
            }
        }
    }
}
