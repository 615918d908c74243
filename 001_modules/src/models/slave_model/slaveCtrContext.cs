/*
 * Models a sensor sub-board's port profile and the mapping from logical sensor positions to
 * physical channels on that board. portProfileBase is filled from JSON with only the port name and
 * sensor count. Its map is not serialized; one of the setup methods builds it afterwards, from a
 * per-channel type list, as an empty map, or as a one-to-one map. indBrdLrMap stores one myMap
 * entry per logical position, each naming the physical channel it reads, and answers lookups in
 * both directions. check_lrmap_valid confirms that a built map fits the board's sensor count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;

namespace models.slave_model
{
    /// <summary>
    /// Entries are indexed by logical position. realIndNum is the physical channel count the map
    /// was built for, and only the validity check reads it.
    /// </summary>
    public class indBrdLrMap
    {
        public indBrdLrMap(int realNum, int logicNum)
        {
            init(realNum, logicNum);
        }

        /// <summary>
        /// Resets this object in place, so any holder of the same reference also sees an empty map.
        /// </summary>
        internal void clear()
        {
            init(0, 0);
        }

        /// <summary>
        /// Negative counts are clamped to 0. Every logical slot starts as an unassigned entry with
        /// logicPos and realPos of -1 until setLrMap fills it.
        /// </summary>
        protected void init(int realNum, int logicNum)
        {
            realIndNum  = realNum   < 0 ? 0 : realNum;
            logicIndNum = logicNum  < 0 ? 0 : logicNum;
            _map_array  = ClassDeepRepeat.Repeat(myMap.InstanceNA(), logicIndNum);
        }

        #region 属性
        public int realIndNum
        {
            get;
            private set;
        }

        public int logicIndNum
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the live array, not a copy.
        /// </summary>
        public myMap [] map 
        { 
            get
            {
                return _map_array;
            }
        }

        #endregion

        #region 注意：这些接口外部不会使用

        /// <summary>
        /// An out-of-range position yields -1, the same value an unassigned entry holds.
        /// </summary>
        public int getRealPos(int logicPos)
        {
            if (_map_array != null && logicPos >= 0 && logicPos < _map_array.Length)
            {
                return _map_array[logicPos].realPos;
            }
            return -1;
        }

        /// <summary>
        /// An out-of-range position reports nc.
        /// </summary>
        public logicIndMapType getMapType(int logicPos)
        {
            if (_map_array != null && logicPos >= 0 && logicPos < _map_array.Length)
            {
                return _map_array[logicPos].mapType;
            }
            return logicIndMapType.nc;
        }

        /// <summary>
        /// 某一路物理Sensor处于不被使用（不存在映射关系）才返回true
        /// </summary>
        /// <param name="realPos"></param>
        /// <returns></returns>
        public bool isRealPosNc(int realPos)
        {
            if (_map_array == null)
                return false;

            // Linear scan over the logical entries; a channel referenced by any of them counts as
            // in use.
            return !_map_array.Any(x => x.realPos == realPos);
        }

        #endregion

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (var x in _map_array)
            {
                builder.Append(x);
            }

            return builder.ToString();
        }

        // 增加的类型
        public void setLrMap(int logicPos, int realPos, logicIndMapType type)
        {
            _map_array[logicPos].logicPos   = logicPos;
            _map_array[logicPos].realPos    = realPos;
            _map_array[logicPos].mapType    = type;
        }

        /// <summary>
        /// 检查得到的映射表是否是语法正确的。
        /// </summary>
        /// <param name="checkedRealIndNum"></param>
        /// <returns></returns>
        internal bool check_lrmap_valid(int checkedRealIndNum)
        {
            if (_map_array == null)
                return false;

            // A map built for a different channel count is rejected, even if its entries would
            // fit.
            if (realIndNum != checkedRealIndNum)
                return false;

            // Any slot still holding -1 from init fails this test, so every logical position must
            // be assigned; an empty map passes.
            return _map_array // 所有的逻辑位置都必须在实际点位范围之内，不得做删除这一元素的处理。
                    .All(x => x.realPos >= 0 &&
                              x.realPos < checkedRealIndNum);
        }


        /// <summary>
        /// This is a value type, so an element read out of map is a copy, and changing that copy
        /// does not reach the stored array.
        /// </summary>
        public struct myMap
        {
            public int logicPos
            {
                get;
                internal set;
            }

            /// <summary>
            /// 映射到实际位置，-1表示未使用
            /// </summary>
            public int realPos
            {
                get;
                internal set;
            }

            public logicIndMapType mapType
            {
                get;
                internal set;
            }

            /// <summary>
            /// mapType is left at its default value.
            /// </summary>
            public static myMap InstanceNA()
            {
                return new myMap()
                {
                    logicPos = -1,
                    realPos  = -1,
                };
            }

            public override string ToString()
            {
                return string.Format("<{0},{1}, {2}> ", logicPos, realPos, mapType);
            }
        }

        /// <summary>
        /// The constructor replaces this array through init.
        /// </summary>
        myMap[] _map_array = new myMap[0];
    }

    /// <summary>
    /// OptIn means only the members marked JsonProperty, the port name and sensor count, are read
    /// or written; the map has to be rebuilt by a setup method.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class portProfileBase
    {
        /// <summary>
        /// 通讯端口：com1, com2,...
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "port_name")]
        protected string _port_name = null;

        /// <summary>
        /// 子板上Sensor的数量
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "sensor_num")]
        protected int _sensor_num   = 0;

        protected indBrdLrMap _lrmap = new indBrdLrMap(0, 0);

        public indBrdLrMap lrMap
        {
            get { return _lrmap; }
        }

        internal void clear_map()
        {
            _lrmap.clear();
        }

        /// <summary>
        /// lrMapList is indexed by physical channel, and each non-nc entry takes the next logical
        /// position. Example: with sensor_num 3, the list {common, nc, common} maps logical 0 to
        /// real 0 and logical 1 to real 2, with logicIndNum 2. A null list leaves the old map
        /// cleared in place.
        /// </summary>
        internal void setup_lrmap(List<logicIndMapType> lrMapList, int rsId)
        {
            _lrmap.clear();

            if (lrMapList == null)
                return;

            var logicSensorList = lrMapList.Where(x => x != logicIndMapType.nc).ToList();
            _lrmap              = new indBrdLrMap(this._sensor_num, logicSensorList.Count);

            for (int realIndex = 0, logicIndex = 0; realIndex < lrMapList.Count; realIndex++)
            {
                if (lrMapList[realIndex] != logicIndMapType.nc)
                {
                    _lrmap.setLrMap(logicIndex++, realIndex, lrMapList[realIndex]);
                }
            }
        }

        internal List<T> create_lrmap_translate_list<T>(List<byte> lrMapList, int rsId, T reset, T dest)
        {
            // Builds one slot per sensor set to reset, then puts dest at each listed id minus
            // rsId. Example: sensor_num 4, rsId 10 and ids {10, 12} give {dest, reset, dest,
            // reset}. An id below rsId, or at rsId + sensor_num or above, throws
            // ArgumentOutOfRangeException.
            var ret_list = System.Linq.Enumerable.Repeat(reset, _sensor_num).ToList();
            foreach (var d in lrMapList)
            {
                int index = d - rsId;
                ret_list[index] = dest;
            }

            return ret_list;
        }

        internal void setup_empty_lrmap()
        {
            // Keeps the channel count but has no logical positions, which still passes
            // check_lrmap_valid when that count matches.
            _lrmap = new indBrdLrMap(this._sensor_num, 0);
        }
        internal void setup_fake_lrmap()
        {
            // Maps each logical position i straight to physical channel i, all of type common.
            _lrmap = new indBrdLrMap(this._sensor_num, this._sensor_num);
            for (int i = 0; i < _sensor_num; i++)
            {
                _lrmap.setLrMap(i, i, logicIndMapType.common);
            }
        }


        /// <summary>
        /// 检查得到的映射表是否是语法正确的。
        /// </summary>
        /// <returns></returns>
        internal bool check_lrmap_valid()
        {
            if (_lrmap == null)
                return false;

            return _lrmap.check_lrmap_valid(_sensor_num);
        }

        public string portName
        {
            get { return _port_name; }
        }

        public int sensorNumber
        {
            get { return _sensor_num; }
        }
    }

    /// <summary>
    /// 电压/电流通道
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class portProfileVoltage : portProfileBase
    {
        /// <summary>
        /// Gives the type name, port and sensor count, then the map entries in "&lt;logic,real,
        /// type&gt; " form.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(string.Format("{0}, port_name:{1}, sensor_num:{2}",
                                         this.GetType(),
                                         this._port_name,
                                         this._sensor_num));
            if (_lrmap != null)
            {
                builder.Append("| " + _lrmap);
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// 温度通道
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class portProfileTempreture : portProfileBase
    {
        /// <summary>
        /// Uses the same layout as portProfileVoltage.ToString.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(string.Format("{0}, port_name:{1}, sensor_num:{2}",
                                         this.GetType(),
                                         this._port_name,
                                         this._sensor_num));
            if (_lrmap != null)
            {
                builder.Append("| " + _lrmap);
            }

            return builder.ToString();
        }
    }
}
