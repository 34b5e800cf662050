/*
 * Builds and runs read-only queries against salary history for an increment-history report. The
 * constructor reads a connection string and provider name from configuration by company code and
 * creates the database object that both query methods use. GetList assembles one SQL statement
 * whose salary columns come from the caller's column list, adds the standard employee filters and
 * an optional month range as positional parameters, and returns the first table of the result.
 * GetEffectiveMonth looks up one earliest month from the supplementary table for one employee.
 * Both methods log failures and return a sentinel value instead of throwing.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using SylaTec;
using SylaTec.Properties;
using PelriZa;
using PelriZa.Interface;
using PelriZa.Factory;
using System.Configuration;
using SpineDBHelper;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Class to retrieve salary amounts for all employees over selected period.
    /// </summary>
    public class IncrementHistoryReportDB
    {
        private const string MYNAMESPACE = "DaldeNix.DAL.IncrementHistoryReportDB";
        private SpineUserIdentity objSpineUserIdentity = null;
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        /// <summary>
        /// Shared by both methods; each call reassigns it through DBCommon.GetCommand and clears
        /// its parameters before adding new ones, and only its text and parameters are handed to
        /// objDB.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        private DbDataReader dr = null;
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        /// <summary>
        /// Constructor defination
        /// </summary>
        /// <param name="mCompanyCode"></param>
        /// <param name="objSpineUserIdentity"></param>
        public IncrementHistoryReportDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            // A company code with no entry in the connection strings section makes this indexer
            // return null, so the constructor throws NullReferenceException.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the provider name and is read before mProvider is
            // encoded on the next line.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            this.objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Function to get datatable of Increment History.
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(StandardFilters objStandardFilters, List<SalaryColumn> lstSalaryColumn, string From, string To, double AvoidDiff, bool isHorizontal = false)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb = new StringBuilder();

                // The column codes are joined with '+', so columns basic, hra and da give
                // "(basic+hra+da) AS TotalAllow".
                sb.Append(" select (");
                for (int i = 0; i < lstSalaryColumn.Count; i++)
                {
                    sb.Append(lstSalaryColumn[i].col_code);
                    if (i != lstSalaryColumn.Count - 1)
                    {
                        sb.Append("+");
                    }

                }

                sb.Append(") AS TotalAllow, ");
                // Each column is also selected on its own, every one followed by a comma so the
                // fixed emp_code column can follow.
                for (int i = 0; i < lstSalaryColumn.Count; i++)
                {
                    sb.Append(lstSalaryColumn[i].col_code);
                    sb.Append(",");
                }
                sb.Append(" empinfo.emp_code, Emppayhis.mnth_year ");
                if (isHorizontal)
                {
                    sb.Append(" ,empinfo.emp_t_code as Code, empinfo.emp_name as [Employee Name] ");
                }

                sb.Append(" from Emppayhis inner join empinfo on Emppayhis.emp_code=empinfo.emp_code ");

                // "1=1" lets the standard condition and both month conditions each begin with AND.
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                if (!string.IsNullOrEmpty(From))
                {
                    // OleDb '?' placeholders are positional, so parameters are added in the same
                    // order as their conditions: from, then to. A non-numeric From or To makes
                    // Convert.ToInt32 throw, which the catch turns into a null result.
                    sb.Append(" And Emppayhis.mnth_year >= ? ");
                    mCmd1.Parameters.Add("@mnth_year_from", OleDbType.Integer).Value = Convert.ToInt32(From);
                }
                if (!string.IsNullOrEmpty(To))
                {
                    sb.Append(" And Emppayhis.mnth_year <= ? ");
                    mCmd1.Parameters.Add("@mnth_year_to", OleDbType.Integer).Value = Convert.ToInt32(To);
                }

                // GROUP BY repeats every non-aggregated selected expression, including the summed
                // TotalAllow expression and, in horizontal mode, the code and name columns;
                // new_basic is grouped and ordered on but not selected.
                sb.Append(" group by empinfo.emp_code, Emppayhis.mnth_year,Emppayhis.new_basic, ");
                if (isHorizontal)
                {
                    sb.Append(" empinfo.emp_t_code, empinfo.emp_name, ");
                }

                sb.Append(" ( ");
                for (int i = 0; i < lstSalaryColumn.Count; i++)
                {
                    sb.Append(lstSalaryColumn[i].col_code);
                    if (i != lstSalaryColumn.Count - 1)
                    {
                        sb.Append("+");
                    }

                }

                sb.Append("),");

                for (int i = 0; i < lstSalaryColumn.Count; i++)
                {
                    sb.Append(lstSalaryColumn[i].col_code);
                    if (i != lstSalaryColumn.Count - 1)
                    {
                        sb.Append(",");
                    }
                }

                sb.Append(" order by empinfo.emp_code, Emppayhis.mnth_year,Emppayhis.new_basic ");

                mCmd1.CommandText = sb.ToString();

                // Only the first table of the data set is returned; dt stays null when the data
                // set is null or has no tables.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // Null after logging means a failure, so callers must treat null differently from
                // an empty table.
                ExceptionHandler.ExceptionLog("Can not fetch Increment History Details.", ex, objType, ExceptionHandler.ExceptionType.Business);
                return null;
            }
        }
        /// <summary>
        /// To get Effective Month from SUPLIMEN
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="mnth_year"></param>
        /// <returns></returns>
        public int GetEffectiveMonth(string emp_code, string mnth_year)
        {
            try
            {
                int retObject = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // MIN yields one row even when nothing matches, with NULL in ApplyFrom, which is
                // mapped to 0 below.
                sb.Append(" Select min(mnth_year) as ApplyFrom  ");
                sb.Append(" from suplimen where emp_code= ? and SupType='A' ");
                sb.Append(" and PaidIn >= ? and mnth_year < ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // The month is bound twice because each '?' consumes its own parameter: rows
                // qualify when PaidIn is at or after the given month and mnth_year is before it.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(emp_code);
                mCmd1.Parameters.Add("@mnth_year_p", OleDbType.Integer).Value = Convert.ToInt32(mnth_year);
                mCmd1.Parameters.Add("@mnth_year_a", OleDbType.Integer).Value = Convert.ToInt32(mnth_year);

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        if (dr["ApplyFrom"] == System.DBNull.Value)
                        {
                            retObject = 0;
                        }else
                        {
                            retObject = Convert.ToInt32(dr["ApplyFrom"]);
                        }
                    }
                    dr.Close();
                }
                return retObject;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Effective Month.", ex, objType, ExceptionHandler.ExceptionType.Business);
                // -1 marks an error, distinct from 0, which means no matching row.
                return -1;
            }
        }
    }
}
