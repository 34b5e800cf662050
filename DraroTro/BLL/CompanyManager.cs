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
    /// Contains the business logic relating to the company master (user_info).
    /// </summary>
    public class CompanyManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.CompanyManager";

        /// <summary>
        /// The page header of the company master, set by the controller and used in titles.
        /// </summary>
        public static string MODULENAME = "Manage Company";

        private CompanyDB objCompanyDB = null;

        SpineUserIdentity objSpineUserIdentity = null;
        private string ErrorMsg = "";
        int retVal = 0;

        private string mCompanyCode = string.Empty;

        public CompanyManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCompanyDB = new CompanyDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every company, retired ones included. Null on error.
        /// </summary>
        public List<Company> GetList()
        {
            try
            {
                return objCompanyDB.GetCompanyAllDataList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch company list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Every company with all its fields (attachments, tax and address details). Null on
        /// error.
        /// </summary>
        public List<Company> GetCompanyAllDataList()
        {
            try
            {
                return objCompanyDB.GetCompanyAllDataList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch company list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One company by its id. Null on error.
        /// </summary>
        public Company GetItem(int CompId)
        {
            try
            {
                return objCompanyDB.GetItem(CompId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch company details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The database version a new company is created with: that of the default company.
        /// Empty when there is no default company or on error.
        /// </summary>
        public string GetUpgradeVersion()
        {
            try
            {
                Company objDefault = objCompanyDB.GetCompanyAllDataList()?.Where(x => x.IsDefault == 1).FirstOrDefault();
                return objDefault == null ? string.Empty : objDefault.UpgradeVersion;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch upgrade version.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return string.Empty;
            }
        }

        /// <summary>
        /// The code proposed for a new company: one more than the highest numeric company code,
        /// so "1" when there is none. Codes that are not numbers count as 0.
        /// </summary>
        public string GetMaxCompCode()
        {
            try
            {
                List<Company> lstCompany = objCompanyDB.GetCompanyAllDataList() ?? new List<Company>();
                int maxCode = lstCompany.Count == 0 ? 0 : lstCompany.Max(x => Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(x.CompCode ?? "")));
                return Convert.ToString(maxCode + 1);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch max company code.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return string.Empty;
            }
        }

        /// <summary>
        /// The number of live employees of one company; isEssEnabled counts only those whose
        /// payroll has started (SaaS clients). 0 on error.
        /// </summary>
        public int GetLiveEmployeeCountCompanyWise(int CompId, bool isEssEnabled)
        {
            try
            {
                EmployeeDB objEmployeeDB = new EmployeeDB(mCompanyCode, objSpineUserIdentity);
                return objEmployeeDB.GetLiveEmployeeCountCompanyWise(CompId, isEssEnabled);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch live employee count of company.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return 0;
            }
        }

        /// <summary>
        /// Saves a company after checking the name, the code (required and unique) and the fields
        /// the page marks mandatory. Returns an empty string on success, otherwise the message.
        /// </summary>
        public string Save(Company obj, List<PageField> lstPageField)
        {
            try
            {
                retVal = 0;
                ErrorMsg = string.Empty;
                // The mode is taken before the save, which gives a new company its id.
                SpinePayCommon.BO.UserLog.UserLogMode mode = obj.CompId == 0 ? SpinePayCommon.BO.UserLog.UserLogMode.New : SpinePayCommon.BO.UserLog.UserLogMode.Edit;
                if (ValidateData(obj, lstPageField))
                    retVal = objCompanyDB.Save(obj);

                if (retVal >= 1)
                {
                    AddLog(mode, obj);
                    return string.Empty;
                }
                return ErrorMsg == string.Empty ? SylaTec.Properties.Resources.SaveError : ErrorMsg;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save company master.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Deletes a company. Returns an empty string on success, the reference error when the
        /// company is in use or the default company, and the delete error on an exception.
        /// </summary>
        public string Delete(Company obj)
        {
            try
            {
                Company objExisting = objCompanyDB.GetItem(obj.CompId);
                if (objExisting == null || objExisting.IsDefault == 1)
                {
                    return SylaTec.Properties.Resources.DeleteRefError;
                }
                retVal = objCompanyDB.Delete(objExisting);
                if (retVal >= 1)
                {
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Delete, objExisting);
                    return string.Empty;
                }
                return SylaTec.Properties.Resources.DeleteRefError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete company.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Retires a company (IsRetire 1) and then deactivates its employees. True only when both
        /// succeed.
        /// </summary>
        public bool CompanyDeactivate(Company obj)
        {
            try
            {
                retVal = objCompanyDB.CompanyDeactivate(obj.CompId);
                if (retVal >= 1)
                {
                    EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                    return objEmployeeManager.DeactivateEmployeeOfCompany(obj);
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot deactivate company.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return false;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so ErrorMsg holds one message.
        /// </summary>
        private bool ValidateData(Company obj, List<PageField> lstPageField)
        {
            try
            {
                bool Isvalid = true;
                List<Company> lstCompany = objCompanyDB.GetCompanyAllDataList() ?? new List<Company>();
                if (!Validate.InputString(obj.com_name, ref ErrorMsg, true))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} {1}", FieldCaption(lstPageField, "com_name"), ErrorMsg);
                }
                else if (!Validate.InputString(obj.CompCode, ref ErrorMsg, true))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} {1}", FieldCaption(lstPageField, "CompCode"), ErrorMsg);
                }
                else if (lstCompany.Any(x => x.CompId != obj.CompId && string.Equals((x.CompCode ?? "").Trim(), obj.CompCode.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    Isvalid = false;
                    ErrorMsg = string.Format("{0} already exists.", FieldCaption(lstPageField, "CompCode"));
                }
                else if (lstPageField != null)
                {
                    List<string> lstAlreadyValidated = new List<string>() { "com_name", "CompCode" };
                    foreach (PageField pf in lstPageField.Where(a => a.IsMendatory == 1 && !lstAlreadyValidated.Exists(b => b.Equals(a.FieldName))))
                    {
                        // A page field with no matching Company property is skipped.
                        System.Reflection.PropertyInfo pInfo = obj.GetType().GetProperty(pf.FieldName);
                        if (pInfo != null)
                        {
                            Isvalid = Validate.UserDefinedMandatory(pf.FieldCaption, pInfo.PropertyType, pInfo.GetValue(obj), ref ErrorMsg);
                            if (!Isvalid)
                                break;
                        }
                    }
                }
                return Isvalid;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to validate company.", ex, objType, ExceptionHandler.ExceptionType.Major);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            return SpinePayCommon.BLL.PageFieldManager.FieldCaption(lstPageField, FieldName, "");
        }

        private void AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, Company obj)
        {
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = userpageDB.GetPageHeader("user_info");
            ul.ActionId = (byte)pAction;
            string remark = string.Format("Company Code - {0}, Company Name - {1}", obj.CompCode, obj.com_name);
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.New)
                ul.Remarks = ul.ModuleId + " new record added : " + remark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit)
                ul.Remarks = ul.ModuleId + " record edited : " + remark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
                ul.Remarks = ul.ModuleId + " record deleted : " + remark;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
