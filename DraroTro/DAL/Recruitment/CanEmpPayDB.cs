/*
 * Stores and reads the pay rows offered to candidates in CanEmpPay, one row per CandidateID. Save
 * asks DBCommon.IsRecordExist whether the candidate already has a row and then runs either an
 * INSERT or an UPDATE. Delete removes the row. GetItem and the public GetList both go through the
 * private GetList, where an id of 0 or less turns off the candidate filter. Only CandidateID is
 * written and read here. The command and reader fields are shared by all methods, so calls on one
 * instance must not overlap.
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
using DraroTro.BO.Recruitment;

namespace DraroTro.DAL.Recruitment
{
    /// <summary>
    /// Data access for the pay structure offered to a candidate.
    /// </summary>
    public class CanEmpPayDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Recruitment.CanEmpPayDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public CanEmpPayDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The company code must name a connectionStrings entry; for a missing name the indexer
            // returns null and construction throws.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Saves the candidate's pay row (CanEmpPay, keyed by CandidateID): inserted when the
        /// candidate has none yet, else written again. The affected row count, or -1 on error.
        /// </summary>
        public int Save(CanEmpPay obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                // The existence check goes through DBCommon with the encoded mProvider, apart from
                // objDB, and the INSERT or UPDATE follows as a second statement.
                if (!DBCommon.IsRecordExist<int>("CanEmpPay", "CandidateID", mProvider, obj.CandidateID, OleDbType.Integer))
                {
                    sb.Append(" INSERT INTO CanEmpPay (CandidateID) VALUES (?) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = obj.CandidateID;
                }
                else
                {
                    // Two markers: the value to set, then the key of the row; both take the
                    // candidate's id.
                    sb.Append(" UPDATE CanEmpPay SET CandidateID = ? WHERE CandidateID = ? ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = obj.CandidateID;
                    // Added second to match the second ? of the UPDATE.
                    mCmd1.Parameters.Add("@KeyCandidateID", OleDbType.Integer).Value = obj.CandidateID;
                }
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save candidate pay.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Deletes the candidate's pay row. The affected row count, or -1 on error.
        /// </summary>
        public int Delete(int CandidateID)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // A candidate with no row gives a count of 0, not an error.
                sb.Append(" DELETE FROM CanEmpPay WHERE CandidateID = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = CandidateID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete candidate pay.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// The candidate's pay row; null when the candidate has none or on error.
        /// </summary>
        public CanEmpPay GetItem(int CandidateID)
        {
            // A null list (an error) and an empty list both give null, so callers cannot tell the
            // two apart here.
            List<CanEmpPay> objList = GetList(CandidateID);
            return (objList == null || objList.Count == 0) ? null : objList[0];
        }

        /// <summary>
        /// Every candidate pay row, by candidate. Null on error.
        /// </summary>
        public List<CanEmpPay> GetList()
        {
            // 0 turns off the candidate filter in the private GetList, so every row is returned.
            return GetList(0);
        }

        private List<CanEmpPay> GetList(int CandidateID)
        {
            try
            {
                List<CanEmpPay> objList = new List<CanEmpPay>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // WHERE 1=1 lets the optional condition always be appended with AND.
                sb.Append(" SELECT CandidateID FROM CanEmpPay WHERE 1=1 ");
                // Ids of 0 or below, including the 0 from the public GetList, list every row.
                if (CandidateID > 0)
                {
                    sb.Append(" AND CandidateID = ? ");
                    mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = CandidateID;
                }
                sb.Append(" ORDER BY CandidateID ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            CanEmpPay obj = new CanEmpPay();
                            // A NULL or non-numeric id reads as 0 through Conversion.Val.
                            obj.CandidateID = Convert.ToInt32(Conversion.Val(dr["CandidateID"] + ""));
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
                ExceptionHandler.ExceptionLog("Cannot fetch candidate pay.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null here also makes GetItem return null.
                return null;
            }
            finally
            {
                // Closes the reader only when an exception skipped the close above.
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
