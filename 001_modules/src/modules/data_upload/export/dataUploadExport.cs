/*
 * Routes uploaded records to per-type CSV writers kept in a dictionary keyed by each record's
 * runtime type. The constructor makes sure the folder exists and builds one writer per sample
 * record, so writeRecordsToCsv only accepts record types given then. Disposal, explicit or from
 * the finalizer, runs once, disposes every writer and empties the dictionary. The static helpers
 * are independent and report failure as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using modules.data_upload.data_parsing;
using System.IO;

namespace modules.data_upload.export
{
    public class dataUploadExport : IDisposable
    {
        #region Property
        /// <summary>
        /// Set once in the constructor; every writer is created in this folder.
        /// </summary>
        public string folderPath
        {
            get;
            private set;
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Guards Dispose so the writers are disposed only on the first call.
        /// </summary>
        private bool _disposed = false;
        private readonly Dictionary<Type, csvWriter> _csv_writer_dict;
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// recordTypeList holds sample instances whose runtime types pick the writers; only alarm
        /// samples are read further, for their headers.
        /// </summary>
        public dataUploadExport(string folderPath, List<dataUploadRecordBase> recordTypeList)
        {
            if (recordTypeList == null)
                throw new ArgumentNullException("dataUploadExport");

            this.folderPath = folderPath;
            // CreateDirectory also creates any missing parent folders.
            if (Directory.Exists(folderPath) == false)
                Directory.CreateDirectory(folderPath);

            _csv_writer_dict = create_csv_type_writer_list(this.folderPath, recordTypeList);
        }

        ~dataUploadExport()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Function
        public void Dispose()
        {
            Dispose(true);
            // Disposal has already run, so the finalizer need not run it again.
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed == true)
                return;

            stop_and_save_all_csv_list();

            _disposed = true;
        }

        /// <summary>
        /// A type appearing twice makes Dictionary.Add throw, so two dataUploadRecordAlarm samples
        /// fail on the second.
        /// </summary>
        private static Dictionary<Type, csvWriter> create_csv_type_writer_list(string folderPath, IEnumerable<dataUploadRecordBase> recordTypeList)
        {
            Dictionary<Type, csvWriter> retList = new Dictionary<Type, csvWriter>();
            foreach (var item in recordTypeList)
            {
                var newWriter = new csvWriter(item.GetType(), folderPath);
                // Exact type match, so a subclass of dataUploadRecordAlarm gets no user header.
                if (item.GetType() == typeof(dataUploadRecordAlarm))
                {
                    var recordItem = item as dataUploadRecordAlarm;
                    newWriter.setUserHead(recordItem.alarmHeaderList);
                }
                retList.Add(item.GetType(), newWriter);
            }
            return retList;
        }
        
        private void stop_and_save_all_csv_list()
        {
            if (_csv_writer_dict == null)
                return;
            foreach (var item in _csv_writer_dict.Values)
            {
                // Swallowing each failure lets the remaining writers still be disposed.
                try
                {
                    item.Dispose();
                }
                catch (Exception ex)
                {
                }
            }
            // After this, writeRecordsToCsv throws for any record, since no type is registered.
            _csv_writer_dict.Clear();
        }
        #endregion

        #region Public Funtion
        public void writeRecordsToCsv(List<dataUploadRecordBase> recordDataList)
        {
            // A null list writes nothing.
            if (recordDataList == null)
                return;

            foreach (var item in recordDataList)
            {
                // A record whose type was not in the constructor's list throws
                // KeyNotFoundException here.
                var writer = _csv_writer_dict[item.GetType()];
                if (writer != null)
                {
                    writer.addObject(item);
                }
            }
        }

        public static bool deleteFolder(string path)
        {
            try
            {
                var folder = new DirectoryInfo(path);
                // Deletes recursively; any failure, such as a missing folder, returns false.
                folder.Delete(true);
            }
            catch (Exception ex)
            {   
                return false;
            }
            return true;
        }

        public static bool deleteAllSubFolders(string rootDir)
        {
            try
            {
                var dir = new DirectoryInfo(rootDir);
                // rootDir itself is kept; the first failure stops the loop and returns false,
                // leaving earlier deletions done.
                foreach (var fileSystemInfo in dir.GetFileSystemInfos())
                {
                    if (fileSystemInfo is DirectoryInfo)
                    {
                        var subdir = new DirectoryInfo(fileSystemInfo.FullName);
                        subdir.Delete(true);
                    }
                    else
                    {
                        File.Delete(fileSystemInfo.FullName);
                    }
                }
            }
            catch (Exception ex)
            {

                return false;
            }
            return true;
        }
        #endregion
    }
}
