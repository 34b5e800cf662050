/*
 * Manages salary month records for payroll. It validates, saves, deletes and reads months through
 * a SalaryMonthDB instance that the constructor picks, and writes a user activity log entry after
 * each successful change. Save runs ValidateData, reads the stored row for change remarks when the
 * month already exists, and then writes the row. When the month is opened for salary processing,
 * Save also locks earlier unlocked months through SaveLockUnlockMonth. The retVal and ErrorMsg
 * fields are shared by Save, ValidateData, Delete, SaveLockUnlockMonth and LockUnlockMonth, so one
 * instance carries their values from call to call.
 */
using System;

using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using SylaTec;
using DraroTro.BO;
using System.Collections.Generic;
using System.Linq;

namespace DaldeNix.BLL
{
    /// <summary>
    /// This class contains business logic for SalaryMonth master,
    /// some Extra methods are SaveLockUnlockMonth(), LockUnlockMonth()
    /// which lock and unlock salary month for processing
    /// </summary>
    public class SalaryMonthManager
    {
        #region -- Class Level Properties --

        /// <summary>
        /// Report visibility setting true act TAX Report as interim report
        /// false Actual Report
        /// </summary>
        public bool genrateTaxforHRMS { get; set; } = false;

        // Variables for Class Setup
        private SpineUserIdentity objSpineUserIdentity;
        private string provider = string.Empty;
        private int dbType = 0;//0=Sql Server; 1=oracle; 2=oledb; 3=odbc

        /// <summary>
        /// Passed to Type.GetType in each catch block, so that ExceptionHandler.ExceptionLog
        /// receives a type along with the message.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.SalaryMonthManager";

        // To Reference all DB Methods
        private DAL.SalaryMonthDB objSalaryMonthDB = null;

        // To Maintain All Error Messages
        private string ErrorMsg = "";
        /// <summary>
        /// Holds the last data layer result. Save, Delete, SaveLockUnlockMonth and LockUnlockMonth
        /// treat a value of 1 or more as success, and Delete also checks for -2.
        /// </summary>
        private int retVal = 0;
        /// <summary>
        /// Holds the company code decrypted by the identity constructor. SalaryMonthDB uses it, and
        /// so does every UserPageDB created for log entries. It stays empty when the provider
        /// constructor is used.
        /// </summary>
        private string mCompanyCode = string.Empty;

        /// <summary>
        /// It accepts the company code as parameter from web to decide which DataBase is to be used
        /// It then instantiates SalaryMonth Data Access Layer with the selected DataBase and 
        /// then initializes SalaryMonth Bussiness Logic Layer with user Identity object.
        /// </summary>
        /// <param name="objSpineUserIdentity">Current User Identity</param>
        public SalaryMonthManager(SpineUserIdentity objSpineUserIdentity)
        {
            // The identity is stored first because the encrypted company code comes from it, and
            // the logging methods later read UserId from it.
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Decrypts the identity's company code with a key from GlobalFunctions.getHashKey. The
            // plain value then chooses the database for SalaryMonthDB here and for UserPageDB in
            // the logging methods.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);

            objSalaryMonthDB = new DAL.SalaryMonthDB(mCompanyCode);
        }
        /// <summary>
        /// This Constructor to be called from any other presentation layers only since it accepts Provider and dbType 
        /// as parameters. It then instantiates SalaryMonth DataAccess layer with desired Provider and passes 
        /// it to the Data base alongwith the current User Identity Object
        /// </summary>
        /// <param name="provider">Provider can be any connection string value</param>
        /// <param name="objSpineUserIdentity">Current User Identity</param>
        /// <param name="dbType">0=Sql Server; 1=oracle; 2=oledb; 3=odbc</param>
        public SalaryMonthManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // This path takes a provider and dbType, and passes the provider to SalaryMonthDB.
            this.provider = provider;
            this.dbType = dbType;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Only this constructor sets genrateTaxforHRMS to true. The identity constructor keeps
            // the default of false.
            genrateTaxforHRMS = true;

            // mCompanyCode is not assigned on this path, so the log methods create UserPageDB with
            // an empty company code.
            objSalaryMonthDB = new DAL.SalaryMonthDB(provider, dbType);
        }
        #endregion

        /// <summary>
        /// Performs Insert, Update of the supplied object
        /// Returns empty string if operation is successful,otherwise returns corresponding error message.
        /// </summary>
        /// <param name="obj">object of SalaryMonth</param>
        /// <param name="isEdit">Whether editng or not</param>
        /// <returns>Success/failure message</returns>
        public string Save(SalaryMonth obj, bool isEdit, List<PageField> lstPageField)
        {
            // Set from the database rather than from isEdit. It decides whether change remarks are
            // gathered and whether the entry is logged as Added or as Edited.
            bool isMonthExist = false;
            List<string> logRemarks;

            try
            {
                logRemarks = new List<string>();
                // Reset on every call, so failed validation leaves retVal at 0. Save then takes
                // the error path instead of reusing a success from an earlier call on this
                // instance.
                retVal = 0;
                if (ValidateData(obj, isEdit, lstPageField))
                {
                    // Checked before objSalaryMonthDB.Save, so the answer describes the row as it
                    // stood before this write.
                    isMonthExist = objSalaryMonthDB.IsMonthExist(obj.mnth, obj.year);
                   
                    // SetLogRemarks must run before the write because it reads the stored row to
                    // compare old values with obj. After the save those old values can no longer
                    // be read.
                    if (isMonthExist == true)
                        SetLogRemarks(obj, lstPageField, ref logRemarks);
                    retVal = objSalaryMonthDB.Save(obj);
                }

                // retVal is a class field shared with other methods on the same instance.
                // It is reset at the start of this call and set from the database when validation passes.
                if (retVal >= 1)
                {
                    if(obj.status == 1)
                    {
                        // Opening a month for salary processing (status 1) locks every earlier
                        // month still marked "N". mnth_year from CommonFunctions.MonthYear is
                        // compared with "<", so months are ordered by that packed value. The
                        // null-conditional keeps a null list from throwing.
                        List<SalaryMonth> objList = objSalaryMonthDB.GetList(false)?.Where(a => a.mnth_year < CommonFunctions.MonthYear(obj.year, obj.mnth) && a.lock_st == "N").ToList();
                        if (objList != null)
                        {
                            // The earlier months are marked locked in memory first, then
                            // SaveLockUnlockMonth validates, writes and logs them one by one. It
                            // overwrites retVal, and its returned message is not checked here.
                            objList.ForEach(a => a.lock_st = "Y");
                            SaveLockUnlockMonth(objList);
                        }
                        
                    }
                    // The log entry is written only after a successful save. A month that already
                    // existed is logged as Edited even when isEdit was false.
                    AddLog(isMonthExist == true ? UserLog.UserLogMode.Edited : UserLog.UserLogMode.Added, obj);
                    // Remarks exist only for an existing row whose fields changed, and
                    // AddChangeSetLogs writes one log entry per remark.
                    if (isMonthExist == true && logRemarks != null && logRemarks.Count > 0)
                        AddChangeSetLogs(UserLog.UserLogMode.Edited, obj, logRemarks);
                    return "";
                }

                // Reached when validation failed or the database write returned less than 1.
                // ErrorMsg carries the field message built by ValidateData, and the SaveError
                // resource is used when ErrorMsg is empty.
                if (ErrorMsg == string.Empty)
                    return SylaTec.Properties.Resources.SaveError;
                return ErrorMsg;
            }
            catch (Exception ex)
            {
                // Exceptions from the existence check, the write, the locking of earlier months or
                // logging end here. The caller gets a fixed text instead of ErrorMsg.
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save SalaryMonth master.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return "Record not saved.";
            }
        }
        private void SetLogRemarks(SalaryMonth obj, List<PageField> lstPageField, ref List<string> logRemarks)
        {
            SalaryMonth objSalaryMonthOld = null;
            // Reads the stored row by month and year. Save calls this only after IsMonthExist
            // returned true, so a stored row is expected.
            objSalaryMonthOld = objSalaryMonthDB.GetItem(obj.mnth, obj.year);
            if (obj.tot_day != objSalaryMonthOld.tot_day)
            {
                // Numeric fields are formatted by string.Format. For example, tot_day going from
                // 30 to 31 gives "<caption> changed from 30 to 31", and a caption that
                // FieldCaption cannot find formats as empty text.
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "tot_day"), objSalaryMonthOld.tot_day, obj.tot_day));
            }
            if (obj.paidholiday != objSalaryMonthOld.paidholiday)
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "paidholiday"), objSalaryMonthOld.paidholiday, obj.paidholiday));
            if (obj.wkly_off != objSalaryMonthOld.wkly_off)
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "wkly_off"), objSalaryMonthOld.wkly_off, obj.wkly_off));
            if (obj.da != objSalaryMonthOld.da)
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "da"), objSalaryMonthOld.da, obj.da));
            if (obj.plb != objSalaryMonthOld.plb)
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "plb"), objSalaryMonthOld.plb, obj.plb));
            if (obj.cri != objSalaryMonthOld.cri)
                logRemarks.Add(string.Format("{0} changed from {1} to {2}", FieldCaption(lstPageField, "cri"), objSalaryMonthOld.cri, obj.cri));
            // Date fields are rendered through CommonFunctions.FormatDate with an empty format
            // argument before being placed in the remark.
            if (obj.ProcessDT != objSalaryMonthOld.ProcessDT)
                logRemarks.Add(FieldCaption(lstPageField, "ProcessDT") + " changed from " + CommonFunctions.FormatDate(objSalaryMonthOld.ProcessDT, string.Empty) + " to " + CommonFunctions.FormatDate(obj.ProcessDT, string.Empty));
            if (obj.DTFrom != objSalaryMonthOld.DTFrom)
                logRemarks.Add(FieldCaption(lstPageField, "DTFrom") + " changed from " + CommonFunctions.FormatDate(objSalaryMonthOld.DTFrom, string.Empty) + " to " + CommonFunctions.FormatDate(obj.DTFrom, string.Empty));
            if (obj.DTto != objSalaryMonthOld.DTto)
                logRemarks.Add(FieldCaption(lstPageField, "DTto") + " changed from " + CommonFunctions.FormatDate(objSalaryMonthOld.DTto, string.Empty) + " to " + CommonFunctions.FormatDate(obj.DTto, string.Empty));
            if (obj.DtFrom1 != objSalaryMonthOld.DtFrom1)
                logRemarks.Add(" " + FieldCaption(lstPageField, "DtFrom1") + " changed from " + CommonFunctions.FormatDate(objSalaryMonthOld.DtFrom1, string.Empty) + " to " + CommonFunctions.FormatDate(obj.DtFrom1, string.Empty));
            if (obj.DtTo1 != objSalaryMonthOld.DtTo1)
                logRemarks.Add(" " + FieldCaption(lstPageField, "DtTo1") + " changed from " + CommonFunctions.FormatDate(objSalaryMonthOld.DtTo1, string.Empty) + " to " + CommonFunctions.FormatDate(obj.DtTo1, string.Empty));
            // A status of 0 reads "Open for Attendance only" and any other value reads "Open for
            // Salary Process". A change from 0 to 1 therefore gives "... changed from Open for
            // Attendance only to Open for Salary Process".
            if (obj.status != objSalaryMonthOld.status)
                logRemarks.Add(" " + FieldCaption(lstPageField, "status") + " changed from " + (objSalaryMonthOld.status == 0 ? "Open for Attendance only" : "Open for Salary Process") + " to " + (obj.status == 0 ? "Open for Attendance only" : "Open for Salary Process"));

            // The overtime period dates are compared only when SpinePayFilters.UAE_Version is set.
            // Both are nullable, and a missing value is written as "blank".
            if (SpineDBHelper.SpinePayFilters.UAE_Version)
            {
                if (obj.OTFromDate != objSalaryMonthOld.OTFromDate)
                    logRemarks.Add(" " + FieldCaption(lstPageField, "OTFromDate")
                        + " changed from " + (objSalaryMonthOld.OTFromDate.HasValue ? CommonFunctions.FormatDate(objSalaryMonthOld.OTFromDate.Value, string.Empty) : "blank")
                        + " to " + (obj.OTFromDate.HasValue ? CommonFunctions.FormatDate(obj.OTFromDate.Value, string.Empty) : "blank"));

                if (obj.OTToDate != objSalaryMonthOld.OTToDate)
                    logRemarks.Add(" " + FieldCaption(lstPageField, "OTToDate")
                        + " changed from " + (objSalaryMonthOld.OTToDate.HasValue ? CommonFunctions.FormatDate(objSalaryMonthOld.OTToDate.Value, string.Empty) : "blank")
                        + " to " + (obj.OTToDate.HasValue ? CommonFunctions.FormatDate(obj.OTToDate.Value, string.Empty) : "blank"));
            }
        }
        /// <summary>
        /// Performs Delete on the supplied object
        /// Returns empty string if operation is successful,otherwise returns corresponding error message.
        /// </summary>
        /// <param name="obj">object of SalaryMonth</param>
        /// <returns>Success/failure message</returns>
        public string Delete(SalaryMonth obj)
        {
            try
            {
                // The data layer receives the user identity as well. No validation runs before a
                // delete.
                retVal = objSalaryMonthDB.Delete(obj, objSpineUserIdentity);
                // A result of 1 or more is logged as Deleted and returns an empty string, -2
                // returns the DeleteRefError resource, and any other value returns DeleteError.
                if (retVal >= 1)
                {
                    AddLog(UserLog.UserLogMode.Deleted, obj);
                    return "";
                }
                else if (retVal == -2)
                {
                    return SylaTec.Properties.Resources.DeleteRefError;
                }
                else
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryMonth.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return "Record not deleted.";
            }
        }
        /// <summary>
        /// Fetches an object based on the given Id
        /// </summary>
        /// <param name="mnth">Month as tinyint</param> 
        /// <param name="year">Year as smallint</param> 
        /// <returns>Search object</returns>
        public SalaryMonth GetItem(byte mnth, int year)
        {
            SalaryMonth objSalaryMonth = null;
            try
            {
                // The value is returned exactly as the data layer produces it. Only an exception
                // is turned into null below.
                objSalaryMonth = objSalaryMonthDB.GetItem(mnth, year);
                return objSalaryMonth;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth record.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                // On any exception the caller receives null after the error is logged.
                return null;
            }
        }
        /// <summary>
        /// Fetches an object based on the given Id
        /// </summary>
        /// <param name="mnth_year">mnth_year as integer</param> 
        /// <returns>Search object</returns>
        public SalaryMonth GetItem(int mnth_year)
        {
            SalaryMonth objSalaryMonth = null;
            try
            {
                // The lookup key is the combined month and year value that Save builds with
                // CommonFunctions.MonthYear.
                objSalaryMonth = objSalaryMonthDB.GetItem(mnth_year);
                return objSalaryMonth;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth record.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        /// <summary>
        /// Fetches all the objects
        /// </summary>
        /// <returns>Collection/List of objects fetched</returns>
        public List<SalaryMonth> GetList()
        {
            try
            {
                // Passes false to the same data layer overload that GetProcessMonthList calls with
                // true.
                return objSalaryMonthDB.GetList(false);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth list.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        /// <summary>
        /// Fetches all the objects
        /// </summary>
        /// <returns>Collection/List of objects fetched</returns>
        public List<SalaryMonth> GetList(int fromYear, int toYear)
        {
            try
            {
                // Filters by year range only; the remaining filters receive 0, 0, null, null and
                // false.
                return objSalaryMonthDB.GetList(fromYear, toYear, 0, 0, null, null, false);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth list.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        /// <summary>
        /// Fetches all the objects Process Only for Attendance System
        /// </summary>
        /// <returns>Collection/List of objects fetched</returns>
        public List<SalaryMonth> GetProcessMonthList()
        {
            try
            {
                // The true flag is the only difference from GetList, since both call the same data
                // layer method.
                return objSalaryMonthDB.GetList(true);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth list.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        /// <summary>
        /// Fetches all the objects Process Only for Attendance System
        /// </summary>
        /// <returns>Collection/List of objects fetched</returns>
        public List<SalaryMonth> GetProcessedMnthList(bool getSupplementaryMonths, bool getArrearsMonths, int supplementaryPayslipType)
        {
            try
            {
                // The supplementary, arrears and payslip type arguments pass straight through, and
                // an exception returns null.
                return objSalaryMonthDB.GetProcessedMnthList(getSupplementaryMonths, getArrearsMonths, supplementaryPayslipType);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Processed SalaryMonth list.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        /// <summary>
        /// Fetches all the processed objects for the year range, and if passed a flag to get 
        /// supplementary or arrears processed months as separate dropdown
        /// </summary>
        /// <param name="fromYear"></param>
        /// <param name="toYear"></param>
        /// <param name="getSupplementaryMonths"></param>
        /// <param name="getArrearsMonths"></param>
        /// <returns></returns>
        public List<SalaryMonth> GetProcessedMnthList(int fromYear, int toYear, bool getSupplementaryMonths, bool getArrearsMonths, int supplementaryPayslipType)
        {
            try
            {
                // Same as the overload without years, with the fromYear and toYear range added.
                return objSalaryMonthDB.GetProcessedMnthList(fromYear, toYear, getSupplementaryMonths, getArrearsMonths, supplementaryPayslipType);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Processed SalaryMonth list.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }

        /// <summary>
        /// Validates the object data before perfroming Insert/Update
        /// </summary>
        /// <param name="obj">Object to be validated</param>
        /// <param name="isEdit">Whether editing or not</param>
        /// <returns>Boolean, whether validation is successful or not</returns>
        private bool ValidateData(SalaryMonth obj, bool isEdit, List<PageField> lstPageField)
        {
            try
            {
                // Starts true. The first failing check sets it to false, and the duplicate check
                // at the end can also set it to false.
                bool isValid = true;
                // Stays 0 when the setup row is missing or its value is not "1" or "2". It becomes
                // the upper bound for tot_day when the setting is not "3".
                int dayDiff = 0;

                AppSetUpManager objSetUpMan = new AppSetUpManager(objSpineUserIdentity);
                // The "Process"/"ConsiderTotalDaysforMonth" setting chooses how tot_day is
                // checked. The null-conditional reads below allow for a missing setup row.
                AppSetUp objSetUp = objSetUpMan.GetItem("Process", "ConsiderTotalDaysforMonth");

                // Setting "1" measures the DTFrom to DTto period and setting "2" measures the
                // DtFrom1 to DtTo1 period. Those dates are validated only further down, so the
                // difference is taken from their raw values.
                if (objSetUp?.SetupValue == "1")
                    dayDiff = CommonFunctions.GetDaysDiff(obj.DTto, obj.DTFrom, true);
                else if (objSetUp?.SetupValue == "2")
                    dayDiff = CommonFunctions.GetDaysDiff(obj.DtTo1, obj.DtFrom1, true);

                SpineEssData.SpineEssData objAPIData = new SpineEssData.SpineEssData();
                // The license check runs before any field check. Failing it, or being flagged
                // DonotAllowProcess, returns false at once and skips the duplicate check.
                if (objAPIData.ValidateWebPay(objSpineUserIdentity.UserKey))
                {
                    if (objAPIData.DonotAllowProcess)
                    {
                        ErrorMsg = "Can not Add/Edit Month(s), You are on view only mode." + ErrorMsg;
                        return false;
                    }
                }
                else
                {
                    ErrorMsg = "Invalid license key !!";
                    return false;
                }

                // The else-if chain stops at the first failing field, so ErrorMsg names a single
                // field. Its caption is prepended to the text that Validate wrote into ErrorMsg.
                if (!Validate.InputInteger(obj.mnth, ref ErrorMsg, true, true, 1, 12))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "mnth") + ErrorMsg;
                }
                else if (!Validate.InputInteger(obj.year, ref ErrorMsg, true, true, 1900, 9999))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "year") + ErrorMsg;
                }
                else if(objSetUp?.SetupValue != "3" &&   !Validate.InputDouble(obj.tot_day, ref ErrorMsg, true, true, 1, dayDiff))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "tot_day") + ErrorMsg;
                }
                else if (objSetUp?.SetupValue == "3" && !Validate.InputDouble(obj.tot_day, ref ErrorMsg, true, false, 0, 0))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "tot_day") + ErrorMsg;
                }
                else if (!Validate.InputDouble(obj.wkly_off, ref ErrorMsg, false, true, 0, DateTime.DaysInMonth(obj.year, obj.mnth)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "wkly_off") + ErrorMsg;
                }
                else if (!Validate.InputDouble(obj.da, ref ErrorMsg, false, true, 0, 9999999999))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "da") + ErrorMsg;
                }
                else if (!Validate.InputDouble(obj.plb, ref ErrorMsg, false, true, 0, 9999999999))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "plb") + ErrorMsg;
                }
                else if (!Validate.InputDouble(obj.cri, ref ErrorMsg, false, true, 0, 9999999999))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "cri") + ErrorMsg;
                }
                else if (!Validate.InputDouble(obj.paidholiday, ref ErrorMsg, false, true, 0, 31))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "paidholiday") + ErrorMsg;
                }
                else if (!Validate.InputDate(obj.ProcessDT, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "ProcessDT") + ErrorMsg;
                }
                else if (!Validate.InputDate(obj.DTFrom, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DTFrom") + ErrorMsg;
                }
                else if (!Validate.InputDate(obj.DTto, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DTto") + ErrorMsg;
                }
                else if (!Validate.InputDate(obj.DtFrom1, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DtFrom1") + ErrorMsg;
                }
                else if (!Validate.InputDate(obj.DtTo1, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DtTo1") + ErrorMsg;
                }
                else if (obj.DTFrom > obj.DTto)
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DTFrom") + " can not greater than " + FieldCaption(lstPageField, "DTto");
                }
                else if (obj.DtFrom1 > obj.DtTo1)
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "DtFrom1") + " can not greater than " + FieldCaption(lstPageField, "DtTo1");
                }

                // The overtime dates are optional. A value that fails the check is cleared to null
                // on obj instead of failing validation, and Save then writes the cleared value.
                // These checks run even when an earlier check failed.
                if (!Validate.InputDate(obj.OTFromDate, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))                
                    obj.OTFromDate = null;

                if (!Validate.InputDate(obj.OTToDate, ref ErrorMsg, false, false, default(DateTime), default(DateTime)))
                    obj.OTToDate = null;

                // Duplicates are checked only when adding, so an edit can rewrite an existing
                // month. On an add, this message replaces any earlier one.
                if (!isEdit)
                {
                    if (objSalaryMonthDB.IsMonthExist(obj.mnth, obj.year))
                    {
                        isValid = false;
                        ErrorMsg = "Month and Year already exists.";
                    }
                }
                return isValid;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for BatchMast.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                // The exception is logged, and this text becomes the message that Save returns.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            // Returns the caption of the first PageField whose FieldName matches exactly, or null
            // when none matches. A null list throws here.
            return lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault()?.FieldCaption;
        }

        #region -- Logging --

        /// <summary>
        /// Logging for salary month add,edited and deleted
        /// </summary>
        /// <param name="pAction">Action as new,edit and delete</param>
        /// <param name="objSalaryMonth">object of SalaryMonth</param>
        /// <returns>true if sucessfully inserts log else false</returns>
        private bool AddLog(UserLog.UserLogMode pAction, SalaryMonth objSalaryMonth)
        {
            // The page header for "month" becomes the ModuleId and also starts the remark text.
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            String ModuleId = objUserPageDB.GetPageHeader("month");
            String MonthYear = CommonFunctions.GetMonthYearName(objSalaryMonth.mnth, objSalaryMonth.year, "MMM");
            UserLog objUserActivity = new UserLog();
            objUserActivity.UserId = objSpineUserIdentity.UserId;
            // Entry time uses local server time.
            objUserActivity.EntryTime = System.DateTime.Now;
            objUserActivity.ModuleId = ModuleId;
            // The log mode enum is stored as a byte ActionId.
            objUserActivity.ActionId = (byte)pAction;
            // Each log mode gets its own remark wording. A mode not listed here leaves Remarks
            // unset.
            if (pAction == UserLog.UserLogMode.Added)
            {
                objUserActivity.Remarks = objUserActivity.ModuleId + " new record added : " + MonthYear;
            }
            else if (pAction == UserLog.UserLogMode.Edited)
            {
                objUserActivity.Remarks = objUserActivity.ModuleId + " record edited : " + MonthYear;
            }
            else if (pAction == UserLog.UserLogMode.Deleted)
            {
                objUserActivity.Remarks = objUserActivity.ModuleId + " record deleted : " + MonthYear;
            }
            else if (pAction == UserLog.UserLogMode.View)
            {
                objUserActivity.Remarks = objUserActivity.ModuleId + " record viewed :" + MonthYear;
            }
            //Using Log Module to save Log
            UserLogManager objUserActivityMan = new UserLogManager(objSpineUserIdentity);
            // Success means UserLogManager.Save returned an empty string.
            if (objUserActivityMan.Save(objUserActivity) == string.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Logging for changeable data by user add,edited and deleted
        /// </summary>
        /// <param name="pAction">Action as new,edit and delete</param>
        /// <param name="objSalaryMonth">Object of SalaryMonth</param>
        /// <param name="lstRemark">List of change item</param>
        /// <returns>true if sucessfully inserts log else false</returns>
        private bool AddChangeSetLogs(UserLog.UserLogMode pAction, SalaryMonth objSalaryMonth, List<String> lstRemark)
        {
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            UserLogManager objUserActivityMan = new UserLogManager(objSpineUserIdentity);
            String ModuleId = objUserPageDB.GetPageHeader("month");
            String MonthYear = CommonFunctions.GetMonthYearName(objSalaryMonth.mnth, objSalaryMonth.year, "MMM");
            Boolean blnAdded = false;
            // Only an Edited action with at least one remark writes entries. Anything else returns
            // false and writes nothing.
            if ((lstRemark != null) && (lstRemark.Count > 0) && pAction == UserLog.UserLogMode.Edited)
            {
                // Each remark becomes a separate log entry. Two remarks give two rows shaped like
                // "<module> record edited : <month>, <remark>.".
                foreach (String Remark in lstRemark)
                {
                    UserLog objUserActivity = new UserLog();
                    objUserActivity.UserId = objSpineUserIdentity.UserId;
                    objUserActivity.EntryTime = System.DateTime.Now;
                    objUserActivity.ModuleId = ModuleId;
                    objUserActivity.ActionId = (byte)pAction;
                    objUserActivity.Remarks = objUserActivity.ModuleId + " record edited : " + MonthYear + ", " + Remark + ".";
                    // blnAdded is overwritten on every loop, so the return value reflects only the
                    // last remark's save.
                    if (objUserActivityMan.Save(objUserActivity) == string.Empty)
                        blnAdded = true;
                    else
                        blnAdded = false;
                }
            }
            return blnAdded;
        }
        #endregion

        /// <summary>
        /// Get no of live employee based on mnth_year
        /// </summary>
        /// <param name="mnth_year"></param>
        /// <returns></returns>
        public int GetLiveEmployeeCountForMonth(int mnth_year, bool forMonthLock = false, byte? EmpSettleType = null, bool checkWithProcessStartDate = false)
        {
            // A thin wrapper with no try block: the optional arguments pass through, and any
            // exception reaches the caller.
            return objSalaryMonthDB.GetLiveEmployeeCountForMonth(mnth_year, forMonthLock, EmpSettleType, checkWithProcessStartDate);
        }
        public SalaryMonth GetLatestProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            // This and the following processed-month wrappers have no try block, so data layer
            // exceptions propagate to the caller.
            return objSalaryMonthDB.GetLatestProcessedMnth(pEmpCode, frmMnth_year, toMnth_year);
        }
        public SalaryMonth GetLatestProcessedMnth(int pEmpCode)
        {
            // Passes 0 for both month-year bounds and keeps the employee code.
            return objSalaryMonthDB.GetLatestProcessedMnth(pEmpCode, 0, 0);
        }
        public SalaryMonth GetLatestProcessedMnth()
        {
            // Passes 0 for the employee code and for both bounds.
            return objSalaryMonthDB.GetLatestProcessedMnth(0, 0, 0);
        }
        public int GetLatestProcessedMnthYr(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            // Returns the combined month-year integer instead of a SalaryMonth object.
            return objSalaryMonthDB.GetLatestProcessedMnthYr(pEmpCode, frmMnth_year, toMnth_year);
        }
        public int GetLatestProcessedMnthYr(int pEmpCode)
        {
            return objSalaryMonthDB.GetLatestProcessedMnthYr(pEmpCode, 0, 0);
        }
        public int GetLatestProcessedMnthYr()
        {
            return objSalaryMonthDB.GetLatestProcessedMnthYr(0, 0, 0);
        }

        public int GetFirstProcessedMnthYr(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            // The first-processed counterpart of GetLatestProcessedMnthYr, with the same argument
            // pattern.
            return objSalaryMonthDB.GetFirstProcessedMnthYr(pEmpCode, frmMnth_year, toMnth_year);
        }
        public int GetFirstProcessedMnthYr(int pEmpCode)
        {
            return objSalaryMonthDB.GetFirstProcessedMnthYr(pEmpCode, 0, 0);
        }
        public int GetFirstProcessedMnthYr()
        {
            return objSalaryMonthDB.GetFirstProcessedMnthYr(0, 0, 0);
        }
        public SalaryMonth GetFirstProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year)
        {
            // The two trailing flags are fixed to false in every GetFirstProcessedMnth overload.
            return objSalaryMonthDB.GetFirstProcessedMnth(pEmpCode, frmMnth_year, toMnth_year, false, false);
        }
        public SalaryMonth GetFirstProcessedMnth(int pEmpCode)
        {
            return objSalaryMonthDB.GetFirstProcessedMnth(pEmpCode, 0, 0 , false, false);
        }
        public SalaryMonth GetFirstProcessedMnth()
        {
            return objSalaryMonthDB.GetFirstProcessedMnth(0, 0, 0, false,false);
        }
        public int GetTotalProcessedMnth(int pEmpCode, int frmMnth_year, int toMnth_year, bool checkWebFlag=false)
        {
            // checkWebFlag defaults to false and is passed through unchanged.
            return objSalaryMonthDB.GetTotalProcessedMnth(pEmpCode, frmMnth_year, toMnth_year, checkWebFlag);
        }
        public int GetTotalProcessedMnth()
        {
            // Passes 0 for the employee code and both bounds, and false for checkWebFlag.
            return objSalaryMonthDB.GetTotalProcessedMnth(0, 0, 0, false);
        }
        /// <summary>
        /// Check if employee salary is processed for current employee or not
        /// </summary>
        /// <param name="pEmpCode">Employee Code</param>
        /// <param name="pForDate">For which date emp salary is processed or not</param>
        /// <param name="errMsg">Error message</param>
        /// <returns></returns>
        public bool CheckEmployeeSalaryIsProcessed(int pEmpCode, DateTime pForDate, ref string errMsg, bool processType = false)
        {
            // errMsg is passed by reference, so any message the data layer writes reaches the
            // caller's variable.
            return objSalaryMonthDB.CheckEmployeeSalaryIsProcessed(pEmpCode, pForDate, ref errMsg, processType);
        }
        /// <summary>
        /// Check Salary Structure Added For Employee
        /// </summary>
        /// <param name="Emp_code">Emp_Code</param>
        /// <param name="errMsg">errMsg</param>
        public bool CheckEmployeeSalaryStructureAdded(int Emp_code, ref string errMsg)
        {
            // Same reference pattern for errMsg as CheckEmployeeSalaryIsProcessed.
            return objSalaryMonthDB.CheckEmployeeSalaryStructureAdded(Emp_code, ref errMsg);
        }

        #region -- Lock Unlock Module --

        /// <summary>
        /// Performs lock unlock on the supplied object
        /// Returns empty string if operation is successful,otherwise returns corresponding error message.
        /// </summary>
        /// <param name="objList">list of SalaryMonth objects</param>
        /// <returns>Success/failure message</returns>
        public string SaveLockUnlockMonth(List<SalaryMonth> objList, string moduleName = "month")
        {
            try
            {
                // The first pass validates the month and year of every entry before any write. One
                // invalid entry therefore stops the whole batch with nothing written.
                bool mnthValidFlag = true;
                foreach (SalaryMonth obj in objList)
                {
                    if (!Validate.InputInteger(obj.mnth, ref ErrorMsg, true, true, 1, 12))
                    {
                        mnthValidFlag = false;
                        // A fixed "Month" or "Year" prefix is used here instead of a page field
                        // caption.
                        ErrorMsg = "Month" + ErrorMsg;
                    }
                    else if (!Validate.InputInteger(obj.year, ref ErrorMsg, true, true, 1900, 9999))
                    {
                        mnthValidFlag = false;
                        ErrorMsg = "Year" + ErrorMsg;
                    }
                    if (!mnthValidFlag)
                    {
                        break;
                    }
                }
                if (mnthValidFlag)
                {
                    // The second pass writes the entries in list order. It stops at the first
                    // result below 1, so months already written keep their new state and their log
                    // entries.
                    foreach (SalaryMonth obj in objList)
                    {
                        retVal = objSalaryMonthDB.LockUnlockMonth(obj);
                        if (retVal < 1)
                        {
                            break;
                        }
                        else
                        {
                            // mnth_year_name is set before logging because the lock remark reads
                            // it.
                            obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");
                            AddLockUnlockLog(UserLog.UserLogMode.Edited, obj, moduleName);
                        }
                    }
                }
                // The result comes from the last data layer call. When validation failed, no write
                // happened, so retVal still holds its value from before this call.
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else return ErrorMsg;
                }

            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save SalaryMonth master.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);

                // An exception returns the SaveError resource rather than ErrorMsg.
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        /// <summary>
        /// Lock unlock logging
        /// </summary>
        /// <param name="pAction"></param>
        /// <param name="objSalaryMonth"></param>
        /// <returns></returns>
        private bool AddLockUnlockLog(UserLog.UserLogMode pAction, SalaryMonth objSalaryMonth, string moduleName = "month")
        {
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            // moduleName chooses the page header. Its default "month" matches the header that
            // AddLog uses.
            String ModuleId = objUserPageDB.GetPageHeader(moduleName);
            UserLog objUserActivity = new UserLog();
            objUserActivity.UserId = objSpineUserIdentity.UserId;
            objUserActivity.EntryTime = System.DateTime.Now;
            objUserActivity.ModuleId = ModuleId;
            objUserActivity.ActionId = (byte)pAction;
            if (pAction == UserLog.UserLogMode.Edited)
            {
                // A remark is built only for Edited. A lock_st of "Y" reads "Locked" and any other
                // value reads "Unlocked", for example "<header> for <month name> has been Locked".
                objUserActivity.Remarks = objUserActivity.ModuleId + " for " + objSalaryMonth.mnth_year_name + " has been " + (objSalaryMonth.lock_st == "Y" ? "Locked" : "Unlocked");
            }

            //Using Log Module to save Log
            UserLogManager objUserActivityMan = new UserLogManager(objSpineUserIdentity);
            if (objUserActivityMan.Save(objUserActivity) == string.Empty)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Performs lock unlock on the supplied object
        /// Returns empty string if operation is successful,otherwise returns corresponding error message.
        /// </summary>
        /// <param name="obj">object of SalaryMonth</param>
        /// <returns>Success/failure message</returns>
        public bool LockUnlockMonth(SalaryMonth obj)
        {
            try
            {

                // Unlike SaveLockUnlockMonth, this writes directly without checking the month and
                // year ranges first.
                retVal = objSalaryMonthDB.LockUnlockMonth(obj);
                if (retVal >= 1)
                {
                    // The month name is filled in before the log call because AddLockUnlockLog
                    // reads it. The log uses the default "month" page header.
                    obj.mnth_year_name = CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");
                    AddLockUnlockLog(UserLog.UserLogMode.Edited, obj);

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update lock status SalaryMonth record.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// A public static field, so every instance and caller shares the same module name value.
        /// </summary>
        public static string MODULENAME = "Salary Month";

        /// <summary>
        /// Returns max month and year from salarymonth table
        /// </summary>
        /// <returns></returns>
        public int GetMaxMonthYear()
        {
            try
            {

                return objSalaryMonthDB.GetMaxMonthYear();
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot GetMaxMonthYear.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                // On exception the error is logged and 0 is returned.
                return 0;
            }
        }

        public SalaryMonth GetMonthByDate(DateTime date)
        {
            SalaryMonth objSalaryMonth = null;
            try
            {
                // Looks up the salary month that the data layer matches to the given date, and
                // returns null on exception.
                objSalaryMonth = objSalaryMonthDB.GetMonthByDate(date);
                return objSalaryMonth;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth record.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }
        public List<System.DateTime> GetMonthMinMaxDate(int fromMnthYear = 0, int toMnthYear = 0)
        {
            List<System.DateTime> objMinMax = null;
            try
            {
                // The from and to bounds default to 0 and pass straight to the data layer, and an
                // exception returns null.
                objMinMax = objSalaryMonthDB.GetMonthMinMaxDate(fromMnthYear, toMnthYear);
                return objMinMax;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryMonth record.", ex, thisType, ExceptionHandler.ExceptionType.ApplicationException);
                return null;
            }
        }

    }
}
