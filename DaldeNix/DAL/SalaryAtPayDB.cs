/*
 * Updates attendance basket rows and reports employee loans that were not posted for a pay month.
 * The constructor looks up a connection string by company code, encodes it and builds the database
 * object that both methods run their SQL through. Save assembles a parameterised UPDATE from a
 * column-to-value dictionary. CheckEmployeeHavingLoan runs a loan query for one batch and writes
 * any hits to a file as a tab-separated list. Both methods reuse the same builder, command and
 * reader fields, so calls on one instance overwrite each other's state, and both log exceptions
 * and return -1 or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data.Common;

using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SylaTec;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using DaldeNix.DAL;


namespace DaldeNix.DAL
{
   public class SalaryAtPayDB
    {
        /// <summary>
        /// The catch blocks resolve this type name with Type.GetType and pass the result to the
        /// exception logger as the calling class.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SalaryProcessDB";
        /// <summary>
        /// These shared working fields are reassigned at the start of each method and are not meant
        /// to carry data from one call to the next.
        /// </summary>
        StringBuilder sb = null;
        IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        DbDataReader dr = null;
        string mCompanyCode = "";
        int mGDatabaseType = 0; 
        string mProvider = "";

        public SalaryAtPayDB(string mCompanyCode)
        {
                this.mCompanyCode = mCompanyCode;
                // The connection strings section must have an entry named after the company code.
                // A missing entry makes the indexer return null, and reading ConnectionString then
                // throws.
                mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
                // The database type is taken from the provider name of the same entry, so the
                // factory below gets the matching back end.
                mGDatabaseType = GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);

                mProvider = GlobalFunctions.EncodeData(mProvider);
                objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// save function
        /// </summary>
        /// <param name="mnth_year"></param>
        /// <param name="emp_code"></param>
        /// <param name="BatchId">use only when changes to whole batch, <br></br> use 0 if want to update emp code</param>
        /// <returns></returns>
        public int Save(Dictionary<string, object> colDictionary, int mnth_year, int emp_code, int BatchId = 0)
        {
            sb = new StringBuilder();
            DBCommon.GetCommand(ref mCmd1);
            int returnValue = 0;
            try
            {
                sb.Append(" UPDATE Atten_Basket SET ");
                // OleDb binds parameters by position, not by name. Clearing leftovers means the
                // n-th ? meets the n-th value added in this call.
                mCmd1.Parameters.Clear();
                int ctr = 0;
                // The placeholder and its parameter are appended in the same pass, which keeps
                // their order matched. For example, {"a"=1, "b"="x"} gives "a = ? , b = ? " with
                // an Integer parameter then a VarChar one.
                foreach (KeyValuePair<string, object> kp in colDictionary)
                {
                    sb.Append(kp.Key);sb.Append(" = ? ");
                    // A comma follows every entry except the last.
                    if (ctr < colDictionary.Count - 1)
                    {
                        sb.Append(", ");
                    }
                    // The parameter type is chosen from the runtime type of the value. String,
                    // double and int values get an explicit type; any other value is added as is.
                    if (kp.Value.GetType() == typeof(string)) mCmd1.Parameters.Add("@" + kp.Key, OleDbType.VarChar).Value = kp.Value;
                    else if (kp.Value.GetType() == typeof(double)) mCmd1.Parameters.Add("@" + kp.Key, OleDbType.Double).Value = kp.Value;
                    else if (kp.Value.GetType() == typeof(int)) mCmd1.Parameters.Add("@" + kp.Key, OleDbType.Integer).Value = kp.Value;
                    else mCmd1.Parameters.AddWithValue("@" + kp.Key, kp.Value);
                    ctr += 1;
                }

                // Because of WHERE 1=1, each optional filter below can begin with AND whether or
                // not an earlier one was added.
                sb.Append(" WHERE 1=1 ");
                


                // A mnth_year of zero or less leaves the month out of the filter.
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ?");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                // A positive BatchId filters on the batch and ignores emp_code. Otherwise emp_code
                // is the filter. For example, mnth_year=0 and BatchId=5 give "WHERE 1=1 AND
                // BatchId = ?".
                if (BatchId > 0)
                {
                    sb.Append(" AND BatchId = ?");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = BatchId;
                }
                else
                {
                    sb.Append(" AND emp_code = ?");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                mCmd1.CommandText = sb.ToString();

                returnValue = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type callingClassType = Type.GetType(MYNAMESPACE);
                //catch exception
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, callingClassType, ExceptionHandler.ExceptionType.LogToFileAndStop);
                // -1 marks a failure, apart from a result of 0.
                return -1;
            }

            return returnValue;
        }//Save

        #region Loan Not Updated In Trans
        /// <summary>
        /// Returns true when some employee in the batch still has loan balance left, took the loan
        /// by the month's end date, has no LoanTrans entry in the month and has no locked
        /// LoanBasket row for the month. Those employees are written to the given file.
        /// </summary>
        public bool CheckEmployeeHavingLoan(int mnth, int year, int batchId, string filePath, string fileName)
        {
            try
            {
                bool blnRslt = false;
                sb = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);

                // DISTINCT folds the repeated rows that the batchtrans join can give for one loan.
                sb.Append(" SELECT distinct empinfo.emp_t_code, empinfo.emp_name, Loan_No, date_taken ");
                sb.Append(" FROM emploan ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = emploan.emp_code ");
                sb.Append(" INNER JOIN batchtrans ON emploan.emp_code = batchtrans.emp_code ");
                sb.Append(" WHERE 1=1 AND emploan.bal_loan > 0 ");
                sb.Append(" AND emploan.date_taken <= (select DtTo1 from month where mnth = ? and year = ?) ");
                sb.Append(" AND emploan.loan_no NOT IN (select loan_no from LoanTrans ");
                sb.Append(" where 1=1 ");
                // A LoanTrans row dated anywhere from the month's DtFrom1 to its DtTo1 excludes
                // a loan.
                sb.Append(" and dt >= (select DtFrom1 from month where mnth = ? and year = ?) ");
                sb.Append(" and dt <= (select DtTo1 from month where mnth = ? and year = ?)) ");
                // A loan already locked in the basket for this month counts as handled.
                sb.Append(" AND emploan.loan_no NOT IN (select loan_no from LoanBasket where loan_mnth_year = ? and Locked = 1) ");
                sb.Append(" AND batchtrans.batchId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // These eight values follow the order of the ? marks in the SQL: month and year
                // three times, then the combined month-year, then the batch.
                mCmd1.Parameters.Add("@mnth1", OleDbType.Integer).Value = mnth;
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year;
                mCmd1.Parameters.Add("@mnth2", OleDbType.Integer).Value = mnth;
                mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year;
                mCmd1.Parameters.Add("@mnth3", OleDbType.Integer).Value = mnth;
                mCmd1.Parameters.Add("@year3", OleDbType.Integer).Value = year;
                mCmd1.Parameters.Add("@mnthyear", OleDbType.Integer).Value = CommonFunctions.MonthYear(year,mnth);
                mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // The builder is emptied here and reused for the report text.
                sb.Clear();
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        blnRslt = true;
                        // The header names the month, then column titles follow, separated by
                        // tabs, with one tab-separated line per row after that.
                        sb.Append("Loan for following employee/s is not processed in " + CommonFunctions.GetMonthYearName(CommonFunctions.MonthYear(year, mnth), "MMM"));
                        sb.AppendLine("");
                        sb.Append("Employee Code");
                        sb.Append("\t");
                        sb.Append("Employee Name");

                        sb.Append("\t");
                        sb.Append("Loan No");
                        sb.AppendLine("");
                        while (dr.Read())
                        {
                            sb.Append(Convert.ToString(dr["emp_t_code"])??"");sb.Append("\t");
                            sb.Append(Convert.ToString(dr["emp_name"]) );
                            sb.Append("\t");
                            sb.Append(Convert.ToString(dr["Loan_no"]) );
                            sb.AppendLine("");
                        }
                    }
                    // The reader is closed once all rows are read.
                    dr.Close();
                }
                // The file is written only when at least one row was found.
                if (blnRslt) ExceptionHandler.LogErrorInFile(filePath, fileName, sb.ToString());

                return blnRslt;
            }
            catch (Exception ex)
            {
                Type callingClassType = Type.GetType(MYNAMESPACE);
                //catch exception
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, callingClassType, ExceptionHandler.ExceptionType.LogToFileAndStop);
                return false;
            }
        }
        #endregion
    }
}
