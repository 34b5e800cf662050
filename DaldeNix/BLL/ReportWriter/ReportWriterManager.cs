/*
 * Wraps ReportWriterDB for the report writer. The flat fetches pass straight through, while
 * GetCrossTabReportWriterData pivots the fetched records into a grid: row 0 holds HTML caption
 * markup and later rows hold formatted numbers. The pivot lays out label columns, then one block
 * of columnCount measure columns per distinct column id, and fills them per distinct row id. It
 * then adds optional subtotals, a grand-total row, head-wise totals and a Grand Total column, each
 * switched by an RpTitle flag. GetCrossTabColumnList runs the same method in header-only mode.
 * Every public method except GetFieldName logs any exception and returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DaldeNix.DAL.ReportWriter;
using SpinePayCommon.BO;
using DaldeNix.DAL;
using System.Data.SqlClient;
using SylaTec;
using Microsoft.VisualBasic;
using FarPoint.Web.Spread;
using System.Data.OleDb;
using SpinePayCommon.BO.Helpers;
using DaldeNix.BO.ReportWriter;
using DraroTro.BO;

namespace DaldeNix.BLL.ReportWriter
{
    /// <summary>
    /// Holds one ReportWriterDB, chosen by the constructor, together with the caller's identity,
    /// which is passed to every data call.
    /// </summary>
    public class ReportWriterManager
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block, so logged exceptions are tagged with the
        /// type this string names.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.ReportWriter.ReportWriterManager";
        private ReportWriterDB objReportWriterDB = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        private string ErrorMsg = "";
        private int retVal = 0;
        public static string MODULENAME = "Report Writer";
        /// <summary>
        /// Only the identity-based constructor sets this; with the provider-based constructor it
        /// stays empty.
        /// </summary>
        private string mCompanyCode = "";
        private string mProvider = string.Empty;
        private int dbType;

        /// <summary>
        /// Builds the data layer from the company code carried by the identity.
        /// </summary>
        public ReportWriterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
          
            // The identity's CompanyCode goes through SylaTec.GlobalFunctions.SpineDecrypt with a
            // key from getHashKey, and that result is what ReportWriterDB receives.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), (objSpineUserIdentity.CompanyCode));

            objReportWriterDB = new ReportWriterDB(mCompanyCode);
        }

        /// <summary>
        /// Builds the data layer straight from a provider string and database type, without reading
        /// the identity's company code.
        /// </summary>
        public ReportWriterManager(string mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mProvider = mProvider;
            this.dbType = dbType;

            objReportWriterDB = new ReportWriterDB(mProvider, dbType);
        }
        /// <summary>
        /// Pass-through to the data layer with the stored identity; errMsg is handed on by ref, and
        /// any exception is logged and turned into a null result.
        /// </summary>
        public DataTable GetReportWriterData(FilterAndFields obj, ref string errMsg)
        {
            try
            {

                return objReportWriterDB.GetReportWriterData(obj, objSpineUserIdentity, ref errMsg);
            }

            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch data for report writer.", ex, t);
                return null;
            }

        }
        /// <summary>
        /// Returns the column names the cross-tab grid would have, in grid order, by building only
        /// its header and reading the names back.
        /// </summary>
        public List<string> GetCrossTabColumnList(CrossTabReport obj, int columnCount, ref string errMsg)
        {
            try
            {
                DataTable dt = null;

                List<string> colmnList = new List<string>();
                // Passing isColumn as true stops the pivot after the header row, so no value rows
                // are computed. When the pivot returns null, for example because no records came
                // back, reading dt.Columns throws; the catch then logs a warning and null is
                // returned.
                dt = GetCrossTabReportWriterData(obj, columnCount, ref errMsg, true);
                for (int cols = 0; cols < dt.Columns.Count; cols++)
                {
                    colmnList.Add(dt.Columns[cols].ColumnName);
                }
                return colmnList;
            }

            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Cross Tab Report Column.", ex, t, ExceptionHandler.ExceptionType.Warning);
                return null;
            }
        }
        /// <summary>
        /// Pivots the report records into a grid of strings. obj.row, obj.subRow and obj.column
        /// name the dimensions, and the first columnCount columns of the fetched table are the
        /// measures shown under each column id. Row 0 is a caption row, and the data rows start at
        /// index 1. With isColumn set, only the header table is returned.
        /// </summary>
        public DataTable GetCrossTabReportWriterData(CrossTabReport obj, int columnCount, ref string errMsg, bool isColumn = false)
        {
            try
            {
                // result stays null when no records come back, and that null is what the method
                // returns.
                DataTable dt = null, result = null;
                List<string> lstColumnId = null;
                List<string> lstRowId = null;
                // Names a helper column holding numeric employee codes; it keys the final
                // de-duplication and is removed before returning.
                string emp_codeCaption = "emp_code";
                // Uses the stored identity, the same way the flat fetch does.
                dt = objReportWriterDB.GetReportWriterData(obj, objSpineUserIdentity, ref errMsg);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstRowId = new List<string>();
                    lstColumnId = new List<string>();
                    result = new DataTable();
                    // Converts display names to the id columns of the fetched table; for instance
                    // "Branch" becomes "branchid". An unknown name gives an empty string.
                    string selectedRow = GetFieldName(obj.row), selectedSubRow = GetFieldName(obj.subRow), SelectedColumn = GetFieldName(obj.column);
                    List<int> distinctMnth = new List<int>();
                    if (!string.IsNullOrEmpty(obj.subRow))
                    {
                        // Row ids are the distinct id values as text, in the order they first
                        // appear.
                        lstRowId = dt.AsEnumerable().Select(x => Convert.ToString(x[selectedRow])).Distinct().ToList();
                        // For a month sub-row, the distinct months are collected as integers
                        // through Conversion.Val; the month pass further down loops over them.
                        if (obj.subRow == "mnth_year")
                            distinctMnth = dt.AsEnumerable().Select(x => Convert.ToInt32(Conversion.Val(string.Concat(x[selectedSubRow])))).Distinct().ToList();
                    }
                    else
                        lstRowId = dt.AsEnumerable().Select(x => Convert.ToString(x[selectedRow])).Distinct().ToList();
                    // Month column ids are sorted as strings, so for instance "10" comes before
                    // "9". Other column ids keep the order in which they first appear.
                    if (SelectedColumn == "mnth_year")
                        lstColumnId = dt.AsEnumerable().Select(x => Convert.ToString(x[SelectedColumn])).Distinct().OrderBy(x => x).ToList();
                    else
                        lstColumnId = dt.AsEnumerable().Select(x => Convert.ToString(x[SelectedColumn])).Distinct().ToList();
                    int VirtualColumnCount = lstColumnId.Count * columnCount;
                    int serialNoCol = 0;
                    string emp_t_codeCaption = "emp_t_code";
                    // A serial column at index 0 pushes every later label and value one place
                    // right; serialNoCol holds that shift as 0 or 1.
                    if (obj.RpTitle.PrintSerialNo == true)
                    {
                        serialNoCol = 1;
                        result.Columns.Add("sr no");
                    }
                    else
                        serialNoCol = 0;
                    // For Columns
                    if (obj.column == "mnth_year")
                        result.Columns.Add("<strong>Salary Month Year</strong>");
                    else
                        result.Columns.Add(obj.column);
                    // Label columns come in a fixed order: serial, row label, employee code, then
                    // sub-row. The value offsets used further down all assume this order.
                    if (obj.RpTitle.PrintEmployeeCode == true)
                    {
                        result.Columns.Add(emp_t_codeCaption);
                    }
                    if (!string.IsNullOrEmpty(obj.subRow))
                    {
                        result.Columns.Add(obj.subRow);
                    }

                    // Row 0 is the caption row, so row id number n is written to row n + 1.
                    result.Rows.Add();
                    // j counts value columns already placed and begins after the employee-code
                    // label when that column exists; subTotalCol is only used by the later
                    // row-wise pass.
                    int j = 0, subTotalCol = 0;
                    if (obj.RpTitle.PrintEmployeeCode == true)
                    {
                        j = 1;
                    }
                    // Each column id gets a block of columnCount measure columns, followed by one
                    // subtotal column when ShowSubTotal is set.
                    for (int col = 0; col < lstColumnId.Count; col++)
                    {
                        string previousColName = string.Empty;
                        int subRowAdd = serialNoCol;
                        // Takes the display text from obj.column in the first record whose id
                        // matches this column id by Conversion.Val. For example, id "5" matches a
                        // record whose id reads as 5. Text ids that Val reads as 0 all compare
                        // equal.
                        string colName = dt.AsEnumerable().Where(x => !string.IsNullOrWhiteSpace(Convert.ToString(x[SelectedColumn])) && Conversion.Val(x[(SelectedColumn ?? "")]) == Conversion.Val(lstColumnId[col] ?? "")).Select(x => Convert.ToString(x[obj.column])).FirstOrDefault();
                        // Column ids with no display text get a numbered placeholder such as
                        // "Blank3", based on the id's position.
                        if (string.IsNullOrWhiteSpace(colName))
                        {
                            colName = string.Format("Blank{0}", col + 1);
                        }
                        // With a sub-row, its label column adds one more place between the labels
                        // and the first value.
                        if (!string.IsNullOrEmpty(obj.subRow))
                        {
                            subRowAdd++;
                        }
                        // Only the first measure column of a block carries the id's name; the
                        // others are added with an empty name.
                        for (int i = 0; i < columnCount; i++)
                        {
                            j++;
                            // previousColName is reset for each column id, so this check is true
                            // only on the first pass of the inner loop.
                            if (previousColName != colName)
                            {
                                if (obj.column == "mnth_year")
                                    result.Columns.Add(SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(colName), "MMM"));
                                else
                                    result.Columns.Add(colName);
                                previousColName = colName;
                            }
                            else
                            {
                                result.Columns.Add("");
                            }
                            // The subtotal column goes straight after the block's last measure
                            // column, before that measure's caption is written.
                            if (columnCount == i + 1 && obj.RpTitle.ShowSubTotal == true)
                            {
                                result.Columns.Add("");
                            }
                            // Writes the measure's own column name from the fetched table as the
                            // caption. Example: serial on, no code or sub-row, columnCount 2. The
                            // block starts at index 2 (j = 1 plus subRowAdd = 1), the second
                            // measure sits at 3, and the subtotal at 4.
                            result.Rows[0][(result.Columns[j + subRowAdd].ColumnName)] = "<strong style='float:left'>" + dt.Columns[i].ColumnName + "</strong>";
                            if (columnCount == i + 1 && obj.RpTitle.ShowSubTotal == true)
                            {
                                j++;
                                // j moves past the subtotal column so the next block starts after
                                // it.
                                result.Rows[0][(result.Columns[j + subRowAdd].ColumnName)] = "<strong style='float:left'>Total</strong>";
                            }
                        }
                    }
                    // rowCount is the offset of the sub-row label from the row label: 1 normally,
                    // 2 when an employee-code column sits between them.
                    int rowCount = 1;
                    if (obj.row == "mnth_year")
                        result.Rows[0][serialNoCol] = "<strong>Salary Month Year</strong>";
                    else
                    {
                        // The caption for a non-month row dimension is obj.row itself, wrapped in
                        // bold markup.
                        result.Rows[0][serialNoCol] = "<strong>" + obj.row + "</strong>";
                        if (obj.RpTitle.PrintEmployeeCode == true)
                        {
                            // The employee-code caption is read from PageFieldList. rowCount
                            // becomes 2 whenever the code column is printed, and every later offset
                            // for the code column depends on it.
                            emp_t_codeCaption = ((from p in obj.PageFieldList where p.FieldName == "emp_t_code" select p).FirstOrDefault())?.FieldCaption;
                            if (!string.IsNullOrWhiteSpace(emp_t_codeCaption))
                            {
                                result.Rows[0][rowCount + serialNoCol] = "<strong>" + emp_t_codeCaption + "</strong>";
                                rowCount = 2;
                            }
                        }
                    }
                    // Applies even when no caption was found above or the row is mnth_year, so
                    // offsets follow PrintEmployeeCode alone.
                    if (obj.RpTitle.PrintEmployeeCode == true)
                        rowCount = 2;
                    // The sub-row caption goes at rowCount + serialNoCol, which is the sub-row
                    // column's index.
                    if (!string.IsNullOrEmpty(obj.subRow))
                    {
                        if (obj.subRow == "mnth_year")
                            result.Rows[0][rowCount + serialNoCol] = "<strong>Salary Month Year</strong>";
                        else
                            result.Rows[0][rowCount + serialNoCol] = "<strong>" + obj.subRow + "</strong>";
                    }

                    // Head totals are only shown for the captions placed before "emp_code" in
                    // PageFieldList. When emp_code is first or missing (index 0 or -1), no
                    // head-total columns are added.
                    if (obj.RpTitle.ShowSalaryHeadWiseTotal == true)
                    {
                        var indexOfEmpCode = obj.PageFieldList.FindIndex(a => a.FieldName == "emp_code");
                        if (indexOfEmpCode > 0)
                        {
                            var colsToSearch = obj.PageFieldList.Select(x => x.FieldCaption).Take(indexOfEmpCode).ToList();
                            foreach (var item in colsToSearch)
                            {
                                result.Columns.Add(item + " Head Total", typeof(string));
                            }
                        }
                    }
                    // Grand Total is always added after the head-total columns; the column-total
                    // pass writes into it by name.
                    if (obj.RpTitle.ShowColumnTotal == true)
                    {
                        result.Columns.Add("Grand Total");
                    }
                    // The numeric emp_code helper is only added in full mode, so column-list
                    // callers never see it.
                    if (!isColumn && (obj.row == "EmployeeName" || obj.subRow == "EmployeeName"))
                    {
                        result.Columns.Add(emp_codeCaption);
                    }
                    if (isColumn)
                        return result;
                    int srno = 0;
                    string previousRowId = string.Empty;
                    int totalRowId = 0;
                    Dictionary<string, int> srNoRowList = new Dictionary<string, int>();
                    // First pass: one grid row per row id, with its labels, its code and, when
                    // there is a sub-row, the sub-row value of its first record.
                    for (int row = 0; row < lstRowId.Count; row++)
                    {
                        result.Rows.Add();

                        // The label text comes from obj.row in the first record whose id equals
                        // this row id by Conversion.Val.
                        string rowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToString(x[obj.row])).FirstOrDefault();
                        srno = 0;
                        previousRowId = string.Empty;
                        totalRowId = 0;
                        // Serial numbers here run 1, 2, 3 in row-id order; they may be rewritten
                        // during the final de-duplication.
                        if (obj.RpTitle.PrintSerialNo == true)
                        {
                            result.Rows[row + 1][0] = row + 1;
                        }
                        if (obj.row == "mnth_year")
                            result.Rows[row + 1][serialNoCol] = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(rowId), "MMM");
                        else
                            result.Rows[row + 1][serialNoCol] = rowId;
                        // emp_t_codeCaption is the field caption from PageFieldList when it was
                        // found (for a mnth_year row it stays "emp_t_code"), so the fetched table
                        // must have a column named by that caption.
                        if (rowCount == 2 && dt.Columns.Contains(emp_t_codeCaption ?? ""))
                        {
                            previousRowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToString(x[emp_t_codeCaption])).FirstOrDefault();
                            result.Rows[row + 1][1 + serialNoCol] = previousRowId;
                        }
                        if (!string.IsNullOrEmpty(obj.subRow))
                        {
                            // Only this row id's first record is used, so the sub-row shown is the
                            // one that appears first in the data. Other months of a mnth_year
                            // sub-row are added by the month pass.
                            var drSub = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).FirstOrDefault();
                            if (drSub != null)
                            {
                                if (obj.subRow == "mnth_year")
                                {
                                    result.Rows[row + 1][rowCount + serialNoCol] = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(drSub[obj.subRow]), "MMM");
                                    srno = Convert.ToInt32(Conversion.Val(drSub[obj.subRow] + ""));


                                }
                                else
                                    result.Rows[row + 1][rowCount + serialNoCol] = drSub[obj.subRow];
                            }
                            else
                                result.Rows[row + 1][rowCount + serialNoCol] = string.Empty;

                        }
                        // Stores the row's numeric emp_code in the helper column, which is later
                        // used as the de-duplication key.
                        if (obj.row == "EmployeeName" || obj.subRow == "EmployeeName")
                        {
                            totalRowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToInt32(x[emp_codeCaption])).FirstOrDefault();
                            result.Rows[row + 1][(emp_codeCaption)] = totalRowId;

                        }
                    }


                    // Month pass: for a mnth_year sub-row, each pair of month and row id gets its
                    // own line. It reuses the first-pass line when the months match, and appends a
                    // new line otherwise.
                    if (!string.IsNullOrEmpty(obj.subRow) && obj.subRow == "mnth_year")
                    {
                        foreach (int mnthYr in distinctMnth)
                        {
                            for (int row = 0; row < lstRowId.Count; row++)
                            {
                                DataRow searchDt = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[selectedSubRow])) == mnthYr).FirstOrDefault();
                                // This takes the line built for this row id in the first pass when
                                // its month text matches the formatted month.
                                DataRow findRow = Convert.ToString(string.Concat(result.Rows[row + 1][selectedSubRow])) == SylaTec.CommonFunctions.GetMonthYearName(mnthYr, "MMM") ? result.Rows[row + 1] : null;
                                // A matched line is filled in place. Otherwise a new line is
                                // appended at the end of the grid, so extra months follow all
                                // first-pass lines.
                                if (findRow != null)
                                {
                                    // Value offsets match the header: j starts at 1 (2 with the
                                    // code column) and is incremented before each write, so the
                                    // first value lands at 2 + serialNoCol or 3 + serialNoCol.
                                    j = 1;
                                    if (rowCount == 2)
                                    {
                                        j = 2;
                                    }
                                    // total sums one column id's measures for the current month,
                                    // and it is reset for each block.
                                    for (int col = 0; col < lstColumnId.Count; col++)
                                    {

                                        double total = 0;
                                        for (int i = 0; i < columnCount; i++)
                                        {
                                            j += 1;
                                            double cnt = 0;
                                            // When no record has this row id and column id, cnt
                                            // stays 0. Otherwise the value comes from the first
                                            // record that also has this month. If there is none,
                                            // FirstOrDefault over doubles still gives 0.
                                            if (dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).FirstOrDefault() != null)
                                            {

                                                cnt = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[selectedSubRow])) == mnthYr && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).Select(a => Conversion.Val(string.Concat(a[dt.Columns[i].ColumnName]))).FirstOrDefault();
                                            }
                                            total = total + cnt;

                                            // The four format checks run in order and later ones
                                            // overwrite earlier ones. Net effect for 1234.56:
                                            // neither flag gives "1235", decimals only gives
                                            // "1234.56", separator only gives "1,235", and both
                                            // give "1,234.56" under a comma-grouping culture.
                                            if (obj.RpTitle.PrintDecimalPlaces == false)
                                            {
                                                findRow[j + serialNoCol] = string.Format("{0:0}", cnt);

                                            }
                                            else
                                            {
                                                findRow[j + serialNoCol] = string.Format("{0:0.00}", cnt);
                                            }
                                            if (obj.RpTitle.PrintNoSeparator == true)
                                            {
                                                findRow[j + serialNoCol] = string.Format("{0:N0}", cnt);
                                            }
                                            if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                            {
                                                findRow[j + serialNoCol] = string.Format("{0:N}", cnt);
                                            }
                                            // After the last measure of a block, j moves into the
                                            // subtotal column, which receives the block sum
                                            // formatted by the same four rules.
                                            if (columnCount == i + 1 && obj.RpTitle.ShowSubTotal == true)
                                            {
                                                j += 1;
                                                if (obj.RpTitle.PrintDecimalPlaces == false)
                                                {
                                                    findRow[j + serialNoCol] = string.Format("{0:0}", total);

                                                }
                                                else
                                                {
                                                    findRow[j + serialNoCol] = string.Format("{0:0.00}", total);
                                                }
                                                if (obj.RpTitle.PrintNoSeparator == true)
                                                {
                                                    findRow[j + serialNoCol] = string.Format("{0:N0}", total);
                                                }
                                                if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                                {
                                                    findRow[j + serialNoCol] = string.Format("{0:N}", total);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // rowC + 1 is the index of the line about to be appended, and
                                    // it also becomes that line's serial number.
                                    int rowC = result.Rows.Count - 1;
                                    string rowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToString(x[obj.row])).FirstOrDefault();
                                    result.Rows.Add();

                                    //Serial No
                                    if (obj.RpTitle.PrintSerialNo == true)
                                    {
                                        result.Rows[rowC + 1][0] = rowC + 1;
                                    }

                                    // Row Value
                                    result.Rows[rowC + 1][serialNoCol] = rowId;
                                    if (rowCount == 2 && dt.Columns.Contains(emp_t_codeCaption ?? ""))
                                    {
                                        previousRowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToString(x[emp_t_codeCaption])).FirstOrDefault();
                                        result.Rows[rowC + 1][1 + serialNoCol] = previousRowId;
                                    }
                                    // The new line's sub-row cell holds this loop's month, so a
                                    // later month and row id pair cannot match it again as the
                                    // first-pass line.
                                    result.Rows[rowC + 1][rowCount + serialNoCol] = SylaTec.CommonFunctions.GetMonthYearName(mnthYr, "MMM");

                                    if (obj.row == "EmployeeName" || obj.subRow == "EmployeeName")
                                    {
                                        totalRowId = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row])).Select(x => Convert.ToInt32(x[emp_codeCaption])).FirstOrDefault();
                                        result.Rows[rowC + 1][(emp_codeCaption)] = totalRowId;
                                    }

                                    // Same offset start as the matched branch, so appended lines
                                    // align with the header.
                                    j = 1;
                                    if (rowCount == 2)
                                    {
                                        j = 2;
                                    }
                                    for (int col = 0; col < lstColumnId.Count; col++)
                                    {
                                        double total = 0;
                                        for (int i = 0; i < columnCount; i++)
                                        {
                                            j += 1;
                                            double cnt = 0;
                                            if (dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).FirstOrDefault() != null)
                                            {

                                                cnt = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[selectedSubRow])) == mnthYr && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).Select(a => Conversion.Val(string.Concat(a[dt.Columns[i].ColumnName]))).FirstOrDefault();
                                            }
                                            total = total + cnt;
                                            if (obj.RpTitle.PrintDecimalPlaces == false)
                                            {

                                                result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:0}", cnt);
                                            }
                                            else
                                            {
                                                result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:0.00}", cnt);
                                            }
                                            if (obj.RpTitle.PrintNoSeparator == true)
                                            {
                                                result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:N0}", cnt);
                                            }
                                            if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                            {
                                                result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:N}", cnt);
                                            }

                                            if (columnCount == i + 1 && obj.RpTitle.ShowSubTotal == true)
                                            {
                                                j += 1;
                                                if (obj.RpTitle.PrintDecimalPlaces == false)
                                                {
                                                    result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:0}", total);

                                                }
                                                else
                                                {
                                                    result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:0.00}", total);
                                                }
                                                if (obj.RpTitle.PrintNoSeparator == true)
                                                {
                                                    result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:N0}", total);
                                                }
                                                if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                                {
                                                    result.Rows[rowC + 1][(j + serialNoCol)] = string.Format("{0:N}", total);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Row Wise Total
                    subTotalCol = 0;
                    // Row-wise pass for grids with no sub-row or a non-month sub-row; month
                    // sub-rows were filled by the pass above.
                    if (string.IsNullOrWhiteSpace(obj.subRow) || (!string.IsNullOrWhiteSpace(obj.subRow) && obj.subRow != "mnth_year"))
                    {
                        for (int row = 0; row < lstRowId.Count; row++)
                        {
                            // The starting j adds one place for a sub-row label and one for the
                            // code column. Example: no sub-row and no code gives j = 0, so after
                            // the increment the first value sits at 1 + serialNoCol.
                            if (!string.IsNullOrEmpty(obj.subRow))
                            {
                                j = 1;
                            }
                            else
                            {
                                j = 0;
                            }
                            if (rowCount == 2 && !string.IsNullOrEmpty(obj.subRow))
                            {
                                j = 2;
                            }
                            // For Blank FirstRow Row Name Not Shown
                            else if (rowCount == 2 && string.IsNullOrEmpty(obj.subRow))
                            {
                                j = 1;
                            }
                            // subTotalCol goes 1, 2, 3 in step with the loop, so it is the grid
                            // row (row + 1) for the current row id.
                            subTotalCol++;
                            for (int col = 0; col < lstColumnId.Count; col++)
                            {
                                double total = 0;
                                for (int i = 0; i < columnCount; i++)
                                {
                                    j += 1;
                                    double cnt = 0;
                                    if (!string.IsNullOrEmpty(obj.subRow))
                                    {
                                        // Finds the first record for this row id and column id.
                                        // The sub-row condition in this query compares a record's
                                        // field with itself, so the sub-row value used next is the
                                        // one on the record found here.
                                        var dr = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[selectedSubRow])) == Conversion.Val(string.Concat(x[selectedSubRow])) && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).FirstOrDefault();
                                        if (dr != null)
                                        {
                                            // Reads measure i from the first record that matches
                                            // the row id, that record's sub-row value and the
                                            // column id.
                                            cnt = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[selectedSubRow])) == Conversion.Val(string.Concat(dr[selectedSubRow])) && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).Select(a => Conversion.Val(string.Concat(a[dt.Columns[i].ColumnName]))).FirstOrDefault();

                                        }
                                        total = total + cnt;
                                    }
                                    else
                                    {
                                        // Without a sub-row, the value is measure i of the first
                                        // record matching row id and column id, or 0 when there is
                                        // none.
                                        cnt = dt.AsEnumerable().Where(x => Conversion.Val(string.Concat(x[selectedRow])) == Conversion.Val(lstRowId[row] ?? "") && Conversion.Val(string.Concat(x[SelectedColumn])) == Conversion.Val(lstColumnId[col] ?? "")).Select(a => Conversion.Val(string.Concat(a[dt.Columns[i].ColumnName]))).FirstOrDefault();
                                        total = total + cnt;
                                    }
                                    // Same four-step format precedence as the month pass:
                                    // separator and decimals each switch the pattern
                                    // independently.
                                    if (obj.RpTitle.PrintDecimalPlaces == false)
                                    {
                                        result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:0}", cnt);

                                    }
                                    else
                                    {
                                        result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:0.00}", cnt);
                                    }
                                    if (obj.RpTitle.PrintNoSeparator == true)
                                    {
                                        result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:N0}", cnt);
                                    }

                                    if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                    {
                                        result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:N}", cnt);
                                    }
                                    if (columnCount == i + 1 && obj.RpTitle.ShowSubTotal == true)
                                    {
                                        j += 1;
                                        if (obj.RpTitle.PrintDecimalPlaces == false)
                                        {
                                            result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:0}", total);

                                        }
                                        else
                                        {
                                            result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:0.00}", total);
                                        }
                                        if (obj.RpTitle.PrintNoSeparator == true)
                                        {
                                            result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:N0}", total);
                                        }

                                        if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                                        {
                                            result.Rows[subTotalCol][(j + serialNoCol)] = string.Format("{0:N}", total);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Grand Total of Row
                    if (obj.RpTitle.ShowRowTotal == true)
                    {
                        // The total row is created detached and only added after every column has
                        // been summed, so it never counts itself.
                        DataRow findColRow = result.NewRow();
                        // columns becomes the first value column: 1 past the row label, then +1
                        // each for serial, sub-row and employee code. With serial on, the label
                        // goes at index 1 rather than 0.
                        int columns = 1;
                        int subCol = 0;
                        if (obj.RpTitle.PrintSerialNo == true)
                        {
                            findColRow[1] = "<b>Grand Total</b>";
                            columns += 1;
                        }
                        else
                        {
                            findColRow[0] = "<b>Grand Total</b>";
                        }

                        if (!string.IsNullOrEmpty(obj.subRow))
                        {
                            columns = columns + 1;
                        }
                        // subCol keeps the trailing Grand Total and emp_code helper columns out of
                        // the sums. Head-total columns that lie before them are summed like value
                        // columns.
                        if (obj.RpTitle.ShowColumnTotal == true)
                        {
                            subCol = 1;
                        }
                        if (obj.row == "EmployeeName" || obj.subRow == "EmployeeName")
                        {
                            subCol += 1;
                        }
                        // Both branches add one column for the code label.
                        if (obj.RpTitle.PrintEmployeeCode == true)
                        {
                            if (obj.RpTitle.PrintSerialNo == true)
                                columns += 1;
                            else
                                columns += 1;
                        }
                        for (int cols = columns; cols < result.Columns.Count - subCol; cols++)
                        {
                            if (obj.RpTitle.PrintDecimalPlaces == false)
                            {
                                // Sums the column over every row whose first cell is not
                                // "<b>Total</b>", the caption row included. Its markup starts with
                                // "<", so Conversion.Val reads it as 0. Commas are stripped first,
                                // so "1,234.56" is counted as 1234.56.
                                findColRow[cols] = string.Format("{0:0}", result.AsEnumerable().Where(x => Convert.ToString(x[0]) != "<b>Total</b>")
       .Sum(a => Convert.ToDouble(Conversion.Val(Convert.ToString(a[cols]).Replace(",", "")))));
                            }
                            else
                            {
                                findColRow[cols] = string.Format("{0:0.00}", result.AsEnumerable().Where(x => Convert.ToString(x[0]) != "<b>Total</b>")
       .Sum(a => Convert.ToDouble(Conversion.Val(Convert.ToString(a[cols]).Replace(",", "")))));
                            }
                            if (obj.RpTitle.PrintNoSeparator == true)
                            {
                                findColRow[cols] = string.Format("{0:N0}", result.AsEnumerable().Where(x => Convert.ToString(x[0]) != "<b>Total</b>")
       .Sum(a => Convert.ToDouble(Conversion.Val(Convert.ToString(a[cols]).Replace(",", "")))));
                            }
                            if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                            {
                                findColRow[cols] = string.Format("{0:N}", result.AsEnumerable().Where(x => Convert.ToString(x[0]) != "<b>Total</b>")
       .Sum(a => Convert.ToDouble(Conversion.Val(Convert.ToString(a[cols]).Replace(",", "")))));
                            }
                        }

                        // The total row is appended after the data rows and before the head and
                        // column totals are computed, so both of those later passes include it.
                        result.Rows.Add(findColRow);
                    }
                    // Salary Head Wise Total
                    if (obj.RpTitle.ShowSalaryHeadWiseTotal == true)
                    {
                        // Uses the same caption list as the head-total columns added in the header
                        // stage, so every name looked up here exists.
                        var indexOfEmpCode = obj.PageFieldList.FindIndex(a => a.FieldName == "emp_code");
                        if (indexOfEmpCode > 0)
                        {
                            var colsToSearch = obj.PageFieldList.Select(x => x.FieldCaption).Take(indexOfEmpCode).ToList();
                            // The caption row drives the match: a value column belongs to a head
                            // when its caption markup contains the field caption, compared
                            // case-insensitively.
                            DataRow firstRow = result.Rows[0];
                            foreach (var item in colsToSearch)
                            {
                                string colName = item + " Head Total";
                                int index = result.Columns[colName].Ordinal;
                                var searchIndexesForColumns = firstRow.ItemArray
                                    .Select((v, i) => new { v, i })
                                      .Where(x => x.v?.ToString().IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)
                                     .Select(x => x.i).ToList();
                                // Runs from row 1 to the end, so it covers the grand-total row
                                // when one was added. Empty cells are skipped, and the sum is
                                // stored as a decimal rather than as a formatted string.
                                for (int row = 1; row < result.Rows.Count; row++)
                                {
                                    decimal columnCalc = 0;
                                    var atRow = result.Rows[row];
                                    foreach (var c in searchIndexesForColumns)
                                    {
                                        if (atRow[c] != DBNull.Value)
                                        {
                                            columnCalc += Convert.ToDecimal(atRow[c]);
                                        }
                                    }
                                    atRow[index] = columnCalc;
                                }
                            }
                        }
                    }
                    //Grand Total Of Column
                    if (obj.RpTitle.ShowColumnTotal == true)
                    {
                        // Despite its name, cols walks the grid's rows from 1, so the caption row
                        // is skipped and the grand-total row, if present, gets its own total.
                        for (int cols = 1; cols < result.Rows.Count; cols++)
                        {
                            double finalTotal = 0;
                            int subCol = 0;
                            // incc is the first value column, found in the same way as the
                            // grand-total row's start: 1, plus one each for serial, sub-row and
                            // code.
                            int incc = 1;
                            int subTotal = 1;
                            if (obj.RpTitle.PrintSerialNo == true)
                            {
                                incc += 1;
                            }
                            if (!string.IsNullOrEmpty(obj.subRow))
                            {
                                incc += 1;
                            }
                            if (obj.RpTitle.PrintEmployeeCode == true)
                            {
                                if (obj.RpTitle.PrintSerialNo == true)
                                    incc += 1;
                                else
                                    incc += 1;
                            }
                            // subTotal counts the trailing columns to leave out: Grand Total, the
                            // emp_code helper, and one per head-total caption.
                            if (obj.row == "EmployeeName" || obj.subRow == "EmployeeName")
                            {
                                subTotal = 2;
                            }
                            if (obj.RpTitle.ShowSalaryHeadWiseTotal == true)
                            {
                                var indexOfEmpCode = obj.PageFieldList.FindIndex(a => a.FieldName == "emp_code");
                                // When emp_code is missing, Take(-1) yields nothing, so no extra
                                // columns are skipped.
                                subTotal += obj.PageFieldList.Select(x => x.FieldCaption).Take(indexOfEmpCode).Count();
                            }
                            for (int col = incc; col < result.Columns.Count - subTotal; col++)
                            {
                                subCol++;
                                // subCol counts places within a block so subtotal columns are not
                                // added twice. Example: with columnCount 2 the counter goes 1 and
                                // 2 on the measures, then 3 on the subtotal, which is skipped and
                                // resets it to 0.
                                if (columnCount < subCol && obj.RpTitle.ShowSubTotal == true)
                                {
                                    subCol = 0;
                                    continue;
                                }
                                else
                                    finalTotal += !string.IsNullOrWhiteSpace(Convert.ToString(result.Rows[cols][col])) ? Convert.ToDouble(Convert.ToString(result.Rows[cols][col]).Replace(",", "")) : 0;
                            }
                            // The row's total is formatted with the same four-step precedence and
                            // written to the Grand Total column by name.
                            if (obj.RpTitle.PrintDecimalPlaces == false)
                            {
                                result.Rows[cols]["Grand Total"] = string.Format("{0:0}",
      finalTotal);
                            }
                            else
                            {
                                result.Rows[cols]["Grand Total"] = string.Format("{0:0.00}",
      finalTotal);
                            }
                            if (obj.RpTitle.PrintNoSeparator == true)
                            {
                                result.Rows[cols]["Grand Total"] = string.Format("{0:N0}",
      finalTotal);
                            }
                            if (obj.RpTitle.PrintNoSeparator == true && obj.RpTitle.PrintDecimalPlaces == true)
                            {
                                result.Rows[cols]["Grand Total"] = string.Format("{0:N}",
      finalTotal);
                            }
                        }
                    }

                }
                // Employee grids are de-duplicated on the helper code, because the month pass and
                // the first pass can leave more than one line per employee.
                if (result != null && result.Rows.Count > 0 && (obj.row == "EmployeeName" || obj.subRow == "EmployeeName"))
                {
                    var random = new Random();
                    // Lines without a code, such as the caption row and the grand-total row, get a
                    // random code so that each usually forms a group of its own and survives the
                    // grouping.
                    result?.AsEnumerable().Where(x => x[emp_codeCaption] == DBNull.Value).ToList()?.ForEach(a => a[emp_codeCaption] = random.Next(0, int.MaxValue));
                    if (!string.IsNullOrEmpty(obj.subRow) && obj.subRow == "mnth_year")
                    {
                        // GroupBy keeps groups in first-seen order and takes the first line of
                        // each, so the caption row stays at index 0. The kept lines are copied
                        // into a new table with the same columns.
                        result = result?.AsEnumerable().GroupBy(r => new { EmpCode = r[emp_codeCaption], Month = r[obj.subRow] }).Select(g => g.First()).CopyToDataTable();
                    }
                    else
                        result = result?.AsEnumerable().GroupBy(r => new { EmpCode = r[emp_codeCaption] }).Select(g => g.First()).CopyToDataTable();
                    // Renumbers the serial column from 0 in the new order, then blanks the caption
                    // row's number; every later line, the total row included, gets the next
                    // integer.
                    if (obj.RpTitle.PrintSerialNo == true)
                    {
                        int i = -1;
                        result?.AsEnumerable().ToList()?.ForEach(a => { a["sr no"] = ++i; });
                        result.Rows[0]["sr no"] = "";
                    }
                    // The helper code column is dropped, so callers never see emp_code.
                    result.Columns.Remove(emp_codeCaption);
                }
                return result;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch data for Cross tab report.", ex, t);
                return null;
            }
        }

        /// <summary>
        /// Maps a dimension's display name to the id column of the fetched table, using exact,
        /// case-sensitive matches. mnth_year maps to itself, and any other name, null included,
        /// gives an empty string.
        /// </summary>
        public string GetFieldName(string name)
        {
            string lblId = string.Empty;
            if (name == "EmployeeName")
            {
                lblId = "emp_code";
            }
            else if (name == "Company")
            {
                lblId = "compid";
            }
            else if (name == "Branch")
            {
                lblId = "branchid";
            }
            else if (name == "Department")
            {
                lblId = "deptid";
            }
            else if (name == "Division")
            {
                lblId = "divisionid";
            }
            else if (name == "Grade")
            {
                lblId = "gradeid";
            }
            else if (name == "Project")
            {
                lblId = "groupid";
            }
            else if (name == "Designation")
            {
                lblId = "desigid";
            }
            else if (name == "Unit")
            {
                lblId = "unitid";
            }
            else if (name == "Category")
            {
                lblId = "categoryid";
            }
            else if (name == "Bank")
            {
                lblId = "bankid";
            }
            else if (name == "State")
            {
                lblId = "stateid";
            }
            else if (name == "mnth_year")
            {
                lblId = "mnth_year";
            }
            return lblId;
        }

        /// <summary>
        /// Pass-through flat fetch with explicit filters, fiscal-year dates, a year-month range and
        /// a settle type that defaults to 0. It uses the identity passed in rather than the stored
        /// one, and any exception is logged and gives null.
        /// </summary>
        public DataTable GetReportWriter(Dictionary<string, string> fields, DraroTro.BO.StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity,
    DateTime? pFirstDateofYear, DateTime? pLastDateofYear, int pFromYrMnth, int pToYrMnth, EmpSettleType EmpSettleType = 0)
        {
            try
            {
                return objReportWriterDB.GetReportWriter(fields, objStandardFilters, objSpineUserIdentity, pFirstDateofYear, pLastDateofYear, pFromYrMnth, pToYrMnth, EmpSettleType);
            }

            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch data for report writer.", ex, t);
                return null;
            }
        }
    }
}
