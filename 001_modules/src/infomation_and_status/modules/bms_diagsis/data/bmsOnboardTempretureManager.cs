/*
 * Splits the on-board temperature reply into the host board's temperatures and the slave boards'
 * temperatures. update takes the reply from the udsCmdList and passes its list to
 * onboardTempretureDataType. That holder blanks both arrays with invalid markers, then gives the
 * first HostObTmpNum entries to the host array and the rest to the slave array from index 0. The
 * invalid list is static and grows to fit longer replies.
 */
using System;
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;
using models.slave_model;
using models.bcu_model;
using System.Linq;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsOnboardTempretureManager
    {
        static bmsOnboardTempretureManager()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDOnboardTempreture() {TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmsOnboardTempretureManager()
        {
            _ob_temp_data = new onboardTempretureDataType();
        }

        /// <summary>
        /// 获取板载温度数据的接口。
        /// </summary>
        /// <returns></returns>
        public udsTempreture[] getSlaveTempreture()
        {
            return _ob_temp_data._slave_ob_tmp_array;
        }

        /// <summary>
        /// 用于保存板载温度数据的结构体。
        /// </summary>
        public onboardTempretureDataType _ob_temp_data;

        /// <summary>
        /// 用于更新数据的接口。
        /// </summary>
        /// <param name="cmdList"></param>
        public void update(udsCmdList cmdList)
        {
            UDSDIDOnboardTempreture ob_temp_arr = new UDSDIDOnboardTempreture();
            cmdList.getCommandResponse(ob_temp_arr);
            udsTempreture[] tmpArr = ob_temp_arr.getTempreture();
            _ob_temp_data.update_data(tmpArr);
        }
        /// <summary>
        /// 板载温度数据存储类型。
        /// </summary>
        public class onboardTempretureDataType
        {
            public onboardTempretureDataType()
            {
                // The host array length is fixed at HostObTmpNum (6); the slave array starts at 64
                // however far the shared invalid list has grown.
                _host_ob_tmp_array = new udsTempreture[HostObTmpNum];
                _slave_ob_tmp_array = new udsTempreture[invTmpArrInitSize];
                Array.Copy(_inv_tmp_array, _host_ob_tmp_array, _host_ob_tmp_array.Length);
                Array.Copy(_inv_tmp_array, _slave_ob_tmp_array, _slave_ob_tmp_array.Length);
            }

            internal void update_data(udsTempreture[] tmpArray)
            {
                if (tmpArray != null && tmpArray.Length > _slave_ob_tmp_array.Length)
                {
                    // The invalid list is static, so growing it here affects every instance; only
                    // this instance's slave array is rebuilt at the reply's length.
                    if (tmpArray.Length > _inv_tmp_array.Length)
                        _inv_tmp_array = Enumerable.Repeat(udsTempreture.InstanceNA(), tmpArray.Length).ToArray();
                    _slave_ob_tmp_array = Enumerable.Repeat(udsTempreture.InstanceNA(), tmpArray.Length).ToArray();
                }
                // Blanking comes before the null check, so a null reply leaves all host and slave
                // temperatures invalid.
                Array.Copy(_inv_tmp_array, _host_ob_tmp_array, _host_ob_tmp_array.Length);
                Array.Copy(_inv_tmp_array, _slave_ob_tmp_array, _slave_ob_tmp_array.Length);
                if (tmpArray == null)
                {
                    return;
                }
                int __len = tmpArray.Length;
                Array.Copy(tmpArray, _host_ob_tmp_array, (__len > _host_ob_tmp_array.Length) ? 
                    _host_ob_tmp_array.Length : __len);

                // E.g. a 20-entry reply: the host takes entries 0–5, slave slots 0–13 take entries
                // 6–19, and slots 14–63 stay invalid. A 4-entry reply leaves host slots 4–5 and
                // the whole slave array invalid.
                if (__len > _host_ob_tmp_array.Length)
                {
                    Array.Copy(tmpArray, _host_ob_tmp_array.Length, _slave_ob_tmp_array, 0, __len - 
                        _host_ob_tmp_array.Length);
                }
            }
            private const int invTmpArrInitSize = 64;
            /// <summary>
            /// 本底温度列表
            /// </summary> 
            public udsTempreture[] _host_ob_tmp_array;
            /// <summary>
            /// Number of leading reply entries treated as the host board's own temperatures.
            /// </summary>
            public const int HostObTmpNum = 6;
            /// <summary>
            /// 从板温度列表
            /// </summary>
            public udsTempreture[] _slave_ob_tmp_array;
            /// <summary>
            /// 正在使用的非法温度值列表（在需要时重新生成列表）
            /// </summary>
             private static udsTempreture[] _inv_tmp_array = Enumerable.Repeat(udsTempreture.InstanceNA(), invTmpArrInitSize).ToArray();
        }
    }
}
