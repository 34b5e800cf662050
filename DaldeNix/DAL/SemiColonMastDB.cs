/*
 * Reads and writes rows of the SemiCol_Mast table, each keyed by SumCode and GradeId and joined to
 * empgrade for the grade name, and evaluates those rows for one employee's salary month into a
 * SortedList of summed values. All SQL goes through the PelriZa IDatabase created in a
 * constructor. Each method builds its text in the shared StringBuilder, attaches positional "?"
 * parameters to the shared OleDbCommand, and passes both to ExecNonQuery or ExecReader. Save calls
 * CheckDataExist first to choose between insert and update. Failures are logged through
 * ExceptionHandler and returned as -1, false or null instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.OleDb;
using System.Data;
using System.Data.Sql;
using DraroTro.BO;
using SylaTec;
using PelriZa.Factory;
using SpineDBHelper;
using PelriZa;
using SpinePayCommon.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Data access for SemiColonMast records. The builder, command, reader and result objects are
    /// instance fields reused by every method, so one instance must not run two calls at the same
    /// time.
    /// </summary>
    public class SemiColonMastDB
    {

        #region "Datamembers"

        /// <summary>
        /// Full type name passed to Type.GetType in each catch block, so the logged entry is tagged
        /// with this class's Type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SemiColonMastDB";

        /// <summary>
        /// Passed to SpinePayFilters.GetGradeFilter so that list queries only return grades the
        /// current user's identity allows.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Shared SQL text buffer. Save relies on CheckDataExist clearing it in its finally block
        /// before Save appends its own statement.
        /// </summary>
        private StringBuilder sb = null;
        private PelriZa.Interface.IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader for the method currently running. getSummaryVariableList keeps it open across its
        /// whole loop, so nested queries there use a local reader instead of this field.
        /// </summary>
        private System.Data.Common.DbDataReader dr = null;
        private SemiColonMast obj = null;
        private List<SemiColonMast> lstobj = null;
        /// <summary>
        /// These three are only filled by the company-code constructor; the provider-string
        /// constructor leaves them at their defaults.
        /// </summary>
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;

        #endregion

        #region "Constructor"

        /// <summary>
        /// Constructor called from global LMS application
        /// </summary>
        /// <param name="mCompanyCode"></param>
        public SemiColonMastDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            // The company code is used as the name of a connectionStrings entry. A missing entry
            // makes the indexer return null and the next line throw.
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The entry's ProviderName is mapped to the numeric database type that the factory
            // needs.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The connection string passes through GlobalFunctions.EncodeData before the factory
            // gets it, so the factory receives the processed form, not the raw configuration text.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, (int)mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Constructor called from Company LMS application
        /// </summary>
        /// <param name="mProvider"></param>
        public SemiColonMastDB(string mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // The caller supplies the provider string and database type directly; no configuration
            // lookup happens here.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, (int)dbType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        #endregion

        #region "Datamanipulation"

        /// <summary>
        /// To save records
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Save(SemiColonMast obj)
        {
            // Inserts a new row or updates the existing one for the same SumCode and GradeId.
            // Returns the ExecNonQuery result, or -1 if col_code is rejected or any step throws.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Unanchored pattern, so it matches anywhere in the lower-cased code: "s" followed
                // by 1–9, 10–59 or 60. For example "basic+s12" matches on "s12", while "s0" does
                // not match.
                string ss = "s([1-9]|[1-5][0-9]|60)";
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(ss);
                if (regex.IsMatch(obj.col_code.ToLower()))
                {
                    // A rejected code returns before any SQL runs, and the same -1 is used for the
                    // failure case below. A null col_code throws in ToLower and also ends as -1
                    // through the catch.
                    return -1;
                    //Our string contains s1,s2,s3,s4,s5 to s60
                }

                // This check must run before the statement and parameters are built. It reuses the
                // shared command and builder, so running it later would overwrite them.
                if (CheckDataExist(obj) == false)
                {
                    sb.Append(" Insert into SemiCol_Mast( ");
                    sb.Append(" gr_code, col_code, AppFunc, AppCurrMonths");
                    sb.Append(", AppPastMonths, ExecMonths, PrevMonthFlag, ExecCurrentMnth");
                    sb.Append(", GroupSum, SumCode, GradeId ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ?  ) ");
                }
                else
                {
                    // SumCode and GradeId form the key, so the update only changes the other nine
                    // columns and uses the key columns in the WHERE clause.
                    sb.Append(" Update SemiCol_Mast Set  ");
                    sb.Append(" gr_code = ?, col_code = ?, AppFunc = ?, AppCurrMonths = ?");
                    sb.Append(", AppPastMonths = ?, ExecMonths = ?, PrevMonthFlag = ?, ExecCurrentMnth = ?");
                    sb.Append(", GroupSum = ? ");
                    sb.Append(" Where SumCode = ? AND GradeId = ? ");
                }

                // OleDb binds "?" placeholders by position, not by name. Both statements list the
                // same 11 columns in the same order as the Add calls below, and that order must be
                // kept if a column is added.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.objGrade.grade;
                mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = obj.col_code;
                mCmd1.Parameters.Add("@AppFunc", OleDbType.VarChar).Value = obj.AppFunc;
                // Null text fields are stored as empty strings so every placeholder gets a value.
                // GetItem and the list methods also read missing values back as "".
                if (obj.AppCurrMonths == null)
                {
                    mCmd1.Parameters.Add("@AppCurrMonths", OleDbType.VarChar).Value = "";
                }
                else
                {
                    mCmd1.Parameters.Add("@AppCurrMonths", OleDbType.VarChar).Value = obj.AppCurrMonths;
                }
                if (obj.AppPastMonths == null)
                {
                    mCmd1.Parameters.Add("@AppPastMonths", OleDbType.VarChar).Value = "";
                }
                else
                {
                    mCmd1.Parameters.Add("@AppPastMonths", OleDbType.VarChar).Value = obj.AppPastMonths;
                }
                if (obj.ExecMonths == null)
                {
                    mCmd1.Parameters.Add("@ExecMonths", OleDbType.VarChar).Value = "";
                }
                else
                {
                    mCmd1.Parameters.Add("@ExecMonths", OleDbType.VarChar).Value = obj.ExecMonths;
                }
                mCmd1.Parameters.Add("@PrevMonthFlag", OleDbType.TinyInt).Value = obj.PrevMonthFlag;
                mCmd1.Parameters.Add("@ExecCurrentMnth", OleDbType.TinyInt).Value = obj.ExecCurrentMnth;
                if (obj.GroupSum == null)
                {
                    mCmd1.Parameters.Add("@GroupSum", OleDbType.VarChar).Value = "";
                }
                else
                {
                    mCmd1.Parameters.Add("@GroupSum", OleDbType.VarChar).Value = obj.GroupSum;
                }
                mCmd1.Parameters.Add("@SumCode", OleDbType.VarChar).Value = obj.SumCode;
                // The grade id comes from the nested objGrade, so objGrade must be set. For
                // inserts, gr_code is likewise taken from objGrade.grade, not from obj.gr_code.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save SemiColonMast.", ex, t, ExceptionHandler.ExceptionType.Log);
                return -1;
            }
        }

        /// <summary>
        /// Delete the records based on grade and code
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Delete(SemiColonMast obj)
        {
            // Builds the filter from whichever key parts are set. GradeId is used when it is
            // non-zero and SumCode when it is non-empty, so either one alone selects every
            // matching row across the other key.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb = new StringBuilder();
                sb.Append(" Delete from SemiCol_Mast ");
                // "1 = 1" lets each optional condition start with "and" whatever was added before
                // it.
                sb.Append(" Where 1 = 1 ");
                if (obj.objGrade.GradeId != 0)
                {
                    sb.Append(" and GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.VarChar).Value = obj.objGrade.GradeId;
                }
                if (obj.SumCode != null && obj.SumCode != "")
                {
                    sb.Append(" and SumCode = ? ");
                    mCmd1.Parameters.Add("@SumCode", OleDbType.VarChar).Value = obj.SumCode;
                }

                mCmd1.CommandText = sb.ToString();

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {

                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SemiColonMast.", ex, t, ExceptionHandler.ExceptionType.Log);
                return -1;
            }
        }

        #endregion

        #region "DataFetching"

        /// <summary>
        /// Get a single record based on id
        /// </summary>
        /// <param name="gradeId"></param>
        /// <returns></returns>
        public SemiColonMast GetItem(string SumCode, int gradeId)
        {
            // Returns the row for this SumCode and grade, or null if there is no match or an error
            // is logged. Only the first row read is used.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" gr_code, col_code, AppFunc, ");
                sb.Append(" AppCurrMonths, AppPastMonths, ExecMonths, PrevMonthFlag, ");
                sb.Append(" ExecCurrentMnth,GroupSum,SumCode, ");
                sb.Append(" empgrade.GradeId, empgrade.grade ");
                sb.Append(" FROM SemiCol_Mast ");
                sb.Append(" INNER JOIN empgrade ON SemiCol_Mast.GradeId = empgrade.GradeId ");
                sb.Append(" WHERE SumCode = ? AND SemiCol_Mast.GradeId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SumCode", OleDbType.VarChar).Value = SumCode;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = gradeId;

                obj = null;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new SemiColonMast();
                        // gr_code is filled from the joined empgrade.grade column, not from
                        // SemiCol_Mast's own gr_code, so it always shows the grade table's current
                        // name.
                        obj.gr_code = Convert.ToString(dr["grade"] + string.Empty);
                        obj.col_code = Convert.ToString(dr["col_code"] + string.Empty);
                        obj.AppFunc = Convert.ToString(dr["AppFunc"] + string.Empty);
                        obj.AppCurrMonths = Convert.ToString(dr["AppCurrMonths"] + string.Empty);
                        obj.AppPastMonths = Convert.ToString(dr["AppPastMonths"] + string.Empty);
                        obj.ExecMonths = Convert.ToString(dr["ExecMonths"] + string.Empty);
                        // Concatenating with string.Empty turns DBNull into "". Val then reads ""
                        // as 0, so a null flag becomes byte 0. A value outside 0–255 would make
                        // ToByte throw.
                        obj.PrevMonthFlag = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["PrevMonthFlag"] + string.Empty));
                        obj.ExecCurrentMnth = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["ExecCurrentMnth"] + string.Empty));
                        obj.GroupSum = Convert.ToString(dr["GroupSum"] + string.Empty);
                        obj.SumCode = Convert.ToString(dr["SumCode"] + string.Empty);
                        obj.objGrade.grade = Convert.ToString(dr["grade"] + string.Empty);
                        obj.objGrade.GradeId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GradeId"] + string.Empty));
                    }
                }
                // Closing here releases the reader before returning. The finally block only closes
                // it again if it is still open.
                dr.Close();
                return obj;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast.", ex, t, ExceptionHandler.ExceptionType.Log);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Get a list of records 
        /// </summary>
        /// <returns></returns>
        private List<SemiColonMast> GetList(List<int> grade, int gradeId, string sumColCodes = "")
        {
            // Shared implementation behind both public GetList overloads. Filters are combined
            // with AND: the user's grade filter, an optional single grade id, an optional list of
            // grade ids and an optional col_code list.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" col_code,AppFunc,AppCurrMonths, ");
                sb.Append(" AppPastMonths,ExecMonths,PrevMonthFlag, ");
                sb.Append(" ExecCurrentMnth,GroupSum,SumCode, ");
                sb.Append(" empgrade.GradeId, empgrade.grade ");
                sb.Append(" FROM SemiCol_Mast ");
                sb.Append(" INNER JOIN empgrade ON SemiCol_Mast.GradeId = empgrade.GradeId ");
                sb.Append(" WHERE 1=1 ");
                // GetGradeFilter returns SQL text aliased to empgrade, which is appended directly
                // after "WHERE 1=1".
                sb.Append(SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empgrade"));

                mCmd1.Parameters.Clear();
                // Zero or a negative id means no single-grade filter, and no parameter is added
                // for it.
                if (gradeId > 0)
                {
                    sb.Append(" AND SemiCol_Mast.GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = gradeId;
                }

                // The id list is written into the SQL as literals through CsharpHelper, so a null
                // list skips the filter entirely.
                if (grade != null)
                {
                    sb.Append(" AND SemiCol_Mast.GradeId IN(");
                    sb.Append(CsharpHelper.ConvertToCommaSeperatedString(grade));
                    sb.Append(")");
                }
                // sumColCodes is inserted verbatim between the parentheses, so the caller must
                // pass an already formatted, quoted list such as 'a','b'.
                if (!String.IsNullOrWhiteSpace(sumColCodes))
                {
                    sb.Append(" AND SemiCol_Mast.col_code IN(");
                    sb.Append(sumColCodes);
                    sb.Append(")");
                }

                mCmd1.CommandText = sb.ToString();

                // Reset so that an empty result returns null, not a list left over from an earlier
                // call. Callers must therefore check for null, not for an empty list.
                lstobj = null;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lstobj = new List<SemiColonMast>();
                        while (dr.Read())
                        {
                            obj = new SemiColonMast();
                            obj.gr_code = Convert.ToString(dr["grade"] + string.Empty);
                            obj.col_code = Convert.ToString(dr["col_code"] + string.Empty);
                            obj.AppFunc = Convert.ToString(dr["AppFunc"] + string.Empty);
                            obj.AppCurrMonths = Convert.ToString(dr["AppCurrMonths"] + string.Empty);
                            obj.AppPastMonths = Convert.ToString(dr["AppPastMonths"] + string.Empty);
                            obj.ExecMonths = Convert.ToString(dr["ExecMonths"] + string.Empty);
                            obj.PrevMonthFlag = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["PrevMonthFlag"] + string.Empty));
                            obj.ExecCurrentMnth = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["ExecCurrentMnth"] + string.Empty));
                            obj.GroupSum = Convert.ToString(dr["GroupSum"] + string.Empty);
                            obj.SumCode = Convert.ToString(dr["SumCode"] + string.Empty);
                            obj.objGrade.grade = Convert.ToString(dr["grade"] + string.Empty);
                            obj.objGrade.GradeId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GradeId"] + string.Empty));
                            lstobj.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return lstobj;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, t, ExceptionHandler.ExceptionType.Log);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }

        public List<SemiColonMastListView> GetListData()
        {
            // Same query and grade-permission filter as GetList, with no id or code filters. Each
            // row is mapped to the flat list-view type, where grade and GradeId sit directly on
            // the item, not in objGrade. Returns null when there are no rows or on error.
            try
            {
                List<SemiColonMastListView> lstLisview = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" col_code,AppFunc,AppCurrMonths, ");
                sb.Append(" AppPastMonths,ExecMonths,PrevMonthFlag, ");
                sb.Append(" ExecCurrentMnth,GroupSum,SumCode, ");
                sb.Append(" empgrade.GradeId, empgrade.grade ");
                sb.Append(" FROM SemiCol_Mast ");
                sb.Append(" INNER JOIN empgrade ON SemiCol_Mast.GradeId = empgrade.GradeId ");
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empgrade"));

                mCmd1.Parameters.Clear();

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lstLisview = new List<SemiColonMastListView>();
                        SemiColonMastListView objLisview = null;
                        while (dr.Read())
                        {
                            objLisview = new SemiColonMastListView();
                            objLisview.gr_code = Convert.ToString(dr["grade"] + string.Empty);
                            objLisview.col_code = Convert.ToString(dr["col_code"] + string.Empty);
                            objLisview.AppFunc = Convert.ToString(dr["AppFunc"] + string.Empty);
                            objLisview.AppCurrMonths = Convert.ToString(dr["AppCurrMonths"] + string.Empty);
                            objLisview.AppPastMonths = Convert.ToString(dr["AppPastMonths"] + string.Empty);
                            objLisview.ExecMonths = Convert.ToString(dr["ExecMonths"] + string.Empty);
                            objLisview.PrevMonthFlag = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["PrevMonthFlag"] + string.Empty));
                            objLisview.ExecCurrentMnth = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["ExecCurrentMnth"] + string.Empty));
                            objLisview.GroupSum = Convert.ToString(dr["GroupSum"] + string.Empty);
                            objLisview.SumCode = Convert.ToString(dr["SumCode"] + string.Empty);
                            objLisview.grade = Convert.ToString(dr["grade"] + string.Empty);
                            objLisview.GradeId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GradeId"] + string.Empty));
                            lstLisview.Add(objLisview);
                        }
                    }
                    dr.Close();
                }
                return lstLisview;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, t, ExceptionHandler.ExceptionType.Log);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Filters by one grade id (0 for all permitted grades) and an optional preformatted
        /// col_code list. The grade-list filter is off.
        /// </summary>
        public List<SemiColonMast> GetList(int gradeId, string sumColCodes = "")
        {
            return GetList(null, gradeId, sumColCodes);
        }

        /// <summary>
        /// Filters by a list of grade ids. Passing 0 switches off the single-id filter, so only the
        /// list and the user's grade filter apply.
        /// </summary>
        public List<SemiColonMast> GetList(List<int> grade)
        {
            return GetList(grade, 0);
        }

        #endregion

        #region "Custom Methods"

        /// <summary>
        /// True only when a row with this SumCode and grade id exists. No rows, a null reader, or a
        /// logged exception all give false, and Save then takes the insert path.
        /// </summary>
        public bool CheckDataExist(SemiColonMast obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT SumCode");
                sb.Append(" FROM SemiCol_Mast ");
                sb.Append(" Where SumCode = ? AND GradeId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@SumCode", OleDbType.VarChar).Value = obj.SumCode;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Close();
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SemiColonMast.", ex, t, ExceptionHandler.ExceptionType.Log);
                return false;
            }
            finally
            {
                // Clearing here empties the builder that Save goes on to append its INSERT or
                // UPDATE to, because Save's sb field now refers to this same object.
                sb.Clear();
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }


        /// <summary>
        /// Computes one value per SemiCol_Mast row that applies to the employee's grade and month.
        /// The result is keyed by SumCode without its first character, and each value is the first
        /// column of a per-row aggregate query. Rows with a col_code matching the "s"-number
        /// pattern stop the run, set ErrorMsg and return whatever was collected so far. A logged
        /// exception returns null.
        /// </summary>
        public SortedList getSummaryVariableList(object sp, SalaryProcessEmployeeListView objEmp, ref string ErrorMsg)
        {
            try
            {
                SortedList rlist = new SortedList();

                string ss = "s([1-9]|[1-5][0-9]|60)";
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(ss);

                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                sb.Append(" SumCode,col_code,AppCurrMonths,AppPastMonths,");
                sb.Append(" PrevMonthFlag,ExecMonths,ExecCurrentMnth,GroupSum");
                sb.Append(" ,gr_code ");
                sb.Append(" from SemiCol_Mast");
                // Wrapping ExecMonths in commas makes the LIKE match whole entries only. For
                // example, ExecMonths "6,12" becomes ",6,12,", which matches "%,12,%" for month 12
                // but not "%,2,%" for month 2. Rows with ExecCurrentMnth = 1 are taken for every
                // month.
                sb.Append(" where gradeId = ? AND (',' + ExecMonths + ',' like ? ");
                sb.Append(" OR ExecCurrentMnth = 1 )");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@gradeId", OleDbType.VarChar).Value = objEmp.gradeId;
                mCmd1.Parameters.Add("@ExecMonths", OleDbType.VarChar).Value = "%," + objEmp.mnth + ",%";

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {

                            if (regex.IsMatch(Convert.ToString(dr["col_code"]).ToLower()))
                            {
                                ErrorMsg = "For Grade " + Convert.ToString(dr["gr_code"]) + ", " + Convert.ToString(dr["SumCode"]) + " formula " + Convert.ToString(dr["col_code"]) + " should not contain summary variable.";

                                return rlist;
                                //Our string contains s1,s2,s3,s4,s5 to s60

                            }
                            // A fresh builder for each row's aggregate query. The outer query text
                            // is already in mCmd1 and its reader is open, so the old builder is
                            // not needed.
                            sb = new StringBuilder();
                            // PrevMonthFlag 0 sums over the current period. Any other value sums
                            // over the previous month, but only in months listed in ExecMonths.
                            if (Convert.ToInt32(dr["PrevMonthFlag"]) == 0)
                            {
                                if (Microsoft.VisualBasic.Conversion.Val(dr["ExecCurrentMnth"] + string.Empty) == 1) //for all variables or earnings
                                {
                                    StringBuilder anyFilter = new StringBuilder();
                                    // When GroupSum names a column, the sum covers every employee
                                    // whose DaysSal value in that column equals the employee's
                                    // property of the same name, found by reflection. If the
                                    // property does not exist, GetProperty returns null and the
                                    // call throws, ending in the catch. With no GroupSum the sum
                                    // is for this employee alone.
                                    if (Convert.ToString(dr["GroupSum"]) != "")
                                    {
                                        anyFilter.Append(" AND ");
                                        anyFilter.Append("DaysSal." + Convert.ToString(dr["GroupSum"]));
                                        anyFilter.Append(" = ");
                                        anyFilter.Append(((object)objEmp).GetType().GetProperty(dr["GroupSum"].ToString()).GetValue(((object)objEmp)));

                                    }
                                    else
                                    {
                                        anyFilter.Append(" AND allowsal.emp_code =  "+objEmp.emp_code);
                                    }
                                    anyFilter.Append(" AND allowsal.paidin=");
                                    anyFilter.Append(objEmp.mnth_year);

                                    // col_code is inserted as an SQL expression inside SUM. It can
                                    // therefore refer to columns from any of the four joined
                                    // salary tables, which are matched on emp_code, batchid and
                                    // mnth_year.
                                    sb.Append("SELECT SUM(");
                                    sb.Append(Convert.ToString(dr["col_code"]));
                                    sb.Append(") from AllowSal ");
                                    sb.Append("INNER JOIN DedSal  ON DedSal.emp_code = AllowSal.emp_code AND DedSal.batchid = AllowSal.batchid AND DedSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN VarSal ON VarSal.emp_code = AllowSal.emp_code AND VarSal.batchid = AllowSal.batchid AND VarSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN DaysSal ON DaysSal.emp_code = AllowSal.emp_code AND DaysSal.batchid = AllowSal.batchid AND DaysSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("WHERE 1 = 1 ");
                                    sb.Append(anyFilter.ToString());
                                }
                                else
                                {
                                    sb.Append(" SELECT sum(");
                                    sb.Append(Convert.ToString(dr["col_code"]));
                                    sb.Append(") FROM AllowSal ");
                                    sb.Append("INNER JOIN DedSal  ON DedSal.emp_code = AllowSal.emp_code AND DedSal.batchid = AllowSal.batchid AND DedSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN VarSal ON VarSal.emp_code = AllowSal.emp_code AND VarSal.batchid = AllowSal.batchid AND VarSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN DaysSal ON DaysSal.emp_code = AllowSal.emp_code AND DaysSal.batchid = AllowSal.batchid AND DaysSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append(" WHERE AllowSal.emp_code=");
                                    sb.Append(objEmp.emp_code);
                                    // paidin is compared by its last two characters to the month
                                    // lists and its first four to the year. For example,
                                    // AppCurrMonths "01,02" and AppPastMonths "11,12" with year Y
                                    // cover months 01 and 02 of Y plus 11 and 12 of Y-1.
                                    sb.Append(" AND ( ( RIGHT(AllowSal.paidin,2) IN ( ");
                                    // DBNull converts to "", so a null or empty month list is
                                    // written as 0. This keeps the IN list from being empty.
                                    sb.Append((dr["AppCurrMonths"] != null ? (Convert.ToString(dr["AppCurrMonths"]) != "" ? dr["AppCurrMonths"] : "0") : "0"));
                                    sb.Append(" ) ");
                                    sb.Append(" AND LEFT(AllowSal.paidin,4) =");
                                    sb.Append(objEmp.year);
                                    sb.Append(" ) ");
                                    sb.Append(" or ( RIGHT(AllowSal.paidin,2) IN (");
                                    sb.Append((dr["AppPastMonths"] != null ? (Convert.ToString(dr["AppPastMonths"]) != "" ? dr["AppPastMonths"] : "0") : "0"));
                                    sb.Append(")");
                                    sb.Append(" AND LEFT(AllowSal.paidin,4) =");
                                    sb.Append(objEmp.year - 1);
                                    sb.Append(") )");

                                }
                            }
                            else
                            {

                                // Same whole-entry comma check as the outer LIKE, repeated because
                                // rows can also be selected through ExecCurrentMnth = 1 without
                                // being in ExecMonths.
                                if (Convert.ToString("," + dr["ExecMonths"] + ",").Contains("," + objEmp.mnth.ToString() + ","))
                                {
                                    //-- Its half yearly 
                                    sb.Append("SELECT SUM(");
                                    sb.Append(Convert.ToString(dr["col_code"]));
                                    sb.Append(") from AllowSal ");
                                    sb.Append("INNER JOIN DedSal  ON DedSal.emp_code = AllowSal.emp_code AND DedSal.batchid = AllowSal.batchid AND DedSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN VarSal ON VarSal.emp_code = AllowSal.emp_code AND VarSal.batchid = AllowSal.batchid AND VarSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append("INNER JOIN DaysSal ON DaysSal.emp_code = AllowSal.emp_code AND DaysSal.batchid = AllowSal.batchid AND DaysSal.mnth_year = AllowSal.mnth_year ");
                                    sb.Append(" WHERE AllowSal.emp_code=");
                                    sb.Append(objEmp.emp_code);
                                    sb.Append(" AND AllowSal.mnth_year = ");
                                    // "D" asks for the month before the employee's month and year,
                                    // so the sum reads the previous month's salary rows.
                                    sb.Append(CheckForDecember(objEmp.year, objEmp.mnth, "D"));
                                }
                                else// since the below line can cause error if no rows are returned so making it zero whereas no value return
                                {
                                    //-- no valid condition
                                    sb.Append("SELECT 0 ");
                                    // Returns one 0 row for each atten row of the employee, so the
                                    // key still gets a value. No atten rows means no entry at all.
                                    sb.Append(" from atten ");
                                    sb.Append(" WHERE atten.emp_code=");
                                    sb.Append(objEmp.emp_code);
                                }
                            }

                            mCmd1.CommandText = sb.ToString();
                            mCmd1.Parameters.Clear();
                            // A separate local reader is needed because the outer reader in the dr
                            // field is still open and is read again on the next loop step.
                            System.Data.Common.DbDataReader dr2 = null;
                            dr2 = null;
                            dr2 = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                            if (dr2 != null)
                            {
                                if (dr2.HasRows)
                                {
                                    while (dr2.Read())
                                    {
                                        // Substring(1) drops the first character of SumCode, so
                                        // "S5" becomes key "5". SUM over no rows gives NULL, which
                                        // becomes "" and then Val 0. A repeated key makes
                                        // SortedList.Add throw, and the method returns null
                                        // through the catch.
                                        rlist.Add(Convert.ToString(dr["SumCode"]).Substring(1), Microsoft.VisualBasic.Conversion.Val(dr2[0] + string.Empty));
                                    }
                                }
                            }
                            dr2.Close();

                        }
                    }
                }
                dr.Close();
                return rlist;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SemiColonMast.", ex, t, ExceptionHandler.ExceptionType.Log);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// "A" moves one month forward and any other value moves one month back, then
        /// CommonFunctions.MonthYear turns the result into the combined month-year value. Going
        /// through DateTime handles the year change: month 1 of year Y with "D" becomes month 12 of
        /// year Y-1. A month outside 1–12 makes the DateTime constructor throw.
        /// </summary>
        private int CheckForDecember(int yr, int mnth, string AddOrSubtract)
        {
            int cy = 0;
            DateTime dt;            

            if (AddOrSubtract.ToUpper() == "A")
            {
                dt = new DateTime(yr, mnth, 1).AddMonths(1);// set the month for the employee
            }
            else
            {
                dt = new DateTime(yr, mnth, 1).AddMonths(-1);// set the month for the employee
            }

            cy = CommonFunctions.MonthYear(dt);
            return cy;
        }
        #endregion
    }
}
