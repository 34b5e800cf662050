/*
 * Merges cost centre masters by checking the merge request, handing it to the data layer and, on
 * success, writing a user log entry that names the merged masters and their target. Results come
 * back as message strings, where an empty string means success. Exceptions are logged and returned
 * as the generic save error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to merging cost centre masters (grade, branch,
    /// department ...): the records of the merged masters are moved to one master.
    /// </summary>
    public class MergeCCMasterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.MergeCCMasterManager";

        private MergeCCMasterDB objMergeCCMasterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public MergeCCMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // The company code is decrypted once here and reused by the data object and by
            // AddLog's page lookup.
            objMergeCCMasterDB = new MergeCCMasterDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Points every record of the masters in MergableMasterIds at MergeMasterId for the master
        /// masterName (e.g. "Grade"); with IsDelMaster the merged masters are then removed.
        /// Returns an empty string on success, otherwise the message.
        /// </summary>
        public string UpdateCCMaster(string masterName, MergeCcMaster objMergeCC, bool IsDelMaster)
        {
            try
            {
                // A null or empty selection is refused before the database is touched, so nothing
                // is written.
                if (objMergeCC.MergableMasterIds == null || objMergeCC.MergableMasterIds.Count == 0)
                {
                    return "Select the " + masterName + " to merge.";
                }
                // The request is refused when the target id is also among the ids being merged.
                if (objMergeCC.MergableMasterIds.Contains(objMergeCC.MergeMasterId))
                {
                    return masterName + " cannot be merged with itself.";
                }

                int retVal = objMergeCCMasterDB.UpdateCCMaster(masterName, objMergeCC, IsDelMaster);
                // Only a negative result counts as failure; a result of 0 still goes on to the log
                // and returns success.
                if (retVal < 0)
                {
                    return SylaTec.Properties.Resources.SaveError;
                }

                // For masterName "Grade", MergableMasters keys "A" and "B", MergeMasterName "C"
                // and IsDelMaster true, this gives "Grade :- A,B merged with Grade :- C and
                // removed". A null MergableMasters leaves the middle part empty.
                string remark = string.Format("{0} :- {1} merged with {0} :- {2}{3}", masterName,
                    string.Join(",", objMergeCC.MergableMasters == null ? new List<string>() : objMergeCC.MergableMasters.Keys.ToList()),
                    objMergeCC.MergeMasterName, IsDelMaster ? " and removed" : "");
                // An exception while logging is caught below and reported as a save error,
                // although the merge is already stored by then.
                AddLog(remark);
                return string.Empty;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot merge cost centre masters.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Records the merge as an Edit action under the page header stored for "Merge Master",
        /// which also prefixes the remark.
        /// </summary>
        private void AddLog(string remark)
        {
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = userpageDB.GetPageHeader("Merge Master");
            ul.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.Edit;
            ul.Remarks = ul.ModuleId + " record edited : " + remark;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
