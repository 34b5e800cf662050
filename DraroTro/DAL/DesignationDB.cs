/*
 * Reads the designation transfer history of the employees picked by the standard filters for one
 * company. The constructor builds the database object from the company's configured connection
 * string and provider name. It also keeps the user identity, which goes with the filters to the
 * shared filter builder. GetDesigTrfList joins each DesigTrf row to its employee and to the old
 * and new designation names, then copies the rows into DesignationTransfer objects. On any
 * exception it logs the error and returns null.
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
    /// Data access for the designation master (desigmaster).
    /// </summary>
    public class DesignationDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.DesignationDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public DesignationDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The designation changes of the filtered employees, newest first: the DesigTrf rows with the
        /// old and the new designation name.
        /// </summary>
        public List<DesignationTransfer> GetDesigTrfList(StandardFilters objStandardFilters)
        {
            try
            {
                List<DesignationTransfer> objList = new List<DesignationTransfer>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // No parameters are added afterwards, since the filter builder here is not given
                // the command; the query runs with an empty parameter list.
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT T.emp_code, empinfo.emp_t_code, empinfo.emp_name, T.TransferDate, ");
                sb.Append(" O.DesigName OldName, N.DesigName NewName ");
                // Transfers whose employee is not in empinfo drop out; a designation id with no
                // row in desigmaster still yields the transfer, with that name empty.
                sb.Append(" FROM DesigTrf T INNER JOIN empinfo ON empinfo.emp_code = T.emp_code ");
                sb.Append(" LEFT JOIN desigmaster O ON O.DesigId = T.OldDesigId ");
                sb.Append(" LEFT JOIN desigmaster N ON N.DesigId = T.DesigId ");
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // No current-employee condition is added here, unlike the department transfer
                // list; the order is newest transfer first, then emp_t_code.
                sb.Append(" ORDER BY T.TransferDate DESC, empinfo.emp_t_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DesignationTransfer obj = new DesignationTransfer();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // A NULL date becomes DateTime.MinValue, so callers see that value
                            // instead of an error for transfers without a date.
                            obj.TransferDate = Convert.ToDateTime(dr["TransferDate"] == DBNull.Value ? null : dr["TransferDate"]);
                            obj.Old = Convert.ToString(dr["OldName"] + "");
                            // A designation name that is absent reads as an empty string, not
                            // null.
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
                ExceptionHandler.ExceptionLog("Cannot fetch designation transfer list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Returning null keeps the error from reaching the caller, who must check for it;
                // an empty list means no rows matched.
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
