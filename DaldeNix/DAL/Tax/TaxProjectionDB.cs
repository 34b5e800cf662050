/*
 * Reads payroll, attendance and salary structure data for one employee's tax projection, and
 * stores, lists and deletes the resulting TaxProjection records. The constructors create objDB
 * from a provider string and a database type. Every database method then takes the shared command
 * mCmd1 from DBCommon.GetCommand, builds SQL text (mostly in the shared builder sb) and hands the
 * command text and parameters to objDB. The allowance, deduction, statutory and structure readers
 * return DataTables of per-head amounts, either per paid month or summed over a range, and
 * EmpLeftJoinDetails writes joining and leaving figures into a TaxInfo. Save chooses insert or
 * update through CheckTaxProjectExist and stores nested objects as JSON, which GetList and GetItem
 * deserialise again together with the decoded PAN. Because sb, mCmd1 and dr are instance fields,
 * calls on one instance must run one after another, and failures are mostly logged and reported as
 * null, -1, false or 0.0.
 */
#region NameSpaces

using PelriZa;
using PelriZa.Factory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using SylaTec;
using DraroTro.BO.Tax;
using Newtonsoft.Json;
using DraroTro.BO;
using System.Configuration;
using DraroTro.BO.Salary;
using DraroTro.BO.EmployeeInfo;
using PelriZa.Interface;
using SpineDBHelper;
using Microsoft.VisualBasic;
using static SylaTec.ExceptionHandler;

#endregion NameSpaces
namespace DaldeNix.DAL.Tax
{
    /// <summary>
    /// Data access for the yearly tax projection. Every query uses OleDb positional "?" markers, so
    /// parameters must be added in exactly the order their markers appear in the SQL. Parameter
    /// names are ignored for binding.
    /// </summary>
    public class TaxProjectionDB
    {
        #region DECLARATION

        /// <summary>
        /// Every catch block passes this string to Type.GetType to get the Type handed to
        /// ExceptionHandler.ExceptionLog. It spells out this class's full name, so it resolves to
        /// TaxProjectionDB only while the namespace and class name stay as written here. Renaming
        /// either one changes what the log receives, without any compile error.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.Tax.TaxProjectionDB";
        /// <summary>
        /// Kept from the constructor and used only where GetList and GetEmployeeList call
        /// SpinePayFilters.BuildStdCondition. That call receives it together with the standard
        /// filters when it builds the employee part of the WHERE clause.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Shared SQL builder. Most methods replace it with a new StringBuilder when they start,
        /// and CheckTaxProjectExist also clears it in its finally block. Save calls that check and
        /// then appends to sb, so the field itself, not a copy taken earlier, carries each
        /// statement's text.
        /// </summary>
        private StringBuilder sb = null;
        /// <summary>
        /// Created once in the constructor and used for every statement. The methods hand it only
        /// mCmd1's command text and parameter collection, never the command object itself, so any
        /// setting placed on mCmd1 other than these two is not seen by the database call.
        /// </summary>
        private IDatabase objDB = null;
        /// <summary>
        /// Shared command, refreshed through DBCommon.GetCommand at the start of each database
        /// method. It serves as the holder of CommandText and Parameters. Since one object serves
        /// every method, a method's parameters have to be cleared or freshly built before the next
        /// statement is bound, or earlier values would occupy the first marker positions.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader field shared by CheckTaxProjectExist, GetList and GetItem. Each of them closes it
        /// in a finally block, so it is not left open between calls. EmpLeftJoinDetails declares
        /// its own local reader of the same name and does not touch this one.
        /// </summary>
        private System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// Name of the connection-string entry. Besides picking the connection in the first
        /// constructor, it is passed to each SalaryMonthDB that GetList and GetEmployeeList create.
        /// </summary>
        private string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string read from config, which is then replaced by its EncodeData
        /// form before the factory receives it. Only the first constructor sets it.
        /// </summary>
        private string mProvider = "";
        /// <summary>
        /// Integer database type that SetDatabaseType derives from the config entry's provider
        /// name. Only the first constructor sets it; the second passes its own value straight to
        /// the factory.
        /// </summary>
        private int mGDatabaseType = 0;
        /// <summary>
        /// False unless the second constructor ran. GetList and GetEmployeeList test it to choose
        /// between the SalaryMonthDB constructors with and without a database type.
        /// </summary>
        private bool genrateTaxforHRMS { get; set; } = false;
        /// <summary>
        /// Database type given to the second constructor, kept so SalaryMonthDB can be created with
        /// the same type. After the first constructor it stays 0.
        /// </summary>
        private int dbType = 0;
        #endregion DECLARATION

        #region CONTRUCTOR
        /// <summary>
        /// Builds the connection from the config entry named by the company code. The connection
        /// string is passed through EncodeData before the factory sees it, so the factory expects
        /// the encoded form.
        /// </summary>
        public TaxProjectionDB(string mCompanyCode, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            // ConnectionStrings returns null for a name that is not configured, so an unknown
            // company code makes this line throw a NullReferenceException. The constructor has no
            // try block, so that exception reaches the caller instead of being logged like the
            // query errors below.
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The same entry is looked up a second time for its ProviderName, and SetDatabaseType
            // turns that name into the integer kept in mGDatabaseType. This read uses the raw
            // entry; only the connection string is encoded afterwards, and both values go to the
            // factory together.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // The provider name from the same config entry decides the database type passed to the
            // factory.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;

        }

        /// <summary>
        /// Used when the caller already holds a provider string and database type. Setting
        /// genrateTaxforHRMS and keeping dbType makes later SalaryMonthDB instances use the
        /// two-argument constructor. mCompanyCode stays empty on this path.
        /// </summary>
        public TaxProjectionDB(string mProvider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // No config lookup and no EncodeData call happen here. The parameter named mProvider
            // hides the field of the same name, so the string goes to the factory exactly as
            // received and the mProvider field stays empty.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
            this.objSpineUserIdentity = objSpineUserIdentity;
            genrateTaxforHRMS = true;
            this.dbType = dbType;
        }
        #endregion  CONTRUCTOR

        #region METHODS

        /// <summary>
        /// Allowance_AsPerStructure - For Eg
        /// </summary>
        /// <param name="emp_code"></param>
        /// <returns></returns>
        public DataTable AllowancesAsPerStructure(int emp_code)
        {
            try
            {
                // GetCommand receives the shared command by reference, so it may hand back a
                // different object for mCmd1. Everything below works on whatever mCmd1 holds after
                // this call, which is why the assignment to CommandText comes after it.
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Structure rows carry no attendance, so both day columns are fixed at 1 and any
                // sDays to stot_days ratio built from them is 1. Keeping the names stot_days,
                // sDays and sNew_Basic gives this table the same leading columns as the
                // attendance-based AllowanceList output.
                sb.Append(" SELECT 1 as stot_days,1 as sDays,new_basic as sNew_Basic,");
                // The fragment from GetColForSql lands between the comma that ends the previous
                // text and the comma that opens the next, so it has to be a non-empty list with no
                // comma at either end, or the SELECT becomes invalid and the method returns null.
                sb.Append(SalaryStructureDB.GetColForSql("a", ",", false, "", "s", true, 1));
                sb.Append(" ,emp_code,col_code,col_name,f_slab,");
                sb.Append(" slip,loan_part,taxable,tax_percent,round_to,ex_limit,LoanInt,ActualBasis,");
                // Intype is an empty literal, present only so the column set matches the other
                // head queries; no value is ever read into it here.
                sb.Append(" AccountCode,OppAccountCode,'' as Intype,P_day,month_daily, FBTFlag FROM  ");
                // emppay joins col_mast on grade, so one employee yields one row per head of that
                // grade. Every such row repeats the same emppay amounts; only the head fields such
                // as col_code, taxable and ex_limit differ between rows.
                sb.Append(" emppay INNER JOIN col_mast ON emppay.gradeid = col_mast.gradeid");
                // Only heads with taxable 1 or 2 are included. Heads with actualbasis 'Y' are left
                // out; a null actualbasis counts as 'N'.
                sb.Append(" Where Emp_code=? and ( taxable=1 or taxable=2) ");
                sb.Append(" and (actualbasis='N' or actualbasis is null) ");
                // Only heads whose code starts with 'a' are kept. DeductionAsPerStructure applies
                // the same test with 'd', so the two methods split one grade's heads between them.
                sb.Append(" and LEFT(col_code,1)='a' ");
                // PrintOrder ordering lets callers read heads in payslip order.
                sb.Append(" order by emp_code , PrintOrder ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // Tables[0] is taken directly. If ExecDataSet gives back no DataSet, the resulting
                // exception is caught below and null is returned. A query that matches nothing
                // returns an empty table instead, so a null result from this method means the
                // query failed.
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                // Failures are logged under the type resolved from MYNAMESPACE and turned into a
                // null return, so callers must test for null before reading rows. The same pattern
                // ends most methods of this class.
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch AllowancesAsPerStructure for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Allowance_LIST
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="FromMnthYear"></param>
        /// <param name="ToMnthYear"></param>
        /// <returns></returns>
        public DataTable AllowanceList(int emp_code, int FromMnthYear, int ToMnthYear, bool IsSummary, bool ActualBasis_yes)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // sDays adds present days to every leave type. For example, 20 present, 2 sick and
                // 1 casual give sDays = 23 against stot_days.
                sb.Append(" Select sum(tot_day) as stot_days,sum(DaysSal.day_present+DaysSal.sk_leave+DaysSal.cas_leave+");
                sb.Append(" DaysSal.priv_leave+DaysSal.compen_leave_enjoy +DaysSal.OthLeave +DaysSal.L1+DaysSal.L2+");
                // sNew_Basic sums new_basic over the same joined rows. In summary mode it is
                // therefore the basic paid across the whole range, e.g. twelve months at 10000
                // give 120000, not one month's figure.
                sb.Append(" DaysSal.L3+DaysSal.L4+DaysSal.L5 ) as sDays, sum(AllowSal.new_basic) as sNew_Basic,");
                sb.Append(DaldeNix.DAL.SalaryStructureDB.GetColForSql("a", ",", true, "AllowSal", "s", true, 1));
                sb.Append(",");
                // With IsSummary, PaidIn and month_daily are dropped from both SELECT and GROUP
                // BY, giving one row per head for the whole range. Without it, there is one row
                // per head per paid month. The SELECT and GROUP BY lists must change together or
                // the query fails.
                if (!IsSummary)
                {
                    sb.Append(" AllowSal.PaidIn, ");
                }
                sb.Append(" AllowSal.emp_code,col_mast.col_code,col_mast.col_name,");
                // The empty Intype literal is selected but never grouped; a constant may stand
                // beside aggregates without a GROUP BY entry, so it needs no counterpart below.
                sb.Append(" col_mast.OppAccountCode,'' as Intype, col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                sb.Append(" col_mast.P_day , col_mast.FBTFlag ");
                if (!IsSummary)
                {
                    sb.Append(" ,DaysSal.month_daily ");
                }
                // Listing four tables with commas makes every WHERE condition below act as an
                // inner join. A paid month with an AllowSal row but no matching DaysSal row
                // contributes nothing, and neither does a head of a grade other than the
                // employee's.
                sb.Append(" from DaysSal, AllowSal, col_mast, empinfo");
                // AllowSal and DaysSal rows must agree on employee, paid month, supplementary
                // type, pay month and batch. Otherwise a month's allowance would be paired with
                // every attendance row of other batches.
                sb.Append(" Where AllowSal.emp_code = DaysSal.emp_code ");
                sb.Append(" and AllowSal.PaidIn = DaysSal.PaidIn ");
                sb.Append(" and AllowSal.suptype = DaysSal.suptype ");
                sb.Append(" AND AllowSal.mnth_year = DaysSal.mnth_year ");
                sb.Append(" AND AllowSal.Batchid = DaysSal.Batchid ");
                // Heads come from col_mast rows of the grade currently on empinfo, not of a grade
                // stored with each pay row, so the head list follows the employee's present grade
                // for every month in the range.
                sb.Append(" and empinfo.GradeId = col_mast.GradeId ");
                sb.Append(" and AllowSal.emp_code = empinfo.emp_code ");
                // PaidIn is compared inclusively at both ends. For example, FromMnthYear and
                // ToMnthYear equal to the same month-year return just that paid month, and
                // FromMnthYear greater than ToMnthYear returns an empty table.
                sb.Append(" and AllowSal.emp_code=? and AllowSal.PaidIn>=? and AllowSal.PaidIn <= ? ");
                // Heads with a taxable value other than 1 or 2 never appear, whatever the other
                // flags say.
                sb.Append(" and (col_mast.taxable=1 or col_mast.taxable=2)");
                sb.Append(" and (col_mast.actualbasis='N' ");
                // ActualBasis_yes also includes heads marked 'Y'. Without it, only 'N' or null
                // heads are returned.
                if (ActualBasis_yes)
                {
                    sb.Append(" OR col_mast.actualbasis='Y' ");
                }
                sb.Append(" or col_mast.actualbasis is null)");
                sb.Append(" and LEFT(col_mast.col_code,1)='a' ");
                // In detailed mode without actual-basis heads, only SupType 'P' rows are summed.
                // Rows of any other supplementary type are left out there, but kept in every other
                // mode.
                if (!IsSummary && !ActualBasis_yes)
                {
                    sb.Append(" and DaysSal.SupType='P' ");
                }
                // Every SELECT column that is neither an aggregate nor a literal must also appear
                // below. The conditional PaidIn and month_daily entries are added under the same
                // IsSummary tests as in the SELECT for that reason.
                sb.Append(" group by ");
                if (!IsSummary)
                {
                    sb.Append(" AllowSal.PaidIn, ");
                }
                sb.Append(" AllowSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode, col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                // PrintOrder is grouped though not selected, which lets ORDER BY use it. It
                // belongs to the same col_mast row as the other grouped head fields, so it adds no
                // extra split to the groups.
                sb.Append(" col_mast.P_day , col_mast.PrintOrder,col_mast.FBTFlag ");
                if (!IsSummary)
                {
                    sb.Append(" ,DaysSal.month_daily ");
                    // Detailed rows come month by month, and within a month in print order.
                    // emp_code changes nothing in the order, because only one employee is queried.
                    sb.Append(" order by AllowSal.PaidIn , col_mast.PrintOrder , AllowSal.emp_code,col_mast.col_code ");
                }
                else
                {
                    // Summary rows have no month column, so print order alone decides their
                    // sequence.
                    sb.Append("order by col_mast.PrintOrder, AllowSal.emp_code,col_mast.col_code ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = ToMnthYear;
                // The three parameters follow the marker order: employee, from PaidIn, to PaidIn.
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch AllowanceList for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }
        
        /// <summary>
        /// Same as the overload above, with two additions. colCodes limits the result to the listed
        /// heads. AdjustInBases groups and filters by the pay month (mnth_year) instead of the paid
        /// month, while still naming that column PaidIn so callers read the same field.
        /// </summary>
        public DataTable AllowanceList(int emp_code, int FromMnthYear, int ToMnthYear, bool IsSummary, bool ActualBasis_yes, List<string> colCodes = null, bool AdjustInBases = false)
        {
            // A call that passes only the first five arguments binds to the other overload,
            // because C# prefers a candidate that needs no default arguments. This version runs
            // only when colCodes or AdjustInBases is passed explicitly.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select sum(tot_day) as stot_days,sum(DaysSal.day_present+DaysSal.sk_leave+DaysSal.cas_leave+");
                sb.Append(" DaysSal.priv_leave+DaysSal.compen_leave_enjoy +DaysSal.OthLeave +DaysSal.L1+DaysSal.L2+");
                sb.Append(" DaysSal.L3+DaysSal.L4+DaysSal.L5 ) as sDays, sum(AllowSal.new_basic) as sNew_Basic,");
                // This overload does not select PrintOrder or FBTFlag. Summary rows are ordered by
                // employee and column code only.
                sb.Append(DaldeNix.DAL.SalaryStructureDB.GetColForSql("a", ",", true, "AllowSal", "s", true, 1));
                sb.Append(",");
                if (!IsSummary)
                {
                    if (AdjustInBases)
                    {
                        // In pay-month mode the mnth_year value is returned under the name PaidIn,
                        // so code reading the PaidIn column works for both modes; in this mode the
                        // value there is the month the pay belongs to, not the month it was paid.
                        sb.Append(" AllowSal.mnth_year as PaidIn, ");
                    }
                    else
                    {
                        sb.Append(" AllowSal.PaidIn, ");
                    }
                }
                sb.Append(" AllowSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode,'' as Intype, col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                sb.Append(" col_mast.P_day ");
                if (!IsSummary)
                {
                    sb.Append(" ,DaysSal.month_daily ");
                }
                sb.Append(" from DaysSal, AllowSal, col_mast, empinfo");
                sb.Append(" Where AllowSal.emp_code = DaysSal.emp_code ");

                // When grouping by pay month, PaidIn is not matched between AllowSal and DaysSal.
                // Arrears paid in a later month then join to attendance of the month they belong
                // to.
                if (AdjustInBases)
                {
                    sb.Append(" and AllowSal.mnth_year = DaysSal.mnth_year ");
                }
                else
                {
                    sb.Append(" and AllowSal.PaidIn = DaysSal.PaidIn ");
                    sb.Append(" AND AllowSal.mnth_year = DaysSal.mnth_year ");
                }
                // suptype and Batchid must still match in both modes, so each allowance row pairs
                // only with attendance of its own supplementary type and batch.
                sb.Append(" and AllowSal.suptype = DaysSal.suptype ");
                sb.Append(" AND AllowSal.Batchid = DaysSal.Batchid ");
                sb.Append(" and empinfo.GradeId = col_mast.GradeId ");
                sb.Append(" and AllowSal.emp_code = empinfo.emp_code ");
                sb.Append(" and AllowSal.emp_code=? ");
                if (AdjustInBases)
                {
                    // The range then applies to mnth_year. An arrear belonging to a month inside
                    // the range counts even when it was paid after ToMnthYear, and one paid inside
                    // the range for a month before FromMnthYear is left out.
                    sb.Append(" and AllowSal.mnth_year>=? and AllowSal.mnth_year <= ? ");
                }
                else
                    sb.Append(" and AllowSal.PaidIn>=? and AllowSal.PaidIn <= ? ");
                sb.Append(" and (col_mast.taxable=1 or col_mast.taxable=2)");
                sb.Append(" and (col_mast.actualbasis='N' ");
                if (ActualBasis_yes)
                {
                    sb.Append(" OR col_mast.actualbasis='Y' ");
                }
                sb.Append(" or col_mast.actualbasis is null)");
                sb.Append(" and LEFT(col_mast.col_code,1)='a' ");
                // One marker is written per code. Their parameters are added after the range
                // parameters, matching where the IN list sits in the SQL, after the range
                // condition.
                if (colCodes != null && colCodes.Count > 0)
                {
                    // A separate builder assembles the marker list, so the main sb receives only
                    // the finished IN clause.
                    StringBuilder sb1 = new StringBuilder();
                    foreach (string item in colCodes)
                    {
                        sb1.Append("?,");
                    }
                    // Removes the trailing comma. For three codes this gives "?,?,?".
                    sb1.Remove(sb1.Length - 1, 1);
                    // This IN condition is the last text with markers before GROUP BY, which is
                    // why the code parameters are added after the three range parameters. For two
                    // codes the clause reads "in (?,?)" and two more parameters follow the range.
                    sb.Append(" and col_mast.col_code in (" + sb1.ToString() + ")");
                }
                // This overload adds no SupType='P' filter in any mode. Detailed rows therefore
                // include every supplementary type that matches on both sides, unlike the
                // five-argument version when ActualBasis_yes is false.
                sb.Append(" group by ");
                if (!IsSummary)
                {
                    if (AdjustInBases)
                    {
                        // The grouped column must match the source of the selected PaidIn alias.
                        // Grouping by AllowSal.PaidIn while selecting mnth_year would leave
                        // mnth_year ungrouped, and the query would fail.
                        sb.Append(" AllowSal.mnth_year, ");
                    }
                    else
                        sb.Append(" AllowSal.PaidIn, ");
                }
                sb.Append(" AllowSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode, col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                sb.Append(" col_mast.P_day ");
                if (!IsSummary)
                {
                    sb.Append(" ,DaysSal.month_daily ");
                    if (AdjustInBases)
                    {
                        sb.Append(" order by AllowSal.mnth_year ");
                    }
                    else
                    {
                        sb.Append(" order by AllowSal.PaidIn ");
                    }
                    sb.Append(" , AllowSal.emp_code,col_mast.col_code ");
                }
                else
                {
                    sb.Append("order by AllowSal.emp_code,col_mast.col_code ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = ToMnthYear;
                // The same null-or-empty test as above decides whether code parameters are added,
                // which keeps the parameters in step with the markers written into the IN clause.
                if (colCodes != null && colCodes.Count > 0)
                {
                    int colIndex = 0;
                    foreach (string item in colCodes)
                    {
                        // A null entry in colCodes is sent as DBNull. It then matches no col_code,
                        // since IN never matches NULL.
                        mCmd1.Parameters.Add("@colCode" + colIndex++, OleDbType.VarChar).Value = (object)item ?? DBNull.Value;
                    }
                }
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch AllowanceList for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// AllowanceListForHRA
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="FromMnthYear"></param>
        /// <param name="ToMnthYear"></param>
        /// <returns></returns>
        public DataTable AllowanceListForHRA(int emp_code, int FromMnthYear, int ToMnthYear, List<string> colCodes = null)
        {
            string paidin = "";
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select ");
                // A null colCodes throws here and the catch returns null; an empty list leaves
                // paidin as the only column. Codes and FromMnthYear are written into the SQL text,
                // not passed as parameters, so only the three WHERE markers need parameters.
                foreach (string item in colCodes)
                {
                    // Each column is the sum of three parts: arrear/supplementary rows ('A' or
                    // 'S') for months before FromMnthYear, regular rows ('P'), and
                    // arrear/supplementary rows from FromMnthYear on. All three add into one alias
                    // named after the column itself.
                    sb.Append(string.Format(" sum(CASE WHEN ((suptype = 'A' or suptype = 'S') and mnth_year < {0})  THEN {1} else 0 END) +", FromMnthYear,item));
                    // Together the first and third sums take every 'A' or 'S' row, so each column
                    // equals the total of all 'A', 'S' and 'P' amounts in its bucket. For example,
                    // 100 regular plus 20 arrear gives 120 whichever part the arrear fell into;
                    // the split does not change the total.
                    sb.Append(" sum(CASE WHEN suptype = 'P'  THEN " + item + " else 0 END) +");
                    sb.Append(string.Format(" sum(CASE WHEN ((suptype = 'A' or suptype = 'S') and mnth_year >= {0}) THEN {1} else 0 END) as {2}, ", FromMnthYear, item, item));
                }
                // The row's month bucket follows a rule. Regular rows, and arrears for months
                // before the start, count in the month they were paid (PaidIn). Arrears for months
                // inside the range count in their own pay month. For example, with FromMnthYear at
                // the year's first month, an arrear for an earlier month paid in month 5 lands in
                // bucket 5. An arrear for month 3 of this year paid in month 5 lands in bucket 3.
                paidin = string.Format(" CASE WHEN  ((suptype = 'A' or suptype = 'S') and mnth_year < {0}) or suptype='P' THEN PaidIn ELSE mnth_year END  ",FromMnthYear);
                // The CASE result is aliased paidin, giving the bucket column that the ORDER BY
                // below uses.
                sb.Append(paidin + " paidin ");
                // Only AllowSal and empinfo are read. With no DaysSal or col_mast join,
                // attendance, batch, taxable and actual-basis settings have no effect on these
                // sums.
                sb.Append(" from AllowSal, empinfo");
                sb.Append(" where AllowSal.emp_code = empinfo.emp_code ");
                sb.Append(" and AllowSal.emp_code = ? ");
                // Rows are chosen by PaidIn even when they are bucketed by mnth_year. An arrear
                // paid after ToMnthYear is therefore not counted at all, whichever month it
                // belongs to.
                sb.Append(" and AllowSal.PaidIn >= ? and AllowSal.PaidIn <= ? ");
                sb.Append(" group by ");
                // The same CASE text is reused in GROUP BY because the alias cannot be grouped on
                // directly. Both must stay identical.
                sb.Append(paidin);
                // ORDER BY may use the alias, unlike GROUP BY, so the buckets come back in
                // ascending month order.
                sb.Append(" order by paidin ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = ToMnthYear;
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Allowance List for HRA for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Builds the SELECT part for HRA with the same month rule as above, with two differences.
        /// 'S' rows always go to the paid month, and only 'A' rows are split on startYear. Columns
        /// are aliased with an "s" prefix. The CASE expression is also handed back through groupBy
        /// so the caller can reuse it. It ends with the alias "PaidIn", which has to be removed
        /// before the text is used in GROUP BY. colCodes must not be null.
        /// </summary>
        private string GenrateAdjustInForHRA(ref string groupBy, int startYear, List<string> colCodes = null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in colCodes)
            {
                // An 'S' row goes into the first sum whatever its month, so only 'A' rows can
                // reach the third sum, and only when their month is at or after startYear.
                sb.Append(string.Format("sum(CASE WHEN suptype = 'S' or(suptype = 'A' and mnth_year < {0})  THEN {1} else 0 END) +", startYear, item));
                sb.Append("sum(CASE WHEN suptype = 'P'  THEN " + item + " else 0 END) +");
                // Each column is aliased with an 's' prefix, e.g. a code X becomes sX. Every entry
                // ends with a comma, which the CASE text appended next closes off.
                sb.Append(string.Format("sum(CASE WHEN suptype = 'A' and mnth_year >= {0} THEN {1} else 0 END) as s{2}, ", startYear, item, item));
            }
            // For example, with startYear at the year's first month, an 'S' row for an earlier
            // month paid in month 5 lands in bucket 5, an 'A' row for month 3 of this year paid in
            // month 5 lands in bucket 3, and a 'P' row always sits in its PaidIn month.
            groupBy = string.Format(" CASE WHEN suptype='S' or (suptype ='A' and mnth_year < {0}) or suptype='P' THEN PaidIn ELSE mnth_year END PaidIn ", startYear);
            // The CASE is appended after the last column's comma, so the SELECT list stays valid;
            // with an empty colCodes it is the only item.
            sb.Append(groupBy);
            return sb.ToString();
        }

        /// <summary>
        /// DeductionList
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="FromMnthYear"></param>
        /// <param name="ToMnthYear"></param>
        /// <returns></returns>
        public DataTable DeductionList(int emp_code, int FromMnthYear, int ToMnthYear, bool IsSummary, bool IsProject = true)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // No day or basic columns are selected here; the query returns deduction amounts
                // and head settings only.
                sb.Append(" Select ");
                sb.Append(DaldeNix.DAL.SalaryStructureDB.GetColForSql("d", ",", true, "DedSal", "s", true, 1));
                sb.Append(",");
                if (!IsSummary)
                {
                    sb.Append(" DedSal.PaidIn, ");
                }
                sb.Append(" DedSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode,'' as Intype,col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                // month_daily is selected and grouped in both modes, unlike AllowanceList. A
                // summary therefore gives one row per head per distinct month_daily value, e.g.
                // two rows for a head if the range holds months with two different values.
                sb.Append(" col_mast.P_day,DaysSal.month_daily ");
                sb.Append(" from DaysSal, DedSal, col_mast, empinfo");
                sb.Append(" Where DedSal.emp_code = DaysSal.emp_code ");
                // Deductions need a matching DaysSal row on the same five keys as allowances, so a
                // deduction without attendance for its month, supplementary type and batch is
                // dropped.
                sb.Append(" and DedSal.PaidIn = DaysSal.PaidIn ");
                sb.Append(" and DedSal.suptype = DaysSal.suptype ");
                sb.Append(" and DedSal.Batchid = DaysSal.Batchid ");
                sb.Append(" and DedSal.mnth_year = DaysSal.mnth_year ");
                sb.Append(" and empinfo.GradeId = col_mast.GradeId ");
                sb.Append(" and DedSal.emp_code = empinfo.emp_code ");
                sb.Append(" and DedSal.emp_code=? and DedSal.PaidIn>=? and DedSal.PaidIn <= ? ");
                // IsProject leaves out heads marked actualbasis 'Y'. Passing false returns all
                // deduction heads.
                if (IsProject)
                {
                    sb.Append(" and (col_mast.actualbasis='N' or col_mast.actualbasis is null)");
                }
                // There is no taxable filter for deductions. Every 'd' head passes, limited only
                // by the optional actual-basis test above.
                sb.Append(" and LEFT(col_mast.col_code,1)='d' ");

                sb.Append(" group by ");
                if (!IsSummary)
                {
                    sb.Append(" DedSal.PaidIn, ");
                }
                sb.Append(" DedSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode, col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                sb.Append(" col_mast.P_day,DaysSal.month_daily ");
                if (!IsSummary)
                {
                    sb.Append(" order by DedSal.PaidIn, DedSal.emp_code,col_mast.col_code ");
                }
                else
                {
                    sb.Append("order by DedSal.emp_code,col_mast.col_code ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = ToMnthYear;
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch DeductionList for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// GetStatutoryList
        /// </summary>
        /// <param name="colList"></param>
        /// <param name="emp_code"></param>
        /// <param name="FromMnthYear"></param>
        /// <param name="ToMnthYear"></param>
        /// <param name="IsSummary"></param>
        /// <returns></returns>
        public DataTable GetStatutoryList(List<string> colList, int emp_code, int FromMnthYear, int ToMnthYear, bool IsSummary, bool IsActual)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Day totals are computed as in AllowanceList, with tot_day qualified by DaysSal
                // here because several joined tables are listed.
                sb.Append(" Select sum(DaysSal.tot_day) as stot_days, sum(DaysSal.day_present+DaysSal.sk_leave+DaysSal.cas_leave+");
                sb.Append(" DaysSal.priv_leave+DaysSal.compen_leave_enjoy +DaysSal.OthLeave +DaysSal.L1+DaysSal.L2+");
                sb.Append(" DaysSal.L3+DaysSal.L4+DaysSal.L5 ) as sDays, ");
                if (colList != null && colList.Count > 0)
                {
                    foreach (string item in colList)
                    {
                        // The source table is picked by the first of 'a', 'v', 'd' found anywhere
                        // in the lowercased code, checked in that order. A code holding none of
                        // them gets no table prefix.
                        if (item.ToLower().Contains("a"))
                        {
                            sb.Append(" sum(AllowSal.");
                        }
                        else if (item.ToLower().Contains("v"))
                        {
                            sb.Append(" sum(VarSal.");
                        }
                        else if (item.ToLower().Contains("d"))
                        {
                            sb.Append(" sum(DedSal.");
                        }
                        // The code itself names the summed column and, with an 's' prefix, its
                        // alias; for example a code X gives sum(AllowSal.X) as sX. Codes are
                        // written into the SQL text, so each must be a real column of the table
                        // picked above.
                        sb.Append(item);
                        sb.Append(") as s");
                        sb.Append(item);
                        sb.Append(",");
                        if (!IsSummary)
                        {
                            // In detailed mode the same column is also summed from Emppayhis under
                            // a His prefix, e.g. HisX beside sX.
                            sb.Append(" sum(Emppayhis.");
                            sb.Append(item);
                            sb.Append(") as His");
                            sb.Append(item);
                            sb.Append(",");
                        }
                    }
                }
                if (!IsSummary)
                {
                    // VarSal supplies PaidIn and emp_code. Since every pay table is joined to
                    // DaysSal on PaidIn, all of them hold the same value for a joined row.
                    sb.Append(" VarSal.PaidIn, ");
                }
                sb.Append(" VarSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode,'' as Intype,col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode,");
                sb.Append(" col_mast.P_day,DaysSal.month_daily ");
                // All three pay tables join to DaysSal on the same five keys. An employee missing
                // a row in any of them for a month drops out of that month entirely.
                sb.Append(" from DaysSal, VarSal, DedSal, AllowSal, col_mast, empinfo ");
                if (!IsSummary)
                {
                    // emppayhis joins only in detailed mode; the summary neither selects it nor
                    // filters on it.
                    sb.Append(", emppayhis ");
                }
                // The constant 1=1 lets every following condition start with AND.
                sb.Append(" Where 1=1 ");
                sb.Append(" AND VarSal.emp_code = DaysSal.emp_code ");
                sb.Append(" AND VarSal.PaidIn = DaysSal.PaidIn ");
                sb.Append(" AND VarSal.suptype = DaysSal.suptype ");
                sb.Append(" AND VarSal.batchid = dayssal.batchid ");
                sb.Append(" AND VarSal.mnth_year = DaysSal.mnth_year ");
                sb.Append(" AND DedSal.emp_code = DaysSal.emp_code ");
                sb.Append(" AND DedSal.PaidIn = DaysSal.PaidIn ");
                sb.Append(" AND DedSal.suptype = DaysSal.suptype ");
                sb.Append(" AND DedSal.batchid = DaysSal.batchid ");
                sb.Append(" AND DedSal.mnth_year = DaysSal.mnth_year ");
                sb.Append(" AND AllowSal.emp_code = DaysSal.emp_code ");
                sb.Append(" AND AllowSal.PaidIn = DaysSal.PaidIn ");
                sb.Append(" AND AllowSal.suptype = DaysSal.suptype ");
                sb.Append(" AND AllowSal.batchid = DaysSal.batchid ");
                sb.Append(" AND AllowSal.mnth_year = DaysSal.mnth_year ");
                sb.Append(" and empinfo.GradeId = col_mast.GradeId ");
                sb.Append(" and AllowSal.emp_code = empinfo.emp_code ");
                sb.Append(" and DedSal.emp_code = empinfo.emp_code ");
                sb.Append(" and VarSal.emp_code = empinfo.emp_code ");
                if (!IsSummary)
                {
                    // emppayhis is matched on mnth_year against both PaidIn and mnth_year. Only
                    // rows where the paid month equals the pay month take part in detailed mode.
                    sb.Append(" and AllowSal.emp_code = emppayhis.emp_code ");
                    sb.Append(" and DedSal.emp_code = emppayhis.emp_code ");
                    sb.Append(" and VarSal.emp_code = emppayhis.emp_code ");
                    sb.Append(" AND AllowSal.PaidIn = emppayhis.mnth_year ");
                    sb.Append(" AND DedSal.PaidIn = emppayhis.mnth_year ");
                    sb.Append(" AND VarSal.PaidIn = emppayhis.mnth_year ");
                    sb.Append(" AND AllowSal.mnth_year = emppayhis.mnth_year ");
                    sb.Append(" AND DedSal.mnth_year = emppayhis.mnth_year ");
                    sb.Append(" AND VarSal.mnth_year = emppayhis.mnth_year ");
                }
                // Employee and range are tested on VarSal, and the joins make AllowSal and DedSal
                // agree with it, so the three markers still map to employee, start and end.
                sb.Append(" and VarSal.emp_code = ? and VarSal.PaidIn >= ? and VarSal.PaidIn <= ? ");
                // Codes are written in as quoted text. colList must hold at least one code or the
                // IN list is empty and the query fails, after which the method logs and returns
                // null.
                sb.Append(" and col_code IN (");
                sb.Append(CsharpHelper.ConvertToSingleQuoteString(colList));
                // No code-prefix test is applied; the IN list alone picks the heads, so allowance,
                // deduction and variable heads can come back together in one table.
                sb.Append(") ");
                // IsActual turns the actual-basis filter off. With true, heads marked 'Y' are
                // included alongside 'N' and null ones.
                if (!IsActual)
                {
                    sb.Append(" and (col_mast.actualbasis='N' or col_mast.actualbasis is null)");
                }
                sb.Append(" group by ");
                if (!IsSummary)
                {
                    sb.Append(" VarSal.PaidIn, ");
                }
                sb.Append(" VarSal.emp_code,col_mast.col_code,col_mast.col_name,");
                sb.Append(" col_mast.OppAccountCode,col_mast.f_slab,col_mast.slip,");
                sb.Append(" col_mast.loan_part,col_mast.taxable,col_mast.tax_percent,");
                sb.Append(" col_mast.round_to,col_mast.ex_limit,col_mast.LoanInt,");
                sb.Append(" col_mast.ActualBasis,col_mast.AccountCode, ");
                // month_daily is grouped in summary mode too, so, as in DeductionList, a summary
                // may hold more than one row per head.
                sb.Append(" col_mast.P_day,DaysSal.month_daily ");
                if (!IsSummary)
                {
                    sb.Append(" order by VarSal.PaidIn, VarSal.emp_code,col_mast.col_code ");
                }
                else
                {
                    sb.Append("order by VarSal.emp_code,col_mast.col_code ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@FromMnthYear", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@ToMnthYear", OleDbType.Integer).Value = ToMnthYear;
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetStatutoryList for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Column_AsPerStructure
        /// </summary>
        /// <param name="colList"></param>
        /// <param name="emp_code"></param>
        /// <returns></returns>
        public DataTable ColumnsAsPerStructure(List<string> colList, int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                // As in GetStatutoryList, a null or empty colList leaves the IN list below empty,
                // and the failed query is logged and returned as null.
                if (colList != null && colList.Count > 0)
                {
                    foreach (string item in colList)
                    {
                        // Structure values are selected as they are, not summed, under the same
                        // s-prefixed aliases that GetStatutoryList gives its sums.
                        sb.Append(item);
                        sb.Append(" as s");
                        sb.Append(item);
                        sb.Append(",");
                    }
                }
                sb.Append(" emp_code,col_code,col_name,f_slab,");
                sb.Append(" slip,loan_part,taxable,tax_percent,round_to,ex_limit,LoanInt,ActualBasis,");
                sb.Append(" AccountCode,OppAccountCode,P_day,month_daily FROM  ");
                // The grade join gives one row per head of the employee's grade, each carrying the
                // whole emppay row; the IN list then keeps only the requested heads.
                sb.Append(" emppay INNER JOIN col_mast ON emppay.gradeid = col_mast.gradeid");
                sb.Append(" Where Emp_code=? ");
                // No taxable or code-prefix filter applies here; only the actual-basis test and
                // the IN list narrow the heads.
                sb.Append(" and (actualbasis='N' or actualbasis is null) ");
                sb.Append(" and col_code IN (");
                sb.Append(CsharpHelper.ConvertToSingleQuoteString(colList));
                sb.Append(") ");
                sb.Append(" order by emp_code,col_code ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch ColumnAsPerStructure for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Emp_Left_Or_Join
        /// </summary>
        /// <param name="objEmp"></param>
        /// <param name="objTaxInfo"></param>
        public void EmpLeftJoinDetails(Employee objEmp, ref TaxInfo objTaxInfo)
        {
            // This local reader hides the dr field, so this method never touches the reader that
            // the other methods share.
            System.Data.Common.DbDataReader dr = null;
            // A local builder is used too, leaving the shared sb as it was.
            StringBuilder sb = new StringBuilder();
            try
            {
                // Convert.ToDateTime(null) yields DateTime.MinValue, so a missing date never lands
                // in the year and leaves the flag false.
                if (Convert.ToDateTime(objEmp.do_resign) >= objTaxInfo.FinStartDate &&
                    Convert.ToDateTime(objEmp.do_resign) <= objTaxInfo.FinEndDate)
                {
                    // Both flags are only ever set to true in this method. When a date lies
                    // outside the year, the flag keeps whatever value the caller's TaxInfo already
                    // held.
                    objTaxInfo.IsLeaving = true;
                }
                if (Convert.ToDateTime(objEmp.do_join) >= objTaxInfo.FinStartDate &&
                    Convert.ToDateTime(objEmp.do_join) <= objTaxInfo.FinEndDate)
                {
                    objTaxInfo.IsNewJoinee = true;
                }
                DBCommon.GetCommand(ref mCmd1);
                // The two branches are labelled by mState so the reader can tell which month each
                // row belongs to. The labels must match the strings tested below.
                sb.Append(" Select mnth_year,day_present,tot_day,'Leaving' as mState,sk_leave,priv_leave,cas_leave, ");
                // Each branch reads one month of atten for the employee. If joining and resigning
                // fall in the same month, both branches return the same atten row, once labelled
                // Leaving and once NewJoinee, and both sets of fields are filled from it.
                sb.Append(" compen_leave_enjoy,othleave,L1,L2,L3,L4,L5,day_absent, leave_wo_pay from atten where emp_code = ? and mnth_year = ?");
                sb.Append(" Union All Select mnth_year,day_present,tot_day,'NewJoinee' as mState,sk_leave,priv_leave,cas_leave, ");
                sb.Append(" compen_leave_enjoy,othleave,L1,L2,L3,L4,L5,day_absent, leave_wo_pay from atten where emp_code = ? and mnth_year = ? ");
                mCmd1.CommandText = sb.ToString();
                // Parameters are added by name and filled by name afterwards. Only the order of
                // these four Add calls matters for binding: employee, leave month, employee, join
                // month.
                mCmd1.Parameters.Add("@EmpCode1", OleDbType.Integer);
                mCmd1.Parameters.Add("@LeaveMonth", OleDbType.Integer);
                mCmd1.Parameters.Add("@EmpCode2", OleDbType.Integer);
                mCmd1.Parameters.Add("@JoinMonth", OleDbType.Integer);
                mCmd1.Parameters["@EmpCode1"].Value = objEmp.emp_code;
                // The leaving month is taken from the resign date and the joining month from
                // the join date.
                mCmd1.Parameters["@LeaveMonth"].Value = CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_resign));
                mCmd1.Parameters["@EmpCode2"].Value = objEmp.emp_code;
                // The month from a date outside the year still goes into the query, but the loop
                // ignores that branch's rows unless the matching flag was already true on entry.
                mCmd1.Parameters["@JoinMonth"].Value = CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join));
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader, or one with no rows, leaves every month and day field on
                // objTaxInfo untouched.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (objTaxInfo.IsLeaving && dr["mState"].ToString() == "Leaving")
                            {
                                // Conversion.Val reads the leading number of the text and gives 0
                                // for an empty string, and DBNull turns into an empty string
                                // through ToString, so null atten columns count as 0 days.
                                objTaxInfo.MonthOfLeft = Convert.ToInt32(Conversion.Val(dr["mnth_year"].ToString()));
                                // Absent days and leave without pay are counted here too, unlike
                                // sDays in the allowance queries. For example, 18 present, 2 leave
                                // and 3 absent give 23.
                                objTaxInfo.DaysPresentInLastMonth = (int)
                                    (Conversion.Val(dr["day_present"].ToString()) +
                                    Conversion.Val(dr["sk_leave"].ToString()) +
                                    Conversion.Val(dr["priv_leave"].ToString()) +
                                    Conversion.Val(dr["cas_leave"].ToString()) +
                                    Conversion.Val(dr["compen_leave_enjoy"].ToString()) +
                                    Conversion.Val(dr["othleave"].ToString()) +
                                    Conversion.Val(dr["L1"].ToString()) +
                                    Conversion.Val(dr["L2"].ToString()) +
                                    Conversion.Val(dr["L3"].ToString()) +
                                    Conversion.Val(dr["L4"].ToString()) +
                                    Conversion.Val(dr["L5"].ToString()) +
                                    Conversion.Val(dr["day_absent"].ToString()) +
                                    Conversion.Val(dr["leave_wo_pay"].ToString()));
                                // tot_day of the same row is stored separately; with the 18 + 2 +
                                // 3 example and a 30-day month the pair is 23 and 30.
                                objTaxInfo.TotDaysinLastMonth = Convert.ToInt32(Conversion.Val(dr["tot_day"].ToString()));
                            }
                            if (objTaxInfo.IsNewJoinee && dr["mState"].ToString() == "NewJoinee")
                            {
                                objTaxInfo.MonthOfJoin = Convert.ToInt32(Conversion.Val(dr["mnth_year"].ToString()));
                                // The joining month uses the same thirteen-column sum as the
                                // leaving month, absent days and leave without pay included.
                                objTaxInfo.DaysPresentInFirstMonth = (int)
                                    (Conversion.Val(dr["day_present"].ToString()) +
                                    Conversion.Val(dr["sk_leave"].ToString()) +
                                    Conversion.Val(dr["priv_leave"].ToString()) +
                                    Conversion.Val(dr["cas_leave"].ToString()) +
                                    Conversion.Val(dr["compen_leave_enjoy"].ToString()) +
                                    Conversion.Val(dr["othleave"].ToString()) +
                                    Conversion.Val(dr["L1"].ToString()) +
                                    Conversion.Val(dr["L2"].ToString()) +
                                    Conversion.Val(dr["L3"].ToString()) +
                                    Conversion.Val(dr["L4"].ToString()) +
                                    Conversion.Val(dr["L5"].ToString()) +
                                    Conversion.Val(dr["day_absent"].ToString()) +
                                    Conversion.Val(dr["leave_wo_pay"].ToString()));
                                objTaxInfo.TotDaysinFirstMonth = Convert.ToInt32(Conversion.Val(dr["tot_day"].ToString()));
                            }
                        }
                        // The reader is closed here only when rows were found; the finally block
                        // closes it in every other case.
                        dr.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged but not passed on. objTaxInfo keeps whatever was set before
                // the failure, for example IsLeaving true while MonthOfLeft still holds its
                // earlier value.
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch EmpLeftJoinDetails for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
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
        /// Save
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Save(TaxProjection obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Existence is checked on emp_code and year1 only; year2 is passed but not used to
                // decide insert versus update.
                if (CheckTaxProjectExist(obj.emp_code, obj.year1, obj.year2) == false)
                {
                    // The check runs before any SQL text is added. CheckTaxProjectExist gives sb a
                    // new builder and clears it in its finally block, and it also leaves its own
                    // text and parameters on mCmd1. When the check fails it returns false, which
                    // sends this call down the insert path.
                    sb.Append(" Insert into TaxProjection( ");
                    sb.Append("  AllowList, ExemptionList");
                    sb.Append(", objPreviousJobSalary, GrossSalary, PreviousTotalAllow, ActualTotalAllow");
                    sb.Append(", ProjectedTotalAllow, ExemptionTotalAllow, HRAExemption, AccommodationPerk");
                    sb.Append(", HotelAccommodationPerk, VehiclePerk, Exemption, LoanPerk");
                    sb.Append(", CarExpenseByEmployer, CarExpenseByEmployee, RentPaidByEmployer, SmallCar");
                    sb.Append(", BigCar, OtherVehicle, ConcessionalTravelExpense, SweeperExpense");
                    sb.Append(", GasExpense, TaxableLTA, TaxableMedical, TourTravelExpense");
                    sb.Append(", TaxableFreeMeal, CerimonialExpense, CreditCardExpense, ClubExpense");
                    sb.Append(", GiftExpense, MovableAssets, TransferAssets, StockOptions");
                    sb.Append(", OtherBenifits, PaidInLieu, PTbyEmployer, PTProjected");
                    sb.Append(", PTActual, PTTotal, StandardDeduction, GrossSalaryForNPS");
                    sb.Append(", LossFromHouseProperty, OtherInvestment, PFProjected, PFActual");
                    sb.Append(", PFTotal, NPSPFProjected, NPSPFActual, NPSPFTotal");
                    sb.Append(", Investment, ActualNPSPF, sec80C, sec80CCC");
                    sb.Append(", sec80CCF, sec80D, sec80DD, sec80DDB");
                    sb.Append(", sec80DD1B, sec80CCD1B_DT, sec80CCD1B, sec80E");
                    sb.Append(", sec80GG, sec80U, sec80CCG, sec80CCD2");
                    sb.Append(", sec80EE, sec80G, Rebate, TDSOnOtherIncome");
                    sb.Append(", TDSDeducted, TDSRefund, ReliefSec89 ");
                    sb.Append(", TaxableIncome, MedicalSSR, HousingLoan, objIncomeTaxComp, objTaxInfo, ExpenseList ");
                    sb.Append(", TransId, CreatedDt, TaxableSalary ");
                    sb.Append(", TotalTaxPayableAmt, BalanceTaxAmt, SalaryMonth, PType, GradeId ");
                    sb.Append(", TDSByEmployer, Deduction6A, MonthlyBalanceTax, TDSRate, LastPaid ");
                    sb.Append(", year2, sec80TTA, sec80TTB, sec80EEA, sec80EEB ");
                    sb.Append(", sec80GGC ");
                    sb.Append(", TotalPerks, AccommodationPerk_Leased, ActualNPSPF_Cont_Add , StockOptionQualified  ");
                    sb.Append(", AdditionalAnnualAcce, MadeOrDec, LastMonthTDS, hraNote ");
                    sb.Append(", MonthlyAllowList, MonthlyDeductList, MonthlyHRAExemption ");
                    sb.Append(", SlabwiseCalCNote ");
                    sb.Append(", TaxOnIncome_Old, TaxOnIncome_New, TaxOnIncome_Var ");
                    sb.Append(", LatestMonthYear, TdsAsPerSalaryStructure ");
                    sb.Append(", GrossUp , taxProjNotes ");
                    sb.Append(", sec80D_self, sec80D_parent ");
                    sb.Append(", TaxCollectedAtSourceTCS ");
                    // emp_code and year1 are last in the insert column list on purpose. The
                    // update's WHERE also takes them last, so the one parameter sequence below
                    // fits both statements.
                    sb.Append(", emp_code, year1 ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ?, ? ");
                    sb.Append(", ? , ? ");
                    sb.Append(", ?, ?, ?, ?, ? ");
                    sb.Append(", ?, ?, ?, ?, ? ");
                    sb.Append(", ? , ? , ? , ? , ? ");
                    sb.Append(", ? , ? ");
                    sb.Append(", ? , ?, ? ");
                    sb.Append(", ? , ?, ?, ? ");
                    sb.Append(", ? , ?, ? ");
                    sb.Append(",? ");
                    sb.Append(", ? , ?, ? ");
                    sb.Append(", ? , ? ");
                    sb.Append(", ? , ?  ");
                    sb.Append(", ? , ?  ");
                    sb.Append(", ? ");
                    // The marker count must equal the column count above. Adding a column means
                    // adding a marker here, a "= ?" in the update, and a parameter in the same
                    // position below.
                    sb.Append(", ?, ?  ) ");

                }
                else
                {
                    // The update sets the same columns in the same order as the insert lists them,
                    // then takes emp_code and year1 in the WHERE clause, so one parameter sequence
                    // fits both statements.
                    sb.Append(" Update TaxProjection Set  ");
                    sb.Append("  AllowList = ?, ExemptionList = ?");
                    sb.Append(", objPreviousJobSalary = ?, GrossSalary = ?, PreviousTotalAllow = ?, ActualTotalAllow = ?");
                    sb.Append(", ProjectedTotalAllow = ?, ExemptionTotalAllow = ?, HRAExemption = ?, AccommodationPerk = ?");
                    sb.Append(", HotelAccommodationPerk = ?, VehiclePerk = ?, Exemption = ?, LoanPerk = ?");
                    sb.Append(", CarExpenseByEmployer = ?, CarExpenseByEmployee = ?, RentPaidByEmployer = ?, SmallCar = ?");
                    sb.Append(", BigCar = ?, OtherVehicle = ?, ConcessionalTravelExpense = ?, SweeperExpense = ?");
                    sb.Append(", GasExpense = ?, TaxableLTA = ?, TaxableMedical = ?, TourTravelExpense = ?");
                    sb.Append(", TaxableFreeMeal = ?, CerimonialExpense = ?, CreditCardExpense = ?, ClubExpense = ?");
                    sb.Append(", GiftExpense = ?, MovableAssets = ?, TransferAssets = ?, StockOptions = ?");
                    sb.Append(", OtherBenifits = ?, PaidInLieu = ?, PTbyEmployer = ?, PTProjected = ?");
                    sb.Append(", PTActual = ?, PTTotal = ?, StandardDeduction = ?, GrossSalaryForNPS = ?");
                    sb.Append(", LossFromHouseProperty = ?, OtherInvestment = ?, PFProjected = ?, PFActual = ?");
                    sb.Append(", PFTotal = ?, NPSPFProjected = ?, NPSPFActual = ?, NPSPFTotal = ?");
                    sb.Append(", Investment = ?, ActualNPSPF = ?, sec80C = ?, sec80CCC = ?");
                    sb.Append(", sec80CCF = ?, sec80D = ?, sec80DD = ?, sec80DDB = ?");
                    sb.Append(", sec80DD1B = ?, sec80CCD1B_DT = ?, sec80CCD1B = ?, sec80E = ?");
                    sb.Append(", sec80GG = ?, sec80U = ?, sec80CCG = ?, sec80CCD2 = ?");
                    sb.Append(", sec80EE = ?, sec80G = ?, Rebate = ?, TDSOnOtherIncome = ?");
                    sb.Append(", TDSDeducted = ?, TDSRefund = ?, ReliefSec89 = ?");
                    sb.Append(", TaxableIncome = ?, MedicalSSR = ?, HousingLoan = ?, objIncomeTaxComp = ?, objTaxInfo = ? ");
                    sb.Append(", ExpenseList = ?, TransId = ?, CreatedDt = ?, TaxableSalary = ? ");
                    sb.Append(", TotalTaxPayableAmt = ?, BalanceTaxAmt = ?, SalaryMonth = ?, PType = ?, GradeId = ? ");
                    // year2 is overwritten on update, while year1 with emp_code picks the row.
                    // Saving a projection with a different year2 for the same year1 replaces the
                    // stored year2.
                    sb.Append(", TDSByEmployer = ?, Deduction6A = ?, MonthlyBalanceTax = ?, TDSRate = ?, LastPaid = ?, year2 = ? ");
                    sb.Append(", sec80TTA = ?, sec80TTB = ?, sec80EEA = ?, sec80EEB = ? ");
                    sb.Append(", sec80GGC = ?, TotalPerks = ?, AccommodationPerk_Leased = ? , ActualNPSPF_Cont_Add = ?  ");
                    sb.Append(", StockOptionQualified = ?, AdditionalAnnualAcce = ?, MadeOrDec = ?, LastMonthTDS = ?, hraNote = ? ");
                    sb.Append(", MonthlyAllowList =? , MonthlyDeductList = ? , MonthlyHRAExemption = ? ");
                    sb.Append(" , SlabwiseCalCNote = ? ");
                    sb.Append(", TaxOnIncome_Old = ? , TaxOnIncome_New = ? , TaxOnIncome_Var = ? ");
                    sb.Append(", LatestMonthYear = ? , TdsAsPerSalaryStructure = ? ");
                    sb.Append(" , GrossUp = ? , taxProjNotes = ? ");
                    sb.Append(" , sec80D_self = ? , sec80D_parent = ? ");
                    sb.Append(" , TaxCollectedAtSourceTCS = ? ");
                    // Every row with this emp_code and year1 is updated, and the returned count
                    // reflects how many there were.
                    sb.Append(" Where emp_code = ?  and year1 = ? ");
                }
                mCmd1.CommandText = sb.ToString();
                // Clearing is needed because the existence check left its two parameters on mCmd1.
                // Without it those two would bind first and shift every value of this statement by
                // two positions.
                mCmd1.Parameters.Clear();
                // A null or empty list is stored as DBNull, so reading it back gives a null list
                // rather than an empty one.
                if (obj.AllowList == null)
                {
                    mCmd1.Parameters.Add("@AllowList", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    if (obj.AllowList.Count == 0)
                    {
                        mCmd1.Parameters.Add("@AllowList", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters.Add("@AllowList", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.AllowList);
                    }
                }
                if (obj.ExemptionList == null)
                {
                    mCmd1.Parameters.Add("@ExemptionList", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    if (obj.ExemptionList.Count == 0)
                    {
                        mCmd1.Parameters.Add("@ExemptionList", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters.Add("@ExemptionList", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.ExemptionList);
                    }
                }
                // The previous-job object is stored as JSON whenever it is not null; unlike the
                // lists there is no emptiness test.
                if (obj.objPreviousJobSalary == null)
                {
                    mCmd1.Parameters.Add("@objPreviousJobSalary", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@objPreviousJobSalary", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.objPreviousJobSalary);
                }
                // From here each Add call lines up with one marker. GrossSalary, for example, is
                // the fourth column and the fourth parameter in both statements, after AllowList,
                // ExemptionList and objPreviousJobSalary.
                mCmd1.Parameters.Add("@GrossSalary", OleDbType.Double).Value = obj.GrossSalary;
                mCmd1.Parameters.Add("@PreviousTotalAllow", OleDbType.Double).Value = obj.PreviousTotalAllow;
                mCmd1.Parameters.Add("@ActualTotalAllow", OleDbType.Double).Value = obj.ActualTotalAllow;
                mCmd1.Parameters.Add("@ProjectedTotalAllow", OleDbType.Double).Value = obj.ProjectedTotalAllow;
                mCmd1.Parameters.Add("@ExemptionTotalAllow", OleDbType.Double).Value = obj.ExemptionTotalAllow;
                mCmd1.Parameters.Add("@HRAExemption", OleDbType.Double).Value = obj.HRAExemption;
                mCmd1.Parameters.Add("@AccommodationPerk", OleDbType.Double).Value = obj.AccommodationPerk;
                mCmd1.Parameters.Add("@HotelAccommodationPerk", OleDbType.Double).Value = obj.HotelAccommodationPerk;
                mCmd1.Parameters.Add("@VehiclePerk", OleDbType.Double).Value = obj.VehiclePerk;
                mCmd1.Parameters.Add("@Exemption", OleDbType.Double).Value = obj.Exemption;
                mCmd1.Parameters.Add("@LoanPerk", OleDbType.Double).Value = obj.LoanPerk;
                mCmd1.Parameters.Add("@CarExpenseByEmployer", OleDbType.Double).Value = obj.CarExpenseByEmployer;
                mCmd1.Parameters.Add("@CarExpenseByEmployee", OleDbType.Double).Value = obj.CarExpenseByEmployee;
                mCmd1.Parameters.Add("@RentPaidByEmployer", OleDbType.Double).Value = obj.RentPaidByEmployer;
                mCmd1.Parameters.Add("@SmallCar", OleDbType.Double).Value = obj.SmallCar;
                mCmd1.Parameters.Add("@BigCar", OleDbType.Double).Value = obj.BigCar;
                mCmd1.Parameters.Add("@OtherVehicle", OleDbType.Double).Value = obj.OtherVehicle;
                mCmd1.Parameters.Add("@ConcessionalTravelExpense", OleDbType.Double).Value = obj.ConcessionalTravelExpense;
                mCmd1.Parameters.Add("@SweeperExpense", OleDbType.Double).Value = obj.SweeperExpense;
                mCmd1.Parameters.Add("@GasExpense", OleDbType.Double).Value = obj.GasExpense;
                mCmd1.Parameters.Add("@TaxableLTA", OleDbType.Double).Value = obj.TaxableLTA;
                mCmd1.Parameters.Add("@TaxableMedical", OleDbType.Double).Value = obj.TaxableMedical;
                mCmd1.Parameters.Add("@TourTravelExpense", OleDbType.Double).Value = obj.TourTravelExpense;
                mCmd1.Parameters.Add("@TaxableFreeMeal", OleDbType.Double).Value = obj.TaxableFreeMeal;
                mCmd1.Parameters.Add("@CerimonialExpense", OleDbType.Double).Value = obj.CerimonialExpense;
                mCmd1.Parameters.Add("@CreditCardExpense", OleDbType.Double).Value = obj.CreditCardExpense;
                mCmd1.Parameters.Add("@ClubExpense", OleDbType.Double).Value = obj.ClubExpense;
                mCmd1.Parameters.Add("@GiftExpense", OleDbType.Double).Value = obj.GiftExpense;
                mCmd1.Parameters.Add("@MovableAssets", OleDbType.Double).Value = obj.MovableAssets;
                mCmd1.Parameters.Add("@TransferAssets", OleDbType.Double).Value = obj.TransferAssets;
                mCmd1.Parameters.Add("@StockOptions", OleDbType.Double).Value = obj.StockOptions;
                mCmd1.Parameters.Add("@OtherBenifits", OleDbType.Double).Value = obj.OtherBenifits;
                mCmd1.Parameters.Add("@PaidInLieu", OleDbType.Double).Value = obj.PaidInLieu;
                mCmd1.Parameters.Add("@PTbyEmployer", OleDbType.Double).Value = obj.PTbyEmployer;
                mCmd1.Parameters.Add("@PTProjected", OleDbType.Double).Value = obj.PTProjected;
                mCmd1.Parameters.Add("@PTActual", OleDbType.Double).Value = obj.PTActual;
                mCmd1.Parameters.Add("@PTTotal", OleDbType.Double).Value = obj.PTTotal;
                mCmd1.Parameters.Add("@StandardDeduction", OleDbType.Double).Value = obj.StandardDeduction;
                mCmd1.Parameters.Add("@GrossSalaryForNPS", OleDbType.Double).Value = obj.GrossSalaryForNPS;
                mCmd1.Parameters.Add("@LossFromHouseProperty", OleDbType.Double).Value = obj.LossFromHouseProperty;
                mCmd1.Parameters.Add("@OtherInvestment", OleDbType.Double).Value = obj.OtherInvestment;
                mCmd1.Parameters.Add("@PFProjected", OleDbType.Double).Value = obj.PFProjected;
                mCmd1.Parameters.Add("@PFActual", OleDbType.Double).Value = obj.PFActual;
                mCmd1.Parameters.Add("@PFTotal", OleDbType.Double).Value = obj.PFTotal;
                mCmd1.Parameters.Add("@NPSPFProjected", OleDbType.Double).Value = obj.NPSPFProjected;
                mCmd1.Parameters.Add("@NPSPFActual", OleDbType.Double).Value = obj.NPSPFActual;
                mCmd1.Parameters.Add("@NPSPFTotal", OleDbType.Double).Value = obj.NPSPFTotal;
                mCmd1.Parameters.Add("@Investment", OleDbType.Double).Value = obj.Investment;
                mCmd1.Parameters.Add("@ActualNPSPF", OleDbType.Double).Value = obj.ActualNPSPF;
                mCmd1.Parameters.Add("@sec80C", OleDbType.Double).Value = obj.sec80C;
                mCmd1.Parameters.Add("@sec80CCC", OleDbType.Double).Value = obj.sec80CCC;
                mCmd1.Parameters.Add("@sec80CCF", OleDbType.Double).Value = obj.sec80CCF;
                mCmd1.Parameters.Add("@sec80D", OleDbType.Double).Value = obj.sec80D;
                mCmd1.Parameters.Add("@sec80DD", OleDbType.Double).Value = obj.sec80DD;
                mCmd1.Parameters.Add("@sec80DDB", OleDbType.Double).Value = obj.sec80DDB;
                mCmd1.Parameters.Add("@sec80DD1B", OleDbType.Double).Value = obj.sec80DD1B;
                mCmd1.Parameters.Add("@sec80CCD1B_DT", OleDbType.Double).Value = obj.sec80CCD1B_DT;
                mCmd1.Parameters.Add("@sec80CCD1B", OleDbType.Double).Value = obj.sec80CCD1B;
                mCmd1.Parameters.Add("@sec80E", OleDbType.Double).Value = obj.sec80E;
                mCmd1.Parameters.Add("@sec80GG", OleDbType.Double).Value = obj.sec80GG;
                mCmd1.Parameters.Add("@sec80U", OleDbType.Double).Value = obj.sec80U;
                mCmd1.Parameters.Add("@sec80CCG", OleDbType.Double).Value = obj.sec80CCG;
                mCmd1.Parameters.Add("@sec80CCD2", OleDbType.Double).Value = obj.sec80CCD2;
                mCmd1.Parameters.Add("@sec80EE", OleDbType.Double).Value = obj.sec80EE;
                mCmd1.Parameters.Add("@sec80G", OleDbType.Double).Value = obj.sec80G;
                mCmd1.Parameters.Add("@Rebate", OleDbType.Double).Value = obj.Rebate;
                mCmd1.Parameters.Add("@TDSOnOtherIncome", OleDbType.Double).Value = obj.TDSOnOtherIncome;
                mCmd1.Parameters.Add("@TDSDeducted", OleDbType.Double).Value = obj.TDSDeducted;
                mCmd1.Parameters.Add("@TDSRefund", OleDbType.Double).Value = obj.TDSRefund;
                mCmd1.Parameters.Add("@ReliefSec89", OleDbType.Double).Value = obj.ReliefSec89;
                mCmd1.Parameters.Add("@TaxableIncome", OleDbType.Double).Value = obj.TaxableIncome;
                mCmd1.Parameters.Add("@MedicalSSR", OleDbType.Double).Value = obj.MedicalSSR;
                mCmd1.Parameters.Add("@HousingLoan", OleDbType.Double).Value = obj.HousingLoan;
                if (obj.objIncomeTaxComp == null)
                {
                    mCmd1.Parameters.Add("@objIncomeTaxComp", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@objIncomeTaxComp", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.objIncomeTaxComp);
                }
                if (obj.objTaxInfo == null)
                {
                    mCmd1.Parameters.Add("@objTaxInfo", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@objTaxInfo", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.objTaxInfo);
                }
                if (obj.ExpenseList == null)
                {
                    mCmd1.Parameters.Add("@ExpenseList", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@ExpenseList", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.ExpenseList);
                }
                // TransId is added first without a value and filled below, because its value
                // depends on the empty-string test.
                mCmd1.Parameters.Add("@TransId", OleDbType.VarChar);
                mCmd1.Parameters["@TransId"].IsNullable = true;
                // Only an empty string becomes DBNull; a null TransId is passed as is.
                if (obj.TransId == string.Empty)
                {
                    mCmd1.Parameters["@TransId"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@TransId"].Value = obj.TransId;
                }
                // CreatedDt is always written as DBNull, on insert and on update alike.
                mCmd1.Parameters.Add("@CreatedDt", OleDbType.Date);
                mCmd1.Parameters["@CreatedDt"].IsNullable = true;
                mCmd1.Parameters["@CreatedDt"].Value = DBNull.Value;
                mCmd1.Parameters.Add("@TaxableSalary", OleDbType.Double).Value = obj.TaxableSalary;
                mCmd1.Parameters.Add("@TotalTaxPayableAmt", OleDbType.Double).Value = obj.TotalTaxPayableAmt;
                mCmd1.Parameters.Add("@BalanceTaxAmt", OleDbType.Double).Value = obj.BalanceTaxAmt;
                mCmd1.Parameters.Add("@SalaryMonth", OleDbType.Integer).Value = obj.SalaryMonth;
                mCmd1.Parameters.Add("@PType", OleDbType.VarChar).Value = obj.PType;
                mCmd1.Parameters.Add("@GradeId", OleDbType.VarChar).Value = obj.GradeId;
                mCmd1.Parameters.Add("@TDSByEmployer", OleDbType.Double).Value = obj.TDSByEmployer;
                mCmd1.Parameters.Add("@Deduction6A", OleDbType.Double).Value = obj.Deduction6A;
                mCmd1.Parameters.Add("@MonthlyBalanceTax", OleDbType.Double).Value = obj.MonthlyBalanceTax;
                // This reads objIncomeTaxComp without a null check, unlike the JSON field above. A
                // null comp throws here and the save returns -1.
                mCmd1.Parameters.Add("@TDSRate", OleDbType.Double).Value = obj.objIncomeTaxComp.LastTaxRate;
                mCmd1.Parameters.Add("@LastPaid", OleDbType.Double).Value = obj.LastPaid;
                // year2 sits at this position in both statements: as the year2 column in the
                // insert and as "year2 = ?" in the update.
                mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = obj.year2;
                mCmd1.Parameters.Add("@sec80TTA", OleDbType.Double).Value = obj.sec80TTA;
                mCmd1.Parameters.Add("@sec80TTB", OleDbType.Double).Value = obj.sec80TTB;
                mCmd1.Parameters.Add("@sec80EEA", OleDbType.Double).Value = obj.sec80EEA;
                mCmd1.Parameters.Add("@sec80EEB", OleDbType.Double).Value = obj.sec80EEB;
                mCmd1.Parameters.Add("@sec80GGC", OleDbType.Double).Value = obj.sec80GGC;
                mCmd1.Parameters.Add("@TotalPerks", OleDbType.Double).Value = obj.TotalPerks;
                mCmd1.Parameters.Add("@AccommodationPerk_Leased", OleDbType.Double).Value = obj.AccommodationPerk_Leased;
                mCmd1.Parameters.Add("@ActualNPSPF_Cont_Add", OleDbType.Double).Value = obj.ActualNPSPF_Cont_Add;
                mCmd1.Parameters.Add("@StockOptionQualified", OleDbType.Double).Value = obj.StockOptionQualified;
                mCmd1.Parameters.Add("@AdditionalAnnualAcce", OleDbType.Double).Value = obj.AdditionalAnnualAcce;
                mCmd1.Parameters.Add("@MadeOrDec", OleDbType.VarChar).Value = obj.MadeOrDec;
                mCmd1.Parameters.Add("@LastMonthTDS", OleDbType.Double).Value = obj.LastMonthTDS;
                mCmd1.Parameters.Add("@hraNote", OleDbType.VarChar);
                mCmd1.Parameters["@hraNote"].IsNullable = true;
                // hraNote follows the TransId rule: an empty string is stored as DBNull, while a
                // null one is passed as it is.
                if (obj.hraNote == string.Empty)
                {
                    mCmd1.Parameters["@hraNote"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@hraNote"].Value = obj.hraNote;
                }
                if (obj.MonthlyAllowList == null)
                {
                    mCmd1.Parameters.Add("@MonthlyAllowList", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    if (obj.MonthlyAllowList.Count == 0)
                    {
                        mCmd1.Parameters.Add("@MonthlyAllowList", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters.Add("@MonthlyAllowList", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.MonthlyAllowList);
                    }
                }
                if (obj.MonthlyDeductList == null)
                {
                    mCmd1.Parameters.Add("@MonthlyDeductList", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    if (obj.MonthlyDeductList.Count == 0)
                    {
                        mCmd1.Parameters.Add("@MonthlyDeductList", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters.Add("@MonthlyDeductList", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.MonthlyDeductList);
                    }
                }
                // This list has no emptiness test, so an empty list is serialised as "[]" and
                // stored, whereas the other lists store DBNull when empty. Reading it back gives
                // an empty list, not null.
                if (obj.MonthlyHRAExemptionList == null)
                {
                    mCmd1.Parameters.Add("@MonthlyHRAExemption", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@MonthlyHRAExemption", OleDbType.VarChar).Value = JsonConvert.SerializeObject(obj.MonthlyHRAExemptionList);
                }
                mCmd1.Parameters.Add("@SlabwiseCalCNote", OleDbType.VarChar);
                mCmd1.Parameters["@SlabwiseCalCNote"].IsNullable = true;
                // The slab note comes from objIncomeTaxComp rather than from the projection
                // itself; an empty note is stored as DBNull.
                if (obj.objIncomeTaxComp.SlabwiseCalCNote == string.Empty)
                {
                    mCmd1.Parameters["@SlabwiseCalCNote"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@SlabwiseCalCNote"].Value = obj.objIncomeTaxComp.SlabwiseCalCNote;
                }
                mCmd1.Parameters.Add("@TaxOnIncome_Old", OleDbType.Double).Value = obj.TaxOnIncome_Old;
                mCmd1.Parameters.Add("@TaxOnIncome_New", OleDbType.Double).Value = obj.TaxOnIncome_New;
                mCmd1.Parameters.Add("@TaxOnIncome_Var", OleDbType.Double).Value = obj.TaxOnIncome_Var;
                mCmd1.Parameters.Add("@LatestMonthYear", OleDbType.Integer).Value = obj.LatestMonthYear;
                mCmd1.Parameters.Add("@TdsAsPerSalaryStructure", OleDbType.Double).Value = obj.TdsAsPerSalaryStructure;
                mCmd1.Parameters.Add("@GrossUp", OleDbType.Double).Value = obj.GrossUp;
                // taxProjNotes becomes DBNull only when null; an empty string is written as it is,
                // unlike TransId and hraNote.
                if (obj.taxProjNotes == null)
                {
                    mCmd1.Parameters.Add("@taxProjNotes", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@taxProjNotes", OleDbType.VarChar).Value = obj.taxProjNotes;
                }

                mCmd1.Parameters.Add("@sec80D_self", OleDbType.Double).Value = obj.sec80D_self;
                mCmd1.Parameters.Add("@sec80D_parent", OleDbType.Double).Value = obj.sec80D_parent;
                mCmd1.Parameters.Add("@TaxCollectedAtSourceTCS", OleDbType.Double).Value = obj.TaxCollectedAtSourceTCS;
                // These two must stay the last parameters, matching the position of emp_code and
                // year1 in both statements.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = obj.year1;
                // On success the caller gets ExecNonQuery's count. Any exception above,
                // serialisation included, ends in the catch and a return of -1.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return -1;
            }
        }

        /// <summary>
        /// CheckTaxProjectExist
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <returns></returns>
        public bool CheckTaxProjectExist(int emp_code, int year1, int year2)
        {
            // The command and builder are set up outside the try block, so a failure here reaches
            // the caller instead of producing false.
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            bool exist = false;
            try
            {
                sb = new StringBuilder();
                sb.Append(" Select emp_code FROM TaxProjection ");
                sb.Append(" WHERE 1=1 AND emp_code = ? ");
                sb.Append(" AND year1 = ?");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                // The result goes into the shared dr field, so this check must not run while
                // another method of the same instance is still reading from dr.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // HasRows is enough: one or more matching rows give true, and no row
                        // content is read.
                        exist = true;
                    }
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not check TaxProject Exist.", e, clsType, ExceptionType.BussinessLogicException);
                // A failure returns false, the same as no row, so Save treats a failed check as a
                // new record.
                return false;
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
                // Clearing the shared builder in finally empties sb for the caller as well; Save
                // starts appending to that builder straight after this call returns.
                sb.Clear();
            }
            return exist;
        }

        /// <summary>
        /// GetList
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <param name="SessionId"></param>
        /// <param name="showLeftEmp"></param>
        /// <param name="LastProcessedDate"></param>
        /// <param name="fromDt"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public List<TaxProjection> GetList(DraroTro.BO.StandardFilters objStandardFilters, int year1, int year2, string SessionId, bool showLeftEmp
            , DateTime LastProcessedDate, DateTime fromDt, bool notIncludeNotProcessedMonthEmp, bool ShowTaxableEmp, ref string errMsg, bool CurrentEmpWithPAN = false,
            bool EmpWithoutPAN = false, bool currentLiveEmp = false, bool currentShowLeft = false, bool newLiveEmp = false, bool newLeftEmp = false, string[] monthArr = null,
            bool showAdharPanNotLink = false)
        {
            try
            {
                // The SalaryMonthDB instance is created before any query, so an error while
                // constructing it ends the call with null before the delete runs.
                SalaryMonthDB objSalaryMonthDB = null;
                // The SalaryMonthDB instance is only used to resolve month date ranges for the
                // newLeftEmp filter.
                if (genrateTaxforHRMS)
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode, dbType);
                }
                else
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                }
                //Delete Professional info from TaxProjection
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Removes any stored projection for employees marked as professionals before
                // listing. This runs on every call, and it is not undone if the later read fails.
                sb.Append(" DELETE FROM TaxProjection WHERE emp_code IN(");
                sb.Append(" SELECT emp_code FROM empinfo WHERE IsProfessional = 'Y' ");
                sb.Append(") ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The delete's row count is ignored; the listing continues whether or not anything
                // was removed.
                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                // Parameters are cleared again so the listing starts from an empty set, which
                // makes the year parameters below the first ones bound.
                mCmd1.Parameters.Clear();


                TaxProjection objTax = null;
                List<TaxProjection> objList = null;
                // errMsg is reset only after the delete has run; on any exception the catch stores
                // the exception message in it instead.
                errMsg = string.Empty;
                // The same builder is cleared and reused for the listing, so the delete text does
                // not carry over into the SELECT.
                sb.Clear();
                sb.Append(" SELECT  ");
                sb.Append(" TaxProjection.emp_code,year1,year2,AllowList, ");
                sb.Append(" ExemptionList,objPreviousJobSalary,GrossSalary,PreviousTotalAllow, ");
                sb.Append(" ActualTotalAllow,ProjectedTotalAllow,ExemptionTotalAllow,HRAExemption, ");
                sb.Append(" AccommodationPerk,HotelAccommodationPerk,VehiclePerk,Exemption, ");
                sb.Append(" LoanPerk,CarExpenseByEmployer,CarExpenseByEmployee,RentPaidByEmployer, ");
                sb.Append(" SmallCar,BigCar,OtherVehicle,ConcessionalTravelExpense, ");
                sb.Append(" SweeperExpense,GasExpense,TaxableLTA,TaxableMedical, ");
                sb.Append(" TourTravelExpense,TaxableFreeMeal,CerimonialExpense,CreditCardExpense, ");
                sb.Append(" ClubExpense,GiftExpense,MovableAssets,TransferAssets, ");
                sb.Append(" StockOptions,OtherBenifits,PaidInLieu,PTbyEmployer, ");
                sb.Append(" PTProjected,PTActual,PTTotal,StandardDeduction, ");
                sb.Append(" GrossSalaryForNPS,LossFromHouseProperty,OtherInvestment,PFProjected, ");
                sb.Append(" PFActual,PFTotal,NPSPFProjected,NPSPFActual, ");
                sb.Append(" NPSPFTotal,Investment,ActualNPSPF,sec80C, ");
                sb.Append(" sec80CCC,sec80CCF,sec80D,sec80DD, ");
                sb.Append(" sec80DDB,sec80DD1B,sec80CCD1B_DT,sec80CCD1B, ");
                sb.Append(" sec80E,sec80GG,sec80U,sec80CCG, ");
                sb.Append(" sec80CCD2,sec80EE,sec80G,Rebate, ");
                sb.Append(" TDSOnOtherIncome,TDSDeducted,TDSRefund,ReliefSec89, ");
                sb.Append(" TaxableIncome,MedicalSSR,HousingLoan, TaxableSalary, ");
                // Pan_no_new is read from empuserlogin in its stored form and decoded row by row
                // below.
                sb.Append(" objIncomeTaxComp, objTaxInfo, ExpenseList, emp_t_code, emp_name, empuserlogin.Pan_no_new, empinfo.Email, AltEmailId, ");
                sb.Append(" TaxProjection.CreatedDt, TaxProjection.TransId, ");
                sb.Append(" TotalTaxPayableAmt, BalanceTaxAmt, SalaryMonth, PType, TaxProjection.GradeId, ");
                sb.Append(" TDSByEmployer, Deduction6A, MonthlyBalanceTax, TaxProjection.TDSRate, LastPaid, ");
                sb.Append(" sec80TTA, sec80TTB, sec80EEA, sec80EEB, sec80GGC, TaxRegime_2021,Taxregime_2122, TotalPerks, ");
                sb.Append(" AccommodationPerk_Leased, ActualNPSPF_Cont_Add, StockOptionQualified,  ");
                sb.Append(" AdditionalAnnualAcce,MadeOrDec, LastMonthTDS, hraNote, ");
                sb.Append(" Taxregime_2223, Taxregime_2324, ");
                sb.Append(" user_info.CompId, user_info.com_name, ");
                sb.Append(" empinfo.gr_code, empinfo.br_code, DesigName ");
                sb.Append(" ,empuserlogin.IsAdharPanLink,Rebate ");
                sb.Append(" , TaxOnIncome_Old , TaxOnIncome_New , TaxOnIncome_Var , GrossUp ");
                sb.Append(" , empuserlogin.Taxregime_2425 ");
                sb.Append(" , isnull(LatestMonthYear, 0) as LatestMonthYear ");
                sb.Append(" , isnull(TdsAsPerSalaryStructure, 0) as TdsAsPerSalaryStructure ");
                sb.Append(" , taxProjNotes ");
                sb.Append(" , isnull(sec80D_self , 0) as sec80D_self,  isnull(sec80D_parent, 0) as sec80D_parent ");
                sb.Append(" , TaxCollectedAtSourceTCS ");
                sb.Append(" , empuserlogin.Taxregime_2526 ");
                sb.Append(" , empuserlogin.Taxregime_2627 ");
                sb.Append(" FROM TaxProjection ");
                // Inner joins mean a projection is listed only when its employee has empinfo,
                // empuserlogin and user_info rows. desigmaster is a left join, so a missing
                // designation yields an empty DesigName instead of dropping the row.
                sb.Append(" inner join empinfo on TaxProjection.emp_code = empinfo.emp_code ");
                sb.Append(" inner join empuserlogin on TaxProjection.emp_code = empuserlogin.emp_code ");
                sb.Append(" inner join user_info on empinfo.compid=user_info.CompId ");
                sb.Append(" left join desigmaster on empinfo.desigid= desigmaster.desigid ");
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // The year parameters are added here, before any filter parameters, because their
                // markers come first in the SQL.
                sb.Append(" AND year1 >= ? AND year2 <= ? ");
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                //EMP LEFT
                if (currentShowLeft & currentLiveEmp)
                {
                    // Combined case: employees who left between fromDt and yesterday, or who are
                    // still on the rolls today and joined by the last day of year2's month.
                    sb.Append(" AND  ((do_left >= ? and do_left <= ? ) OR ( do_left >= ? and do_join <= ?))");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = fromDt;
                    // The upper leaving bound is yesterday, and the live half starts from today,
                    // so an employee whose do_left is today falls in the live half.
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = DateTime.Now.Date.AddDays(-1);
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = DateTime.Now.Date;
                    mCmd1.Parameters.Add("@do_left6", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(year2);
                }
                else if (currentShowLeft)
                {
                    sb.Append(" AND  do_left >= ? and do_left <= ? ");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = fromDt;
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = DateTime.Now.Date.AddDays(-1);
                }
                else if (currentLiveEmp)
                {

                    sb.Append(" AND ( do_left >= ? and do_join <= ?) ");
                    // Only the order of these two Add calls counts: today fills the do_left marker
                    // and the month end fills the do_join marker.
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = DateTime.Now.Date;
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(year2);
                }
                else if (newLiveEmp)
                {


                    // Includes employees still on the rolls after year2's month end, or who left
                    // between fromDt and that month end, and who joined by then.
                    sb.Append(" and (do_left >= ? or (do_left <= ? and do_left >= ? ) ) and do_join <= ? ");
                    // The month end fills three of the four markers and fromDt the lower leaving
                    // bound; the four Add calls follow the markers from left to right.
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(year2);
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(year2);
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = fromDt;
                    mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(year2);
                }
                else if (newLeftEmp)
                {
                    // One "left in this month" range per selected month, joined with OR. monthArr
                    // must not be null when newLeftEmp is set.
                    if (monthArr.Length > 0)
                    {
                        // An empty monthArr skips this block, and newLeftEmp then applies no
                        // leaving-date condition at all.
                        int counter = 1;
                        sb.Append(" and (");
                        foreach (var porocess in monthArr)
                        {
                            if (counter > 1)
                            {
                                sb.Append(" OR ");
                            }
                            // Each range puts the upper bound first, so the month's end date must
                            // be added before its start date.
                            sb.Append(" ( do_left <= ? and do_left >= ? ) ");
                            // Each month entry must be numeric text; a non-numeric entry throws,
                            // and the whole call returns null.
                            int data = Convert.ToInt32(porocess);
                            int year = year1;
                            // Months 1 to 3 are taken from year2 and all others from year1, so for
                            // a year running from month 4 to month 3, month 2 resolves to the
                            // later year.
                            if (data >= 1 && data <= 3)
                            {
                                year = year2;
                            }
                            // The month goes in as a byte and the year as the year part of year1
                            // or year2.
                            DraroTro.BO.Salary.SalaryMonth monthPeriod = objSalaryMonthDB.GetItem(Convert.ToByte(porocess), CommonFunctions.GetYearFromMnthYear(year));
                            // A configured salary month supplies its own date range. Otherwise the
                            // calendar month is used, built from the year and the month number.
                            if (monthPeriod != null)
                            {
                                mCmd1.Parameters.Add("@monthLeft1" + counter, OleDbType.Date).Value = monthPeriod.DtTo1;
                                mCmd1.Parameters.Add("@monthLeft2" + counter, OleDbType.Date).Value = monthPeriod.DtFrom1;
                            }
                            else
                            {
                                // newMonthYear puts the two-digit month after the year, e.g. the
                                // year part followed by "02" for month 2, and that number is what
                                // GetStartDateOfMonth receives.
                                string newMonthYear = CommonFunctions.GetYearFromMnthYear(year).ToString() + data.ToString("00");
                                mCmd1.Parameters.Add("@monthLeft1" + counter, OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(data, CommonFunctions.GetYearFromMnthYear(year));
                                mCmd1.Parameters.Add("@monthLeft2" + counter, OleDbType.Date).Value = CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(newMonthYear));
                            }
                            // counter keeps the parameter names distinct and decides when OR is
                            // written; binding still follows only the order of the Add calls.
                            counter++;
                        }
                        sb.Append(" ) ");
                    }

                }
                else
                {
                    // BuildCurrentEmpCond takes mCmd1 by reference, so any parameters it adds land
                    // after the year parameters, in line with where its text sits in the SQL.
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters.EmpFromDate, objStandardFilters.EmpToDate,
                    SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "", false, false));
                }
                // Keeps only employees with attendance in the year1 to year2 month range.
                if (notIncludeNotProcessedMonthEmp && year1 > 0 && year2 > 0)
                {
                    sb.Append(" AND empinfo.emp_code IN(");
                    sb.Append(" SELECT emp_code FROM atten WHERE mnth_year >= ? AND mnth_year <= ? ");
                    sb.Append(") ");
                    // These two follow every date parameter above, matching the position of the
                    // subquery in the text.
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = year1;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = year2;
                }
                if (ShowTaxableEmp)
                {
                    // With ShowTaxableEmp, rows whose stored tax payable is zero or negative are
                    // dropped.
                    sb.Append(" AND TotalTaxPayableAmt > 0 ");
                }
                // A non-empty SessionId limits rows to those saved under that TransId.
                if (SessionId != string.Empty)
                {
                    sb.Append(" AND TransId = ? ");
                    // The TransId parameter is added last because its marker is the last one in
                    // the text.
                    mCmd1.Parameters.Add("@TransId", OleDbType.VarChar).Value = SessionId;
                }
                // The database-side Aadhaar link filter applies only when neither PAN option is
                // chosen. With a PAN option it is applied in memory further down instead.
                if (showAdharPanNotLink && !CurrentEmpWithPAN && !EmpWithoutPAN)
                {
                    sb.Append(" AND EmpUserLogin.IsAdharPanLink = 0 ");
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so a query with no matches
                        // returns null rather than an empty list.
                        objList = new List<TaxProjection>();
                        while (dr.Read())
                        {
                            objTax = new TaxProjection();
                            objTax.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"].ToString()));
                            objTax.year1 = Convert.ToInt32(Conversion.Val(dr["year1"].ToString()));
                            objTax.year2 = Convert.ToInt32(Conversion.Val(dr["year2"].ToString()));
                            // DBNull reads as an empty string, which deserialises to null. Lists
                            // saved as DBNull therefore come back null.
                            objTax.AllowList = JsonConvert.DeserializeObject<List<HeadList>>(Convert.ToString(dr["AllowList"]));
                            objTax.ExemptionList = JsonConvert.DeserializeObject<List<HeadList>>(Convert.ToString(dr["ExemptionList"]));
                            objTax.objPreviousJobSalary = JsonConvert.DeserializeObject<PreviousJobSalary>(Convert.ToString(dr["objPreviousJobSalary"]));
                            objTax.GrossSalary = Conversion.Val(dr["GrossSalary"].ToString());
                            objTax.PreviousTotalAllow = Conversion.Val(dr["PreviousTotalAllow"].ToString());
                            objTax.ActualTotalAllow = Conversion.Val(dr["ActualTotalAllow"].ToString());
                            objTax.ProjectedTotalAllow = Conversion.Val(dr["ProjectedTotalAllow"].ToString());
                            objTax.ExemptionTotalAllow = Conversion.Val(dr["ExemptionTotalAllow"].ToString());
                            objTax.HRAExemption = Conversion.Val(dr["HRAExemption"].ToString());
                            objTax.AccommodationPerk = Conversion.Val(dr["AccommodationPerk"].ToString());
                            objTax.HotelAccommodationPerk = Conversion.Val(dr["HotelAccommodationPerk"].ToString());
                            objTax.VehiclePerk = Conversion.Val(dr["VehiclePerk"].ToString());
                            objTax.Exemption = Conversion.Val(dr["Exemption"].ToString());
                            objTax.LoanPerk = Conversion.Val(dr["LoanPerk"].ToString());
                            objTax.CarExpenseByEmployer = Conversion.Val(dr["CarExpenseByEmployer"].ToString());
                            objTax.CarExpenseByEmployee = Conversion.Val(dr["CarExpenseByEmployee"].ToString());
                            objTax.RentPaidByEmployer = Conversion.Val(dr["RentPaidByEmployer"].ToString());
                            objTax.SmallCar = Conversion.Val(dr["SmallCar"].ToString());
                            objTax.BigCar = Conversion.Val(dr["BigCar"].ToString());
                            objTax.OtherVehicle = Conversion.Val(dr["OtherVehicle"].ToString());
                            objTax.ConcessionalTravelExpense = Conversion.Val(dr["ConcessionalTravelExpense"].ToString());
                            objTax.SweeperExpense = Conversion.Val(dr["SweeperExpense"].ToString());
                            objTax.GasExpense = Conversion.Val(dr["GasExpense"].ToString());
                            objTax.TaxableLTA = Conversion.Val(dr["TaxableLTA"].ToString());
                            objTax.TaxableMedical = Conversion.Val(dr["TaxableMedical"].ToString());
                            objTax.TourTravelExpense = Conversion.Val(dr["TourTravelExpense"].ToString());
                            objTax.TaxableFreeMeal = Conversion.Val(dr["TaxableFreeMeal"].ToString());
                            objTax.CerimonialExpense = Conversion.Val(dr["CerimonialExpense"].ToString());
                            objTax.CreditCardExpense = Conversion.Val(dr["CreditCardExpense"].ToString());
                            objTax.ClubExpense = Conversion.Val(dr["ClubExpense"].ToString());
                            objTax.GiftExpense = Conversion.Val(dr["GiftExpense"].ToString());
                            objTax.MovableAssets = Conversion.Val(dr["MovableAssets"].ToString());
                            objTax.TransferAssets = Conversion.Val(dr["TransferAssets"].ToString());
                            objTax.StockOptions = Conversion.Val(dr["StockOptions"].ToString());
                            objTax.OtherBenifits = Conversion.Val(dr["OtherBenifits"].ToString());
                            objTax.PaidInLieu = Conversion.Val(dr["PaidInLieu"].ToString());
                            objTax.PTbyEmployer = Conversion.Val(dr["PTbyEmployer"].ToString());
                            objTax.PTProjected = Conversion.Val(dr["PTProjected"].ToString());
                            objTax.PTActual = Conversion.Val(dr["PTActual"].ToString());
                            objTax.PTTotal = Conversion.Val(dr["PTTotal"].ToString());
                            objTax.StandardDeduction = Conversion.Val(dr["StandardDeduction"].ToString());
                            objTax.GrossSalaryForNPS = Conversion.Val(dr["GrossSalaryForNPS"].ToString());
                            objTax.LossFromHouseProperty = Conversion.Val(dr["LossFromHouseProperty"].ToString());
                            objTax.OtherInvestment = Conversion.Val(dr["OtherInvestment"].ToString());
                            objTax.PFProjected = Conversion.Val(dr["PFProjected"].ToString());
                            objTax.PFActual = Conversion.Val(dr["PFActual"].ToString());
                            objTax.PFTotal = Conversion.Val(dr["PFTotal"].ToString());
                            objTax.NPSPFProjected = Conversion.Val(dr["NPSPFProjected"].ToString());
                            objTax.NPSPFActual = Conversion.Val(dr["NPSPFActual"].ToString());
                            objTax.NPSPFTotal = Conversion.Val(dr["NPSPFTotal"].ToString());
                            objTax.Investment = Conversion.Val(dr["Investment"].ToString());
                            objTax.ActualNPSPF = Conversion.Val(dr["ActualNPSPF"].ToString());
                            objTax.sec80C = Conversion.Val(dr["sec80C"].ToString());
                            objTax.sec80CCC = Conversion.Val(dr["sec80CCC"].ToString());
                            objTax.sec80CCF = Conversion.Val(dr["sec80CCF"].ToString());
                            objTax.sec80D = Conversion.Val(dr["sec80D"].ToString());
                            objTax.sec80DD = Conversion.Val(dr["sec80DD"].ToString());
                            objTax.sec80DDB = Conversion.Val(dr["sec80DDB"].ToString());
                            objTax.sec80DD1B = Conversion.Val(dr["sec80DD1B"].ToString());
                            objTax.sec80CCD1B_DT = Conversion.Val(dr["sec80CCD1B_DT"].ToString());
                            objTax.sec80CCD1B = Conversion.Val(dr["sec80CCD1B"].ToString());
                            objTax.sec80E = Conversion.Val(dr["sec80E"].ToString());
                            objTax.sec80GG = Conversion.Val(dr["sec80GG"].ToString());
                            objTax.sec80U = Conversion.Val(dr["sec80U"].ToString());
                            objTax.sec80CCG = Conversion.Val(dr["sec80CCG"].ToString());
                            objTax.sec80CCD2 = Conversion.Val(dr["sec80CCD2"].ToString());
                            objTax.sec80EE = Conversion.Val(dr["sec80EE"].ToString());
                            objTax.sec80G = Conversion.Val(dr["sec80G"].ToString());
                            objTax.Rebate = Conversion.Val(dr["Rebate"].ToString());
                            objTax.TDSOnOtherIncome = Conversion.Val(dr["TDSOnOtherIncome"].ToString());
                            objTax.TDSDeducted = Conversion.Val(dr["TDSDeducted"].ToString());
                            objTax.TDSRefund = Conversion.Val(dr["TDSRefund"].ToString());
                            objTax.ReliefSec89 = Conversion.Val(dr["ReliefSec89"].ToString());
                            objTax.TaxableIncome = Conversion.Val(dr["TaxableIncome"].ToString());
                            objTax.TaxableSalary = Conversion.Val(dr["TaxableSalary"].ToString());
                            objTax.MedicalSSR = Conversion.Val(dr["MedicalSSR"].ToString());
                            objTax.HousingLoan = Conversion.Val(dr["HousingLoan"].ToString());
                            objTax.objIncomeTaxComp = JsonConvert.DeserializeObject<IncomeTaxComp>(Convert.ToString(dr["objIncomeTaxComp"]));
                            objTax.objTaxInfo = JsonConvert.DeserializeObject<TaxInfo>(Convert.ToString(dr["objTaxInfo"]));
                            objTax.ExpenseList = JsonConvert.DeserializeObject<List<Expenses>>(Convert.ToString(dr["ExpenseList"]));
                            objTax.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"].ToString()));
                            objTax.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objTax.objEmployee.emp_name = Convert.ToString(dr["emp_name"]);
                            // PAN is stored encoded and decoded here with a fixed key, so the PAN
                            // filters below compare plain values.
                            objTax.objEmployee.Pan_no_new = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"]), 27);
                            objTax.objEmployee.Email = Convert.ToString(dr["Email"]);
                            objTax.objEmployee.AltEmailID = Convert.ToString(dr["AltEmailId"]);
                            // Convert.ToByte throws for a value above 255 or below 0, which would
                            // also end the call with null.
                            objTax.objEmployee.Taxregime_2021 = Convert.ToByte(Conversion.Val(dr["Taxregime_2021"].ToString()));
                            objTax.objEmployee.Taxregime_2122 = Convert.ToByte(Conversion.Val(dr["Taxregime_2122"].ToString()));
                            objTax.objEmployee.Taxregime_2223 = Convert.ToByte(Conversion.Val(dr["Taxregime_2223"].ToString()));
                            objTax.objEmployee.Taxregime_2324 = Convert.ToByte(Conversion.Val(dr["Taxregime_2324"].ToString()));
                            objTax.objEmployee.Compid = Convert.ToInt32(Conversion.Val(dr["Compid"].ToString()));
                            objTax.objEmployee.Company_name = Convert.ToString(dr["com_name"]);
                            objTax.objEmployee.DesigName = Convert.ToString(dr["DesigName"]);
                            objTax.objEmployee.br_code = Convert.ToString(dr["br_code"]);
                            objTax.objEmployee.gr_code = Convert.ToString(dr["gr_code"]);
                            objTax.objEmployee.IsAdharPanLink = Convert.ToByte(Conversion.Val(dr["IsAdharPanLink"].ToString()));

                            objTax.objIncomeTaxComp = JsonConvert.DeserializeObject<IncomeTaxComp>(Convert.ToString(dr["objIncomeTaxComp"]));

                            objTax.TransId = Convert.ToString(dr["TransId"]);
                            // CreatedDt is set only for a non-null value. Save always writes
                            // DBNull, so rows saved through Save leave CreatedDt at the
                            // TaxProjection default.
                            if (!(dr["CreatedDt"] == DBNull.Value))
                            {
                                objTax.CreatedDt = Convert.ToDateTime(dr["CreatedDt"]);
                            }
                            objTax.TotalTaxPayableAmt = Conversion.Val(dr["TotalTaxPayableAmt"].ToString());
                            objTax.BalanceTaxAmt = Conversion.Val(dr["BalanceTaxAmt"].ToString());
                            objTax.SalaryMonth = Convert.ToInt32(Conversion.Val(dr["SalaryMonth"].ToString()));
                            objTax.PType = Convert.ToString(dr["PType"]);
                            // GradeId is converted directly, not through Val, so a DBNull GradeId
                            // throws and the whole call returns null.
                            objTax.GradeId = Convert.ToInt32(dr["GradeId"]);
                            objTax.TDSByEmployer = Conversion.Val(dr["TDSByEmployer"].ToString());
                            objTax.Deduction6A = Conversion.Val(dr["Deduction6A"].ToString());
                            objTax.MonthlyBalanceTax = Conversion.Val(dr["MonthlyBalanceTax"].ToString());
                            objTax.TDSRate = Conversion.Val(dr["TDSRate"].ToString());
                            objTax.LastPaid = Conversion.Val(dr["LastPaid"].ToString());
                            objTax.sec80TTA = Conversion.Val(dr["sec80TTA"].ToString());
                            objTax.sec80TTB = Conversion.Val(dr["sec80TTB"].ToString());
                            objTax.sec80EEA = Conversion.Val(dr["sec80EEA"].ToString());
                            objTax.sec80EEB = Conversion.Val(dr["sec80EEB"].ToString());
                            objTax.sec80GGC = Conversion.Val(dr["sec80GGC"].ToString());
                            objTax.TotalPerks = Conversion.Val(dr["TotalPerks"].ToString());
                            objTax.AccommodationPerk_Leased = Conversion.Val(dr["AccommodationPerk_Leased"].ToString());
                            objTax.ActualNPSPF_Cont_Add = Conversion.Val(dr["ActualNPSPF_Cont_Add"].ToString());
                            objTax.StockOptionQualified = Conversion.Val(dr["StockOptionQualified"].ToString());
                            objTax.AdditionalAnnualAcce = Conversion.Val(dr["AdditionalAnnualAcce"].ToString());
                            objTax.MadeOrDec = Convert.ToString(dr["MadeOrDec"]);
                            objTax.LastMonthTDS = Conversion.Val(dr["LastMonthTDS"].ToString());
                            objTax.hraNote = Convert.ToString(dr["hraNote"]);
                            objTax.TaxOnIncome_Old = Conversion.Val(dr["TaxOnIncome_Old"].ToString());
                            objTax.TaxOnIncome_New = Conversion.Val(dr["TaxOnIncome_New"].ToString());
                            objTax.TaxOnIncome_Var = Conversion.Val(dr["TaxOnIncome_Var"].ToString());
                            objTax.GrossUp = Conversion.Val(dr["GrossUp"].ToString());
                            objTax.objEmployee.Taxregime_2425 = Convert.ToByte(Conversion.Val(dr["Taxregime_2425"].ToString()));
                            objTax.LatestMonthYear = Convert.ToInt32(Conversion.Val(dr["LatestMonthYear"].ToString()));
                            objTax.TdsAsPerSalaryStructure = Conversion.Val(dr["TdsAsPerSalaryStructure"].ToString());
                            objTax.taxProjNotes = Convert.ToString(dr["taxProjNotes"]);
                            objTax.sec80D_self = Conversion.Val(dr["sec80D_self"].ToString());
                            objTax.sec80D_parent = Conversion.Val(dr["sec80D_parent"].ToString());
                            objTax.TaxCollectedAtSourceTCS = Conversion.Val(dr["TaxCollectedAtSourceTCS"].ToString());
                            objTax.objEmployee.Taxregime_2526 = Convert.ToByte(Conversion.Val(dr["Taxregime_2526"].ToString()));
                            objTax.objEmployee.Taxregime_2627 = Convert.ToByte(Conversion.Val(dr["Taxregime_2627"].ToString()));
                            // MonthlyAllowList, MonthlyDeductList and MonthlyHRAExemption are not
                            // selected here, so list items keep their defaults for them; GetItem
                            // is the reader that fills them.
                            objList.Add(objTax);
                        }
                    }
                    // On the normal path the reader is closed here; the finally block covers early
                    // exits.
                    dr.Close();
                }
                if (objList != null && objList.Count() > 0)
                {
                    // PAN filters run only when exactly one of CurrentEmpWithPAN and EmpWithoutPAN
                    // is set. With both or neither set, the list is returned unfiltered.
                    if (CurrentEmpWithPAN != EmpWithoutPAN)
                    {
                        if (CurrentEmpWithPAN && !EmpWithoutPAN && !showAdharPanNotLink)
                        {
                            // An empty PAN or the text "PANNOTAVBL" in any case counts as no PAN.
                            objList = objList.Where(X => X.objEmployee.Pan_no_new != "" && X.objEmployee.Pan_no_new.ToUpper() != "PANNOTAVBL").ToList();
                        }
                        else if (EmpWithoutPAN && !CurrentEmpWithPAN && !showAdharPanNotLink)
                        {
                            objList = objList.Where(X => X.objEmployee.Pan_no_new == "" || X.objEmployee.Pan_no_new.ToUpper() == "PANNOTAVBL").ToList();
                        }
                        else if (CurrentEmpWithPAN && !EmpWithoutPAN && showAdharPanNotLink)
                        {
                            // With the Aadhaar option, employees whose Aadhaar and PAN are not
                            // linked are kept as well as those passing the PAN test.
                            objList = objList.Where(X => (X.objEmployee.Pan_no_new != "" && X.objEmployee.Pan_no_new.ToUpper() != "PANNOTAVBL") || X.objEmployee.IsAdharPanLink == 0).ToList();
                        }
                        else if (EmpWithoutPAN && !CurrentEmpWithPAN && showAdharPanNotLink)
                        {
                            objList = objList.Where(X => (X.objEmployee.Pan_no_new == "" || X.objEmployee.Pan_no_new.ToUpper() == "PANNOTAVBL") || X.objEmployee.IsAdharPanLink == 0).ToList();
                        }
                    }
                }
                // The result may be null (no rows or an error) or a list that the PAN filters
                // emptied, so callers have to handle both.
                return objList;
            }
            catch (Exception e)
            {
                // errMsg carries the exception message, while the log receives the exception
                // itself.
                errMsg = e.Message;
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }
        /// <summary>
        /// GetItem
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <returns></returns>
        public TaxProjection GetItem(int emp_code, int year1, int year2, string SessionId)
        {
            // The command and builder are prepared before the try block, so failures there are not
            // caught by this method.
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            TaxProjection objTax = null;
            try
            {
                sb.Append(" SELECT  ");
                sb.Append(" TaxProjection.emp_code, empinfo.emp_t_code, empinfo.emp_name, year1,year2,AllowList, ");
                sb.Append(" ExemptionList,objPreviousJobSalary,GrossSalary,PreviousTotalAllow, ");
                sb.Append(" ActualTotalAllow,ProjectedTotalAllow,ExemptionTotalAllow,HRAExemption, ");
                sb.Append(" AccommodationPerk,HotelAccommodationPerk,VehiclePerk,Exemption, ");
                sb.Append(" LoanPerk,CarExpenseByEmployer,CarExpenseByEmployee,RentPaidByEmployer, ");
                sb.Append(" SmallCar,BigCar,OtherVehicle,ConcessionalTravelExpense, ");
                sb.Append(" SweeperExpense,GasExpense,TaxableLTA,TaxableMedical, ");
                sb.Append(" TourTravelExpense,TaxableFreeMeal,CerimonialExpense,CreditCardExpense, ");
                sb.Append(" ClubExpense,GiftExpense,MovableAssets,TransferAssets, ");
                sb.Append(" StockOptions,OtherBenifits,PaidInLieu,PTbyEmployer, ");
                sb.Append(" PTProjected,PTActual,PTTotal,StandardDeduction, ");
                sb.Append(" GrossSalaryForNPS,LossFromHouseProperty,OtherInvestment,PFProjected, ");
                sb.Append(" PFActual,PFTotal,NPSPFProjected,NPSPFActual, ");
                sb.Append(" NPSPFTotal,Investment,ActualNPSPF,sec80C, ");
                sb.Append(" sec80CCC,sec80CCF,sec80D,sec80DD, ");
                sb.Append(" sec80DDB,sec80DD1B,sec80CCD1B_DT,sec80CCD1B, ");
                sb.Append(" sec80E,sec80GG,sec80U,sec80CCG, ");
                sb.Append(" sec80CCD2,sec80EE,sec80G,Rebate,TaxableSalary, ");
                sb.Append(" TDSOnOtherIncome,TDSDeducted,TDSRefund,ReliefSec89, ");
                sb.Append(" TaxableIncome,MedicalSSR,HousingLoan, ");
                sb.Append(" objIncomeTaxComp, objTaxInfo, ExpenseList, CreatedDt, TransId, ");
                sb.Append(" TotalTaxPayableAmt, BalanceTaxAmt, SalaryMonth, PType, TaxProjection.GradeId, ");
                sb.Append(" TDSByEmployer, Deduction6A, MonthlyBalanceTax, TaxProjection.TDSRate, LastPaid, ");
                sb.Append(" sec80TTA, sec80TTB, sec80EEA, sec80EEB, sec80GGC , TaxRegime_2021 , Taxregime_2122, TotalPerks, ");
                sb.Append(" AccommodationPerk_Leased, ActualNPSPF_Cont_Add, StockOptionQualified, AdditionalAnnualAcce,MadeOrDec,hraNote, ");
                sb.Append(" Taxregime_2223, Taxregime_2324, ");
                sb.Append(" empuserlogin.Pan_no_new ,user_info.CompId, user_info.com_name, ");
                sb.Append(" empinfo.gr_code, empinfo.br_code, desigmaster.DesigName ");
                sb.Append(" ,MonthlyAllowList,MonthlyDeductList,MonthlyHRAExemption ");
                sb.Append(" ,TaxOnIncome_Old, TaxOnIncome_New, TaxOnIncome_Var ");
                sb.Append(", Taxregime_2425");
                sb.Append(", isnull(LatestMonthYear, 0) as LatestMonthYear ");
                sb.Append(", isnull(TdsAsPerSalaryStructure, 0) as TdsAsPerSalaryStructure ");
                sb.Append(", taxProjNotes ");
                sb.Append(", isnull(sec80D_self, 0) as sec80D_self, isnull(sec80D_parent, 0) as sec80D_parent ");
                sb.Append(", TaxCollectedAtSourceTCS ");
                sb.Append(", Taxregime_2526 ");
                sb.Append(", Taxregime_2627 ");
                sb.Append(" FROM TaxProjection INNER JOIN empinfo ");
                sb.Append(" ON TaxProjection.emp_code = empinfo.emp_code ");
                sb.Append(" INNER JOIN EmpUserLogin ");
                sb.Append(" ON EmpUserLogin.emp_code = empinfo.emp_code ");
                sb.Append(" inner join user_info on empinfo.compid=user_info.CompId ");
                sb.Append(" left join desigmaster on empinfo.desigid=desigmaster.desigid ");
                sb.Append(" WHERE TaxProjection.emp_code = ? ");
                // The TransId marker sits between the employee and year markers, so its parameter
                // is added in that same position.
                if (SessionId != string.Empty)
                {
                    sb.Append(" AND TransId = ? ");
                }
                // As in GetList, this keeps projections lying inside the year1 to year2 span.
                sb.Append(" AND TaxProjection.Year1 >= ? AND TaxProjection.Year2 <= ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                if (SessionId != string.Empty)
                {
                    mCmd1.Parameters.Add("@TransId", OleDbType.VarChar).Value = SessionId;
                }
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read even if several years fall in the range.
                        dr.Read();
                        // No ORDER BY is given, so when several rows match, which one comes first
                        // depends on the database.
                        objTax = new TaxProjection();
                        objTax.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"].ToString()));
                        objTax.year1 = Convert.ToInt32(Conversion.Val(dr["year1"].ToString()));
                        objTax.year2 = Convert.ToInt32(Conversion.Val(dr["year2"].ToString()));
                        objTax.AllowList = JsonConvert.DeserializeObject<List<HeadList>>(Convert.ToString(dr["AllowList"]));
                        objTax.ExemptionList = JsonConvert.DeserializeObject<List<HeadList>>(Convert.ToString(dr["ExemptionList"]));
                        objTax.objPreviousJobSalary = JsonConvert.DeserializeObject<PreviousJobSalary>(Convert.ToString(dr["objPreviousJobSalary"]));
                        objTax.GrossSalary = Conversion.Val(dr["GrossSalary"].ToString());
                        objTax.PreviousTotalAllow = Conversion.Val(dr["PreviousTotalAllow"].ToString());
                        objTax.ActualTotalAllow = Conversion.Val(dr["ActualTotalAllow"].ToString());
                        objTax.ProjectedTotalAllow = Conversion.Val(dr["ProjectedTotalAllow"].ToString());
                        objTax.ExemptionTotalAllow = Conversion.Val(dr["ExemptionTotalAllow"].ToString());
                        objTax.HRAExemption = Conversion.Val(dr["HRAExemption"].ToString());
                        objTax.AccommodationPerk = Conversion.Val(dr["AccommodationPerk"].ToString());
                        objTax.HotelAccommodationPerk = Conversion.Val(dr["HotelAccommodationPerk"].ToString());
                        objTax.VehiclePerk = Conversion.Val(dr["VehiclePerk"].ToString());
                        objTax.Exemption = Conversion.Val(dr["Exemption"].ToString());
                        objTax.LoanPerk = Conversion.Val(dr["LoanPerk"].ToString());
                        objTax.CarExpenseByEmployer = Conversion.Val(dr["CarExpenseByEmployer"].ToString());
                        objTax.CarExpenseByEmployee = Conversion.Val(dr["CarExpenseByEmployee"].ToString());
                        objTax.RentPaidByEmployer = Conversion.Val(dr["RentPaidByEmployer"].ToString());
                        objTax.SmallCar = Conversion.Val(dr["SmallCar"].ToString());
                        objTax.BigCar = Conversion.Val(dr["BigCar"].ToString());
                        objTax.OtherVehicle = Conversion.Val(dr["OtherVehicle"].ToString());
                        objTax.ConcessionalTravelExpense = Conversion.Val(dr["ConcessionalTravelExpense"].ToString());
                        objTax.SweeperExpense = Conversion.Val(dr["SweeperExpense"].ToString());
                        objTax.GasExpense = Conversion.Val(dr["GasExpense"].ToString());
                        objTax.TaxableLTA = Conversion.Val(dr["TaxableLTA"].ToString());
                        objTax.TaxableMedical = Conversion.Val(dr["TaxableMedical"].ToString());
                        objTax.TourTravelExpense = Conversion.Val(dr["TourTravelExpense"].ToString());
                        objTax.TaxableFreeMeal = Conversion.Val(dr["TaxableFreeMeal"].ToString());
                        objTax.CerimonialExpense = Conversion.Val(dr["CerimonialExpense"].ToString());
                        objTax.CreditCardExpense = Conversion.Val(dr["CreditCardExpense"].ToString());
                        objTax.ClubExpense = Conversion.Val(dr["ClubExpense"].ToString());
                        objTax.GiftExpense = Conversion.Val(dr["GiftExpense"].ToString());
                        objTax.MovableAssets = Conversion.Val(dr["MovableAssets"].ToString());
                        objTax.TransferAssets = Conversion.Val(dr["TransferAssets"].ToString());
                        objTax.StockOptions = Conversion.Val(dr["StockOptions"].ToString());
                        objTax.OtherBenifits = Conversion.Val(dr["OtherBenifits"].ToString());
                        objTax.PaidInLieu = Conversion.Val(dr["PaidInLieu"].ToString());
                        objTax.PTbyEmployer = Conversion.Val(dr["PTbyEmployer"].ToString());
                        objTax.PTProjected = Conversion.Val(dr["PTProjected"].ToString());
                        objTax.PTActual = Conversion.Val(dr["PTActual"].ToString());
                        objTax.PTTotal = Conversion.Val(dr["PTTotal"].ToString());
                        objTax.StandardDeduction = Conversion.Val(dr["StandardDeduction"].ToString());
                        objTax.GrossSalaryForNPS = Conversion.Val(dr["GrossSalaryForNPS"].ToString());
                        objTax.LossFromHouseProperty = Conversion.Val(dr["LossFromHouseProperty"].ToString());
                        objTax.OtherInvestment = Conversion.Val(dr["OtherInvestment"].ToString());
                        objTax.PFProjected = Conversion.Val(dr["PFProjected"].ToString());
                        objTax.PFActual = Conversion.Val(dr["PFActual"].ToString());
                        objTax.PFTotal = Conversion.Val(dr["PFTotal"].ToString());
                        objTax.NPSPFProjected = Conversion.Val(dr["NPSPFProjected"].ToString());
                        objTax.NPSPFActual = Conversion.Val(dr["NPSPFActual"].ToString());
                        objTax.NPSPFTotal = Conversion.Val(dr["NPSPFTotal"].ToString());
                        objTax.Investment = Conversion.Val(dr["Investment"].ToString());
                        objTax.ActualNPSPF = Conversion.Val(dr["ActualNPSPF"].ToString());
                        objTax.sec80C = Conversion.Val(dr["sec80C"].ToString());
                        objTax.sec80CCC = Conversion.Val(dr["sec80CCC"].ToString());
                        objTax.sec80CCF = Conversion.Val(dr["sec80CCF"].ToString());
                        objTax.sec80D = Conversion.Val(dr["sec80D"].ToString());
                        objTax.sec80DD = Conversion.Val(dr["sec80DD"].ToString());
                        objTax.sec80DDB = Conversion.Val(dr["sec80DDB"].ToString());
                        objTax.sec80DD1B = Conversion.Val(dr["sec80DD1B"].ToString());
                        objTax.sec80CCD1B_DT = Conversion.Val(dr["sec80CCD1B_DT"].ToString());
                        objTax.sec80CCD1B = Conversion.Val(dr["sec80CCD1B"].ToString());
                        objTax.sec80E = Conversion.Val(dr["sec80E"].ToString());
                        objTax.sec80GG = Conversion.Val(dr["sec80GG"].ToString());
                        objTax.sec80U = Conversion.Val(dr["sec80U"].ToString());
                        objTax.sec80CCG = Conversion.Val(dr["sec80CCG"].ToString());
                        objTax.sec80CCD2 = Conversion.Val(dr["sec80CCD2"].ToString());
                        objTax.sec80EE = Conversion.Val(dr["sec80EE"].ToString());
                        objTax.sec80G = Conversion.Val(dr["sec80G"].ToString());
                        objTax.Rebate = Conversion.Val(dr["Rebate"].ToString());
                        objTax.TDSOnOtherIncome = Conversion.Val(dr["TDSOnOtherIncome"].ToString());
                        objTax.TDSDeducted = Conversion.Val(dr["TDSDeducted"].ToString());
                        objTax.TDSRefund = Conversion.Val(dr["TDSRefund"].ToString());
                        objTax.ReliefSec89 = Conversion.Val(dr["ReliefSec89"].ToString());
                        objTax.TaxableIncome = Conversion.Val(dr["TaxableIncome"].ToString());
                        objTax.TaxableSalary = Conversion.Val(dr["TaxableSalary"].ToString());
                        objTax.MedicalSSR = Conversion.Val(dr["MedicalSSR"].ToString());
                        objTax.HousingLoan = Conversion.Val(dr["HousingLoan"].ToString());
                        objTax.objIncomeTaxComp = JsonConvert.DeserializeObject<IncomeTaxComp>(Convert.ToString(dr["objIncomeTaxComp"]));
                        objTax.objTaxInfo = JsonConvert.DeserializeObject<TaxInfo>(Convert.ToString(dr["objTaxInfo"]));
                        objTax.ExpenseList = JsonConvert.DeserializeObject<List<Expenses>>(Convert.ToString(dr["ExpenseList"]));
                        // emp_code and the email fields are not copied onto objEmployee here.
                        objTax.objEmployee = new Employee
                        {
                            emp_t_code = Convert.ToString(dr["emp_t_code"]),
                            emp_name = Convert.ToString(dr["emp_name"]),
                            Taxregime_2021 = Convert.ToByte(Conversion.Val(dr["Taxregime_2021"].ToString())),
                            Taxregime_2122 = Convert.ToByte(Conversion.Val(dr["Taxregime_2122"].ToString())),
                            Taxregime_2223 = Convert.ToByte(Conversion.Val(dr["Taxregime_2223"].ToString())),
                            Taxregime_2324 = Convert.ToByte(Conversion.Val(dr["Taxregime_2324"].ToString())),
                            Pan_no_new = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"]), 27),
                            Compid = Convert.ToInt32(Conversion.Val(dr["Compid"].ToString())),
                            Company_name = Convert.ToString(dr["com_name"]),
                            DesigName = Convert.ToString(dr["DesigName"]),
                            br_code = Convert.ToString(dr["br_code"]),
                            gr_code = Convert.ToString(dr["gr_code"]),
                            Taxregime_2425 = Convert.ToByte(Conversion.Val(dr["Taxregime_2425"].ToString())),
                            Taxregime_2526 = Convert.ToByte(Conversion.Val(dr["Taxregime_2526"].ToString())),
                            Taxregime_2627 = Convert.ToByte(Conversion.Val(dr["Taxregime_2627"].ToString()))
                        };
                        // CreatedDt stays at its default unless the column holds a value.
                        if (!(dr["CreatedDt"] == DBNull.Value))
                        {
                            objTax.CreatedDt = Convert.ToDateTime(dr["CreatedDt"]);
                        }
                        objTax.TransId = Convert.ToString(dr["TransId"]);
                        objTax.TotalTaxPayableAmt = Conversion.Val(dr["TotalTaxPayableAmt"].ToString());
                        objTax.BalanceTaxAmt = Conversion.Val(dr["BalanceTaxAmt"].ToString());
                        objTax.SalaryMonth = Convert.ToInt32(Conversion.Val(dr["SalaryMonth"].ToString()));
                        objTax.PType = Convert.ToString(dr["PType"]);
                        // A DBNull GradeId throws here, and the catch then returns the partly
                        // filled objTax.
                        objTax.GradeId = Convert.ToInt32(dr["GradeId"]);
                        objTax.TDSByEmployer = Conversion.Val(dr["TDSByEmployer"].ToString());
                        objTax.Deduction6A = Conversion.Val(dr["Deduction6A"].ToString());
                        objTax.MonthlyBalanceTax = Conversion.Val(dr["MonthlyBalanceTax"].ToString());
                        objTax.TDSRate = Conversion.Val(dr["TDSRate"].ToString());
                        objTax.LastPaid = Conversion.Val(dr["LastPaid"].ToString());
                        objTax.sec80TTA = Conversion.Val(dr["sec80TTA"].ToString());
                        objTax.sec80TTB = Conversion.Val(dr["sec80TTB"].ToString());
                        objTax.sec80EEA = Conversion.Val(dr["sec80EEA"].ToString());
                        objTax.sec80EEB = Conversion.Val(dr["sec80EEB"].ToString());
                        objTax.sec80GGC = Conversion.Val(dr["sec80GGC"].ToString());
                        objTax.TotalPerks = Conversion.Val(dr["TotalPerks"].ToString());
                        objTax.AccommodationPerk_Leased = Conversion.Val(dr["AccommodationPerk_Leased"].ToString());
                        objTax.ActualNPSPF_Cont_Add = Conversion.Val(dr["ActualNPSPF_Cont_Add"].ToString());
                        objTax.StockOptionQualified = Conversion.Val(dr["StockOptionQualified"].ToString());
                        objTax.AdditionalAnnualAcce = Conversion.Val(dr["AdditionalAnnualAcce"].ToString());
                        objTax.MadeOrDec = Convert.ToString(dr["MadeOrDec"]);
                        objTax.hraNote = Convert.ToString(dr["hraNote"]);
                        // The monthly lists are read only in this method. A DBNull column gives an
                        // empty string and so a null list, while a stored "[]" gives an empty
                        // list.
                        objTax.MonthlyAllowList = JsonConvert.DeserializeObject<List<MonthlyHeadList>>(Convert.ToString(dr["MonthlyAllowList"]));
                        objTax.MonthlyDeductList = JsonConvert.DeserializeObject<List<MonthlyHeadList>>(Convert.ToString(dr["MonthlyDeductList"]));
                        objTax.MonthlyHRAExemptionList = JsonConvert.DeserializeObject<List<MonthlyHRAExemptionList>>(Convert.ToString(dr["MonthlyHRAExemption"]));
                        objTax.TaxOnIncome_Old = Conversion.Val(dr["TaxOnIncome_Old"].ToString());
                        objTax.TaxOnIncome_New = Conversion.Val(dr["TaxOnIncome_New"].ToString());
                        objTax.TaxOnIncome_Var = Conversion.Val(dr["TaxOnIncome_Var"].ToString());
                        objTax.LatestMonthYear = Convert.ToInt32(Conversion.Val(dr["LatestMonthYear"].ToString()));
                        objTax.TdsAsPerSalaryStructure = Conversion.Val(dr["TdsAsPerSalaryStructure"].ToString());
                        objTax.taxProjNotes = Convert.ToString(dr["taxProjNotes"]);
                        objTax.sec80D_self = Conversion.Val(dr["sec80D_self"].ToString());
                        objTax.sec80D_parent = Conversion.Val(dr["sec80D_parent"].ToString());
                        objTax.TaxCollectedAtSourceTCS = Conversion.Val(dr["TaxCollectedAtSourceTCS"].ToString());
                    }
                    dr.Close();
                }
                // objTax is null when no row matched.
                return objTax;
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                // The catch returns objTax as well: null if the failure came before a row was
                // read, otherwise the object as far as it had been filled.
                return objTax;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="emp_code"></param>
        public int Delete(int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Every year of the employee is deleted, not just one year1.
                sb.Append(" DELETE FROM TaxProjection WHERE emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // The result is the number of rows removed; -1 comes back after a logged
                // exception.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Tax Projection data.", e, clsType, ExceptionType.BussinessLogicException);
                return -1;
            }
        }
        /// <summary>
        /// GetEmployeeList
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="showLeftEmp"></param>
        /// <param name="LastProcessedDate"></param>
        /// <param name="fromDt"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public DataTable GetEmployeeList(DraroTro.BO.StandardFilters objStandardFilters, bool showLeftEmp
            , DateTime LastProcessedDate, DateTime fromDt, bool notIncludeNotProcessedMonthEmp, int frmMnthYear, int toMnthYear, bool chkSalaryStructure, bool CurrentEmpWithPAN,
            bool EmpWithoutPAN, bool currentLiveEmp, bool currentShowLeft, bool newLiveEmp, bool newLeftEmp, string[] monthArr, ref string errMsg, bool showAdharPanNotLink = false)
        {
            try
            {
                errMsg = string.Empty;
                SalaryMonthDB objSalaryMonthDB = null;
                // The SalaryMonthDB constructor is chosen as in GetList, and the instance again
                // serves only the newLeftEmp branch.
                if (genrateTaxforHRMS)
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode, dbType);
                }
                else
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                }
                DBCommon.GetCommand(ref mCmd1);
                // Parameters are cleared before any are added, because the date, month and atten
                // filters bind in the order they are appended.
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                // TDSRate here is the employee master value, the one that Save(int, decimal)
                // writes, not the projection column.
                sb.Append(" SELECT empinfo.emp_t_code, empinfo.emp_name, empinfo.emp_code,EmpUserLogin.Pan_no_new, empinfo.TDSRate, ");
                sb.Append(" EmpUserLogin.IsAdharPanLink ");
                sb.Append(" FROM empinfo ");
                sb.Append(" INNER JOIN EmpUserLogin ON EmpUserLogin.emp_code = empinfo.emp_code ");
                // chkSalaryStructure keeps only employees who have a salary structure row.
                if (chkSalaryStructure)
                {
                    // The inner join on emppay drops employees without a structure row.
                    sb.Append(" INNER JOIN emppay ");
                    sb.Append(" ON empinfo.emp_Code = emppay.emp_code ");
                }
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                //EMP LEFT
                if (currentShowLeft & currentLiveEmp)
                {
                    // These date filters mirror GetList, except that the month end comes from
                    // toMnthYear instead of year2.
                    sb.Append(" AND  ((do_left >= ? and do_left <= ? ) OR ( do_left >= ? and do_join <= ?))");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = fromDt;
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = DateTime.Now.Date.AddDays(-1);
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = DateTime.Now.Date;
                    mCmd1.Parameters.Add("@do_left6", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                }
                else if (currentShowLeft)
                {
                    sb.Append(" AND  do_left >= ? and do_left <= ? ");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = fromDt;
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = DateTime.Now.Date.AddDays(-1);
                }
                else if (currentLiveEmp)
                {

                    sb.Append(" AND ( do_left >= ? and do_join <= ?) ");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = DateTime.Now.Date;
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                }
                else if (newLiveEmp)
                {


                    sb.Append(" and (do_left >= ? or (do_left <= ? and do_left >= ? ) ) and do_join <= ? ");
                    mCmd1.Parameters.Add("@do_left3", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                    mCmd1.Parameters.Add("@do_left4", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                    mCmd1.Parameters.Add("@do_left5", OleDbType.Date).Value = fromDt;
                    mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                }
                else if (newLeftEmp)
                {
                    // An empty monthArr applies no leaving-date filter, as in GetList.
                    if (monthArr.Length > 0)
                    {
                        int counter = 1;
                        sb.Append(" and (");
                        foreach (var porocess in monthArr)
                        {
                            if (counter > 1)
                            {
                                sb.Append(" OR ");
                            }
                            sb.Append(" ( do_left <= ? and do_left >= ? ) ");
                            int data = Convert.ToInt32(porocess);
                            // The year pattern of the start month decides which months belong to
                            // the later year; see GetToMonthYear.
                            int yearpattern = CommonFunctions.GetYearPattern(frmMnthYear);
                            // Unlike GetList's fixed months 1 to 3, the year comes from
                            // GetToMonthYear; with pattern 0, month 2 gives toMnthYear and month 5
                            // gives frmMnthYear.
                            int Year = GetToMonthYear(data, frmMnthYear, toMnthYear, yearpattern);
                            DraroTro.BO.Salary.SalaryMonth monthPeriod = objSalaryMonthDB.GetItem(Convert.ToByte(porocess), CommonFunctions.GetYearFromMnthYear(Year));
                            if (monthPeriod != null)
                            {
                                mCmd1.Parameters.Add("@monthLeft1" + counter, OleDbType.Date).Value = monthPeriod.DtTo1;
                                mCmd1.Parameters.Add("@monthLeft2" + counter, OleDbType.Date).Value = monthPeriod.DtFrom1;
                            }
                            else
                            {
                                string newMonthYear = CommonFunctions.GetYearFromMnthYear(Year).ToString() + data.ToString("00");
                                mCmd1.Parameters.Add("@monthLeft1" + counter, OleDbType.Date).Value = CommonFunctions.GetLastDateOfMonth(data, CommonFunctions.GetYearFromMnthYear(Year));
                                mCmd1.Parameters.Add("@monthLeft2" + counter, OleDbType.Date).Value = CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(newMonthYear));
                            }

                            counter++;
                        }
                        sb.Append(" ) ");
                    }
                }
                else
                {
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters.EmpFromDate, objStandardFilters.EmpToDate,
                    SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "", false, false));
                }
                // Professionals are filtered out in the query here, whereas GetList deletes their
                // stored projections.
                sb.Append(" AND empinfo.IsProfessional <> 'Y' ");
                if (notIncludeNotProcessedMonthEmp && frmMnthYear > 0 && toMnthYear > 0)
                {
                    sb.Append(" AND empinfo.emp_code IN(");
                    sb.Append(" SELECT emp_code FROM atten WHERE mnth_year >= ? AND mnth_year <= ? ");
                    sb.Append(") ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = frmMnthYear;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = toMnthYear;
                }
                if (showAdharPanNotLink && !CurrentEmpWithPAN && !EmpWithoutPAN)
                {
                    sb.Append(" AND EmpUserLogin.IsAdharPanLink = 0 ");
                }
                // Rows come back in name order, and the PAN filters below keep that order when
                // they copy rows.
                sb.Append(" ORDER BY empinfo.emp_name ");
                mCmd1.CommandText = sb.ToString();
                DataSet dsEmp = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                DataTable dtEmp = null;
                // If ExecDataSet returns no DataSet, dtEmp stays null and null is returned.
                if (dsEmp != null)
                {
                    dtEmp = dsEmp.Tables[0];
                    // The table is detached from its DataSet so it can be returned on its own.
                    dsEmp.Tables.Remove(dtEmp);
                }
                // An empty table is returned as it is, while a PAN filter that keeps nothing
                // returns null, so callers can see either form when no employee matches.
                if (dtEmp != null && dtEmp.Rows.Count > 0)
                {
                    if (CurrentEmpWithPAN != EmpWithoutPAN)
                    {
                        // PAN values are decoded only when a PAN filter will run. Otherwise the
                        // column is returned still encoded.
                        foreach (DataRow dr in dtEmp.Rows)
                        {
                            dr["Pan_no_new"] = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"]), 27);
                        }
                        if (CurrentEmpWithPAN && !EmpWithoutPAN && !showAdharPanNotLink)
                        {
                            // Decoded PAN values are compared as text; a row passes when the value
                            // is neither empty nor PANNOTAVBL.
                            var EmpWithPan = dtEmp.AsEnumerable().Where(x => Convert.ToString(x["Pan_no_new"]) != "" && Convert.ToString(x["Pan_no_new"]) != "PANNOTAVBL").ToList();
                            // CopyToDataTable throws on an empty sequence, so an empty result is
                            // returned as null instead.
                            dtEmp = EmpWithPan.Count() > 0 ? EmpWithPan.CopyToDataTable() : null;
                        }
                        else if (EmpWithoutPAN && !CurrentEmpWithPAN && !showAdharPanNotLink)
                        {
                            var EmpWithOutPan = dtEmp.AsEnumerable().Where(x => Convert.ToString(x["Pan_no_new"]) == "" || Convert.ToString(x["Pan_no_new"]) == "PANNOTAVBL").ToList();
                            dtEmp = EmpWithOutPan.Count() > 0 ? EmpWithOutPan.CopyToDataTable() : null;
                        }
                        else if (CurrentEmpWithPAN && !EmpWithoutPAN && showAdharPanNotLink)
                        {
                            // IsAdharPanLink is read through Val, so an empty or null value counts
                            // as 0 and keeps the row.
                            var EmpWithPan = dtEmp.AsEnumerable().Where(x => (Convert.ToString(x["Pan_no_new"]) != "" && Convert.ToString(x["Pan_no_new"]) != "PANNOTAVBL") || Conversion.Val(x["IsAdharPanLink"].ToString()) == 0).ToList();
                            dtEmp = EmpWithPan.Count() > 0 ? EmpWithPan.CopyToDataTable() : null;
                        }
                        else if (EmpWithoutPAN && !CurrentEmpWithPAN && showAdharPanNotLink)
                        {
                            var EmpWithOutPan = dtEmp.AsEnumerable().Where(x => (Convert.ToString(x["Pan_no_new"]) == "" || Convert.ToString(x["Pan_no_new"]) == "PANNOTAVBL") || Conversion.Val(x["IsAdharPanLink"].ToString()) == 0).ToList();
                            dtEmp = EmpWithOutPan.Count() > 0 ? EmpWithOutPan.CopyToDataTable() : null;
                        }
                    }
                    
                }      
                return dtEmp;
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Projection Employee list [Generate].", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Emp_New_Basic_SalaryStructure - For Eg:
        /// </summary>
        /// <param name="emp_code"></param>
        /// <returns></returns>
        public DataTable GetEmpPayBasic(int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Aliases are given without AS; callers receive sNew_Basic and month_daily, the
                // same names the head queries use.
                sb.Append(" SELECT new_basic sNew_Basic,month_daily month_daily FROM emppay WHERE emppay.emp_code= ?");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();
                DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                DataTable dt = null;
                if (ds != null)
                {
                    dt = ds.Tables[0];
                    // The table is detached so it can be returned apart from its DataSet; a null
                    // DataSet gives null.
                    ds.Tables.Remove(dt);
                }
                return dt;
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Projection Basic Amount Sal structure", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// Emp_New_Basic_Allowance
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="fromMonth"></param>
        /// <param name="toMonth"></param>
        /// <returns></returns>
        public DataTable GetEmpPayBasicByAllowance(int emp_code,int fromMonth,int toMonth)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Rows are not grouped, so every AllowSal row in the range comes back, possibly
                // several per paid month, and month_daily is the literal 'M' on every row.
                sb.Append(" SELECT new_basic sNew_Basic,'M' month_daily FROM allowsal WHERE emp_code= ? ");
                sb.Append(" and PaidIn>=? and PaidIn <= ? ");
                // Parameters are added before CommandText is set; only their order relative to the
                // markers counts.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@fromMonth", OleDbType.Integer).Value = fromMonth;
                mCmd1.Parameters.Add("@toMonth", OleDbType.Integer).Value = toMonth;
                mCmd1.CommandText = sb.ToString();
                DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                DataTable dt = null;
                if (ds != null)
                {
                    dt = ds.Tables[0];
                    ds.Tables.Remove(dt);
                }
                return dt;
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Projection Basic Amount Allowance", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }

        /// <summary>
        /// LastMonthProcessTDS - As Per TDSColumn
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="paidin"></param>
        /// <param name="TDSColumn"></param>
        /// <returns></returns>
        public double LastMonthProcessTDS(int emp_code, int paidin, string TDSColumn, bool AsPerStructure = false)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                double TDS = 0.0;
                // AsPerStructure reads the employee's row in Emppay; otherwise the row for the
                // paid month is read from Atten.
                string table = AsPerStructure ? "Emppay" : "Atten";
                // TDSColumn is written into the text as a column name and has to name a column of
                // the chosen table; Isnull turns a missing value into 0.
                sb.Append(" SELECT Isnull(" + TDSColumn + ", 0) TDS FROM " + table + " ");
                sb.Append(" WHERE emp_code = ? ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // The structure table has one row per employee, so no month filter is applied
                // there.
                if (!AsPerStructure)
                {
                    sb.Append(" AND paidin = ? ");
                    mCmd1.Parameters.Add("@paidin", OleDbType.Integer).Value = paidin;
                }
                mCmd1.CommandText = sb.ToString();
                DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                DataTable dt = null;
                if (ds != null)
                {
                    dt = ds.Tables[0];
                    ds.Tables.Remove(dt);
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is read; with several rows for the same paidin, which one
                    // comes first is not fixed, as there is no ORDER BY.
                    TDS = Conversion.Val(dt.Rows[0]["TDS"].ToString());
                }
                return TDS;
            }
            catch (Exception)
            {
                // Any error gives 0.0 without logging, so a failure looks the same as a TDS of
                // zero.
                return 0.0;
            }
        }

        /// <summary>
        /// Saves the TDS rate of an employee.
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="tdsRate"></param>
        /// <returns></returns>
        public int Save(int emp_code, decimal tdsRate)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            int res = 0;
            try
            {
                // The update runs inside a transaction on objDB, and it is committed only when at
                // least one row changed.
                objDB.BeginTrans();
                mCmd1.Parameters.Clear();
                sb.Append(" UPDATE empinfo SET ");
                sb.Append(" TDSRate = ? ");
                sb.Append(" WHERE emp_code = ?  ");
                mCmd1.Parameters.Add("@TDSRate", OleDbType.Decimal).Value = tdsRate;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();
                res = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                // Zero rows affected, e.g. for an emp_code with no empinfo row, rolls back and
                // returns 0.
                if (res >= 1)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }
            }
            catch (Exception e)
            {
                // A failure rolls back and returns -1 after logging.
                objDB.RollbackTrans(true);
                Type clsType = Type.GetType("DaldeNix.DAL.TaxProjectionDB");
                ExceptionHandler.ExceptionLog("Can not save Employee Master with TDS Rate.", e, clsType, ExceptionType.BussinessLogicException);
                return -1;
            }
            return res;
        }

        /// <summary>
        /// Chooses which of the two month-years a month number belongs to for the given year
        /// pattern. Pattern 0 sends months 1 to 3 to toMnthYear, as with a year running from month
        /// 4. For example, cal 0 with month 2 gives toMnthYear, and with month 5 gives
        /// fromMnthYear. Other patterns move the cut-off: 8 covers months 1 to 2, 2 covers 1 to 5,
        /// 9 covers 1 to 4, 4 covers 1 to 6, 5 covers 1 to 7, 6 covers 1 to 8, 7 covers 1 to 9 and 3
        /// covers 1 to 10. Any other pattern always gives fromMnthYear.
        /// </summary>
        public int GetToMonthYear(int monthData, int fromMnthYear, int toMnthYear, int cal)
        {
            int Year = fromMnthYear;
            // Months outside 1 to 12, such as 0 or 13, fail every range test and return
            // fromMnthYear. For example, cal 3 with month 11 returns fromMnthYear, while month 10
            // returns toMnthYear.
            if (cal == 0 && monthData >= 1 && monthData <= 3)
            {
                Year = toMnthYear;
            }
            else if (cal == 8 && monthData >= 1 && monthData <= 2)
            {
                Year = toMnthYear;
            }
            else if (cal == 9 && monthData >= 1 && monthData <= 4)
            {
                Year = toMnthYear;
            }
            else if (cal == 2 && monthData >= 1 && monthData <= 5)
            {
                Year = toMnthYear;
            }
            else if (cal == 4 && monthData >= 1 && monthData <= 6)
            {
                Year = toMnthYear;
            }
            else if (cal == 5 && monthData >= 1 && monthData <= 7)
            {
                Year = toMnthYear;
            }
            else if (cal == 6 && monthData >= 1 && monthData <= 8)
            {
                Year = toMnthYear;
            }
            else if (cal == 7 && monthData >= 1 && monthData <= 9)
            {
                Year = toMnthYear;
            }
            else if (cal == 3 && monthData >= 1 && monthData <= 10)
            {
                Year = toMnthYear;
            }
            return Year;
        }

        /// <summary>
        /// DeductionAsPerStructure - For Eg
        /// </summary>
        /// <param name="emp_code"></param>
        /// <returns></returns>
        public DataTable DeductionAsPerStructure(int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Days are fixed at 1 as in AllowancesAsPerStructure, but no sNew_Basic column is
                // selected.
                sb.Append(" SELECT 1 as stot_days,1 as sDays, ");
                sb.Append(DaldeNix.DAL.SalaryStructureDB.GetColForSql("d", ",", false, "", "s", true, 1));
                sb.Append(" ,emp_code,col_code,col_name,f_slab, ");
                sb.Append(" slip,loan_part,taxable,tax_percent,round_to,ex_limit,LoanInt,ActualBasis, ");
                sb.Append(" AccountCode,OppAccountCode,'' as Intype,P_day,month_daily ");
                // No taxable filter and no FBTFlag column here: deduction heads pass on the 'd'
                // prefix and the actual-basis test alone.
                sb.Append(" FROM emppay INNER JOIN col_mast ON emppay.gradeid = col_mast.gradeid ");
                sb.Append(" Where Emp_code = ?  ");
                sb.Append(" and (actualbasis='N' or actualbasis is null) ");
                sb.Append(" and LEFT(col_code,1)='d' ");
                sb.Append(" order by emp_code , PrintOrder ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch DeductionAsPerStructure for TaxProjection.", e, clsType, ExceptionType.BussinessLogicException);
                return null;
            }
        }
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="fieldDictionary"></param>
        /// <param name="emp_code"></param>
        /// <param name="year1"></param>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public int Save(Dictionary<string, object> fieldDictionary, int emp_code, int year1, string tabName = "TaxProjection")
        {
            // The builder and command are prepared outside the try block, so failures there reach
            // the caller.
            sb = new StringBuilder();
            DBCommon.GetCommand(ref mCmd1);
            int res = 0;
            mCmd1.Parameters.Clear();
            try
            {
                // tabName is written into the statement text, and that table needs emp_code and
                // year1 columns for the WHERE clause below.
                sb.Append(" UPDATE " + tabName + " SET ");

                // Each marker and its parameter are created in the same loop step, so they stay
                // aligned in the dictionary's enumeration order.
                var enumerator = fieldDictionary.GetEnumerator();
                // An empty dictionary leaves nothing after SET, so the statement fails and -1 is
                // returned.
                while (enumerator.MoveNext())
                {
                    sb.Append(enumerator.Current.Key);
                    sb.Append(" = ? ");
                    // res counts fields written so far, so a comma follows every field except the
                    // last.
                    if (res < fieldDictionary.Count - 1)
                    {
                        sb.Append(", ");
                    }
                    // A null value is bound as DBNull, so that column is set to NULL.
                    if (enumerator.Current.Value == null)
                    {
                        mCmd1.Parameters.Add("@" + enumerator.Current.Key, OleDbType.Empty).Value = DBNull.Value;
                    }
                    else if (enumerator.Current.Value.GetType() == typeof(string))
                    {
                        mCmd1.Parameters.Add("@" + enumerator.Current.Key, OleDbType.VarChar).Value = enumerator.Current.Value;
                    }
                    else if (enumerator.Current.Value.GetType() == typeof(double))
                    {
                        mCmd1.Parameters.Add("@" + enumerator.Current.Key, OleDbType.Double).Value = enumerator.Current.Value;
                    }
                    else if (enumerator.Current.Value.GetType() == typeof(int))
                    {
                        mCmd1.Parameters.Add("@" + enumerator.Current.Key, OleDbType.Integer).Value = enumerator.Current.Value;
                    }
                    else if (enumerator.Current.Value.GetType() == typeof(DateTime))
                    {
                        // DBDate is a date-only OLE DB type, so the time of day is not sent.
                        mCmd1.Parameters.Add("@" + enumerator.Current.Key, OleDbType.DBDate).Value = enumerator.Current.Value;
                    }
                    res++;
                }
                // emp_code and year1 come after all field markers, so their parameters are added
                // after the loop.
                sb.Append(" WHERE emp_code = ?");
                sb.Append(" AND year1 = ?");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                mCmd1.CommandText = sb.ToString();
                // res held the field count until now; it is reset so the method returns rows
                // affected.
                res = 0;
                res = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception e)
            {
                Type clsType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save partial tax projection.", e, clsType, ExceptionType.BussinessLogicException);
                return -1;
            }
            // The return is the affected row count, or -1 after a logged failure.
            return res;
        }
        #endregion METHODS
    }
}
