/*
 * Loads every *.json file in a folder under the application base directory into the shared _list
 * of config objects. All three loaders resolve files through get_all_fis and clear _list first, so
 * each call replaces the loaded profiles rather than adding to them. They differ only in
 * scheduling: fully sequential, read-and-parse in parallel per file, or sequential reads followed
 * by parallel parsing. Files that fail to load are skipped without an error reaching the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace models.config_base
{
    

    public class JsonConfigManager_Base
    {
        protected List<JsonConfig_Base> _list = new List<JsonConfig_Base>();

        public int ProfileNumber
        {
            get
            {
                // Guards against a subclass having set the protected list to null, which would
                // otherwise throw here.
                if (null != _list)
                {
                    return _list.Count;
                }
                return 0;
            }
        }

        protected FileInfo[] get_all_fis(string folder)
        {
            string basedir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

            // The folder is appended with no separator added, so it must fit onto the base
            // directory string exactly; a missing directory makes GetFiles throw.
            DirectoryInfo imagesDirectory = new DirectoryInfo(string.Format("{0}{1}", basedir, folder));
            return imagesDirectory.GetFiles("*.json");
        }

        protected virtual void read_config_list<T>(string folder) where T : JsonConfig_Base, new()
        {
            FileInfo[] fileInfos = get_all_fis(folder);
            _list.Clear();
            foreach (FileInfo file in fileInfos)
            {
                T cfg = models.config_base.JsonConfig_Base.read_from_file<T>(file.FullName);
                // read_from_file<T> yields null for a missing file or a parse failure, so such
                // files simply drop out of the list.
                if (null != cfg)
                {
                    _list.Add(cfg);
                }

            }
        }

        /********************************************************************************/
        protected virtual void read_config_list_p<T>(string folder) where T : JsonConfig_Base, new()
        {
            FileInfo[] fileInfos = get_all_fis(folder);
            _list.Clear();
            // List is not thread-safe, so workers add to a ConcurrentBag and the results are
            // copied into _list in one step after the loop ends.
            ConcurrentBag<JsonConfig_Base> temp_list = new ConcurrentBag<JsonConfig_Base>();
            Parallel.ForEach(fileInfos, (fi) =>
            {
                T item = models.config_base.JsonConfig_Base.read_from_file<T>(fi.FullName);
                if (null != item)
                {
                    temp_list.Add(item);
                }
            });
            // Bag enumeration order is unspecified, so profile order here need not match file
            // order.
            _list.AddRange(temp_list.ToArray());
        }
        /********************************************************************************/
        protected virtual void read_config_list_p2<T>(string folder) where T : JsonConfig_Base, new()
        {
            FileInfo[] fileInfos = get_all_fis(folder);
            _list.Clear();
            // Keys are full paths from one directory listing, so Add cannot hit a duplicate key.
            Dictionary<string, string> string_from_file = new Dictionary<string, string>();
            foreach (FileInfo file in fileInfos)
            {
                // This read does not catch I/O exceptions, so an unreadable file aborts the whole
                // load.
                var str = models.config_base.JsonConfig_Base.read_from_file(file.FullName);
                string_from_file.Add(file.FullName, str);
            }

            ConcurrentBag<JsonConfig_Base> temp_list = new ConcurrentBag<JsonConfig_Base>();
            Parallel.ForEach(string_from_file, (pair) =>
            {
                T item = JsonConfig_Base.read_from_string<T>(pair.Key, pair.Value);
                if (null != item)
                {
                    temp_list.Add(item);
                }
            });
            _list.AddRange(temp_list.ToArray());
        }
        /********************************************************************************/
    }
}
