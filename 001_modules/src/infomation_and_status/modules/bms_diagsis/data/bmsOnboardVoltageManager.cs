/*
 * Splits the on-board voltage reply into the host board's own channels and the slave boards'
 * channels. update takes the reply from the udsCmdList and stores its −5 V reading as returned. It
 * passes the voltage list to onboardVoltageDataType, which blanks both arrays and refills them:
 * the leading entries go to the host array and the rest go to the slave array from index 0. The
 * invalid-marker list is static, so all instances share its growth.
 */
using System;
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using System.Linq;
using models.bcu_model;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsOnboardVoltageManager
    {
        static bmsOnboardVoltageManager()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDOnboardVoltage() {TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmsOnboardVoltageManager()
        {
            _ob_vol_data = new onboardVoltageDataType();
        }

        /// <summary>
        /// 获取板载电压数据的接口。
        /// </summary>
        /// <returns></returns>
        public udsIndVoltage[] getSlaveVoltage()
        {
            // Returns the live slave array; update_data swaps in a new array object when a longer
            // reply makes it grow.
            return _ob_vol_data._slave_ob_vol_array;
        }

        /// <summary>
        /// 板载电压数据
        /// </summary>
        public onboardVoltageDataType _ob_vol_data;

        /// <summary>
        /// 用于更新数据的接口。
        /// </summary>
        /// <param name="cmdList"></param>
        public void update(udsCmdList cmdList)
        {
            //更新主板载电压：
            UDSDIDOnboardVoltage ob_vol_arr = new UDSDIDOnboardVoltage();
            cmdList.getCommandResponse(ob_vol_arr);
            // The −5 V reading is stored as returned and is not reset to the invalid marker
            // between updates.
            _ob_vol_data._minus_5v_vol = ob_vol_arr.getMinus5VVoltage();
            udsIndVoltage[] volArr = ob_vol_arr.getVolgate();
            _ob_vol_data.update_data(volArr);
        }
        /// <summary>
        /// 板载电压数据存储类型。
        /// </summary>
        public class onboardVoltageDataType
        {
            public onboardVoltageDataType()
            {
                bcuProfile prof = bcuProfileManager.getInstance().getProfile();
                // The host channel count is fixed here from the BCU profile's obVoltageList, or 0
                // without a profile; loading a profile later does not change it.
                int bcu_ob_vol_num = (prof!= null) ? 
                (prof.obVoltageList.Count):(0);
                _minus_5v_vol = udsIndVoltageSigned.InstanceNA();

                _host_ob_vol_array = new udsIndVoltage[bcu_ob_vol_num];
                // The slave array starts at the shared invalid list's current length, which is 64
                // unless an earlier reply grew it.
                _slave_ob_vol_array = new udsIndVoltage[_inv_vol_array.Length];
                Array.Copy(_inv_vol_array, _host_ob_vol_array, _host_ob_vol_array.Length);
                Array.Copy(_inv_vol_array, _slave_ob_vol_array, _slave_ob_vol_array.Length);
            }

            internal void update_data(udsIndVoltage[] volArray)
            {
                if (volArray != null && volArray.Length > _inv_vol_array.Length)
                {
                    // Growing replaces the shared static list and this instance's slave array with
                    // new ones of the reply's full length, which is more than the slave part
                    // needs.
                    _inv_vol_array = Enumerable.Repeat(udsIndVoltage.InstanceNA(), volArray.Length).ToArray();
                }
                if (volArray != null && volArray.Length > _slave_ob_vol_array.Length)
                {
                    _slave_ob_vol_array = Enumerable.Repeat(udsIndVoltage.InstanceNA(), volArray.Length).ToArray();
                }
                int __len = (volArray == null) ? (0) : (volArray.Length);
                // Both arrays are blanked before the null check, so a null reply leaves every
                // channel invalid.
                Array.Copy(_inv_vol_array, _host_ob_vol_array, _host_ob_vol_array.Length);
                Array.Copy(_inv_vol_array, _slave_ob_vol_array, _slave_ob_vol_array.Length);
                if (volArray == null)
                {
                    return;
                }
                Array.Copy(volArray, _host_ob_vol_array, (__len > _host_ob_vol_array.Length) ? 
                    _host_ob_vol_array.Length : __len);

                // E.g. 4 host channels and a 10-entry reply: the host takes entries 0–3, slave
                // slots 0–5 take entries 4–9, and the remaining slave slots stay invalid.
                if (__len > _host_ob_vol_array.Length)
                {
                    Array.Copy(volArray, _host_ob_vol_array.Length, _slave_ob_vol_array, 0, __len -
                        _host_ob_vol_array.Length);
                }
            }

            /// <summary>
            /// Starting length of the shared invalid list, and so of a new slave array.
            /// </summary>
            private const int invVolArrInitSize = 64;
            /// <summary>
            /// -5V电压值：
            /// </summary>
            public udsIndVoltageSigned _minus_5v_vol;
            /// <summary>
            /// 本底电压列表
            /// </summary> 
            public udsIndVoltage[] _host_ob_vol_array;
            /// <summary>
            /// 从板电压列表
            /// </summary>
            public udsIndVoltage[] _slave_ob_vol_array;
            /// <summary>
            /// 正在使用的非法电压值列表（在需要时重新生成列表）
            /// </summary>
            private static udsIndVoltage[] _inv_vol_array = ClassDeepRepeat.Repeat(udsIndVoltage.InstanceNA(), invVolArrInitSize);
        }
    }
}
