using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.DAL.EmployeeInfo;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the insurance policies of the employees.
    /// </summary>
    public class PoliciesManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.PoliciesManager";

        private PoliciesDB objPoliciesDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public PoliciesManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objPoliciesDB = new PoliciesDB(mCompanyCode);
        }

        /// <summary>
        /// The premium due in the month mnth_year on each policy (employee, salary head and
        /// premium amount) of the filtered employees of the salary batch batchId. Null on error.
        /// </summary>
        public List<Policies> GetPremiumAmount(int mnth_year, StandardFilters objStandardFilters, int batchId)
        {
            try
            {
                return objPoliciesDB.GetPremiumAmount(mnth_year, objStandardFilters, batchId, objSpineUserIdentity);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch policy premium amounts.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
