/*
 * Reads and maintains leave_mast, one row per employee and leave year with opening balances,
 * yearly entitlements (y_*), used (u_*) and closing (bal_*) columns, and builds balance reports by
 * joining it with the monthly attendance table atten. Two static maps keyed by the same ten leave
 * codes drive the generated SQL: LeaveColumns names each code's opening column and its credit,
 * used and encashed attendance expressions, and LeaveMastCols its four leave_mast columns.
 * Statements use positional ? placeholders, so parameters must be added to the shared mCmd1 in the
 * order their ?s appear in the finished text. The bulk utilities start with NewLeaveCommand, then
 * either run ExecLeave per employee or hand one set-based UPDATE to RunLeaveUtility, which also
 * lists the filtered employees it did not reach.
 */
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
using DraroTro.BO.Leave;
using DraroTro.BO.Leave.ListView;
using DraroTro.BO.ListView;
using System.Linq;

namespace DraroTro.DAL.Leave
{
    /// <summary>
    /// Data access for leave balances (leave_mast).
    /// </summary>
    public class LeaveMasterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Leave.LeaveMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// mCmd1 holds the parameters of whichever statement is being built; LeaveYearCond appends
        /// to it, and GetLeaveEmployeesWith and ExecLeave use what is already there, so the
        /// sequence of these calls fixes the binding order.
        /// </summary>
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// An unknown company code makes ConnectionStrings[...] return null and the constructor
        /// throw NullReferenceException.
        /// </summary>
        public LeaveMasterDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public LeaveMasterDB(String mProvider, int dbType)
        {
            // The provider string must already be encoded; mCompanyCode stays empty on this path.
            this.mProvider = mProvider;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Every column is qualified with leave_mast because the queries join empinfo, which also
        /// has emp_code. The list ends with a space, so callers can append ", " or " FROM"
        /// directly.
        /// </summary>
        private const string LeaveMastColumns = " leave_mast.emp_code, leave_mast.year1, leave_mast.year2, "
            + " leave_mast.sk_leave, leave_mast.priv_leave, leave_mast.cas_leave, leave_mast.compen_leave, leave_mast.OthLeave, "
            + " leave_mast.L1_leave, leave_mast.L2_leave, leave_mast.L3_leave, leave_mast.L4_leave, leave_mast.L5_leave, "
            + " leave_mast.y_sk_leave, leave_mast.y_priv_leave, leave_mast.y_cas_leave, leave_mast.y_compen_leave, leave_mast.y_oth_leave ";

        /// <summary>
        /// The leave master row (opening balances and yearly entitlements) of one employee for one
        /// leave year. Each filter applies when given: emp_code, emp_t_code, emp_name, year1/year2
        /// (the leave year's first and last month-year), GradeId, the standard filters and
        /// mnth_year (the leave year holding that month). Null when no row matches or on error.
        /// </summary>
        public LeaveMaster GetItem(int emp_code, string emp_t_code, string emp_name, int year1, int year2, int GradeId, StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int mnth_year)
        {
            try
            {
                LeaveMaster obj = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT " + LeaveMastColumns);
                sb.Append(" FROM leave_mast INNER JOIN empinfo ON empinfo.emp_code = leave_mast.emp_code ");
                // WHERE 1=1 lets each optional filter below start with AND whether or not an
                // earlier one was added.
                sb.Append(" WHERE 1=1 ");
                // A value of 0 or less, or an empty string, drops that filter, so a call with all
                // defaults matches any leave master row the standard filters allow.
                if (emp_code > 0)
                {
                    sb.Append(" AND leave_mast.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (!string.IsNullOrEmpty(emp_t_code))
                {
                    sb.Append(" AND empinfo.emp_t_code = ? ");
                    mCmd1.Parameters.Add("@emp_t_code", OleDbType.VarChar).Value = emp_t_code;
                }
                if (!string.IsNullOrEmpty(emp_name))
                {
                    sb.Append(" AND empinfo.emp_name = ? ");
                    mCmd1.Parameters.Add("@emp_name", OleDbType.VarChar).Value = emp_name;
                }
                if (year1 > 0)
                {
                    sb.Append(" AND leave_mast.year1 = ? ");
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                }
                if (year2 > 0)
                {
                    sb.Append(" AND leave_mast.year2 = ? ");
                    mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                }
                if (GradeId > 0)
                {
                    sb.Append(" AND empinfo.GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                }
                if (mnth_year > 0)
                {
                    // The month is bound twice, once per ?, so the row whose leave year spans it
                    // matches; month-years are yyyymm integers, e.g. mnth_year 202409 matches
                    // year1 202404 and year2 202503 because 202404 <= 202409 <= 202503.
                    sb.Append(" AND leave_mast.year1 <= ? AND leave_mast.year2 >= ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                }
                // The standard empinfo conditions come after all parameterised filters.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first matching row is read and there is no ORDER BY, so when the
                    // filters leave several rows (e.g. only a GradeId) the result is whichever row
                    // the database returns first. The balance fields take the double from
                    // Conversion.Val directly, NULL becoming 0.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new LeaveMaster();
                        obj.year1 = Convert.ToInt32(Conversion.Val(dr["year1"] + ""));
                        obj.sk_leave = Conversion.Val(dr["sk_leave"] + "");
                        obj.priv_leave = Conversion.Val(dr["priv_leave"] + "");
                        obj.cas_leave = Conversion.Val(dr["cas_leave"] + "");
                        obj.compen_leave = Conversion.Val(dr["compen_leave"] + "");
                        obj.OthLeave = Conversion.Val(dr["OthLeave"] + "");
                        obj.L1_leave = Conversion.Val(dr["L1_leave"] + "");
                        obj.L2_leave = Conversion.Val(dr["L2_leave"] + "");
                        obj.L3_leave = Conversion.Val(dr["L3_leave"] + "");
                        obj.L4_leave = Conversion.Val(dr["L4_leave"] + "");
                        obj.L5_leave = Conversion.Val(dr["L5_leave"] + "");
                        obj.y_sk_leave = Conversion.Val(dr["y_sk_leave"] + "");
                        obj.y_priv_leave = Conversion.Val(dr["y_priv_leave"] + "");
                        obj.y_cas_leave = Conversion.Val(dr["y_cas_leave"] + "");
                        obj.y_compen_leave = Conversion.Val(dr["y_compen_leave"] + "");
                        // The reader column y_oth_leave feeds the property spelled y_Oth_leave.
                        obj.y_Oth_leave = Conversion.Val(dr["y_oth_leave"] + "");
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave master.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>
        /// The leave master rows (one per employee and leave year, with emp_code, emp_t_code,
        /// emp_name and the closing balances bal_*) of the filtered employees. Each filter applies when given: emp_t_code,
        /// mnth_year (the leave year holding that month), year1/year2, batchId (the employees of
        /// that batch in the month's attendance: Atten_Basket when inBasket, else atten),
        /// lstEmpCode and emp_name. orderBy names the sort column(s). Null on error.
        /// </summary>
        public DataTable GetList(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, string orderBy, string emp_t_code, int mnth_year, int year1, int year2, int batchId, List<int> lstEmpCode, string emp_name, bool inBasket)
        {
            try
            {
                DataTable dtLeaveMast = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT empinfo.emp_t_code, empinfo.emp_name, " + LeaveMastColumns + ", ");
                // The closing balances are appended from LeaveMastCols, bal_sk_leave to
                // bal_l5_leave, so the table holds emp_t_code, emp_name, the LeaveMastColumns and
                // then these ten columns.
                sb.Append(string.Join(", ", LeaveMastCols.Values.Select(x => "leave_mast." + x[3])));
                sb.Append(" FROM leave_mast INNER JOIN empinfo ON empinfo.emp_code = leave_mast.emp_code ");
                sb.Append(" WHERE 1=1 ");
                if (!string.IsNullOrEmpty(emp_t_code))
                {
                    sb.Append(" AND empinfo.emp_t_code = ? ");
                    mCmd1.Parameters.Add("@emp_t_code", OleDbType.VarChar).Value = emp_t_code;
                }
                if (mnth_year > 0)
                {
                    sb.Append(" AND leave_mast.year1 <= ? AND leave_mast.year2 >= ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                }
                if (year1 > 0)
                {
                    sb.Append(" AND leave_mast.year1 = ? ");
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                }
                if (year2 > 0)
                {
                    sb.Append(" AND leave_mast.year2 = ? ");
                    mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                }
                if (batchId > 0)
                {
                    // The batch subquery is left open so the month filter can join it; its
                    // parameters are added in the order of its ?s, BatchId first.
                    sb.Append(inBasket ? " AND leave_mast.emp_code IN (SELECT emp_code FROM Atten_Basket WHERE BatchId = ? "
                                       : " AND leave_mast.emp_code IN (SELECT emp_code FROM atten WHERE BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                    if (mnth_year > 0)
                    {
                        // The month filter inside the subquery applies only when mnth_year is
                        // given; without it the employees of the batch in any month qualify.
                        sb.Append(" AND mnth_year = ? ");
                        mCmd1.Parameters.Add("@batch_mnth_year", OleDbType.Integer).Value = mnth_year;
                    }
                    sb.Append(") ");
                }
                // A null list adds no filter, but an empty list yields IN (0) and keeps only
                // emp_code 0. Each code gets its own ? and a parameter name made unique with the
                // current count, e.g. @emp_code3 when three parameters are already present.
                if (lstEmpCode != null)
                {
                    sb.Append(" AND leave_mast.emp_code IN (0");
                    foreach (int code in lstEmpCode)
                    {
                        sb.Append(", ?");
                        mCmd1.Parameters.Add("@emp_code" + mCmd1.Parameters.Count, OleDbType.Integer).Value = code;
                    }
                    sb.Append(") ");
                }
                if (!string.IsNullOrEmpty(emp_name))
                {
                    sb.Append(" AND empinfo.emp_name = ? ");
                    mCmd1.Parameters.Add("@emp_name", OleDbType.VarChar).Value = emp_name;
                }
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // orderBy enters the SQL text as it is, not as a parameter, so it must hold column
                // names or expressions valid for this select, e.g. "empinfo.emp_t_code,
                // leave_mast.year1".
                if (!string.IsNullOrEmpty(orderBy))
                {
                    sb.Append(" ORDER BY " + orderBy);
                }

                mCmd1.CommandText = sb.ToString();
                // The first table of the result is returned; a missing data set or one with no
                // tables gives null, as does an error. There is no reader to close, hence no
                // finally block.
                DataSet dsLeaveMast = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsLeaveMast != null && dsLeaveMast.Tables.Count > 0)
                {
                    dtLeaveMast = dsLeaveMast.Tables[0];
                }
                return dtLeaveMast;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave master list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// For each leave code: its opening column in leave_mast, the credit (increment), the
        /// used and the encashed column(s) in the monthly attendance (atten).
        /// </summary>
        private static readonly Dictionary<string, string[]> LeaveColumns = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SL", new[] { "sk_leave", "atten.sk_increm", "atten.sk_leave", "atten.skench" } },
            { "PL", new[] { "priv_leave", "atten.priv_increm", "atten.priv_leave", "atten.plench" } },
            { "CL", new[] { "cas_leave", "atten.cas_increm", "atten.cas_leave", "atten.clench" } },
            { "CO", new[] { "compen_leave", "atten.compen_increm + atten.compen_leave_accrued", "atten.compen_leave_enjoy", "atten.coench" } },
            { "OL", new[] { "OthLeave", "atten.OthIncrement", "atten.OthLeave", "atten.otench" } },
            { "L1", new[] { "L1_leave", "atten.L1_increm", "atten.L1", "atten.L1_ench" } },
            { "L2", new[] { "L2_leave", "atten.L2_increm", "atten.L2", "atten.L2_ench" } },
            { "L3", new[] { "L3_leave", "atten.L3_increm", "atten.L3", "atten.L3_ench" } },
            { "L4", new[] { "L4_leave", "atten.L4_increm", "atten.L4", "atten.L4_ench" } },
            { "L5", new[] { "L5_leave", "atten.L5_increm", "atten.L5", "atten.L5_ench" } }
        };

        /// <summary>
        /// The leave balance of the filtered employees for the leave year fromPeriod..toPeriod
        /// (month-years), one row per employee and leave code of leaveTypes (comma separated, e.g.
        /// "SL,PL"): emp_code, emp_T_code, emp_name, LeaveType, Open_Leave (opening of the leave
        /// master of that year), Credit_Leave (its yearly entitlement), Incr_Leave, Used_Leave and
        /// Ench_Leave (increments, used and encashed leave of the attendance months of the period)
        /// and Bal_Leave = Open + Credit + Incr - Used - Ench. Unknown codes are skipped. Null on
        /// error.
        /// </summary>
        public DataTable GetLeaveBalanceSummaryReport(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int fromPeriod, int toPeriod, string leaveTypes)
        {
            try
            {
                DataTable dtBalance = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // Built once and appended to every UNION ALL branch.
                string stdCondition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");

                // A null leaveTypes becomes "", whose split yields one empty code; unknown or
                // empty codes are skipped, and if none remains the method returns null below.
                // Example: "SL, pl,XX" builds an SL and a PL branch, codes being trimmed and
                // compared case-insensitively, and drops XX.
                foreach (string leaveType in (leaveTypes ?? "").Split(','))
                {
                    string[] cols = null;
                    if (!LeaveColumns.TryGetValue(leaveType.Trim(), out cols))
                    {
                        continue;
                    }
                    // Every branch has the same columns in the same order, which UNION ALL needs.
                    if (sb.Length > 0)
                    {
                        sb.Append(" UNION ALL ");
                    }
                    // Indexing LeaveMastCols directly is fine here: the code already matched
                    // LeaveColumns, and both maps hold the same keys.
                    string yearly = LeaveMastCols[leaveType.Trim()][1];
                    string opening = "ISNULL(leave_mast." + cols[0] + ", 0)";
                    string credit = "ISNULL(leave_mast." + yearly + ", 0)";
                    // The sums run over the LEFT JOIN, so an employee with no attendance in the
                    // period gets NULL sums, turned into 0 by ISNULL.
                    string incr = "ISNULL(SUM(" + cols[1] + "), 0)";
                    string used = "ISNULL(SUM(" + cols[2] + "), 0)";
                    string ench = "ISNULL(SUM(" + cols[3] + "), 0)";
                    sb.Append(" SELECT leave_mast.emp_code, empinfo.emp_t_code emp_T_code, empinfo.emp_name, ? LeaveType, ");
                    // Output order is Open, Incr, Credit, Used, Ench, then Bal; e.g. opening 5,
                    // credit 12, increment 1, used 3 and encashed 2 give Bal_Leave 5 + 12 + 1 - 3
                    // - 2 = 13.
                    sb.Append(opening + " Open_Leave, " + incr + " Incr_Leave, " + credit + " Credit_Leave, " + used + " Used_Leave, " + ench + " Ench_Leave, ");
                    sb.Append(opening + " + " + credit + " + " + incr + " - " + used + " - " + ench + " Bal_Leave ");
                    sb.Append(" FROM leave_mast INNER JOIN empinfo ON empinfo.emp_code = leave_mast.emp_code ");
                    // The period sits in the ON clause, not in WHERE, so an employee without
                    // attendance months still keeps a row showing only the opening and credit.
                    sb.Append(" LEFT JOIN atten ON atten.emp_code = leave_mast.emp_code AND atten.mnth_year >= ? AND atten.mnth_year <= ? ");
                    // Only the leave master row whose leave year starts exactly at fromPeriod is
                    // used: fromPeriod 202404 with toPeriod 202503 picks the row with year1
                    // 202404, while a fromPeriod in the middle of a leave year finds no row.
                    sb.Append(" WHERE leave_mast.year1 = ? ");
                    sb.Append(stdCondition);
                    // The opening and yearly columns are grouped so they can appear outside the
                    // aggregates.
                    sb.Append(" GROUP BY leave_mast.emp_code, empinfo.emp_t_code, empinfo.emp_name, leave_mast." + cols[0] + ", leave_mast." + yearly + " ");
                    // Four parameters per branch, in the order of its ?s: the leave code in the
                    // select list, the period bounds in the ON clause, then fromPeriod again for
                    // year1 in WHERE. The count suffix keeps names distinct across branches;
                    // binding itself is positional.
                    mCmd1.Parameters.Add("@LeaveType" + mCmd1.Parameters.Count, OleDbType.VarChar).Value = leaveType.Trim().ToUpper();
                    mCmd1.Parameters.Add("@fromPeriod" + mCmd1.Parameters.Count, OleDbType.Integer).Value = fromPeriod;
                    mCmd1.Parameters.Add("@toPeriod" + mCmd1.Parameters.Count, OleDbType.Integer).Value = toPeriod;
                    mCmd1.Parameters.Add("@year1" + mCmd1.Parameters.Count, OleDbType.Integer).Value = fromPeriod;
                }
                if (sb.Length == 0)
                {
                    return null;
                }

                mCmd1.CommandText = sb.ToString();
                DataSet dsBalance = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsBalance != null && dsBalance.Tables.Count > 0)
                {
                    dtBalance = dsBalance.Tables[0];
                }
                return dtBalance;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave balance summary.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// For each leave code its leave master columns: opening balance, yearly entitlement, used
        /// and closing balance; and the standard setting of the grade (leave_info) holds the yearly
        /// entitlement under the same name.
        /// </summary>
        private static readonly Dictionary<string, string[]> LeaveMastCols = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SL", new[] { "sk_leave", "y_sk_leave", "u_sk_leave", "bal_sk_leave" } },
            { "PL", new[] { "priv_leave", "y_priv_leave", "u_priv_leave", "bal_priv_leave" } },
            { "CL", new[] { "cas_leave", "y_cas_leave", "u_cas_leave", "bal_cas_leave" } },
            { "CO", new[] { "compen_leave", "y_compen_leave", "u_compen_leave", "bal_compen_leave" } },
            { "OL", new[] { "OthLeave", "y_oth_leave", "u_oth_leave", "bal_oth_leave" } },
            { "L1", new[] { "L1_leave", "y_l1_leave", "u_l1_leave", "bal_l1_leave" } },
            { "L2", new[] { "L2_leave", "y_l2_leave", "u_l2_leave", "bal_l2_leave" } },
            { "L3", new[] { "L3_leave", "y_l3_leave", "u_l3_leave", "bal_l3_leave" } },
            { "L4", new[] { "L4_leave", "y_l4_leave", "u_l4_leave", "bal_l4_leave" } },
            { "L5", new[] { "L5_leave", "y_l5_leave", "u_l5_leave", "bal_l5_leave" } }
        };

        /// <summary>
        /// The condition on leave_mast.year1 for forYear: a month-year (202404) is the leave year
        /// starting then, a year (2024) every leave year starting in it. Its values go to mCmd1.
        /// </summary>
        private string LeaveYearCond(int forYear)
        {
            // A value above 9999 is read as a yyyymm month-year: 202404 gives BETWEEN 202404 AND
            // 202404. Otherwise it is a year: 2024 gives BETWEEN 202401 AND 202412. Both
            // parameters go to the end of mCmd1, so the call must come exactly where its text
            // joins the statement, after any earlier ? and before any later one.
            mCmd1.Parameters.Add("@year1From" + mCmd1.Parameters.Count, OleDbType.Integer).Value = forYear > 9999 ? forYear : forYear * 100 + 1;
            mCmd1.Parameters.Add("@year1To" + mCmd1.Parameters.Count, OleDbType.Integer).Value = forYear > 9999 ? forYear : forYear * 100 + 12;
            return " leave_mast.year1 BETWEEN ? AND ? ";
        }

        /// <summary>
        /// The first and last month-year of the leave year of forYear (a month-year: the twelve
        /// months from it; a year: the grade's year pattern cal in that year).
        /// </summary>
        private static void LeaveYearBounds(int forYear, int cal, out int year1, out int year2)
        {
            // year2 is assigned first because an out parameter must be set on every path and the
            // year branch passes it on by ref.
            year2 = 0;
            if (forYear > 9999)
            {
                year1 = forYear;
                // Counting months from year 0 and adding 11 reaches the twelfth month of the leave
                // year: for 202404 (year 2024, month 4) the count is 2024*12 + 3 + 11 = 24302, and
                // 24302 / 12 = 2025 remainder 2 becomes 202503. For 202401 the count 24299 gives
                // 2024 remainder 11, i.e. 202412.
                int months = CommonFunctions.GetYearFromMnthYear(forYear) * 12 + CommonFunctions.GetMnthFromMnthYear(forYear) - 1 + 11;
                year2 = (months / 12) * 100 + months % 12 + 1;
            }
            else
            {
                // For a plain year the bounds come from ReturnPeriod for the grade's pattern cal,
                // year1 as its result and year2 through the ref argument.
                year1 = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)cal, forYear, ref year2);
            }
        }

        /// <summary>
        /// The filtered employees (code, staff code, name, grade) with the year pattern (cal) of
        /// their grade's leave settings (NULL when the grade has none); extraCondition (starting
        /// with AND) narrows them, its ? taking values in order.
        /// </summary>
        private DataTable GetLeaveEmployees(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, string extraCondition, params int[] values)
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // The values are added before the text is built; they bind in order to the ?s of
            // extraCondition.
            foreach (int value in values)
            {
                mCmd1.Parameters.Add("@p" + mCmd1.Parameters.Count, OleDbType.Integer).Value = value;
            }
            sb = new System.Text.StringBuilder();
            sb.Append(" SELECT empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, empinfo.GradeId, leave_info.cal ");
            // The LEFT JOIN keeps employees whose grade has no leave_info row, with cal NULL,
            // which the callers test.
            sb.Append(" FROM empinfo LEFT JOIN leave_info ON leave_info.gradeid = empinfo.GradeId WHERE 1=1 ");
            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
            sb.Append(extraCondition);
            sb.Append(" ORDER BY empinfo.emp_t_code ");
            DataSet dsEmp = objDB.ExecDataSet(sb.ToString(), mCmd1.Parameters);
            // No data set gives an empty table rather than null, so callers can loop over Rows
            // directly; errors reach the caller's catch since there is none here.
            return (dsEmp != null && dsEmp.Tables.Count > 0) ? dsEmp.Tables[0] : new DataTable();
        }

        private static EmpInfoListView ToListView(DataRow row)
        {
            // Only emp_code and emp_t_code are copied, a NULL code becoming 0.
            return new EmpInfoListView() { emp_code = Convert.ToInt32(Conversion.Val(row["emp_code"] + "")), emp_t_code = Convert.ToString(row["emp_t_code"] + "") };
        }

        /// <summary>
        /// A new command for ExecLeave or RunLeaveUtility, its parameters then added in the order
        /// of the statement's "?".
        /// </summary>
        private void NewLeaveCommand()
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
        }

        /// <summary>
        /// Runs one statement with the parameters of mCmd1 (see NewLeaveCommand). The affected row
        /// count.
        /// </summary>
        private int ExecLeave(string query)
        {
            mCmd1.CommandText = query;
            // The parameters stay in mCmd1 after the call until the next NewLeaveCommand.
            return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
        }

        /// <summary>
        /// The month by month movement of the filtered employees' leave over fromPeriod..toPeriod
        /// (month-years, the leave year starting at fromPeriod) for each code of leaveTypes (comma
        /// separated): emp_code, emp_T_code, emp_name, leavetype, mnth (attendance month), opening
        /// (the balance before that month), credit (the yearly entitlement, in the leave year's
        /// first month), monthlyincr, used and encashment (attendance) and balance. As in the
        /// summary, balance = opening + credit + monthlyincr - used - encashment.
        /// showNonZeroRecords leaves out the months without any movement. Null on error.
        /// </summary>
        public DataTable GetLeaveBalanceDetailReport(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int fromPeriod, int toPeriod, string leaveTypes, bool showNonZeroRecords)
        {
            try
            {
                DataTable dtDetail = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // As in the summary, the standard filters are built once and shared by every
                // branch.
                string stdCondition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");

                foreach (string leaveType in (leaveTypes ?? "").Split(','))
                {
                    string[] cols = null;
                    if (!LeaveColumns.TryGetValue(leaveType.Trim(), out cols))
                    {
                        continue;
                    }
                    if (sb.Length > 0)
                    {
                        sb.Append(" UNION ALL ");
                    }
                    string yearly = "ISNULL(leave_mast." + LeaveMastCols[leaveType.Trim()][1] + ", 0)";
                    string incr = "ISNULL(SUM(" + cols[1] + "), 0)";
                    string used = "ISNULL(SUM(" + cols[2] + "), 0)";
                    string ench = "ISNULL(SUM(" + cols[3] + "), 0)";
                    // opening: the leave master's opening, the entitlement once the first month is
                    // past, and the movement of the earlier attendance months of the leave year
                    string earlier = "(SELECT " + incr.Replace("atten.", "a.") + " - " + used.Replace("atten.", "a.") + " - " + ench.Replace("atten.", "a.")
                                   + " FROM atten a WHERE a.emp_code = atten.emp_code AND a.mnth_year >= leave_mast.year1 AND a.mnth_year < atten.mnth_year)";
                    // In the earlier-months subquery "atten." is rewritten to its alias "a.", so
                    // the sums read the subquery's rows; for CO both terms of the increment are
                    // rewritten. In the first month there are no earlier rows and ISNULL turns the
                    // empty sum into 0.
                    string opening = "(ISNULL(leave_mast." + cols[0] + ", 0) + CASE WHEN atten.mnth_year > leave_mast.year1 THEN " + yearly + " ELSE 0 END + " + earlier + ")";
                    // Example with opening 5 and entitlement 12: in the first month 202404 opening
                    // is 5 and credit 12, and with 1 credited and 2 used the balance is 16. In
                    // 202405 opening is 5 + 12 + (1 - 2 - 0) = 16 and credit 0, so each month
                    // opens at the previous month's balance.
                    string credit = "(CASE WHEN atten.mnth_year = leave_mast.year1 THEN " + yearly + " ELSE 0 END)";
                    sb.Append(" SELECT atten.emp_code emp_code, empinfo.emp_t_code emp_T_code, empinfo.emp_name, ? leavetype, atten.mnth_year mnth, ");
                    sb.Append(opening + " opening, " + credit + " credit, " + incr + " monthlyincr, " + used + " used, " + ench + " encashment, ");
                    sb.Append(opening + " + " + credit + " + " + incr + " - " + used + " - " + ench + " balance ");
                    sb.Append(" FROM atten INNER JOIN empinfo ON empinfo.emp_code = atten.emp_code ");
                    // The inner join on the row starting at fromPeriod leaves out employees
                    // without such a row, and only months that have an atten row appear, unlike
                    // the summary's LEFT JOIN.
                    sb.Append(" INNER JOIN leave_mast ON leave_mast.emp_code = atten.emp_code AND leave_mast.year1 = ? ");
                    sb.Append(" WHERE atten.mnth_year >= ? AND atten.mnth_year <= ? ");
                    sb.Append(stdCondition);
                    // year1 and both leave_mast columns are grouped because the CASE expressions
                    // and the correlated subquery use them outside aggregates.
                    sb.Append(" GROUP BY atten.emp_code, empinfo.emp_t_code, empinfo.emp_name, atten.mnth_year, leave_mast.year1, leave_mast." + cols[0] + ", leave_mast." + LeaveMastCols[leaveType.Trim()][1] + " ");
                    if (showNonZeroRecords)
                    {
                        // Only increment, used and encashment count as movement, so a first month
                        // whose only change is the credit is dropped when showNonZeroRecords is
                        // set.
                        sb.Append(" HAVING " + incr + " <> 0 OR " + used + " <> 0 OR " + ench + " <> 0 ");
                    }
                    // Parameters follow the branch's ?s: leave code in the select list, year1 in
                    // the join, then the period bounds in WHERE.
                    mCmd1.Parameters.Add("@leavetype" + mCmd1.Parameters.Count, OleDbType.VarChar).Value = leaveType.Trim().ToUpper();
                    mCmd1.Parameters.Add("@year1" + mCmd1.Parameters.Count, OleDbType.Integer).Value = fromPeriod;
                    mCmd1.Parameters.Add("@fromPeriod" + mCmd1.Parameters.Count, OleDbType.Integer).Value = fromPeriod;
                    mCmd1.Parameters.Add("@toPeriod" + mCmd1.Parameters.Count, OleDbType.Integer).Value = toPeriod;
                }
                if (sb.Length == 0)
                {
                    return null;
                }
                // One ORDER BY after the last branch sorts the whole union, using the output names
                // emp_code, leavetype and mnth.
                sb.Append(" ORDER BY emp_code, leavetype, mnth ");

                mCmd1.CommandText = sb.ToString();
                DataSet dsDetail = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsDetail != null && dsDetail.Tables.Count > 0)
                {
                    dtDetail = dsDetail.Tables[0];
                }
                return dtDetail;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave balance details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The leave years of the leave master, each "year1-year2" (e.g. "202304-202403"), latest
        /// first. Null on error.
        /// </summary>
        public List<string> GetDistinctYearPatternCombo()
        {
            try
            {
                List<string> objList = new List<string>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // DISTINCT over both columns lists each year1/year2 pair once; two pairs sharing
                // year1 with different year2 give two entries.
                mCmd1.CommandText = " SELECT DISTINCT year1, year2 FROM leave_mast ORDER BY year1 DESC, year2 DESC ";
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // A NULL year gives an empty side, e.g. "-202403".
                            objList.Add(Convert.ToString(dr["year1"] + "") + "-" + Convert.ToString(dr["year2"] + ""));
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave years.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>
        /// The leave master rows (employee and leave year) of the filtered employees; emp_code and
        /// GradeId above 0 keep one employee or grade, year1 0 or above one leave year (-1 all).
        /// Null on error.
        /// </summary>
        public List<LeaveMasterListView> GetEmpWiseLeaveSettingList(int emp_code, int GradeId, int year1, StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                List<LeaveMasterListView> objList = new List<LeaveMasterListView>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT leave_mast.emp_code, leave_mast.year1 FROM leave_mast ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = leave_mast.emp_code WHERE 1=1 ");
                if (emp_code > 0)
                {
                    sb.Append(" AND leave_mast.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (GradeId > 0)
                {
                    sb.Append(" AND empinfo.GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                }
                // Unlike emp_code and GradeId, year1 0 still filters (year1 = 0); only a negative
                // value such as -1 drops the filter.
                if (year1 >= 0)
                {
                    sb.Append(" AND leave_mast.year1 = ? ");
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                }
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY empinfo.emp_t_code, leave_mast.year1 ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            LeaveMasterListView obj = new LeaveMasterListView();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.year1 = Convert.ToInt32(Conversion.Val(dr["year1"] + ""));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee wise leave settings.", ex, type, ExceptionHandler.ExceptionType.BOL);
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

        /// <summary>
        /// Deletes the given leave master rows (employee and leave year). The number deleted, or
        /// -1 on error.
        /// </summary>
        public int DeleteLeaveMasterRecords(List<LeaveMasterListView> lstLeave)
        {
            try
            {
                int count = 0;
                // A null list deletes nothing and returns 0. Each row runs as its own statement,
                // so an error after some deletions leaves those done while the method returns -1.
                foreach (LeaveMasterListView obj in lstLeave ?? new List<LeaveMasterListView>())
                {
                    NewLeaveCommand();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = obj.year1;
                    // The count is of rows affected, so a pair matching no row, or a duplicate
                    // already deleted, adds 0.
                    count += ExecLeave(" DELETE FROM leave_mast WHERE emp_code = ? AND year1 = ? ");
                }
                return count;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete leave master records.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Writes the given leave master rows (employee and leave year) to leave_mast_history with
        /// the user, the route (page) and whether they were deleted, dated now. Errors are logged.
        /// </summary>
        public void InsertToTableHistoryPage(int userId, string route, List<LeaveMasterListView> lstLeave, bool isDeleted)
        {
            try
            {
                // Rows are inserted one statement at a time, so a failure stops the loop and keeps
                // the rows already written.
                foreach (LeaveMasterListView obj in lstLeave ?? new List<LeaveMasterListView>())
                {
                    NewLeaveCommand();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = obj.year1;
                    mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
                    // A null route is stored as "".
                    mCmd1.Parameters.Add("@Route", OleDbType.VarChar).Value = route + "";
                    mCmd1.Parameters.Add("@IsDeleted", OleDbType.Integer).Value = isDeleted ? 1 : 0;
                    // EntryDate is the local time of the machine running this code, read once per
                    // row.
                    mCmd1.Parameters.Add("@EntryDate", OleDbType.Date).Value = DateTime.Now;
                    ExecLeave(" INSERT INTO leave_mast_history (emp_code, year1, UserId, Route, IsDeleted, EntryDate) VALUES (?, ?, ?, ?, ?, ?) ");
                }
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot keep leave master history.", ex, type, ExceptionHandler.ExceptionType.BOL);
            }
        }

        /// <summary>
        /// Sets the yearly entitlements of the filtered employees' leave master for the leave year
        /// of year_no (or, when mnth_year is above 0, the leave year holding that month) from the
        /// standard leave settings of their grade (leave_info); rows missing are inserted.
        /// overwriteOpening sets the opening balances to the entitlements as well. Employees whose
        /// grade has no leave settings are listed in lstNotUpdated. False on error.
        /// </summary>
        public bool UpdateFrmStdLeaveMaster(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int year_no, int mnth_year, bool overwriteOpening,
            ref int updated_count, ref int inserted_count, ref List<EmpInfoListView> lstNotUpdated)
        {
            try
            {
                // A null list is replaced so callers may pass null; the counters are only
                // incremented, so their starting values are added to.
                if (lstNotUpdated == null)
                {
                    lstNotUpdated = new List<EmpInfoListView>();
                }
                // The yearly column names in LeaveMastCols order, y_sk_leave to y_l5_leave.
                List<string> yearlyCols = LeaveMastCols.Values.Select(x => x[1]).ToList();
                DataTable dtEmp = GetLeaveEmployees(objStandardFilters, objSpineUserIdentity, "");
                foreach (DataRow row in dtEmp.Rows)
                {
                    // cal is NULL when the LEFT JOIN found no leave_info row for the grade; such
                    // employees are listed and neither counter changes.
                    if (row["cal"] == DBNull.Value)
                    {
                        lstNotUpdated.Add(ToListView(row));
                        continue;
                    }
                    int cal = Convert.ToInt32(Conversion.Val(row["cal"] + ""));
                    int year1, year2;
                    // A mnth_year above 0 overrides year_no: the leave year holding that month
                    // follows the grade's pattern through GetYearAsPerYearPatternFromMnthYear and
                    // ReturnPeriod.
                    if (mnth_year > 0)
                    {
                        year2 = 0;
                        year1 = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)cal, CommonFunctions.GetYearAsPerYearPatternFromMnthYear(mnth_year, cal), ref year2);
                    }
                    else
                    {
                        // E.g. year_no 202404 gives 202404..202503 for every grade, while year_no
                        // 2024 gives the leave year of the grade's own pattern.
                        LeaveYearBounds(year_no, cal, out year1, out year2);
                    }
                    int emp_code = Convert.ToInt32(Conversion.Val(row["emp_code"] + ""));
                    int gradeId = Convert.ToInt32(Conversion.Val(row["GradeId"] + ""));

                    // Each column takes the grade's standard value (leave_info) by subquery.
                    System.Text.StringBuilder sbSet = new System.Text.StringBuilder();
                    NewLeaveCommand();
                    foreach (string col in yearlyCols)
                    {
                        // Every assignment has its own subquery and its own ?, hence one gradeId
                        // parameter per ?: 10 in all, or 20 with overwriteOpening, e.g.
                        // "y_sk_leave = (SELECT ISNULL(y_sk_leave, 0) FROM leave_info WHERE
                        // gradeid = ?)".
                        sbSet.Append((sbSet.Length == 0 ? "" : ", ") + col + " = (SELECT ISNULL(" + col + ", 0) FROM leave_info WHERE gradeid = ?)");
                        mCmd1.Parameters.Add("@gradeId" + mCmd1.Parameters.Count, OleDbType.Integer).Value = gradeId;
                        if (overwriteOpening)
                        {
                            // The opening column is found by matching the yearly name back to its
                            // LeaveMastCols entry, so sk_leave takes the value of y_sk_leave.
                            string opening = LeaveMastCols.Values.First(x => x[1] == col)[0];
                            sbSet.Append(", " + opening + " = (SELECT ISNULL(" + col + ", 0) FROM leave_info WHERE gradeid = ?)");
                            mCmd1.Parameters.Add("@gradeId" + mCmd1.Parameters.Count, OleDbType.Integer).Value = gradeId;
                        }
                    }
                    // emp_code and year1 come last, matching the two ?s of the WHERE clause after
                    // all SET subqueries.
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                    // The row is matched on emp_code and year1 only, so an existing row keeps its
                    // year2. Any updated row counts the employee as updated and skips the insert.
                    if (ExecLeave(" UPDATE leave_mast SET " + sbSet.ToString() + " WHERE emp_code = ? AND year1 = ? ") > 0)
                    {
                        updated_count++;
                        continue;
                    }
                    // The insert lists the yearly then the opening columns, both in LeaveMastCols
                    // order, so each opening pairs with its own entitlement; without
                    // overwriteOpening the openings are 0.
                    string cols = string.Join(", ", yearlyCols);
                    string openCols = string.Join(", ", LeaveMastCols.Values.Select(x => x[0]));
                    NewLeaveCommand();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                    // Parameter order: emp_code, year1 and year2 for the three ?s of the select
                    // list, then gradeId for the WHERE.
                    mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                    mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                    ExecLeave(" INSERT INTO leave_mast (emp_code, year1, year2, " + cols + ", " + openCols + ") "
                            + " SELECT ?, ?, ?, " + string.Join(", ", yearlyCols.Select(x => "ISNULL(" + x + ", 0)")) + ", "
                            + (overwriteOpening ? string.Join(", ", yearlyCols.Select(x => "ISNULL(" + x + ", 0)")) : string.Join(", ", yearlyCols.Select(x => "0")))
                            + " FROM leave_info WHERE gradeid = ? ");
                    // inserted_count grows whatever number of rows the insert reports.
                    inserted_count++;
                }
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update leave master from standard leave settings.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Sets the leave master of forYear from the standard leave settings (UpdateFrmStdLeaveMaster)
        /// and carries each leave's closing balance of the leave year before (opening + entitlement
        /// + credits - used in that year's attendance) forward as the opening balance, limited to
        /// the grade's carry forward limit (leave_info lm_*) when one is set. totEffEmp gets the
        /// employees carried forward; those without a previous year are listed. False on error.
        /// </summary>
        public bool Update_CarryForwardLastYrLeaveMaster(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                int updated = 0, inserted = 0;
                // Step one makes sure a row with the grade's entitlements exists for forYear,
                // leaving existing openings alone and opening new rows at 0; its updated and
                // inserted counts are discarded. Employees without leave settings are added to
                // empNonEffectedList here but not counted in totNonEffEmp.
                if (!UpdateFrmStdLeaveMaster(objStandardFilters, objSpineUserIdentity, forYear, 0, false, ref updated, ref inserted, ref empNonEffectedList))
                {
                    return false;
                }
                // carry forward limit column of leave_info for each leave code
                Dictionary<string, string> limitCols = new Dictionary<string, string>
                {
                    { "SL", "lm_sk_leave" }, { "PL", "lm_priv_leave" }, { "CL", "lm_cas_leave" }, { "CO", "lm_com_leave" }, { "OL", "lm_OthLeave" },
                    { "L1", "lm_L1_leave" }, { "L2", "lm_L2_leave" }, { "L3", "lm_L3_leave" }, { "L4", "lm_L4_leave" }, { "L5", "lm_L5_leave" }
                };
                // The second pass takes only employees whose grade has leave settings, so those
                // listed in step one are not listed again.
                DataTable dtEmp = GetLeaveEmployees(objStandardFilters, objSpineUserIdentity, " AND leave_info.cal IS NOT NULL ");
                foreach (DataRow row in dtEmp.Rows)
                {
                    int cal = Convert.ToInt32(Conversion.Val(row["cal"] + ""));
                    int year1, year2;
                    LeaveYearBounds(forYear, cal, out year1, out year2);
                    int emp_code = Convert.ToInt32(Conversion.Val(row["emp_code"] + ""));
                    int gradeId = Convert.ToInt32(Conversion.Val(row["GradeId"] + ""));
                    System.Text.StringBuilder sbSet = new System.Text.StringBuilder();
                    NewLeaveCommand();
                    foreach (KeyValuePair<string, string[]> leave in LeaveMastCols)
                    {
                        // LeaveColumns[leave.Key] cannot miss because both maps hold the same
                        // codes.
                        string[] att = LeaveColumns[leave.Key];
                        // The closing balance of the previous row p is its opening + entitlement +
                        // attendance credits - used over p's own months; encashment is not
                        // subtracted here. E.g. 4 + 12 + 2 - 5 = 13.
                        string closing = "(ISNULL(p." + leave.Value[0] + ", 0) + ISNULL(p." + leave.Value[1] + ", 0)"
                                       + " + (SELECT ISNULL(SUM(" + att[1] + "), 0) FROM atten WHERE atten.emp_code = p.emp_code AND atten.mnth_year BETWEEN p.year1 AND p.year2)"
                                       + " - (SELECT ISNULL(SUM(" + att[2] + "), 0) FROM atten WHERE atten.emp_code = p.emp_code AND atten.mnth_year BETWEEN p.year1 AND p.year2))";
                        // A limit of 0, or NULL turned into 0, means no cap.
                        string limit = "(SELECT ISNULL(" + limitCols[leave.Key] + ", 0) FROM leave_info WHERE gradeid = ?)";
                        // limit appears three times in the statement, each with its own value.
                        for (int i = 0; i < 3; i++)
                        {
                            // The three copies sit in "limit > 0", "closing > limit" and "THEN
                            // limit", ahead of the next leave's parameters; closing holds no ?.
                            mCmd1.Parameters.Add("@gradeId" + mCmd1.Parameters.Count, OleDbType.Integer).Value = gradeId;
                        }
                        // p is the employee's latest row ending before this row's year1: with rows
                        // 202204-202303 and 202304-202403, the row starting 202404 takes p =
                        // 202304. Closing 20 with limit 15 gives 15; with limit 0 it stays 20; a
                        // closing below the limit, even a negative one, is carried as it is.
                        sbSet.Append((sbSet.Length == 0 ? "" : ", ") + leave.Value[0] + " = (SELECT CASE WHEN " + limit + " > 0 AND " + closing + " > " + limit
                                     + " THEN " + limit + " ELSE " + closing + " END FROM leave_mast p WHERE p.emp_code = leave_mast.emp_code AND p.year2 < leave_mast.year1 "
                                     + " AND p.year1 = (SELECT MAX(q.year1) FROM leave_mast q WHERE q.emp_code = leave_mast.emp_code AND q.year2 < leave_mast.year1))");
                    }
                    // emp_code and year1 come after the thirty gradeId values, matching the WHERE.
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                    // The EXISTS keeps rows without an earlier leave year out of the update;
                    // without it the SET subqueries would find no p and write NULL into the
                    // openings. Such employees, and those with no row for forYear, count as not
                    // affected.
                    int count = ExecLeave(" UPDATE leave_mast SET " + sbSet.ToString() + " WHERE emp_code = ? AND year1 = ? "
                                        + " AND EXISTS (SELECT 1 FROM leave_mast p WHERE p.emp_code = leave_mast.emp_code AND p.year2 < leave_mast.year1) ");
                    if (count > 0)
                    {
                        // totEffEmp counts employees, one per update that changed a row.
                        totEffEmp++;
                    }
                    else
                    {
                        totNonEffEmp++;
                        empNonEffectedList.Add(ToListView(row));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot carry forward last year's leave.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Runs one set-based leave utility (a SET list of leave_mast, its parameters already in
        /// mCmd1: see NewLeaveCommand) over the leave master rows
        /// of forYear of the filtered employees; extraCondition (starting with AND) narrows the
        /// rows. totEffEmp gets the rows changed; the filtered employees without such a row are
        /// counted in totNonEffEmp and listed.
        /// </summary>
        private void RunLeaveUtility(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear, string setList, string extraCondition,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            if (empNonEffectedList == null)
            {
                empNonEffectedList = new List<EmpInfoListView>();
            }
            string stdCondition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");
            // The SET list's parameters are already in mCmd1 and LeaveYearCond appends its two
            // while the WHERE text is built, matching the order of the ?s; extraCondition as
            // passed by the callers holds no ?.
            mCmd1.CommandText = " UPDATE leave_mast SET " + setList + " WHERE " + LeaveYearCond(forYear) + extraCondition
                              + " AND leave_mast.emp_code IN (SELECT emp_code FROM empinfo WHERE 1=1 " + stdCondition + ") ";
            // The count is of rows, so a year such as 2024 matching several leave years of one
            // employee adds more than one; a negative result adds nothing.
            totEffEmp += Math.Max(0, objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters));

            // A new command, so the second query binds only the two parameters LeaveYearCond adds
            // inside notCond.
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // Inside this subquery leave_mast names its own table, so extraCondition tests that
            // inner row; the employees listed are those with no row of forYear meeting it.
            string notCond = " AND NOT EXISTS (SELECT 1 FROM leave_mast WHERE leave_mast.emp_code = empinfo.emp_code AND " + LeaveYearCond(forYear) + extraCondition + ") ";
            foreach (DataRow row in GetLeaveEmployeesWith(objStandardFilters, objSpineUserIdentity, notCond).Rows)
            {
                totNonEffEmp++;
                empNonEffectedList.Add(ToListView(row));
            }
        }

        /// <summary>
        /// GetLeaveEmployees keeping the parameters already in mCmd1 (for extraCondition).
        /// </summary>
        private DataTable GetLeaveEmployeesWith(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, string extraCondition)
        {
            // Unlike GetLeaveEmployees it neither resets mCmd1 nor joins leave_info, and has no
            // ORDER BY; the result has no cal column.
            sb = new System.Text.StringBuilder();
            sb.Append(" SELECT empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, empinfo.GradeId FROM empinfo WHERE 1=1 ");
            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
            sb.Append(extraCondition);
            DataSet dsEmp = objDB.ExecDataSet(sb.ToString(), mCmd1.Parameters);
            return (dsEmp != null && dsEmp.Tables.Count > 0) ? dsEmp.Tables[0] : new DataTable();
        }

        /// <summary>
        /// The used leave of the leave year (u_*) again from the processed attendance (atten) of
        /// its months; updateBalance also the closing balances (bal_*: opening + entitlement +
        /// credits - used). False on error.
        /// </summary>
        public bool RecalcUserLeaveFrmProcessData(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear, bool updateBalance,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                System.Text.StringBuilder sbSet = new System.Text.StringBuilder();
                foreach (KeyValuePair<string, string[]> leave in LeaveMastCols)
                {
                    string[] att = LeaveColumns[leave.Key];
                    // Correlated to the leave_mast row being updated, summing the attendance
                    // months within its own year1..year2.
                    string used = "(SELECT ISNULL(SUM(" + att[2] + "), 0) FROM atten WHERE atten.emp_code = leave_mast.emp_code AND atten.mnth_year BETWEEN leave_mast.year1 AND leave_mast.year2)";
                    sbSet.Append((sbSet.Length == 0 ? "" : ", ") + leave.Value[2] + " = " + used);
                    if (updateBalance)
                    {
                        string credit = "(SELECT ISNULL(SUM(" + att[1] + "), 0) FROM atten WHERE atten.emp_code = leave_mast.emp_code AND atten.mnth_year BETWEEN leave_mast.year1 AND leave_mast.year2)";
                        // The balance repeats the used subquery instead of reading the new u_
                        // column, so it does not depend on the order of the assignments;
                        // encashment is not subtracted. E.g. 3 + 12 + 1 - 4 = 12.
                        sbSet.Append(", " + leave.Value[3] + " = ISNULL(" + leave.Value[0] + ", 0) + ISNULL(" + leave.Value[1] + ", 0) + " + credit + " - " + used);
                    }
                }
                // The SET list has no ?, so the empty command ends up holding only LeaveYearCond's
                // two parameters.
                NewLeaveCommand();
                RunLeaveUtility(objStandardFilters, objSpineUserIdentity, forYear, sbSet.ToString(), "", ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot recalculate used leave from process data.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// The used leave of the leave year (u_*) again from the muster (DailyAtten): half a day
        /// for each half (DAType1, DAType2) marked with the leave code. False on error.
        /// </summary>
        public bool UpdateUsedLeaveFrmMuster(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                System.Text.StringBuilder sbSet = new System.Text.StringBuilder();
                NewLeaveCommand();
                foreach (KeyValuePair<string, string[]> leave in LeaveMastCols)
                {
                    // Each DailyAtten row adds 0.5 for each half whose type equals the code key
                    // (SL, PL, CL, CO, OL, L1 to L5): both halves "PL" count 1, only the first
                    // half 0.5.
                    sbSet.Append((sbSet.Length == 0 ? "" : ", ") + leave.Value[2] + " = (SELECT ISNULL(SUM("
                        + "CASE WHEN DailyAtten.DAType1 = ? THEN 0.5 ELSE 0 END + CASE WHEN DailyAtten.DAType2 = ? THEN 0.5 ELSE 0 END), 0) "
                        + " FROM DailyAtten WHERE DailyAtten.emp_code = leave_mast.emp_code AND DailyAtten.mnth_year BETWEEN leave_mast.year1 AND leave_mast.year2)");
                    // Two parameters per code in SET order, twenty in all, before RunLeaveUtility
                    // appends the year bounds.
                    mCmd1.Parameters.Add("@DAType1" + mCmd1.Parameters.Count, OleDbType.VarChar).Value = leave.Key;
                    mCmd1.Parameters.Add("@DAType2" + mCmd1.Parameters.Count, OleDbType.VarChar).Value = leave.Key;
                }
                RunLeaveUtility(objStandardFilters, objSpineUserIdentity, forYear, sbSet.ToString(), "", ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update used leave from muster.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// The privilege leave entitlement (y_priv_leave) of the leave year from the days present
        /// in the attendance of the leave year before: one day for every noOfDaysPLCalc days,
        /// whole days. False for noOfDaysPLCalc 0 or less, or on error.
        /// </summary>
        public bool CalcPLBasedOnLastYearAtten(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear, int noOfDaysPLCalc,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                // Guards the division below against zero.
                if (noOfDaysPLCalc <= 0)
                {
                    return false;
                }
                // A month-year minus 100 is the same month a year earlier.
                string setList = " y_priv_leave = FLOOR((SELECT ISNULL(SUM(day_present), 0) FROM atten WHERE atten.emp_code = leave_mast.emp_code "
                               + " AND atten.mnth_year BETWEEN leave_mast.year1 - 100 AND leave_mast.year2 - 100) / ?) ";
                // E.g. the leave year 202404..202503 reads attendance 202304..202403; 250 days
                // present with noOfDaysPLCalc 20 gives FLOOR(12.5) = 12.
                NewLeaveCommand();
                // The divisor is a double, so the division keeps its fraction until FLOOR.
                mCmd1.Parameters.Add("@noOfDaysPLCalc", OleDbType.Double).Value = (double)noOfDaysPLCalc;
                RunLeaveUtility(objStandardFilters, objSpineUserIdentity, forYear, setList, "", ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot calculate PL on last year's attendance.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Deletes (or with reset sets every balance to 0) the leave master rows of forYear of the
        /// filtered employees whose leave year has no processed attendance; those with processed
        /// months stay and are listed. False on error.
        /// </summary>
        public bool DeleteMultipleLeaveMaster(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear, bool reset,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                // A row counts as processed when any atten row of the employee falls within its
                // year1..year2.
                string notProcessed = " AND NOT EXISTS (SELECT 1 FROM atten WHERE atten.emp_code = leave_mast.emp_code AND atten.mnth_year BETWEEN leave_mast.year1 AND leave_mast.year2) ";
                if (reset)
                {
                    // With reset all forty leave_mast columns of LeaveMastCols (opening, yearly,
                    // used and closing of each code) are set to 0; the list has no ?, so the empty
                    // command holds only the year bounds.
                    string setList = string.Join(", ", LeaveMastCols.Values.SelectMany(x => x).Select(x => x + " = 0"));
                    NewLeaveCommand();
                    // In this branch the employees listed are those without an unprocessed row of
                    // forYear, which takes in those whose rows have processed months.
                    RunLeaveUtility(objStandardFilters, objSpineUserIdentity, forYear, setList, notProcessed, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                    return true;
                }
                if (empNonEffectedList == null)
                {
                    empNonEffectedList = new List<EmpInfoListView>();
                }
                string stdCondition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // Employees whose row of forYear has processed months are listed first, with their
                // own command and year parameters.
                string processed = " AND EXISTS (SELECT 1 FROM leave_mast WHERE leave_mast.emp_code = empinfo.emp_code AND " + LeaveYearCond(forYear)
                                 + " AND EXISTS (SELECT 1 FROM atten WHERE atten.emp_code = leave_mast.emp_code AND atten.mnth_year BETWEEN leave_mast.year1 AND leave_mast.year2)) ";
                foreach (DataRow row in GetLeaveEmployeesWith(objStandardFilters, objSpineUserIdentity, processed).Rows)
                {
                    totNonEffEmp++;
                    empNonEffectedList.Add(ToListView(row));
                }
                // A fresh command, so the DELETE binds only the two year bounds LeaveYearCond
                // adds.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.CommandText = " DELETE FROM leave_mast WHERE " + LeaveYearCond(forYear) + notProcessed
                                  + " AND leave_mast.emp_code IN (SELECT emp_code FROM empinfo WHERE 1=1 " + stdCondition + ") ";
                // totEffEmp gets the number of rows deleted.
                totEffEmp += Math.Max(0, objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters));
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete leave master records.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Moves the filtered employees' leave master rows of forYear to the year pattern of their
        /// grade's leave settings (first and last month of the leave year starting in that year).
        /// Employees without leave settings or without a row are listed. False on error.
        /// </summary>
        public bool AdjustYearPattern(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int forYear,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                if (empNonEffectedList == null)
                {
                    empNonEffectedList = new List<EmpInfoListView>();
                }
                // A month-year is reduced to its calendar year: 202404 and 2024 both act on the
                // rows whose year1 lies in 2024.
                int calendarYear = forYear > 9999 ? CommonFunctions.GetYearFromMnthYear(forYear) : forYear;
                foreach (DataRow row in GetLeaveEmployees(objStandardFilters, objSpineUserIdentity, "").Rows)
                {
                    int count = 0;
                    if (row["cal"] != DBNull.Value)
                    {
                        int year1, year2;
                        // The bounds come from the grade's pattern for that year, so every row of
                        // the employee starting in that year gets the same year1 and year2.
                        LeaveYearBounds(calendarYear, Convert.ToInt32(Conversion.Val(row["cal"] + "")), out year1, out year2);
                        NewLeaveCommand();
                        // Parameter order follows the statement: the new year1 and year2,
                        // emp_code, then the old range, e.g. 202401..202412 for 2024.
                        mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                        mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(row["emp_code"] + ""));
                        mCmd1.Parameters.Add("@year1From", OleDbType.Integer).Value = calendarYear * 100 + 1;
                        mCmd1.Parameters.Add("@year1To", OleDbType.Integer).Value = calendarYear * 100 + 12;
                        count = ExecLeave(" UPDATE leave_mast SET year1 = ?, year2 = ? WHERE emp_code = ? AND year1 BETWEEN ? AND ? ");
                    }
                    // An employee without leave settings keeps count 0 and is listed along with
                    // those having no row in that year; totEffEmp counts employees, not rows.
                    if (count > 0)
                    {
                        totEffEmp++;
                    }
                    else
                    {
                        totNonEffEmp++;
                        empNonEffectedList.Add(ToListView(row));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot adjust leave year pattern.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Creates, from the standard leave settings of their grade, the leave master row of the
        /// leave year holding mnth_year for the filtered employees who have left (do_left set) and
        /// have none. Those whose grade has no leave settings are listed. False on error.
        /// </summary>
        public bool DefineLeaveForResignedEmployee(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int mnth_year,
            ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                if (empNonEffectedList == null)
                {
                    empNonEffectedList = new List<EmpInfoListView>();
                }
                List<string> yearlyCols = LeaveMastCols.Values.Select(x => x[1]).ToList();
                // Both ?s take mnth_year, passed as values to GetLeaveEmployees, so only employees
                // with do_left set and no row spanning that month are taken.
                string resigned = " AND empinfo.do_left IS NOT NULL AND NOT EXISTS (SELECT 1 FROM leave_mast WHERE leave_mast.emp_code = empinfo.emp_code "
                                + " AND leave_mast.year1 <= ? AND leave_mast.year2 >= ?) ";
                foreach (DataRow row in GetLeaveEmployees(objStandardFilters, objSpineUserIdentity, resigned, mnth_year, mnth_year).Rows)
                {
                    if (row["cal"] == DBNull.Value)
                    {
                        totNonEffEmp++;
                        empNonEffectedList.Add(ToListView(row));
                        continue;
                    }
                    int cal = Convert.ToInt32(Conversion.Val(row["cal"] + ""));
                    int year2 = 0;
                    // The leave year holding mnth_year follows the grade's pattern cal, as in
                    // UpdateFrmStdLeaveMaster.
                    int year1 = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)cal, CommonFunctions.GetYearAsPerYearPatternFromMnthYear(mnth_year, cal), ref year2);
                    NewLeaveCommand();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(row["emp_code"] + ""));
                    mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = year1;
                    mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = year2;
                    mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(row["GradeId"] + ""));
                    // Only the yearly entitlements are given; openings and the other columns are
                    // left to the table's defaults. totEffEmp grows by the rows inserted, one per
                    // employee when the grade's leave_info row exists.
                    totEffEmp += ExecLeave(" INSERT INTO leave_mast (emp_code, year1, year2, " + string.Join(", ", yearlyCols) + ") "
                                         + " SELECT ?, ?, ?, " + string.Join(", ", yearlyCols.Select(x => "ISNULL(" + x + ", 0)")) + " FROM leave_info WHERE gradeid = ? ");
                }
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot define leave for resigned employees.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }
    }
}
