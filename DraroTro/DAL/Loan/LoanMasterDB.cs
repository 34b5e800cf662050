/*
 * Reads and changes employee loans in emploan. GetList lists loans with their type and loan head,
 * UpdateLoanMast moves one loan's balance by an amount, UpdateLoanBalance recomputes balances from
 * the LoanTrans postings, and Save writes chosen columns of one loan. Both constructors resolve
 * the company's connection and database object from configuration; only the second stores a user
 * identity, and GetList takes its own identity argument instead. UpdateLoanMast and
 * UpdateLoanBalance must agree on which entry types raise a balance, so the same four codes appear
 * in RaisingEntryTypes and in the recompute SQL. Every method builds its SQL alongside positional
 * ? parameters in the shared command field and logs errors rather than throwing them.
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
    /// Data access for employee loans (emploan).
    /// </summary>
    public class LoanMasterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Loan.LoanMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Set only by the two-argument constructor; stays null when the one-argument constructor
        /// is used.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public LoanMasterDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        public LoanMasterDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The loans (emploan) of the filtered employees with their loan type and loan head
        /// (col_mast account code and ledger name). emp_code and loan_no above 0 keep one employee
        /// or loan; outstandingOnly keeps the loans with a balance left. An empty list when nothing
        /// matches, null on error.
        /// </summary>
        public List<LoanMaster> GetList(SpineUserIdentity objSpineUserIdentity, StandardFilters objStandardFilters, int emp_code, int loan_no, bool outstandingOnly = true)
        {
            try
            {
                List<LoanMaster> objList = new List<LoanMaster>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // Both extra tables are left-joined, so a loan with no LoanType, or with no
                // col_mast row for its code and grade, is still returned with tax category 0 and
                // empty head names.
                sb.Append(" SELECT emploan.loan_no, emploan.emp_code, emploan.loan_code, emploan.date_taken, emploan.bal_loan, ");
                sb.Append(" emploan.ins_loan, emploan.int_amount, emploan.int_amt, emploan.IntCode, emploan.IntFormula, emploan.Emi_Loan, ");
                sb.Append(" emploan.TaxIntRate, LoanType.LoanTaxCategory, col_mast.col_name, col_mast.AccountCode, col_mast.TlyColName ");
                sb.Append(" FROM emploan INNER JOIN empinfo ON empinfo.emp_code = emploan.emp_code ");
                sb.Append(" LEFT JOIN LoanType ON LoanType.loanTypeId = emploan.LoanTypeId ");
                // The loan head is matched on both the loan code and the employee's grade, so one
                // code can carry a different name and account code per grade.
                sb.Append(" LEFT JOIN col_mast ON col_mast.col_code = emploan.loan_code AND col_mast.GradeId = empinfo.GradeId ");
                sb.Append(" WHERE 1=1 ");
                if (emp_code > 0)
                {
                    sb.Append(" AND emploan.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (loan_no > 0)
                {
                    sb.Append(" AND emploan.loan_no = ? ");
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                }
                // bal_loan > 0 drops zero and negative balances, and NULL ones too, since the
                // comparison is not true for NULL.
                if (outstandingOnly)
                {
                    sb.Append(" AND emploan.bal_loan > 0 ");
                }
                // Uses the identity passed to the method, which hides the field of the same name.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY emploan.emp_code, emploan.date_taken ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            LoanMaster obj = new LoanMaster();
                            obj.loan_no = Convert.ToInt32(Conversion.Val(dr["loan_no"] + ""));
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.loan_code = Convert.ToString(dr["loan_code"] + "");
                            // A NULL date is passed on as null, and Convert.ToDateTime(null) gives
                            // DateTime.MinValue rather than throwing.
                            obj.date_taken = Convert.ToDateTime(dr["date_taken"] == DBNull.Value ? null : dr["date_taken"]);
                            obj.bal_loan = Conversion.Val(dr["bal_loan"] + "");
                            obj.ins_loan = Conversion.Val(dr["ins_loan"] + "");
                            obj.int_amount = Conversion.Val(dr["int_amount"] + "");
                            obj.int_amt = Conversion.Val(dr["int_amt"] + "");
                            obj.IntCode = Convert.ToString(dr["IntCode"] + "");
                            obj.IntFormula = Convert.ToString(dr["IntFormula"] + "");
                            obj.Emi_Loan = Convert.ToString(dr["Emi_Loan"] + "");
                            obj.TaxIntRate = Conversion.Val(dr["TaxIntRate"] + "");
                            obj.LoanTaxCategory = Convert.ToInt32(Conversion.Val(dr["LoanTaxCategory"] + ""));
                            obj.loan_ac_code = Convert.ToString(dr["AccountCode"] + "");
                            obj.TlyLoanAcName = Convert.ToString(dr["TlyColName"] + "");
                            // A SalaryColumn is built for every loan even when col_mast had no
                            // match, with col_code copied from loan_code.
                            obj.objSalaryColumn = new DraroTro.BO.Salary.SalaryColumn();
                            obj.objSalaryColumn.col_code = obj.loan_code;
                            obj.objSalaryColumn.col_name = Convert.ToString(dr["col_name"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch loan list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// The entry types that raise a loan's balance (initial loan, closure or further loan,
        /// debit, withdrawal); every other type lowers it.
        /// </summary>
        private static readonly List<string> RaisingEntryTypes = new List<string> { "L", "F", "D", "W" };

        /// <summary>
        /// Posts an amount to the balance of one loan of the employee: mode "A" applies it (a
        /// recovery lowers bal_loan, an entry of a raising type such as the initial loan "L" raises
        /// it), "S" takes an earlier posting back (the opposite). Runs in objDBTrans's transaction
        /// when given. The affected row count, or -1 on error.
        /// </summary>
        public int UpdateLoanMast(int loan_no, int emp_code, double Amt, string mode, string entryType, PelriZa.Interface.IDatabase objDBTrans)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                // A null entryType becomes "" and so counts as lowering, and any mode other than
                // "S" acts like "A". Worked: mode "A", type "L", Amt 1000 on a balance of 5000
                // gives 6000; mode "S" with "L" takes it back to 5000; mode "A" with a type
                // outside the list gives 4000.
                bool raise = RaisingEntryTypes.Contains(entryType ?? "");
                if (mode == "S")
                {
                    raise = !raise;
                }
                // ISNULL treats a missing balance as 0, so a posting onto a NULL balance still
                // yields a number.
                sb.Append(raise ? " UPDATE emploan SET bal_loan = ISNULL(bal_loan, 0) + ? " : " UPDATE emploan SET bal_loan = ISNULL(bal_loan, 0) - ? ");
                sb.Append(" WHERE loan_no = ? AND emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                // Parameters follow the order of the placeholders: amount, then loan_no, then
                // emp_code.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Amt", OleDbType.Double).Value = Amt;
                mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;

                // The same command text and parameters go to either object; only the target
                // differs.
                if (objDBTrans != null)
                {
                    return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update loan balance.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Works the balance of each listed loan out again from its transactions (LoanTrans: raising
        /// types add, the others except interest subtract) and stores it in emploan. With
        /// IsPopulateResult, intNoOfEmp gets the number of employees whose loans were worked out and
        /// intNoOfKeyFieldsChanged the number of loans whose balance changed. Errors are logged.
        /// </summary>
        public void UpdateLoanBalance(List<LoanMaster> lstLoanMaster, ref int intNoOfEmp, ref int intNoOfKeyFieldsChanged, bool IsPopulateResult)
        {
            try
            {
                List<int> lstEmp = new List<int>();
                // Distinct keeps a loan listed more than once from being recomputed and counted
                // twice; a null list throws and the error is logged.
                foreach (int loan_no in lstLoanMaster.Select(x => x.loan_no).Distinct())
                {
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    sb.Append(" SELECT emploan.emp_code, emploan.bal_loan, ");
                    sb.Append(" (SELECT ISNULL(SUM(CASE WHEN entrytype IN ('L', 'F', 'D', 'W') THEN amt ");
                    sb.Append("  WHEN entrytype IN ('I', 'AI', 'IS', 'IC', 'IP') THEN 0 ELSE -amt END), 0) ");
                    sb.Append("  FROM LoanTrans WHERE LoanTrans.Loan_No = emploan.loan_no) NewBal ");
                    sb.Append(" FROM emploan WHERE emploan.loan_no = ? ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;

                    DataSet dsLoan = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                    // A loan_no with no emploan row is skipped without touching the counters.
                    if (dsLoan == null || dsLoan.Tables.Count == 0 || dsLoan.Tables[0].Rows.Count == 0)
                    {
                        continue;
                    }
                    // Only the first row is read, on the basis that loan_no picks out one loan.
                    DataRow row = dsLoan.Tables[0].Rows[0];
                    double oldBal = Conversion.Val(row["bal_loan"] + "");
                    double newBal = Conversion.Val(row["NewBal"] + "");

                    // The builder and command are reused for the update, so the parameters are
                    // cleared before the new pair is added.
                    sb.Clear();
                    sb.Append(" UPDATE emploan SET bal_loan = ? WHERE loan_no = ? ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@bal_loan", OleDbType.Double).Value = newBal;
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                    // The new balance is written even when it equals the old one, and the returned
                    // row count is not checked.
                    objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                    // The counters are only ever increased, never reset here, so their starting
                    // values come from the caller; lstEmp tracks only the employees seen in this
                    // call.
                    if (IsPopulateResult)
                    {
                        int emp_code = Convert.ToInt32(Conversion.Val(row["emp_code"] + ""));
                        if (!lstEmp.Contains(emp_code))
                        {
                            lstEmp.Add(emp_code);
                            intNoOfEmp++;
                        }
                        // Balances are compared at two decimals, so 100.004 against 100.001 (both
                        // 100.00) is not counted as a change.
                        if (Math.Round(oldBal, 2) != Math.Round(newBal, 2))
                        {
                            intNoOfKeyFieldsChanged++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error ends the loop: loans already updated keep their new balances, and the
                // counters keep what was counted before it.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot repair loan balances.", ex, type, ExceptionHandler.ExceptionType.BOL);
            }
        }

        /// <summary>
        /// Writes the given column values (column name, value) into the loan's row of emploan for
        /// the grade gradeId. The affected row count, 0 for no values, -1 on error.
        /// </summary>
        public int Save(Dictionary<string, object> dicValues, int loan_no, int gradeId)
        {
            try
            {
                // Returns 0 before any SQL is built, the same value as an update that matches no
                // row.
                if (dicValues == null || dicValues.Count == 0)
                {
                    return 0;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" UPDATE emploan SET ");
                foreach (KeyValuePair<string, object> item in dicValues)
                {
                    // The parameter count serves as a first-item test: it is 0 only before the
                    // first column, since the collection was cleared above.
                    if (mCmd1.Parameters.Count > 0)
                    {
                        sb.Append(", ");
                    }
                    // The key goes into the SQL text as a column name, so each key must be a
                    // column of emploan; only the value is bound as a parameter.
                    sb.Append(item.Key + " = ? ");
                    // int maps to Integer, double and decimal to Double, DateTime to Date, and
                    // anything else (strings, bools, longs, null) to VarChar, with null sent as
                    // DBNull. Example: bal_loan 500.0 and ins_loan 250 give "SET bal_loan = ? ,
                    // ins_loan = ?" with a Double, then an Integer parameter.
                    OleDbType paraType = item.Value is int ? OleDbType.Integer : (item.Value is double || item.Value is decimal) ? OleDbType.Double
                                       : item.Value is DateTime ? OleDbType.Date : OleDbType.VarChar;
                    mCmd1.Parameters.Add("@" + item.Key, paraType).Value = item.Value ?? DBNull.Value;
                }
                // loan_no and gradeId are added after the value parameters to match their
                // placeholders at the end; a gradeId other than the row's stored one updates
                // nothing.
                sb.Append(" WHERE loan_no = ? AND gradeId = ? ");
                mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save loan values.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
