/*
 * Business layer for per-employee superannuation records tied to an April–March financial year.
 * Every read, save and delete goes through a SuperAnnuationDB built in the constructor. Save first
 * runs ValidateData, which checks fields in a fixed order and leaves its message in the shared
 * ErrorMsg field. After a successful save or delete, a user-log entry is written through AddLog.
 * Page-field captions for the "SuperAnnuation" page label both the error and log texts, and are
 * loaded from PageFieldManager whenever the caller passes no list.
 */
#region "Using Directives"

using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using DaldeNix.DAL.Tax;
using DraroTro.BO.Tax;
using SpinePayCommon.BO;

#endregion

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Public methods return an empty string on success and message text on failure, or null from
    /// the fetch methods when an exception was logged.
    /// </summary>
    public class SuperAnnuationManager
    {
        #region "Variable Declaration..."
        // Common Variables
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.SuperAnnuationManager";
        /// <summary>
        /// Created by either constructor; every data call in this class goes through it.
        /// </summary>
        SuperAnnuationDB objSuperAnnuationDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Replaced with a new instance on each ValidateData call and used only there to read the
        /// employee's joining and resign dates.
        /// </summary>
        DraroTro.BLL.EmployeeManager objEmployeeManager = null;
        public bool IsImport = false;

        // Working variable
        private string ErrorMsg = "";
        /// <summary>
        /// Holds the result of the last DB Save or Delete; only a value above zero counts as
        /// success.
        /// </summary>
        private int retVal = 0;
        /// <summary>
        /// Filled only by the identity-only constructor, and passed to UserPageDB in AddLog; with
        /// the provider constructor it stays empty.
        /// </summary>
        private string mCompanyCode = string.Empty;
        public static string MODULENAME = "SuperAnnuation";
        #endregion

        #region "Methods..."
        /// <summary>
        /// Decrypts the company code carried by the identity before opening the data layer with it.
        /// </summary>
        public SuperAnnuationManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSuperAnnuationDB = new SuperAnnuationDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Opens the data layer on an explicit provider and database type instead of the decrypted
        /// company code.
        /// </summary>
        public SuperAnnuationManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objSuperAnnuationDB = new SuperAnnuationDB(provider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// On an exception the error is logged and null is returned, so callers must handle null
        /// separately from an empty list.
        /// </summary>
        public List<SuperAnnuation> GetList()
        {
            try
            {
                List<SuperAnnuation> lstReturn = null;
                lstReturn = objSuperAnnuationDB.GetList();
                return lstReturn;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation list.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                return null;
            }
        }

        /// <summary>
        /// Validates, saves, then logs the action; returns "" when the DB save reports a positive
        /// count.
        /// </summary>
        public string Save(SuperAnnuation objSuperAnnuation, List<PageField> lstPageField)
        {
            try
            {
                int oldTransNo = 0;
                // Reset so that a failed validation leaves zero here, rather than a previous
                // call's result being read as success.
                retVal = 0;

                if (ValidateData(objSuperAnnuation, lstPageField))
                {
                    // A TransNo of zero marks a new record; it is captured before the DB save so
                    // the log can choose ADD over EDIT.
                    oldTransNo = objSuperAnnuation.TransNo;
                    retVal = objSuperAnnuationDB.Save(objSuperAnnuation);
                }

                if (retVal > 0)
                {
                    // ValidateData loads its own list when given null, but that copy does not come
                    // back here, so captions are fetched again.
                    if (lstPageField == null)
                    {
                        SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                        lstPageField = objPageFieldManager.GetList("SuperAnnuation", false, false);
                    }
                    // With caption "Employee Code", code E01, name Ann, FromYear 2023 and ToYear
                    // 2024 this gives "Employee Code E01 - Ann for period Apr 2023 - Mar 2024".
                    string addLogMsg = FieldCaption(lstPageField, "emp_code") + " " + objSuperAnnuation.emp_t_code + " - " + objSuperAnnuation.emp_name + " for period Apr " + objSuperAnnuation.FromYear + " - Mar " + objSuperAnnuation.ToYear;
                    AddLog(oldTransNo == 0 ? UserLog.UserLogMode.ADD : UserLog.UserLogMode.EDIT, addLogMsg);
                    return "";
                }
                else if (ErrorMsg == string.Empty)
                    return SylaTec.Properties.Resources.SaveError;
                else
                    return ErrorMsg;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Super Annuation master.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Same as the two-argument Save, with captions loaded from the page-field store.
        /// </summary>
        public string Save(SuperAnnuation objSuperAnnuation)
        {
            return Save(objSuperAnnuation, null);
        }

        /// <summary>
        /// Looks up one record by its transaction number; returns null after logging if the lookup
        /// throws.
        /// </summary>
        public SuperAnnuation GetItem(int TransNo)
        {
            try
            {
                SuperAnnuation objReturn = null;
                objReturn = objSuperAnnuationDB.GetItem(TransNo);
                return objReturn;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation record.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                return null;
            }
        }

        /// <summary>
        /// Looks up one record by employee code and starting financial year.
        /// </summary>
        public SuperAnnuation GetItem(int empCode, string fromYear)
        {
            try
            {
                SuperAnnuation objReturn = null;
                objReturn = objSuperAnnuationDB.GetItem(empCode, fromYear);
                return objReturn;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Super Annuation record.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                return null;
            }
        }

        /// <summary>
        /// Deletes without validation and logs the deletion only when the DB reports a positive
        /// count.
        /// </summary>
        public string Delete(SuperAnnuation objSuperAnnuation)
        {
            try
            {
                retVal = objSuperAnnuationDB.Delete(objSuperAnnuation);

                if (retVal > 0)
                {
                    SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                    List<PageField> lstPageField = objPageFieldManager.GetList("SuperAnnuation", false, false);
                    // Unlike Save, the caption is followed directly by the code with no space
                    // between them.
                    string delLogMsg = FieldCaption(lstPageField, "emp_t_code") + objSuperAnnuation.emp_t_code + " - " + objSuperAnnuation.emp_name + " for period Apr " + objSuperAnnuation.FromYear + " - Mar " + objSuperAnnuation.ToYear;
                    AddLog(UserLog.UserLogMode.DELETE, delLogMsg);
                    return "";
                }
                else
                    return SylaTec.Properties.Resources.DeleteError;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Super Annuation master.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }
        #endregion

        #region "Local Functions..."

        /// <summary>
        /// Runs the checks as one else-if chain, so only the first failing rule sets ErrorMsg,
        /// usually prefixed with that field's caption. Any exception, such as no employee row being
        /// found, is logged and gives false with a generic message.
        /// </summary>
        private bool ValidateData(SuperAnnuation objSuperAnnuation, List<PageField> lstPageField)
        {
            bool ret = true;
            Dictionary<string, string> dic;
            DraroTro.BO.StandardFilters objStandardFilters;
            System.Data.DataTable dtEmp;
            DateTime empJoiningDate, empResignDate, fromDate, toDate;
            try
            {
               // Names the employee columns to fetch; below, columns 1 and 2 of the first row are
               // read as the joining and resign dates.
               dic = new Dictionary<string, string>();
                dic.Add("emp_code", "empinfo");
                dic.Add("do_join", "empinfo");
                dic.Add("do_resign", "empinfo");
                objStandardFilters = new DraroTro.BO.StandardFilters();
                objStandardFilters.EmployeeID = Convert.ToString(objSuperAnnuation.emp_code);

                objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                dtEmp = objEmployeeManager.GetList(objStandardFilters, dic, 0);

                // Rows[0] throws when the employee lookup returns no rows, which lands in the
                // catch block.
                empJoiningDate = Convert.ToDateTime(dtEmp.Rows[0][1]);
                empResignDate = Convert.ToDateTime(dtEmp.Rows[0][2]);

                // Financial year runs from 1 April of FromYear to 31 March of ToYear. For example,
                // FromYear 2023 and ToYear 2024 give 1 Apr 2023 to 31 Mar 2024. The years are
                // converted here before their own checks below, so a non-numeric year throws
                // instead of getting a field message.
                fromDate = new DateTime(Convert.ToInt32(objSuperAnnuation.FromYear), 04, 01);
                toDate = new DateTime(Convert.ToInt32(objSuperAnnuation.ToYear), 3, 31);
                if (lstPageField == null)
                {
                    SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                    lstPageField = objPageFieldManager.GetList("SuperAnnuation", false, false);
                }

                // An empty year is turned into null so it follows the same path as a missing one.
                if (Validate.InputString(objSuperAnnuation.FromYear == null ? null : (objSuperAnnuation.FromYear == string.Empty ? null : objSuperAnnuation.FromYear), ref ErrorMsg, true, true, true, 4, false, false, true, Validate.SpecialChar.None) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "FromYear") + ErrorMsg;
                }
                else if (Validate.InputString(objSuperAnnuation.ToYear == null ? null : (objSuperAnnuation.ToYear == string.Empty ? null : objSuperAnnuation.ToYear), ref ErrorMsg, true, true, true, 4, false, false, true, Validate.SpecialChar.None) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "ToYear") + ErrorMsg;
                }
                else if (Validate.InputInteger(objSuperAnnuation.emp_code, ref ErrorMsg, true, false, 0, 0) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "emp_code") + ErrorMsg;
                }
                else if (Validate.InputString(objSuperAnnuation.FundName, ref ErrorMsg, true, true, true, 75, false, false, false, Validate.SpecialChar.None) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "FundName") + ErrorMsg;
                }
                else if (Validate.InputDate(objSuperAnnuation.StartDate, ref ErrorMsg, true, false, default(DateTime), default(DateTime)) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "StartDate") + ErrorMsg;
                }
                else if (Validate.InputDate(objSuperAnnuation.EndDate, ref ErrorMsg, true, false, default(DateTime), default(DateTime)) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "EndDate") + ErrorMsg;
                }
                else if (objSuperAnnuation.StartDate > objSuperAnnuation.EndDate)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "StartDate") + " can not be greater than " + FieldCaption(lstPageField, "EndDate");
                }
                else if (Validate.InputDouble(objSuperAnnuation.Amt, ref ErrorMsg, true, true, 0, 9999999999) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "Amt") + ErrorMsg;
                }
                else if (Validate.InputDouble(objSuperAnnuation.AvgRate, ref ErrorMsg, true, true, 0, 9999999999) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "AvgRate") + ErrorMsg;
                }
                else if (Validate.InputDouble(objSuperAnnuation.TdsDeduct, ref ErrorMsg, true, true, 0, 9999999999) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "TdsDeduct") + ErrorMsg;
                }
                else if (Validate.InputDate(objSuperAnnuation.dt, ref ErrorMsg, true, true, fromDate, toDate) == false)
                {
                    ret = false;
                    ErrorMsg = FieldCaption(lstPageField, "dt") + ErrorMsg;
                }
                else if (objSuperAnnuation.dt < empJoiningDate)
                {
                    ret = false;
                    ErrorMsg = "Payment Date Should be greater than Joining Date";
                }
                else if ((objSuperAnnuation.dt > empResignDate))
                {
                    ret = false;
                    ErrorMsg = "Payment Date cannot be greater than Resign Date";
                }
                // Check for financial year uniqueness only when the record is new
                else if (objSuperAnnuation.TransNo == 0 && objSuperAnnuationDB.IsRecordExistInFinancialYear(objSuperAnnuation.emp_code, objSuperAnnuation.FromYear))
                {
                    ret = false;
                    ErrorMsg = "Record already exist for employee " + objSuperAnnuation.emp_name + " in selected year";
                }
                else
                {
                    // Validate mendatory field
                    if (ret)
                    {
                        // Fields checked above are excluded, so page-level mandatory flags apply
                        // only to the remaining fields.
                        List<string> lstAlreadyValidated = new List<string>() { "FromYear", "ToYear", "emp_code", "FundName", "StartDate", "EndDate", "Amt", "AvgRate", "TdsDeduct", "dt" };
                        var lstMandatoryField = lstPageField.Where(a => a.IsMendatory == 1 && (!lstAlreadyValidated.Exists(b => b.Equals(a.FieldName)))).ToList();
                        if (lstMandatoryField != null)
                        {
                            foreach (PageField pf in lstMandatoryField)
                            {
                                // A mandatory field name with no matching public property on
                                // SuperAnnuation is skipped.
                                Type t = objSuperAnnuation.GetType().GetProperty(pf.FieldName)?.PropertyType;
                                if (t != null)
                                {
                                    var obj = objSuperAnnuation.GetType().GetProperty(pf.FieldName).GetValue(objSuperAnnuation);
                                    // Uses the page caption in the message and stops at the first
                                    // empty mandatory value.
                                    ret = Validate.UserDefinedMandatory(pf.FieldCaption, t, obj, ref ErrorMsg);
                                    if (ret == false)
                                        break;
                                }
                            }
                        }
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                Type pType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Super Annuation master.", e, pType, ExceptionHandler.ExceptionType.FATAL);
                // Replaces any partial message set before the exception.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Returns null when no field matches; string concatenation then drops the caption
        /// silently. A null list throws in Where.
        /// </summary>
        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            PageField objPageField = lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault();
            return objPageField?.FieldCaption;
        }

        /// <summary>
        /// Builds the entry with the current user, the local time and the module id from the page
        /// header. Returns true only when UserLogManager.Save returns an empty string, though Save
        /// and Delete ignore this result.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, string pRemark)
        {
            SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            string ModuleID = objUserPageDB.GetPageHeader("SuperAnnuation");
            UserLog objUserLog = new UserLog();

            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = ModuleID;
            objUserLog.ActionId = (byte)pAction;
            // IMPORT uses the same wording as ADD; any other mode leaves Remarks unset.
            if (pAction == UserLog.UserLogMode.ADD || pAction == UserLog.UserLogMode.IMPORT)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new Record added: " + pRemark;

            }
            else if (pAction == UserLog.UserLogMode.EDIT)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " Record edited: " + pRemark;
            }
            else if (pAction == UserLog.UserLogMode.DELETE)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " Record deleted: " + pRemark;
            }
            SpinePayCommon.BLL.UserLogManager objMgr = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (objMgr.Save(objUserLog) == string.Empty)
                return true;
            else
                return false;
        }
        #endregion
    }
}
