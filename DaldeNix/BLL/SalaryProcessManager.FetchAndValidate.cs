/*
 * Fills a spreadsheet grid with at-pay salary values, checks whether a batch exists, runs the
 * configured fetch-and-validate steps for a salary batch, checks employee loans, and imports
 * attendance from an uploaded delimited file. FetechAndValidate reads the sub-process setup,
 * checks the preconditions, then runs each handler in setup order and stops at the first one that
 * returns false. Handlers report failure through the shared ErrorMsg, which FetechAndValidate
 * prefixes with the process name and writes to the error file. Several methods assign shared
 * data-access fields per call, and every method works against mCompanyCode and
 * objSpineUserIdentity.
 */
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BLL;
using DraroTro.DAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using SpinePayCommon.BO.Helpers;
using FarPoint.Mvc.Spread;
using System.Web.UI.WebControls;
using DaldeNix.BO;
using SylaTec;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Fills each eligible grid row from the employee's at-pay salary structure, writing only
        /// into salary columns. A row is skipped when it is locked or when its column 1 employee id
        /// is in lstInProcess. A locked first column skips every row. On an exception the error is
        /// logged and ErrorMsg is set, and rows already filled keep their values. Both paths return
        /// the same FpSpread1 instance, so callers must check ErrorMsg to detect failure.
        /// </summary>
        public FpSpread FillAtPaySalaryValues(FpSpread FpSpread1, DraroTro.BO.StandardFilters objStandardFilters, int mnth_year, int batchId, List<int> lstInProcess = null)
        {
            try
            {
                // Replaces the shared column-manager field on every call, so it always reflects
                // this caller's identity.
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);

                // The AtPay pay type decides which salary structures the per-row lookup below
                // returns.
                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.AtPay, objSpineUserIdentity);

                List<object> objParams_Col = new List<object>();
                // The column list fetched with the Normal parameter is narrowed later to the
                // columns whose override_type is Force. Those Force columns are never overwritten
                // in the grid.
                objParams_Col.Add(SalaryColumn.enDontOverride.Normal);
                List<SalaryColumn> objSalaryColumnsDontOverride = objSalaryColumnManager.GetList(CsharpHelper.ConvertToListInt(objStandardFilters.GradeID), objParams_Col);

                List<SalaryColumn> objSalaryColumns = objSalaryColumnManager.GetColCodesAndNamesForSpread(objStandardFilters, new List<object> { SalaryColumn.SalaryColumnType.Basic, SalaryColumn.SalaryColumnType.additional }, batchId);
                // Only columns with payroll_type 1 are kept. The null-conditional leaves a null
                // result as null.
                objSalaryColumns = objSalaryColumns?.Where(a => a.payroll_type == 1).ToList();

                for (int row = 0; row < FpSpread1.Rows.Count; row++)
                {
                    if (FpSpread1.ActiveSheetView.Rows[row].Locked == true || FpSpread1.ActiveSheetView.Columns[0].Locked == true)
                        continue;

                    // Column 1 holds the employee id. It is used both for this in-process check
                    // and for the structure lookup below.
                    if (lstInProcess != null && lstInProcess.Count > 0 &&
                        lstInProcess.Exists(a => a == SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1)))
                        continue;

                    // Takes the first structure returned for the employee. When none is found, the
                    // row is left unchanged.
                    SalaryStructure objSalaryStructure = objSalaryStructureManager.GetList(objStandardFilters, SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1), 0, 0, 0, false, "", 0)?.FirstOrDefault();
                    if (objSalaryStructure != null)
                    {
                        // Builds the list of protected column codes. If no override rules came
                        // back, objColList is null and every matching column is overwritten.
                        List<string> objColList = objSalaryColumnsDontOverride?.Where(a => a.override_type == (int)SalaryColumn.enDontOverride.Force).Select(a => a.column_code).ToList();

                        int iSalColSize = objSalaryColumns.Count;
                        // Scanning starts at column index 8, so earlier columns are never written.
                        for (int col = 8; col < FpSpread1.ActiveSheetView.ColumnCount; col++)
                        {
                            //set salary header columns
                            var col_code = SpreadFunctions.GetColumnHeaderTag(FpSpread1, col);
                            // The header tag must equal a filtered column code; columns with any
                            // other tag keep their current values.
                            if (objSalaryColumns.Exists(a => a.column_code == col_code))
                            {
                                //if no dontoverride scenario present, override the value
                                if (objColList != null)
                                {
                                    if (!objColList.Exists(a => a == col_code))
                                    {
                                        // The value is read by reflection from the SalaryStructure
                                        // property whose name is the column code. If no such
                                        // property exists, GetProperty returns null, the call
                                        // throws, and filling stops for all remaining rows.
                                        FpSpread1.ActiveSheetView.Cells[row, col].Value = objSalaryStructure.GetType().GetProperty(col_code).GetValue(objSalaryStructure, null);
                                    }
                                }
                                else
                                {
                                    FpSpread1.ActiveSheetView.Cells[row, col].Value = objSalaryStructure.GetType().GetProperty(col_code).GetValue(objSalaryStructure, null);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Resolves MYNAMESPACE to a type, which is passed to the exception log as the
                // caller.
                Type objCallerType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.FillSalaryStructureValuesError, ex, objCallerType, ExceptionHandler.ExceptionType.DBException);
                ErrorMsg = SylaTec.Properties.Resources.FillSalaryStructureValuesError;
            }
            return FpSpread1;
        }

        /// <summary>
        /// Creates a fresh SalaryProcessDB for the current company and returns the database answer
        /// unchanged. There is no catch, so exceptions reach the caller.
        /// </summary>
        public bool CheckBatchAlreadyExist(string GU_BatchId)
        {
            objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
            return objSalaryProcessDB.CheckBatchAlreadyExists(GU_BatchId);
        }

        /// <summary>
        /// Runs every configured sub-process for the batch and returns true only when the setup
        /// exists and each step succeeds. A missing attendance file or API URL returns false at
        /// once, before any step runs; that early return skips the user log and the batch save.
        /// When the loop finishes, a non-empty ErrorMsg writes an error entry to the user log. An
        /// empty ErrorMsg instead marks the batch as validated.
        /// </summary>
        public bool FetechAndValidate(DraroTro.BO.Salary.BatchMast objBatchMast, int mnth_year, string ErrorLogFilePath, string sErrorLogFileName,
                                            DraroTro.BO.FileUploder objFileUploder)
        {
            try
            {
                // Holds the result of the most recent sub-process, so after the loop it reflects
                // the last step that ran.
                bool bValidate = true;
                var objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // The Process/SubProcess setup row lists which sub-processes run and in what
                // order.
                var appSetValueProcess = objAppSetUpDB.GetItem("Process", "SubProcess");
                var objBatchManager = new BatchMastManager(objSpineUserIdentity);
                List<BatchTrans> objBatchTransLIst = objBatchManager.GetBatchTransList(objBatchMast.Batchid);
                string sMessage = "";
                if (appSetValueProcess != null)
                {
                    if (!string.IsNullOrEmpty(appSetValueProcess.SetupValue))
                    {
                        // Sub-process ids are parsed from the setup value. The order of this list
                        // is the order of execution.
                        List<int> lstProcessId = SylaTec.CsharpHelper.ConvertToListInt(appSetValueProcess.SetupValue);
                        if (lstProcessId.Exists(a => a.Equals(1)))//attendance from textFile
                        {
                            // The root path and file name are joined by plain concatenation, so
                            // the root path must already end with its separator.
                            if (!System.IO.File.Exists(objFileUploder.RootUploadPath + objFileUploder.savedFileName))
                            {
                                ErrorMsg = "Please upload the attendance file.";
                                SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                                return false;
                            }
                        }
                        // The D_CLENCH id requires an attendance API URL. This is checked up front
                        // so the run never starts without one.
                        if (lstProcessId.Exists(a => a.Equals(D_CLENCH)))
                        {
                            SpinePayCommon.BO.Helpers.APIConfig obAttAPI = GetAPIDetailsForAttendance();
                            if (string.IsNullOrEmpty(obAttAPI.URL))
                            {
                                ErrorMsg = "Please add API url for the attendance";
                                SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                                return false;
                            }
                        }

                        // Maps each id to its SubProcess entry, keeping setup order. A repeated id
                        // runs twice, and an id missing from SubProcessList adds a null entry.
                        List<DraroTro.BO.Salary.SubProcess> processes = new List<DraroTro.BO.Salary.SubProcess>();
                        foreach (int pId in lstProcessId)
                        {
                            processes.Add(
                                SubProcessList().Where(a => a.Id == pId).FirstOrDefault<DraroTro.BO.Salary.SubProcess>());

                        }
                        // Counts the sub-processes that completed successfully.
                        int iCtr = 0;
                        foreach (DraroTro.BO.Salary.SubProcess process in processes)
                        {
                            // Each branch calls one handler that returns true on success. On
                            // failure, the handler is expected to leave its reason in ErrorMsg.
                            if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AttFromTextFile)
                            {
                                bValidate = UploadAttendanceFromTextFile(mnth_year, objFileUploder, objBatchMast);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.MonthlySummary)
                            {
                                bValidate = UploadFromMonthlySummary(objBatchMast, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.PaidHolidays)
                            {
                                // The same routine serves both branches: true computes paid
                                // holidays, false computes weekly offs.
                                bValidate = CalPaidHolidaysWklyOff(true, objBatchMast.Batchid, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.WklyOffs)
                            {
                                bValidate = CalPaidHolidaysWklyOff(false, objBatchMast.Batchid, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.OPExpense)
                            {
                                bValidate = UploadExpense(objBatchMast.Batchid, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.Reimbursements)
                            {
                                // The same upload serves both branches: false handles
                                // reimbursements, true handles other allowances.
                                bValidate = UploadReimbursements(false, objBatchMast, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.OtherAllowances)
                            {
                                bValidate = UploadReimbursements(true, objBatchMast, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AbsentValToCL)
                            {
                                bValidate = ApplyLeaveRule(objBatchMast, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AbsentValToWeeklyOff)
                            {
                                bValidate = UpdateAbsentToCL(objBatchMast, mnth_year);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AdjustLeaveBalance)
                            {
                                bValidate = UploadLeaveAdjustment(mnth_year, objBatchMast);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AdjustLeaveEnch)
                            {
                                bValidate = UpdateLeaveEnch(mnth_year, objBatchMast);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.MonthlyOTSummary)
                            {
                                bValidate = UpdateMonthlyOTSummary(mnth_year, objBatchMast);
                            }
                            else if (process.Id == (int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AttFromAPI)
                            {
                                bValidate = UploadAttendanceFromAPI(mnth_year, objBatchMast);
                            }
                            else if (process.Id == ((int)SpinePayCommon.Properties.ConstantsAppSettings.SubProcess.AttFromSQLDorriNo))
                            {
                                bValidate = UploadAttendanceFromSQL(mnth_year, objBatchMast);
                            }
                            else
                            {
                                // An id with no handler fails the run. Its message becomes, for
                                // example, "'Name' is not defined." once the prefix below is
                                // added.
                                bValidate = false;
                                ErrorMsg = "is not defined.";
                            }

                            // The first failure stops the loop, so later sub-processes never run.
                            // For example, a handler message "failed to execute." from process "X"
                            // is logged as "'X' failed to execute.".
                            if (!bValidate)
                            {
                                ErrorMsg = "'" + process.ProcessName + "' "+ ErrorMsg;
                                SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                                break;
                            }
                            iCtr++;
                        }
                    }
                    else
                    {
                        // An empty setup value is treated the same as a missing setup row.
                        bValidate = false;
                        ErrorMsg = "Sub Process setup is not defined";
                        SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                    }
                }
                else
                {
                    bValidate = false;
                    ErrorMsg = "Sub Process setup is not defined";
                    SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                }
                // This branch is chosen by ErrorMsg, not bValidate. Any message left in ErrorMsg
                // sends control to the error log and skips marking the batch.
                if (ErrorMsg != string.Empty)
                {
                    var objUserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);
                    var objUserLog = new SpinePayCommon.BO.UserLog();
                    // The log entry is filed under the page header looked up for "month".
                    objUserLog.ModuleId = objUserPageManager.GetPageHeader("month");
                    objUserLog.Remarks = ErrorMsg;
                    objUserLog.ActionId = (byte)SpinePayCommon.Properties.ConstantsAppSettings.LogType.Error;
                    this.AddLog(objUserLog);

                }
                else
                {
                    //save validation
                    objBatchMast.Emp_codes = "Y";
                    // Persists the "Y" flag for the batch, recording that fetch and validation
                    // completed without a message.
                    var manager = new DaldeNix.DAL.BatchMastDB(mCompanyCode, objSpineUserIdentity);
                    manager.SaveBatchEmpCode(objBatchMast.Batchid, objBatchMast.Emp_codes);
                }
                return bValidate;
            }
            catch (Exception ex)
            {
                // On an unexpected exception, the method logs it, writes a generic message to the
                // error file, and returns false without writing a user-log entry.
                Type objCallerType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to fetch and validate.", ex, objCallerType, ExceptionHandler.ExceptionType.DBException);
                ErrorMsg = "Some error occurred while fetching and validating.";
                SylaTec.ExceptionHandler.LogErrorInFile(ErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                return false;
            }
        }

        /// <summary>
        /// Delegates the loan check to SalaryAtPayDB, passing the error-file path and name down.
        /// Because an exception also returns false, false covers both "no loan" and "check failed".
        /// </summary>
        public bool CheckEmployeeHavingLoan(int mnth, int year, int batchId, string filePath, string fileName)
        {
            try
            {
                objSalaryAtPayDB = new DaldeNix.DAL.SalaryAtPayDB(mCompanyCode);
                bool result = false;
                result = objSalaryAtPayDB.CheckEmployeeHavingLoan(mnth, year, batchId, filePath, fileName);
                return result;
            }
            catch (Exception ex)
            {
                Type objCallerType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to check is employee having loan or not", ex, objCallerType, ExceptionHandler.ExceptionType.DBException);
                return false;
            }
        }

        /// <summary>
        /// Imports attendance figures for the batch from the uploaded file and saves one record per
        /// employee line. The first line is a header that must split into 16 fields; each data line
        /// gives an employee code followed by 15 numbers. The method stops at the first bad line
        /// with ErrorMsg set, and lines already saved stay saved.
        /// </summary>
        private bool UploadAttendanceFromTextFile(int mnth_year, DraroTro.BO.FileUploder objFileUploder, DraroTro.BO.Salary.BatchMast objBatchMast)
        {
            string DirectoryPath = objFileUploder.RootUploadPath,
                objFileName = objFileUploder.savedFileName;
            try
            {
                // Splits the combined month-year value into separate month and year numbers.
                int mnth = SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year), year = SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year);
                var spMandatoryDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);
                // Loads the salary month record; its tot_day is the day total that each line's
                // figures are checked against.
                DraroTro.BO.Salary.SalaryMonth spMandatory = spMandatoryDB.GetItem(Convert.ToByte(mnth), year);

                var objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                var objGradeManager = new DraroTro.BLL.GradeManager(objSpineUserIdentity);
                var lstGrades = objGradeManager.GetList();
                DraroTro.BO.Salary.SalaryStructure objSalaryStructure = null;
                var objSalStructDB = new DaldeNix.DAL.SalaryStructureDB(SalaryStructure.SalaryPayType.AtPayRollUploader, objSpineUserIdentity);
                // Loads all salary structures for the batch once. Each line then looks up its
                // employee in this list.
                var objTotalList = objSalStructDB.GetList(null, 0, 0, 0, objBatchMast.Batchid,
                    false, "", (int)SpinePayCommon.BO.AuthenChecker.ActionCode.Select, "N");
                var objListSalaryStructure = objTotalList.Where(a => a.objBatch.Batchid == objBatchMast.Batchid).ToList();
                var appSetup = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);

                var tot_day = spMandatory.tot_day;

                using (StreamReader srtxt = new StreamReader(DirectoryPath + objFileName))
                {
                    char delimiter = '\0';
                    // A name containing ".txt" anywhere selects tab separation; every other name
                    // is read as comma-separated.
                    if (objFileName.Contains(".txt"))
                        delimiter = '\t';
                    else
                        delimiter = ',';
                    var headerColumns = srtxt.ReadLine();
                    var headerColumnsArray = SylaTec.CommonFunctions.SplitData(headerColumns, delimiter);
                    // Only the header's field count is checked; its column names are never
                    // compared.
                    if (headerColumnsArray.Length != 16)
                    {
                        ErrorMsg = "invalid no of columns in uploaded file.";
                        return false;
                    }
                    if (!srtxt.EndOfStream)
                    {
                        // Data lines are numbered from 1, without counting the header, and this
                        // number appears in every line-level message.
                        int iLine = 1;
                        while (!srtxt.EndOfStream)
                        {
                            string sr = srtxt.ReadLine();
                            string[] rowtxt = SylaTec.CommonFunctions.SplitData(sr, delimiter);
                            // Only lines with exactly 16 fields are parsed.
                            if ((rowtxt.Length) == 16)
                            {
                                try
                                {
                                    if (rowtxt[0] != "")//emp_code
                                    {
                                        DraroTro.BO.Employee objEmployee = null;
                                        // The first field is the employee code. It must match an
                                        // existing employee before the batch list is searched.
                                        objEmployee = objEmployeeManager.GetItem(rowtxt[0]);

                                        if (objEmployee != null)
                                        {
                                            objSalaryStructure = new DraroTro.BO.Salary.SalaryStructure();
                                            // The employee must also appear among the batch
                                            // structures. Employees outside this batch are
                                            // rejected with their line number.
                                            objSalaryStructure = objTotalList.Where(x => x.objEmployee.emp_code == objEmployee.emp_code).FirstOrDefault();
                                            if (objSalaryStructure != null)
                                            {
                                                Dictionary<string, object> jsonData = new Dictionary<string, object>();

                                                // Field order is: code, pay days, sick, privilege,
                                                // casual, comp accrued, comp used, other leave,
                                                // weekly off, paid holiday, leave without pay,
                                                // absent, OT hours, then three shift values. Empty
                                                // fields count as 0. Non-numeric text throws and is
                                                // caught below.
                                                double PAY_DAYS = string.IsNullOrEmpty(rowtxt[1]) ? 0 : Convert.ToDouble(rowtxt[1]);
                                                double SK_LEAVE = string.IsNullOrEmpty(rowtxt[2]) ? 0 : Convert.ToDouble(rowtxt[2]);
                                                double PRIV_LEAVE = string.IsNullOrEmpty(rowtxt[3]) ? 0 : Convert.ToDouble(rowtxt[3]);
                                                double CAS_LEAVE = string.IsNullOrEmpty(rowtxt[4]) ? 0 : Convert.ToDouble(rowtxt[4]);
                                                double COMP_LEAVE_ACCRUED = string.IsNullOrEmpty(rowtxt[5]) ? 0 : Convert.ToDouble(rowtxt[5]);
                                                double COMP_LEAVE_ENJOY = string.IsNullOrEmpty(rowtxt[6]) ? 0 : Convert.ToDouble(rowtxt[6]);
                                                double OTHLEAVE = string.IsNullOrEmpty(rowtxt[7]) ? 0 : Convert.ToDouble(rowtxt[7]);
                                                double WKLY_OFF = string.IsNullOrEmpty(rowtxt[8]) ? 0 : Convert.ToDouble(rowtxt[8]);
                                                double PAID_HOLIDAY = string.IsNullOrEmpty(rowtxt[9]) ? 0 : Convert.ToDouble(rowtxt[9]);
                                                double LEAVE_WO_PAY = string.IsNullOrEmpty(rowtxt[10]) ? 0 : Convert.ToDouble(rowtxt[10]);
                                                double DAY_ABSENT = string.IsNullOrEmpty(rowtxt[11]) ? 0 : Convert.ToDouble(rowtxt[11]);
                                                double OT_HOURS = string.IsNullOrEmpty(rowtxt[12]) ? 0 : Convert.ToDouble(rowtxt[12]);
                                                double WO_WORKED = string.IsNullOrEmpty(rowtxt[13]) ? 0 : Convert.ToDouble(rowtxt[13]);
                                                double PH_WORKED = string.IsNullOrEmpty(rowtxt[14]) ? 0 : Convert.ToDouble(rowtxt[14]);
                                                double TRAVEL = string.IsNullOrEmpty(rowtxt[15]) ? 0 : Convert.ToDouble(rowtxt[15]);

                                                // Keys must match the names Save expects. Pay days
                                                // are not stored directly; they only affect hr_rate
                                                // below.
                                                jsonData.Add("sk_leave", SK_LEAVE);
                                                jsonData.Add("priv_leave", PRIV_LEAVE);
                                                jsonData.Add("cas_leave", CAS_LEAVE);
                                                jsonData.Add("compen_leave_accrued", COMP_LEAVE_ACCRUED);
                                                jsonData.Add("compen_leave_enjoy", COMP_LEAVE_ENJOY);
                                                jsonData.Add("OthLeave", OTHLEAVE);
                                                jsonData.Add("wkly_off", WKLY_OFF);
                                                jsonData.Add("paid_holiday", PAID_HOLIDAY);
                                                jsonData.Add("leave_wo_pay", LEAVE_WO_PAY);
                                                jsonData.Add("day_absent", DAY_ABSENT);
                                                jsonData.Add("ot_hours", OT_HOURS);
                                                // Fields 13 to 15 are stored under the shift_1 to
                                                // shift_3 keys.
                                                jsonData.Add("shift_1", WO_WORKED);
                                                jsonData.Add("shift_2", PH_WORKED);
                                                jsonData.Add("shift_3", TRAVEL);

                                                // hr_rate carries a day correction and is only added
                                                // when a condition below holds. For example, tot_day
                                                // 30 with 28 pay days, 4 weekly offs and 1 holiday
                                                // gives a sum of 33 > 30, so hr_rate = 30 − 33 = −3.
                                                double hr_rate = 0;
                                                //-------override Pay Days
                                                if ((PAY_DAYS + WKLY_OFF + PAID_HOLIDAY) > tot_day)
                                                {
                                                    hr_rate = tot_day - (PAY_DAYS + WKLY_OFF + PAID_HOLIDAY);
                                                    jsonData.Add("hr_rate", hr_rate);
                                                }
                                                else if ((PAY_DAYS - tot_day - WKLY_OFF - PAID_HOLIDAY - DAY_ABSENT - LEAVE_WO_PAY) > 0)
                                                {
                                                    // This branch is reached only when the first
                                                    // condition fails. It stores the negated excess of
                                                    // pay days over tot_day plus the other day counts.
                                                    hr_rate = (PAY_DAYS - tot_day - WKLY_OFF - PAID_HOLIDAY - DAY_ABSENT - LEAVE_WO_PAY) * -1;
                                                    jsonData.Add("hr_rate", hr_rate);
                                                }
                                                //-------
                                                var objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(SalaryStructure.SalaryPayType.AtPayRollUploader, objSpineUserIdentity);
                                                // Each valid line is saved on its own. A negative
                                                // result stops the import at this employee.
                                                var fnResult = objSalaryStructureDB.Save(jsonData, mnth_year, objEmployee.emp_code, "");
                                                if (fnResult < 0)
                                                {
                                                    // The message names the month by passing the "MMM"
                                                    // format to GetMonthYearName.
                                                    ErrorMsg = "failed to execute for employee code: " + rowtxt[0] + " for Month-Year: " + SylaTec.CommonFunctions.GetMonthYearName(mnth_year, "MMM") + ".";
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                ErrorMsg = string.Format("no such employee code: '{0}' exists in this batch, at line no.{1}.", rowtxt[0], iLine);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            ErrorMsg = string.Format("no such employee code: '{0}' exists, at line no.{1}.", rowtxt[0], iLine);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        //check if all the other values are empty or not
                                        if (!(rowtxt.ToList().Where(a => string.IsNullOrEmpty(a)).ToList().Count == rowtxt.Length))
                                        {
                                            ErrorMsg = string.Format("No employee code present, at line no.{0}.", iLine);
                                            return false;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any error while parsing or saving a line is logged and
                                    // reported as an invalid file, which ends the import.
                                    Type objCallerType = System.Type.GetType(MYNAMESPACE);
                                    SylaTec.ExceptionHandler.ExceptionLog("failed to execute UploadAttendanceFromTextFile.", ex, objCallerType, ExceptionHandler.ExceptionType.DBException);
                                    ErrorMsg = "invalid file uploaded.";
                                    return false;
                                }
                            }
                            else if (rowtxt[0] != "")
                            {
                                ErrorMsg = string.Format("some data is missing at line no. {0}", iLine);
                                return false;
                            }
                            iLine++;
                        }
                    }
                }

                // Reached once every line has been read without error, including a file that
                // contains only the header.
                return true;
            }
            catch (Exception ex)
            {
                // Errors outside the per-line handling, such as opening the file or loading the
                // month record, end up here.
                Type objCallerType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("failed to execute UploadAttendanceFromTextFile.", ex, objCallerType, ExceptionHandler.ExceptionType.DBException);
                ErrorMsg = "failed to execute.";
                return false;
            }
        }
    }
}
