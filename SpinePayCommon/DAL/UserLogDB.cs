/*
 * Writes one activity entry into UserLog for the company named to the constructor. Save picks a
 * LogId when none is set and fills defaults for a missing time and for null text values. It then
 * inserts the row with nine positional parameters added in column order.
 */
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using System;
using System.Configuration;
using System.Data.OleDb;

namespace SpinePayCommon.DAL
{
    /// <summary>Data access for the user activity log (UserLog).</summary>
    public class UserLogDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.UserLogDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public UserLogDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Adds the entry as a new row; a LogId of 0 takes the next number. Returns the number of
        /// rows added (1), or -1 on error.
        /// </summary>
        public int Save(UserLog obj)
        {
            try
            {
                // A LogId of 0 is replaced on the passed object itself, so the caller sees the
                // number used; GetMaxID works from mProvider in its own step before the insert
                // runs.
                if (obj.LogId == 0)
                {
                    obj.LogId = DBCommon.GetMaxID("UserLog", "LogId", mProvider);
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" INSERT INTO UserLog (LogId, UserId, EntryTime, ModuleId, ActionId, Remarks, IPAddress, EntryBy, emp_code_log) ");
                sb.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?) ");
                mCmd1.Parameters.Add("@LogId", OleDbType.Integer).Value = obj.LogId;
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = obj.UserId;
                // DateTime.MinValue is the default of an unset DateTime, so an entry without a
                // time is stamped with this machine's local time at saving.
                mCmd1.Parameters.Add("@EntryTime", OleDbType.Date).Value = obj.EntryTime == DateTime.MinValue ? DateTime.Now : obj.EntryTime;
                // Appending "" turns a null ModuleId or Remarks into an empty string before
                // trimming, whereas a null IPAddress is stored as NULL.
                mCmd1.Parameters.Add("@ModuleId", OleDbType.VarChar).Value = (obj.ModuleId + "").Trim();
                mCmd1.Parameters.Add("@ActionId", OleDbType.Integer).Value = obj.ActionId;
                mCmd1.Parameters.Add("@Remarks", OleDbType.VarChar).Value = (obj.Remarks + "").Trim();
                mCmd1.Parameters.Add("@IPAddress", OleDbType.VarChar).Value = obj.IPAddress == null ? (object)DBNull.Value : obj.IPAddress;
                mCmd1.Parameters.Add("@EntryBy", OleDbType.Integer).Value = obj.EntryBy;
                // emp_code_log is nullable; its Value is read only after the null test, and a
                // missing value is stored as NULL.
                mCmd1.Parameters.Add("@emp_code_log", OleDbType.Integer).Value = obj.emp_code_log == null ? (object)DBNull.Value : obj.emp_code_log.Value;
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save user log.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
