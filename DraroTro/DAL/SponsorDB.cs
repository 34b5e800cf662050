/*
 * Reads sponsor rows from SponsorMaster into Sponsor objects, either all of them by name or the
 * one matching an id. The public GetItem goes through the private id-filtered GetList and returns
 * the first row, so a failed query and a missing sponsor both come back as null. Both queries
 * share the instance's reader, command and builder fields. They build their SQL the same way: a
 * fixed select, an optional parameter, then a name ordering.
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
    /// Data access for the sponsor master (SponsorMaster).
    /// </summary>
    public class SponsorDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.SponsorDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public SponsorDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // A company code with no connection-string entry makes the indexer return null, so
            // construction throws. The provider name sets the database type before the connection
            // string is encoded for the factory.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every sponsor (SponsorMaster), by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Sponsor> GetList()
        {
            try
            {
                List<Sponsor> objList = new List<Sponsor>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // WHERE 1=1 lets later conditions start with AND whether or not any come before
                // them, as the id query does.
                sb.Append(" SELECT SponsorId, SponsorId_UAE, SponsorName, PayerEID, PayerBankShortName FROM SponsorMaster WHERE 1=1 ");
                sb.Append(" ORDER BY SponsorName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Sponsor obj = new Sponsor();
                            obj.SponsorId_UAE = Convert.ToString(dr["SponsorId_UAE"] + "");
                            obj.SponsorName = Convert.ToString(dr["SponsorName"] + "");
                            // PayerEID goes through Val and Convert.ToInt32: NULL or empty text
                            // gives 0, "123abc" gives 123, and a value beyond the Int32 range
                            // throws, which the catch turns into a null list.
                            obj.PayerEID = Convert.ToInt32(Conversion.Val(dr["PayerEID"] + ""));
                            obj.PayerBankShortName = Convert.ToString(dr["PayerBankShortName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // An empty list means the table has no rows; null comes only from the catch below.
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch sponsor list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Reached on every exit, this closes a reader still open after an exception inside
                // the read loop.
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
        /// The sponsor of this id (a list of one, empty when none). Null on error.
        /// </summary>
        private List<Sponsor> GetList(int SponsorId)
        {
            try
            {
                List<Sponsor> objList = new List<Sponsor>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT SponsorId, SponsorId_UAE, SponsorName, PayerEID, PayerBankShortName FROM SponsorMaster WHERE 1=1 ");
                sb.Append(" AND SponsorId = ? ");
                // The id is sent as a parameter, not spliced into the text, and fills the single ?
                // placeholder.
                mCmd1.Parameters.Add("@SponsorId", OleDbType.Integer).Value = SponsorId;
                // The ordering only matters if several rows share this id; GetItem then takes the
                // first by name.
                sb.Append(" ORDER BY SponsorName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Sponsor obj = new Sponsor();
                            obj.SponsorId_UAE = Convert.ToString(dr["SponsorId_UAE"] + "");
                            obj.SponsorName = Convert.ToString(dr["SponsorName"] + "");
                            obj.PayerEID = Convert.ToInt32(Conversion.Val(dr["PayerEID"] + ""));
                            obj.PayerBankShortName = Convert.ToString(dr["PayerBankShortName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch sponsor details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Logged under a message for a single sponsor, distinct from the message used by
                // the full list query.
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

        /// <summary>
        /// One sponsor; null when none has this id or on error.
        /// </summary>
        public Sponsor GetItem(int SponsorId)
        {
            List<Sponsor> objList = GetList(SponsorId);
            // Null covers both a failed query (null list) and an unknown id (empty list); with
            // several matches, the first by name wins.
            return (objList == null || objList.Count == 0) ? null : objList[0];
        }
    }
}
