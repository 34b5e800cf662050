/*
 * Reads and writes rows of the SuperAnnuation table, one row per employee entry, through the
 * PelriZa database object built in the constructor. Every query method follows the same path:
 * DBCommon.GetCommand prepares the shared mCmd1, a StringBuilder assembles SQL with positional ?
 * placeholders, parameters are added in placeholder order, and the text plus parameters go to
 * objDB. Readers copy each column into a SuperAnnuation object, turning DBNull dates into null and
 * parsing numbers into doubles through Val. The fields sb, mCmd1 and dr are reused by every
 * method, and each catch logs through ExceptionHandler and returns null, -1 or false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data.OleDb;
using DraroTro.BO;
using SylaTec;
using PelriZa;
using SpinePayCommon.BO;
using System.Data.Common;
using System.Configuration;
using DraroTro.BO.Tax;


namespace DaldeNix.DAL.Tax
{
    public class SuperAnnuationDB
    {

        /// <summary>
        /// Passed to Type.GetType in every catch block, and the resulting Type goes to
        /// ExceptionHandler.ExceptionLog together with the message.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.SuperAnnuationDB";

        /// <summary>
        /// Working state shared by all methods: each call replaces sb, passes mCmd1 by ref to
        /// DBCommon.GetCommand and clears its parameters, and leaves dr on the last reader opened,
        /// which the finally blocks close if it is still open.
        /// </summary>
        private System.Text.StringBuilder sb = null;
        private PelriZa.Interface.IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        private DbDataReader dr = null;

        /// <summary>
        /// Set only by the first constructor; the second leaves mCompanyCode empty and
        /// mGDatabaseType at 0, while mProvider always holds the connection text that built objDB,
        /// which Save also hands to GetMaxID.
        /// </summary>
        string mCompanyCode = "";
        string mProvider = "";
        int mGDatabaseType = 0;

        /// <summary>
        /// Used only by GetList, where it feeds the standard row condition.
        /// </summary>
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// Looks up the connection string whose configuration name is the company code; a missing
        /// entry makes the indexer return null, so the constructor throws NullReferenceException,
        /// since it has no catch.
        /// </summary>
        public SuperAnnuationDB(string mCompanyCode, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name from the same configuration entry is turned into the database type
            // code the factory needs.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // mProvider is overwritten with the EncodeData result, and that value, not the raw
            // configuration text, is what the factory and later GetMaxID receive.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Skips configuration and EncodeData entirely: the given text and dbType go straight to
        /// the factory.
        /// </summary>
        public SuperAnnuationDB(string mProvider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);

        }

        /// <summary>
        /// Returns every SuperAnnuation row joined to its employee's name and code. It returns null
        /// when the reader is null, when no row matches, or after logging an exception, and never
        /// returns an empty list, so callers must null-check.
        /// </summary>
        public List<SuperAnnuation> GetList()
        {
            try
            {
                List<SuperAnnuation> oSuperAnnuationList = null;
                SuperAnnuation oOSuperAnnuation = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select SuperAnnuation.TransNo, SuperAnnuation.emp_code, SuperAnnuation.FromYear, SuperAnnuation.ToYear, SuperAnnuation.FundName, SuperAnnuation.StartDate, ");
                sb.Append(" SuperAnnuation.EndDate, SuperAnnuation.dt, SuperAnnuation.Amt, SuperAnnuation.AvgRate, SuperAnnuation.TdsDeduct, SuperAnnuation.IncludeTds,empinfo.emp_name, empinfo.emp_t_code ");
                // The inner join drops any SuperAnnuation row whose emp_code has no empinfo row.
                sb.Append(" from SuperAnnuation  inner join empinfo on SuperAnnuation.emp_code=empinfo.emp_code ");
                // Appends the standard condition built from objSpineUserIdentity against empinfo, which
                // limits the rows to what the user may see.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(null, objSpineUserIdentity, "empinfo"));
                mCmd1.CommandText = sb.ToString();
                // Parameters left on the shared command by an earlier call are cleared before
                // execution.
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        oSuperAnnuationList = new List<SuperAnnuation>();
                        while (dr.Read())
                        {
                            oOSuperAnnuation = new SuperAnnuation();
                            // Convert.ToInt32 throws InvalidCastException on DBNull, so a NULL
                            // TransNo or emp_code jumps to the catch and the whole list is
                            // discarded in favour of null.
                            oOSuperAnnuation.TransNo = Convert.ToInt32(dr["TransNo"]);
                            oOSuperAnnuation.emp_code = Convert.ToInt32(dr["emp_code"]);
                            // Appending "" turns DBNull into an empty string, because DBNull's
                            // string form is empty, so NULL text columns come back as "" rather
                            // than null; FromYear and ToYear are read as text the same way.
                            oOSuperAnnuation.emp_name = Convert.ToString(dr["emp_name"] + "");
                            oOSuperAnnuation.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            oOSuperAnnuation.FromYear = Convert.ToString(dr["FromYear"] + "");
                            oOSuperAnnuation.ToYear = Convert.ToString(dr["ToYear"] + "");
                            oOSuperAnnuation.FundName = Convert.ToString(dr["FundName"] + "");
                            // Each date column is checked for DBNull first, since
                            // Convert.ToDateTime cannot take it; NULL maps to a null property.
                            if (dr["StartDate"] == DBNull.Value)
                            {
                                oOSuperAnnuation.StartDate = null;
                            }
                            else
                            {
                                oOSuperAnnuation.StartDate = Convert.ToDateTime(dr["StartDate"]);
                            }
                            if (dr["EndDate"] == DBNull.Value)
                            {
                                oOSuperAnnuation.EndDate = null;
                            }
                            else
                            {
                                oOSuperAnnuation.EndDate = Convert.ToDateTime(dr["EndDate"]);
                            }
                            if (dr["dt"] == DBNull.Value)
                            {
                                oOSuperAnnuation.dt = null;
                            }
                            else
                            {
                                oOSuperAnnuation.dt = Convert.ToDateTime(dr["dt"]);
                            }
                            // Val parses the leading numeric part of the text and yields 0 for an
                            // empty string, so a NULL Amt becomes "" and then 0, while a stored
                            // 12.50 becomes 12.5.
                            oOSuperAnnuation.Amt = Microsoft.VisualBasic.Conversion.Val(dr["Amt"] + "");
                            oOSuperAnnuation.AvgRate = Microsoft.VisualBasic.Conversion.Val(dr["AvgRate"] + "");
                            oOSuperAnnuation.TdsDeduct = Microsoft.VisualBasic.Conversion.Val(dr["TdsDeduct"] + "");
                            // IncludeTds has no DBNull guard, so a NULL value throws and the
                            // method returns null.
                            oOSuperAnnuation.IncludeTds = Convert.ToByte(dr["IncludeTds"]);
                            oSuperAnnuationList.Add(oOSuperAnnuation);
                        }
                    }
                    // Closes the reader on the normal path; the finally block covers the case
                    // where an exception left it open mid-read.
                    dr.Close();
                }
                return oSuperAnnuationList;
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation list.", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

        /// <summary>
        /// A TransNo of 0 selects an insert, and any other value selects an update keyed by that
        /// TransNo. The result is whatever ExecNonQuery returns, or -1 after logging an exception.
        /// </summary>
        public int Save(SuperAnnuation objSuperAnnuation)
        {            
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                if (objSuperAnnuation.TransNo == 0)
                {
                    sb.Append(" insert into SuperAnnuation ");
                    sb.Append(" (emp_code, FromYear, ToYear, FundName, StartDate, ");
                    // TransNo is the last column here and also the last placeholder of the
                    // update's WHERE clause, so one parameter order serves both statements.
                    sb.Append(" EndDate, dt, Amt, AvgRate, TdsDeduct, IncludeTds, TransNo) ");
                    sb.Append(" values ");
                    sb.Append(" (?, ?, ?, ?, ?, ");
                    sb.Append(" ?, ?, ?, ?, ?, ?, ?) ");
                    // The key comes from GetMaxID, using mProvider, before any binding, and is
                    // written onto the caller's object, so after the call the object carries that
                    // key even if the insert then fails.
                    objSuperAnnuation.TransNo = DBCommon.GetMaxID("SuperAnnuation", "TransNo", mProvider);
                }
                else
                {
                    sb.Append(" update SuperAnnuation set ");
                    sb.Append(" emp_code= ? , FromYear= ? , ToYear= ? , FundName= ? , StartDate= ? ,");
                    sb.Append(" EndDate= ? , dt= ? , Amt= ? , AvgRate= ? , TdsDeduct= ? , IncludeTds= ? ");
                    sb.Append(" where TransNo= ? ");
                }
                mCmd1.CommandText = sb.ToString();
                // OLE DB fills ? placeholders by position, not by name, so the Add calls must
                // follow the column order of both statements. Adding a column means placing it at
                // the same position in the insert list, the update SET list and these calls.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer);
                mCmd1.Parameters.Add("@FromYear", OleDbType.Integer);
                mCmd1.Parameters.Add("@ToYear", OleDbType.Integer);
                mCmd1.Parameters.Add("@FundName", OleDbType.VarChar);
                mCmd1.Parameters.Add("@StartDate", OleDbType.Date);
                mCmd1.Parameters.Add("@EndDate", OleDbType.Date);
                mCmd1.Parameters.Add("@dt", OleDbType.Date);
                mCmd1.Parameters.Add("@Amt", OleDbType.Double);
                mCmd1.Parameters.Add("@AvgRate", OleDbType.Double);
                mCmd1.Parameters.Add("@TdsDeduct", OleDbType.Double);
                mCmd1.Parameters.Add("@IncludeTds", OleDbType.TinyInt);
                mCmd1.Parameters.Add("@TransNo", OleDbType.Integer);
                mCmd1.Parameters["@emp_code"].Value = objSuperAnnuation.emp_code;
                // FromYear and ToYear are held as text and converted to integers here; non-numeric
                // text throws FormatException, which the catch turns into -1 with nothing written.
                mCmd1.Parameters["@FromYear"].Value = Convert.ToInt32(objSuperAnnuation.FromYear);
                mCmd1.Parameters["@ToYear"].Value = Convert.ToInt32(objSuperAnnuation.ToYear);
                // Appending "" makes null and empty equal, and both are stored as DBNull, which
                // the readers later return as "".
                if (Convert.ToString(objSuperAnnuation.FundName + "") == string.Empty)
                {
                    mCmd1.Parameters["@FundName"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@FundName"].Value = objSuperAnnuation.FundName;
                }
                // A date without a value is bound as DBNull so the column is stored as NULL.
                if (!objSuperAnnuation.StartDate.HasValue)
                {
                    mCmd1.Parameters["@StartDate"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@StartDate"].Value = objSuperAnnuation.StartDate;
                }
                if (!objSuperAnnuation.EndDate.HasValue)
                {
                    mCmd1.Parameters["@EndDate"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@EndDate"].Value = objSuperAnnuation.EndDate;
                }
                if (!objSuperAnnuation.dt.HasValue)
                {
                    mCmd1.Parameters["@dt"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@dt"].Value = objSuperAnnuation.dt;
                }
                // The numeric values and IncludeTds are bound as they are, with no DBNull
                // substitution.
                mCmd1.Parameters["@Amt"].Value = objSuperAnnuation.Amt;
                mCmd1.Parameters["@AvgRate"].Value = objSuperAnnuation.AvgRate;
                mCmd1.Parameters["@TdsDeduct"].Value = objSuperAnnuation.TdsDeduct;
                mCmd1.Parameters["@IncludeTds"].Value = objSuperAnnuation.IncludeTds;
                mCmd1.Parameters["@TransNo"].Value = objSuperAnnuation.TransNo;
                
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Super Annuation Master.", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return -1;
            }
        }

        /// <summary>
        /// Fetches one row by its key. There is no join, so emp_name and emp_t_code are left unset,
        /// and unlike GetList no standard condition is appended. Returns null when no row matches
        /// or after logging an exception.
        /// </summary>
        public SuperAnnuation GetItem(int TransNo)
        {          
            try
            {
                SuperAnnuation oSuperAnnuation = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select TransNo, emp_code, FromYear, ToYear, FundName, StartDate, ");
                sb.Append(" EndDate, dt, Amt, AvgRate, TdsDeduct, IncludeTds ");
                sb.Append(" from SuperAnnuation ");
                sb.Append(" where TransNo= ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@TransNo", OleDbType.Integer).Value = TransNo;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read; HasRows guarantees that this Read succeeds.
                        dr.Read();
                        oSuperAnnuation = new SuperAnnuation();
                        oSuperAnnuation.TransNo = Convert.ToInt32(dr["TransNo"]);
                        oSuperAnnuation.emp_code = Convert.ToInt32(dr["emp_code"]);
                        oSuperAnnuation.FromYear = Convert.ToString(dr["FromYear"] + "");
                        oSuperAnnuation.ToYear = Convert.ToString(dr["ToYear"] + "");
                        oSuperAnnuation.FundName = Convert.ToString(dr["FundName"] + "");
                        if (dr["StartDate"] == DBNull.Value)
                        {
                            oSuperAnnuation.StartDate = null;
                        }
                        else
                        {
                            oSuperAnnuation.StartDate = Convert.ToDateTime(dr["StartDate"]);
                        }
                        if (dr["EndDate"] == DBNull.Value)
                        {
                            oSuperAnnuation.EndDate = null;
                        }
                        else
                        {
                            oSuperAnnuation.EndDate = Convert.ToDateTime(dr["EndDate"]);
                        }
                        if (dr["dt"] == DBNull.Value)
                        {
                            oSuperAnnuation.dt = null;
                        }
                        else
                        {
                            oSuperAnnuation.dt = Convert.ToDateTime(dr["dt"]);
                        }
                        // The same Val conversion as in GetList applies: NULL becomes 0.
                        oSuperAnnuation.Amt = Microsoft.VisualBasic.Conversion.Val(dr["Amt"] + "");
                        oSuperAnnuation.AvgRate = Microsoft.VisualBasic.Conversion.Val(dr["AvgRate"] + "");
                        oSuperAnnuation.TdsDeduct = Microsoft.VisualBasic.Conversion.Val(dr["TdsDeduct"] + "");
                        // A NULL IncludeTds throws here, and the catch returns null for the whole
                        // item.
                        oSuperAnnuation.IncludeTds = Convert.ToByte(dr["IncludeTds"]);
                    }
                    dr.Close();
                }
                return oSuperAnnuation;
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation details.", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return null;
            }
            finally
            {
                // Closes a reader that an exception left open.
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

        /// <summary>
        /// Only TransNo is read from the passed object. Returns ExecNonQuery's result, or -1 after
        /// logging an exception.
        /// </summary>
        public int Delete(SuperAnnuation objSuperAnnuation)
        {
            try
            {
                int val = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Delete from  SuperAnnuation Where TransNo = ?  ");                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@TransNo", OleDbType.Integer).Value = objSuperAnnuation.TransNo;
                val = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                return val;
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Super Annuation Master.", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return -1;
            }
        }

        /// <summary>
        /// Returns true when at least one row exists for the employee and FromYear: a count of 0
        /// gives false, and a count of 2 gives true. An exception is logged and also gives false,
        /// so false alone does not prove that no row exists.
        /// </summary>
        public bool IsRecordExistInFinancialYear(int empId, string fromYear)
        {
            int val = 0;
            bool flag = false;
            try
            {              
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // COUNT yields exactly one row, exposed under the alias RecordCount that the
                // reader looks up.
                sb.Append(" SELECT Count(TransNo) RecordCount FROM SuperAnnuation ");
                sb.Append(" WHERE emp_code = ? AND FromYear = ?");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@empId", OleDbType.Integer).Value = empId;
                mCmd1.Parameters.Add("@fromYear", OleDbType.VarChar).Value = fromYear;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The loop runs once for the single COUNT row; val keeps the last value
                        // read.
                        while (dr.Read())
                        {
                            val = Convert.ToInt32(dr["RecordCount"]);
                        }
                    }
                    dr.Close();
                }
                if (val > 0)
                {
                    flag = true;
                }
                return flag;
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot find record present or not", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return false;
            }
            finally
            {
                // Closes the reader if an exception interrupted reading.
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
        /// Fetches the first row for an employee and FromYear, or null when none exists or an
        /// exception is logged. There is no ORDER BY, so when several rows share the employee and
        /// year, the database decides which one comes back.
        /// </summary>
        public SuperAnnuation GetItem(int empcode, string fromYear)
        {
            try
            {
                SuperAnnuation oSuperAnnuation = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select TransNo, emp_code, FromYear, ToYear, FundName, StartDate, ");
                sb.Append(" EndDate, dt, Amt, AvgRate, TdsDeduct, IncludeTds ");
                sb.Append(" from SuperAnnuation ");
                sb.Append(" where emp_code= ? AND FromYear = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Under positional binding the parameter's name has no effect: the first parameter
                // added fills emp_code = ? and the second fills FromYear = ?.
                mCmd1.Parameters.Add("@TransNo", OleDbType.Integer).Value = empcode;
                mCmd1.Parameters.Add("@FromYear", OleDbType.VarChar).Value = fromYear;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Any further matching rows are ignored; only this first row is copied.
                        dr.Read();
                        oSuperAnnuation = new SuperAnnuation();
                        oSuperAnnuation.TransNo = Convert.ToInt32(dr["TransNo"]);
                        oSuperAnnuation.emp_code = Convert.ToInt32(dr["emp_code"]);
                        oSuperAnnuation.FromYear = Convert.ToString(dr["FromYear"] + "");
                        oSuperAnnuation.ToYear = Convert.ToString(dr["ToYear"] + "");
                        oSuperAnnuation.FundName = Convert.ToString(dr["FundName"] + "");
                        if (dr["StartDate"] == DBNull.Value)
                        {
                            oSuperAnnuation.StartDate = null;
                        }
                        else
                        {
                            oSuperAnnuation.StartDate = Convert.ToDateTime(dr["StartDate"]);
                        }
                        if (dr["EndDate"] == DBNull.Value)
                        {
                            oSuperAnnuation.EndDate = null;
                        }
                        else
                        {
                            oSuperAnnuation.EndDate = Convert.ToDateTime(dr["EndDate"]);
                        }
                        if (dr["dt"] == DBNull.Value)
                        {
                            oSuperAnnuation.dt = null;
                        }
                        else
                        {
                            oSuperAnnuation.dt = Convert.ToDateTime(dr["dt"]);
                        }
                        // NULL numeric columns become 0 through Val, as in the other readers.
                        oSuperAnnuation.Amt = Microsoft.VisualBasic.Conversion.Val(dr["Amt"] + "");
                        oSuperAnnuation.AvgRate = Microsoft.VisualBasic.Conversion.Val(dr["AvgRate"] + "");
                        oSuperAnnuation.TdsDeduct = Microsoft.VisualBasic.Conversion.Val(dr["TdsDeduct"] + "");
                        oSuperAnnuation.IncludeTds = Convert.ToByte(dr["IncludeTds"]);
                    }
                    dr.Close();
                }
                return oSuperAnnuation;
            }
            catch (Exception Ex)
            {
                Type ct = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation details.", Ex, ct, ExceptionHandler.ExceptionType.StandardErrorMsg);
                return null;
            }
            finally
            {
                // Closes a reader that an exception left open.
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

    }
}
