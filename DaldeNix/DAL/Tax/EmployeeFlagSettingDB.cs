/*
 * Reads and writes per-employee tax and payroll flags that are split across the empinfo and
 * EmpUserLogin tables, joined on emp_code. The constructor resolves the company's connection
 * string and provider from configuration and builds the database object that both methods use.
 * GetList runs one joined select, narrowed by the standard filters, and maps each row to an
 * EmployeeFlagSetting, turning blank numeric columns into 0. Save writes one setting back as two
 * updates inside one transaction, committing only when both touch a row. The command, reader and
 * StringBuilder are instance fields, so calls on one instance share them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using Microsoft.VisualBasic;
using PelriZa.Factory;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Tax;

namespace DaldeNix.DAL.Tax
{
    public class EmployeeFlagSettingDB
    {
        /// <summary>
        /// Type name handed to Type.GetType when a failure is logged; if no type by that name can
        /// be resolved, the log call receives null for the type.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.EmployeeFlagSettingDB";
        /// <summary>
        /// Shared working objects: each method reassigns sb and obtains mCmd1 through GetCommand,
        /// and GetList keeps its open reader in dr so the finally block can close it.
        /// </summary>
        StringBuilder sb = null; PelriZa.Interface.IDatabase objDB = null;
        System.Data.OleDb.OleDbCommand mCmd1 = null; DbDataReader dr = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Filled by the constructor: the connection string for the company key, then the database
        /// type derived from that entry's provider name.
        /// </summary>
        string mCompanyCode = ""; string mProvider = ""; int mGDatabaseType = 0;
        /// <summary>
        /// Must run before either method, since it creates objDB and stores the user identity that
        /// GetList passes into the standard filter condition.
        /// </summary>
        public EmployeeFlagSettingDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            // Database configuration
            this.mCompanyCode = mCompanyCode;
            // The company code is the key into the connectionStrings section; an unknown key makes
            // the indexer return null, and reading ConnectionString from it throws.
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The connection string goes through EncodeData before the factory sees it, so the
            // factory receives the transformed text rather than the raw configuration value.
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // objDB is created once here and reused by every query and transaction on this
            // instance.
            this.objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);

            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Returns every employee row matching the filters, ordered by emp_code then emp_name, or
        /// null when no row matches or when an error has been logged.
        /// </summary>
        public List<EmployeeFlagSetting> GetList(StandardFilters objStandardFilters)
        {
            try
            {
                List<EmployeeFlagSetting> objList = null;
                EmployeeFlagSetting Obj = null;
                sb = new StringBuilder();
                // GetCommand supplies the command by reference; clearing its parameters keeps
                // values left from an earlier call out of this query.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb.Append(" select empinfo.emp_code,empinfo.emp_t_code, empinfo.emp_name, empinfo.Add80D, empinfo.Add80D1, el.Add80DSSR, ");
                sb.Append(" empinfo.Add80DD, el.SpouseSrCitizen , empinfo.NRIFlag ,empinfo.pf_noncont, empinfo.IsProfessional, empinfo.IsLwfManager, ");
                sb.Append(" empinfo.IsSupervisor, empinfo.desig, empinfo.stayingin, empinfo.IsDirector,el.Taxregime_2021,el.Taxregime_2122, ");
                sb.Append(" el.Taxregime_2223, el.Taxregime_2324 , el.Sec80GCapPer, ");
                sb.Append(" el.IsAdharPanLink, el.Taxregime_2425, ");
                sb.Append(" el.Taxregime_2526, ");
                sb.Append(" el.Taxregime_2627 ");
                sb.Append(" from empinfo empinfo inner join EmpUserLogin el on empinfo.emp_code=el.emp_code ");
                // The constant condition gives the appended filter text a where clause to extend.
                sb.Append(" where 1=1 ");
                // The command is passed by reference, so any parameters this condition adds travel
                // with mCmd1.Parameters into ExecReader below.
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters, ""));
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" order by empinfo.emp_code,empinfo.emp_name asc");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<EmployeeFlagSetting>();
                        while (dr.Read())
                        {
                            Obj = new EmployeeFlagSetting();
                            Obj.emp_code = Convert.ToString(dr["emp_code"]);
                            Obj.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            Obj.emp_name = Convert.ToString(dr["emp_name"]);
                            // Appending an empty string turns DBNull into empty text, which Val
                            // reads as 0, so a null column becomes flag 0, while "1" gives 1. A
                            // value outside 0 to 255 makes ToByte throw, which sends the whole
                            // call to the catch and a null result.
                            Obj.Add80D = Convert.ToByte(Conversion.Val(dr["Add80D"] + ""));
                            Obj.Add80D1 = Convert.ToByte(Conversion.Val(dr["Add80D1"] + ""));
                            Obj.Add80DD = Convert.ToByte(Conversion.Val(dr["Add80DD"] + ""));
                            Obj.Add80DSSR = Convert.ToByte(Conversion.Val(dr["Add80DSSR"] + ""));
                            Obj.SpouseSrCitizen = Convert.ToByte(Conversion.Val(dr["SpouseSrCitizen"] + ""));
                            // Text flags are kept as stored; a null column becomes an empty
                            // string.
                            Obj.NRIFlag = Convert.ToString(dr["NRIFlag"] + "");
                            Obj.pf_noncont = Convert.ToByte(Conversion.Val(dr["pf_noncont"] + ""));
                            Obj.IsProfessional = Convert.ToString(dr["IsProfessional"] + "");
                            Obj.IsLwfManager = Convert.ToString(dr["islwfManager"] + "");
                            Obj.IsSupervisor = Convert.ToString(dr["IsSupervisor"] + "");
                            Obj.desig = Convert.ToString(dr["desig"] + "");
                            // Only the first two characters of desig are kept, so "MGR" comes back
                            // as "MG"; values of two characters or fewer pass unchanged.
                            if ((Obj.desig != string.Empty) && (Obj.desig.Length > 2))
                            {
                                var desigvalue = Obj.desig.Substring(0, 2);
                                Obj.desig = desigvalue;
                            }
                            Obj.stayingin = Convert.ToString(dr["stayingin"] + "");
                            Obj.IsDirector = Convert.ToString(dr["IsDirector"] + "");
                            Obj.Taxregime_2021 = Convert.ToByte(Conversion.Val(dr["Taxregime_2021"] + ""));
                            Obj.Taxregime_2122 = Convert.ToByte(Conversion.Val(dr["Taxregime_2122"] + ""));
                            Obj.Taxregime_2223 = Convert.ToByte(Conversion.Val(dr["Taxregime_2223"] + ""));
                            Obj.Taxregime_2324 = Convert.ToByte(Conversion.Val(dr["Taxregime_2324"] + ""));
                            Obj.Taxregime_2425 = Convert.ToByte(Conversion.Val(dr["Taxregime_2425"] + ""));
                            // Sec80GCapPer keeps fractions: "12.5" becomes 12.5, and a null column
                            // becomes 0.
                            Obj.Sec80GCapPer = Convert.ToDouble(Conversion.Val(dr["Sec80GCapPer"] + ""));
                            Obj.IsAdharPanLink = Convert.ToByte(Conversion.Val(dr["IsAdharPanLink"] + ""));
                            Obj.Taxregime_2526 = Convert.ToByte(Conversion.Val(dr["Taxregime_2526"] + ""));
                            Obj.Taxregime_2627 = Convert.ToByte(Conversion.Val(dr["Taxregime_2627"] + ""));
                            objList.Add(Obj);
                        }
                    }
                    // Closing here releases the reader on the normal path; the finally block
                    // covers the path where mapping threw.
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into null, the same result as an empty match,
                // so callers cannot tell the two apart by the return value.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee Flag Setting List.", ex, objType, ExceptionHandler.ExceptionType.BOException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Writes one employee's flags to empinfo and EmpUserLogin in a single transaction and
        /// returns true only when both updates changed at least one row; every other outcome rolls
        /// back and returns false.
        /// </summary>
        public bool Save(EmployeeFlagSetting objEmployeeFlagSetting)
        {
            try
            {
                int rowchanged = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // The transaction opens before any SQL runs, so every exit below must either
                // commit or roll back.
                objDB.BeginTrans();
                sb = new StringBuilder(); sb.Clear();
                sb.Append(" update empinfo set ");
                sb.Append(" Add80D = ?, Add80D1 = ?, Add80DD = ?, NRIFlag = ?, pf_noncont = ?, IsProfessional = ?, ");
                sb.Append(" IsLwfManager = ?, IsSupervisor = ?, desig = ?, stayingin = ?, IsDirector = ? ");
                sb.Append(" where emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                
                // OleDb binds ? placeholders by position, not by name, so these Add calls must
                // stay in the same order as the columns in the SQL text; the names only serve the
                // indexer lookups below.
                mCmd1.Parameters.Add("@Add80D", OleDbType.TinyInt);
                mCmd1.Parameters.Add("@Add80D1", OleDbType.TinyInt);
                mCmd1.Parameters.Add("@Add80DD", OleDbType.TinyInt);
                mCmd1.Parameters.Add("@NRIFlag", OleDbType.VarChar);
                mCmd1.Parameters.Add("@pf_noncont", OleDbType.TinyInt);
                mCmd1.Parameters.Add("@IsProfessional", OleDbType.VarChar);
                mCmd1.Parameters.Add("@IsLwfManager", OleDbType.VarChar);
                mCmd1.Parameters.Add("@IsSupervisor", OleDbType.VarChar);
                mCmd1.Parameters.Add("@desig", OleDbType.VarChar);
                mCmd1.Parameters.Add("@stayingin", OleDbType.VarChar);
                mCmd1.Parameters.Add("@IsDirector", OleDbType.VarChar);
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer);

                mCmd1.Parameters["@Add80D"].Value = objEmployeeFlagSetting.Add80D;
                mCmd1.Parameters["@Add80D1"].Value = objEmployeeFlagSetting.Add80D1;
                mCmd1.Parameters["@Add80DD"].Value = objEmployeeFlagSetting.Add80DD;
                // Empty or null yes/no text flags are stored as "N" rather than blank; the same
                // default applies to each text flag below except desig and stayingin.
                if (string.IsNullOrEmpty(objEmployeeFlagSetting.NRIFlag))
                {
                    mCmd1.Parameters["@NRIFlag"].Value = "N";
                }
                else
                {
                    mCmd1.Parameters["@NRIFlag"].Value = objEmployeeFlagSetting.NRIFlag;
                }
                mCmd1.Parameters["@pf_noncont"].Value = objEmployeeFlagSetting.pf_noncont;
                if (string.IsNullOrEmpty(objEmployeeFlagSetting.IsProfessional))
                {
                    mCmd1.Parameters["@IsProfessional"].Value = "N";
                }
                else
                {
                    mCmd1.Parameters["@IsProfessional"].Value = objEmployeeFlagSetting.IsProfessional;
                }
                if (string.IsNullOrEmpty(objEmployeeFlagSetting.IsLwfManager))
                {
                    mCmd1.Parameters["@IsLwfManager"].Value = "N";
                }
                else
                {
                    mCmd1.Parameters["@IsLwfManager"].Value = objEmployeeFlagSetting.IsLwfManager;
                }
                if (string.IsNullOrEmpty(objEmployeeFlagSetting.IsSupervisor))
                {
                    mCmd1.Parameters["@IsSupervisor"].Value = "N";
                }
                else
                {
                    mCmd1.Parameters["@IsSupervisor"].Value = objEmployeeFlagSetting.IsSupervisor;
                }
                // desig is stored as empty text when null, while stayingin is passed exactly as
                // given.
                mCmd1.Parameters["@desig"].Value = objEmployeeFlagSetting.desig ?? "";
                mCmd1.Parameters["@stayingin"].Value = objEmployeeFlagSetting.stayingin;
                if (string.IsNullOrEmpty(objEmployeeFlagSetting.IsDirector))
                {
                    mCmd1.Parameters["@IsDirector"].Value = "N";
                }
                else
                {
                    mCmd1.Parameters["@IsDirector"].Value = objEmployeeFlagSetting.IsDirector;
                }
                mCmd1.Parameters["@emp_code"].Value = objEmployeeFlagSetting.emp_code;
                // ExecTrans returns the affected row count; 0 means no empinfo row has this
                // emp_code.
                rowchanged = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // The second update runs only when the first found the employee; otherwise
                // rowchanged stays 0 and control goes straight to the rollback.
                if (rowchanged > 0)
                {
                    sb.Clear();
                    sb.Append(" update EmpUserLogin set ");
                    sb.Append(" Add80DSSR = ?, Taxregime_2021 = ?,Taxregime_2122 = ?,  Taxregime_2223 = ?, ");
                    sb.Append(" Taxregime_2324 = ? ");
                    sb.Append(" ,SpouseSrCitizen = ? , Sec80GCapPer = ?  ");
                    sb.Append(" ,IsAdharPanLink = ? ");
                    sb.Append(" ,Taxregime_2425 = ? ");
                    sb.Append(" ,Taxregime_2526 = ? ");
                    sb.Append(" ,Taxregime_2627 = ? ");
                    sb.Append(" where emp_code = ? ");
                    mCmd1.CommandText = sb.ToString();
                    // Parameters are cleared and rebuilt for the second statement, again in the
                    // exact order of its placeholders, with the employee code last.
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@Add80DSSR", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2021", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2122", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2223", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2324", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@SpouseSrCitizen", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Sec80GCapPer", OleDbType.Double);
                    mCmd1.Parameters.Add("@IsAdharPanLink", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2425", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2526", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@Taxregime_2627", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@empcode", OleDbType.Integer);
                    mCmd1.Parameters["@Add80DSSR"].Value = objEmployeeFlagSetting.Add80DSSR;
                    mCmd1.Parameters["@Taxregime_2021"].Value = objEmployeeFlagSetting.Taxregime_2021;
                    mCmd1.Parameters["@Taxregime_2122"].Value = objEmployeeFlagSetting.Taxregime_2122;
                    mCmd1.Parameters["@Taxregime_2223"].Value = objEmployeeFlagSetting.Taxregime_2223;
                    mCmd1.Parameters["@Taxregime_2324"].Value = objEmployeeFlagSetting.Taxregime_2324;
                    mCmd1.Parameters["@SpouseSrCitizen"].Value = objEmployeeFlagSetting.SpouseSrCitizen;
                    mCmd1.Parameters["@Sec80GCapPer"].Value = objEmployeeFlagSetting.Sec80GCapPer;
                    mCmd1.Parameters["@IsAdharPanLink"].Value = objEmployeeFlagSetting.IsAdharPanLink;
                    mCmd1.Parameters["@Taxregime_2425"].Value = objEmployeeFlagSetting.Taxregime_2425;
                    mCmd1.Parameters["@Taxregime_2526"].Value = objEmployeeFlagSetting.Taxregime_2526;
                    mCmd1.Parameters["@Taxregime_2627"].Value = objEmployeeFlagSetting.Taxregime_2627;
                    mCmd1.Parameters["@empcode"].Value = objEmployeeFlagSetting.emp_code;
                    // rowchanged now reflects only EmpUserLogin, so an employee with an empinfo
                    // row but no EmpUserLogin row ends in a rollback that also undoes the first
                    // update.
                    rowchanged = 0;
                    rowchanged = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }

                // Commit needs both statements to have touched a row; for example counts of 1 and
                // 1 commit, while 1 and 0 roll back.
                if (rowchanged > 0)
                {
                    objDB.CommitTrans(true);
                    return true;
                }
                else
                {
                    objDB.RollbackTrans(true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // On any exception the failure is logged and the open transaction is rolled back
                // before false is returned.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save employee flag setting.", ex, objType, ExceptionHandler.ExceptionType.BOException);
                objDB.RollbackTrans(true);
                return false;
            }
        }
    }
}
