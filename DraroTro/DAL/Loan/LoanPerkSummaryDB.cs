/*
 * Reads and rewrites the monthly loan perquisite rows of LoanPerkSummary through a database object
 * built once in the constructor. GetList builds a parameterised SELECT for one employee over a
 * month range, can narrow it to one loan, and maps each row to a LoanPerkSummary. Save deletes a
 * loan's rows in a month range and inserts the given rows inside one transaction, so a failure
 * leaves the earlier rows in place. The command, reader and string builder fields are per-instance
 * scratch state that each method call sets up again.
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
    /// Data access for the yearly loan perquisite summary.
    /// </summary>
    public class LoanPerkSummaryDB
    {
        /// <summary>
        /// Full name of this class, resolved with Type.GetType in the catch blocks so the exception
        /// log records where the error came from.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Loan.LoanPerkSummaryDB";

        /// <summary>
        /// Scratch objects shared by the methods: each call fetches a fresh command into mCmd1 and
        /// builds a new sb before use.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public LoanPerkSummaryDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The company code is the name of a connection string in the application
            // configuration; a code with no entry there makes the lookup return null and this
            // constructor throw.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The configured string goes through EncodeData before the factory sees it; the second
            // constructor expects a provider string already in that form.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public LoanPerkSummaryDB(String mProvider, int dbType)
        {
            this.mProvider = mProvider;
            this.mGDatabaseType = dbType;
            // mCompanyCode stays empty on this path; no method in this class reads it.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The perquisite summary rows (LoanPerkSummary) of one employee for the months
        /// fromMnthYear..toMnthYear, by loan and month; loan_no above 0 keeps one loan. Null on
        /// error.
        /// </summary>
        public List<LoanPerkSummary> GetList(int emp_code, int fromMnthYear, int toMnthYear, int loan_no)
        {
            try
            {
                List<LoanPerkSummary> objList = new List<LoanPerkSummary>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT emp_code, Loan_no, mnth_year, yr, mnth, balamt, intamt, intdays, intper, intperk, IsPerk, projtype, projTypeDesc FROM LoanPerkSummary ");
                // Both month bounds are inclusive. The '?' markers are positional, so parameters
                // must be added in the same order the markers appear in the text.
                sb.Append(" WHERE emp_code = ? AND mnth_year >= ? AND mnth_year <= ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@fromMnthYear", OleDbType.Integer).Value = fromMnthYear;
                mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = toMnthYear;
                // A loan_no of 0 or below adds no condition and returns every loan of the employee
                // in the range.
                if (loan_no > 0)
                {
                    sb.Append(" AND Loan_no = ? ");
                    mCmd1.Parameters.Add("@Loan_no", OleDbType.Integer).Value = loan_no;
                }
                // Rows come back grouped by loan, with months ascending within each loan.
                sb.Append(" ORDER BY Loan_no, mnth_year ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // With no rows the method still returns the empty list created above, not
                    // null, unlike GetList in LoanTransactionDB.
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            LoanPerkSummary obj = new LoanPerkSummary();
                            // Appending "" turns a DBNull into an empty string, which
                            // Conversion.Val reads as 0, so NULL columns become 0 instead of
                            // throwing. Convert.ToInt32 then rounds any fraction to even: 12.5
                            // becomes 12 and 13.5 becomes 14.
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.Loan_no = Convert.ToInt32(Conversion.Val(dr["Loan_no"] + ""));
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.yr = Convert.ToInt32(Conversion.Val(dr["yr"] + ""));
                            obj.mnth = Convert.ToInt32(Conversion.Val(dr["mnth"] + ""));
                            obj.balamt = Conversion.Val(dr["balamt"] + "");
                            obj.intamt = Conversion.Val(dr["intamt"] + "");
                            obj.intdays = Convert.ToInt32(Conversion.Val(dr["intdays"] + ""));
                            obj.intper = Conversion.Val(dr["intper"] + "");
                            obj.intperk = Convert.ToInt32(Conversion.Val(dr["intperk"] + ""));
                            obj.IsPerk = Convert.ToInt32(Conversion.Val(dr["IsPerk"] + ""));
                            // Convert.ToByte throws for values outside 0..255, which leads to the
                            // catch block and a null result.
                            obj.projtype = Convert.ToByte(Conversion.Val(dr["projtype"] + ""));
                            obj.projTypeDesc = Convert.ToString(dr["projTypeDesc"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                // Any conversion or database error discards the whole list, so callers must treat
                // null as failure.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan perquisite summary.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes the reader when an exception left it open; on the normal path it was
                // already closed above.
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
        /// Replaces the perquisite summary of the loan loan_no for the months
        /// fromMnthYear..toMnthYear with the given rows, in one transaction. The number of rows
        /// written, or -1 on error (nothing is changed then).
        /// </summary>
        public int Save(List<LoanPerkSummary> lstLoanPerkSummary, int fromMnthYear, int toMnthYear, int loan_no)
        {
            // Set only after BeginTrans succeeds, so the catch rolls back only a transaction that
            // was actually started.
            bool inTrans = false;
            try
            {
                int count = 0;
                objDB.BeginTrans();
                inTrans = true;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Loan_no", OleDbType.Integer).Value = loan_no;
                mCmd1.Parameters.Add("@fromMnthYear", OleDbType.Integer).Value = fromMnthYear;
                mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = toMnthYear;
                // The delete is keyed on loan and month range only, not on employee, and its row
                // count is not added to the result.
                objDB.ExecTrans(" DELETE FROM LoanPerkSummary WHERE Loan_no = ? AND mnth_year >= ? AND mnth_year <= ? ", mCmd1.Parameters);

                // A null list is treated as empty: the range is still cleared and 0 is returned.
                foreach (LoanPerkSummary obj in lstLoanPerkSummary ?? new List<LoanPerkSummary>())
                {
                    // Each row gets a freshly fetched command, so no parameters of the previous
                    // insert remain.
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                    mCmd1.Parameters.Add("@Loan_no", OleDbType.Integer).Value = obj.Loan_no;
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                    mCmd1.Parameters.Add("@yr", OleDbType.Integer).Value = obj.yr;
                    mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = obj.mnth;
                    mCmd1.Parameters.Add("@balamt", OleDbType.Double).Value = obj.balamt;
                    mCmd1.Parameters.Add("@intamt", OleDbType.Double).Value = obj.intamt;
                    mCmd1.Parameters.Add("@intdays", OleDbType.Integer).Value = obj.intdays;
                    mCmd1.Parameters.Add("@intper", OleDbType.Double).Value = obj.intper;
                    mCmd1.Parameters.Add("@intperk", OleDbType.Integer).Value = obj.intperk;
                    mCmd1.Parameters.Add("@IsPerk", OleDbType.Integer).Value = obj.IsPerk;
                    mCmd1.Parameters.Add("@projtype", OleDbType.TinyInt).Value = obj.projtype;
                    // Appending "" stores an empty string rather than NULL when projTypeDesc is
                    // null.
                    mCmd1.Parameters.Add("@projTypeDesc", OleDbType.VarChar).Value = obj.projTypeDesc + "";
                    // The result adds up the rows each insert reports. For example, three rows
                    // that each report 1 give 3.
                    count += objDB.ExecTrans(" INSERT INTO LoanPerkSummary (emp_code, Loan_no, mnth_year, yr, mnth, balamt, intamt, intdays, intper, intperk, IsPerk, projtype, projTypeDesc) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) ", mCmd1.Parameters);
                }
                // The commit runs only after every insert has succeeded; an exception before this
                // point reaches the rollback below.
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
                ExceptionHandler.ExceptionLog("Cannot save loan perquisite summary.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
