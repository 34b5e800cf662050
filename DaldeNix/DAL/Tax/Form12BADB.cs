/*
 * Reads and writes Form12BA perk rows and reads Form16 and company certifier details through one
 * IDatabase object that the constructor builds from the company's connection string entry. Each
 * method resets the shared command, builds SQL with positional ? placeholders, adds parameters in
 * the same order, and passes the text and parameter collection to objDB. Failures are logged and
 * turned into -1 for writes or null for reads. The command, the StringBuilder and the reader are
 * instance fields that every method reuses, so calls on one instance must not overlap.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Common;
using SylaTec;
using PelriZa;
using PelriZa.Interface;
using DraroTro.BO.Tax;
using SpinePayCommon.BO;
using PelriZa.Factory;
using System.Configuration;

namespace DaldeNix.DAL.Tax
{
    #region [ Class Declaration ]
    public class Form12BADB
    {
        #region [Data Member ]
            /// <summary>
            /// Resolved with Type.GetType in each catch block, and the resulting Type is handed to
            /// the exception logger.
            /// </summary>
            private const string MYNAMESPACE = "DraroTro.DAL.Tax.Form12BADB";
            private SpineUserIdentity objSpineUserIdentity = null;
            private System.Text.StringBuilder sb = null;
            private IDatabase objDB = null;
            /// <summary>
            /// Reset by DBCommon.GetCommand at the start of every method; only its CommandText and
            /// Parameters are used, as carriers for objDB calls.
            /// </summary>
            private OleDbCommand mCmd1 = null;
            /// <summary>
            /// Only the single-argument GetList uses this reader; its finally block closes it if an
            /// exception leaves it open.
            /// </summary>
            private DbDataReader dr = null;
            private string mCompanyCode = "";
            /// <summary>
            /// Holds the raw connection string first and then its encoded form, and only the
            /// encoded form reaches the factory.
            /// </summary>
            private string mProvider = "";
            private int mGDatabaseType = 0;
      #endregion

        #region [Constructor]
         /// <summary>
         /// Throws NullReferenceException with no catch when the config file has no connection
         /// string named by mCompanyCode, because the indexer then returns null.
         /// </summary>
         public Form12BADB(string mCompanyCode,SpineUserIdentity objSpineUserIdentity)
            {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the entry's ProviderName and must be known before the
            // factory call below.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
            #endregion

        #region [ Insert Method ]
        /// <summary>
        ///  For  Saving Form12BA in the database
        /// </summary>

        public int SaveForm12BA(Form12BA objForm12BA)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" INSERT INTO Form12BA ");
                sb.Append(" (ForYear, emp_code, PerkName, PerkValue, RecoveredAmt, ");
                sb.Append(" TaxableAmt, QlyAmt1, QlyAmt2, QlyAmt3, QlyAmt4, Srno) VALUES ");
                // Eleven placeholders for the eleven columns; OleDb binds by position, so the Add
                // calls below must follow the column order, and their names are ignored.
                sb.Append(" (?,  ?,  ?,  ?,  ?,  ?,");
                sb.Append(" ?,  ?,  ?,  ?,  ?)");

                mCmd1.CommandText = sb.ToString();
                // Clears parameters left on the shared command by an earlier call, which would
                // otherwise shift every positional value.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = objForm12BA.ForYear;
                
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objForm12BA.emp_code;
                // A null PerkName is stored as an empty string rather than as a database null.
                mCmd1.Parameters.Add("@PerkName", OleDbType.VarChar).Value = objForm12BA.PerkName == null ? "" : objForm12BA.PerkName;

                mCmd1.Parameters.Add("@PerkValue", OleDbType.Double).Value = objForm12BA.PerkValue;
                mCmd1.Parameters.Add("@RecoveredAmt", OleDbType.Double).Value = objForm12BA.RecoveredAmt;
                mCmd1.Parameters.Add("@TaxableAmt", OleDbType.Double).Value = objForm12BA.TaxableAmt;
                mCmd1.Parameters.Add("@QlyAmt1", OleDbType.Double).Value = objForm12BA.QlyAmt1;

                mCmd1.Parameters.Add("@QlyAmt2", OleDbType.Double).Value = objForm12BA.QlyAmt2;
                mCmd1.Parameters.Add("@QlyAmt3", OleDbType.Double).Value = objForm12BA.QlyAmt3;
                mCmd1.Parameters.Add("@QlyAmt4", OleDbType.Double).Value = objForm12BA.QlyAmt4;
                mCmd1.Parameters.Add("@SrNo", OleDbType.Integer).Value = objForm12BA.Srno;

                // Returns whatever ExecNonQuery reports; on an exception the catch returns -1
                // instead.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form12BA.", ex, MethodBase, ExceptionHandler.ExceptionType.CustomException);
                return -1;
            }
        }
        #endregion

        #region Delete Method
        /// <summary>
        /// ForYear defaults to 0, and any value of 0 or below removes every year's rows for the
        /// employee. For example, DeleteForm12BA(101) deletes all of employee 101's rows, while a
        /// positive ForYear narrows it to that year. empCode is bound as given, with no check.
        /// </summary>
        public int DeleteForm12BA(int empCode,int ForYear=0)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" DELETE FROM Form12BA");
                sb.Append(" WHERE emp_code = ?");
                // This test and the one before the second Add must stay identical, so the
                // placeholder count always equals the parameter count.
                if (ForYear > 0)
                {
                    sb.Append(" AND ForYear = ?");
                }
                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = empCode;
                if(ForYear>0)
                    mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete record in form12BA.", ex, MethodBase, ExceptionHandler.ExceptionType.CustomException);
                return -1;
            }
        }
        #endregion

        #region Form12BA Fetch List Method
        /// <summary>
        /// An emp_code of 0 or below adds no filter and returns every Form12BA row. The result is
        /// null when the reader is null, when there are no rows, or on error, so callers cannot
        /// tell an empty result from a failure.
        /// </summary>
        public List<DraroTro.BO.Tax.Form12BA> GetList(int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<DraroTro.BO.Tax.Form12BA> objList = null;
                DraroTro.BO.Tax.Form12BA obj = null;
                sb = new System.Text.StringBuilder();
                // Cleared before the SQL is built, because the filter parameter is added while the
                // text is appended.
                mCmd1.Parameters.Clear();
                sb.Append(" select Srno, ForYear, emp_code, PerkName, PerkValue, ");
                sb.Append(" RecoveredAmt, TaxableAmt, QlyAmt1, QlyAmt2, QlyAmt3, QlyAmt4 ");
                sb.Append(" from Form12BA ");
                // The constant 1=1 lets each optional filter be appended with a leading "and".
                sb.Append(" where 1=1 "); 
                if (emp_code > 0)
                {
                    sb.Append(" and emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
              
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<DraroTro.BO.Tax.Form12BA>();
                        while (dr.Read())
                        {
                            obj = new DraroTro.BO.Tax.Form12BA();
                            obj.Srno = Convert.ToInt32(dr["Srno"]);
                            obj.ForYear = Convert.ToInt32(dr["ForYear"]);
                            obj.emp_code = Convert.ToInt32(dr["emp_code"]);
                            obj.PerkName = Convert.ToString(dr["PerkName"] + string.Empty);
                            obj.PerkValue = Convert.ToDouble(dr["PerkValue"]);
                            obj.RecoveredAmt = Convert.ToDouble(dr["RecoveredAmt"]);
                            obj.TaxableAmt = Convert.ToDouble(dr["TaxableAmt"]);
                            obj.QlyAmt1 = Convert.ToDouble(dr["QlyAmt1"]);
                            obj.QlyAmt2 = Convert.ToDouble(dr["QlyAmt2"]);
                            obj.QlyAmt3 = Convert.ToDouble(dr["QlyAmt3"]);
                            obj.QlyAmt4 = Convert.ToDouble(dr["QlyAmt4"]);
                            objList.Add(obj);
                        }
                    }
                    // Closed here on the normal path; the finally check of IsClosed keeps it from
                    // being closed twice.
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form12BA list.", ex, MethodBase, ExceptionHandler.ExceptionType.CustomException);
                return null;
            }
            finally {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }
        #endregion

        #region Form16 Fetch List Method
        /// <summary>
        /// Lists Form16 figures per employee. The inner join keeps only employees present in
        /// empinfo, and the left join adds the Prevsal row with the same employee and FromFy equal
        /// to ForYear. PTds and FromFy are null where no such row exists, and several matching
        /// Prevsal rows repeat the Form16 row. A zero or negative argument drops its filter.
        /// </summary>
        public DataTable GetList(int emp_code, int ForYear)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();   
                sb = new System.Text.StringBuilder();
                sb.Append(" select form16.emp_code,form16.GrossEarning , form16.sec10, form16.pt, form16.TDS,Prevsal.Tds as PTds, ");
                sb.Append(" form16.TdsPaidByEmpr, form16.ForYear, Prevsal.FromFy, form16.bal3 ");
                sb.Append(" from form16 INNER JOIN empinfo ON empinfo.emp_code = form16.emp_code ");
                sb.Append(" left join Prevsal ON form16.ForYear = Prevsal.FromFy ");
                sb.Append(" AND form16.emp_code = Prevsal.emp_code ");
                sb.Append(" where 1=1 ");
                if (emp_code > 0)
                {
                    // Both optional parameters are added in the order their placeholders are
                    // appended: employee first, then year.
                    sb.Append(" And empinfo.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (ForYear > 0)
                {
                    sb.Append(" And form16.ForYear = ? ");
                    mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;
                }
               
                mCmd1.CommandText = sb.ToString();
                // Only the first table of the DataSet is returned; dt stays null if there is no
                // DataSet or it has no tables.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Cannot fetch Form16 Detail.", ex, MethodBase, ExceptionHandler.ExceptionType.CustomException);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Returns certifier and authority details from CompForm16Details. emp_code and CompId each
        /// filter only when greater than 0, so passing 0 for both returns every row. The result is
        /// null when no table comes back or when an error is logged.
        /// </summary>
        public DataTable CompForm16Details(int emp_code, int CompId)
        {
            #region ---Method is use to Fetch Form16 Details from CompForm16Details Table as per Employee Code---
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new System.Text.StringBuilder();
                sb.Append(" select emp_code,emp_name,emp_t_code,compid,com_name,Certifier_Name,Certifier_FatherName, ");
                sb.Append(" Certifier_Relation,Certifier_Designation,Authority_Name, ");
                sb.Append(" Authority_Place,Authority_Designation,Authority_TdsRange1, ");
                sb.Append(" Authority_TdsRange2,SignatureImage,Authority_Date ");
                sb.Append(" from CompForm16Details ");
                sb.Append(" where 1=1 ");
                if (emp_code > 0)
                {
                    sb.Append(" And emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (CompId > 0)
                {
                    // Appended after the employee filter, matching the order in which the two
                    // parameters are added.
                    sb.Append(" And CompId = ? ");
                    mCmd1.Parameters.Add("@CompId", OleDbType.Integer).Value = CompId;
                }
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Cannot fetch Form16 Detail.", ex, MethodBase, ExceptionHandler.ExceptionType.CustomException);
                return null;
            }
            #endregion
        }
    }
    #endregion
}
