using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using DaldeNix.DAL.ReportWriter;
using DraroTro.BLL;
using SylaTec;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using DraroTro.DAL;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Instances hold per-user state (identity, company code, error text), so one instance serves
    /// one user's requests.
    /// </summary>
    public class ReconciliationManager
    {
        /// <summary>
        /// Identity passed on to every report and reconciliation query, and the source of the
        /// encrypted company code.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;
        private const string MYNAMESPACE = "DraroTro.BLL.ReconciliationManager";
        private ReportWriterDB objReportWriterDB = null;
        /// <summary>
        /// Supplies the current, left and newly joined employee rows that fill the Less and Add
        /// sections.
        /// </summary>
        private ReconciliationDB objReconciliationDB = null;
        /// <summary>
        /// Filled by reference by the report writer and by the validator, so after a null return
        /// callers can read the failure message here.
        /// </summary>
        public string ErrorMsg = "";
        private string mCompanyCode = string.Empty;
        public static string MODULENAME = "Reconciliation Report";

        /// <summary>
        /// The company code must be decrypted before either data-access object is built, because
        /// both are created with it.
        /// </summary>
        public ReconciliationManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity stores the company code encrypted; it is decrypted here with a key
            // taken from GlobalFunctions and kept in plain form for the DB layer.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objReportWriterDB = new ReportWriterDB(mCompanyCode);
            objReconciliationDB = new ReconciliationDB(mCompanyCode);
        }

        /// <summary>
        /// Turns any cell into a number: DBNull becomes an empty string, which Conversion.Val reads
        /// as 0, and text is read up to its first non-numeric character, so "1500abc" gives 1500
        /// and "12.5" gives 12.5.
        /// </summary>
        private static double Val(object value)
        {
            return Conversion.Val(Convert.ToString(value));
        }

        public DataTable GetReconciliation(FilterAndFields objFilterAndFields,int CompId, int toMnth_year, int frmMnth_year)
        {
            DataTable dt;

            var bs = new DashboardManager(objSpineUserIdentity);
            int rowIndex, ctr;
            bool isCountDisplay = false, isDataPresent = false;
            // Index of the first data column: eight fixed label and employee columns are inserted
            // ahead of the fetched columns.
            int tempArr = 8;
            // Position of the column that GetNewJoinEmployee rows are read as a date from.
            int introw = 6;
            // Position of the column that GetLeftEmployee rows are read as a date from.
            int totalrow = 5;
            // Index of the column removed before the employee sections are built; it is the first
            // fetched column once the eight fixed columns are in place.
            int dtArr = 8;
            object val = null;

            try
            {
                // A CompId of 0 leaves any existing extra filter untouched; otherwise it is
                // replaced with a single-company condition on USER_INFO.
                if (CompId != 0)
                {
                   
                    var companyFilterCondition = new ExtraFilterCondition();
                    companyFilterCondition.FilterCondition = " AND USER_INFO.COMPID IN(" + CompId + ")";
                    companyFilterCondition.lstFilterCondTables = new List<string>();
                    companyFilterCondition.lstFilterCondTables.Add("USER_INFO");
                    objFilterAndFields.ExtraFilterCondition = companyFilterCondition;
                }
                // paidin is put first so that each fetched row carries its pay month, which is
                // later compared with frmMnth_year and toMnth_year to find the two month rows.
                objFilterAndFields.PageFieldList.Insert(0, new PageField { FieldName = "paidin", TabName = "DAYSSAL", FieldCaption="paidin" });
                // Fields named with a/d/v followed by digits are routed to ALLOWSAL, DEDSAL or
                // VARSAL. SearchText becomes a current-minus-previous expression, e.g. "a12" gives
                // "ALLOWSAL_Curr.a12-ALLOWSAL_prev.a12 as [a12]". Select is lazy, so the trailing
                // ToList is what actually runs the in-place edits.
                objFilterAndFields.PageFieldList.Where(x => (Regex.IsMatch(x.FieldName, "^[vV]{1}\\d+$") || Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$")) || Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$")).ToList().Select(x => { if(x.FieldName.ToLower().StartsWith("a")){ x.TabName = "ALLOWSAL"; }if (x.FieldName.ToLower().StartsWith("d")) { x.TabName = "DEDSAL"; } if (x.FieldName.ToLower().StartsWith("v")) { x.TabName = "VARSAL"; } x.ColType = "SALARY"; x.SearchText = x.TabName + "_Curr." + x.FieldName + "-" + x.TabName + "_prev." + x.FieldName + " as [" + x.FieldName + "]"; x.RefTabName = x.TabName + "." + x.FieldName; return x; }).ToList();
                // basic, new_basic and net_sal get the same current-minus-previous expression,
                // taken from ALLOWSAL.
                objFilterAndFields.PageFieldList.Where(x => x.FieldName.ToLower() == "basic" || x.FieldName.ToLower() == "new_basic" || x.FieldName.ToLower() == "net_sal").ToList().Select(x => { x.TabName = "ALLOWSAL"; x.ColType = "SALARY"; x.SearchText = x.TabName+"_Curr." +x.FieldName + @"-"+ x.TabName+ "_prev." + x.FieldName + " as [" + x.FieldName + "]"; x.RefTabName = x.TabName + "." + x.FieldName; return x; }).ToList();
                // The leave-day fields are handled the same way but read from DAYSSAL.
                objFilterAndFields.PageFieldList.Where(x => x.FieldName.ToLower() == "sk_leave" || x.FieldName.ToLower() == "priv_leave" || x.FieldName.ToLower() == "cas_leave" || x.FieldName.ToLower() == "compen_leave_enjoy").ToList().Select(x => { x.TabName = "DAYSSAL"; x.ColType = "SALARY"; x.SearchText = x.TabName+"_Curr." +x.FieldName + @"-"+ x.TabName+ "_prev." + x.FieldName + " as [" + x.FieldName + "]"; x.RefTabName = x.TabName + "." + x.FieldName; return x; }).ToList();
                // The employee-count field becomes a COUNT column on DAYSSAL; its presence later
                // renames the last data column to EmpCount and labels the month rows.
                objFilterAndFields.PageFieldList.Where(x => x.FieldName.ToLower() == "cnt^emp_code").ToList().Select(x => { x.TabName = "DAYSSAL"; x.ColType = "COUNT"; return x; }).ToList();
                if (objFilterAndFields.PageFieldList.Any(x => x.FieldName.ToLower() == "cnt^emp_code"))
                {
                    isCountDisplay = true;
                }

                // The month range is set on the report filters just before the fetch, so it
                // overrides any range the caller set.
                objFilterAndFields.ReportFilters.BaseOnMasterActual = true;
                objFilterAndFields.PageFieldList = objFilterAndFields.PageFieldList;
                objFilterAndFields.ReportFilters.fromMnth_year = frmMnth_year;
                objFilterAndFields.ReportFilters.toMnth_year = toMnth_year;
                DataTable fulldt = objReportWriterDB.GetReportWriterData(objFilterAndFields,
                                objSpineUserIdentity, ref ErrorMsg, false, false);
                if (fulldt != null && fulldt.Columns.Count > 0)
                {
                    // Every fetched column gets a '%' prefix, so "paidin" becomes "%paidin", which
                    // is the name the month lookups below use.
                    for (int i = 0; i < fulldt.Columns.Count; i++)
                    {
                        fulldt.Columns[i].ColumnName = '%' + fulldt.Columns[i].ColumnName;
                    }
                }
                // Each column is moved to position 0 as it is added, so the final order is the
                // reverse of the adding order: ColHead, ColDefination, Emp_name, Employee Code,
                // Branch, do_left, do_join, EmpStatus, then the fetched columns from index 8.
                DataColumn empstatusClmn = fulldt.Columns.Add("EmpStatus");
                empstatusClmn.SetOrdinal(0);

                DataColumn dojoin = fulldt.Columns.Add("do_join");
                dojoin.SetOrdinal(0);

                DataColumn doleft = fulldt.Columns.Add("do_left");
                doleft.SetOrdinal(0);

                DataColumn branchClmn = fulldt.Columns.Add("Branch");
                branchClmn.SetOrdinal(0);

                DataColumn empCodeClmn = fulldt.Columns.Add("Employee Code");
                empCodeClmn.SetOrdinal(0);

                DataColumn empNameClmn = fulldt.Columns.Add("Emp_name");
                empNameClmn.SetOrdinal(0);

                DataColumn coldefColumn = fulldt.Columns.Add("ColDefination");
                coldefColumn.SetOrdinal(0);
                DataColumn colheadColumn = fulldt.Columns.Add("ColHead");
                colheadColumn.SetOrdinal(0);

                if (isCountDisplay)
                {
                    // The count field is the last fetched column, so after the fixed columns are
                    // inserted it is still the last column.
                    int countindex = fulldt.Columns.Count - 1;
                    fulldt.Columns[countindex].ColumnName = "EmpCount";
                }

                if (fulldt != null && fulldt.Rows.Count > 0)
                {
                    DataRow prevMonthRow = fulldt.AsEnumerable().Where(x => Convert.ToInt32(x["%paidin"]) == frmMnth_year).FirstOrDefault();
                    if (prevMonthRow != null)
                    {
                        prevMonthRow["ColDefination"] = "PrvM";
                        if (isCountDisplay)
                            prevMonthRow["ColHead"] = "EmpCount";
                    }
                    else
                    {
                        // Only data columns (index 8 on) are zeroed; the label columns stay empty
                        // apart from ColDefination.
                        prevMonthRow = fulldt.NewRow();
                        prevMonthRow["ColDefination"] = "PrvM";
                        for (int colno = 8; colno < fulldt.Columns.Count; colno++)
                            prevMonthRow[colno] = 0;
                        fulldt.Rows.InsertAt(prevMonthRow, 0);
                    }

                    // The current-month row is found the same way; a missing one is appended,
                    // zero-filled, after the fetched rows.
                    DataRow currMonthRow = fulldt.AsEnumerable().Where(x => Convert.ToInt32(x["%paidin"]) == toMnth_year).FirstOrDefault();
                    if (currMonthRow != null)
                    {
                        currMonthRow["ColDefination"] = "CurrM";
                        if (isCountDisplay)
                            currMonthRow["ColHead"] = "EmpCount";
                    }
                    else
                    {
                        currMonthRow = fulldt.NewRow();
                        currMonthRow["ColDefination"] = "CurrM";
                        for (int colno = 8; colno < fulldt.Columns.Count; colno++)
                            currMonthRow[colno] = 0;
                        fulldt.Rows.Add(currMonthRow);
                    }


                    DataRow emptyRow = fulldt.NewRow();
                    fulldt.Rows.InsertAt(emptyRow, 0);

                    DataRow HeaderRow = fulldt.NewRow();
                    HeaderRow["ColHead"] = "Head";
                    HeaderRow["ColDefination"] = "Part I - Comparision";
                    fulldt.Rows.InsertAt(HeaderRow, 1);
                    fulldt.Rows.Add();
                    DataRow diff = fulldt.NewRow();
                    // Each data column of the Difference row is current minus previous; e.g. basic
                    // 52000 against 50000 gives 2000. The other branches handle only one month row
                    // being present.
                    if (prevMonthRow != null && currMonthRow != null)
                    {
                        for (int colno = tempArr; colno < fulldt.Columns.Count; colno++)
                            diff[colno] = Convert.ToDouble(Val(currMonthRow[colno]) - Convert.ToDouble(Val(prevMonthRow[colno])));

                    }
                    else if (prevMonthRow != null)
                    {
                        // With only the previous month, the value is written as text with a
                        // leading minus sign, e.g. 800 becomes "-800".
                        for (int colno = tempArr; colno < fulldt.Columns.Count; colno++)
                            diff[colno] = "-" + Convert.ToDouble(Val(prevMonthRow[colno]));
                    }
                    else if (currMonthRow != null)
                    {
                        for (int colno = tempArr; colno < fulldt.Columns.Count; colno++)
                            diff[colno] = Convert.ToDouble(Val(currMonthRow[colno]));
                    }
                    diff["ColHead"] = "Head";
                    diff["ColDefination"] = "Difference";
                    fulldt.Rows.Add(diff);
                    fulldt.Rows.Add();
                    DataRow PartIIHeaderRow = fulldt.NewRow();
                    PartIIHeaderRow["ColHead"] = "Head";
                    PartIIHeaderRow["ColDefination"] = "PartII - Reconciliation";
                    // The heading row is added through its ItemArray, so fulldt receives a new row
                    // holding the same values.
                    fulldt.Rows.Add(PartIIHeaderRow.ItemArray);
                    // PrevMonth repeats the previous month's totals as the starting point of Part
                    // II.
                    DataRow Leftmonth = fulldt.NewRow();
                    if (prevMonthRow != null)
                    {
                        for (int colno = tempArr; colno < fulldt.Columns.Count; colno++)
                            Leftmonth[colno] = Convert.ToDouble(Val(prevMonthRow[colno]));
                    }
                    Leftmonth["ColDefination"] = "PrevMonth";

                    fulldt.Rows.Add(Leftmonth);
                    fulldt.Rows.Add();
                    DataRow MinusHeaderRow = fulldt.NewRow();
                    MinusHeaderRow["ColHead"] = "Head";
                    MinusHeaderRow["ColDefination"] = "Less";
                    fulldt.Rows.Add(MinusHeaderRow);
                    DataTable tbl = new System.Data.DataTable();
                    // Employee master query with six fields: codes, name, branch and the join and
                    // leave dates. It reuses the caller's Filters with BasedOnMasterActual set to
                    // false.
                    FilterAndFields objFilter = new FilterAndFields();
                    objFilter.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
                    objFilter.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
                    objFilter.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
                    objFilter.PageFieldList.Add(new PageField { FieldName = "branch", TabName = "empbranch" });
                    objFilter.PageFieldList.Add(new PageField { FieldName = "do_join", TabName = "empinfo" });
                    objFilter.PageFieldList.Add(new PageField { FieldName = "do_left", TabName = "empinfo" });
                    objFilter.Filters = objFilterAndFields.Filters;
                    objFilter.Filters.BasedOnMasterActual = false;
                    EmployeeReportWriterDB Emp = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
                    tbl = Emp.GetDataForReport(objFilter, 0);
                    // The count field is replaced with a plain emp_code field, so the field list
                    // passed to the three employee queries below carries emp_code instead of the
                    // count field.
                    if (objFilterAndFields.PageFieldList.Where(x => x.TabName.ToLower() == "dayssal" && x.ColType.ToLower() == "count" && x.FieldName.ToLower() == "emp_code").ToList().Count > 0)
                    {
                        objFilterAndFields.PageFieldList.RemoveAt(objFilterAndFields.PageFieldList.FindIndex(x => x.TabName.ToLower() == "dayssal" && x.ColType.ToLower() == "count" && x.FieldName.ToLower() == "emp_code"));
                    }
                    objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "DaysSal", FieldCaption = "emp_code" });
                    // Current employees together with their per-field changes, built from the
                    // master table and the reworked field list.
                    var empDetails = objReconciliationDB.GetCurrentEmployee(tbl, objFilterAndFields, objSpineUserIdentity);
                    DataTable empsalLess = new System.Data.DataTable();
                    var empsalAdd = new System.Data.DataTable();
                    var dtSell = new System.Data.DataTable();

                    // After this removal every later index, including those on prevMonthRow and
                    // currMonthRow, refers to the narrowed schema. The Less, Add, working and
                    // closing tables below are copied from this schema, so rows can move between
                    // them by ItemArray.
                    fulldt.Columns.RemoveAt(dtArr);
                    empsalLess = fulldt.Copy();
                    empsalLess.Rows.Clear();
                    empsalAdd = fulldt.Copy();
                    empsalAdd.Rows.Clear();

                    dtSell = fulldt.Copy();
                    dtSell.Rows.Clear();


                    dt = new System.Data.DataTable();
                    dt = fulldt.Copy();
                    dt.Rows.Clear();
                    if (empDetails != null && empDetails.Rows.Count > 0)
                    {
                        // Values are copied by position, so column k of empDetails lands in column
                        // k of the report schema; empDetails must follow that order.
                        DataRow curEmp = fulldt.NewRow();
                        for (int rowno = 0; rowno < empDetails.Rows.Count; rowno++)
                        {
                            isDataPresent = false;
                            for (int colNo = 0; colNo < empDetails.Columns.Count; colNo++)
                            {
                                curEmp[colNo] = empDetails.Rows[rowno][colNo];
                            }
                            dtSell.Rows.Add(curEmp.ItemArray);
                        }
                    }
                    if (dtSell != null && dtSell.Rows.Count > 0)
                    {
                        DataRow tdrow = null;
                        DataRow tcrow = null;
                        int empcode = 0;
                        int branch = 1;
                        int empName = 2;
                        int doJoin = 3;
                        int doLeft = 4;
                        bool isdPresent = false;
                        bool iscPresent = false;

                        // Each employee's changes are split by sign into an Add row for increases
                        // and a Less row for decreases. E.g. +1500 in a column goes to Add as
                        // 1500, -800 goes to Less as 800, and 0 goes to neither. A row is kept
                        // only if it received at least one value.
                        for (rowIndex = 0; rowIndex < dtSell.Rows.Count; rowIndex++)
                        {
                            tdrow = fulldt.NewRow();
                            tcrow = fulldt.NewRow();
                            isDataPresent = false;
                            isdPresent = false;
                            iscPresent = false;
                            // The first five positions are copied into both rows so each split row
                            // keeps its identifying columns.
                            tdrow[empcode] = dtSell.Rows[rowIndex][empcode];
                            tdrow[branch] = dtSell.Rows[rowIndex][branch];
                            tdrow[empName] = dtSell.Rows[rowIndex][empName];
                            tdrow[doJoin] = dtSell.Rows[rowIndex][doJoin];
                            tdrow[doLeft] = dtSell.Rows[rowIndex][doLeft];

                            tcrow[empcode] = dtSell.Rows[rowIndex][empcode];
                            tcrow[branch] = dtSell.Rows[rowIndex][branch];
                            tcrow[empName] = dtSell.Rows[rowIndex][empName];
                            tcrow[doJoin] = dtSell.Rows[rowIndex][doJoin];
                            tcrow[doLeft] = dtSell.Rows[rowIndex][doLeft];
                            for (ctr = 0; ctr < dtSell.Columns.Count; ctr++)
                            {


                                // Only data columns from index 8 are split; Val turns blanks and
                                // text into 0, so such cells fall into neither row.
                                if (ctr >= tempArr && Convert.ToDouble(Val(dtSell.Rows[rowIndex][ctr])) > 0)
                                {

                                    tcrow[ctr] = dtSell.Rows[rowIndex][ctr];
                                    iscPresent = true;
                                }
                                else if (ctr >= tempArr && Convert.ToDouble(Val(dtSell.Rows[rowIndex][ctr])) != 0 && Convert.ToDouble(Val(dtSell.Rows[rowIndex][ctr])) < 0)
                                {
                                    tdrow[ctr] = Math.Abs(Convert.ToDouble(Val(dtSell.Rows[rowIndex][ctr])));
                                    isdPresent = true;
                                }
                            }
                            if (iscPresent)
                            {
                                empsalAdd.Rows.Add(tcrow.ItemArray);

                            }
                            if (isdPresent)
                                empsalLess.Rows.Add(tdrow.ItemArray);


                        }
                        dtSell.Rows.Clear();
                    }
                    // Employees who left: each row is copied by position and kept in Less only if
                    // some data column is non-zero.
                    var lstLeftEmployeePG = objReconciliationDB.GetLeftEmployee(tbl, objFilterAndFields, objSpineUserIdentity);
                    if (lstLeftEmployeePG != null && lstLeftEmployeePG.Rows.Count > 0)
                    {
                        DataRow dr;

                        int pmnth_year;
                        dr = fulldt.NewRow();
                        for (int rowNo = 0; rowNo < lstLeftEmployeePG.Rows.Count; rowNo++)
                        {
                            isDataPresent = false;
                            for (int colNo = 0; colNo < lstLeftEmployeePG.Columns.Count; colNo++)
                            {
                                dr[colNo] = lstLeftEmployeePG.Rows[rowNo][colNo];
                                // The value at index 5 is read as a date; when its month-year
                                // equals the previous month, the row is tagged LeftEmp.
                                if (colNo == totalrow)
                                {
                                   
                                    pmnth_year = SylaTec.CommonFunctions.MonthYear(Convert.ToDateTime(lstLeftEmployeePG.Rows[rowNo][colNo]));
                                    if (pmnth_year == frmMnth_year)
                                    {
                                        dr["ColHead"] = "LeftEmp";
                                    }
                                }
                                if (colNo >= tempArr)
                                    if (Convert.ToDouble(Val(dr[colNo])) != 0)
                                        isDataPresent = true;
                            }

                            if (isDataPresent)
                            {
                                empsalLess.Rows.Add(dr.ItemArray);
                            }
                        }
                    }

                    // With no primary key on fulldt, Merge appends the Less rows after the Less
                    // heading.
                    if (empsalLess != null && empsalLess.Rows.Count > 0)
                    {
                        fulldt.Merge(empsalLess);
                    }
                    // Column totals of the Less section, one per data column, summed over non-null
                    // cells.
                    DataRow diffOfPrvMnth = dt.NewRow();
                    for (ctr = 0; ctr < empsalLess.Columns.Count; ctr++)
                    {
                        if (ctr >= tempArr)
                        {
                            val = Convert.ToDouble(Val(empsalLess.Compute("Sum([" + empsalLess.Columns[ctr].ColumnName + "])",
                            "[" + empsalLess.Columns[ctr].ColumnName + "] IS NOT Null").ToString()));
                            diffOfPrvMnth[ctr] = Convert.ToString(val);
                        }
                    }
                    // diffSal is pointed at diffOfPrvMnth, so this loop overwrites the Less totals
                    // in place. Afterwards both hold previous month minus Less, e.g. 50000 - 3000
                    // = 47000, and that value is used again in the closing check below.
                    DataRow diffSal = empsalLess.NewRow();
                    for (ctr = 0; ctr < empsalLess.Columns.Count; ctr++)
                    {
                        diffSal = diffOfPrvMnth;
                        if (ctr >= tempArr)
                        {
                            val = Convert.ToDouble(Val(prevMonthRow[ctr])) - Convert.ToDouble(Val(diffOfPrvMnth[ctr]));
                            diffSal[ctr] = Convert.ToString(val);
                        }
                    }
                    fulldt.Rows.Add(fulldt.NewRow());
                    // This row is labelled DoNotPrint; it carries the intermediate
                    // previous-minus-Less figure.
                    diffSal["ColHead"] = "DiffOfPrevSal&LessSal";
                    diffSal["ColDefination"] = "DoNotPrint";
                    fulldt.Rows.Add(diffSal.ItemArray);
                    // Less is cleared only after its rows have been merged into fulldt and
                    // totalled.
                    empsalLess.Rows.Clear();
                    // The master table is cleared right after this call because no later query
                    // uses it.
                    var lstNewJoinEmployeePG = objReconciliationDB.GetNewJoinEmployee(tbl, objFilterAndFields, objSpineUserIdentity);
                    tbl.Clear();
                    if (lstNewJoinEmployeePG != null && lstNewJoinEmployeePG.Rows.Count > 0)
                    {
                        DataRow dr;
                        int pmnth_year;
                        dr = lstNewJoinEmployeePG.NewRow();
                        for (int rowNo = 0; rowNo < lstNewJoinEmployeePG.Rows.Count; rowNo++)
                        {
                            isDataPresent = false;
                            for (int colNo = 0; colNo < lstNewJoinEmployeePG.Columns.Count; colNo++)
                            {
                                dr[colNo] = lstNewJoinEmployeePG.Rows[rowNo][colNo];

                                // The value at index 6 is read as a date; when its month-year
                                // equals the current month, the row is tagged NewJoinEmp. As with
                                // leavers, only rows with a non-zero data column go into Add.
                                if (colNo == introw)
                                {

                                    pmnth_year = SylaTec.CommonFunctions.MonthYear(Convert.ToDateTime(lstNewJoinEmployeePG.Rows[rowNo][colNo]));
                                    if (pmnth_year == toMnth_year)
                                    {
                                        dr["ColHead"] = "NewJoinEmp";
                                    }
                                }
                                if (colNo >= tempArr)
                                    if (Convert.ToDouble(Val(dr[colNo])) != 0)
                                        isDataPresent = true;
                            }
                            if (isDataPresent)
                            {
                                empsalAdd.Rows.Add(dr.ItemArray);
                            }
                        }
                    }
                    DataRow firstRow = empsalAdd.NewRow();

                    firstRow["ColHead"] = "Head";
                    firstRow["ColDefination"] = "Add";
                    // The Add heading is inserted at the top of empsalAdd so the merge places it
                    // directly above the increase and new-joiner rows.
                    empsalAdd.Rows.InsertAt(firstRow, 0);

                    fulldt.Merge(empsalAdd);
                    // CurrentMonth repeats the current month's totals as the closing figure of
                    // Part II.
                    DataRow crntRow = fulldt.NewRow();
                    fulldt.Rows.Add();
                    if (currMonthRow != null)
                    {
                        for (int colIndex = tempArr; colIndex < fulldt.Columns.Count; colIndex++)
                            crntRow[colIndex] = currMonthRow[colIndex];
                    }
                    crntRow["ColHead"] = "Head";
                    crntRow["ColDefination"] = "CurrentMonth";
                    fulldt.Rows.Add(crntRow);
                    // This block checks that previous minus Less plus Add equals the current
                    // month.
                    if (empsalAdd != null && empsalAdd.Rows.Count > 0)
                    {
                        if (currMonthRow != null)
                        {
                            DataRow total = empsalAdd.NewRow();

                            for (int i = 0; i < empsalAdd.Columns.Count; i++)
                            {
                                if (i >= tempArr)
                                {

                                    val = Val(empsalAdd.Compute("Sum([" + empsalAdd.Columns[i].ColumnName + "])",
                                        "[" + empsalAdd.Columns[i].ColumnName + "] IS NOT Null").ToString());
                                    // The total is the Add sum plus previous-minus-Less, e.g. 5000
                                    // + 47000 = 52000.
                                    val = Convert.ToDouble(Val(val)) + Convert.ToDouble(Val(diffOfPrvMnth[i]));
                                    total[i] = val.ToString();
                                }

                            }
                            isDataPresent = false;
                            DataRow diffRow = empsalAdd.NewRow();
                            if (total != null)
                            {
                                for (int i = 0; i < empsalAdd.Columns.Count; i++)
                                {
                                    if (i >= tempArr)
                                    {

                                        // EmpCount and zero totals are skipped; for the other
                                        // columns the gap is the total minus the current month.
                                        // E.g. 52000 - 52000 gives 0, so no Difference row is
                                        // written.
                                        if (Convert.ToDouble(Val(total[i])) != 0 && empsalAdd.Columns[i].ColumnName != "EmpCount")
                                        {
                                            diffRow[i] = Convert.ToDouble(Val(total[i])) - Convert.ToDouble(Val(currMonthRow[i]));
                                            if (Convert.ToDouble(Val(diffRow[i])) != 0)
                                            {
                                                isDataPresent = true;
                                            }
                                        }
                                    }
                                }
                            }
                            // A closing Difference row, with a blank row before it, is only added
                            // when some column fails to reconcile; otherwise dt stays empty and
                            // the merge adds nothing.
                            if (isDataPresent)
                            {
                                diffRow["ColHead"] = "Head";
                                diffRow["ColDefination"] = "Difference";
                                dt.Rows.Add(dt.NewRow());
                                dt.Rows.Add(diffRow.ItemArray);
                            }

                            fulldt.Merge(dt);
                        }
                    }
                    // The join and leave date columns are dropped once they have been used to tag
                    // leavers and joiners.
                    fulldt.Columns.Remove("do_join");
                    fulldt.Columns.Remove("do_left");
                }
                else
                {
                    // With no fetched rows, the same labelled layout is returned empty, with only
                    // the Less and Add heading rows zero-filled in the data columns.
                    DataRow tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "Part I - Comparision";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColDefination"] = "PrvM";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColDefination"] = "CurrM";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "Difference";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "PartII - Reconciliation";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColDefination"] = "PrevMonth";
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "Less";
                    for (ctr = tempArr; ctr < fulldt.Columns.Count; ctr++)
                        tr[ctr] = 0;
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "Add";
                    for (ctr = tempArr; ctr < fulldt.Columns.Count; ctr++)
                        tr[ctr] = 0;
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();
                    fulldt.Rows.Add(tr);
                    tr = fulldt.NewRow();

                    tr["ColHead"] = "Head";
                    tr["ColDefination"] = "CurrentMonth";
                    fulldt.Rows.Add(tr);

                }

                // Both paths return the same layout of label columns followed by data columns.
                return fulldt;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a null return; the message text is not
                // copied into ErrorMsg.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch reconciliation data", ex, MethodBase, ExceptionHandler.ExceptionType.ERROR);
                return null;
            }
        }

        /// <summary>
        /// Checks that both month-year filters are valid integers and returns false on the first
        /// failure, leaving the reason in ErrorMsg.
        /// </summary>
        private bool ValidateData(FilterAndFields obj)
        {
            try
            {
                bool r = true;
                // The validator writes its own message into ErrorMsg; the to-month is only checked
                // when the from-month passes.
                if (!SylaTec.Validate.InputInteger(obj.ReportFilters.fromMnth_year, ref ErrorMsg, true, false, 0, 0))
                {
                    r = false;
                    // A 0 value replaces the validator's message with a blank-value message; other
                    // failures keep the validator's text.
                    ErrorMsg = obj.ReportFilters.fromMnth_year == 0 ? "Year can not blank" : ErrorMsg;
                }
                else if (!SylaTec.Validate.InputInteger(obj.ReportFilters.toMnth_year, ref ErrorMsg, true, false, 0, 0))
                {
                    r = false;
                    ErrorMsg = obj.ReportFilters.toMnth_year == 0 ? "Year can not blank" : ErrorMsg;
                }
                return r;
            }
            catch (Exception ex)
            {
                // A thrown exception is logged and reported as a validation failure with a fixed
                // message.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Reconciliation master.", ex, MethodBase, ExceptionHandler.ExceptionType.ERROR);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }
    }
}
