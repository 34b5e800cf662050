/*
 * Builds increment history reports from the salary rows returned by IncrementHistoryReportDB, in
 * two layouts. The vertical layout (GetList) pivots monthly rows into a grid with one row per
 * salary column and one column per month. It adds Total, Difference and percentage rows, then
 * drops months whose total is unchanged or rose by no more than AvoidDiff. The horizontal layout
 * (GetListByHorizontal) keeps one row per employee and month, but only where that month's summed
 * pay differs from the employee's last kept month by more than AvoidDiff. GetColumnList builds
 * either layout just to read its column names, and the other methods fetch transfer lists. Every
 * public method except the constructor logs failures and returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary.Enum;
using DraroTro.DAL;

namespace DaldeNix.BLL
{
    public class IncrementHistoryReportManager
    {
        /// <summary>
        /// Passed to Type.GetType for the exception log. A name without assembly qualification is
        /// resolved only from the calling assembly or the core library; otherwise the log receives
        /// null as the class.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.IncrementHistoryReportManager";
        /// <summary>
        /// Caller identity used to build every DB and manager object. Its CompanyCode arrives
        /// encrypted and is decoded once in the constructor.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// These DB references are reassigned by the methods on each call, so they are shared
        /// instance state. Two calls running at once on one manager would overwrite each other's
        /// objects.
        /// </summary>
        IncrementHistoryReportDB objIncrementHistoryReportDB = null;
        SalaryColumnManager objSalaryColumnManager = null;
        ReportWriterDB objReportWriterDB = null;
        GradeDB objGradeDB = null;
        BranchDB objBranchDB = null;
        DepartmentDB objDepartmentDB = null;
        DivisionDB objDivisionDB = null;
        DesignationDB objDesignationDB = null;
        SalarySlipDB objSalarySlipDB = null;
        SalaryStructureDB objSalaryStructureDB = null;
        /// <summary>
        /// Decoded company code from the constructor, passed to every DB object this class creates.
        /// </summary>
        string mCompanyCode = string.Empty;
        public static string MODULENAME = "Increment History Report";

        public IncrementHistoryReportManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The decoded value is cached so each method can hand it to the DB constructors
            // without decrypting again.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objIncrementHistoryReportDB = new IncrementHistoryReportDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Vertical report. Result columns are Col_code, Particulars, then one column per month
        /// key. Row 0 holds effective months, row 1 is blank, salary-column rows start at row 2,
        /// and four footer rows (blank, Total, Difference, Difference in %) come last. Returns an
        /// empty table with no columns when the query gives null or no rows, and null on any
        /// exception.
        /// </summary>
        public DataTable GetList(StandardFilters objStandardFilters, List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, string From, string To, double AvoidDiff, bool AvoidPayTypeEntry, bool RemoveZeroRowCol)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable modifiedDT = new DataTable();
                DataTable createDT = new DataTable();

                List<string> columns = new List<string>();
                DataRow dr = null;
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                objIncrementHistoryReportDB = new IncrementHistoryReportDB(mCompanyCode, objSpineUserIdentity);
                // The final argument is false here and true in GetListByHorizontal.
                dt = objIncrementHistoryReportDB.GetList(objStandardFilters, lstSalaryColumn, From, To, AvoidDiff, false);

                if (dt != null && dt.Rows.Count > 0)
                {
                    createDT.Columns.Add("Col_code");
                    createDT.Columns.Add("Particulars");
                    // Row 0 receives each month's effective-month label and row 1 stays blank,
                    // which is why every later loop over salary rows starts at index 2.
                    createDT.Rows.Add(new string[] { "Effective Month" });
                    // Rows.Add with a one-element array fills only Col_code, so Particulars is set
                    // separately to an empty string rather than left DBNull.
                    createDT.Rows[0][1] = "";
                    createDT.Rows.Add(new string[] { "" });
                    createDT.Rows[1][1] = "";

                    if (lstSalaryColumn != null)
                    {

                        string colName = string.Empty;
                        // Distinct means a code listed twice gets one row; its label comes from
                        // its first match in the loop below.
                        List<string> lstCol_code = lstSalaryColumn.Select(x => x.col_code).Distinct().ToList();
                        // Moves new_basic to the front so it lands in row 2 while the other codes
                        // keep list order. Example: [hra, new_basic, da] becomes [new_basic, hra,
                        // da].
                        if(lstCol_code.Contains("new_basic"))
                        {
                            var indx=  lstCol_code.IndexOf("new_basic");
                            var element = lstCol_code[indx];
                            lstCol_code.Remove(element);
                            lstCol_code.Insert(0, element);

                        }
                        for (int i = 0; i < lstCol_code.Count; i++)
                        {
                            // A code whose col_name is null gets an empty Particulars label
                            // instead of throwing.
                            colName = Convert.ToString(lstSalaryColumn.Where(x => x.col_code == lstCol_code[i]).Select(x => x.col_name).FirstOrDefault() ?? "").Trim();
                            createDT.Rows.Add(new string[] { lstCol_code[i] });
                            createDT.Rows[i + 2][1] = colName;
                        }
                    }
                    // Distinct month keys from the data; Field<int> requires mnth_year to be an
                    // int column. Sorting is by string, so keys with the same digit count come out
                    // in numeric order.
                    columns = dt.DefaultView.ToTable(true, "mnth_year").AsEnumerable().Select(x => x.Field<int>("mnth_year").ToString()).ToList();
                    columns.Sort();

                    for (int i = 0; i < columns.Count; i++)
                    {
                        // Month columns are named by raw key until the header loop at the end, and
                        // every loop in between looks them up by that string.
                        createDT.Columns.Add(columns[i]);
                    }

                    for (int k = 0; k < columns.Count; k++)
                    {
                        // The effective month is looked up for the filter's EmployeeID and each
                        // month key; a non-positive result is shown as "Same".
                        int intEffectiveMonth = objIncrementHistoryReportDB.GetEffectiveMonth(objStandardFilters.EmployeeID, columns[k].ToString());
                        if (intEffectiveMonth > 0)
                        {
                            createDT.Rows[0][columns[k]] = SylaTec.CommonFunctions.GetMonthYearName(intEffectiveMonth, "MMM");
                        }
                        else
                        {
                            createDT.Rows[0][columns[k]] = "Same";
                        }
                    }

                    // Copy is positional. Data row j is taken as the month in columns[j], and data
                    // column i (from 1) goes into grid row i+1. Example: a first row of [x, 15000,
                    // 3000, …] puts 15000 in row 2 and 3000 in row 3 under the first month. The
                    // query's row order must match the sorted months, and its column order must
                    // match the code rows.
                    for (int j = 0; j < columns.Count; j++)
                    {
                        double blnTotalAmt = 0.0;
                        //To take col. from list
                        for (int i = 1; i < dt.Columns.Count; i++)
                        {
                            // The last two data columns are never copied into the grid.
                            if (i == dt.Columns.Count - 2)
                            {
                                break;
                            }
                            else
                            {
                                blnTotalAmt = Convert.ToDouble(dt.Rows[j][i]);
                                // Data columns beyond the last grid row are skipped; indexing Rows
                                // past the end would otherwise throw IndexOutOfRangeException.
                                if (HasRowAt(createDT, i + 1))
                                {
                                    createDT.Rows[i + 1][columns[j]] = blnTotalAmt;
                                }
                            }
                        }
                    }

                    // After these four adds, Count-4 is the blank separator, Count-3 is Total,
                    // Count-2 is Difference and Count-1 is Difference in %. All later index
                    // arithmetic relies on these four rows staying last.
                    dr = createDT.NewRow();
                    dr[0] = string.Empty;
                    createDT.Rows.Add(dr);

                    dr = createDT.NewRow();
                    dr[0] = "Total";
                    createDT.Rows.Add(dr);

                    dr = createDT.NewRow();
                    dr[0] = "Difference";
                    createDT.Rows.Add(dr);

                    dr = createDT.NewRow();
                    dr[0] = "Difference in %";
                    createDT.Rows.Add(dr);

                    // Sums each month's non-empty cells from row 2 up to, but excluding, the Total
                    // row; the blank separator is empty and adds nothing. Example: 15000 and 3000
                    // give a Total of 18000. A month with no values keeps Total as DBNull, because
                    // the sum is written only after a value is added.
                    for (int n = 0; n < columns.Count; n++)
                    {
                        double blnTotalAmt = 0.0;
                        for (int i = 2; i < createDT.Rows.Count; i++)
                        {
                            if (i == createDT.Rows.Count - 3)
                            {
                                break;
                            }
                            else
                            {
                                if (Convert.ToString(createDT.Rows[i][columns[n]]) != string.Empty)
                                {
                                    blnTotalAmt = blnTotalAmt + Convert.ToDouble(createDT.Rows[i][columns[n]]);
                                    createDT.Rows[createDT.Rows.Count - 3][columns[n]] = blnTotalAmt;
                                }
                            }
                        }
                    }
                    // Compares each month's Total with the preceding column's (0 for the first
                    // column). When they differ, Difference and percentage are filled for every
                    // month after the first. Example: 18000 then 19800 gives a Difference of 1800
                    // and 10 percent.
                    for (int j = 0; j < columns.Count; j++)
                    {
                        double blnTotalAllow = 0.0;
                        double blnTotalDedu = 0.0;
                        double blnSalary = 0.0;
                        if (j != 0)
                        {
                            blnTotalAllow = Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j - 1]]);
                        }
                        blnTotalDedu = blnTotalAllow;
                        blnSalary = Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j]]);

                        // For the first column the previous total is 0, so it is removed only when
                        // its own total is 0 and AvoidDiff >= 0.
                        if (blnTotalDedu != blnSalary)
                        {
                            for (int i = 2; i < createDT.Rows.Count; i++)
                            {
                                if (i == createDT.Rows.Count - 3)
                                {
                                    break;
                                }
                                else
                                {
                                    if (j != 0)
                                    {
                                        createDT.Rows[createDT.Rows.Count - 2][columns[j]] = (Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j]]) - Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j - 1]]));

                                        // Division is by the previous total. In double arithmetic
                                        // a previous total of 0 gives Infinity rather than an
                                        // exception.
                                        createDT.Rows[createDT.Rows.Count - 1][columns[j]] = ((Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j]]) - Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j - 1]])) * 100) / Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[j - 1]]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Equal totals drop the month unless AvoidDiff is negative.
                            // Decrementing j makes the next month, now at index j, compare against
                            // the same predecessor. Example: 18000, 18000, 19800 drops the second
                            // month, and 19800 is then compared with 18000.
                            if (AvoidDiff >= 0)
                            {
                                createDT.Columns.Remove(columns[j]);
                                columns.Remove(columns[j]);
                                j = j - 1;
                            }
                        }
                    }


                    // Runs only for a positive AvoidDiff. A month is kept only if its total rose
                    // by more than AvoidDiff over the kept month before it, and its Difference is
                    // recomputed because removals change neighbours. Example with AvoidDiff 500:
                    // totals 18000, 18300, 19800 drop 18300 (rise 300); 19800 then rises 1800 over
                    // 18000 and keeps a Difference of 1800 and 10 percent. Falls are always
                    // dropped, and the first column is never removed here.
                    if (AvoidDiff > 0)
                    {
                        for (int n = 1; n < columns.Count; n++)
                        {
                            double diff = 0.0;
                            diff = Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n]]) - Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n - 1]]);
                            if (diff > AvoidDiff)
                            {
                                for (int i = 2; i < createDT.Rows.Count; i++)
                                {
                                    if (i == createDT.Rows.Count - 3)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        if (n != 0)
                                        {
                                            createDT.Rows[createDT.Rows.Count - 2][columns[n]] = (Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n]]) - Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n - 1]]));

                                            createDT.Rows[createDT.Rows.Count - 1][columns[n]] = ((Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n]]) - Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n - 1]])) * 100) / Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 3][columns[n - 1]]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The month that slid into index n is checked next against the
                                // same predecessor.
                                createDT.Columns.Remove(columns[n]);
                                columns.Remove(columns[n]);
                                n--;
                            }
                        }
                    }

                    // When AvoidDiff >= 0, drops every month after the first whose Difference is
                    // zero or still DBNull (treated as 0).
                    for (int n = 1; n < columns.Count; n++)
                    {
                        double diff = 0.0;
                        diff = Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 2][columns[n]] == DBNull.Value ? 0.0 : Convert.ToDouble(createDT.Rows[createDT.Rows.Count - 2][columns[n]]));
                        if (diff == 0.00 && AvoidDiff >= 0)
                        {
                            createDT.Columns.Remove(columns[n]);
                            columns.Remove(columns[n]);
                            n--;
                        }
                    }
                    // Removes salary rows whose sum across the remaining months is 0, stopping at
                    // the blank separator at Count-4; empty cells count as 0, so a row with no
                    // values goes too. The bound is re-read each pass, so it follows the separator
                    // after removals, and i is decremented to recheck the row that moved up. Rows
                    // 0 and 1 and the footer are never touched, and no row is removed once every
                    // month is gone.
                    if (RemoveZeroRowCol)
                    {
                        for (int i = 2; i < createDT.Rows.Count; i++)
                        {
                            double total = 0.0;
                            if (i == createDT.Rows.Count - 4)
                            {
                                break;
                            }
                            else
                            {
                                for (int n = 0; n < columns.Count; n++)
                                {
                                    if (Convert.ToString(createDT.Rows[i][columns[n]]) != string.Empty)
                                    {
                                        total += Convert.ToDouble(createDT.Rows[i][columns[n]]);
                                    }
                                }
                                if (total == 0.00 && columns.Count > 0)
                                {
                                    createDT.Rows.RemoveAt(i);
                                    i -= 1;
                                }
                            }
                        }
                    }
                    //header

                    for (int k = 2; k < createDT.Columns.Count; k++)
                    {
                        // Renaming happens last because the earlier loops address month columns by
                        // raw key. Convert.ToInt32 needs each column name from index 2 on to still
                        // be that numeric key.
                        createDT.Columns[k].ColumnName = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(createDT.Columns[k].ColumnName), "MMM");
                    }
                }
                return createDT;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Increment History Details.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }

        /// <summary>
        /// Returns the distinct emp_code values, as strings, from the same query the vertical
        /// report uses. Returns null when the query gives null or no rows, and also on exception.
        /// Field&lt;int&gt; requires emp_code to be an int column.
        /// </summary>
        public List<string> GetEmployeeList(StandardFilters objStandardFilters, List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, string From, string To, double AvoidDiff, bool AvoidPayTypeEntry)
        {
            try
            {
                DataTable dt = new DataTable();
                List<string> columns = null;
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                objIncrementHistoryReportDB = new IncrementHistoryReportDB(mCompanyCode, objSpineUserIdentity);
                dt = objIncrementHistoryReportDB.GetList(objStandardFilters, lstSalaryColumn, From, To, AvoidDiff, false);

                if (dt != null && dt.Rows.Count > 0)
                {
                    columns = new List<string>();
                    columns = dt.DefaultView.ToTable(true, "emp_code").AsEnumerable().Select(x => x.Field<int>("emp_code").ToString()).ToList();
                }
                return columns;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch employee record.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }

        /// <summary>
        /// Builds filters for a current-pay salary structure query: the From and To month keys
        /// parsed as ints, both arrears flags off, Supplementary on, and page fields from
        /// GetColumnMastFields. There is no catch here, so a non-numeric From or To
        /// (FormatException) or any DB failure propagates to the caller.
        /// </summary>
        private DataTable GetAllowListData(StandardFilters objStandardFilters, string From, string To, bool AvoidPayTypeEntry, List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn)
        {
            DataTable dtSalaryStructure = null;
            string strEarningCsv = string.Empty;
            List<PageField> lstColumnMastFields = new List<PageField>();
            FilterAndFields objFilterAndFields = new FilterAndFields();
            ReportFilters objReportFilters = new ReportFilters();
            objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Current, objSpineUserIdentity);
            objSalarySlipDB = new SalarySlipDB(mCompanyCode);

            List<PageField> lstPageField = objSalarySlipDB.GetColumnMastFields(lstSalaryColumn, false, "");
            lstColumnMastFields = lstPageField;

            objReportFilters.fromMnth_year = Convert.ToInt32(From);
            objReportFilters.toMnth_year = Convert.ToInt32(To);
            objReportFilters.ArrearsPaidIn = false;
            objReportFilters.ArrearsAdjustIn = false;
            objReportFilters.Supplementary = true;

            objFilterAndFields.Filters = objStandardFilters;
            objFilterAndFields.PageFieldList = lstColumnMastFields;
            objFilterAndFields.ReportFilters = objReportFilters;
            dtSalaryStructure = objSalaryStructureDB.GetList(objFilterAndFields);

            return dtSalaryStructure;
        }

        /// <summary>
        /// Builds the full report in the chosen layout and returns its column names in order. If
        /// the builder returns null, or reportType matches neither layout, dt stays null and the
        /// loop throws; that is caught and null is returned. The horizontal path also appends two
        /// entries to lstSalaryColumn.
        /// </summary>
        public List<string> GetColumnList(StandardFilters objStandardFilters, List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, string From, string To, double AvoidDiff, bool AvoidPayTypeEntry, bool RemoveZeroRowCol, ReportType reportType = ReportType.Vertical)
        {
            try
            {
                DataTable dt = null;
                List<string> columns = new List<string>();
                if (reportType == ReportType.Vertical)
                {
                    dt = GetList(objStandardFilters, lstSalaryColumn, From, To, AvoidDiff, AvoidPayTypeEntry, RemoveZeroRowCol);
                }
                else if (reportType == ReportType.Horizontal)
                {
                    dt = GetListByHorizontal(objStandardFilters, lstSalaryColumn, From, To, AvoidDiff,  AvoidPayTypeEntry, RemoveZeroRowCol);
                }
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    columns.Add(dt.Columns[i].ColumnName);
                }
                return columns;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Increment History Column.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }

        /// <summary>
        /// Each transfer list method builds a fresh DB object with the decoded company code, passes
        /// the filters through unchanged, and returns null after logging on failure.
        /// </summary>
        public List<GradeTransfer> GetGradeTrfList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try
            {
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                List<GradeTransfer> objGradeTransfer = objGradeDB.GetGradeTransList(objStandardFilters);
                return objGradeTransfer;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Grade Transfer List.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        public List<BranchTransfer> GetBranchTrfList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try
            {
                objBranchDB = new BranchDB(mCompanyCode, objSpineUserIdentity);
                // The branch and department lookups pass an extra true flag to their DB calls; the
                // grade, division and designation lookups pass only the filters.
                List<BranchTransfer> objBranchTransfer = objBranchDB.GetBranchTransList(objStandardFilters, true);
                return objBranchTransfer;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Branch Transfer List.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        public List<DepartmentTransfer> GetDepartmentTrfList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try
            {
                objDepartmentDB = new DepartmentDB(mCompanyCode, objSpineUserIdentity);
                List<DepartmentTransfer> objDepartmentTransfer = objDepartmentDB.GetDeptTransList(objStandardFilters, true);
                return objDepartmentTransfer;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Department Transfer List.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        public List<DivisionTransfer> GetDivisionTrfList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try
            {
                objDivisionDB = new DivisionDB(mCompanyCode, objSpineUserIdentity);
                List<DivisionTransfer> objDivisionTransfer = objDivisionDB.GetDivisionTrfList(objStandardFilters);
                return objDivisionTransfer;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Division Transfer List.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        public List<DesignationTransfer> GetDesignationTrfList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try
            {
                objDesignationDB = new DesignationDB(mCompanyCode, objSpineUserIdentity);
                List<DesignationTransfer> objDesignationTransfer = objDesignationDB.GetDesigTrfList(objStandardFilters);
                return objDesignationTransfer;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Designation Transfer List.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        /// <summary>
        /// Horizontal report with one row per employee and kept month. Leading columns are Code,
        /// Employee Name and a month label named mnth_year, followed by the salary columns,
        /// EffectiveMonth and Total. The query is run with its final flag true.
        /// </summary>
        public DataTable GetListByHorizontal(StandardFilters objStandardFilters, List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, string From, string To, double AvoidDiff, bool AvoidPayTypeEntry, bool RemoveZeroRowCol)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable modifiedDT = new DataTable();
                DataTable createDT = new DataTable();

                List<string> columns = new List<string>();
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                objIncrementHistoryReportDB = new IncrementHistoryReportDB(mCompanyCode, objSpineUserIdentity);
                dt = objIncrementHistoryReportDB.GetList(objStandardFilters, lstSalaryColumn, From, To, AvoidDiff, true);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Clone copies the schema without rows, which is why DataType can still be
                    // changed. With every column typed as string, labels and numbers share
                    // columns, and the Field<string> reads below depend on it.
                    modifiedDT = dt.Clone();
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        modifiedDT.Columns[j].DataType = typeof(string);
                    }
                    modifiedDT.Columns.Add("EffectiveMonth", typeof(string));
                    modifiedDT.Columns.Add("Total", typeof(string));
                    modifiedDT.Columns.Add("MonthYear", typeof(string));


                    if (lstSalaryColumn != null)
                    {

                        string colName = string.Empty;
                        columns = dt.DefaultView.ToTable(true, "mnth_year").AsEnumerable().Select(x => x.Field<int>("mnth_year").ToString()).ToList();
                        columns.Sort();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            double blnSumOfColVal = 0.0;
                            double blnMergedSum = 0.0;
                            DataRow dr = modifiedDT.NewRow();
                            // Overwrites the caller's filter EmployeeID with each row's employee,
                            // so after the call it holds the last row's emp_code.
                            objStandardFilters.EmployeeID = dt.Rows[i]["emp_code"].ToString();
                            dr["emp_code"] = dt.Rows[i]["emp_code"].ToString(); //empcode purpose;
                            dr["Code"] = dt.Rows[i]["Code"].ToString();
                            dr["Employee Name"] = dt.Rows[i]["Employee Name"].ToString();
                            int intEffectiveMonth = objIncrementHistoryReportDB.GetEffectiveMonth(objStandardFilters.EmployeeID, dt.Rows[i]["mnth_year"].ToString());
                            // Numeric month key stored as text. It orders an employee's kept rows
                            // at the lookup below, then is removed before the result is returned.
                            dr["mnth_year"] = Convert.ToInt32(string.Concat(dt.Rows[i]["mnth_year"]));//mnth_year purpose;
                            dr["MonthYear"] = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(string.Concat(dt.Rows[i]["mnth_year"])), "MMM");
                            if (intEffectiveMonth > 0)
                            {
                                dr["EffectiveMonth"] = SylaTec.CommonFunctions.GetMonthYearName(intEffectiveMonth, "MMM");
                            }
                            else
                            {
                                dr["EffectiveMonth"] = "Same";
                            }
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                // Only data columns whose name matches a col_code with a non-blank
                                // col_name are copied and summed into Total. Val reads a leading
                                // number and gives 0 for text or DBNull.
                                colName = Convert.ToString(lstSalaryColumn.Where(x => x.col_code == dt.Columns[j].ColumnName).Select(x => x.col_name).FirstOrDefault() ?? "").Trim();

                                if (!string.IsNullOrWhiteSpace(colName))
                                {
                                    dr[dt.Columns[j].ColumnName] = Microsoft.VisualBasic.Conversion.Val(dt.Rows[i][j]);
                                    blnSumOfColVal = blnSumOfColVal + Microsoft.VisualBasic.Conversion.Val(dr[dt.Columns[j].ColumnName]);
                                }
                            }

                            dr["Total"] = blnSumOfColVal;


                            // An employee's first row is always kept. Later rows are kept only
                            // when their Total differs by more than AvoidDiff, in absolute value,
                            // from that employee's kept row with the highest mnth_year. Example
                            // with AvoidDiff 500: 18000, 18300, 19800 keeps 18000, skips 18300
                            // (300), and keeps 19800 (1800 from 18000). Unlike the vertical
                            // layout, a fall larger than AvoidDiff is kept.
                            if (modifiedDT.AsEnumerable().Any(x => Convert.ToInt32(x.Field<string>("emp_code")) == Convert.ToInt32(dr["emp_code"].ToString())))
                            {
                                // The Any check above guarantees at least one match, so drPrevious
                                // is non-null here.
                                DataRow drPrevious = modifiedDT.AsEnumerable().Where(x => Convert.ToInt32(x.Field<string>("emp_code")) == Convert.ToInt32(dr["emp_code"])).OrderByDescending(x => Convert.ToInt32(x.Field<string>("mnth_year"))).FirstOrDefault();
                                if (drPrevious != null)
                                {
                                    double blnPreviousSum = Microsoft.VisualBasic.Conversion.Val(drPrevious["Total"]);
                                    double blnCurrentSum = Microsoft.VisualBasic.Conversion.Val(dr["Total"]);
                                    double MergedSum = Math.Abs(blnPreviousSum - blnCurrentSum);
                                    if (blnPreviousSum != blnCurrentSum && MergedSum > AvoidDiff)
                                    {
                                        modifiedDT.Rows.Add(dr);
                                    }
                                }
                            }
                            else
                            {
                                modifiedDT.Rows.Add(dr);
                            }

                        }
                    }
                }
                // Appends two code/name pairs to the caller's list whenever execution gets this
                // far, including empty results, so repeated calls with the same list add them
                // again.
                lstSalaryColumn.Add(new DraroTro.BO.Salary.SalaryColumn { col_code = "mnth_year", col_name = "Month Year" });
                lstSalaryColumn.Add(new DraroTro.BO.Salary.SalaryColumn { col_code = "EffectiveMonth", col_name = "Effective Month" });
                // No columns means the query gave null or no rows, since the clone is made only
                // when rows exist.
                if (modifiedDT.Columns.Count == 0)
                {
                    return modifiedDT;
                }
                // Columns.Remove throws ArgumentException for a missing name, so the query must
                // return TotalAllow, emp_code and mnth_year; otherwise the catch returns null. The
                // numeric mnth_year is removed before MonthYear takes its name, because column
                // names must be unique.
                modifiedDT.Columns.Remove("TotalAllow");
                modifiedDT.Columns.Remove("emp_code");
                modifiedDT.Columns.Remove("mnth_year");
                modifiedDT.Columns["MonthYear"].ColumnName = "mnth_year";
                modifiedDT.Columns["Code"].SetOrdinal(0);
                modifiedDT.Columns["Employee Name"].SetOrdinal(1);
                modifiedDT.Columns["mnth_year"].SetOrdinal(2);
                // From index 3, drops columns whose values sum to 0 under Val, including columns
                // holding only text. EffectiveMonth is skipped because its month names or "Same"
                // read as 0, so it would always be removed. Decrementing i re-examines the column
                // that shifted into place.
                if (RemoveZeroRowCol)
                {
                    for (int i = 3; i < modifiedDT.Columns.Count; i++)
                    {
                        if (modifiedDT.Columns[i].ColumnName.ToLower() == "EffectiveMonth".ToLower())
                            continue;
                        double total = modifiedDT.AsEnumerable().Sum(row => Microsoft.VisualBasic.Conversion.Val($"{row[i]}"));
                        if (total == 0)
                        {
                            modifiedDT.Columns.RemoveAt(i);
                            i -= 1;
                        }
                    }
                }


                return modifiedDT;
            }
            catch (Exception ex)
            {
                Type CurrClass = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Increment History Details.", ex, CurrClass, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }

        /// <summary>
        /// True when index lies within 0 to Count-1; false for negative indexes or an empty table.
        /// </summary>
        bool HasRowAt(DataTable dt, int index)
        {
            return index >= 0 && !(index > dt.Rows.Count - 1);
        }
    }
}
