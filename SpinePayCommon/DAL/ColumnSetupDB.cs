using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Linq;

namespace SpinePayCommon.DAL
{
    /// <summary>
    /// Data access for the column setup (ColumnSetup: which salary column col_code each named
    /// statutory setup SetupName uses, within a setup group SetupGroup).
    /// </summary>
    public class ColumnSetupDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.ColumnSetupDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>The message of the last error; empty when the last call succeeded.</summary>
        public string errMsg = "";

        public ColumnSetupDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The connection string (already encoded) and database type come from the caller.
        /// </summary>
        public ColumnSetupDB(string mProvider, int dbType)
        {
            this.mProvider = mProvider;
            mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>The setup named setupName, or null when there is none or on error.</summary>
        public ColumnSetup GetItem(string setupName)
        {
            return GetList(new List<string>() { setupName }, false)?.FirstOrDefault();
        }

        /// <summary>
        /// Every setup; with onlyWithColumn only the setups that have a salary column assigned.
        /// Null on error (errMsg then holds the message).
        /// </summary>
        public List<ColumnSetup> GetList(bool onlyWithColumn)
        {
            return GetList(null, onlyWithColumn);
        }

        /// <summary>
        /// The setups named in setupNames (every setup when null); with onlyWithColumn only the
        /// setups that have a salary column assigned. Null on error (errMsg then holds the
        /// message).
        /// </summary>
        public List<ColumnSetup> GetList(List<string> setupNames, bool onlyWithColumn = false)
        {
            return GetGroupedList(setupNames, onlyWithColumn)?.SelectMany(x => x.Value).ToList();
        }

        /// <summary>Every setup, grouped by its setup group (SetupGroup). Null on error.</summary>
        public Dictionary<string, List<ColumnSetup>> GetColumnSetupList()
        {
            return GetGroupedList(null, false);
        }

        private Dictionary<string, List<ColumnSetup>> GetGroupedList(List<string> setupNames, bool onlyWithColumn)
        {
            try
            {
                errMsg = "";
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT SetupGroup, SetupName, col_code, AllowDeduct, flg FROM ColumnSetup WHERE 1=1 ");
                if (setupNames != null)
                {
                    sb.Append(" AND SetupName IN (");
                    for (int i = 0; i < setupNames.Count; i++)
                    {
                        sb.Append(i == 0 ? "?" : ", ?");
                        mCmd1.Parameters.Add("@SetupName" + i, OleDbType.VarChar).Value = setupNames[i];
                    }
                    sb.Append(") ");
                }
                if (onlyWithColumn)
                {
                    sb.Append(" AND col_code IS NOT NULL AND col_code <> '' ");
                }
                sb.Append(" ORDER BY SetupGroup, SetupName ");

                Dictionary<string, List<ColumnSetup>> dic = new Dictionary<string, List<ColumnSetup>>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        ColumnSetup obj = new ColumnSetup();
                        obj.SetupName = Convert.ToString(dr["SetupName"] + "");
                        obj.col_code = Convert.ToString(dr["col_code"] + "").Trim();
                        obj.AllowDeduct = Convert.ToString(dr["AllowDeduct"] + "");
                        obj.flg = Convert.ToString(dr["flg"] + "");
                        string group = Convert.ToString(dr["SetupGroup"] + "");
                        if (!dic.ContainsKey(group))
                        {
                            dic.Add(group, new List<ColumnSetup>());
                        }
                        dic[group].Add(obj);
                    }
                    dr.Close();
                }
                return dic;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch column setup list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
    }
}
