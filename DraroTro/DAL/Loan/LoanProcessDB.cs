/*
 * Reads and locks the loan deductions queued for a salary month in LoanBasket. GetLoanBasketList
 * joins each basket entry to its loan and employee and applies optional lock, batch and subtype
 * filters. It also adds the standard employee filters for the user held by the instance, then maps
 * the rows to LoanTransaction objects. For each loan number, LockLoanBasket reads the loan's
 * instalment, balance and interest from emploan, subtracts the caller's adjustments and replaces
 * the month's 'S' row with a locked one, all in one transaction. The rows it writes carry locked 1
 * and subtype 'N', so GetLoanBasketList with locked 1 and subtype "N" finds them.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using DraroTro.BO.Loan;

namespace DraroTro.DAL.Loan
{
    /// <summary>
    /// Loan deductions of a salary month (LoanBasket, LoanTrans).
    /// </summary>
    public class LoanProcessDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Loan.LoanProcessDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Identity passed to BuildStdCondition, which adds the standard employee filters to basket
        /// queries.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public LoanProcessDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Throws when the configuration has no connection string named by the company code.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The loan basket entries (LoanBasket) of a month with their employee, by loan and entry
        /// type. locked 0 or 1 keeps the unlocked or locked entries (-1 all); batchId above 0 the
        /// entries of that batch; subtype "N" the entries not yet posted (subtype 'N', blank or
        /// NULL), any other non-empty value that subtype. Null when nothing matches or on error.
        /// </summary>
        public List<LoanTransaction> GetLoanBasketList(StandardFilters objStandardFilters, int mnth_year, int locked, int batchId, string subtype)
        {
            try
            {
                List<LoanTransaction> objList = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT LoanBasket.loan_no, LoanBasket.loan_mnth_year, LoanBasket.EntryType, LoanBasket.Dt, ");
                sb.Append(" LoanBasket.amt, LoanBasket.SalInt, LoanBasket.subtype, LoanBasket.locked, LoanBasket.Narration, ");
                sb.Append(" emploan.emp_code, empinfo.emp_t_code, empinfo.emp_name ");
                // The inner joins drop basket entries whose loan has no emploan row or whose
                // employee has no empinfo row.
                sb.Append(" FROM LoanBasket INNER JOIN emploan ON emploan.loan_no = LoanBasket.loan_no ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = emploan.emp_code ");
                sb.Append(" WHERE LoanBasket.loan_mnth_year = ? ");
                mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = mnth_year;
                // A locked value below 0 skips the lock filter; 0 or 1 is sent as a tiny integer.
                if (locked >= 0)
                {
                    sb.Append(" AND LoanBasket.locked = ? ");
                    mCmd1.Parameters.Add("@locked", OleDbType.TinyInt).Value = locked;
                }
                if (batchId > 0)
                {
                    sb.Append(" AND LoanBasket.BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                }
                // A null or empty subtype skips the subtype filter entirely.
                if (!string.IsNullOrEmpty(subtype))
                {
                    // Only the choice of condition ignores case; the parameter below carries
                    // subtype exactly as passed, not upper-cased.
                    if (subtype.ToUpper() == "N")
                        sb.Append(" AND (LoanBasket.subtype = ? OR LoanBasket.subtype = '' OR LoanBasket.subtype IS NULL) ");
                    else
                        sb.Append(" AND LoanBasket.subtype = ? ");
                    // Each branch has exactly one marker, so one parameter serves either
                    // condition.
                    mCmd1.Parameters.Add("@subtype", OleDbType.VarChar).Value = subtype;
                }
                // Appended after every parameterised condition, so the parameters added above
                // still line up with the markers that come before it.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Entries of one loan come out together, ordered by entry type.
                sb.Append(" ORDER BY LoanBasket.loan_no, LoanBasket.EntryType ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so an empty result returns
                        // null, the same as an error.
                        objList = new List<LoanTransaction>();
                        while (dr.Read())
                        {
                            LoanTransaction obj = new LoanTransaction();
                            obj.Loan_No = Convert.ToInt32(Conversion.Val(dr["loan_no"] + ""));
                            obj.loan_mnth_year = Convert.ToInt32(Conversion.Val(dr["loan_mnth_year"] + ""));
                            obj.EntryType = Convert.ToString(dr["EntryType"] + "");
                            // A NULL date goes through Convert.ToDateTime(null), which gives
                            // DateTime.MinValue rather than throwing.
                            obj.Dt = Convert.ToDateTime(dr["Dt"] == DBNull.Value ? null : dr["Dt"]);
                            obj.Amt = Conversion.Val(dr["amt"] + "");
                            obj.SalInt = Conversion.Val(dr["SalInt"] + "");
                            obj.subtype = Convert.ToString(dr["subtype"] + "");
                            // Convert.ToByte throws above 255, which leads to the catch and a null
                            // result.
                            obj.Locked = Convert.ToByte(Conversion.Val(dr["locked"] + ""));
                            obj.Narration = Convert.ToString(dr["Narration"] + "");
                            // Only the employee's code, display code and name are filled; other
                            // Employee members keep their defaults.
                            obj.objEmployee = new Employee();
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan basket.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>
        /// Locks the month's instalment of each listed loan: its instalment row (EntryType 'S') of
        /// the month in LoanBasket is written again, locked, dated dtForProcess, for the loan's
        /// instalment (at most the balance) less the month's loan adjustments of lstLoanAdj, with
        /// the loan's interest unless pDontDeductInt is 1. All loans in one transaction; the number
        /// of loans locked, or -1 on error (nothing is locked then).
        /// </summary>
        public int LockLoanBasket(List<LoanTransaction> lstLoanAdj, List<int> lstLoanNo, DateTime dtForProcess, int UserId, int mnth_year, int pDontDeductInt)
        {
            // Set only after BeginTrans succeeds, so the catch rolls back only a transaction that
            // was started.
            bool inTrans = false;
            try
            {
                int count = 0;
                objDB.BeginTrans();
                inTrans = true;
                // A loan listed twice is processed twice: its 'S' row is replaced again and the
                // count rises by 2.
                foreach (int loan_no in lstLoanNo)
                {
                    // One command per loan; its parameters are cleared before each of the three
                    // statements it runs.
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    sb.Append(" SELECT bal_loan, ins_loan, int_amount FROM emploan WHERE loan_no = ? ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                    DataSet dsLoan = objDB.TransDataSet(sb.ToString(), mCmd1.Parameters);
                    // Loans without an emploan row are skipped and not counted, and the run
                    // carries on.
                    if (dsLoan == null || dsLoan.Tables.Count == 0 || dsLoan.Tables[0].Rows.Count == 0)
                    {
                        continue;
                    }
                    DataRow row = dsLoan.Tables[0].Rows[0];
                    // Adds up the Amt of every adjustment for this loan; a null list means no
                    // adjustments.
                    double adjusted = lstLoanAdj == null ? 0 : lstLoanAdj.Where(x => x.Loan_No == loan_no).Sum(x => x.Amt);
                    // The instalment is capped at the balance, the adjustments are taken off, and
                    // the result is floored at 0. Example: ins_loan 5000, bal_loan 3000 and
                    // adjustments of 1000 give min(5000, 3000) - 1000 = 2000. Adjustments of 4000
                    // would give -1000, which is raised to 0.
                    double amt = Math.Max(0, Math.Min(Conversion.Val(row["ins_loan"] + ""), Conversion.Val(row["bal_loan"] + "")) - adjusted);
                    // Any pDontDeductInt other than 1 keeps the loan's int_amount as the month's
                    // interest.
                    double salInt = pDontDeductInt == 1 ? 0 : Conversion.Val(row["int_amount"] + "");

                    sb.Clear();
                    // Only this loan's 'S' row for the month is removed, locked or not; other
                    // entry types stay.
                    sb.Append(" DELETE FROM LoanBasket WHERE loan_no = ? AND loan_mnth_year = ? AND EntryType = 'S' ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                    mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = mnth_year;
                    objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);

                    sb.Clear();
                    sb.Append(" INSERT INTO LoanBasket (loan_no, loan_mnth_year, EntryType, Dt, amt, SalInt, subtype, locked, UserId) ");
                    // EntryType 'S', subtype 'N' and locked 1 are fixed in the text; this insert
                    // does not write Narration or BatchId.
                    sb.Append(" VALUES (?, ?, 'S', ?, ?, ?, 'N', 1, ?) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                    mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@Dt", OleDbType.Date).Value = dtForProcess;
                    mCmd1.Parameters.Add("@amt", OleDbType.Double).Value = amt;
                    mCmd1.Parameters.Add("@SalInt", OleDbType.Double).Value = salInt;
                    mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = UserId;
                    // A loan is counted only when its insert reports affected rows; whether the
                    // delete found anything does not matter.
                    if (objDB.ExecTrans(sb.ToString(), mCmd1.Parameters) > 0)
                    {
                        count++;
                    }
                }
                // All loans commit together; an exception on any loan also rolls back every loan
                // processed before it.
                objDB.CommitTrans(true);
                return count;
            }
            catch (Exception ex)
            {
                if (inTrans)
                {
                    objDB.RollbackTrans(true);
                }
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot lock loan basket.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
