/*
 * Keeps the images of one flashing stage in the order they were added, with a cursor on the image
 * being flashed. The worker flashes the image at the cursor and moves on, and reads the bytes of
 * the images before the cursor to report progress. The total size covers every image, wherever
 * the cursor stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace s19_process.burn_data
{
    /// <summary>
    /// S19文件烧写数据管理器
    /// </summary>
    public class s19BurnDataManager
    {
        private readonly List<s19BurnData> _burn_data_list = new List<s19BurnData>();
        private int _current_index;

        public s19BurnDataManager()
        {
        }

        /// <summary>
        /// 添加文件到末尾
        /// </summary>
        public void add(s19BurnData burnData)
        {
            _burn_data_list.Add(burnData);
        }

        /// <summary>
        /// The image at the cursor, or null when there is none or the cursor has passed the last.
        /// </summary>
        public s19BurnData currentBurnData
        {
            get
            {
                if (_current_index < 0 || _current_index >= _burn_data_list.Count)
                {
                    return null;
                }
                return _burn_data_list[_current_index];
            }
        }

        /// <summary>
        /// 移到下一个文件
        /// </summary>
        public void moveToNext()
        {
            if (_current_index < _burn_data_list.Count)
            {
                _current_index++;
            }
        }

        /// <summary>
        /// 所有文件大小（Byte）
        /// </summary>
        public int sizeOfAllS19DataInBytes
        {
            get { return _burn_data_list.Sum(x => size_in_bytes(x)); }
        }

        /// <summary>
        /// 已烧写完成文件大小（Byte）: the images before the cursor.
        /// </summary>
        public int burnDataFinishedInBytes()
        {
            return _burn_data_list.Take(_current_index).Sum(x => size_in_bytes(x));
        }

        private static int size_in_bytes(s19BurnData burnData)
        {
            return burnData.allDataList.Sum(x => x.data.Length);
        }
    }
}
