/*
 * Reads and writes the password state columns of UA_UserMaster and clears UA_UserPassLog. GetList
 * returns one UserPassPolicy per matching user row. Save writes the same three columns back for
 * one UserId, and DeleteUserPassLog empties the history table with no condition. A
 * DateTime.MinValue ExpDate stands for a null column in both directions: GetList turns NULL into
 * MinValue and Save turns MinValue into NULL. A read followed by a save therefore keeps the column
 * null.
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
    /// Data access for the password state of the users (the PassLock, FirstLogFlag and ExpDate
    /// columns of UA_UserMaster) and their password history (UA_UserPassLog).
    /// </summary>
    public class UserPassPolicyDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.UserPassPolicyDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public UserPassPolicyDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The password state of the user (userId), or of every user when userId is 0. Null on
        /// error.
        /// </summary>
        public List<UserPassPolicy> GetList(int userId = 0)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT UserId, PassLock, FirstLogFlag, ExpDate FROM UA_UserMaster ");
                // Any userId of 0 or below selects every user, not only 0; a positive id that
                // matches no row gives an empty list.
                if (userId > 0)
                {
                    sb.Append(" WHERE UserId = ? ");
                    mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
                }
                sb.Append(" ORDER BY UserId ");

                List<UserPassPolicy> objList = new List<UserPassPolicy>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        UserPassPolicy obj = new UserPassPolicy();
                        obj.UserId = Convert.ToInt32(Conversion.Val(dr["UserId"] + ""));
                        // PassLock and FirstLogFlag become empty strings when the column is null,
                        // so a later Save of this object writes "" for them rather than NULL.
                        obj.PassLock = Convert.ToString(dr["PassLock"] + "");
                        obj.FirstLogFlag = Convert.ToString(dr["FirstLogFlag"] + "");
                        // Convert.ToDateTime needs a value that is a date or parses as one;
                        // anything else throws, and the catch returns null for the whole list.
                        obj.ExpDate = dr["ExpDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["ExpDate"]);
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch password policy.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>Writes the password state of the user. Returns the rows updated, or -1 on error.</summary>
        public int Save(UserPassPolicy obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" UPDATE UA_UserMaster SET PassLock = ?, FirstLogFlag = ?, ExpDate = ? WHERE UserId = ? ");
                mCmd1.Parameters.Add("@PassLock", OleDbType.VarChar).Value = obj.PassLock == null ? (object)DBNull.Value : obj.PassLock;
                mCmd1.Parameters.Add("@FirstLogFlag", OleDbType.VarChar).Value = obj.FirstLogFlag == null ? (object)DBNull.Value : obj.FirstLogFlag;
                // OleDbType.DBDate is a date-only type, so a time of day in ExpDate is not carried
                // into the column.
                mCmd1.Parameters.Add("@ExpDate", OleDbType.DBDate).Value = obj.ExpDate == DateTime.MinValue ? (object)DBNull.Value : obj.ExpDate;
                // UserId is added last to match the WHERE marker; a UserId with no row updates
                // nothing and returns 0, not -1.
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = obj.UserId;
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save password policy.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>Deletes the password history of every user. Returns the rows deleted, or -1 on error.</summary>
        public int DeleteUserPassLog()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // The DELETE has no WHERE, so it removes the history of all users in one
                // statement; an empty table returns 0.
                sb.Append(" DELETE FROM UA_UserPassLog ");
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete password history.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
