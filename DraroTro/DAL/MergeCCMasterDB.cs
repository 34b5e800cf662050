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
    /// Data access for the merge cost-centre master.
    /// </summary>
    public class MergeCCMasterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.MergeCCMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public MergeCCMasterDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// For each master that can be merged: its key column, its table and the tables whose rows
        /// carry the key (employee master, attendance of processed months and of the month being
        /// processed).
        /// </summary>
        private static readonly Dictionary<string, string[]> MergeMasters = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Grade", new[] { "GradeId", "empgrade" } },
            { "Branch", new[] { "BranchId", "empbranch" } },
            { "Department", new[] { "DeptId", "empdept" } },
            { "Designation", new[] { "DesigId", "DesigMaster" } },
            { "Division", new[] { "DivisionId", "DivisionMaster" } },
            { "Unit", new[] { "UnitId", "empunit" } },
            { "Category", new[] { "CategoryId", "empcategory" } },
            { "Group", new[] { "GroupId", "EmpGroup" } }
        };

        private static readonly string[] MergeTables = { "empinfo", "atten", "Atten_Basket" };

        /// <summary>
        /// Merges the masters MergableMasterIds of masterName (Grade, Branch, Department,
        /// Designation, Division, Unit, Category or Group) into MergeMasterId: every employee and
        /// attendance row of them gets MergeMasterId; with IsDelMaster the merged masters are then
        /// deleted. All in one transaction. The number of rows moved, or -1 for an unknown master
        /// or on error (nothing is changed then).
        /// </summary>
        public int UpdateCCMaster(string masterName, MergeCcMaster objMergeCC, bool IsDelMaster)
        {
            string[] master = null;
            if (masterName == null || !MergeMasters.TryGetValue(masterName, out master))
            {
                return -1;
            }
            bool inTrans = false;
            try
            {
                int count = 0;
                objDB.BeginTrans();
                inTrans = true;
                foreach (string table in MergeTables)
                {
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    mCmd1.Parameters.Clear();
                    sb.Append(" UPDATE " + table + " SET " + master[0] + " = ? WHERE " + master[0] + " IN (0");
                    mCmd1.Parameters.Add("@MergeMasterId", OleDbType.Integer).Value = objMergeCC.MergeMasterId;
                    foreach (int id in objMergeCC.MergableMasterIds)
                    {
                        sb.Append(", ?");
                        mCmd1.Parameters.Add("@Id" + mCmd1.Parameters.Count, OleDbType.Integer).Value = id;
                    }
                    sb.Append(") ");
                    count += Math.Max(0, objDB.ExecTrans(sb.ToString(), mCmd1.Parameters));
                }
                if (IsDelMaster)
                {
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    mCmd1.Parameters.Clear();
                    sb.Append(" DELETE FROM " + master[1] + " WHERE " + master[0] + " IN (0");
                    foreach (int id in objMergeCC.MergableMasterIds)
                    {
                        sb.Append(", ?");
                        mCmd1.Parameters.Add("@Id" + mCmd1.Parameters.Count, OleDbType.Integer).Value = id;
                    }
                    sb.Append(") ");
                    objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);
                }
                objDB.CommitTrans(true);
                return count;
            }
            catch (Exception ex)
            {
                if (inTrans)
                {
                    objDB.RollbackTrans(true);
                }
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot merge masters.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
