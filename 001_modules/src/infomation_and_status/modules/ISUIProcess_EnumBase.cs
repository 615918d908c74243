/*
 * Base of the key/value blocks of the status pages: one row entry per member of a nested enum (or
 * per profile entry), shown in a ListEx with col_head_num key/value pairs per table row. list_setup
 * builds the entries from the enum's Description keys, localized, in value order, so subclasses
 * index _list by (int)member. table_setup builds the table with its margins, keys and an initial
 * size; table_content_update pushes the current _list values into the table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ControlLibs;
using DORVORIA.Common;
using support.enumextension;

namespace infomation_and_status.modules
{
    public class ISUIProcess_EnumBase : ISUIProcess_Base
    {
        /// <summary>
        /// Rows of the block; subclasses fill it before table_setup and write the values later.
        /// </summary>
        protected List<KeyValuePairProperty> _list = new List<KeyValuePairProperty>();

        public ISUIProcess_EnumBase()
        {
        }

        /// <summary>
        /// One entry per member of T, keyed by the localized Description of the member.
        /// </summary>
        protected void list_setup<T>()
        {
            _list.Clear();
            foreach (Enum id in Enum.GetValues(typeof(T)))
            {
                _list.Add(new KeyValuePairProperty(ResourceCulture.GetString(id.Description()), string.Empty));
            }
        }

        /// <summary>
        /// Creates the table in parent through the virtual create_table, with col_head_num pairs per
        /// row, and sizes it to the parent's width less _margin_right.
        /// </summary>
        protected void table_setup(Control parent, int col_head_num)
        {
            create_table(parent);

            _table.setTableMatrix((_list.Count + col_head_num - 1) / col_head_num, col_head_num);
            _table.Margin = new Padding(_margin_left, _margin_top, _table.Margin.Right, _margin_bottom);
            (_table as ListEx).setItemRange(_list);
            _table.Size = new Size(parent.Width - _margin_right, _table.getFittedTableHeight());
        }

        protected void table_pos_setup(Control parent, ISUIProcess_Base prev)
        {
            base.setup(parent, prev);
        }

        protected virtual void table_content_update()
        {
            (_table as ListEx).setItemRange(_list);
        }

        protected override void create_table(Control parent)
        {
            if (_table != null)
                return;

            _table = new ListEx();
            _table.Text = "Table";

            parent.Controls.Add(_table);

            _table.RowHeadAlignH = StringAlignment.Center;
            _table.ColumnHeadAlignH = StringAlignment.Center;
            _table.ValueAlignH = StringAlignment.Center;
        }
    }
}
