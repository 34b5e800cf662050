/*
 * Reads payroll tables to work out how much of an employee's pay is still unpaid, and renders that
 * result as payslip HTML rows. GetUnPaidAmountData runs GetUnPaidAmount three times. The first run
 * sums a payable salary column from DAYSSAL. The second sums authorised payments from
 * PaymentDetail and PaymentMast. The third counts payment rows whether or not they are authorised.
 * TableBuilderSingleUnPaid then splits the net pay into already-paid and payable figures. The
 * methods share the partial class's mCmd1, sb and dr fields, and each resets them before building
 * its SQL.
 */
#region NameSpaces

using SylaTec;
using PelriZa;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.BO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using SpineDBHelper;
#endregion

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region Private Methods

        /// <summary>
        /// checek record exist in Atten with given emp code, gradeid and mont year
        /// </summary>
        /// <param name="empcode">Employee Code</param>
        /// <param name="paidin">Pai in Month/Year</param>
        /// <returns>Bool True if record exists else False</returns>
        private bool isRecordExistInAtten(int empcode, int paidin, int gradeid, ReportFilters reportFilters)
        {
            try
            {
                // Prepares the shared mCmd1 command; its parameters are cleared further down
                // before the new ones are bound.
                DBCommon.GetCommand(ref mCmd1);
                bool lblnst = false;
                this.sb = new StringBuilder();
                // Defaults to the Atten table keyed by PaidIn. Supplementary or arrears payslips
                // read suplimen instead.
                string table = "Atten";
                string mnthYrName = "PaidIn";
                if (reportFilters.GetSupplementaryPayslipData || reportFilters.GetArrearsPayslipData)
                {
                    table = "suplimen";
                    // Only a Supplementary filter whose PayslipType is not the supplementary email
                    // type switches the month column to mnth_year.
                    if (reportFilters.Supplementary && reportFilters.PayslipType != (int)SupplementaryPaySlipEmailType.Supplemetary)
                    {
                        mnthYrName = "mnth_year";
                    }
                }
                // The table and column names are concatenated because they vary; the values go in
                // as '?' placeholders.
                sb.Append(" select  emp_code from " + table + " ");
                sb.Append(" where emp_code = ? and " + mnthYrName + " = ? and gradeid = ? ");
                // If both flags are set, the supplementary filter ('S') wins over arrears ('A').
                if (reportFilters.GetSupplementaryPayslipData)
                {
                    sb.Append(" and suptype ='S'");
                }
                else if (reportFilters.GetArrearsPayslipData)
                {
                    sb.Append(" and suptype ='A'");
                }
                mCmd1.CommandText = sb.ToString();

                // OleDb binds '?' by position, so the order must stay empcode, paidin, gradeid to
                // match the WHERE clause.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@empcode", OleDbType.Integer).Value = empcode;
                mCmd1.Parameters.Add("@paidin", OleDbType.Integer).Value = paidin;
                mCmd1.Parameters.Add("@gradeid", OleDbType.Integer).Value = gradeid;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the presence of rows matters; any matching row yields true.
                    if (dr.HasRows)
                    {
                        lblnst = true;
                    }
                    dr.Close();
                }

                return lblnst;
            }
            catch (Exception e)
            {
                Type ObjType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot get distinct current list of grade", e, ObjType, ExceptionHandler.ExceptionType.System);
                // An exception is logged and reported as false, so callers cannot tell a failure
                // from "no record".
                return false;
            }
            finally
            {
                // Closes the shared reader if an exception struck after it was opened but before
                // the explicit Close.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Builds one of two aggregate queries for the employees in paySlipFilter.EmpCode. With
        /// isPayableQuery it sums col_code from DAYSSAL joined to the salary table. Otherwise it
        /// sums col_code over authorised PaymentDetail rows. It returns the first result table, or
        /// null on failure or an empty DataSet.
        /// </summary>
        private DataTable GetUnPaidAmount_old(PaySlipFilter paySlipFilter, string col_code, bool isPayableQuery = true)
        {
            try
            {
                DataTable dtResult = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                // Column codes beginning with "v" (any case) live in varsal; everything else is
                // read from allowsal.
                string SalSumName = col_code.ToLower().StartsWith("v") ? "varsal" : "allowsal";

                sb = new StringBuilder();
                sb.Append(" SELECT ");
                if (isPayableQuery)
                {
                    // Both branches emit the same SUM expression; NULL values count as 0.
                    sb.Append(string.Format(" SUM(ISNULL({0}, 0)) AS [Amount] ", col_code));
                }
                else
                {
                    sb.Append(string.Format(" SUM(ISNULL({0},0)) AS [Amount] ", col_code));
                }

                sb.Append(" FROM  EMPINFO ");
                if (isPayableQuery)
                {
                    sb.Append(" INNER JOIN DAYSSAL ON EMPINFO.EMP_CODE = DAYSSAL.EMP_CODE   ");
                    // Salary rows must match DAYSSAL on employee, batch, month and SupType.
                    // SupSubType must be equal, or null on either side.
                    sb.Append(" INNER JOIN " + SalSumName + " ON DAYSSAL.emp_code = " + SalSumName + ".emp_code  AND DAYSSAL.Batchid = " + SalSumName + ".Batchid AND ");
                    sb.Append(" (( DAYSSAL.mnth_year = " + SalSumName + ".mnth_year  AND DAYSSAL.SupType = " + SalSumName + ".SupType AND (DAYSSAL.SupSubType = " + SalSumName + ".SupSubType ");
                    sb.Append(" OR DAYSSAL.SupSubType IS NULL OR " + SalSumName + ".SupSubType IS NULL))) ");
                }
                else
                {
                    sb.Append(" INNER JOIN PaymentDetail ON empinfo.emp_code = PaymentDetail.emp_code ");
                    sb.Append(" INNER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId  AND PaymentMast.mnth_year = PaymentDetail.mnth_year AND PaymentMast.IsAuthorized = 1 ");
                }

                sb.Append(" WHERE  1=1 ");
                if (isPayableQuery)
                {
                    // Keeps regular rows (P/P), supplementary rows with subtype N, and every
                    // arrears row (A).
                    sb.Append(" AND (( (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P')  OR  (DAYSSAL.SupType = 'S'  ");
                    sb.Append(" AND DAYSSAL.SupSuBType = 'N'  )  OR  (DAYSSAL.SupType = 'A') ) )  ");
                }
                // EmpCode is written into the SQL as text, so it can hold a comma-separated list
                // of codes.
                sb.Append(string.Format(" And EMPINFO.emp_code in ({0}) ", paySlipFilter.EmpCode));
                if (isPayableQuery)
                {
                    // Payable months are limited to months where a payment differs from the
                    // payable amount, plus the filter's own month.
                    sb.Append(string.Format(" And (DAYSSAL.paidin in (select mnth_year from PaymentDetail where emp_code IN ({0}) and PayAmt <> payableamt ) or Dayssal.paidin = {1} ) ", paySlipFilter.EmpCode, paySlipFilter.MnthYr));
                }
                else
                {
                    sb.Append(" And PayAmt <> payableamt ");
                }
                mCmd1.CommandText = sb.ToString();

                var dsResult = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsResult != null)
                {
                    if (dsResult.Tables.Count > 0)
                    {
                        dtResult = dsResult.Tables[0];
                    }
                }
                return dtResult;
            }
            catch (Exception ex)
            {
                Type ObjType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Un-Paid Amount.", ex, ObjType, ExceptionHandler.ExceptionType.System);
                return null;
            }
        }

        /// <summary>
        /// Works in three modes. isPayableQuery sums a DAYSSAL-based salary column.
        /// isPayableQuery=false with checkIsAuthorized sums col_code over authorised payments.
        /// isPayableQuery=false without checkIsAuthorized returns a row count of payments
        /// regardless of authorisation. SalaryType, when given, restricts payments to PaymentMast
        /// rows with that VarName.
        /// </summary>
        private DataTable GetUnPaidAmount(PaySlipFilter paySlipFilter, string col_code, bool isPayableQuery = true, string SalaryType = "", bool checkIsAuthorized = true)
        {
            try
            {
                DataTable dtResult = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                // TrimStart('[') lets bracketed heads built by GetUnPaidAmountData still route
                // correctly. For example, "[vX]" goes to varsal, while "net_sal -
                // allowsal.netpaid" starts with "n" and so joins allowsal, which that expression
                // references.
                string SalSumName = col_code.TrimStart('[').ToLower().StartsWith("v") ? "varsal" : "allowsal";

                sb = new StringBuilder();
                sb.Append(" SELECT ");
                if (isPayableQuery)
                {
                    sb.Append(string.Format(" SUM(ISNULL({0}, 0)) AS [Amount] ", col_code));
                }
                else
                {
                    if (checkIsAuthorized)
                    {
                        sb.Append(string.Format(" SUM(ISNULL({0},0)) AS [Amount] ", col_code));
                    }
                    else
                    {
                        // In this mode col_code is ignored and the "Amount" column holds a count
                        // of matching payment rows.
                        sb.Append("  Count(1) AS [Amount] ");
                    }
                }

                sb.Append(" FROM  EMPINFO ");
                if (isPayableQuery)
                {
                    sb.Append(" INNER JOIN DAYSSAL ON EMPINFO.EMP_CODE = DAYSSAL.EMP_CODE   ");
                    sb.Append(" INNER JOIN " + SalSumName + " ON DAYSSAL.emp_code = " + SalSumName + ".emp_code  AND DAYSSAL.Batchid = " + SalSumName + ".Batchid AND ");
                    sb.Append(" (( DAYSSAL.mnth_year = " + SalSumName + ".mnth_year  AND DAYSSAL.SupType = " + SalSumName + ".SupType AND (DAYSSAL.SupSubType = " + SalSumName + ".SupSubType ");
                    sb.Append(" OR DAYSSAL.SupSubType IS NULL OR " + SalSumName + ".SupSubType IS NULL))) ");
                }
                else
                {
                    // Joining atten keeps only payments whose month equals an atten paidin for the
                    // same employee.
                    sb.Append(" INNER JOIN atten ON EMPINFO.EMP_CODE = atten.EMP_CODE  ");
                    sb.Append(" INNER JOIN PaymentDetail ON empinfo.emp_code = PaymentDetail.emp_code ");
                    sb.Append(" INNER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId ");
                    sb.Append(" AND atten.paidin = PaymentDetail.mnth_year ");
                    sb.Append(" AND atten.EMP_CODE = PaymentDetail.EMP_CODE ");
                    sb.Append(" AND PaymentMast.mnth_year = PaymentDetail.mnth_year ");
                    // Leaving out this filter lets the count include unauthorised payment batches.
                    if (checkIsAuthorized)
                    {
                        sb.Append(" AND PaymentMast.IsAuthorized = 1 ");
                    }

                    // This parameter sits in the JOIN before WHERE. Each branch adds at most one
                    // '?', so positional binding stays aligned.
                    if (!string.IsNullOrWhiteSpace(SalaryType))
                    {
                        sb.Append(" And PaymentMast.VarName= ? ");
                        mCmd1.Parameters.Add("@VarName", OleDbType.VarWChar).Value = SalaryType;
                    }
                }

                sb.Append(" WHERE  1=1 ");
                if (isPayableQuery)
                {
                    // Same subtype filter as the payable query in GetUnPaidAmount_old: regular
                    // P/P, supplementary N, and all arrears.
                    sb.Append(" AND (( (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P')  OR  (DAYSSAL.SupType = 'S'  ");
                    sb.Append(" AND DAYSSAL.SupSuBType = 'N'  )  OR  (DAYSSAL.SupType = 'A') ) )  ");
                }

                sb.Append(string.Format(" And EMPINFO.emp_code in ({0}) ", paySlipFilter.EmpCode));
                if (isPayableQuery)
                {
                    // With a SalaryType, payable months come from authorised payment batches of
                    // that VarName, plus the filter's month.
                    if (!string.IsNullOrWhiteSpace(SalaryType))
                    {
                        sb.Append(" And (DAYSSAL.paidin in ");
                        sb.Append(" ( ");
                        sb.Append("  SELECT PaymentDetail.mnth_year from PaymentDetail  ");
                        sb.Append("  INNER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId  ");
                        sb.Append("  AND PaymentMast.mnth_year = PaymentDetail.mnth_year ");
                        sb.Append(" AND PaymentMast.IsAuthorized = 1  And PaymentMast.VarName= ? ");
                        mCmd1.Parameters.Add("@VarName", OleDbType.VarWChar).Value = SalaryType;
                        sb.Append(string.Format(" where emp_code IN ({0}) ", paySlipFilter.EmpCode));
                        sb.Append(" ) ");
                        sb.Append(string.Format(" or Dayssal.paidin = {0} ) ", paySlipFilter.MnthYr));
                    }
                    else
                    {
                        // Without a SalaryType, any month with a PaymentDetail row for these
                        // employees qualifies, plus the filter's month.
                        sb.Append(string.Format(" And (DAYSSAL.paidin in (select mnth_year from PaymentDetail where emp_code IN ({0}) ) or Dayssal.paidin = {1} ) ", paySlipFilter.EmpCode, paySlipFilter.MnthYr));
                    }
                }
                else
                {
                    // The correlated subquery ties atten.paidin to PaymentDetail months within the
                    // same batch as the joined PaymentMast.
                    sb.Append(string.Format(" And atten.paidin in (select mnth_year from PaymentDetail where emp_code IN ({0})  and Batchid = PaymentMast.BatchId ) ", paySlipFilter.EmpCode));
                }
                mCmd1.CommandText = sb.ToString();

                var dsResult = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsResult != null)
                {
                    if (dsResult.Tables.Count > 0)
                    {
                        dtResult = dsResult.Tables[0];
                    }
                }
                return dtResult;
            }
            catch (Exception ex)
            {
                Type ObjType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Un-Paid Amount.", ex, ObjType, ExceptionHandler.ExceptionType.System);
                return null;
            }
        }

        /// <summary>
        /// Returns UnPaidAmt unchanged unless UnpaidAmount is true and SalaryType is non-blank.
        /// Otherwise it replaces the value with a result derived from three GetUnPaidAmount
        /// queries.
        /// </summary>
        private double GetUnPaidAmountData(bool UnpaidAmount, string SalaryType, PaySlipFilter objPaySlipFilter, double UnPaidAmt)
        {
            if (!string.IsNullOrWhiteSpace(SalaryType) & UnpaidAmount)
            {
                string col_code = string.Empty;
                // Three fixed names map to known expressions. Any other SalaryType is treated as a
                // column name.
                if (SalaryType == "Net Paid")
                {
                    col_code = "netpaid";
                }
                else if (SalaryType == "Net Salary")
                {
                    col_code = "net_sal";
                }
                else if (SalaryType == "Non Salary")
                {
                    col_code = "net_sal - allowsal.netpaid";
                }
                else
                {
                    // Brackets the name and doubles any ']' so it stays one identifier. For
                    // example, "Bonus]" becomes "[Bonus]]]".
                    col_code = "[" + (SalaryType ?? "").Replace("]", "]]") + "]";
                }

                // Rows are summed through Conversion.Val of their text, so a NULL Amount adds 0.
                // payableAmt stays null only when the query itself returned null.
                var payableAmt = GetUnPaidAmount(objPaySlipFilter, col_code, true, SalaryType, true)?.AsEnumerable().Sum(x => Conversion.Val(x["Amount"].ToString()));
                col_code = "PayAmt";
                // paidAmt is the authorised paid total. A failed query gives 0, and negatives are
                // clamped to 0.
                var paidAmt = Math.Max(GetUnPaidAmount(objPaySlipFilter, col_code, false, SalaryType, true)?.AsEnumerable().Sum(x => Conversion.Val(x["Amount"].ToString())) ?? 0, 0);
                // With checkIsAuthorized false the query returns a row count, so this value
                // measures whether any payment row exists, not an amount.
                var paidAmtFromAtten = Math.Max(GetUnPaidAmount(objPaySlipFilter, col_code, false, SalaryType, false)?.AsEnumerable().Sum(x => Conversion.Val(x["Amount"].ToString())) ?? 0, 0);
                bool hasAttenPayment = paidAmtFromAtten > 0;

                // Worked example: payable 5000 with a payment row present and 3000 authorised paid
                // gives 2000 unpaid. Payable 5000 with no payment rows gives 5000. Payable null or
                // 0 falls to the else branch and gives 0.
                if (payableAmt != null && payableAmt != 0 && hasAttenPayment)
                {
                    UnPaidAmt = Conversion.Val(payableAmt - paidAmt);
                }
                else if (payableAmt != null && payableAmt != 0 && paidAmt == 0 && !hasAttenPayment)
                {
                    UnPaidAmt = Conversion.Val(payableAmt);
                }
                else
                {
                    //consider paypslip as paid
                    UnPaidAmt = 0;
                }
            }
            return UnPaidAmt;
        }

        /// <summary>
        /// Calulates total amount and creates table string
        /// </summary>
        /// <param name="lstAllowanceAmt">Allowance Amount List</param>
        /// <param name="lstDeductionAmt">Deduction Amount List</param>
        /// <param name="UnpaidAmount">Unpaid Amount</param>
        /// <returns>String Output</returns>
        private string TableBuilderSingleUnPaid(List<SalaryAmount> lstAllowanceAmt, List<SalaryAmount> lstDeductionAmt,
            Currency currency, int RoundNetSalary, double UnPaidAmount = 0)
        {
            // Net pay is the sum of allowance NormalAmount values minus the sum of deduction
            // NormalAmount values. Null or empty lists count as 0.
            double lulValAllow = 0, lulValDeduc = 0;
            if (lstAllowanceAmt != null && lstAllowanceAmt.Count > 0)
            {
                lulValAllow = lstAllowanceAmt.Sum(x => Conversion.Val(x.NormalAmount));
            }

            if (lstDeductionAmt != null && lstDeductionAmt.Count > 0)
            {
                lulValDeduc = lstDeductionAmt.Sum(x => Conversion.Val(x.NormalAmount));
            }

            // Formatting to "0.00" and parsing back rounds to two decimals before the net-salary
            // round-off mode is applied.
            double lulValTotalPay = Convert.ToDouble(string.Format("{0:0.00}", (Conversion.Val(lulValAllow) - Conversion.Val(lulValDeduc))));
            lulValTotalPay = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(CommonFunctions.RoundOffNetSalary(lulValTotalPay, (CommonFunctions.RndOffNetSalary)RoundNetSalary))));

            // The unpaid amount goes through the same two-decimal rounding and round-off as the
            // net pay, so the subtraction below compares like with like.
            UnPaidAmount = Convert.ToDouble(string.Format("{0:0.00}", UnPaidAmount));
            UnPaidAmount = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(CommonFunctions.RoundOffNetSalary(UnPaidAmount, (CommonFunctions.RndOffNetSalary)RoundNetSalary))));

            // This difference is rendered as "Already Paid". For example, net 10000 and unpaid
            // 4000 show 6000 already paid.
            var UnPainAmount = lulValTotalPay - UnPaidAmount;

            UnPainAmount = Convert.ToDouble(string.Format("{0:0.00}", Conversion.Val(CommonFunctions.RoundOffNetSalary(UnPainAmount, (CommonFunctions.RndOffNetSalary)RoundNetSalary))));
            // When the already-paid figure rounds to 0, the payable amount shown becomes the full
            // net pay. For example, net 10000 and unpaid 10000 show already paid 0 and payable
            // 10000.
            UnPaidAmount = UnPainAmount == 0 ? lulValTotalPay : UnPaidAmount;

            StringBuilder lsbTotal = new StringBuilder();

            // Emits only table rows; the surrounding table element is not part of this string.
            lsbTotal.Append("<tr class='font-bold'>");
            lsbTotal.Append("<td class='text-right'>Net Pay : </td>");
            lsbTotal.Append("<td class='text-right'>");
            lsbTotal.Append(string.Format("{0:0.00}", Conversion.Val(lulValTotalPay)));
            lsbTotal.Append("</td>");
            lsbTotal.Append("</tr>");

            lsbTotal.Append("<tr class='font-bold'>");
            lsbTotal.Append("<td class='text-right'>Already Paid : </td>");
            lsbTotal.Append("<td class='text-right'>");
            lsbTotal.Append(string.Format("{0:0.00}", Conversion.Val(UnPainAmount)));
            lsbTotal.Append("</td>");
            lsbTotal.Append("</tr>");

            lsbTotal.Append("<tr class='font-bold'>");
            lsbTotal.Append("<td class='text-right'>Payable Amount : </td>");
            lsbTotal.Append("<td class='text-right'>");
            lsbTotal.Append(string.Format("{0:0.00}", Conversion.Val(UnPaidAmount)));
            lsbTotal.Append("</td>");
            lsbTotal.Append("</tr>");

            lsbTotal.Append("<tr class='font-bold'>");
            lsbTotal.Append("<td colspan='2'>");
            lsbTotal.Append("Payable Amount : ");
            // The amount in words uses the currency id and its major and minor unit names from the
            // Currency object.
            lsbTotal.Append(CommonFunctions.ConvertNumberToWord(currency.CurrencyId, UnPaidAmount, currency.RupeeUnitName, currency.PaisaUnitName));
            lsbTotal.Append("</td>");
            lsbTotal.Append("</tr>");

            return lsbTotal.ToString();
        }

        #endregion Private Methods
        /// <summary>
        /// Lists distinct employee and month pairs from salary batches whose month falls in the
        /// inclusive range and whose ProcessStatus matches. Rows are ordered by month, then
        /// employee.
        /// </summary>
        public List<PaySlipFilter> GetEmployeesListByProcessStatus(int fromMnth_year, int toMnth_year, int processStatus, bool isPaySlipDeleted, ref string errMsg)
        {
            try
            {
                List<PaySlipFilter> lstPaySlipFilter = null;
                PaySlipFilter objPaySlipFilter = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT distinct batchtrans.emp_code, BATCHMAST.mnth_year as paidin ");
                sb.Append(" FROM BATCHMAST ");
                sb.Append(" INNER JOIN batchtrans on  batchmast.batchid = batchtrans.batchid ");
                sb.Append(" INNER JOIN salaryprogressmast on salaryprogressmast.batchid = batchtrans.batchid ");
                // For deleted payslips, only batches with atten rows in an unlocked month (lock_st
                // 'N') are included.
                if (isPaySlipDeleted)
                {
                    sb.Append(" INNER JOIN atten on batchmast.batchid = atten.batchid and batchtrans.emp_code = atten.emp_code ");
                    sb.Append(" and batchtrans.mnth_year = atten.mnth_year ");
                    sb.Append(" INNER JOIN month ON atten.mnth = month.mnth AND atten.year = month.year and month.lock_st = 'N' ");
                }
                sb.Append(" Where 1 =1 ");
                if (isPaySlipDeleted)
                {
                    // Deleted payslips use the batch's latest process stage. Otherwise only
                    // batches at the Salary_Processed stage count.
                    sb.Append(" And processstage in (SELECT MAX(processstage) FROM salaryprogressmast where batchid = batchtrans.batchid) ");
                }
                else
                {
                    sb.Append(string.Format(" And processstage in ({0}) ", (int)Salary_Process_Stage.Salary_Processed));
                }

                sb.Append(" and BATCHMAST.mnth_year  >= ? and BATCHMAST.mnth_year <= ? ");
                sb.Append(" and ProcessStatus = ? ");
                sb.Append(" order by BATCHMAST.mnth_year, batchtrans.emp_code ");

                // Parameter order must match the three '?' placeholders: from month, to month,
                // then ProcessStatus.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = fromMnth_year;
                mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = toMnth_year;
                mCmd1.Parameters.Add("@ProcessStatus", OleDbType.Integer).Value = processStatus;
                mCmd1.CommandText = sb.ToString();

                // The using statement disposes the reader once the if block ends.
                using (DbDataReader reader = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters))
                if (reader != null)
                {
                    if (reader.HasRows)
                    {
                        // The list is created only when rows exist, so an empty result returns
                        // null, as a failure also does.
                        lstPaySlipFilter = new List<PaySlipFilter>();
                        while (reader.Read())
                        {
                            objPaySlipFilter = new PaySlipFilter();
                            objPaySlipFilter.EmpCode = Convert.ToInt32(reader["emp_code"]);
                            objPaySlipFilter.MnthYr = Convert.ToInt32(reader["paidin"]);
                            lstPaySlipFilter.Add(objPaySlipFilter);
                        }
                    }
                }
                return lstPaySlipFilter;
            }
            catch (Exception ex)
            {
                // errMsg is set only when an exception occurs; a null return with errMsg unchanged
                // means no rows matched.
                errMsg = ex.Message;
                Type ObjType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while fetching Employee list by process status.", ex, ObjType, ExceptionHandler.ExceptionType.System);
                return null;
            }
        }
    }
}
