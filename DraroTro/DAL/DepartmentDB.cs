/*
 * Reads department data for one company: the full department list, and the department transfer
 * history of the employees picked by the standard filters. The constructor keeps the user identity
 * and builds the database object from the company's configured connection string and provider
 * name. The transfer query passes that identity, together with the filters, to the shared filter
 * builder that adds its conditions. Both queries are assembled in the shared string builder and
 * command fields, run through the database object, and copied row by row into business objects.
 * Errors are logged and returned as null, while a query with no rows gives an empty list.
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
    /// Data access for the department master (empdept).
    /// </summary>
    public class DepartmentDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.DepartmentDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Kept only to be handed to the standard filter builder in GetDeptTransList.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public DepartmentDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The department changes of the filtered employees, newest first: the DeptTrf rows with the
        /// old and the new department name. With currentEmpOnly only
        /// the employees current by the filter dates count.
        /// </summary>
        public List<DepartmentTransfer> GetDeptTransList(StandardFilters objStandardFilters, bool currentEmpOnly)
        {
            try
            {
                List<DepartmentTransfer> objList = new List<DepartmentTransfer>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Parameters are cleared before the WHERE clause is built because
                // BuildCurrentEmpCond is given mCmd1 by reference; clearing later could drop
                // whatever it places on the command.
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT T.emp_code, empinfo.emp_t_code, empinfo.emp_name, T.TransferDate, ");
                sb.Append(" O.dept OldName, N.dept NewName ");
                // The inner join keeps only transfers whose employee exists in empinfo. The left
                // joins keep a transfer even when its old or new department id has no row in
                // empdept, and that name then comes back NULL.
                sb.Append(" FROM DeptTrf T INNER JOIN empinfo ON empinfo.emp_code = T.emp_code ");
                sb.Append(" LEFT JOIN empdept O ON O.DeptId = T.OldDeptId ");
                sb.Append(" LEFT JOIN empdept N ON N.DeptId = T.DeptId ");
                sb.Append(" WHERE 1=1 ");
                // The string empinfo matches the name the employee table has in this query.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                if (currentEmpOnly)
                {
                    // Only the employees current by the filter dates and status.
                    sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters));
                }
                // Newest transfer first; transfers on the same date are ordered by emp_t_code
                // ascending.
                sb.Append(" ORDER BY T.TransferDate DESC, empinfo.emp_t_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DepartmentTransfer obj = new DepartmentTransfer();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // A NULL TransferDate is replaced by null here, which
                            // Convert.ToDateTime turns into DateTime.MinValue rather than
                            // throwing.
                            obj.TransferDate = Convert.ToDateTime(dr["TransferDate"] == DBNull.Value ? null : dr["TransferDate"]);
                            // An unmatched left join gives NULL, and appending an empty string
                            // turns that into an empty name.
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
                ExceptionHandler.ExceptionLog("Cannot fetch department transfer list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // A null result marks a failure; a query with no matching transfers returns an
                // empty list instead.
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
        /// Every department, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Department> GetList()
        {
            try
            {
                List<Department> objList = new List<Department>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // Every department is returned; WHERE 1=1 adds no filter.
                sb.Append(" SELECT DeptId, dept FROM empdept WHERE 1=1 ");
                sb.Append(" ORDER BY dept ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Department obj = new Department();
                            // Conversion.Val gives 0 for a NULL or non-numeric DeptId, so a bad id
                            // turns into 0 rather than an error.
                            obj.DeptId = Convert.ToInt32(Conversion.Val(dr["DeptId"] + ""));
                            obj.dept = Convert.ToString(dr["dept"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch department list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
