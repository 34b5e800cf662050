/*
 * Builds one HTML table row that carries the totals for a salary structure table. The row opens
 * with a bold "Total" label, then adds cells section by section in a fixed order, but only for
 * sections whose macro appears in the employee's MacroTemplates. Allowance, deduction, variable
 * and reimbursement totals are built by passing the same builder to SetTabularBodyNew with its
 * last flag set to true. Single summary figures come from dicSumColumn and are printed with
 * formatData. Any such figure whose key is absent from dicSumColumn produces no cell.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DraroTro.BO.Salary;
using DaldeNix.DAL;
using System.Linq;
using SpinePayCommon.BO;
using SpineDBHelper;
using SpineEssData;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using System.Linq.Expressions;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        private StringBuilder SetTotalRow(EmployeeCTC objEmployeeCTC, StringBuilder sbTotalRow,
            List<PageField> All_Allowances, List<PageField> lstPageField_Allowances,
            List<PageField> All_Deductions, List<PageField> lstPageField_Deduction,
            List<PageField> All_Variables, List<PageField> lstPageField_Variables,
            List<PageField> All_Reimbursement,
            Dictionary<string, double> dicSumColumn)
        {
            // The builder passed in is replaced by a new one, so its contents are dropped, and
            // callers must use the returned builder.
            sbTotalRow = new StringBuilder();
            sbTotalRow.Append("<tr>");
            sbTotalRow.Append("<td class='text-center'><b>Total</b></td>");
            // Macro names are lower-cased before the compare, so a template entry such as
            // "@@Emp_Details" still matches.
            if (dicSumColumn.ContainsKey("emp_details") && objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@emp_details"))  //emp details
            {
                // The emp_details entry holds a column count for the employee detail block. The
                // count goes through ToString before parsing, so the loop bound is a double.
                double rowSpanValue = double.Parse(dicSumColumn["emp_details"].ToString());

                // The "Total" label already fills the first column of the block, so every pass but
                // the first adds an empty cell. With a count of 3, the label plus two empty cells
                // span three columns.
                for (int i = 0; i < rowSpanValue; i++)
                {
                    if (i == 0)
                    {
                    }
                    else
                    {
                        sbTotalRow.Append("<td></td>");
                    }
                }
            }
            // The order of these blocks fixes the order of the cells in the row, and no step here
            // checks it against any other row.
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@allowance"))    //emp allowance
            {
                // A section is skipped when its field list is null, even if its macro is present.
                if (All_Allowances != null)
                {
                    SetTabularBodyNew(objEmployeeCTC.MacroTemplates, "@@allowance", "tr", false, sbTotalRow, All_Allowances, lstPageField_Allowances, dicSumColumn, true);
                }
            }
            // A scalar total needs both its macro and its key in dicSumColumn; if either is
            // missing, the row has one cell fewer.
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@total_gross") && dicSumColumn.ContainsKey("total_gross"))   //total_gross
            {
                // Every scalar total is formatted with the same formatData arguments, so all of
                // them share one number format.
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["total_gross"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@deduction"))    //emp deduction
            {
                if (All_Deductions != null)
                {
                    SetTabularBodyNew(objEmployeeCTC.MacroTemplates, "@@deduction", "tr", false, sbTotalRow, All_Deductions, lstPageField_Deduction, dicSumColumn, true);
                }
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@total_deduction") && dicSumColumn.ContainsKey("total_deduction")) //total_deduction
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["total_deduction"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@monthly_take_home") && dicSumColumn.ContainsKey("monthly_take_home"))  //monthly_take_home
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["monthly_take_home"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@yearly_gross") && dicSumColumn.ContainsKey("yearly_gross"))   //yearly_gross
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["yearly_gross"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@variable"))   //variable
            {
                if (All_Variables != null)
                {
                    SetTabularBodyNew(objEmployeeCTC.MacroTemplates, "@@variable", "tr", false, sbTotalRow, All_Variables, lstPageField_Variables, dicSumColumn, true);
                }
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@reimbursement"))    //emp Reimbursement
            {
                if (All_Reimbursement != null)
                {
                    // Unlike the other sections, reimbursement passes null in place of a
                    // page-field list.
                    SetTabularBodyNew(objEmployeeCTC.MacroTemplates, "@@reimbursement", "tr", false, sbTotalRow, All_Reimbursement, null, dicSumColumn, true);
                }
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@outside_payroll_benefits") && dicSumColumn.ContainsKey("outside_payroll_benefits"))  //outside_payroll_benefits
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["outside_payroll_benefits"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@cost_to_company_pa") && dicSumColumn.ContainsKey("cost_to_company_pa")) //cost_to_company_pa
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["cost_to_company_pa"], 11, "", true, 133) + "</td>");
            }
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@cost_to_company_pm") && dicSumColumn.ContainsKey("cost_to_company_pm")) //cost_to_company_pm
            {
                sbTotalRow.Append("<td class='text-right'>" + objSalarySlipDB.formatData(dicSumColumn["cost_to_company_pm"], 11, "", true, 133) + "</td>");
            }
            // The notes key only has to be present; its value is never printed, and the cell stays
            // empty.
            if (objEmployeeCTC.MacroTemplates.Any(x => x.MacroName.ToLower() == "@@notes") && dicSumColumn.ContainsKey("notes")) //notes
            {
                sbTotalRow.Append("<td></td>");
            }
            sbTotalRow.Append("</tr>");
            return sbTotalRow;
        }
    }
}
