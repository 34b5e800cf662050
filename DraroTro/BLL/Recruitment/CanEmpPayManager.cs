/*
 * Saves, deletes and reads pay records of recruitment candidates for one company, keyed by
 * candidate ID. The constructor decrypts the identity's company code and binds the data-access
 * object to it. Save checks that the candidate exists, writes the record and logs the action,
 * while Delete logs only when a row was removed. Each log remark carries the candidate's name, so
 * logging looks the candidate up again. Failures come back as message strings or null, and
 * exceptions go to the shared exception log.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;

using DraroTro.BO.Salary;
using DraroTro.DAL.Recruitment;
using DraroTro.BO.Recruitment;


namespace DraroTro.BLL.Recruitment
{
    /// <summary>
    /// Contains the business logic relating to candidate employee pay.
    /// </summary>
    public class CanEmpPayManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.CanEmpPayManager";

        private CanEmpPayDB objCanEmpPayDB = null;

        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Filled by ValidateData through a ref parameter. Save returns it when it is not empty,
        /// otherwise the generic save error.
        /// </summary>
        private string ErrorMsg = "";
        int retVal = 0;

        private string mCompanyCode = string.Empty;
        private string remark = string.Empty;
        public bool IsImport = false;
        public CanEmpPayManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCanEmpPayDB = new CanEmpPayDB(mCompanyCode);
        }

        /// <summary>
        /// Static and public, so it is shared by all instances and can be reassigned.
        /// </summary>
        public static string MODULENAME = "Candidate Employee Pay Manager";


        /// <summary>
        /// Save method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Save(CanEmpPay obj)
        {
            try
            {
                // The DB save runs only after validation passes. A DB result of zero or less skips
                // logging and falls through to the error return.
                if (ValidateData(obj, ref ErrorMsg))
                {
                    if (objCanEmpPayDB.Save(obj) > 0)
                    {
                        // When IsImport is true the action is logged as BulkUpdate regardless of
                        // ID. Otherwise CandidateID 0 is logged as New and any other ID as Edit.
                        AddLog(IsImport ? SpinePayCommon.BO.UserLog.UserLogMode.BulkUpdate : (obj.CandidateID == 0) ? SpinePayCommon.BO.UserLog.UserLogMode.New : SpinePayCommon.BO.UserLog.UserLogMode.Edit, obj);
                        return string.Empty;
                    }
                }
                return string.IsNullOrEmpty(ErrorMsg) ? SylaTec.Properties.Resources.SaveError : ErrorMsg;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save candidate Employee Pay.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Delete candidate Employee Pay
        /// </summary>
        /// <param name="objCanEmpPay">CanEmpPay instance</param>
        /// <returns>empty string on success, otherwise error message</returns> 
        public string Delete(CanEmpPay objCanEmpPay)
        {
            try
            {
                int iReturn = 0;
                iReturn = objCanEmpPayDB.Delete(objCanEmpPay.CandidateID);
                // Only a positive row count counts as deleted; zero returns the reference error
                // without a log entry.
                if (iReturn > 0)
                {
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Delete, objCanEmpPay);
                    return string.Empty;
                }
                return SylaTec.Properties.Resources.DeleteRefError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Candidate Employee Pay.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Get candidate Employee Pay
        /// </summary>
        /// <param name="CandidateId">CandidateId</param>
        /// <returns>CanEmpPay</returns>
        public CanEmpPay GetItem(int CandidateId)
        {
            try
            {
                // Exceptions are logged as Minor and turned into a null result.
                return objCanEmpPayDB.GetItem(CandidateId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch candidate employee Pay.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Get list of candidate employee pay
        /// </summary>
        /// <returns>List<CanEmpPay></returns>
        public List<CanEmpPay> GetList()
        {
            try
            {
                return objCanEmpPayDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("cCannot fetch candidate employee Pay List", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The only rule checked is that the candidate exists in the candidate master.
        /// </summary>
        private bool ValidateData(CanEmpPay obj, ref string ErrorMsg)
        {
            bool Isvalid = true;
            CandidateMasterManager sc = new CandidateMasterManager(objSpineUserIdentity);
            if (sc.GetItem(obj.CandidateID) == null)
            {
                Isvalid = false;
                ErrorMsg = "Invalid Candidate";
            }

            return Isvalid;
        }
        /// <summary>
        /// Writes a user-log row whose remark is the module header plus the candidate's name. Modes
        /// other than New, BulkUpdate, Edit and Delete leave Remarks unset.
        /// </summary>
        private void AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, CanEmpPay objCanEmpPay)
        {
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            CandidateMasterManager sc = new CandidateMasterManager(objSpineUserIdentity);
            CandidateMaster objcand = sc.GetItem(objCanEmpPay.CandidateID);
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = userpageDB.GetPageHeader("CanEmpPays");
            ul.ActionId = (byte)pAction;
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.New || pAction == SpinePayCommon.BO.UserLog.UserLogMode.BulkUpdate)
                ul.Remarks = ul.ModuleId + " new record added : " + objcand.CanName;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit)
                ul.Remarks = ul.ModuleId + " record edited : " + objcand.CanName;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
                ul.Remarks = ul.ModuleId + " record deleted : " + objcand.CanName;

            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            // The save result is ignored, so a failed log write does not change the outcome of
            // Save or Delete.
            objUserLogManager.Save(ul);

        }
    }


}
