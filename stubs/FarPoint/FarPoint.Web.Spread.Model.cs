// Stand-in for the FarPoint Spread grid control (FarPoint.Web.Spread.Model), which cannot be had
// here. It keeps only the members this application calls: the sheet's data model (the cells'
// values, formulas, tags, notes and styles, filled from a DataTable) and the header span model.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace FarPoint.Web.Spread.Model
{
    /// <summary>The cells of one sheet: rows of cells keyed by column index.</summary>
    public class DefaultSheetDataModel
    {
        internal readonly List<SpreadRowData> Rows = new List<SpreadRowData>();
        internal int ColumnCount;
        internal string[] ColumnNames = new string[0];
        internal object DataSource;
        internal Spread.SheetView Sheet;

        public DefaultSheetDataModel()
        {
        }

        /// <summary>Copies the table's rows and columns into the cells; DBNull becomes an empty cell.</summary>
        public DefaultSheetDataModel(DataTable dataTable)
        {
            DataSource = dataTable;
            ColumnCount = dataTable.Columns.Count;
            ColumnNames = new string[ColumnCount];
            for (int c = 0; c < ColumnCount; c++)
                ColumnNames[c] = dataTable.Columns[c].ColumnName;
            foreach (DataRow dr in dataTable.Rows)
            {
                SpreadRowData row = new SpreadRowData();
                for (int c = 0; c < ColumnCount; c++)
                {
                    object v = dr[c];
                    if (v != null && v != DBNull.Value)
                        row.Cells[c] = new SpreadCellData { Value = v };
                }
                Rows.Add(row);
            }
        }

        public void SetFormula(int row, int column, string formula)
        {
            Sheet.Check(row, column);
            Sheet.SetFormula(GetCell(row, column, true), formula);
        }

        internal int RowCount
        {
            get { return Rows.Count; }
            set
            {
                if (value < Rows.Count) Rows.RemoveRange(value, Rows.Count - value);
                while (Rows.Count < value) Rows.Add(new SpreadRowData());
            }
        }

        internal SpreadCellData GetCell(int row, int column, bool create)
        {
            if (row < 0 || row >= Rows.Count) return null;
            SpreadCellData cd;
            if (!Rows[row].Cells.TryGetValue(column, out cd) && create)
                Rows[row].Cells[column] = cd = new SpreadCellData();
            return cd;
        }

        internal void SetColumnCount(int count)
        {
            foreach (SpreadRowData row in Rows)
                RemoveKeys(row.Cells, count, int.MaxValue);
            ColumnCount = count;
        }

        internal void RemoveColumns(int index, int count)
        {
            foreach (SpreadRowData row in Rows)
                RemoveKeys(row.Cells, index, count);
            ColumnCount = Math.Max(index, ColumnCount - count);
        }

        /// <summary>Drops the keys in [index, index+count) and moves the keys above it down by count.</summary>
        internal static void RemoveKeys<T>(Dictionary<int, T> map, int index, int count)
        {
            List<KeyValuePair<int, T>> copy = new List<KeyValuePair<int, T>>(map);
            map.Clear();
            foreach (KeyValuePair<int, T> kv in copy)
            {
                if (kv.Key < index) map[kv.Key] = kv.Value;
                else if ((long)kv.Key >= (long)index + count) map[kv.Key - count] = kv.Value;
            }
        }
    }

    /// <summary>The spans of the column header: a cell covering rowCount rows and columnCount columns.</summary>
    public class DefaultSheetSpanModel
    {
        internal readonly List<int[]> Spans = new List<int[]>();

        public void Add(int row, int column, int rowCount, int columnCount)
        {
            Spans.Add(new[] { row, column, rowCount, columnCount });
        }

        internal int[] Find(int row, int column)
        {
            foreach (int[] s in Spans)
                if (row >= s[0] && row < s[0] + s[2] && column >= s[1] && column < s[1] + s[3])
                    return s;
            return null;
        }
    }

    internal class SpreadRowData
    {
        public readonly Dictionary<int, SpreadCellData> Cells = new Dictionary<int, SpreadCellData>();
        public bool? Locked;
        public Color BackColor = Color.Empty;
    }

    internal class SpreadCellData
    {
        public object Value;
        public string Formula;
        public object Parsed;
        public object Tag;
        public string Note;
        public bool? Locked;
        public Color BackColor = Color.Empty;
        public Spread.BaseCellType CellType;
    }
}
