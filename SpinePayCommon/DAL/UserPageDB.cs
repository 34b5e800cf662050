/*
 * Looks up single values of one page row in UA_UserPageMaster by its PageCode. GetMenuId and
 * GetPageHeader follow the same steps: set up the command, add the code as the only parameter,
 * read at most the first row and close the reader. The reader is closed after reading, or in
 * finally when an exception stops the read. Both return a fallback value instead of null when
 * nothing is found or an error is logged. As a result, a missing page and a failed query give the
 * same result.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using System;
using System.Configuration;
using System.Data.OleDb;

namespace SpinePayCommon.DAL
{
    /// <summary>Data access for the pages of the application (UA_UserPageMaster).</summary>
    public class UserPageDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.UserPageDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// The named connection string entry must exist; otherwise the indexer gives null and the
        /// constructor throws.
        /// </summary>
        public UserPageDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The menu (UA_MenuInfo.MenuId) that opens the page with the code pageCode; 0 when there
        /// is no such page or on error.
        /// </summary>
        public int GetMenuId(string pageCode)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT MenuId FROM UA_UserPageMaster WHERE PageCode = ? ");
                mCmd1.Parameters.Add("@PageCode", OleDbType.VarChar).Value = pageCode;

                int menuId = 0;
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read; if several pages share the code, the query has
                    // no ORDER BY to decide which one that is.
                    if (dr.Read())
                    {
                        // A null or empty MenuId becomes 0 through Conversion.Val, the same value
                        // as a missing page.
                        menuId = Convert.ToInt32(Conversion.Val(dr["MenuId"] + ""));
                    }
                    dr.Close();
                }
                return menuId;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch menu of page.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return 0;
            }
            finally
            {
                // This only closes a reader left open by an exception; after a normal run the
                // Close above has already run.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// The header (PageName) of the page with the code pageCode, used as page title and as
        /// the module of log entries. Empty when there is no such page or on error.
        /// </summary>
        public string GetPageHeader(string pageCode)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT PageName FROM UA_UserPageMaster WHERE PageCode = ? ");
                mCmd1.Parameters.Add("@PageCode", OleDbType.VarChar).Value = pageCode;

                string pageName = "";
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.Read())
                    {
                        // A null PageName becomes an empty string, the same value returned for a
                        // missing page or an error.
                        pageName = Convert.ToString(dr["PageName"] + "");
                    }
                    dr.Close();
                }
                return pageName;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch page header.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return "";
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
