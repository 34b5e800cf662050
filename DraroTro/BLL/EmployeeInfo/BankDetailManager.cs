using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the bank details of the employees.
    /// </summary>
    public class BankDetailManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.BankDetailManager";

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public BankDetailManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

        /// <summary>
        /// The account bases a bank detail can have (the constants of BankDetail.AccBaseType), as
        /// value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<EntityConstant> GetAccBaseList()
        {
            try
            {
                EntityConstantDB objEntityConstantDB = new EntityConstantDB(mCompanyCode);
                return objEntityConstantDB.GetList("BankDetail", "AccBaseType");
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch account base list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
