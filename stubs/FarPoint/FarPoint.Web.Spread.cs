// Stand-in for the FarPoint Spread grid control (FarPoint.Web.Spread), which cannot be had here.
// It keeps only the members this application calls: a spread with one sheet whose cells hold
// values, texts, formulas, tags, notes, cell types and styles; rows and columns that can be
// added, removed and styled; a column header with its own cells, rows and spans; and a plain
// HTML table as its rendering (editable cells as inputs named "<ID>$<row>$<column>").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FarPoint.Web.Spread.Model;

namespace FarPoint.Web.Spread
{
    public class FpSpread : WebControl
    {
        /// <summary>Marks a cell left unchanged in a command's edited values.</summary>
        public static readonly object Unchanged = new object();

        public FpSpread() : base(HtmlTextWriterTag.Div)
        {
            Sheets = new SheetViewCollection();
            Pager = new PagerInfo();
            CommandBar = new CommandBarInfo();
        }

        public SheetViewCollection Sheets { get; private set; }
        /// <summary>
        /// In this stub the active sheet is always the first and only sheet, because the collection
        /// holds a single sheet that cannot be added to or switched, unlike FarPoint Spread, whose
        /// active sheet can be any sheet in a collection that can be added to.
        /// </summary>
        public SheetView ActiveSheetView { get { return Sheets[0]; } }
        public Rows Rows { get { return ActiveSheetView.Rows; } }
        public Columns Columns { get { return ActiveSheetView.Columns; } }
        public PagerInfo Pager { get; private set; }
        public CommandBarInfo CommandBar { get; private set; }
        /// <summary>
        /// Both flags are only stored in this stub and change nothing in rendering or in
        /// posted-value handling, unlike FarPoint Spread, where they change how cells are edited
        /// and when formulas are recalculated.
        /// </summary>
        public bool EditModeReplace { get; set; }
        public bool ClientAutoCalculation { get; set; }

        public object DataSource
        {
            get { return ActiveSheetView.DataSource; }
            set { ActiveSheetView.DataSource = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // This stub renders only a plain HTML table with no client script, pager or command
            // bar, unlike FarPoint Spread, which writes its own interactive client-side grid.
            ActiveSheetView.Render(writer, ID ?? "FpSpread");
        }
    }

    public class SheetViewCollection
    {
        private readonly List<SheetView> sheets = new List<SheetView> { new SheetView() };
        public SheetView this[int index] { get { return sheets[index]; } }
    }

    public class SheetView
    {
        private DefaultSheetDataModel model;
        internal readonly Dictionary<int, SpreadColumnInfo> ColumnInfos = new Dictionary<int, SpreadColumnInfo>();
        internal readonly List<Dictionary<int, SpreadCellData>> HeaderRows = new List<Dictionary<int, SpreadCellData>>();
        internal readonly Dictionary<string, SpreadFormula.Node> CustomNames = new Dictionary<string, SpreadFormula.Node>(StringComparer.OrdinalIgnoreCase);

        public SheetView()
        {
            Cells = new CellCollection(this, false);
            Rows = new Rows(this);
            Columns = new Columns(this);
            ColumnHeader = new ColumnHeader(this);
            RowHeader = new RowHeader();
            DataModel = new DefaultSheetDataModel();
        }

        public CellCollection Cells { get; private set; }
        public Rows Rows { get; private set; }
        public Columns Columns { get; private set; }
        public ColumnHeader ColumnHeader { get; private set; }
        public RowHeader RowHeader { get; private set; }
        public DefaultSheetSpanModel ColumnHeaderSpanModel { get; private set; }
        /// <summary>
        /// FrozenColumnCount and PageSize are only stored in this stub; Render writes every row on
        /// one page and freezes no columns, unlike FarPoint Spread, which pages rows by PageSize
        /// and keeps frozen columns in view.
        /// </summary>
        public int FrozenColumnCount { get; set; }
        public int PageSize { get; set; }

        /// <summary>Setting a model starts the sheet afresh: its rows, columns and header labels come from the model.</summary>
        public DefaultSheetDataModel DataModel
        {
            get { return model; }
            set
            {
                model = value;
                model.Sheet = this;
                ColumnInfos.Clear();
                HeaderRows.Clear();
                HeaderRows.Add(new Dictionary<int, SpreadCellData>());
                ColumnHeaderSpanModel = new DefaultSheetSpanModel();
            }
        }

        /// <summary>The DataTable the cells were filled from; a DataTable, DataSet (first table) or DataView can be bound.</summary>
        public object DataSource
        {
            get { return model.DataSource; }
            set
            {
                if (value == null) { DataModel = new DefaultSheetDataModel(); return; }
                DataTable dt = value as DataTable;
                if (dt == null && value is DataSet) dt = ((DataSet)value).Tables[0];
                if (dt == null && value is DataView) dt = ((DataView)value).ToTable();
                if (dt == null) throw new ArgumentException("Only a DataTable, DataSet or DataView can be bound.");
                DataModel = new DefaultSheetDataModel(dt);
                model.DataSource = value;
            }
        }

        public int RowCount
        {
            get { return model.RowCount; }
            set { model.RowCount = value; }
        }

        public int ColumnCount
        {
            get { return model.ColumnCount; }
            set
            {
                model.SetColumnCount(value);
                DefaultSheetDataModel.RemoveKeys(ColumnInfos, value, int.MaxValue);
                foreach (Dictionary<int, SpreadCellData> hr in HeaderRows) DefaultSheetDataModel.RemoveKeys(hr, value, int.MaxValue);
            }
        }

        /// <summary>
        /// Names a formula expression (e.g. a cell "$B$1") so that formulas on this sheet can use
        /// the name in its place.
        /// </summary>
        public void AddCustomName(string name, string expression, int baseRow, int baseColumn)
        {
            // The base row and base column are ignored in this stub, so the named expression is
            // stored without being tied to a base cell, unlike FarPoint Spread, which uses them to
            // resolve relative references in the expression.
            CustomNames[name] = SpreadFormula.Parse(expression.TrimStart('='));
        }

        // ---- inner workings ----

        internal void Check(int row, int column)
        {
            if (row < 0 || row >= RowCount) throw new ArgumentOutOfRangeException("row", row, "Row index outside the sheet.");
            if (column < 0 || column >= ColumnCount) throw new ArgumentOutOfRangeException("column", column, "Column index outside the sheet.");
        }

        internal SpreadColumnInfo GetColumnInfo(int column, bool create)
        {
            SpreadColumnInfo info;
            if (!ColumnInfos.TryGetValue(column, out info) && create) ColumnInfos[column] = info = new SpreadColumnInfo();
            return info;
        }

        internal SpreadCellData HeaderCell(int row, int column, bool create)
        {
            SpreadCellData cd;
            if (!HeaderRows[row].TryGetValue(column, out cd) && create) HeaderRows[row][column] = cd = new SpreadCellData();
            return cd;
        }

        /// <summary>The header text: what was put in, else (bottom header row) the model's column name or letter.</summary>
        internal string HeaderText(int row, int column)
        {
            SpreadCellData cd = HeaderCell(row, column, false);
            if (cd != null && cd.Value != null) return Convert.ToString(cd.Value);
            if (row != HeaderRows.Count - 1) return "";
            if (column < model.ColumnNames.Length) return model.ColumnNames[column];
            string letters = "";
            for (int n = column + 1; n > 0; n = (n - 1) / 26) letters = (char)('A' + (n - 1) % 26) + letters;
            return letters;
        }

        internal void SetFormula(SpreadCellData cd, string formula)
        {
            formula = formula == null ? "" : formula.Trim().TrimStart('=');
            if (formula.Length == 0)
            {
                // Clearing a formula keeps the value it last worked out.
                if (cd.Parsed != null) cd.Value = Public(Evaluate(cd, new SpreadFormula.Context { Sheet = this }));
                cd.Formula = null;
                cd.Parsed = null;
                return;
            }
            cd.Parsed = SpreadFormula.Parse(formula);
            cd.Formula = formula;
        }

        /// <summary>A cell's value for a formula: a formula cell is worked out; a circular reference gives 0.</summary>
        internal object ComputeValue(int row, int column, SpreadFormula.Context ctx)
        {
            SpreadCellData cd = model.GetCell(row, column, false);
            if (cd == null) return null;
            if (cd.Parsed == null) return cd.Value;
            string key = row + "," + column;
            if (!ctx.Visiting.Add(key)) return 0.0;
            try { return Evaluate(cd, ctx); }
            finally { ctx.Visiting.Remove(key); }
        }

        private static object Evaluate(SpreadCellData cd, SpreadFormula.Context ctx)
        {
            object v = ((SpreadFormula.Node)cd.Parsed).Eval(ctx);
            return v is SpreadFormula.Range ? SpreadFormulaError.Value : v ?? 0.0;
        }

        internal object CellValue(int row, int column)
        {
            SpreadCellData cd = model.GetCell(row, column, false);
            if (cd == null) return null;
            if (cd.Parsed == null) return cd.Value;
            SpreadFormula.Context ctx = new SpreadFormula.Context { Sheet = this };
            ctx.Visiting.Add(row + "," + column);
            return Public(Evaluate(cd, ctx));
        }

        private static object Public(object v)
        {
            return v is SpreadFormulaError ? v.ToString() : v;
        }

        internal bool IsLocked(int row, int column)
        {
            SpreadCellData cd = model.GetCell(row, column, false);
            SpreadColumnInfo ci = GetColumnInfo(column, false);
            return (cd != null ? cd.Locked : null) ?? model.Rows[row].Locked ?? (ci != null ? ci.Locked : null) ?? false;
        }

        internal Color BackColorOf(int row, int column)
        {
            SpreadCellData cd = model.GetCell(row, column, false);
            if (cd != null && !cd.BackColor.IsEmpty) return cd.BackColor;
            if (!model.Rows[row].BackColor.IsEmpty) return model.Rows[row].BackColor;
            SpreadColumnInfo ci = GetColumnInfo(column, false);
            return ci != null ? ci.BackColor : Color.Empty;
        }

        internal BaseCellType CellTypeOf(int row, int column)
        {
            SpreadCellData cd = model.GetCell(row, column, false);
            if (cd != null && cd.CellType != null) return cd.CellType;
            SpreadColumnInfo ci = GetColumnInfo(column, false);
            return ci != null ? ci.CellType : null;
        }

        internal void RemoveColumns(int index, int count)
        {
            model.RemoveColumns(index, count);
            DefaultSheetDataModel.RemoveKeys(ColumnInfos, index, count);
            foreach (Dictionary<int, SpreadCellData> hr in HeaderRows) DefaultSheetDataModel.RemoveKeys(hr, index, count);
        }

        /// <summary>Writes the sheet as an HTML table; cells that are not locked become inputs.</summary>
        internal void Render(HtmlTextWriter w, string id)
        {
            List<int> cols = Enumerable.Range(0, ColumnCount).Where(c => Columns[c].Visible).ToList();
            w.Write("<table class=\"fpspread\" border=\"1\" cellspacing=\"0\" cellpadding=\"2\">");
            {
                w.Write("<thead>");
                for (int hr = 0; hr < HeaderRows.Count; hr++)
                {
                    w.Write("<tr>");
                    foreach (int c in cols)
                    {
                        int[] span = ColumnHeaderSpanModel.Find(hr, c);
                        int rowSpan = 1, colSpan = 1;
                        if (span != null)
                        {
                            if (span[0] != hr || (span[1] != c && cols.Contains(span[1]))) continue;
                            rowSpan = span[2];
                            colSpan = cols.Count(x => x >= c && x < span[1] + span[3]);
                        }
                        SpreadCellData cd = HeaderCell(hr, c, false);
                        w.Write("<th" + (rowSpan > 1 ? " rowspan=\"" + rowSpan + "\"" : "") + (colSpan > 1 ? " colspan=\"" + colSpan + "\"" : "")
                            + Style(cd != null ? cd.BackColor : Color.Empty) + ">" + HttpUtility.HtmlEncode(HeaderText(hr, c)) + "</th>");
                    }
                    w.Write("</tr>");
                }
                w.Write("</thead>");
            }
            w.Write("<tbody>");
            // All rows are written here whatever PageSize is, and no row header is drawn even when
            // RowHeader.Visible is true, unlike FarPoint Spread, which pages the rows and shows a
            // row header.
            for (int r = 0; r < RowCount; r++)
            {
                w.Write("<tr>");
                foreach (int c in cols)
                {
                    Cell cell = Cells[r, c];
                    w.Write("<td" + Style(BackColorOf(r, c)) + ">");
                    if (IsLocked(r, c))
                    {
                        w.Write(HttpUtility.HtmlEncode(cell.Text));
                    }
                    else
                    {
                        string name = HttpUtility.HtmlAttributeEncode(id + "$" + r + "$" + c);
                        ComboBoxCellType combo = CellTypeOf(r, c) as ComboBoxCellType;
                        if (combo != null && combo.ListItems != null)
                        {
                            string current = Convert.ToString(cell.Value);
                            w.Write("<select name=\"" + name + "\">");
                            foreach (ListItem item in combo.ListItems.Where(i => i != null))
                                w.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\"" + (item.Value == current ? " selected=\"selected\"" : "")
                                    + ">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
                            w.Write("</select>");
                        }
                        else
                        {
                            // Column widths, margins and fonts set through Column never reach this
                            // HTML in the stub; only visibility, lock state, cell type and back
                            // color do, unlike FarPoint Spread, which applies them to the rendered
                            // grid.
                            w.Write("<input type=\"text\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(cell.EditText) + "\" />");
                        }
                    }
                    w.Write("</td>");
                }
                w.Write("</tr>");
            }
            w.Write("</tbody></table>");
        }

        private static string Style(Color color)
        {
            return color.IsEmpty ? "" : " style=\"background-color:" + ColorTranslator.ToHtml(color) + "\"";
        }

        /// <summary>Takes back the inputs that Render wrote: each changed, unlocked cell gets the posted text.</summary>
        internal void ApplyPosted(string id, System.Collections.Specialized.NameValueCollection form)
        {
            string prefix = id + "$";
            foreach (string key in form.AllKeys)
            {
                if (key == null || !key.StartsWith(prefix, StringComparison.Ordinal)) continue;
                string[] parts = key.Substring(prefix.Length).Split('$');
                int r, c;
                if (parts.Length != 2 || !int.TryParse(parts[0], out r) || !int.TryParse(parts[1], out c)) continue;
                if (r < 0 || r >= RowCount || c < 0 || c >= ColumnCount || IsLocked(r, c)) continue;
                Cell cell = Cells[r, c];
                string posted = form[key];
                if (posted == cell.EditText) continue;
                BaseCellType type = CellTypeOf(r, c);
                cell.Formula = "";   // a value typed into a formula cell takes the formula's place
                cell.Value = type != null ? type.Parse(posted) : posted;
            }
        }
    }

    internal class SpreadColumnInfo
    {
        public bool Visible = true;
        public int Width = 100;
        public bool? Locked;
        public BaseCellType CellType;
        public Inset Margin;
        public Color BackColor = Color.Empty;
        public FontInfo Font;
        public FontInfo HeaderFont;
    }

    /// <summary>The cells of the sheet (or of its column header): Cells[row, column].</summary>
    public class CellCollection
    {
        private readonly SheetView sheet;
        private readonly bool header;
        internal CellCollection(SheetView sheet, bool header) { this.sheet = sheet; this.header = header; }

        public Cell this[int row, int column]
        {
            get
            {
                if (header)
                {
                    if (row < 0 || row >= sheet.HeaderRows.Count) throw new ArgumentOutOfRangeException("row", row, "Header row index outside the header.");
                    if (column < 0 || column >= sheet.ColumnCount) throw new ArgumentOutOfRangeException("column", column, "Column index outside the sheet.");
                }
                else
                {
                    sheet.Check(row, column);
                }
                return new Cell(sheet, header, row, column);
            }
        }
    }

    /// <summary>One cell; reads and writes go straight to the sheet.</summary>
    public class Cell
    {
        private readonly SheetView sheet;
        private readonly bool header;
        private readonly int row, column;

        internal Cell(SheetView sheet, bool header, int row, int column)
        {
            this.sheet = sheet;
            this.header = header;
            this.row = row;
            this.column = column;
        }

        private SpreadCellData Data(bool create)
        {
            return header ? sheet.HeaderCell(row, column, create) : sheet.DataModel.GetCell(row, column, create);
        }

        /// <summary>The cell's value; a formula cell gives what its formula works out to.</summary>
        public object Value
        {
            get { return header ? sheet.HeaderText(row, column) : sheet.CellValue(row, column); }
            set { Data(true).Value = value; }
        }

        /// <summary>The value as shown through the cell type; setting it reads the text through the cell type.</summary>
        public string Text
        {
            get
            {
                if (header) return sheet.HeaderText(row, column);
                object v = Value;
                BaseCellType type = CellType;
                return type != null ? type.Format(v) : Convert.ToString(v);
            }
            set
            {
                if (header) { Data(true).Value = value; return; }
                BaseCellType type = CellType;
                Data(true).Value = type != null ? type.Parse(value) : value;
            }
        }

        internal string EditText
        {
            get
            {
                BaseCellType type = CellType;
                return type is ComboBoxCellType ? Convert.ToString(Value) : Text;
            }
        }

        public string Formula
        {
            get { SpreadCellData cd = Data(false); return cd != null ? cd.Formula : null; }
            set
            {
                if (header) throw new InvalidOperationException("Header cells take no formula.");
                sheet.SetFormula(Data(true), value);
            }
        }

        public object Tag
        {
            get { SpreadCellData cd = Data(false); return cd != null ? cd.Tag : null; }
            set { Data(true).Tag = value; }
        }

        public string Note
        {
            get { SpreadCellData cd = Data(false); return cd != null ? cd.Note : null; }
            set { Data(true).Note = value; }
        }

        public void ResetNote()
        {
            SpreadCellData cd = Data(false);
            if (cd != null) cd.Note = null;
        }

        /// <summary>Locked as set on the cell, else on its row, else on its column.</summary>
        public bool Locked
        {
            get { if (header) { SpreadCellData cd = Data(false); return cd != null && cd.Locked == true; } return sheet.IsLocked(row, column); }
            set { Data(true).Locked = value; }
        }

        public Color BackColor
        {
            get { if (header) { SpreadCellData cd = Data(false); return cd != null ? cd.BackColor : Color.Empty; } return sheet.BackColorOf(row, column); }
            set { Data(true).BackColor = value; }
        }

        public BaseCellType CellType
        {
            get { if (header) return null; return sheet.CellTypeOf(row, column); }
            set { Data(true).CellType = value; }
        }
    }

    public class Rows
    {
        private readonly SheetView sheet;
        internal Rows(SheetView sheet) { this.sheet = sheet; }

        public int Count { get { return sheet.RowCount; } }

        public Row this[int index]
        {
            get
            {
                if (index < 0 || index >= sheet.RowCount) throw new ArgumentOutOfRangeException("index", index, "Row index outside the sheet.");
                return new Row(sheet.DataModel.Rows[index]);
            }
        }

        /// <summary>Inserts count empty rows at index.</summary>
        public void Add(int index, int count)
        {
            if (index < 0 || index > sheet.RowCount) throw new ArgumentOutOfRangeException("index", index, "Row index outside the sheet.");
            sheet.DataModel.Rows.InsertRange(index, Enumerable.Range(0, count).Select(i => new SpreadRowData()));
        }

        public void Remove(int index, int count)
        {
            sheet.DataModel.Rows.RemoveRange(index, count);
        }
    }

    public class Row
    {
        private readonly SpreadRowData data;
        internal Row(SpreadRowData data) { this.data = data; }

        public bool Locked
        {
            get { return data.Locked ?? false; }
            set { data.Locked = value; }
        }

        public Color BackColor
        {
            get { return data.BackColor; }
            set { data.BackColor = value; }
        }

        public void ResetBackColor()
        {
            data.BackColor = Color.Empty;
        }
    }

    public class Columns
    {
        private readonly SheetView sheet;
        private readonly bool header;
        internal Columns(SheetView sheet, bool header = false) { this.sheet = sheet; this.header = header; }

        public int Count { get { return sheet.ColumnCount; } }

        public Column this[int index]
        {
            get
            {
                if (index < 0) throw new ArgumentOutOfRangeException("index", index, "Column index outside the sheet.");
                return new Column(sheet, header, index);
            }
        }

        public void Remove(int index, int count)
        {
            sheet.RemoveColumns(index, count);
        }
    }

    public class Column
    {
        private readonly SheetView sheet;
        private readonly bool header;
        private readonly int index;

        internal Column(SheetView sheet, bool header, int index)
        {
            this.sheet = sheet;
            this.header = header;
            this.index = index;
        }

        private SpreadColumnInfo Info(bool create)
        {
            return sheet.GetColumnInfo(index, create);
        }

        public bool Visible
        {
            get { SpreadColumnInfo ci = Info(false); return ci == null || ci.Visible; }
            set { Info(true).Visible = value; }
        }

        public int Width
        {
            get { SpreadColumnInfo ci = Info(false); return ci != null ? ci.Width : new SpreadColumnInfo().Width; }
            set { Info(true).Width = value; }
        }

        public bool Locked
        {
            get { SpreadColumnInfo ci = Info(false); return ci != null && ci.Locked == true; }
            set { Info(true).Locked = value; }
        }

        public BaseCellType CellType
        {
            get { SpreadColumnInfo ci = Info(false); return ci != null ? ci.CellType : null; }
            set { Info(true).CellType = value; }
        }

        public Color BackColor
        {
            get { SpreadColumnInfo ci = Info(false); return ci != null ? ci.BackColor : Color.Empty; }
            set { Info(true).BackColor = value; }
        }

        public Inset Margin
        {
            get { SpreadColumnInfo ci = Info(false); return ci != null ? ci.Margin : null; }
            set { Info(true).Margin = value; }
        }

        /// <summary>The column's font (in the column header: the header's font for the column).</summary>
        public FontInfo Font
        {
            get
            {
                SpreadColumnInfo ci = Info(true);
                if (header) return ci.HeaderFont ?? (ci.HeaderFont = new Style().Font);
                return ci.Font ?? (ci.Font = new Style().Font);
            }
        }

        /// <summary>The text in the bottom row of the column header.</summary>
        public string Label
        {
            get { return sheet.HeaderText(sheet.HeaderRows.Count - 1, index); }
            set { sheet.HeaderCell(sheet.HeaderRows.Count - 1, index, true).Value = value; }
        }
    }

    public class ColumnHeader
    {
        private readonly SheetView sheet;

        internal ColumnHeader(SheetView sheet)
        {
            this.sheet = sheet;
            Cells = new CellCollection(sheet, true);
            Columns = new Columns(sheet, true);
        }

        public CellCollection Cells { get; private set; }
        public Columns Columns { get; private set; }

        public int RowCount
        {
            get { return sheet.HeaderRows.Count; }
            set
            {
                while (sheet.HeaderRows.Count > Math.Max(value, 0)) sheet.HeaderRows.RemoveAt(sheet.HeaderRows.Count - 1);
                while (sheet.HeaderRows.Count < value) sheet.HeaderRows.Add(new Dictionary<int, SpreadCellData>());
            }
        }
    }

    public class RowHeader
    {
        public RowHeader() { Visible = true; }
        public bool Visible { get; set; }
    }

    /// <summary>How a cell shows its value and reads typed text; a plain cell has none.</summary>
    public class BaseCellType
    {
        internal virtual string Format(object value)
        {
            return Convert.ToString(value);
        }

        internal virtual object Parse(string text)
        {
            return text;
        }
    }

    public class DoubleCellType : BaseCellType
    {
        public NumberFormatInfo NumberFormat { get; set; }
        /// <summary>
        /// In this stub MaximumValue, MinimumValue and ErrorMessage are only stored, and Parse
        /// accepts any number, unlike FarPoint Spread, which rejects typed values outside the range
        /// and shows the error message.
        /// </summary>
        public double MaximumValue { get; set; }
        public double MinimumValue { get; set; }
        public string ErrorMessage { get; set; }

        internal override string Format(object value)
        {
            object n = SpreadFormula.ToNumber(value);
            if (value == null || value is string && ((string)value).Length == 0 || !(n is double)) return Convert.ToString(value);
            return ((double)n).ToString("N", NumberFormat ?? NumberFormatInfo.CurrentInfo);
        }

        internal override object Parse(string text)
        {
            double d;
            if (double.TryParse(text, NumberStyles.Number, NumberFormat ?? NumberFormatInfo.CurrentInfo, out d)) return d;
            return text;
        }
    }

    public class CurrencyCellType : BaseCellType
    {
        public NumberFormatInfo NumberFormat { get; set; }
        /// <summary>
        /// The currency range and error message are only stored in this stub, and Parse accepts any
        /// amount, unlike FarPoint Spread, which checks typed values against the range.
        /// </summary>
        public decimal MaximumValue { get; set; }
        public decimal MinimumValue { get; set; }
        public string ErrorMessage { get; set; }

        internal override string Format(object value)
        {
            object n = SpreadFormula.ToNumber(value);
            if (value == null || value is string && ((string)value).Length == 0 || !(n is double)) return Convert.ToString(value);
            return Convert.ToDecimal((double)n).ToString("C", NumberFormat ?? NumberFormatInfo.CurrentInfo);
        }

        internal override object Parse(string text)
        {
            decimal d;
            if (decimal.TryParse(text, NumberStyles.Currency, NumberFormat ?? NumberFormatInfo.CurrentInfo, out d)) return d;
            return text;
        }
    }

    /// <summary>A drop-down cell: the cell holds an item's Value and shows its Text.</summary>
    public class ComboBoxCellType : BaseCellType
    {
        public ListItem[] ListItems { get; set; }
        /// <summary>
        /// ShowButton is only stored in this stub, which always writes a plain select element,
        /// unlike FarPoint Spread, where it decides whether the drop-down button is shown.
        /// </summary>
        public bool ShowButton { get; set; }

        internal override string Format(object value)
        {
            string v = Convert.ToString(value);
            ListItem item = ListItems == null ? null : ListItems.FirstOrDefault(i => i != null && i.Value == v);
            return item != null ? item.Text : v;
        }
    }

    public class ListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Space inside a cell: left, top, right, bottom.</summary>
    public class Inset
    {
        internal readonly int Left, Top, Right, Bottom;

        public Inset(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public enum PagerMode
    {
        Both
    }

    public enum PagerPosition
    {
        Top
    }

    public class PagerInfo
    {
        /// <summary>
        /// The pager settings are only stored in this stub and no pager is ever rendered, unlike
        /// FarPoint Spread, which draws page links from these settings.
        /// </summary>
        public PagerInfo() { Font = new Style().Font; }
        public PagerMode Mode { get; set; }
        public HorizontalAlign Align { get; set; }
        public FontInfo Font { get; private set; }
        public PagerPosition Position { get; set; }
        public int PageCount { get; set; }
    }

    public class CommandBarInfo
    {
        /// <summary>
        /// The command bar is reported as visible by default, but this stub never draws it, unlike
        /// FarPoint Spread, which shows a command bar with buttons when it is visible.
        /// </summary>
        public CommandBarInfo() { Visible = true; }
        public bool Visible { get; set; }
    }

    /// <summary>A command raised on a spread row: its argument and the row's edited values.</summary>
    public class SpreadCommandEventArgs : EventArgs
    {
        public object CommandArgument { get; set; }
        /// <summary>
        /// In this stub no spread raises these arguments, so they are filled only by whatever code
        /// creates them, unlike FarPoint Spread, which raises commands with the row's edited
        /// values.
        /// </summary>
        public ArrayList EditValues { get; set; }
    }
}
