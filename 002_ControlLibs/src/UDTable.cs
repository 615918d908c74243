/*
 * Draws a grid of string cells under the head area that the InfoHeader base class provides. The
 * grid has a row header column, a column header row, a top-left corner cell and an optional left
 * band of headers that each span a range of rows. Cell values, per-cell colors, cell rectangles
 * and tooltip flags live in parallel two-dimensional lists sized by _row_num and _col_num.
 * Changing the row or column count rebuilds those lists, which clears cell values and colors.
 * Every paint recomputes the layout from font measurements: head height, column header height, row
 * header width and multi-row header width. The remaining height and width are split evenly, and
 * leftover pixels go to the first rows and columns. Setters change state and repaint only while
 * _draw_enable is true, so callers can call enableDraw(false), make many changes, then call
 * enableDraw(true) to redraw once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace ControlLibs
{
  /// <summary>
  /// Table control built on InfoHeader. All table geometry starts below the rectangle returned by
  /// draw_head or measure_head_size: the column header row begins at that rectangle's Bottom, and
  /// every header and cell rectangle is offset from its Left.
  /// </summary>
  [ToolboxItem(true)]
  public class UDTable : InfoHeader
  {
    /// <summary>
    /// 返回表格原始数据的2维列表，内部需要的数据结构，其他函数不保证可用性
    /// </summary>
    protected List<List<KeyValuePairProperty>> _table;          //表格数据
    /// <summary>
    /// One ItemColor per cell, indexed [row][col]. Each entry is created with the control's
    /// BackColor and ForeColor whenever the table is rebuilt. OnPaint reads these colors for each
    /// cell's fill and text brushes.
    /// </summary>
    protected List<List<ItemColor>> _item_color_table;    //每个表格的字体和背景色
    /// <summary>
    /// Cell rectangles indexed [row][col], rebuilt by create_item_rect_talbe when the size or
    /// dimensions change. mouse_pos_to_cell_pos and tooltip_mid_pos read it, while OnPaint computes
    /// its own flat list each time.
    /// </summary>
    protected List<List<Rectangle>> _item_rect_table;      //每个单元格的矩形区域边界
    /// <summary>
    /// Per-cell tooltip switches. create_tooltip_table creates them all as false, sized rows by
    /// columns.
    /// </summary>
    protected List<List<bool>> _enable_tooltip_table;     //使能每个单元格的鼠标提示
    /// <summary>
    /// When false, both draw_grid_lines and draw_frame draw nothing. Header boxes are still
    /// outlined by their own draw methods.
    /// </summary>
    protected bool _show_grid_line = true;                  //表格是否画边框
    /// <summary>
    /// 表格的鼠标提示
    /// </summary>
    protected ToolTip _tool_tip;
    /// <summary>
    /// 表格行首
    /// </summary>
    protected List<String> _row_head_list;
    /// <summary>
    /// Column header texts, one per column. create_col_heads fills it with default "column n"
    /// texts, in the same way that _row_head_list gets "row n".
    /// </summary>
    protected List<String> _col_head_list;
    /// <summary>
    /// Row-spanning headers, kept sorted by startID and non-overlapping by MultiRowHeaderAdd.
    /// check_multi_row_header_list drops entries whose start or end row is no longer valid.
    /// </summary>
    protected List<MultiRowHeader> _multi_row_header_list;  //多行标题栏
    /// <summary>
    /// A value of zero or less means the band width is measured from the widest multi-row header
    /// text.
    /// </summary>
    protected int _multi_row_header_width_set = -1;      //多行标题栏宽度设置
    /// <summary>
    /// 单元格文本显示的格式成员变量
    /// </summary>
    protected StringFormat _cell_value_draw_fmt;
    /// <summary>
    /// 值栏字体成员变量
    /// </summary>
    protected Font _cell_font;
    /// <summary>
    /// 值栏的垂直对齐方式的成员变量
    /// </summary>
    protected System.Drawing.StringAlignment _value_align_v = System.Drawing.StringAlignment.Center;
    /// <summary>
    /// 值栏的水平对齐方式的成员变量
    /// </summary>
    protected System.Drawing.StringAlignment _value_align_h = System.Drawing.StringAlignment.Near;

    /// <summary>
    /// 标题栏字体成员变量
    /// </summary>
    private Font _row_head_font = new Font("宋体", 9, FontStyle.Regular);
    /// <summary>
    /// Header fonts start at a fixed 9pt regular font. Their setters ignore null, so these fields
    /// are never null.
    /// </summary>
    private Font _col_head_font = new Font("宋体", 9, FontStyle.Regular);
    private Font _row_head_head_font = new Font("宋体", 9, FontStyle.Regular);
    /// <summary>
    /// RowHeadHeadAlignH属性的成员变量
    /// </summary>
    private StringAlignment _row_head_head_align_h = StringAlignment.Near;
    /// <summary>
    /// 行标题栏对齐方式成员变量
    /// </summary>
    private StringAlignment _row_head_align_h = StringAlignment.Center;
    /// <summary>
    /// 列标题栏对齐方式的成员变量
    /// </summary>
    private StringAlignment _col_head_align_h = StringAlignment.Center;
    /// <summary>
    /// Same convention as the multi-row width: zero or less means the row header width is measured
    /// from the widest row header text.
    /// </summary>
    protected int _row_head_width_set_value = -1;
    /// <summary>
    /// _col_num and _row_num are the dimensions that all the parallel lists are built to match. The
    /// validity checks and the painting loops use these fields rather than the list counts.
    /// </summary>
    protected int _col_num = 0;
    protected int _row_num = 0;
    /// <summary>
    /// 单行标题栏头部文本的成员变量
    /// </summary>
    private string _row_head_head_text;
    /// <summary>
    /// 多行头部的水平对齐方式
    /// </summary>
    private StringAlignment _multi_row_head_align_h = StringAlignment.Center;
    /// <summary>
    /// Multi-row header text uses a larger bold font by default, so it also affects how wide the
    /// band is measured.
    /// </summary>
    private Font _row_multi_head_font = new Font("宋体", 11, FontStyle.Bold);
    /// <summary>
    /// Gate for repaints triggered by setters. enableDraw changes it; OnPaint itself does not read
    /// it.
    /// </summary>
    protected bool _draw_enable = true;
    /// <summary>
    /// Owns the ToolTip created in the constructor, so Dispose(bool) releases it together with the
    /// control.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Builds every table for the initial 0 by 0 size, so all lists exist, empty, before any
    /// property setter runs. The multi-row header list is created before the layout helpers, which
    /// read its Count, can be reached.
    /// </summary>
    public UDTable()
    {
      components = new System.ComponentModel.Container();
      InitializeComponent();
      _multi_row_header_list = new List<MultiRowHeader>();

      create_table(_row_num, _col_num);
      //调用自己重写的_create_item_color_table
      create_item_color_table(_row_num, _col_num);

      //调用同名函数
      create_item_rect_talbe(_row_num, _col_num);
      //调用同名函数
      create_tooltip_table(_row_num, _col_num);
      create_col_heads(_col_num);
      create_row_heads(_row_num);

      // Registering the ToolTip with components ties its lifetime to this control's Dispose.
      _tool_tip = new ToolTip(this.components);
      _tool_tip.ToolTipIcon = ToolTipIcon.Info;

      // NoWrap keeps each cell value on one line, clipped to its rectangle. ValueAlignV and
      // ValueAlignH rebuild this format whenever either alignment changes.
      _cell_value_draw_fmt = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = _value_align_v, Alignment = _value_align_h };
      // Cells use the control font's family and size but always in Regular style; the Font setter
      // keeps this rule.
      _cell_font = new Font(Font.FontFamily, this.Font.Size, FontStyle.Regular);
    }
    /// <summary>
    /// Immutable description of a header spanning rows startID through endID inclusive. It is drawn
    /// from the top of row startID's header to the bottom of row endID's header.
    /// </summary>
    public struct MultiRowHeader
    {
      private string _text;
      private int _starteid;
      private int _endid;

      public MultiRowHeader(int starteID, int endID, string Text)
      {
        _starteid = starteID;
        _endid = endID;
        _text = Text;
      }
      public string Text { get { return _text; } }
      public int startID { get { return _starteid; } }
      public int endID { get { return _endid; } }
    }

    /// <summary>
    /// 每个单元格的内容的字体颜色和背景色配置
    /// </summary>
    public class ItemColor
    {
      /// <summary>
      /// Public mutable fields: SetItemBackColor, SetItemForeColor and RestoreItemColor change them
      /// in place on the stored object.
      /// </summary>
      public Color clrback;
      public Color clrfore;

      public ItemColor(Color clrBack, Color clrFore)
      {
        clrback = clrBack;
        clrfore = clrFore;
      }
    }


    /// <summary>
    /// 返回和设置控件的字体属性，该属性类型标准扩展自InfoHeader.Font类型
    /// 该属性主要用来设置列表除列标题栏和行标题栏以外的区域的字体
    /// </summary>
    public override Font Font
    {
      get
      {
        return base.Font;
      }
      // Besides updating the base font, this rebuilds the cell font as Regular. For example,
      // setting a bold 12pt font gives cells 12pt regular text. Header fonts are not touched.
      set
      {
        base.Font = value;
        _cell_font = new Font(value.FontFamily, value.Size, FontStyle.Regular);
      }
    }
    /// <summary>
    /// 返回和设置列表的行数，一旦设置列表的行数，将重新生成内部表格的二维结构
    /// 原始存储在二维表格内的数据将被清空
    /// </summary>
    [DefaultValue(0)]
    [Browsable(true)]
    [Description(@"列表行数")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual int RowNum
    {
      get { return _row_num; }
      // Negative or unchanged values are ignored. The assignment inside the create_table call
      // updates _row_num before the later creators read it. Because the row count differs,
      // create_table and create_item_color_table discard all values and colors, and
      // create_row_heads resets row texts to "row n". Column header texts are kept, and multi-row
      // headers whose rows no longer exist are dropped.
      set 
      {
        if (value == _row_num || value < 0)
          return;

        create_table(_row_num = value, _col_num);
        create_item_color_table(_row_num, _col_num);
        create_item_rect_talbe(_row_num, _col_num);
        create_tooltip_table(_row_num, _col_num);
        create_row_heads(_row_num);
        check_multi_row_header_list();
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回和设置列表的列数，一旦设置列表的列数，将重新生成内部表格的二维结构
    /// 原始存储在二维表格内的数据将被清空
    /// </summary>
    [DefaultValue(0)]
    [Browsable(true)]
    [Description(@"列表列数")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual int ColNum
    {
      get { return _col_num; }
      // Mirror of the RowNum setter. A new column count clears all cell values and colors and
      // resets column header texts to "column n", while row header texts are kept.
      set
      {
        if (value != _col_num && value >= 0)
        {
          create_table(_row_num, _col_num = value);
          create_item_color_table(_row_num, _col_num);
          create_item_rect_talbe(_row_num, _col_num);
          create_tooltip_table(_row_num, _col_num);
          create_col_heads(_col_num);
          check_multi_row_header_list();
          if (_draw_enable)
          {
            _refresh();
          }
        }
      }
    }
    /// <summary>
    /// 返回和设置值栏文本的垂直对齐方式，不影响标题栏的对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Center")]
    [Category("外观")]
    [Browsable(true)]
    [Description(@"值栏文本垂直对齐方式")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StringAlignment ValueAlignV
    {
      get
      {
        return _value_align_v;
      }
      // The format is rebuilt with both stored alignments, so changing the vertical alignment
      // keeps the horizontal one.
      set
      {
        _value_align_v = value;
        _cell_value_draw_fmt = new StringFormat(StringFormatFlags.NoWrap)
        {
          LineAlignment = _value_align_v,
          Alignment = _value_align_h,
        };
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回和设置表格值栏文本的水平对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Near")]
    [Category("外观")]
    [Browsable(true)]
    [Description(@"值栏文本水平对齐方式")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StringAlignment ValueAlignH
    {
      get
      {
        return _value_align_h;
      }
      set
      {
        // As with ValueAlignV, both alignments are copied into a new NoWrap format, so the next
        // paint uses them for every cell.
        _value_align_h = value;
        _cell_value_draw_fmt = new StringFormat(StringFormatFlags.NoWrap)
        {
          LineAlignment = _value_align_v,
          Alignment = _value_align_h,
        };
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回和设置行标题栏的对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Center")]
    [Category("外观")]
    [Browsable(true)]
    [Description(@"行标题栏对齐方式")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual StringAlignment RowHeadAlignH
    {
      get { return _row_head_align_h; }
      // Only stored; the next paint builds the row header StringFormat from it. A repaint is
      // requested only while drawing is enabled.
      set 
      {
        _row_head_align_h = value;
        if (_draw_enable)
        {
          Refresh();
        }
      }
    }
    /// <summary>
    /// 返回和设置列标题栏的对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Center")]
    [Category("外观")]
    [Browsable(true)]
    [Description(@"列标题栏对齐方式")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual StringAlignment ColumnHeadAlignH
    {
      get { return _col_head_align_h; }
      set
      {
        // Read by draw_col_head when it builds its StringFormat on each paint.
        _col_head_align_h = value;
        if (_draw_enable)
        {
          Refresh();
        }
      }
    }
    /// <summary>
    /// 返回或设置列表行标题栏文本的字体
    /// </summary>
    [DefaultValue(typeof(Font), "宋体, 9pt, FontStyle.Regular")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual Font RowHeadFont
    {
      get { return _row_head_font; }
      set 
      {
        // Null is ignored, so the measuring and drawing code never receives a null font. A new
        // font changes the measured automatic row header width.
        if (value != null)
        {
          _row_head_font = value;
          if (_draw_enable)
          {
            _refresh();
          }
        }
      }
    }
    /// <summary>
    /// 返回或设置列表列标题栏文本的字体
    /// </summary>
    [DefaultValue(typeof(Font), "宋体, 9pt, FontStyle.Regular")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual Font ColumnHeadFont
    {
      get { return _col_head_font; }
      set 
      {
        // A new column header font also changes calc_col_head_height, which moves the whole body
        // down or up.
        if (value != null)
        {
          _col_head_font = value;
          if (_draw_enable)
          {
            _refresh();
          }
        }
      }
    }
    /// <summary>
    /// 返回和设置行标题栏头部标题的水平对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Near")]
    [Category("外观")]
    [Browsable(true)]
    [Description(@"行标题栏头部标题水平对齐")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StringAlignment RowHeadHeadAlignH
    {
      get { return _row_head_head_align_h; }
      set
      {
        // Used only for the corner cell text drawn by draw_left_top_corner.
        _row_head_head_align_h = value;
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回或设置列表行标题栏头部标题文本的字体
    /// </summary>
    [DefaultValue(typeof(Font), "宋体, 9pt, FontStyle.Regular")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual Font RowHeadHeadFont
    {
      get { return _row_head_head_font; }
      set 
      {
        // Non-null fonts only; it affects just the corner cell text.
        if (value != null)
        {
          _row_head_head_font = value;
          if (_draw_enable)
          {
            _refresh();
          }
        }
      }
    }
    /// <summary>
    /// 返回和设置单行标题栏头部文本
    /// </summary>
    [DefaultValue(typeof(string), "")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual string RowHeadHeadText
    {
      get { return _row_head_head_text; }
      set 
      {
        // Corner cell text. A null value is passed straight to DrawString in draw_left_top_corner.
        _row_head_head_text = value;
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回和设置单行标题栏的宽度，如果设置值不大于0，表示自动计算
    /// </summary>
    [DefaultValue(typeof(int), "-1")]
    [Browsable(true)]
    [Description(@"单行标题栏宽度")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual int RowHeadWidth
    {
      // When no positive width is set, the width is measured on a temporary Graphics. For example,
      // a widest row header text of 50px gives ceil(50 × 1.2) = 60. Setting zero or a negative
      // value switches back to this automatic mode.
      get
      {
        if (_row_head_width_set_value <= 0)
        {
          Graphics g = this.CreateGraphics();
          int w = calc_max_row_head_width(g);
          g.Dispose();
          return w;
        }
        else
        {
          return _row_head_width_set_value;
        }
      }
      set
      {
        _row_head_width_set_value = value;
        if (_draw_enable)
          _refresh();
      }
    }
    /// <summary>
    /// 返回和设置多行行标题栏的水平对齐方式
    /// </summary>
    [DefaultValue(typeof(StringAlignment), "StringAlignment.Center")]
    [Browsable(true)]
    [Description(@"多行行标题栏水平对齐方式")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StringAlignment MultiHeadAlignH
    {
      get { return _multi_row_head_align_h; }
      set
      {
        _multi_row_head_align_h = value;
        if (_draw_enable)
        {
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回或设置多行标题栏文本的字体
    /// </summary>
    [DefaultValue(typeof(Font),"宋体, 11pt, FontStyle.Bold")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual Font MultiRowHeadFont
    {
      get { return _row_multi_head_font; }
      set 
      {
        if (value != null)
        {
          _row_multi_head_font = value;
          _refresh();
        }
      }
    }
    /// <summary>
    /// 返回或设置多行标题栏的宽度，-1表示自动计算
    /// </summary>
    [DefaultValue(typeof(int), "-1")]
    [Browsable(true)]
    [Description(@"多行标题栏宽度")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual int MultiRowHeadWidth
    {
      // As with RowHeadWidth, a width of zero or less is measured. The measured value is 0 when
      // there are no multi-row headers, so the band then takes no space.
      get
      {
        if (_multi_row_header_width_set <= 0)
        {
          Graphics g = this.CreateGraphics();
          int w = calc_max_multi_row_head_width(g);
          g.Dispose();
          return w;
        }
        else
        {
          return _multi_row_header_width_set;
        }
      }
      set
      {
        _multi_row_header_width_set = value;
        _refresh();
      }
    }
    /// <summary>
    /// 判定行标题id是否在行编号内，包含行列边缘的判定
    /// </summary>
    /// <param name="Row"></param>
    /// <returns></returns>
    protected bool is_row_id_valid_tool(int Row)
    {
      // Zero-based bounds check: with 3 rows, only 0, 1 and 2 pass.
      return (Row < _row_num && Row >= 0);
    }
    /// <summary>
    /// 判定列标题Col是否在列编号
    /// </summary>
    /// <param name="Col"></param>
    /// <returns></returns>
    protected bool is_col_id_valid_tool(int Col)
    {
      // Zero-based column bounds check against _col_num, used by the cell setters and
      // setColumnHeadText.
      return (Col < _col_num && Col >= 0);
    }
    /// <summary>
    /// 判定数据id是否在内部数据结构的编号内
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    protected bool is_id_valid_tool(int ID)
    {
      // Ids number the cells row by row. With 0 rows or 0 columns the valid range is empty, so the
      // id overload of set_item_imp returns before it would divide by _col_num.
      return (ID >= 0 && ID < _row_num * _col_num);
    }
    /// <summary>
    /// 内部函数，非线程安全，检查成功则修改该值，返回成功与否
    /// </summary>
    /// <param name="id"></param>
    /// <param name="Value"></param>
    /// <returns></returns>
    protected bool set_item_imp(int id, string Value)
    {
      if (_table == null || !is_id_valid_tool(id))
        return false;
      // Row-major decoding: with 4 columns, id 9 gives row 9/4 = 2 and column 9%4 = 1.
      int tmp_row = id / (_col_num);
      int tmp_col = id % (_col_num);

      return set_item_imp(tmp_row, tmp_col, Value);
    }
    /// <summary>
    /// 内部函数，非线程安全，检查成功则修改该值，返回成功与否
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Col"></param>
    /// <param name="Value"></param>
    /// <returns></returns>
    protected bool set_item_imp(int Row, int Col, string Value)
    {
      if (_table == null || !is_row_id_valid_tool(Row) || !is_col_id_valid_tool(Col))
      {
        return false;
      }
      // Only the Value of the existing cell object changes. Out-of-range positions return false
      // and change nothing.
      _table[Row][Col].Value = Value;
      return true;
    }

    /// <summary>
    /// 按内存连续的方式放置数据，每个value一个格子，不会考虑列，到最后一个格子结束
    /// </summary>
    /// <param name="values"></param>
    public void setItemRange(ICollection<string> values)
    {
      // Writes values row by row starting at id 0, with one repaint at the end instead of one per
      // cell. Values beyond row × column count are rejected by set_item_imp. For example, a 2×3
      // table given 8 values keeps the first 6.
      if (values == null)
        return;

      int i = 0;
      foreach (string s in values)
      {
        string tmp_v = values.ElementAt(i);
        set_item_imp(i, tmp_v);
        i++;
      }
      if (_draw_enable)
      {
        Refresh();
      }
    }
    /// <summary>
    /// 从rowId的第一列开始放置数值，内存连续的方式，格子数量超过最大列数
    /// 不会自动换行
    /// </summary>
    /// <param name="rowId"></param>
    /// <param name="values"></param>
    public void setItemRange(int rowId, ICollection<string> values)
    {
      if (values == null)
        return;

      // The starting id is rowId × _col_num, and the id keeps increasing past the row's last
      // column. With 3 columns, rowId 1 and 5 values, ids 3 to 7 fill row 1 columns 0–2 and then
      // row 2 columns 0–1.
      int id_row_start = rowId * _col_num;
      for (int i = 0; i < values.Count; i++)
      {
        string tmp_v = values.ElementAt(i);
        set_item_imp(id_row_start, tmp_v);
        id_row_start++;
      }
      if (_draw_enable)
      {
        Refresh();
      }
    }

    /// <summary>
    /// 设置id处的数据
    /// </summary>
    /// <param name="id"></param>
    /// <param name="value"></param>
    public void setItem(int id, string value)
    {
      // Repaints only when the id was in range and the value was stored.
      if (!set_item_imp(id, value))
        return;

      if (_draw_enable)
      {
        Refresh();
      }
    }
    /// <summary>
    /// 设置Row行，Col列的元素的值，调用内部函数set_item_imp完成
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <param name="value"></param>
    public void setItem(int row, int col, string value)
    {
      // The result of set_item_imp is not checked, so a repaint is requested even for an
      // out-of-range position.
      set_item_imp(row, col, value);
      if (_draw_enable)
        Refresh();      
    }

    /// <summary>
    /// 用来重设矩阵的行和列参数
    /// </summary>
    /// <param name="rowNum"></param>
    /// <param name="colNum"></param>
    public virtual void setTableMatrix(int rowNum, int colNum)
    {
      // Unlike RowNum and ColNum, zero is rejected here, so this method always leaves at least a
      // 1×1 table.
      if (rowNum <= 0 || colNum <= 0)
        return;
      if (rowNum == _row_num && colNum == _col_num)
        return;

      // Both fields are assigned inside the call, before the color table, rectangles and headers
      // are rebuilt from them.
      create_table(_row_num = rowNum, _col_num = colNum);

      create_item_color_table(_row_num, _col_num);
      create_item_rect_talbe(_row_num, _col_num);

      create_col_heads(_col_num);
      create_row_heads(_row_num);
      check_multi_row_header_list();
      if (_draw_enable)
      {
        Refresh();
      }
    }
    /// <summary>
    /// 计算适合当前记录行高，绘图基于Font设置
    /// </summary>
    /// <returns></returns>
    public virtual int getFittedRowHeight()
    {
      // Measures a fixed two-character sample string in the control Font and multiplies its height
      // by 1.8, rounding up. For example, a height of 12 gives 21.6, which becomes 22.
      Graphics g = this.CreateGraphics();
      int w = calc_fitted_row_height(g);
      g.Dispose();
      return w;
    }
    /// <summary>
    /// 计算适合当前行数的表格高度
    /// </summary>
    /// <returns></returns>
    public virtual int getFittedTableHeight()
    {
      // Sums the head height, row height × _table.Count and the column header height, then rounds
      // up. For example, a 20px head, 3 rows of 22px and an 18px header row give 104.
      Graphics g = this.CreateGraphics();
      RectangleF rf = this.measure_head_size(g);
      int h_col_head = this.calc_col_head_height(g);
      int h_row = calc_fitted_row_height(g);
      g.Dispose();

      return Convert.ToInt32(Math.Ceiling(rf.Height + h_row * _table.Count + h_col_head));

    }
    public override Size GetPreferredSize(Size proposedSize)
    {
      // Keeps the current width and ignores the proposed size; only the height is fitted to the
      // rows.
      return new Size(this.Width, this.getFittedTableHeight());
    }
    /// <summary>
    /// 简单清空表格的内容
    /// </summary>
    public virtual void clearValues()
    {
      // Empties every cell value but keeps the dimensions, colors and header texts.
      if (_table == null)
        return;
      foreach (var col_data in _table)
      {
        foreach (var kvp in col_data)
        {
          kvp.Value = string.Empty;
        }
      }
      if (_draw_enable)
      {
        this.Refresh();
      }
    }
    /// <summary>
    /// 设置控件显示区是否使能绘图
    /// </summary>
    /// <param name="bEnable"></param>
    public void enableDraw(bool bEnable)
    {
      // False only stops setters from repainting; Windows-driven paints still run OnPaint. Turning
      // drawing back on invalidates once so that batched changes appear.
      _draw_enable = bEnable;
      if (_draw_enable)
        Invalidate();
    }
    /// <summary>
    /// 设置行标题栏某一行的文本
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Value"></param>
    public void setRowHeadText(int Row, string Value)
    {
      // Out-of-range rows and a missing list are ignored silently.
      if (_row_head_list == null || !is_row_id_valid_tool(Row))
        return;
      _row_head_list[Row] = Value;
      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 设置列标题栏某一列的文本
    /// </summary>
    /// <param name="Col"></param>
    /// <param name="Value"></param>
    public void setColumnHeadText(int Col, string Value)
    {
      if (_col_head_list == null || !is_col_id_valid_tool(Col))
        return;
      _col_head_list[Col] = Value;
      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 设置行标题栏，对应无论第几列，值栏都保持不变
    /// </summary>
    /// <param name="Values"></param>
    public void setRowHeadText(List<String> Values)
    {
      // Copies only the overlapping prefix. Five values for 3 rows use the first three; two values
      // for 3 rows leave row 2's old text.
      if (Values == null || _row_head_list == null)
        return;

      for (int i = 0; i < Values.Count && i < _row_head_list.Count; i++)
        _row_head_list[i] = Values[i];

      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 设置列标题栏，对应无论第几行，值栏都保持不变
    /// </summary>
    /// <param name="Values"></param>
    public void setColumnHeadText(List<String> Values)
    {
      if (Values == null || _col_head_list == null)
        return;

      // Same prefix rule as setRowHeadText, applied to the column header texts.
      for (int i = 0; i < Values.Count && i < _col_head_list.Count; i++)
        _col_head_list[i] = Values[i];

      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 实现合并行的功能，但还不支持合并列
    /// </summary>
    /// <param name="startID"></param>
    /// <param name="endID"></param>
    /// <param name="Text"></param>
    public void MultiRowHeaderAdd(int startID, int endID, string Text)
    {
      // Inserts a new span only where it fits between existing spans without overlap, which keeps
      // the list sorted. tmpLE ends as the last index whose span ends before startID, and tmpGE as
      // the first index whose span starts after endID. Overlapping input matches none of the
      // branches and is dropped silently. For example, with [0-1] and [5-6], adding 1..3 gives
      // tmpLE = -1 and tmpGE = 1, so nothing is added.
      int tmpLE = -1, tmpGE = -1;
      if (!is_row_id_valid_tool(startID)
        || !is_row_id_valid_tool(endID)
        || startID > endID)
        return;

      for (int i = 0; i < _multi_row_header_list.Count; i++)
      {
        if (_multi_row_header_list[i].endID < startID)
          tmpLE = i;
      }

      // Scanning from the end means the smallest matching index is the one kept in tmpGE.
      for (int i = _multi_row_header_list.Count - 1; i >= 0; i--)
      {
        if (_multi_row_header_list[i].startID > endID)
          tmpGE = i;
      }

      // No span lies after the new one, so it is appended only if every span ends before it. That
      // holds when tmpLE is the last index, or when the list is empty and tmpLE is -1. Example:
      // with [0-1], adding 3..4 gives tmpLE = 0 and Count = 1, so it is appended.
      if (tmpGE == -1)
      {
        if (_multi_row_header_list.Count == tmpLE + 1)
        {
          _multi_row_header_list.Add(new MultiRowHeader(startID, endID, Text));
          if (_draw_enable)
            _refresh();
        }
      }
      else if (tmpLE == -1 && tmpGE == 0)
      {
        _multi_row_header_list.Insert(0, new MultiRowHeader(startID, endID, Text));
        if (_draw_enable)
          _refresh();
      }
      else if (tmpLE >= 0 && tmpGE == tmpLE + 1)
      {
        _multi_row_header_list.Insert(tmpLE + 1, new MultiRowHeader(startID, endID, Text));
        if (_draw_enable)
          _refresh();
      }
    }
    /// <summary>
    /// 清除多行标题栏设置
    /// </summary>
    public void MultiRowHeaderClear()
    {
      // Repaints only when there was something to remove.
      if (_multi_row_header_list.Count > 0)
      {
        _multi_row_header_list.Clear();
        _refresh();
      }
    }
    /// <summary>
    /// 如果行数或者列数改变，需要重新判断彼此的合法性，过滤掉过期的行
    /// </summary>
    protected void check_multi_row_header_list()
    {
      // Keeps only spans whose start and end rows still exist. For example, shrinking from 6 rows
      // to 4 removes [3-5] and keeps [0-2].
      _multi_row_header_list =
        _multi_row_header_list.Where(p => is_row_id_valid_tool(p.startID) && is_row_id_valid_tool(p.endID)).ToList();      
    }

    /// <summary>
    /// Checks against the color table itself rather than _row_num. The column bound comes from row
    /// 0, since every row is built with the same width. An empty table fails the row check before
    /// row 0 is read.
    /// </summary>
    protected bool is_item_color_id_valid(int Row, int Col)
    {
      if (Row < 0 || Col < 0)
        return false;
      if (_item_color_table == null || Row >= _item_color_table.Count)
        return false;
      if (Col >= _item_color_table[0].Count)
        return false;

      return true;
    }
    /// <summary>
    /// 设置某个cell的背景色
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Col"></param>
    /// <param name="clr"></param>
    public void SetItemBackColor(int Row, int Col, Color clr)
    {
      if (!is_item_color_id_valid(Row, Col))
        return;
      _item_color_table[Row][Col].clrback = clr;
      if (_draw_enable)
        Refresh();

    }
    /// <summary>
    /// 设置某个cell的文字颜色
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Col"></param>
    /// <param name="clr"></param>
    public void SetItemForeColor(int Row, int Col, Color clr)
    {
      if (!is_item_color_id_valid(Row, Col))
        return;
      _item_color_table[Row][Col].clrfore = clr;
      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 设置某个cell的前景色即背景色
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Col"></param>
    /// <param name="clrback"></param>
    /// <param name="clrfore"></param>
    public void SetItemColor(int Row, int Col, Color clrback, Color clrfore)
    {
      if (!is_item_color_id_valid(Row, Col))
        return;
      _item_color_table[Row][Col].clrback = clrback;
      _item_color_table[Row][Col].clrfore = clrfore;
      if (_draw_enable)
        Refresh();
    }
    /// <summary>
    /// 回复某个cell的字体颜色链背景色为默认值
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Col"></param>
    public void RestoreItemColor(int Row, int Col)
    {
      if (!is_item_color_id_valid(Row, Col))
        return;
      // Restores the control's current BackColor and ForeColor, which may differ from the colors
      // the cell was created with.
      _item_color_table[Row][Col].clrback = BackColor;
      _item_color_table[Row][Col].clrfore = ForeColor;
      if (_draw_enable)
        Refresh();
    }

    /// <summary>
    /// Existing cells survive only when both the row and column counts match the requested ones;
    /// otherwise every cell is replaced by a new empty KeyValuePairProperty. A negative size
    /// returns false, but _table is still guaranteed to be non-null.
    /// </summary>
    protected virtual bool create_table(int rowNum, int colNum)
    {
      if (_table == null)
      {
        _table = new List<List<KeyValuePairProperty>>();
      }
      if (rowNum < 0 || colNum < 0)
      {
        return false;
      }

      int tmpRowCount = _table.Count;
      int tmpColCount = _table.Count > 0 ? _table[0].Count : 0;
      if (tmpRowCount == rowNum && tmpColCount == colNum)
        return true;

      _table.Clear();
      for (int ri = 0; ri < rowNum; ri++)
      {
        List<KeyValuePairProperty> ll = new List<KeyValuePairProperty>();
        for (int ci = 0; ci < colNum; ci++)
          ll.Add(new KeyValuePairProperty());
        _table.Add(ll);
      }
      return true;

    }
    protected void create_row_heads(int rowNum)
    {
      if (_row_head_list == null)
      {
        _row_head_list = new List<string>();
      }

      int tmpCount = _row_head_list.Count;

      // Texts are regenerated only when the count changes, so custom row titles survive rebuilds
      // of the same size but are lost on any resize.
      if (rowNum < 0 || tmpCount == rowNum)
        return;
      _row_head_list.Clear();
      for (int n = 0; n < rowNum; n++)
      {
        _row_head_list.Add("row " + n);
      }
    }
    protected void create_col_heads(int colNum)
    {
      if (_col_head_list == null)
        _col_head_list = new List<String>();

      int tmpColCount = _col_head_list.Count;
      if (colNum < 0 || tmpColCount == colNum)
        return;
      _col_head_list.Clear();
      for (int n = 0; n < colNum; n++)
      {
        _col_head_list.Add("column " + n);
      }
    }
    protected virtual void create_item_color_table(int rowNum, int colNum)
    {
      if (_item_color_table == null)
        _item_color_table = new List<List<ItemColor>>();
      // Always rebuilt from scratch, so custom cell colors are reset even when the dimensions stay
      // the same.
      _item_color_table.Clear();
      for (int i = 0; i < rowNum; i++)
      {
        List<ItemColor> lic = new List<ItemColor>();
        for (int j = 0; j < colNum; j++)
          lic.Add(new ItemColor(BackColor, ForeColor));

        _item_color_table.Add(lic);

      }

    }
    protected virtual void create_item_rect_talbe(int rowNum, int colNum)
    {
      if (_item_rect_table == null)
        _item_rect_table = new List<List<Rectangle>>();
      _item_rect_table.Clear();
      // Measures through a temporary Graphics with the same helpers that OnPaint uses. These
      // rectangles therefore match the painted cells as long as fonts, texts and size are
      // unchanged since the last rebuild.
      Graphics g = this.CreateGraphics();
      RectangleF rf_head = this.measure_head_size(g);
      List<Rectangle> rt = this.calc_row_head_rect_list(g, Rectangle.Round(rf_head));
      List<Rectangle> ct = this.calc_col_head_rect_list(g, Rectangle.Round(rf_head));
      _item_rect_table = this.calculate_all_item_rect_2d(rt, ct);
      g.Dispose();

    }
    protected virtual void create_tooltip_table(int rowNum, int colNum)
    {
      if (_enable_tooltip_table == null)
        _enable_tooltip_table = new List<List<bool>>();
      _enable_tooltip_table.Clear();

      for (int ri = 0; ri < rowNum; ri++)
      {
        // Each row gets its own new list of colNum false values.
        var tooltips = Enumerable.Repeat(false, colNum);
        _enable_tooltip_table.Add(tooltips.ToList());
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Invalidate();
      // Cell rectangles depend on Width and Height, so they are recomputed after every resize.
      create_item_rect_talbe(_row_num, _col_num);
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

    }
    protected override void OnMouseHover(EventArgs e)
    {
      base.OnMouseHover(e);

    }
    /// <summary>
    /// 鼠标位置转换到单元格
    /// </summary>
    /// <param name="mPt"></param>
    /// <returns></returns>
    private tableIdx mouse_pos_to_cell_pos(Point mPt)
    {
      // Linear scan in row-major order, where the first rectangle containing the point wins.
      // Rectangle.Contains excludes the right and bottom edges, so a point on a shared border
      // belongs to only one cell. A point outside every cell gives (-1, -1).
      for (int ri = 0; ri < _item_rect_table.Count; ri++)
      {
        var row_list = _item_rect_table[ri];
        for (int ci = 0; ci < row_list.Count; ci++)
        {
          if (row_list[ci].Contains(mPt))
            return new tableIdx(ri, ci);
        }
      }

      return new tableIdx(-1, -1);
    }

    private string tooltip_get_value(int row, int col)
    {
      // Out-of-range positions, including the (-1, -1) miss from mouse_pos_to_cell_pos, give an
      // empty string instead of throwing.
      if (row < 0 || row >= _table.Count)
        return string.Empty;
      if (col < 0 || col >= _table[row].Count)
        return string.Empty;
      return _table[row][col].Value;
    }
    private Point tooltip_mid_pos(int row, int col)
    {
      // Returns the fixed point (-1000, -1000) for positions outside the rectangle table;
      // otherwise the cell centre. For example, a rectangle at (10, 20) sized 30×40 gives (25,
      // 40).
      Point p = new Point(-1000, -1000);
      if (row < 0 || row >= _item_rect_table.Count)
        return p;
      if (col < 0 || col >= _item_rect_table[row].Count)
        return p;

      var tmp_rect = _item_rect_table[row][col];
      return new Point((tmp_rect.Left + tmp_rect.Right) / 2, (tmp_rect.Top + tmp_rect.Bottom) / 2);

    }

    /// <summary>
    /// 按照设计图总体步骤，这里先绘制行列的标题栏区域，再绘制值栏
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
      // Recomputes the whole layout on each paint, then draws the header boxes first and the cells
      // next. Grid lines and the outer frame are drawn last so cell fills cannot cover them. Cell
      // (ri, ci) is at index ri × _col_num + ci in the flat list vt.
      Graphics g = e.Graphics;
      //绘制头部区域
      RectangleF rf_head = draw_head(g);
      //左上角的小块区域
      draw_left_top_corner(g, Rectangle.Round(rf_head));
      //绘制行标题栏的区域
      Rectangle rf_multi_head = calc_multi_row_head_rect(g, Rectangle.Round(rf_head));
      //绘制行标题栏的具体区域
      List<Rectangle> rt_multi_head = calc_multi_row_heade_rect_list(g, Rectangle.Round(rf_head));
      //绘制各个单行标题栏
      List<Rectangle> rt = calc_row_head_rect_list(g, Rectangle.Round(rf_head));
      //绘制各个单列标题栏
      List<Rectangle> ct = calc_col_head_rect_list(g, Rectangle.Round(rf_head));
      //计算值栏区域
      List<Rectangle> vt = calculate_all_item_rect(rt, ct);

      // The band background is drawn before the individual spans, so rows that belong to no span
      // show only the band.
      draw_multi_row_head_frame(g, rf_multi_head);

      draw_multi_row_head_list(g, rt_multi_head);
      //绘制行标题栏
      draw_row_head(g, rt);
      //绘制列标题栏
      draw_col_head(g, ct);
      //绘制值栏
      for (int ri = 0; ri < _row_num; ri++)
        for (int ci = 0; ci < _col_num; ci++)
          draw_item(g, vt[ri * _col_num + ci], ri, ci, _item_color_table[ri][ci].clrback, _item_color_table[ri][ci].clrfore);

      //绘制单元格边框
      draw_grid_lines(g, vt);
      //绘制表格边框
      Rectangle rf_body = this.calc_body_rect(g, Rectangle.Round(rf_head)) ;
      draw_frame(g, rf_body);
    }

    /// <summary>
    /// Splits a rectangle evenly into rows and columns and gives leftover pixels one each to the
    /// first columns and rows. For example, a width of 103 with 4 columns gives widths 26, 26, 26,
    /// 25. An empty result is returned when either dimension is zero.
    /// </summary>
    protected virtual List<Rectangle> calculate_all_item_rect(RectangleF rf)
    {
      List<Rectangle> l = new List<Rectangle>();
      if (_col_num <= 0 || _row_num <= 0)
        return l;
      int cell_width = (int)rf.Width / _col_num, remWidth = (int)(rf.Width) % _col_num;
      int cell_height = (int)(rf.Height) / _row_num, remHeight = (int)(rf.Height) % _row_num;
      Rectangle rect = new Rectangle((int)rf.Left, (int)rf.Top, cell_width, cell_height);
      for (int i = 0; i < _row_num; i++)
      {
        int tmpHeight = remHeight > 0 ? 1 : 0;
        if (remHeight > 0)
          remHeight--;
        // The width remainder is reset for each row, so every row gets the same column widths.
        remWidth = (int)(rf.Width) % _col_num;
        for (int j = 0; j < _col_num; j++)
        {
          int tmpWidth = remWidth > 0 ? 1 : 0;
          if (remWidth > 0)
            remWidth--;
          l.Add(new Rectangle(rect.Left, rect.Top, rect.Width + tmpWidth, rect.Height + tmpHeight));
          rect.Offset(cell_width + tmpWidth, 0);
        }
        // Moves back to the left edge and down by this row's height, including its extra pixel if
        // it had one.
        rect.Offset((int)(rf.Left) - rect.Left, cell_height + tmpHeight);      
      }
      return l;
    }
    /// <summary>
    /// Flattened form of the 2D layout, in row-major order, as OnPaint indexes it.
    /// </summary>
    protected virtual List<Rectangle> calculate_all_item_rect(List<Rectangle> rowList, List<Rectangle> colList)
    {
      List<Rectangle> l = new List<Rectangle>();
      if (rowList.Count <= 0 || colList.Count <= 0)
        return l;

      foreach (var ll in calculate_all_item_rect_2d(rowList, colList))
      {
        l.AddRange(ll);
      }
      
      return l;
    }

    /// <summary>
    /// 按行列标题栏计算每个单元格的矩形
    /// </summary>
    protected virtual List<List<Rectangle>> calculate_all_item_rect_2d(List<Rectangle> rowList, List<Rectangle> colList)
    {
      List<List<Rectangle>> lls = new List<List<Rectangle>>();
      if (rowList.Count <= 0 || colList.Count <= 0)
        return lls;

      // Each cell takes its X position and width from its column header and its Y position and
      // height from its row header, so cells line up exactly with both headers.
      lls.AddRange(rowList.Select(row_rect => colList.Select(col_rect => new Rectangle(col_rect.Left, row_rect.Top, col_rect.Width, row_rect.Height)).ToList()));
      return lls;
    }
    /// <summary>
    /// 在当前设备上下文中测量文本参数，目前只能计算一维数据宽度，计算前需要先利用setRowHeadText将文本设置进去
    /// </summary>
    /// <param name="g"></param>
    /// <returns></returns>
    protected int calc_max_row_head_width(Graphics g)
    {
      // Returns 0 when there are no rows. Otherwise it takes the widest row header text × 1.2,
      // rounded up; for example, 50px gives 60.
      if (_row_num <= 0)
        return 0;
      float maxLen = 0f;
      foreach (String str in _row_head_list)
      {
        
        SizeF lenSizef = g.MeasureString(str, _row_head_font);
        if (lenSizef.Width > maxLen)
          maxLen = lenSizef.Width;
      }
      return Convert.ToInt32(Math.Ceiling(maxLen*1.2));
    }
    /// <summary>
    /// 计算列标题栏的高度，可应用于最小化填充
    /// </summary>
    /// <param name="g"></param>
    /// <returns></returns>
    protected int calc_col_head_height(Graphics g)
    {
      // With no columns the header row collapses to height 0. Otherwise it is the sample string
      // height × 1.5, rounded up; for example, 12 gives 18.
      if (_col_num <= 0)
        return 0;      
      SizeF tmpSize= g.MeasureString("测试", _col_head_font);
      return Convert.ToInt32(Math.Ceiling(tmpSize.Height * 1.5));
    }
    /// <summary>
    /// 计算行标题栏在控件中的矩形，左上角区域的设置也会影响这个函数的结果
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected Rectangle calc_row_head_rect(Graphics g, Rectangle rf_head)
    {
      // The header column starts to the right of the multi-row band and below the column header
      // row. It reaches the control's bottom less one pixel, so its lower border stays visible.
      if (_row_num <= 0)
        return new Rectangle();      
      int tmp_col_height = calc_col_head_height(g);
      int tmp_wid = _row_head_width_set_value > 0 ? _row_head_width_set_value : calc_max_row_head_width(g);
      int tmp_multi_width = _multi_row_header_width_set > 0 ? _multi_row_header_width_set : calc_max_multi_row_head_width(g);
      return new Rectangle(rf_head.Left + tmp_multi_width, rf_head.Bottom + tmp_col_height, tmp_wid, Height - rf_head.Height - tmp_col_height - 1);
    }
    /// <summary>
    /// 计算列标题栏的大小
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected Rectangle calc_col_head_rect(Graphics g, Rectangle rf_head)
    {
      // Starts after the multi-row band and the row header column and spans the rest of the head
      // rectangle's width, less one pixel for the right border.
      if (_col_num <= 0)
        return new Rectangle();
      int tmp_height = calc_col_head_height(g);
      int tmp_row_head_width = _row_head_width_set_value > 0 ? _row_head_width_set_value : calc_max_row_head_width(g);
      tmp_row_head_width += _multi_row_header_width_set > 0 ? _multi_row_header_width_set : calc_max_multi_row_head_width(g);
      return new Rectangle(rf_head.Left + tmp_row_head_width, rf_head.Bottom, rf_head.Width - tmp_row_head_width - 1, tmp_height);
    }
    /// <summary>
    /// 计算各个行标题栏的矩形
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected List<Rectangle> calc_row_head_rect_list(Graphics g, Rectangle rf_head)
    {
      if (_row_num <= 0)
        return new List<Rectangle>();
      List<Rectangle> l = new List<Rectangle>();
      Rectangle rf_all = calc_row_head_rect(g, rf_head);
      int height = rf_all.Height;
      int top = rf_all.Top;
      // Integer split with the remainder given to the first rows. For example, a height of 100
      // over 3 rows gives 34, 33 and 33.
      int h = height / _row_num;
      int rem_h = height % _row_num;
      for (int i = 0; i < _row_num; i++)
      {
        int diff_h = rem_h > 0 ? 1 : 0;
        Rectangle rf = new Rectangle(rf_all.Left, top, rf_all.Width, h + diff_h);
        l.Add(rf);
        top += h + diff_h;
        if (rem_h > 0)
          rem_h--;
      }
      return l;
    }
    /// <summary>
    /// 计算各个列标题栏的矩形
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected List<Rectangle> calc_col_head_rect_list(Graphics g, Rectangle rf_head)
    {
      if (_col_num <= 0)
        return new List<Rectangle>();
      List<Rectangle> l = new List<Rectangle>();
      Rectangle rf_all = calc_col_head_rect(g, rf_head);
      int left = rf_all.Left;
      // Same split for columns: a width of 100 over 3 columns gives 34, 33 and 33, left to right.
      int w = rf_all.Width / _col_num;
      int rem_w = rf_all.Width % _col_num;
      for (int i = 0; i < _col_num; i++)
      {
        int diff_w = rem_w > 0 ? 1 : 0;
        Rectangle rf = new Rectangle(left, rf_all.Top, w + diff_w, rf_all.Height);
        l.Add(rf);
        left += w + diff_w;
        if (rem_w > 0)
          rem_w--;
      }
      return l;
    }
    /// <summary>
    /// 按Font计算适合的行高
    /// </summary>
    /// <param name="g"></param>
    /// <returns></returns>
    protected virtual int calc_fitted_row_height(Graphics g)
    {
      return Convert.ToInt32(Math.Ceiling(g.MeasureString("测试", Font).Height * 1.8f));
    }
    /// <summary>
    /// 计算记录的中间区域项的边界矩形，减去三个区域后的矩形区域
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected virtual Rectangle calc_body_rect(Graphics g, Rectangle rf_head)
    {
      // Body width comes from the control's Width, while the column header row uses the head
      // rectangle's width.
      int tmp_row_head_width = _row_head_width_set_value > 0 ? _row_head_width_set_value : calc_max_row_head_width(g);
      tmp_row_head_width += _multi_row_header_width_set > 0 ? _multi_row_header_width_set:calc_max_multi_row_head_width(g);
      int tmp_col_head_height = calc_col_head_height(g);
      return new Rectangle(rf_head.Left + tmp_row_head_width, rf_head.Bottom + tmp_col_head_height, 
        this.Width- tmp_row_head_width-1, this.Height - rf_head.Height - tmp_col_head_height - 1);
    }
    /// <summary>
    /// 计算多行标题栏的宽度
    /// </summary>
    /// <param name="g"></param>
    /// <returns></returns>
    protected int calc_max_multi_row_head_width(Graphics g)
    {
      // Returns 0 without spans. Otherwise it takes the widest span text in the multi-row font ×
      // 1.2, rounded up.
      if (_multi_row_header_list.Count <= 0)
        return 0;
      float maxLen = 0f;
      foreach (var str in _multi_row_header_list)
      {
        SizeF lenSizef = g.MeasureString(str.Text, _row_multi_head_font);
        if (lenSizef.Width > maxLen)
          maxLen = lenSizef.Width;
      }
      return Convert.ToInt32(Math.Ceiling(maxLen * 1.2));
    }
    /// <summary>
    /// 计算多行标题栏的矩形
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected Rectangle calc_multi_row_head_rect(Graphics g, Rectangle rf_head)
    {
      // An explicit positive width reserves the band even when there are no spans.
      if (_multi_row_header_list.Count <= 0 && _multi_row_header_width_set <= 0)
        return new Rectangle();
      int tmp_col_height = calc_col_head_height(g);
      int tmp_wid = _multi_row_header_width_set > 0 ? _multi_row_header_width_set : calc_max_multi_row_head_width(g);
      return new Rectangle(rf_head.Left, rf_head.Bottom + tmp_col_height, tmp_wid, Height - rf_head.Height - tmp_col_height - 1);
    }
    /// <summary>
    /// 计算多行标题栏的矩形区域列表
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    /// <returns></returns>
    protected List<Rectangle> calc_multi_row_heade_rect_list(Graphics g, Rectangle rf_head)
    {
      List<Rectangle> l = new List<Rectangle>();
      if (_multi_row_header_list.Count <= 0)
        return l;

      Rectangle rf_all = calc_multi_row_head_rect(g, rf_head);
      if (rf_all.Width <= 0 || rf_all.Height <= 0)
      {
        return l;//多行标题栏矩形无效
      }

      // Each span runs from the top of its start row's header to the bottom of its end row's
      // header. For example, with rows of 34, 33 and 33 starting at y = 50, span 1..2 has top 84,
      // bottom 150 and height 66. The indexes stay valid because spans are checked against the row
      // count when added and after resizes.
      List<Rectangle> rowHeadRects = calc_row_head_rect_list(g, rf_head);
      foreach (var v in _multi_row_header_list)
      {
        int top = rowHeadRects[v.startID].Top;
        int bottom = rowHeadRects[v.endID].Bottom;
        l.Add(new Rectangle(rf_all.Left, top, rf_all.Width, bottom - top));
      }

      return l;
    }
    /// <summary>
    /// 具体执行行标题栏的绘制功能
    /// ***关于鼠标提示，如果鼠标提示比较简单可以可以放到这里
    /// ***如果提示比较复杂,请参看销售记录页面的》》提示信息实现方式
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rlist"></param>
    protected virtual void draw_row_head(Graphics g, List<Rectangle> rlist)
    {
      StringFormat tmp_string_head_format = new StringFormat(StringFormatFlags.NoWrap)
      {
        LineAlignment = StringAlignment.Center,
        Alignment = _row_head_align_h
      };
      using (SolidBrush back_brush = new SolidBrush(_clr_hightlight_back))
      using (SolidBrush fore_brush = new SolidBrush(ForeColor))
      using (Pen frame_pen = new Pen(_clr_frame, 1.0f))
      for (int i = 0; i < rlist.Count; i++)
      {
        Rectangle r = rlist[i];
        // The fill and the text use a rectangle inset by one pixel; the outline is drawn on the
        // restored rectangle, so the fill never covers the border. Index i into _row_head_list
        // relies on that list having one entry per row rectangle.
        r.Inflate(-1, -1);
        g.FillRectangle(back_brush, r);
        g.DrawString(this._row_head_list[i], _row_head_font, fore_brush, r, tmp_string_head_format);
        r.Inflate(1, 1);
        g.DrawRectangle(frame_pen, r);
      }
    }
    /// <summary>
    /// 具体执行列标题栏的绘制功能
    /// ***关于鼠标提示，如果鼠标提示比较简单可以可以放到这里
    /// ***如果提示比较复杂,请参看销售记录页面的》》提示信息实现方式
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rlist"></param>
    protected virtual void draw_col_head(Graphics g, List<Rectangle> rlist)
    {
      StringFormat tmp_string_head_format = new StringFormat(StringFormatFlags.NoWrap)
      {
        LineAlignment = StringAlignment.Center,
        Alignment = _col_head_align_h
      };
      using (SolidBrush back_brush = new SolidBrush(_clr_hightlight_back))
      using (SolidBrush fore_brush = new SolidBrush(ForeColor))
      using (Pen frame_pen = new Pen(_clr_frame, 1))
      for (int i = 0; i < rlist.Count; i++)
      {
        Rectangle r = rlist[i];
        // Same inset-fill, text, then outline order as the row headers, using the column header
        // font and alignment.
        r.Inflate(-1, -1);
        g.FillRectangle(back_brush, r);
        g.DrawString(this._col_head_list[i], _col_head_font, fore_brush, r, tmp_string_head_format);
        r.Inflate(1, 1);
        g.DrawRectangle(frame_pen, r);
      }
    }
    protected virtual void draw_multi_row_head_list(Graphics g, List<Rectangle> rlist)
    {
      if (rlist == null || _multi_row_header_list == null)
        return;
      StringFormat tmp_string_head_format = new StringFormat(StringFormatFlags.NoWrap)
      {
        LineAlignment = StringAlignment.Center,
        Alignment = _multi_row_head_align_h
      };
      using (SolidBrush back_brush = new SolidBrush(_clr_hightlight_back))
      using (SolidBrush fore_brush = new SolidBrush(ForeColor))
      using (Pen frame_pen = new Pen(_clr_frame, 1))
      for (int i = 0; i < rlist.Count && i < _multi_row_header_list.Count; i++)
      {
        Rectangle r = rlist[i];
        r.Inflate(-1, -1);
        g.FillRectangle(back_brush, r);
        g.DrawString(this._multi_row_header_list[i].Text, _row_multi_head_font, fore_brush, r, tmp_string_head_format);
        r.Inflate(1, 1);
        g.DrawRectangle(frame_pen, r);
      }
    }
    protected virtual void draw_multi_row_head_frame(Graphics g, Rectangle rect)
    {
      // Fills the band inset by one pixel and then outlines it at full size. An empty rectangle is
      // passed through when there is no band.
      Rectangle tmpr = rect;
      tmpr.Inflate(-1, -1);
      using (SolidBrush back_brush = new SolidBrush(_clr_hightlight_back))
        g.FillRectangle(back_brush, tmpr);
      tmpr.Inflate(1, 1);
      using (Pen frame_pen = new Pen(_clr_frame))
        g.DrawRectangle(frame_pen, tmpr);
    }

    /// <summary>
    /// 具体执行列表值栏的绘制功能
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rect"></param>
    /// <param name="row"></param>
    /// <param name="col"></param>
    protected virtual void draw_item(Graphics g, Rectangle rect, int row, int col, Color clrValueBack, Color clrValueFore)
    {
      // The inset keeps the fill inside the grid lines that are drawn later. Text is drawn only
      // for positions inside the current dimensions.
      rect.Inflate(-1, -1);
      using (SolidBrush back_brush = new SolidBrush(clrValueBack))
        g.FillRectangle(back_brush, rect);
      if (_table != null && row < _row_num && col < _col_num)
        using (SolidBrush fore_brush = new SolidBrush(clrValueFore))
          g.DrawString(this._table[row][col].Value, _cell_font, fore_brush, rect, _cell_value_draw_fmt);
    }
    /// <summary>
    /// 具体执行值栏内部网格的绘制功能
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rect_list"></param>
    protected virtual void draw_grid_lines(Graphics g, List<Rectangle> rect_list)
    {
      if (_show_grid_line)
      {
        using (Pen p = new Pen(_clr_frame, 1))
        {
          foreach (var lrect in rect_list)
          {
            // DrawRectangle with this width and height puts the right and bottom edges on the next
            // cell's left and top edges, so neighbours share one line.
            g.DrawRectangle(p, lrect.Left, lrect.Top, lrect.Width, lrect.Height);
          }
        }
      }
    }
    /// <summary>
    /// 具体执行值栏外定的矩形框的绘制功能
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_body"></param>
    protected virtual void draw_frame(Graphics g, RectangleF rf_body)
    {
      if (_show_grid_line)
      {
        // Outlines the whole body rectangle from calc_body_rect, on top of the cell grid lines.
        using (Pen p = new Pen(_clr_frame, 1))
          g.DrawRectangle(p, rf_body.Left, rf_body.Top, rf_body.Width, rf_body.Height);
      }
    }
    /// <summary>
    /// 执行左上角绘图的具体矩形的绘制功能
    /// </summary>
    /// <param name="g"></param>
    /// <param name="rf_head"></param>
    private void draw_left_top_corner(Graphics g, Rectangle rf_head)
    {
      StringFormat tmp_string_head_format = new StringFormat(StringFormatFlags.NoWrap)
      {
        LineAlignment = StringAlignment.Center,
        Alignment = _row_head_head_align_h
      }; 
      // The corner is as wide as the multi-row band plus the row header column and as tall as the
      // column header row, so it fills the space above both.
      int tmp_width = _row_head_width_set_value > 0 ? _row_head_width_set_value : calc_max_row_head_width(g);
      tmp_width += _multi_row_header_width_set > 0 ? _multi_row_header_width_set : calc_max_multi_row_head_width(g);
      int tmp_height = calc_col_head_height(g);
      Rectangle lr = new Rectangle(rf_head.Left, rf_head.Bottom, tmp_width, tmp_height);
      lr.Inflate(-1, -1);
      using (SolidBrush back_brush = new SolidBrush(_clr_hightlight_back))
        g.FillRectangle(back_brush, lr);

      using (SolidBrush fore_brush = new SolidBrush(ForeColor))
        g.DrawString(_row_head_head_text, _row_head_head_font, fore_brush, lr, tmp_string_head_format);
      lr.Inflate(1, 1);
      using (Pen frame_pen = new Pen(_clr_frame))
        g.DrawRectangle(frame_pen, lr);
    }
    protected void infoheader_paint(PaintEventArgs e)
    {
      // Runs InfoHeader's painting directly. This class's OnPaint override does not call the base
      // paint itself.
      base.OnPaint(e);
    }

    protected override void Dispose(bool disposing)
    {
      // Releases the components container, and with it the ToolTip, only on an explicit dispose.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the default size and turns on double buffering, so the full repaint that each setter
    /// triggers does not flicker.
    /// </summary>
    private void InitializeComponent()
    {

      this.SuspendLayout();
      // 
      // UDTable
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.DoubleBuffered = true;
      this.Name = "UDTable";
      this.Size = new System.Drawing.Size(348, 229);
      this.ResumeLayout(false);

    }
    public class ListEx2RowHeader
    {
      public string key_header;
      public string value_header;
    }
  }
}
