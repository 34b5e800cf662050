/*
 * Runs a payroll batch's monthly salary process: it lists the available attendance and
 * reimbursement sub-processes, computes and saves each employee's salary through a spreadsheet
 * model, and finalizes the month. GeneratePayslip loads batch, setup, salary-structure, column and
 * leave data once, then for each employee clears the caller's FpSpread, fills it through
 * SalaryStructureManager and saves the calculated result, counting failures into ErrorMsg.
 * SaveFinalSalary commits the month through SalaryProcessDB, then updates reimbursement values,
 * then leave increments, then writes a user log entry, and each step runs only if the step before
 * it succeeded. The company code decrypted in the constructor is passed to each data-access object
 * created here.
 */
using SylaTec;
using SpineDBHelper;
using DaldeNix.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL.Leave;
using DraroTro.BLL.Reim;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.BO.Salary;
using DraroTro.BO.Reim;
using DaldeNix.BLL;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FarPoint.Mvc.Spread;
using FarPoint.Mvc.Spread.Model;
using DraroTro.BO.Salary.ListView;
using System.Xml.Linq;
using RestSharp;
using DraroTro.BLL;


namespace DaldeNix.BLL
{
    /// <summary>
    /// SalaryProcessManager
    /// </summary>
    public partial class SalaryProcessManager
    {
        #region Properties

        /// <summary>
        /// Resolved with Type.GetType to give the exception logger the type under which failures
        /// are recorded.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.SalaryProcessManager";

        private const string DontOverrideColumns = "";

        /// <summary>
        /// Zero-based column positions of the salary process grid, from the checkbox column at 0 to
        /// the last leave column at 50; each of the leave slots L1 to L5 takes three consecutive
        /// columns: the slot itself, then its increment, then its encashment.
        /// </summary>
        private const int D_CHECKBOX = 0;
        private const int D_EMP_CODE = 1;
        private const int D_GRADEID = 2;
        private const int D_MNTH_YEAR = 3;
        private const int D_REDPROC = 4;
        private const int D_EMP_T_CODE = 5;
        private const int D_EMP_NAME = 6;
        private const int D_MONTH_DAILY = 7;
        private const int D_DAY_PAID = 8;
        private const int D_DAY_PRESENT = 9;
        private const int D_SK_LEAVE = 10;
        private const int D_PRIV_LEAVE = 11;
        private const int D_CAS_LEAVE = 12;
        private const int D_COMP_LEAVE_ENJOY = 13;
        private const int D_COMP_LEAVE_ACCRUED = 14;
        private const int D_OTHLEAVE = 15;
        private const int D_WKLY_OFF = 16;
        private const int D_PAID_HOLIDAY = 17;
        private const int D_LEAVE_WO_PAY = 18;
        private const int D_DAY_ABSENT = 19;
        private const int D_PLENCH = 20;
        private const int D_CLENCH = 21;
        private const int D_SKENCH = 22;
        private const int D_OTENCH = 23;
        private const int D_COENCH = 24;
        private const int D_OT_HOURS = 25;
        private const int D_NOT_HOURS = 26;
        private const int D_SHIFT_1 = 27;
        private const int D_SHIFT_2 = 28;
        private const int D_SHIFT_3 = 29;
        private const int D_SK_INCREM = 30;
        private const int D_CAS_INCREM = 31;
        private const int D_PRIV_INCREM = 32;
        private const int D_COMPEN_INCREM = 33;
        private const int D_OTHINCREMENT = 34;
        private const int D_HR_RATE = 35;
        private const int D_L1 = 36;
        private const int D_L1_INCREM = 37;
        private const int D_L1_ENCH = 38;
        private const int D_L2 = 39;
        private const int D_L2_INCREM = 40;
        private const int D_L2_ENCH = 41;
        private const int D_L3 = 42;
        private const int D_L3_INCREM = 43;
        private const int D_L3_ENCH = 44;
        private const int D_L4 = 45;
        private const int D_L4_INCREM = 46;
        private const int D_L4_ENCH = 47;
        private const int D_L5 = 48;
        private const int D_L5_INCREM = 49;
        private const int D_L5_ENCH = 50;

        /// <summary>
        /// Decrypted company code, filled once by the constructor and passed to the data-access
        /// objects built in the methods below.
        /// </summary>
        private string mCompanyCode = string.Empty;

        /// <summary>
        /// Assigned in GeneratePayslip with the Salary pay type; it is only set when that method
        /// runs.
        /// </summary>
        private DaldeNix.DAL.SalaryStructureDB objSalaryPayDB;

        private DaldeNix.DAL.SalaryAtPayDB objSalaryAtPayDB;

        public SalaryColumnManager objSalaryColumnManager = null;
        /// <summary>
        /// Replaced with a new instance on every SaveFinalSalary call, so anything set on it
        /// beforehand is lost.
        /// </summary>
        public DaldeNix.DAL.SalaryProcessDB objSalaryProcessDB = null;
        public SpinePayCommon.BLL.UserLogManager objUserLogManager = null;
        public BatchMastManager objBatchMastManager = null;

        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// ErrorMsg
        /// </summary>
        public string ErrorMsg = "";

        #endregion

        /// <summary>
        /// Keeps the caller's identity for the managers created later and decrypts its CompanyCode
        /// with the hash key from GlobalFunctions.
        /// </summary>
        public SalaryProcessManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

        /// <summary>
        /// Items with an empty MethodName name no method to call. Because the result is sorted by
        /// Id, the entry with Id 17, which is added after Id 18, ends up before it. The resulting
        /// order is 1, 2, 3, 4, 5, 9, 10, 15, 16, 17, 18, then 20 only in the UAE version, then 21
        /// and 22.
        /// </summary>
        public static List<SubProcess> SubProcessList()
        {
            List<SubProcess> lstSubProcess = new List<SubProcess>();
            lstSubProcess.Add(new SubProcess() { Id = 1, MethodName = "UploadAttendanceFromTextFile", ProcessName = "Upload attendance from - Text file" });
            lstSubProcess.Add(new SubProcess() { Id = 2, MethodName = "UploadFromMonthlySummary", ProcessName = "Upload attendance from summary" });
            lstSubProcess.Add(new SubProcess() { Id = 3, MethodName = "", ProcessName = "Calculate paid holidays & weekly off (Combined)" });
            lstSubProcess.Add(new SubProcess() { Id = 4, MethodName = "", ProcessName = "Calculate paid holidays & weekly off (Separate)" });
            lstSubProcess.Add(new SubProcess() { Id = 5, MethodName = "", ProcessName = "Upload expense from expense entry" });
            lstSubProcess.Add(new SubProcess() { Id = 9, MethodName = "UploadReimbursements", ProcessName = "Upload balance reimbursements - Monthly" });
            lstSubProcess.Add(new SubProcess() { Id = 10, MethodName = "", ProcessName = "Transfer excess used leave absent" });
            lstSubProcess.Add(new SubProcess() { Id = 15, MethodName = "UploadReimbursements", ProcessName = "Upload balance reimbursements - Yearly" });
            lstSubProcess.Add(new SubProcess() { Id = 16, MethodName = "", ProcessName = "Transfer excess absent to leave types" });
            lstSubProcess.Add(new SubProcess() { Id = 18, MethodName = "", ProcessName = "Leave adjustment request" });
            lstSubProcess.Add(new SubProcess() { Id = 17, MethodName = "", ProcessName = "Leave Encashment request" });
            if (SpineDBHelper.SpinePayFilters.UAE_Version)
            {
                lstSubProcess.Add(new SubProcess() { Id = 20, MethodName = "", ProcessName = "Upload from OT Summary" });
            }
            lstSubProcess.Add(new SubProcess() { Id = 21, MethodName = "UploadAttendanceFromAPI", ProcessName = "Upload attendance from - API" });
            lstSubProcess.Add(new SubProcess() { Id = 22, MethodName = "UploadAttendanceFromSQL", ProcessName = "Upload attendance from - SQL" });
            return lstSubProcess.OrderBy(a => a.Id).ToList();
        }

        /// <summary>
        /// Uses sp as a scratch sheet that is rebuilt for every employee. It returns true only when
        /// every employee in the batch's salary structure is filled and saved. A configuration or
        /// leave-data problem returns false before any employee is processed.
        /// </summary>
        public bool GeneratePayslip(FpSpread sp, int mnth_year, int batchId)
        {
            bool result = true;
            try
            {
                // Holds the grade of the previous employee, so the grade column and loan column
                // lists are rebuilt only when the grade changes. Because it starts at 0, the lists
                // are built for the first employee unless that employee's GradeId is itself 0.
                int gradeId = 0;
                DaldeNix.DAL.SalaryProcessDB objProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                DaldeNix.DAL.SalaryStructureDB objAttendanceDB = new DaldeNix.DAL.SalaryStructureDB(SalaryStructure.SalaryPayType.Attendance, objSpineUserIdentity);
                objSalaryPayDB = new DaldeNix.DAL.SalaryStructureDB(SalaryStructure.SalaryPayType.Salary, objSpineUserIdentity);
                List<SalaryColumn> lstLoanColumns = null;
                SalaryColumnManager objColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                SalaryStructureManager objStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.Salary, objSpineUserIdentity);
                SpinePayCommon.BLL.ColumnSetupManager objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(objSpineUserIdentity);
                LeaveMasterManager objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
                BatchMastManager objBatchManager = new BatchMastManager(objSpineUserIdentity);
                DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);

                // A batch with more than four salary progress entries counts as advanced progress,
                // and that flag is passed on to saveCalculatedSalary.
                BatchMast objBatch = objBatchManager.GetItem(batchId, (byte)0);
                bool isAdvancedProgress = false;
                if (objBatch.lstSalaryProgress.Count > 4) isAdvancedProgress = true;

                SpinePayCommon.DAL.AppSetUpDB objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                List<SpinePayCommon.BO.AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process", false);
                List<SpinePayCommon.BO.ColumnSetup> lstColumnSetup = objColumnSetupManager.GetList(false);
                // Passing mnth_year as both range bounds limits the structure list to the single
                // month being processed for this batch.
                List<SalaryStructure> lstSalaryStructure = objSalaryPayDB.GetList((StandardFilters)null, 0, mnth_year, mnth_year, batchId, false, "", 0, "N");
                List<SalaryColumn> lstSalaryColumns = objColumnManager.GetList(0);
                DataTable dtLeaveMaster = objLeaveMasterManager.GetList((StandardFilters)null, objSpineUserIdentity, "empinfo.emp_code", (List<string>)null, mnth_year, 0, 0, batchId, null, null, true);

                // The null-conditional chain means a null structure list gives null code lists. In
                // that case lstMissingLeaveEmp?.Count > 0 is false, so isLeaveDataPresent becomes
                // true.
                List<int> lstGradeIds = lstSalaryStructure?.Select(a => a.objGrade.GradeId).ToList();
                List<int> lstEmpCodes = lstSalaryStructure?.Select(a => a.objEmployee.emp_code).ToList();
                // Picks employee codes that have no row in the leave master table. For example,
                // structure codes 101 and 102 with leave rows only for 101 give [102].
                List<int> lstMissingLeaveEmp = lstEmpCodes?.Where(a => !dtLeaveMaster.AsEnumerable().Any(b => Convert.ToInt32(b["emp_code"]).Equals(a))).ToList();
                bool isLeaveDataPresent = !(lstMissingLeaveEmp?.Count > 0);

                // The International and UAE versions always count as configured; otherwise the
                // standard column setup list must be non-null.
                bool isConfigured = false;
                if (SpineDBHelper.SpinePayFilters.International_version || SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    isConfigured = true;
                }
                else if (lstColumnSetup != null)
                {
                    isConfigured = true;
                }

                if (isConfigured && isLeaveDataPresent)
                {
                    int failedCount = 0;
                    List<SalaryColumn> lstGradeColumns = null;
                    if (lstSalaryStructure != null)
                    {
                        foreach (SalaryStructure objAttenBasketEmp in lstSalaryStructure)
                        {
                            SalaryProcessEmployeeListView objProcessEmployee = new SalaryProcessEmployeeListView();
                            // An employee with P_Count above zero is read from the
                            // attendance-basket list and takes its first entry, which is null if
                            // the list is empty. Otherwise the single-employee lookup is used.
                            if (objAttenBasketEmp.P_Count > 0)
                            {
                                List<SalaryProcessEmployeeListView> lstProcessEmployee = objProcessDB.SalaryProcessEmployeeList((StandardFilters)null, mnth_year, objAttenBasketEmp.objEmployee.emp_code, "atten_basket", true);
                                objProcessEmployee = lstProcessEmployee?.FirstOrDefault();
                            }
                            else
                            {
                                objProcessEmployee = objProcessDB.SalaryProcessEmployee(mnth_year, objAttenBasketEmp.objEmployee.emp_code);
                            }
                            try
                            {
                                // When the grade changes, the grade's columns are reloaded, and
                                // loan columns are the grade's columns whose loan_part lies
                                // between 11 and 30 inclusive.
                                if (gradeId != objAttenBasketEmp.objGrade.GradeId)
                                {
                                    lstLoanColumns = new List<SalaryColumn>();
                                    lstGradeColumns = lstSalaryColumns?.Where(a => a.objGrade.GradeId == objAttenBasketEmp.objGrade.GradeId).ToList();
                                    gradeId = objAttenBasketEmp.objGrade.GradeId;
                                    lstLoanColumns = lstSalaryColumns?.Where(x => x.objGrade.GradeId == gradeId && (int)x.loan_part >= 11 && (int)x.loan_part <= 30).ToList();
                                }
                                // All rows and columns are removed and the layout is reloaded so
                                // that no value from the previous employee survives into this
                                // employee's calculation.
                                sp.Rows.Remove(0, sp.Rows.Count);
                                sp.Columns.Remove(0, sp.Columns.Count);
                                objStructureManager.salarySpreadLoad(sp);
                                // If the fill fails, the employee counts as failed and the
                                // structure manager's error text, when there is one, replaces
                                // ErrorMsg.
                                bool isFilled = objStructureManager.salarySpreadFill(sp, lstGradeColumns, objProcessEmployee, objAttenBasketEmp, lstColumnSetup, lstAppSetUp, null, true, false, false);
                                if (isFilled)
                                {
                                    // For professionals, employees whose PAN is blank or equals
                                    // the literal shown, and employees whose Aadhaar-PAN link flag
                                    // is 0, the cell at this fixed row and column is overwritten
                                    // with the employee's own TDSRate before saving.
                                    byte tdsRow = 2;
                                    byte tdsColumn = 14;
                                    DraroTro.BO.Employee objEmployee = objEmployeeManager.GetItem(objAttenBasketEmp.objEmployee.emp_code);
                                    if (objEmployee != null && (objEmployee.IsProfessional == "Y" || string.IsNullOrWhiteSpace(objEmployee.Pan_no_new) || objEmployee.Pan_no_new.ToUpper() == "PANNOTAVBL" || objEmployee.IsAdharPanLink == 0))
                                    {
                                        sp.Sheets[0].Cells[tdsRow, tdsColumn].Value = objEmployee.TDSRate;
                                    }
                                    // The employee is marked processed before the save call, so
                                    // the save receives it already flagged.
                                    objAttenBasketEmp.processed = "Y";
                                    int saveResult = objStructureManager.saveCalculatedSalary(sp, objAttenBasketEmp, true, lstLoanColumns, isAdvancedProgress);
                                    // A negative return from saveCalculatedSalary means the save
                                    // failed; zero or positive counts as success.
                                    if (saveResult < 0)
                                    {
                                        failedCount++;
                                    }
                                }
                                else
                                {
                                    failedCount++;
                                    if (!string.IsNullOrWhiteSpace(objStructureManager.ErrorMsg))
                                    {
                                        ErrorMsg = objStructureManager.ErrorMsg;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception affects only this employee. It is logged with the
                                // employee code, the loop continues with the next employee, and
                                // ErrorMsg is set to the failure count reached so far.
                                result = false;
                                failedCount++;
                                ErrorMsg = string.Format("Failed generate salary slip for {0} employee(s).", failedCount);
                                Type type = Type.GetType(MYNAMESPACE);
                                ExceptionHandler.ExceptionLog(string.Format("Failed Generate Pay slip for emp-code {0}.", objAttenBasketEmp.objEmployee.emp_code), ex, type, ExceptionHandler.ExceptionType.Error);
                            }
                        }
                    }
                    // The final failure count is placed in front of whatever ErrorMsg already
                    // holds, so a fill error message from the structure manager stays attached
                    // after the count.
                    if (failedCount > 0)
                    {
                        ErrorMsg = string.Format("Failed generate salary slip for {0} employee(s).{1}", failedCount, ErrorMsg);
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    // Only the first matching reason is reported: missing salary columns, then
                    // missing standard heads, then missing leave data.
                    if (lstSalaryColumns == null)
                    {
                        ErrorMsg = "Configuration for Process are not defined.";
                    }
                    else if (lstColumnSetup == null)
                    {
                        ErrorMsg = "Standard Heads for Process are not defined.";
                    }
                    else if (!isLeaveDataPresent)
                    {
                        // Builds a list of employee codes, each followed by ", ", then cuts the
                        // last two characters. For T01 and T02 the message ends with "T01, T02."
                        string empCodes = string.Empty;
                        foreach (int emp_code in lstMissingLeaveEmp)
                        {
                            empCodes = empCodes + lstSalaryStructure.Where(a => a.objEmployee.emp_code == emp_code).FirstOrDefault().objEmployee.emp_t_code + ", ";
                        }
                        ErrorMsg = "EmployeeWise Leave data is not present for Employee Code: " + empCodes.Remove(empCodes.Length - 2, 2) + ".";
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading the shared data, or outside the per-employee try
                // block, lands here and reports that the whole batch failed.
                ErrorMsg = "Failed Generate Pay slip for all employees.";
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, type, ExceptionHandler.ExceptionType.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// SettledEmp and GU_BatchId are passed straight to the database save, while batchId
        /// filters the reimbursement and leave updates.
        /// </summary>
        public bool SaveFinalSalary(int mnth_year, byte SettledEmp, string GU_BatchId, int batchId)
        {
            try
            {
                bool result = false;
                // Splits the combined month-year value into a byte month and an int year using
                // CommonFunctions.
                byte month = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year));
                int year = CommonFunctions.GetYearFromMnthYear(mnth_year);
                BatchMastManager objBatchManager = new BatchMastManager(objSpineUserIdentity);
                ReimMasterManager objReimMasterManager = new ReimMasterManager(objSpineUserIdentity);
                objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode, objSpineUserIdentity, (StandardFilters)null);
                SpinePayCommon.DAL.AppSetUpDB objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // The Process and Leave setup lists are attached to the freshly created DB object
                // before its SaveFinalSalary call.
                objSalaryProcessDB.lstAppSetUp = objAppSetUpDB.GetList(new List<string>() { "Process", "Leave" }, false);
                // ErrorMsg is passed by ref, so the database layer can set the failure text
                // directly.
                result = objSalaryProcessDB.SaveFinalSalary(month, year, SettledEmp, GU_BatchId, batchId, ref ErrorMsg);
                if (result)
                {
                    StandardFilters objFilters = new StandardFilters();
                    objFilters.BatchID = batchId.ToString();
                    // The reimbursement update is limited to this batch through a filter that
                    // holds the batch id as a string.
                    result = objReimMasterManager.UpdateReimValues(objFilters, year, (List<string>)null, mnth_year, true, true);
                    if (!result)
                    {
                        ErrorMsg = "Failed to update Reimbursement values for all employees.";
                    }
                }
                if (result)
                {
                    LeaveInfoManager objLeaveInfoManager = new LeaveInfoManager(objSpineUserIdentity);
                    // Leave increments are updated only after the salary save and the
                    // reimbursement update have both succeeded.
                    result = UpdateLeaveIncreamValues(year, mnth_year, batchId);
                    if (!result)
                    {
                        ErrorMsg = "Failed to update Leave values for all employees.";
                    }
                }
                if (result)
                {
                    bool isAdvancedProgress = false;
                    // The batch is looked up by GU_BatchId here, but the rule for advanced
                    // progress is the same one GeneratePayslip uses: more than four progress
                    // entries.
                    BatchMast objBatch = objBatchManager.GetItem(GU_BatchId, (byte)0);
                    if (objBatch.lstSalaryProgress.Count > 4)
                    {
                        isAdvancedProgress = true;
                    }
                    // The log entry records the final save for this month under the batch code,
                    // and is written only when every earlier step succeeded.
                    SaveUserLog(null, null, 0, null, mnth_year, "", false, false, false, false, true, objBatch.BatchCode, isAdvancedProgress, "");
                }
                return result;
            }
            catch (Exception ex)
            {
                // Logs the exception and returns false; ErrorMsg keeps whatever value it had
                // before the exception.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save Final Salary.", ex, type, ExceptionHandler.ExceptionType.Error);
                return false;
            }
        }
    }
}
