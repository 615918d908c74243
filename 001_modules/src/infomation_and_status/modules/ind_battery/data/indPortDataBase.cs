/*
 * Converts one port's share of a flat reading array into the port's logical order, then places
 * those logical values at physical positions using the port's lrMap. Only map entries of the
 * requested mapType take part, and the lrMap must be set before either conversion runs.
 * ind_update_from_cmd_tool_logic returns the next read position, so several ports can read one
 * shared source array in turn.
 */
using DORVORIA.Common;
using models.slave_model;
using System;
using System.Linq;
using uds_comm;

namespace infomation_and_status.modules.ind_battery.data
{
    public class indPortDataBase
    {
        public string _port_name;
        protected models.slave_model.indBrdLrMap _lrmap;
        public indPortDataBase(string portName, int size)
        {
            _port_name = portName;
            // A negative size is clamped to zero so that derived classes can allocate arrays of
            // this length.
            this.size = size < 0 ? 0 : size;
        }

        public models.slave_model.indBrdLrMap lrMap
        {
            get { return _lrmap; }
            set { _lrmap = value; }
        }

        public int size { get; protected set; }

        /// <summary>
        /// Every mapped real position is first reset to invValue, then entry i of the filtered map
        /// receives logicArray[i]. Positions outside realArray are skipped, as are map or logical
        /// entries beyond the shorter list. Example: map realPos {2,0} with logic {a,b} gives
        /// real[2]=a and real[0]=b.
        /// </summary>
        protected bool ind_logic_array_to_real_array<T>(T[] logicArray, T[] realArray, T invValue, logicIndMapType type) where T : struct
        {
            if (logicArray == null || realArray == null) { return false; }

            var list_for_mapping = _lrmap.map.Where(x => x.mapType == type).ToList();
            foreach (var _mapping in list_for_mapping)
            {
                if (_mapping.realPos >= 0 && _mapping.realPos < realArray.Length)
                {
                    realArray[_mapping.realPos] = invValue;
                }
            }
            for (int i1 = 0; (i1 < list_for_mapping.Count) && (i1 < logicArray.Length); i1++)
            {
                if (list_for_mapping[i1].realPos >= 0)
                {
                    if (list_for_mapping[i1].realPos < realArray.Length)
                    {
                        realArray[list_for_mapping[i1].realPos] = logicArray[i1];
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 監視機から出力されたデータを論理並びの配列に変換する
        /// </summary>
        /// <typeparam name="T">　監視データ用の列挙型　</typeparam>
        /// <param name="srcArray">　通信データ列　</param>
        /// <param name="srcStartId">　通信データ列での開始位置　</param>
        /// <param name="dstArray">　（戻値）の配列　サイズは論理Portサイズ</param>
        /// <param name="invValue">　（戻値）の配列で未設定の配列</param>
        /// <returns>　読み出した通信データの配列の開始位置を返す</returns>
        protected int ind_update_from_cmd_tool_logic<T>(T[] srcArray, int srcStartId, out T[] dstArray, T invValue, logicIndMapType type)
        {
            // When inputs are missing or the start is past the end, nothing is read and the
            // unchanged start lets the caller move on.
            if (srcArray == null || _lrmap == null || srcStartId >= srcArray.Length)
            {
                dstArray = null;
                return srcStartId;
            }
            //論理ポート上のindセンサ数
            var list_for_mapping = _lrmap.map.Where(x => x.mapType == type).ToList();
            dstArray = new T[list_for_mapping.Count];
            for (int l = 0; l < dstArray.Length; l++)
            {
                dstArray[l] = invValue;
            }
            // At most one item is copied per mapped sensor. Example: 10 source items, srcStartId 4
            // and 3 sensors copies 3 items and returns 7. With only 2 items left, 2 are copied and
            // the last slot keeps invValue.
            int copySize = srcArray.Length - srcStartId;
            if (copySize > dstArray.Length) { copySize = dstArray.Length; }
            Array.Copy(srcArray, srcStartId, dstArray, 0, copySize);

            return srcStartId + copySize;
        }
    }
}
