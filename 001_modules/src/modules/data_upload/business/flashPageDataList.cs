/*
 * Cuts flash records that arrive in batches into display pages and lets a form step through those
 * pages. addRecordEventHandler puts each batch at the front of a buffer and, once the buffer's
 * tail holds 32 records of type dataUploadRecordEnergeStorageVol, moves that tail into a new page.
 * addRemainingRecordsPage turns whatever is left into one last page when reading ends.
 * currentPageId stays null until a page exists or a navigation call picks page 0, and the move
 * methods keep it inside the page list. init clears pages, buffer and selection together, so a new
 * read starts from an empty state.
 */
using modules.data_upload.data_parsing;
using modules.data_upload.flash_data;
using modules.data_upload.serial_port_data_receive;
using models.flash_partition_model;
using DomenicDenicola.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace modules.data_upload.business
{
    /// <summary>
    /// One display page: its records in display order, plus a flag telling whether a move method
    /// has already returned it; a null list is replaced by an empty one, so recList is never null.
    /// </summary>
    public class displayPageData
    {
        public int recListCount {
            get
            {
                return recList.Count;
            }
        }

        public List<dataUploadRecordBase> recList { get; private set; }

        public bool readedFlag { get; internal set; }

        public displayPageData(List<dataUploadRecordBase> recList)
        {
            this.recList = recList ?? new List<dataUploadRecordBase>();
        }
    }

    public class flashPageDataList
    {
        /// <summary>
        /// A page closes once it holds this many records of _page_measure_type; records of other
        /// types stay in whatever page they fall into.
        /// </summary>
        private readonly int _page_measure_num;
        private readonly Type _page_measure_type;

        public int sectionIdMin { get; private set; }
        public int sectionIdMax { get; private set; }
        public List<int> ssidTable { get; private set; }
        public List<KeyValuePair<flashSortIndex, uint>> mileStones { get; private set; }
        /// <summary>
        /// Holds int.MaxValue from init until a parsed batch carries a section id.
        /// </summary>
        public int latestSectionId { get; private set; }
        /// <summary>
        /// Until this is set from outside, isAtEndDisplayPage always answers false, because further
        /// pages can still arrive.
        /// </summary>
        public bool isReadingTaskStopped { get; set; }

        /// <summary>
        /// null means no page is selected; once set, it is an index into _dsp_page_list.
        /// </summary>
        public int? currentPageId { get; private set; }

        /// <summary>
        /// Records not yet cut into a page; each new batch goes to index 0, so records from earlier
        /// batches sit at the end, where check_and_add_page reads.
        /// </summary>
        private readonly List<dataUploadRecordBase> _rec_buff_list;
        private readonly List<displayPageData> _dsp_page_list;

        private readonly flashPartitionModel _model;
        private readonly Form _frm;

        public int dspPageListCount
        {
            get
            {
                return _dsp_page_list.Count;
            }
        }

        public List<displayPageData> dspPageList
        {
            get
            {
                return _dsp_page_list;
            }
        }

        /// <summary>
        /// Gives an empty list rather than null when nothing is selected; otherwise it returns the
        /// page's own list object, so changes made by the caller change the page.
        /// </summary>
        public List<dataUploadRecordBase> getPageRecords()
        {
            //check if we have any page data available
            if (!currentPageId.HasValue || _dsp_page_list.Count <= 0)
            {
                return new List<dataUploadRecordBase>();
            }
            return _dsp_page_list[currentPageId.Value].recList;
        }

        /// <summary>
        /// Only waits: the dialog's condition is that at least one page exists, with a timeout of
        /// 20. It selects no page itself, so fetching the page is left to cbFunc.
        /// </summary>
        public void asyncGetFirstPageRecords(AsyncCallback cbFunc)
        {
            AnimatedProgressIndicator.waitForm.asyncShowDialog(_frm,
                    () =>
                    {
                        return _dsp_page_list.Count > 0;
                    },
                    () =>
                    {
                        return DORVORIA.Common.ResourceCulture.GetString("READDING_DATA");
                    },
                    () =>
                    {
                        return string.Empty;
                    },
                    timeOut: 20,
                    useTimer: false,
                    cbFunc: cbFunc);
        }

        public List<dataUploadRecordBase> asyncGetNextPageRecords(AsyncCallback cbFunc)
        {
            // When currentPageId is null, currentPageId + 1 is null and the comparison is false,
            // so the second clause handles the first page. If the page is already there, it moves
            // synchronously and returns it.
            if (currentPageId + 1 < _dsp_page_list.Count || (!currentPageId.HasValue && _dsp_page_list.Count > 0))
            {
                return moveAndGetNextPageRecords();
            }

            // Otherwise it waits for a page beyond the current one and returns null. Callers must
            // read null as meaning the result comes through cbFunc, and the wait itself does not
            // advance currentPageId.
            AnimatedProgressIndicator.waitForm.asyncShowDialog(_frm,
                    () =>
                    {
                        return currentPageId != null && _dsp_page_list.Count > currentPageId + 1;
                    },
                    () =>
                    {
                        return DORVORIA.Common.ResourceCulture.GetString("READDING_DATA");
                    },
                    () =>
                    {
                        return string.Empty;
                    },
                    timeOut: 20,
                    useTimer: false,
                    cbFunc: cbFunc);
            return null;
        }

        public bool isNextPageAvail()
        {
            // Side effect: selects page 0 when pages exist and none is selected, so the answer
            // then concerns the page after page 0.
            if (_dsp_page_list.Count > 0 && currentPageId == null)
            {
                currentPageId = 0;
            }
            return currentPageId != null && currentPageId + 1 < _dsp_page_list.Count;
        }

        public bool isAtEndDisplayPage()
        {
            if (!isReadingTaskStopped)
            {
                return false;
            }

            //check if we have any page data available
            if (_dsp_page_list.Count <= 0)
            {
                return false;
            }

            if (currentPageId == null)
            {
                currentPageId = 0;
            }
            // For example, with 3 pages this is true only when currentPageId is 2.
            return currentPageId >= _dsp_page_list.Count - 1;
        }


        /// <summary>
        /// Moves forward one page and stops at the last page, marking the returned page as read.
        /// The first call after a reset returns page 0 without advancing.
        /// </summary>
        public List<dataUploadRecordBase> moveAndGetNextPageRecords()
        {
            if (_dsp_page_list.Count <= 0)
            {
                return new List<dataUploadRecordBase>();
            }
            if (currentPageId == null)
            {
                currentPageId = 0;
                _dsp_page_list[0].readedFlag = true;
                return _dsp_page_list[0].recList;
            }
            if (currentPageId < _dsp_page_list.Count - 1)
            {
                currentPageId++;
            }
            _dsp_page_list[currentPageId.Value].readedFlag = true;
            return _dsp_page_list[currentPageId.Value].recList;
        }

        /// <summary>
        /// Moves back one page and stops at 0. When nothing is selected it returns page 0 without
        /// setting readedFlag, unlike moveAndGetNextPageRecords.
        /// </summary>
        public List<dataUploadRecordBase> moveAndGetPrevPageRecords()
        {
            if (_dsp_page_list.Count <= 0)
            {
                return new List<dataUploadRecordBase>();
            }
            if (currentPageId == null)
            {
                currentPageId = 0;
                return _dsp_page_list[0].recList;
            }
            if (currentPageId > 0)
            {
                currentPageId--;
            }
            _dsp_page_list[currentPageId.Value].readedFlag = true;
            return _dsp_page_list[currentPageId.Value].recList;
        }

        /// <param name="recList"></param>
        /// <returns>the page removed from buffer</returns>
        private displayPageData check_and_add_page(IList<dataUploadRecordBase> recList)
        {
            // Needs more than _page_measure_num records before it scans. It walks back from the
            // end, counting records whose exact runtime type is _page_measure_type (subclasses
            // don't count), and stops at the record that brings the count to the limit, leaving
            // index there.
            if (recList == null || recList.Count <= _page_measure_num)
            {
                return null;
            }
            var count = 0;
            var index = recList.Count - 1;
            for (; index >= 0; index--)
            {
                if (recList[index] != null)
                {
                    if (recList[index].GetType() == _page_measure_type)
                    {
                        count++;
                    }
                    if (count >= _page_measure_num)
                    {
                        break;
                    }
                }
                // Stops at 0 so index never goes negative when too few records match; the count
                // check below then returns null.
                if (index <= 0)
                {
                    break;
                }
            }
            if (count < _page_measure_num)
            {
                return null;
            }

            // The page is the buffer tail from index to the end, added back to front. Example: 50
            // buffered records, with the 32nd matching record at index 10, give a 40-record page
            // holding indices 49 down to 10.
            var recPage = new List<dataUploadRecordBase>();
            for (var i = recList.Count - 1; i >= index; i--)
            {
                recPage.Add(recList[i]);
            }
            return new displayPageData(recPage);
        }

        public void addRecordEventHandler(object sender, EventArgs e)
        {
            // At most one page is cut per event. Records beyond it stay in the buffer for later
            // events or for addRemainingRecordsPage.
            WindowsFormsControlInvoke.Invoke(_frm, new Action(() =>
            {
                var flashParseDataArgs = e as dataUploadUi.flashDataParseRecordEventArgs;
                _rec_buff_list.InsertRange(0, flashParseDataArgs.dataList);
                if (flashParseDataArgs.latestSectionId != null)
                {
                    latestSectionId = flashParseDataArgs.latestSectionId.Value;
                }
                var page = check_and_add_page(_rec_buff_list);
                if (page == null)
                {
                    return;
                }
                var pageRecordCount = page.recList.Count;
                // The page came from the buffer's tail, so removing that many entries from the end
                // removes exactly its records.
                _rec_buff_list.RemoveRange(_rec_buff_list.Count - pageRecordCount, pageRecordCount);
                _dsp_page_list.Add(page);
                // Selects the first page as soon as one exists, so getPageRecords can show it.
                if (currentPageId == null)
                {
                    currentPageId = 0;
                }
            }));
        }

        // the records left in the buffer when the read ends become the last page, newest first as the others
        public void addRemainingRecordsPage()
        {
            if (_rec_buff_list.Count <= 0)
            {
                return;
            }
            // No minimum count applies here. Reversing gives the same back-to-front order as the
            // pages cut in check_and_add_page.
            var recPage = new List<dataUploadRecordBase>(_rec_buff_list);
            recPage.Reverse();
            _rec_buff_list.Clear();
            _dsp_page_list.Add(new displayPageData(recPage));
            if (currentPageId == null)
            {
                currentPageId = 0;
            }
        }

        public flashPageDataList(flashPartitionModel model, Form frm)
        {
            _page_measure_type = typeof(dataUploadRecordEnergeStorageVol);
            _page_measure_num = 32;

            _rec_buff_list = new List<dataUploadRecordBase>();
            _dsp_page_list = new List<displayPageData>();

            // These must be set before init runs, because init calls _model.
            _model = model;
            _frm = frm;

            init(uint.MaxValue, uint.MaxValue, null);
        }

        public void init(uint sidMin, uint sidMax, List<KeyValuePair<flashSortIndex, uint>> myMileStones)
        {
            latestSectionId = int.MaxValue;
            // Values at or above int.MaxValue are clamped rather than cast, since a cast would
            // wrap to a negative number. For example, uint.MaxValue (4294967295) becomes
            // 2147483647.
            sectionIdMin = sidMin < int.MaxValue ? (int)sidMin : int.MaxValue;
            sectionIdMax = sidMax < int.MaxValue ? (int)sidMax : int.MaxValue;
            ssidTable = _model.buildSubSortSortTable(sectionIdMin, sectionIdMax);
            mileStones = myMileStones ?? new List<KeyValuePair<flashSortIndex, uint>>();
            isReadingTaskStopped = false;
            currentPageId = null;

            // Clearing pages and buffer along with resetting currentPageId keeps the index from
            // pointing past the emptied list.
            _dsp_page_list.Clear();
            _rec_buff_list.Clear();
        }
    }
}
