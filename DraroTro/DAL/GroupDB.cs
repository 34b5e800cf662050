/*
 * Lists every employee group from EmpGroup, sorted by name, through an IDatabase built from the
 * company's encoded connection string. GetList uses the instance's shared command, builder and
 * reader fields, closes the reader in a finally block, and logs any error before returning null.
 * The stored identity adds no condition to this query, so every group is returned regardless of
 * the user.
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
    /// Data access for the employee group master (EmpGroup).
    /// </summary>
    public class GroupDB
    {
        /// <summary>
        /// The type name passed to Type.GetType when an exception is logged.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.GroupDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public GroupDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // An unknown company code gives a null settings entry, and this line then throws, so
            // the instance is never built.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The connection string is encoded before the factory receives it, in the same way as
            // in the other data classes here.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every employee group, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Group> GetList()
        {
            try
            {
                List<Group> objList = new List<Group>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // The query has no placeholders; clearing the parameters stops leftovers on the
                // shared command from being sent with it.
                mCmd1.Parameters.Clear();

                // WHERE 1=1 has no further conditions after it, so all rows come back.
                sb.Append(" SELECT GroupId, GroupName FROM EmpGroup WHERE 1=1 ");
                sb.Append(" ORDER BY GroupName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Group obj = new Group();
                            // A null or non-numeric GroupId comes out as 0 through Val on the
                            // empty or partial text.
                            obj.GroupID = Convert.ToInt32(Conversion.Val(dr["GroupId"] + ""));
                            obj.GroupName = Convert.ToString(dr["GroupName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // Empty when EmpGroup has no rows; null is kept for errors.
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch group list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes the reader if an exception was thrown before the close inside the try
                // block.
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
