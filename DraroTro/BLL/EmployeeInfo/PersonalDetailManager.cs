/*
 * Deletes an employee's personal details for the signed-in company and records each successful
 * delete in the user log. The constructor decrypts the company code from the user identity and
 * builds the data access object with it. Delete removes the rows by emp_code and calls AddLog only
 * when at least one row went.
 */
using System;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.DAL.EmployeeInfo;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the personal details of the employees.
    /// </summary>
    public class PersonalDetailManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.PersonalDetailManager";

        private PersonalDetailDB objPersonalDetailDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public PersonalDetailManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The decrypted company code is used both by the data access object and by AddLog's
            // page lookup, so it is set before either is built.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objPersonalDetailDB = new PersonalDetailDB(mCompanyCode);
        }

        /// <summary>
        /// Deletes the personal details of an employee. Returns an empty string on success, the
        /// reference error when nothing was deleted and the delete error on an exception.
        /// </summary>
        public string Delete(DraroTro.BO.Employee obj)
        {
            try
            {
                int retVal = objPersonalDetailDB.Delete(obj.emp_code);
                if (retVal >= 1)
                {
                    // Logging runs inside the try after the rows are gone, so an error while
                    // logging returns DeleteError even though the delete itself succeeded.
                    AddLog(obj);
                    return string.Empty;
                }
                return SylaTec.Properties.Resources.DeleteRefError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete personal details.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        private void AddLog(DraroTro.BO.Employee obj)
        {
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = userpageDB.GetPageHeader("PersonalDetail");
            ul.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.Delete;
            // The remark starts with the page header stored in ModuleId. It then names the
            // employee by display code (emp_t_code), not the emp_code used for the delete.
            ul.Remarks = ul.ModuleId + " record deleted : " + string.Format("Employee Code - {0}, Employee Name - {1}", obj.emp_t_code, obj.emp_name);
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
