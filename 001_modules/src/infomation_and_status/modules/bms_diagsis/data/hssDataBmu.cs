/*
 * Holds switch channel readings for one unit, where each channel is an hssValue with a voltage, a
 * current and an on/off state. A factory sizes the channel array from a profile and fills every
 * slot with not-available values. The update methods then overwrite one quantity at a time from a
 * flat response array. Each update takes a start index into that array and returns the index just
 * past the entries it used, so callers chain the calls and pass each result into the next one.
 * hssDataBcu uses the same updates on one combined array of hssNum + lssNum channels.
 */
using DORVORIA.Common;
using models.slave_model;
using System.Collections.Generic;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.bms_diagsis.data
{
    public class hssDataBmu
    {
        protected int _model_id;
        protected string _model_name;
        protected int _hss_num;

        /// <summary>
        /// Channel slots are indexed from 0, and the length of this array, not hssNum, bounds every
        /// update loop.
        /// </summary>
        protected hssValue[] _hlss_data_array;

        public hssDataBmu()
        {
            // An empty array rather than null, so hlssDataList and the update methods see zero
            // channels on an instance made without a profile.
            _hlss_data_array = new infomation_and_status.modules.bms_diagsis.data.hssDataBmu.hssValue[0]; //先进行初始化的操作，空的对象
        }
        public int modelId { get { return _model_id; } }

        public string modelName { get { return _model_name; } }

        public int hssNum { get { return _hss_num; } }

        /// <summary>
        /// 高低压数据列表,这个类型用的时候一定是list.
        /// </summary>
        public List<hssValue> hlssDataList
        {
            get
            {
                // A new list is built on each call and holds the same hssValue objects as the
                // array, so editing an element changes the stored data but adding or removing list
                // items does not.
                List<hssValue> ret_list = new List<hssValue>();
                if (_hlss_data_array==null)
                {
                    return ret_list;
                }
                ret_list.AddRange(_hlss_data_array);
                return ret_list;
            }
        }

        /// <summary>
        /// 工厂方法
        /// </summary>
        /// <param name="profile"> 需要是配置文件里面的profile.不能是别的非空的东西 </param>
        /// <returns></returns>
        internal static hssDataBmu createFromProfile(slaveMachineProfile profile)
        {
            if (profile == null)
            {
                return null;
            }

            hssDataBmu hssData = new hssDataBmu() {
                _model_id = profile.modelId,
                _model_name = profile.modelName ,
                _hss_num = profile.hssNum
            };
            // An hssNum of 0 gives an empty array, and a negative count makes the array creation
            // throw.
            hssData._hlss_data_array = new hssValue[hssData._hss_num];
            for (int i = 0; i < hssData._hlss_data_array.Length; ++i)
            {
                // Each slot gets Copy() of a not-available template.
                hssData._hlss_data_array[i] = hssValue.InstanceNA().Copy();
            }
            return hssData;
        }

        /// <summary>
        /// 高低压的通用数组更新 工具
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="setArray"> 一般是数采里面从0开始的所有的下标 </param>
        /// <param name="startId"> 一般是指高压的last_id 或者 低压的last_id </param>
        /// <param name="localArray"> 高或者低压里面的一个东西，比如_hlss_data_array 的s 一种东西 </param>
        /// <param name="invValue"> 不可用的数值 </param>
        /// <returns> 返回 当前更新 到 的下标的最后一个，拿去做下一轮的last_id</returns>
        protected int update_hss_data_tool<T>(T[] setArray,int startId, T[] localArray,T invValue)
        {
            // With no data or no target, nothing is written and startId is returned unchanged, so
            // a chained caller continues from the same index.
            if (setArray==null || localArray == null)
            {
                return startId;
            }

            // The input is already used up to its end, so the local array is left as it is and
            // startId is returned.
            if (startId >= setArray.Length)
            {
                return startId;
            }
            // Takes as many entries as remain, capped at the local length. Example: setArray
            // length 10, startId 4 and localArray length 4 give setSize 6, capped to 4, which
            // copies setArray[4..7] and returns 8. With localArray length 8, setSize stays 6,
            // local[6] and local[7] stay invalid, and the result is 10.
            int setSize = setArray.Length - startId;
            if (setSize > (localArray.Length))
            {
                setSize = localArray.Length;
            }
            // Every slot is reset first, so channels beyond the received data read as invValue
            // instead of keeping old values.
            for (int i = 0; i < localArray.Length; ++i)
            {
                localArray[i] = invValue.Copy();
            }
            for (int j = 0; j < setSize; ++j)
            {
                localArray[j] = setArray[j + startId].Copy();
            }
            return (setSize+startId);
        }

        /// <summary>
        /// 更新高低压的导通状态
        /// </summary>
        /// <param name="sttArray"></param>
        /// <param name="startId"></param>
        /// <returns></returns>
        internal int upate_hss_data_status(udsBool[] sttArray, int startId)
        {
            if (_hlss_data_array==null || sttArray == null)
            {
                return startId;
            }

            // A scratch array sized to the channel count: the tool writes into it, then each entry
            // goes onto the matching channel's conduction status.
            udsBool[] localSttArray = ClassDeepRepeat.Repeat(new udsBool(), _hlss_data_array.Length);
            startId=update_hss_data_tool(sttArray,startId,localSttArray,new udsBool());//导通状态在传回来的高低压数组里面存的位置
            for (int i = 0; i < localSttArray.Length; ++i)
            {
                _hlss_data_array[i]._conduction_status = localSttArray[i].Copy() ;
            }
            return startId;
        }

        internal int update_hss_data_voltage(udsIndVoltage[] volArray,int startId)
        {
            if (_hlss_data_array==null|| volArray==null)
            {
                return startId;
            }
            // Follows the same path as the status update, with a not-available voltage as the
            // filler for channels that volArray does not reach.
            udsIndVoltage[] localSttArray = new udsIndVoltage[_hlss_data_array.Length] ;
            startId = update_hss_data_tool(volArray,startId,localSttArray, udsIndVoltage.InstanceNA());
            for (int i = 0; i < localSttArray.Length; ++i)
            {
                _hlss_data_array[i]._voltage_v =  localSttArray[i];
            }
            return startId;
        }

        internal int update_hss_data_current(udsCurrent_mA[] currentArray, int startId)
        {
            if (_hlss_data_array == null || currentArray == null)
            {
                return startId;
            }
            udsCurrent_mA[] localSttArray = new udsCurrent_mA[_hlss_data_array.Length];
            // The returned index lets the next quantity's update start where the current data
            // ended.
            startId = update_hss_data_tool(currentArray, startId, localSttArray, udsCurrent_mA.InstanceNA());
            for (int i = 0; i < localSttArray.Length; ++i)
            {
                _hlss_data_array[i]._current_a = localSttArray[i];
            }
            return startId;
        }

        public class hssValue
        {
            public static hssValue InstanceNA()
            {
                hssValue hssvalue = new hssValue()
                {
                    _voltage_v = udsIndVoltage.InstanceNA(),
                    _current_a = udsCurrent_mA.InstanceNA(),
                    _conduction_status = new udsBool()
                };
                return hssvalue;
            }

            public udsIndVoltage _voltage_v = udsIndVoltage.InstanceNA();
            public udsCurrent_mA _current_a = udsCurrent_mA.InstanceNA();
            public udsBool _conduction_status = new udsBool();

            //下面是一些组合

            /// <summary>
            /// 导通状态的字符串
            /// </summary>
            public string conductionStatusString
            {
                get
                {
                    // A not-available state is shown with udsBool's own text; otherwise a
                    // localized conducting or broken-off string comes from ResourceCulture.
                    if (_conduction_status.isDataNa)
                    {
                        return _conduction_status.ToString();
                    }
                    return ((bool)_conduction_status.value)? ResourceCulture.GetString("CONDUCTION"): ResourceCulture.GetString("BREAK_OFF") ;
                }
            }
            public string voltageString {
                get { return _voltage_v.ValueString; }
            }
            public string currentString {
                get { return _current_a.ValueString; }
            }

            //比如cmdlist需要现场的数据的时候，可以用这组字符串

            /// <summary>
            /// 0导通状态，1电流，2电压
            /// </summary>
            public List<string> seqValueStringList{
                get
                {
                    // Built fresh from the three string properties on each call.
                    return new List<string>() {
                        conductionStatusString,
                        currentString,
                        voltageString
                    };
                }
            }
        }
    }

    /// <summary>
    /// Variant that keeps hssNum plus lssNum channels in one array, so the inherited update methods
    /// walk all of them in one pass.
    /// </summary>
    public class hssDataBcu: hssDataBmu
    {
        protected int _lss_num;
        public int lssNum { get { return _lss_num; } }

        /// <summary>
        /// 工厂方法
        /// </summary>
        /// <param name="Profile"> 需要是配置文件里面的profile.不能是别的非空的东西 </param>
        /// <returns></returns>
        internal static hssDataBcu createFromProfile(  models.bcu_model.bcuProfile Profile)
        {
            hssDataBcu hssData = new hssDataBcu()
            {
                _model_id = Profile.modelId,
                _model_name = Profile.modelName,
                _hss_num = Profile.hssNum,
                _lss_num = Profile.lssNum
            };
            // Example: hssNum 4 and lssNum 2 give 6 slots, which the inherited updates fill in
            // index order 0 to 5.
            int totalNum = hssData._hss_num + hssData._lss_num;
            hssData._hlss_data_array = ClassDeepRepeat.Repeat(hssValue.InstanceNA(), totalNum).ToArray() ;
            return hssData;
        }
    }
}
