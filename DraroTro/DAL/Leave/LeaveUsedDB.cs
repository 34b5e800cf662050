/*
 * Reads leave entries from LeaveCredit for employees chosen by the standard filters. Two optional
 * narrowings apply: entries started by a given month, and the employees of one salary batch. The
 * constructor looks up the company's connection string and provider in configuration and builds
 * the database object that GetList runs against. GetList builds the SQL text and its positional
 * parameters side by side, copies each row into a LeaveUsed, and closes the reader in its finally
 * block. The command, reader and string builder are instance fields that each call reuses rather
 * than creating them locally.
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
using DraroTro.BO.Leave;

namespace DraroTro.DAL.Leave
{
    /// <summary>
    /// Data access for leave used and credited (LeaveCredit).
    /// </summary>
    public class LeaveUsedDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Leave.LeaveUsedDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public LeaveUsedDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Indexing ConnectionStrings by company code returns null for a name that is not
            // configured, so an unknown code makes construction throw on the property access.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The leave entries (LeaveCredit: employee, leave code, month from which it runs) of the
        /// filtered employees; mnth_year above 0 keeps those running in that month, batchId above 0
        /// the employees of that salary batch (Atten_Basket). Null on error.
        /// </summary>
        public List<LeaveUsed> GetList(StandardFilters objStandardFilters, int mnth_year, int batchId)
        {
            try
            {
                List<LeaveUsed> objList = new List<LeaveUsed>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // WHERE 1=1 lets each optional filter below start with AND, whether or not an
                // earlier one was added.
                sb.Append(" SELECT LeaveCredit.emp_code, LeaveCredit.LeaveType, LeaveCredit.start_mnth_year FROM LeaveCredit INNER JOIN empinfo ON empinfo.emp_code = LeaveCredit.emp_code WHERE 1=1 ");
                if (mnth_year > 0)
                {
                    // OleDb binds ? placeholders by position, so each parameter is added right
                    // after its clause, and the month must come before the batch. Entries whose
                    // start value is at most mnth_year are kept: mnth_year 5 keeps starts 3 and 5
                    // but not 7.
                    sb.Append(" AND LeaveCredit.start_mnth_year <= ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                if (batchId > 0)
                {
                    sb.Append(" AND LeaveCredit.emp_code IN (SELECT emp_code FROM Atten_Basket WHERE BatchId = ?) ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                }
                // The standard condition is built against the name empinfo, which the inner join
                // supplies; that join also drops LeaveCredit rows with no matching empinfo
                // employee.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY LeaveCredit.emp_code, LeaveCredit.LeaveType ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader, or one with no rows, gives an empty list; null is returned only
                // from the error path.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            LeaveUsed obj = new LeaveUsed();
                            // Appending "" turns DBNull into an empty string, and Val of that is
                            // 0, so a missing value becomes 0 instead of throwing.
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.LeaveType = Convert.ToString(dr["LeaveType"] + "");
                            obj.start_mnth_year = Convert.ToInt32(Conversion.Val(dr["start_mnth_year"] + ""));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                // Resolves this class from its full name so the log entry carries its type.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave used entries.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes a reader that an exception left open; on the normal path it was already
                // closed inside the try block.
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
