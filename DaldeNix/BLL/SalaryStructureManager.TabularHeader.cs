/*
 * Builds the two-row HTML header of the tabular CTC report and returns, for each report section,
 * the page fields that later supply that section's cell values. The single method checks the
 * report's macro templates in a fixed section order. For each macro present, it either adds a
 * one-column section or queries salary columns, reimbursements or employee columns to size a
 * grouped section. Three builders are written in step: the passed sb gets the table opening and
 * its header row, the class field sbMainHeader gets a parallel top row with colspan group
 * captions, and the field sbHeader gets a sub-header row that is appended to sb last. Group sizes
 * are also stored in class count fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using DraroTro.BO.Salary;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {

        /// <summary>
        /// The dictionary is returned empty, and sb is left untouched, unless MacroTemplates is
        /// non-null and CTCReportType is 2; sbHeader and sbMainHeader are reset in every case. Keys
        /// are added in section order and at most once each per call, so enumerating the result
        /// gives sections in column order. Each queried section overwrites
        /// objFilterAndFields.PageFieldList, so after return it holds the list from the last of
        /// allowance, deduction or variable that ran.
        /// </summary>
        private Dictionary<string, List<PageField>> SetTabularFormatHeader(FilterAndFields objFilterAndFields, EmployeeCTC objEmployeeCTC, DataTable dtEmp, StringBuilder sb,
                SalaryColumnDB objSalaryColumnDB, SalarySlipDB objSalarySlipDB, List<int> lstGrades, List<PageField> lstPageFieldCaption, List<object> lstAllowancesFilter, List<object> lstDeductionsFilter, List<object> lstVariablesFilter)
        {
            // Maps each section name to the page fields whose values fill its columns; this is the
            // method's result.
            Dictionary<string, List<PageField>> DictTypeWisePageFields = new Dictionary<string, List<PageField>>();
            // Filled only for the allowance, deduction and variable groups; these SalaryColumn
            // lists, not the page fields, give the sub-header captions built at the end.
            Dictionary<string, List<SalaryColumn>> DictTypeWiseSalaryColumn = new Dictionary<string, List<SalaryColumn>>();
            // Both builders are class fields recreated on each call, so text from an earlier call
            // is discarded even when the report type check below fails.
            sbHeader = new StringBuilder();
            sbMainHeader = new StringBuilder();
            if (objEmployeeCTC.MacroTemplates != null)
            {
                // Only report type 2 produces the tabular layout; any other value returns the
                // empty dictionary.
                if (objEmployeeCTC.CTCReportType == 2)
                {
                    sb.Append("<table class='table table-bordered table-striped tblEmpCTCTabularFormat' >");
                    sb.Append("<thead><tr>");
                    sbMainHeader.Append("<tr>");
                    // Most macro names are lowered before comparison, so '@@CompName' also
                    // matches; the emp_details and allowance checks below compare the name exactly
                    // as written.
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@compname"))
                    {
                        // Each one-column section gets a single synthetic PageField with FieldId 0
                        // and a fixed FieldName. The same caption goes into both header rows, and
                        // the sub-header later gets an empty cell for it.
                        var lstCompName = new List<PageField> { new PageField { FieldId = 0, FieldName = "com_name", FieldCaption = "Company Name" } };
                        sb.Append("<th  class='text-center'>" + lstCompName.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center'>" + lstCompName.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("compname", lstCompName);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName == "@@emp_details"))
                    {
                        var lstEmployeeDetails = new List<PageField>();
                        // Columns are visited in dtEmp's own order, so that order sets the
                        // employee column order in the report.
                        foreach (DataColumn column in dtEmp.Columns)
                        {
                            // Key and flag columns are never shown. The left date is shown only
                            // when PrintLeftDate is set, and the resignation date only when
                            // PrintResigDate is set.
                            if (column.ColumnName.ToLower() == "emp_code" || column.ColumnName.ToLower() == "gradeid" || column.ColumnName.ToLower() == "pf_flag" || column.ColumnName.ToLower() == "esic_flag"
                                ||  column.ColumnName.ToLower() == "sex" || column.ColumnName.ToLower() == "lab_flag" || column.ColumnName.ToLower() == "state_id" || column.ColumnName.ToLower() == "wklyoff"
                                || column.ColumnName.ToLower() == "com_name" || (!objEmployeeCTC.PrintLeftDate && column.ColumnName.ToLower() == "do_left") || (!objEmployeeCTC.PrintResigDate && column.ColumnName.ToLower() == "do_resign"))
                            {
                                continue;
                            }
                            else
                            {
                                // A column is shown only if lstPageFieldCaption has a field of the
                                // same name, ignoring case. For example, columns emp_code,
                                // emp_name, do_join and do_left, with PrintLeftDate false and
                                // captions only for emp_name and do_join, give two fields and a
                                // colspan of 2.
                                var lstFound = lstPageFieldCaption.Where(a => a.FieldName.ToLower() == column.ColumnName.ToLower()).FirstOrDefault();
                                if(column.ColumnName.ToLower() == "do_birth" || column.ColumnName.ToLower() == "do_join" || column.ColumnName.ToLower() == "do_resign" || column.ColumnName.ToLower() == "do_left")
                                {
                                    if (lstFound != null)
                                        lstEmployeeDetails.Add(lstFound);
                                }
                                else
                                {
                                    if (lstFound != null)
                                        lstEmployeeDetails.Add(lstFound);
                                }
                            }
                        }
                        // The colspan equals the number of employee fields kept, which is 0 if
                        // none had a caption.
                        sbMainHeader.Append("<th class='text-center' colspan='" + lstEmployeeDetails.Count + "'>Employee Details</th>");
                        // The count is saved in a class field before it is passed with sb to
                        // SetEmptyTh.
                        empDetailCnt = lstEmployeeDetails.Count;
                        SetEmptyTh(sb, empDetailCnt, "Employee Details");

                        DictTypeWisePageFields.Add("emp_details", lstEmployeeDetails);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName == "@@allowance"))
                    {
                        var allowCondtion = new List<SalaryColumn>();
                        // Allowance columns for the given grades are requested with type code 'a'.
                        // A null result skips the whole section, so no Allowances group appears.
                        allowCondtion = objSalaryColumnDB.GetList<object>(null, null, lstGrades, 0, lstAllowancesFilter, "a");
                        if (allowCondtion != null)
                        {
                            // Columns flagged as excluded from CTC are dropped and the rest are
                            // sorted by PrintOrder before de-duplication, so the entry kept for
                            // each col_code is its lowest-PrintOrder row.
                            allowCondtion = allowCondtion.Where(x => x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
                            // GroupBy keeps groups in order of first appearance, so the PrintOrder
                            // sort survives. For example, A1 (order 2), A2 (order 1) and a second
                            // A1 row from another grade give A2, A1.
                            var lstOfAllowance = allowCondtion.Select(x => new { x.col_code, x.col_name, x.IsExclCTC, x.PrintOrder }).GroupBy(x => x.col_code).Select(x => x.FirstOrDefault()).ToList();
                            var AllowLists = lstOfAllowance.Select(x => new SalaryColumn { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder }).Distinct().ToList();
                            if (AllowLists != null)
                            {
                                if (AllowLists.Count > 0)
                                {
                                    // Page fields for the allowance columns come from column
                                    // master data and are then run through the salary structure
                                    // query, so only fields the query actually returns are kept.
                                    var lstPageFieldMechanical = objSalarySlipDB.GetColumnMastFields(AllowLists, true, "EmpPay");
                                    objFilterAndFields.PageFieldList = lstPageFieldMechanical;
                                    var dsSelectMech = objSalaryStructureDB.GetList(objFilterAndFields);
                                    DataColumnCollection columns = dsSelectMech.Columns;
                                    // Fields with no matching result column are removed, and
                                    // emp_code is removed next because it is a key rather than a
                                    // displayed amount.
                                    lstPageFieldMechanical = lstPageFieldMechanical.Where(x => columns.Contains(x.FieldName)).ToList();
                                    var lstPageFields = lstPageFieldMechanical.Where(x => x.FieldName != "emp_code").ToList();
                                    // New Basic is always the first allowance and is added after
                                    // the query filter, so that filter never removes it. In the
                                    // example above the group becomes new_basic, A2, A1, with
                                    // colspan 3.
                                    lstPageFields.Insert(0, new PageField { FieldId = 0, FieldName = "new_basic", FieldCaption = "New Basic" });
                                    AllowLists.Insert(0, new SalaryColumn { col_code = "new_basic", col_name = "New Basic" });

                                    // The colspan counts AllowLists, which holds every
                                    // de-duplicated allowance plus New Basic, not the
                                    // query-filtered page fields.
                                    sbMainHeader.Append("<th class='text-center'  colspan='" + AllowLists.Count + "'>Allowances</th>");
                                    allowanceCnt = AllowLists.Count;
                                    SetEmptyTh(sb, allowanceCnt, "Allowances");

                                    DictTypeWisePageFields.Add("allowance", lstPageFields);
                                    
                                    DictTypeWiseSalaryColumn.Add("SalaryColumn_Allowance", AllowLists);
                                }
                            }
                        }
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@total_gross"))
                    {
                        var lstGross = new List<PageField> { new PageField { FieldId = 0, FieldName = "total_gross", FieldCaption = "Total Gross" } };
                        sb.Append("<th  class='text-center' >" + lstGross.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center' >" + lstGross.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("total_gross", lstGross);
                    }
                    // When ExcludeDeductions is set, both the deduction group and the total
                    // deduction column are left out entirely.
                    if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@deduction") && objEmployeeCTC.ExcludeDeductions == false)
                    {
                        var deductionCondtion = new List<SalaryColumn>();
                        deductionCondtion = objSalaryColumnDB.GetList<object>(null, null, lstGrades, 0, lstDeductionsFilter, "d");
                        if (deductionCondtion != null)
                        {
                            // Loan interest columns and CTC-excluded columns are removed, and the
                            // rest are sorted by PrintOrder.
                            deductionCondtion = deductionCondtion.Where(x => x.LoanInt == 0 && x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
                            // Statutory codes are kept only when their flag is on: the four PF
                            // codes need IncludePF, the ESIC code needs IncludeESIC and the PT
                            // code needs IncludePT. Any other deduction code is always kept. For
                            // example, with IncludePF true and IncludePT false, a PF row stays and
                            // a PT row is dropped.
                            deductionCondtion = deductionCondtion.Where(x => (x.col_code == mPF_Code && objEmployeeCTC.IncludePF) || (x.col_code == mT_PF_Code && objEmployeeCTC.IncludePF) || (x.col_code == mT_VPF_Code && objEmployeeCTC.IncludePF) || (x.col_code == mVPF_Code && objEmployeeCTC.IncludePF) || (x.col_code == mESIC_Code && objEmployeeCTC.IncludeESIC) || (x.col_code != mESIC_Code && x.col_code != mPT_Code && x.col_code != mPF_Code && x.col_code != mVPF_Code && x.col_code != mT_VPF_Code && x.col_code != mT_PF_Code) || (x.col_code == mPT_Code && objEmployeeCTC.IncludePT)).ToList();
                            // Same de-duplication as for allowances: the first row per col_code in
                            // PrintOrder order is kept.
                            var lstOfDeduction = deductionCondtion.Select(x => new { x.col_code, x.col_name, x.IsExclCTC, x.PrintOrder }).GroupBy(x => x.col_code).Select(x => x.FirstOrDefault()).ToList();
                            var deductionLists = lstOfDeduction.Select(x => new SalaryColumn { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder }).Distinct().ToList();
                            if (deductionLists != null)
                            {
                                if (deductionLists.Count > 0)
                                {
                                    var lstPageFieldMechanicalDeduction = objSalarySlipDB.GetColumnMastFields(deductionLists, true, "EmpPay");
                                    objFilterAndFields.PageFieldList = lstPageFieldMechanicalDeduction;
                                    var dtDeduction = objSalaryStructureDB.GetList(objFilterAndFields);
                                    DataColumnCollection columns = dtDeduction.Columns;
                                    lstPageFieldMechanicalDeduction = lstPageFieldMechanicalDeduction.Where(x => columns.Contains(x.FieldName)).ToList();
                                    var lstPageFieldsDeduction = lstPageFieldMechanicalDeduction.Where(x => x.FieldName != "emp_code").ToList();

                                    // There is no New Basic entry here, so the colspan is just the
                                    // de-duplicated deduction count.
                                    sbMainHeader.Append("<th class='text-center' colspan='" + deductionLists.Count + "'>Deductions</th>");
                                    deductionCnt = deductionLists.Count;
                                    SetEmptyTh(sb, deductionCnt, "Deductions");

                                    DictTypeWisePageFields.Add("deduction", lstPageFieldsDeduction);
                                    
                                    DictTypeWiseSalaryColumn.Add("SalaryColumn_Deduction", deductionLists);
                                }
                            }
                        }
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@total_deduction") && objEmployeeCTC.ExcludeDeductions == false)
                    {
                        var lstDeduction = new List<PageField> { new PageField { FieldId = 0, FieldName = "total_deduction", FieldCaption = "TOTAL DEDUCTION" } };
                        sb.Append("<th  class='text-center' >" + lstDeduction.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center' >" + lstDeduction.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("total_deduction", lstDeduction);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@monthly_take_home"))
                    {
                        var lstMonthlyTakeHome = new List<PageField> { new PageField { FieldId = 0, FieldName = "monthly_take_home", FieldCaption = "Monthly Take Home" } };
                        sb.Append("<th  class='text-center' >" + lstMonthlyTakeHome.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center' >" + lstMonthlyTakeHome.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("monthly_take_home", lstMonthlyTakeHome);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@yearly_gross"))
                    {
                        var lstYarlyGross = new List<PageField> { new PageField { FieldId = 0, FieldName = "yearly_gross", FieldCaption = "Yearly Gross" } };
                        sb.Append("<th  class='text-center' >" + lstYarlyGross.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center' >" + lstYarlyGross.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("yearly_gross", lstYarlyGross);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@variable"))
                    {
                        var variableCondtionCnt = new List<SalaryColumn>();
                        // Variable columns are requested with type code 'v' and get the same
                        // exclusion and ordering as allowances.
                        variableCondtionCnt = objSalaryColumnDB.GetList<object>(null, null, lstGrades, 0, lstVariablesFilter, "v");
                        if (variableCondtionCnt != null)
                        {
                            variableCondtionCnt = variableCondtionCnt.Where(x => x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
                            // Only two kinds of variable survive. The first is the PF, pension and
                            // ESIC contribution codes when IncludePF or IncludeESIC is on. The
                            // second is any column attached as an employer contribution, whatever
                            // the flags. Every other variable is dropped.
                            variableCondtionCnt = variableCondtionCnt.Where(c => (c.col_code == mPension_Contribution_Code && objEmployeeCTC.IncludePF == true || c.col_code == mPF_Contribution_Code && objEmployeeCTC.IncludePF == true || c.col_code == mESIC_Cont_Code && objEmployeeCTC.IncludeESIC == true || c.col_code == mT_PF_Contribution_Code && objEmployeeCTC.IncludePF == true || c.col_code == mT_Pension_Contribution_Code && objEmployeeCTC.IncludePF == true) || c.loan_part == (SalaryColumn.AttachAs)LoanPart.EmployerContribution).ToList();
                            // One chain keeps the first row per code and rebuilds SalaryColumn
                            // objects holding just code, name, exclusion flag and print order.
                            var variableLists = variableCondtionCnt.Select(x => new { x.col_code, x.col_name, x.IsExclCTC, x.PrintOrder }).GroupBy(x => x.col_code).Select(x => x.FirstOrDefault()).ToList().Select(x => new SalaryColumn { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder }).Distinct().ToList();
                            if (variableLists != null)
                            {
                                if (variableLists.Count > 0)
                                {

                                    // Page fields are checked against the query result in the same
                                    // way as for allowances and deductions.
                                    var lstPageFieldMechanicalVar = objSalarySlipDB.GetColumnMastFields(variableLists, true, "EmpPay");
                                    objFilterAndFields.PageFieldList = lstPageFieldMechanicalVar;
                                    var dsSelectMechVar = objSalaryStructureDB.GetList(objFilterAndFields);
                                    DataColumnCollection columns = dsSelectMechVar.Columns;
                                    lstPageFieldMechanicalVar = lstPageFieldMechanicalVar.Where(x => columns.Contains(x.FieldName)).ToList();
                                    var lstPageFieldsvar = lstPageFieldMechanicalVar.Where(x => x.FieldName != "emp_code").ToList();

                                    sbMainHeader.Append("<th class='text-center'  colspan='" + variableLists.Count + "' >Variables</th>");
                                    variableCnt = variableLists.Count;
                                    SetEmptyTh(sb, variableCnt, "Variables");

                                    DictTypeWisePageFields.Add("variable", lstPageFieldsvar);
                                    
                                    DictTypeWiseSalaryColumn.Add("SalaryColumn_Variable", variableLists);
                                }
                            }
                        }
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@reimbursement"))
                    {
                        // PrintInPayslipFlag '1' selects reimbursements to be printed and '0'
                        // those not to be printed. Any other value leaves this filter null.
                        SalaryColumn.PrintInPayslip? printInPayslipFlag = null;
                        if (objEmployeeCTC.PrintInPayslipFlag == "1")
                        {
                            printInPayslipFlag = SalaryColumn.PrintInPayslip.ToBePrint;
                        }
                        else if (objEmployeeCTC.PrintInPayslipFlag == "0")
                        {
                            printInPayslipFlag = SalaryColumn.PrintInPayslip.NotToBePrint;
                        }
                        var objReimManager = new DraroTro.BLL.Reim.ReimMasterManager(objSpineUserIdentity);
                        // Reimbursement amounts are fetched for the grades and the month-year held
                        // in tempForMnthYr; a null or empty table skips the section.
                        var dtRIEmpReimAmt = objReimManager.GetEmpCTCReimAmt(lstGrades, tempForMnthYr, printInPayslipFlag);
                        if (dtRIEmpReimAmt != null)
                        {
                            if (dtRIEmpReimAmt.Rows.Count > 0)
                            {
                                // DataColumnCollection.Remove throws when the named column is
                                // absent, so the returned table must contain emp_code, amt and
                                // round_to.
                                dtRIEmpReimAmt.Columns.Remove("emp_code");
                                dtRIEmpReimAmt.Columns.Remove("amt");
                                dtRIEmpReimAmt.Columns.Remove("round_to");
                                DataView view = new DataView(dtRIEmpReimAmt);
                                // ToTable with distinct set keeps one row per col_name, so a
                                // reimbursement shared by many employees counts once. For example,
                                // two employees each with Fuel and Phone rows give reimCnt 2.
                                DataTable distinctValues = view.ToTable(true, "col_name");
                                reimCnt = distinctValues.Rows.Count;
                                sbMainHeader.Append("<th class='text-center'  colspan='" + reimCnt + "' >Reimbursement</th>");
                                SetEmptyTh(sb, reimCnt, "Reimbursement");
                                var distinctPageFieldsReim = new List<PageField>();

                                foreach (DataRow dr in distinctValues.Rows)
                                {
                                    // FieldName is trimmed while FieldCaption keeps the raw text,
                                    // so the two can differ by surrounding spaces.
                                    distinctPageFieldsReim.Add(new PageField { FieldId = 0, FieldName = dr["col_name"].ToString().Trim(), FieldCaption = dr["col_name"].ToString() });
                                }
                                DictTypeWisePageFields.Add("reimbursement", distinctPageFieldsReim);
                            }
                        }
                    }
                    // Outside payroll benefits and the CTC and notes columns below follow the
                    // one-column pattern: a fixed field, one header cell in each row, and an empty
                    // sub-header cell later.
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@outside_payroll_benefits"))
                    {
                        var lstOutPayBenifit = new List<PageField> { new PageField { FieldId = 0, FieldName = "outside_payroll_benefits", FieldCaption = "Outside Payroll Benefits" } };
                        sb.Append("<th  class='text-center'>" + lstOutPayBenifit.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center'>" + lstOutPayBenifit.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("outside_payroll_benefits", lstOutPayBenifit);
                    }
                    // The annual and monthly CTC figures are separate macros, so either can appear
                    // without the other.
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@cost_to_company_pa"))
                    {
                        var CostToComPA = new List<PageField> { new PageField { FieldId = 0, FieldName = "cost_to_company_pa", FieldCaption = "Cost To Company PA" } };
                        sb.Append("<th  class='text-center'>" + CostToComPA.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center'>" + CostToComPA.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("cost_to_company_pa", CostToComPA);
                    }
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@cost_to_company_pm"))
                    {
                        var CostToComPM = new List<PageField> { new PageField { FieldId = 0, FieldName = "cost_to_company_pm", FieldCaption = "Cost To Company PM" } };
                        sb.Append("<th  class='text-center'>" + CostToComPM.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center'>" + CostToComPM.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("cost_to_company_pm", CostToComPM);
                    }
                    
                    if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@notes"))
                    {
                        var lstNotes = new List<PageField> { new PageField { FieldId = 0, FieldName = "notes", FieldCaption = "Notes" } };
                        sb.Append("<th  class='text-center'>" + lstNotes.FirstOrDefault().FieldCaption + "</th>");
                        sbMainHeader.Append("<th  class='text-center'>" + lstNotes.FirstOrDefault().FieldCaption + "</th>");
                        DictTypeWisePageFields.Add("notes", lstNotes);
                    }

                   
                    // The first header row closes here. The sub-header row built next is appended
                    // after the closing thead tag.
                    sb.Append("</tr></thead>");
                    sbMainHeader.Append("</tr>");
                    // The checks below repeat the sections in the same order as above so the
                    // sub-header cells line up under the top rows. One-column sections get an
                    // empty cell, and grouped sections get per-column cells from
                    // BuildCTC_HTMLTabularBlock.
                    sbHeader.Append("<tr class='text-center tblSubHeader' style='font-weight:bolder;'>");
                    if (DictTypeWisePageFields.ContainsKey("compname"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("emp_details"))
                    {
                        // Employee details pass their page fields in the fourth argument; the
                        // salary groups below pass null there and give their SalaryColumn list
                        // last instead.
                        BuildCTC_HTMLTabularBlock("tr", false, sbHeader, DictTypeWisePageFields["emp_details"]);
                    }
                    if (DictTypeWiseSalaryColumn.ContainsKey("SalaryColumn_Allowance"))
                    {
                        // The key is present only if the allowance query returned at least one
                        // column, so a skipped group leaves no sub-header cells.
                        BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false, DictTypeWiseSalaryColumn["SalaryColumn_Allowance"]);
                    }
                    if (DictTypeWisePageFields.ContainsKey("total_gross"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWiseSalaryColumn.ContainsKey("SalaryColumn_Deduction"))
                    {
                        BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false, DictTypeWiseSalaryColumn["SalaryColumn_Deduction"]);
                    }
                    if (DictTypeWisePageFields.ContainsKey("total_deduction"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("monthly_take_home"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("yearly_gross"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWiseSalaryColumn.ContainsKey("SalaryColumn_Variable"))
                    {
                        BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false, DictTypeWiseSalaryColumn["SalaryColumn_Variable"]);
                    }
                    if (DictTypeWisePageFields.ContainsKey("reimbursement"))
                    {
                        // Reimbursement uses its distinct page fields, one per col_name, matching
                        // the reimCnt colspan in the top row.
                        BuildCTC_HTMLTabularBlock("tr", false, sbHeader, DictTypeWisePageFields["reimbursement"]);
                    }
                    if (DictTypeWisePageFields.ContainsKey("outside_payroll_benefits"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("cost_to_company_pa"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("cost_to_company_pm"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    if (DictTypeWisePageFields.ContainsKey("notes"))
                    {
                        sbHeader.Append("<td></td>");
                    }
                    // sbMainHeader is only closed here and is not written into sb; only sb and
                    // sbHeader are combined.
                    sbHeader.Append("</tr>");
                    sb.Append(sbHeader);
                }
            }
            // Sections whose macro was absent, or whose query returned nothing, have no key in the
            // returned dictionary.
            return DictTypeWisePageFields;
        }
    }
}
