/*
 * Reads the items of one fixed list from the EntityConstant table of the company whose connection
 * string the constructor picks. The constructor resolves the connection and database type once and
 * keeps the database object. GetList then builds a query with two parameters, reads every row into
 * EntityConstant objects and closes the reader. It closes it either after the loop or in finally
 * when an exception stops the read. The command and reader are fields, so each call overwrites
 * what the previous call left in them.
 */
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
    /// Data access for the fixed lists (EntityConstant: the items ItemVal/ItemText of the list
    /// named by TabName and FieldName).
    /// </summary>
    public class EntityConstantDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.EntityConstantDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// mCompanyCode must name an entry under connectionStrings in the configuration; the
        /// indexer gives null for an unknown name, so the next line throws and no object is made.
        /// </summary>
        public EntityConstantDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The items of the list tabName/fieldName in item order; an empty list when there are
        /// none, null on error.
        /// </summary>
        public List<EntityConstant> GetList(string tabName, string fieldName)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT TabName, FieldName, ItemVal, ItemText FROM EntityConstant ");
                sb.Append(" WHERE TabName = ? AND FieldName = ? ORDER BY ItemVal ");
                // The two values fill the ? markers in the order they are added, so TabName must
                // be added first and FieldName second.
                mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = tabName;
                mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = fieldName;

                List<EntityConstant> objList = new List<EntityConstant>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                // A null reader leaves the list empty, the same result as no matching rows.
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        EntityConstant obj = new EntityConstant();
                        // Appending "" turns a DBNull column into an empty string, so a null
                        // ItemText reads as "" rather than failing the conversion.
                        obj.TabName = Convert.ToString(dr["TabName"] + "");
                        obj.FieldName = Convert.ToString(dr["FieldName"] + "");
                        obj.ItemVal = Convert.ToString(dr["ItemVal"] + "");
                        obj.ItemText = Convert.ToString(dr["ItemText"] + "");
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch entity constant list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }
    }
}
