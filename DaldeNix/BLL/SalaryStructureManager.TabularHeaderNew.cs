/*
 * Builds the header of the tabular employee CTC report as HTML and returns, for each report
 * section, the page fields that describe that section's columns. A section is emitted only when
 * the employee CTC's macro templates contain its macro. Sections are checked in a fixed order:
 * employee details, allowances, total gross, deductions, total deduction, take-home, yearly gross,
 * variables, reimbursements, outside benefits, cost to company and notes. A multi-column section
 * writes a group header into the caller's builder and a colspan cell into sbMainHeader, stores its
 * width in a shared count field, and later adds one sub-header cell per column to sbHeader. A
 * single-column section writes its caption into both rows and adds an empty sub-header cell.
 * sbHeader and sbMainHeader are instance fields that are replaced on every call.
 */
using SpinePayCommon.BO;
using DraroTro.BO.Salary;
using DraroTro.BLL.Reim;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// Returns page fields keyed by section name, and those keys also decide which sub-header
        /// cells are written. The method changes its inputs: lstSalAllowances gets a leading New
        /// Basic column and dtReimAmt loses three columns. Each call therefore needs fresh objects:
        /// a second call on the same table throws from Columns.Remove, and a second call on the
        /// same allowance list inserts New Basic again.
        /// </summary>
        private Dictionary<string, List<PageField>> SetTabularFormatHeaderNew(EmployeeCTC objEmployeeCTC, DataTable dtEmp, StringBuilder sb,
            List<PageField> lstPageFieldCaption,
            List<SalaryColumn> lstSalAllowances, List<PageField> lstAllowancePageFields, DataTable dtAllowances,
            List<SalaryColumn> lstSalDeductions, List<PageField> lstDeductionPageFields, DataTable dtDeductions,
            List<SalaryColumn> lstSalVariables, List<PageField> lstVariablePageFields, DataTable dtVariables,
            DataTable dtReimAmt
            )
        {
            Dictionary<string, List<PageField>> dictPageFields = new Dictionary<string, List<PageField>>();
            // Holds the allowance, deduction and variable salary column lists, which are used only
            // to build the sub-header row at the end.
            Dictionary<string, List<SalaryColumn>> dictSalaryCols = new Dictionary<string, List<SalaryColumn>>();
            // Both builders are reset before the report-type check. For a non-tabular report they
            // stay empty, sb is left untouched, and an empty dictionary is returned.
            sbHeader = new StringBuilder();
            sbMainHeader = new StringBuilder();
            if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == (int)CTCReportType.TABULAR_FORMAT)
            {
                // The table opening and the group row go straight into the caller's sb.
                // sbMainHeader collects a parallel row of colspan captions, but this method never
                // appends it to sb.
                sb.Append("<table class='table table-bordered table-striped tblEmpCTCTabularFormat' >");
                sb.Append("<thead><tr>");
                sbMainHeader.Append("<tr>");
                // This macro and @@allowance are compared case-sensitively, while the later macros
                // lower-case MacroName before comparing.
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName == "@@emp_details"))
                {
                    var lstEmp_Details = new List<PageField>();

                    foreach (DataColumn dc in dtEmp.Columns)
                    {
                        // These columns come with the employee data but are never shown as report
                        // columns.
                        if (dc.ColumnName.ToLower() == "emp_code") continue;
                        if (dc.ColumnName.ToLower() == "gradeid") continue;
                        if (dc.ColumnName.ToLower() == "pf_flag") continue;
                        if (dc.ColumnName.ToLower() == "esic_flag") continue;
                        if (dc.ColumnName.ToLower() == "sex") continue;
                        if (dc.ColumnName.ToLower() == "lab_flag") continue;
                        if (dc.ColumnName.ToLower() == "state_id") continue;
                        if (dc.ColumnName.ToLower() == "wklyoff") continue;
                        // Left and resignation dates appear only when their print flags are set.
                        if (objEmployeeCTC.PrintLeftDate == false && dc.ColumnName.ToLower() == "do_left") continue;
                        if (objEmployeeCTC.PrintResigDate == false && dc.ColumnName.ToLower() == "do_resign") continue;
                        // Column names are matched to captions case-insensitively, and the first
                        // match is taken. A column with no caption is dropped, so it adds nothing
                        // to the group width.
                        PageField ObjPageField = lstPageFieldCaption.Where(a => a.FieldName.ToLower() == dc.ColumnName.ToLower()).FirstOrDefault();
                        if (dc.ColumnName.ToLower() == "do_birth" || dc.ColumnName.ToLower() == "do_join" || dc.ColumnName.ToLower() == "do_resign" || dc.ColumnName.ToLower() == "do_left")
                        {
                            if (ObjPageField != null)
                                lstEmp_Details.Add(ObjPageField);
                        }
                        else
                        {
                            if (ObjPageField != null)
                                lstEmp_Details.Add(ObjPageField);
                        }
                    }

                    // The width counts only captioned columns. For example, if dtEmp has emp_code,
                    // emp_name, do_join and dept and only emp_name and do_join have captions, the
                    // colspan is 2.
                    sbMainHeader.Append(string.Concat("<th class='text-center' colspan='", lstEmp_Details.Count, "'>Employee Details</th>"));
                    // empDetailCnt is shared with the rest of the class, and the first-row cells
                    // are written by SetEmptyTh using the same count.
                    empDetailCnt = lstEmp_Details.Count;
                    SetEmptyTh(sb, empDetailCnt, "Employee Details");
                    dictPageFields.Add("emp_details", lstEmp_Details);
                }

                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName == "@@allowance"))
                {
                    var t = lstSalAllowances;
                    // If the allowance list is null or empty, the whole group is skipped, and
                    // allowanceCnt keeps whatever value it held before.
                    if (t != null)
                    {
                        if (t.Count > 0)
                        {
                            var dtPageFieldAllowances = lstAllowancePageFields;
                            var allowanceColumns = dtAllowances.Columns;
                            // Only page fields that have a matching column in dtAllowances are
                            // kept, and then emp_code is removed by exact name.
                            dtPageFieldAllowances = dtPageFieldAllowances.Where(x => allowanceColumns.Contains(x.FieldName)).ToList();
                            var lstAllowance_PageFieldCaption = dtPageFieldAllowances.Where(x => x.FieldName != "emp_code").ToList();
                            // New Basic goes in at index 0 of both the caption list and the
                            // caller's salary column list, so the two lists start with the same
                            // entry.
                            lstAllowance_PageFieldCaption.Insert(0, new PageField { FieldId = 0, FieldName = "new_basic", FieldCaption = "New Basic" });
                            t.Insert(0, new SalaryColumn { col_code = "new_basic", col_name = "New Basic" });
                            // The width is read after the insert, so three allowances give a
                            // colspan of 4.
                            sbMainHeader.Append(string.Concat("<th class='text-center'  colspan='", (t.Count), "'>Allowances</th>"));
                            allowanceCnt = t.Count;
                            SetEmptyTh(sb, allowanceCnt, "Allowances");

                            dictPageFields.Add("allowance", lstAllowance_PageFieldCaption);

                            dictSalaryCols.Add("SalaryColumn_Allowance", t);
                        }
                    }
                }

                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@total_gross"))
                {
                    var lstTotalGross = new List<PageField>();
                    // A single-column section has a fixed field name and caption, and the caption
                    // appears as a plain cell in both header rows.
                    PageField ts = new PageField { FieldId = 0, FieldName = "total_gross", FieldCaption = "Total Gross" };
                    lstTotalGross.Add(ts);
                    sb.Append("<th  class='text-center' >" + lstTotalGross.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center' >" + lstTotalGross.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("total_gross", lstTotalGross);
                }

                // When ExcludeDeductions is set, both the deduction group and the total-deduction
                // column are suppressed.
                if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@deduction") && !objEmployeeCTC.ExcludeDeductions)
                {
                    var d = lstSalDeductions;
                    if (d != null)
                    {
                        if (d.Count > 0)
                        {
                            var dtPageFieldDeductions = lstDeductionPageFields;
                            var deductionColumns = dtDeductions.Columns;
                            dtPageFieldDeductions = dtPageFieldDeductions.Where(x => deductionColumns.Contains(x.FieldName)).ToList();
                            var lstDed_PageFieldCaption = dtPageFieldDeductions.Where(x => x.FieldName != "emp_code").ToList();
                            // The width comes from the salary deduction list, not from the
                            // filtered caption list, and no New Basic column is added here.
                            sbMainHeader.Append(string.Concat("<th class='text-center' colspan='", (d.Count), "'>Deductions</th>"));
                            deductionCnt = d.Count;
                            SetEmptyTh(sb, deductionCnt, "Deductions");

                            dictPageFields.Add("deduction", lstDed_PageFieldCaption);

                            dictSalaryCols.Add("SalaryColumn_Deduction", d);

                        }
                    }
                }


                if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@total_deduction") && !objEmployeeCTC.ExcludeDeductions)
                {
                    var lstTotalDeduction = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "total_deduction", FieldCaption = "TOTAL DEDUCTION" };
                    lstTotalDeduction.Add(ts);
                    sb.Append("<th  class='text-center' >" + lstTotalDeduction.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center' >" + lstTotalDeduction.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("total_deduction", lstTotalDeduction);
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@monthly_take_home"))
                {
                    var lstMTH = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "monthly_take_home", FieldCaption = "Monthly Take Home" };
                    lstMTH.Add(ts);
                    sb.Append("<th  class='text-center' >" + lstMTH.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center' >" + lstMTH.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("monthly_take_home", lstMTH);
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@yearly_gross"))
                {
                    var lstYG = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "yearly_gross", FieldCaption = "Yearly Gross" };
                    lstYG.Add(ts);
                    sb.Append("<th  class='text-center' >" + lstYG.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center' >" + lstYG.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("yearly_gross", lstYG);
                }
                if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@variable"))
                {
                    var v = lstSalVariables;
                    if (v != null)
                    {
                        if (v.Count > 0)
                        {
                            var dtPageFieldVariables = lstVariablePageFields;
                            var variableColumns = dtVariables.Columns;
                            dtPageFieldVariables = dtPageFieldVariables.Where(x => variableColumns.Contains(x.FieldName)).ToList();
                            var lstVar_PageFieldCaption = dtPageFieldVariables.Where(x => x.FieldName != "emp_code").ToList();

                            // Variables follow the deduction pattern: captions are filtered to
                            // columns in dtVariables, and the width comes from the salary variable
                            // list.
                            sbMainHeader.Append(string.Concat("<th class='text-center'  colspan='", (v.Count), "' >Variables</th>"));
                            variableCnt = v.Count;
                            SetEmptyTh(sb, variableCnt, "Variables");

                            dictPageFields.Add("variable", lstVar_PageFieldCaption);

                            dictSalaryCols.Add("SalaryColumn_Variable", v);
                        }
                    }
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@reimbursement"))
                {
                    ReimMasterManager objReimMaster = new ReimMasterManager(objSpineUserIdentity);

                    // A null or empty reimbursement table skips the group, and reimCnt is then
                    // left unchanged.
                    if (dtReimAmt != null)
                    {
                        if (dtReimAmt.Rows.Count > 0)
                        {
                            // These columns are removed from the caller's table. The table must
                            // contain all three, because Columns.Remove throws ArgumentException
                            // for a missing name.
                            dtReimAmt.Columns.Remove("emp_code");
                            dtReimAmt.Columns.Remove("amt");
                            dtReimAmt.Columns.Remove("round_to");

                            DataView view = new DataView(dtReimAmt);
                            // ToTable with distinct set keeps one row per col_name. For example,
                            // two employees who each have Fuel and Phone rows give 4 rows, which
                            // reduce to 2 distinct names and a colspan of 2.
                            DataTable distinctValues = view.ToTable(true, "col_name");

                            reimCnt = distinctValues.Rows.Count;

                            sbMainHeader.Append(string.Concat("<th class='text-center'  colspan='", reimCnt, "' >Reimbursement</th>"));
                            SetEmptyTh(sb, reimCnt, "Reimbursement");

                            List<PageField> LstReimPageField = new List<PageField>();
                            foreach (DataRow item in distinctValues.Rows)
                            {
                                // FieldName is trimmed for matching, while the caption keeps the
                                // raw text.
                                LstReimPageField.Add(new PageField { FieldId = 0, FieldName = item["col_name"].ToString().Trim(), FieldCaption = item["col_name"].ToString() });
                            }

                            dictPageFields.Add("reimbursement", LstReimPageField);
                        }
                    }
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@outside_payroll_benefits"))
                {
                    var lstOutBenefit = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "outside_payroll_benefits", FieldCaption = "Outside Payroll Benefits" };
                    lstOutBenefit.Add(ts);
                    sb.Append("<th  class='text-center'>" + lstOutBenefit.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center'>" + lstOutBenefit.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("outside_payroll_benefits", lstOutBenefit);
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@cost_to_company_pa"))
                {
                    var lstCTCPA = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "cost_to_company_pa", FieldCaption = "Cost To Company PA" };
                    lstCTCPA.Add(ts);
                    sb.Append("<th  class='text-center'>" + lstCTCPA.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center'>" + lstCTCPA.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("cost_to_company_pa", lstCTCPA);
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@cost_to_company_pm"))
                {
                    var lstCTCPM = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "cost_to_company_pm", FieldCaption = "Cost To Company PM" };
                    lstCTCPM.Add(ts);
                    sb.Append("<th  class='text-center'>" + lstCTCPM.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center'>" + lstCTCPM.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("cost_to_company_pm", lstCTCPM);
                }
                if (objEmployeeCTC.MacroTemplates.Any(c => c.MacroName.ToLower() == "@@notes"))
                {
                    var lstNotes = new List<PageField>();
                    PageField ts = new PageField { FieldId = 0, FieldName = "notes", FieldCaption = "Notes" };
                    lstNotes.Add(ts);
                    sb.Append("<th  class='text-center'>" + lstNotes.FirstOrDefault().FieldCaption + "</th>");
                    sbMainHeader.Append("<th  class='text-center'>" + lstNotes.FirstOrDefault().FieldCaption + "</th>");
                    dictPageFields.Add("notes", lstNotes);
                }
                // The group row ends here. Each section added a number of cells equal to its
                // recorded count, or one cell if it is a single-column section.
                sb.Append("</tr></thead>");
                sbMainHeader.Append("</tr>");

                // The sub-header row must visit sections in the same order as the group row, so
                // each column caption sits under its group. Any reordering above must be repeated
                // here.
                sbHeader.Append("<tr class='text-center tblSubHeader' style='font-weight:bolder;'>");

                if (dictPageFields.ContainsKey("emp_details"))
                {
                    // Employee details and reimbursements pass their page field list, while
                    // allowances, deductions and variables pass their salary column list instead.
                    BuildCTC_HTMLTabularBlock("tr", false, sbHeader, dictPageFields["emp_details"],
                        null, false, null);
                }

                if (dictSalaryCols.ContainsKey("SalaryColumn_Allowance"))
                    BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false,
                        dictSalaryCols["SalaryColumn_Allowance"]);

                // An empty cell keeps the sub-header row the same width as the group row under
                // each single-column section.
                if (dictPageFields.ContainsKey("total_gross")) sbHeader.Append("<td></td>");

                if (dictSalaryCols.ContainsKey("SalaryColumn_Deduction"))
                    BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false,
                        dictSalaryCols["SalaryColumn_Deduction"]);

                if (dictPageFields.ContainsKey("total_deduction")) sbHeader.Append("<td></td>");

                if (dictPageFields.ContainsKey("monthly_take_home")) sbHeader.Append("<td></td>");
                if (dictPageFields.ContainsKey("yearly_gross")) sbHeader.Append("<td></td>");


                if (dictSalaryCols.ContainsKey("SalaryColumn_Variable"))
                    BuildCTC_HTMLTabularBlock("tr", false, sbHeader, null, null, false,
                        dictSalaryCols["SalaryColumn_Variable"]);

                // Reimbursements have no salary column list, so their sub-header cells come from
                // the distinct col_name fields built above.
                if (dictPageFields.ContainsKey("reimbursement"))
                {
                    BuildCTC_HTMLTabularBlock("tr", false, sbHeader, dictPageFields["reimbursement"],
                        null, false, null);
                }

                if (dictPageFields.ContainsKey("outside_payroll_benefits")) sbHeader.Append("<td></td>");
                if (dictPageFields.ContainsKey("cost_to_company_pa")) sbHeader.Append("<td></td>");
                if (dictPageFields.ContainsKey("cost_to_company_pm")) sbHeader.Append("<td></td>");
                if (dictPageFields.ContainsKey("notes")) sbHeader.Append("<td></td>");


                sbHeader.Append("</tr>");

                // The sub-header row is appended after the closing thead, and sbHeader still holds
                // the same markup for other code in the class.
                sb.Append(sbHeader);
            }
            // The returned keys match the sections that were emitted. Salary column lists are not
            // returned, and the caller sees the allowance changes only through its own list.
            return dictPageFields;
        }

    }
}
