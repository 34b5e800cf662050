/*
 * Reads and saves the tax section exemption limits of a financial year for the company taken from
 * the user's identity. Save first runs ValidateData over the whole list, which leaves its message
 * in the shared ErrorMsg field. Only if every item passes does Save store the items one by one
 * through TaxSectionDB. After each successful save it compares the old and new limit and active
 * flag, and writes a user log entry for each change through SaveLog. Save returns an empty string
 * on success and a message otherwise.
 */
#region Override Default Directives

#pragma warning disable 0219, 0162, 1591

#endregion

#region Import Directives

using System;
using System.Collections.Generic;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DaldeNix.DAL.Tax;
using SpineEssData;
using SylaTec;
using SpineDBHelper;
using System.Linq;
using SpinePayCommon.BLL;
using Microsoft.VisualBasic;
#endregion

namespace DaldeNix.BLL.Tax
{   
    public class TaxSectionManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.TaxSectionManager";        
        #region Variable Declarations
        TaxSectionDB objTaxSectionDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Passed to SaveLog as the module argument for both kinds of change entry.
        /// </summary>
        string TaxLimitSettings = "Tax Limit Settings";
        #endregion
        #region "Common Procedures"
        public bool IsImport = false;        
        /// <summary>
        /// Filled by ValidateData and read by Save; it keeps its text across calls on the same
        /// instance.
        /// </summary>
        string ErrorMsg = "";
        int retVal = 0;
        string mCompanyCode = string.Empty;
        #endregion
        #region Constructor
        public TaxSectionManager(SpineUserIdentity objSpineUserIdentity) 
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objTaxSectionDB = new TaxSectionDB(mCompanyCode);
        }
        #endregion
        /// <summary>
        /// Get Tax Section
        /// </summary>
        /// <returns>null/return at least a blank row</returns>
        public List<TaxSection> GetList(string FromFy)
        {
            try
            {
                List<TaxSection> lstTaxSection = null;
                // Returns the DB layer's list for the year as is.
                lstTaxSection = objTaxSectionDB.GetList(FromFy);
                return lstTaxSection;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Section list.", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        /// <summary>
        /// Save Tax Section
        /// </summary>
        /// <param name="lstTaxSection"></param>
        /// <returns>"" if successful/error mssg if an error occurs</returns>
        public string Save(List<TaxSection> lstTaxSection,string FromFy)
        {
            try
            {
                // Local flag for the save result. It holds the outcome of the last item saved, so
                // the return value follows that item. An empty list or a failed validation leaves
                // it false, which leads to an error message.
                bool retVal = false;
                if (ValidateData(lstTaxSection) == true)
                {
                    foreach (TaxSection objTaxSection in lstTaxSection)
                    {
                        // Stores the range form of the year on each item; for example, FromFy 2023
                        // gives 2023-2024. The DB call still receives the bare FromFy.
                        objTaxSection.FromFy = string.Format("{0}-{1}", FromFy, (Conversion.Val(FromFy ?? "") + 1));
                        retVal = objTaxSectionDB.Save(objTaxSection, FromFy);
                        if (retVal == true)
                        {
                            // A changed limit and a changed active flag each produce their own log
                            // entry, so one item can log twice.
                            if (!objTaxSection.OldExeptionLimit.Equals(objTaxSection.ExeptionLimit))
                            {
                                SaveLog(objTaxSection, TaxLimitSettings, false);
                            }
                            if (!objTaxSection.oldIsActive.Equals(objTaxSection.IsActive))
                            {
                                SaveLog(objTaxSection, TaxLimitSettings, true);
                            }
                        }
                    }
                }
                if (retVal == true)
                {
                    return "";
                }
                else
                {
                    // When validation left no message, the generic save error resource is
                    // returned.
                    if (this.ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return this.ErrorMsg;
                }
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Tax Section.", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        /// <summary>
        /// Validate Tax Section
        /// </summary>
        /// <param name="lstTaxSection"></param>
        /// <returns>true if valid/false otherwise</returns>
        public bool ValidateData(List<TaxSection> lstTaxSection)
        {
            try
            {
                bool isValid = true;
                foreach (TaxSection objTaxSection in lstTaxSection)
                {
                    // Each limit must be a number between 0 and 999999999. The first failure stops
                    // the loop, and its message is prefixed with ExeptionLimit.
                    if (SylaTec.Validate.InputDouble(objTaxSection.ExeptionLimit, ref ErrorMsg, false, true, 0, 999999999) == false)
                    {
                        isValid = false;
                        ErrorMsg = "ExeptionLimit" + ErrorMsg;
                    }
                    if (isValid == false)
                        break;
                }
                return isValid;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Tax Section.", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                // An exception during validation counts as invalid and leaves a fixed message for
                // Save to return.
                this.ErrorMsg = " failed to validate!";
                return false;
            }
        }

        public static string MODULENAME = "Tax Section Master";

        /// <summary>
        /// Writes one user log entry for an item. It describes the limit change, or the active flag
        /// change when LogForIsActive is true. A null item writes nothing.
        /// </summary>
        private void SaveLog(TaxSection objTaxSection, string forModule, bool LogForIsActive)
        {

            if (objTaxSection != null)
            {
                UserLog objUserLog = null;
                UserLogManager objUsrLogMgr = new UserLogManager(objSpineUserIdentity);
                UserPageManager objUsrPgMgr = new UserPageManager(this.objSpineUserIdentity);

                objUserLog = new UserLog();
                objUserLog.UserId = this.objSpineUserIdentity.UserId;
                objUserLog.EntryTime = DateTime.Now;
                // The page header of TaxSectionMaster serves as the module id and also appears in
                // the remarks.
                objUserLog.ModuleId = objUsrPgMgr.GetPageHeader("TaxSectionMaster");
                objUserLog.ActionId = 2;
                if (LogForIsActive == false)
                {
                    objUserLog.Remarks = String.Format("For FY {0} {1}, ({2}) {3} has been changed from {4} to {5}", objTaxSection.FromFy,objUserLog.ModuleId, objTaxSection.SectionHead, objTaxSection.SectionDetails, objTaxSection.OldExeptionLimit, objTaxSection.ExeptionLimit);
                }
                else
                {
                    // An active flag value of 1 is shown as Checked and any other value as
                    // Unchecked, so a change from 1 to 0 logs Checked to Unchecked.
                    objUserLog.Remarks = "For FY " + objTaxSection.FromFy  + " " + objUserLog.ModuleId + ", (" + objTaxSection.SectionHead + ") " + objTaxSection.SectionDetails + " has been changed from " + (objTaxSection.oldIsActive == 1 ? "Checked" : "Unchecked") + " to " + (objTaxSection.IsActive == 1 ? "Checked" : "Unchecked");
                }

                objUsrLogMgr.Save(objUserLog);
            }
        }
    }
}
