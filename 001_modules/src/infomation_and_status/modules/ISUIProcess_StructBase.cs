/*
 * Base of the row-per-device blocks of the status pages: one row per item of _list, one column per
 * [JsonProperty] field of the subclass's nested dataStruct. table_matrix_setup sizes the UDTable
 * from the list and writes the localized field names as column heads; table_content_update writes
 * each item's field values into its row. Subclasses name the rows in table_content_setup.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using modules.json_tools;

namespace infomation_and_status.modules
{
    public class ISUIProcess_StructBase : ISUIProcess_Base
    {
        /// <summary>
        /// One item per table row; subclasses cast the items to their dataStruct.
        /// </summary>
        protected List<JsonListableItem> _list = new List<JsonListableItem>();

        protected void list_setup<T>(int count) where T : JsonListableItem, new()
        {
            _list.Clear();
            for (int i = 0; i < count; i++)
            {
                _list.Add(new T());
            }
        }

        protected void table_matrix_setup<T>(Control parent) where T : JsonListableItem, new()
        {
            create_table(parent);

            _table.setTableMatrix(_list.Count, JsonListableItem.item_num<T>());
            _table.setColumnHeadText(new T().get_key_list());
        }

        /// <summary>
        /// Overrides call this first and then set the title and the row heads.
        /// </summary>
        protected virtual void table_content_setup()
        {
        }

        protected virtual void table_content_update()
        {
            _table.enableDraw(false);
            for (int i = 0; i < _list.Count; i++)
            {
                _table.setItemRange(i, _list[i].get_value_list());
            }
            _table.enableDraw(true);
        }

        protected void table_pos_setup(Control parent, ISUIProcess_Base prev)
        {
            base.setup(parent, prev);
        }

        /// <summary>
        /// Lines the row heads up with rowHeadPos when a manager has set it.
        /// </summary>
        public override void updateSize(Control parent)
        {
            base.updateSize(parent);
            if (_table != null && _row_head_pos > 0)
            {
                _table.RowHeadWidth = _row_head_pos;
            }
        }
    }
}
