/*
 * Reads and writes application settings, document templates and shifts through a database object
 * built once per instance, either from a named connection string or from an encoded one the caller
 * supplies. Each public method builds its SQL in the shared StringBuilder, obtains the shared
 * OleDb command through GetCommand, adds parameters in the order of the ? markers and runs the
 * query through objDB. Settings reads go through ReadList, which uses the parameters the caller
 * already put on mCmd1. Public methods log failures and return null or -1 instead of throwing, and
 * readers are closed in finally blocks.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Linq;

namespace SpinePayCommon.DAL
{
    /// <summary>
    /// Data access for the application settings (AppSetUp: one row per setting SetupType of a
    /// module DisplayValue), the document templates (TemplateMaster) and the shifts (ShiftMaster).
    /// </summary>
    public class AppSetUpDB
    {
        /// <summary>
        /// Type.GetType with this name resolves to this class from its own assembly, so each logged
        /// error names it.
        /// </summary>
        private const string MYNAMESPACE = "SpinePayCommon.DAL.AppSetUpDB";

        /// <summary>
        /// sb, mCmd1 and dr are shared by every method, so calls on one instance must not overlap;
        /// each method replaces sb and obtains mCmd1 before use.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public AppSetUpDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // An unknown company code makes the indexer return null, so this line throws a
            // NullReferenceException that nothing here catches.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory receives the encoded string, the same form the second constructor
            // expects from its caller.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The connection string (already encoded) and database type come from the caller.
        /// </summary>
        public AppSetUpDB(string mProvider, int dbType)
        {
            this.mProvider = mProvider;
            mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The value of the setting setupType in the list, or null when the list has no such
        /// setting.
        /// </summary>
        public static string GetSetupValue(List<AppSetUp> lstAppSetUp, string setupType)
        {
            // A null list gives null through ?.; when the list holds the same SetupType twice, the
            // first one's value wins, so values A then B return A.
            return lstAppSetUp?.Where(x => x.SetupType == setupType).Select(x => x.SetupValue).FirstOrDefault();
        }

        /// <summary>
        /// The setting setupType of the module, or null when there is none (or on error).
        /// </summary>
        public AppSetUp GetItem(string module, string setupType)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType ");
                sb.Append(" FROM AppSetUp WHERE DisplayValue = ? AND SetupType = ? ");
                // OleDb fills ? markers by position, not by name, so DisplayValue must be added
                // before SetupType to match the WHERE clause.
                mCmd1.Parameters.Add("@DisplayValue", OleDbType.VarChar).Value = module;
                mCmd1.Parameters.Add("@SetupType", OleDbType.VarChar).Value = setupType;

                // FirstOrDefault gives null when no row matches; when several match, the first the
                // database returns is used, as the query has no ORDER BY.
                return ReadList(sb.ToString())?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch application setup.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The settings of the module in display order; with onlyActive only those shown on the
        /// settings pages (IsActive = 1). Null on error.
        /// </summary>
        public List<AppSetUp> GetList(string module, bool onlyActive = false)
        {
            return GetList(new List<string>() { module }, onlyActive);
        }

        /// <summary>
        /// The settings of the modules in display order; with onlyActive only those shown on the
        /// settings pages (IsActive = 1). Null on error.
        /// </summary>
        public List<AppSetUp> GetList(List<string> modules, bool onlyActive = false)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType ");
                sb.Append(" FROM AppSetUp WHERE DisplayValue IN (");
                // One ? marker and one parameter per module, named by index: modules A and B give
                // "DisplayValue IN (?, ?)" with @DisplayValue0 = A and @DisplayValue1 = B. A null
                // list throws at modules.Count inside the try, so it is logged and null returned.
                for (int i = 0; i < modules.Count; i++)
                {
                    sb.Append(i == 0 ? "?" : ", ?");
                    mCmd1.Parameters.Add("@DisplayValue" + i, OleDbType.VarChar).Value = modules[i];
                }
                sb.Append(") ");
                if (onlyActive)
                {
                    sb.Append(" AND IsActive = 1 ");
                }
                // SetupType keeps the order fixed among settings of one module that share a
                // DisplayOrder.
                sb.Append(" ORDER BY DisplayValue, DisplayOrder, SetupType ");

                return ReadList(sb.ToString());
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch application setup list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Runs the query with the parameters already on mCmd1, so callers must build the command
        /// first; it has no catch, leaving logging to the caller, and gives an empty list when the
        /// reader is null or has no rows.
        /// </summary>
        private List<AppSetUp> ReadList(string commandText)
        {
            List<AppSetUp> objList = new List<AppSetUp>();
            try
            {
                dr = objDB.ExecReader(commandText, mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        AppSetUp obj = new AppSetUp();
                        // Text columns use + "" so a DBNull becomes an empty string, while
                        // SetupValue and DefaultValue below keep null apart from empty.
                        obj.SetupType = Convert.ToString(dr["SetupType"] + "");
                        obj.DisplayValue = Convert.ToString(dr["DisplayValue"] + "");
                        obj.SetupValue = dr["SetupValue"] == DBNull.Value ? null : Convert.ToString(dr["SetupValue"]);
                        obj.OldSetupValue = obj.SetupValue;
                        obj.DefaultValue = dr["DefaultValue"] == DBNull.Value ? null : Convert.ToString(dr["DefaultValue"]);
                        obj.SetupRemark = Convert.ToString(dr["SetupRemark"] + "");
                        obj.SetupDesc = Convert.ToString(dr["SetupDesc"] + "");
                        // Conversion.Val reads the leading number of the text and gives 0 for
                        // empty or non-numeric text; Convert.ToInt32 then rounds to even, so "3"
                        // gives 3, "" gives 0 and "2.5" gives 2.
                        obj.DisplayOrder = Convert.ToInt32(Conversion.Val(dr["DisplayOrder"] + ""));
                        obj.IsActive = Convert.ToInt32(Conversion.Val(dr["IsActive"] + ""));
                        obj.ValueType = Convert.ToInt32(Conversion.Val(dr["ValueType"] + ""));
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// Writes the value of each setting (SetupType of module DisplayValue) in one transaction.
        /// Returns the number of rows updated, or -1 on error (nothing is kept).
        /// </summary>
        public int Save(List<AppSetUp> lstAppSetUp)
        {
            // count sums the rows each UPDATE affected, so a setting with no matching row adds 0
            // and the result can be below the list's size; an empty list commits nothing and
            // returns 0.
            int count = 0;
            // Rollback is attempted only once BeginTrans has succeeded, so a failure to start the
            // transaction is just logged.
            bool inTrans = false;
            try
            {
                objDB.BeginTrans();
                inTrans = true;
                // A null list throws here, after the transaction began, so it is rolled back and
                // -1 returned.
                foreach (AppSetUp obj in lstAppSetUp)
                {
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    sb.Append(" UPDATE AppSetUp SET SetupValue = ? WHERE SetupType = ? AND DisplayValue = ? ");
                    // Values are trimmed before storing; whitespace-only text becomes an empty
                    // string rather than null, while null stays null.
                    string value = obj.SetupValue == null ? null : obj.SetupValue.Trim();
                    // The server user name of the reports is kept encrypted, as its readers decrypt it.
                    if (!string.IsNullOrEmpty(value) && obj.SetupType == AppSetUp.CommonSetupType.ServerUserName.ToString() && obj.DisplayValue == "Reports")
                    {
                        // The encrypted text only goes to the database; obj.SetupValue in the
                        // caller's list keeps the plain value.
                        value = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), value);
                    }
                    // A parameter whose Value is null is not sent as SQL NULL, so null is mapped
                    // to DBNull.Value to clear the setting.
                    mCmd1.Parameters.Add("@SetupValue", OleDbType.VarChar).Value = value == null ? (object)DBNull.Value : value;
                    mCmd1.Parameters.Add("@SetupType", OleDbType.VarChar).Value = obj.SetupType;
                    mCmd1.Parameters.Add("@DisplayValue", OleDbType.VarChar).Value = obj.DisplayValue;
                    count += objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);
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
                ExceptionHandler.ExceptionLog("Cannot save application setup.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Trims the values of the column and turns runs of spaces inside them into one space.
        /// The table and column names come from the caller's fixed list, not from user input.
        /// Returns the number of rows changed, or -1 on error.
        /// </summary>
        public int RemoveExtraSpace(string tableName, string columnName)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Table and column names cannot be passed as parameters, so they are joined into
                // the SQL text.
                sb.Append(" UPDATE " + tableName + " SET " + columnName + " = ");
                // The REPLACE chain collapses runs of spaces: "a   b" becomes "a<><><>b", dropping
                // each "><" leaves "a<>b", and turning "<>" back into a space gives "a b"; LTRIM
                // and RTRIM then strip the ends.
                sb.Append(" LTRIM(RTRIM(REPLACE(REPLACE(REPLACE(" + columnName + ", ' ', '<>'), '><', ''), '<>', ' '))) ");
                sb.Append(" WHERE " + columnName + " IS NOT NULL ");
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot remove extra spaces.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// The template of the module (TemplateMaster.ModuleName); with templateName the template
        /// of that data template name. Null when there is none or on error.
        /// </summary>
        public TemplateMaster GetItemTemplateMaster(string moduleName, string templateName)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT DataTemplateName, EmailTemplate, IsPassReq, PasswordPattern FROM TemplateMaster WHERE ModuleName = ? ");
                mCmd1.Parameters.Add("@ModuleName", OleDbType.VarChar).Value = moduleName;
                // With no template name any template of the module matches, and the first row the
                // reader returns is used, as the query has no ORDER BY.
                if (!string.IsNullOrEmpty(templateName))
                {
                    sb.Append(" AND DataTemplateName = ? ");
                    mCmd1.Parameters.Add("@DataTemplateName", OleDbType.VarChar).Value = templateName;
                }

                TemplateMaster obj = null;
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read; later matches are ignored, and obj stays null
                    // when there is none.
                    if (dr.Read())
                    {
                        obj = new TemplateMaster();
                        obj.DataTemplateName = dr["DataTemplateName"] == DBNull.Value ? null : Convert.ToString(dr["DataTemplateName"]);
                        obj.EmailTemplate = dr["EmailTemplate"] == DBNull.Value ? null : Convert.ToString(dr["EmailTemplate"]);
                        // IsPassReq is true only for the number 1; null, 0 or non-numeric text
                        // read as 0 and give false.
                        obj.IsPassReq = Convert.ToInt32(Conversion.Val(dr["IsPassReq"] + "")) == 1;
                        obj.PasswordPattern = dr["PasswordPattern"] == DBNull.Value ? null : Convert.ToString(dr["PasswordPattern"]);
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch template.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>
        /// The shifts (ShiftMaster) ordered by code; an empty list when there are none, null on
        /// error.
        /// </summary>
        public List<Shifts> GetShiftList()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT ShiftId, ShiftCode FROM ShiftMaster ORDER BY ShiftCode ");

                List<Shifts> objList = new List<Shifts>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        Shifts obj = new Shifts();
                        // A null or non-numeric ShiftId reads as 0 through Conversion.Val rather
                        // than failing.
                        obj.ShiftId = Convert.ToInt32(Conversion.Val(dr["ShiftId"] + ""));
                        obj.ShiftCode = Convert.ToString(dr["ShiftCode"] + "");
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch shift list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
