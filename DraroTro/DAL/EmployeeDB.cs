/*
 * Runs employee lookups and company-wide deactivation updates as SQL text with positional ?
 * placeholders, sent through objDB. Each method prepares the shared command mCmd1 with
 * DBCommon.GetCommand and adds parameters in the same order as the placeholders. Results come back
 * through the shared reader dr, a DataSet or a row count. For deactivation,
 * GetDeactivateEmployeeOfCompany lists the matching employees and the resignation date they would
 * get, DeactivateEmployeeOfCompany rewrites their dates and status, and
 * UpdateServiceFlagForEmployee clears their login flag. Failures are caught and returned as null,
 * 0 or false instead of being thrown.
 */
using SylaTec.Interface;
using PelriZa.Interface;
using PelriZa;
using SylaTec;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.Text;
using SpineDBHelper;
using DraroTro.BO;

namespace DraroTro.DAL
{
    public partial class EmployeeDB : IMaster<DraroTro.BO.Employee, int>
    {
        /// <summary>
        /// Finds employees other than emp_code whose FieldName column already equals FieldValue,
        /// returning their emp_t_code and emp_name. It returns null, not an empty list, when
        /// FieldValue is null or blank, when nothing matches, or when an error is logged, so
        /// callers must test for null. FieldName and Field go into the SQL text as written; only
        /// the two values are parameters. Because of the inner join to EmpUserLogin, employees
        /// without a login row are never reported.
        /// </summary>
        public List<Employee> DuplicateFieldValueList(string TabName, string FieldName, string FieldValue, int emp_code, string Field = "empinfo.emp_code", SpinePayFilters.EmpSettleType empSettleType = 0)
        {
            try
            {
                List<Employee> empList = null;
                Employee Emp = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // A blank value skips the query entirely, so empty fields are never reported as
                // duplicates.
                if (Convert.ToString(FieldValue ?? "").Trim() != string.Empty)
                {
                    mCmd1.Parameters.Clear();
                    sb.Append(" select empinfo.emp_t_code,empinfo.emp_name ");
                    sb.Append(" from empinfo inner join EmpUserLogin on EmpUserLogin.emp_code  = empinfo.emp_code ");
                    sb.Append(" where ");
                    sb.Append(FieldName);
                    sb.Append(" = ? and ");
                    sb.Append(Field);
                    sb.Append(" != ? ");

                    // For these two columns the value goes through GlobalFunctions.EnCodePwd
                    // before binding, so the comparison is made against the encoded form rather
                    // than the typed text.
                    if (FieldName == "AadharNo_new" || FieldName == "Pan_no_new" )
                    {
                        FieldValue = GlobalFunctions.EnCodePwd(FieldValue, 27);
                    }
                     // Positional binding: this value fills the first ? and emp_code fills the
                     // second, after "Field !=", so an employee is never reported as a duplicate
                     // of itself.
                     mCmd1.Parameters.Add("@FieldValue", OleDbType.VarChar).Value = FieldValue;
                    mCmd1.Parameters.Add("@Field", OleDbType.Integer).Value = emp_code;
                    // The current-employee condition is added only for the empinfo table and a
                    // nonzero settle type. It is appended after the two bound values, so any
                    // parameters it adds through the ref command follow them in placeholder order.
                    if (TabName == "empinfo" && empSettleType != 0)
                    {
                        sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, empSettleType));
                    }
                    mCmd1.CommandText = sb.ToString();
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            // The list is created only when rows exist, which is why a search with
                            // no match returns null.
                            empList = new List<Employee>();
                            while (dr.Read())
                            {
                                Emp = new Employee();
                                Emp.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                                Emp.emp_name = Convert.ToString(dr["emp_name"]);
                                empList.Add(Emp);
                            }
                        }
                        dr.Close();
                    }
                }
                return empList;
            }
            catch (Exception ex)
            {
                // Type.GetType returns null rather than throwing when the MYNAMESPACE name cannot
                // be resolved, and that null is what the log call receives.
                Type Nspace = Type.GetType(EmployeeDB.MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Fail to generate Duplicate log.", ex, Nspace, ExceptionHandler.ExceptionType.GeneralException);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }

        /// <summary>
        /// Counts empinfo rows whose Checker column is 'N'. It returns 0 both when there are no
        /// rows and when the query fails, so a failure cannot be told apart from a real zero.
        /// </summary>
        public int GetCheckerEmployeeCount()
        {
            try
            {
                int checkerCount = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT COUNT(emp_code) EmpCount ");
                sb.Append(" FROM empinfo WHERE 1=1 AND empinfo.Checker = 'N' ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        checkerCount = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["EmpCount"]));
                    }
                    dr.Close();
                }
                return checkerCount;
            }
            catch (Exception ex)
            {
                Type Nspace = Type.GetType(EmployeeDB.MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Checker Employee Count", ex, Nspace, ExceptionHandler.ExceptionType.GeneralException);
                return 0;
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
        /// Same count as GetCheckerEmployeeCount, but over Emppay_Proposed_Mkr_Ckr rows with
        /// Checker = 'N', with the same 0 on no rows or on failure.
        /// </summary>
        public int GetCheckerEmployeeCountInStructure()
        {
            try
            {
                int checkerCount = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT COUNT(emp_code) EmpCount  FROM  ");
                sb.Append(" Emppay_Proposed_Mkr_Ckr WHERE 1=1 AND Checker = 'N' ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        checkerCount = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["EmpCount"]));
                    }
                    dr.Close();
                }
                return checkerCount;
            }
            catch (Exception ex)
            {
                Type Nspace = Type.GetType(EmployeeDB.MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch Checker Employee Count", ex, Nspace, ExceptionHandler.ExceptionType.GeneralException);
                return 0;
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
        /// Ends employment for each employee of the company whose do_left is today or later. The
        /// CTE keeps one row per employee, the attendance row with the highest mnth_year; an
        /// employee with no attendance still gets a row, with a null mnth_year. The month table
        /// supplies DtTo1 for that month, and when no month matches, COALESCE falls back to
        /// yesterday. Returns true if at least one row changed.
        /// </summary>
        public bool DeactivateEmployeeOfCompany(Company objCompany, bool checkWithProcessStartDate)
        {
            try
            {
                int rowsAffected = 0;
                // The time part is dropped, so today and yesterday are whole dates.
                DateTime currentDate = DateTime.Now.Date;
                DBCommon.GetCommand(ref mCmd1);
                string dateTableColumn = "ei.do_join";
                // Chooses which column decides whether a future date is pulled back: do_join by
                // default, or ProcessStartDt when checkWithProcessStartDate is true. Only one of
                // these two fixed names is placed into the text.
                if (checkWithProcessStartDate)
                {
                    dateTableColumn = "ei.ProcessStartDt";
                }
                sb = new StringBuilder();
                sb.AppendLine("WITH EmpLastProcMonthDate AS (");
                sb.AppendLine("    SELECT");
                sb.AppendLine("        ei.emp_code,");
                sb.AppendLine("        ei.emp_t_code,");
                sb.AppendLine("        ei.emp_name,");
                sb.AppendLine("        ei.do_join,");
                sb.AppendLine("        ei.ProcessStartDt,");
                sb.AppendLine("        ei.date_cm,");
                sb.AppendLine("        ei.do_resignOffer,");
                sb.AppendLine("        ei.do_resign,");
                sb.AppendLine("        ei.do_left,");
                sb.AppendLine("        a.mnth_year,");
                sb.AppendLine("        ei.empstatus,");
                // Numbers each employee's attendance months newest first, so rn = 1 marks the last
                // month with attendance.
                sb.AppendLine("        ROW_NUMBER() OVER (PARTITION BY ei.emp_code ORDER BY a.mnth_year DESC) AS rn");
                sb.AppendLine("    FROM");
                sb.AppendLine("        empinfo ei");
                sb.AppendLine("    LEFT JOIN");
                sb.AppendLine("        atten a ON ei.emp_code = a.emp_code");
                sb.AppendLine("    LEFT JOIN");
                sb.AppendLine("        user_info ui ON ei.Compid = ui.Compid");
                sb.AppendLine("    WHERE");
                sb.AppendLine("        ui.Compid = ?");
                sb.AppendLine(")");
                sb.AppendLine("UPDATE ei");
                sb.AppendLine("SET");
                // Each of these three lines changes its date only when the chosen column is later
                // than today, moving it to the last month's DtTo1 or to yesterday; dates on or
                // before today are kept.
                sb.AppendLine($"    ei.do_join  = CASE WHEN {dateTableColumn} > ? THEN COALESCE(m.DtTo1, ?) ELSE ei.do_join END,");
                sb.AppendLine($"    ei.ProcessStartDt  = CASE WHEN {dateTableColumn} > ? THEN COALESCE(m.DtTo1, ?) ELSE ei.ProcessStartDt END,");
                sb.AppendLine($"    ei.date_cm  = CASE WHEN {dateTableColumn} > ? THEN COALESCE(m.DtTo1, ?) ELSE ei.date_cm END,");
                // The resignation offer, resignation and leaving dates are set for every matched
                // employee, regardless of their current values, to the same DtTo1-or-yesterday
                // value.
                sb.AppendLine($"    ei.do_resignOffer = COALESCE(m.DtTo1, ?),");
                sb.AppendLine($"    ei.do_resign = COALESCE(m.DtTo1, ?),");
                sb.AppendLine($"    ei.do_left = COALESCE(m.DtTo1,?),");
                sb.AppendLine("    ei.EmpStatus = 'E' ");
                sb.AppendLine("FROM empinfo ei");
                sb.AppendLine("INNER JOIN EmpLastProcMonthDate cte ON ei.emp_code = cte.emp_code AND cte.rn = 1");
                // mnth_year is read as six characters: characters 1 to 4 are matched with m.year
                // and characters 5 to 6 with m.mnth. A null mnth_year matches no month, so the
                // fallback date applies.
                sb.AppendLine("LEFT JOIN month m ON m.year = SUBSTRING(CAST(cte.mnth_year AS VARCHAR(6)), 1, 4)");
                sb.AppendLine("                 AND m.mnth = SUBSTRING(CAST(cte.mnth_year AS VARCHAR(6)), 5, 2)");
                sb.AppendLine("WHERE");
                // This is the last ? placeholder. OLE DB binds parameters by position, so the
                // Compid parameter must stay first and this date last. Employees whose do_left
                // is null or before today are left unchanged.
                sb.AppendLine("    cte.do_left >= ? ");


                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = objCompany.CompId;
                // One today and one yesterday for each of the three CASE lines, then yesterday
                // for the three resignation dates, in the order of their placeholders.
                for (int i = 0; i < 3; i++)
                {
                    mCmd1.Parameters.Add("@today" + i, OleDbType.Date).Value = currentDate;
                    mCmd1.Parameters.Add("@yesterday" + i, OleDbType.Date).Value = currentDate.AddDays(-1);
                }
                for (int i = 3; i < 6; i++)
                {
                    mCmd1.Parameters.Add("@yesterday" + i, OleDbType.Date).Value = currentDate.AddDays(-1);
                }
                mCmd1.Parameters.Add("@do_left", OleDbType.Date).Value = currentDate;
                mCmd1.CommandText = sb.ToString();
                rowsAffected = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                // Zero affected rows, as for a company with no qualifying employees, returns
                // false, the same result as a logged SQL error.
                if (rowsAffected < 1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Type Nspace = Type.GetType(EmployeeDB.MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Issue while deactivating company.", ex, Nspace, ExceptionHandler.ExceptionType.SQLException);
                return false;
            }
        }
        /// <summary>
        /// Returns, without changing anything, the employees DeactivateEmployeeOfCompany would
        /// match, using the same CTE and the same do_left &gt;= today filter. The resignDate column
        /// shows DtTo1 of each employee's last attendance month, or yesterday, which is the value
        /// that method writes to the resignation dates.
        /// </summary>
        public DataTable GetDeactivateEmployeeOfCompany(Company objCompany, bool checkWithProcessStartDate)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                DataSet dsEmp = null;
                DataTable dtEmp = null;
                // This local builder hides the shared sb, so the shared one is left untouched
                // here.
                StringBuilder sb = new StringBuilder();
                DateTime currentDate = DateTime.Now.Date;

                sb.AppendLine("WITH EmpLastProcMonthDate AS (");
                sb.AppendLine("    SELECT");
                sb.AppendLine("        ei.emp_code,");
                sb.AppendLine("        ei.emp_t_code,");
                sb.AppendLine("        ei.emp_name,");
                sb.AppendLine("        ei.do_join,");
                sb.AppendLine("        ei.ProcessStartDt,");
                sb.AppendLine("        ei.do_resignOffer,");
                sb.AppendLine("        ei.do_resign,");
                sb.AppendLine("        ei.do_left,");
                sb.AppendLine("        a.mnth_year,");
                sb.AppendLine("        ei.empstatus,");
                sb.AppendLine("        ROW_NUMBER() OVER (PARTITION BY ei.emp_code ORDER BY a.mnth_year DESC) AS rn");
                sb.AppendLine("    FROM");
                sb.AppendLine("        empinfo ei");
                sb.AppendLine("    LEFT JOIN");
                sb.AppendLine("        atten a ON ei.emp_code = a.emp_code");
                sb.AppendLine("    LEFT JOIN");
                sb.AppendLine("        user_info ui ON ei.Compid = ui.Compid");
                sb.AppendLine("    WHERE");
                sb.AppendLine("        ui.Compid =  ? ");
                sb.AppendLine(")");
                sb.AppendLine("SELECT");
                sb.AppendLine("    ei.emp_code,");
                sb.AppendLine("    ei.emp_t_code,");
                sb.AppendLine("    ei.emp_name,");
                sb.AppendLine("    ei.do_join,");
                sb.AppendLine("    ei.do_resignOffer,");
                sb.AppendLine("    ei.do_resign,");
                sb.AppendLine("    ei.do_left,");
                sb.AppendLine("    cte.mnth_year,");
                sb.AppendLine("    ROW_NUMBER() OVER (PARTITION BY ei.emp_code ORDER BY cte.mnth_year DESC) AS rn,");
                sb.AppendLine("    COALESCE(m.DtTo1, ?) as resignDate " );
                sb.AppendLine("FROM");
                sb.AppendLine("    empinfo ei");
                sb.AppendLine("INNER JOIN");
                sb.AppendLine("    EmpLastProcMonthDate cte ON ei.emp_code = cte.emp_code AND cte.rn = 1");
                sb.AppendLine("LEFT JOIN");
                sb.AppendLine("    month m ON m.year = SUBSTRING(CAST(cte.mnth_year AS VARCHAR(6)), 1, 4) ");
                sb.AppendLine("             AND m.mnth = SUBSTRING(CAST(cte.mnth_year AS VARCHAR(6)), 5, 2) ");

                sb.AppendLine("WHERE");
                sb.AppendLine("    cte.do_left >= ? ");

                // There are three placeholders, bound in this order: the company id, the fallback
                // resignation date (yesterday) and the do_left cutoff (today).
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = objCompany.CompId;
                mCmd1.Parameters.Add("@resignDate", OleDbType.Date).Value = currentDate.AddDays(-1);
                mCmd1.Parameters.Add("@do_left", OleDbType.Date).Value = currentDate;
                mCmd1.CommandText = sb.ToString();
                dsEmp = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // Null is returned when there is no DataSet or no table. Errors are written only
                // to the console, not to the exception log, and also return null.
                if (dsEmp != null)
                {
                    if (dsEmp.Tables.Count > 0)
                    {
                        dtEmp = dsEmp.Tables[0];
                    }
                }
                return dtEmp;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Sets ServiceFlag to 0 on the EmpUserLogin rows of company employees whose do_left is at
        /// or after the moment of the call. The cutoff is DateTime.Now with its time part, unlike
        /// the date-only cutoff in the other two methods, so a do_left stored at midnight today is
        /// not matched. Employees whose do_left DeactivateEmployeeOfCompany has already moved back
        /// to a past date no longer match here. Returns false when no row changes or on a logged
        /// error.
        /// </summary>
        public bool UpdateServiceFlagForEmployee(Company objCompany, bool checkWithProcessStartDate)
        {
            try
            {
                int rowsAffected = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append("UPDATE EmpUserLogin SET ServiceFlag = 0 WHERE emp_code IN (");
                sb.Append("SELECT emp_code FROM empinfo WHERE Compid = ? ");
                sb.Append("AND do_left >= ? ) ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = objCompany.CompId;
                mCmd1.Parameters.Add("@do_left", OleDbType.Date).Value = DateTime.Now;
                mCmd1.CommandText = sb.ToString();
                rowsAffected = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                if (rowsAffected < 1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Type Nspace = Type.GetType(EmployeeDB.MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Issue while deactivating company.", ex, Nspace, ExceptionHandler.ExceptionType.SQLException);
                return false;
            }
        }

        /// <summary>
        /// Fills obj.OldEmployee from the employee whose emp_code equals x.Old_Emp_Code. The text
        /// stored as EmployeeName is that employee's emp_t_code column, as returned by
        /// GetTableRecord. When the lookup comes back blank, obj.OldEmployee keeps whatever it held
        /// before.
        /// </summary>
        private void LoadOldEmployee(Employee x)
        {
            string EmpName = string.Empty;
            EmpName = GetTableRecord("emp_t_code", "empinfo", "emp_code", x.Old_Emp_Code.ToString(), "string");

            if (!string.IsNullOrWhiteSpace(EmpName))
            {
                obj.OldEmployee.EmployeeID = x.Old_Emp_Code;
                obj.OldEmployee.EmployeeName = EmpName;
            }
        }
    }
}
