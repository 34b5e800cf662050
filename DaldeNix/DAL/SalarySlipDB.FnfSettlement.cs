/*
 * Assembles payslip macro values, keyed by employee and month, for settlement and payslip
 * printing. It first reads application setup flags and the PaySlip macro master. It then tops up
 * the caller's requested macro list with the macros whose columns later computations read, and
 * sorts the matching master entries into column-backed, computed and balance-backed groups. Next
 * it loads the salary columns for each grade found in the requested months. For each grade and
 * month it queries salary rows through the report writer, along with leave balance, encashment and
 * salary structure data. Each row becomes one list of macro name and value pairs, with earning,
 * deduction, variable, loan, reimbursement and article tables built by helper methods, and any
 * exception is logged and reported through errMsg.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using Microsoft.VisualBasic;
using System.Data;
using System.Data.SqlClient;
using SylaTec;
using System.Text.RegularExpressions;
using static SylaTec.CommonFunctions;
using static Microsoft.VisualBasic.Conversion;
using PelriZa;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Reim;
using DraroTro.BO.Salary;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        /// <summary>
        /// Returns a dictionary from PaySlipFilter (employee code and month) to that slip's macro
        /// values. It returns null in four cases: no macro master exists, the employee-grade-month
        /// lookup returns nothing, no grade has salary heads, or anything throws. errMsg carries
        /// the reason in the first, third and last cases, and GetSalarySlipData_ReportWriter also
        /// receives errMsg by reference on every pass. lstMacro is changed in place, so the caller
        /// sees the macros added and removed here.
        /// </summary>
        public Dictionary<PaySlipFilter, List<MacroTemplate>> GetfnfSettlementData(FilterAndFields objFilter, SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, bool UnpaidAmount, string PaymentSalaryHead, ref string TotalMnthAndDayPaid, ref string errMsg)
        {
            try
            {
                // Tab flags come in Gross and Net pairs: the Gross flag says the master defines
                // the tab, and at most one Net flag is raised later, for the first tab present in
                // the order variables, deductions, earnings. A raised Net flag is what forces both
                // earnings and deductions to be collected, so that a net figure can be shown.
                bool Is_tbMacro = false, Is_tbAll_Gross = false, Is_tbDed_Gross = false, Is_tbVar_Gross = false, Is_tbAll_Net = false, Is_tbDed_Net = false, Is_tbVar_Net = false;
                bool Is_LoanDetails = false, Is_ReimDetails = false, Is_ArticleDetails = false, Is_Ench = false;
                // Is_Gross_Released starts true, so when setup cannot be read the report data is
                // based on the actual master; the other flags stay false and RoundNetSalary stays
                // 0.
                bool Is_LastBasic = false, Is_Gross = false, Is_ServiceMonth = false, Is_Gross_Released = true, Is_Final_Released = false;
                int RoundNetSalary = 0;
                string strPaymentSalaryHead = "";
                bool showPanAdhrMasking = false;

                FilterAndFields objFilterAndFields = null;
                Dictionary<PaySlipFilter, List<MacroTemplate>> dictMacroData = null;
                var appConfigDb = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // Setup values come from the Masters and Process groups; if the list is null,
                // every setting keeps the default declared above, including an empty payment head.
                var appConfig = appConfigDb.GetList(new List<string>() { "Masters", "Process" }, false);
                if (appConfig != null)
                {
                    // ActualMaster and FinalSett are converted to a byte and then to bool, so 0
                    // means false and any other byte value means true; a value that is not a
                    // number from 0 to 255 throws and ends the call in the catch block.
                    Is_Gross_Released = Convert.ToBoolean(Convert.ToByte(SpinePayCommon.DAL.AppSetUpDB.GetSetupValue(appConfig, "ActualMaster")));
                    Is_Final_Released = Convert.ToBoolean(Convert.ToByte(SpinePayCommon.DAL.AppSetUpDB.GetSetupValue(appConfig, "FinalSett")));

                    // RoundNetSalary is converted strictly too, and is only passed on to the net
                    // and combined table builders.
                    RoundNetSalary = Convert.ToInt32(SpinePayCommon.DAL.AppSetUpDB.GetSetupValue(appConfig, "RoundNetSalary"));
                    // This fixed head is what GetUnPaidAmountData receives later; it stays empty
                    // when setup could not be read.
                    strPaymentSalaryHead = "Net Paid";
                    // Unlike the flags above, masking goes through Val, which reads a leading
                    // number and gives 0 for text it cannot parse, so an unparseable setting turns
                    // masking off instead of throwing.
                    showPanAdhrMasking = Convert.ToBoolean(Val(SpinePayCommon.DAL.AppSetUpDB.GetSetupValue(appConfig, "ShowAdharPanWithMasking")));
                }
                var macMastDb = new SpinePayCommon.DAL.MacroMasterDB(mCompanyCode);
                // Only macros registered for PaySlip are considered; if none come back, the whole
                // build is skipped and the method returns null with the administrator message.
                var allMac = macMastDb.GetMacroMaster("PaySlip");
                if (allMac != null)
                {
                    {
                        // Macro names are compared lower-cased throughout, so @@ForMonth and
                        // @@formonth count as the same. @@ForMonth and @@Grade are always
                        // requested, so their master entries, if any, are fetched whatever the
                        // template asks for.
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@ForMonth" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@grade"))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@Grade" });
                        }
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                        {
                            // Yearly payslips drop the column-backed @@ForMonth, because the row
                            // loop writes its own ranged month caption under that name; dropping
                            // it also keeps the month column out of the query.
                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                            {
                                lstMacro.Remove(lstMacro.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").FirstOrDefault());
                            }

                        }
                        // @@emp_code is always requested, so the employee code macro is available
                        // on every slip.
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@emp_code" });
                        }
                        // Short notice is computed in code from three row columns, so these macros
                        // are added to make the query return do_resignOffer, do_resign and
                        // NoticePeriod. They are added without a duplicate check, and repeats are
                        // harmless because the master filter below yields one entry per master
                        // macro.
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@short_notice"))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resignOffer" });
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resign" });
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@NoticePeriod" });
                        }
                        // Service months reads do_join and do_resign from each row, so both are
                        // requested when they are missing.
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months"))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_join"))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@do_join" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_resign"))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resign" });
                            }
                        }
                        // lstMast holds the master entries (not the caller's items) whose names
                        // match any requested macro, in master order; a name requested twice still
                        // yields one entry, and requested names with no master entry are dropped.
                        var lstMast = allMac.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                        var Select = "";
                        if (lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                        {
                            // The Select with a side effect plus ToList only serves to run the
                            // assignment, which overwrites FieldName on the shared master objects
                            // so the month macro reads PaidIn. The local string named Select
                            // remembers which column holds each row's month, for keying slips
                            // later.
                            lstMast.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x => { x.FieldName = "PaidIn"; return x; }).ToList();
                            Select = "PaidIn";

                            //below added for getting month year wise data in payslip
                            if (objFilter != null && objFilter.ReportFilters.Supplementary && (objFilter.ReportFilters.PayslipType == (byte)PayslipType.SupplementaryMonthlyPayslip || objFilter.ReportFilters.PayslipType == (byte)PayslipType.RegularSupplementaryMonthlyPayslip))
                            {
                                // Supplementary monthly payslip types switch both the macro's
                                // field and the keying column to mnth_year; other payslip types
                                // keep PaidIn.
                                lstMast.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x => { x.FieldName = "mnth_year"; return x; }).ToList();
                                Select = "mnth_year";

                            }
                        }
                        // Tab and detail flags need a master entry, so they are checked in
                        // lstMast. @@AllEarnings, leave encashment, last basic, gross and service
                        // months only need to be requested, so they are checked in lstMacro,
                        // because their values are computed below rather than read from a column.
                        Is_tbMacro = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allearnings") == true;
                        Is_tbAll_Gross = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allowtab") == true;
                        Is_tbDed_Gross = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@dedtab") == true;
                        Is_tbVar_Gross = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@vartab") == true;
                        Is_LoanDetails = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@loandetailstab") == true;
                        Is_ReimDetails = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@reimdetailstab") == true;
                        Is_ArticleDetails = lstMast.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@articledetailstab") == true;
                        Is_Ench = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@leave_ench") == true;
                        Is_LastBasic = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@last_basic") == true;
                        Is_Gross = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@gross_sal") == true;
                        Is_ServiceMonth = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months") == true;

                        // Example: a template with @@Allowtab and @@Dedtab but no @@Vartab gets
                        // only Is_tbDed_Net, so the deduction tab carries the net figure and
                        // earnings are still gathered for it.
                        if (Is_tbVar_Gross == true)
                        {
                            Is_tbVar_Net = true;
                        }
                        else if (Is_tbDed_Gross == true)
                        {
                            Is_tbDed_Net = true;
                        }
                        else if (Is_tbAll_Gross == true)
                        {
                            Is_tbAll_Net = true;
                        }
                        // Master entries are split by shape. With both tab and field set they
                        // become query columns; with neither they are computed in the row loop
                        // (@@short_notice and @@note); with no tab and a field starting with bal
                        // they are read from the leave balance table. An entry with only one of
                        // tab or field set and no bal prefix lands in none of the groups.
                        var macTempList = lstMast.Where(x => x.TabName != null && x.FieldName != null).ToList();
                        var liAccMacro = lstMast.Where(x => x.TabName == null && x.FieldName == null).ToList();
                        var loanMacro = lstMast.Where(x => x.TabName == null && x.FieldName != null && Convert.ToString(x.FieldName).ToLower().StartsWith("bal")).ToList();

                        var pageFieldList = new List<PageField>();
                        // CurrencyId from DAYSSAL is always the first requested column, because
                        // every row needs it to pick the currency passed to the table builders.
                        pageFieldList.Add(new PageField() { TabName = "DAYSSAL", FieldName = "CurrencyId", FieldCaption = "CurrencyId", DefaultCaption = "CurrencyId", ColType = "MASTER" });// set currency as default

                        foreach (var mac in macTempList)
                        {
                            // Captions are simply the field names; the report writer is only asked
                            // for the columns, and row values are read back by FieldName.
                            pageFieldList.Add(new PageField() { TabName = mac.TabName, FieldName = mac.FieldName, DefaultCaption = mac.FieldName, FieldCaption = mac.FieldName, ColType = mac.ColType });
                        }
                        if (pageFieldList == null)
                        {
                            errMsg = "No matching Macro found.";
                        }
                        else
                        {
                            // The month range spans all filters, e.g. filters for months M1 and M3
                            // give a range from M1 to M3. An empty filter list makes Min throw,
                            // which lands in the catch block.
                            var fromMnth_year = lstPaySlipFilter.Min(x => x.MnthYr);
                            var toMnth_year = lstPaySlipFilter.Max(x => x.MnthYr);
                            // Yearly mode takes the range from the first filter's FrmMnthYr and
                            // ToMnthYr instead of the per-filter months.
                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                            {
                                fromMnth_year = lstPaySlipFilter[0].FrmMnthYr;
                                toMnth_year = lstPaySlipFilter[0].ToMnthYr;
                            }
                            var empList = lstPaySlipFilter.Select(x => x.EmpCode).Distinct().ToList();

                            // empSal rows carry GradeId, emp_code and mnth_year, and they drive
                            // both the grade list and the month passes below.
                            var empSal = GetDistinctEmp_Grade_Mnth(fromMnth_year, toMnth_year, objFilter.ReportFilters, empList, objFilter.Filters, null);
                            if (empSal != null)
                            {
                                var GradeIds = empSal.Select(x => x.GradeId).Distinct().ToList();

                                var salColDb = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);

                                List<SalaryColumn.PrintInPayslip> lstPrint = new List<SalaryColumn.PrintInPayslip>();
                                // Sets which payslip print setting the salary columns must have.
                                // Regular runs ask for PrintInPayslip.Yes; final settlement asks
                                // for it only when the FinalSett setup flag is on, and otherwise
                                // passes an empty list to SalaryColumnDB.GetList.
                                if (objFilter.ReportFilters.GetFinalSettlementData)
                                {
                                    if (Is_Final_Released == true)
                                    {
                                        lstPrint.Add(SalaryColumn.PrintInPayslip.Yes);
                                    }
                                }
                                else
                                {
                                    lstPrint.Add(SalaryColumn.PrintInPayslip.Yes);
                                }
                                List<Atten1_Notes> lstAtten1_Notes = null;

                                // Attendance notes are loaded once for all employees, and only for
                                // regular monthly payslips; the @@note branch below repeats the
                                // same three-flag test, so supplementary, yearly and final
                                // settlement slips never look them up.
                                if (!objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData)
                                {
                                    DraroTro.BO.StandardFilters objStandardFilters = new DraroTro.BO.StandardFilters();
                                    objStandardFilters.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(empList);
                                    lstAtten1_Notes = GetAtten1_NotesList(objStandardFilters, objSpineUserIdentity, objFilter.ReportFilters);
                                }
                                var ColumnMast_Grade = new Dictionary<string, List<SalaryColumn>>();

                                foreach (var GradeId in GradeIds)
                                {
                                    List<SalaryColumn> lstSal = null;
                                    // Each grade's salary columns are fetched separately; a grade
                                    // that returns null is left out of ColumnMast_Grade, so its
                                    // employees produce no slips.
                                    lstSal = salColDb.GetList<SalaryColumn.PrintInPayslip>(Convert.ToInt32(GradeId), lstPrint);
                                    if (lstSal != null)
                                    {
                                        // Keys are the grade ids as strings, and they are unique
                                        // because GradeIds is distinct.
                                        ColumnMast_Grade.Add(Convert.ToString(GradeId), lstSal);
                                        var lstMaster = ColumnMast_Grade[Convert.ToString(GradeId)];
                                        if (lstMaster != null)
                                        {
                                            // A synthetic new_basic column is put at the front
                                            // with print order 0. This lets the earnings lookup
                                            // and the gross total resolve a display name for
                                            // new_basic, and because the list is the same object,
                                            // the map entry already holds it.
                                            lstMaster.Insert(0, new SalaryColumn() { col_code = "new_basic", col_name = "New Basic", PrintOrder = 0, slip = SalaryColumn.PrintInPayslip.Yes });
                                            ColumnMast_Grade[Convert.ToString(GradeId)] = lstMaster;
                                        }
                                    }
                                }
                                var objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                                var objEmpDB = new DraroTro.DAL.EmployeeDB(mCompanyCode);

                                // Fetch all master deduction according to Grade
                                if (ColumnMast_Grade != null)
                                {
                                    // An empty map means no grade had salary heads; errMsg is set
                                    // and null is returned, because the result dictionary is only
                                    // created in the else branch.
                                    if (ColumnMast_Grade.Count == 0)
                                    {
                                        errMsg = "Salary Heads not defined.";
                                    }
                                    else
                                    {
                                        // One dictionary collects slips for all grades and months,
                                        // and an employee-month pair appears in it at most once
                                        // across every pass.
                                        dictMacroData = new Dictionary<PaySlipFilter, List<MacroTemplate>>();
                                        // The nested loops run once per grade and month. Yearly
                                        // mode makes a single pass per grade with the range start,
                                        // while otherwise each distinct month that grade has in
                                        // empSal gets its own pass. Example: a grade whose
                                        // employees have rows in months M1 and M2 is queried
                                        // twice, once per month.
                                        foreach (var ColumnMast_Grade1 in ColumnMast_Grade)
                                        foreach (int gradeMnth_year in (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip) ? new List<int>() { fromMnth_year } : empSal.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade1.Key)).Select(x => x.mnth_year).Distinct().ToList())
                                        {
                                            //fetch the columns mapped with current grade
                                            List<PageField> pageFieldLists = null;

                                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip || (objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData == true))
                                            {
                                                // Each pass asks for the macro columns plus the
                                                // grade's salary head fields from
                                                // GetColumnMastFields2. Concat builds a new list, so
                                                // the shared pageFieldList is not changed, and the
                                                // combined list is what the earning, deduction and
                                                // variable regexes scan.
                                                pageFieldLists = pageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade1.Value, false)).ToList();
                                            }
                                            else
                                            {
                                                pageFieldLists = pageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade1.Value, false)).ToList();
                                            }
                                            // get employee by grade
                                            var empListbyGrade = empSal.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade1.Key)).Select(x => x.emp_code).ToList();

                                            // Outside yearly mode, each grade is processed once for
                                            // each of its months.
                                            if (objFilter == null || !objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                // Overwriting the outer range variables means
                                                // everything below in this pass uses this single
                                                // month, including leave balance, encashment, notes
                                                // and the salary month.
                                                fromMnth_year = gradeMnth_year;
                                                toMnth_year = fromMnth_year;
                                            }
                                            objFilterAndFields = new FilterAndFields();
                                            objFilterAndFields.PageFieldList = pageFieldLists;
                                            // A fresh filter per pass carries only the range, the
                                            // master basis chosen from ActualMaster, and the
                                            // caller's supplementary, payslip type, batch and
                                            // yearly settings; BaseOnMasterActual and
                                            // BaseOnMasterLatest are always opposite.
                                            objFilterAndFields.ReportFilters = new ReportFilters() { fromMnth_year = fromMnth_year, toMnth_year = toMnth_year, BaseOnMasterActual = Is_Gross_Released, BaseOnMasterLatest = !Is_Gross_Released, GetSupplementaryPayslipData = objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData, PayslipType = objFilter == null ? (byte)0 : objFilter.ReportFilters.PayslipType, BatchId = objFilter == null ? 0 : objFilter.ReportFilters.BatchId, GetYearlyPayslip = (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip) };
                                            var extraFilterCond = new ExtraFilterCondition();
                                            // Limits the report to this grade's employees. The
                                            // list is never empty, because every grade key came
                                            // from empSal rows, and the codes are joined as text
                                            // into the condition.
                                            extraFilterCond.FilterCondition = " AND empinfo.emp_code IN(" + string.Join(",", empListbyGrade) + ")";
                                            extraFilterCond.lstFilterCondTables = null;
                                            objFilterAndFields.ExtraFilterCondition = extraFilterCond;

                                            var objStandardFilters = new DraroTro.BO.StandardFilters();
                                            // The salary structure lookups below are made for the
                                            // first filter's employee.
                                            objStandardFilters.EmployeeID = Convert.ToString(lstPaySlipFilter.First().EmpCode);

                                            List<String> bal = null;
                                            if (Is_LastBasic == true)
                                            {
                                                // Last basic is the sum of every column attached as
                                                // Basic, plus the literal basic column; e.g. codes
                                                // a1 and a4 attached as Basic give a1, a4 and basic.
                                                bal = (from x in ColumnMast_Grade1.Value where x.loan_part == SalaryColumn.AttachAs.Basic select x.col_code).ToList();
                                                bal.Add("basic");
                                            }
                                            List<String> all = null;
                                            if (Is_Gross == true)
                                            {
                                                // Gross sums every column whose code starts with a,
                                                // in either case, plus new_basic.
                                                all = (from x in ColumnMast_Grade1.Value where x.col_code.ToLower().StartsWith("a") select x.col_code).ToList();
                                                all.Add("new_basic"); // for fno settlement projection basic is showing. as master not exists
                                            }
                                            // Both structure lookups run on every pass, with a
                                            // null column list when their macro is off; only the
                                            // first row of each result is read, and only when the
                                            // matching flag is set.
                                            var objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Lumpsum, objSpineUserIdentity);
                                            var dtLastBasic = objSalaryStructureDB.GetList(objStandardFilters, bal);
                                            var dtGross = objSalaryStructureDB.GetList(objStandardFilters, all);
                                            //New DataTable
                                            DataTable dt25 = GetSalarySlipData_ReportWriter(objFilterAndFields, objSpineUserIdentity, Is_Gross_Released, ref errMsg, UnpaidAmount);
                                            // Leave balance and encashment are queried per grade
                                            // for the start month of the pass; encashment is only
                                            // queried when @@Leave_Ench was requested.
                                            var dtLeaveBal = GetLeaveBalance(Convert.ToInt32(ColumnMast_Grade1.Key), empListbyGrade, fromMnth_year, objFilterAndFields, objSpineUserIdentity);
                                            DataTable dtEnch = null;
                                            if (Is_Ench == true)
                                            {
                                                dtEnch = GetLeaveEncashment(Convert.ToInt32(ColumnMast_Grade1.Key), empListbyGrade, fromMnth_year, objSpineUserIdentity);
                                            }
                                            // The salary month record supplies the DtFrom1 to
                                            // DtTo1 window used for loan balances.
                                            SalaryMonth objSalMth = objSalaryMonthDB.GetItem(fromMnth_year);
                                            if (dt25 != null)
                                            {
                                                foreach (DataRow dr in dt25.Rows)
                                                {
                                                    // Masking keeps the last four characters and
                                                    // replaces the rest with X, e.g. ABCDEFGHIJ becomes
                                                    // XXXXXXGHIJ. Blank values and values of four
                                                    // characters or fewer are left as they are. The
                                                    // change is written into the DataRow, so any macro
                                                    // reading Pan_no_new sees the masked text.
                                                    if (showPanAdhrMasking == true)
                                                    {
                                                        if (dt25.Columns.Contains("Pan_no_new"))
                                                        {
                                                            var pos = Convert.ToString(dr["Pan_no_new"]).Length;
                                                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["Pan_no_new"])) && pos > 4)
                                                            {
                                                                dr["Pan_no_new"] = Convert.ToString(dr["Pan_no_new"]).Replace(Convert.ToString(dr["Pan_no_new"]).Substring(0, pos - 4), new string('X', pos - 4));
                                                            }
                                                        }
                                                    }

                                                    // Appending an empty string turns DBNull into an
                                                    // empty string, which Val reads as 0, so a missing
                                                    // currency falls back to currency id 1; a new
                                                    // CurrencyDB is created for every row.
                                                    int lCurrencyId = Convert.ToInt32(Val(dr["CurrencyId"] + ""));
                                                    var objCurrencyDB = new DraroTro.DAL.CurrencyDB(mCompanyCode);
                                                    DraroTro.BO.Currency objCurrency = null;
                                                    if (lCurrencyId > 0)
                                                    {
                                                        objCurrency = objCurrencyDB.GetItem(lCurrencyId);
                                                    }
                                                    else
                                                    {
                                                        //get Employees default currency item
                                                        objCurrency = objCurrencyDB.GetItem(1);
                                                    }

                                                    var objPaySlipFilter = new PaySlipFilter();
                                                    objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);
                                                    // In yearly mode every slip is keyed by the start of
                                                    // the range; otherwise the month comes from the
                                                    // PaidIn or mnth_year column chosen earlier.
                                                    if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                                    {
                                                        objPaySlipFilter.MnthYr = fromMnth_year;
                                                    }
                                                    else
                                                    {
                                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr[Select]);
                                                    }

                                                    // The first row seen for an employee and month wins;
                                                    // later rows for the same pair, whether from another
                                                    // grade pass or a repeated row, are skipped. The
                                                    // keys are compared field by field with a linear
                                                    // scan rather than a dictionary lookup.
                                                    if (dictMacroData.Keys.Any(x => x.MnthYr == objPaySlipFilter.MnthYr && x.EmpCode == objPaySlipFilter.EmpCode))
                                                    {
                                                        continue;
                                                    }

                                                    var lstMacroTemplate = new List<MacroTemplate>();
                                                    // Each qualifying row overwrites this ref value, so
                                                    // after the loops it reflects the last row processed
                                                    // that had the column.
                                                    if (UnpaidAmount && dr.Table.Columns.Contains("TotalMnthAndDayPaid"))
                                                    {
                                                        TotalMnthAndDayPaid = Convert.ToString(dr["TotalMnthAndDayPaid"]);
                                                    }


                                                    foreach (var mac in macTempList)
                                                    {
                                                        // Column-backed macros are formatted from the row by
                                                        // field type; each one needs a matching column in
                                                        // dt25, or the indexer throws and the call ends in
                                                        // the catch block.
                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = mac.MacroName, MacroValue = formatData(dr[mac.FieldName], mac.FieldTypeId, mac.FieldName, true, 133) });

                                                    }
                                                    if (lstMacroTemplate != null && lstMacroTemplate.Count > 0)
                                                    {
                                                        // Yearly slips get a caption made of the start month
                                                        // name, " to " and the end month name, or a single
                                                        // name when the range is one month. It is only added
                                                        // when at least one column-backed macro was added,
                                                        // since the list is otherwise still empty.
                                                        if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                                        {
                                                            //add month year in payslip.
                                                            if (fromMnth_year != toMnth_year)
                                                            {
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@ForMonth", MacroValue = (SylaTec.CommonFunctions.GetMonthYearName(fromMnth_year, "MMM") + " to " + SylaTec.CommonFunctions.GetMonthYearName(toMnth_year, "MMM")) });
                                                            }
                                                            else
                                                            {
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@ForMonth", MacroValue = (SylaTec.CommonFunctions.GetMonthYearName(fromMnth_year, "MMM") + "") });
                                                            }
                                                        }
                                                    }

                                                    #region wages
                                                    // Balance macros read their bal-prefixed field from
                                                    // this employee's leave balance row and are
                                                    // formatted with two decimals, e.g. 7.5 becomes
                                                    // 7.50; when the employee has no balance row, they
                                                    // are omitted.
                                                    if (dtLeaveBal != null && loanMacro != null)
                                                    {
                                                        DataRow drBal = dtLeaveBal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                                        if (drBal != null)
                                                        {
                                                            foreach (var lb in loanMacro)
                                                            {
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = lb.MacroName, MacroValue = string.Format("{0:0.00}", Val(drBal[lb.FieldName])) });
                                                            }
                                                        }
                                                    }

                                                    var tbAll_Gross = new List<DraroTro.BO.Salary.SalaryAmount>();
                                                    DraroTro.BO.Salary.SalaryHeading ObjHeadAllow = null;
                                                    // Earnings are collected when their own tab is
                                                    // shown, or when the deduction or variable tab
                                                    // carries the net figure, which needs both sides.
                                                    if (Is_tbAll_Gross == true || Is_tbDed_Net == true || Is_tbVar_Net == true)
                                                    {
                                                        ObjHeadAllow = new SalaryHeading() { Col_Head = "Earnings", NormalHead = "Amount", SalaryCols = 2 };
                                                        // Earning fields are a or A followed only by digits,
                                                        // such as a1 or A12, plus new_basic; a field like
                                                        // a1x or ab1 is not an earning. Zero or blank
                                                        // amounts are skipped, and the display name comes
                                                        // from the grade column whose code equals the field
                                                        // name.
                                                        var salComp = pageFieldLists.Where(x => Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic").Select(x => x.FieldName).ToList();
                                                        foreach (var allowance in salComp)
                                                        {
                                                            if (Val(dr[allowance] + "") != 0)
                                                            {
                                                                tbAll_Gross.Add(new DraroTro.BO.Salary.SalaryAmount() { Col_name = ColumnMast_Grade[ColumnMast_Grade1.Key].Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Val(dr[allowance] + "") });
                                                            }
                                                        }

                                                    }
                                                    var tbDed_Gross = new List<DraroTro.BO.Salary.SalaryAmount>();
                                                    DraroTro.BO.Salary.SalaryHeading ObjHeadDed = null;
                                                    // Deductions are collected for their own tab, or
                                                    // when the earning or variable tab carries the net
                                                    // figure; their fields are d or D followed only by
                                                    // digits.
                                                    if (Is_tbDed_Gross == true || Is_tbAll_Net == true || Is_tbVar_Net == true)
                                                    {
                                                        ObjHeadDed = new SalaryHeading() { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", SalaryCols = 2 };
                                                        var salComp = pageFieldLists.Where(x => Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$")).Select(x => x.FieldName).ToList();
                                                        foreach (var deduction in salComp)
                                                        {
                                                            if (Val(dr[deduction] + "") != 0)
                                                            {
                                                                tbDed_Gross.Add(new DraroTro.BO.Salary.SalaryAmount() { Col_name = ColumnMast_Grade[ColumnMast_Grade1.Key].Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Val(dr[deduction] + "") });
                                                            }
                                                        }

                                                    }
                                                    var tbVar_Gross = new List<DraroTro.BO.Salary.SalaryAmount>();
                                                    DraroTro.BO.Salary.SalaryHeading ObjHeadVar = null;
                                                    // Variables are only collected for their own tab,
                                                    // since the shared summary is built from earnings
                                                    // and deductions alone; their fields are v or V
                                                    // followed only by digits.
                                                    if (Is_tbVar_Gross == true)
                                                    {
                                                        ObjHeadVar = new SalaryHeading() { Col_Head = "Variables", NormalHead = "Amount", SalaryCols = 2 };
                                                        var salComp = pageFieldLists.Where(x => Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$")).Select(x => x.FieldName).ToList();
                                                        foreach (var variable in salComp)
                                                        {
                                                            if (Val(dr[variable] + "") != 0)
                                                            {
                                                                tbVar_Gross.Add(new DraroTro.BO.Salary.SalaryAmount() { Col_name = ColumnMast_Grade[ColumnMast_Grade1.Key].Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Val(dr[variable] + "") });
                                                            }
                                                        }
                                                    }

                                                    if (liAccMacro != null)
                                                    {
                                                        foreach (var liAcc in liAccMacro)
                                                        {
                                                            // Short notice needs both resignation dates and a
                                                            // positive notice period; otherwise the raw
                                                            // NoticePeriod value is used, which Val turns into 0
                                                            // when blank.
                                                            if (Convert.ToString(liAcc.MacroName ?? "").Trim() == "@@short_notice")
                                                            {
                                                                if (dr["do_resignOffer"] != System.DBNull.Value && dr["do_resign"] != System.DBNull.Value && Val(dr["NoticePeriod"] + "") > 0)
                                                                {
                                                                    // The remaining notice is the notice period minus
                                                                    // the days GetDaysDiff counts between the
                                                                    // resignation offer and the resignation, floored at
                                                                    // 0. Example: a 90-day notice with 60 days between
                                                                    // the dates gives 30, while 100 days gives -10,
                                                                    // which is stored as 0.
                                                                    double NoticePeriod = Val(dr["NoticePeriod"] + "") - GetDaysDiff(Convert.ToDateTime(dr["do_resign"]), Convert.ToDateTime(dr["do_resignOffer"]), true);
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = liAcc.MacroName, MacroValue = NoticePeriod < 0 ? 0 : NoticePeriod });
                                                                }
                                                                else
                                                                {
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = liAcc.MacroName, MacroValue = Val(dr["NoticePeriod"] + "") });
                                                                }
                                                            }
                                                            else if (Convert.ToString(liAcc.MacroName ?? "").ToLower().Trim() == "@@note")
                                                            {
                                                                // Notes match on employee and the pass month; when
                                                                // no note exists, the macro is still added with a
                                                                // null value.
                                                                if (!objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData)
                                                                    if (lstAtten1_Notes != null)
                                                                    {
                                                                        var notes = lstAtten1_Notes.Where(x => x.emp_code == Convert.ToInt32(dr["emp_code"]) && x.mnth_year == fromMnth_year).Select(x => x.Notes).FirstOrDefault();
                                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = liAcc.MacroName, MacroValue = notes });
                                                                    }
                                                            }
                                                        }
                                                    }
                                                    #endregion

                                                    #region Leave Encashment
                                                    if (Is_Ench == true && dtEnch != null)
                                                    {
                                                        if (dtEnch.Rows.Count > 0)
                                                        {
                                                            // Encashment rows are grouped per employee with each
                                                            // leave type summed; Val makes blanks count as 0,
                                                            // and the grouping is rebuilt for every row of the
                                                            // pass.
                                                            var empenchGrp = dtEnch.AsEnumerable().GroupBy(m => Convert.ToInt32(m["emp_code"])).Select(n => new { n.Key, ench_sk_leave = n.Sum(s => Val(s["ench_sk_leave"])), ench_cas_leave = n.Sum(s => Val(s["ench_cas_leave"])), ench_priv_leave = n.Sum(s => Val(s["ench_priv_leave"])), ench_compen_leave = n.Sum(s => Val(s["ench_compen_leave"])), ench_Oth_leave = n.Sum(s => Val(s["ench_Oth_leave"])), ench_L1_leave = n.Sum(s => Val(s["ench_L1_leave"])), ench_L2_leave = n.Sum(s => Val(s["ench_L2_leave"])), ench_L3_leave = n.Sum(s => Val(s["ench_L3_leave"])), ench_L4_leave = n.Sum(s => Val(s["ench_L4_leave"])), ench_L5_leave = n.Sum(s => Val(s["ench_L5_leave"])) }).ToList();
                                                            var encData = empenchGrp.Where(x => x.Key == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                                            if (encData != null)
                                                            {
                                                                // This variable holds the total across all ten leave
                                                                // types, not only sick leave. Example: 2 sick days
                                                                // and 3.5 privilege days give 5.50.
                                                                var ench_sk_leave = encData.ench_sk_leave + encData.ench_cas_leave + encData.ench_priv_leave + encData.ench_compen_leave + encData.ench_Oth_leave + encData.ench_L1_leave + encData.ench_L2_leave + encData.ench_L3_leave + encData.ench_L4_leave + encData.ench_L5_leave;
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Leave_Ench", MacroValue = string.Format("{0:0.00}", Val(ench_sk_leave)) });
                                                            }
                                                        }
                                                    }
                                                    #endregion

                                                    #region last Basic
                                                    if (Is_LastBasic == true && bal != null)
                                                    {
                                                        double ttlbm = 0;
                                                        foreach (var lb in bal)
                                                        {
                                                            // Last basic adds the selected columns from the
                                                            // first structure row only, with blanks counting as
                                                            // 0 through Val; the lookup must return at least one
                                                            // row here.
                                                            ttlbm += Val(dtLastBasic.Rows[0][lb] + "");
                                                        }
                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Last_Basic", MacroValue = string.Format("{0:0.00}", Val(ttlbm)) });
                                                    }
                                                    #endregion

                                                    #region Gross
                                                    if (Is_Gross == true && all != null)
                                                    {
                                                        double ttlAllCompensationAmt = 0;
                                                        foreach (var alw in all)
                                                        {
                                                            // Gross works the same way over the allowance codes
                                                            // and new_basic, using the first row of the gross
                                                            // lookup.
                                                            ttlAllCompensationAmt += Val(dtGross.Rows[0][alw] + "");
                                                        }
                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@gross_sal", MacroValue = string.Format("{0:0.00}", Val(ttlAllCompensationAmt)) });
                                                    }
                                                    #endregion

                                                    #region Service Month
                                                    if (Is_ServiceMonth == true)
                                                    {
                                                        // Both dates are read from the row, and a missing
                                                        // resignation date counts up to today;
                                                        // @@do_join and @@do_resign were added earlier so
                                                        // that the columns exist.
                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Service_Months", MacroValue = CalculateServiceMonth(dr["do_resign"] == System.DBNull.Value ? DateTime.Today : Convert.ToDateTime(dr["do_resign"]), Convert.ToDateTime(dr["do_join"])) });
                                                    }
                                                    #endregion

                                                    #region All Earnings
                                                    if (Is_tbMacro == true)
                                                    {
                                                        // When @@AllEarnings is requested, one combined
                                                        // table replaces the separate tabs. Headers for
                                                        // lists that were not collected are null, and the
                                                        // unpaid lookup and separate tab branches are
                                                        // skipped.
                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@AllEarnings", MacroValue = TableBuilderAll(tbAll_Gross, ObjHeadAllow, tbDed_Gross, ObjHeadDed, tbVar_Gross, ObjHeadVar, objCurrency, RoundNetSalary) });
                                                    }
                                                    else
                                                    {

                                                        #region UnPaid Amount Calculation
                                                        double unPaidAmount = 0;

                                                        // The unpaid amount starts at 0 and is looked up for
                                                        // this slip's employee and month under the fixed
                                                        // payment head.
                                                        unPaidAmount = GetUnPaidAmountData(UnpaidAmount, strPaymentSalaryHead, objPaySlipFilter, unPaidAmount);
                                                        #endregion

                                                        #region tabwise calculation
                                                        var tbAll = string.Empty;
                                                        // The summary built from earnings and deductions is
                                                        // shared by every tab. With UnpaidAmount it is the
                                                        // unpaid form, otherwise the net pay form, and each
                                                        // tab also gets its own Net flag, at most one of
                                                        // which is true.
                                                        if (UnpaidAmount == true)
                                                        {
                                                            tbAll = TableBuilderSingleUnPaid(tbAll_Gross, tbDed_Gross, objCurrency, RoundNetSalary, unPaidAmount);
                                                        }
                                                        else
                                                        {
                                                            tbAll = TableBuilderSingleNetPay(tbAll_Gross, tbDed_Gross, objCurrency, RoundNetSalary);
                                                        }
                                                        if (Is_tbAll_Gross == true)
                                                        {
                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Allowtab", MacroValue = TableBuilderSingle(tbAll_Gross, ObjHeadAllow, tbAll, Is_tbAll_Net, true) });
                                                        }
                                                        if (Is_tbDed_Gross == true)
                                                        {
                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Dedtab", MacroValue = TableBuilderSingle(tbDed_Gross, ObjHeadDed, tbAll, Is_tbDed_Net, true) });
                                                        }
                                                        if (Is_tbVar_Gross == true)
                                                        {
                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@Vartab", MacroValue = TableBuilderSingle(tbVar_Gross, ObjHeadVar, tbAll, Is_tbVar_Net, false) });
                                                        }

                                                        #endregion

                                                    }
                                                    #endregion

                                                    #region Loan Details
                                                    // Loan balances are taken for the salary window of
                                                    // the pass month; in yearly mode that is the window
                                                    // of the range's first month.
                                                    if (Is_LoanDetails == true)
                                                    {
                                                        //MACRO for Loan Details
                                                        DraroTro.BO.Salary.LoanDetails LoanHeader = null;
                                                        List<DraroTro.BO.Salary.LoanDetails> LoanDetail = new List<DraroTro.BO.Salary.LoanDetails>();
                                                        if (Is_LoanDetails == true)
                                                        {
                                                            LoanHeader = new DraroTro.BO.Salary.LoanDetails() { LoanNo = "Loan No", LoanName = "Loan Name", Amount = "Balance Amount", Int = "Recovered Interest", date_taken = "Loan Taken On" };
                                                            var objLoanTransactionDB = new DraroTro.DAL.Loan.LoanTransactionDB(mCompanyCode, objSpineUserIdentity);
                                                            var dtLoan = objLoanTransactionDB.GetLoanBalanceDetails(objPaySlipFilter.EmpCode, objSalMth.DtFrom1, objSalMth.DtTo1);
                                                            if (dtLoan != null && dtLoan.Rows.Count > 0)
                                                            {
                                                                foreach (DataRow temp in dtLoan.Rows)
                                                                {
                                                                    // Loan rows are read by position: 0 is the loan
                                                                    // number, 1 the balance, 2 the name, 3 the interest
                                                                    // and 4 the date taken. Any change to the column
                                                                    // order returned by GetLoanBalanceDetails would put
                                                                    // values in the wrong fields.
                                                                    LoanDetail.Add(new DraroTro.BO.Salary.LoanDetails() { LoanNo = temp[0].ToString(), LoanName = temp[2].ToString(), BalAmount = Convert.ToDouble(temp[1]), BalInt = Convert.ToDouble(temp[3]), date_taken = temp[4].ToString() });
                                                                }
                                                            }
                                                            // The loan table is added only when the employee has
                                                            // at least one loan row.
                                                            if (LoanDetail.Count > 0)
                                                            {
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@LoanDetailsTab", MacroValue = LoanDetailsFNFProjection(LoanHeader, LoanDetail) });
                                                            }
                                                        }
                                                    }
                                                    #endregion

                                                    #region Reim Details
                                                    if (Is_ReimDetails == true)
                                                    {
                                                        objReimbursementMasterDB = new DraroTro.DAL.Reim.ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                                                        // Reimbursements are fetched for the slip's employee
                                                        // and keyed month, and the class field is reassigned
                                                        // on each row.
                                                        List<ReimbursementMaster> lstReim = objReimbursementMasterDB.GetList(0, null, objPaySlipFilter.EmpCode, null, objPaySlipFilter.MnthYr, 0, 0, "");
                                                        if (lstReim != null && lstReim.Count > 0)
                                                        {
                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@ReimDetailsTab", MacroValue = ReimDetailsTabBuilder(lstReim) });
                                                        }
                                                    }
                                                    #endregion

                                                    #region Article Details
                                                    if (Is_ArticleDetails == true)
                                                    {
                                                        // Article details list the articles reported as not
                                                        // received for the employee, using mProvider rather
                                                        // than the company code; nothing is added when there
                                                        // are none.
                                                        objAssetsDB = new DraroTro.DAL.AssetsDB(mProvider);
                                                        DataTable dtAssets = objAssetsDB.GetArticleNotReceived(objPaySlipFilter.EmpCode);

                                                        if (dtAssets != null && dtAssets.Rows.Count > 0)
                                                        {
                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = "@@ArticleDetailsTab", MacroValue = ArticleDetailsTabBuilder(dtAssets) });
                                                        }
                                                    }
                                                    #endregion

                                                    // The earlier duplicate check ensures each
                                                    // employee-month pair is added only once.
                                                    dictMacroData.Add(objPaySlipFilter, lstMacroTemplate);
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Reached only when the PaySlip macro master is null; dictMacroData is still
                    // null at this point.
                    errMsg = "Macro(s) not defined. Please contact Administrator";
                }
                // The result can also be null without an error message, when the
                // employee-grade-month lookup returns null.
                return dictMacroData;
            }
            catch (Exception ex)
            {
                // Any failure discards the partial dictionary, reports the exception message, logs
                // it against the type named by MYNAMESPACE and returns null. lstMacro and
                // TotalMnthAndDayPaid keep whatever changes were made before the failure.
                errMsg = ex.Message;
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to genrate Salary slip data", ex, type, ExceptionHandler.ExceptionType.Error);
                return null;
            }
        }
    }
}
