using System;
using System.Collections.Generic;
using System.Text;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Recruitment;
using DraroTro.DAL.Recruitment;

namespace DraroTro.BLL.Recruitment
{
    /// <summary>
    /// Contains the business logic relating to the selected candidates (CanEmpInfo) that are
    /// transferred into the employee master.
    /// </summary>
    public class CanEmpInfoManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Recruitment.CanEmpInfoManager";

        private CanEmpInfoDB objCanEmpInfoDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public CanEmpInfoManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCanEmpInfoDB = new CanEmpInfoDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// The selected candidates not yet transferred whose joining date lies between fromDate
        /// and toDate (either may be empty: no bound). Null on error.
        /// </summary>
        public List<CanEmpInfo> GetCandidateMast(string fromDate, string toDate)
        {
            try
            {
                DateTime dtFrom, dtTo;
                if (!DateTime.TryParse(fromDate ?? "", out dtFrom))
                    dtFrom = DateTime.MinValue;
                if (!DateTime.TryParse(toDate ?? "", out dtTo))
                    dtTo = DateTime.MaxValue;
                return objCanEmpInfoDB.GetCandidateMast(dtFrom, dtTo);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch selected candidates.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Transfers each candidate into the employee master (for approval by a checker when
        /// isMakerChecker). Returns the lines of the candidates that could not be saved, empty
        /// when all were; duplicateLogs receives the lines of the candidates whose Aadhar, PAN or
        /// bank account number an employee already has (they are saved all the same).
        /// </summary>
        public string SaveCandidateRecords(List<CanEmpInfo> lstEmp, bool isMakerChecker, out string duplicateLogs)
        {
            StringBuilder sbError = new StringBuilder();
            StringBuilder sbDuplicate = new StringBuilder();
            duplicateLogs = string.Empty;
            try
            {
                if (lstEmp == null)
                {
                    return string.Empty;
                }
                foreach (CanEmpInfo obj in lstEmp)
                {
                    string duplicate = objCanEmpInfoDB.GetDuplicateNumbers(obj);
                    if (!string.IsNullOrWhiteSpace(duplicate))
                    {
                        sbDuplicate.AppendLine(string.Format("{0} ({1}) : {2}", obj.CanName, obj.CandidateID, duplicate));
                    }
                    if (objCanEmpInfoDB.SaveCandidateRecord(obj, isMakerChecker) < 1)
                    {
                        sbError.AppendLine(string.Format("{0} ({1}) : {2}", obj.CanName, obj.CandidateID, SylaTec.Properties.Resources.SaveError));
                    }
                    else
                    {
                        AddLog(obj);
                    }
                }
                duplicateLogs = sbDuplicate.ToString();
                return sbError.ToString();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot transfer candidates to employee master.", ex, objType, ExceptionHandler.ExceptionType.Major);
                duplicateLogs = sbDuplicate.ToString();
                sbError.AppendLine(SylaTec.Properties.Resources.SaveError);
                return sbError.ToString();
            }
        }

        private void AddLog(CanEmpInfo obj)
        {
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = DraroTro.BLL.EmployeeManager.MODULENAME;
            ul.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.New;
            ul.Remarks = ul.ModuleId + " new record added : " + string.Format("Candidate - {0} ({1}) transferred", obj.CanName, obj.CandidateID);
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
