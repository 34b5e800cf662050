/*
 * Reads the multi-group type list and the settings of a single multi-group through an IDatabase.
 * The IDatabase is built either from a company code or from a provider string that is already
 * encoded. GetItem calls the private GetList with one id and turns its result into one object or
 * null. Both queries share the instance's command, builder and reader fields, so calls on one
 * instance must not overlap. Errors are logged and come back as null.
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
    /// Data access for the multi-group master (MULTIGROUP).
    /// </summary>
    public class GroupMultiMastDB
    {
        /// <summary>
        /// Passed to Type.GetType so logged exceptions name this class.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.GroupMultiMastDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public GroupMultiMastDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // Throws when the company code has no connection string entry, because the indexer
            // returns null.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public GroupMultiMastDB(String mProvider, int dbType)
        {
            // Used as given, so it must already be in the encoded form that the first constructor
            // produces; mCompanyCode stays "".
            this.mProvider = mProvider;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The multi-group types (MultiGroupTypeMaster): their name and the salary variable they attach to. Null on error.
        /// </summary>
        public List<MultiGroupTypeMaster> GetGroupMultiTypeMast()
        {
            try
            {
                // Empty when the table has no rows; null only on error.
                List<MultiGroupTypeMaster> objList = new List<MultiGroupTypeMaster>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // The rows are sorted by GroupTypeId, but that id is not copied into the results,
                // so callers get only the order.
                sb.Append(" SELECT GroupTypeId, GroupName, AttachVariable FROM MultiGroupTypeMaster WHERE 1=1 ");
                sb.Append(" ORDER BY GroupTypeId ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Only GroupName and AttachVariable are filled in; null columns become
                            // "".
                            MultiGroupTypeMaster obj = new MultiGroupTypeMaster();
                            obj.GroupName = Convert.ToString(dr["GroupName"] + "");
                            obj.AttachVariable = Convert.ToString(dr["AttachVariable"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch multi group types.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// The group of this id of the multi-group master (a list of one, empty when none). Null on error.
        /// </summary>
        private List<GroupMultiMast> GetList(int GroupId)
        {
            try
            {
                // Holds every row with the id; GetItem uses only the first.
                List<GroupMultiMast> objList = new List<GroupMultiMast>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // GroupId is selected but not copied to the objects; only FlagVal and IsMendatory
                // are read.
                sb.Append(" SELECT GroupId, FlagVal, IsMendatory FROM GroupMultiMast WHERE 1=1 ");
                sb.Append(" AND GroupId = ? ");
                // The one positional parameter fills the single ? in the GroupId condition.
                mCmd1.Parameters.Add("@GroupId", OleDbType.Integer).Value = GroupId;
                // Every row here has the same GroupId, so this ordering leaves the order among
                // duplicate rows undecided.
                sb.Append(" ORDER BY GroupId ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            GroupMultiMast obj = new GroupMultiMast();
                            // Null or non-numeric values become 0 through Val, so 0 and a missing
                            // flag read the same.
                            obj.FlagVal = Convert.ToInt32(Conversion.Val(dr["FlagVal"] + ""));
                            obj.IsMendatory = Convert.ToInt32(Conversion.Val(dr["IsMendatory"] + ""));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // Empty when no row has the id, which GetItem turns into null.
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch multi group.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// One group of the multi-group master; null when none has this id or on error.
        /// </summary>
        public GroupMultiMast GetItem(int GroupId)
        {
            // GetList returns null on error and an empty list when the id is missing.
            List<GroupMultiMast> objList = GetList(GroupId);
            // Both an error and a missing id come back as null here, so a caller cannot tell them
            // apart; with duplicate ids, the first row read is returned.
            return (objList == null || objList.Count == 0) ? null : objList[0];
        }
    }
}
