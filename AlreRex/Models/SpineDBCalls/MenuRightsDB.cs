/*
 * Reads, for one user, the menus that user's group may open together with the group's add, edit,
 * delete, view and print rights on each. The constructor looks up the company's connection string
 * and provider name in the configuration, passes the string through GlobalFunctions.EncodeData and
 * builds the database object. GetGroupMenuRights runs one parameterized query through that object
 * and maps each row to a GroupMenuRights holding a MenuInfo. The command, the reader and the
 * database object are instance fields, so calls on one instance share them.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa.Factory;
using SpinePayCommon.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace AlreRex.Models.SpineDBCalls
{
    /// <summary>
    /// Reads the menus a user may open and the rights the user's group has on each
    /// (UA_GroupMenuRights joined to UA_MenuInfo and UA_UserMaster), for the sign-in.
    /// </summary>
    public class MenuRightsDB
    {
        /// <summary>
        /// Resolved with Type.GetType when an error is logged, so the log names this class.
        /// </summary>
        private const string MYNAMESPACE = "AlreRex.Models.SpineDBCalls.MenuRightsDB";

        PelriZa.Interface.IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;

        public MenuRightsDB(string mCompanyCode)
        {
            // A company code with no connection string entry makes the indexer return null, and
            // the constructor then throws here.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name decides the database type that the factory below is given.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The allowed menus (menu_allow = 'Y') of the user's group with the group's rights on
        /// each; null on error.
        /// </summary>
        public List<GroupMenuRights> GetGroupMenuRights(int pUserId)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                List<GroupMenuRights> objList = new List<GroupMenuRights>();

                sb.Append(" SELECT UA_MenuInfo.MenuId, UA_MenuInfo.MenuName, UA_MenuInfo.menu_area, UA_MenuInfo.menu_contrl, UA_MenuInfo.menu_action, UA_MenuInfo.menu_para, ");
                sb.Append(" UA_GroupMenuRights.AllowAdd, UA_GroupMenuRights.AllowEdit, UA_GroupMenuRights.AllowDel, UA_GroupMenuRights.AllowView, UA_GroupMenuRights.AllowPrint ");
                sb.Append(" FROM UA_GroupMenuRights ");
                sb.Append(" INNER JOIN UA_MenuInfo ON UA_MenuInfo.MenuId = UA_GroupMenuRights.MenuId ");
                sb.Append(" INNER JOIN UA_UserMaster ON UA_UserMaster.GroupId = UA_GroupMenuRights.GroupId ");
                // The single ? is an OLE DB positional placeholder, filled by the one parameter
                // added next by its position, not its name.
                sb.Append(" WHERE UA_UserMaster.UserId = ? AND UA_MenuInfo.menu_allow = 'Y' ");
                sb.Append(" ORDER BY UA_MenuInfo.MenuId ");
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = pUserId;

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            GroupMenuRights obj = new GroupMenuRights();
                            obj.objMenuInfo = new MenuInfo();
                            // Appending "" turns DBNull into an empty string, which Conversion.Val
                            // reads as 0, so a missing number becomes 0, while "3" gives 3.
                            obj.objMenuInfo.MenuId = Convert.ToInt32(Conversion.Val(dr["MenuId"] + ""));
                            obj.objMenuInfo.MenuName = Convert.ToString(dr["MenuName"]);
                            obj.objMenuInfo.menu_area = Convert.ToString(dr["menu_area"]);
                            obj.objMenuInfo.menu_contrl = Convert.ToString(dr["menu_contrl"]);
                            obj.objMenuInfo.menu_action = Convert.ToString(dr["menu_action"]);
                            obj.objMenuInfo.menu_para = Convert.ToString(dr["menu_para"]);
                            obj.AllowAdd = Convert.ToInt32(Conversion.Val(dr["AllowAdd"] + ""));
                            obj.AllowEdit = Convert.ToInt32(Conversion.Val(dr["AllowEdit"] + ""));
                            obj.AllowDel = Convert.ToInt32(Conversion.Val(dr["AllowDel"] + ""));
                            obj.AllowView = Convert.ToInt32(Conversion.Val(dr["AllowView"] + ""));
                            obj.AllowPrint = Convert.ToInt32(Conversion.Val(dr["AllowPrint"] + ""));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // With no reader or no rows this is an empty list; null comes only from the catch,
                // so callers can tell a user without menus from a failure.
                return objList;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch menu rights of the user.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes the reader when an exception stops the loop before the close above has
                // run.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }
    }
}
