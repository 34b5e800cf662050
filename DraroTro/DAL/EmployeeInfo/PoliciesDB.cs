/*
 * Reads insurance policy premiums for payroll from the Policies table through a database object
 * built from the company's connection string. GetProjPremiumAmount sums one employee's monthly
 * premiums for policies whose salary head in col_mast matches the grade and attach mode, then
 * multiplies that sum by the months left in a period. GetPremiumAmount lists the premium of each
 * policy running in one month across the filtered employees. Both methods build positional queries
 * into the shared sb and mCmd1, read through the shared reader dr and close it in finally, so one
 * instance serves one call at a time.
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
using DraroTro.BO.EmployeeInfo;

namespace DraroTro.DAL.EmployeeInfo
{
    /// <summary>
    /// Data access for employee insurance policies.
    /// </summary>
    public class PoliciesDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeInfo.PoliciesDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public PoliciesDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // This throws for a company code with no connection string entry, since the indexer
            // then returns null.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The premium still to come in the period FromPeriod..ToPeriod (month-years) on the
        /// employee's policies (Policies) whose salary head is attached as attachAs in the grade's
        /// heads (col_mast.loan_part): the monthly premium times the months of the period not yet
        /// processed (mnthProcessed). 0 when there is none or on error.
        /// </summary>
        public double GetProjPremiumAmount(int GradeId, int emp_code, DraroTro.BO.Salary.SalaryColumn.AttachAs attachAs, int mnthProcessed, int FromPeriod, int ToPeriod)
        {
            try
            {
                double premium = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT SUM(Policies.PremiumAmt) PremiumAmt FROM Policies ");
                sb.Append(" WHERE Policies.emp_code = ? ");
                // The subquery keeps only salary heads of this grade whose loan_part equals the
                // attach mode, so a policy tied to a head of another grade adds nothing.
                sb.Append(" AND Policies.Col_code IN (SELECT col_code FROM col_mast WHERE GradeId = ? AND loan_part = ?) ");
                // Parameters follow the ? markers from left to right: emp_code in the outer WHERE,
                // then GradeId and loan_part in the subquery.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                // The enum is stored as its numeric value in a TinyInt column. Convert.ToByte
                // throws for a value above 255, and the catch then turns the result into 0.
                mCmd1.Parameters.Add("@loan_part", OleDbType.TinyInt).Value = Convert.ToByte(attachAs);

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // SUM without GROUP BY returns one row even when no policy matches, with a
                    // null value; the empty-string concatenation then makes Conversion.Val give 0.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        premium = Conversion.Val(dr["PremiumAmt"] + "");
                    }
                    dr.Close();
                }

                // Months in the period, e.g. 202404..202503 gives 12; those already processed are
                // left out.
                int months = (CommonFunctions.GetYearFromMnthYear(ToPeriod) * 12 + CommonFunctions.GetMnthFromMnthYear(ToPeriod))
                           - (CommonFunctions.GetYearFromMnthYear(FromPeriod) * 12 + CommonFunctions.GetMnthFromMnthYear(FromPeriod)) + 1;
                // Example: a premium of 500 over 12 months with 4 processed gives 500 × 8 = 4000.
                // With 15 processed, Math.Max keeps the result at 0 rather than a negative amount.
                return premium * Math.Max(0, months - mnthProcessed);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch projected premium amount.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return 0;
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
        /// The monthly premium on each policy (Policies: employee, salary head, premium) of the
        /// filtered employees that runs in mnth_year (FromMnthYear..ToMnthYear, an open end
        /// running on); batchId above 0 keeps the employees of that salary batch of the month
        /// (Atten_Basket). By employee. Null on error.
        /// </summary>
        public List<Policies> GetPremiumAmount(int mnth_year, StandardFilters objStandardFilters, int batchId, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                List<Policies> objList = new List<Policies>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT Policies.emp_code, Policies.Col_code, Policies.PremiumAmt ");
                sb.Append(" FROM Policies INNER JOIN empinfo ON empinfo.emp_code = Policies.emp_code ");
                // A null FromMnthYear or ToMnthYear leaves that side open. For mnth_year 202406, a
                // policy from 202401 with no end is kept, while one ending 202405 is not.
                sb.Append(" WHERE (Policies.FromMnthYear IS NULL OR Policies.FromMnthYear <= ?) AND (Policies.ToMnthYear IS NULL OR Policies.ToMnthYear >= ?) ");
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = mnth_year;
                if (batchId > 0)
                {
                    // The batch check adds two markers after the two date markers, so BatchId and
                    // then mnth_year are added right after the date parameters.
                    sb.Append(" AND Policies.emp_code IN (SELECT emp_code FROM Atten_Basket WHERE BatchId = ? AND mnth_year = ?) ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                // The standard condition is built against the empinfo alias of the INNER JOIN
                // above, so it filters on employee fields.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY Policies.emp_code ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Policies obj = new Policies();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            // Col_code is kept as text, and PremiumAmt becomes 0 when it is null.
                            obj.Col_code = Convert.ToString(dr["Col_code"] + "");
                            obj.PremiumAmt = Conversion.Val(dr["PremiumAmt"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch policy premiums.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null marks a failure, unlike the empty list returned when no policy runs in the
                // month.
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
    }
}
