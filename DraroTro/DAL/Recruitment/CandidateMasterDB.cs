/*
 * Reads one candidate from CandidateMaster by id. GetItem calls the private GetList, which runs
 * the query with the id as its only ? parameter and collects the rows into a list. GetItem then
 * returns the first entry, or null.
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
    /// Data access for the candidate master (CandidateMaster).
    /// </summary>
    public class CandidateMasterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Recruitment.CandidateMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// Shared command whose parameter list is cleared before each query, so only this call's id
        /// is bound to the single ? marker.
        /// </summary>
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public CandidateMasterDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The candidate of this id (a list of one, empty when none). Null on error.
        /// </summary>
        private List<CandidateMaster> GetList(int CandidateID)
        {
            try
            {
                List<CandidateMaster> objList = new List<CandidateMaster>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // WHERE 1=1 only keeps the id condition in the AND form; the id filter is always
                // applied.
                sb.Append(" SELECT CandidateID, CanName FROM CandidateMaster WHERE 1=1 ");
                sb.Append(" AND CandidateID = ? ");
                // The one value, bound by position to the single marker.
                mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = CandidateID;
                sb.Append(" ORDER BY CandidateID ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            CandidateMaster obj = new CandidateMaster();
                            // Conversion is not needed for the name: DBNull + "" gives an empty
                            // string.
                            obj.CanName = Convert.ToString(dr["CanName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch candidate.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null here makes GetItem return null, the same as for an unknown id.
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

        /// <summary>
        /// One candidate; null when none has this id or on error.
        /// </summary>
        public CandidateMaster GetItem(int CandidateID)
        {
            List<CandidateMaster> objList = GetList(CandidateID);
            // When several rows carry the id, only the first is used.
            return (objList == null || objList.Count == 0) ? null : objList[0];
        }
    }
}
