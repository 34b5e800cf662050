/*
 * Fetches payslip data through a report writer and renders salary amounts as HTML table markup for
 * a payslip web page. GetSalarySlipData_ReportWriter picks how to build its ReportWriterDB from
 * class fields, and for a yearly payslip it runs two queries and joins their results column-wise.
 * TableBuilderSingle renders one salary group as its own table and can embed rows produced by
 * TableBuilderSingleNetPay, while TableBuilderAll lays allowances, deductions and variables side
 * by side and adds its own net pay rows. Both net pay paths take summed allowance NormalAmount
 * minus summed deduction NormalAmount, round it with CommonFunctions.RoundOffNetSalary and spell
 * it out with ConvertNumberToWord.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SylaTec;
using PelriZa;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.DAL.ReportWriter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using static SylaTec.CommonFunctions;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region methods

        #region method to get salary slip data from report writer
        /// <summary>
        /// Returns the report data as a DataTable, or null when a yearly query yields no table,
        /// when the page field list is null, or when anything throws. For a yearly payslip,
        /// objFilterAndFields is changed in place: PageFieldList is put back afterwards, but the
        /// two BaseOnMaster flags keep the values set for the second query. errMsg is passed by
        /// reference to every report writer call.
        /// </summary>
        public DataTable GetSalarySlipData_ReportWriter(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, bool BasedOnMasterActual, ref string errMsg, bool UnpaidAmount = false)
        {
            try
            {
                DataTable dt = null;

                ReportWriterDB objReportWriterDB = null;

                // The choice of constructor decides where the data comes from: provider and
                // database type when the flag is set, otherwise the company code.
                if (genratePaySlipforHRMS)
                {
                    #region get data from local table for HRMS (bypass reportwriter code)
                    // get data from local table for HRMS
                    objReportWriterDB = new ReportWriterDB(mProvider, dbType);
                    #endregion
                }
                else
                {
                    // get data from report writer 
                    objReportWriterDB = new ReportWriterDB(mCompanyCode);
                }
                
                // Yearly payslips split the requested fields into two groups, because salary
                // columns and other columns are read under different master settings.
                if (objFilterAndFields.ReportFilters.GetYearlyPayslip)
                {
                    // seprating ADHOC Salary
                    var payList = objFilterAndFields.PageFieldList;
                    if (payList != null)
                    {
                        // ColType is compared case-insensitively, and a null ColType counts as an
                        // empty string, so it falls into the non-salary group.
                        var pageFieldListWithoutSalary = payList.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() != "SALARY").ToList();
                        var pageFieldListWithSalary = payList.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() == "SALARY").ToList();

                        DataTable dtWithoutSalary = null;
                        DataTable dtWithSalary = null;

                        // Non-salary columns are always read with BaseOnMasterActual true and
                        // BaseOnMasterLatest false, whatever the caller passed.
                        objFilterAndFields.ReportFilters.BaseOnMasterLatest = false;
                        objFilterAndFields.ReportFilters.BaseOnMasterActual = true;
                        objFilterAndFields.PageFieldList = pageFieldListWithoutSalary;
                        dtWithoutSalary = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);

                        // Salary columns follow the caller's BasedOnMasterActual, and Latest is
                        // always its opposite, so exactly one of the two flags is true.
                        objFilterAndFields.ReportFilters.BaseOnMasterLatest = !BasedOnMasterActual;
                        objFilterAndFields.ReportFilters.BaseOnMasterActual = BasedOnMasterActual;
                        objFilterAndFields.PageFieldList = pageFieldListWithSalary;
                        dtWithSalary = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
                        // Restores the caller's field list after both queries, so later use of
                        // objFilterAndFields sees every field again.
                        objFilterAndFields.PageFieldList = payList;
                        // The merge needs both results; if either query returns null, dt stays
                        // null and the method returns null.
                        if (dtWithoutSalary != null && dtWithSalary != null)
                        {
                            // Clone copies only the column layout of the non-salary table, with no
                            // rows. The salary columns are then appended after it, so a salary
                            // column whose name is already there throws and the catch returns
                            // null.
                            var clonedDt = dtWithoutSalary.Clone();
                            foreach (DataColumn dc in dtWithSalary.Columns)
                            {
                                clonedDt.Columns.Add(dc.ColumnName, dc.DataType);
                            }
                            var enum1 = dtWithoutSalary.AsEnumerable();
                            var enum2 = dtWithSalary.AsEnumerable();
                            // Zip pairs rows purely by position, so both queries must return
                            // employees in the same order. If one table has more rows, the extra
                            // rows are dropped: 10 non-salary rows and 8 salary rows give 8 merged
                            // rows.
                            var newData = enum1.Zip(enum2, (r1, r2) => r1.ItemArray.Concat(r2.ItemArray).ToArray());
                            foreach (var row in newData)
                            {
                                clonedDt.Rows.Add(row);
                            }
                            dt = clonedDt;
                        }
                    }
                }
                else
                {
                    // The non-yearly path uses one query with the caller's filters unchanged,
                    // passes true where the yearly path passes false, and forwards UnpaidAmount.
                    dt = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, true, UnpaidAmount);
                }

                return dt;
            }
            catch (Exception)
            {
                // Any exception is swallowed and turned into null, so callers must check for null
                // rather than expect an exception.
                return null;
            }
        }
        #endregion


        #region method to create data table to show in pay slip web page html for multiple data dynamically
        /// <summary>
        /// Builds a complete HTML table for one salary group. Columns are name, an optional gross
        /// column, the normal amount and an optional cumulative column; each optional column
        /// appears only when its heading text is non-empty. lstSalaryAmt must not be null, and an
        /// empty list gives a table with headers and, when isShowTotal is set, a total row of
        /// zeros.
        /// </summary>
        private string TableBuilderSingle(List<SalaryAmount> lstSalaryAmt, SalaryHeading salaryHeading, string netPayDisp, bool appendNetPay, bool isShowTotal = true)
        {
            double sumNormalAmount = 0, sumGrossAmount = 0, sumCumuAmount = 0;
            StringBuilder sbTable = new StringBuilder();
            sbTable.Append("<table class='table table-bordered'>");
            sbTable.Append("<thead>");
            sbTable.Append("<tr>");
            sbTable.Append("<th>");
            sbTable.Append(salaryHeading.Col_Head);
            sbTable.Append("</th>");
            // The same non-empty test on GrossHead and CumuHead is repeated in the header, body
            // and total rows, which keeps every row at the same cell count.
            if (!string.IsNullOrEmpty(salaryHeading.GrossHead))
            {
                sbTable.Append("<th class='text-right'>");
                sbTable.Append(salaryHeading.GrossHead);
                sbTable.Append("</th>");
            }
            sbTable.Append("<th class='text-right'>");
            sbTable.Append(salaryHeading.NormalHead);
            sbTable.Append("</th>");
            if (!string.IsNullOrEmpty(salaryHeading.CumuHead))
            {
                sbTable.Append("<th class='text-right'>");
                sbTable.Append(salaryHeading.CumuHead);
                sbTable.Append("</th>");
            }
            sbTable.Append("</tr>");
            sbTable.Append("</thead>");
            sbTable.Append("<tbody>");
            for (int i = 0; i < lstSalaryAmt.Count; i++)
            {
                sbTable.Append("<tr>");
                sbTable.Append("<td class='col-md-6'>");
                sbTable.Append(lstSalaryAmt[i].Col_name);
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(salaryHeading.GrossHead))
                {
                    sbTable.Append("<td class='col-md-2 text-right'>");
                    // Amounts go through Convert.ToString and then Conversion.Val, which reads the
                    // leading numeric part of the text, so a null amount counts as 0. A gross
                    // value above zero is shown with two decimals, and zero or a negative value
                    // uses the alternative "{0:.}" format instead.
                    sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstSalaryAmt[i].GrossAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstSalaryAmt[i].GrossAmount))));
                    sbTable.Append("</td>");
                }
                sbTable.Append("<td class='col-md-2 text-right'>");
                // The normal amount is always shown with two decimals, including zero and negative
                // values.
                sbTable.Append(string.Format("{0:0.00}", Conversion.Val(Convert.ToString(lstSalaryAmt[i].NormalAmount))));
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(salaryHeading.CumuHead))
                {
                    sbTable.Append("<td class='col-md-2 text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstSalaryAmt[i].CumuAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstSalaryAmt[i].CumuAmount))));
                    sbTable.Append("</td>");
                }
                // All three sums are kept for every row even when a column is hidden, but only
                // sums for visible columns are written in the total row.
                sumGrossAmount += Conversion.Val(Convert.ToString(lstSalaryAmt[i].GrossAmount));
                sumNormalAmount += Conversion.Val(Convert.ToString(lstSalaryAmt[i].NormalAmount));
                sumCumuAmount += Conversion.Val(Convert.ToString(lstSalaryAmt[i].CumuAmount));
                sbTable.Append("</tr>");
            }
            // The total label is the normal heading followed by " Total : ", for example "Earnings
            // Total : " if NormalHead is "Earnings".
            if (isShowTotal)
            {
                sbTable.Append("<tr class='font-bold'>");
                sbTable.Append("<td class='text-right'>");
                sbTable.Append(salaryHeading.NormalHead);
                sbTable.Append(" Total : ");
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(salaryHeading.GrossHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumGrossAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumGrossAmount)));
                    sbTable.Append("</td>");
                }
                sbTable.Append("<td class='text-right'>");
                sbTable.Append(string.Format("{0:0.00}", Conversion.Val(sumNormalAmount)));
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(salaryHeading.CumuHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumCumuAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumCumuAmount)));
                    sbTable.Append("</td>");
                }
                sbTable.Append("</tr>");
            }
            // netPayDisp is inserted as raw markup inside tbody, so it has to be complete tr rows
            // such as the output of TableBuilderSingleNetPay.
            if (appendNetPay)
            {
                sbTable.Append(netPayDisp);
            }
            sbTable.Append("</tbody>");
            sbTable.Append("</table>");
            return sbTable.ToString();
        }
        /// <summary>
        /// Returns two tr rows, not a full table, meant to be passed to TableBuilderSingle as
        /// netPayDisp. A null or empty list adds nothing to its sum, so only deductions give a
        /// negative net pay.
        /// </summary>
        private string TableBuilderSingleNetPay(List<SalaryAmount> lstAllowanceAmt, List<SalaryAmount> lstDeductionAmt, Currency currency, int RoundNetSalary)
        {
            double sumAllowanceAmount = 0, sumDeductionAmount = 0;
            if (lstAllowanceAmt != null && lstAllowanceAmt.Count > 0)
            {
                sumAllowanceAmount = lstAllowanceAmt.Sum(x => Conversion.Val(Convert.ToString(x.NormalAmount)));
            }

            if (lstDeductionAmt != null && lstDeductionAmt.Count > 0)
            {
                sumDeductionAmount = lstDeductionAmt.Sum(x => Conversion.Val(Convert.ToString(x.NormalAmount)));
            }
            // Formatting to "0.00" and parsing back rounds to two decimals. For example,
            // allowances 15000.505 and deductions 1200.25 give 13800.255, which is stored as about
            // 13800.26 before the rounding rule is applied.
            double NetAmt = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(sumAllowanceAmount) - Conversion.Val(sumDeductionAmount)));
            // RoundNetSalary is cast straight to CommonFunctions.RndOffNetSalary, so callers must
            // pass a value that matches that enum.
            NetAmt = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(CommonFunctions.RoundOffNetSalary(NetAmt, (CommonFunctions.RndOffNetSalary)RoundNetSalary))));
            StringBuilder sbTable = new StringBuilder();
            sbTable.Append("<tr class='font-bold'>");
            sbTable.Append("<td class='text-right'>Net Pay : </td>");
            sbTable.Append("<td class='text-right'>");
            sbTable.Append(string.Format("{0:0.00}", Conversion.Val(NetAmt)));
            sbTable.Append("</td>");
            sbTable.Append("</tr>");
            sbTable.Append("<tr class='font-bold'>");
            sbTable.Append("<td colspan='2'>");
            sbTable.Append("Net Pay : ");
            // The words row uses the same rounded NetAmt as the figure above it, so the number and
            // the words always agree.
            sbTable.Append(SylaTec.CommonFunctions.ConvertNumberToWord(currency.CurrencyId, NetAmt, currency.RupeeUnitName, currency.PaisaUnitName));
            sbTable.Append("</td>");
            sbTable.Append("</tr>");

            return sbTable.ToString();
        }


        /// <summary>
        /// Renders allowances, deductions and variables as side-by-side column groups in one table,
        /// with one body row per index up to the longest list. A group is shown only when its list
        /// is non-empty, and none of the three lists may be null. Net pay is allowances minus
        /// deductions only; variable amounts are listed but never enter the net pay or the total
        /// row.
        /// </summary>
        private string TableBuilderAll(List<SalaryAmount> lstAllowanceAmt, SalaryHeading allowanceSalaryHeading, List<SalaryAmount> lstDeductionAmt, SalaryHeading deductionSalaryHeading, List<SalaryAmount> lstVariableAmt, SalaryHeading variableSalaryHeading, Currency currency, int RoundNetSalary)
        {
            int maxAllCount = 0;
            int maxAllowanceCount = 0;
            int maxDeductionCount = 0;
            int maxVariableCount = 0;
            int colSpanNumNetPayWord = 2;
            double sumAllowanceAmount = 0, sumDeductionAmount = 0, sumVariableAmount = 0, sumAllowanceGrossAmount = 0, sumDeductionGrossAmount = 0, sumVariableGrossAmount = 0, sumAllowanceCumuAmount = 0, sumDeductionCumuAmount = 0, sumVariableCumuAmount = 0;
            string colVariable1 = "col-md-10"; // allowance head
            string colVariable2 = "col-md-10"; // deduction head
            string colVariable3 = "col-md-10"; // variable head
            string colVariable4 = "col-md-2";  // allowance values
            string colVariable5 = "col-md-2";  // deduction values
            string colVariable6 = "col-md-2";  // variable values
            // Each max index is Count - 1, so -1 marks an empty group and any value of 0 or more
            // means the group is shown. This convention drives every branch below.
            maxAllowanceCount = lstAllowanceAmt.Count - 1;
            maxDeductionCount = lstDeductionAmt.Count - 1;
            maxVariableCount = lstVariableAmt.Count - 1;
            // The base colspan for the words row equals the normal-layout column count: 6 for
            // three groups and 4 for any two, each group having a name and an amount. With one
            // group or none, the defaults stay at 2 and col-md-10/col-md-2.
            if (maxAllowanceCount >= 0 && maxDeductionCount >= 0 && maxVariableCount >= 0)
            {
                colSpanNumNetPayWord = 6;
                colVariable1 = "col-md-3";  // allowance head
                colVariable2 = "col-md-3";  // deduction head
                colVariable3 = "col-md-3";  // variable head
                colVariable4 = "col-md-1";  // allowance values
                colVariable5 = "col-md-1";  // deduction values
                colVariable6 = "col-md-1";  // variable values
            }
            else if (maxAllowanceCount >= 0 && maxDeductionCount >= 0)
            {
                colSpanNumNetPayWord = 4;
                colVariable1 = "col-md-4";  // allowance head
                colVariable2 = "col-md-4";  // deduction head
                colVariable3 = "col-md-0";  // variable head
                colVariable4 = "col-md-2";  // allowance values
                colVariable5 = "col-md-2";  // deduction values
                colVariable6 = "col-md-0";  // variable values
            }
            else if (maxAllowanceCount >= 0 && maxVariableCount >= 0)
            {
                colSpanNumNetPayWord = 4;
                colVariable1 = "col-md-4";  // allowance head
                colVariable2 = "col-md-0";  // deduction head
                colVariable3 = "col-md-4";  // variable head
                colVariable4 = "col-md-2";  // allowance values
                colVariable5 = "col-md-0";  // deduction values
                colVariable6 = "col-md-2";  // variable values
            }
            else if (maxDeductionCount >= 0 && maxVariableCount >= 0)
            {
                colSpanNumNetPayWord = 4;
                colVariable1 = "col-md-0";  // allowance head
                colVariable2 = "col-md-4";  // deduction head
                colVariable3 = "col-md-4";  // variable head
                colVariable4 = "col-md-0";  // allowance values
                colVariable5 = "col-md-2";  // deduction values
                colVariable6 = "col-md-2";  // variable values
            }
            // Body rows run from 0 to the largest index. For example, 5 allowances, 3 deductions
            // and no variables give maxAllCount 4 and five rows. With all lists empty it is -1 and
            // no body rows are written.
            maxAllCount = Math.Max(maxAllowanceCount, Math.Max(maxDeductionCount, maxVariableCount));
            StringBuilder sbTable = new StringBuilder();
            // Auto layout is used only when all three groups are present; otherwise column widths
            // are fixed.
            sbTable.Append("<table class='table table-bordered tb-outborder' style='table-layout: " + ((colSpanNumNetPayWord == 6) ? "auto" : "fixed") + ";'>");
            sbTable.Append("<thead>");
            sbTable.Append("<tr>");
            #region added thead for Allowance
            // Each present group contributes its name heading, an optional gross heading, its
            // normal heading and an optional cumulative heading. Deduction and variable headings
            // carry tb-leftborder to separate the groups visually.
            if (maxAllowanceCount >= 0)
            {
                sbTable.Append("<th>");
                sbTable.Append(allowanceSalaryHeading.Col_Head);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.GrossHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(allowanceSalaryHeading.GrossHead);
                    sbTable.Append("</th>");
                }
                sbTable.Append("<th class='text-right'>");
                sbTable.Append(allowanceSalaryHeading.NormalHead);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.CumuHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(allowanceSalaryHeading.CumuHead);
                    sbTable.Append("</th>");
                }
            }
            #endregion

            #region added thead for Deduction
            if (maxDeductionCount >= 0)
            {
                sbTable.Append("<th class='tb-leftborder'>");
                sbTable.Append(deductionSalaryHeading.Col_Head);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(deductionSalaryHeading.GrossHead);
                    sbTable.Append("</th>");
                }
                sbTable.Append("<th class='text-right'>");
                sbTable.Append(deductionSalaryHeading.NormalHead);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(deductionSalaryHeading.CumuHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(deductionSalaryHeading.CumuHead);
                    sbTable.Append("</th>");
                }
            }
            #endregion

            #region added thead for Variable
            if (maxVariableCount >= 0)
            {
                sbTable.Append("<th class='tb-leftborder'>");
                sbTable.Append(variableSalaryHeading.Col_Head);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(variableSalaryHeading.GrossHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(variableSalaryHeading.GrossHead);
                    sbTable.Append("</th>");
                }
                sbTable.Append("<th class='text-right'>");
                sbTable.Append(variableSalaryHeading.NormalHead);
                sbTable.Append("</th>");
                if (!string.IsNullOrEmpty(variableSalaryHeading.CumuHead))
                {
                    sbTable.Append("<th class='text-right'>");
                    sbTable.Append(variableSalaryHeading.CumuHead);
                    sbTable.Append("</th>");
                }
            }
            #endregion
            sbTable.Append("</tr>");
            sbTable.Append("</thead>");
            sbTable.Append("<tbody>");
            // In each row a group either writes its item at index i or, if that group is shorter
            // but present, writes empty cells so later groups stay aligned under their headings.
            for (int i = 0; i <= maxAllCount; i++)
            {
                sbTable.Append("<tr>");
                #region added row values for Allowance
                // Sums are accumulated only here, while each item is rendered, so the totals cover
                // exactly the rows shown.
                if (maxAllowanceCount >= i)
                {
                    sbTable.Append("<td class='" + colVariable1 + "'>");
                    sbTable.Append(lstAllowanceAmt[i].Col_name);
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(allowanceSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td class='" + colVariable4 + " text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstAllowanceAmt[i].GrossAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstAllowanceAmt[i].GrossAmount))));
                        sbTable.Append("</td>");
                    }
                    sbTable.Append("<td class='" + colVariable4 + " text-right'>");
                    sbTable.Append(string.Format("{0:0.00}", Conversion.Val(Convert.ToString(lstAllowanceAmt[i].NormalAmount))));
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(allowanceSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td class='" + colVariable4 + " text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstAllowanceAmt[i].CumuAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstAllowanceAmt[i].CumuAmount))));
                        sbTable.Append("</td>");
                    }
                    sumAllowanceAmount += Conversion.Val(Convert.ToString(lstAllowanceAmt[i].NormalAmount));
                    sumAllowanceGrossAmount += Conversion.Val(Convert.ToString(lstAllowanceAmt[i].GrossAmount));
                    sumAllowanceCumuAmount += Conversion.Val(Convert.ToString(lstAllowanceAmt[i].CumuAmount));
                }
                else if (maxAllowanceCount >= 0)
                {
                    if (!string.IsNullOrEmpty(allowanceSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td></td>"); // Gross Amount
                    }
                    sbTable.Append("<td></td>"); // Normal Amount
                    sbTable.Append("<td></td>"); // Normal Amount
                    if (!string.IsNullOrEmpty(allowanceSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td></td>"); // Cumulative Amount
                    }
                }
                #endregion

                #region added row values for Deduction
                // The deduction name cell always carries tb-leftborder, including on padding rows,
                // so the group separator continues down the table.
                if (maxDeductionCount >= i)
                {
                    sbTable.Append("<td class='" + colVariable2 + " tb-leftborder'>");
                    sbTable.Append(lstDeductionAmt[i].Col_name);
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td class='" + colVariable5 + " text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstDeductionAmt[i].GrossAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstDeductionAmt[i].GrossAmount))));
                        sbTable.Append("</td>");
                    }
                    sbTable.Append("<td class='" + colVariable5 + " text-right'>");
                    sbTable.Append(string.Format("{0:0.00}", Conversion.Val(Convert.ToString(lstDeductionAmt[i].NormalAmount))));
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(deductionSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td class='" + colVariable5 + " text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstDeductionAmt[i].CumuAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstDeductionAmt[i].CumuAmount))));
                        sbTable.Append("</td>");
                    }
                    sumDeductionAmount += Conversion.Val(Convert.ToString(lstDeductionAmt[i].NormalAmount));
                    sumDeductionGrossAmount += Conversion.Val(Convert.ToString(lstDeductionAmt[i].GrossAmount));
                    sumDeductionCumuAmount += Conversion.Val(Convert.ToString(lstDeductionAmt[i].CumuAmount));
                }
                else if (maxDeductionCount >= 0)
                {
                    sbTable.Append("<td class='tb-leftborder'></td>");
                    sbTable.Append("<td></td>"); // Normal Amount
                    if (!string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td></td>"); // Gross Amount
                    }
                    if (!string.IsNullOrEmpty(deductionSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td></td>"); // Cumulative Amount
                    }
                }
                #endregion

                #region added row values for Variable
                // Variable items follow the same rendering rules as allowances and deductions,
                // with col-md classes taken from colVariable3 and colVariable6.
                if (maxVariableCount >= i)
                {
                    sbTable.Append("<td class='"+colVariable3+" tb-leftborder'>");
                    sbTable.Append(lstVariableAmt[i].Col_name);
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(variableSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td class='"+colVariable6+" text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstVariableAmt[i].GrossAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstVariableAmt[i].GrossAmount))));
                        sbTable.Append("</td>");
                    }
                    sbTable.Append("<td class='" + colVariable6 + " text-right'>");
                    sbTable.Append(string.Format("{0:0.00}", Conversion.Val(Convert.ToString(lstVariableAmt[i].NormalAmount))));
                    sbTable.Append("</td>");
                    if (!string.IsNullOrEmpty(variableSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td class='" + colVariable6 + " text-right'>");
                        sbTable.Append(string.Format(Conversion.Val(Convert.ToString(lstVariableAmt[i].CumuAmount)) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(Convert.ToString(lstVariableAmt[i].CumuAmount))));
                        sbTable.Append("</td>");
                    }
                    sumVariableAmount += Conversion.Val(Convert.ToString(lstVariableAmt[i].NormalAmount));
                    sumVariableGrossAmount += Conversion.Val(Convert.ToString(lstVariableAmt[i].GrossAmount));
                    sumVariableCumuAmount += Conversion.Val(Convert.ToString(lstVariableAmt[i].CumuAmount));
                }
                else if (maxVariableCount >= 0)
                {
                    sbTable.Append("<td class='tb-leftborder'></td>");
                    sbTable.Append("<td></td>"); // Normal Amount
                    if (!string.IsNullOrEmpty(variableSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td></td>"); // Gross Amount
                    }
                    if (!string.IsNullOrEmpty(variableSalaryHeading.CumuHead))
                    {
                        sbTable.Append("<td></td>"); // Cumulative Amount
                    }
                }
                #endregion
                sbTable.Append("</tr>");
            }
            // The total row shows labelled totals for allowances and deductions only; the variable
            // group gets empty cells of the same width.
            sbTable.Append("<tr class='font-bold'>");
            #region added total values for Allowance
            if (maxAllowanceCount >= 0)
            {
                sbTable.Append("<td class='text-right'>");
                sbTable.Append(allowanceSalaryHeading.NormalHead);
                sbTable.Append(" Total : ");
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.GrossHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumAllowanceGrossAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumAllowanceGrossAmount)));
                    sbTable.Append("</td>");
                }
                sbTable.Append("<td class='text-right'>");
                sbTable.Append(string.Format("{0:0.00}", Conversion.Val(sumAllowanceAmount)));
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.CumuHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumAllowanceCumuAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumAllowanceCumuAmount)));
                    sbTable.Append("</td>");
                }
            }
            #endregion
            #region added total values for Deduction
            if (maxDeductionCount >= 0)
            {
                sbTable.Append("<td class='text-right tb-leftborder'>");
                sbTable.Append(deductionSalaryHeading.NormalHead);
                sbTable.Append(" Total : ");
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumDeductionGrossAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumDeductionGrossAmount)));
                    sbTable.Append("</td>");
                }
                sbTable.Append("<td class='text-right'>");
                sbTable.Append(string.Format("{0:0.00}", Conversion.Val(sumDeductionAmount)));
                sbTable.Append("</td>");
                if (!string.IsNullOrEmpty(deductionSalaryHeading.CumuHead))
                {
                    sbTable.Append("<td class='text-right'>");
                    sbTable.Append(string.Format(Conversion.Val(sumDeductionCumuAmount) > 0 ? "{0:0.00}" : "{0:.}", Conversion.Val(sumDeductionCumuAmount)));
                    sbTable.Append("</td>");
                }
            }
            #endregion
            #region added total values for Variable
            // Two empty cells cover the variable name and normal columns, and gross or cumulative
            // cells are added only when those headings exist.
            if (maxVariableCount >= 0)
            {
                sbTable.Append("<td></td><td></td>");
                if (!string.IsNullOrEmpty(variableSalaryHeading.GrossHead))
                {
                    sbTable.Append("<td></td>");
                }
                if (!string.IsNullOrEmpty(variableSalaryHeading.CumuHead))
                {
                    sbTable.Append("<td></td>");
                }
            }
            #endregion
            sbTable.Append("</tr>");
            // The net pay row places a "Net Pay : " label cell and the amount cell, padded with
            // empty cells. colSpanNumNetPayWord is raised for each optional gross or cumulative
            // column so the words row below can span the whole table.
            sbTable.Append("<tr class='font-bold tb-outborder'>");
            // Keeps the base colspan (2, 4 or 6) before the increments below, so the trailing
            // padding after the amount is decided by group count alone.
            int nowColSpanNetPayWord = colSpanNumNetPayWord;
            // A base colspan above 2 means at least two groups are present. The single-group case
            // skips all padding and writes just the label and amount cells.
            if (colSpanNumNetPayWord > 2)
            {
                bool isShowNetPay = false;
                sbTable.Append("<td></td>");
                sbTable.Append("<td></td>");
                // The optional allowance columns are checked through allowanceSalaryHeading even
                // when the allowance list is empty.
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.GrossHead))
                {
                    sbTable.Append("<td></td>");
                    colSpanNumNetPayWord += 1;
                }
                if (!string.IsNullOrEmpty(allowanceSalaryHeading.CumuHead))
                {
                    sbTable.Append("<td></td>");
                    colSpanNumNetPayWord += 1;
                }

                // When the deduction group has a gross column, the label goes into it.
                // isShowNetPay records this so the label is not written a second time below.
                if (!string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                {
                    sbTable.Append("<td class='text-right'>Net Pay : </td>");
                    colSpanNumNetPayWord += 1;
                    isShowNetPay = true;
                }
                // A deduction cumulative column places the label only when there is no gross
                // column, but it always widens the words row by one.
                if (!string.IsNullOrEmpty(deductionSalaryHeading.CumuHead))
                {
                    if (string.IsNullOrEmpty(deductionSalaryHeading.GrossHead))
                    {
                        sbTable.Append("<td class='text-right'>Net Pay : </td>");
                        isShowNetPay = true;
                    }
                    colSpanNumNetPayWord += 1;
                }
                // With no variable group, the deduction gross and cumulative columns are padded
                // here instead.
                if (!string.IsNullOrEmpty(deductionSalaryHeading?.GrossHead) && maxVariableCount < 0)
                {
                    sbTable.Append("<td></td>");
                }
                if (!string.IsNullOrEmpty(deductionSalaryHeading?.CumuHead) && maxVariableCount < 0)
                {
                    sbTable.Append("<td></td>");
                }

                // Variable gross and cumulative columns add padding cells and widen the words row
                // only when the variable group is shown.
                if (!string.IsNullOrEmpty(variableSalaryHeading?.GrossHead) && maxVariableCount >= 0)
                {
                    sbTable.Append("<td></td>");
                    colSpanNumNetPayWord += 1;
                }
                if (!string.IsNullOrEmpty(variableSalaryHeading?.CumuHead) && maxVariableCount >= 0)
                {
                    sbTable.Append("<td></td>");
                    colSpanNumNetPayWord += 1;
                }
                // Because && binds tighter than ||, this reads as colspan 4, or colspan 6 without
                // a label already written. For example, three groups with no optional columns keep
                // colspan 6 and isShowNetPay false, so the label goes here: two blanks, label,
                // amount and two trailing blanks give six cells.
                if (colSpanNumNetPayWord == 4 || colSpanNumNetPayWord == 6 && !isShowNetPay)
                {
                    sbTable.Append("<td class='text-right'>Net Pay : </td>");
                }
            }
            else
            {
                sbTable.Append("<td class='text-right'>Net Pay : </td>");
            }
            // This uses the same two-decimal rounding and RoundOffNetSalary step as
            // TableBuilderSingleNetPay, so both builders give the same net pay for the same
            // allowance and deduction lists.
            double NetAmt = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(sumAllowanceAmount) - Conversion.Val(sumDeductionAmount)));
            NetAmt = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(CommonFunctions.RoundOffNetSalary(NetAmt, (CommonFunctions.RndOffNetSalary)RoundNetSalary))));
            sbTable.Append("<td class='text-right'>");
            sbTable.Append(string.Format("{0:0.00}", Conversion.Val(NetAmt)));
            sbTable.Append("</td>");
            // Trailing padding after the amount is added only when all three groups are present
            // (base colspan 6), filling the variable group's name and normal columns.
            if (nowColSpanNetPayWord > 4)
            {
                sbTable.Append("<td></td>");
                sbTable.Append("<td></td>");
            }
            if (!string.IsNullOrEmpty(variableSalaryHeading?.GrossHead) && maxVariableCount >= 0)
            {
                sbTable.Append("<td></td>");
            }
            if (!string.IsNullOrEmpty(variableSalaryHeading?.CumuHead) && maxVariableCount >= 0)
            {
                sbTable.Append("<td></td>");
            }
            sbTable.Append("</tr>");

            sbTable.Append("<tr class='font-bold'>");
            // The words row spans colSpanNumNetPayWord columns after the optional-column
            // increments. For example, two groups with a deduction gross heading span 5 columns.
            sbTable.Append(string.Format("<td colspan='{0}'>", colSpanNumNetPayWord));
            sbTable.Append("Net Pay : ");
            sbTable.Append(SylaTec.CommonFunctions.ConvertNumberToWord(currency.CurrencyId, NetAmt, currency.RupeeUnitName, currency.PaisaUnitName));
            sbTable.Append("</td>");
            sbTable.Append("</tr>");
            sbTable.Append("</tbody>");
            sbTable.Append("</table>");
            return sbTable.ToString();
        }
        #endregion


        #endregion
    }

}
