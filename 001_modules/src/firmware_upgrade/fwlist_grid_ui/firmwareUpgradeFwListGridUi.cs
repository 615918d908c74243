/*
 * Drives a SourceGrid grid in two layouts: a firmware list with a tick box column followed by one
 * column per firmware description field, or a one-column view of a single local file path. Each
 * build method first empties the grid with Redim(0, 0), then writes a fixed header in row 0 and
 * appends data from row 1, so data rows always start at index 1. Every tick box shares the static
 * ValueChanging and ValueChanged handlers, which keep at most one row ticked and stop the active
 * row from being unticked. The chosen value is read back by finding the first ticked row and
 * taking its column 1 text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;

using modules.http_data_def;

namespace firmware_upgrade.fwlist_grid_ui
{
	public class firmwareUpgradeFwListGridUi
	{
		/// <summary>
		/// The grid passed in at construction; every public method redraws it in place.
		/// </summary>
		private SourceGrid.Grid _grid;

		/// <summary>
		/// One view instance shared by every firmware value cell, so they all render centered.
		/// </summary>
		private SourceGrid.Cells.Views.Cell _cell_view_center;
		/// <summary>
		/// View used only for the local file path cell.
		/// </summary>
		private SourceGrid.Cells.Views.Cell _cell_view_left;
		/// <summary>
		/// One balloon tooltip controller shared by the last value cell of every firmware row.
		/// </summary>
		private SourceGrid.Cells.Controllers.ToolTipText _tool_tip_controller;

		public firmwareUpgradeFwListGridUi(SourceGrid.Grid myGrid)
		{
			_grid = myGrid;

			//??? cell view for center ~
			this._cell_view_center = new SourceGrid.Cells.Views.Cell();
			this._cell_view_center.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

			//??? cell view for left
			this._cell_view_left = new SourceGrid.Cells.Views.Cell();
			this._cell_view_left.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;

			//??? an controller
			this._tool_tip_controller = new SourceGrid.Cells.Controllers.ToolTipText();
			this._tool_tip_controller.ToolTipTitle = string.Empty;
			this._tool_tip_controller.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this._tool_tip_controller.IsBalloon = true;

			//call init grid
			firmwareUpgradeFwListGridUi.init_grid(_grid);
			return;
		}


		/// <summary>
		/// Sets grid-wide behaviour: sorting off so rows stay in the order they were added,
		/// row-wise cell optimisation, whole-row selection and a single border.
		/// </summary>
		private static void init_grid(SourceGrid.Grid myGrid)
		{
			//not not support sort~
			myGrid.CustomSort = false;
			myGrid.EnableSort = false;

			//??? default optimization mode ~
			myGrid.OptimizeMode = CellOptimizeMode.ForRows;

			myGrid.SelectionMode = GridSelectionMode.Row;

			//??? border
			myGrid.BorderStyle = BorderStyle.FixedSingle;

			return;
		}


		/// <summary>
		/// Resizes the grid to one header row and one more column than the description list has
		/// entries: column 0 is an empty header over the tick boxes, and column i+1 shows the
		/// localised text of description i. For example, four descriptions give five columns, 0 to
		/// 4.
		/// </summary>
		private static void build_fwid_list_headers(SourceGrid.Grid myGrid)
		{
			List<string> header_list = modules.http_data_def.Http_Response_FwInfo.getDescriptionList();
			//one column for check box
			//the other for fwinfo
			myGrid.Redim(1, header_list.Count + 1);
			myGrid.FixedRows = 1;

			//[0][0] is empty
			myGrid[0, 0] = new MyHeader("", myGrid.Font, true);

			for(int i = 0; i < header_list.Count; i++)
			{
				myGrid[0, i+1] = new MyHeader(DORVORIA.Common.ResourceCulture.GetString(header_list[i]), myGrid.Font, true);
			}

			return;
		}


		/// <summary>
		/// The local file layout has one left-aligned header cell and no tick box column.
		/// </summary>
		private static void build_local_file_path_headers(SourceGrid.Grid myGrid)
		{
			myGrid.Redim(1,1);
			myGrid.FixedRows = 1;

			myGrid[0, 0] = new MyHeader(DORVORIA.Common.ResourceCulture.GetString("LOCAL_FILE_NAME"), myGrid.Font, false);
			return;
		}



		/// <summary>
		/// Removes every row and column, headers included.
		/// </summary>
		public void clearGrid()
		{
			_grid.Redim(0, 0);
			return;
		}

		/// <summary>
		/// Rebuilds the firmware layout from scratch with one row per list entry in list order,
		/// sizes columns and rows, then ticks the first data row.
		/// </summary>
		public void buildFwidList(List<Http_Response_FwInfo> fwList)
		{
			_grid.Redim(0, 0);
			//??? build headers
			firmwareUpgradeFwListGridUi.build_fwid_list_headers(_grid);

			foreach(var d in fwList)
			{
				fwid_list_add_row(_grid, _tool_tip_controller, d);
			}

			// Columns from 2 on are sized to their content; columns 0 and 1 are switched to
			// stretch only afterwards, so StretchToFit hands the spare width to the tick box
			// column and to column 1, the value read back by getFwidSelectedFwidString.
			for(int i = 2; i < _grid.ColumnsCount; i ++)
			{
				_grid.Columns[i].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize;
			}
			_grid.Columns.AutoSize(true);
			_grid.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch;
			_grid.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch;
			_grid.Columns.StretchToFit();

			for (int i = 0; i < _grid.RowsCount; i++)
			{
				// Header and data rows all get the same fixed height of 27.
				_grid.Rows.SetHeight(i, 27);
			}

			//??? select the first row
			if(_grid.RowsCount > 1)
			{
				// Focusing row 1 first makes it the active position, so the ValueChanged handler
				// keeps its tick if the user clicks it off. Any exception from focusing is ignored
				// and the tick is still set; setting it runs ValueChanging, which clears every
				// other row.
				try
				{
					_grid.Selection.Focus(new Position(1, 0), false);
				}
				catch (Exception) { }
				((Cell)(_grid[1, 0] as SourceGrid.Cells.CheckBox)).Value = true;
			}

			return;
		}


		/// <summary>
		/// Shows one file path in a one-column grid, with the header in row 0 and the path in row
		/// 1, stretched to fill the width.
		/// </summary>
		public void buildLocalFilePathList(string filePath)
		{
			_grid.Redim(0, 0);
			//??? build headers
			firmwareUpgradeFwListGridUi.build_local_file_path_headers(_grid);

			//??? add selected row at the bottom ~
			int selected_row = _grid.RowsCount;
			// Once the header is built, RowsCount is 1, so the path row is inserted at index 1.
			_grid.Rows.Insert(selected_row);

			_grid[selected_row, 0] = new Cell((object)filePath);
			((SourceGrid.Cells.Virtual.CellVirtual)_grid[selected_row, 0]).View = _cell_view_left;

			//??? invalid cell
			_grid.InvalidateCell(new Position(selected_row, 0));

			_grid.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch;
			_grid.Columns.StretchToFit();

			for (int i = 0; i < _grid.RowsCount; i++)
			{
				_grid.Rows.SetHeight(i, 27);
			}

			return;
		}


		/// <summary>
		/// Writes column 1 of the first ticked row into strValue and returns true. It returns false
		/// and leaves strValue unchanged when no row is ticked or the cell can't be read.
		/// </summary>
		public bool getFwidSelectedFwidString(ref string strValue)
		{
			int selected_row = firmwareUpgradeFwListGridUi.get_fwid_list_selected_row_id(_grid);

			if (selected_row < 0)
			{
				return false;
			}

			if (!firmwareUpgradeFwListGridUi.get_cell_string(_grid, selected_row, 1, ref strValue))
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Appends one firmware row at the bottom: an unticked tick box in column 0 wired to the
		/// single-choice handlers, then each description value centered in columns 1 onward.
		/// </summary>
		private void fwid_list_add_row(SourceGrid.Grid myGrid, IController toolTipController, Http_Response_FwInfo fwinfo)
		{
			int current_row = myGrid.RowsCount;
			myGrid.Rows.Insert(current_row);

			List<string> valueList = fwinfo.getDescriptionValueList();

			//??? column [0] for check box
			Cell check_box = new SourceGrid.Cells.CheckBox(null, false);
			myGrid[current_row, 0] = check_box;
			CustomEvents events = new CustomEvents();
			myGrid[current_row, 0].AddController(events);
			events.ValueChanging += events_ValueChanging;
			events.ValueChanged += events_ValueChanged;

			for (int i = 0; i < valueList.Count; i++)
			{
				Cell cell_value = new Cell(valueList[i].ToString());
				cell_value.View = _cell_view_center;
				myGrid[current_row, i+1] = cell_value;
			}

			//??? add toolTip for the last column
			myGrid[current_row, valueList.Count].AddController(toolTipController);
			// The last value sits in column valueList.Count because the tick box shifts every
			// value one column right, and its tooltip repeats its own text. For example, with four
			// values, value index 3 lands in column 4.
			myGrid[current_row, valueList.Count].ToolTipText = valueList[valueList.Count - 1];

			return;
		}


		/// <summary>
		/// Returns false for a null grid, a grid with only the header, the header row, column 0, or
		/// an index past the end. Otherwise it copies the cell value's text into strValue.
		/// </summary>
		private static bool get_cell_string(SourceGrid.Grid myGrid, int row, int col, ref string strValue)
		{
			if (myGrid == null || myGrid.RowsCount <= 1)
			{
				return false;
			}

			if (row < 1 || row >= myGrid.RowsCount)
			{
				return false;
			}

			if (col < 1 || col >= myGrid.ColumnsCount)
			{
				return false;
			}

			strValue = myGrid[row, col].Value.ToString();
			return true;
		}


		/// <summary>
		/// Scans data rows from row 1 down and returns the first ticked row's index, or -1 when
		/// there are no data rows or none is ticked.
		/// </summary>
		private static int get_fwid_list_selected_row_id(SourceGrid.Grid myGrid)
		{
			if (myGrid == null || myGrid.RowsCount <= 1)
			{
				return -1;
			}

			for (int i = 1; i < myGrid.RowsCount; i++)
			{
				if((bool)(((Cell)(myGrid[i, 0] as SourceGrid.Cells.CheckBox)).Value))
				{
					return i;
				}
			}

			return -1;
		}


		/// <summary>
		/// Runs after a tick box changes: if it was just unticked while at the grid's active
		/// position, it is ticked again and redrawn, so the focused row can't be left unticked.
		/// </summary>
		static private void events_ValueChanged(object sender, EventArgs e)
		{
			CellContext context = ((CellContext)(sender));
			var cellCheckbox = (context.Cell as SourceGrid.Cells.CheckBox);
			var my_grid = context.Grid as SourceGrid.Grid;

			var selection = my_grid.Selection;

			if ((bool)cellCheckbox.Value == false && context.Position == selection.ActivePosition)
			{
				cellCheckbox.Value = true;
				my_grid.InvalidateCell(cellCheckbox);
			}

			return;
		}

		/// <summary>
		/// Runs before a tick box changes: when it is about to be ticked, the same column in every
		/// other data row is set to false and redrawn, so at most one row stays ticked. Unticking
		/// needs nothing here.
		/// </summary>
		static private void events_ValueChanging(object sender, ValueChangeEventArgs e)
		{
			CellContext context = ((CellContext)(sender));

			var my_grid = context.Grid as SourceGrid.Grid;
			bool new_value = (bool)e.NewValue;
			bool old_value = (bool)e.OldValue;

			if (new_value == true)
			{
				int selected_col = context.Position.Column;
				for (int i = 1; i < my_grid.RowsCount; i++)
				{
					if (i != context.Position.Row)
					{
						my_grid[i, selected_col].Value = false;
						my_grid.InvalidateCell(new Position(i, selected_col));
					}
				}
			}

			return;
		}


		/// <summary>
		/// Column header with its own view, which takes the grid's font and either centered or left
		/// alignment, with automatic sorting turned off.
		/// </summary>
		internal class MyHeader : SourceGrid.Cells.ColumnHeader
		{
			public MyHeader(object value, System.Drawing.Font font, bool centerAlignH = true) : base(value)
			{
				SourceGrid.Cells.Views.ColumnHeader view = new SourceGrid.Cells.Views.ColumnHeader();

				view.Font = font;

				if (centerAlignH)
					view.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
				else
					view.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;

				this.View = view;
				this.AutomaticSortEnabled = false;
			}
		}
	}
}
