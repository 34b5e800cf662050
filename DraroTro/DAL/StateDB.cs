/*
 * Reads rows of StateMast into State objects, ordered by name, for all states or for a given set
 * of ids. The parameterless GetList and GetItem both route to the id-list GetList. They pass null
 * for every state or a one-element list for a single id, so query building and mapping live in one
 * place.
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
    /// Data access for the state master (StateMast).
    /// </summary>
    public class StateDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.StateDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public StateDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // A missing connection-string entry for the company code makes the constructor throw,
            // as the indexer gives null.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every state, by name.
        /// </summary>
        public List<State> GetList()
        {
            // The null argument picks the list overload and leaves the query unfiltered.
            return GetList(null);
        }

        /// <summary>
        /// The states of the given ids (all when the list is null), by name. An empty list when
        /// nothing matches, null on error.
        /// </summary>
        public List<State> GetList(List<int> lstStateId)
        {
            try
            {
                List<State> objList = new List<State>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT State_ID, State_name FROM StateMast WHERE 1=1 ");
                if (lstStateId != null)
                {
                    // One placeholder per id; an empty list matches no state.
                    sb.Append(" AND State_ID IN (0");
                    foreach (int id in lstStateId)
                    {
                        sb.Append(", ?");
                        // Each id gets its own placeholder and a name made unique from the running
                        // count: @State_ID0, @State_ID1 and so on. OleDb binds by position, so the
                        // parameter order must follow the loop. For ids {4, 7}, the text becomes
                        // IN (0, ?, ?).
                        mCmd1.Parameters.Add("@State_ID" + mCmd1.Parameters.Count, OleDbType.Integer).Value = id;
                    }
                    sb.Append(") ");
                }
                sb.Append(" ORDER BY State_name ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            State obj = new State();
                            // DBNull or empty text becomes 0 through Val, and any non-numeric tail
                            // after a leading number is dropped.
                            obj.State_ID = Convert.ToInt32(Conversion.Val(dr["State_ID"] + ""));
                            obj.State_name = Convert.ToString(dr["State_name"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch state list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Returning null here, against an empty list for no match, lets callers tell a
                // failure from an empty result.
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
        /// One state; null when none has this id or on error.
        /// </summary>
        public State GetItem(int State_ID)
        {
            List<State> objList = GetList(new List<int> { State_ID });
            // A list of one id reuses the filtered query; null is returned both on error and when
            // the id is unknown.
            return (objList == null || objList.Count == 0) ? null : objList[0];
        }
    }
}
