using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.ListView;
using DraroTro.BO.Salary;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// The employee master: the fields, the constructors and the employee records.
    /// </summary>
    public partial class EmployeeManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeManager";

        private EmployeeDB objEmployeeDB = null;
        private AppSetUpDB objAppSetUpDB = null;
        private UserSpineManager objUserSpineManager = null;

        SpineUserIdentity objSpineUserIdentity = null;
        private string ErrorMsg = "";
        int retVal = 0;
        private string mCompanyCode = string.Empty;
        private string ModuleText = MODULENAME;

        /// <summary>Set when the manager saves imported data; log entries then carry action 7.</summary>
        public bool IsImport = false;

        /// <summary>The sender address of the mails the manager sends (budget limit).</summary>
        public string fromAddress = string.Empty;

        public EmployeeManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objEmployeeDB = new EmployeeDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public EmployeeManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objEmployeeDB = new EmployeeDB(provider, dbType);
        }

        #region IManager

        /// <summary>
        /// Saves an employee after checking the name and the employee code (required, unique).
        /// Returns an empty string on success, otherwise the message.
        /// </summary>
        public string Save(Employee obj)
        {
            try
            {
                retVal = 0;
                ErrorMsg = string.Empty;
                byte action = obj.emp_code == 0 ? (byte)SpinePayCommon.BO.UserLog.UserLogMode.New : (byte)SpinePayCommon.BO.UserLog.UserLogMode.Edit;
                if (ValidateData(obj))
                    retVal = objEmployeeDB.Save(obj);
                if (retVal >= 1)
                {
                    AddLog(IsImport ? (byte)SpinePayCommon.BO.UserLog.UserLogMode.Process : action,
                        string.Format("Employee Code - {0}, Employee Name - {1}", obj.emp_t_code, obj.emp_name), ModuleText);
                    return string.Empty;
                }
                return ErrorMsg == string.Empty ? SylaTec.Properties.Resources.SaveError : ErrorMsg;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save employee.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Deletes an employee; MakerCheckerType names the tab (maker, checker, reviewer list or
        /// the master) the delete comes from. Returns an empty string on success, the reference
        /// error when the employee has data that keeps it, and the delete error on an exception.
        /// </summary>
        public string Delete(Employee obj)
        {
            try
            {
                retVal = objEmployeeDB.Delete(obj);
                if (retVal >= 1)
                {
                    AddLog((byte)SpinePayCommon.BO.UserLog.UserLogMode.Delete,
                        string.Format("Employee Code - {0}, Employee Name - {1}", obj.emp_t_code, obj.emp_name), ModuleText);
                    return string.Empty;
                }
                return SylaTec.Properties.Resources.DeleteRefError;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot delete employee.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Every employee. Null on error.
        /// </summary>
        List<Employee> SylaTec.Interface.IManager<Employee, int>.GetList()
        {
            try
            {
                return objEmployeeDB.GetList();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One employee by emp_code. Null on error.
        /// </summary>
        public Employee GetItem(int emp_code)
        {
            try
            {
                return objEmployeeDB.GetItem(emp_code);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee details.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Saves one section of the employee page, named by its table: PersonalDetail, EmpInfo_Int,
        /// FamilyMem, Policies, Qualification or VisaInfo; the rows the employee carries for it
        /// replace the stored ones. Returns an empty string on success, otherwise the message.
        /// </summary>
        public string SaveDetails(Employee obj, string tabName)
        {
            try
            {
                IEnumerable<object> items = tabName == "PersonalDetail" ? new object[] { obj.objPersonalDetails }
                    : tabName == "EmpInfo_Int" ? new object[] { obj.objEmpInfo_Int }
                    : tabName == "FamilyMem" ? obj.lstFamily
                    : tabName == "Policies" ? obj.lstPoliciesDetail
                    : tabName == "Qualification" ? obj.lstQualification
                    : (IEnumerable<object>)obj.lstVisaInfo;
                if (obj.emp_code <= 0 || !new[] { "PersonalDetail", "EmpInfo_Int", "FamilyMem", "Policies", "Qualification", "VisaInfo" }.Contains(tabName))
                {
                    return SylaTec.Properties.Resources.SaveError;
                }
                retVal = objEmployeeDB.SaveDetails(tabName, obj.emp_code, (items ?? new object[0]).Where(x => x != null));
                if (retVal >= 0)
                {
                    AddLog((byte)SpinePayCommon.BO.UserLog.UserLogMode.Edit,
                        string.Format("{0} : Employee Code - {1}, Employee Name - {2}", tabName, obj.emp_t_code, obj.emp_name), ModuleText);
                    return string.Empty;
                }
                return SylaTec.Properties.Resources.SaveError;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot save employee details.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// One employee by the employee code shown to users (emp_t_code). Null on error.
        /// </summary>
        public Employee GetItem(string emp_t_code)
        {
            try
            {
                return objEmployeeDB.GetItem(emp_t_code);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee details.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One employee with the details of the employee master. Null on error.
        /// </summary>
        public Employee GetEmpMasterItem(int emp_code)
        {
            try
            {
                return objEmployeeDB.GetEmpMasterItem(emp_code);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee master details.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Every employee in list form (code, name and the masters). Null on error.
        /// </summary>
        public List<EmpInfoListView> GetList()
        {
            try
            {
                return objEmployeeDB.GetEmpInfoList();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The employees that the filters select. Null on error.
        /// </summary>
        public List<Employee> GetList(StandardFilters objStandardFilters)
        {
            try
            {
                return objEmployeeDB.GetList(objStandardFilters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The employees that the filters select and that are current between dtFrom and dtTo in
        /// the sense of empSettleType. Null on error.
        /// </summary>
        public List<Employee> GetList(StandardFilters objStandardFilters, DateTime dtFrom, DateTime dtTo, SpineDBHelper.SpinePayFilters.EmpSettleType empSettleType)
        {
            try
            {
                return objEmployeeDB.GetList(objStandardFilters, dtFrom, dtTo, empSettleType);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee list.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The columns named in dicFields (column name to table) of the employees that the filters
        /// select; a batchId above 0 keeps the employees of that salary batch. Null on error.
        /// </summary>
        public DataTable GetList(StandardFilters objStandardFilters, Dictionary<string, string> dicFields, int batchId)
        {
            try
            {
                return objEmployeeDB.GetList(objStandardFilters, dicFields, batchId);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee data.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The page fields and filters of objFilterAndFields for the employees; an emp_code above
        /// 0 keeps that employee only. Null on error.
        /// </summary>
        public DataTable GetList(FilterAndFields objFilterAndFields, int emp_code)
        {
            try
            {
                return objEmployeeDB.GetList(objFilterAndFields, emp_code);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee data.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The rows of the employee list screen for the filters (ExtraFilterCond "M", "C" or "R"
        /// gives the maker, checker or reviewer list); totalRows receives the number of rows.
        /// Null on error.
        /// </summary>
        public List<object> GetEmployeeGridList(StandardFilters objStandardFilters, ref int totalRows, bool isPaging, string searchText, bool isExport)
        {
            try
            {
                return objEmployeeDB.GetEmployeeGridList(objStandardFilters, ref totalRows, isPaging, searchText, isExport);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee grid list.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The number of live employees that the licence counts. 0 on error.
        /// </summary>
        public int GetActiveEmployeeCount()
        {
            try
            {
                return objEmployeeDB.GetLiveEmployeeCountForLicense_Login();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot get active employee count.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return 0;
            }
        }

        /// <summary>
        /// The yearly CTC of an employee in col_code over the last month months, latest first.
        /// Null on error.
        /// </summary>
        public List<SalaryCard> GetSalaryCard(int empcode, string col_code, int month)
        {
            try
            {
                return objEmployeeDB.GetSalaryCard(empcode, col_code, month);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch salary card.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Where the employee's col_code amount of mnth_year (0: the latest month) ranks among the
        /// employees of the same company, department, branch and designation (0: any). Null on
        /// error.
        /// </summary>
        public List<SalaryCard> GetEmployeeRank(int empcode, int mnth_year, int compid, int deptid, int branchid, int desigid, string col_code)
        {
            try
            {
                return objEmployeeDB.GetEmployeeRank(empcode, mnth_year, compid, deptid, branchid, desigid, col_code);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch employee rank.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS user groups (roles) an employee can be given, name to id. Null on error.
        /// </summary>
        public Dictionary<string, string> GetHRMSList(bool onlyActive)
        {
            try
            {
                return objEmployeeDB.GetHRMSList(onlyActive);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS roles.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The confirmation date of an employee joining on do_join: ConfirmMonths (setup
        /// "Masters") months later, otherwise ConfirmDays days later; the joining date itself
        /// when neither is set.
        /// </summary>
        public DateTime CalculateConfirmationDate(DateTime do_join)
        {
            try
            {
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                List<AppSetUp> lst = objAppSetUpDB.GetList("Masters");
                string ConfirmMonths = AppSetUpManager.GetSetupValue(lst, "ConfirmMonths");
                string ConfirmDays = AppSetUpManager.GetSetupValue(lst, "ConfirmDays");
                if (Conversion.Val(ConfirmMonths ?? "") > 0)
                {
                    return do_join.AddMonths(Convert.ToInt32(Conversion.Val(ConfirmMonths)));
                }
                else if (Conversion.Val(ConfirmDays ?? "") > 0)
                {
                    return do_join.AddDays(Convert.ToInt32(Conversion.Val(ConfirmDays)));
                }
                return do_join;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot calculate confirmation date.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return do_join;
            }
        }

        /// <summary>
        /// Checks the licence and that the employees live in mnth_year (of status empSettleType)
        /// stay within the licensed employee count. False with ErrorMsg set otherwise.
        /// </summary>
        public bool ValidateLiveEmpCount(int mnth_year, ref string ErrorMsg, bool forMonthLock, byte? empSettleType)
        {
            try
            {
                SpineEssData.SpineEssData objSpineEssData = new SpineEssData.SpineEssData();
                if (!objSpineEssData.ValidateWebPay(objSpineUserIdentity.UserKey))
                {
                    ErrorMsg = "Validate to failed your key. Your application may not function properly";
                    return false;
                }
                bool isSaas = objSpineEssData.isSaasClient || objSpineEssData.isSaasClientOnPremise;
                DaldeNix.DAL.SalaryMonthDB objSalaryMonthDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);
                int liveCount = objSalaryMonthDB.GetLiveEmployeeCountForMonth(mnth_year, forMonthLock, empSettleType, isSaas);
                if (liveCount > objSpineEssData.MaxEmpCount)
                {
                    ErrorMsg = string.Format("Number of licensed employee(s) utilized. Available licensed count : {0}", objSpineEssData.MaxEmpCount);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot validate live employee count.", ex, objType, ExceptionHandler.ExceptionType.Major);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// The workforce budget check of an employee: with BudgWorkForceCount (setup "Budget") on,
        /// each budget area chosen (BudgetBase) whose master row of the employee has a limit
        /// (MaxBud) must leave room for one more employee. A full area gives false (editing not
        /// allowed) with strMessage set, and a mail from fromAddress when one is given.
        /// </summary>
        public bool ValidateBudget(Employee obj, ref string strMessage)
        {
            try
            {
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                List<AppSetUp> lstSetup = objAppSetUpDB.GetList("Budget", false);
                if (AppSetUpManager.GetSetupValue(lstSetup, "BudgWorkForceCount") != "1")
                {
                    return true;
                }

                BudgetDB objBudgetDB = new BudgetDB(mCompanyCode);
                List<BudgetBase> lstBudArea = objBudgetDB.GetBudgetBaseList() ?? new List<BudgetBase>();
                foreach (BudgetBase budArea in lstBudArea)
                {
                    string table = string.Empty, column = string.Empty, ColName = string.Empty;
                    int BudID = 0;
                    switch (budArea.FieldId)
                    {
                        case 1: table = "user_info"; column = "Compid"; BudID = Convert.ToInt32(obj.Compid); ColName = "Company"; break;
                        case 2: table = "empgrade"; column = "GradeId"; BudID = obj.GradeId; ColName = "Grade"; break;
                        case 3: table = "empbranch"; column = "BranchId"; BudID = obj.BranchId; ColName = "Branch"; break;
                        case 4: table = "empdept"; column = "DeptId"; BudID = obj.DeptId; ColName = "Department"; break;
                        case 5: table = "DivisionMaster"; column = "DivisionId"; BudID = Convert.ToInt32(obj.DivisionId); ColName = "Division"; break;
                        case 6: table = "empunit"; column = "UnitID"; BudID = Convert.ToInt32(obj.UnitID); ColName = "Unit"; break;
                        case 7: table = "empcategory"; column = "CategoryID"; BudID = Convert.ToInt32(obj.CategoryID); ColName = "Category"; break;
                        case 8: table = "empgroup"; column = "GroupId"; BudID = Convert.ToInt32(obj.GroupId); ColName = "Group"; break;
                        case 9: table = "DesigMaster"; column = "DesigId"; BudID = Convert.ToInt32(obj.DesigId); ColName = "Designation"; break;
                        default: continue;
                    }

                    double consumed = 0;
                    double BudVal = objEmployeeDB.MaxBudCount(table, column, BudID, ref consumed);
                    // A limit of 0 or less means no limit for this area.
                    if (BudVal > 0 && consumed + 1 > BudVal)
                    {
                        strMessage = "Budget limit exceeded for " + ColName + ".";
                        if (!string.IsNullOrEmpty(fromAddress))
                        {
                            SpineEmail objSpineMail = new SpineEmail();
                            // The send is not awaited, so a failed mail does not block the check.
                            objSpineMail.SendEmail(fromAddress, string.Empty, "Budget Limit", strMessage, true);
                        }
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot validate budget limit.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Major);
                strMessage = SylaTec.Properties.Resources.SaveError;
                return false;
            }
        }

        /// <summary>
        /// Rebuilds every employee's name from its parts in the EmpNameFormat of setup "Masters"
        /// ("FML" first-middle-last, "LFM" last-first-middle). True on success.
        /// </summary>
        public bool UpdateEmpNameAsFormat()
        {
            try
            {
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                string format = objAppSetUpDB.GetItem("Masters", "EmpNameFormat")?.SetupValue ?? "";
                if (format != "FML" && format != "LFM")
                {
                    format = "FML";
                }
                retVal = objEmployeeDB.UpdateEmpNameAsFormat(format);
                if (retVal >= 0)
                {
                    AddLog((byte)SpinePayCommon.BO.UserLog.UserLogMode.BulkUpdate, "Employee names updated as per format " + format + ".", ModuleText);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot update employee name as per format.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Major);
                return false;
            }
        }

        /// <summary>
        /// The password of a PDF attachment for an employee. With checkTemplate the template of
        /// module named templateName decides whether one is needed at all (IsPassReq). The
        /// password follows the template's PasswordPattern: each {Field} is replaced by that field
        /// of the employee (dates as ddMMyyyy, or {Field:format}), and {mnthYr} by mnthYr; e.g.
        /// "{emp_t_code}{do_birth:ddMM}". Empty when no password applies or on error.
        /// </summary>
        public string GetEmpPasswordFromPasswordPattern(int emp_code, string mnthYr, bool checkTemplate, TemplateModules module, string templateName)
        {
            try
            {
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                TemplateMaster objTemplateMaster = objAppSetUpManager.GetItemTemplateMaster(module, templateName);
                if (objTemplateMaster == null || (checkTemplate && !objTemplateMaster.IsPassReq))
                {
                    return string.Empty;
                }
                string pattern = objTemplateMaster.PasswordPattern ?? "";
                if (pattern.Trim() == string.Empty)
                {
                    return string.Empty;
                }

                Employee objEmployee = objEmployeeDB.GetItem(emp_code);
                return Regex.Replace(pattern, @"\{(\w+)(?::([^}]*))?\}", m =>
                {
                    string field = m.Groups[1].Value;
                    string format = m.Groups[2].Success ? m.Groups[2].Value : null;
                    if (string.Equals(field, "mnthYr", StringComparison.OrdinalIgnoreCase))
                    {
                        return mnthYr ?? "";
                    }
                    System.Reflection.PropertyInfo pInfo = objEmployee == null ? null : typeof(Employee).GetProperty(field, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                    object value = pInfo == null ? null : pInfo.GetValue(objEmployee);
                    if (value is DateTime)
                    {
                        return ((DateTime)value).ToString(format ?? "ddMMyyyy");
                    }
                    if (value is IFormattable && format != null)
                    {
                        return ((IFormattable)value).ToString(format, null);
                    }
                    return Convert.ToString(value);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot make attachment password.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return string.Empty;
            }
        }

        /// <summary>
        /// The signed-in user's rights on the menu of the page pageName, read from the rights
        /// the session holds (App_GrpMnuRights); fromSession is true for every caller. A page
        /// without a menu, or no session, gives rights with nothing allowed.
        /// </summary>
        public static GroupMenuRights GetUserCRUDButtonRights(string pageName, bool fromSession)
        {
            GroupMenuRights objRights = new GroupMenuRights();
            try
            {
                System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current?.Session;
                if (session == null)
                {
                    return objRights;
                }
                SpineUserIdentity objIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(session[string.Format("SpineUserIdentity{0}", session.SessionID)]);
                if (objIdentity == null)
                {
                    return objRights;
                }
                string companyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objIdentity.CompanyCode);
                int menuId = new UserPageDB(companyCode).GetMenuId(pageName);

                List<GroupMenuRights> lstRights = Validate.Decrypt_Deserialize_Object<List<GroupMenuRights>>(session["App_GrpMnuRights"]);
                GroupMenuRights objMenuRights = lstRights?.Where(x => x.objMenuInfo != null && x.objMenuInfo.MenuId == menuId).FirstOrDefault();
                return objMenuRights ?? objRights;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot fetch menu rights.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Minor);
                return objRights;
            }
        }

        /// <summary>
        /// Writes a user log entry: pAction is the action id (UserLog.UserLogMode), pModule the
        /// page the entry belongs to. True when it is saved.
        /// </summary>
        public bool AddLog(int pAction, string pRemark, string pModule)
        {
            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = pModule;
            objUserLog.ActionId = pAction;
            objUserLog.Remarks = pRemark;
            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            return objUserLogManager.Save(objUserLog) == string.Empty;
        }

        /// <summary>
        /// The checks of Save; they stop at the first failure, so ErrorMsg holds one message.
        /// </summary>
        private bool ValidateData(Employee obj)
        {
            if (!Validate.InputString(obj.emp_t_code, ref ErrorMsg, true))
            {
                ErrorMsg = "Employee Code " + ErrorMsg;
                return false;
            }
            if (!Validate.InputString(obj.emp_name, ref ErrorMsg, true))
            {
                ErrorMsg = "Employee Name " + ErrorMsg;
                return false;
            }
            Employee objExisting = objEmployeeDB.GetItem(obj.emp_t_code.Trim());
            if (objExisting != null && objExisting.emp_code > 0 && objExisting.emp_code != obj.emp_code)
            {
                ErrorMsg = "Employee Code already exists.";
                return false;
            }
            return true;
        }
    }
}
