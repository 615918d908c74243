/*
 * Geometry of the controller's external NAND flash, read once from
 * flash_partition_model\flash_partition_model.json: blocks per chip, pages per block, sections per
 * page, main bytes per section, spare (oob) bytes per page, the first block of the history storage
 * area, and one oob free entry per section telling where that section's date-time and check word
 * (the reboot id) sit in the page spare area. A line section id numbers every section of the chip
 * in block, page and section order; sortTable maps it to block, page and section, and
 * sortSortTable lists the storage area's line ids in write order, a ring that wraps from the last
 * storage section to the first. Device addresses follow the raw NAND page layout: every page is
 * its main area (the sections one after another) followed by its spare area.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using models.config_base;
using Newtonsoft.Json;

namespace models.flash_partition_model
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class flashPartitionModel : JsonConfig_Base
    {
        private static readonly object _sync = new object();
        private static flashPartitionModel _instance;

        [JsonProperty(PropertyName = "blocks_per_chip")]
        private int _blocks_per_chip;

        [JsonProperty(PropertyName = "pages_per_block")]
        private int _pages_per_block;

        [JsonProperty(PropertyName = "sections_per_page")]
        private int _sections_per_page;

        [JsonProperty(PropertyName = "bytes_per_section")]
        private int _bytes_per_section;

        [JsonProperty(PropertyName = "bytes_per_page_spare")]
        private int _bytes_per_page_spare;

        [JsonProperty(PropertyName = "storage_blocks_start_id")]
        private int _storage_blocks_start_id;

        [JsonProperty(PropertyName = "oob_free_type")]
        private List<NandOobFreeType> _oob_free_type_data = new List<NandOobFreeType>();

        private readonly List<flashSortIndex> _sort_table = new List<flashSortIndex>();
        private readonly List<int> _sort_sort_table = new List<int>();

        /// <summary>
        /// Loads on the first call and caches the result; null while the file is missing or bad.
        /// </summary>
        public static flashPartitionModel getInstance()
        {
            lock (_sync)
            {
                return _instance ?? (_instance = read_from_file<flashPartitionModel>(
                    DORVORIA.Program.appBasePath + @"flash_partition_model\flash_partition_model.json"));
            }
        }

        private flashPartitionModel()
        {
        }

        public int blocksPerChip { get { return _blocks_per_chip; } }
        public int pagesPerBlock { get { return _pages_per_block; } }
        public int sectionsPerPage { get { return _sections_per_page; } }
        public int bytesPerSection { get { return _bytes_per_section; } }
        public int bytesPerPageSpare { get { return _bytes_per_page_spare; } }
        public int storageBlocksStartId { get { return _storage_blocks_start_id; } }
        public List<NandOobFreeType> oobFreeTypeData { get { return _oob_free_type_data; } }
        public List<flashSortIndex> sortTable { get { return _sort_table; } }
        public List<int> sortSortTable { get { return _sort_sort_table; } }

        /// <summary>
        /// Builds both tables once the geometry is read.
        /// </summary>
        [OnDeserialized]
        internal void onDeserializedMethod(StreamingContext context)
        {
            _sort_table.Clear();
            _sort_sort_table.Clear();
            for (int b = 0; b < _blocks_per_chip; b++)
            {
                for (int p = 0; p < _pages_per_block; p++)
                {
                    for (int s = 0; s < _sections_per_page; s++)
                    {
                        if (b >= _storage_blocks_start_id)
                        {
                            _sort_sort_table.Add(_sort_table.Count);
                        }
                        _sort_table.Add(new flashSortIndex((ushort)b, (ushort)p, (ushort)s));
                    }
                }
            }
        }

        public flashSortIndex lineSectionIdToFlashSortIndex(int lineSectionId)
        {
            return _sort_table[lineSectionId];
        }

        public int flashSortIndexToLineSectionId(flashSortIndex fsid)
        {
            return (fsid.bid * _pages_per_block + fsid.pid) * _sections_per_page + fsid.sid;
        }

        /// <summary>
        /// Position of a line id in sortSortTable, or -1 outside the storage area.
        /// </summary>
        private int ring_pos(int lineSectionId)
        {
            if (_sort_sort_table.Count <= 0)
                return -1;
            int pos = lineSectionId - _sort_sort_table[0];
            return (pos >= 0 && pos < _sort_sort_table.Count) ? pos : -1;
        }

        /// <summary>
        /// The line ids from lineIdMin to lineIdMax along sortSortTable, wrapping past its end at
        /// most once; empty when either id is not a storage section.
        /// </summary>
        public List<int> buildSubSortSortTable(int lineIdMin, int lineIdMax)
        {
            int a = ring_pos(lineIdMin);
            int b = ring_pos(lineIdMax);
            if (a < 0 || b < 0)
                return new List<int>();
            if (a <= b)
                return _sort_sort_table.GetRange(a, b - a + 1);
            var list = _sort_sort_table.GetRange(a, _sort_sort_table.Count - a);
            list.AddRange(_sort_sort_table.GetRange(0, b + 1));
            return list;
        }

        /// <summary>
        /// Ring steps from current to newer (1 = the next section written, a wrap included);
        /// int.MaxValue when either lies outside the storage area.
        /// </summary>
        public int getFlashSortIndexDelta(flashSortIndex newer, flashSortIndex current)
        {
            int n = ring_pos(flashSortIndexToLineSectionId(newer));
            int c = ring_pos(flashSortIndexToLineSectionId(current));
            if (n < 0 || c < 0)
                return int.MaxValue;
            int ring = _sort_sort_table.Count;
            return ((n - c) % ring + ring) % ring;
        }

        private uint get_page_start_address(ushort bid, ushort pid)
        {
            int pageStride = _sections_per_page * _bytes_per_section + _bytes_per_page_spare;
            return (uint)((bid * _pages_per_block + pid) * pageStride);
        }

        public uint getSectionDataAddress(ushort bid, ushort pid, ushort sid)
        {
            return get_page_start_address(bid, pid) + (uint)(sid * _bytes_per_section);
        }

        public uint getPageSpareStartAddress(ushort bid, ushort pid)
        {
            return get_page_start_address(bid, pid) + (uint)(_sections_per_page * _bytes_per_section);
        }

        public uint getDateTimeAddress(ushort bid, ushort pid, ushort sid)
        {
            return getPageSpareStartAddress(bid, pid) + _oob_free_type_data[sid].dateTimeOffset;
        }
    }
}
