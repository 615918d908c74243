/*
 * Keeps the latest high-voltage measurement reply in an array that starts as 32 invalid-marker
 * slots. update asks the given udsCmdList for the reply to the one command listed in localCmdList,
 * which has a 400 ms timeout. It then passes that reply's voltage array to the nested hvDataType.
 * hvDataType lays the reply over the invalid markers and grows when a longer reply arrives.
 * getHvData hands out the holder itself, so callers read its array directly.
 */
using System;
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using models.bcu_model;
using models.slave_model;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmshvDataManager
    {
        static bmshvDataManager()
        {
            // Runs once for the type, so every instance shares this one list.
            localCmdList = new List<UDSCommandBase>()
            {
                new UDSDIDHVMeasure() {TimeOutMs = 400,},
            };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmshvDataManager()
        {
            _hv_data = new hvDataType();
        }

        /// <summary>
        /// 获取高压采集数据的接口。
        /// </summary>
        /// <returns></returns>
        public hvDataType getHvData()
        {
            return _hv_data;
        }

        public hvDataType _hv_data;

        /// <summary>
        /// 用于更新数据的接口。
        /// </summary>
        /// <param name="cmdList"></param>
        public void update(udsCmdList cmdList)
        {
               UDSDIDHVMeasure __cmd = new UDSDIDHVMeasure();
               cmdList.getCommandResponse(__cmd);
               udsVoltage2[] __v2 = __cmd.getVoltageArray();
               _hv_data.update_array(__v2);
        }
        /// <summary>
        /// 高压采集数据存储类型。
        /// </summary>
        public class hvDataType
        {
            public hvDataType()
            {
                // The field initializer has already set _array_size to 32, so the first allocation
                // holds 32 invalid slots.
                alloc_array_tool(_array_size); 
            }

            public udsVoltage2[] getHvArray()
            {
                return _hv_array;
            }

            /// <summary>
            /// 实例化数组
            /// </summary>
            /// <param name="arrSize"></param>
            void alloc_array_tool(int arrSize)
            {
                _array_size = arrSize;
                _inv_array = ClassDeepRepeat.Repeat(udsVoltage2.InstanceNA(), arrSize);
                _hv_array = new udsVoltage2[arrSize];
                Array.Copy(_inv_array, _hv_array, _hv_array.Length);
            }

            /// <summary>
            /// 用于数据更新的接口
            /// </summary>
            /// <param name="volArray"></param>
            internal void update_array(udsVoltage2[] volArray)
            {
                //如果volarray的大小超过了array的大小，则在此处重建实例。
                if (volArray != null && volArray.Length > _array_size)
                {
                    // Growing replaces both arrays, so a reference taken earlier from getHvArray
                    // keeps pointing at the old array, and the size never shrinks back. E.g. 32
                    // slots and a 40-entry reply give 40 slots, all filled from the reply.
                    alloc_array_tool(volArray.Length);
                    //更新数据：
                    Array.Copy(volArray, _hv_array, _hv_array.Length);     
                }
                else if (volArray != null)
                {
                    //设置为无效值(暂定)
                    Array.Copy(_inv_array, _hv_array, _hv_array.Length);
                    // A shorter or equal reply fills the front: 32 slots and a 10-entry reply
                    // leave slots 10–31 invalid. A null reply skips both branches and keeps the
                    // previous values.
                    Array.Copy(volArray, _hv_array, volArray.Length);
                }
            }

            private int _array_size = 32;
            /// <summary>
            /// 正在使用的非法电压值列表（在需要时重新生成列表）
            /// </summary>
            private udsVoltage2[] _inv_array;

            internal udsVoltage2[] _hv_array;
        }
    }
}
