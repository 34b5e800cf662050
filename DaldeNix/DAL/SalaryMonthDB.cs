/*
 * Reads and writes rows of the month table, each keyed by mnth and year and carrying the salary
 * period dates (DTFrom/DTto, DtFrom1/DtTo1 and the OT dates), and answers related questions
 * against atten, suplimen, BatchTrans, empinfo and the loan tables. Every method builds SQL in the
 * shared StringBuilder sb, adds parameters to the shared OleDbCommand mCmd1 in the order of the
 * positional ? markers, and runs it through objDB, reading results with the shared reader dr.
 * Because sb, mCmd1, dr, obj and lstobj are instance fields, a method that calls another (Save
 * into GetItem, GetList into the count helpers, the date checks into GetList) must finish with the
 * callee before building its own command. Two calls running at once on one instance would
 * overwrite each other's command and reader. Errors are logged through ExceptionHandler and
 * returned as sentinel values (null, false, 0, -1, -2) rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using DraroTro.BO.Salary;
using Microsoft.VisualBasic;
using PelriZa.Factory;
using System.Data.Common;
using System.Configuration;
using PelriZa;
using PelriZa.Interface;
using SylaTec;
using SpineDBHelper;
using DaldeNix.DAL;
using SpinePayCommon.BO;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Each instance owns one database object from SpineDatabaseFactory and reuses it for every
    /// query it runs.
    /// </summary>
    public class SalaryMonthDB
    {
        /// <summary>
        /// Fully qualified name of this class; every catch block passes Type.GetType of it to
        /// ExceptionHandler.ExceptionLog so the log records which type failed.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SalaryMonthDB";
        /// <summary>
        /// Query text builder, replaced or cleared at the start of each method; nested calls
        /// replace it too, which is why Save clears it after calling GetItem.
        /// </summary>
        StringBuilder sb = null;
        /// <summary>
        /// Database access object created by the constructors; all queries go through its
        /// ExecReader, ExecNonQuery or ExecDataSet.
        /// </summary>
        IDatabase objDB = null;
        /// <summary>
        /// Serves only as a holder for CommandText and the parameter collection handed to objDB;
        /// each method passes it to DBCommon.GetCommand before use.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader shared by most methods; their finally blocks close it if still open. The two
        /// employee count methods declare a local reader instead, so calling them from GetList's
        /// read loop leaves this field on GetList's open reader.
        /// </summary>
        DbDataReader dr = null;
        /// <summary>
        /// Last SalaryMonth built by a read method; single-row getters reset it to null first so a
        /// miss returns null.
        /// </summary>
        SalaryMonth obj = null;
        /// <summary>
        /// List filled by GetList and GetProcessedMnthList; each call assigns a new list, so a list
        /// returned earlier is not changed by a later call.
        /// </summary>
        List<SalaryMonth> lstobj = null;
        /// <summary>
        /// Company code from the first constructor, passed on to BatchMastDB and SalaryProcessDB in
        /// Delete and the count methods; the provider-string constructor does not assign it.
        /// </summary>
        String mCompanyCode = "";
        /// <summary>
        /// Connection string after GlobalFunctions.EncodeData; CheckEmployeeSalaryStructureAdded
        /// passes it to DBCommon.IsRecordExist instead of using objDB.
        /// </summary>
        String mProvider = "";
        /// <summary>
        /// Database type derived from the configured provider name by
        /// GlobalFunctions.SetDatabaseType and handed to the factory.
        /// </summary>
        Int32 mGDatabaseType = 0;

        /// <summary>
        /// Looks up the configuration connection string entry named by the company code; if no
        /// entry has that name the indexer returns null and the property access throws, so the code
        /// must match a configured name.
        /// </summary>
        public SalaryMonthDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;

            // Both the connection string and its provider name come from the same configuration
            // entry.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);

            // The encoded string, not the raw configuration value, is what mProvider holds and
            // what the factory receives.
            mProvider = GlobalFunctions.EncodeData(mProvider);

            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Builds the database object straight from a provider string and type without reading
        /// configuration; mCompanyCode and mProvider keep their initial values, and the methods
        /// that pass them on receive those values.
        /// </summary>
        public SalaryMonthDB(String mProvider, Int32 dbType)
        {
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }



        /// <summary>
        /// Returns true when at least one month row has this mnth and year, false when none does or
        /// when the query throws (the error is logged first).
        /// </summary>
        public bool IsMonthExist(byte mnth, Int32 year)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            bool blnSuccess = false;
            try
            {

                sb = new StringBuilder();
                sb.Append(" Select mnth FROM month");
                sb.Append(" WHERE mnth = ? ");
                sb.Append(" AND year = ?");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = mnth;
                mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = year;



                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader leaves the result false, the same answer as a month that does not
                // exist.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        blnSuccess = true;
                    }
                    dr.Close();
                }

            }
            catch (Exception ex)
            {

                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check month existence.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return false;
            }
            finally
            {
                // Closes the reader only if an exception left it open; the normal path has already
                // closed it.
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
            return blnSuccess;
        }


        /// <summary>
        /// Upserts a month: when GetItem finds no row for obj.mnth and obj.year it inserts,
        /// otherwise it updates that row. Returns objDB.ExecNonQuery's result, or -1 after logging
        /// an exception.
        /// </summary>
        public int Save(SalaryMonth obj)
        {

            try
            {

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // GetItem also returns null when its own query fails, so a lookup error sends Save
                // down the insert branch. GetItem reuses mCmd1 and replaces sb, which is why both
                // branches clear sb and the parameters are cleared again before being added.
                if (GetItem(obj.mnth, obj.year) == null)
                {
                    sb.Clear();
                    sb.Append(" Insert into month( ");
                    sb.Append(" tot_day, wkly_off, lock_st ");
                    sb.Append(", da, plb, cri, ProcessDT ");
                    sb.Append(", DTFrom, DTto, paidholiday, MakerCode ");
                    sb.Append(", Checker, CheckerCode, mnth_pass, DtFrom1 ");
                    sb.Append(", DtTo1, status, OTFromDate, OTToDate ");
                    sb.Append(", mnth, year ) ");
                    sb.Append(" values ( ");
                    // Twenty-one markers for the twenty-one listed columns, with mnth and year
                    // last so that one parameter sequence serves both the insert and the update.
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? , ?  ) ");

                }

                else
                {
                    sb.Clear();
                    sb.Append(" Update month Set  ");
                    sb.Append(" tot_day = ?, wkly_off = ?, lock_st = ?");
                    sb.Append(", da = ?, plb = ?, cri = ?, ProcessDT = ?");
                    sb.Append(", DTFrom = ?, DTto = ?, paidholiday = ?, MakerCode = ?");
                    sb.Append(", Checker = ?, CheckerCode = ?, mnth_pass = ?, DtFrom1 = ?");
                    sb.Append(", DtTo1 = ?, status = ?, OTFromDate = ?, OTToDate = ? ");
                    // mnth and year come last in the WHERE clause, matching their position in the
                    // insert column list, so the parameters added below bind correctly for either
                    // statement.
                    sb.Append(" Where mnth = ? AND year = ? ");

                }

                mCmd1.CommandText = sb.ToString();


                // Parameters are added in exactly the column order shared by both statements; the
                // ? markers are positional, so moving an Add call shifts values into the wrong
                // columns.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@tot_day", OleDbType.Double).Value = obj.tot_day;
                mCmd1.Parameters.Add("@wkly_off", OleDbType.Double).Value = obj.wkly_off;
                mCmd1.Parameters.Add("@lock_st", OleDbType.VarChar).Value = obj.lock_st;
                mCmd1.Parameters.Add("@da", OleDbType.Double).Value = obj.da;
                mCmd1.Parameters.Add("@plb", OleDbType.Double).Value = obj.plb;
                mCmd1.Parameters.Add("@cri", OleDbType.Double).Value = obj.cri;
                mCmd1.Parameters.Add("@ProcessDT", OleDbType.DBDate).Value = obj.ProcessDT;
                mCmd1.Parameters.Add("@DTFrom", OleDbType.DBDate).Value = obj.DTFrom;
                mCmd1.Parameters.Add("@DTto", OleDbType.DBDate).Value = obj.DTto;
                mCmd1.Parameters.Add("@paidholiday", OleDbType.Double).Value = obj.paidholiday;
                mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = obj.MakerCode;
                mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = obj.Checker;
                mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = obj.CheckerCode;
                mCmd1.Parameters.Add("@mnth_pass", OleDbType.VarChar).Value = obj.mnth_pass;
                mCmd1.Parameters.Add("@DtFrom1", OleDbType.DBDate).Value = obj.DtFrom1;
                mCmd1.Parameters.Add("@DtTo1", OleDbType.DBDate).Value = obj.DtTo1;
                mCmd1.Parameters.Add("@status", OleDbType.TinyInt).Value = obj.status;

                // OT dates equal to DateTime.MinValue are stored as NULL. The read methods turn a
                // NULL date back into DateTime.MinValue through Convert.ToDateTime(null), so a
                // month with no OT range round-trips unchanged.
                if (obj.OTFromDate == null || obj.OTFromDate == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@OTFromDate", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@OTFromDate", OleDbType.DBDate).Value = obj.OTFromDate;
                }

                if (obj.OTToDate == null || obj.OTToDate == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@OTToDate", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@OTToDate", OleDbType.DBDate).Value = obj.OTToDate;
                }


                // The key columns, inserted as values on the insert path and used to find the row
                // on the update path.
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = obj.mnth;
                mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = obj.year;


                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return -1;
            }
        }
        //Delete function
        public int Delete(SalaryMonth obj, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {

            try
            {
                DBCommon.GetCommand(ref mCmd1);
                // Combined month-year key used by the dependency checks below; the month table
                // itself is deleted by mnth and year.
                Int32 lnMnthyr = CommonFunctions.MonthYear(obj.year, obj.mnth);

                // Built from mCompanyCode and the caller's identity; a batch already recorded for
                // the month blocks the delete before any table is queried here.
                BatchMastDB objBatchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);
                if (objBatchMastDB.IsBatchExists(lnMnthyr, 0))
                {

                    return -2;
                }

                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                // The three reference checks run in turn and return -2 at the first table holding
                // a row for the month.
                sb.Append(" Select loan_mnth_year from loantrans Where loan_mnth_year = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // This one parameter is not cleared before the loanbasket and EmpRequest queries,
                // so the same month-year value also feeds their single ? marker.
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = lnMnthyr;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        return -2;
                    }
                    dr.Close();
                }

                sb.Clear();
                sb.Append(" Select loan_mnth_year from loanbasket Where loan_mnth_year = ? ");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        return -2;
                    }
                    dr.Close();
                }

                sb.Clear();
                sb.Append(" Select mnth_year from EmpRequest Where mnth_year = ? ");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        return -2;
                    }
                    dr.Close();
                }

                sb.Clear();
                // Parameters are reset because the delete needs two markers, mnth then year,
                // instead of the single month-year one.
                mCmd1.Parameters.Clear();
                sb.Append(" Delete from  month Where mnth = ? AND year = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = obj.mnth;
                mCmd1.Parameters.Add("@year", OleDbType.Decimal).Value = obj.year;



                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                // Errors whose message contains FK_ are reported as -2, the same result the
                // explicit reference checks give.
                if (ex.Message.Contains("FK_"))
                {
                    return -2;
                }
                return -1;

            }

        }

        /// <summary>
        /// Get single item
        /// </summary>
        public SalaryMonth GetItem(byte mnth, Int32 year)
        {
            try
            {
                obj = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" wkly_off,tot_day,year,mnth, ");
                sb.Append(" lock_st,da,plb,cri, ");
                sb.Append(" ProcessDT,DTFrom,DTto,paidholiday, ");
                sb.Append(" MakerCode,Checker,CheckerCode,mnth_pass, ");
                sb.Append(" DtFrom1,DtTo1,status,OTFromDate, ");
                sb.Append(" OTToDate ");
                sb.Append(" FROM month ");
                // The WHERE clause lists year before mnth, so the year parameter is added first
                // below.
                sb.Append(" WHERE year = ? AND mnth = ?");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@year", OleDbType.SmallInt).Value = year;
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = mnth;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first matching row is mapped.
                        dr.Read();

                        obj = new SalaryMonth();


                        // Numeric columns go through dr[col] + "" and Conversion.Val, so a NULL
                        // becomes 0 instead of throwing; a NULL paidholiday, for example, yields
                        // 0.0.
                        obj.wkly_off = Convert.ToDouble(Conversion.Val(dr["wkly_off"] + ""));
                        obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                        obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                        obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                        obj.mnth_year_name = CommonFunctions.GetMonthYearName(Convert.ToInt32(Conversion.Val(dr["mnth"] + "")), Convert.ToInt32(Conversion.Val(dr["year"] + "")), "MMM");
                        obj.lock_st = Convert.ToString(dr["lock_st"]);
                        obj.da = Convert.ToDouble(Conversion.Val(dr["da"] + ""));
                        obj.plb = Convert.ToDouble(Conversion.Val(dr["plb"] + ""));
                        obj.cri = Convert.ToDouble(Conversion.Val(dr["cri"] + ""));
                        // A DBNull date passes null to Convert.ToDateTime, which yields
                        // DateTime.MinValue; callers test for that value rather than for null.
                        obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                        obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                        obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                        obj.paidholiday = Convert.ToDouble(Conversion.Val(dr["paidholiday"] + ""));
                        obj.MakerCode = Convert.ToInt32(Conversion.Val(dr["MakerCode"] + ""));
                        obj.Checker = Convert.ToString(dr["Checker"]);
                        obj.CheckerCode = Convert.ToInt32(Conversion.Val(dr["CheckerCode"] + ""));
                        obj.mnth_pass = Convert.ToString(dr["mnth_pass"]);
                        obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                        obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                        obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                        obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                        obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                        // mnth_year is computed by CommonFunctions.MonthYear from year and mnth,
                        // not read from the table.
                        obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);

                    }
                    dr.Close();
                }

                return obj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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
        /// Splits a combined month-year value with the CommonFunctions helpers and delegates to the
        /// mnth/year overload. A month part that does not fit a byte makes Convert.ToByte throw,
        /// and this overload has no catch of its own.
        /// </summary>
        public SalaryMonth GetItem(int mnth_year)
        {
            Byte mnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year));
            int year = CommonFunctions.GetYearFromMnthYear(mnth_year);
            return GetItem(mnth, year);
        }

        /// <summary>
        /// Get List
        /// </summary>
        public List<SalaryMonth> GetList(bool showEmpCount = false)
        {
            return GetList(0, 0, 0, 0, null, null, showEmpCount);
        }
        /// <summary>
        /// Each filter is ANDed onto WHERE 1=1 only when both values of its pair are set; a zero or
        /// null value drops that filter. Rows are ordered by year then mnth, both descending.
        /// Returns an empty list when nothing matches and null when the query fails.
        /// </summary>
        public List<SalaryMonth> GetList(Int32 fromYear, Int32 toYear, Int32 fromMnthYear = 0, Int32 toMnthYear = 0, DateTime? processDateFrom = null, DateTime? processDateTo = null, bool showEmpCount = false)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                lstobj = new List<SalaryMonth>();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  ");
                sb.Append(" wkly_off, tot_day,year,mnth, ");
                sb.Append(" lock_st,da,plb,cri, ");
                sb.Append(" ProcessDT,DTFrom,DTto,paidholiday, ");
                sb.Append(" MakerCode,Checker,CheckerCode,mnth_pass, ");
                sb.Append(" DtFrom1,DtTo1,status,OTFromDate, ");
                sb.Append(" OTToDate ");
                sb.Append(" FROM month ");
                sb.Append(" Where 1=1 ");

                // Matches rows whose year equals either value, not the years between: fromYear
                // 2022 and toYear 2024 return 2022 and 2024 rows but no 2023 rows.
                if (fromYear > 0 && toYear > 0)
                {
                    sb.Append(" AND (year = ?");
                    sb.Append(" OR year = ? )");
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = fromYear;
                    mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = toYear;
                }

                if (fromMnthYear > 0 && toMnthYear > 0)
                {
                    // Builds a year plus two-digit month string per row and compares it with the
                    // integer bounds: year 2023 and mnth 4 give '2023' + '04' = '202304', which
                    // falls inside bounds 202301 and 202312, so the bounds are given as yyyymm.
                    sb.Append(" AND (CAST(year AS NVARCHAR) + IIF(len(mnth) = 1, '0' + CAST(mnth AS NVARCHAR), CAST(mnth AS NVARCHAR)) >= ? AND ");
                    sb.Append(" CAST(year AS NVARCHAR) + IIF(len(mnth) = 1, '0' + CAST(mnth AS NVARCHAR), CAST(mnth AS NVARCHAR)) <= ? )");
                    mCmd1.Parameters.Add("@fromMnthYear", OleDbType.Integer).Value = fromMnthYear;
                    mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = toMnthYear;
                }

                // Both process dates must be non-null and differ from DateTime.MinValue for this
                // filter to apply.
                if ((processDateFrom != null && processDateFrom.Value != DateTime.MinValue) && (processDateTo != null && processDateTo.Value != DateTime.MinValue))
                {
                    // Keeps months whose DtFrom1..DtTo1 range covers the whole requested span: for
                    // 10 Mar to 20 Mar, a month running 1 Mar to 31 Mar qualifies, while one
                    // ending 15 Mar does not.
                    sb.Append(" AND DtFrom1 <= ? AND DtTo1 >= ? ");
                    mCmd1.Parameters.Add("@DtFrom1", OleDbType.Date).Value = Convert.ToDateTime(processDateFrom);
                    mCmd1.Parameters.Add("@DtTo1", OleDbType.Date).Value = Convert.ToDateTime(processDateTo);
                }
                sb.Append(" order by year desc , mnth desc ");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            obj = new SalaryMonth();

                            obj.wkly_off = Convert.ToDouble(Conversion.Val(dr["wkly_off"] + ""));
                            obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                            obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                            obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                            obj.lock_st = Convert.ToString(dr["lock_st"]);
                            obj.da = Convert.ToDouble(Conversion.Val(dr["da"] + ""));
                            obj.plb = Convert.ToDouble(Conversion.Val(dr["plb"] + ""));
                            obj.cri = Convert.ToDouble(Conversion.Val(dr["cri"] + ""));
                            obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                            obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                            obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                            obj.paidholiday = Convert.ToDouble(Conversion.Val(dr["paidholiday"] + ""));
                            obj.MakerCode = Convert.ToInt32(Conversion.Val(dr["MakerCode"] + ""));
                            obj.Checker = Convert.ToString(dr["Checker"]);
                            obj.CheckerCode = Convert.ToInt32(Conversion.Val(dr["CheckerCode"] + ""));
                            obj.mnth_pass = Convert.ToString(dr["mnth_pass"]);
                            obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                            obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                            obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                            obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                            obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                            obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);
                            obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");

                            // Each listed month costs two more queries. The helpers declare their
                            // own reader, so the field dr still holds this loop's reader when they
                            // return; they do replace mCmd1 and sb, which this loop no longer
                            // needs.
                            if (showEmpCount)
                            {
                                obj.ActiveEmpCount = GetEmpCountByProcessStartDate(obj);
                                obj.ProcessedEmpCount = GetProcessedEmpCountForMonth(obj);
                                // The active count already excludes processed employees, so it is the pending count.
                                obj.PendingEmpCount = obj.ActiveEmpCount;
                            }

                            lstobj.Add(obj);

                        }
                    }
                    dr.Close();
                }
                return lstobj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth list.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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
        /// Same as the year-filtered overload with both years 0, so no year filter applies.
        /// </summary>
        public List<SalaryMonth> GetProcessedMnthList(bool getSupplementaryMonths, bool getArrearsMonths, int supplementaryPayslipType)
        {
            return GetProcessedMnthList(0, 0, getSupplementaryMonths, getArrearsMonths, supplementaryPayslipType);
        }
        /// <summary>
        /// With both flags false, returns full month rows that have at least one atten row, newest
        /// first. Otherwise reads distinct month-year values from suplimen (type S when
        /// getSupplementaryMonths, else type A; S wins if both are set) and returns objects
        /// carrying only year, mnth, mnth_year and mnth_year_name.
        /// </summary>
        public List<SalaryMonth> GetProcessedMnthList(Int32 fromYear, Int32 toYear, bool getSupplementaryMonths, bool getArrearsMonths, int supplementaryPayslipType)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                lstobj = new List<SalaryMonth>();
                mCmd1.Parameters.Clear();

                if (!getSupplementaryMonths && !getArrearsMonths)
                {
                    sb.Append(" SELECT DISTINCT ");
                    sb.Append(" month.wkly_off, month.tot_day, month.year, month.mnth, ");
                    sb.Append(" month.lock_st, month.da, month.plb, month.cri, ");
                    sb.Append(" month.ProcessDT, month.DTFrom, month.DTto, month.paidholiday, ");
                    sb.Append(" month.MakerCode, month.Checker, month.CheckerCode, month.mnth_pass, ");
                    sb.Append(" month.DtFrom1, month.DtTo1, month.status, month.OTFromDate, month.OTToDate ");
                    // The inner join keeps only months with attendance rows; DISTINCT collapses
                    // the one-row-per-atten-row join back to one row per month.
                    sb.Append(" FROM month INNER JOIN atten ");
                    sb.Append(" ON month.year = atten.year AND month.mnth = atten.mnth ");
                    sb.Append(" Where 1=1 ");

                    if (fromYear > 0 && toYear > 0)
                    {
                        // Same either-year match as GetList, applied to month.year.
                        sb.Append(" AND (month.year = ? OR month.year = ? ) ");
                        mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = fromYear;
                        mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = toYear;
                    }
                    sb.Append(" ORDER BY month.year desc, month.mnth desc ");


                    mCmd1.CommandText = sb.ToString();
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                obj = new SalaryMonth();

                                obj.wkly_off = Convert.ToDouble(Conversion.Val(dr["wkly_off"] + ""));
                                obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                                obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                                obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                                obj.lock_st = Convert.ToString(dr["lock_st"]);
                                obj.da = Convert.ToDouble(Conversion.Val(dr["da"] + ""));
                                obj.plb = Convert.ToDouble(Conversion.Val(dr["plb"] + ""));
                                obj.cri = Convert.ToDouble(Conversion.Val(dr["cri"] + ""));
                                obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                                obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                                obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                                obj.paidholiday = Convert.ToDouble(Conversion.Val(dr["paidholiday"] + ""));
                                obj.MakerCode = Convert.ToInt32(Conversion.Val(dr["MakerCode"] + ""));
                                obj.Checker = Convert.ToString(dr["Checker"]);
                                obj.CheckerCode = Convert.ToInt32(Conversion.Val(dr["CheckerCode"] + ""));
                                obj.mnth_pass = Convert.ToString(dr["mnth_pass"]);
                                obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                                obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                                obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                                obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                                obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                                obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);
                                obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");

                                lstobj.Add(obj);

                            }
                        }
                        dr.Close();
                    }
                }
                else
                {
                    sb.Append(" SELECT DISTINCT ");
                    // Payslip type 1 reads the paidin column and any other type reads mnth_year;
                    // the ORDER BY below makes the same choice so the sort follows the selected
                    // column.
                    if (supplementaryPayslipType == 1)
                        sb.Append(" paidin ");
                    else
                        sb.Append(" mnth_year ");
                    sb.Append(" FROM suplimen ");
                    sb.Append(" Where 1=1 ");

                    if (getSupplementaryMonths)
                    {
                        sb.Append(" AND suplimen.SupType = 'S' ");
                    }
                    else if (getArrearsMonths)
                    {
                        sb.Append(" AND suplimen.SupType = 'A' ");
                    }

                    if (fromYear > 0 && toYear > 0)
                    {
                        sb.Append(" AND (suplimen.year = ? OR suplimen.year = ? ) ");
                        mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = fromYear;
                        mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = toYear;
                    }
                    sb.Append(" ORDER BY ");
                    if (supplementaryPayslipType == 1)
                        sb.Append(" paidin ");
                    else
                        sb.Append(" mnth_year ");
                    sb.Append(" desc ");


                    mCmd1.CommandText = sb.ToString();
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                obj = new SalaryMonth();

                                // Types 2 and 3 decode mnth_year. For a type other than 1, 2 or 3
                                // the query still selects mnth_year but neither branch runs, so
                                // year and mnth stay 0.
                                if (supplementaryPayslipType == 1)
                                {
                                    obj.year = CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(Conversion.Val(dr["paidin"] + "")));
                                    obj.mnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(Conversion.Val(dr["paidin"] + ""))));
                                }
                                else if (supplementaryPayslipType == 2 || supplementaryPayslipType == 3)
                                {
                                    obj.year = CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(Conversion.Val(dr["mnth_year"] + "")));
                                    obj.mnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""))));
                                }

                                // mnth_year is recomputed from the decoded year and mnth rather
                                // than copied from the column.
                                obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);
                                obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");

                                lstobj.Add(obj);

                            }
                        }
                        dr.Close();
                    }
                }



                return lstobj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Processed Salary Month list.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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
        /// Counts empinfo rows passing SpinePayFilters.BuildCurrentEmpCond for the month's date
        /// range: the month row's DtFrom1..DtTo1 when it exists, else the dates from
        /// GetStartDateOfMonth and GetLastDateOfMonth. With forMonthLock, only employees with no
        /// Atten row for mnth_year are counted. Returns 0 on error.
        /// </summary>
        public int GetLiveEmployeeCountForMonth(int mnth_year, bool forMonthLock = false, byte? EmpSettleType = null, bool checkWithProcessStartDate = false)
        {
            int lnEmpCount = 0;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);

                sb.Append(" Select Count(1) TotalEmployees from empinfo  ");
                // To get list of only those employees whose salary is not processed for the Month and Year - only for Mnth Lock.
                if (forMonthLock)
                {
                    // Added before BuildCurrentEmpCond adds its own parameters, because the join's
                    // ? precedes the WHERE markers in the text.
                    sb.Append(" LEFT OUTER JOIN Atten on empinfo.emp_code = Atten.emp_code and Atten.mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                sb.Append(" where 1=1 ");

                Byte lnMnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year));
                Int32 lnYear = CommonFunctions.GetYearFromMnthYear(mnth_year);

                // A separate SalaryMonthDB runs GetItem on its own command and builder, leaving
                // this instance's mCmd1 and sb, which already hold the join text and parameter,
                // intact.
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(lnMnth, lnYear);

                // Defaults to current employees; a supplied byte is cast straight to the
                // EmpSettleType enum.
                SpinePayFilters.EmpSettleType Settletype = SpinePayFilters.EmpSettleType.CurrentEmployees;
                if (EmpSettleType != null)
                {
                    Settletype = (SpinePayFilters.EmpSettleType)EmpSettleType.Value;
                }
                if (objSalaryMonth != null)
                {
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), Settletype, checkWithProcessStartDate: checkWithProcessStartDate));
                }
                else
                {
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, CommonFunctions.GetStartDateOfMonth(mnth_year), CommonFunctions.GetLastDateOfMonth(mnth_year), Settletype, checkWithProcessStartDate: checkWithProcessStartDate));
                }

                if (forMonthLock)
                {
                    // With the left join, a NULL Atten.emp_code means the employee has no
                    // attendance row for that month.
                    sb.Append(" AND Atten.emp_code IS NULL ");
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Count(1) always returns one row, so Read is called without checking its
                    // result.
                    dr.Read();
                    lnEmpCount = Convert.ToInt32(Conversion.Val(dr["TotalEmployees"]));
                    dr.Close();
                }
                return lnEmpCount;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Total Employees for BatchMast.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Counts employees for licensing: with a month-year it applies the same current-employee
        /// filter as GetLiveEmployeeCountForMonth; with 0 it counts employees whose do_left is
        /// today or later. Returns 0 on error.
        /// </summary>
        public Int32 GetLiveEmployeeCountForLicense_Process(Int32 mnth_year = 0)
        {
            Int32 lnEmpCount = 0;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);

                sb.Append(" Select Count(1) TotalEmployees from empinfo  ");
                sb.Append(" where 1=1 ");

                if (mnth_year != 0)
                {
                    Byte lnMnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year));
                    Int32 lnYear = CommonFunctions.GetYearFromMnthYear(mnth_year);

                    // A separate instance again keeps GetItem from touching this command's text
                    // and parameters.
                    SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                    SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(lnMnth, lnYear);


                    if (objSalaryMonth != null)
                    {
                        sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SpinePayFilters.EmpSettleType.CurrentEmployees));
                    }
                    else
                    {
                        sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, CommonFunctions.GetStartDateOfMonth(mnth_year), CommonFunctions.GetLastDateOfMonth(mnth_year), SpinePayFilters.EmpSettleType.CurrentEmployees));
                    }
                }
                else
                {
                    // Compared against today's date without time, so an employee whose leaving
                    // date is today is still counted.
                    sb.Append(" AND empinfo.do_left >= ? ");
                    mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = DateTime.Now.Date;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    dr.Read();
                    lnEmpCount = Convert.ToInt32(Conversion.Val(dr["TotalEmployees"]));
                    dr.Close();
                }
                return lnEmpCount;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Total Employees for License.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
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
        /// Latest processed month for the employee within the range; delegates with latestMonth
        /// true.
        /// </summary>
        public SalaryMonth GetLatestProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            return GetProcessedMnth(pEmpCode, true, frmMnth_year, toMnth_year);
        }
        /// <summary>
        /// Defaults to the earliest processed month; passing latestMonth true selects the latest
        /// instead. processType limits the subquery to atten rows with processtype 'Y'.
        /// </summary>
        public SalaryMonth GetFirstProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year, bool processType = false, bool latestMonth = false)
        {
            return GetProcessedMnth(pEmpCode, latestMonth, frmMnth_year, toMnth_year, processType);
        }
        /// <summary>
        /// Finds MIN or MAX atten.mnth_year under the filters in a subquery, then joins month to
        /// atten to return that month's row. pEmpCode 0 means all employees, and the range applies
        /// only when both bounds are above 0. Returns null when no row matches or on error.
        /// </summary>
        private SalaryMonth GetProcessedMnth(int pEmpCode, bool latestMonth, int frmMnth_year, int toMnth_year, bool processType = false)
        {

            try
            {
                obj = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();

                sb.Append(" SELECT month.wkly_off,month.tot_day,month.year,month.mnth, ");
                sb.Append(" month.lock_st,month.da,month.plb,month.cri,  ");
                sb.Append(" month.ProcessDT,month.DTFrom,month.DTto,month.paidholiday,  ");
                sb.Append(" month.MakerCode,month.Checker,month.CheckerCode,month.mnth_pass,  ");
                sb.Append(" month.DtFrom1,month.DtTo1,month.status,month.OTFromDate,  ");
                sb.Append(" month.OTToDate ");
                sb.Append(" FROM month INNER JOIN atten ");
                sb.Append(" ON month.year = atten.year and month.mnth = atten.mnth ");
                // All parameters belong to the subquery and are added in its marker order:
                // emp_code, then the two range bounds.
                sb.Append(" WHERE atten.mnth_year = ");
                sb.Append(" (");
                if (latestMonth)
                {
                    sb.Append(" SELECT MAX(mnth_year) AS mnthyr FROM atten ");
                }
                else
                {
                    sb.Append(" SELECT MIN(mnth_year) AS mnthyr FROM atten ");
                }
                sb.Append(" WHERE 1=1 ");
                if (pEmpCode > 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                }
                if (frmMnth_year > 0 && toMnth_year > 0)
                {
                    sb.Append(" AND mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = frmMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = toMnth_year;
                }
                if (processType)
                {
                    sb.Append(" And processtype = 'Y' ");
                }
                sb.Append(") ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The join yields one row per atten row of that month; only the first is
                        // read, and each carries the same month columns.
                        dr.Read();
                        obj = new SalaryMonth();

                        // Only these columns are mapped; wkly_off, da, plb, cri, paidholiday,
                        // MakerCode, Checker, CheckerCode and mnth_pass keep their defaults in the
                        // returned object although the query selects them.
                        obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                        obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                        obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                        obj.lock_st = Convert.ToString(dr["lock_st"]);
                        obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                        obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                        obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                        obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                        obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                        obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                        obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                        obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                        obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);
                        obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch " + (latestMonth ? "Latest" : "First") + " Processed Month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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

        public int GetLatestProcessedMnthYr(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            return GetProcessedMnthYr(pEmpCode, true, frmMnth_year, toMnth_year);
        }
        public int GetFirstProcessedMnthYr(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            return GetProcessedMnthYr(pEmpCode, false, frmMnth_year, toMnth_year);
        }
        /// <summary>
        /// Returns MIN or MAX atten.mnth_year under the filters. With no matching atten row the
        /// aggregate returns a single NULL, which Conversion.Val turns into 0, so 0 means both
        /// nothing processed and failure.
        /// </summary>
        private int GetProcessedMnthYr(int pEmpCode, bool latestMonth, int frmMnth_year, int toMnth_year)
        {

            try
            {
                Int32 mnthyr = 0;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                if (latestMonth)
                {
                    sb.Append(" SELECT MAX(mnth_year) AS mnthyr FROM atten ");
                }
                else
                {
                    sb.Append(" SELECT MIN(mnth_year) AS mnthyr FROM atten ");
                }
                sb.Append(" WHERE 1=1 ");
                if (pEmpCode > 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                }
                if (frmMnth_year > 0 && toMnth_year > 0)
                {
                    sb.Append(" AND mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = frmMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = toMnth_year;
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        mnthyr = Convert.ToInt32(Conversion.Val(dr["mnthyr"] + ""));

                    }
                    dr.Close();
                }
                return mnthyr;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch " + (latestMonth ? "Latest" : "First") + " Processed Month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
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
        /// Returns the highest atten.mnth_year below frmMnth_year, or at or below it when
        /// considerThisMonth is true; with frmMnth_year 0 no bound applies and the overall latest
        /// comes back. 0 means no match or failure.
        /// </summary>
        public int GetSecondLatestProcessedMnthYr(int pEmpCode, int frmMnth_year, bool considerThisMonth = false)
        {

            try
            {
                Int32 mnthyr = 0;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT MAX(mnth_year) AS mnthyr FROM atten ");
                sb.Append(" WHERE 1=1 ");
                if (pEmpCode > 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                }
                // The two conditions exclude each other, so exactly one bound marker is added
                // whenever frmMnth_year is positive.
                if (frmMnth_year > 0 && considerThisMonth == false)
                {
                    sb.Append(" AND mnth_year < ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = frmMnth_year;
                }
                if (frmMnth_year > 0 && considerThisMonth == true)
                {
                    sb.Append(" AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = frmMnth_year;
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        mnthyr = Convert.ToInt32(Conversion.Val(dr["mnthyr"] + ""));

                    }
                    dr.Close();
                }
                return mnthyr;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch second Latest Processed Month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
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
        /// Counts matching atten rows; with pEmpCode 0 rows of all employees are counted, so the
        /// result is a row count rather than a number of distinct months. checkWebFlag keeps only
        /// rows with WebFlag 1. Returns -1 on error so failure differs from a true 0.
        /// </summary>
        public int GetTotalProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year, bool checkWebFlag = false)
        {
            try
            {
                Int32 mnthyr = 0;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT COUNT(mnth_year) AS totalProcessedMnth FROM atten ");

                sb.Append(" WHERE 1=1 ");
                if (pEmpCode > 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                }
                if (frmMnth_year > 0 && toMnth_year > 0)
                {
                    sb.Append(" AND mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = frmMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = toMnth_year;
                }

                if (checkWebFlag)
                {
                    sb.Append(" AND WebFlag = 1 ");
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // COUNT always returns one row; the Read result guards the mapping all the
                    // same.
                    if (dr.Read())
                    {
                        mnthyr = Convert.ToInt32(Conversion.Val(dr["totalProcessedMnth"] + ""));
                    }
                    dr.Close();
                }
                return mnthyr;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Total Processed Month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return -1;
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
        /// Returns true when the employee has an atten row for the salary month containing pForDate
        /// or a later one, joined to a month row whose dtto1 is on or after pForDate. errMsg is
        /// cleared on entry and set to the exception message on failure, when the result is false.
        /// </summary>
        public bool CheckEmployeeSalaryIsProcessed(int pEmpCode, DateTime pForDate, ref String errMsg, bool processType = false)
        {
            bool blnSalaryProcess = false;
            int lnMnth_year = 0;

            try
            {
                errMsg = string.Empty;
                // Month-year of the date itself, kept when no month row's DtFrom1..DtTo1 range
                // covers the date.
                lnMnth_year = CommonFunctions.MonthYear(pForDate);
                // GetList runs first and rebuilds mCmd1, sb and dr, so this method's command must
                // be built after it. Months are listed newest first, so if ranges overlap
                // FirstOrDefault picks the newest month covering the date.
                List<SalaryMonth> objMonths = GetList();
                // GetList returns null on failure; the month-year computed from the date then
                // stands.
                if (objMonths != null)
                {
                    SalaryMonth objRec = objMonths.Where(x => x.DtFrom1 <= pForDate && x.DtTo1 >= pForDate).FirstOrDefault();
                    lnMnth_year = objRec == null ? lnMnth_year : CommonFunctions.MonthYear(objRec.year, objRec.mnth);
                }

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT emp_code, gr_code, mnth_year, dtto1 ");
                sb.Append(" FROM atten INNER JOIN month ");
                sb.Append(" ON atten.mnth = month.mnth AND atten.year = month.year ");
                // Three markers bound in order: employee code, month-year, then the date.
                sb.Append(" WHERE emp_code = ? AND mnth_year >= ? AND dtto1 >= ?  ");

                if (processType)
                {
                    sb.Append(" And processtype = 'Y' ");
                }

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = lnMnth_year;
                mCmd1.Parameters.Add("@dtto1", OleDbType.Date).Value = pForDate;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        blnSalaryProcess = true;
                    }
                    dr.Close();
                }

                return blnSalaryProcess;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to check Employee Salary Is Processed.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);

                return false;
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
        /// Variant without the month join: true when any atten row exists for the employee in a
        /// month after the one containing pForDate, or in that month too when RestrictResignEntry
        /// is "1". errMsg is handled as in the other overload.
        /// </summary>
        public bool CheckEmployeeSalaryIsProcessed(int pEmpCode, DateTime pForDate, String RestrictResignEntry, ref String errMsg)
        {
            bool blnSalaryProcess = false;
            int lnMnth_year = 0;

            try
            {
                errMsg = string.Empty;

                List<SalaryMonth> objMonths = GetList();
                // A failed GetList returns null, and the null-conditional keeps objRec null so the
                // month-year computed from the date is used.
                SalaryMonth objRec = objMonths?.Where(x => x.DtFrom1 <= pForDate && x.DtTo1 >= pForDate).FirstOrDefault();
                lnMnth_year = objRec != null ? CommonFunctions.MonthYear(objRec.year, objRec.mnth) : CommonFunctions.MonthYear(pForDate);

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT emp_code, gr_code, mnth_year ");
                sb.Append(" FROM atten ");
                sb.Append(" WHERE emp_code = ? ");

                // Only the exact string "1" includes the date's own month; any other value, null
                // included, uses the strict comparison. With the date's month key K, an atten row
                // at K counts only under "1".
                if (RestrictResignEntry == "1")
                {
                    sb.Append(" AND mnth_year >= ? ");
                }
                else
                {
                    sb.Append(" AND mnth_year > ? ");
                }


                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = lnMnth_year;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        blnSalaryProcess = true;
                    }
                    dr.Close();
                }

                return blnSalaryProcess;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to check Employee Salary Is Processed.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);

                return false;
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
        /// Checks emppay for a row with this emp_code through DBCommon.IsRecordExist, using the
        /// encoded mProvider rather than objDB; false on error with errMsg set.
        /// </summary>
        public bool CheckEmployeeSalaryStructureAdded(int Emp_code, ref String errMsg)
        {
            try
            {
                return DBCommon.IsRecordExist<int>("emppay", "emp_code", mProvider, Emp_code, OleDbType.Integer);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to check Employee Salary Structure Added.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);

                return false;
            }
        }
        /// <summary>
        /// Updates only lock_st of the month identified by year and mnth; other columns stay as
        /// stored. Returns ExecNonQuery's result, or -1 after logging an error.
        /// </summary>
        public int LockUnlockMonth(SalaryMonth obj)
        {

            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Update month Set  ");
                sb.Append(" lock_st = ?");

                sb.Append(" Where year=? and mnth=? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@lock_st", OleDbType.VarChar).Value = obj.lock_st;
                mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = obj.year;
                mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = obj.mnth;

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update lock status SalaryMonth record.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return -1;
            }
        }

        /// <summary>
        /// Returns the month-year key of the newest month row by year then mnth, or 0 when the
        /// table is empty or the query fails.
        /// </summary>
        public int GetMaxMonthYear()
        {
            try
            {
                Int32 mnthyr = 0;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                // TOP(1) over the descending order gives the single newest row.
                sb.Append(" select TOP(1) mnth, year from month order by year desc, mnth desc ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        mnthyr = CommonFunctions.MonthYear(Convert.ToInt32(Conversion.Val(dr["year"] + "")), Convert.ToInt32(Conversion.Val(dr["mnth"] + "")));

                    }
                    dr.Close();
                }
                return mnthyr;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch second Latest Processed Month.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the month row with the latest DTFrom earlier than the given month's DTFrom, or
        /// null when the given month has no row, no earlier month exists, or the query fails.
        /// Ordering is by DTFrom, not by year and mnth.
        /// </summary>
        public DraroTro.BO.Salary.SalaryMonth GetPreviousMonthFromCurrentMonthYear(byte currentMonth, int currentYear)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                obj = null;

                sb.Append(" SELECT TOP 1  ");
                sb.Append(" wkly_off,tot_day,year,mnth, ");
                sb.Append(" lock_st,da,plb,cri, ");
                sb.Append(" ProcessDT,DTFrom,DTto,paidholiday, ");
                sb.Append(" MakerCode,Checker,CheckerCode,mnth_pass, ");
                sb.Append(" DtFrom1,DtTo1,status,OTFromDate, ");
                sb.Append(" OTToDate ");
                sb.Append(" FROM month ");
                sb.Append(" WHERE DTFrom < ");
                // When the given month is missing the subquery yields NULL, the comparison is
                // never true and no row comes back.
                sb.Append(" (SELECT DTFrom FROM month ");
                sb.Append(" WHERE year = ? AND mnth = ?) ");
                sb.Append(" ORDER BY  DTFrom DESC ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@year", OleDbType.SmallInt).Value = currentYear;
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = currentMonth;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        obj = new SalaryMonth();


                        obj.wkly_off = Convert.ToDouble(Conversion.Val(dr["wkly_off"] + ""));
                        obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                        obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                        obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                        obj.mnth_year_name = CommonFunctions.GetMonthYearName(Convert.ToInt32(Conversion.Val(dr["mnth"] + "")), Convert.ToInt32(Conversion.Val(dr["year"] + "")), "MMM");
                        obj.lock_st = Convert.ToString(dr["lock_st"]);
                        obj.da = Convert.ToDouble(Conversion.Val(dr["da"] + ""));
                        obj.plb = Convert.ToDouble(Conversion.Val(dr["plb"] + ""));
                        obj.cri = Convert.ToDouble(Conversion.Val(dr["cri"] + ""));
                        obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                        obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                        obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                        obj.paidholiday = Convert.ToDouble(Conversion.Val(dr["paidholiday"] + ""));
                        obj.MakerCode = Convert.ToInt32(Conversion.Val(dr["MakerCode"] + ""));
                        obj.Checker = Convert.ToString(dr["Checker"]);
                        obj.CheckerCode = Convert.ToInt32(Conversion.Val(dr["CheckerCode"] + ""));
                        obj.mnth_pass = Convert.ToString(dr["mnth_pass"]);
                        obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                        obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                        obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                        obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                        obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                        obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);
                    }
                    dr.Close();
                }

                return obj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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
        /// Returns Checker 'Y' employees eligible for the month minus those already processed, the
        /// value GetList stores as pending. Eligible means do_left on or after DtFrom1 and
        /// processStartDt on or before DtTo1; processed adds an Atten row for the month with
        /// processtype 'Y'. For 120 eligible and 85 processed it returns 35. Returns 0 on error.
        /// </summary>
        public Double GetEmpCountByProcessStartDate(SalaryMonth objSalaryMonth)
        {
            Double RecCount = 0;
            DBCommon.GetCommand(ref mCmd1);
            // Local reader hiding the dr field, so GetList's open reader in the field is not
            // replaced while its loop runs.
            DbDataReader dr = null;
            sb = new StringBuilder();
            try
            {
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                Int32 LnMnthYear = CommonFunctions.MonthYear(objSalaryMonth.year, objSalaryMonth.mnth);


                sb.Append(" Select Count(1) ");
                // The subtraction is a scalar subquery inside the outer SELECT, so its three
                // markers appear in the text before the outer WHERE's two.
                sb.Append("  - ( ");
                sb.Append(" select Count(1) from Atten inner join  empinfo    on empinfo.emp_code = atten.emp_code ");
                sb.Append(" where 1 = 1 And mnth_year = ? AND empinfo.Checker = 'Y' ");
                sb.Append(" And processtype = 'Y' ");
                sb.Append(" AND (empinfo.do_left >= ? ");
                sb.Append(" and empinfo.processStartDt <= ? ) ");
                sb.Append(" ) as TotalEmployees ");
                sb.Append(" from empinfo  ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = LnMnthYear;

                sb.Append(" where 1=1 AND empinfo.Checker = 'Y' ");
                sb.Append(" AND ");

                if (objSalaryMonth != null)
                {
                    // Added in marker order: the subquery's month-year, its leaving and start
                    // dates (the 1-suffixed pair), then the same two dates again for the outer
                    // filter.
                    mCmd1.Parameters.Add("@do_left1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                    mCmd1.Parameters.Add("@processStartDt1", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                    sb.Append(" (empinfo.do_left >= ? and empinfo.processStartDt <= ?) ");
                    mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                    mCmd1.Parameters.Add("@processStartDt", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                }
                else
                {

                    // This branch uses the dates from GetStartDateOfMonth and GetLastDateOfMonth
                    // in place of the month row's range.
                    mCmd1.Parameters.Add("@do_left1", OleDbType.DBDate).Value = CommonFunctions.GetStartDateOfMonth(LnMnthYear);
                    mCmd1.Parameters.Add("@processStartDt1", OleDbType.DBDate).Value = CommonFunctions.GetLastDateOfMonth(LnMnthYear);
                    sb.Append(" (empinfo.do_left >= ? and empinfo.processStartDt <= ?) ");
                    mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = CommonFunctions.GetStartDateOfMonth(LnMnthYear);
                    mCmd1.Parameters.Add("@processStartDt", OleDbType.DBDate).Value = CommonFunctions.GetLastDateOfMonth(LnMnthYear);
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    dr.Read();
                    RecCount = Convert.ToDouble(Conversion.Val(dr["TotalEmployees"]));
                    dr.Close();
                }
                return RecCount;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Total Employees for GetEmpCountByProcessStartDate.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Counts Checker 'Y' employees with an Atten row for the month and processtype 'Y', within
        /// the same eligibility window as GetEmpCountByProcessStartDate; this is the number
        /// subtracted there. Returns 0 on error.
        /// </summary>
        public Double GetProcessedEmpCountForMonth(SalaryMonth objSalaryMonth)
        {
            Double RecCount = 0;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            // Local reader for the same reason as in GetEmpCountByProcessStartDate: GetList calls
            // this while its own reader is open in the field.
            DbDataReader dr = null;
            try
            {

                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                Int32 lnMnthYear = CommonFunctions.MonthYear(objSalaryMonth.year, objSalaryMonth.mnth);
                sb.Append(" Select Count(1) TotalProcessed from atten  ");
                sb.Append(" inner join empinfo on empinfo.emp_code= atten.emp_code ");
                sb.Append(" where 1=1 And mnth_year = ? AND empinfo.Checker = 'Y'  ");
                sb.Append(" And processtype = 'Y' ");
                sb.Append(" AND ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = lnMnthYear;
                if (objSalaryMonth != null)
                {
                    sb.Append(" (empinfo.do_left >= ? and empinfo.processStartDt <= ?) ");
                    mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                    mCmd1.Parameters.Add("@processStartDt", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                }
                else
                {
                    sb.Append(" (empinfo.do_left >= ? and empinfo.processStartDt <= ?) ");
                    mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = CommonFunctions.GetStartDateOfMonth(lnMnthYear);
                    mCmd1.Parameters.Add("@processStartDt", OleDbType.DBDate).Value = CommonFunctions.GetLastDateOfMonth(lnMnthYear);
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    dr.Read();
                    RecCount = Convert.ToDouble(Conversion.Val(dr["TotalProcessed"]));
                    dr.Close();
                }
                return RecCount;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Total Processed Employees for GetProcessedEmpCountForMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Returns the first month row whose DtFrom1..DtTo1 range contains date, both bounds
        /// inclusive, or null when none does or the query fails.
        /// </summary>
        public SalaryMonth GetMonthByDate(DateTime date)
        {
            try
            {
                obj = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" wkly_off,tot_day,year,mnth, ");
                sb.Append(" lock_st,da,plb,cri, ");
                sb.Append(" ProcessDT,DTFrom,DTto,paidholiday, ");
                sb.Append(" MakerCode,Checker,CheckerCode,mnth_pass, ");
                sb.Append(" DtFrom1,DtTo1,status,OTFromDate, ");
                sb.Append(" OTToDate ");
                sb.Append(" FROM month ");
                sb.Append(" WHERE ? >= DtFrom1 AND ? <= DtTo1 ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The same date is bound twice, once for each ? marker.
                mCmd1.Parameters.Add("@DtFrom1", OleDbType.Date).Value = date;
                mCmd1.Parameters.Add("@DtTo1", OleDbType.Date).Value = date;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        obj = new SalaryMonth();


                        obj.wkly_off = Convert.ToDouble(Conversion.Val(dr["wkly_off"] + ""));
                        obj.tot_day = Convert.ToDouble(Conversion.Val(dr["tot_day"] + ""));
                        obj.year = Convert.ToInt32(Conversion.Val(dr["year"] + ""));
                        obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"] + ""));
                        obj.mnth_year_name = CommonFunctions.GetMonthYearName(Convert.ToInt32(Conversion.Val(dr["mnth"] + "")), Convert.ToInt32(Conversion.Val(dr["year"] + "")), "MMM");
                        obj.lock_st = Convert.ToString(dr["lock_st"]);
                        obj.da = Convert.ToDouble(Conversion.Val(dr["da"] + ""));
                        obj.plb = Convert.ToDouble(Conversion.Val(dr["plb"] + ""));
                        obj.cri = Convert.ToDouble(Conversion.Val(dr["cri"] + ""));
                        obj.ProcessDT = Convert.ToDateTime(dr["ProcessDT"] == DBNull.Value ? null : dr["ProcessDT"]);
                        obj.DTFrom = Convert.ToDateTime(dr["DTFrom"] == DBNull.Value ? null : dr["DTFrom"]);
                        obj.DTto = Convert.ToDateTime(dr["DTto"] == DBNull.Value ? null : dr["DTto"]);
                        obj.paidholiday = Convert.ToDouble(Conversion.Val(dr["paidholiday"] + ""));
                        obj.MakerCode = Convert.ToInt32(Conversion.Val(dr["MakerCode"] + ""));
                        obj.Checker = Convert.ToString(dr["Checker"]);
                        obj.CheckerCode = Convert.ToInt32(Conversion.Val(dr["CheckerCode"] + ""));
                        obj.mnth_pass = Convert.ToString(dr["mnth_pass"]);
                        obj.DtFrom1 = Convert.ToDateTime(dr["DtFrom1"] == DBNull.Value ? null : dr["DtFrom1"]);
                        obj.DtTo1 = Convert.ToDateTime(dr["DtTo1"] == DBNull.Value ? null : dr["DtTo1"]);
                        obj.status = Convert.ToByte(Conversion.Val(dr["status"] + ""));
                        obj.OTFromDate = Convert.ToDateTime(dr["OTFromDate"] == DBNull.Value ? null : dr["OTFromDate"]);
                        obj.OTToDate = Convert.ToDateTime(dr["OTToDate"] == DBNull.Value ? null : dr["OTToDate"]);
                        obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);

                    }
                    dr.Close();
                }

                return obj;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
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
        /// Returns up to two dates: min DtFrom1 from the first half of the UNION ALL and max DtTo1
        /// from the second. A NULL is skipped, so the list can hold one entry whose position no
        /// longer tells which bound it is. Returns null on error or when no table comes back.
        /// </summary>
        public List<DateTime> GetMonthMinMaxDate(Int32 fromMnthYear = 0, Int32 toMnthYear = 0)
        {
            try
            {
                System.Data.DataTable dt = null;
                System.Data.DataSet ds = null;
                List<DateTime> lstMonthMinMaxDate = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" min(DtFrom1) as FromDate , max(DtTo1) as ToDate ");
                sb.Append(" FROM month ");
                sb.Append(" WHERE 1=1 ");

                if (fromMnthYear > 0 && toMnthYear > 0)
                {
                    sb.Append(" And  year >= ? AND mnth >= ? ");
                }
                sb.Append(" union All ");
                sb.Append(" SELECT  ");
                sb.Append(" min(DtFrom1) as FromDate , max(DtTo1) as ToDate ");
                sb.Append(" FROM month ");
                sb.Append(" WHERE 1=1 ");
                if (fromMnthYear > 0 && toMnthYear > 0)
                {
                    sb.Append(" And  year <= ? AND mnth <= ? ");
                }
                mCmd1.Parameters.Clear();
                // Parameters follow the markers: the two from-values for the first half, then the
                // two to-values for the second.
                if (fromMnthYear > 0 && toMnthYear > 0)
                {
                    // Bounds are read as yyyymm digits: 202304 gives year 2023 from Substring(0,
                    // 4) and month 4 from Substring(4, 2). A value with fewer than six digits
                    // makes Substring throw, which reaches the catch and returns null.
                    mCmd1.Parameters.Add("@FromYear", OleDbType.Integer).Value = Convert.ToInt32(fromMnthYear.ToString().Substring(0, 4));
                    mCmd1.Parameters.Add("@FromMnth", OleDbType.Integer).Value = Convert.ToInt32(fromMnthYear.ToString().Substring(4, 2));
                    mCmd1.Parameters.Add("@ToYear", OleDbType.Integer).Value = Convert.ToInt32(toMnthYear.ToString().Substring(0, 4));
                    mCmd1.Parameters.Add("@ToMnth", OleDbType.Integer).Value = Convert.ToInt32(toMnthYear.ToString().Substring(4, 2));
                }
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                        lstMonthMinMaxDate = new List<DateTime>();
                        // Row 0 comes from the first SELECT and row 1 from the second; an
                        // aggregate without GROUP BY always returns one row, so both rows exist.
                        if (dt.Rows[0]["FromDate"] != DBNull.Value)
                        {
                            lstMonthMinMaxDate.Add(Convert.ToDateTime(dt.Rows[0]["FromDate"]));
                        }
                        if (dt.Rows[1]["ToDate"] != DBNull.Value)
                        {
                            lstMonthMinMaxDate.Add(Convert.ToDateTime(dt.Rows[1]["ToDate"]));
                        }

                    }
                }


                return lstMonthMinMaxDate;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// Returns the highest BatchTrans mnth_year for the employee later than the salary month
        /// containing pForDate, or 0 when none exists or on error. The month is found as in
        /// CheckEmployeeSalaryIsProcessed, falling back to the month-year computed from the date.
        /// </summary>
        public int CheckEmployeeExistInBatchTrans(int pEmpCode, DateTime pForDate)
        {
            int lnMnth_year = 0;
            Int32 MaxMonthYear = 0;

            try
            {
                lnMnth_year = MaxMonthYear = 0;
                List<SalaryMonth> objMonths = GetList();
                SalaryMonth objRec = objMonths?.Where(x => x.DtFrom1 <= pForDate && x.DtTo1 >= pForDate).FirstOrDefault();
                lnMnth_year = objRec != null ? CommonFunctions.MonthYear(objRec.year, objRec.mnth) : CommonFunctions.MonthYear(pForDate);

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT max(mnth_year) as mnth_year ");
                sb.Append(" FROM BatchTrans ");
                sb.Append(" WHERE emp_code = ? ");
                sb.Append(" AND mnth_year > ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmpCode;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = lnMnth_year;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // MAX over no rows returns one NULL, which Conversion.Val turns into 0.
                        MaxMonthYear = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                    }
                    dr.Close();
                }

                return MaxMonthYear;
            }
            catch (Exception ex)
            {
                Type gType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Check Employee Exist In Salary Process Batch.", ex, gType, ExceptionHandler.ExceptionType.DB_EXCEPTION);

                return 0;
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


    }
}
