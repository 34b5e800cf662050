/*
 * Reads and recomputes employees' reimbursement balances in reim_mas, one row per employee, head
 * (col_code) and period year1..year2, with months held as yyyymm integers. The main GetList builds
 * a filtered query joined to empinfo and to the head definitions in col_mast. The four-argument
 * GetList reuses it and filters the result in memory. GetEmployeeWiseMaxMonthYearDict and
 * GetEmpCTCReimAmt answer report queries on reim_trans and reim_mas. UpdateReimValues rewrites
 * YearAmt, used_amount and bal_amount head by head from salary amounts or the monthly rate, and
 * from approved claims. All queries share the command field mCmd1 and the reader field dr.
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
using System.Linq;
using DraroTro.BO.Reim;

namespace DraroTro.DAL.Reim
{
    /// <summary>
    /// Data access for reimbursements (reim_mas).
    /// </summary>
    public class ReimbursementMasterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Reim.ReimbursementMasterDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// The identity used by the standard and grade filters of GetList and GetEmpCTCReimAmt;
        /// GetEmployeeWiseMaxMonthYearDict and UpdateReimValues use the identity passed to them
        /// instead.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public ReimbursementMasterDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code must name a connectionStrings entry; for a missing name the indexer
            // returns null and construction throws.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public ReimbursementMasterDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // The provider string is used as given, without EncodeData, and mCompanyCode stays
            // empty.
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Reimbursement balances (reim_mas) with their salary head (col_mast), by head print
        /// order. Each filter applies when given: GradeId and emp_code above 0, the standard
        /// filters, emp_t_code, mnth_year (the rows whose period year1..year2 holds the month),
        /// year1/year2 above 0 (the rows of that period) and col_code. With headsOnly one row per
        /// head is returned (the heads of the grade's reimbursements, without employee amounts).
        /// An empty list when nothing matches, null on error.
        /// </summary>
        public List<ReimbursementMaster> GetList(int GradeId, StandardFilters objStandardFilters, int emp_code, string emp_t_code, int mnth_year, int year1, int year2, string col_code, bool headsOnly = false)
        {
            try
            {
                List<ReimbursementMaster> objList = new List<ReimbursementMaster>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                if (headsOnly)
                {
                    // DISTINCT leaves one row per head. PrintOrder is selected because a DISTINCT
                    // query may only order by columns it selects.
                    sb.Append(" SELECT DISTINCT reim_mas.col_code, col_mast.col_name, col_mast.PrintOrder ");
                }
                else
                {
                    sb.Append(" SELECT reim_mas.emp_code, empinfo.emp_t_code, empinfo.emp_name, reim_mas.gradeid, ");
                    sb.Append(" reim_mas.year1, reim_mas.year2, reim_mas.col_code, col_mast.col_name, col_mast.PrintOrder, ");
                    sb.Append(" reim_mas.Increment_col_code, reim_mas.OpBal, reim_mas.YearAmt, reim_mas.MonthlyIncrem, ");
                    sb.Append(" reim_mas.used_amount, reim_mas.bal_amount, reim_mas.AvailableBal, reim_mas.SupportingAmt, reim_mas.TaxDecAmt ");
                }
                sb.Append(" FROM reim_mas INNER JOIN empinfo ON empinfo.emp_code = reim_mas.emp_code ");
                // The LEFT JOIN keeps rows whose head has no col_mast row for that grade; for them
                // col_name reads as empty and PrintOrder as 0.
                sb.Append(" LEFT JOIN col_mast ON col_mast.col_code = reim_mas.col_code AND col_mast.GradeId = reim_mas.gradeid ");
                sb.Append(" WHERE 1=1 ");
                // Each parameter is added in the same order as its ? marker is appended, because
                // OleDb binds by position; adding one out of order would shift every later value.
                if (GradeId > 0)
                {
                    sb.Append(" AND reim_mas.gradeid = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                }
                if (emp_code > 0)
                {
                    sb.Append(" AND reim_mas.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (!string.IsNullOrEmpty(emp_t_code))
                {
                    sb.Append(" AND empinfo.emp_t_code = ? ");
                    mCmd1.Parameters.Add("@emp_t_code", OleDbType.VarChar).Value = emp_t_code;
                }
                if (mnth_year > 0)
                {
                    // A row matches when its period contains the month: year1 202404 and year2
                    // 202503 match mnth_year 202410.
                    sb.Append(" AND reim_mas.year1 <= ? AND reim_mas.year2 >= ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                }
                // year1/year2 may be a year (2024: any month of it) or a month-year (202404).
                if (year1 > 0)
                {
                    sb.Append(" AND reim_mas.year1 BETWEEN ? AND ? ");
                    // Example: 2024 becomes 202401..202412, so any period starting in 2024
                    // matches; 202404 is above 9999 and stays 202404..202404.
                    mCmd1.Parameters.Add("@year1From", OleDbType.Integer).Value = year1 > 9999 ? year1 : year1 * 100 + 1;
                    mCmd1.Parameters.Add("@year1To", OleDbType.Integer).Value = year1 > 9999 ? year1 : year1 * 100 + 12;
                }
                if (year2 > 0)
                {
                    sb.Append(" AND reim_mas.year2 BETWEEN ? AND ? ");
                    mCmd1.Parameters.Add("@year2From", OleDbType.Integer).Value = year2 > 9999 ? year2 : year2 * 100 + 1;
                    mCmd1.Parameters.Add("@year2To", OleDbType.Integer).Value = year2 > 9999 ? year2 : year2 * 100 + 12;
                }
                if (!string.IsNullOrEmpty(col_code))
                {
                    sb.Append(" AND reim_mas.col_code = ? ");
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = col_code;
                }
                // The standard conditions are appended after the optional ones, on the empinfo
                // alias; no parameters are added for them here.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(headsOnly ? " ORDER BY col_mast.PrintOrder " : " ORDER BY empinfo.emp_t_code, col_mast.PrintOrder ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            ReimbursementMaster obj = new ReimbursementMaster();
                            // The head is filled in both modes; employee and balance fields are
                            // filled only when headsOnly is false, since the DISTINCT query
                            // selects no other columns.
                            obj.objSalaryColumn = new DraroTro.BO.Salary.SalaryColumn();
                            obj.objSalaryColumn.col_code = Convert.ToString(dr["col_code"] + "");
                            obj.objSalaryColumn.col_name = Convert.ToString(dr["col_name"] + "");
                            obj.objSalaryColumn.PrintOrder = Convert.ToInt32(Conversion.Val(dr["PrintOrder"] + ""));
                            if (!headsOnly)
                            {
                                obj.objEmployee = new Employee();
                                obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                                obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                                obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                                obj.objEmployee.GradeId = Convert.ToInt32(Conversion.Val(dr["gradeid"] + ""));
                                obj.year1 = Convert.ToInt32(Conversion.Val(dr["year1"] + ""));
                                obj.year2 = Convert.ToInt32(Conversion.Val(dr["year2"] + ""));
                                obj.Increment_col_code = Convert.ToString(dr["Increment_col_code"] + "");
                                // Amounts go through Conversion.Val, so a NULL amount reads as 0.
                                obj.OpBal = Conversion.Val(dr["OpBal"] + "");
                                obj.YearAmt = Conversion.Val(dr["YearAmt"] + "");
                                obj.MonthlyIncrem = Conversion.Val(dr["MonthlyIncrem"] + "");
                                obj.used_amount = Conversion.Val(dr["used_amount"] + "");
                                obj.bal_amount = Conversion.Val(dr["bal_amount"] + "");
                                obj.AvailableBal = Conversion.Val(dr["AvailableBal"] + "");
                                obj.SupportingAmt = Conversion.Val(dr["SupportingAmt"] + "");
                                obj.TaxDecAmt = Conversion.Val(dr["TaxDecAmt"] + "");
                            }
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
                ExceptionHandler.ExceptionLog("Cannot fetch reimbursement list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null rather than an empty list marks a failed query for callers.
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
        /// The reimbursements of one head whose period starts in the years fromYear..toYear (year1
        /// holds a month-year), of every employee. With supportedOnly only the rows with a
        /// supporting amount.
        /// </summary>
        public List<ReimbursementMaster> GetList(int fromYear, int toYear, string col_code, bool supportedOnly)
        {
            // Every employee's rows of the head are loaded with the other filters off and then
            // narrowed in memory; a null or empty col_code also turns off the head filter, giving
            // every head.
            List<ReimbursementMaster> objList = GetList(0, null, 0, null, 0, 0, 0, col_code, false);
            // Example: fromYear 2023 and toYear 2024 keep year1 202304 and 202404 but not 202504;
            // supportedOnly also drops rows whose SupportingAmt is 0 or less. A failed load stays
            // null.
            return objList == null ? null : objList.Where(x => CommonFunctions.GetYearFromMnthYear(x.year1) >= fromYear && CommonFunctions.GetYearFromMnthYear(x.year1) <= toYear
                                                             && (!supportedOnly || x.SupportingAmt > 0)).ToList();
        }

        /// <summary>
        /// For each filtered employee with reimbursement transactions (reim_trans) from
        /// fromMnthYear on: emp_code and the last transaction month. emp_code above 0 keeps one
        /// employee; with useSearchText the filter's SearchText (a condition the caller builds,
        /// starting with AND) is added. Null on error.
        /// </summary>
        public Dictionary<int, int> GetEmployeeWiseMaxMonthYearDict(int emp_code, int fromMnthYear, StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, bool useSearchText)
        {
            try
            {
                Dictionary<int, int> dict = new Dictionary<int, int>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // transdate is bound as an integer month-year, so MAX gives each employee's latest
                // transaction month.
                sb.Append(" SELECT reim_trans.emp_code, MAX(reim_trans.transdate) MaxMnthYear ");
                sb.Append(" FROM reim_trans INNER JOIN empinfo ON empinfo.emp_code = reim_trans.emp_code ");
                // Only transactions from fromMnthYear on count; an employee whose transactions are
                // all earlier gets no entry in the dictionary.
                sb.Append(" WHERE reim_trans.transdate >= ? ");
                mCmd1.Parameters.Add("@transdate", OleDbType.Integer).Value = fromMnthYear;
                if (emp_code > 0)
                {
                    sb.Append(" AND reim_trans.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                // Uses the identity passed in, not the one given to the constructor.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                if (useSearchText && objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.SearchText))
                {
                    // SearchText is appended as written, after the standard conditions and before
                    // GROUP BY. It must be a complete condition starting with AND and must carry
                    // no ? markers, since no values are added for it.
                    sb.Append(objStandardFilters.SearchText);
                }
                sb.Append(" GROUP BY reim_trans.emp_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // GROUP BY gives one row per emp_code, so each key is set once.
                            dict[Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""))] = Convert.ToInt32(Conversion.Val(dr["MaxMnthYear"] + ""));
                        }
                    }
                    dr.Close();
                }
                return dict;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch last reimbursement months.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// The yearly reimbursement amounts (reim_mas YearAmt) of the employees of the given grades
        /// for the reimbursement year holding mnth_year: emp_code, col_code, col_name, amt,
        /// round_to (the head's rounding). printInPayslip, when given, keeps the heads with that
        /// payslip setting (col_mast.slip). By employee and print order. Null on error.
        /// </summary>
        public DataTable GetEmpCTCReimAmt(List<int> lstGradeId, int mnth_year, DraroTro.BO.Salary.SalaryColumn.PrintInPayslip? printInPayslip)
        {
            try
            {
                DataTable dtReim = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // A missing YearAmt comes back as 0 in column amt; col_name and round_to are NULL
                // for heads with no col_mast row for the grade.
                sb.Append(" SELECT reim_mas.emp_code, reim_mas.col_code, col_mast.col_name, ISNULL(reim_mas.YearAmt, 0) amt, col_mast.round_to ");
                sb.Append(" FROM reim_mas INNER JOIN empinfo ON empinfo.emp_code = reim_mas.emp_code ");
                sb.Append(" LEFT JOIN col_mast ON col_mast.col_code = reim_mas.col_code AND col_mast.GradeId = reim_mas.gradeid ");
                // Keeps the rows whose period year1..year2 contains mnth_year; the same value is
                // bound to both markers.
                sb.Append(" WHERE reim_mas.year1 <= ? AND reim_mas.year2 >= ? ");
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                // The leading 0 keeps the IN list valid when lstGradeId is null or empty; then
                // only rows with grade id 0 match.
                sb.Append(" AND reim_mas.gradeid IN (0");
                foreach (int gradeId in lstGradeId ?? new List<int>())
                {
                    sb.Append(", ?");
                    // The running parameter count keeps the names distinct; binding itself is by
                    // position.
                    mCmd1.Parameters.Add("@GradeId" + mCmd1.Parameters.Count, OleDbType.Integer).Value = gradeId;
                }
                sb.Append(") ");
                if (printInPayslip.HasValue)
                {
                    // Heads with no col_mast row have a NULL slip and drop out whenever this
                    // filter is used.
                    sb.Append(" AND col_mast.slip = ? ");
                    // The enum's numeric value, as a byte, is what is compared with slip.
                    mCmd1.Parameters.Add("@slip", OleDbType.TinyInt).Value = Convert.ToByte(printInPayslip.Value);
                }
                // Grade filter built from the constructor's user identity on the empinfo alias; no
                // parameters are added for it here.
                sb.Append(SpineDBHelper.SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY reim_mas.emp_code, col_mast.PrintOrder ");
                mCmd1.CommandText = sb.ToString();

                // A null DataSet, or one with no table, gives null, the same result as an error.
                DataSet dsReim = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsReim != null && dsReim.Tables.Count > 0)
                {
                    dtReim = dsReim.Tables[0];
                }
                return dtReim;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee CTC reimbursement amounts.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Works the filtered employees' reimbursement balances (reim_mas) of the reimbursement
        /// year starting in year (a year, or the month-year it starts) out again up to mnth_year,
        /// head by head (lstColCode, all when null): the entitlement (YearAmt) accrued monthly
        /// from year1 (MonthlyIncrem a month) or, with isFromSalary, the head's amounts paid in the
        /// salary (ALLOWSAL); the amount used (used_amount: approved claims, reim_trans); the
        /// balance (bal_amount = OpBal + YearAmt - used). isFinal also carries the balance into
        /// AvailableBal. False on error.
        /// </summary>
        public bool UpdateReimValues(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, int year, List<string> lstColCode, int mnth_year, bool isFromSalary, bool isFinal)
        {
            try
            {
                // Built once and reused in the WHERE clause of every head's UPDATE.
                string stdCondition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");
                // The same year handling as in GetList: 2024 gives 202401..202412, while 202404
                // gives only 202404.
                int yearFrom = year > 9999 ? year : year * 100 + 1;
                int yearTo = year > 9999 ? year : year * 100 + 12;

                // The heads of the year's rows.
                List<string> lstHeads = new List<string>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@yearFrom", OleDbType.Integer).Value = yearFrom;
                mCmd1.Parameters.Add("@yearTo", OleDbType.Integer).Value = yearTo;
                // Heads come from every row of the year, not only from the filtered employees'
                // rows; a head with no row for them simply updates nothing.
                DataSet dsHeads = objDB.ExecDataSet(" SELECT DISTINCT col_code FROM reim_mas WHERE year1 BETWEEN ? AND ? ", mCmd1.Parameters);
                if (dsHeads != null && dsHeads.Tables.Count > 0)
                {
                    lstHeads = dsHeads.Tables[0].AsEnumerable().Select(x => Convert.ToString(x["col_code"] + "")).ToList();
                }
                foreach (string col_code in lstHeads)
                {
                    // Heads missing from lstColCode are skipped, and so are codes with characters
                    // other than letters, digits and underscore, because col_code is spliced into
                    // the SQL as an ALLOWSAL column name.
                    if ((lstColCode != null && !lstColCode.Contains(col_code)) || !System.Text.RegularExpressions.Regex.IsMatch(col_code, @"^\w+$"))
                    {
                        continue;
                    }
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    mCmd1.Parameters.Clear();
                    // Example for the monthly form across a year end: year1 202404 to mnth_year
                    // 202503 counts 2025*12+3 - (2024*12+4) + 1 = 12 months, so YearAmt becomes 12
                    // times MonthlyIncrem.
                    string accrued;
                    if (isFromSalary)
                    {
                        // Sums the head's column over the employee's salary months from year1 to
                        // mnth_year, which is this form's only ? marker.
                        accrued = "(SELECT ISNULL(SUM(ALLOWSAL." + col_code + "), 0) FROM ALLOWSAL WHERE ALLOWSAL.emp_code = reim_mas.emp_code "
                                + " AND ALLOWSAL.mnth_year BETWEEN reim_mas.year1 AND ?)";
                    }
                    else
                    {
                        // Months from year1 to mnth_year, both counted: 202404 to 202406 gives 3.
                        accrued = "(ISNULL(reim_mas.MonthlyIncrem, 0) * ((? / 100) * 12 + ? % 100 - ((reim_mas.year1 / 100) * 12 + reim_mas.year1 % 100) + 1))";
                    }
                    // Approved claim amounts of the same head and employee from year1 to
                    // mnth_year; one ? marker.
                    string used = "(SELECT ISNULL(SUM(reim_trans.Amt_Approve), 0) FROM reim_trans WHERE reim_trans.emp_code = reim_mas.emp_code "
                                + " AND reim_trans.col_code = reim_mas.col_code AND reim_trans.transdate BETWEEN reim_mas.year1 AND ?)";
                    // The subqueries are written out again for bal_amount instead of reading
                    // YearAmt and used_amount, because SET expressions see the row's values from
                    // before the update.
                    sb.Append(" UPDATE reim_mas SET YearAmt = " + accrued + ", used_amount = " + used + ", ");
                    sb.Append(" bal_amount = ISNULL(OpBal, 0) + " + accrued + " - " + used);
                    if (isFinal)
                    {
                        // AvailableBal gets the same expression, so after a final run it equals
                        // bal_amount.
                        sb.Append(", AvailableBal = ISNULL(OpBal, 0) + " + accrued + " - " + used);
                    }
                    // Every ? of the SET list (accrued, used, each written two or three times)
                    // takes mnth_year.
                    int setParas = ((isFromSalary ? 1 : 2) + 1) * (isFinal ? 3 : 2);
                    for (int i = 0; i < setParas; i++)
                    {
                        mCmd1.Parameters.Add("@mnth_year" + mCmd1.Parameters.Count, OleDbType.Integer).Value = mnth_year;
                    }
                    // These three markers come after all SET markers in the SQL text, so their
                    // values are added after the loop above.
                    sb.Append(" WHERE reim_mas.col_code = ? AND reim_mas.year1 BETWEEN ? AND ? ");
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = col_code;
                    mCmd1.Parameters.Add("@yearFrom", OleDbType.Integer).Value = yearFrom;
                    mCmd1.Parameters.Add("@yearTo", OleDbType.Integer).Value = yearTo;
                    // Limits the update to the filtered employees through a subquery on empinfo.
                    sb.Append(" AND reim_mas.emp_code IN (SELECT emp_code FROM empinfo WHERE 1=1 " + stdCondition + ") ");
                    mCmd1.CommandText = sb.ToString();
                    // Each head runs as its own statement; if one fails, the heads already done
                    // stay updated and the method returns false.
                    objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
                // Also true when no head matched or none qualified.
                return true;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update reimbursement values.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }
    }
}
