/*
 * Serves the family members of one employee: the constructor works out the company code from the
 * signed-in identity and binds a FamilyMembersDB to it, and GetList forwards the employee code,
 * returning null after logging any exception.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.DAL.EmployeeInfo;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the family members of the employees.
    /// </summary>
    public class FamilyMembersManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.FamilyMembersManager";

        private FamilyMembersDB objFamilyMembersDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public FamilyMembersManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // Unlike the department and division managers, this DB gets only the company code, not
            // the identity.
            objFamilyMembersDB = new FamilyMembersDB(mCompanyCode);
        }

        /// <summary>
        /// The family members of one employee. Null on error.
        /// </summary>
        public List<FamilyMembers> GetList(int emp_code)
        {
            try
            {
                // emp_code is handed on unchanged, with no check here.
                return objFamilyMembersDB.GetList(emp_code);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch family members.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Logged as Minor and not rethrown, so a failed query reaches the caller only as
                // null.
                return null;
            }
        }
    }
}
