/*
 * Reads the per-grade leave rules of leave_info into LeaveInfo objects, either for one grade or
 * for every grade ordered by gradeid. Each constructor ends by building objDB from an encoded
 * provider string and a database type: the first derives both from the connection string
 * configured under the company code, the second takes them as given. Both queries select the
 * shared column list LeaveInfoColumns and map each row through ReadLeaveInfo, which reads the
 * reader field dr and so needs the caller to have moved dr onto a row first. The command, string
 * builder and reader are instance fields that each call reassigns.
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
using DraroTro.BO.Leave;

namespace DraroTro.DAL.Leave
{
    /// <summary>
    /// Data access for leave rules per grade (leave_info).
    /// </summary>
    public class LeaveInfoDB
    {
        /// <summary>
        /// Passed through Type.GetType to the exception log in each catch block.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Leave.LeaveInfoDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// mCmd1 only carries the statement text and its positional parameters to objDB.ExecReader;
        /// dr is a field rather than a local so that ReadLeaveInfo can read the current row.
        /// </summary>
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// An unknown company code makes ConnectionStrings[...] return null, so the constructor
        /// throws NullReferenceException; nothing here catches it.
        /// </summary>
        public LeaveInfoDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the configured provider name, and the connection string
            // is encoded before it reaches the factory; the second constructor expects a string
            // that has already been through this step.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public LeaveInfoDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // On this path mCompanyCode keeps its empty default.
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The leave rules of a grade (leave_info); null when the grade has none or on error.
        /// </summary>
        public LeaveInfo GetItem(int GradeId)
        {
            try
            {
                LeaveInfo obj = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                sb.Append(" SELECT " + LeaveInfoColumns + " FROM leave_info ");
                // The ? binds by position to the single parameter added below; the name @GradeId
                // is only a label.
                sb.Append(" WHERE gradeid = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read; the query has no ORDER BY, so if a grade had
                    // more than one row, which one comes back is left to the database. No row
                    // leaves obj null.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = ReadLeaveInfo();
                    }
                    dr.Close();
                }
                // Null both when the grade has no row and after an error, so a caller cannot tell
                // the two apart from the result.
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave info of grade.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // The finally block only closes a reader that an exception left open; on the
                // normal path it was closed already.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// These names must match the ones ReadLeaveInfo reads; a missing column makes the reader's
        /// indexer throw, and GetItem or GetList then return null.
        /// </summary>
        private const string LeaveInfoColumns = " gradeid, cal, lm_sk_leave, lm_priv_leave, lm_cas_leave, lm_com_leave, lm_OthLeave, "
            + " lm_L1_leave, lm_L2_leave, lm_L3_leave, lm_L4_leave, lm_L5_leave, prop_sl, prop_pl, prop_cl, prop_co, prop_Oth ";

        /// <summary>
        /// Each value is read as dr[col] + "", which turns DBNull into "", and Conversion.Val of ""
        /// is 0, so NULL columns become 0. Val parses the leading number with a period as decimal
        /// point, e.g. "7.5" gives 7.5.
        /// </summary>
        private LeaveInfo ReadLeaveInfo()
        {
            LeaveInfo obj = new LeaveInfo();
            obj.GradeId = Convert.ToInt32(Conversion.Val(dr["gradeid"] + ""));
            // cal goes through Convert.ToByte, which throws OverflowException for a value outside
            // 0..255.
            obj.cal = Convert.ToByte(Conversion.Val(dr["cal"] + ""));
            obj.lm_sk_leave = Convert.ToDecimal(Conversion.Val(dr["lm_sk_leave"] + ""));
            obj.lm_priv_leave = Convert.ToDecimal(Conversion.Val(dr["lm_priv_leave"] + ""));
            obj.lm_cas_leave = Convert.ToDecimal(Conversion.Val(dr["lm_cas_leave"] + ""));
            obj.lm_com_leave = Convert.ToDecimal(Conversion.Val(dr["lm_com_leave"] + ""));
            obj.lm_OthLeave = Convert.ToDecimal(Conversion.Val(dr["lm_OthLeave"] + ""));
            obj.lm_L1_leave = Convert.ToDecimal(Conversion.Val(dr["lm_L1_leave"] + ""));
            obj.lm_L2_leave = Convert.ToDecimal(Conversion.Val(dr["lm_L2_leave"] + ""));
            obj.lm_L3_leave = Convert.ToDecimal(Conversion.Val(dr["lm_L3_leave"] + ""));
            obj.lm_L4_leave = Convert.ToDecimal(Conversion.Val(dr["lm_L4_leave"] + ""));
            obj.lm_L5_leave = Convert.ToDecimal(Conversion.Val(dr["lm_L5_leave"] + ""));
            // Convert.ToInt32 of a double rounds to the nearest integer, halves to even: a stored
            // 2.5 becomes 2 and 3.5 becomes 4.
            obj.prop_sl = Convert.ToInt32(Conversion.Val(dr["prop_sl"] + ""));
            obj.prop_pl = Convert.ToInt32(Conversion.Val(dr["prop_pl"] + ""));
            obj.prop_cl = Convert.ToInt32(Conversion.Val(dr["prop_cl"] + ""));
            obj.prop_co = Convert.ToInt32(Conversion.Val(dr["prop_co"] + ""));
            obj.prop_Oth = Convert.ToInt32(Conversion.Val(dr["prop_Oth"] + ""));
            return obj;
        }

        /// <summary>
        /// The leave rules of every grade, by grade. An empty list when there is none, null on
        /// error.
        /// </summary>
        public List<LeaveInfo> GetList()
        {
            try
            {
                // The list exists before the query runs, so no rows gives an empty list, while an
                // error gives null.
                List<LeaveInfo> objList = new List<LeaveInfo>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT " + LeaveInfoColumns + " FROM leave_info ORDER BY gradeid ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objList.Add(ReadLeaveInfo());
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave info list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
