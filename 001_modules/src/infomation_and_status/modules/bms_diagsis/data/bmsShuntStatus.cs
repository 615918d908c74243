/*
 * Holds the four values of the shunt-status reply: current, temperature, filter-range current and
 * zero-calibration current. update takes the reply for the command in localCmdList from the given
 * udsCmdList and stores each value. The public properties read straight through to the private
 * holder.
 */
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsShuntStatus
    {
        /// <summary>
        /// Runs once for the type; all instances share the list.
        /// </summary>
        static bmsShuntStatus()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDShuntStatus() {TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmsShuntStatus()
        {
            _status_data = new shuntStatusData();
        }

        /// <summary>
        /// 用于更新数据的接口。
        /// </summary>
        /// <param name="cmdList"></param>
        public void update(udsCmdList cmdList)
        {
            UDSDIDShuntStatus _status = new UDSDIDShuntStatus();
            cmdList.getCommandResponse(_status);
            // Values are stored as returned with no reset. Each property holds the invalid marker
            // until the first update, and after that the value from the latest reply.
            _status_data._current = _status.getCurrent();
            _status_data._tempreture = _status.getTempreture();
            _status_data._current_filter_range = _status.getFilterRangeCurrent();
            _status_data._current_zero_calibrate = _status.getZeroCalibrateCurrent();
        }
        /// <summary>
        /// 电流值（100mA）
        /// </summary>
        public udsCurrent_100mA current{ get { return _status_data._current;}}
        /// <summary>
        /// 温度（度）
        /// </summary>
        public udsTempreture tempreture{ get { return _status_data._tempreture;}}
        /// <summary>
        /// 电流值（100mA）
        /// </summary>
        public udsCurrent_100mA filterRangeCurrent{ get { return _status_data._current_filter_range;}}
        /// <summary>
        /// 电流值（100mA）
        /// </summary>
        public udsCurrent_100mA zeroCalibrateCurrent{ get { return _status_data._current_zero_calibrate;}}

        /// <summary>
        /// 内部类型实现
        /// </summary>
        internal class shuntStatusData
        {
            /// <summary>
            /// 电流值（100mA）
            /// </summary>
            internal udsCurrent_100mA _current = udsCurrent_100mA.InstanceNA();
            /// <summary>
            /// 温度（度）
            /// </summary>
            internal udsTempreture _tempreture = udsTempreture.InstanceNA();
            /// <summary>
            /// 电流值（100mA）
            /// </summary>
            internal udsCurrent_100mA _current_filter_range = udsCurrent_100mA.InstanceNA();
            /// <summary>
            /// 电流值（100mA）
            /// </summary>
            internal udsCurrent_100mA _current_zero_calibrate = udsCurrent_100mA.InstanceNA();
        }

        /// <summary>
        /// Readonly, so the holder object stays the same for the life of the instance; only its
        /// fields change.
        /// </summary>
        private readonly shuntStatusData _status_data;
    }
}
