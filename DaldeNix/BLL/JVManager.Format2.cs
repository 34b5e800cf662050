/*
 * Builds journal-voucher (JV) line tables from one month's salary report data, and saves a grade's
 * posting settings. GetJVData_Format2 takes the grade's salary columns and turns them into report
 * fields. It then reads employee rows through GetData or ReportWriterDB and adds lines through
 * BindJVTable in one of three layouts chosen by jvFormat. SaveJVSql passes a finished table to the
 * salary-structure data layer. SaveTallyTransData saves the grade, then its salary columns, then
 * its loan masters, and calls AddLog only when every step returns an empty message.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        public static string MODULENAME = "JV Entry";
        /// <summary>
        /// User identity passed to each manager and data object created in these methods; AddLog
        /// also reads its UserId for the log entry.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;

        /// <summary>
        /// Hands the JV table and connection string to SalaryStructureDB, built with the Arrear pay
        /// type, and passes errMsg by ref so the data layer's message reaches the caller. Any
        /// exception is logged and turned into false, so callers judge failure by the return value
        /// and errMsg.
        /// </summary>
        public bool SaveJVSql(DataTable objJvData, string con, ref string errMsg)
        {
            try
            {
                DaldeNix.DAL.SalaryStructureDB objSalaryStructureDb = new DaldeNix.DAL.SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Arrear, objSpineUserIdentity);
                return objSalaryStructureDb.SaveJVSql(objJvData, con,ref errMsg);
            }
            catch (Exception ex)
            {
                Type currentType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save JV Sql Data.", ex, currentType, ExceptionHandler.ExceptionType.User);
                return false;
            }
        }
        /// <summary>
        /// Returns JV lines for the month in objReportFilters.fromMnth_year, or null when any step
        /// throws. If the column query yields null, the result is a table with no columns. If
        /// jvFormat is not "1", "2" or "3", the result has the eleven JV columns but no rows.
        /// </summary>
        public DataTable GetJVData_Format2(StandardFilters objStandardFilters, SpinePayCommon.BO.ReportFilters objReportFilters, string jvWith, DateTime selectedDate, string jvFormat = "1", string[] deductionColumns = null)
        {

            try
            {
                string errMsg = string.Empty;
                SalaryColumnDB objSalaryColumnDb = null;
                DaldeNix.DAL.SalarySlipDB objSalarySlipDb = null;
                ReportWriterDB objReportWriterDB = null;
                GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                // Only the first grade from the filter's GradeID list is used. Its TlyBasicName,
                // JVOppAccCode and TlyNetSalName supply the basic caption and the net-salary
                // lines.
                Grade objGrade = objGradeManager.GetList(objStandardFilters.GradeID.ConvertToListInt()).FirstOrDefault();
                DataTable dtJVEntry = null;
                DataTable dtArrears = null;
                DataTable dtDeds = null;
                DataRow Row_JVEntry = null;

                List<SalaryColumn> lstDCols = new List<SalaryColumn>();
                List<PageField> lstDColsNew = new List<PageField>();
                // Used as the net field's FieldName for payslip type 1 and as its FieldCaption for
                // every type; the net-line sums read the data column by this name.
                string C_TOTAL_SAL = "net_sal";

                dtJVEntry = new DataTable();

                List<SalaryColumn.PrintInPayslip> pfilter = null;

                pfilter = new List<SalaryColumn.PrintInPayslip>();

                // Payslip type 2 limits the column query to columns marked Pending; for other
                // types the filter list stays empty.
                if (objReportFilters.PayslipType == 2)
                {
                    pfilter.Add(SalaryColumn.PrintInPayslip.Pending);
                }

                objSalaryColumnDb = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                // Drops every column whose code holds a v in either case. The ?. leaves lstcols
                // null when GetList returns null, and then everything below is skipped.
                var lstcols = objSalaryColumnDb.GetList<SalaryColumn.PrintInPayslip>(objStandardFilters.GradeID.ConvertToListInt(), pfilter)?.Where(x => !x.col_code.ToLower().Contains("v")).ToList();

                if (lstcols != null)
                {
                    var new_basicname = (!String.IsNullOrEmpty(objGrade?.TlyBasicName)) ? objGrade?.TlyBasicName : "New Basic";
                    // The basic-pay head is not a stored salary column, so it is put first by
                    // hand. The TlyBasicName of the filter's first grade (of all grades when the
                    // filter names none) is its caption when set; otherwise "New Basic" is used.
                    // objGrade may be null here, which the ?. allows.
                    lstcols.Insert(0, new SalaryColumn() { col_code = "new_basic", col_name = new_basicname, PrintOrder = 0, slip = SalaryColumn.PrintInPayslip.Print });


                    var lstFieldsAll = new List<PageField>();
                    // Deduction columns named by the caller are moved out of lstcols into
                    // lstDCols, which only format 3 uses. For payslip type 2 the names are first
                    // narrowed to codes present in lstcols. Example: lstcols d1, d2, a1 with
                    // deductionColumns d2, d9 gives lstDCols d2 and leaves lstcols d1, a1. The
                    // narrowed array is what GetData receives later.
                    if ((deductionColumns != null) && (deductionColumns.Count() > 0))
                    {

                        if(objReportFilters.PayslipType == 2)
                        {
                          deductionColumns = deductionColumns.ToList().Intersect(lstcols.Select(x => x.col_code).ToList()).ToArray();
                        }
                        if ((deductionColumns != null) && (deductionColumns.Count() > 0))
                        {
                            lstDCols = lstcols.Where(x => deductionColumns.ToList().Any(y => y == x.col_code)).ToList();
                            lstcols.RemoveAll(x => deductionColumns.Contains(x.col_code));
                        }
                    }
                    objSalarySlipDb = new SalarySlipDB(mCompanyCode);
                    // Maps the remaining columns to report fields. The net, group and unit fields
                    // are appended so that each data row carries the amount, GroupName and
                    // UnitName read below.
                    lstFieldsAll = objSalarySlipDb.GetColumnMastFields2(lstcols, false, "", "");

                    // Payslip type 1 reads the net_sal field, captioned Net Salary; any other type
                    // reads netpaid, captioned Net Paid.
                    if (objReportFilters.PayslipType == 1)
                    {
                        lstFieldsAll.Add(new PageField() { FieldName = C_TOTAL_SAL, FieldCaption = C_TOTAL_SAL, TabName = PageField.ColumnGroupName.ALLOWSAL, DefaultCaption = "Net Salary", ColType = PageField.ColumnType.SALARY });
                    }
                    else
                    {
                        lstFieldsAll.Add(new PageField() { FieldName = "netpaid", FieldCaption = C_TOTAL_SAL, TabName = PageField.ColumnGroupName.ALLOWSAL, DefaultCaption = "Net Paid", ColType = PageField.ColumnType.SALARY });
                    }

                    lstFieldsAll.Add(new PageField() { TabName = "EmpGroup", FieldName = "GroupName", FieldCaption = "GroupName" });
                    lstFieldsAll.Add(new PageField() { TabName = "EmpUnit", FieldName = "UnitName", FieldCaption = "UnitName" });

                    SpinePayCommon.BO.FilterAndFields objFilterAndFields = null;
                    objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
                    objFilterAndFields.PageFieldList = lstFieldsAll;
                    objFilterAndFields.Filters = objStandardFilters;

                    // The query covers one month, since toMnth_year is also taken from
                    // fromMnth_year. BaseOnMasterLatest is set and BaseOnMasterActual is cleared.
                    // The caller's supplementary, batch and yearly settings pass through
                    // unchanged.
                    objFilterAndFields.ReportFilters = new SpinePayCommon.BO.ReportFilters
                    {
                        fromMnth_year = objReportFilters.fromMnth_year,
                        toMnth_year = objReportFilters.fromMnth_year,
                        BaseOnMasterActual = false,
                        BaseOnMasterLatest = true,
                        GetSupplementaryPayslipData = objReportFilters.GetSupplementaryPayslipData,
                        PayslipType = objReportFilters.PayslipType,
                        BatchId = objReportFilters.BatchId,
                        GetYearlyPayslip=objReportFilters.GetYearlyPayslip
                    };
                    // Sets the employee date window to the first and last day of that month. This
                    // changes the caller's objStandardFilters object, which GetData receives
                    // afterwards.
                    objStandardFilters.EmpFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year);
                    objStandardFilters.EmpToDate = SylaTec.CommonFunctions.GetLastDateOfMonth(objReportFilters.fromMnth_year);
                    // The table is recreated so the columns below start fresh. BindJVTable fills
                    // cells by position, so these eleven Add calls must stay in the order its
                    // indexes 0 to 10 expect.
                    objReportWriterDB = new ReportWriterDB(mCompanyCode); dtJVEntry = new DataTable();

                    dtJVEntry.Columns.Add(new DataColumn("Tran_Date", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("Company", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("BusArea", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("GlCd", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("PostKey", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("SalHead", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("RefDoc", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("Amount", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("CostCenter", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("EmpCd", typeof(string)));
                    dtJVEntry.Columns.Add(new DataColumn("EmpName", typeof(string)));

                    // A field is an allowance when its name is one a or A followed only by digits,
                    // and a deduction when it is one d or D followed only by digits. Example: a12
                    // and D3 match, but new_basic, net_sal, GroupName and a1x match neither.
                    // Distinct keeps one entry per name.
                    var allowances = lstFieldsAll.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$")).Select(x => x.FieldName).Distinct().ToList<string>();
                    var deductions = lstFieldsAll.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$")).Select(x => x.FieldName).Distinct().ToList<string>();

                    // Distinct unit and group names across the returned rows drive the bucket
                    // loops of formats 1 and 3. Convert.ToString turns null and DBNull cells into
                    // an empty string, so rows without a unit or group share one bucket.
                    var units = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns).AsEnumerable().Select(x => Convert.ToString(x["UnitName"])).Distinct()?.ToList();
                    var deptGroups = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns).AsEnumerable().Select(x => Convert.ToString(x["GroupName"])).Distinct()?.ToList();

                    // Per-employee layout. Each employee gets one basic-pay line, then one line
                    // per allowance, then one line per deduction. Basic and allowance lines get
                    // post key 40 for payslip type 1 and 50 otherwise, and deduction lines always
                    // get 50. The row's RefDoc fills BusArea and its UnitName fills CostCenter.
                    if (jvFormat == "2")
                    {
                        var empDt = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns);

                        foreach (DataRow dtr in empDt.Rows)
                        {
                            // Caption and account code come from the new_basic entry inserted at
                            // index 0 of lstcols.
                            var salaryheadName = lstcols.FirstOrDefault(x => x.col_code == "new_basic").col_name;
                            var accCode = lstcols.FirstOrDefault(x => x.col_code == "new_basic").AccountCode;
                            // Conversion.Val reads the leading number of the text and gives 0 when
                            // there is none, so an empty or DBNull cell posts 0 instead of
                            // throwing. Example: "1250.50" gives 1250.5, and "" gives 0.
                            Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, dtr["RefDoc"].ToString(), accCode, (objReportFilters.PayslipType == 1) ? "40" : "50", salaryheadName, Conversion.Val(dtr["new_basic"].ToString()), dtr["UnitName"].ToString());
                            dtJVEntry.Rows.Add(Row_JVEntry);
                        }

                        if (allowances != null)
                        {
                            foreach (var allowance in allowances)
                            {
                                // The head's caption and account code are found by matching
                                // col_code to the field name without regard to case.
                                var salaryheadName = lstcols.Where(x => x.col_code.ToLower() == allowance.ToLower()).FirstOrDefault().col_name;
                                var accCode = lstcols.Where(x => x.col_code.ToLower() == allowance.ToLower()).FirstOrDefault().AccountCode;
                                foreach (DataRow dtr in GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns).AsEnumerable())
                                {
                                    Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, dtr["RefDoc"].ToString(), accCode, (objReportFilters.PayslipType == 1) ? "40" : "50", salaryheadName, Conversion.Val(dtr[allowance].ToString()), dtr["UnitName"].ToString());
                                    dtJVEntry.Rows.Add(Row_JVEntry);
                                }
                            }
                        }

                        if (deductions != null)
                        {
                            foreach (var deduction in deductions)
                            {
                                var salaryheadName = lstcols.Where(x => x.col_code.ToLower() == deduction.ToLower()).FirstOrDefault().col_name;
                                var accCode = lstcols.Where(x => x.col_code.ToLower() == deduction.ToLower()).FirstOrDefault().AccountCode;
                                foreach (DataRow dtr in GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns).AsEnumerable())
                                {
                                    Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, dtr["RefDoc"].ToString(), accCode, "50", salaryheadName, Conversion.Val(dtr[deduction].ToString()), dtr["UnitName"].ToString());
                                    dtJVEntry.Rows.Add(Row_JVEntry);
                                }
                            }
                        }
                    }
                    else if (jvFormat == "1")
                    {
                        // Grouped layout. For each allowance, and then for each deduction, one
                        // line is made per group name, holding that head's sum over the group's
                        // rows. The group name fills both BusArea and CostCenter. Lines are kept
                        // even when the sum is 0.
                        if (allowances != null)
                        {
                            foreach (var allowance in allowances)
                            {
                                var salaryheadName = lstcols.Where(x => x.col_code.ToLower() == allowance.ToLower()).FirstOrDefault().col_name;
                                var accCode = lstcols.Where(x => x.col_code.ToLower() == allowance.ToLower()).FirstOrDefault().AccountCode;

                                DataTable dtf = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns);
                                // A null or empty result adds no lines for this head.
                                if (dtf != null && dtf.Rows.Count > 0) {
                                    if (deptGroups != null)
                                    {
                                        foreach (var group in deptGroups)
                                        {
                                            var allowDt = dtf.AsEnumerable().Where(x => Convert.ToString(x["GroupName"]) == group);
                                            if (allowDt != null)
                                            {
                                                // Example: rows in group G1 with a1 values "1000"
                                                // and "" sum to 1000, which is posted under a1's
                                                // caption and account code.
                                                var unitAllowanceTotal = allowDt.Select(x => Microsoft.VisualBasic.Conversion.Val(x[allowance].ToString())).Sum();
                                                Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, group, accCode, (objReportFilters.PayslipType == 1) ? "40" : "50", salaryheadName, Convert.ToDouble(unitAllowanceTotal), group);
                                                dtJVEntry.Rows.Add(Row_JVEntry);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (deductions != null)
                        {
                            foreach (var deduction in deductions)
                            {
                                var salaryheadName = lstcols.Where(x => x.col_code.ToLower() == deduction.ToLower()).FirstOrDefault().col_name;
                                var accCode = lstcols.Where(x => x.col_code.ToLower() == deduction.ToLower()).FirstOrDefault().AccountCode;

                                DataTable dtf = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns);
                                if (dtf != null && dtf.Rows.Count > 0)
                                {
                                    
                                    if (deptGroups != null)
                                    {
                                        
                                        foreach (var group in deptGroups)
                                        {
                                            var decDt = dtf.AsEnumerable().Where(x => Convert.ToString(x["GroupName"]) == group);
                                            if (decDt != null)
                                            {
                                                var unitDeductionTotal = decDt.Select(x => Microsoft.VisualBasic.Conversion.Val(x[deduction].ToString())).Sum();
                                                // Deduction totals always use post key 50, whatever
                                                // the payslip type.
                                                Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, group, accCode, "50", salaryheadName, Convert.ToDouble(unitDeductionTotal), group);
                                                dtJVEntry.Rows.Add(Row_JVEntry);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Net-salary lines are made for each unit and group pair. Each one sums
                        // the net field over rows in that unit and group and uses the grade's
                        // JVOppAccCode and TlyNetSalName, with post key 50. The unit fills BusArea
                        // and the group fills CostCenter. Pairs with no rows still give a 0 line,
                        // so 2 units and 3 groups give 6 lines.
                        if (units != null)
                        {
                            foreach (var unit in units)
                            {
                                foreach (var group in deptGroups)
                                {
                                    var netSalaryDt = GetData(objStandardFilters, objFilterAndFields, C_TOTAL_SAL, false, deductionColumns).AsEnumerable().Where(x => Convert.ToString(x["UnitName"]) == unit && Convert.ToString(x["GroupName"]) == group);
                                    if (netSalaryDt != null)
                                    {
                                        var netSalary = netSalaryDt.Select(x => Microsoft.VisualBasic.Conversion.Val(x[C_TOTAL_SAL].ToString())).Sum();
                                        Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, unit, objGrade.JVOppAccCode, "50", objGrade.TlyNetSalName, Convert.ToDouble(netSalary), group);
                                        dtJVEntry.Rows.Add(Row_JVEntry);
                                    }
                                }
                            }
                        }
                    }
                    else if (jvFormat == "3")
                    {


                        // Arrear rows are fetched only for payslip type 1, by setting PayslipType
                        // to 3 on the shared objFilterAndFields. The deduction query below reuses
                        // that object, so it also runs with type 3 in this case. Any message lands
                        // in the local errMsg.
                        if (objReportFilters.PayslipType == 1)
                        {
                            objFilterAndFields.ReportFilters.PayslipType = 3;
                            dtArrears = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
                        }

                        // Deductions need their own query. The split-off columns become fields,
                        // plus employee code, name, group and unit, and this list replaces
                        // PageFieldList, so dtDeds holds only these. The captions Code and Name
                        // are the column names read back below.
                        if ((deductionColumns != null) && (deductionColumns.Count() > 0) && (lstDCols != null))
                        {
                            lstDColsNew = objSalarySlipDb.GetColumnMastFields2(lstDCols, false, "", "");
                            lstDColsNew.Add(new PageField() { TabName = PageField.ColumnGroupName.EmpInfo, FieldName = "emp_t_code", FieldCaption = "Code" });
                            lstDColsNew.Add(new PageField() { TabName = PageField.ColumnGroupName.EmpInfo, FieldName = "emp_name", FieldCaption = "Name" });
                            lstDColsNew.Add(new PageField() { TabName = "EmpGroup", FieldName = "GroupName", FieldCaption = "GroupName" });
                            lstDColsNew.Add(new PageField() { TabName = "EmpUnit", FieldName = "UnitName", FieldCaption = "UnitName" });
                            objFilterAndFields.PageFieldList = lstDColsNew;

                            dtDeds = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
                        }



                        // For payslip types other than 1, dtArrears stays null and no arrear lines
                        // are made.
                        if (dtArrears != null)
                        {
                            if (dtArrears.Rows.Count > 0)
                            {
                                // One net arrear line is added for each unit and group pair,
                                // summed over all arrear rows in that bucket.
                                foreach (var unit in units)
                                {
                                    foreach (var group in deptGroups)
                                    {
                                        var allowDt = dtArrears.AsEnumerable().Where(x => Convert.ToString(x["UnitName"]) == unit && Convert.ToString(x["GroupName"]) == group);
                                        if (allowDt != null)
                                        {
                                            // Example: unit U1 and group G1 with arrear net values
                                            // 500 and 250 give one line of 750 against
                                            // JVOppAccCode under TlyNetSalName.
                                            var unitAllowanceTotal = allowDt.Select(x => Microsoft.VisualBasic.Conversion.Val(x[C_TOTAL_SAL].ToString())).Sum();
                                            Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, unit, objGrade.JVOppAccCode, "50", objGrade.TlyNetSalName, Convert.ToDouble(unitAllowanceTotal), group);
                                            dtJVEntry.Rows.Add(Row_JVEntry);
                                        }
                                    }

                                }
                            }
                        }
                        if (dtDeds != null)
                        {
                            if (dtDeds.Rows.Count > 0)
                            {
                                // One line is made per deduction column per employee row, with
                                // post key 50, the unit as BusArea and the group as CostCenter.
                                // These are the only lines here that fill EmpCd and EmpName. The
                                // head comes from lstDCols by exact col_code match.
                                foreach (var deduction in deductionColumns)
                                {
                                    var salarycol = lstDCols.FirstOrDefault(x => x.col_code == deduction);
                                    foreach (DataRow dtr in dtDeds.Rows)
                                    {

                                        Row_JVEntry = BindJVTable(dtJVEntry, selectedDate, dtr["UnitName"].ToString(), salarycol.AccountCode, (objReportFilters.PayslipType == 1) ? "50" : "50", salarycol.col_name, Conversion.Val(dtr[salarycol.col_code].ToString()), dtr["GroupName"].ToString(), dtr["Code"].ToString(), dtr["Name"].ToString());
                                        dtJVEntry.Rows.Add(Row_JVEntry);

                                    }
                                }
                            }
                        }

                        // Drops lines whose Amount text parses to 0. CopyToDataTable throws
                        // InvalidOperationException when no rows remain, and the catch below turns
                        // that into a null result.
                        dtJVEntry = dtJVEntry.AsEnumerable().Where(x => Convert.ToDouble(x["Amount"].ToString()) != 0).CopyToDataTable();
                    }
                }
                return dtJVEntry;
            }
            catch (Exception ex)
            {
                Type currentType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while genrating JV data.", ex, currentType, ExceptionHandler.ExceptionType.User);
                return null;
            }
        }

        /// <summary>
        /// Formats a date as year, two-digit month and two-digit day, padding values below 10 with
        /// a leading zero. Example: month 3 and day 5 append 0305 after the year. The year itself
        /// is not padded.
        /// </summary>
        private string GetDateString(DateTime date)
        {
            string sReturn = "";
            sReturn = sReturn + date.Year.ToString();
            if (date.Month > 9)
            {
                sReturn = sReturn + date.Month.ToString();
            }
            else
            {
                sReturn = sReturn + "0" + date.Month.ToString();
            }
            if (date.Day > 9)
            {
                sReturn = sReturn + date.Day.ToString();
            }
            else
            {
                sReturn = sReturn + "0" + date.Day.ToString();
            }
            return sReturn;
        }

        /// <summary>
        /// Saves the grade, its salary columns, then its loan masters, each only when the step
        /// before returned an empty message; a null list skips its step. It returns the empty
        /// string on success, the first non-empty message on failure, or null when an exception is
        /// caught. AddLog's result does not change the return value.
        /// </summary>
        public string SaveTallyTransData(Grade objGrade, List<SalaryColumn> lstSalaryColumn, List<DraroTro.BO.Loan.LoanMaster> lstLoanMaster)
        {
            try
            {
                GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                string message = string.Empty;

                // The ?? "" keeps Trim from running on null. This trims the caller's Grade object
                // in place before it is saved.
                objGrade.TlyBasicName = Convert.ToString(objGrade.TlyBasicName ?? "").Trim();
                objGrade.TlyNetSalName = Convert.ToString(objGrade.TlyNetSalName ?? "").Trim();

                message = objGradeManager.SaveGradeJVTallyTrans(objGrade);
                if (message == string.Empty && lstSalaryColumn != null)
                {
                    SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                    message = objSalaryColumnManager.Save(lstSalaryColumn, objGrade.GradeId);
                }

                if(message == string.Empty && lstLoanMaster !=null)
                {
                    DraroTro.BLL.Loan.LoanMasterManager objLoanMasterManager = new DraroTro.BLL.Loan.LoanMasterManager(objSpineUserIdentity);
                    message = objLoanMasterManager.Save(lstLoanMaster, objGrade.GradeId);
                }

                if (message == string.Empty)
                {
                    AddLog(objGrade);
                }
               
                return message;
            }
            catch (Exception ex)
            {
                Type currentType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save tally transfer settings.", ex, currentType, ExceptionHandler.ExceptionType.User);
                return null;
            }
        }
        /// <summary>
        /// Writes a Save log entry for module Tally Transfer Setting, with the current local time
        /// and the grade's grade text in the remarks. It returns true only when UserLogManager.Save
        /// returns an empty message. It catches no exceptions, so any failure reaches
        /// SaveTallyTransData's catch.
        /// </summary>
        private bool AddLog(Grade objGrade)
        {
            SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = "Tally Transfer Setting";
            objUserLog.ActionId = (byte)SpinePayCommon.BO.UserLog.ActionType.Save;
            objUserLog.Remarks = objUserLog.ModuleId + "  has been saved for " + objGrade.grade;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Builds a row for dtJVEntry by position without adding it. Company and RefDoc are left
        /// empty, unit fills BusArea, colCode fills GlCd and department fills CostCenter. The
        /// employee code and name default to empty. Amount is stored in a string column, which the
        /// format 3 filter parses back to a number. On any exception it returns null.
        /// </summary>
        private DataRow BindJVTable(DataTable dtJVEntry, DateTime selectedDate, string unit, string colCode, string postKey, string salaryHead, double amount, string department, string emp_code = "", string emp_name = "")
        {
            try
            {
                DataRow Row_JVEntry = null;
                Row_JVEntry = dtJVEntry.NewRow();
                // In a custom date format the slashes become the current culture's date separator.
                Row_JVEntry[0] = selectedDate.ToString("MM/dd/yyyy");
                Row_JVEntry[1] = "";
                Row_JVEntry[2] = unit;
                Row_JVEntry[3] = colCode;
                Row_JVEntry[4] = postKey;
                Row_JVEntry[5] = salaryHead;
                Row_JVEntry[6] = "";
                Row_JVEntry[7] = amount;
                Row_JVEntry[8] = department;
                Row_JVEntry[9] = emp_code;
                Row_JVEntry[10] = emp_name;
                return Row_JVEntry;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
