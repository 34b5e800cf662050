/*
 * Manages employee loan requests and the monthly loan process for one company. It saves batches of
 * requests, locks loan baskets, and lists, deletes and validates single requests, writing user-log
 * entries for saves and locks. The constructor decrypts the caller's company code once, and the
 * data-access objects are built with that code, so an instance is bound to one company and user.
 * Batch saving stamps each request with a process date worked out from the salary month and the
 * loan app settings, then hands the loan numbers to lock to the loan process layer. Methods report
 * failure by returning a message string or null instead of throwing, and exceptions go to the
 * shared exception log.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using System.Linq;
using SpinePayCommon.DAL;
using System.Data;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;

using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BO.Salary;
using DraroTro.DAL.Loan;
using DraroTro.BO.Loan;
using DaldeNix.DAL;


namespace DraroTro.BLL.Loan
{
    /// <summary>
    /// Contains the business logic relating to EmpRequest master.
    /// </summary>
    public class EmpRequestManager
    {
        /// <summary>
        /// Looked up with System.Type.GetType in every catch block and passed to the exception log
        /// along with the message.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.EmpRequestManager";

        private EmpRequestDB objEmpRequestDB = null;

        SpineUserIdentity objSpineUserIdentity = null;
        List<EmpRequest> lstEmpRequest = null;

        SalaryMonthDB objSalaryMonthDB = null;

        /// <summary>
        /// Holds the message of the first failed check from ValidateData. The single-record Save
        /// returns it when nothing was saved, and falls back to the generic save error when it is
        /// empty.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Shared between Delete and the single-record Save, which resets it to 0 before use.
        /// </summary>
        int retVal = 0;

        private string mCompanyCode = string.Empty;
        private string remark = string.Empty;
        BudgetDB objBudgetDB = null;
        List<SpinePayCommon.BO.PageField> lstPageField = null;
        public bool IsImport = false;
        public EmpRequestManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted. The decrypted value keys every DB
            // object this instance creates.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objEmpRequestDB = new EmpRequestDB(mCompanyCode);
        }

        /// <summary>
        /// Save method for Loan Process
        /// </summary>
        /// <param name="lstEmpRequest"></param>
        /// <param name="lstLockLoanBasket"></param>
        /// <param name="mnth_year"></param>
        /// <returns></returns>
        public string Save(List<EmpRequest> lstEmpRequest, List<int> lstLockLoanBasket, int mnth_year)
        {
            // Runs the loan process for one salary month in two stages. First each request is
            // saved with one shared process date and logged. Then, when loan numbers to lock are
            // given, they are locked in one call and one log entry is written per loan. The first
            // failed request save returns the generic save error, and requests saved before it
            // stay saved.
            try
            {
                int count = 0;
                DateTime dtForProcess = new DateTime();
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(mnth_year);
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);

                objBudgetDB = new BudgetDB(mCompanyCode);
                lstPageField = objBudgetDB.GetFieldCaption();
                string emp_name = FieldCaption(lstPageField, "emp_name");

                List<SpinePayCommon.BO.AppSetUp> lstAppSetup = objAppSetUpManager.GetList("Loan", false);
                // Val turns a missing or non-numeric setting into 0, so "1" gives 1 and an absent
                // LoanProcessDate gives 0, which selects the month-end branch below.
                int pSetUpLoanProcDate = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(lstAppSetup?.Where(x => x.SetupType == "LoanProcessDate").Select(y => y.SetupValue).FirstOrDefault() ?? ""));
                // Read here only to pass it through to LockLoanBasket.
                int pDontDeductInt = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(lstAppSetup?.Where(x => x.SetupType == "DontDeductInterest").Select(y => y.SetupValue).FirstOrDefault() ?? ""));
                if (pSetUpLoanProcDate == 1)
                {
                    // A process date of MinValue means none is stored for the month. The fallback
                    // is the month's start date plus 28 days, so day 1 becomes day 29.
                    dtForProcess = objSalaryMonth.ProcessDT == DateTime.MinValue
                                    ? (CommonFunctions.GetStartDateOfMonth(mnth_year).AddDays(28))
                                    : objSalaryMonth.ProcessDT;
                }
                else
                {

                    // Any LoanProcessDate value other than 1 uses the last date of the salary
                    // month.
                    dtForProcess = CommonFunctions.GetLastDateOfMonth(objSalaryMonth.mnth_year);
                }

                LoanProcessDB objLoanProcessDB = new LoanProcessDB(mCompanyCode, objSpineUserIdentity);
                List<LoanTransaction> lstLoanData = objLoanProcessDB.GetLoanBasketList(null, mnth_year, -1, 0, "");
                // Only loan-adjustment rows are kept. They feed LockLoanBasket and the remark
                // lookup for each locked loan, and the list is null when the basket query returned
                // null.
                List<LoanTransaction> lstLoanAdj = lstLoanData?.Where(a => a.EntryType == StrEnum.StringValueAttribute.GetStringValue(EntryType.LoanAdjustment)).ToList();
                if (lstEmpRequest != null)
                {
                    foreach (EmpRequest objEmpRequest in lstEmpRequest)
                    {
                        // A null narration is stored as an empty string.
                        objEmpRequest.Narration = objEmpRequest.Narration == null ? "" : objEmpRequest.Narration;

                        // Each request's own date is overwritten, so every request in the batch is
                        // saved with the same process date.
                        objEmpRequest.RequestDt = dtForProcess;
                        count = objEmpRequestDB.Save(objEmpRequest);
                        // A negative result from the DB save means failure, and the loop stops
                        // here without saving later requests.
                        if (count < 0)
                        {
                            return SylaTec.Properties.Resources.SaveError;
                        }

                        remark = string.Format("{0} - {1}, Loan No.- {2}, Date- {3}, Month-Year- {4}"
                                , emp_name
                                , objEmpRequest.emp_name
                                , objEmpRequest.loan_no
                                , CommonFunctions.FormatDate(objEmpRequest.RequestDt, CommonFunctions.dateFormatNo)
                                , objEmpRequest.mnth_year);
                        // Requests with entry type "E" came through the single-record Save, which
                        // sets that type. They are logged under the EmpRequest page header instead
                        // of the LoanProcess module name.
                        AddLog(SpinePayCommon.BO.UserLog.UserLogMode.New, remark, "LoanProcess", false,
                            objEmpRequest.EntryType == "E" ? true : false, objEmpRequest.EntryType == "E" ? "EmpRequest" : "");

                    }
                }
                // Reset so the lock result below is not confused with the last request save.
                count = 0;
                if (lstLockLoanBasket != null)
                {
                    LoanTransaction dt;
                    // The locks are logged only after this single call reports success. A negative
                    // count returns a failure message and no lock entries are written.
                    count = objLoanProcessDB.LockLoanBasket(lstLoanAdj, lstLockLoanBasket, dtForProcess, objSpineUserIdentity.UserId, mnth_year, pDontDeductInt);
                    if (count < 0)
                    {
                        return "Failed to lock Loan Process.";
                    }
                    else
                    {
                        foreach (var loanNo in lstLockLoanBasket)
                        {
                            // Each locked loan number is looked up among the adjustment rows to
                            // build its remark, so a locked loan with no adjustment row gives
                            // null, and the remark then leaves those fields blank.
                            dt = lstLoanAdj?.Where(x => x.Loan_No == loanNo).ToList().FirstOrDefault();
                            remark = string.Format(" locked for {0} - {1}, Loan No.- {2}, Month-Year- {3}"
                                            , emp_name
                                            , dt?.objEmployee?.emp_name
                                            , loanNo
                                            , dt?.loan_mnth_year);
                            // pIsLock routes AddLog to the branch that prefixes the remark with
                            // the module name only.
                            AddLog(SpinePayCommon.BO.UserLog.UserLogMode.New, remark, "LoanProcess", pIsLock: true);
                        }
                    }


                }

                return string.Empty;




            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to get loan data for processing.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Saves new or edited requests without running the process. Only requests whose Processed
        /// flag is "N" are saved, and others are skipped without a message. RequestID is read
        /// before the save, so a request sent with ID 0 is logged as New and any other as Edit. The
        /// first failed save returns the generic save error.
        /// </summary>
        public string Save(List<EmpRequest> lstEmpRequest, int mnth_year)
        {
            try
            {
                int retVal = 0;
                int RequestID = 0;

                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                if (lstEmpRequest != null)
                {

                    // Field captions are loaded only when there is a list to save.
                    objBudgetDB = new BudgetDB(mCompanyCode);
                    lstPageField = objBudgetDB.GetFieldCaption();
                    string emp_name = FieldCaption(lstPageField, "emp_name");

                    foreach (EmpRequest objEmpRequest in lstEmpRequest)
                    {
                        RequestID = objEmpRequest.RequestID;

                        if (objEmpRequest.Processed == "N")
                        {
                            objEmpRequest.Narration = objEmpRequest.Narration == null ? "" : objEmpRequest.Narration;
                            retVal = objEmpRequestDB.Save(objEmpRequest);
                            if (retVal < 0)
                            {
                                return SylaTec.Properties.Resources.SaveError;
                            }

                            remark = string.Format("{0} - {1}, Loan No.- {2}, Date- {3}, Month-Year - {4}, amount - {5}, interest - {6} "
                                                , emp_name
                                                , objEmpRequest.emp_name
                                                , objEmpRequest.loan_no
                                                , CommonFunctions.FormatDate(objEmpRequest.RequestDt, CommonFunctions.dateFormatNo)
                                                , objEmpRequest.mnth_year
                                                , objEmpRequest.Amount, objEmpRequest.IntAmt);

                            AddLog((RequestID == 0) ? SpinePayCommon.BO.UserLog.UserLogMode.New : SpinePayCommon.BO.UserLog.UserLogMode.Edit, remark, "EmpRequest");
                        }

                    }
                }


                return string.Empty;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to save loan request for processing.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Get List Loan Process
        /// </summary>
        /// <returns></returns>
        public List<EmpRequest> GetList(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity,
            int mnth_year, string LoanType)
        {
            try
            {
                // Returns the month's requests filtered by the caller's filters, using the salary
                // month's DtTo1 as the date argument. On an exception the result is null instead
                // of an empty list.
                lstEmpRequest = new List<EmpRequest>();

                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(mnth_year);
                lstEmpRequest = objEmpRequestDB.GetList(objStandardFilters, objSpineUserIdentity, objSalaryMonth.DtTo1, mnth_year, LoanType, true, 0);
                return lstEmpRequest;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to get EmpRequest for processing.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return null;
            }
        }

        /// <summary>
        /// Delete Emp Request
        /// </summary>
        /// <returns></returns>
        public string Delete(EmpRequest objEmpRequest)
        {
            try
            {
                // Success needs at least one affected row; zero rows returns the reference error.
                // No user-log entry is written for deletes.
                retVal = objEmpRequestDB.Delete(objEmpRequest.RequestID, 0);
                if (retVal >= 1)
                    return string.Empty;
                else
                    return SylaTec.Properties.Resources.DeleteRefError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete loan adjustment.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// AddLog
        /// </summary>
        /// <param name="pAction"></param>
        /// <param name="pRemark"></param>
        /// <param name="pTabName"></param>

        public bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, string pRemark,
            string pTabName, bool pIsLock = false, bool IsLoanAdjEntry = false, string LoanAdjModuleName = "")
        {
            // Builds and saves one user-log row and returns true only when UserLogManager.Save
            // returns an empty string. New or BulkUpdate without a lock gives a "new record added"
            // remark, headed by the LoanAdjModuleName page when IsLoanAdjEntry is set. Edit and
            // Delete get their own wording, and New with a lock gives the module name, a space and
            // the remark. BulkUpdate with a lock, or any other mode, leaves Remarks unset.
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);

            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            // Looked up on every call, even when IsLoanAdjEntry is false and the value is not
            // used.
            string fieldName = userpageDB.GetPageHeader(LoanAdjModuleName);
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = userpageDB.GetPageHeader(pTabName);
            objUserLog.ActionId = (byte)pAction;
            if ((pAction == SpinePayCommon.BO.UserLog.UserLogMode.New || pAction == SpinePayCommon.BO.UserLog.UserLogMode.BulkUpdate) && !pIsLock)
                objUserLog.Remarks = (!IsLoanAdjEntry ? objUserLog.ModuleId : fieldName) + " new record added : " + pRemark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit)
                objUserLog.Remarks = objUserLog.ModuleId + " record edited : " + pRemark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted : " + pRemark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.New && pIsLock)
                objUserLog.Remarks = objUserLog.ModuleId + " " + pRemark;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string FieldCaption(List<SpinePayCommon.BO.PageField> lstPageField, string FieldName)
        {
            // Passes an empty string as the third argument to the shared caption lookup.
            return SpinePayCommon.BLL.PageFieldManager.FieldCaption(lstPageField, FieldName, "");
        }

        public static string MODULENAME = "EmpRequest";



        /// <summary>
        /// Save method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Save(EmpRequest obj)
        {

            // Saves one request entered by hand. It tags the request with entry type "E", rejects
            // it when the salary month of RequestDt is locked, validates it, saves it and logs it
            // as BulkUpdate. When validation fails, retVal stays 0 and the method returns
            // ErrorMsg.
            try
            {
                // retVal is an instance field, so it is cleared to keep an earlier call's result
                // from counting as success.
                retVal = 0;
                SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                LoanMasterManager objEmpLoanManager = new LoanMasterManager(objSpineUserIdentity);
                List<SpinePayCommon.BO.PageField> LstPageField = objPageFieldManager.GetList("EmpRequest", false, false);
                obj.EntryType = "E";

                DaldeNix.DAL.SalaryMonthDB mnDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);
                // The lock check uses the month derived from RequestDt, not the mnth_year on the
                // object.
                if (mnDB.GetItem(CommonFunctions.MonthYear(obj.RequestDt)).lock_st == "Y")
                {
                    return "Month is locked";
                }

                // ValidateData also sets mnth_year and emp_code on obj, so it must run before the
                // DB save.
                if (ValidateData(LstPageField, obj))
                    retVal = objEmpRequestDB.Save(obj);

                if (retVal >= 1)
                {
                    EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                    // The employee is read only to put emp_t_code into the log remark.
                    DraroTro.BO.Employee pEmployee = objEmployeeManager.GetEmpMasterItem(obj.emp_code);
                    string remark = string.Format("{0} - {1},{2}- {3}, {4} - {5}"
                                       , FieldCaption(LstPageField, "emp_t_code")
                                       , pEmployee.emp_t_code
                                       , FieldCaption(LstPageField, "loan_no")
                                       , obj.loan_no
                                       , FieldCaption(LstPageField, "mnth_year")
                                       , obj.mnth_year);
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.BulkUpdate, remark, "EmpRequest");
                    return string.Empty;
                }
                else
                {
                    if (ErrorMsg == string.Empty) return SylaTec.Properties.Resources.SaveError;
                    else
                        return ErrorMsg;
                }



            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save Loan Adjustment master", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Validate data
        /// </summary>
        /// <param name="lstPageField"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool ValidateData(List<SpinePayCommon.BO.PageField> lstPageField, EmpRequest obj)
        {
            // The checks run in a fixed order and stop at the first failure, so ErrorMsg holds a
            // single message prefixed with the failing field's caption. Before checking, mnth_year
            // is recomputed from RequestDt, and emp_code is copied from the loan master when the
            // loan exists.
            try
            {
                bool Isvalid = true;
                obj.mnth_year = CommonFunctions.MonthYear(obj.RequestDt);
                LoanMasterManager objEmpLoanManager = new LoanMasterManager(objSpineUserIdentity);
                LoanMaster objLoanNo = objEmpLoanManager.GetItem(obj.loan_no);

                // Fetches any request already on record for this loan and month. It is used by the
                // last check to refuse months that are processed or locked.
                EmpRequest objEmpRequest = GetLoanEmpRequest(obj.mnth_year, obj.loan_no);
                if (objLoanNo != null)
                    obj.emp_code = objLoanNo.emp_code;


                if (!SylaTec.Validate.InputDate(Convert.ToDateTime(obj.RequestDt), ref ErrorMsg, true, false, default(DateTime), default(DateTime)))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} {1}", FieldCaption(lstPageField, "RequestDt"), ErrorMsg);
                }
                else if (!SylaTec.Validate.InputInteger(obj.loan_no, ref ErrorMsg, true, false, 0, 0))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} {1}", FieldCaption(lstPageField, "loan_no"), ErrorMsg);
                }
                else if (objLoanNo == null)
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("Invalid {0}", FieldCaption(lstPageField, "loan_no"));
                }
                else if (!SylaTec.Validate.InputInteger(obj.mnth_year, ref ErrorMsg, true, false, 0, 0))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} {1}", FieldCaption(lstPageField, "mnth_year"), ErrorMsg);
                }
                else if (obj.IntAmt == 0 && obj.Amount == 0)
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("Either {0} or {1} should be present", FieldCaption(lstPageField, "IntAmt"), FieldCaption(lstPageField, "Amount"));
                }
                else if (objEmpRequest.Processed == "Y" || objEmpRequest.Locked == 1)
                {
                    Isvalid = false;
                    ErrorMsg = $"Loan processing has already been completed for Loan No. {obj.loan_no} for the month of {CommonFunctions.GetMonthYearName(obj.mnth_year, "MMM")}";
                }


                return Isvalid;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Validate!", ex, objType, ExceptionHandler.ExceptionType.Major);
                // On an exception ErrorMsg gets a fixed text, so Save returns it instead of the
                // generic save error.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }
        /// <summary>
        /// Finds the request for one loan in a month. It filters current employees between the
        /// salary month's DtFrom1 and DtTo1 and takes the first match, giving null when nothing
        /// matches or an exception occurs.
        /// </summary>
        public EmpRequest GetLoanEmpRequest(int mnth_year, int loan_no)
        {
            try
            {
                EmpRequest objEmpRequest = new EmpRequest();

                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                EmpRequestManager objLoanProcessManager = new EmpRequestManager(objSpineUserIdentity);
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(mnth_year);
                StandardFilters objStandardFilters = new StandardFilters();
                objStandardFilters.EmpFromDate = objSalaryMonth.DtFrom1;
                objStandardFilters.EmpToDate = objSalaryMonth.DtTo1;
                objStandardFilters.EmployeeStatus = "Current";
                objEmpRequest = objEmpRequestDB.GetList(objStandardFilters, objSpineUserIdentity, objSalaryMonth.DtTo1, mnth_year, "", true, loan_no).FirstOrDefault();
                return objEmpRequest;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to get EmpRequest for processing.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return null;
            }
        }

    }


}
