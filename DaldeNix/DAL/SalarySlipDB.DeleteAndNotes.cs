/*
 * Salary-slip data access for deleting processed payslips, flagging duplicate bank account
 * numbers, and reading and writing payslip notes. DeletePayslip runs a batch of deletes and resets
 * for each employee-month in its own transaction, including loan postings for that month, then
 * records an audit entry through AddLog. SavePayslipNotes calls IsNotesExists to choose between
 * insert and update. Every method here rebuilds the command field mCmd1 through
 * DBCommon.GetCommand and binds values to positional "?" placeholders, so parameters must be added
 * in the same order the placeholders appear in the SQL.
 */
#region NameSpaces

using SylaTec;
using PelriZa;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Loan;
using DraroTro.BO.Salary;
using static DraroTro.BO.StrEnum;
using DraroTro.DAL.Loan;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;

#endregion NameSpaces

namespace DaldeNix.DAL
{
    /// <summary>   Salary slip database. </summary>
    public partial class SalarySlipDB
    {
        #region Methods

        #region DB methods

        /// <summary>   Deletes the payslip. </summary>
        /// <param name="lstPaySlipFilter">     List of payslip filters. </param>
        /// <param name="delSalHis">            true to delete salary history. </param>
        /// <param name="delSalPay_Atten">      true to delete pay slip attendance. </param>
        /// <param name="objSpineUserIdentity"> The object spine user identity. </param>
        /// <param name="errMsg">               Message describing the error. </param>
        /// <returns>   An int. </returns>
        public int DeletePayslip(List<PaySlipFilter> lstPaySlipFilter, bool delSalHis, bool delSalPay_Atten, SpineUserIdentity objSpineUserIdentity, ref string errMsg)
        {
            // A failure inside a step is reported as a negative result. An exception is logged,
            // rolls back the open transaction and makes the method return -1 with errMsg set to
            // the exception message.
            try
            {
                // Stays 0 when the filter list is null or empty, so the caller gets 0 and an empty
                // errMsg without any database work; otherwise it holds the last statement's
                // result.
                int result = 0;
                errMsg = string.Empty;
                if (lstPaySlipFilter != null)
                {
                    // Prepares the shared command object; its Parameters collection is cleared and
                    // refilled for each statement below.
                    DBCommon.GetCommand(ref mCmd1);
                    StringBuilder sb1 = new StringBuilder();
                    StringBuilder sb2 = new StringBuilder();
                    StringBuilder sb3 = new StringBuilder();
                    StringBuilder sb4 = new StringBuilder();
                    StringBuilder sb5 = new StringBuilder();
                    StringBuilder sb6 = new StringBuilder();
                    StringBuilder sb7 = new StringBuilder();

                    // The six fixed statements are built once outside the loop because they all
                    // bind the same two placeholders, emp_code then mnth_year.
                    sb1.Append(" DELETE FROM atten WHERE emp_code = ? AND mnth_year = ? ");
                    sb2.Append(" DELETE FROM EmpPayHis WHERE emp_code = ? AND mnth_year = ? ");
                    // With delSalPay_Atten the attendance basket rows are removed; otherwise they
                    // are kept and reset to unprocessed ('N') with their batch and remark columns
                    // nulled, so the month can be processed again from the same input.
                    if (delSalPay_Atten)
                    {
                        sb3.Append(" DELETE FROM Atten_Basket WHERE emp_code = ? AND mnth_year = ? ");
                    }
                    else
                    {
                        sb3.Append(" UPDATE Atten_Basket SET PFRemarks = NULL, BatchId = NULL, RedProc = NULL, processed ='N'  WHERE emp_code = ? AND mnth_year = ? ");
                    }
                    sb4.Append(" DELETE FROM BatchTrans WHERE emp_code = ? AND mnth_year = ? ");
                    // Supplementary rows are matched by PaidIn instead of mnth_year, but the
                    // second bound value is still item.MnthYr, so PaidIn is compared with the same
                    // month-year number.
                    sb5.Append(" UPDATE Suplimen SET Processed = 'N' where emp_code = ? AND PaidIn = ? ");
                    sb6.Append(" DELETE FROM atten_priority WHERE emp_code = ? AND mnth_year = ? ");

                    // Each filter gets its own transaction, so employees handled before a failure
                    // stay committed and the loop stops at the first employee that fails.
                    foreach (var item in lstPaySlipFilter)
                    {
                        objDB.BeginTrans();

                        // Both placeholders are bound once and reused by the six statements and
                        // the loan lookup that follow.
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = item.EmpCode;
                        mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = item.MnthYr;

                        // do { ... } while (false) runs once and lets each failed step leave with
                        // break, so all failures reach the single rollback check after the block.
                        do
                        {
                            mCmd1.CommandText = sb1.ToString();
                            result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                            if (result < 0)
                            {
                                break;
                            }
                            // Salary structure history for the month is removed only when
                            // delSalHis is true; otherwise that step is skipped.
                            if (delSalHis)
                            {
                                mCmd1.CommandText = sb2.ToString();
                                result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                if (result < 0)
                                {
                                    break;
                                }
                            }
                            mCmd1.CommandText = sb3.ToString();
                            result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                            if (result < 0)
                            {
                                break;
                            }

                            mCmd1.CommandText = sb4.ToString();
                            result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                            if (result < 0)
                            {
                                break;
                            }

                            mCmd1.CommandText = sb5.ToString();
                            result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                            if (result < 0)
                            {
                                break;
                            }

                            mCmd1.CommandText = sb6.ToString();
                            result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                            if (result < 0)
                            {
                                break;
                            }

                            // Finds the loans of this employee that have loan transactions in this
                            // month; GROUP BY returns one row per loan even when it has several
                            // entries.
                            sb7.Clear();
                            sb7.Append(" select EMPLOAN.emp_code, EMPLOAN.loan_no ");
                            sb7.Append(" from LOANTRANS ");
                            sb7.Append(" INNER JOIN EMPLOAN ON LOANTRANS.loan_no = EMPLOAN.loan_no ");
                            sb7.Append(" WHERE  1=1 ");
                            sb7.Append(" AND EMPLOAN.emp_code = ? AND loan_mnth_year = ? ");
                            sb7.Append(" GROUP BY EMPLOAN.loan_no, EMPLOAN.emp_code ");
                            mCmd1.CommandText = sb7.ToString();

                            // Reads inside the open transaction and still uses the emp_code and
                            // mnth_year parameters bound before the loop.
                            DataTable empLoanTrans = objDB.TransDataSet(mCmd1.CommandText,mCmd1.Parameters).Tables[0];
                            LoanMasterDB objLoan = new LoanMasterDB(mCompanyCode, objSpineUserIdentity);
                            if (empLoanTrans != null)
                            {
                                foreach (DataRow dr in empLoanTrans.Rows)
                                {
                                     // Val reads the leading number from the text form of the
                                     // value, so a DBNull (text "") gives loan number 0.
                                     int loanno = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["loan_no"] + string.Empty));

                                    // Totals this loan's transactions for the month per entry
                                    // type, so each type is reversed against the loan master with
                                    // one amount.
                                    sb7.Clear();
                                    sb7.Append(" select SUM (Amt) Amt, ENTRYTYPE ");
                                    sb7.Append(" from LOANTRANS ");
                                    sb7.Append(" WHERE loan_no = ? AND loan_mnth_year = ? ");
                                    sb7.Append(" GROUP BY ENTRYTYPE ");

                                    mCmd1.Parameters.Clear();
                                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loanno;
                                    mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = item.MnthYr;

                                    mCmd1.CommandText = sb7.ToString();

                                    DataTable empLoanData = objDB.TransDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
                                    // The "Loan"/"DontDeductInterest" setting decides whether
                                    // interest totals are reversed; a missing setup row makes
                                    // obj?.SetupValue null, and Convert.ToInt32 of null gives 0,
                                    // which counts as the setting being off.
                                    SpinePayCommon.DAL.AppSetUpDB objSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                                    AppSetUp obj = objSetUpDB.GetItem("Loan", "DontDeductInterest");
                                    if (empLoanData != null)
                                    {
                                        // eType is the Interest value only for Interest rows; any
                                        // other row, InterestStaff included, is passed with the
                                        // Principal value.
                                        string eType = "";
                                        foreach (DataRow drData in empLoanData.Rows)
                                        {
                                            if (Convert.ToString(drData["EntryType"]) == EntryType.Interest.GetStringValue())
                                            {
                                                eType = EntryType.Interest.GetStringValue();
                                            }
                                            else
                                            {
                                                eType = EntryType.Principal.GetStringValue();
                                            }
                                            // Interest and InterestStaff totals are reversed only
                                            // when the setting is non-zero, and every other entry
                                            // type is reversed regardless. For example, with the
                                            // setting at 0, an Interest row calls nothing and
                                            // result keeps its value from the previous step.
                                            if ((Convert.ToString(drData["EntryType"]) == EntryType.Interest.GetStringValue()) && (Convert.ToInt32(obj?.SetupValue) != 0))
                                            {
                                                result = objLoan.UpdateLoanMast(loanno, item.EmpCode, Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(drData["Amt"] + string.Empty)), "S", eType, objDB);
                                            }
                                            else if ((Convert.ToString(drData["EntryType"]) == EntryType.InterestStaff.GetStringValue())
                                                && (Convert.ToInt32(obj?.SetupValue) != 0))
                                            {
                                                result = objLoan.UpdateLoanMast(loanno, item.EmpCode, Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(drData["Amt"] + string.Empty)), "S", eType, objDB);
                                            }
                                            else if ((Convert.ToString(drData["EntryType"]) != EntryType.Interest.GetStringValue())
                                                && (Convert.ToString(drData["EntryType"]) != EntryType.InterestStaff.GetStringValue()))
                                            {
                                                result = objLoan.UpdateLoanMast(loanno, item.EmpCode, Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(drData["Amt"] + string.Empty)), "S", eType, objDB);
                                            }
                                            // Leaves only the per-type loop; the checks below
                                            // carry the failure out of the loan loop and the do
                                            // block.
                                            if (result < 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (result < 0)
                                    {
                                        break;
                                    }
                                    sb7.Clear();
                                    // Resets this loan's requests, except entry type 'E', to
                                    // unprocessed for every month, since only loan_no is bound
                                    // here.
                                    sb7.Append(" UPDATE EmpRequest SET Processed = 'N' WHERE loan_no = ? AND EntryType != 'E' ");
                                    mCmd1.Parameters.Clear();
                                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loanno;
                                    mCmd1.CommandText = sb7.ToString();
                                    result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                    if (result < 0)
                                    {
                                        break;
                                    }
                                    sb7.Clear();
                                    sb7.Append(" DELETE FROM LoanTrans ");
                                    sb7.Append(" WHERE loan_no = ? AND ENTRYTYPE IN('S', 'E', 'I', 'C') AND loan_mnth_year = ? ");
                                    mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = item.MnthYr;
                                    mCmd1.CommandText = sb7.ToString();
                                    result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                    if (result < 0)
                                    {
                                        break;
                                    }
                                    sb7.Clear();
                                    // Reuses the loan_no and month parameters just bound to reset
                                    // the month's 'E' requests to unprocessed.
                                    sb7.Append(" UPDATE EmpRequest SET Processed = 'N' WHERE loan_no = ? AND EntryType = 'E' AND mnth_year = ? ");
                                    mCmd1.CommandText = sb7.ToString();
                                    result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                    if (result < 0)
                                    {
                                        break;
                                    }

                                    sb7.Clear();

                                    // With delSalPay_Atten the loan basket rows for the month go;
                                    // otherwise rows with subtype 'N' are deleted for the loan and
                                    // this month's rows are then set back to subtype 'N'.
                                    if (delSalPay_Atten)
                                    {
                                        // Runs with the loan_no and month parameters still bound
                                        // from the two statements above.
                                        sb7.Append(" DELETE FROM LoanBasket WHERE loan_no = ? AND loan_mnth_year = ? ");
                                        mCmd1.CommandText = sb7.ToString();
                                        result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                    }
                                    else
                                    {
                                        // This delete binds only loan_no, so it clears subtype 'N'
                                        // rows of this loan in every month before this month's
                                        // rows are set to 'N'.
                                        sb7.Append(" DELETE FROM LoanBasket WHERE loan_no = ? AND subtype = 'N' ");
                                        mCmd1.CommandText = sb7.ToString();
                                        mCmd1.Parameters.Clear();
                                        mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loanno;
                                        result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                        if (result < 0)
                                        {
                                            break;
                                        }

                                        sb7.Clear();

                                        sb7.Append(" UPDATE LoanBasket SET subtype = 'N' ");
                                        sb7.Append(" WHERE loan_no = ? AND loan_mnth_year = ? ");
                                        mCmd1.CommandText = sb7.ToString();
                                        mCmd1.Parameters.Clear();
                                        mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loanno;
                                        mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = item.MnthYr;
                                        result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                    }
                                    if (result < 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        } while (false);

                        // Rolls back everything done for this employee-month; errMsg names only
                        // the first employee that failed, because the loop then stops.
                        if (result < 0)
                        {
                            objDB.RollbackTrans(true);
                            errMsg = "Payslip not deleted for Employee " + item.EmpName + " - " + item.EmpTCode + " for Month " + SylaTec.CommonFunctions.GetMonthYearName(item.MnthYr, "MMM");
                            break;
                        }

                        // Committed per employee; the log entry written next is not part of this
                        // transaction.
                        objDB.CommitTrans(true);
                        string msg = "Payslip deleted for Employee " + item.EmpName + " - " + item.EmpTCode + " for Month " + SylaTec.CommonFunctions.GetMonthYearName(item.MnthYr, "MMM");
                        // The log text records which optional deletions were requested. For
                        // example, delSalHis true and delSalPay_Atten false adds " with Delete
                        // Salary Structure History.".
                        if (delSalHis || delSalPay_Atten)
                        {
                            msg += " with";
                            if (delSalHis && !delSalPay_Atten)
                            {
                                msg += " Delete Salary Structure History.";
                            }
                            else if (!delSalHis && delSalPay_Atten)
                            {
                                msg += " Delete AtPaytime/Attendance Data.";
                            }
                            else
                            {
                                msg += " Delete Salary Structure History and Delete AtPaytime/Attendance Data.";
                            }
                        }
                        AddLog(objSpineUserIdentity, msg);

                    }
                }
                // After a run with no failures this is the result of the last statement executed
                // for the last employee.
                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                // Rolls back whatever transaction is open when the exception is thrown, which is
                // the current employee's; earlier commits stay.
                objDB.RollbackTrans(true);
                Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to delete pay slip data", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                return -1;
            }
        }

        /// <summary>   Adds a log. </summary>
        /// <param name="objSpineUserIdentity"> The object spine user identity. </param>
        /// <param name="pMsg">                 A message specifying the p. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        private bool AddLog(SpineUserIdentity objSpineUserIdentity, string pMsg)
        {
            // Builds one audit record stamped with the local time, the user's id and IP address,
            // module "Payslip Delete" and action id 3.
            UserLog objUserLog = new UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = "Payslip Delete";
            objUserLog.ActionId = 3;
            objUserLog.Remarks = pMsg;
            objUserLog.IPAddress = objSpineUserIdentity.IPAddress;
            UserLogDB objUserLogDB = new UserLogDB(mCompanyCode);
            // Reports success only when the log store returns a positive count; a result of 0 or
            // less gives false.
            if (objUserLogDB.Save(objUserLog) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>   Check duplicate bank account. </summary>
        /// <param name="objGenerateStatement"> The object generate statement. </param>
        /// <param name="objSpineUserIdentity"> The object spine user identity. </param>
        /// <returns>   A DataTable. </returns>
        public DataTable CheckDuplicateBankAccount(GenerateStatement objGenerateStatement, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DataTable dtRes = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                // BankAccNo carries the name of the account column to check; null becomes "",
                // which fails the pattern below.
                string bankAccColumn = Convert.ToString(objGenerateStatement.BankAccNo ?? "");
                // The column name is concatenated into the SQL, so only identifier-shaped names
                // (letter or underscore first, then letters, digits or underscores) are accepted;
                // anything else returns null without querying.
                if (!Regex.IsMatch(bankAccColumn, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    return null;
                }

                sb = new StringBuilder();

                sb.Append(" SELECT empinfo.emp_t_code, empinfo.emp_name, empinfo.gr_code, empinfo.br_code, empinfo.dept, ");
                sb.Append(" empinfo.");
                sb.Append(bankAccColumn);
                sb.Append(" FROM empinfo INNER JOIN atten ");
                sb.Append(" ON empinfo.emp_code = atten.emp_code ");
                sb.Append(" WHERE atten.mnth_year = ? ");

                // The condition is always true, so every later filter can begin with AND.
                sb.Append(" AND 1=1 ");

                // Binds the first placeholder, the outer join's month filter on atten.
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objGenerateStatement.objReportFilters.fromMnth_year;

                // Each known column has a subquery that keeps values shared by more than one
                // employee with attendance in the month, ignoring blank and null values. For
                // example, two employees with account "123" in that month both appear, while a
                // unique number does not.
                if (Convert.ToString(objGenerateStatement.BankAccNo ?? "").ToLower() == "bank_acno")
                {
                    sb.Append(" and empinfo.bank_acno in (select bank_acno from empinfo,atten ");
                    sb.Append(" where empinfo.emp_code = atten.emp_code ");
                    sb.Append(" and atten.mnth_year = ? ");
                    sb.Append(" and bank_acno <> '' and bank_acno is not null ");
                    sb.Append(" group by bank_acno ");
                    sb.Append(" having count(bank_acno) > 1) ");

                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objGenerateStatement.objReportFilters.fromMnth_year;
                }
                else if (Convert.ToString(objGenerateStatement.BankAccNo ?? "").ToLower() == "altbankaccno")
                {
                    sb.Append(" and empinfo.AltBankAccNo in (select AltBankAccNo from empinfo,atten ");
                    sb.Append(" where empinfo.emp_code = atten.emp_code ");
                    sb.Append(" and atten.mnth_year = ? ");
                    sb.Append(" and AltBankAccNo <> '' and AltBankAccNo is not null ");
                    sb.Append(" group by AltBankAccNo ");
                    sb.Append(" having count(AltBankAccNo) > 1) ");

                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objGenerateStatement.objReportFilters.fromMnth_year;
                }
                else if (Convert.ToString(objGenerateStatement.BankAccNo ?? "").ToLower() == "altbankaccno1")
                {
                    sb.Append(" and empinfo.AltBankAccNo1 in (select AltBankAccNo1 from empinfo,atten ");
                    sb.Append(" where empinfo.emp_code = atten.emp_code ");
                    sb.Append(" and atten.mnth_year = ? ");
                    sb.Append(" and AltBankAccNo1 <> '' and AltBankAccNo1 is not null ");
                    sb.Append(" group by AltBankAccNo1 ");
                    sb.Append(" having count(AltBankAccNo1) > 1) ");

                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objGenerateStatement.objReportFilters.fromMnth_year;
                }
                else if (Convert.ToString(objGenerateStatement.BankAccNo ?? "").ToLower() == "altbankaccno2")
                {
                    sb.Append(" and empinfo.AltBankAccNo2 in (select AltBankAccNo2 from empinfo,atten ");
                    sb.Append(" where empinfo.emp_code = atten.emp_code ");
                    sb.Append(" and atten.mnth_year = ? ");
                    sb.Append(" and AltBankAccNo2 <> '' and AltBankAccNo2 is not null ");
                    sb.Append(" group by AltBankAccNo2 ");
                    sb.Append(" having count(AltBankAccNo2) > 1) ");

                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objGenerateStatement.objReportFilters.fromMnth_year;
                }
                else
                {
                    // A column name that passes the pattern but is not one of the four known ones
                    // gets a false condition, so the query runs and returns no rows.
                    sb.Append(" AND 1=2 ");
                }

                // Filters by bank only for a positive BankId; its placeholder comes after the
                // month placeholders, matching the order the parameters are added.
                if (objGenerateStatement.BankId > 0)
                {
                    sb.Append(" AND empinfo.BankId = ? ");

                    mCmd1.Parameters.Add("@BankId", OleDbType.Integer).Value = objGenerateStatement.BankId;
                }

                // Adds the caller's standard employee filters against the empinfo alias.
                sb.Append(SpinePayFilters.BuildStdCondition(objGenerateStatement.objStandardFilters, objSpineUserIdentity, "empinfo"));

                mCmd1.CommandText = sb.ToString();

                // The result table is the first table of the data set; a null data set or one
                // without tables gives null.
                DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtRes = ds.Tables[0];
                    }
                }

                return dtRes;
            }
            catch (Exception ex)
            {

                System.Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Check Duplicate Bank Account", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                // Any exception is logged and reported to the caller as null, the same value
                // returned for an invalid column name.
                return null;
            }
        }

        /// <summary>   Saves a payslip notes. </summary>
        /// <param name="obj">              The object. </param>
        /// <param name="isRecordExists">   [in,out] If true, is record exists. </param>
        /// <returns>   An int. </returns>
        public int SavePayslipNotes(Atten1_Notes obj, ref Boolean isRecordExists)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Runs before the command is built because IsNotesExists also resets mCmd1 and sb;
                // the caller receives the outcome through isRecordExists.
                isRecordExists = IsNotesExists(obj);
                if (!isRecordExists)
                {
                    // Inserts when no note exists for this employee, month and note type,
                    // otherwise updates its text.
                    sb.Clear();
                    sb.Append(" Insert into atten1( ");
                    sb.Append(" Notes, emp_code, mnth_year, NoteType ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ?  ) ");
                }
                else
                {
                    sb.Clear();
                    sb.Append(" Update atten1 Set  ");
                    sb.Append(" Notes = ? ");
                    sb.Append(" Where emp_code = ? and mnth_year=? and NoteType = ? ");
                }
                // Both statements list their placeholders as Notes, emp_code, mnth_year, NoteType,
                // so one parameter list serves insert and update.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Notes", OleDbType.VarChar).Value = obj.Notes ?? "";
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@NoteType", OleDbType.VarChar).Value = obj.NoteType;
                

                // Returns the affected-row count from ExecNonQuery, or -1 when an exception is
                // logged.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save atten note master.", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                // If IsNotesExists itself failed it returned false, so the insert path was taken.
                return -1;
            }
        }

        /// <summary>   Query if 'obj' is notes exists. </summary>
        /// <param name="obj">  The object. </param>
        /// <returns>   True if notes exists, false if not. </returns>
        public Boolean IsNotesExists(Atten1_Notes obj)
        {
            try
            {
                // Looks up a note by employee, month and note type; only the presence of a row
                // matters, not its columns.
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                Boolean result = false;

                sb.Append(" SELECT  ");
                sb.Append(" mnth_year,Notes,NoteType ");
                sb.Append(" FROM atten1 ");
                sb.Append(" WHERE emp_code = ? and mnth_year=? and NoteType=? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.VarChar).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@noteType", OleDbType.VarChar).Value = obj.NoteType;

                // The reader is stored in the field dr so the finally block can close it if an
                // exception occurs before Close.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // HasRows is enough to decide; no row is read.
                    if (dr.HasRows)
                    {
                        result = true;
                    }
                    dr.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of atten note master.", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                // An error is logged and reported as "no note", the same answer as an empty
                // lookup.
                return false;
            }
            finally
            {
                // Closes the reader only when it is still open, since the normal path already
                // closed it.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>   Gets atten 1 notes list. </summary>
        /// <param name="objStandardFilters">       The object standard filters. </param>
        /// <param name="objSpineUserIdentity">     The object spine user identity. </param>
        /// <param name="objReportFilters">         The object report filters. </param>
        /// <returns>   The atten 1 notes list. </returns>
        public List<Atten1_Notes> GetAtten1_NotesList(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, ReportFilters objReportFilters)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<Atten1_Notes> lstAttenNotes = null;
                Atten1_Notes objAtten1Notes = null;
                string notetype = string.Empty;

                mCmd1.Parameters.Clear();

                // Lists notes for employees matched by the standard filters and current-employee
                // condition, across the month range and for one note type.
                sb.Append(" SELECT ");
                sb.Append(" atten1.emp_code,atten1.mnth_year,atten1.Notes,atten1.NoteType ");
                sb.Append(" FROM empinfo inner join atten1 ");
                sb.Append(" ON empinfo.emp_code = atten1.emp_code ");
                sb.Append(" WHERE atten1.mnth_year>=? and atten1.mnth_year<=? ");

                sb.Append(" and NoteType=? ");

                // The appended filters are written against the empinfo alias of the join.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                // The current-employee condition covers the first date of fromMnth_year through
                // the last date of toMnth_year and receives mCmd1 by reference.
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year), CommonFunctions.GetLastDateOfMonth(objReportFilters.toMnth_year), SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "", false, false));

                // The note type follows the first set flag in the order supplementary "S", arrears
                // "A", yearly "Y". For example, arrears and yearly both set give "A"; with none
                // set the type is "M", and with only GetFinalSettlementData set it stays "".
                if (objReportFilters.GetSupplementaryPayslipData)
                {
                    notetype = "S";
                }
                else if (objReportFilters.GetArrearsPayslipData)
                {
                    notetype = "A";
                }
                else if (objReportFilters.GetYearlyPayslip)
                {
                    notetype = "Y";
                }
                else if (!objReportFilters.GetFinalSettlementData)
                {
                    notetype = "M";
                }

                mCmd1.CommandText = sb.ToString();
                // The range bounds are inclusive month-year numbers bound to the two mnth_year
                // placeholders, followed by the note type.
                mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                mCmd1.Parameters.Add("@notetype", OleDbType.VarChar).Value = notetype;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so no matching notes gives
                        // null, not an empty list.
                        lstAttenNotes = new List<Atten1_Notes>();
                        while (dr.Read())
                        {
                            objAtten1Notes = new Atten1_Notes();
                            // Val turns the text form of each column into a number, with empty or
                            // DBNull values giving 0.
                            objAtten1Notes.emp_code = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"] + string.Empty));
                            objAtten1Notes.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"] + string.Empty));
                            objAtten1Notes.Notes = Convert.ToString(dr["Notes"] + string.Empty);
                            objAtten1Notes.NoteType = Convert.ToString(dr["NoteType"] + string.Empty);
                            lstAttenNotes.Add(objAtten1Notes);
                        }
                    }
                    dr.Close();
                }
                // Returns null on no rows or on error, so callers must handle null.
                return lstAttenNotes;
            }
            catch (Exception ex)
            {
                Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of atten note master.", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>   Gets atten 1 notes list for pay slip. </summary>
        /// <param name="objReportFilters">     The object report filters. </param>
        /// <param name="cmd">                  The command. </param>
        /// <param name="parameters">           Options for controlling the operation. </param>
        /// <returns>   The atten 1 notes list for pay slip. </returns>
        public List<Atten1_Notes> GetAtten1_NotesListForPaySlip(ReportFilters objReportFilters, string cmd, OleDbParameterCollection parameters)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<Atten1_Notes> lstAttenNotes = null;
                Atten1_Notes objAtten1Notes = null;
                mCmd1.Parameters.Clear();
                string notetype = string.Empty;

                // Turns the caller's query into a subquery of employee codes. Every case-sensitive
                // "FROM" becomes "~", everything before the first one is cut off, and each "~" is
                // turned back into " FROM ". For example, "SELECT a, b FROM empinfo WHERE x=?"
                // becomes "SELECT distinct empinfo.emp_code FROM  empinfo WHERE x=?".
                string tmpStr = cmd.Replace("FROM", "~");
                int n1 = tmpStr.IndexOf("~");

                // If cmd has no upper-case "FROM", IndexOf gives -1, Substring throws, and the
                // catch returns null.
                tmpStr = tmpStr.Substring(n1);

                tmpStr = "SELECT distinct empinfo.emp_code" + tmpStr.Replace("~", " FROM ");

                sb.Append(" SELECT ");
                sb.Append(" atten1.emp_code,atten1.mnth_year,atten1.Notes,atten1.NoteType ");
                sb.Append(" FROM empinfo inner join atten1 ");
                sb.Append(" ON empinfo.emp_code = atten1.emp_code ");
                sb.Append(" WHERE ");

                // The rebuilt caller query is embedded inside IN ( ... ), so its placeholders come
                // before the month and note-type placeholders.
                sb.Append(" empinfo.emp_code in ( ");
                sb.Append(tmpStr);
                sb.Append(" )");

                sb.Append(" AND ");

                sb.Append("atten1.mnth_year>=? and atten1.mnth_year<=? ");

                sb.Append(" and NoteType=? ");

                mCmd1.CommandText = sb.ToString();

                // Same note-type choice as GetAtten1_NotesList: "S", then "A", then "Y", otherwise
                // "M" unless only final settlement is requested, which leaves "".
                if (objReportFilters.GetSupplementaryPayslipData)
                {
                    notetype = "S";
                }
                else if (objReportFilters.GetArrearsPayslipData)
                {
                    notetype = "A";
                }
                else if (objReportFilters.GetYearlyPayslip)
                {
                    notetype = "Y";
                }
                else if (!objReportFilters.GetFinalSettlementData)
                {
                    notetype = "M";
                }

                
                // The caller's parameters are copied by name and value first, in their original
                // order, to fill the embedded subquery's placeholders.
                for (int n = 0; n < parameters.Count; n++)
                {
                    mCmd1.Parameters.AddWithValue(parameters[n].ParameterName, parameters[n].Value);
                }
                // These three are added last because their placeholders follow the subquery in the
                // SQL text.
                mCmd1.Parameters.Add("@AttPaidin1", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                mCmd1.Parameters.Add("@AttPaidin2", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                mCmd1.Parameters.Add("@NoteType", OleDbType.VarChar).Value = notetype;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lstAttenNotes = new List<Atten1_Notes>();
                        while (dr.Read())
                        {
                            objAtten1Notes = new Atten1_Notes();
                            objAtten1Notes.emp_code = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"] + string.Empty));
                            objAtten1Notes.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"] + string.Empty));
                            objAtten1Notes.Notes = Convert.ToString(dr["Notes"] + string.Empty);
                            objAtten1Notes.NoteType = Convert.ToString(dr["NoteType"] + string.Empty);
                            lstAttenNotes.Add(objAtten1Notes);
                        }
                    }
                    dr.Close();
                }
                // Null when no notes match.
                return lstAttenNotes;
            }
            catch (Exception ex)
            {
                Type ExType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of atten note master.", ex, ExType, ExceptionHandler.ExceptionType.DataLayerException);
                // Errors, including a cmd without "FROM", are logged and give null.
                return null;
            }
            finally

            {
                // Ensures the reader field is closed even when reading throws.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
        #endregion DB methods
        #endregion
    }
}
