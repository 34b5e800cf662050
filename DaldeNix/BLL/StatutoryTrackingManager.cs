/*
 * Validates, saves, lists, fetches and deletes statutory tracking records through
 * StatutoryTrackingDB, and writes a user log entry after each successful save or delete. Save
 * first runs ValidateData, which normalizes amounts, then checks fixed fields in order, and
 * finally checks any fields the page-field list marks mandatory; the DB is called only if all of
 * that passes. The ErrorMsg and retVal fields carry results between these private steps, so one
 * instance holds state across calls. Methods log exceptions to file and return a message string,
 * null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using DaldeNix.DAL;
using DraroTro.BO.Salary;

namespace DaldeNix.BLL
{
    public class StatutoryTrackingManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.StatutoryTrackingManager";
        StatutoryTrackingDB objStatutoryTrackingDB = null;
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Filled by ValidateData, either directly or through the ref parameters of the Validate
        /// methods, and returned by Save. Save does not clear it, so it persists on the instance
        /// between calls.
        /// </summary>
        string ErrorMsg = "";
        int retVal = 0;
        string mCompanyCode = string.Empty;
        public static string MODULENAME = "Statutory Tracker";

        public StatutoryTrackingManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // The DB layer is bound to the company code decrypted from the identity.
            objStatutoryTrackingDB = new StatutoryTrackingDB(mCompanyCode);
        }

        public string Save(StatutoryTracking obj, List<SpinePayCommon.BO.PageField> lstPageField)
        {
            try
            {
                // _srno keeps SrNo as it was before the DB save, so a record that came in with 0
                // is logged as Add and any other as Edit.
                int _srno = 0;
                retVal = 0;
                // When validation fails the DB is not called, retVal stays 0, and
                // ErrorMsg holds the first failing field's message.
                if (ValidateData(obj, lstPageField))
                {
                    _srno = obj.SrNo;
                    retVal = objStatutoryTrackingDB.Save(obj);
                }

                // retVal is a field, so it is reset above and a failed validation always sees 0
                // here.
                if (retVal >= 1)
                {
                    // The AddLog result is not checked, so a failed log entry still returns
                    // success.
                    AddLog((_srno == 0) ? SpinePayCommon.BO.UserLog.UserLogMode.Add : SpinePayCommon.BO.UserLog.UserLogMode.Edit, obj);
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty) { return SylaTec.Properties.Resources.SaveError; }
                    else { return ErrorMsg; }
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Statutory Tracking master.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                // Exceptions from the DB call or from AddLog end here with the generic SaveError,
                // while ValidateData catches its own.
                return SylaTec.Properties.Resources.SaveError;
            }


        }

        private bool ValidateData(StatutoryTracking obj, List<SpinePayCommon.BO.PageField> lstPageField)
        {
            try
            {
                // These assignments change the caller's object before any check, so the rounding
                // to 2 places and the CreatedDt timestamp remain even when validation fails.
                obj.AmtDue = CommonFunctions.RoundOff(obj.AmtDue, 2);
                obj.AmtInterest = CommonFunctions.RoundOff(obj.AmtInterest, 2);
                obj.AmtPenalty = CommonFunctions.RoundOff(obj.AmtPenalty, 2);
                obj.CreatedDt = System.DateTime.Now;
                bool _validated = true;

                // With no list from the caller, the captions and mandatory flags are loaded for
                // the StatutoryTracking page.
                if (lstPageField == null)
                {
                    SpinePayCommon.BLL.PageFieldManager objPgCntlMgr = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                    lstPageField = objPgCntlMgr.GetList("StatutoryTracking", false, false);
                }

                // The else-if chain stops at the first failure, so ErrorMsg describes only one
                // field. Each message is prefixed with that field's caption, and the Doc checks
                // put an attachment label before it.
                if (!Validate.InputString(obj.RespPer, ref ErrorMsg, true, true, true, 100)) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "RespPer") + ErrorMsg; }
                else if (obj.PayType == 0) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "PayType") + SylaTec.Properties.Resources.CannotBeBlank; }
                else if (obj.AppStatus == 0) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "AppStatus") + SylaTec.Properties.Resources.CannotBeBlank; }
                else if (obj.GovDept == 0) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "GovDept") + SylaTec.Properties.Resources.CannotBeBlank; }
                else if (!Validate.InputString(obj.Doc1, ref ErrorMsg, false, true, true, 50)) { _validated = false; ErrorMsg = "Attachment " + FieldCaption(lstPageField, "Doc1") + " " + ErrorMsg; }
                else if (!Validate.InputString(obj.Doc2, ref ErrorMsg, false, true, true, 50)) { _validated = false; ErrorMsg = "Attachment " + FieldCaption(lstPageField, "Doc2") + " " + ErrorMsg; }
                else if (!Validate.InputString(obj.Doc3, ref ErrorMsg, false, true, true, 50)) { _validated = false; ErrorMsg = "Attachment " + FieldCaption(lstPageField, "Doc3") + "  " + ErrorMsg; }
                else if (!Validate.InputString(obj.Doc4, ref ErrorMsg, false, true, true, 50)) { _validated = false; ErrorMsg = "Attachemnt " + FieldCaption(lstPageField, "Doc4") + " " + ErrorMsg; }
                else if (!Validate.InputString(obj.Doc5, ref ErrorMsg, false, true, true, 50)) { _validated = false; ErrorMsg = "Attachement " + FieldCaption(lstPageField, "Doc5") + " " + ErrorMsg; }
                else if (!Validate.InputDate(obj.DueDt, ref ErrorMsg, true, false, new DateTime())) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "DueDt") + ErrorMsg; }
                else if (!Validate.InputDate(obj.ExecDt, ref ErrorMsg, true, false, new DateTime())) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "ExecDt") + ErrorMsg; }
                else if (!Validate.InputDouble(obj.AmtInterest, ref ErrorMsg, false)) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "AmtInterest") + ErrorMsg; }
                else if (!Validate.InputDouble(obj.AmtDue, ref ErrorMsg)) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "AmtDue") + ErrorMsg; }
                else if (!Validate.InputDouble(obj.AmtPenalty, ref ErrorMsg, false)) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "AmtPenalty") + ErrorMsg; }
                else if (obj.UserId == 0) { _validated = false; ErrorMsg = "User Id can not blank"; }
                else if (!Validate.InputString(obj.Remark, ref ErrorMsg, false, true, true, 200)) { _validated = false; ErrorMsg = FieldCaption(lstPageField, "Remark") + ErrorMsg; }

                if (_validated)
                {
                    // These six fields are checked by the chain above, so they are left out of the
                    // user-defined mandatory pass.
                    List<string> lstAlreadyValidated = new List<string>() { "RespPer", "PayType", "AppStatus", "GovDept", "DueDt", "ExecDt" };

                    // Fields flagged IsMendatory == 1 are checked by reflection on the property of
                    // the same name. For example, a mandatory Remark entry fetches obj.Remark and
                    // passes its type, its value and its caption to Validate.UserDefinedMandatory.
                    // A field name with no matching property is skipped, and the loop stops at the
                    // first failure.
                    List<SpinePayCommon.BO.PageField> drf = lstPageField.Where(a => a.IsMendatory == 1 && !(lstAlreadyValidated.Exists(b => b.Equals(a.FieldName)))).ToList();
                    if (drf != null)
                    {
                        foreach (SpinePayCommon.BO.PageField pf in drf)
                        {
                            Type _tp = obj.GetType().GetProperty(pf.FieldName)?.PropertyType;
                            if (_tp != null)
                            {
                                object _val = obj.GetType().GetProperty(pf.FieldName).GetValue(obj);
                                _validated = Validate.UserDefinedMandatory(pf.FieldCaption, _tp, _val, ref ErrorMsg);
                                if (!_validated) { break; }
                            }
                        }
                    }
                }

                return _validated;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Statutory Tracking master.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                // Save returns this text, because retVal stays 0 when validation returns false.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        private string FieldCaption(List<SpinePayCommon.BO.PageField> lstPageField, string FieldName)
        {
            // Returns the caption of the first entry whose FieldName is exactly equal, or null
            // when none matches. Concatenating null adds nothing, so the message then starts with
            // the error text alone.
            return lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault()?.FieldCaption;
        }

        /// <summary>
        /// obj is passed unchanged to the DB layer, null included; an exception returns null after
        /// logging.
        /// </summary>
        public List<StatutoryTracking> GetList(StatutoryTracking obj = null)
        {
            try
            {
                return objStatutoryTrackingDB.GetList(obj);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Statutory Tracking list.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return null;
            }
        }

        public StatutoryTracking GetItem(int id)
        {
            try
            {
                return objStatutoryTrackingDB.GetItem(id);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Statutory Tracking record.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return null;
            }
        }

        public string Delete(StatutoryTracking obj)
        {
            try
            {
                // A count of 1 or more means success, and only then is a DeleteOld log entry
                // written, with no RespPer in its remark.
                retVal = objStatutoryTrackingDB.Delete(obj);
                if (retVal >= 1)
                {
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.DeleteOld, obj);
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
                ExceptionHandler.ExceptionLog("Cannot delete Statutory Tracking master.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        #region " UserLog "
        /// <summary>
        /// Builds one log entry stamped with the current user, the current time and the enum value
        /// of pAction as a byte. Remarks for Add, ApprovalAdd, Edit and View include RespPer, and
        /// any other mode leaves Remarks unset.
        /// </summary>
        private bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, StatutoryTracking objStatutoryTracking)
        {
            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = "Statutory Tracking Master";
            objUserLog.ActionId = (byte)pAction;

            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Add || pAction == SpinePayCommon.BO.UserLog.UserLogMode.ApprovalAdd)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new record added : " + objStatutoryTracking.RespPer;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record edited : " + objStatutoryTracking.RespPer;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.DeleteOld)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted";
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.View)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record viewed : " + objStatutoryTracking.RespPer;
            }


            SpinePayCommon.BLL.UserLogManager objUserLogMgr = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);

            // This local retVal shadows the field. An empty string from UserLogManager.Save, the
            // same success convention this class uses, maps to true.
            string retVal = objUserLogMgr.Save(objUserLog);
            if (retVal == string.Empty) { return true; } else { return false; }
        }
        #endregion
    }


}
