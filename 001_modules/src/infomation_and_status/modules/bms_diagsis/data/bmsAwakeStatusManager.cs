/*
 * Keeps the wake-status reply as a public udsBool array that update rebuilds on every call. It
 * starts from 32 default-constructed values, then copies the reply over the front. When the reply
 * is longer than 32, it swaps in statusAry.Copy() instead.
 */
using System.Collections.Generic;
using uds_comm;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using models.slave_model;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class bmsAwakeStatusManager
    {
        static bmsAwakeStatusManager()
        {
            localCmdList = new List<UDSCommandBase>()
                {
                    new UDSDIDAwakeStatusList(){TimeOutMs = 400,},
                };
        }

        public static List<UDSCommandBase> localCmdList { get; private set; }

        public bmsAwakeStatusManager()
        {
            _awake_status_array = ClassDeepRepeat.Repeat(new udsBool(), 32);
        }

        public void update(udsCmdList cmdList)
        {
            // A new array is assigned on each call, so earlier references go stale; a null reply
            // leaves these 32 defaults in place.
            _awake_status_array = ClassDeepRepeat.Repeat(new udsBool(), 32);
            UDSDIDAwakeStatusList statusList = new UDSDIDAwakeStatusList();
            cmdList.getCommandResponse(statusList);

            udsBool[] statusAry = statusList.getList();
            if (statusAry == null)
            {
                return;
            }
            if (statusAry.Length > _awake_status_array.Length)
            {
                _awake_status_array = statusAry.Copy();

                return;
            }
            ClassArrayDeepCopy.DeepCopy(statusAry, _awake_status_array, statusAry.Length);
        }

        public udsBool[] _awake_status_array;
    }
}
