/*
 * Reads history data from the controller's external flash for the data-upload workers: the
 * sections of one page (main bytes plus the reboot ids from the page spare area), and the
 * date-times of the block heads that serve as milestones for searching by time. Reads stop when
 * the background worker is cancelled. With createDumpFile every section read is also written to a
 * log file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using models.flash_partition_model;
using modules.data_upload.upload_worker;
using uds_comm;

namespace modules.data_upload.data_process
{
    public class dataUploadDataProcess : IDisposable
    {
        private readonly flashPartitionModel _model;
        private readonly dataUploadWorker _reader;
        private readonly BackgroundWorker _bw;
        private StreamWriter _writer_dump;

        public dataUploadDataProcess(UDSComm udsComm, BackgroundWorker bw)
        {
            _model = flashPartitionModel.getInstance();
            _reader = new dataUploadWorker(udsComm);
            _bw = bw;
        }

        private bool is_cancelled()
        {
            return _bw != null && _bw.CancellationPending;
        }

        /// <summary>
        /// Creates a new raw-data log in the dump folder of the program's application data (the
        /// bin-search dump's system root has no path under Mono).
        /// </summary>
        public void createDumpFile()
        {
            string dir = DORVORIA.Program.systemApplicationDataPathAppSub + "udan_history_data_dump\\";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string fileName = "data_process_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_ms")
                + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".log";
            _writer_dump = new StreamWriter(new FileStream(dir + fileName, FileMode.Create));
        }

        /// <summary>
        /// Sections sidFirst to sidLast of the page, ascending by sid; an empty list after retries
        /// failed attempts or on cancellation.
        /// </summary>
        public List<flashSectionData> readPageData(flashSortIndex page, ushort sidFirst, ushort sidLast, int retries)
        {
            var list = new List<flashSectionData>();
            if (sidLast < sidFirst)
                return list;

            int count = sidLast - sidFirst + 1;
            int length = count * _model.bytesPerSection;
            for (int attempt = 0; attempt < retries && !is_cancelled(); attempt++)
            {
                var spare = _reader.qreadAddressData(_model.getPageSpareStartAddress(page.bid, page.pid), _model.bytesPerPageSpare);
                if (spare == null)
                    continue;
                var data = _reader.qreadAddressData(_model.getSectionDataAddress(page.bid, page.pid, sidFirst), length);
                if (data == null)
                    continue;

                var spareData = new flashPageSpareData(_model, page.bid, page.pid);
                spareData.fillData(spare, 0);
                for (int i = 0; i < count; i++)
                {
                    ushort sid = (ushort)(sidFirst + i);
                    var sectionBytes = new byte[_model.bytesPerSection];
                    Array.Copy(data, i * _model.bytesPerSection, sectionBytes, 0, sectionBytes.Length);
                    var section = new flashSectionData(new flashSortIndex(page.bid, page.pid, sid), spareData.getRebootId(sid), sectionBytes);
                    list.Add(section);
                    dump_section(section);
                }
                return list;
            }
            return list;
        }

        private void dump_section(flashSectionData section)
        {
            if (_writer_dump == null)
                return;
            _writer_dump.WriteLine("{0}, reboot_id: {1:X4}", section.flashSortId, section.rebootId);
            _writer_dump.WriteLine(BitConverter.ToString(section.getData()));
        }

        private bool read_date_time32(flashSortIndex fsid, out uint dt32)
        {
            dt32 = 0;
            var len = _model.oobFreeTypeData[fsid.sid].dateTimeLength;
            var ret = _reader.qreadAddressData(_model.getDateTimeAddress(fsid.bid, fsid.pid, fsid.sid), len);
            if (ret == null)
                return false;
            foreach (var b in ret)
            {
                dt32 = (dt32 << 8) | b;
            }
            return true;
        }

        /// <summary>
        /// The block heads (page 0, section 0) inside the ring range lineIdMin..lineIdMax, each
        /// with its date-time, in ring order; null when a read fails or the worker is cancelled.
        /// </summary>
        public List<KeyValuePair<flashSortIndex, uint>> readAllBlockHeadDateTime(int lineIdMin, int lineIdMax)
        {
            var list = new List<KeyValuePair<flashSortIndex, uint>>();
            var heads = _model.buildSubSortSortTable(lineIdMin, lineIdMax)
                .Select(id => _model.lineSectionIdToFlashSortIndex(id))
                .Where(fsid => fsid.pid == 0 && fsid.sid == 0);
            foreach (var fsid in heads)
            {
                uint dt32;
                if (is_cancelled() || !read_date_time32(fsid, out dt32))
                    return null;
                list.Add(new KeyValuePair<flashSortIndex, uint>(fsid, dt32));
            }
            return list;
        }

        /// <summary>
        /// The head date-time of every storage block in block order, for the debug trace; blocks
        /// that fail to read are left out.
        /// </summary>
        public List<KeyValuePair<flashSortIndex, uint>> readAllBlockHeadDateTime()
        {
            var list = new List<KeyValuePair<flashSortIndex, uint>>();
            for (int b = _model.storageBlocksStartId; b < _model.blocksPerChip && !is_cancelled(); b++)
            {
                var fsid = new flashSortIndex((ushort)b, 0, 0);
                uint dt32;
                if (read_date_time32(fsid, out dt32))
                    list.Add(new KeyValuePair<flashSortIndex, uint>(fsid, dt32));
            }
            return list;
        }

        public void Dispose()
        {
            if (_writer_dump != null)
            {
                _writer_dump.Close();
                _writer_dump = null;
            }
        }
    }
}
