/*
 * Holds the pages of one image to flash, in file order, with the memory unit its block-start
 * requests count in. The page list is built once, so the same page objects come back on every
 * read; the worker finds a page's place in the list by reference.
 */
using System;
using System.Collections.Generic;
using s19_process.s19_reader;
using s19_process.rw_length_converter;

namespace s19_process.burn_data
{
    /// <summary>
    /// 单个S19文件烧写数据
    /// </summary>
    public class s19BurnData
    {
        private readonly List<s19_section_data> _all_data_list;
        private readonly S19UnitMemSizeValueEnum _unit_size;

        public s19BurnData(IEnumerable<s19_section_data> dataList, S19UnitMemSizeValueEnum unitSize)
        {
            _all_data_list = dataList == null ? new List<s19_section_data>() : new List<s19_section_data>(dataList);
            _unit_size = unitSize;
        }

        /// <summary>
        /// 所有页数据
        /// </summary>
        public List<s19_section_data> allDataList { get { return _all_data_list; } }

        /// <summary>
        /// Converts a page length in bytes to the size parameter of the block-start request: the
        /// count of memory units it covers, rounded up so a partial unit is included. For example,
        /// 1300 bytes give 1300 with size_byte and 3 with size_512.
        /// </summary>
        public ushort convert_mem_size(ushort lengthInBytes)
        {
            int unit = (ushort)_unit_size;
            return (ushort)((lengthInBytes + unit - 1) / unit);
        }
    }
}
