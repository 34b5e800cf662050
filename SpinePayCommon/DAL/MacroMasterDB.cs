/*
 * Reads the macro definitions of one module from the MacroMaster table into MacroMaster objects.
 * Either constructor prepares the database object: one looks up the company's connection string in
 * the application configuration and encodes it, the other takes an encoded string and type from
 * the caller. GetMacroMaster builds a parameterized query, reads the rows through that object and
 * maps each row. Each call reuses the instance's command, string builder and reader fields.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace SpinePayCommon.DAL
{
    /// <summary>
    /// Data access for the template macros (MacroMaster: the macros of each module and the table
    /// field that fills each one).
    /// </summary>
    public class MacroMasterDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.MacroMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public MacroMasterDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // A company code with no configuration entry makes the indexer return null, so this
            // line throws a NullReferenceException.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The string is encoded before the factory sees it, which matches the already-encoded
            // form the second constructor expects.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The connection string (already encoded) and database type come from the caller.
        /// </summary>
        public MacroMasterDB(string mProvider, int dbType)
        {
            this.mProvider = mProvider;
            mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The macros of the module in SrNo order; with onlyPrintable only those marked printable
        /// (IsPrintable = 1). An empty list when there are none, null on error.
        /// </summary>
        public List<MacroMaster> GetMacroMaster(string moduleName, bool onlyPrintable = false)
        {
            try
            {
                // The parameters go on mCmd1 and are passed to ExecReader together with the SQL
                // text.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT SrNo, ModuleName, MacroName, TabName, FieldName, FieldTypeId, FieldCaption, ColType, FieldAlias ");
                sb.Append(" FROM MacroMaster WHERE ModuleName = ? ");
                // OleDb binds "?" placeholders by position, not by name, so parameters must be
                // added in the same order as their placeholders appear.
                mCmd1.Parameters.Add("@ModuleName", OleDbType.VarChar).Value = moduleName;
                if (onlyPrintable)
                {
                    // This filter is literal SQL with no placeholder, so it does not shift
                    // parameter order.
                    sb.Append(" AND IsPrintable = 1 ");
                }
                sb.Append(" ORDER BY SrNo ");

                List<MacroMaster> objList = new List<MacroMaster>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                // A null reader returns an empty list, the same result as a module with no macros.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        MacroMaster obj = new MacroMaster();
                        // Val reads only a leading number, so a null field (turned into "") gives
                        // 0 and "12ab" gives 12.
                        obj.Srno = Convert.ToInt32(Conversion.Val(dr["SrNo"] + ""));
                        obj.ModuleName = Convert.ToString(dr["ModuleName"] + "");
                        obj.MacroName = Convert.ToString(dr["MacroName"] + "");
                        // Macros without a table or field (filled by the code itself) keep null
                        // there, which the callers test for.
                        obj.TabName = dr["TabName"] == DBNull.Value ? null : Convert.ToString(dr["TabName"]);
                        obj.FieldName = dr["FieldName"] == DBNull.Value ? null : Convert.ToString(dr["FieldName"]);
                        obj.FieldTypeId = Convert.ToInt32(Conversion.Val(dr["FieldTypeId"] + ""));
                        obj.FieldCaption = dr["FieldCaption"] == DBNull.Value ? null : Convert.ToString(dr["FieldCaption"]);
                        obj.ColType = dr["ColType"] == DBNull.Value ? null : Convert.ToString(dr["ColType"]);
                        obj.FieldAlias = dr["FieldAlias"] == DBNull.Value ? null : Convert.ToString(dr["FieldAlias"]);
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Callers get null, which sets an error
                // apart from an empty list.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch macro master list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // This closes a reader left open when an exception occurred mid-read. After a
                // normal read it is already closed, and the IsClosed test skips a second Close.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }
    }
}
