/*
 * Reads attendance and salary-day rows from the atten table into SalaryDaysListView lists,
 * filtered by month key, month range or employee, and totals chosen atten columns for one employee
 * and month together with supplementary amounts from suplimen. Each constructor gets a database
 * object from SpineDatabaseFactory, using either the company code's configured connection or a
 * provider string and type from the caller. Every query method builds its SQL in the shared sb,
 * binds positional OleDb parameters on the shared mCmd1, reads through the shared dr and closes it
 * in finally. Failures are logged through ExceptionHandler and come back as null, so callers must
 * tell null apart from an empty result.
 */
#region "Imports...."
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Text;
using System.Web;
using System.Web.UI;
using PelriZa;
using PelriZa.Interface;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using PelriZa.Factory;
using SylaTec;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Data.Common;
#endregion
namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// Full type name passed to Type.GetType when logging an exception. It must keep matching
        /// this class's namespace and name, or GetType finds no type and the log entry gets a null
        /// type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SalaryProcessDB";
        /// <summary>
        /// The leading ~ marks an application-relative web path, so it has to be mapped to a
        /// physical path before any file access.
        /// </summary>
        private const string ProcessLogPath = "~/UserData/ProcessLog";
        #region "BO and DAL Objects"
        public SalaryMonth objSalaryMonth { get; set; }
        public List<AppSetUp> lstAppSetUp { get; set; }
        #endregion
        /// <summary>
        /// Query text buffer. Each query method replaces it with a new StringBuilder before
        /// building its SQL.
        /// </summary>
        private StringBuilder sb = null;
        /// <summary>
        /// Database access object created by the constructors. All reads go through its ExecReader
        /// with the command text and parameters of mCmd1.
        /// </summary>
        private IDatabase objDB = null;
        /// <summary>
        /// Command whose CommandText and Parameters carry each query. DBCommon.GetCommand receives
        /// it by ref at the start of every method, and the parameters are cleared before each new
        /// query's values are bound.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader shared by all query methods, so calls on one instance must not overlap. Each
        /// method closes it on the normal path and again in finally if it is still open.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// Created only by the two company-code constructors, so it stays null when the
        /// provider-and-type constructor is used.
        /// </summary>
        private UserLogDB objUserLogDB = null;
        private UserLog objUserLog = null;
        private SalaryStructureDB objSalaryStructureDB = null;
        /// <summary>
        /// Key into the configuration's connection strings. It stays empty when the
        /// provider-and-type constructor is used.
        /// </summary>
        private string mCompanyCode = "";
        /// <summary>
        /// Database type code that GlobalFunctions.SetDatabaseType derives from the configured
        /// provider name and that is passed to the factory.
        /// </summary>
        private int mGDatabaseType = 0;
        private SpineUserIdentity objSpineUserIdentity = null;
        private StandardFilters objStandardFilters = null;
        // Config Setup
        private byte PLIncFlag = 0;
        private byte CLIncFlag = 0;
        private byte SLIncFlag = 0;
        private byte OLIncFlag = 0;
        private byte COIncFlag = 0;
        private byte L1IncFlag = 0;
        private byte L2IncFlag = 0;
        private byte L3IncFlag = 0;
        private byte L4IncFlag = 0;
        private byte L5IncFlag = 0;
        private byte WeeklyOffFlag = 0;
        private byte LoanProcessDate = 0;
        private byte ZeroDayWorking = 0;
        private byte PropReimburseCalc = 0;
        private byte ProcToDay = 0;
        private byte LoanIntDeci = 0;
        private byte CreateLogProcess = 0;
        private byte LeaveNumberDecPlaces = 0;
        private byte CalculateDayInstance = 0;
        private byte mPTaxArrers = 0;
        private byte ProvisionalLoan = 0;
        private byte Suplimen_DontAdjustinAmt = 0;
        private byte RestrictPFEDLI = 0;
        private byte RestrictPFBasedOn = 0;
        private byte RestrictPF = 0;
        private byte RestrictPFStatutoryBasedOn = 0;
        private byte RestrictEPF = 0;
        private byte RestrictADMIN = 0;
        private byte RoundOffPFCols = 0;
        private byte RoundOffEsicCols = 0;
        private double maxPensionCont = 0.0;
        private double maxEmployerCont = 0.0;
        private double maxPfSalAmt = 0.0;
        private double maxEdli21Amt = 0.0;
        private double maxEdli22Amt = 0.0;
        private double maxAdminChgAmt = 0.0;
        private double maxPFRestLimit = 0.0;
        private double maxPensionSalAmt = 0.0;
        private double maxEdliSalAmt = 0.0;
        private byte ShowUpldPrevMonth = 0;
        private byte ShowLevAdjReq = 0;
        private byte ReimburseCalc = 0;
        private byte RoundBasic = 0;
        private byte RoundNetSalary = 0;
        private byte DeductionPriority = 0;
        private string DedPriBasedOn = "";
        private string PfContCode = "";
        private string PFCode = "";
        private string PFSalCode = "";
        private string PensionCode = "";
        private string Edli21Code = "";
        private string Edli22Code = "";
        private string PensionSalCode = "";
        private string EdliSalCode = "";
        private string AdminCrgCode = "";
        private string VPFcode = "";
        private string EsicCode = "";
        private string EsicColCode = "";
        private int LeaveRoundOff = 2;

        private string mProvider = "";
        private int KeepMinPercentAmtOfNetSal = 0;

        /// <summary>
        /// Builds the data access from the connection string stored under mCompanyCode.
        /// ConfigurationManager.ConnectionStrings returns null for an unknown name, so a code with
        /// no entry fails here with a NullReferenceException. The identity and filter fields stay
        /// null.
        /// </summary>
        public SalaryProcessDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The raw connection string is read first so that EncodeData below can transform it
            // before the factory sees it.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the entry's ProviderName, not from the connection
            // string, so it does not depend on the encoding step.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // The factory receives the encoded connection string, so the EncodeData call has to
            // stay before this line.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objUserLogDB = new UserLogDB(mCompanyCode);
        }
        /// <summary>
        /// Does the same configuration lookup as the one-argument constructor, and also keeps the
        /// caller's identity and standard filters for later use by this class.
        /// </summary>
        public SalaryProcessDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity, StandardFilters objStandardFilters)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objStandardFilters = objStandardFilters;
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objUserLogDB = new UserLogDB(mCompanyCode);
        }
        /// <summary>
        /// Skips configuration entirely: the provider string and type go straight to the factory.
        /// mCompanyCode stays empty, and objUserLogDB, the identity and the filters stay null.
        /// </summary>
        public SalaryProcessDB(string mProvider, int dbType)
        {
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        #region List
        /// <summary>
        /// Returns every atten row for the given month key, or every row in the table when
        /// mnth_year is 0, with day, leave, overtime, shift and the L1 to L5 leave columns mapped
        /// onto SalaryDaysListView. An empty list means no rows matched, and null means the query
        /// or a conversion failed.
        /// </summary>
        public List<SalaryDaysListView> GetList(int mnth_year)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<SalaryDaysListView> LstSalaryDaysView = new List<SalaryDaysListView>();
                sb = new StringBuilder();
                sb.Append(" SELECT");
                sb.Append(" month_daily,hr_rate,");
                sb.Append(" basic,net_sal,year, ");
                sb.Append(" mnth,wkly_off,tot_day,day_present, ");
                sb.Append(" gr_code,sk_leave,priv_leave,cas_leave, ");
                sb.Append(" compen_leave_enjoy,ot_hours,ot_amount,compen_leave_accrued, ");
                sb.Append(" new_basic,mnth_year, leave_wo_pay, ");
                sb.Append(" paid_holiday,prev_mnth_adj,amt_bf,amt_cf, ");
                sb.Append(" day_absent,shift_1,shift_2,shift_3, ");
                sb.Append(" plench, ");
                sb.Append(" sk_increm,cas_increm,priv_increm,compen_increm, ");
                sb.Append(" OthLeave,OthIncrement, NetPaid, ");
                sb.Append(" dd_no,br_code,dept,divisionId, ");
                sb.Append(" Mode_Pay,SlipType,Freeze,PaidIn, ");
                sb.Append(" SlipSrNo,TDSIdNo,DDDate,hraexempt, ");
                sb.Append(" rpe,PFRemarks,clench,skench, ");
                sb.Append(" otench,coench,BkStatId,dd_com, ");
                sb.Append(" day_paid,not_hours,ProcessType,UnitID, ");
                sb.Append(" CategoryID,GroupID, desigid, ");
                sb.Append(" Batchid,ConvRate,WebFlag,ESICChallanId, ");
                sb.Append(" PTChallanId,PFChallanId,L1,L1_increm, ");
                sb.Append(" L1_ench,L2,L2_increm,L2_ench, ");
                sb.Append(" L3,L3_increm,L3_ench,L4, ");
                sb.Append(" L4_increm,L4_ench,L5,L5_increm, ");
                sb.Append(" L5_ench,CurrencyId,P_Count,AdjustIn, ");
                sb.Append(" SupSubType,SupType,Narration,ticket_no, ");
                sb.Append(" GradeId,BranchId,DeptId, emp_code");
                sb.Append(" FROM atten ");
                // WHERE 1=1 lets each optional filter be added with a leading AND, whether or not
                // an earlier filter was added.
                sb.Append(" WHERE 1=1 ");
                mCmd1.CommandText = sb.ToString();
                // Clearing here drops values left on the shared command by the previous query, so
                // only this query's placeholders are bound.
                mCmd1.Parameters.Clear();
                if (mnth_year != 0)
                {
                    // OleDb binds ? placeholders by position, not by name, so the order of Add
                    // calls must follow the order of the placeholders in the text.
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                }
                // The text is set again after the optional filter so that the executed SQL
                // includes the AND clause.
                mCmd1.CommandText = sb.ToString();

                // Passing null as the reader is allowed for: the block below is skipped and an
                // empty list is returned.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            SalaryDaysListView objSalaryDaysListView = new SalaryDaysListView();
                            // string.Concat turns a DBNull into an empty string, and
                            // Conversion.Val reads an empty string as 0. So a NULL in any of the
                            // double columns becomes 0 instead of raising an exception.
                            objSalaryDaysListView.day_paid = Conversion.Val(string.Concat(dr["day_paid"]));
                            // ticket_no, P_Count and emp_code use Convert, which throws on DBNull,
                            // and ToByte also throws for values above 255. Such a row ends the
                            // whole read in the catch block, which returns null.
                            objSalaryDaysListView.ticket_no = Convert.ToInt32(dr["ticket_no"]);
                            objSalaryDaysListView.P_Count = Convert.ToByte(dr["P_Count"]);
                            objSalaryDaysListView.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objSalaryDaysListView.basic = Conversion.Val(string.Concat(dr["basic"]));
                            objSalaryDaysListView.wkly_off = Conversion.Val(string.Concat(dr["wkly_off"]));
                            objSalaryDaysListView.tot_day = Conversion.Val(string.Concat(dr["tot_day"]));
                            objSalaryDaysListView.day_present = Conversion.Val(string.Concat(dr["day_present"]));
                            objSalaryDaysListView.sk_leave = Conversion.Val(string.Concat(dr["sk_leave"]));
                            objSalaryDaysListView.priv_leave = Conversion.Val(string.Concat(dr["priv_leave"]));
                            objSalaryDaysListView.cas_leave = Conversion.Val(string.Concat(dr["cas_leave"]));
                            objSalaryDaysListView.compen_leave_enjoy = Conversion.Val(string.Concat(dr["compen_leave_enjoy"]));
                            objSalaryDaysListView.ot_hours = Conversion.Val(string.Concat(dr["ot_hours"]));
                            objSalaryDaysListView.ot_amount = Conversion.Val(string.Concat(dr["ot_amount"]));
                            objSalaryDaysListView.compen_leave_accrued = Conversion.Val(string.Concat(dr["compen_leave_accrued"]));
                            objSalaryDaysListView.new_basic = Conversion.Val(string.Concat(dr["new_basic"]));
                            objSalaryDaysListView.leave_wo_pay = Conversion.Val(string.Concat(dr["leave_wo_pay"]));
                            objSalaryDaysListView.paid_holiday = Conversion.Val(string.Concat(dr["paid_holiday"]));
                            objSalaryDaysListView.day_absent = Conversion.Val(string.Concat(dr["day_absent"]));
                            objSalaryDaysListView.shift_1 = Conversion.Val(string.Concat(dr["shift_1"]));
                            objSalaryDaysListView.shift_2 = Conversion.Val(string.Concat(dr["shift_2"]));
                            objSalaryDaysListView.shift_3 = Conversion.Val(string.Concat(dr["shift_3"]));
                            objSalaryDaysListView.PLEnch = Conversion.Val(string.Concat(dr["plench"]));
                            objSalaryDaysListView.sk_increm = Conversion.Val(string.Concat(dr["sk_increm"]));
                            objSalaryDaysListView.cas_increm = Conversion.Val(string.Concat(dr["cas_increm"]));
                            objSalaryDaysListView.priv_increm = Conversion.Val(string.Concat(dr["priv_increm"]));
                            objSalaryDaysListView.compen_increm = Conversion.Val(string.Concat(dr["compen_increm"]));
                            objSalaryDaysListView.OthLeave = Conversion.Val(string.Concat(dr["OthLeave"]));
                            objSalaryDaysListView.OthIncrement = Conversion.Val(string.Concat(dr["OthIncrement"]));
                            objSalaryDaysListView.CLEnch = Conversion.Val(string.Concat(dr["clench"]));
                            objSalaryDaysListView.skench = Conversion.Val(string.Concat(dr["skench"]));
                            objSalaryDaysListView.OTEnch = Conversion.Val(string.Concat(dr["otench"]));
                            objSalaryDaysListView.COEnch = Conversion.Val(string.Concat(dr["coench"]));
                            objSalaryDaysListView.L1 = Conversion.Val(string.Concat(dr["L1"]));
                            objSalaryDaysListView.L1_increm = Conversion.Val(string.Concat(dr["L1_increm"]));
                            objSalaryDaysListView.L1_ench = Conversion.Val(string.Concat(dr["L1_ench"]));
                            objSalaryDaysListView.L2 = Conversion.Val(string.Concat(dr["L2"]));
                            objSalaryDaysListView.L2_increm = Conversion.Val(string.Concat(dr["L2_increm"]));
                            objSalaryDaysListView.L2_ench = Conversion.Val(string.Concat(dr["L2_ench"]));
                            objSalaryDaysListView.L3 = Conversion.Val(string.Concat(dr["L3"]));
                            objSalaryDaysListView.L3_increm = Conversion.Val(string.Concat(dr["L3_increm"]));
                            objSalaryDaysListView.L3_ench = Conversion.Val(string.Concat(dr["L3_ench"]));
                            objSalaryDaysListView.L4 = Conversion.Val(string.Concat(dr["L4"]));
                            objSalaryDaysListView.L4_increm = Conversion.Val(string.Concat(dr["L4_increm"]));
                            objSalaryDaysListView.L4_ench = Conversion.Val(string.Concat(dr["L4_ench"]));
                            objSalaryDaysListView.L5 = Conversion.Val(string.Concat(dr["L5"]));
                            objSalaryDaysListView.L5_increm = Conversion.Val(string.Concat(dr["L5_increm"]));
                            objSalaryDaysListView.L5_ench = Conversion.Val(string.Concat(dr["L5_ench"]));
                            objSalaryDaysListView.not_hours = Conversion.Val(string.Concat(dr["not_hours"]));
                            LstSalaryDaysView.Add(objSalaryDaysListView);
                        }
                    }
                    // The reader is closed here on the normal path. The finally block repeats the
                    // close only when an exception left it open.
                    dr.Close();
                }
                return LstSalaryDaysView;
            }
            catch (Exception ex)
            {
                Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, objType, ExceptionHandler.ExceptionType.Error);
                // Null, not an empty list, tells the caller the read failed. The exception itself
                // has already been logged.
                return null;
            }
            finally
            {
                // Runs on both paths. The IsClosed check avoids a second close after the normal
                // path has already closed the reader.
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
        /// Same mapping as the single-month overload, over an inclusive month-key range and
        /// optionally one employee. A 0 for FromMnthYr or emp_code leaves that filter out.
        /// </summary>
        public List<SalaryDaysListView> GetList(int FromMnthYr, int ToMnthYr, int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<SalaryDaysListView> LstSalaryDaysView = new List<SalaryDaysListView>();
                sb = new StringBuilder();
                sb.Append(" SELECT");
                sb.Append(" month_daily,hr_rate,");
                sb.Append(" basic,net_sal,year, ");
                sb.Append(" mnth,wkly_off,tot_day,day_present, ");
                sb.Append(" gr_code,sk_leave,priv_leave,cas_leave, ");
                sb.Append(" compen_leave_enjoy,ot_hours,ot_amount,compen_leave_accrued, ");
                sb.Append(" new_basic,mnth_year, leave_wo_pay, ");
                sb.Append(" paid_holiday,prev_mnth_adj,amt_bf,amt_cf, ");
                sb.Append(" day_absent,shift_1,shift_2,shift_3, ");
                sb.Append(" plench, ");
                sb.Append(" sk_increm,cas_increm,priv_increm,compen_increm, ");
                sb.Append(" OthLeave,OthIncrement, NetPaid, ");
                sb.Append(" dd_no,br_code,dept,divisionId, ");
                sb.Append(" Mode_Pay,SlipType,Freeze,PaidIn, ");
                sb.Append(" SlipSrNo,TDSIdNo,DDDate,hraexempt, ");
                sb.Append(" rpe,PFRemarks,clench,skench, ");
                sb.Append(" otench,coench,BkStatId,dd_com, ");
                sb.Append(" day_paid,not_hours,ProcessType,UnitID, ");
                sb.Append(" CategoryID,GroupID, desigid, ");
                sb.Append(" Batchid,ConvRate,WebFlag,ESICChallanId, ");
                sb.Append(" PTChallanId,PFChallanId,L1,L1_increm, ");
                sb.Append(" L1_ench,L2,L2_increm,L2_ench, ");
                sb.Append(" L3,L3_increm,L3_ench,L4, ");
                sb.Append(" L4_increm,L4_ench,L5,L5_increm, ");
                sb.Append(" L5_ench,CurrencyId,P_Count,AdjustIn, ");
                sb.Append(" SupSubType,SupType,Narration,ticket_no, ");
                sb.Append(" GradeId,BranchId,DeptId,emp_code ");
                sb.Append(" FROM atten ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Both bounds are bound whenever FromMnthYr is nonzero, so ToMnthYr must then be
                // set as well. For example, FromMnthYr 5 with ToMnthYr 0 gives mnth_year >= 5 AND
                // mnth_year <= 0, which no row meets.
                if (FromMnthYr != 0)
                {
                    sb.Append(" AND mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = FromMnthYr;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = ToMnthYr;
                }
                // This filter is appended after the range, so its parameter is added third. That
                // keeps the Add order the same as the order of the ? marks.
                if (emp_code != 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                mCmd1.CommandText = sb.ToString();

                // The command text used here includes whichever of the two optional filters were
                // appended above.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            SalaryDaysListView objSalaryDaysListView = new SalaryDaysListView();
                            objSalaryDaysListView.day_paid = Conversion.Val(string.Concat(dr["day_paid"]));
                            objSalaryDaysListView.ticket_no = Convert.ToInt32(dr["ticket_no"]);
                            objSalaryDaysListView.P_Count = Convert.ToByte(dr["P_Count"]);
                            objSalaryDaysListView.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objSalaryDaysListView.basic = Conversion.Val(string.Concat(dr["basic"]));
                            objSalaryDaysListView.wkly_off = Conversion.Val(string.Concat(dr["wkly_off"]));
                            objSalaryDaysListView.tot_day = Conversion.Val(string.Concat(dr["tot_day"]));
                            objSalaryDaysListView.day_present = Conversion.Val(string.Concat(dr["day_present"]));
                            objSalaryDaysListView.sk_leave = Conversion.Val(string.Concat(dr["sk_leave"]));
                            objSalaryDaysListView.priv_leave = Conversion.Val(string.Concat(dr["priv_leave"]));
                            objSalaryDaysListView.cas_leave = Conversion.Val(string.Concat(dr["cas_leave"]));
                            objSalaryDaysListView.compen_leave_enjoy = Conversion.Val(string.Concat(dr["compen_leave_enjoy"]));
                            objSalaryDaysListView.ot_hours = Conversion.Val(string.Concat(dr["ot_hours"]));
                            objSalaryDaysListView.ot_amount = Conversion.Val(string.Concat(dr["ot_amount"]));
                            objSalaryDaysListView.compen_leave_accrued = Conversion.Val(string.Concat(dr["compen_leave_accrued"]));
                            objSalaryDaysListView.new_basic = Conversion.Val(string.Concat(dr["new_basic"]));
                            objSalaryDaysListView.leave_wo_pay = Conversion.Val(string.Concat(dr["leave_wo_pay"]));
                            objSalaryDaysListView.paid_holiday = Conversion.Val(string.Concat(dr["paid_holiday"]));
                            objSalaryDaysListView.day_absent = Conversion.Val(string.Concat(dr["day_absent"]));
                            objSalaryDaysListView.shift_1 = Conversion.Val(string.Concat(dr["shift_1"]));
                            objSalaryDaysListView.shift_2 = Conversion.Val(string.Concat(dr["shift_2"]));
                            objSalaryDaysListView.shift_3 = Conversion.Val(string.Concat(dr["shift_3"]));
                            objSalaryDaysListView.PLEnch = Conversion.Val(string.Concat(dr["plench"]));
                            objSalaryDaysListView.sk_increm = Conversion.Val(string.Concat(dr["sk_increm"]));
                            objSalaryDaysListView.cas_increm = Conversion.Val(string.Concat(dr["cas_increm"]));
                            objSalaryDaysListView.priv_increm = Conversion.Val(string.Concat(dr["priv_increm"]));
                            objSalaryDaysListView.compen_increm = Conversion.Val(string.Concat(dr["compen_increm"]));
                            objSalaryDaysListView.OthLeave = Conversion.Val(string.Concat(dr["OthLeave"]));
                            objSalaryDaysListView.OthIncrement = Conversion.Val(string.Concat(dr["OthIncrement"]));
                            objSalaryDaysListView.CLEnch = Conversion.Val(string.Concat(dr["clench"]));
                            objSalaryDaysListView.skench = Conversion.Val(string.Concat(dr["skench"]));
                            objSalaryDaysListView.OTEnch = Conversion.Val(string.Concat(dr["otench"]));
                            objSalaryDaysListView.COEnch = Conversion.Val(string.Concat(dr["coench"]));
                            objSalaryDaysListView.L1 = Conversion.Val(string.Concat(dr["L1"]));
                            objSalaryDaysListView.L1_increm = Conversion.Val(string.Concat(dr["L1_increm"]));
                            objSalaryDaysListView.L1_ench = Conversion.Val(string.Concat(dr["L1_ench"]));
                            objSalaryDaysListView.L2 = Conversion.Val(string.Concat(dr["L2"]));
                            objSalaryDaysListView.L2_increm = Conversion.Val(string.Concat(dr["L2_increm"]));
                            objSalaryDaysListView.L2_ench = Conversion.Val(string.Concat(dr["L2_ench"]));
                            objSalaryDaysListView.L3 = Conversion.Val(string.Concat(dr["L3"]));
                            objSalaryDaysListView.L3_increm = Conversion.Val(string.Concat(dr["L3_increm"]));
                            objSalaryDaysListView.L3_ench = Conversion.Val(string.Concat(dr["L3_ench"]));
                            objSalaryDaysListView.L4 = Conversion.Val(string.Concat(dr["L4"]));
                            objSalaryDaysListView.L4_increm = Conversion.Val(string.Concat(dr["L4_increm"]));
                            objSalaryDaysListView.L4_ench = Conversion.Val(string.Concat(dr["L4_ench"]));
                            objSalaryDaysListView.L5 = Conversion.Val(string.Concat(dr["L5"]));
                            objSalaryDaysListView.L5_increm = Conversion.Val(string.Concat(dr["L5_increm"]));
                            objSalaryDaysListView.L5_ench = Conversion.Val(string.Concat(dr["L5_ench"]));
                            objSalaryDaysListView.not_hours = Conversion.Val(string.Concat(dr["not_hours"]));
                            LstSalaryDaysView.Add(objSalaryDaysListView);
                        }
                    }
                    dr.Close();
                }
                return LstSalaryDaysView;
            }
            catch (Exception ex)
            {
                Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, objType, ExceptionHandler.ExceptionType.Error);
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
        #endregion List
        #region "Actual PF Act Defn fetching for Proctype 34"
        /// <summary>
        /// Returns, for one employee and month key, each requested atten column plus the matching
        /// supplementary total. The result is keyed by the column names exactly as given in cols.
        /// For example, cols ["basic"] with atten basic 1000 and suplimen sums of 250 gives
        /// {"basic": 1250}.
        /// </summary>
        public Dictionary<string, double> getActualPaidAmount(List<string> cols, int mnth_year, int emp_code)
        {
            // Keys are added only from the atten row, and the suplimen pass adds to those existing
            // entries.
            Dictionary<string, double> m_Dict = new Dictionary<string, double>();

            try
            {

                DBCommon.GetCommand(ref mCmd1);
                List<SalaryDaysListView> LstSalaryDaysView = new List<SalaryDaysListView>();
                sb = new StringBuilder();
                sb.Append(" SELECT ");

                // Column names are written straight into the select list, so each entry must be a
                // valid atten column name.
                foreach (string col in cols)
                {
                    sb.Append(col);
                    sb.Append(",");
                }
                // Removes the comma left after the last column. For example, "SELECT basic,hra,"
                // becomes "SELECT basic,hra".
                if (sb[sb.Length - 1] == ',')
                    sb.Length--;
                sb.Append(" FROM atten ");
                sb.Append(" WHERE 1=1 ");
                sb.Append(" AND mnth_year = ?  ");
                sb.Append(" AND emp_code = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first matching atten row is read. Adding a key that is already
                    // present throws, so a duplicate name in cols sends the method to the catch
                    // block, which returns null.
                    if (dr.HasRows && dr.Read())
                    {
                        foreach (string colItem in cols)
                        {
                            m_Dict.Add(colItem, Conversion.Val(string.Concat(dr[colItem])));
                        }
                    }
                    dr.Close();
                }

                // Second pass: sums the same columns over the supplementary rows that count toward
                // this month.
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                foreach (string suplimenCol in cols)
                {
                    // Each sum is aliased as "s" plus the column name. The read loop below strips
                    // that first character to find the dictionary key again, so the alias prefix
                    // must stay exactly one character long.
                    sb.Append("SUM(");
                    sb.Append(suplimenCol);
                    sb.Append(") as s");
                    sb.Append(suplimenCol);
                    sb.Append(",");
                }
                if (sb[sb.Length - 1] == ',')
                    sb.Length--;
                sb.Append(" FROM suplimen ");
                sb.Append(" WHERE 1=1 ");
                // Type A rows count when paidIn equals the month key, and types S and V count when
                // adjustin does. The extra parentheses keep the emp_code condition applied to both
                // branches.
                sb.Append(" AND ((SupType='A' AND paidIn = ?)  ");
                sb.Append(" OR ((SupType='S' or SupType='V') AND adjustin = ?)) ");
                sb.Append(" AND emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The month key is bound twice, once for each branch of the OR, then the employee,
                // which matches the three ? marks in their order.
                mCmd1.Parameters.Add("@paidIn", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@adjustin", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // An aggregate with no GROUP BY returns one row even when no suplimen rows
                    // match. Its NULL sums go through Val as 0, so the atten values are kept
                    // unchanged.
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            for (int i = 0; i < dr.FieldCount; i++)
                            {
                                // The += needs the key to exist already from the atten pass. When
                                // no atten row matched, the dictionary is empty, this lookup
                                // throws, and the catch block returns null.
                                m_Dict[dr.GetName(i).Substring(1)] +=
                                Conversion.Val(string.Concat(dr[i]));
                            }
                        }
                    }
                    dr.Close();
                }
            }

            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, objType, ExceptionHandler.ExceptionType.Error);
                // On failure no partial dictionary is returned. The caller gets null, even if the
                // atten pass had already filled some keys.
                return null;
            }
            finally
            {
                // Closes whichever reader the failing pass left open. On the normal path both
                // readers are already closed.
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }
            // Reached only when both passes finish. The dictionary holds one entry for each
            // requested column, or none when no atten row matched and no suplimen rows followed.
            return m_Dict;
        }
        #endregion
        public bool ValidateStartProcess()
        {
            bool valid = false;
            return valid;
        }
    }
}
