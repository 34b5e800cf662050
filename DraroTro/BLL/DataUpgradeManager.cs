using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SylaTec;
using SpinePayCommon.BO;
using SpineDBHelper;
using DraroTro.BO;
using DraroTro.BO.Helper.DataUpgrade;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to upgrading the database to the version this build
    /// expects (SpinePayFilters.UpgradedNo).
    /// </summary>
    public class DataUpgradeManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.DataUpgradeManager";

        private DataUpgradeDB objDataUpgradeDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public DataUpgradeManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objDataUpgradeDB = new DataUpgradeDB(mCompanyCode);
        }

        /// <summary>
        /// Whether the database is already at the expected version. False on error.
        /// </summary>
        public bool ValidateUpgradeNo(SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                return objDataUpgradeDB.ValidateUpgradeNo(objSpineUserIdentity);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot validate upgrade number.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return false;
            }
        }

        /// <summary>
        /// Runs the start-up scripts and then, in list order, every upgrade step of
        /// SpinePayFilters.lstDataBaseVersion (and the country steps of this build's country)
        /// whose version is above the default company's version (PayNxNo). Each step is the
        /// DataUpgradeDB method named by Function; it takes the user name, and the licence data
        /// too when it has a second parameter. True when the database then validates; msg holds
        /// the outcome.
        /// </summary>
        public bool UpgradeDatabase(string userName, SpineEssData.SpineEssData objSpineEssData, ref string msg)
        {
            try
            {
                CompanyDB objCompanyDB = new CompanyDB(mCompanyCode, objSpineUserIdentity);
                Company objCompany = objCompanyDB.GetCompanyAllDataList()?.Where(x => x.IsDefault == 1).FirstOrDefault();
                Version currentVersion = ToVersion(objCompany == null ? "" : objCompany.PayNxNo);

                objDataUpgradeDB.InitialScripts(objSpineUserIdentity.AvoidMenuList, objSpineEssData);

                List<DataBaseVersion> lstSteps = SpinePayFilters.lstDataBaseVersion.ToList();
                lstSteps.AddRange(SpinePayFilters.lstCountryWiseDataBaseVersion.Where(a => a.CountryCode == SpinePayFilters.CountryCode));
                foreach (DataBaseVersion step in lstSteps)
                {
                    if (ToVersion(step.Version) <= currentVersion)
                    {
                        continue;
                    }
                    MethodInfo method = typeof(DataUpgradeDB).GetMethod(step.Function);
                    if (method == null)
                    {
                        msg = "Upgrade step " + step.Function + " not found.";
                        return false;
                    }
                    object[] args = method.GetParameters().Length > 1 ? new object[] { userName, objSpineEssData } : new object[] { userName };
                    method.Invoke(objDataUpgradeDB, args);
                }

                if (objDataUpgradeDB.ValidateUpgradeNo(objSpineUserIdentity))
                {
                    msg = string.Format("Application upgraded to version {0}", SpinePayFilters.UpgradedNo);
                    AddLog(msg);
                    return true;
                }
                msg = string.Format("Failed to upgrade application to version {0}", SpinePayFilters.UpgradedNo);
                return false;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot upgrade database.", ex, objType, ExceptionHandler.ExceptionType.Major);
                msg = string.Format("Failed to upgrade application to version {0}", SpinePayFilters.UpgradedNo);
                return false;
            }
        }

        /// <summary>
        /// "10.2.0.5" as a Version; an empty or unreadable text counts as 0.0, below every step.
        /// </summary>
        private static Version ToVersion(string version)
        {
            Version v;
            return Version.TryParse((version ?? "").Trim(), out v) ? v : new Version(0, 0);
        }

        private void AddLog(string remark)
        {
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = "Upgrade";
            ul.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.Update;
            ul.Remarks = remark;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
