/*
 * Lays out a grid of child controls (labels, buttons, text boxes, combo boxes) in rows and
 * columns, with a column title strip drawn just below the inherited head area. Changing the row or
 * column count rebuilds the cell wrappers through create_table. Geometry is then recomputed in a
 * fixed order: title strip, client area, column widths, title cells, cell rectangles, and finally
 * control placement, because each step reads what the one before produced. Each cell is an
 * ActionItem_Base subclass created by reflection from its ItemType, and ActionItem_Button cells
 * route Click to OnButtonClicked with their row and column. Fit helpers shrink a column's controls
 * to its largest preferred size and record that in FitType, so later layouts keep the fit.
 */
#region Using Directives

using System; // used for EventArgs
using System.Drawing; // used for Graphics, Size
using System.Windows.Forms; // used for control classes
using System.Collections; // used for ArrayList
using System.Collections.Generic; // used for List
using System.Reflection; // used for Assembly, used in function createControl
using System.ComponentModel;
using System.Windows.Forms.Design;
using support.enumextension;
//
#endregion

namespace ControlLibs
{
	[System.ComponentModel.ToolboxItem( true )] //设置控件为工具箱子项
	public class UDActionTable : InfoHeader
	{
		public UDActionTable()
		{
			//创建控件的组成个数，先创建表格，然后由表格出发引起相应的工具栏的分布事件
			InitializeComponent();
			// Both counts are still 0 here, so the tables come out empty and ctrls_layout returns
			// early; the geometry calls still run so the title strip and client rectangles exist
			// before the first paint.
			create_table( _row_num, _col_num );
			//
			update_col_header_rect();
			// The client rectangle starts at _rect_col_head.Bottom, so update_col_header_rect must
			// run first; create_col_width_list must precede create_col_header_list and
			// calc_cell_rect_list because both read _col_pos_list.
			update_client_rect();
			create_col_width_list( _rect_client );
			create_col_header_list();
			calc_cell_rect_list( _rect_client );
			ctrls_layout();
			//
		}

		//
		[System.ComponentModel.DefaultValue( 0 )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.Description( "设置行数" )]
		[System.ComponentModel.DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public int RowNum
		{
			get => _row_num;
			set
			{
				if( _row_num != value )
				{
					// The field is assigned inside the argument so create_table and the later
					// steps see the new count. Title rectangles and titles are not rebuilt because
					// the column count has not changed.
					create_table( _row_num = value, _col_num );
					update_client_rect();
					create_col_width_list( _rect_client );
					calc_cell_rect_list( _rect_client );
					ctrls_layout();
				}
			}
		}
		[System.ComponentModel.DefaultValue( 0 )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.Description( "设置列数" )]
		[System.ComponentModel.DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public int ColumnNum
		{
			get => _col_num;
			set
			{
				if( _col_num != value )
				{
					// A column count change also rebuilds the titles, which create_col_header_list
					// resets to "col i" whenever their count differs from _col_num.
					create_table( _row_num, _col_num = value );
					update_col_header_rect();
					update_col_header_rect();
					update_client_rect();
					create_col_width_list( _rect_client );
					create_col_header_list();
					calc_cell_rect_list( _rect_client );
					ctrls_layout();
				}
			}
		}

		//这个属性仅仅用于外部调用，代码调试do not use，这个属性通过getMaxfitsize()取代
		[System.ComponentModel.Browsable( false )]
		public Size
			FitSize
		{
			// Width is the sum of each column's largest preferred width. Height is the title strip
			// plus each row's largest preferred height plus the inherited head height. With no
			// cells, only the strip height is returned and the width is 0.
			get
			{
				Size t_size = new Size();
				t_size.Height = _rect_col_head.Height;
				if( _ctrl_table == null || _ctrl_table.Count == 0 )
					return t_size;
				t_size.Width = get_max_fit_width();
				t_size.Height += get_max_fit_height();
				return t_size;
			}
		}

		//

		//定义列头部字体属性
		private Font _col_head_font = new Font( "宋体", 9F, FontStyle.Regular );

		[System.ComponentModel.DefaultValue( typeof( Font ), "宋体, 9pt, FontStyle.Regular" )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public virtual Font ColumnHeadFont
		{
			get => _col_head_font;
			set
			{
				// A null font is ignored and the current one is kept.
				if( value != null )
				{
					_col_head_font = value;
					_refresh();
				}
			}
		}
		//
		public void SetTableMatrix( int rowNum, int colNum )
		{
			// Unlike RowNum and ColumnNum, zero or negative counts are rejected here, so this path
			// never produces an empty table.
			if( rowNum <= 0 || colNum <= 0 )
				return;
			// Rebuilding only when a count differs keeps the existing cell controls, their types
			// and their handlers when the matrix is unchanged.
			if( rowNum != _row_num || colNum != _col_num )
			{
				create_table( _row_num = rowNum, _col_num = colNum );
				update_col_header_rect();
				update_client_rect();
				create_col_width_list( _rect_client );
				create_col_header_list();
				calc_cell_rect_list( _rect_client );
				ctrls_layout();
			}
		}

		public void setColumnHeaderTextRange( List<string> headerTextList )
		{
			if( _col_header_list == null )
				return;
			if( headerTextList == null )
				return;
			// Copies pairwise up to the shorter list. With 3 columns and 2 strings, column 2 keeps
			// its old title and extra strings are dropped. The titles survive resizes but are
			// reset when the column count changes.
			for( int i = 0; i < headerTextList.Count && i < _col_header_list.Count; ++i )
				_col_header_list[i] = headerTextList[i];
			Invalidate();
		}
		//
		public int getMaxFitHeight()
		{
			// get_max_fit_height already includes the inherited head height; this adds the column
			// title strip on top.
			return get_max_fit_height() + _rect_col_head.Height;
		}
		//
		public ActionItem_Base getCtrl( int rowID, int colID )
		{
			// Out-of-range indices give null rather than throwing.
			if( is_row_id_valid_tool( rowID ) == false || is_col_id_valid_tool( colID ) == false )
				return null;
			return _ctrl_table[rowID][colID];
		}
		//
		public void setCtrlType( int rowID, int colID, ItemType type )
		{
			// create_ctrl keeps the cell untouched if it already has this type. Otherwise the new
			// item starts with FitType none, so any fit on this cell is lost and ctrls_layout
			// stretches it to fill the cell.
			create_ctrl( rowID, colID, type );
			ctrls_layout();
		}

		public void setColumnCtrlToFitWidth( int colID )
		{
			if( _ctrl_table == null || _row_num <= 0 || is_col_id_valid_tool( colID ) == false )
				return;

			// One width, the column maximum, is applied to every row so the column's controls line
			// up. The FitType flag set per cell lets ctrls_layout reapply the fit after resizes.
			int t_width = get_column_fit_width( colID );
			for( int i = 0; i < _row_num; ++i )
				set_ctrl_to_fit_width_tool( i, colID, t_width );
		}

		protected void set_ctrl_to_fit_width_tool( int rowID, int colID, int Width )
		{
			if( _ctrl_table == null || is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			// Clamps to the cell width minus 2, leaving the 1-pixel frame on each side uncovered.
			if( Width >= _rect_table[rowID][colID].Width - 2 )
				Width = _rect_table[rowID][colID].Width - 2;
			_ctrl_table[rowID][colID].Ctrl.Width = Width;

			int t_col_left = _rect_table[rowID][colID].Left;
			int t_col_width = _rect_table[rowID][colID].Width;
			// Centers the control horizontally. For example, a cell at left 100 and width 80 with
			// a fit width of 50 gives 100 + 15 = 115.
			int t_current_left = t_col_left + ( t_col_width - Width ) / 2;
			if( t_current_left == t_col_left )
				t_current_left = t_col_left + 1;
			_ctrl_table[rowID][colID].Ctrl.Left = t_current_left;
			// Adds the flag without clearing col_height, so a cell can be fitted on both axes at
			// once.
			_ctrl_table[rowID][colID].FitType |= EnumFitType.col_width;
		}

		public void setColumnCtrlToFitHeight( int colID )
		{
			if( _ctrl_table == null || _row_num <= 0 || is_col_id_valid_tool( colID ) == false )
				return;

			int t_height = get_column_fit_height( colID );
			for( int i = 0; i < _row_num; ++i )
				set_ctrl_to_fit_height_tool( i, colID, t_height );
		}

		protected void set_ctrl_to_fit_height_tool( int rowID, int colID, int Height )
		{
			if( _ctrl_table == null || is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			// Same clamp and centering as the width helper, applied to the vertical axis. A cell
			// at top 40 and height 30 with a fit height of 20 puts the control at 45.
			if( Height >= _rect_table[rowID][colID].Height - 2 )
				Height = _rect_table[rowID][colID].Height - 2;
			_ctrl_table[rowID][colID].Ctrl.Height = Height;

			int t_col_top = _rect_table[rowID][colID].Top;
			int t_col_height = _rect_table[rowID][colID].Height;
			int t_current_top = t_col_top + ( t_col_height - Height ) / 2;
			if( t_current_top == t_col_top )
				t_current_top = t_col_top + 1;
			_ctrl_table[rowID][colID].Ctrl.Top = t_current_top;
			_ctrl_table[rowID][colID].FitType |= EnumFitType.col_height;
		}

		protected void set_ctrl_to_fit_rect_tool( int rowID, int colID )
		{
			if( _ctrl_table == null || is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			// Fills the cell inside its 1-pixel frame. Resetting FitType to none drops any earlier
			// fit for this cell.
			int width = _rect_table[rowID][colID].Width - 2;
			int height = _rect_table[rowID][colID].Height - 2;
			int top = _rect_table[rowID][colID].Top + 1;
			int left = _rect_table[rowID][colID].Left + 1;
			_ctrl_table[rowID][colID].Ctrl.Location = new System.Drawing.Point( left, top );
			_ctrl_table[rowID][colID].Ctrl.Size = new System.Drawing.Size( width, height );
			_ctrl_table[rowID][colID].FitType = EnumFitType.none;
		}
		protected void set_ctrl_to_fit_rect_x_tool( int rowID, int colID )
		{
			if( _ctrl_table == null || is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			// Stretches only horizontally and leaves FitType alone. ctrls_layout uses it for the
			// axis a fitted cell does not fit.
			int width = _rect_table[rowID][colID].Width - 2;
			int left = _rect_table[rowID][colID].Left + 1;
			_ctrl_table[rowID][colID].Ctrl.Left = left;
			_ctrl_table[rowID][colID].Ctrl.Width = width;
		}
		protected void set_ctrl_to_fit_rect_y_tool( int rowID, int colID )
		{
			if( _ctrl_table == null || is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			int height = _rect_table[rowID][colID].Height - 2;
			int top = _rect_table[rowID][colID].Top + 1;
			_ctrl_table[rowID][colID].Ctrl.Top = top;
			_ctrl_table[rowID][colID].Ctrl.Height = height;
		}

		/// <summary>
		/// Wraps one cell: it remembers the row, column and ItemType, creates the real WinForms
		/// control, and adds it to the parent's Controls. The table later removes and disposes that
		/// control.
		/// </summary>
		public abstract class ActionItem_Base
		{
			protected UserControl _parent = null;
			protected Control _ctrl = null;
			protected ItemType _type;
			protected string _text;
			//
			internal EnumFitType FitType { get; set; }

			//
			protected int _row = -1;
			protected int _col = -1;
			//
			public ActionItem_Base( int rowID, int colID, ItemType type, UserControl parent )
			{
				_row = rowID;
				_col = colID;
				_type = type;
				_parent = parent;
				FitType = EnumFitType.none;
			}
			protected virtual void create_control<T>() where T : Control
			{
				Type t_type = typeof( T );
				Assembly t_assembly = Assembly.GetAssembly( t_type );
				PropertyInfo[] t_infos = t_type.GetProperties();
				// Uses the parameterless constructor of the control type, found by full name in
				// the type's own assembly.
				_ctrl = ( t_assembly.CreateInstance( t_type.FullName ) ) as T;
				_parent.Controls.Add( _ctrl );
				//
			}
			public void setSize( System.Drawing.Size sz )
			{
				_ctrl.Size = sz;
			}
			//
			public virtual System.Drawing.Size getPreferedSize()
			{
				//字体以窗体的字体为准
				//
				_ctrl.SuspendLayout();
				// The control is briefly set to 0×0 to read PreferredSize and then given its
				// original size back. The fit helpers call this once for every cell they measure.
				Size t_size = _ctrl.Size;
				_ctrl.Size = new System.Drawing.Size( 0, 0 );
				Size t_prfsize = _ctrl.PreferredSize;
				_ctrl.Size = t_size;
				_ctrl.ResumeLayout();
				//
				return t_prfsize;
			}

			//
			public virtual void setText( string strText )
			{
				_ctrl.Text = strText;
			}

			public virtual Control Ctrl
			{
				get => _ctrl;
			}

			public abstract void setAligmentH( System.Drawing.ContentAlignment alignH );

			public abstract void ClearEventHandler();
		}

		/// <summary>
		/// AutoSize is turned off so the table alone decides the size. Anchor None stops the
		/// default top-left anchoring, since ctrls_layout places every control itself.
		/// </summary>
		public class ActionItem_Label : ActionItem_Base
		{
			private Label _refx;
			public ActionItem_Label( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.label, parent )
			{
				create_control<Label>();
				_refx = _ctrl as Label;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				setAligmentH( ContentAlignment.MiddleLeft );
			}
			public override void ClearEventHandler()
			{
			}
			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
				_refx.TextAlign = alignH;
			}
		}

		public class ActionItem_Button : ActionItem_Base
		{
			private Button _refx;
			public ActionItem_Button( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.button, parent )
			{
				create_control<Button>();
				_refx = _ctrl as Button;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				setAligmentH( ContentAlignment.MiddleLeft );
			}
			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
				_refx.TextAlign = alignH;
			}
			/// <summary>
			/// Asks the helper to drop the button's Click handlers, named by the key string, before
			/// remove_ctrl disposes the control.
			/// </summary>
			public override void ClearEventHandler()
			{
				//注：重要的经验如果连续 10次调用到该函数，那么到第 11次时候会出现堆溢出崩溃，这是一个很严重的错误，检查移除事件的方法。
				SupportLibs.RemoveEventHelper.RemoveEvent<Button>( _refx, "EventClick" );
			}
		}

		/// <summary>
		/// Uses the same Button control as ActionItem_Button. create_ctrl compares exact types, so
		/// btn_Click is not attached to these cells.
		/// </summary>
		public class ActionItem_TwoStateButton : ActionItem_Base
		{
			private Button _refx;
			public ActionItem_TwoStateButton( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.button_twostates, parent )
			{
				create_control<Button>();
				_refx = _ctrl as Button;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				setAligmentH( ContentAlignment.MiddleLeft );
			}
			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
				_refx.TextAlign = alignH;
			}

			public override void ClearEventHandler()
			{
				//重要的经验如果连续 10次调用到该函数，那么到第 11次时候会出现堆溢出崩溃，这是一个很严重的错误，检查移除事件的方法。
				SupportLibs.RemoveEventHelper.RemoveEvent<Button>( _refx, "EventClick" );
			}
		}

		public class ActionItem_TextBox : ActionItem_Base
		{
			private TextBox _refx;
			public ActionItem_TextBox( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.textbox, parent )
			{
				create_control<TextBox>();
				_refx = _ctrl as TextBox;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				setAligmentH( HorizontalAlignment.Left );
			}
			/// <summary>
			/// This ContentAlignment overload does nothing; TextBox alignment goes through the
			/// HorizontalAlignment overload below.
			/// </summary>
			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
			}
			public void setAligmentH( HorizontalAlignment alignH )
			{
				_refx.TextAlign = alignH;
			}
			public override void ClearEventHandler()
			{
			}
		}

		public class ActionItem_TextBoxNumeric : ActionItem_Base
		{
			private TextBox _refx;
			public ActionItem_TextBoxNumeric( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.textbox_numeric, parent )
			{
				create_control<TextBox>();
				_refx = _ctrl as TextBox;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				setAligmentH( HorizontalAlignment.Left );
			}
			/// <summary>
			/// This ContentAlignment overload does nothing, as in ActionItem_TextBox; the
			/// HorizontalAlignment overload sets the alignment.
			/// </summary>
			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
			}
			public void setAligmentH( HorizontalAlignment alignH )
			{
				_refx.TextAlign = alignH;
			}
			public override void ClearEventHandler()
			{
			}
		}

		public class ActionItem_ComboBox : ActionItem_Base
		{
			private ComboBox _refx;
			protected System.Drawing.ContentAlignment _text_align_h = ContentAlignment.MiddleLeft;

			public ActionItem_ComboBox( int rowID, int colID, UserControl parent )
			  : base( rowID, colID, ItemType.combobox, parent )
			{
				create_control<ComboBox>();
				_refx = _ctrl as ComboBox;
				_refx.Sorted = false;
				_refx.AutoSize = false;
				_refx.Anchor = AnchorStyles.None;
				// DropDownList makes the box select-only, so the user cannot type text into it.
				_refx.DropDownStyle = ComboBoxStyle.DropDownList;
				setAligmentH( ContentAlignment.MiddleLeft );
			}


			private void cmbBox_DrawItem( object sender, DrawItemEventArgs e )
			{
				// An index below 0 means there is no item to draw.
				if( e.Index < 0 )
					return;
				e.DrawBackground();
				e.DrawFocusRectangle();
				// The item text is drawn 3 pixels below the item bounds' top, in the foreground
				// color the event supplies.
				using( SolidBrush fore_brush = new SolidBrush( e.ForeColor ) )
					e.Graphics.DrawString(
					  _refx.Items[e.Index].ToString(), e.Font,
					  fore_brush, e.Bounds.X, e.Bounds.Y + 3 );
			}

			public override void setAligmentH( System.Drawing.ContentAlignment alignH )
			{
				_text_align_h = alignH;
			}
			public override void setText( string strText )//strText是行文本
			{
				//无任何成员使用具体ctrl的setText功能。
			}
			public override void ClearEventHandler()
			{
			}
		}
		//

		//
		internal enum EnumFitType { none, col_width, col_height };//
		//
		public enum ItemType
		{
			/// <summary>
			/// Each Description text must match a nested class name. create_ctrl appends the value
			/// from Description() to the outer type name to find the class to instantiate, so
			/// renaming a class without its Description breaks creation.
			/// </summary>
			[System.ComponentModel.Description( "ActionItem_Label" )]
			label,
			[System.ComponentModel.Description( "ActionItem_Button" )]
			button,
			[System.ComponentModel.Description( "ActionItem_TwoStateButton" )]
			button_twostates,
			[System.ComponentModel.Description( "ActionItem_TextBox" )]
			textbox,
			[System.ComponentModel.Description( "ActionItem_TextBoxNumeric" )]
			textbox_numeric,
			[System.ComponentModel.Description( "ActionItem_ComboBox" )]
			combobox,
		};
		//
		public class ButtonClickEventArgs : EventArgs
		{
			//返回触发状态的按键'行列标号，以及该行的所有ActionItem_Base集合,
			//用户必须自己用Command.Name来判断
			// 比如
			// ActionBase_item base=e.ctrls_list_of_row[e.cols_id];//获得实例
			// string command=base.Ctrl.Name;//获得命令名
			//
			public int row_id = 0;
			/// <summary>
			/// col_id is the clicked cell's column index, which can be used to index
			/// ctrls_list_of_row.
			/// </summary>
			public int col_id = 0;
			/// <summary>
			/// Holds every item of the clicked row in column order, filled by btn_Click.
			/// </summary>
			public List<ActionItem_Base> ctrls_list_of_row = new List<ActionItem_Base>();
		}
		//
		public delegate void ButtonClickHandler( object sender, ButtonClickEventArgs e );
		//
		public event ButtonClickHandler OnButtonClicked;

		#region 变量初始化
		//--------------------------------------------属性变量区-----------------
		protected List<List<ActionItem_Base>> _ctrl_table;
		/// <summary>
		/// Cell rectangles indexed [row][column], rebuilt by calc_cell_rect_list from _col_pos_list
		/// and the client height.
		/// </summary>
		protected List<List<Rectangle>> _rect_table;
		/// <summary>
		/// Per-column left and width only; the height stays 0 because row heights are applied in
		/// calc_cell_rect_list.
		/// </summary>
		protected List<Rectangle> _col_pos_list;
		/// <summary>
		/// One rectangle per column inside the title strip, with the same left and width as
		/// _col_pos_list.
		/// </summary>
		protected List<Rectangle> _col_header_rect_list;
		protected List<string> _col_header_list;
		/// <summary>
		/// Area below the title strip that the cells share.
		/// </summary>
		protected Rectangle _rect_client;
		/// <summary>
		/// The title strip, placed under the inherited head area.
		/// </summary>
		protected Rectangle _rect_col_head;
		protected int _row_num;
		protected int _col_num;

		//
		private System.ComponentModel.IContainer components;
		#endregion

		#region 中间区域绘制
		//-------


		protected virtual void draw_cells( Graphics g )
		{
			if( _rect_table == null )
				return;
			// DrawRectangle covers width+1 pixels, so a cell's right and bottom edges land on its
			// neighbours' left and top lines and shared borders draw once.
			Pen t_pen = new Pen( _clr_frame, 1.0f );
			for( int i = 0; i < _row_num; ++i )
			{
				for( int j = 0; j < _col_num; ++j )
				{
					Rectangle t_rect = _rect_table[i][j];

					g.DrawRectangle( t_pen, t_rect );
					//
				}
			}
			t_pen.Dispose();
		}

		protected virtual void draw_col_header_frame( Graphics g )
		{
			Pen t_pen = new Pen( _clr_frame, 1.0f );
			Rectangle t_rect = _rect_col_head;
			g.DrawRectangle( t_pen, t_rect );
			t_pen.Dispose();
		}

		protected virtual void draw_col_header_frames( Graphics g )
		{
			// A strip of zero height has no title frames to draw.
			if( _rect_col_head.Height <= 0 )
				return;
			if( _col_header_rect_list == null )
				return;
			Pen t_pen = new Pen( _clr_frame, 1.0f );
			foreach( Rectangle rect in _col_header_rect_list )
				g.DrawRectangle( t_pen, rect );
			t_pen.Dispose();
		}

		protected virtual void draw_col_header_text( Graphics g )
		{
			if( _col_header_list == null || _col_header_rect_list == null )
				return;
			StringFormat st_format = new StringFormat( StringFormatFlags.NoWrap );
			st_format.LineAlignment = StringAlignment.Center;
			st_format.Alignment = StringAlignment.Center;
			//
			SolidBrush t_brush = new SolidBrush( ForeColor );
			// Loops over the titles but indexes the rectangle list. After create_col_header_list
			// both lists have one entry per column.
			for( int i = 0; i < _col_header_list.Count; ++i )
			{
				Rectangle t_rect = _col_header_rect_list[i];
				// Shrinks by 1 pixel so centered text stays inside the frame line.
				t_rect.Inflate( -1, -1 );
				g.DrawString( _col_header_list[i], _col_head_font, t_brush, t_rect, st_format );
			}
			t_brush.Dispose();
			st_format.Dispose();
		}
		#endregion

		#region 控件控制函数以及重画
		//------------
		private void btn_Click( object sender, EventArgs e )
		{
			bool b_ok = false;
			int k = 0, m = 0;
			// Linear search for the sender across all cells; after a break, k and m still hold the
			// match.
			for( k = 0; k < _row_num; ++k )
			{
				for( m = 0; m < _col_num; ++m )
				{
					if( sender == _ctrl_table[k][m].Ctrl )
					{
						b_ok = true;
						break;
					}
				}
				if( b_ok == true )
					break;
			}

			// With no match the outer loop ends with k equal to _row_num, which this catches.
			if( k >= _row_num || m >= _col_num )
				return;
			//
			if( OnButtonClicked != null )
			{
				ButtonClickEventArgs args = new ButtonClickEventArgs();
				args.row_id = k;
				args.col_id = m;
				// The whole row is passed so the handler can inspect sibling cells, for example a
				// text box next to the clicked button.
				for( int i = 0; i < _col_num; ++i )
					args.ctrls_list_of_row.Add( _ctrl_table[k][i] );
				OnButtonClicked( this, args );
			}
		}
		/// <summary>
		/// Valid indices run from 0 to _row_num - 1 of the current table; any negative index is
		/// invalid.
		/// </summary>
		protected bool is_row_id_valid_tool( int Row )
		{
			//以table的矩阵为准
			return !( Row >= _row_num || Row < 0 );
		}
		protected bool is_col_id_valid_tool( int Col )
		{
			//以table的矩阵为准
			return !( Col >= _col_num || Col < 0 );
		}

		//为每个控件创建记录，该记录存储调用信息

		protected virtual bool create_table( int rowNum, int colNum )//创建
		{
			if( _ctrl_table == null )
				_ctrl_table = new List<List<ActionItem_Base>>();

			// Negative counts leave the old table and controls in place and return false. Zero is
			// accepted and yields an empty table.
			if( rowNum < 0 || colNum < 0 )
				return false;
			// Removes every child control of the table, then disposes each cell's control, before
			// the wrapper lists are discarded.
			Controls.Clear();
			foreach( List<ActionItem_Base> t_row in _ctrl_table )
				foreach( ActionItem_Base t_item in t_row )
					if( t_item != null && t_item.Ctrl != null )
						t_item.Ctrl.Dispose();
			//
			_ctrl_table.Clear();

			_row_num = rowNum;
			_col_num = colNum;
			_ctrl_table = new List<List<ActionItem_Base>>( rowNum );
			// Every slot is first filled with null, because create_ctrl indexes the slot and
			// checks it for null before creating.
			for( int i = 0; i < _row_num; ++i )
			{
				List<ActionItem_Base> t_vec = new List<ActionItem_Base>();
				for( int j = 0; j < _col_num; ++j )
				{
					t_vec.Add( null );
				}
				_ctrl_table.Add( t_vec );
			}
			//
			for( int i = 0; i < _row_num; ++i )
			{
				for( int j = 0; j < _col_num; ++j )
				{
					// Every new cell starts as a button wired to btn_Click; setCtrlType changes it
					// afterward.
					create_ctrl( i, j, ItemType.button );
				}
			}
			return true;
		}
		protected void remove_ctrl( int rowID, int colID )
		{
			if( is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
				return;
			if( _ctrl_table[rowID][colID] == null )
				return;
			// Order matters: drop handlers, detach from Controls, dispose, then clear the slot so
			// create_ctrl can place a new item.
			_ctrl_table[rowID][colID].ClearEventHandler();//清除事件
			Control ctrl = _ctrl_table[rowID][colID].Ctrl;
			Controls.Remove( ctrl );
			if( ctrl != null )
				ctrl.Dispose();
			_ctrl_table[rowID][colID] = null;
		}
		protected void create_ctrl( int rowID, int colID, ItemType type )//row col实际上应该传i,j进来
		{
			if( is_col_id_valid_tool( colID ) == false || is_row_id_valid_tool( rowID ) == false )
			{
				return;
			}

			// Casts of undefined integer values to ItemType are ignored.
			if( !Enum.IsDefined( typeof( ItemType ), type ) )
				return;
			///类型名称为主程序类名+_ + 控件类型名
			String ctrl_type_name = typeof( UDActionTable ) + "+" + type.Description();//类型名称为主类+ _
																															  //在创建前必须清除以前的击穿时间 和控件
			if( _ctrl_table[rowID][colID] != null )
			{
				String strctrltype = _ctrl_table[rowID][colID].GetType().ToString();
				// Same type already present: the existing control, with its text and handlers, is
				// kept.
				if( ctrl_type_name == strctrltype )
					return;
			}
			remove_ctrl( rowID, colID );
			//添加新的控件
			object[] ctrlInfo = new object[3] { rowID, colID, this };
			// Case-insensitive lookup that calls the (int, int, UserControl) constructor every
			// ActionItem subclass declares, passing this table as the parent.
			object newCtrl = Assembly.GetAssembly( typeof( UDActionTable ) ).CreateInstance(
			  ctrl_type_name, true, BindingFlags.CreateInstance, null, ctrlInfo, null, null );
			//
			if( newCtrl.GetType() == typeof( ActionItem_Button ) )
			{
				( ( newCtrl as ActionItem_Button ).Ctrl as Button ).Click += new EventHandler( btn_Click );
			}
			//
			_ctrl_table[rowID][colID] = newCtrl as ActionItem_Base;
			//
		}

		#region 列头相关函数
		protected void update_client_rect()
		{
			// The client rectangle sits directly under the title strip. Its height is the control
			// height minus the head height, minus the strip height, minus 1. For example, 540 − 20
			// − 18 − 1 = 501.
			Graphics t_graphics = CreateGraphics();
			RectangleF t_rc = measure_head_size( t_graphics );
			Rectangle t_rc2 = Rectangle.Ceiling( t_rc );
			int top = t_rc2.Height + _rect_col_head.Height;
			// Width and height are reduced by 1 so the right and bottom frame lines, which
			// DrawRectangle places one pixel past the rectangle, stay inside the control.
			_rect_client = new Rectangle( t_rc2.Left, _rect_col_head.Bottom, t_rc2.Width - 1, this.Height - top - 1 );// resize去掉后，客户区域不能小于head

			t_graphics.Dispose();
		}

		protected void update_col_header_rect()
		{
			//响应动作，当控件的其他属性发生变化的时候更新头部区域
			Graphics t_graphics = CreateGraphics();
			RectangleF t_rc = measure_head_size( t_graphics );
			Rectangle t_rc2 = Rectangle.Ceiling( t_rc );
			//
			Size t_size = Size.Ceiling( t_graphics.MeasureString( "测试", _col_head_font ) );
			// The strip height is 1.5 times the measured height of a sample string in the title
			// font. A 12-pixel text height gives 18.
			_rect_col_head = new Rectangle(
			  t_rc2.Left, t_rc2.Bottom, t_rc2.Width - 1, ( int )( t_size.Height * 1.5 ) );
			//
			t_graphics.Dispose();
			//
		}
		//由于列头的文本水平居中，所有列头的存储不需要x信息，仅仅需要y信息和height
		protected void create_col_width_list( Rectangle rcClient )
		{
			if( _col_pos_list == null )
				_col_pos_list = new List<Rectangle>();
			_col_pos_list.Clear();
			if( _col_num <= 0 )
				return;
			int nPos = rcClient.Left;//客户区与图片和列头相对应
			// The leftover pixels go one each to the first columns. A width of 100 over 3 columns
			// gives widths 34, 33 and 33 starting at Left, Left+34 and Left+67.
			int nColWidth = rcClient.Width / _col_num;
			int nRemainder = rcClient.Width % _col_num;

			for( int i = 0; i < _col_num; ++i )
			{
				int n = nRemainder > 0 ? 1 : 0;
				_col_pos_list.Add( new Rectangle(
				  nPos, rcClient.Top, nColWidth + n, 0 ) );
				//高度在具体计算中再进行确定，
				nRemainder = nRemainder > 0 ?
				  nRemainder - 1 : 0;
				nPos += nColWidth + n;//进行余量轮转
			}
		}

		protected void create_col_header_list()//每一列的列名存储
		{
			if( _col_header_rect_list == null )
				_col_header_rect_list = new List<Rectangle>();

			if( _col_header_list == null )
				_col_header_list = new List<string>();
			_col_header_rect_list.Clear();
			if( _col_num <= 0 || _col_pos_list == null )
				return;
			foreach( Rectangle pos_rec in _col_pos_list )
			{
				int p_Left = pos_rec.Left;
				int p_Top = _rect_col_head.Top;
				int p_Width = pos_rec.Width;
				int p_Height = _rect_col_head.Height;
				Rectangle t_Rect = new Rectangle( p_Left, p_Top, p_Width, p_Height );
				_col_header_rect_list.Add( t_Rect );
			}
			// Titles are reset only when the column count changes, so resizing keeps titles set
			// through setColumnHeaderTextRange.
			if( _col_header_list.Count != _col_num )
			{
				_col_header_list.Clear();
				for( int i = 0; i < _col_header_rect_list.Count; ++i )//id 从1开始有人为修改
					_col_header_list.Add( "col " + i );
			}
		}

		//子空间布置，为每个元素计算出相应的坐标，为init_cells做好准备
		protected void calc_cell_rect_list( Rectangle rcClient )
		{
			if( _rect_table == null )
				_rect_table = new List<List<Rectangle>>();
			_rect_table.Clear();
			if( _col_num <= 0 || _row_num <= 0 )
				return;
			int nPos = rcClient.Top;
			// Rows share the height the same way columns share the width. A height of 501 over 4
			// rows gives 126, 125, 125 and 125.
			int nRowHeight = rcClient.Height / _row_num;
			int nRemainder = rcClient.Height % _row_num;

			//在列表中加入行信息
			for( int j = 0; j < _row_num; ++j )
			{
				List<Rectangle> t_vec = new List<Rectangle>();

				int n = nRemainder > 0 ? 1 : 0;
				nRemainder = nRemainder > 0 ?
				  nRemainder - 1 : 0;

				// Reads _col_pos_list by column index, so create_col_width_list must already have
				// run for the current _col_num.
				for( int i = 0; i < _col_num; ++i )
				{
					t_vec.Add(
					  new Rectangle( _col_pos_list[i].Left, nPos,
						_col_pos_list[i].Width, nRowHeight + n ) );
				}
				nPos += nRowHeight + n;//进行余量轮转
				_rect_table.Add( t_vec );
			}
		}
		#endregion
		#region 计算最大适合列宽以及相关函数
		//计算每一列的合适宽度
		protected int get_column_fit_width( int colID )
		{
			if( _ctrl_table == null || _row_num <= 0 || _col_num <= 0 )
				return 0;
			if( is_col_id_valid_tool( colID ) == false )
				return 0;
			int t_max_width = 0;
			for( int i = 0; i < _row_num; ++i )
			{
				// Each call resizes the control briefly inside getPreferedSize; the result is the
				// widest preferred width in the column.
				int t_width = _ctrl_table[i][colID].getPreferedSize().Width;
				if( t_width > t_max_width )
					t_max_width = t_width;
			}
			return t_max_width;
		}

		protected int get_column_fit_height( int colID )
		{
			if( _ctrl_table == null || _row_num <= 0 || _col_num <= 0 )
				return 0;
			if( is_col_id_valid_tool( colID ) == false )
				return 0;
			int t_max_height = 0;
			for( int i = 0; i < _row_num; ++i )
			{
				int t_height = _ctrl_table[i][colID].getPreferedSize().Height;
				if( t_height > t_max_height )
					t_max_height = t_height;
			}
			return t_max_height;
		}

		protected int get_row_fit_height( int rowID )
		{
			if( _ctrl_table == null || _row_num <= 0 || _col_num <= 0 )
				return 0;
			if( is_row_id_valid_tool( rowID ) == false )
				return 0;
			int t_max_height = 0;
			for( int i = 0; i < _col_num; ++i )
			{
				// The tallest preferred height among the row's cells.
				int t_height = _ctrl_table[rowID][i].getPreferedSize().Height;
				if( t_height > t_max_height )
					t_max_height = t_height;
			}
			return t_max_height;
		}

		protected int get_max_fit_width()
		{
			if( _ctrl_table == null || _row_num <= 0 || _col_num <= 0 )
				return 0;
			int t_max_width = 0;
			for( int i = 0; i < _col_num; ++i )
			{
				// Sum of per-column maxima, i.e. the width needed if every column took its widest
				// control.
				t_max_width += get_column_fit_width( i );
			}
			return t_max_width;
		}
		protected int get_max_fit_height()
		{
			if( _ctrl_table == null || _ctrl_table.Count == 0 )
				return 0;
			int t_max_height = 0;
			for( int i = 0; i < _row_num; ++i )
			{
				t_max_height += get_row_fit_height( i );
			}
			Graphics t_g = CreateGraphics();
			RectangleF t_rc = measure_head_size( t_g );
			Rectangle t_rc2 = Rectangle.Ceiling( t_rc );
			// Adds the inherited head height; callers add the title strip on top of this.
			t_max_height += t_rc2.Height;
			t_g.Dispose();
			return t_max_height;
		}
		#endregion
		#region 计算自适应值
		//进行布局
		protected void ctrls_layout()
		{
			if( _ctrl_table == null || _rect_table == null )
				return;
			if( _row_num <= 0 || _col_num <= 0 )
				return;
			SuspendLayout();
			for( int j = 0; j < _col_num; ++j )
			{
				//获得每一列的宽度
				int t_col_fitheight = 0, t_col_fitwidth = 0;
				// Column fit values are computed only when the first row's cell has a fit flag.
				// setColumnCtrlToFit* flags every row of a column, so row 0 stands for the whole
				// column.
				if( _ctrl_table[0][j].FitType != EnumFitType.none )//所有的关列设置为一致
				{
					t_col_fitheight = get_column_fit_height( j );
					t_col_fitwidth = get_column_fit_width( j );
				}
				for( int i = 0; i < _row_num; ++i )
				{
					//计算每一控件的行列数据,
					if( _ctrl_table[i][j].FitType != EnumFitType.none )
					{
						// A fitted axis uses the column value and is centered, while the other
						// axis still fills the cell.
						if( ( _ctrl_table[i][j].FitType & EnumFitType.col_height ) != 0 )
						{
							set_ctrl_to_fit_height_tool( i, j, t_col_fitheight );
						}
						else
							set_ctrl_to_fit_rect_y_tool( i, j );
						//
						if( ( _ctrl_table[i][j].FitType & EnumFitType.col_width ) != 0 )
						{
							set_ctrl_to_fit_width_tool( i, j, t_col_fitwidth );
						}
						else
							set_ctrl_to_fit_rect_x_tool( i, j );
					}
					else
						set_ctrl_to_fit_rect_tool( i, j );
				}
			}
			// false skips an immediate layout pass; the positions were set explicitly above.
			ResumeLayout( false );
		}
		#endregion
		#endregion

		#region 必须添加的相应
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			// Recomputes all geometry but leaves the cell controls and titles alone. Invalidate
			// repaints the frames at their new positions.
			update_col_header_rect();
			update_client_rect();
			create_col_width_list( _rect_client );
			create_col_header_list();
			calc_cell_rect_list( _rect_client );
			ctrls_layout();
			Invalidate();
		}
		protected override void OnPaint( PaintEventArgs e )
		{
			// The inherited painting and head run even for an empty table; the title strip and
			// cells are drawn only when both counts are positive.
			userctrl_paint( e );
			Graphics g = e.Graphics;
			draw_head( g );
			//----------------------------------------------
			if( _row_num <= 0 || _col_num <= 0 )
				return;
			if( _rect_table == null )
				return;
			// Titles are drawn first, then the title cell frames, the strip frame and the cell
			// frames on top.
			draw_col_header_text( g );//y:2
			draw_col_header_frames( g );//y:3
			draw_col_header_frame( g );//y:4
			draw_cells( g );
			//
		}

		#endregion

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				// Disposes the designer container; the cell controls are children in Controls and
				// are disposed through the base class.
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Sets the designer default size of 560×540, which OnSizeChanged uses to lay out the first
		/// rows and columns.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// UDActionTable
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UDActionTable";
			this.Size = new System.Drawing.Size( 560, 540 );
			this.ResumeLayout( false );

		}
		#endregion
	}
}
