/*
 * Renders a month-wise arrear breakdown as an HTML table string for a salary slip. Allowance
 * entries come first, with their own heading row, detail rows and a bold total row. Deduction
 * entries follow in the same layout. A net salary row then subtracts the deduction totals from the
 * allowance totals for the paid, payable and difference columns. A last row holds the net
 * difference, rounded to two decimals and passed to a shared number-to-words routine with the
 * currency's unit names. The running totals build up while the detail rows are written, so the
 * total and net rows depend on the loops running first.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Web;
#endregion
#region Project Specifics.
using DaldeNix.BO;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using SylaTec;
using DraroTro.DAL;
using SpinePayCommon.DAL;
using System.Net.Mail;
using System.Net.Mime;
using Microsoft.VisualBasic;
#endregion

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region Get Salary Slip
        /// <summary>
        /// Builds the markup in one pass over a StringBuilder and returns it. The three lists must
        /// be non-null because their Count is read at once. A heading object is only read when its
        /// list has entries. An empty or null PaidHead, payableHead or DiffrenceHead drops that
        /// header cell and every matching amount cell in that section.
        /// </summary>
        private string TableBuilderMonthWiseArrear(List<MonthwiseSalaryAmount> lstAllowanceAmtArrear, MonthwiseSalaryHeading allowanceSalaryHeadingArrear,
                                    List<MonthwiseSalaryAmount> lstDeductionAmtArrear, MonthwiseSalaryHeading deductionSalaryHeadingArrear,
                                    List<MonthwiseSalaryAmount> lstVariableAmtArrear, MonthwiseSalaryHeading variableSalaryHeadingArrear, Currency currency, int RoundNetSalary)
        {
            // The counters iAllce, iDed and iVar hold the last valid index of their lists, so -1
            // means the list is empty. tbleMrgn only chooses the table-layout style further down.
            int iMax = 0, iAllce = 0, iDed = 0, iVar = 0, tbleMrgn = 2;
            double Paid = 0,dPaid = 0,dAmt = 0,var = 0; double PayableAmt = 0, dPayable = 0;
            double DiffrenceAmt = 0, dDiffrence = 0;
            double netPaid = 0, netPayableAmt = 0, netDiffrenceAmt = 0;
            // These are grid classes for the cells. The wide defaults stay in place unless
            // allowances, deductions and variable entries all have items.
            string allw = "col-md-10", ded = "col-md-10", variable = "col-md-10", allwRow = "col-md-2", dedRow = "col-md-2", varRow = "col-md-2";
            // Counts are taken before the regrouping below. GroupBy followed by SelectMany keeps
            // every item, so these indices stay valid. An empty list gives -1, and the loop over
            // it then never runs.
            iAllce = lstAllowanceAmtArrear.Count - 1;
            iDed = lstDeductionAmtArrear.Count - 1;
            iVar = lstVariableAmtArrear.Count - 1;
            
            // Regroups entries so rows sharing a Col_name sit next to each other. Names are
            // ordered by their first appearance, and the original order is kept within each name.
            // For example, Basic/Jan, HRA/Jan, Basic/Feb becomes Basic/Jan, Basic/Feb, HRA/Jan.
            lstAllowanceAmtArrear = lstAllowanceAmtArrear.GroupBy(a => a.Col_name).SelectMany(g => g).ToList();
            lstDeductionAmtArrear = lstDeductionAmtArrear.GroupBy(a => a.Col_name).SelectMany(g => g).ToList();
            lstVariableAmtArrear = lstVariableAmtArrear.GroupBy(a => a.Col_name).SelectMany(g => g).ToList();
           
            // Only when all three lists have entries does the table switch to the narrower classes
            // and automatic layout. Otherwise it keeps fixed layout with the wide classes.
            if (iAllce >= 0 && iDed >= 0 && iVar >= 0)
            {
                tbleMrgn = 6; allw = "col-md-3"; ded = "col-md-3"; variable = "col-md-3"; allwRow = "col-md-1"; dedRow = "col-md-1"; varRow = "col-md-1";
            }
            iMax = iAllce + iDed + iVar;
            StringBuilder sooutStr = new StringBuilder();
            // tbleMrgn can only be 6 after the check above, so here it works purely as a flag for
            // auto versus fixed layout.
            sooutStr.Append("<table class='table table-bordered tb-outborder' style='table-layout: " + ((tbleMrgn == 6) ? "auto" : "fixed") + ";'>");
            // head
            sooutStr.Append("<thead>");
            sooutStr.Append("<tr>");
            // Allowance header cells are written only when there is at least one allowance. The
            // header row itself is always emitted, and it is empty when the list is empty.
            if (iAllce >= 0)
            {
                sooutStr.Append("<th>");
                sooutStr.Append(allowanceSalaryHeadingArrear.Month_Head);
                sooutStr.Append("</th>");
                sooutStr.Append("<th>");
                sooutStr.Append(allowanceSalaryHeadingArrear.Year_Head);
                sooutStr.Append("</th>");
                sooutStr.Append("<th>");
                sooutStr.Append(allowanceSalaryHeadingArrear.ParticularsHead);
                sooutStr.Append("</th>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.PaidHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(allowanceSalaryHeadingArrear.PaidHead);
                    sooutStr.Append("</th>");
                }
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.payableHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(allowanceSalaryHeadingArrear.payableHead);
                    sooutStr.Append("</th>");
                }
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.DiffrenceHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(allowanceSalaryHeadingArrear.DiffrenceHead);
                    sooutStr.Append("</th>");
                }
            }
            sooutStr.Append("</tr>");
            sooutStr.Append("</thead>");
            // body
            sooutStr.Append("<tbody>");
            // Each allowance entry gives one row: month, year and name, then only the amount
            // columns whose heading text is set.
            for (int i = 0; i <= iAllce; i++)
            {
                sooutStr.Append("<tr>");
                if (iAllce >= i)
                {
                    sooutStr.Append("<td class='" + allw + "'>");
                    sooutStr.Append(lstAllowanceAmtArrear[i].mnth);
                    sooutStr.Append("</td>");

                    sooutStr.Append("<td class='" + allw + "'>");
                    sooutStr.Append(lstAllowanceAmtArrear[i].year);
                    sooutStr.Append("</td>");

                    sooutStr.Append("<td class='" + allw + "'>");
                    sooutStr.Append(lstAllowanceAmtArrear[i].Col_name);
                    sooutStr.Append("</td>");
                    if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.PaidHead))
                    {
                        sooutStr.Append("<td class='" + allwRow + " text-right'>");
                        // Each amount is turned into a string and parsed back with Visual Basic's
                        // Val, which yields 0 for text that does not start with a number. Positive
                        // values print with two decimals, so 1250 shows as 1250.00. Zero and
                        // negative values use the other pattern.
                        sooutStr.Append(string.Format((Conversion.Val(lstAllowanceAmtArrear[i].PaidAmount.ToString()) > 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstAllowanceAmtArrear[i].PaidAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.payableHead))
                    {
                        sooutStr.Append("<td class='" + allwRow + " text-right'>");
                        sooutStr.Append(string.Format((Conversion.Val(lstAllowanceAmtArrear[i].PayableAmount.ToString()) >0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstAllowanceAmtArrear[i].PayableAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.DiffrenceHead))
                    {
                        sooutStr.Append("<td class='" + allwRow + " text-right'>");
                        // The difference column tests for non-zero rather than positive. A
                        // negative difference such as -40 therefore still prints as -40.00, and
                        // only zero falls to the other pattern.
                        sooutStr.Append(string.Format((Conversion.Val(lstAllowanceAmtArrear[i].DiffrenceAmount.ToString()) != 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstAllowanceAmtArrear[i].DiffrenceAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    // Totals build up for every entry whether or not its column is shown, so the
                    // net row below still includes amounts from hidden columns. With paid amounts
                    // of 1000 and 500, netPaid reaches 1500.
                    netPaid += Conversion.Val(lstAllowanceAmtArrear[i].PaidAmount.ToString());
                    netPayableAmt += Conversion.Val(lstAllowanceAmtArrear[i].PayableAmount.ToString());
                    netDiffrenceAmt += Conversion.Val(lstAllowanceAmtArrear[i].DiffrenceAmount.ToString());
                }
                sooutStr.Append("</tr>");
            }
            // total amount value
            sooutStr.Append("<tr class='font-bold'>");
            // The allowance total row follows the same visibility rules as the header. The label
            // goes in the third cell, under the particulars column.
            if (iAllce >= 0)
            {
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append("");
                sooutStr.Append("</td>");
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append("");
                sooutStr.Append("</td>");
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append(" Total : ");
                sooutStr.Append("</td>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.PaidHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(netPaid) > 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(netPaid)));
                    sooutStr.Append("</td>");
                }
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.payableHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(netPayableAmt) >0) ? "{0:0.00}" : "{0:.}", Conversion.Val(netPayableAmt)));
                    sooutStr.Append("</td>");
                }
                if (!string.IsNullOrEmpty(allowanceSalaryHeadingArrear.DiffrenceHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(netDiffrenceAmt) != 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(netDiffrenceAmt)));
                    sooutStr.Append("</td>");
                }
            }
            sooutStr.Append("</tr>");


            // head
            sooutStr.Append("<tr>");
            // The deduction block reuses the table's columns. Its heading row leaves the month,
            // year and particulars cells blank and shows only the deduction amount headings.
            if (iDed >= 0)
            {
                sooutStr.Append("<th>");
                sooutStr.Append("");
                sooutStr.Append("</th>");
                sooutStr.Append("<th>");
                sooutStr.Append("");
                sooutStr.Append("</th>");
                sooutStr.Append("<th>");
                sooutStr.Append("");
                sooutStr.Append("</th>");
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.PaidHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(deductionSalaryHeadingArrear.PaidHead);
                    sooutStr.Append("</th>");
                }
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.payableHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(deductionSalaryHeadingArrear.payableHead);
                    sooutStr.Append("</th>");
                }
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.DiffrenceHead))
                {
                    sooutStr.Append("<th class='text-right'>");
                    sooutStr.Append(deductionSalaryHeadingArrear.DiffrenceHead);
                    sooutStr.Append("</th>");
                }
            }
            sooutStr.Append("</tr>");
            // Deduction rows use the same layout and sign-based formatting as allowance rows. They
            // use the ded and dedRow classes and add into dPaid, dPayable and dDiffrence, which
            // the net row subtracts later.
            for (int i = 0; i <= iDed; i++)
            {
                sooutStr.Append("<tr>");
                if (iDed >= i)
                {
                    sooutStr.Append("<td class='" + ded + "'>");
                    sooutStr.Append(lstDeductionAmtArrear[i].mnth);
                    sooutStr.Append("</td>");

                    sooutStr.Append("<td class='" + ded + "'>");
                    sooutStr.Append(lstDeductionAmtArrear[i].year);
                    sooutStr.Append("</td>");

                    sooutStr.Append("<td class='" + ded + "'>");
                    sooutStr.Append(lstDeductionAmtArrear[i].Col_name);
                    sooutStr.Append("</td>");
                    if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.PaidHead))
                    {
                        sooutStr.Append("<td class='" + dedRow + " text-right'>");
                        sooutStr.Append(string.Format((Conversion.Val(lstDeductionAmtArrear[i].PaidAmount.ToString()) > 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstDeductionAmtArrear[i].PaidAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.payableHead))
                    {
                        sooutStr.Append("<td class='" + dedRow + " text-right'>");
                        sooutStr.Append(string.Format((Conversion.Val(lstDeductionAmtArrear[i].PayableAmount.ToString()) > 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstDeductionAmtArrear[i].PayableAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.DiffrenceHead))
                    {
                        sooutStr.Append("<td class='" + dedRow + " text-right'>");
                        sooutStr.Append(string.Format((Conversion.Val(lstDeductionAmtArrear[i].DiffrenceAmount.ToString()) != 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(lstDeductionAmtArrear[i].DiffrenceAmount.ToString())));
                        sooutStr.Append("</td>");
                    }
                    dPaid += Conversion.Val(lstDeductionAmtArrear[i].PaidAmount.ToString());
                    dPayable += Conversion.Val(lstDeductionAmtArrear[i].PayableAmount.ToString());
                    dDiffrence += Conversion.Val(lstDeductionAmtArrear[i].DiffrenceAmount.ToString());
                }
                sooutStr.Append("</tr>");
            }
            // total amount value
            sooutStr.Append("<tr class='font-bold'>");
            // Deduction totals follow the same sign rules. Paid and payable print with two
            // decimals only when positive, and the difference does so whenever it is non-zero.
            if (iDed >= 0)
            {
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append("");
                sooutStr.Append("</td>");
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append("");
                sooutStr.Append("</td>");
                sooutStr.Append("<td class='text-right'>");
                sooutStr.Append(" Total : ");
                sooutStr.Append("</td>");
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.PaidHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(dPaid) > 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(dPaid)));
                    sooutStr.Append("</td>");
                }
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.payableHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(dPayable) >0) ? "{0:0.00}" : "{0:.}", Conversion.Val(dPayable)));
                    sooutStr.Append("</td>");
                }
                if (!string.IsNullOrEmpty(deductionSalaryHeadingArrear.DiffrenceHead))
                {
                    sooutStr.Append("<td class='text-right'>");
                    sooutStr.Append(string.Format((Conversion.Val(dDiffrence) != 0) ? "{0:0.00}" : "{0:.}", Conversion.Val(dDiffrence)));
                    sooutStr.Append("</td>");
                }
            }
            sooutStr.Append("</tr>");

            // Total amount value
            sooutStr.Append("<tr class='font-bold'>");
            sooutStr.Append("<td class='text-right'>");
            sooutStr.Append("");
            sooutStr.Append("</td>");
            sooutStr.Append("<td class='text-right'>");
            sooutStr.Append("");
            sooutStr.Append("</td>");
            sooutStr.Append("<td class='text-right'>");
            sooutStr.Append("NET SALARY : ");
            sooutStr.Append("</td>");
            sooutStr.Append("<td class='text-right'>");
            // When net is not positive, for example because deductions exceed allowances, it still
            // prints with two decimals. A result of -150 prints as "-150.00" and 0 prints as "0.00".
            sooutStr.Append(string.Format("{0:0.00}", Conversion.Val((netPaid-dPaid))));
            sooutStr.Append("</td>");
            sooutStr.Append("<td class='text-right'>");
            sooutStr.Append(string.Format("{0:0.00}", Conversion.Val((netPayableAmt-dPayable))));
            sooutStr.Append("</td>");
            sooutStr.Append("<td class='text-right'>");
            sooutStr.Append(string.Format("{0:0.00}", Conversion.Val((netDiffrenceAmt-dDiffrence))));
            sooutStr.Append("</td>");
            sooutStr.Append("</tr>");

            // The net difference is rounded by formatting it to two decimals and parsing it back,
            // so 1234.567 becomes 1234.57 before it is turned into words. Both the format and the
            // parse use the current culture.
            double x = Convert.ToDouble(string.Format("{0:0.00}", (Conversion.Val(netDiffrenceAmt) - Conversion.Val(dDiffrence))));
            sooutStr.Append("<tr class='font-bold'>");
            // The words cell spans six columns. It holds whatever ConvertNumberToWord returns for
            // the rounded value, the currency id and the currency's two unit names.
            sooutStr.Append("<td colspan='6'>");
            sooutStr.Append(SylaTec.CommonFunctions.ConvertNumberToWord(currency.CurrencyId, x, currency.RupeeUnitName, currency.PaisaUnitName));
            sooutStr.Append("</td>");
            sooutStr.Append("</tbody>");
            sooutStr.Append("</table>");
            // The result is a table fragment to embed in a larger page, not a complete HTML
            // document.
            return sooutStr.ToString();
        }
        #endregion
    }
}
