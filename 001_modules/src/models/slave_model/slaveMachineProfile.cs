/*
 * Holds one measurement unit's profile as read from JSON and combines its per-port sensor maps
 * into one map for the whole unit. Ports are taken in list order throughout. The setup_lrmap_*
 * methods cut a flat list of map entries into one slice per port, let each port build its own map,
 * and then rebuild the merged slave-range map from the port maps. The slave-scope lookups only
 * give meaningful results after one of the setup methods has run. The translate methods cut byte
 * tables per port in the same way and join each port's output into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MetroFramework.Controls;
using System.Windows.Forms;
using models.config_base;
using Newtonsoft.Json;
using models.bcu_model;

namespace models.slave_model
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are read from or written to JSON, so the two
    /// local map fields below never come from the file.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class slaveMachineProfile : JsonConfig_Base
    {
        #region JSON properties

        [JsonProperty(PropertyName = "model_id")]
        protected int _model_id;

        [JsonProperty(PropertyName = "model_name")]
        protected string _model_name;

        [JsonProperty(PropertyName = "hss_out_num")]
        protected int _hss_out_num;

        [JsonProperty(PropertyName = "di_detect_num")]
        protected int _di_detect_num;

        [JsonProperty(PropertyName = "an_detect_num")]
        protected int _an_detect_num;

        /// <summary>
        /// The order of this list sets the order of ports in the merged map and the offset of each
        /// port's sensors.
        /// </summary>
        [JsonProperty(PropertyName = "vol_measure_port_list")]
        protected List<portProfileVoltage> _ind_vol_port_list;

        [JsonProperty(PropertyName = "temp_measure_port_list")]
        protected List<portProfileTempreture> _ind_tmp_port_list;

        [JsonProperty(PropertyName = "hlss_out_data")]
        protected hlssOutMeasureConfig _hlss_out_config;

        #endregion

        #region Local properties

        /// <summary>
        /// Both start as empty (0, 0) maps, so ToString and the lookups have an object before any
        /// setup; every rebuild swaps in a new instance.
        /// </summary>
        protected indBrdLrMap _lrmap_vol_of_slave_range = new indBrdLrMap(0, 0);
        protected indBrdLrMap _lrmap_tmp_of_slave_range = new indBrdLrMap(0, 0);

        #endregion

        #region Propertis for users
        public int modelId
        {
            get { return _model_id; }
        }

        public string modelName
        {
            get { return _model_name; }
        }

        public int hssNum
        {
            get { return _hss_out_num; }
        }

        public int diDetectNum
        {
            get { return _di_detect_num; }
        }

        public int aiDetectNum
        {
            get { return _an_detect_num; }
        }

        /// <summary>
        /// Returns 0 when the JSON left the list out, instead of throwing.
        /// </summary>
        public int vPortNum
        {
            get
            {
                if (_ind_vol_port_list != null)
                    return _ind_vol_port_list.Count;
                else
                    return 0;
            }
        }

        public int tPortNum
        {
            get
            {
                if (_ind_tmp_port_list != null)
                    return _ind_tmp_port_list.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns null for a missing list or an id outside 0..Count-1, so callers must check the
        /// result.
        /// </summary>
        public portProfileVoltage getPortVoltageConfig(int id)
        {
            if (_ind_vol_port_list != null &&
                id >= 0 && id < _ind_vol_port_list.Count)
            {
                return _ind_vol_port_list[id];
            }
            else
            {
                return null;
            }
        }
        public portProfileTempreture getPortTempretureConfig(int id)
        {
            if (_ind_tmp_port_list != null &&
                id >= 0 && id < _ind_tmp_port_list.Count)
            {
                return _ind_tmp_port_list[id];
            }
            else
            {
                return null;
            }
        }

        public override string ToString()
        {
            var str = new StringBuilder();
            // The first line is a separator made of 200 '=' characters.
            str.AppendFormat(@"{0}{1}", new string('=', 200), Environment.NewLine);
            str.AppendFormat(@"{0}, model_id:{1}, model_name:{2}, hss_out_num: {3}, di_detect_num: {4}, ai_detect_num: {5}{6}",
                this.GetType(), _model_id, _model_name, _hss_out_num, _di_detect_num, _an_detect_num, Environment.NewLine);

            if (_lrmap_vol_of_slave_range != null)
            {
                str.AppendFormat(@"Slave range voltage lr map:{0}{1}", _lrmap_vol_of_slave_range, Environment.NewLine);
            }

            if (_lrmap_tmp_of_slave_range != null)
            {
                str.AppendFormat(@"Slave range tempreture lr map:{0}{1}", _lrmap_tmp_of_slave_range, Environment.NewLine);
            }

            if (_ind_vol_port_list != null)
            foreach (var port in _ind_vol_port_list)
            {
                str.AppendFormat("\t{0}{1}", port, Environment.NewLine);
            }

            if (_ind_tmp_port_list != null)
            foreach (var port in _ind_tmp_port_list)
            {
                str.AppendFormat("\t{0}{1}", port, Environment.NewLine);
            }
            return str.ToString();
        }

        #endregion

        #region Logic map functions

        /// <summary>
        /// Clears the merged map first and then each port's map; nothing is rebuilt here, so the
        /// merged map stays empty until a setup call.
        /// </summary>
        internal void clear_lrmap_vol()
        {
            _lrmap_vol_of_slave_range.clear();
            foreach (var port in _ind_vol_port_list)
            {
                port.clear_map();
            }
        }

        internal void clear_lrmap_tmp()
        {
            _lrmap_tmp_of_slave_range.clear();
            foreach (var port in _ind_tmp_port_list)
            {
                port.clear_map();
            }
        }

        /// <summary>
        /// lrMapList must hold at least as many entries as all ports' sensors together, or GetRange
        /// throws. For example, ports with 4 and 6 sensors take entries 0-3 and 4-9 and get board
        /// start indexes 0 and 4.
        /// </summary>
        internal void setup_lrmap_vol(List<logicIndMapType> lrMapList)
        {
            int startIdx = 0;
            var portSubMapList = new List<List<logicIndMapType>>();
            foreach (var port in _ind_vol_port_list)
            {
                var subMap = lrMapList.GetRange(startIdx, port.sensorNumber);
                startIdx += port.sensorNumber;
                portSubMapList.Add(subMap);
            }

            // brdStartIdx is the total sensor count of the earlier ports, so each port's physical
            // indexes follow those of the ports before it.
            int brdStartIdx = 0;
            int idxNew = 0;
            for (; idxNew < portSubMapList.Count; ++idxNew)
            {
                _ind_vol_port_list[idxNew].setup_lrmap(
                    portSubMapList[idxNew], brdStartIdx);
                brdStartIdx += _ind_vol_port_list[idxNew].sensorNumber;
            }

            for (; idxNew < _ind_vol_port_list.Count; ++idxNew)
            {
                _ind_vol_port_list[idxNew].setup_empty_lrmap();
            }

            // This must come after the port maps are set, because the merged map is built from
            // them.
            rebuild_slave_range_lrmap_vol();
        }

        internal void setup_empty_lrmap_vol()
        {
            foreach (var port in _ind_vol_port_list)
            {
                port.setup_empty_lrmap();
            }
            rebuild_slave_range_lrmap_vol();
        }

        /// <summary>
        /// Follows the same pattern as the empty variant: every port sets its own map, then the
        /// merged map is rebuilt from those maps.
        /// </summary>
        internal void setup_fake_lrmap_vol()
        {
            foreach (var port in _ind_vol_port_list)
            {
                port.setup_fake_lrmap();
            }
            rebuild_slave_range_lrmap_vol();
        }

        private void rebuild_slave_range_lrmap_vol()
        {
            // Clearing the old instance before replacing it also empties any map that a caller got
            // earlier through lpMapSlaveVol.
            this._lrmap_vol_of_slave_range.clear();

            var list_of_lrmap = this._ind_vol_port_list.Select(x => x.lrMap).ToList();

            _lrmap_vol_of_slave_range = genSlaveRangeLrMap(list_of_lrmap, realVolIndNum);
        }

        /// <summary>
        /// Uses the same slicing and offsets as setup_lrmap_vol, applied to the temperature ports
        /// and their merged map.
        /// </summary>
        internal void setup_lrmap_tmp(List<logicIndMapType> lrMapList)
        {
            int startIdx = 0;
            var portSubMapList = new List<List<logicIndMapType>>();
            foreach (var port in _ind_tmp_port_list)
            {
                var subMap = lrMapList.GetRange(startIdx, port.sensorNumber);
                startIdx += port.sensorNumber;
                portSubMapList.Add(subMap);
            }

            int brdStartIdx = 0;
            int idxNew = 0;
            for (; idxNew < portSubMapList.Count; ++idxNew)
            {
                _ind_tmp_port_list[idxNew].setup_lrmap(
                    portSubMapList[idxNew], brdStartIdx);
                brdStartIdx += _ind_tmp_port_list[idxNew].sensorNumber;
            }

            for (; idxNew < _ind_tmp_port_list.Count; ++idxNew)
            {
                _ind_tmp_port_list[idxNew].setup_empty_lrmap();
            }

            rebuild_slave_range_lrmap_tmp();
        }

        internal void setup_empty_lrmap_tmp()
        {
            foreach (var port in _ind_tmp_port_list)
            {
                port.setup_empty_lrmap();
            }
            rebuild_slave_range_lrmap_tmp();
        }

        internal void setup_fake_lrmap_tmp()
        {
            foreach (var port in _ind_tmp_port_list)
            {
                port.setup_fake_lrmap();
            }
            rebuild_slave_range_lrmap_tmp();
        }

        private void rebuild_slave_range_lrmap_tmp()
        {
            this._lrmap_tmp_of_slave_range.clear();

            var list_of_lrmap = this._ind_tmp_port_list.Select(x => x.lrMap).ToList();

            _lrmap_tmp_of_slave_range = genSlaveRangeLrMap(list_of_lrmap, realTmpIndNum);
        }
        #region Voltage translate
        /// <summary>
        /// Cuts lrMapTable into one slice per port, using the counts in lbrdNumTable. Each port
        /// turns its slice into a list of T, using reset and dest and an offset equal to the
        /// sensors of the earlier ports. The port lists are joined in port order.
        /// </summary>
        internal List<T> create_lrmap_translate_list_vol<T>(
            List<byte> lbrdNumTable, List<byte> lrMapTable, T reset, T dest)
        {
            // Each port's sensor count sets both the padding length in setup_lrmap_tool and the
            // size of each offset step.
            var rbrdNumList = this._ind_vol_port_list.Select(x => x.sensorNumber).ToList();
            var subMapParamList = setup_lrmap_tool(
                rbrdNumList, lbrdNumTable, lrMapTable);

            int startIdx = 0;
            List<T> rlt = new List<T>();
            for (int idx = 0; idx < subMapParamList.Count; ++idx)
            {
                var list = this._ind_vol_port_list[idx].create_lrmap_translate_list(
                    subMapParamList[idx].lrmap, startIdx, reset, dest);

                rlt.AddRange(list);
                // For example, with ports of 4 and 6 sensors, the second port is called with
                // startIdx 4.
                startIdx += rbrdNumList[idx];
            }
            return rlt;
        }
        #endregion

        #region Tempreture translate
        /// <summary>
        /// Mirrors create_lrmap_translate_list_vol over the temperature ports.
        /// </summary>
        internal List<T> create_lrmap_translate_list_tmp<T>(
            List<byte> lbrdNumTable, List<byte> lrMapTable, T reset,  T dest)
        {
            var rbrdNumList = this._ind_tmp_port_list.Select(x => x.sensorNumber).ToList();
            var subMapParamList = setup_lrmap_tool(
                rbrdNumList, lbrdNumTable, lrMapTable);

            int startIdx = 0;
            List<T> rlt = new List<T>();
            for (int idx = 0; idx < subMapParamList.Count; ++idx)
            {
                var list = this._ind_tmp_port_list[idx].create_lrmap_translate_list(
                    subMapParamList[idx].lrmap, startIdx, reset, dest);

                rlt.AddRange(list);
                startIdx += rbrdNumList[idx];
            }
            return rlt;
        }
        #endregion

        protected class subMapParam
        {
            public subMapParam()
            {
                numofBrdArray = new List<byte>();
                lrmap = new List<byte>();
            }
            public List<byte> numofBrdArray { get; set; }
            public List<byte> lrmap { get; set; }
        }
        /// <summary>
        /// Splits lrMap into consecutive slices whose lengths come from lbrdNumList, then pads with
        /// empty params up to the port count. For example, lbrdNumList [3, 2], a 5-byte lrMap and 3
        /// ports give slices of bytes 0-2, bytes 3-4 and one empty slice.
        /// </summary>
        protected List<subMapParam> setup_lrmap_tool(
           List<int> rbrdNumList, List<byte> lbrdNumList, List<byte> lrMap)
        {
            // A null or empty table means no mapping was given, so every port gets an empty lrmap.
            if (lbrdNumList == null || lbrdNumList.Count <= 0 ||
                lrMap == null || lrMap.Count <= 0)
                return rbrdNumList.Select(x => new subMapParam()).ToList();

            int lrMapStartIdx = 0;
            List<subMapParam> paramList = new List<subMapParam>();
            foreach (var lbrdNum in lbrdNumList)
            {
                var param = new subMapParam()
                {
                    lrmap = lrMap.GetRange(lrMapStartIdx, (int)lbrdNum)
                };

                paramList.Add(param);
                // The sum of lbrdNumList must not go past lrMap.Count, or GetRange throws.
                lrMapStartIdx += lbrdNum;
            }

            // Ports beyond the ones named in lbrdNumList get an empty lrmap.
            for (int idxNew = lbrdNumList.Count; idxNew < rbrdNumList.Count; ++idxNew)
            {
                paramList.Add(new subMapParam());
            }
            return paramList;
        }

        public class subMapParam2
        {
            public subMapParam2()
            {
                numofBrdArray = new List<byte>();
                lrmap = new List<logicIndMapType>();
            }
            public List<byte> numofBrdArray { get; set; }
            public List<logicIndMapType> lrmap { get; set; }
        }
        #endregion

        #region Slave merged information

        /// <summary>
        /// Joins the port maps into one map. Logical indexes are numbered straight through the
        /// ports. Each real position is shifted by the real counts of the earlier ports. For
        /// example, if port A has 4 real and 3 logical entries, then port B's logical 0 becomes
        /// merged logical 3, and its real position p becomes 4 + p.
        /// </summary>
        internal static indBrdLrMap genSlaveRangeLrMap(List<indBrdLrMap> portListMap, int realIndNum)
        {
            int totalLogicNum = 0;
            int totalRealNum = 0;
            int startRealPos = 0;
            int logic_idx = 0;

            // With no ports, the result keeps the given real count and has no logical entries.
            if (portListMap.Count <= 0)
            {
                return new indBrdLrMap(realIndNum, 0);
            }

            foreach (var lrmap in portListMap)
            {
                totalLogicNum += lrmap.logicIndNum;
                totalRealNum += lrmap.realIndNum;
            }

            // The merged map is sized from the port maps' own totals, not from realIndNum.
            var indResult = new indBrdLrMap(totalRealNum, totalLogicNum);

            foreach (var lrmap in portListMap)
            {
                for (int idx = 0; idx < lrmap.logicIndNum; ++idx)
                {
                    var realPos = lrmap.getRealPos(idx);
                    var mapType = lrmap.getMapType(idx);
                    indResult.setLrMap(logic_idx, startRealPos + realPos, mapType);
                    logic_idx++;
                }
                // The offset grows by the port's real count, not its logical count, so physical
                // positions of unmapped sensors stay reserved.
                startRealPos += lrmap.realIndNum;
            }

            return indResult;
        }

        /// <summary>
        /// Returns false as soon as one check fails. Every temperature port and then every voltage
        /// port must be valid on its own. After that, both merged maps must exist and be valid
        /// against the total sensor counts.
        /// </summary>
        internal bool check_lrmap_valid()
        {
            if (_ind_tmp_port_list.Any(x => x.check_lrmap_valid() == false))
                return false;
            if (_ind_vol_port_list.Any(x => x.check_lrmap_valid() == false))
                return false;

            if (_lrmap_vol_of_slave_range == null)
                return false;

            if (_lrmap_vol_of_slave_range.check_lrmap_valid(realVolIndNum) == false)
                return false;

            if (_lrmap_tmp_of_slave_range == null)
                return false;

            if (_lrmap_tmp_of_slave_range.check_lrmap_valid(realTmpIndNum) == false)
                return false;

            return true;
        }

        #endregion

        #region Logic and real transformation

        public indBrdLrMap lpMapSlaveVol
        {
            get
            {
                return _lrmap_vol_of_slave_range;
            }
        }


        public indBrdLrMap lrMapSlaveTmp
        {
            get
            {
                return _lrmap_tmp_of_slave_range;
            }
        }

        public int getRealVolID_SlaveScope(int logicId)
        {
            return _lrmap_vol_of_slave_range.getRealPos(logicId);
        }

        public int getRealTmpID_SlaveScope(int logicId)
        {
            return this._lrmap_tmp_of_slave_range.getRealPos(logicId);
        }

        /// <summary>
        /// The total physical voltage sensor count is the sum of every port's sensorNumber, whether
        /// or not it is mapped.
        /// </summary>
        public int realVolIndNum
        {
            get
            {
                return _ind_vol_port_list.Sum(x => x.sensorNumber);
            }
        }

        public int realTmpIndNum
        {
            get
            {
                return _ind_tmp_port_list.Sum(x => x.sensorNumber);
            }
        }

        /// <summary>
        /// The number of logical voltage indexes in the merged map, or 0 when there is no map.
        /// </summary>
        public int logicVolIndNumSlaveScope
        {
            get
            {
                if (_lrmap_vol_of_slave_range != null)
                    return _lrmap_vol_of_slave_range.logicIndNum;
                else
                    return 0;
            }
        }
        public int logicTmpIndNumSlaveScope
        {
            get
            {
                if (_lrmap_tmp_of_slave_range != null)
                    return _lrmap_tmp_of_slave_range.logicIndNum;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Each call builds a new list, but the list holds the ports' own map objects.
        /// </summary>
        public List<indBrdLrMap> indPortVolLrMapList
        {
            get
            {
                return _ind_vol_port_list.Select(port => port.lrMap).ToList();
            }
        }

        public List<indBrdLrMap> indPortTempLrMapList
        {
            get
            {
                return _ind_tmp_port_list.Select(port => port.lrMap).ToList();
            }
        }

        #endregion

        public hlssOutMeasureConfig hlssOutConfig
        {
            get { return _hlss_out_config; }
        }
    }
}
