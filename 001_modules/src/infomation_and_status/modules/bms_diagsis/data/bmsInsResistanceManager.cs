/*
 * Tracks insulation-resistance readings together with the shunt current and temperature. update
 * takes both the resistance-list reply and the shunt-status reply from the given udsCmdList,
 * matching the two commands in localCmdList. The resistance list goes through
 * insResistanceDataType, which blanks its array with invalid markers, lays the reply over it and
 * grows for longer replies. The shunt values are stored as returned.
 */
using System;
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using System.Linq;

namespace infomation_and_status.modules.bms_diagsis.data
{
    /// <summary>
    /// 内阻值管理。
    /// </summary>
    public class bmsInsResistanceManager
    {
        public bmsInsResistanceManager()
        {
            _misc_info_data = new insResistanceDataType();
        }

        static bmsInsResistanceManager()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDInsResistance() {TimeOutMs = 400,},
                    new UDSDIDShuntStatus() {TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public insResistanceDataType _misc_info_data;

        public void update(udsCmdList cmdList)
        {
            UDSDIDInsResistance _ir = new UDSDIDInsResistance();
            cmdList.getCommandResponse(_ir);
            udsInsResistance_kohm[] ir = _ir.getList();
            _misc_info_data.update_resistance_array(ir);

            UDSDIDShuntStatus _shunt_status = new UDSDIDShuntStatus();
            cmdList.getCommandResponse(_shunt_status);
            // The shunt values are not reset between updates; each reply simply overwrites them.
            _misc_info_data._shunt_current = _shunt_status.getCurrent();
            _misc_info_data._shunt_tempreture = _shunt_status.getTempreture();
        }
        /// <summary>
        /// 内阻及分流器数据存储类型。
        /// </summary>
        public class insResistanceDataType 
        {
            private const int resistanceArrayInitSize = 32;
           

            public insResistanceDataType()
            {
                // The field initializer for _inv_resistance_array runs before this body, so its
                // 32-entry length is available here.
                _ins_resistence_array = new udsInsResistance_kohm[_inv_resistance_array.Length];
                Array.Copy(_inv_resistance_array, _ins_resistence_array, _ins_resistence_array.Length);
            }

            /// <summary>
            /// 内阻数组
            /// </summary>
            public udsInsResistance_kohm[] _ins_resistence_array;

            /// <summary>
            /// 当前使用的非法值列表，在需要时重建列表对象
            /// </summary>
            private udsInsResistance_kohm[] _inv_resistance_array = Enumerable.Repeat(udsInsResistance_kohm.InstanceNA(), resistanceArrayInitSize).ToArray();

            internal void update_resistance_array(udsInsResistance_kohm[] irArray)
            {
                if (irArray != null && irArray.Length > _ins_resistence_array.Length)
                {//对数值超出范围的值进行处理：
                    _inv_resistance_array = Enumerable.Repeat(udsInsResistance_kohm.
                        InstanceNA(), irArray.Length).ToArray();

                    // After growing, the array is a copy of the reply at the reply's length. The
                    // reset and copy below then write that same length, so every slot comes from
                    // the reply.
                    _ins_resistence_array = irArray.Copy();
                }

                //重置为非法值：
                Array.Copy(_inv_resistance_array, _ins_resistence_array, _ins_resistence_array.Length);

                // A null reply leaves the whole array invalid. A shorter reply fills the front,
                // e.g. 32 slots and 5 readings leave slots 5–31 invalid.
                if (irArray != null)
                {//更新为合法值：
                    Array.Copy(irArray, _ins_resistence_array, irArray.Length);
                }
            }

            /// <summary>
            /// 分流器电流
            /// </summary>
            public udsCurrent_100mA _shunt_current = udsCurrent_100mA.InstanceNA();
            /// <summary>
            /// 分流器温度
            /// </summary>
            public udsTempreture _shunt_tempreture = udsTempreture.InstanceNA();
        }
    }
}
