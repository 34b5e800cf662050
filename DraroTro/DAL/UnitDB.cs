/*
 * Reads the unit master of one company into EmpUnit objects. The constructor looks the company
 * code up in the configured connection strings and turns the entry's provider name into a database
 * type. It then encodes the connection string and has SpineDatabaseFactory build the database
 * object from both. GetList runs a fixed query through that object. The command and reader are
 * fields that each GetList call reuses.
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
    /// Data access for the unit master (empunit).
    /// </summary>
    public class UnitDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.UnitDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public UnitDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // A company code with no configured entry makes the indexer return null, so the
            // constructor throws.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // The factory builds an object only for the SqlServer type and returns null for any
            // other; GetList then fails and returns null.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every unit, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<EmpUnit> GetList()
        {
            try
            {
                List<EmpUnit> objList = new List<EmpUnit>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT UnitId, UnitName FROM empunit WHERE 1=1 ");
                sb.Append(" ORDER BY UnitName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            EmpUnit obj = new EmpUnit();
                            // Conversion.Val reads the leading number of the text: "7" gives 7,
                            // and text with no leading digits gives 0.
                            obj.UnitID = dr["UnitId"] == DBNull.Value ? (int?)null : Convert.ToInt32(Conversion.Val(dr["UnitId"] + ""));
                            // Adding "" turns a DBNull name into an empty string.
                            obj.UnitName = Convert.ToString(dr["UnitName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // A null reader also gives an empty list.
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch unit list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes the reader when a read or mapping step threw before the Close in the try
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
