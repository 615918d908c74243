/*
 * Keeps a two-column SourceGrid in step with the set of active alarms and shows their count in a
 * label. A caller constructs the object, calls init once to build the header and column sizing,
 * then attaches on_simple_alarm_handler and on_alarm_thread_stop_handler to events. Each alarm
 * event carries code and level pairs. The nonzero pairs are turned into display text through the
 * shared alarmMapTable, and then the grid is reconciled: rows whose text is gone are removed,
 * matching rows are rewritten, and new texts are appended. Row 0 is always the header, so the
 * alarm count is RowsCount minus one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DomenicDenicola.Extensions;

namespace modules.alarm_process
{
    /// <summary>
    /// Carries an alarm snapshot for on_simple_alarm_handler, where each pair is read as alarm code
    /// (Key) and level (Value); a level of 0 is filtered out there.
    /// </summary>
    public class simpleAlarmEventArgs : EventArgs
    {
        public List<KeyValuePair<int, int>> _update_list;
    }

    public class alarmProcessUi
    {
        protected Label             _label;
        protected SourceGrid.Grid   _grid;
        protected alarmProcess      _did_datalist;

        /// <summary>
        /// Prefix for the count label, read from the culture resources once per instance;
        /// on_simple_alarm_handler appends the row count after it.
        /// </summary>
        private string LabelTextHead = DORVORIA.Common.ResourceCulture.GetString("ALARM_NUM") + ":";
        /// <summary>
        /// Shared lookup of code and level names, taken from getInstance in the constructor.
        /// </summary>
        private readonly alarmMapTable _alarm_map_table;

        public alarmProcessUi(SourceGrid.Grid    myGrid, 
                              System.Windows.Forms.Label myLabel)
        {
            _alarm_map_table    = alarmMapTable.getInstance();
            _label  = myLabel;
            _grid   = myGrid;
        }

        /// <summary>
        /// Must run before either handler fires, because both assume a header row at index 0 and
        /// two columns. Always returns true.
        /// </summary>
        public bool init(Color  backColor)
        {
            init_grid(_grid, backColor);

            if (_label != null)
            {
                _label.Text = LabelTextHead;
            }

            return true;
        }

        /// <summary>
        /// Drops every alarm row but keeps the header, and resets the label to the bare prefix with
        /// no count, all inside the body passed to the grid's Invoke.
        /// </summary>
        public void on_alarm_thread_stop_handler(object sender, EventArgs e)
        {
            _grid.Invoke(()=>
            {
                clear_grid_rows(_grid);

                if (_label != null)
                {
                    _label.Text = LabelTextHead;
                }
            });
        }

        //*********************************************************************
        protected void init_grid(SourceGrid.Grid  myGrid, Color  backColor)
        {
            // Starts from an empty grid, and Redim(1, 2) then leaves just the header row and two
            // columns.
            myGrid.Rows.Clear();
            myGrid.Columns.Clear();
            myGrid.BackColor = backColor;
            myGrid.Redim(1, 2);
            myGrid.FixedRows = 1;
            myGrid.CustomSort = false;
            myGrid[0, 0] = new myHeader(DORVORIA.Common.ResourceCulture.GetString("ALARM"), myGrid.Font); // "報警"
            myGrid[0, 1] = new myHeader(DORVORIA.Common.ResourceCulture.GetString("ALARM_INFO"), myGrid.Font); // "報警信息"
            myGrid.SuspendLayout();
            // Column 0 keeps a fixed half of the grid width and column 1 stretches to fill the
            // rest; for example, a 400-pixel grid gives column 0 a width of 200.
            myGrid.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None ;
            myGrid.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch | SourceGrid.AutoSizeMode.EnableAutoSize;
            myGrid.AutoStretchColumnsToFitWidth = true;
            myGrid.Columns[0].Width = myGrid.Width / 2;
            myGrid.Columns.StretchToFit();
            myGrid.ResumeLayout(true);

            // Repeats the half-width split on every resize so the layout holds when the form
            // changes size.
            myGrid.SizeChanged += (object sender, EventArgs e) =>
            {
                myGrid.Columns[0].Width = myGrid.Width / 2;
                myGrid.Columns.StretchToFit();
            };
        }

        protected void clear_grid_rows(SourceGrid.Grid  myGrid)
        {
            // Setting RowsCount to 1 removes all data rows in one step and keeps the header.
            if (myGrid.RowsCount > 1)
            {
                myGrid.RowsCount = 1;
            }
        }

        /// <summary>
        /// Matches on the displayed alarm text in column 0, not on the numeric code. When nothing
        /// matches it returns Rows.Count, one past the last row, which grid_find_and_add reads as
        /// not present.
        /// </summary>
        private int grid_find_row(string strAlarm)
        {
            // first row(#0) is table header
            for (int r = 1; r < _grid.Rows.Count; r++)
            {
                if ((_grid[r, 0].Value as string) == strAlarm)
                {
                    return r;
                }
            }
            return _grid.Rows.Count;
        }

        private int grid_update_row(int          row,
                                     string     strAlarm,
                                     string     strLevel)
        {
            // Row 0 is the header and is never overwritten; an index outside 1 to RowsCount-1 is
            // handed back unchanged.
            if (row < 1 || row >= _grid.RowsCount)
            {
                return row; // nothing updated, return out of range
            }

            _grid[row, 0].Value = strAlarm;
            _grid[row, 1].Value = strLevel;

            return row;
        }

        private void grid_append_row(string strAlarm, string strAlarmInfo)
        {
            // Each appended row gets its own centred view that uses the grid's background colour.
            SourceGrid.Cells.Views.Cell viewCell = new SourceGrid.Cells.Views.Cell();
            viewCell.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            viewCell.BackColor = _grid.BackColor;

            // append a new row
            int row = _grid.RowsCount;
            _grid.Rows.Insert(row);
            _grid[row, 0] = new SourceGrid.Cells.Cell(strAlarm) { View = viewCell };
            _grid[row, 1] = new SourceGrid.Cells.Cell(strAlarmInfo) { View = viewCell };
        }

        /// <summary>
        /// Rows whose text is absent from newList are deleted, and the rest get the list's text and
        /// level. Walking from the last row down means a removal only shifts rows that were already
        /// visited, and stopping at row 1 keeps the header.
        /// </summary>
        private void grid_update_or_remove(IList<KeyValuePair<string, string>> newList)
        {
            // update or remove from tail towards head(row-1)
            for (int row = _grid.RowsCount - 1; row > 0; row--)
            {
                string strAlarm = _grid[row, 0].Value as string;
                // If newList holds the same text twice, the first entry wins.
                int selectIndex = update_list_find(newList, strAlarm);

                if (selectIndex >= 0)
                {
                    grid_update_row(row, newList[selectIndex].Key, newList[selectIndex].Value);
                }
                else
                {
                    // remove row when not fond
                    _grid.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Appends only texts that have no row yet. Each append is visible to the next
        /// grid_find_row, so a text repeated in newList still yields one row.
        /// </summary>
        private void grid_find_and_add(IEnumerable<KeyValuePair<string, string>> newList)
        {
            // find or append
            foreach (var item in newList)
            {
                int row = grid_find_row(item.Key);
                if (row < 0 || row >= _grid.RowsCount)
                {
                    grid_append_row(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// The order matters: removal and update come first, so grid_find_and_add only appends new
        /// alarms. Example: grid {A, B} with newList {B, C} removes A, rewrites B and appends C.
        /// </summary>
        private void grid_update(IList<KeyValuePair<string, string>> newList)
        {
            grid_update_or_remove(newList);
            grid_find_and_add(newList);
        }

        static private int update_list_find(IList<KeyValuePair<string, string>> newList, string strAlarm)
        {
            for (int i = 0; i < newList.Count; i++)
            {
                if (newList[i].Key == strAlarm)
                    return i;
            }
            return -1;
        }

        public void on_simple_alarm_handler(object sender, EventArgs e)
        {
            simpleAlarmEventArgs args = e as simpleAlarmEventArgs;
            _grid.Invoke(()=>
            {
                // Pairs with level 0 are dropped, so an alarm reported at level 0 loses its row in
                // the reconcile. Unknown codes or levels fall back to their decimal number; for
                // example, code 17 with no table entry shows as "17".
                List<KeyValuePair<string, string>> simpleAlarmList = (
                        from x in (args._update_list.Where(x => x.Value != 0).ToList())
                        let id_alarm  = this.find_alarm(x.Key)
                        let id_level  = this.find_alarm_level(x.Value)
                        let str_alarm = id_alarm >= 0 ? this.get_alarm_text(x.Key) : x.Key.ToString()
                        let str_level = id_level >= 0 ? this.get_level_text(x.Value) : x.Value.ToString()
                        select new KeyValuePair<string, string>(str_alarm, str_level)).ToList();

                grid_update(simpleAlarmList);

                if (_label != null)
                {
                    // The count excludes the header row: with three alarm rows, RowsCount is 4 and
                    // the label shows the prefix followed by 3.
                    _label.Text = string.Format("{0}{1}", LabelTextHead, _grid.RowsCount - 1);
                }
            });
        }

        /// <summary>
        /// Returns the index of the first table entry with this code, or -1; the handler uses only
        /// the sign to choose between the name and the number.
        /// </summary>
        private int find_alarm(int code)
        {
            var map_list = _alarm_map_table.alarmMapList;
            for (int i = 0; i < map_list.Count; i++)
            {
                if (_alarm_map_table.alarmMapList[i].code == code)
                    return i;
            }

            return -1;
        }

        private int find_alarm_level(int leve)
        {
            var map_list = _alarm_map_table.levelMapList;
            for (int i = 0; i < map_list.Count; i++)
            {
                if (_alarm_map_table.levelMapList[i].level == leve)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the first matching name. The numeric fallback matches the one in
        /// on_simple_alarm_handler, so a miss shows the number either way.
        /// </summary>
        private string get_alarm_text(int code)
        {
            foreach (var item in _alarm_map_table.alarmMapList)
            {
                if (item.code == code)
                    return item.name;
            }

            return code.ToString();
        }

        private string get_level_text(int level)
        {
            foreach (var item in _alarm_map_table.levelMapList)
            {
                if (item.level == level)
                    return item.name;
            }

            return level.ToString();
        }

        /// <summary>
        /// Header cell with centred text in the grid's font; automatic sorting is switched off so
        /// header clicks do not reorder the alarm rows.
        /// </summary>
        internal sealed class myHeader : SourceGrid.Cells.ColumnHeader
        {
            public myHeader(object value, Font font) :
                base(value)
            {
                View = new SourceGrid.Cells.Views.ColumnHeader()
                {
                    Font = font,
                    TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter
                };

                // disable auto sort : 
                AutomaticSortEnabled = false;
            }
        }
    }
}
