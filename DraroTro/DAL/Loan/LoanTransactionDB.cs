/*
 * Inserts, updates and reads loan transactions in LoanTrans, and summarises an employee's loans
 * over a date range. SaveTrans chooses an insert or an update from the object's SrNo. It can run
 * on a database object and transaction supplied by the caller instead of the instance's own.
 * GetList reads transactions joined to their loan's employee, and GetLoanBalanceDetails groups
 * each loan's period interest into a DataTable. The instance holds one database object, built from
 * either a company code or an encoded provider string, and reuses its command, reader and builder
 * fields on each call.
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
using DraroTro.BO.Loan;

namespace DraroTro.DAL.Loan
{
    /// <summary>
    /// Data access for loan transactions (LoanTrans).
    /// </summary>
    public class LoanTransactionDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Loan.LoanTransactionDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// Also passed to GetMaxID, so a new SrNo is read from the same database the row is written
        /// to.
        /// </summary>
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public LoanTransactionDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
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
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public LoanTransactionDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // Stored as given; unlike the first constructor, this one does not encode it.
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Saves one loan transaction (LoanTrans): SrNo 0 inserts it under a new SrNo (written back
        /// into obj), any other SrNo updates that row. With useTrans and objDBTrans it runs in that
        /// transaction. The affected row count, or -1 on error.
        /// </summary>
        public int SaveTrans(LoanTransaction obj, PelriZa.Interface.IDatabase objDBTrans, bool useTrans)
        {
            try
            {
                // Both conditions are needed: useTrans with a null objDBTrans falls back to the
                // instance's own database and a plain non-query.
                bool inTrans = useTrans && objDBTrans != null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                // SrNo 0 means the row is not yet saved; any other value, negative ones included,
                // is treated as an existing row to update.
                if (obj.SrNo == 0)
                {
                    sb.Append(" INSERT INTO LoanTrans (Loan_No, loan_mnth_year, Dt, amt, SalInt, entrytype, subtype, Narration, SrNo) ");
                    sb.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?) ");
                    // The new SrNo comes from GetMaxID and is read through the caller's
                    // transaction when one is used. It is stored in obj before the insert runs, so
                    // the caller sees the number that was used.
                    obj.SrNo = inTrans ? DBCommon.GetMaxID("LoanTrans", "SrNo", mProvider, objDBTrans) : DBCommon.GetMaxID("LoanTrans", "SrNo", mProvider);
                }
                else
                {
                    sb.Append(" UPDATE LoanTrans SET Loan_No = ?, loan_mnth_year = ?, Dt = ?, amt = ?, SalInt = ?, ");
                    sb.Append(" entrytype = ?, subtype = ?, Narration = ? ");
                    sb.Append(" WHERE SrNo = ? ");
                }
                mCmd1.CommandText = sb.ToString();
                // Positional parameters: SrNo last fits both the insert and the update's WHERE.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Loan_No", OleDbType.Integer).Value = obj.Loan_No;
                mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = obj.loan_mnth_year;
                mCmd1.Parameters.Add("@Dt", OleDbType.Date).Value = obj.Dt;
                mCmd1.Parameters.Add("@amt", OleDbType.Double).Value = obj.Amt;
                mCmd1.Parameters.Add("@SalInt", OleDbType.Double).Value = obj.SalInt;
                // Appending "" sends empty strings instead of NULL for missing text.
                mCmd1.Parameters.Add("@entrytype", OleDbType.VarChar).Value = obj.EntryType + "";
                mCmd1.Parameters.Add("@subtype", OleDbType.VarChar).Value = obj.subtype + "";
                mCmd1.Parameters.Add("@Narration", OleDbType.VarChar).Value = obj.Narration + "";
                mCmd1.Parameters.Add("@SrNo", OleDbType.Integer).Value = obj.SrNo;

                if (inTrans)
                {
                    // The caller's transaction is neither committed nor rolled back here, even on
                    // error; that stays with the caller.
                    return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save loan transaction.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // If GetMaxID itself throws, the assignment never happens, so obj.SrNo stays 0 and
                // a retry still inserts.
                return -1;
            }
        }

        /// <summary>
        /// The transactions of a loan and/or an employee's loans (0 skips that filter), by date.
        /// Null when nothing matches or on error.
        /// </summary>
        public List<LoanTransaction> GetList(int loan_no, int emp_code)
        {
            try
            {
                List<LoanTransaction> objList = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT LoanTrans.SrNo, LoanTrans.Loan_No, LoanTrans.loan_mnth_year, LoanTrans.Dt, LoanTrans.amt, ");
                sb.Append(" LoanTrans.SalInt, LoanTrans.entrytype, LoanTrans.subtype, LoanTrans.Narration, emploan.emp_code ");
                sb.Append(" FROM LoanTrans INNER JOIN emploan ON emploan.loan_no = LoanTrans.Loan_No ");
                // 1=1 lets every optional filter start with AND. With both filters at 0, all
                // transactions of all loans are returned.
                sb.Append(" WHERE 1=1 ");
                if (loan_no > 0)
                {
                    sb.Append(" AND LoanTrans.Loan_No = ? ");
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                }
                // With both values given, a row must be for that loan and belong to that employee,
                // so a loan of another employee yields nothing.
                if (emp_code > 0)
                {
                    sb.Append(" AND emploan.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                // SrNo breaks ties between transactions with the same date.
                sb.Append(" ORDER BY LoanTrans.Dt, LoanTrans.SrNo ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so no match returns null, the
                        // same as an error.
                        objList = new List<LoanTransaction>();
                        while (dr.Read())
                        {
                            LoanTransaction obj = new LoanTransaction();
                            obj.SrNo = Convert.ToInt32(Conversion.Val(dr["SrNo"] + ""));
                            obj.Loan_No = Convert.ToInt32(Conversion.Val(dr["Loan_No"] + ""));
                            obj.loan_mnth_year = Convert.ToInt32(Conversion.Val(dr["loan_mnth_year"] + ""));
                            // A NULL date becomes DateTime.MinValue through
                            // Convert.ToDateTime(null).
                            obj.Dt = Convert.ToDateTime(dr["Dt"] == DBNull.Value ? null : dr["Dt"]);
                            obj.Amt = Conversion.Val(dr["amt"] + "");
                            obj.SalInt = Conversion.Val(dr["SalInt"] + "");
                            obj.EntryType = Convert.ToString(dr["entrytype"] + "");
                            obj.subtype = Convert.ToString(dr["subtype"] + "");
                            obj.Narration = Convert.ToString(dr["Narration"] + "");
                            // Only emp_code of the employee is filled.
                            obj.objEmployee = new Employee();
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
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
                ExceptionHandler.ExceptionLog("Cannot fetch loan transactions.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// The employee's loans taken by dtTo that have a balance left or a transaction in
        /// dtFrom..dtTo, by date taken. Columns in this order: loan_no, bal_loan (current balance),
        /// LoanDesc (loan type), IntAmt (interest recovered in the period), date_taken. Null on
        /// error.
        /// </summary>
        public DataTable GetLoanBalanceDetails(int emp_code, DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                DataTable dtLoan = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT emploan.loan_no, ISNULL(emploan.bal_loan, 0) bal_loan, LoanType.LoanDesc, ");
                sb.Append(" ISNULL(SUM(LoanTrans.SalInt), 0) IntAmt, emploan.date_taken ");
                // The LEFT JOIN keeps loans whose type has no LoanType row; their LoanDesc is
                // NULL.
                sb.Append(" FROM emploan LEFT JOIN LoanType ON LoanType.loanTypeId = emploan.LoanTypeId ");
                // The date range sits in the join condition rather than the WHERE. A loan with no
                // transaction in the period therefore still gives one row, with NULL LoanTrans
                // columns, instead of disappearing.
                sb.Append(" LEFT JOIN LoanTrans ON LoanTrans.Loan_No = emploan.loan_no AND LoanTrans.Dt >= ? AND LoanTrans.Dt <= ? ");
                // The join's two markers come before the WHERE's, so the dates must be added
                // before emp_code and date_taken.
                mCmd1.Parameters.Add("@DtFrom", OleDbType.Date).Value = dtFrom;
                mCmd1.Parameters.Add("@DtTo", OleDbType.Date).Value = dtTo;
                sb.Append(" WHERE emploan.emp_code = ? AND emploan.date_taken <= ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // dtTo bounds both the transactions and the loans, so a loan taken after the
                // period is left out even if it has a balance.
                mCmd1.Parameters.Add("@date_taken", OleDbType.Date).Value = dtTo;
                // Grouping by the loan's own columns makes SUM and COUNT run over that loan's
                // transactions in the period.
                sb.Append(" GROUP BY emploan.loan_no, emploan.bal_loan, LoanType.LoanDesc, emploan.date_taken ");
                // COUNT on a LoanTrans column skips the NULL row of a loan with no transactions.
                // Example: a loan with bal_loan 0 and two transactions in the period is kept, with
                // their SalInt summed. One with bal_loan 0 and no transactions is dropped. One
                // with bal_loan 1500 and no transactions is kept with IntAmt 0.
                sb.Append(" HAVING ISNULL(emploan.bal_loan, 0) > 0 OR COUNT(LoanTrans.Loan_No) > 0 ");
                sb.Append(" ORDER BY emploan.date_taken ");

                mCmd1.CommandText = sb.ToString();
                DataSet dsLoan = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // Returns null when the query gives no table, and an empty table when no loan
                // matches.
                if (dsLoan != null && dsLoan.Tables.Count > 0)
                {
                    dtLoan = dsLoan.Tables[0];
                }
                return dtLoan;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan balance details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }
    }
}
