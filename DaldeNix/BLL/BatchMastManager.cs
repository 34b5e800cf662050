/*
 * Business layer for salary batches. Listing, lookup, delete and progress calls go to one
 * data-access object built from the decrypted company code, and any exception is logged and turned
 * into null, 0, false or an error string. Save runs a chain of checks before it writes: field
 * formats, existing salary entries, live employee count, the license window, and duplicate code
 * and GUID. For a new batch it also seeds four salary-progress stages. ErrorMsg and retVal are
 * instance fields, so one manager keeps the last message and row count between calls.
 * AddUndefinedRecords fills missing leave, reimbursement or salary-structure records for a batch's
 * employees, and the remaining methods run repair utilities and write audit log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BO;
using SylaTec;
using SpineDBHelper;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using DraroTro.BLL.Leave;
using DraroTro.BLL.Reim;
using FarPoint.Mvc.Spread;

namespace DaldeNix.BLL
{
    public class BatchMastManager
    {
        public static string MODULENAME = "BatchMast";

        SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Type name resolved with Type.GetType in every catch block and handed to
        /// ExceptionHandler.ExceptionLog as the source of the error.
        /// </summary>
        const string MYNAMESPACE = "DraroTro.BLL.BankManager";
        /// <summary>
        /// Data-access object that every database call goes through; it is created in the
        /// constructor and replaced with a fresh instance at the start of each validation.
        /// </summary>
        DaldeNix.DAL.BatchMastDB objBatchMastDB = null;
        /// <summary>
        /// Last user-facing error message. Validate helpers fill it by ref, validation and
        /// AddUndefinedRecords overwrite it, and Save returns it when saving fails. It is public so
        /// callers can read it after methods that return only a bool or a list.
        /// </summary>
        public string ErrorMsg = "";
        string WarningMsg = "";
        /// <summary>
        /// Result of the last Save or Delete, read as an affected-row count: 1 or more means the
        /// database reported success.
        /// </summary>
        int retVal = 0;
        /// <summary>
        /// Company code in plain form, decrypted once in the constructor and passed to every
        /// data-access object this class creates.
        /// </summary>
        string mCompanyCode = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objSpineUserIdentity"></param>
        public BatchMastManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted; it is decrypted with a key obtained
            // from a GlobalFunctions constant, and the plain code is what the data-access
            // constructors receive.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // Built here so the read methods work on a fresh manager without going through Save or
            // ValidateData first.
            objBatchMastDB = new DaldeNix.DAL.BatchMastDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Returns the list of batches
        /// </summary>
        /// <returns></returns>
        public List<BatchMast> GetList(byte BatchFor = 0)
        {
            try
            {
                return objBatchMastDB.GetList(BatchFor);
            }
            catch (Exception ex)
            {
                // The exception is only logged; the caller gets null and must check for it before
                // using the list.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchMast list.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Returns the list of batches for the given month
        /// </summary>
        /// <returns></returns>
        public List<BatchMast> GetList(int mnth_year, byte BatchFor = 0)
        {
            try
            {
                // Same as the unfiltered overload but restricted to one mnth_year value; a failed
                // fetch also comes back as null.
                return objBatchMastDB.GetList(mnth_year, BatchFor);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchMast list.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Returns the BatchMast details for the given batch ID
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public BatchMast GetItem(int batchId, byte BatchFor = 0)
        {
            try
            {
                // Lookup by numeric batch id; null on any exception.
                return objBatchMastDB.GetItem(batchId, BatchFor);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchMast.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Returns the BatchMast details for the given batch GUID
        /// </summary>
        /// <param name="GU_BtachId"></param>
        /// <returns></returns>
        public BatchMast GetItem(string GU_BtachId, byte BatchFor = 0)
        {
            try
            {
                // Lookup by the batch GUID string, the identifier that ValidateData checks for
                // uniqueness on new batches.
                return objBatchMastDB.GetItem(GU_BtachId, BatchFor);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchMast.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }
        public BatchMast GetBatchCode(string BatchCode, int Mnth_year, byte BatchFor)
        {
            try
            {
                // Matches a batch by its code within one month and one batch kind, so the same
                // code in another month or kind is a different lookup; null on failure.
                return objBatchMastDB.GetBatchCode(BatchCode, Mnth_year, BatchFor);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchCode.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        public string Save(BatchMast obj, List<PageField> lstPageField)
        {

            try
            {
                int batchId = 0;
                // The saving user is stamped on the batch before validation, so the user id
                // travels with the object to the DB layer.
                obj.Userid = objSpineUserIdentity.UserId;
                // retVal is an instance field, so it is reset here; a failed validation then
                // leaves it at 0 rather than whatever value an earlier call on this manager set.
                retVal = 0;
                // When ValidateData fails it has already set ErrorMsg; no database write happens
                // and retVal stays 0, which sends control to the error branch below.
                if (ValidateData(obj, lstPageField))
                {
                    // Batchid is read before the save so the log below can tell a new batch (0)
                    // from an edit even if the DB layer assigns an id to obj.
                    batchId = obj.Batchid;
                    if (batchId == 0)
                    {
                        // A new batch starts with a fixed set of four progress stages.
                        // Earning/deduction and bank-or-cash calculation are marked Running;
                        // salary slip and bank statement are marked Yet_To_Start. Clearing first
                        // drops any stages the caller left on the object.
                        obj.lstSalaryProgress.Clear();

                        obj.lstSalaryProgress.Add(new SalaryProgress() { ProcessName = StrEnum.StringValueAttribute.GetStringValue(SalaryProcessName.EarningDeduction), ProcessStage = (int)SalaryProcessName.EarningDeduction, ProcessStatus = (byte)Progress_status.Running, UserId = objSpineUserIdentity.UserId });

                        obj.lstSalaryProgress.Add(new SalaryProgress() { ProcessName = StrEnum.StringValueAttribute.GetStringValue(SalaryProcessName.BankOrCashSalCal), ProcessStage = (int)SalaryProcessName.BankOrCashSalCal, ProcessStatus = (byte)Progress_status.Running, UserId = objSpineUserIdentity.UserId });

                        obj.lstSalaryProgress.Add(new SalaryProgress() { ProcessName = StrEnum.StringValueAttribute.GetStringValue(SalaryProcessName.SalarySlip), ProcessStage = (int)SalaryProcessName.SalarySlip, ProcessStatus = (byte)Progress_status.Yet_To_Start, UserId = objSpineUserIdentity.UserId });

                        obj.lstSalaryProgress.Add(new SalaryProgress() { ProcessName = StrEnum.StringValueAttribute.GetStringValue(SalaryProcessName.BankStatement), ProcessStage = (int)SalaryProcessName.BankStatement, ProcessStatus = (byte)Progress_status.Yet_To_Start, UserId = objSpineUserIdentity.UserId });
                    }

                    // Anything below 1 from the DB layer counts as a failed save.
                    retVal = objBatchMastDB.Save(obj);                 
                }

                if (retVal >= 1)
                {
                    // Logging happens only after a successful write. Its bool result is ignored,
                    // so a failed log entry does not fail the save.
                    AddLog(batchId == 0 ? UserLog.UserLogMode.NEW : UserLog.UserLogMode.EDIT, obj);
                    // An empty string is the success signal for the caller; any non-empty string
                    // is an error to show.
                    return "";
                }
                else
                {
                    // Prefers the message from validation. A write that returned 0 with no message
                    // set falls back to the generic save-error resource.
                    if (this.ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return this.ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save BatchMast.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        public string Delete(BatchMast obj)
        {
            try
            {
                // The whole object goes to the DB layer; a row count of 1 or more is treated as
                // success.
                retVal = objBatchMastDB.Delete(obj);
                if (retVal >= 1)
                {
                    // Only batches whose BatchFor equals the Employee value of SalaryStructureFor
                    // get an audit entry; other kinds are deleted without one.
                    if (obj.BatchFor == (byte)DraroTro.BO.Salary.SalaryStructure.SalaryStructureFor.Employee)
                    {
                        AddLog(UserLog.UserLogMode.DELETE, obj);
                    }
                    return "";
                }
                else
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete batchmast.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                return SylaTec.Properties.Resources.DeleteError;
            }
        }


        /// <summary>
        /// Validates the input object and returns the error message
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lstPageField"></param>
        /// <returns></returns>
        bool ValidateData(DraroTro.BO.Salary.BatchMast obj, List<PageField> lstPageField)
        {
            // The field checks form an else-if chain, so only the first failing one sets a
            // message. Each later block runs only while isValid is still true, so ErrorMsg ends up
            // holding the message of the first failed check.
            try
            {
                #region Initialization
                bool isValid = true;
                // Replaces the shared data-access field with a new instance built from the same
                // company code and identity; every later call on this manager, including the Save
                // that follows validation, uses this one.
                objBatchMastDB = new DaldeNix.DAL.BatchMastDB(mCompanyCode, objSpineUserIdentity);

                // When the caller passes no page fields, the captions for the batchmast page are
                // loaded so error messages can begin with the field's display name.
                if (lstPageField == null)
                {
                    PageFieldManager mgrPageField = new PageFieldManager(objSpineUserIdentity);
                    lstPageField = mgrPageField.GetList("batchmast", false, false);
                }
                #endregion

                #region GU_BatchId
                if (Validate.InputString(obj.GU_BatchId, ref ErrorMsg, true, false) == false)
                {
                    isValid = false;
                    // FieldCaption returns null when the field is not in the list, and
                    // concatenating null adds nothing, so the message then starts with the
                    // validator's own text.
                    ErrorMsg = FieldCaption(lstPageField, "GU_BatchId") + ErrorMsg;
                }

                #endregion

                #region BatchCode
                else if (objBatchMastDB.ValidateBatchCode(obj.BatchCode) == false)
                {
                    isValid = false;
                    // Unlike the neighbouring checks, this one replaces ErrorMsg outright instead
                    // of prefixing a message produced by a validator.
                    ErrorMsg = FieldCaption(lstPageField, "BatchCode") + " should not contain ><%/&\\ special characters.";
                }

                #endregion
                #region Date_of_process
                else if (Validate.InputDate(obj.Date_of_process, ref ErrorMsg, true) == false)
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "Date_of_process") + ErrorMsg;
                }

                #endregion

                #region Remark
                else if (Validate.InputString(obj.Remark, ref ErrorMsg, false, false, true, 50) == false)
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "Remark") + ErrorMsg;
                }
                #endregion
                #region BatchTrans
                else if (obj.lstBatchTrans == null || obj.lstBatchTrans.Count < 1)
                {
                    isValid = false;
                    ErrorMsg = "No employees found for this batch.";
                }
                else if (obj.lstBatchTrans.Count > 0)
                {
                    // Reads attendance-type salary entries for the batch's filters and month,
                    // asking for emp_code and emp_t_code, to find batch employees that already
                    // have salary entries for that month.
                    SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Atten, objSpineUserIdentity);
                    DataTable dtSalaryEntries = objSalaryStructureDB.GetList(obj.objStandardFilters, new List<string>() { "atten.emp_code", "emp_t_code", }, obj.mnth_year);
                    if (dtSalaryEntries != null)
                    {
                        // Rows whose emp_code parses to 0 or less are dropped; Val of a blank
                        // value gives 0, so blanks are dropped too. The Count guard comes first
                        // because CopyToDataTable throws on an empty sequence.
                        if (dtSalaryEntries.AsEnumerable().Where(a => Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(string.Concat(a["emp_code"]))) > 0).Count() > 0)
                        {
                            dtSalaryEntries = dtSalaryEntries.AsEnumerable().Where(a => Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(string.Concat(a["emp_code"]))) > 0).CopyToDataTable();

                            // Collects the emp_t_code of every row whose numeric emp_code belongs
                            // to a batch employee. For example, if the batch holds codes 5 and 9
                            // and entries exist for 9 and 12, only the row for 9 is reported.
                            List<string> lstEmpCode = dtSalaryEntries.AsEnumerable().Where(a => obj.lstBatchTrans.Any(b => b.objEmployee.emp_code == Convert.ToInt32(a["emp_code"]))).Select(c => Convert.ToString(c["emp_t_code"])).ToList();
                            if (lstEmpCode != null && lstEmpCode.Count > 0)
                            {
                                isValid = false;
                                ErrorMsg = "Salary already exists for emp code : " + CsharpHelper.ConvertToCommaSeperatedString(lstEmpCode) + ".";
                            }
                        }
                    }
                }
                #endregion
                if (isValid)
                {
                    DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                    byte? empStatus = null;
                    empStatus = obj.SettledEmp;
                    // SettledEmp is passed as the employee status. ValidateLiveEmpCount writes its
                    // own message into ErrorMsg through ref when it fails.
                    isValid = objEmployeeManager.ValidateLiveEmpCount(obj.mnth_year, ref ErrorMsg, false, empStatus);
                }

                #region Webpay subscription limit check
                if (isValid)
                {
                    SpineEssData.SpineEssData objSpineEssDataManager = new SpineEssData.SpineEssData();
                    // The license check uses the identity's UserKey. A valid key still rejects a
                    // batch whose mnth_year is numerically below the license's StartMnthYear,
                    // while an invalid key fails outright.
                    if (objSpineEssDataManager.ValidateWebPay(objSpineUserIdentity.UserKey))
                    {
                        if (obj.mnth_year < Convert.ToInt32(objSpineEssDataManager.StartMnthYear))
                        {
                            isValid = false;
                            ErrorMsg = "As per license subscription !! Not allowed to create batch older then month year " + objSpineEssDataManager.StartMnthYear + " ";
                        }
                    }
                    else
                    {
                        isValid = false;
                        ErrorMsg = "Invalid license key !!";
                    }
                }
                #endregion

                #region 0034469 System should allow to pass the duplicate salary batch code if ON from app setup
                if (isValid)
                {
                    AppSetUpManager objAppSetupManager = new AppSetUpManager(objSpineUserIdentity);
                    // The Process/DntAllowDupBatchCode setting is read as a number. A missing
                    // setting or value becomes "", Val gives 0, and the flag is false; "1" gives
                    // true. Only when it is true is the code looked up among existing batches,
                    // with obj.Batchid also passed to the lookup.
                    bool allowDuplBatchCode = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetupManager.GetItem("Process", "DntAllowDupBatchCode")?.SetupValue ?? ""));
                    if ((allowDuplBatchCode) && objBatchMastDB.IsBatchCodeExist(obj.BatchCode, obj.Batchid))
                    {
                        isValid = false;
                        ErrorMsg = "Batch Code " + obj.BatchCode + " already exist.";
                    }
                }
                #endregion

                // GUID uniqueness is checked only for new batches, where Batchid is 0.
                if (isValid && obj.Batchid == 0 && objBatchMastDB.IsGuidExist(obj.GU_BatchId))
                {
                    isValid = false;
                    ErrorMsg = "Batch already exist.";
                }

                return isValid;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for BatchMast.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                // Save sees this non-empty message and returns it instead of the generic save
                // error.
                this.ErrorMsg = " failed to validate!";
                return false;
            }
        }

        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            // Takes the first page field whose name matches exactly (case-sensitive); returns null
            // when none does.
            return lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault()?.FieldCaption;
        }

        #region Logging Methods
        /// <summary>
        /// Returns true only when the log manager reports an empty error string.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, BatchMast objBatchMast)
        {
            UserLog objUserLog = new UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = "Batch Master";
            objUserLog.ActionId = (byte)pAction;
            // Only NEW, EDIT, DELETE and VIEW produce a remark; any other mode is saved with
            // Remarks left unset.
            if (pAction == UserLog.UserLogMode.NEW)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new record added : " + objBatchMast.BatchCode;
            }
            else if (pAction == UserLog.UserLogMode.EDIT)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record edited : " + objBatchMast.BatchCode;
            }
            else if (pAction == UserLog.UserLogMode.DELETE)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted : " + objBatchMast.BatchCode;
            }
            else if (pAction == UserLog.UserLogMode.VIEW)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record viewed :" + objBatchMast.BatchCode;
            }
            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Logging Methods

        #region BatchTrans


        /// <summary>
        /// Returns the batch transactions for the given batch ID
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public List<BatchTrans> GetBatchTransList(int batchId)
        {
            try
            {
                // Rows of one batch, each tied to an employee; null on failure.
                return objBatchMastDB.GetBatchTransList(batchId);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchTrans list.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        public List<BatchTrans> GetEmployeeForNewBatch(StandardFilters objStandardFilters, BatchMast objBatchMast, int ShowEmployee, SpinePayFilters.EmpSettleType empSettleType, bool isSaasClient = false)
        {
            try
            {
                // Filters, target batch, ShowEmployee mode and settle type go straight to the DB
                // layer. Unlike the plain getters, a failure here also sets ErrorMsg.
                return objBatchMastDB.GetEmployeesForNewBatch(objStandardFilters, objBatchMast, ShowEmployee, empSettleType, isSaasClient);

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to fetch Employee for new Batch.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                this.ErrorMsg = " Failed to fetch Employee for new Batch";
                return null;
            }

        }

        public void GetFilterNames(BatchMast objBatchMast)
        {
            try
            {
                DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);

                #region Fieldlist
                // Maps each column requested from the employee query to the table it comes from;
                // grade, branch and dept feed the name strings built below.
                Dictionary<string, string> FieldList = new Dictionary<string, string>();
                FieldList.Add("emp_code", "empinfo");
                FieldList.Add("do_left", "empinfo");
                FieldList.Add("grade", "empgrade");
                FieldList.Add("branch", "empbranch");
                FieldList.Add("dept", "empdept");
                #endregion

                // Employees are fetched by the batch's id with no other filter.
                DataTable dtBatchTrans = objEmployeeManager.GetList(null, FieldList, objBatchMast.Batchid);

                // Duplicates are removed before joining, so three employees in two grades give a
                // string with two grade names.
                string strGradeName = CsharpHelper.ConvertToCommaSeperatedString(dtBatchTrans.AsEnumerable().Select(a => Convert.ToString(a["grade"])).Distinct().ToList());
                string strBranchName = CsharpHelper.ConvertToCommaSeperatedString(dtBatchTrans.AsEnumerable().Select(a => Convert.ToString(a["branch"])).Distinct().ToList());
                string strDepartmentName = CsharpHelper.ConvertToCommaSeperatedString(dtBatchTrans.AsEnumerable().Select(a => Convert.ToString(a["dept"])).Distinct().ToList());

                // The names are written into the batch's own filter object, so the caller reads
                // them from objBatchMast. On an exception nothing is returned and the error is
                // only logged.
                objBatchMast.objStandardFilters.GradeName = strGradeName;
                objBatchMast.objStandardFilters.BranchName = strBranchName;
                objBatchMast.objStandardFilters.DepartmentName = strDepartmentName;

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to GetFilterNames for ListBatch.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
            }
        }

        public int UpdateSalaryProgress(SalaryProgress obj)
        {
            // No try/catch here, so database errors reach the caller instead of being logged.
            return objBatchMastDB.UpdateSalaryProgress(obj);
        }

        /// <summary>
        /// Updates the salary progress by process name
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int UpdateSalaryProgressByName(SalaryProgress obj)
        {
            // Also unguarded: exceptions from the DB layer propagate to the caller.
            return objBatchMastDB.UpdateSalaryProgressTransByName(obj);
        }

        /// <summary>
        /// Adds undefined leave, reimbursement or salary structure records for the batch employees
        /// </summary>
        /// <param name="FpSpread1"></param>
        /// <param name="lstBatchTrans"></param>
        /// <param name="objStandardFilters"></param>
        /// <param name="mnth_year"></param>
        /// <param name="ShowEmployee"></param>
        /// <returns></returns>
        public bool AddUndefinedRecords(FpSpread FpSpread1, List<BatchTrans> lstBatchTrans, StandardFilters objStandardFilters, int mnth_year, int ShowEmployee)
        {
            // Stays true when ShowEmployee is not 1, 2 or 3, because none of the branches below
            // then runs. The method has no try/catch, so failures from the managers it calls reach
            // the caller.
            bool returnValue = true;
            // The year number derived here is passed to the leave and reimbursement updates along
            // with mnth_year.
            int year_no = CommonFunctions.GetYearFromMnthYear(mnth_year);

            List<int> grade_ids = lstBatchTrans.Select(a => a.objEmployee.GradeId).Distinct().ToList();
            List<int> emp_codes = lstBatchTrans.Select(a => a.objEmployee.emp_code).Distinct().ToList();

            // The caller's filter object is overwritten with the batch's distinct grade ids and
            // employee codes. This limits every update below to the batch's employees, and the
            // caller sees the changed filters afterwards.
            objStandardFilters.GradeID = CsharpHelper.ConvertToCommaSeperatedString(grade_ids);
            objStandardFilters.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(emp_codes);

            DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
            // Full employee records for those filters; mode 3 uses them to find each batch
            // employee's record by emp_code.
            List<Employee> lstEmployee = objEmployeeManager.GetList(objStandardFilters);


            if (ShowEmployee == 1)
            {
                LeaveMasterManager objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
                int updated_count = 0, inserted_count = 0;

                // Mode 1: leave master rows are updated or inserted from the standard leave setup
                // for the year. The counts are filled by ref, and any error lands in ErrorMsg.
                returnValue = objLeaveMasterManager.UpdateFrmStdLeaveMaster(objStandardFilters, year_no, ref ErrorMsg, ref updated_count, ref inserted_count, false, mnth_year);

            }
            else if (ShowEmployee == 2)
            {
                ReimMasterManager objReimMasterManager = new ReimMasterManager(objSpineUserIdentity);

                // Mode 2: reimbursement values are refreshed for the year. ErrorMsg is copied from
                // the reimbursement manager whatever the result, so it may be empty on success.
                returnValue = objReimMasterManager.UpdateReimValues(objStandardFilters, year_no, null, mnth_year, false);
                ErrorMsg = objReimMasterManager.ErrorMsg;
            }
            else if (ShowEmployee == 3)
            {
                int gradeId = 0;

                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.LumpSum, objSpineUserIdentity);
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.LumpSum, objSpineUserIdentity);


                #region Variable Declaration
                // These values go by ref into the salary-structure calls and are not reset per
                // employee. Whatever one employee's fill leaves in them is the starting value for
                // the next employee.
                string monthOrDaily = "M", OldMonDaily = "";
                double? CostToComp = null;
                int OldAuthenticate = 0;
                int? AnnualCTC = null;
                #endregion

                List<SalaryColumn> lstSalaryColumn = null;



                // Employees are walked in grade order. Salary columns are fetched whenever the
                // employee's grade differs from gradeId; if none come back, the employee is
                // reported and skipped.
                foreach (BatchTrans batchTrans in lstBatchTrans.OrderBy(a => a.objEmployee.GradeId))
                {
                    lstSalaryColumn = null;
                    if (gradeId != batchTrans.objEmployee.GradeId)
                    {
                        lstSalaryColumn = objSalaryColumnManager.GetList(batchTrans.objEmployee.GradeId);
                    }

                    if (lstSalaryColumn != null)
                    {
                        SalaryStructure objSalaryStructure = new SalaryStructure();

                        objSalaryStructure.objEmployee = lstEmployee.Where(a => a.emp_code == batchTrans.objEmployee.emp_code).FirstOrDefault();
                        objSalaryStructure.month_daily = "M";

                        bool IsAuthicatedEmployee = false;
                        // The spread is first filled with the employee's structure, which sets
                        // monthOrDaily, AnnualCTC and CostToComp by ref. It is then saved from the
                        // same spread as a single-employee save.
                        bool returnTmp = objSalaryStructureManager.salaryStructureSpreadFill(FpSpread1, objSalaryStructure.objEmployee.emp_code, ref AnnualCTC, ref CostToComp, ref monthOrDaily, out IsAuthicatedEmployee, false);
                        int temp = objSalaryStructureManager.SaveSalaryStructure(FpSpread1, Convert.ToInt32(batchTrans.objEmployee.emp_code), monthOrDaily, AnnualCTC, ref OldAuthenticate, ref OldMonDaily, false, "Single", false);
                        // A negative save result stops the whole loop, so later employees are not
                        // processed.
                        if (temp < 0)
                        {
                            ErrorMsg = "Failed to add salary structure for " + batchTrans.objEmployee.emp_name;
                            returnValue = false;
                            break;
                        }
                    }
                    else
                    {
                        // A missing salary head does not stop the loop. Later employees are still
                        // processed, but returnValue stays false, and ErrorMsg holds this message
                        // unless a later failure overwrites it.
                        this.ErrorMsg = "Salary Head is not defined for " + batchTrans.objEmployee.emp_name + ".";
                        returnValue = false;
                    }
                }
            }
            return returnValue;
        }

        #endregion

        /// <summary>
        /// Returns the month year of the given batch for arrear calculation
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="to_mnth_year"></param>
        /// <returns></returns>
        public int GetBatchMnthYearForArrear(int batchId, ref int to_mnth_year)
        {
            try
            {
                // The DB layer returns the batch's month-year and fills to_mnth_year by ref. On
                // failure 0 is returned and to_mnth_year is not reset here.
                return objBatchMastDB.GetBatchMnthYearForArrear(batchId, ref to_mnth_year);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetBatchMnthYearForArrear.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return 0;
            }
        }


        /// <summary>
        /// Returns the month year of the given batches
        /// </summary>
        /// <param name="batchIds"></param>
        /// <param name="to_mnth_year"></param>
        /// <returns></returns>
        public int GetMultiBatchMnthYear(string batchIds, ref int to_mnth_year)
        {
            try
            {
                // batchIds is a single string handed to the DB layer unchanged; failures return 0,
                // as in GetBatchMnthYearForArrear.
                return objBatchMastDB.GetMultiBatchMnthYear(batchIds, ref to_mnth_year);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetBatchMnthYearForArrear.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return 0;
            }
        }

        /// <summary>
        /// Update date of join of the employee who are not joined
        /// </summary>
        /// <param name="mnth_year"></param>
        public void UpdateJoinDateOfNotJoinedEmployee(int mnth_year)
        {
            try
            {
                SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
                SpinePayCommon.DAL.AppSetUpDB objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // The window starts the day after the salary month's DtTo1. If the Masters setup
                // has ConfirmMonths above 0, the window ends that many months later; otherwise a
                // ConfirmDays above 0 adds days; with neither, start and end are the same day. For
                // example, ConfirmMonths "0" and ConfirmDays "45" give start plus 45 days.
                SalaryMonth objSalaryMonth = objSalaryMonthManager.GetItem(mnth_year);

                DateTime dtTo = objSalaryMonth.DtTo1;
                DateTime DtFrm = dtTo.AddDays(1);
                DateTime dtTo1 = DtFrm;

                // If the Masters setup list is null, no confirmation period is applied and dtTo1
                // stays equal to DtFrm.
                List<SpinePayCommon.BO.AppSetUp> lst = objAppSetUpDB.GetList("Masters");

                if (lst != null)
                {
                    string ConfirmMonths = AppSetUpManager.GetSetupValue(lst, "ConfirmMonths");
                    string ConfirmDays = AppSetUpManager.GetSetupValue(lst, "ConfirmDays");
                    if (Microsoft.VisualBasic.Conversion.Val(ConfirmMonths ?? "") > 0)
                    {
                        dtTo1 = DtFrm.AddMonths(Convert.ToInt32(ConfirmMonths));
                    }
                    else if (Microsoft.VisualBasic.Conversion.Val(ConfirmDays ?? "") > 0)
                    {
                        dtTo1 = DtFrm.AddDays(Convert.ToInt32(ConfirmDays));
                    }
                }

                // The DB layer receives the window start, the window end and the original month
                // end.
                objBatchMastDB.UpdateJoinDateOfNotJoinedEmployee(DtFrm, dtTo1, dtTo);

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot UpdateJoinDateOfNotJoinedEmployee", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
            }
        }

        public bool CheckBatchAccessRight(string GU_BatchId)
        {
            try
            {
                // Any error during the check returns false, so a failure means no access rather
                // than access.
                return objBatchMastDB.CheckBatchAccessRight(GU_BatchId);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot CheckBatchAccessRight", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                return false;
            }
        }

        #region Mantis-34826 : Add new utility
        public List<BatchMast> GetStuckBatchList(int mnth_year)
        {
            try
            {
                // Batches of the month that the DB layer reports as stuck; null on failure.
                return objBatchMastDB.GetStuckBatchList(mnth_year);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch BatchMast list.", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                return null;
            }
        }

        public bool RunSalaryBatchStuckUtility(int monthYear, string batchCode, ref string ErrMsg)
        {
            try
            {
                // Input and data checks run before anything is changed; their message comes back
                // through ErrMsg.
                if (!ValidateRunSalaryBatchStuckUtility(monthYear, batchCode, ref ErrMsg))
                {
                    return false;
                }

                // The DB layer performs the repair and may set ErrMsg itself.
                return objBatchMastDB.RunSalaryBatchStuckUtility(monthYear, batchCode, ref ErrMsg);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot RunUtility", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                ErrMsg = "Error in execution of this utility : salary batch gets stuck at the Salary Slip Save stage.";

                return false;
            }
        }

        private bool ValidateRunSalaryBatchStuckUtility(int monthYear, string batchCode, ref string errMsg)
        {
            // Checks run in order: a month-year of 0 or less, then a blank code, then no stuck
            // transaction rows for that month and code. The first failure sets errMsg and stops.
            if (monthYear <= 0)
            {
                errMsg = "Please select a valid Month and Year.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(batchCode))
            {
                errMsg = "Please select a valid Batch Code.";
                return false;
            }

            if (!objBatchMastDB.IsBatchStuckTransRecordExists(monthYear, batchCode))
            {
                errMsg = "No employees found under the Batch Code to delete.";
                return false;
            }

            return true;
        }
        #endregion Mantis-34826 : Add new utility

        #region Version 7.0.2.6 -> Bug fix for mantis 34922 (Utility for employee is not reflected in the Salary Register & Slip)
        public bool RunEmployeeSalarySlipNotReflectedUtility(int monthYear, ref string ErrMsg)
        {
            try
            {
                // Runs the database repair for one month; on an exception the caller gets a fixed
                // message through ErrMsg and false.
                return objBatchMastDB.RunEmployeeSalarySlipNotReflectedUtility(monthYear, ref ErrMsg);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot RunEmployeeUtility", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);

                ErrMsg = "Error in execution of this utility : employee is not reflected in the Salary Register or Salary Slip.";

                return false;
            }
        }
        #endregion Bug fix for mantis 34922 (Utility for employee is not reflected in the Salary Register & Slip)

        #region Version 7.0.2.6 -> Bug fix for mantis 34750 (Delete Loan processing utility)
        public bool SaveLog(int monthYear, int utilityType, string batchCode)
        {
            try
            {
                // Writes the utilities' audit entry directly through UserLogDB rather than
                // UserLogManager. It records the user's IP address, and ActionId is always DELETE.
                SpinePayCommon.BO.UserLog objUserLog = null;
                SpinePayCommon.DAL.UserLogDB objUserLogDB = new SpinePayCommon.DAL.UserLogDB(mCompanyCode);

                objUserLog = new SpinePayCommon.BO.UserLog();
           
                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.EntryTime = System.DateTime.Now;
                objUserLog.ModuleId = "Batch Process";
                objUserLog.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.DELETE;
                objUserLog.IPAddress = objSpineUserIdentity.IPAddress;
                
                    // A non-blank batchCode is parsed with Convert.ToInt32 and used as the batch
                    // id in GetItem, and the remark quotes the stored BatchCode. A non-numeric
                    // value throws, which the catch turns into false. A blank value writes the
                    // salary-register remark instead.
                    if (!string.IsNullOrWhiteSpace(batchCode))
                    {
                        BatchMast objBatchMast = objBatchMastDB.GetItem(Convert.ToInt32(batchCode));
                        objUserLog.Remarks = " Utility executed for Month - Year : " + CommonFunctions.GetMonthYearName(monthYear, "MMM")
                            + " and Batch Code: " + objBatchMast.BatchCode
                            + " due to salary batch being stuck at the Save Salary Slip  stage.";
                    }
                    else
                    {
                        objUserLog.Remarks = " Utility executed for Month - Year : " + CommonFunctions.GetMonthYearName(monthYear, "MMM") + "  due to employees are not reflected in the Salary Register or Salary Slip.";
                    }

                // The result of Save is not checked; true only means no exception was thrown.
                objUserLogDB.Save(objUserLog);
                return true;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save log for delete loan processing", ex, MethodBase, ExceptionHandler.ExceptionType.BLL);
                return false;
            }
        }
        #endregion Delete Loan Processing
    }
}
