/*
 * Reads the division master and the division transfer history from the company's database. The
 * constructor resolves the company's connection string and database type and builds the database
 * object that both queries run through. Each query builds its SQL text in the shared builder, runs
 * it as a reader held in the shared reader field, maps every row into a business object and closes
 * the reader again in finally. Errors are logged and give a null result, while a query with no
 * rows gives an empty list.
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

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for the division master (DivisionMaster).
    /// </summary>
    public class DivisionDB
    {
        /// <summary>
        /// Passed to Type.GetType when an error is logged, so the log entry carries this class's
        /// type.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.DivisionDB";

        /// <summary>
        /// These fields are shared by both queries. Each query overwrites sb, mCmd1 and dr before
        /// using them, so an instance runs one query at a time.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public DivisionDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code is the name of a connection string entry in the configuration. For
            // an unknown code the indexer returns null and this line throws, so no DivisionDB
            // exists without a configured company.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name of the same entry picks the database type number, which the
            // factory needs together with the connection string.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory gets the connection string after GlobalFunctions.EncodeData, not the raw
            // configuration text.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The division changes of the filtered employees, newest first: the DivisionTrf rows with the
        /// old and the new division name.
        /// </summary>
        public List<DivisionTransfer> GetDivisionTrfList(StandardFilters objStandardFilters)
        {
            try
            {
                List<DivisionTransfer> objList = new List<DivisionTransfer>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // mCmd1 lives across calls, so parameters left by an earlier query are removed.
                // This query adds none of its own, because the filter condition is spliced in as
                // text.
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT T.emp_code, empinfo.emp_t_code, empinfo.emp_name, T.TransferDate, ");
                sb.Append(" O.DivisionName OldName, N.DivisionName NewName ");
                // The INNER JOIN drops transfers whose employee is not in empinfo. The two LEFT
                // JOINs keep a transfer whose old or new division id has no master row; that name
                // then reads as empty text.
                sb.Append(" FROM DivisionTrf T INNER JOIN empinfo ON empinfo.emp_code = T.emp_code ");
                sb.Append(" LEFT JOIN DivisionMaster O ON O.DivisionId = T.OldDivisionId ");
                sb.Append(" LEFT JOIN DivisionMaster N ON N.DivisionId = T.DivisionId ");
                // 1=1 lets the standard condition be appended right after it, with no special case
                // when that condition is empty.
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY T.TransferDate DESC, empinfo.emp_t_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DivisionTransfer obj = new DivisionTransfer();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // A NULL TransferDate passes null to Convert.ToDateTime, which returns
                            // DateTime.MinValue rather than throwing.
                            obj.TransferDate = Convert.ToDateTime(dr["TransferDate"] == DBNull.Value ? null : dr["TransferDate"]);
                            obj.Old = Convert.ToString(dr["OldName"] + "");
                            obj.New = Convert.ToString(dr["NewName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch division transfer list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Callers tell a failure (null) from an employee set with no transfers (an empty
                // list).
                return null;
            }
            finally
            {
                // Closes the reader when an exception left it open; on the normal path it is
                // already closed.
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
        /// Every division, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Division> GetList()
        {
            try
            {
                List<Division> objList = new List<Division>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT DivisionId, DivisionName FROM DivisionMaster WHERE 1=1 ");
                sb.Append(" ORDER BY DivisionName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Division obj = new Division();
                            // A NULL DivisionId stays null. Any other value is read as text
                            // through Conversion.Val, so "12" becomes 12.
                            obj.DivisionId = dr["DivisionId"] == DBNull.Value ? (int?)null : Convert.ToInt32(Conversion.Val(dr["DivisionId"] + ""));
                            obj.DivisionName = Convert.ToString(dr["DivisionName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch division list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
