/*
 * Shows parsed records in tabbed grids, one grid and tab for each record type in the worker's
 * prototype list, matched by runtime type. initTabCtrl builds the type-to-grid dictionary and the
 * tabs, and it must run before records are added, since add_records looks up each record's type
 * there. The first record that reaches an empty grid creates its header row from the record's
 * field names, localised through ResourceCulture; every record then becomes one row of centred
 * text. Once per record name it also collects the field names and data types of each type seen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DORVORIA.Common;

using C1.Win.C1Command;

using DomenicDenicola.Extensions;

using modules.data_upload.business;
using modules.data_upload.data_parsing;

using SourceGrid;
using SourceGrid.Cells;

namespace modules.data_upload.grid_ui
{
	public class dataUploadGridUi
	{
		/// <summary>
		/// recName is the trimmed Description attribute, or else the type name. It is stored
		/// unlocalised and translated only in ToString, together with each key of memTypeList.
		/// </summary>
		public class recMemberTypeList {
			public string recName { get; private set; }
			public List<KeyValuePair<string, string>> memTypeList { get; internal set; }
			public recMemberTypeList(dataUploadRecordBase rec)
			{
				var recType = rec.GetType();
				var descAttr = recType.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault()
					as DescriptionAttribute;
				recName = descAttr != null && descAttr.Description.Trim().Length > 0 ?
					descAttr.Description.Trim() : recType.Name;
				memTypeList = new List<KeyValuePair<string, string>>();
			}
			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.Append("{");
				sb.AppendFormat("rec_name: {0}, ", ResourceCulture.GetString(recName));
				var list = memTypeList.Select(x => (ResourceCulture.GetString(x.Key)+": "+x.Value)).ToList();
				var str_list = string.Join(", ", list);
				sb.AppendFormat("[{0}]", str_list);
				sb.Append("}");
				return sb.ToString();
			}
		}

		public List<recMemberTypeList> listOfRecMemberTypeList { get; private set; }

		public string str_listOfRecMemberTypeList
		{
			get {
				return string.Join(", ", listOfRecMemberTypeList);
			}
		}

		readonly dataUploadParsingWorker _parsing_worker;

		readonly Dictionary<Type, Grid> _rec_type_grid_dict;

		readonly dataUploadRecordExportSupport _export_support;

		readonly C1DockingTab _tab_ctrl;

		/// <summary>
		/// One view object shared by every data cell in every grid.
		/// </summary>
		readonly SourceGrid.Cells.Views.Cell _cell_view_center;

		readonly embed_form.EmbededForm _host_form;

		public dataUploadGridUi(C1DockingTab tabCtrl, embed_form.EmbededForm hostForm)
		{
			_parsing_worker = dataUploadParsingWorker.getInstance();
			_rec_type_grid_dict = new Dictionary<Type, Grid>();
			_export_support = new dataUploadRecordExportSupport();
			_tab_ctrl = tabCtrl;
			_host_form = hostForm;

			var cellView = new SourceGrid.Cells.Views.Cell();
			cellView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
			_cell_view_center = cellView;
			listOfRecMemberTypeList = new List<recMemberTypeList>();
		}

		/// <summary>
		/// Dictionary.Add throws if the prototype list holds two entries of the same runtime type.
		/// </summary>
		protected void build_rec_type_grid_dict()
		{
			_rec_type_grid_dict.Clear();
			foreach (var tp in _parsing_worker.recordTypeList) {
				var myType = tp.GetType();
				var item = new Grid(){OptimizeMode = CellOptimizeMode.ForRows};
				_rec_type_grid_dict.Add(myType, item);
			}
		}

		public void initTabCtrl()
		{
			build_rec_type_grid_dict();
			_tab_ctrl.TabPages.Clear();
			foreach (var tp in _parsing_worker.recordTypeList) {
				var typ = tp.GetType();
				var descAttr = typ.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault()
					as DescriptionAttribute;
				// Tab text is the localised Description, or else the plain type name without
				// localisation.
				var tabName = descAttr != null && descAttr.Description.Trim().Length > 0 ?
					ResourceCulture.GetString(descAttr.Description.Trim()) : typ.Name;
				var tabItem = new C1DockingTabPage() {
					Text=tabName, BackColor = _tab_ctrl.BackColor };
				_tab_ctrl.Controls.Add(tabItem);
				var grid = _rec_type_grid_dict[tp.GetType()];
				tabItem.Controls.Add(grid);
				grid.Dock = DockStyle.Fill;
				grid.BackColor = tabItem.BackColor;
				grid.CustomSort = grid.EnableSort = false;
				grid.OptimizeMode = CellOptimizeMode.ForRows;
				grid.SelectionMode = GridSelectionMode.Row;
				grid.BorderStyle = BorderStyle.FixedSingle;
				grid.AutoStretchColumnsToFitWidth = false;
				// Keeps the header row fixed in place while the data rows scroll.
				grid.FixedRows = 1;
			}
		}

		/// <summary>
		/// Removes rows and columns, so the next record that reaches a grid rebuilds its header
		/// row.
		/// </summary>
		public void clearGrids()
		{
			if (_rec_type_grid_dict == null) {
				return;
			}

			foreach (var item in _rec_type_grid_dict.Values) {
				item.Rows.Clear();
				item.Columns.Clear();
			}
		}

		public void clearAllGridTable()
		{
			foreach (var item in _rec_type_grid_dict.Values) {
				item.Redim(0, 0);
			}
		}

		/// <summary>
		/// Keeps the header row and its columns. Because the grid still has a row, the next record
		/// is added as data without rebuilding the header or touching listOfRecMemberTypeList.
		/// </summary>
		public void clearAllGridTableToHeader()
		{
			foreach (var item in _rec_type_grid_dict.Values) {
				item.Redim(item.ColumnsCount > 0 ? 1 : 0, item.ColumnsCount);
			}
		}

		public void addRecords(IList<dataUploadRecordBase> recList)
		{
			add_records(recList);
		}

		public void flash_data_parse_record_event_handler(object sender, EventArgs e)
		{
			var arg = e as dataUploadUi.flashDataParseRecordEventArgs;
			// Grid changes run on the host form's thread through Invoke.
			_host_form.Invoke(()=>{ add_records(arg.dataList); });
		}

		void add_records(IEnumerable<dataUploadRecordBase> recList)
		{
			// Null records are skipped. A record whose type is not in the dictionary throws
			// KeyNotFoundException.
			foreach (var item in recList.Where(rec => (rec != null)).ToList()) {
				var grid = _rec_type_grid_dict[item.GetType()];
				add_grid_row(item, grid);
			}
		}

		internal class MyHeader : SourceGrid.Cells.ColumnHeader
		{
			public MyHeader(object value, Font font):base(value)
			{
				var view = new SourceGrid.Cells.Views.ColumnHeader(){
					Font = font,
					TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
				};
				base.View = view;
				base.AutomaticSortEnabled = false;
			}
		}

		protected void add_grid_row(dataUploadRecordBase rec, Grid myGrid)
		{
			// Only an empty grid gets a header. Alarm records take their header text from their
			// own list, which is not localised.
			if (myGrid.Rows.Count == 0) {
				List<object> values;
				if (rec.GetType() != typeof(dataUploadRecordAlarm)) {
					var header = _export_support.parseObjectOrderAttribName(rec);
					add_row_header(header, myGrid);
				} else {
					add_row_header_alarm(rec as dataUploadRecordAlarm, myGrid);
				}
				values = _export_support.parseObjectValue(rec);
				add_a_row(values, myGrid);

				var mem_type_list = new recMemberTypeList(rec){
					memTypeList = _export_support.parseObjectOrderAttribNameDataType(rec)
				};
				// Kept once per recName, so the first record of each name decides its entry.
				if (listOfRecMemberTypeList.Find(x => (x.recName == mem_type_list.recName)) == null) {
					listOfRecMemberTypeList.Add(mem_type_list);
				}
			} else {
				var values = _export_support.parseObjectValue(rec);
				add_a_row(values, myGrid);
			}
		}

		protected void add_row_header(List<object> headers, Grid myGrid)
		{
			myGrid.Redim(1, headers.Count);
			for (int c = 0; c < headers.Count; ++c) {
				// For a header such as "abc<x>", only "abc" is looked up for localisation and
				// "<x>" is appended unchanged.
				if (headers[c].ToString().Contains("<")) {
					myGrid[0, c] = new MyHeader(ResourceCulture.GetString(headers[c].ToString().Substring(0, headers[c].ToString().IndexOf('<'))) + headers[c].ToString().Substring(headers[c].ToString().IndexOf('<')), myGrid.Font);
				}
				else
				{
					myGrid[0, c] = new MyHeader(ResourceCulture.GetString(headers[c].ToString()), myGrid.Font);
				}
			}
			for (int c = 0; c < myGrid.ColumnsCount; ++c) {
				myGrid.Columns[c].AutoSizeMode = SourceGrid.AutoSizeMode.Default | SourceGrid.AutoSizeMode.EnableAutoSize;
			}
			myGrid.Columns.AutoSize(true);
		}

		protected void add_row_header_alarm(dataUploadRecordAlarm rec, Grid myGrid)
		{
			var header = rec.alarmHeaderList;
			myGrid.Redim(1, header.Count);
			for (int c = 0; c < header.Count; ++c) {
				myGrid[0, c] = new MyHeader(header[c], myGrid.Font);
			}
			for (int c = 0; c < myGrid.ColumnsCount; ++c) {
				myGrid.Columns[c].AutoSizeMode = SourceGrid.AutoSizeMode.Default | SourceGrid.AutoSizeMode.EnableAutoSize;
			}
			myGrid.Columns.AutoSize(true);
		}
					
		protected void add_a_row(List<object> values, Grid myGrid)
		{
			var colNum = myGrid.ColumnsCount;
			var rowIndex = myGrid.RowsCount;
			myGrid.Rows.Insert(rowIndex);

			// Values beyond the column count are dropped, and missing values leave cells empty.
			for (int c = 0; c < values.Count && c < colNum; ++c) {
				var item = new SourceGrid.Cells.Cell(values[c].ToString()){View = _cell_view_center};
				myGrid[rowIndex, c] = item;
			}
			// Two rows means the header plus the first data row, so the columns are sized once to
			// fit real data rather than on every row.
			if (myGrid.RowsCount == 2) {
				myGrid.Columns.AutoSize(true);
			}
		}
	}

}
