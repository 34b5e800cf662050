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
    /// Contains the business logic relating to the nominees of the employees.
    /// </summary>
    public class NomineeInfoManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.NomineeInfoManager";

        private NomineeInfoDB objNomineeInfoDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public NomineeInfoManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objNomineeInfoDB = new NomineeInfoDB(mCompanyCode);
        }

        /// <summary>
        /// The nominees of the filtered employees the user may see (emp_code above 0: of that
        /// employee only). Null on error.
        /// </summary>
        public List<NomineeInfo> GetList(int emp_code, StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                return objNomineeInfoDB.GetList(emp_code, objStandardFilters, objSpineUserIdentity);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                BelvaVik.ExceptionLog("Cannot fetch nominee list.", ex, objType, BelvaVik.BelvaVikType.Minor);
                return null;
            }
        }
    }
}
