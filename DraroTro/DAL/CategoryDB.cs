/*
 * Reads the employee category master of a company database into Category objects sorted by name.
 * The constructor resolves the connection from the company code and keeps the user identity.
 * GetList runs its query through objDB and reads the rows from the shared reader field dr, so
 * calls on one object must not overlap.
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
    /// Data access for the employee category master (empcategory).
    /// </summary>
    public class CategoryDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.CategoryDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public CategoryDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // This throws when no connection string has this company code, and the factory
            // receives the encoded string.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every employee category, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Category> GetList()
        {
            try
            {
                List<Category> objList = new List<Category>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // 1=1 matches every row, so nothing filters the categories.
                sb.Append(" SELECT CategoryId, CategoryName FROM empcategory WHERE 1=1 ");
                sb.Append(" ORDER BY CategoryName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Category obj = new Category();
                            // CategoryID is nullable, so a null id stays null. Any other value
                            // goes through Conversion.Val, so text such as "12a" gives 12 and
                            // empty text gives 0.
                            obj.CategoryID = dr["CategoryId"] == DBNull.Value ? (int?)null : Convert.ToInt32(Conversion.Val(dr["CategoryId"] + ""));
                            obj.CategoryName = Convert.ToString(dr["CategoryName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch category list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null on error, unlike the empty list that comes back when the table has no rows.
                return null;
            }
            finally
            {
                // This also closes a reader that an exception left open inside the loop.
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
