/*
 * Loads the employees to include in an arrear run by reading attendance rows joined to the
 * employee master, then fixes each employee's promotion date into the start month. The constructor
 * turns a company code into a database object. GetEmpForArrearProcess builds SQL on one shared
 * OleDb command, and adds the optional filters in the same order as their positional placeholders.
 * It maps the rows into Employee objects. It logs any exception and returns null.
 */
#region Using...

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.OleDb;
using Microsoft.VisualBasic;

using PelriZa;
using PelriZa.Interface;
using PelriZa.Factory;
using DraroTro.DAL;
using SpineDBHelper;
using SylaTec;
using DraroTro.BO;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DaldeNix.DAL;

#endregion

namespace DaldeNix.DAL
{
    public class ArrearsDB
    {
        #region variable declaration...

        /// <summary>
        /// Resolved through Type.GetType so the exception log can record which type failed.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.ArrearsDB";

        /// <summary>
        /// These fields belong to the instance and are set again on each call, so all calls on one
        /// instance share the same builder, command and reader.
        /// </summary>
        StringBuilder sb = null;
        IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        UserLogDB objUserLogDB = null;
        UserLog objUserLog = null;

        String mCompanyCode = "";
        int mGDatabaseType;
        SpineUserIdentity objSpineUserIdentity = null;
        StandardFilters objStandardFilters = null;
        String mProvider = "";

        #endregion

        #region consturctor...

        /// <summary>
        /// The company code must exist as a connection string entry; if it is missing, reading
        /// .ConnectionString throws. The provider name picks the database type, and the connection
        /// string is passed through EncodeData before the factory gets it.
        /// </summary>
        public ArrearsDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity, StandardFilters objStandardFilters)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objStandardFilters = objStandardFilters;
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objUserLogDB = new UserLogDB(mCompanyCode);
        }
        #endregion

        #region GetEmpForArrearProcess method...

        /// <summary>
        /// Returns null when the query returns no rows or when an exception occurs; otherwise it
        /// returns a list with one entry per distinct row.
        /// </summary>
        public List<Employee> GetEmpForArrearProcess(StandardFilters objStandardFilters, int fromMnthYear, int toMnthYear,
            DateTime startDate, DateTime endDate, SpinePayFilters.EmpSettleType settledEmp, DateTime AdjustInStartDate, DateTime AdjustInEndDate)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                List<Employee> lst = null;
                sb.Append(" SELECT DISTINCT ");
                sb.Append(" empinfo.emp_code, emp_name, emp_t_code, dt_promot, empinfo.gradeId, ");
                // Both subqueries are bound to fromMnthYear, so the absence and leave-without-pay
                // figures always come from the first month of the range.
                sb.Append(" (select day_absent from atten where mnth_year = ? and atten.emp_code = empinfo.emp_code) day_absent, ");
                sb.Append(" (select leave_wo_pay from atten where mnth_year = ? and atten.emp_code = empinfo.emp_code) leave_wo_pay ");
                sb.Append(" FROM atten ");
                sb.Append(" INNER JOIN empinfo on atten.emp_code = empinfo.emp_code ");
                sb.Append(" WHERE 1=1 ");

                // OleDb binds parameters by position and ignores their names, so these two must be
                // added first to match the two subquery placeholders that come first in the text.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@fromMnthYear1", OleDbType.Integer).Value = fromMnthYear;
                mCmd1.Parameters.Add("@fromMnthYear2", OleDbType.Integer).Value = fromMnthYear;

                if (objStandardFilters != null)
                {
                    sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                }
                if (fromMnthYear > 0 && toMnthYear > 0)
                {
                    sb.Append(" AND mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@fromMnthYear3", OleDbType.Integer).Value = fromMnthYear;
                    mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = toMnthYear;
                }
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
                {
                    // This helper receives the command by ref, and its clause is appended after
                    // the month-range clause, so any parameters it adds must come after those
                    // values.
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, startDate, endDate, settledEmp, "", false, false));
                }
                if (AdjustInStartDate != DateTime.MinValue && AdjustInEndDate != DateTime.MinValue)
                {
                    // An employee is kept if they had not left before the adjustment start (a null
                    // do_left counts as still employed) and had joined by the adjustment end.
                    sb.Append(" AND ((empinfo.do_left >= ?  or empinfo.do_left is null) and empinfo.do_join <= ? )  ");
                    mCmd1.Parameters.Add("@AdjustInStartDate", OleDbType.DBDate).Value = AdjustInStartDate;
                    mCmd1.Parameters.Add("@AdjustInEndDate", OleDbType.DBDate).Value = AdjustInEndDate;
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lst = new List<Employee>();
                        while (dr.Read())
                        {
                            Employee e = new Employee();
                            // Conversion.Val reads the leading number of the text, so a null or
                            // non-numeric code becomes 0.
                            e.emp_code = Convert.ToInt32(Conversion.Val(string.Concat(dr["emp_code"])));
                            e.emp_name = Convert.ToString(dr["emp_name"]);
                            e.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            // Convert.ToDateTime(null) gives DateTime.MinValue, and the check
                            // below treats that value as no promotion.
                            e.dt_promot = Convert.ToDateTime(dr["dt_promot"] == DBNull.Value ? null : dr["dt_promot"]);
                            // The absent days and leave-without-pay counts are stored as numeric
                            // strings in pan_no and pf_no; a null count becomes "0".
                            e.pan_no = Conversion.Val(string.Concat(dr["day_absent"])).ToString();
                            e.pf_no = Conversion.Val(string.Concat(dr["leave_wo_pay"])).ToString();
                            e.GradeId = Convert.ToInt32(Conversion.Val(string.Concat(dr["GradeId"])));
                            // Moves the promotion day into the fromMnthYear month and caps it at
                            // that month's last day. For example, a promotion on the 31st in a
                            // 30-day month gives the start date plus 30 minus 1, which is the
                            // 30th. A promotion on the 15th stays on the 15th.
                            if (e.dt_promot != null && e.dt_promot != DateTime.MinValue)
                            {
                                DateTime _d = CommonFunctions.GetLastDateOfMonth(fromMnthYear);
                                int day1 = _d.Day;
                                int day2 = day1;

                                if (day2 <= e.dt_promot.Value.Day)
                                    e.dt_promot = CommonFunctions.GetStartDateOfMonth(fromMnthYear).AddDays(day1).AddDays(-1);
                                else
                                    e.dt_promot = CommonFunctions.GetStartDateOfMonth(fromMnthYear).AddDays(e.dt_promot.Value.Day).AddDays(-1);
                            }
                            else
                            {
                                // With no promotion date, the first day of the start month is
                                // used.
                                e.dt_promot = CommonFunctions.GetStartDateOfMonth(fromMnthYear);
                            }
                            lst.Add(e);
                        }
                    }
                    dr.Close();
                }
                return lst;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, objType, ExceptionHandler.ExceptionType.DataBaseException);
                return null;
            }
        }
        #endregion
    }
}
