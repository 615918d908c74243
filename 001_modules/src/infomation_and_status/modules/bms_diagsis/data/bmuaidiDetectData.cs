/*
 * Holds a unit's analog voltage and digital on/off input detection values, and the Bcu subclass
 * adds switch input detection. Factories size each array from the profile's detect counts and fill
 * it with not-available values. Updates then copy a slice of a received response array into an
 * array, starting at a given index, and return the index after that slice for the next call.
 */
using uds_comm;
using DORVORIA.Common;
using models.slave_model;

namespace infomation_and_status.modules.bms_diagsis.data
{
	public class bmuaidiDetectData
	{
		internal udsBool[] _di_detect_arr = new udsBool[] { };
		internal udsIndVoltage[] _ai_detect_arr = new udsIndVoltage[] { };

		public udsBool[] diDetectArray { get { return _di_detect_arr; } }
		public udsIndVoltage[] aiDetectArray { get { return _ai_detect_arr; } }

		public int maxNumOfAiDi
		{
			get
			{
				int max = 0;
				// A null array counts as length 0, and the result is the larger length; for
				// example, 8 DI and 4 AI give 8.
				if (_di_detect_arr != null)
				{
					if (_di_detect_arr.Length > max)
					{
						max = _di_detect_arr.Length;
					}
				}
				if (_ai_detect_arr != null)
				{
					if (_ai_detect_arr.Length > max)
					{
						max = _ai_detect_arr.Length;
					}
				}
				return max;
			}
		}

		/// <summary>
		/// 工厂方法，通过配置文件中获取AIDI数据
		/// </summary>
		/// <param name="bmuProfile"></param>
		/// <returns></returns>
		static internal bmuaidiDetectData createFromProfile(slaveMachineProfile bmuProfile)
		{
			if (bmuProfile == null)
			{
				return null;
			}

			bmuaidiDetectData aidiData = new bmuaidiDetectData()
			{
				_di_detect_arr = ClassDeepRepeat.Repeat(new udsBool(), bmuProfile.diDetectNum),
				_ai_detect_arr = ClassDeepRepeat.Repeat(udsIndVoltage.InstanceNA(), bmuProfile.aiDetectNum),
			};
			return aidiData;
		}

		protected int update_bool_data_status_tool<T>(T[] statusArray, int startId, T[] localArray, T naValue)
		{
			// With no target array nothing changes and startId is returned.
			if (localArray == null)
			{
				return startId;
			}

			// Unlike the hss tool, missing input resets every slot to naValue, and startId is
			// returned unchanged.
			if (statusArray == null)
			{
				for (int i = 0; i < localArray.Length; ++i)
				{
					localArray[i] = naValue.Copy();
				}
				return startId;
			}
			// Example: statusArray length 5, startId 2 and localArray length 4 give setNumber 3.
			// local[0..2] take statusArray[2..4], local[3] becomes naValue, and the result is 5.
			int setNumber = statusArray.Length - startId;
			if (setNumber > localArray.Length)
			{
				setNumber = localArray.Length;
			}
			ClassArrayDeepCopy.DeepCopy(statusArray, startId, localArray, 0, setNumber);
			// Slots the input did not reach are set to naValue, so no old reading remains.
			for (int i = setNumber; i < localArray.Length; ++i)
			{
				localArray[i] = naValue.Copy();
			}
			return startId + setNumber;
		}

		/// <summary>
		/// 更新di的数据，并返回原始下标还剩下多少，用于下一轮填充
		/// </summary>
		/// <param name="statusArray">接收到的原始数据数组，我们需要保证ai数组从头开始放，我们能接收的有限，多出的想办法搞到它的内部数组外面</param>
		/// <param name="startId">接收到的原始数据，从哪个位置开始是给ai的</param>
		/// <returns></returns>
		internal int update_di_data_status(udsBool[] statusArray, int startId)
		{
			// 说明：本类内部 _di_detect_arr 为从0开始的数组，statusArray是和DID响应中ECU直接收到的数据，所以,找寻一处不变的地方，进行-start的赋值
			return update_bool_data_status_tool(statusArray, startId, _di_detect_arr, new udsBool());
		}

		/// <summary>
		/// 更新ai的数据，并返回原始下标还剩下多少，用于下一轮填充
		/// </summary>
		/// <param name="statusArray">接收到的原始数据数组，我们需要保证ai数组从头开始查，我们能接收的有限，多出的想办法搞到它的内部数组外面</param>
		/// <param name="startId">接收到的原始数据，从哪个位置开始是给ai的</param>
		/// <returns></returns>
		internal int update_ai_data_status(udsIndVoltage[] statusArray, int startId)
		{
			// 说明：本类内部 _ai_detect_arr 为从0开始的数组，statusArray是和DID响应中ECU直接收到的数据，所以,找寻一处不变的地方，进行-start，startId的赋值
		return	update_bool_data_status_tool(statusArray, startId, _ai_detect_arr, udsIndVoltage.InstanceNA());
		}
	}

	public class bcuaidiDetectData : bmuaidiDetectData
	{
		internal udsBool[] _sw_detect_arr = new udsBool[] { };
		public udsBool[] swDetectArray { get { return _sw_detect_arr; } }

		public int maxNumOfAiDiSw
		{
			get
			{
				//先算上面的两个，ai和di
				int max = maxNumOfAiDi;

				//再比较sw的值，如果对的话
				if (_sw_detect_arr != null)
				{
					if (_sw_detect_arr.Length > max)
					{
						max = _sw_detect_arr.Length;
					}
				}
				return max;
			}
		}

		/// <summary>
		/// Works like the base factory and adds the switch array, sized by swDetectNum.
		/// </summary>
		static internal bcuaidiDetectData createFromProfile(models.bcu_model.bcuProfile bcuProfile)
		{
			if (bcuProfile == null)
			{
				return null;
			}

			bcuaidiDetectData aidiData = new bcuaidiDetectData()
			{
				_di_detect_arr = ClassDeepRepeat.Repeat(new udsBool(), bcuProfile.diDetectNum),
				_sw_detect_arr = ClassDeepRepeat.Repeat(new udsBool(), bcuProfile.swDetectNum),
				_ai_detect_arr = ClassDeepRepeat.Repeat(udsIndVoltage.InstanceNA(), bcuProfile.aiDetectNum),
			};
			return aidiData;
		}

		/// <summary>
		/// Fills the switch array through the shared tool; the returned index goes to the next
		/// consumer of the same response.
		/// </summary>
		internal int update_sw_data_status(udsBool[] statusArray, int startID)
		{
			// 说明：本类内部 _sw_detect_arr 为从0开始的数组，statusArray是和DID响应中ECU直接收到的数据，所以,找寻一处不变的地方，进行-start，startId的赋值
			return update_bool_data_status_tool(statusArray, startID, _sw_detect_arr, new udsBool());
		}
	}
}
