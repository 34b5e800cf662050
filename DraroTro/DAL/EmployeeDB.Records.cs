/*
 * Reads and writes employee records in empinfo and in the tables around them. Three constructors
 * bind an instance to one database, either by company code from the configuration or by a ready
 * provider string and type; the second one also keeps the user identity that the grade filter
 * uses. Most reads prepare the shared command and its positional parameters, then hand a condition
 * to ReadEmployees, which builds one SELECT, maps each row into an Employee and closes the reader.
 * Writes build UPDATE, INSERT or DELETE text with ? marks, and their parameters must be added in
 * the same order as the marks. Failures are logged and turn into null, -1, 0 or false, depending
 * on the method.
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
using DraroTro.BO.ListView;

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for employees (empinfo): the fields, the constructors and the employee records.
    /// </summary>
    public partial class EmployeeDB
    {
        /// <summary>
        /// Resolved with Type.GetType in every catch, so logged errors carry this class's type.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeDB";

        /// <summary>
        /// The command, builder and reader fields are reused by every method, and each call
        /// rebuilds them before use, so an instance serves one call at a time.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// Holds the row being mapped inside ReadEmployees. Each row gets a new Employee, so the
        /// list entries are distinct objects.
        /// </summary>
        DraroTro.BO.Employee obj = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;
        StandardFilters objStandardFilters = null;

        public EmployeeDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The company code names a connection string entry. An unknown code makes the indexer
            // return null and this line throw.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory receives the connection string after EncodeData. mProvider keeps that
            // encoded form, and Save and Delete pass it to the DBCommon helpers.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Chains to the company constructor first, so the database object exists before the
        /// identity and filters are stored. The identity feeds the grade filter in ReadEmployees,
        /// the standard condition in GetEmployeeGridList and the query built in GetEmployeeTable.
        /// </summary>
        public EmployeeDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity, StandardFilters objStandardFilters = null)
            : this(mCompanyCode)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objStandardFilters = objStandardFilters;
        }

        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS); the company code, when given, is only kept.
        /// </summary>
        public EmployeeDB(String mProvider, int dbType, String mCompanyCode = "")
        {
            // The provider string is used exactly as given, with no configuration lookup and no
            // EncodeData call. The same string is what GetMaxID and IsRecordExist receive later.
            this.mProvider = mProvider;
            this.mCompanyCode = mCompanyCode;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Column list shared by every ReadEmployees query. Rows are read by column name, so the
        /// order here does not matter, but every name read in ReadEmployees must appear here.
        /// DesigName and com_name come from the joined DesigMaster and user_info tables.
        /// </summary>
        private const string EmployeeColumns = " empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, empinfo.GradeId, empinfo.gr_code, "
            + " empinfo.BranchId, empinfo.br_code, empinfo.DeptId, empinfo.dept, empinfo.DesigId, DesigMaster.DesigName, empinfo.DivisionId, "
            + " empinfo.UnitId, empinfo.CategoryId, empinfo.GroupId, empinfo.Compid, user_info.com_name, empinfo.BankId, "
            + " empinfo.DO_BIRTH, empinfo.do_join, empinfo.do_left, empinfo.do_resign, empinfo.dt_promot, empinfo.ProcessStartDt, "
            + " empinfo.EmpStatus, empinfo.Emp_Type, empinfo.Checker, empinfo.MakerCheckerType, empinfo.MakerCode, empinfo.ReviewerCode, "
            + " empinfo.email, empinfo.AltEmailID, empinfo.sex, empinfo.pan_no, empinfo.esic_flag, empinfo.pf_flag, empinfo.lab_flag, "
            + " empinfo.NRIFlag, empinfo.IsProfessional, empinfo.surchargeapp, empinfo.TDSRate, empinfo.webflag, empinfo.mode, "
            + " empinfo.Freeze, empinfo.ticket_no, empinfo.pf_noncont, empinfo.Old_Emp_Code, empinfo.pf_no, empinfo.NameTitle, "
            + " empinfo.marital_status, empinfo.EsicRemarks, empinfo.child, empinfo.ChildInHostel, empinfo.VaccineName, empinfo.photo ";

        /// <summary>
        /// The employees matching the condition (text starting with AND, its parameters already in
        /// mCmd1), limited to the grades the user may see, by staff code.
        /// </summary>
        private List<Employee> ReadEmployees(string condition)
        {
            // There is no catch here: an exception reaches the calling method, which logs it and
            // returns its own failure value. The finally block still closes the reader.
            try
            {
                List<Employee> objList = new List<Employee>();
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT " + EmployeeColumns);
                sb.Append(" FROM empinfo LEFT JOIN DesigMaster ON DesigMaster.DesigId = empinfo.DesigId ");
                sb.Append(" LEFT JOIN user_info ON user_info.Compid = empinfo.Compid ");
                // The condition goes right after 1=1, so it must be empty or begin with AND. Its ?
                // marks must match the parameters the caller already put in mCmd1, in the same
                // order, because this method adds none. Example: GetItem(int) passes " AND
                // empinfo.emp_code = ? " with its single parameter.
                sb.Append(" WHERE 1=1 " + condition);
                // The grade filter is appended after the caller's condition and receives the
                // stored user identity. That identity is null when the instance came from the
                // first or third constructor.
                sb.Append(SpineDBHelper.SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empinfo"));
                sb.Append(" ORDER BY empinfo.emp_t_code ");

                // Only the text is replaced; the parameters set up by the caller stay on the
                // command.
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            obj = new Employee();
                            // Numeric text goes through Conversion.Val, so NULL or empty reads as
                            // 0 for the non-nullable ids and counts. The nullable ids use
                            // NullableInt, which keeps NULL apart from 0.
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = dr["emp_t_code"] + "";
                            obj.emp_name = dr["emp_name"] + "";
                            obj.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"] + ""));
                            obj.gr_code = dr["gr_code"] + "";
                            obj.BranchId = Convert.ToInt32(Conversion.Val(dr["BranchId"] + ""));
                            obj.br_code = dr["br_code"] + "";
                            obj.DeptId = Convert.ToInt32(Conversion.Val(dr["DeptId"] + ""));
                            obj.dept = dr["dept"] + "";
                            obj.DesigId = NullableInt(dr["DesigId"]);
                            obj.DesigName = dr["DesigName"] + "";
                            obj.DivisionId = NullableInt(dr["DivisionId"]);
                            obj.UnitID = NullableInt(dr["UnitId"]);
                            obj.CategoryID = NullableInt(dr["CategoryId"]);
                            obj.GroupId = NullableInt(dr["GroupId"]);
                            obj.Compid = NullableInt(dr["Compid"]);
                            obj.Com_name = dr["com_name"] + "";
                            obj.BankId = Convert.ToInt32(Conversion.Val(dr["BankId"] + ""));
                            obj.do_birth = NullableDate(dr["DO_BIRTH"]);
                            obj.do_join = NullableDate(dr["do_join"]);
                            obj.do_left = NullableDate(dr["do_left"]);
                            // do_resign and ProcessStartDt are plain DateTime fields.
                            // Convert.ToDateTime(null) turns a NULL into DateTime.MinValue, and
                            // Save turns that value back into NULL.
                            obj.do_resign = Convert.ToDateTime(dr["do_resign"] == DBNull.Value ? null : dr["do_resign"]);
                            obj.dt_promot = NullableDate(dr["dt_promot"]);
                            obj.ProcessStartDt = Convert.ToDateTime(dr["ProcessStartDt"] == DBNull.Value ? null : dr["ProcessStartDt"]);
                            obj.EmpStatus = dr["EmpStatus"] + "";
                            obj.Emp_Type = dr["Emp_Type"] + "";
                            obj.Checker = dr["Checker"] + "";
                            obj.MakerCheckerType = dr["MakerCheckerType"] + "";
                            obj.MakerCode = NullableInt(dr["MakerCode"]);
                            obj.ReviewerCode = NullableInt(dr["ReviewerCode"]);
                            obj.Email = dr["email"] + "";
                            obj.AltEmailID = dr["AltEmailID"] + "";
                            obj.sex = dr["sex"] + "";
                            obj.pan_no = dr["pan_no"] + "";
                            obj.esic_flag = dr["esic_flag"] + "";
                            obj.pf_flag = dr["pf_flag"] + "";
                            obj.lab_flag = dr["lab_flag"] + "";
                            obj.NRIFlag = dr["NRIFlag"] + "";
                            obj.IsProfessional = dr["IsProfessional"] + "";
                            obj.SurchargeApp = dr["surchargeapp"] + "";
                            // A NULL TDSRate stays null; otherwise the text goes through Val, so
                            // "10.5" becomes 10.5.
                            obj.TDSRate = dr["TDSRate"] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(Conversion.Val(dr["TDSRate"] + ""));
                            obj.WebFlag = dr["webflag"] + "";
                            obj.mode = dr["mode"] + "";
                            obj.Freeze = dr["Freeze"] + "";
                            obj.ticket_no = Convert.ToInt32(Conversion.Val(dr["ticket_no"] + ""));
                            obj.pf_noncont = Convert.ToInt32(Conversion.Val(dr["pf_noncont"] + ""));
                            obj.Old_Emp_Code = Convert.ToInt32(Conversion.Val(dr["Old_Emp_Code"] + ""));
                            obj.pf_no = dr["pf_no"] + "";
                            obj.NameTitle = dr["NameTitle"] + "";
                            obj.marital_status = dr["marital_status"] + "";
                            obj.EsicRemarks = dr["EsicRemarks"] + "";
                            obj.child = Convert.ToInt32(Conversion.Val(dr["child"] + ""));
                            obj.ChildInHostel = Convert.ToInt32(Conversion.Val(dr["ChildInHostel"] + ""));
                            obj.VaccineName = dr["VaccineName"] + "";
                            obj.photo = dr["photo"] + "";
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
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
        /// DBNull becomes null. Any other value is turned into text, read with Conversion.Val and
        /// rounded by Convert.ToInt32, so "42" gives 42 and "7.5" gives 8 (rounded to even).
        /// </summary>
        private static int? NullableInt(object value)
        {
            return value == DBNull.Value ? (int?)null : Convert.ToInt32(Conversion.Val(value + ""));
        }

        /// <summary>
        /// DBNull becomes null; other values are converted directly, so a value that is not a date
        /// throws to the caller.
        /// </summary>
        private static DateTime? NullableDate(object value)
        {
            return value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value);
        }

        /// <summary>
        /// One employee; null when none has this code or on error.
        /// </summary>
        public Employee GetItem(int emp_code)
        {
            try
            {
                // mCmd1 and its single parameter must be ready before ReadEmployees runs, because
                // it uses them as they are.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // FirstOrDefault gives null when no row matches. The grade filter can also hide an
                // existing employee, who then reads as not found.
                return ReadEmployees(" AND empinfo.emp_code = ? ").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee details.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The employee of this name and birth date (the first by staff code); null when none
        /// matches or on error.
        /// </summary>
        public Employee GetItem(string emp_name, DateTime do_birth)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // The name is trimmed and null becomes empty text, so stray spaces in the argument
                // do not prevent a match. The parameters go in name first, then date, matching the
                // two ? marks.
                mCmd1.Parameters.Add("@emp_name", OleDbType.VarChar).Value = (emp_name + "").Trim();
                // .Date drops the time of the argument, so only its day is compared with DO_BIRTH.
                mCmd1.Parameters.Add("@do_birth", OleDbType.Date).Value = do_birth.Date;
                return ReadEmployees(" AND empinfo.emp_name = ? AND empinfo.DO_BIRTH = ? ").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee by name and birth date.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The employee of this employee code (emp_t_code); null when none has it or on error.
        /// </summary>
        public Employee GetItem(string emp_t_code)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // Null becomes empty text and surrounding spaces are trimmed before the exact
                // comparison.
                mCmd1.Parameters.Add("@emp_t_code", OleDbType.VarChar).Value = (emp_t_code + "").Trim();
                return ReadEmployees(" AND empinfo.emp_t_code = ? ").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee by employee code.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The employees that the filters select (company, grade, employee lists) and the user may
        /// see, by staff code. Null on error.
        /// </summary>
        public List<Employee> GetList(StandardFilters objStandardFilters)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // The standard condition is built with a null identity here. The grade filter in
                // ReadEmployees still applies the stored identity.
                return ReadEmployees(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, null, "empinfo"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// As GetList(objStandardFilters), keeping the employees current between dtFrom and dtTo
        /// in the sense of empSettleType. Null on error.
        /// </summary>
        public List<Employee> GetList(StandardFilters objStandardFilters, DateTime dtFrom, DateTime dtTo, SpineDBHelper.SpinePayFilters.EmpSettleType empSettleType)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                string condition = SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, null, "empinfo");
                // BuildCurrentEmpCond returns text and also adds its parameters to mCmd1 through
                // ref. It therefore runs after Parameters.Clear, and its text is appended last, so
                // the ? marks stay in parameter order.
                condition += SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, dtFrom, dtTo, empSettleType);
                return ReadEmployees(condition);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch current employee list.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Every employee the user may see, by staff code. Null on error.
        /// </summary>
        public List<Employee> GetList()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // An empty condition leaves only the grade filter.
                return ReadEmployees("");
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Every employee the user may see with the maker-checker fields (Checker, MakerCheckerType,
        /// MakerCode, ReviewerCode) and e-mail addresses. Null on error.
        /// </summary>
        public List<Employee> GetEmployeeList()
        {
            return GetList();
        }

        /// <summary>
        /// Saves the employee's main record (empinfo): emp_code 0 inserts it under a new code
        /// (written back into obj), any other code updates that row. The affected row count, or -1
        /// on error.
        /// </summary>
        public int Save(Employee obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // The maker-checker stage (Checker, MakerCheckerType and the maker, reviewer and
                // checker codes) is moved by ApproveEmployee and SaveMakerChecker only: an update
                // keeps it, an insert starts with the given Checker.
                string columns = "emp_t_code, emp_name, NameTitle, GradeId, BranchId, DeptId, DesigId, DivisionId, UnitId, CategoryId, GroupId, Compid, BankId, "
                    + "DO_BIRTH, do_join, do_left, do_resign, dt_promot, ProcessStartDt, sex, marital_status, mode, email, AltEmailID, pan_no, pf_no, pf_flag, "
                    + "pf_noncont, esic_flag, EsicRemarks, lab_flag, NRIFlag, IsProfessional, surchargeapp, TDSRate, webflag, Emp_Type, EmpStatus, ticket_no, "
                    + "child, ChildInHostel, VaccineName, photo";
                // emp_code 0 marks a new employee; any other value is treated as an existing row.
                bool isInsert = obj.emp_code == 0;
                if (isInsert)
                {
                    sb.Append(" INSERT INTO empinfo (" + columns + ", Checker, emp_code) ");
                    // Adds one ? per column plus Checker and emp_code: 43 columns give 45 marks,
                    // matching the 45 parameters added below for an insert.
                    sb.Append(" VALUES (" + string.Join(", ", Enumerable.Repeat("?", columns.Split(',').Length + 2)) + ") ");
                    // The new code is taken after the text is built and before the parameters are
                    // added, so the final emp_code parameter carries it. It is written into obj,
                    // which keeps it whatever the insert then returns.
                    obj.emp_code = DBCommon.GetMaxID("empinfo", "emp_code", mProvider);
                }
                else
                {
                    // The leaving and resignation dates are kept: the employee form does not change
                    // them (its session check refuses another value).
                    sb.Append(" UPDATE empinfo SET " + string.Join(", ", columns.Replace(" do_left, do_resign,", "").Split(',').Select(x => x.Trim() + " = ?")));
                    sb.Append(" WHERE emp_code = ? ");
                }
                mCmd1.CommandText = sb.ToString();
                // Positional parameters in the order of columns; emp_code last fits both the
                // insert and the update's WHERE.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_t_code", OleDbType.VarChar).Value = (obj.emp_t_code + "").Trim();
                mCmd1.Parameters.Add("@emp_name", OleDbType.VarChar).Value = (obj.emp_name + "").Trim();
                mCmd1.Parameters.Add("@NameTitle", OleDbType.VarChar).Value = obj.NameTitle + "";
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.GradeId;
                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = obj.BranchId;
                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = obj.DeptId;
                // Unset nullable ids go in as DBNull, so an empty DesigId stores NULL rather than
                // 0.
                mCmd1.Parameters.Add("@DesigId", OleDbType.Integer).Value = (object)obj.DesigId ?? DBNull.Value;
                mCmd1.Parameters.Add("@DivisionId", OleDbType.Integer).Value = (object)obj.DivisionId ?? DBNull.Value;
                mCmd1.Parameters.Add("@UnitId", OleDbType.Integer).Value = (object)obj.UnitID ?? DBNull.Value;
                mCmd1.Parameters.Add("@CategoryId", OleDbType.Integer).Value = (object)obj.CategoryID ?? DBNull.Value;
                mCmd1.Parameters.Add("@GroupId", OleDbType.Integer).Value = (object)obj.GroupId ?? DBNull.Value;
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = (object)obj.Compid ?? DBNull.Value;
                mCmd1.Parameters.Add("@BankId", OleDbType.Integer).Value = obj.BankId;
                mCmd1.Parameters.Add("@DO_BIRTH", OleDbType.Date).Value = (object)obj.do_birth ?? DBNull.Value;
                mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = (object)obj.do_join ?? DBNull.Value;
                // These two are added only for an insert, matching the two columns the update text
                // leaves out. Adding them for an update would shift every later value one column
                // off.
                if (isInsert)
                {
                    mCmd1.Parameters.Add("@do_left", OleDbType.Date).Value = (object)obj.do_left ?? DBNull.Value;
                    // DateTime.MinValue, which ReadEmployees produces for a NULL, is written back
                    // as NULL.
                    mCmd1.Parameters.Add("@do_resign", OleDbType.Date).Value = obj.do_resign == DateTime.MinValue ? DBNull.Value : (object)obj.do_resign;
                }
                mCmd1.Parameters.Add("@dt_promot", OleDbType.Date).Value = (object)obj.dt_promot ?? DBNull.Value;
                mCmd1.Parameters.Add("@ProcessStartDt", OleDbType.Date).Value = obj.ProcessStartDt == DateTime.MinValue ? DBNull.Value : (object)obj.ProcessStartDt;
                mCmd1.Parameters.Add("@sex", OleDbType.VarChar).Value = obj.sex + "";
                mCmd1.Parameters.Add("@marital_status", OleDbType.VarChar).Value = obj.marital_status + "";
                mCmd1.Parameters.Add("@mode", OleDbType.VarChar).Value = obj.mode + "";
                mCmd1.Parameters.Add("@email", OleDbType.VarChar).Value = obj.Email + "";
                mCmd1.Parameters.Add("@AltEmailID", OleDbType.VarChar).Value = obj.AltEmailID + "";
                mCmd1.Parameters.Add("@pan_no", OleDbType.VarChar).Value = obj.pan_no + "";
                mCmd1.Parameters.Add("@pf_no", OleDbType.VarChar).Value = obj.pf_no + "";
                // Flags held as text are written as integers through Val: "1" gives 1, and empty
                // or non-numeric text gives 0.
                mCmd1.Parameters.Add("@pf_flag", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(obj.pf_flag + ""));
                mCmd1.Parameters.Add("@pf_noncont", OleDbType.Integer).Value = obj.pf_noncont;
                mCmd1.Parameters.Add("@esic_flag", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(obj.esic_flag + ""));
                mCmd1.Parameters.Add("@EsicRemarks", OleDbType.VarChar).Value = obj.EsicRemarks + "";
                mCmd1.Parameters.Add("@lab_flag", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(obj.lab_flag + ""));
                mCmd1.Parameters.Add("@NRIFlag", OleDbType.VarChar).Value = obj.NRIFlag + "";
                mCmd1.Parameters.Add("@IsProfessional", OleDbType.VarChar).Value = obj.IsProfessional + "";
                mCmd1.Parameters.Add("@surchargeapp", OleDbType.VarChar).Value = obj.SurchargeApp + "";
                mCmd1.Parameters.Add("@TDSRate", OleDbType.Decimal).Value = (object)obj.TDSRate ?? DBNull.Value;
                mCmd1.Parameters.Add("@webflag", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(obj.WebFlag + ""));
                mCmd1.Parameters.Add("@Emp_Type", OleDbType.VarChar).Value = obj.Emp_Type + "";
                mCmd1.Parameters.Add("@EmpStatus", OleDbType.VarChar).Value = obj.EmpStatus + "";
                mCmd1.Parameters.Add("@ticket_no", OleDbType.Integer).Value = obj.ticket_no;
                mCmd1.Parameters.Add("@child", OleDbType.Integer).Value = obj.child;
                mCmd1.Parameters.Add("@ChildInHostel", OleDbType.Integer).Value = obj.ChildInHostel;
                mCmd1.Parameters.Add("@VaccineName", OleDbType.VarChar).Value = obj.VaccineName + "";
                mCmd1.Parameters.Add("@photo", OleDbType.VarChar).Value = obj.photo + "";
                if (isInsert)
                {
                    // Checker comes just before emp_code, in the same place as in the INSERT
                    // column list.
                    mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = obj.Checker + "";
                }
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                // Returns the provider's affected-row count. An update that finds no row with this
                // emp_code returns 0.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save employee.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Deletes the employee's main record. Returns -2 without deleting when the employee has
        /// attendance (atten) rows, the affected row count on delete, or -1 on error.
        /// </summary>
        public int Delete(Employee obj)
        {
            try
            {
                // An employee with any attendance row is not deleted, and -2 is returned before
                // the command is touched. The check gets the same provider string the instance was
                // built with.
                if (DBCommon.IsRecordExist<int>("atten", "emp_code", mProvider, obj.emp_code, OleDbType.Integer))
                {
                    return -2;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" DELETE FROM empinfo WHERE emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot delete employee.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Writes the given column values (column name, value) into the employee's row of tabName
        /// (a table keyed by emp_code). The affected row count, 0 for no values, -1 on error.
        /// </summary>
        public int Save(Dictionary<string, object> dicValues, int emp_code, string tabName)
        {
            try
            {
                // Null or empty input returns 0 without touching the database, the same value as
                // an update that matched no row.
                if (dicValues == null || dicValues.Count == 0)
                {
                    return 0;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // tabName and each key go into the text as table and column names; only the values
                // travel as parameters.
                sb.Append(" UPDATE " + tabName + " SET ");
                foreach (KeyValuePair<string, object> item in dicValues)
                {
                    // The parameters were cleared just above, so Parameters.Count counts the SET
                    // pairs written so far. The second and later pairs therefore get a leading
                    // comma.
                    if (mCmd1.Parameters.Count > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(item.Key + " = ? ");
                    // The parameter type follows the runtime value: int gives Integer, double or
                    // decimal gives Double, DateTime gives Date, and everything else, null
                    // included, gives VarChar. Example: {"Freeze": "Y", "BankId": 3} gives "SET
                    // Freeze = ? , BankId = ? " with a VarChar and then an Integer parameter.
                    OleDbType paraType = item.Value is int ? OleDbType.Integer : (item.Value is double || item.Value is decimal) ? OleDbType.Double
                                       : item.Value is DateTime ? OleDbType.Date : OleDbType.VarChar;
                    mCmd1.Parameters.Add("@" + item.Key, paraType).Value = item.Value ?? DBNull.Value;
                }
                // emp_code is added last, to match the WHERE mark that follows all the SET marks.
                sb.Append(" WHERE emp_code = ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save employee values.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// The employee fields of objFilterAndFields for its filters, one row per employee;
        /// emp_code above 0 keeps one employee. Null on error.
        /// </summary>
        public DataTable GetList(FilterAndFields objFilterAndFields, int emp_code = 0)
        {
            // Unpacks the screen's field list, filters, current-employee filter and extra
            // condition, and defers to GetEmployeeTable.
            return GetEmployeeTable(objFilterAndFields.PageFieldList, objFilterAndFields.Filters, objFilterAndFields.CurrentEmpFilter, objFilterAndFields.ExtraFilterCondition, emp_code);
        }

        /// <summary>
        /// The given fields (field name, table) of the filtered employees, one row per employee.
        /// The filters' SearchText, when it is a condition (starting with AND), is added; emp_code
        /// above 0 keeps one employee. Null on error.
        /// </summary>
        public DataTable GetList(StandardFilters objStandardFilters, Dictionary<string, string> dicFields, int emp_code)
        {
            // A null dictionary gives an empty field list. Each entry becomes a PageField of field
            // name (key) and table name (value).
            List<PageField> lstPageField = (dicFields ?? new Dictionary<string, string>()).Select(x => new PageField() { FieldName = x.Key, TabName = x.Value }).ToList();
            ExtraFilterCondition objExtraFilter = null;
            string searchText = objStandardFilters == null ? null : (objStandardFilters.SearchText + "").Trim();
            // Search text is used only when it starts with "AND " in any case, and then as an
            // extra condition. Plain search text, such as a name, is ignored in this form.
            if (!string.IsNullOrEmpty(searchText) && searchText.StartsWith("AND ", StringComparison.OrdinalIgnoreCase))
            {
                objExtraFilter = new ExtraFilterCondition() { FilterCondition = searchText };
            }
            return GetEmployeeTable(lstPageField, objStandardFilters, null, objExtraFilter, emp_code);
        }

        private DataTable GetEmployeeTable(List<PageField> lstPageField, StandardFilters objStandardFilters, CurrentEmpFilter objCurrentEmpFilter, ExtraFilterCondition objExtraFilter, int emp_code)
        {
            try
            {
                DataTable dtEmp = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // BuildEmployeeQuery returns the SQL text and adds its parameters to mCmd1 through
                // ref, so text and parameters come from one call and stay in step. The stored user
                // identity goes along with them.
                mCmd1.CommandText = EmployeeReportWriterDB.BuildEmployeeQuery(ref mCmd1, lstPageField, objStandardFilters, objCurrentEmpFilter, objExtraFilter, objSpineUserIdentity, emp_code);

                DataSet dsEmp = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // Null when the call gave no data set or no table; otherwise the first table,
                // which may have no rows.
                if (dsEmp != null && dsEmp.Tables.Count > 0)
                {
                    dtEmp = dsEmp.Tables[0];
                }
                return dtEmp;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee data.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The budget limit stored on one master row (MaxBud of the row of table whose column is
        /// id, e.g. empgrade/GradeId), with the amount already consumed (BudConsumed) in
        /// amtConsumed. 0 when none is set or on error.
        /// </summary>
        public double MaxBudCount(string table, string column, int id, ref double amtConsumed)
        {
            try
            {
                double maxBud = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // table and column go into the text as names; id is the only parameter.
                sb.Append(" SELECT MaxBud, BudConsumed FROM " + table + " WHERE " + column + " = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@" + column, OleDbType.Integer).Value = id;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read. When no row matches, maxBud stays 0 and
                        // amtConsumed keeps whatever value the caller passed in.
                        dr.Read();
                        // Val reads NULL or empty as 0, so an unset limit also returns 0.
                        maxBud = Conversion.Val(dr["MaxBud"] + "");
                        amtConsumed = Conversion.Val(dr["BudConsumed"] + "");
                    }
                    dr.Close();
                }
                return maxBud;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch budget limit.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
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
        /// The number of live employees (approved, not left by today) that the licence counts. 0
        /// on error.
        /// </summary>
        public int GetLiveEmployeeCountForLicense_Login()
        {
            try
            {
                int count = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // COUNT without GROUP BY always returns one row, so 0 means that no employee is
                // current today.
                sb.Append(" SELECT COUNT(emp_code) EmpCount FROM empinfo WHERE 1=1 ");
                // The same moment is passed as both start and end of the period, so an employee
                // counts when current right now. mCmd1 goes by ref so the condition can add the
                // parameters it needs.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, SpineDBHelper.SpinePayFilters.EmpSettleType.CurrentEmployees));
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        count = Convert.ToInt32(Conversion.Val(dr["EmpCount"] + ""));
                    }
                    dr.Close();
                }
                return count;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch live employee count.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// The applications waiting for this approver, per module (ModuleName, PendingCount): the
        /// leave applications (LeaveAdjTrans with appstatus 'P') and travel expenses
        /// (TravelExpenseMast with ApproveFlag 'N') of the employees whose reviewer is empcode.
        /// Null on error.
        /// </summary>
        public DataTable GetWorkflowModuleWisePendingApplication(int empcode)
        {
            try
            {
                DataTable dtPending = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                // Each branch counts with an aggregate and no GROUP BY, so UNION ALL yields one
                // row per module, with 0 when nothing is pending.
                sb.Append(" SELECT 'Leave' ModuleName, COUNT(*) PendingCount FROM LeaveAdjTrans ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = LeaveAdjTrans.emp_code ");
                sb.Append(" WHERE LeaveAdjTrans.appstatus = 'P' AND empinfo.ReviewerCode = ? ");
                sb.Append(" UNION ALL ");
                sb.Append(" SELECT 'Travel Expense' ModuleName, COUNT(*) PendingCount FROM TravelExpenseMast ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = TravelExpenseMast.emp_code ");
                sb.Append(" WHERE TravelExpenseMast.ApproveFlag = 'N' AND empinfo.ReviewerCode = ? ");
                // Each ? needs its own parameter even though the value is the same. OLE DB binds
                // by position: first the Leave branch, then the Travel Expense branch.
                mCmd1.Parameters.Add("@ReviewerCode1", OleDbType.Integer).Value = empcode;
                mCmd1.Parameters.Add("@ReviewerCode2", OleDbType.Integer).Value = empcode;
                mCmd1.CommandText = sb.ToString();

                DataSet dsPending = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsPending != null && dsPending.Tables.Count > 0)
                {
                    dtPending = dsPending.Tables[0];
                }
                return dtPending;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch pending applications.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Stores the employee's maker-checker stage (MakerCheckerType) with the maker and checker
        /// codes. False when no row changed or on error.
        /// </summary>
        public bool SaveMakerChecker(string type, int emp_code, int? makerCode, int? checkerCode)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" UPDATE empinfo SET MakerCheckerType = ?, MakerCode = ?, CheckerCode = ? WHERE emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@MakerCheckerType", OleDbType.VarChar).Value = type + "";
                // Null maker or checker codes are stored as NULL.
                mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = (object)makerCode ?? DBNull.Value;
                mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = (object)checkerCode ?? DBNull.Value;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // True only when at least one row changed, so an unknown emp_code gives false,
                // just as an error does.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters) > 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save maker checker.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// Moves the selected employees one maker-checker step on, by the signed-in user
        /// (UserMapId): "M" the maker submits them (Checker 'N', MakerCode), "R" the reviewer
        /// passes them (ReviewerCode), "C" the checker approves them (Checker 'Y', CheckerCode).
        /// The type is compared without case. False for another type, no change or an error.
        /// </summary>
        public bool ApproveEmployee(List<int> selected, string type, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                // A null or empty selection returns false before any SQL is built.
                if (selected == null || selected.Count == 0)
                {
                    return false;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // The type is upper-cased, so "m" acts as "M". An unknown type returns before any
                // parameter is added.
                switch ((type + "").ToUpper())
                {
                    case "M":
                        sb.Append(" UPDATE empinfo SET Checker = 'N', MakerCheckerType = 'M', MakerCode = ? ");
                        break;
                    case "R":
                        sb.Append(" UPDATE empinfo SET MakerCheckerType = 'R', ReviewerCode = ? ");
                        break;
                    case "C":
                        sb.Append(" UPDATE empinfo SET Checker = 'Y', MakerCheckerType = 'C', CheckerCode = ? ");
                        break;
                    default:
                        return false;
                }
                mCmd1.Parameters.Clear();
                // The user's id is the single SET parameter in every branch. Its ? comes before
                // the IN list, so it must be added before the emp_code parameters.
                mCmd1.Parameters.Add("@UserMapId", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                // The leading 0 lets every selected code be appended as ", ?" without treating the
                // first one apart; [5, 9] gives "IN (0, ?, ?)". The parameters are named
                // @emp_code1, @emp_code2 and so on, because the user parameter already counts as
                // one.
                sb.Append(" WHERE emp_code IN (0");
                foreach (int emp_code in selected)
                {
                    sb.Append(", ?");
                    mCmd1.Parameters.Add("@emp_code" + mCmd1.Parameters.Count, OleDbType.Integer).Value = emp_code;
                }
                sb.Append(") ");
                mCmd1.CommandText = sb.ToString();
                // True when any listed employee changed; codes with no row simply match nothing.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters) > 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot approve employees.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }

        /// <summary>
        /// The value of one field of the row of table whose keyField is keyValue (compared as text
        /// when keyType is "string", else as a number), as text; empty when none or on error.
        /// </summary>
        private string GetTableRecord(string field, string table, string keyField, string keyValue, string keyType)
        {
            try
            {
                string value = string.Empty;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // field, table and keyField go into the text as names; only keyValue is a
                // parameter.
                sb.Append(" SELECT " + field + " FROM " + table + " WHERE " + keyField + " = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // keyType must equal "string" exactly, case included. Any other value, null too,
                // converts keyValue with Val, so "12abc" becomes 12 and text without a leading
                // number becomes 0.
                if (keyType == "string")
                    mCmd1.Parameters.Add("@" + keyField, OleDbType.VarChar).Value = keyValue + "";
                else
                    mCmd1.Parameters.Add("@" + keyField, OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(keyValue + ""));

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // dr[0] is the single selected field; a NULL reads as empty text, as does
                        // a missing row.
                        value = dr[0] + "";
                    }
                    dr.Close();
                }
                return value;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch table record.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return string.Empty;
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
        /// The number of live employees (approved, not left by today) of one company; with
        /// isEssEnabled only those whose payroll has started by today count. 0 on error.
        /// </summary>
        public int GetLiveEmployeeCountCompanyWise(int CompId, bool isEssEnabled)
        {
            try
            {
                int count = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT COUNT(emp_code) EmpCount FROM empinfo WHERE Compid = ? ");
                // Compid's parameter is added before BuildCurrentEmpCond adds its own, matching
                // the order of their ? marks in the text.
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = CompId;
                // Today serves as both ends of the period, and isEssEnabled is passed on to the
                // current-employee condition.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, SpineDBHelper.SpinePayFilters.EmpSettleType.CurrentEmployees, "", true, isEssEnabled));
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        count = Convert.ToInt32(Conversion.Val(dr["EmpCount"] + ""));
                    }
                    dr.Close();
                }
                return count;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch company employee count.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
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
        /// One employee with the details of the employee master: the main record (GetItem) and its
        /// sections, the personal (PersonalDetail) and international (EmpInfo_Int) details, the
        /// family members (FamilyMem), policies (Policies), qualifications (Qualification) and
        /// visas (VisaInfo). Null when none has this code or on error.
        /// </summary>
        public Employee GetEmpMasterItem(int emp_code)
        {
            try
            {
                // GetItem returns null on its own errors and for an employee outside the user's
                // grades, so both cases end here as null.
                Employee objEmployee = GetItem(emp_code);
                if (objEmployee == null)
                {
                    return null;
                }
                // Single-row sections take the first row, or a new empty object when the employee
                // has none, so objPersonalDetails and objEmpInfo_Int are never null afterwards.
                // The list sections may be empty but are never null.
                objEmployee.objPersonalDetails = GetDetails<DraroTro.BO.EmployeeInfo.PersonalDetail>("PersonalDetail", emp_code).FirstOrDefault() ?? new DraroTro.BO.EmployeeInfo.PersonalDetail();
                objEmployee.objEmpInfo_Int = GetDetails<DraroTro.BO.EmployeeInfo.EmpInfo_Int>("EmpInfo_Int", emp_code).FirstOrDefault() ?? new DraroTro.BO.EmployeeInfo.EmpInfo_Int();
                objEmployee.lstFamily = GetDetails<DraroTro.BO.EmployeeInfo.FamilyMembers>("FamilyMem", emp_code);
                // Each family member gets a stub Employee carrying only emp_code, which links it
                // back without loading the employee again.
                objEmployee.lstFamily.ForEach(x => x.objEmployee = new Employee() { emp_code = emp_code });
                objEmployee.lstPoliciesDetail = GetDetails<DraroTro.BO.EmployeeInfo.Policies>("Policies", emp_code);
                objEmployee.lstQualification = GetDetails<DraroTro.BO.EmployeeInfo.Qualification>("Qualification", emp_code);
                objEmployee.lstVisaInfo = GetDetails<DraroTro.BO.EmployeeInfo.VisaInfo>("VisaInfo", emp_code);
                return objEmployee;
            }
            catch (Exception ex)
            {
                // An exception in any GetDetails call lands here, so one failing section makes the
                // whole result null.
                ExceptionHandler.ExceptionLog("Cannot fetch employee master details.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The employee's rows of a section table (keyed by emp_code), each as a T whose properties
        /// of the same names as the columns get the row's values.
        /// </summary>
        private List<T> GetDetails<T>(string tabName, int emp_code) where T : new()
        {
            // There is no catch: errors pass up to GetEmpMasterItem.
            List<T> objList = new List<T>();
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            // tabName goes into the text as a table name; emp_code is the only parameter.
            mCmd1.CommandText = " SELECT * FROM " + tabName + " WHERE emp_code = ? ";
            mCmd1.Parameters.Clear();
            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
            DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    T item = new T();
                    // Properties are matched to columns by name. A property with no column, a NULL
                    // value, or a type other than string, DateTime or a primitive (after
                    // unwrapping Nullable) keeps its default.
                    foreach (System.Reflection.PropertyInfo pInfo in typeof(T).GetProperties())
                    {
                        Type pType = Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType;
                        if (ds.Tables[0].Columns.Contains(pInfo.Name) && row[pInfo.Name] != DBNull.Value && (pType == typeof(string) || pType.IsPrimitive || pType == typeof(DateTime)))
                        {
                            // Numbers go through text and Val before ChangeType, so a column value
                            // 3 becomes 3.0 and then 3 for an int property. Strings and dates are
                            // passed on as read.
                            object value = pType == typeof(string) || pType == typeof(DateTime) ? row[pInfo.Name] : Conversion.Val(row[pInfo.Name] + "");
                            pInfo.SetValue(item, Convert.ChangeType(value, pType));
                        }
                    }
                    objList.Add(item);
                }
            }
            return objList;
        }

        /// <summary>
        /// Replaces the employee's rows of a section table (PersonalDetail, EmpInfo_Int, FamilyMem,
        /// Policies, Qualification, VisaInfo) with the given items: each item's text, number and
        /// date properties go to the columns of the same names. The number of rows written, or -1
        /// on error.
        /// </summary>
        public int SaveDetails(string tabName, int emp_code, IEnumerable<object> items)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // The employee's existing rows are deleted first, and those deletions are not
                // counted in the result. With null or empty items the section ends up empty and 0
                // is returned.
                mCmd1.CommandText = " DELETE FROM " + tabName + " WHERE emp_code = ? ";
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                int count = 0;
                foreach (object item in items ?? new List<object>())
                {
                    // Properties are reflected per item, so items of different types each get
                    // their own column list. emp_code is skipped because it always comes from the
                    // argument, and only text, date and primitive properties (Nullable unwrapped)
                    // are written.
                    List<System.Reflection.PropertyInfo> lstProp = item.GetType().GetProperties().Where(x => x.Name != "emp_code"
                        && ((Nullable.GetUnderlyingType(x.PropertyType) ?? x.PropertyType).IsPrimitive || x.PropertyType == typeof(string) || (Nullable.GetUnderlyingType(x.PropertyType) ?? x.PropertyType) == typeof(DateTime))).ToList();
                    sb = new System.Text.StringBuilder();
                    // Example: an item with a string Name and an int Age gives "INSERT INTO tab
                    // (emp_code, Name, Age)" and "VALUES (?, ?, ?)". The marks and the parameters
                    // follow the same property order.
                    sb.Append(" INSERT INTO " + tabName + " (emp_code, " + string.Join(", ", lstProp.Select(x => x.Name)) + ") ");
                    sb.Append(" VALUES (?" + string.Concat(lstProp.Select(x => ", ?")) + ") ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    foreach (System.Reflection.PropertyInfo pInfo in lstProp)
                    {
                        Type pType = Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType;
                        // The parameter type follows the property type: string gives VarChar,
                        // DateTime gives Date, double or float gives Double, and other primitives
                        // give Integer. A null value goes in as DBNull.
                        OleDbType paraType = pType == typeof(string) ? OleDbType.VarChar : pType == typeof(DateTime) ? OleDbType.Date
                                           : (pType == typeof(double) || pType == typeof(decimal) || pType == typeof(float)) ? OleDbType.Double : OleDbType.Integer;
                        mCmd1.Parameters.Add("@" + pInfo.Name, paraType).Value = pInfo.GetValue(item) ?? DBNull.Value;
                    }
                    // Adds up each insert's affected rows, one per item when every insert
                    // succeeds.
                    count += objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
                return count;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save employee details.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Every employee the user may see in list form (code and staff code), by staff code. Null
        /// on error.
        /// </summary>
        public List<EmpInfoListView> GetEmpInfoList()
        {
            List<Employee> lstEmployee = GetList();
            // A null from GetList stays null, so callers can tell an error from an empty list.
            return lstEmployee == null ? null : lstEmployee.Select(x => new EmpInfoListView() { emp_code = x.emp_code, emp_t_code = x.emp_t_code }).ToList();
        }

        /// <summary>
        /// The employees of the employee list screen: the filtered employees (standard filters,
        /// current employees when the filters ask, searchText matched against staff code and
        /// name); the filters' ExtraFilterCond "M" keeps those not yet submitted by a maker, "R"
        /// those submitted by a maker, "C" those waiting for the checker. totalRows gets the number
        /// of rows; with isPaging (and not isExport) only the filters' page (PageIndex from 0,
        /// PageSize rows) is returned. Each row is a column name -> value dictionary (emp_code,
        /// emp_t_code, emp_name, GradeId, BranchId). Null on error.
        /// </summary>
        public List<object> GetEmployeeGridList(StandardFilters objStandardFilters, ref int totalRows, bool isPaging, string searchText, bool isExport)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                System.Text.StringBuilder sbCond = new System.Text.StringBuilder();
                // Condition parts are appended in the order of their ? marks, and the parameters
                // are added in that same order. ReadEmployees then appends the grade filter, which
                // adds nothing to mCmd1.
                sbCond.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                if (objStandardFilters != null && objStandardFilters.CurrentEmpFilter)
                {
                    // This form builds the current-employee condition from the filters themselves
                    // and adds its parameters to mCmd1 before the search parameters.
                    sbCond.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters));
                }
                // These stages match what ApproveEmployee writes. Its "M" step sets
                // MakerCheckerType 'M' and Checker 'N', "R" sets 'R', and "C" sets 'C' and Checker
                // 'Y'. Any other value, or null filters, adds no condition.
                switch (objStandardFilters == null ? "" : (objStandardFilters.ExtraFilterCond + "").ToUpper())
                {
                    case "M":
                        sbCond.Append(" AND (empinfo.MakerCheckerType IS NULL OR empinfo.MakerCheckerType = '' OR empinfo.MakerCheckerType = 'C') ");
                        break;
                    case "R":
                        sbCond.Append(" AND empinfo.MakerCheckerType = 'M' ");
                        break;
                    case "C":
                        sbCond.Append(" AND empinfo.Checker = 'N' AND empinfo.MakerCheckerType IN ('M', 'R') ");
                        break;
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    sbCond.Append(" AND (empinfo.emp_t_code LIKE ? OR empinfo.emp_name LIKE ?) ");
                    // The same pattern is added twice, once for each LIKE mark; " 12 " searches
                    // for %12%.
                    mCmd1.Parameters.Add("@search1", OleDbType.VarChar).Value = "%" + searchText.Trim() + "%";
                    mCmd1.Parameters.Add("@search2", OleDbType.VarChar).Value = "%" + searchText.Trim() + "%";
                }
                List<Employee> lstEmployee = ReadEmployees(sbCond.ToString());
                // Counted before paging, so totalRows is the full match count the pager needs.
                totalRows = lstEmployee.Count;
                if (isPaging && !isExport && objStandardFilters != null && objStandardFilters.PageSize > 0)
                {
                    // PageIndex is zero-based: index 2 with size 20 skips 40 rows and returns rows
                    // 41-60. A PageSize of 0 or less, or an export, returns every row.
                    lstEmployee = lstEmployee.Skip(objStandardFilters.PageIndex * objStandardFilters.PageSize).Take(objStandardFilters.PageSize).ToList();
                }
                // Each row is boxed as a dictionary, so the grid gets plain name/value pairs
                // rather than Employee objects.
                return lstEmployee.Select(x => (object)new Dictionary<string, object>()
                {
                    { "emp_code", x.emp_code }, { "emp_t_code", x.emp_t_code }, { "emp_name", x.emp_name },
                    { "GradeId", x.GradeId }, { "BranchId", x.BranchId }
                }).ToList();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee grid list.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The yearly CTC (monthly amount times 12) of the employee's salary head col_code in the
        /// salary history (EmpPayHis) of its last `month` months, latest first. Null on error or
        /// for a col_code that is not a column name.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryCard> GetSalaryCard(int empcode, string col_code, int month)
        {
            try
            {
                // col_code goes into the SQL as a column name, so only letters, digits and
                // underscores pass. Anything else, or null, returns null before any query runs.
                if (!System.Text.RegularExpressions.Regex.IsMatch(col_code ?? "", @"^\w+$"))
                {
                    return null;
                }
                List<DraroTro.BO.Salary.SalaryCard> objList = new List<DraroTro.BO.Salary.SalaryCard>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // ISNULL turns a missing amount into 0, and multiplying by 12 makes it yearly: a
                // monthly 25000 reads as 300000.
                sb.Append(" SELECT mnth_year, ISNULL(" + col_code + ", 0) * 12 yearly_ctc ");
                sb.Append(" FROM EmpPayHis WHERE emp_code = ? ORDER BY mnth_year DESC ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = empcode;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the latest `month` months are kept, read in turn rather than limited in the SQL text.
                        while (objList.Count < Math.Max(1, month) && dr.Read())
                        {
                            DraroTro.BO.Salary.SalaryCard obj = new DraroTro.BO.Salary.SalaryCard();
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.yearly_ctc = Conversion.Val(dr["yearly_ctc"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch salary card.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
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
        /// The yearly CTC (col_code amount times 12) of every employee of the same company,
        /// department, branch and designation (0: any) in the salary history month mnth_year (0:
        /// the employee's latest month), highest first, for ranking the employee among them. Null
        /// on error or for a col_code that is not a column name.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryCard> GetEmployeeRank(int empcode, int mnth_year, int compid, int deptid, int branchid, int desigid, string col_code)
        {
            try
            {
                // The same column-name check as GetSalaryCard, since col_code is spliced into the
                // text.
                if (!System.Text.RegularExpressions.Regex.IsMatch(col_code ?? "", @"^\w+$"))
                {
                    return null;
                }
                List<DraroTro.BO.Salary.SalaryCard> objList = new List<DraroTro.BO.Salary.SalaryCard>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT EmpPayHis.mnth_year, ISNULL(EmpPayHis." + col_code + ", 0) * 12 yearly_ctc ");
                sb.Append(" FROM EmpPayHis INNER JOIN empinfo ON empinfo.emp_code = EmpPayHis.emp_code WHERE 1=1 ");
                // A mnth_year of 0 or less picks the latest month held for empcode, so the peers
                // are compared in that employee's own month.
                if (mnth_year > 0)
                {
                    sb.Append(" AND EmpPayHis.mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                else
                {
                    sb.Append(" AND EmpPayHis.mnth_year = (SELECT MAX(mnth_year) FROM EmpPayHis WHERE emp_code = ?) ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = empcode;
                }
                // Each filter appends its text and its parameter together, so the parameters
                // always follow the ? marks. Example: mnth_year 0, compid 2 and the rest 0 give
                // the parameters emp_code, then Compid.
                if (compid > 0)
                {
                    sb.Append(" AND empinfo.Compid = ? ");
                    mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = compid;
                }
                if (deptid > 0)
                {
                    // Department, branch and designation come from that month's history row, while
                    // the company comes from the current empinfo row.
                    sb.Append(" AND EmpPayHis.DeptId = ? ");
                    mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = deptid;
                }
                if (branchid > 0)
                {
                    sb.Append(" AND EmpPayHis.BranchId = ? ");
                    mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = branchid;
                }
                if (desigid > 0)
                {
                    sb.Append(" AND EmpPayHis.desigid = ? ");
                    mCmd1.Parameters.Add("@desigid", OleDbType.Integer).Value = desigid;
                }
                // The list holds months and amounts only, with no employee codes, so the caller
                // places the employee by amount.
                sb.Append(" ORDER BY yearly_ctc DESC ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DraroTro.BO.Salary.SalaryCard obj = new DraroTro.BO.Salary.SalaryCard();
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.yearly_ctc = Conversion.Val(dr["yearly_ctc"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee rank.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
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
        /// The HRMS user groups (roles, HRMSUserGroup) an employee can be given, name to id; with
        /// onlyActive only the active ones. Null on error.
        /// </summary>
        public Dictionary<string, string> GetHRMSList(bool onlyActive)
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT GroupId, GroupName FROM HRMSUserGroup ");
                if (onlyActive)
                {
                    // Only with onlyActive is the list limited to IsActive = 1; otherwise every
                    // group is returned.
                    sb.Append(" WHERE IsActive = 1 ");
                }
                sb.Append(" ORDER BY GroupName ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Keyed by name: when two groups share a name, the id of the one read
                            // last is kept. Ids come back as text.
                            dict[dr["GroupName"] + ""] = dr["GroupId"] + "";
                        }
                    }
                    dr.Close();
                }
                return dict;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS user groups.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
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
        /// Rebuilds the name of every employee that has name parts (EmpUserLogin empfirstname,
        /// empmiddlename, emplastname) in the format "FML" (first middle last) or "LFM" (last
        /// first middle), single-spaced. The number of employees renamed, or -1 on error.
        /// </summary>
        public int UpdateEmpNameAsFormat(string format)
        {
            try
            {
                string first = "ISNULL(EmpUserLogin.empfirstname, '')";
                string middle = "ISNULL(EmpUserLogin.empmiddlename, '')";
                string last = "ISNULL(EmpUserLogin.emplastname, '')";
                // A format of exactly "LFM" orders the parts last, first, middle. Any other value,
                // null included, gives first, middle, last.
                string fullName = format == "LFM" ? last + " + ' ' + " + first + " + ' ' + " + middle
                                                  : first + " + ' ' + " + middle + " + ' ' + " + last;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // One REPLACE pass turns the double space left by an empty part into a single
                // space, and the trims remove the edges. A last name "B" with empty first and
                // middle gives "B  ", then "B ", then "B".
                sb.Append(" UPDATE empinfo SET emp_name = (SELECT LTRIM(RTRIM(REPLACE(" + fullName + ", '  ', ' '))) ");
                sb.Append(" FROM EmpUserLogin WHERE EmpUserLogin.emp_code = empinfo.emp_code) ");
                // Employees with neither a first nor a last name part keep their emp_name, and
                // only the updated rows are counted.
                sb.Append(" WHERE emp_code IN (SELECT emp_code FROM EmpUserLogin WHERE ISNULL(empfirstname, '') <> '' OR ISNULL(emplastname, '') <> '') ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot update employee names.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
