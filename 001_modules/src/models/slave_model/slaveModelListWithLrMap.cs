/*
 * Holds one shared list of slave module profiles and maps each slave's sensor indices into one
 * global range. The model ids are read from the controller over UDS or given by the caller.
 * updateSlaveList drives the flow: setup_slave_list_tool creates a profile per id and sizes the
 * flat translation tables. Then setup_lrmap_tmp and setup_lrmap_vol read three tables per sensor
 * kind (cumulative per-slave counts, per-board counts, logic-to-real map), validate them against
 * the profiles, split them per slave, hand the slices to the profiles and rebuild the global maps.
 * When the device id list cannot be read, the fake path gives every profile its test mapping
 * instead and the state becomes fake. Public members lock the static syslock, and the protected
 * and private helpers assume it is already held while they rewrite the shared lists and
 * _profile_established.
 */
using uds_comm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace models.slave_model
{
    /// <summary>
    /// Single shared instance obtained through getInstance; the constructor is protected, so other
    /// code either gets that instance or derives from the class.
    /// </summary>
    public class slaveModelListWithLrMap
    {
        /// <summary>
        /// Guards instance creation and every read or rebuild of the profile list, id list,
        /// translate tables, global maps and state; being static, one lock covers all of them.
        /// </summary>
        public static readonly object syslock = new object();

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test inside the lock stops two threads that both saw null from each building
        /// one. It relies on _instance being volatile so no thread sees the reference before the
        /// constructor has finished.
        /// </summary>
        public static slaveModelListWithLrMap getInstance()
        {
            if(_instance == null)
            {
                lock(syslock)
                {
                    if(_instance == null)
                    {    
                        _instance = new slaveModelListWithLrMap();                    
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// constructor 必要動作
        /// </summary>
        protected slaveModelListWithLrMap()
        {
            // Fills the three temperature reader dictionaries; this must happen before any
            // setup_lrmap_tmp call, because the uds_get_lrmap_tmp_* methods index those
            // dictionaries directly.
            init_uds_func_map_dict();

            _uds_comm = UDSComm.getInstance();
            _slave_profile_mgr = new slaveProfileManager();               
            _profile_established = profileEstablishState.no;
            _slave_id_list = new List<int>();

            // Tables start empty here; setup_slave_list_tool later sizes them to the summed real
            // index counts of the profiles it builds.
            _lrmap_translate_table_vol = new List<logicIndMapType>();
            _lrmap_translate_table_tmp = new List<logicIndMapType>();

            _slave_profile_list = new List<slaveMachineProfile>();

            // Empty global maps, so the lrmapGlobal_* getters have an object to return before any
            // list has been built.
            _lrmap_tmp_global = new indBrdLrMap(0, 0);
            _lrmap_vol_global = new indBrdLrMap(0, 0);
        }

        /// <summary>
        /// internal function, DONT USE for general scenario
        /// </summary>
        public slaveMachineProfile getProfile(int index)
        {
            lock(syslock)
            {
                if (_slave_profile_list == null)
                {
                    return null; 
                }

                // A negative index or one past the end gives null rather than an exception, so
                // callers have to test the result.
                if (index < 0 || index >= _slave_profile_list.Count)
                {
                    return null;
                }

                return _slave_profile_list[index];
            }
        }

        /// <summary>
        /// slave model list 可用性，yes代表list完成可使用
        /// 回應都是複製值，確保回應的狀態不會受其它thread影響
        /// setup_lrmap 後決定
        /// </summary>
        public profileEstablishState profileEstablished
        {
            get
            {
                lock(syslock)
                {
                    return _profile_established;
                }
            }
        }

        /// <summary>
        /// 檢查 list的建立否正常
        /// </summary>
        public bool isAvailableEstablishedState
        {
            get
            {
                lock(syslock)
                {
                    // Returns true for the state whose underlying value is zero and for fake, so a
                    // test configuration counts as usable; lrFail and every other state give
                    // false.
                    if (_profile_established == 0)
                    {
                        return true;
                    }

                    if (_profile_established == profileEstablishState.fake)
                    {
                        return true; 
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// slave model id list, 未包含bcu model
        /// </summary>
        public List<int> SlaveModelIDList
        {
            get
            {
                lock(syslock)
                {
                    return _slave_id_list.Copy(); 
                }
            }
        }

        /// <summary>
        /// 目前slave model list的 數量
        /// </summary>
        public int SlaveNumber
        {
            get
            {
                lock(syslock)
                {
                    if (_slave_profile_list == null)
                    {
                        return 0;
                    }

                    return _slave_profile_list.Count; 
                }
            }
        }

        /// <summary>
        /// slave models in order address vol lrmap global 
        /// </summary>
        public indBrdLrMap lrmapGlobal_Voltage
        {
            get
            {
                lock(syslock)
                {
                    return _lrmap_vol_global.Copy(); 
                }
            }
        }

        /// <summary>
        /// slave models in order address tmp lrmap global 
        /// </summary>
        public indBrdLrMap lrmapGlobal_Tempreture
        {
            get
            {
                lock (syslock)
                {
                    return _lrmap_tmp_global.Copy(); 
                }
            }
        }

        /// <summary>
        /// 根據slave id與 voltage ind id取得 ind id
        /// input vio slave id (0 to N-1) & vio id (0 to M-1)
        /// output real vio id (0 to (M0 + M1 + ... + MN-1))
        /// </summary>
        public int getRealVolIndIndex(int slaveID, int indIDofSlave)
        {
            lock(syslock)
            {
                // The _imp variant does the work without taking the lock, so code that already
                // holds syslock can call it directly.
                return get_real_vol_ind_index_imp(slaveID, indIDofSlave); 
            }
        }
        /// <summary>
        /// Walks the profiles in order, adding each earlier slave's realVolIndNum to an offset,
        /// then adds that offset to the slave's own translated index. Example: slaves with 12 and 8
        /// real voltage indices, slaveID 1 and a slave-scope result of 3 give 12 + 3 = 15. A
        /// negative profile result, or a slaveID that is negative or not below the slave count,
        /// gives -1.
        /// </summary>
        protected int get_real_vol_ind_index_imp(int slaveID, int indIDofSlave)
        {
            int offset = 0;
            for (int i = 0; i < _slave_profile_list.Count; i++)
            {
                if (i == slaveID)
                {
                    int newId = _slave_profile_list[i].getRealVolID_SlaveScope(indIDofSlave);
                    if (newId >= 0)
                    {
                        return newId + offset;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    offset += _slave_profile_list[i].realVolIndNum;
                }
            }

            return -1;
        }

        /// <summary>
        /// 根據slave id與 temp ind id取得 ind id
        /// input vio slave id (0 to N-1) & vio id (0 to M-1)
        /// output real vio id (0 to (M0 + M1 + ... + MN-1))
        /// </summary>
        public int getRealTmpIndIndex(int slaveID, int indIDofSlave)
        {
            lock(syslock)
            {
                return get_real_tmp_ind_index_imp(slaveID, indIDofSlave);
            }
        }
        /// <summary>
        /// Same offset walk as the voltage version, but over realTmpIndNum and
        /// getRealTmpID_SlaveScope; temperature counts 4 and 6 with slaveID 1 resolving to 2 give 4
        /// + 2 = 6.
        /// </summary>
        protected int get_real_tmp_ind_index_imp(int slaveID, int indIDofSlave)
        {
            int offset = 0;
            for (int i = 0; i < _slave_profile_list.Count; i++)
            {
                if(i == slaveID)
                {
                    int newId = _slave_profile_list[i].getRealTmpID_SlaveScope(indIDofSlave); 
                    if(newId >= 0)
                    {
                        return newId + offset; 
                    }
                    else
                    {
                        return -1; 
                    }
                }
                else
                {
                    offset += _slave_profile_list[i].realTmpIndNum; 
                }
            }

            return -1;
        }

        /// <summary>
        /// Total real voltage index count over all slaves, which is the length the global voltage
        /// map and the flat voltage table must cover; a null or empty list gives 0.
        /// </summary>
        protected int get_global_range_real_vol_num()
        {
            int num = 0;

            if(_slave_profile_list != null)
            {
                foreach(var profileIt in _slave_profile_list)
                {
                    num += profileIt.realVolIndNum; 
                }
            }

            return num; 
        }
        protected int get_global_range_real_tmp_num()
        {
            int num = 0;

            if (_slave_profile_list != null)
            {
                foreach (var profileIt in _slave_profile_list)
                {
                    num += profileIt.realTmpIndNum;
                }
            }

            return num;
        }

        /// <summary>
        /// True only when every profile reports a valid mapping; an empty profile list gives true,
        /// because All over no elements is true.
        /// </summary>
        protected bool check_lrmap_valid()
        {
            if (_slave_profile_list.All(x => x.check_lrmap_valid()))
            {
                return true; 
            }

            return false; 
        }

        /// <summary>
        /// Clears each profile's voltage map and reads the three voltage tables with up to 3 tries
        /// each. Only when all three arrive and pass validation is the flat table rebuilt from
        /// them; otherwise it keeps its previous contents (all common right after
        /// setup_slave_list_tool), and those are still handed to the profiles. Every path returns
        /// true, so a bad mapping shows up only in check_lrmap_valid.
        /// </summary>
        protected bool setup_lrmap_vol()
        {
            foreach (var profileIt in _slave_profile_list)
            {
                profileIt.clear_lrmap_vol();
            }

            var data = uds_get_lrmap_vol(3);
            // The && short-circuits, so validation runs only on a complete read, and lists from a
            // failed read are never sliced against the profiles.
            data.isOk = data.isOk && validate_uds_lrmap_vol(data);
            if (data.isOk)
            {
                fill_lrmap_translate_table_vol(data.indArray, data.brdIndArray, data.lrMap, logicIndMapType.common);
            }

            // Slices the flat table per slave; the table must be at least as long as the summed
            // realVolIndNum or GetRange throws.
            setup_lrmap_vol_imp(_lrmap_translate_table_vol);

            // Rebuilt last, from the per-slave maps just set, so the global map reflects the
            // current profiles.
            rebuild_global_range_lrmap_vol();

            return true;
        }
        /// <summary>
        /// Lets each profile set its own test voltage map without any device access, then rebuilds
        /// the global map from them; always returns true.
        /// </summary>
        protected bool setup_fake_lrmap_vol()
        {
            foreach (var profileIt in _slave_profile_list)
            {
                profileIt.setup_fake_lrmap_vol();
            }

            rebuild_global_range_lrmap_vol();

            return true;
        }
        /// <summary>
        /// Combines the per-slave voltage maps, in profile order, into one map sized by the global
        /// real voltage count, and replaces the field with that new object.
        /// </summary>
        private void rebuild_global_range_lrmap_vol()
        {
            _lrmap_vol_global.clear();

            var lrmapSlaveVolList = _slave_profile_list.Select(x => x.lpMapSlaveVol).ToList();
            var realIndNum = get_global_range_real_vol_num();

            _lrmap_vol_global = slaveMachineProfile.genSlaveRangeLrMap(lrmapSlaveVolList, realIndNum);
        }
        /// <summary>
        /// Cuts the flat list into consecutive chunks, one per profile, each realVolIndNum long.
        /// Example: counts 12 and 8 take entries 0 to 11 for the first slave and 12 to 19 for the
        /// second. All slicing finishes before any profile is updated, so a list that is too short
        /// throws before any profile changes.
        /// </summary>
        protected bool setup_lrmap_vol_imp(List<logicIndMapType> lrmapList)
        {
            int offsetIt = 0;
            List<List<logicIndMapType>> llrmapList = new List<List<logicIndMapType>>();
            foreach (var profileIt in _slave_profile_list)
            {
                var listIt = lrmapList.GetRange(offsetIt, profileIt.realVolIndNum);
                offsetIt += profileIt.realVolIndNum; 

                llrmapList.Add(listIt); 
            }

            for(int i = 0; i < _slave_profile_list.Count; i++)
            {
                _slave_profile_list[i].setup_lrmap_vol(llrmapList[i]);
            }

            return true; 
        }

        /// <summary>
        /// Builds the flat temperature table from three independent sources, common, heat and pole,
        /// each read and validated on its own. The table is first reset to all nc, then each
        /// successful source overlays its non-nc entries, so where sources overlap the later one
        /// wins: pole over heat over common. One failing source does not discard the others, but if
        /// all three fail the previous table is restored. Every path returns true.
        /// </summary>
        protected bool setup_lrmap_tmp()
        {
            foreach (var profileIt in _slave_profile_list)
            {
                profileIt.clear_lrmap_tmp();
            }

            // Saved before the reset below, because otherwise the previous table would be lost
            // when every source fails.
            var backup = _lrmap_translate_table_tmp.Copy(); 

            int slaveTmpIndNum = _slave_profile_list.Select(x => x.realTmpIndNum).Sum(x => x);            
            // nc marks positions no source has claimed yet; merging only writes non-nc values over
            // them.
            _lrmap_translate_table_tmp = Enumerable.Repeat(logicIndMapType.nc, slaveTmpIndNum).ToList();

            
            var data1 = uds_get_lrmap_tmp_common(3); 
            data1.isOk = data1.isOk && validate_uds_lrmap_tmp(data1);
            if (data1.isOk)
            {
                _lrmap_translate_table_tmp_common = create_lrmap_translate_table_tmp_common(data1.indArray, data1.brdIndArray, data1.lrMap);
                // The converted source is also kept in its own field, so each kind stays available
                // apart from the merged table.
                merge_lrmap_translate_table_tmp_tool(_lrmap_translate_table_tmp_common, logicIndMapType.nc); 
            }

            var data2 = uds_get_lrmap_tmp_heat(3);
            data2.isOk = data2.isOk && validate_uds_lrmap_tmp(data2);
            if (data2.isOk)
            {
                _lrmap_translate_table_tmp_heat = create_lrmap_translate_table_tmp_heat(data2.indArray, data2.brdIndArray, data2.lrMap);
                merge_lrmap_translate_table_tmp_tool(_lrmap_translate_table_tmp_heat, logicIndMapType.nc);
            }

            var data3 = uds_get_lrmap_tmp_pole(3);
            data3.isOk = data3.isOk && validate_uds_lrmap_tmp(data3);
            if (data3.isOk)
            {
                _lrmap_translate_table_tmp_pole = create_lrmap_translate_table_tmp_pole(data3.indArray, data3.brdIndArray, data3.lrMap);
                merge_lrmap_translate_table_tmp_tool(_lrmap_translate_table_tmp_pole, logicIndMapType.nc); 
            }

            if(!data1.isOk && !data2.isOk && !data3.isOk)
            {
                _lrmap_translate_table_tmp = backup;  
            }


            // Each profile gets its slice even when nothing was read, in which case the slice
            // comes from the restored table.
            setup_lrmap_tmp_imp(_lrmap_translate_table_tmp);

            rebuild_global_range_lrmap_tmp();

            return true; 
        }
        /// <summary>
        /// Lets each profile set its own test temperature map without device access, then rebuilds
        /// the global temperature map; always returns true.
        /// </summary>
        protected bool setup_fake_lrmap_tmp()
        {
            foreach (var profileIt in _slave_profile_list)
            {
                profileIt.setup_fake_lrmap_tmp();
            }

            rebuild_global_range_lrmap_tmp();

            return true;
        }
        /// <summary>
        /// Combines the per-slave temperature maps in profile order into one map sized by the
        /// global real temperature count.
        /// </summary>
        private void rebuild_global_range_lrmap_tmp()
        {
            _lrmap_tmp_global.clear();

            var lrmapSlaveTmpList = _slave_profile_list.Select(x => x.lrMapSlaveTmp).ToList(); 
            var realIndNum = get_global_range_real_tmp_num();

            _lrmap_tmp_global = slaveMachineProfile.genSlaveRangeLrMap(lrmapSlaveTmpList, realIndNum);
        }
        /// <summary>
        /// Same per-slave slicing as the voltage version, using realTmpIndNum; the list must be at
        /// least as long as the summed counts.
        /// </summary>
        protected bool setup_lrmap_tmp_imp(List<logicIndMapType> lrmapList)
        {
            int offsetIt = 0;
            List<List<logicIndMapType>> llrmapList = new List<List<logicIndMapType>>();
            foreach(var profileIt in _slave_profile_list)
            {
                var listIt = lrmapList.GetRange(offsetIt, profileIt.realTmpIndNum);
                offsetIt += profileIt.realTmpIndNum;

                llrmapList.Add(listIt);
            }

            for (int i = 0; i < _slave_profile_list.Count; i++)
            {
                _slave_profile_list[i].setup_lrmap_tmp(llrmapList[i]);
            }

            return true;
        }


        
        /// <summary>
        /// Clears the flat voltage table and splits the device tables per slave using each
        /// profile's vPortNum and realVolIndNum. Each profile's translated list is then appended in
        /// order, with nc for unmapped positions and common for mapped ones. Profile i receives
        /// slice i, so the slice order must match the profile order.
        /// </summary>
        protected void fill_lrmap_translate_table_vol(List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap, logicIndMapType dest)
        {
            _lrmap_translate_table_vol.Clear(); 
            var rbrdNumList = _slave_profile_list.Select(x => new lrrSlaveParam(x.vPortNum, x.realVolIndNum)).ToList();
            var rstructList = setup_lrmap_tool(rbrdNumList, lindNumList, lbrdNumList, lrMap);
            
            for (int i = 0; i < rstructList.Count; i++)
            {
                var resultIt = _slave_profile_list[i].create_lrmap_translate_list_vol(rstructList[i].brdNumArray, rstructList[i].lrmap, logicIndMapType.nc, logicIndMapType.common);
                _lrmap_translate_table_vol.AddRange(resultIt); 
            }
        }
        /// <summary>
        /// Overlays each list on the flat temperature table in turn, so later lists win where they
        /// map the same position.
        /// </summary>
        protected void fill_lrmap_translate_table_tmp(List<List<logicIndMapType>> listOfList)
        {
            foreach(var listIt in listOfList)
            {
                merge_lrmap_translate_table_tmp_tool(listIt, logicIndMapType.nc);
            }
        }
        /// <summary>
        /// Copies every entry that differs from reset into the same position of the flat
        /// temperature table; entries equal to reset leave the existing value. Example: table
        /// [common, nc, nc] merged with [nc, heat, nc] and reset nc gives [common, heat, nc]. The
        /// list must not be longer than the table or the indexer throws.
        /// </summary>
        protected void merge_lrmap_translate_table_tmp_tool(List<logicIndMapType> list, logicIndMapType reset)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i] != reset)
                {
                    _lrmap_translate_table_tmp[i] = list[i]; 
                }
            }
        }
        /// <summary>
        /// Splits the device tables per slave by tPortNum and realTmpIndNum and asks each profile
        /// for its translated list, with reset for unmapped and dest for mapped positions. The
        /// lists are concatenated in profile order, so position k of the result is global
        /// temperature index k, which is what merging by position relies on.
        /// </summary>
        protected List<logicIndMapType> create_lrmap_translate_table_tmp_tool(List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap, logicIndMapType reset, logicIndMapType dest)
        {
            List<logicIndMapType> backup = new List<logicIndMapType>();
            var rbrdNumList = _slave_profile_list.Select(x => new lrrSlaveParam(x.tPortNum, x.realTmpIndNum)).ToList();
            var rstructList = setup_lrmap_tool(rbrdNumList, lindNumList, lbrdNumList, lrMap);

            for (int i = 0; i < rstructList.Count; i++)
            {
                var resultIt = _slave_profile_list[i].create_lrmap_translate_list_tmp(rstructList[i].brdNumArray, rstructList[i].lrmap, reset, dest);
                backup.AddRange(resultIt); 
            }

            return backup; 
        }
        /// <summary>
        /// The three wrappers differ only in dest, which tags the mapped positions with the source
        /// kind.
        /// </summary>
        protected List<logicIndMapType> create_lrmap_translate_table_tmp_common(List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap)
        {
            return create_lrmap_translate_table_tmp_tool(lindNumList, lbrdNumList, lrMap, logicIndMapType.nc, logicIndMapType.common);
        }
        protected List<logicIndMapType> create_lrmap_translate_table_tmp_heat(List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap)
        {
            return create_lrmap_translate_table_tmp_tool(lindNumList, lbrdNumList, lrMap, logicIndMapType.nc, logicIndMapType.heat);
        }
        protected List<logicIndMapType> create_lrmap_translate_table_tmp_pole(List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap)
        {
            return create_lrmap_translate_table_tmp_tool(lindNumList, lbrdNumList, lrMap, logicIndMapType.nc, logicIndMapType.pole);
        }

        /// <summary>
        /// Per-slave pair used to split device tables: brdNum is how many entries the slave owns in
        /// the board table, and indNum is its real index count.
        /// </summary>
        public class lrrSlaveParam
        {
            public int brdNum { get; private set; }
            public int indNum { get; private set; }
            public lrrSlaveParam(int brdNum, int indNum)
            {
                this.brdNum = brdNum;
                this.indNum = indNum;
            }
        }
        /// <summary>
        /// One slave's share of the device tables: its run of board count entries and its slice of
        /// the logic-to-real map.
        /// </summary>
        public class subMapParam
        {
            public subMapParam()
            {
                brdNumArray = new List<byte>();
                lrmap = new List<byte>();
            }
            public List<byte> brdNumArray { get; set; }
            public List<byte> lrmap { get; set; }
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
        /// <summary>
        /// Splits the device tables per slave. lindNumList holds cumulative counts, so differences
        /// give each slave's own count; lbrdNumList is cut into runs of brdNum entries and lrMap
        /// into runs of those counts. Example: slaves (brdNum 2, indNum 12) and (1, 8), lindNumList
        /// [10, 18], lbrdNumList [6, 4, 8] and 18 map entries give [6, 4] with map entries 0 to 9,
        /// then [8] with entries 10 to 17. Any null or empty input gives one empty subMapParam per
        /// slave.
        /// </summary>
        protected List<subMapParam> setup_lrmap_tool(List<lrrSlaveParam> rbrdNumList, List<ushort> lindNumList, List<byte> lbrdNumList, List<byte> lrMap)
        {
            if(lindNumList == null || lindNumList.Count <= 0)
            {
                return rbrdNumList.Select(x => new subMapParam()).ToList();       
            }
            if (lbrdNumList == null || lbrdNumList.Count <= 0)
            {
                return rbrdNumList.Select(x => new subMapParam()).ToList();
            }
            if (lrMap == null || lrMap.Count <= 0)
            {
                return rbrdNumList.Select(x => new subMapParam()).ToList();
            }

            int prevIndNum = 0;
            List<int> realIndNumList = new List<int>(); 
            foreach(ushort numIt in lindNumList)
            {
                // Example: cumulative [10, 18] becomes per-slave counts [10, 8].
                realIndNumList.Add(numIt - prevIndNum); 
                prevIndNum = numIt;
            }

            int offsetBrdOfAll = 0;
            int offsetIndOfAll = 0;
            List<subMapParam> resultList = new List<subMapParam>();
            for(int i = 0; i < rbrdNumList.Count; i++)
            {
                var rbrdNum = rbrdNumList[i];

                subMapParam resultIt = new subMapParam();
                resultIt.brdNumArray = lbrdNumList.GetRange(offsetBrdOfAll, rbrdNum.brdNum);
                offsetBrdOfAll += rbrdNum.brdNum;

                // A slave whose slice would run past the end of the map gets no entry, so the
                // result can be shorter than the slave list; the board offset still advances for them.
                if (offsetIndOfAll + realIndNumList[i] <= lrMap.Count)
                {
                    resultIt.lrmap = lrMap.GetRange(offsetIndOfAll, realIndNumList[i]);
                    offsetIndOfAll += realIndNumList[i];

                    resultList.Add(resultIt);
                }                
            }

            return resultList; 
        }

        /// <summary>
        /// Result of one three-table read; isOk is settable so callers can fold the validation
        /// result into the transport result.
        /// </summary>
        public class udslrMapData
        {
            public udslrMapData(List<ushort> indArray, List<byte> brdIndArray, List<byte> lrMap, logicIndMapType type,  bool ok)
            {
                this.indArray = indArray;
                this.brdIndArray = brdIndArray;
                this.lrMap = lrMap;
                this.type = type;
                this.isOk = ok; 
            }

            public List<ushort> indArray { get; private set; }
            public List<byte> brdIndArray { get; private set; }
            public List<byte> lrMap { get; private set; }
            public logicIndMapType type { get; private set; }
            public bool isOk { get; set; }
        }

        /// <summary>
        /// Validates against each profile's voltage board count vPortNum and real voltage index
        /// count.
        /// </summary>
        private bool validate_uds_lrmap_vol(udslrMapData data)
        {
            List<int> listBrdNum = _slave_profile_list.Select(x => x.vPortNum).ToList();
            List<int> listRealIndNum = _slave_profile_list.Select(x => x.realVolIndNum).ToList();

            return validate_uds_lrmap_tool(listBrdNum, listRealIndNum, data);
        }

        /// <summary>
        /// Validates against each profile's temperature board count tPortNum and real temperature
        /// index count.
        /// </summary>
        private bool validate_uds_lrmap_tmp(udslrMapData data)
        {
            List<int> listBrdNum = _slave_profile_list.Select(x => x.tPortNum).ToList();
            List<int> listRealIndNum = _slave_profile_list.Select(x => x.realTmpIndNum).ToList();

            return validate_uds_lrmap_tool(listBrdNum, listRealIndNum, data); 
        }

        /// <summary>
        /// Rejects tables that do not fit the profile list, so the later GetRange slicing stays in
        /// range. Example with board counts [2, 1] and real counts [12, 8]: indArray [10, 18] gives
        /// per-slave counts [10, 8]. brdIndArray [6, 4, 8] has 3 entries, sums to 18 (at most 20)
        /// and matches an 18-entry lrMap. Then 10 ≤ 12 and 8 ≤ 8, 6 + 4 = 10 and 8 = 8, and the
        /// first 10 map entries must be below 12 and the next 8 below 8.
        /// </summary>
        private bool validate_uds_lrmap_tool(IList<int> brdNumList, IList<int> rindNumList, udslrMapData data)
        {
            // (1) data.indArray.Count 確認等於slave數
            if (data.indArray.Count != _slave_profile_list.Count)
            {
                return false; 
            }

            // (2) data.brdIndArray.Count 確認等於BrdNum總合 
            if(data.brdIndArray.Count != brdNumList.Sum(x => x))
            {
                return false; 
            }

            // (3) data.brdIndArray數值加總確認 <= ReakvioNum總和
            if(data.brdIndArray.Sum(x => x) > rindNumList.Sum(x => x))
            {
                return false; 
            }

            // (4) data.brdIndArray數值加總確認 == lrmap的個數
            if(data.brdIndArray.Sum(x => x) != data.lrMap.Count)
            {
                return false; 
            }

            List<int> realIndList = new List<int>(); 

            {
                int indArrayRef = 0;
                for(int i = 0; i < _slave_profile_list.Count; i++)
                {
                    // indArray is cumulative, so subtracting the previous entry gives this slave's
                    // count; a decreasing entry gives a negative count that check (5) rejects.
                    int realBrdInd = data.indArray[i] - indArrayRef;

                    realIndList.Add(realBrdInd);
                    indArrayRef = data.indArray[i]; 
                }
            }

            // (5) 檢查index皆為非負 且不超過rindNum
            {
                for(int i = 0; i < _slave_profile_list.Count; i++)   
                {
                    if(realIndList[i] > rindNumList[i] || realIndList[i] < 0)
                    {
                        return false;
                    }
                }
            }

            // (6) 確認brdNum與realInd數值關係
            {
                int brdArrayRef = 0; 
                for(int i = 0; i < _slave_profile_list.Count; i++)
                {
                    var sum = data.brdIndArray.GetRange(brdArrayRef, brdNumList[i]).Sum(x => x);
                    if (sum != realIndList[i])
                    {
                        return false;
                    }
                    brdArrayRef += brdNumList[i];
                }
            }

            // (7) 檢查lrmap數值是否超出rindNum
            {
                int lrmapRef = 0; 
                for(int i = 0; i < _slave_profile_list.Count; i++)
                {
                    // Each map entry indexes the slave's real indices, so it must be below that
                    // slave's real count.
                    bool compareFlag = data.lrMap.GetRange(lrmapRef, realIndList[i]).Any(x => x >= rindNumList[i]);
                    if(compareFlag)
                    {
                        return false; 
                    }

                    lrmapRef += realIndList[i]; 
                }
            }         

            return true; 
        }

        /// <summary>
        /// All three reads run even if an earlier one fails, and isOk is true only when all three
        /// got positive responses. The voltage reads call their commands directly, while the
        /// temperature reads go through the dictionaries.
        /// </summary>
        private udslrMapData uds_get_lrmap_vol(int retry)
        {
            bool[] successFlagList = new bool[3];
            var indArray = get_slave_ind_vol_num_array(retry, out successFlagList[0]);
            var brdIndArray = get_slave_brd_ind_vol_num_array(retry, out successFlagList[1]);
            var lrMap = get_slave_ind_vol_lrmap_tbl(retry, out successFlagList[2]);

            return new udslrMapData(indArray, brdIndArray, lrMap, logicIndMapType.vol, successFlagList.ToList().All(x => x)); 
        }

        /// <summary>
        /// Transmits the same command up to retry times, stopping at the first positive response.
        /// The table getter is called whatever the outcome, so callers go by bSuccess rather than
        /// by the returned list.
        /// </summary>
        private List<ushort> get_slave_ind_vol_num_array(int retry, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveIndVolNumTable cmd = new uds_comm.UDSDIDSlaveIndVolNumTable();
            
            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveIndVolNumTable();  
        }

        /// <summary>
        /// Same retry pattern as the cumulative count read, for the per-board voltage count table.
        /// </summary>
        private List<byte> get_slave_brd_ind_vol_num_array(int retry, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveBoardIndVolNumTable cmd = new uds_comm.UDSDIDSlaveBoardIndVolNumTable();

            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveBoardIndVolNumTable();
        }
        
        /// <summary>
        /// Same retry pattern, for the voltage logic-to-real map table.
        /// </summary>
        private List<byte> get_slave_ind_vol_lrmap_tbl(int retry, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveIndVolMapToRealTable cmd = new uds_comm.UDSDIDSlaveIndVolMapToRealTable();

            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveIndVolMapToRealTable();
        }

        /// <summary>
        /// Maps each temperature source kind to its reader, so the three uds_get_lrmap_tmp_*
        /// methods differ only in the key. Only common, heat and pole are present; any other key
        /// throws KeyNotFoundException.
        /// </summary>
        private void init_uds_func_map_dict()
        {
            _dict_uds_tmp_ind = new Dictionary<logicIndMapType, udsGetIndNumFunc>()
            {
                {logicIndMapType.common, get_slave_ind_tmp_num_array_common }, 
                {logicIndMapType.heat, get_slave_ind_tmp_num_array_heat }, 
                {logicIndMapType.pole, get_slave_ind_tmp_num_array_pole }, 
            };

            _dict_uds_tmp_brd_ind = new Dictionary<logicIndMapType, udsGetBrdIndNumFunc>()
            {
                {logicIndMapType.common, get_slave_brd_ind_tmp_num_array_common},
                {logicIndMapType.heat, get_slave_brd_ind_tmp_num_array_heat},
                {logicIndMapType.pole, get_slave_brd_ind_tmp_num_array_pole},
            };

            _dict_uds_tmp_lrmap = new Dictionary<logicIndMapType, udsGetLrMapFunc>()
            {
                {logicIndMapType.common, get_slave_ind_tmp_lrmap_tbl_common },
                {logicIndMapType.heat, get_slave_ind_tmp_lrmap_tbl_heat },
                {logicIndMapType.pole, get_slave_ind_tmp_lrmap_tbl_pole },
            };
        }

        /// <summary>
        /// Reads the three common temperature tables, with isOk requiring all three to be positive;
        /// the heat and pole methods below repeat this with their own keys.
        /// </summary>
        private udslrMapData uds_get_lrmap_tmp_common(int retry)
        {
            bool[] successFlagList = new bool[3]; 

            var indArray = _dict_uds_tmp_ind[logicIndMapType.common](retry, out successFlagList[0]);
            var brdIndArray = _dict_uds_tmp_brd_ind[logicIndMapType.common](retry, out successFlagList[1]);
            var lrMap = _dict_uds_tmp_lrmap[logicIndMapType.common](retry, out successFlagList[2]);

            return new udslrMapData(indArray, brdIndArray, lrMap, logicIndMapType.common, successFlagList.All( x => x));
        }  
        private udslrMapData uds_get_lrmap_tmp_heat(int retry)
        {
            bool[] successFlagList = new bool[3];

            var indArray = _dict_uds_tmp_ind[logicIndMapType.heat](retry, out successFlagList[0]);
            var brdIndArray = _dict_uds_tmp_brd_ind[logicIndMapType.heat](retry, out successFlagList[1]);
            var lrMap = _dict_uds_tmp_lrmap[logicIndMapType.heat](retry, out successFlagList[2]);

            return new udslrMapData(indArray, brdIndArray, lrMap, logicIndMapType.heat, successFlagList.All( x => x));
        }
        private udslrMapData uds_get_lrmap_tmp_pole(int retry)
        {
            bool[] successFlagList = new bool[3];

            var indArray = _dict_uds_tmp_ind[logicIndMapType.pole](retry, out successFlagList[0]);
            var brdIndArray = _dict_uds_tmp_brd_ind[logicIndMapType.pole](retry, out successFlagList[1]);
            var lrMap = _dict_uds_tmp_lrmap[logicIndMapType.pole](retry, out successFlagList[2]);

            return new udslrMapData(indArray, brdIndArray, lrMap, logicIndMapType.pole, successFlagList.All( x => x));
        }
        
        /// <summary>
        /// The out parameter lets each reader report success alongside its table, so the common,
        /// heat and pole variants share one delegate type and one dictionary.
        /// </summary>
        private delegate List<ushort> udsGetIndNumFunc(int retry, out bool bSuccess);
        private List<ushort> get_slave_ind_tmp_num_array_common(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_num_array_tool(retry, UDSDIDSlaveIndTempNumTable.enumDid.common, out bSuccess); 
        }
        private List<ushort> get_slave_ind_tmp_num_array_heat(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_num_array_tool(retry, UDSDIDSlaveIndTempNumTable.enumDid.heat, out bSuccess);
        }
        private List<ushort> get_slave_ind_tmp_num_array_pole(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_num_array_tool(retry, UDSDIDSlaveIndTempNumTable.enumDid.pole, out bSuccess);
        }
        /// <summary>
        /// Same retry pattern as the voltage readers, with did selecting which temperature source
        /// the command asks for.
        /// </summary>
        private List<ushort> get_slave_ind_tmp_num_array_tool(int retry, UDSDIDSlaveIndTempNumTable.enumDid did, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveIndTempNumTable cmd = new uds_comm.UDSDIDSlaveIndTempNumTable(did);

            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveIndTempNumTable();
        }


        private delegate List<byte> udsGetBrdIndNumFunc(int retry, out bool bSuccess);
        private List<byte> get_slave_brd_ind_tmp_num_array_common(int retry, out bool bSuccess)
        {
            return get_slave_brd_ind_tmp_num_array_tool(retry, UDSDIDSlaveBoardIndTempNumTable.enumDid.common, out bSuccess);
        }
        private List<byte> get_slave_brd_ind_tmp_num_array_heat(int retry, out bool bSuccess)
        {
            return get_slave_brd_ind_tmp_num_array_tool(retry, UDSDIDSlaveBoardIndTempNumTable.enumDid.heat, out bSuccess);
        }
        private List<byte> get_slave_brd_ind_tmp_num_array_pole(int retry, out bool bSuccess)
        {
            return get_slave_brd_ind_tmp_num_array_tool(retry, UDSDIDSlaveBoardIndTempNumTable.enumDid.pole, out bSuccess);
        }
        /// <summary>
        /// Same retry pattern, for the per-board temperature count table of the selected source.
        /// </summary>
        private List<byte> get_slave_brd_ind_tmp_num_array_tool(int retry, UDSDIDSlaveBoardIndTempNumTable.enumDid did, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveBoardIndTempNumTable cmd = new uds_comm.UDSDIDSlaveBoardIndTempNumTable(did);
            
            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveBoardIndTempNumTable();
        }


        private delegate List<byte> udsGetLrMapFunc(int retry, out bool bSuccess);
        private List<byte> get_slave_ind_tmp_lrmap_tbl_common(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_lrmap_tbl_tool(retry, UDSDIDSlaveIndTempMapToRealTable.enumDid.common, out bSuccess);
        }
        private List<byte> get_slave_ind_tmp_lrmap_tbl_heat(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_lrmap_tbl_tool(retry, UDSDIDSlaveIndTempMapToRealTable.enumDid.heat, out bSuccess);
        }
        private List<byte> get_slave_ind_tmp_lrmap_tbl_pole(int retry, out bool bSuccess)
        {
            return get_slave_ind_tmp_lrmap_tbl_tool(retry, UDSDIDSlaveIndTempMapToRealTable.enumDid.pole, out bSuccess);
        }
        /// <summary>
        /// Same retry pattern, for the temperature logic-to-real map table of the selected source.
        /// </summary>
        private List<byte> get_slave_ind_tmp_lrmap_tbl_tool(int retry, UDSDIDSlaveIndTempMapToRealTable.enumDid did, out bool bSuccess)
        {
            uds_comm.UDSDIDSlaveIndTempMapToRealTable cmd = new uds_comm.UDSDIDSlaveIndTempMapToRealTable(did);

            for (int i = 0; i < retry; i++)
            {
                _uds_comm.Transmit(cmd);
                if (cmd.isPositiveResponse)
                {
                    break;
                }
            }

            bSuccess = cmd.isPositiveResponse;

            return cmd.getSlaveIndTempMapToRealTable();
        }


        /// <summary>
        /// 透過uds命令, 更新model list, 成功會確認可用性為yes
        /// </summary>
        /// <returns></returns>
        public bool updateSlaveList()
        {
            // When the device id list cannot be read, this falls back to the fake list, so it can
            // return true with the state fake rather than yes.
            lock(syslock)
            {
                int bcuModelId;
                List<int> slaveModelIdList;
                
                if (!uds_get_slave_list_tool(out slaveModelIdList, out bcuModelId))
                {
                    return setup_fake_slave_list_imp(); 
                }

                return update_slave_list_imp(bcuModelId, slaveModelIdList);
            }            
        }

        /// <summary>
        /// 透過輸入model id list更新, 成功會確認可用性為yes
        /// </summary>
        /// <param name="bcuId"></param>
        /// <param name="slaveIdList"></param>
        /// <returns></returns>
        public bool updateSlaveList(int bcuId, List<int> slaveIdList)
        {
            lock(syslock)
            {
                return update_slave_list_imp(bcuId, slaveIdList);
            }            
        }

        /// <summary>
        /// The state is set to no first, so a failure part way never leaves an earlier yes in
        /// place. Temperature is set up before voltage, and then the result is checked.
        /// setup_lrmap_tmp and setup_lrmap_vol return true in every path, so lrFail comes from
        /// check_lrmap_valid.
        /// </summary>
        protected bool update_slave_list_imp(int bcuModelId, List<int> slaveModelIdList)
        {
            _profile_established = profileEstablishState.no; 
            if (!setup_slave_list_tool(bcuModelId, slaveModelIdList))
            {
                return false; 
            }

            // An empty id list has no profiles to map, so the state becomes yes without any device
            // table being read.
            if (_slave_id_list.Count <= 0)
            {
                _profile_established = profileEstablishState.yes; 
                return true; 
            }

            var isOk1 = setup_lrmap_tmp();
            var isOk2 = setup_lrmap_vol();
            var isOk3 = check_lrmap_valid(); 

            if(!isOk1 || !isOk2 || !isOk3)
            {
                _profile_established = profileEstablishState.lrFail;
                return false; 
            }

            _profile_established = profileEstablishState.yes;
              
            return true; 
        }

        /// <summary>
        /// 製造測試用id, 回傳id list
        /// </summary>
        /// <returns></returns>
        public List<int> getFakeSlaveIDList()
        {
            lock(syslock)
            {
                return create_fake_slave_id_list();
            }
        }
        private List<int> create_fake_slave_id_list()
        {
            List<int> slaveIDList = new List<int>();
            var profileIDList = _slave_profile_mgr.getAllSlaveProfileIds();

            // A manager with no profile ids gives an empty list.
            if(profileIDList == null || profileIDList.Count <= 0)
            {
                return slaveIDList; 
            }

            foreach(var rawIDIt in profileIDList)
            {                
                if (rawIDIt < 128)
                {
                    slaveIDList.Add(rawIDIt);
                    break; 
                }
            }

            return slaveIDList; 
        }

        /// <summary>
        /// 輸入fake id list, 成功會確認可用性為fake
        /// </summary>
        /// <returns></returns>
        public bool setupFakeSlaveList()
        {
            lock (syslock)
            {
                return setup_fake_slave_list_imp();
            }
        }
        public bool setupFakeSlaveList(List<int> slaveIdList)
        {
            lock(syslock)
            {
                return setup_fake_slave_list_imp(slaveIdList);
            }
        }

        protected bool setup_fake_slave_list_imp()
        {
            var fakeIdList = create_fake_slave_id_list();

            return setup_fake_slave_list_imp(fakeIdList); 
        }
        /// <summary>
        /// Same order as the real path, but with each profile's test mappings and no device access.
        /// bcuId 0 is below 128, so no BCU id is put in front. Any failing step returns false with
        /// the state left at no; success sets fake.
        /// </summary>
        protected bool setup_fake_slave_list_imp(List<int> slaveIdList)
        {
            _profile_established = profileEstablishState.no;

            if (!setup_slave_list_tool(0, slaveIdList))
            {
                return false;
            }

            if (!setup_fake_lrmap_tmp())
            {
                return false;
            }

            if (!setup_fake_lrmap_vol())
            {
                return false;
            }

            if (!check_lrmap_valid())
            {
                return false;
            }

            _profile_established = profileEstablishState.fake;
            return true;
        }

        /// <summary>
        /// Clears both lists before anything else, so a false return leaves them empty.
        /// </summary>
        protected bool setup_slave_list_tool(int bcuId, List<int> slaveIdList)
        {
            if(_slave_profile_list == null)
            {
                _slave_profile_list = new List<slaveMachineProfile>(); 
            }

            _slave_profile_list.Clear(); 
            _slave_id_list.Clear();

            List<int> copiedSlaveIdList = slaveIdList.Copy();

            // With no profiles in the manager no id could be resolved, so the method fails before
            // building anything.
            if(_slave_profile_mgr.ProfileNumber <= 0)
            {
                return false; 
            }

            // A bcuId of 128 or more replaces the first entry at the front. Example: [5, 6] with
            // bcuId 130 becomes [130, 6]. [130, 130, 6] becomes [130, 130, 6] after the swap, and
            // the second test then drops one copy, leaving [130, 6].
            if (bcuId >= 128)
            {
                if(copiedSlaveIdList.Count > 0)
                {
                    copiedSlaveIdList.RemoveAt(0); 
                }

                copiedSlaveIdList.Insert(0, bcuId);
                if( copiedSlaveIdList.Count > 1)
                {
                    if (copiedSlaveIdList[1] == bcuId)
                    {
                        copiedSlaveIdList.RemoveAt(0);  
                    }                    
                }
            }

            

            // Stops at the first id the manager cannot resolve, dropping it and every id after it;
            // the id and profile lists stay the same length and order, which index lookups rely
            // on.
            foreach (var idIt in copiedSlaveIdList)
            {
                var profileIt = _slave_profile_mgr.createModelById(idIt);
                if (profileIt == null)
                {
                    break;
                }

                _slave_profile_list.Add(profileIt);
                _slave_id_list.Add(idIt);
            }

            int slaveVolIndNum = _slave_profile_list.Select(x => x.realVolIndNum).Sum(x => x);
            int slaveTmpIndNum = _slave_profile_list.Select(x => x.realTmpIndNum).Sum(x => x); 

            // Flat tables are sized to the summed real counts of the profiles actually built. The
            // main tables start as all common, which is what remains when the device reads fail;
            // the per-source temperature tables start as all nc.
            _lrmap_translate_table_vol = Enumerable.Repeat(logicIndMapType.common, slaveVolIndNum).ToList();
            _lrmap_translate_table_tmp = Enumerable.Repeat(logicIndMapType.common, slaveTmpIndNum).ToList();

            _lrmap_translate_table_tmp_common = Enumerable.Repeat(logicIndMapType.nc, slaveTmpIndNum).ToList();
            _lrmap_translate_table_tmp_heat = Enumerable.Repeat(logicIndMapType.nc, slaveTmpIndNum).ToList();
            _lrmap_translate_table_tmp_pole = Enumerable.Repeat(logicIndMapType.nc, slaveTmpIndNum).ToList();

            return true;
        }
        /// <summary>
        /// Writes a line of 200 '=' characters, the global maps and each profile to Trace, for
        /// diagnostics only.
        /// </summary>
        protected void print_lrmap()
        {
            Trace.WriteLine(new string('=', 200) + Environment.NewLine);

            if(_lrmap_vol_global != null)
            {
                Trace.WriteLine(GetType() + ", voltage lrmap: " + _lrmap_vol_global.ToString() + Environment.NewLine); 
            }

            if(_lrmap_tmp_global != null)
            {
                Trace.WriteLine(GetType() + ", tempreture lrmap: " + _lrmap_tmp_global.ToString() + Environment.NewLine); 
            }

            foreach(var profileIt in _slave_profile_list)
            {
                Trace.Write(profileIt.ToString()); 
            }
        }

        /// <summary>
        /// Sends one device id list request with a 600 ms timeout. On a negative response the outs
        /// stay an empty list and -1 and the method returns false; on success they hold the BMU
        /// model ids and the BCU model id from the response.
        /// </summary>
        protected bool uds_get_slave_list_tool(out List<int> slaveModelIdList, out int bcuModelId)
        {
            slaveModelIdList = new List<int>();
            bcuModelId = -1;

            var cmd = new UDSDIDSystemDevIDList() { TimeOutMs = 600 };
            _uds_comm.Transmit(cmd, 3);
            if (!cmd.isPositiveResponse)
            {
                return false;
            }

            slaveModelIdList = cmd.getBMUModelIDList();
            bcuModelId = cmd.getBCUModelID();
            return true;
        }

        private static volatile slaveModelListWithLrMap _instance = null;        
        /// <summary>
        /// Written under syslock by the setup paths: no while a list is being built, then yes, fake
        /// or lrFail.
        /// </summary>
        protected volatile profileEstablishState _profile_established = profileEstablishState.no;

        internal slaveProfileManager _slave_profile_mgr;
        protected volatile List<logicIndMapType> _lrmap_translate_table_vol;
        protected volatile List<logicIndMapType> _lrmap_translate_table_tmp;
        protected volatile List<logicIndMapType> _lrmap_translate_table_tmp_common;
        protected volatile List<logicIndMapType> _lrmap_translate_table_tmp_heat;
        protected volatile List<logicIndMapType> _lrmap_translate_table_tmp_pole;

        /// <summary>
        /// Profiles in device order, parallel to _slave_id_list; every index offset and table slice
        /// follows this order.
        /// </summary>
        protected volatile List<slaveMachineProfile> _slave_profile_list;

        protected volatile UDSComm _uds_comm;
        protected volatile List<int> _slave_id_list;

        protected volatile indBrdLrMap _lrmap_vol_global;
        protected volatile indBrdLrMap _lrmap_tmp_global;

        private Dictionary<logicIndMapType, udsGetIndNumFunc> _dict_uds_tmp_ind;
        private Dictionary<logicIndMapType, udsGetBrdIndNumFunc> _dict_uds_tmp_brd_ind;
        private Dictionary<logicIndMapType, udsGetLrMapFunc> _dict_uds_tmp_lrmap;
    }

}
