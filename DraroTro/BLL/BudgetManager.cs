using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the budget master and its settings.
    /// </summary>
    public class BudgetManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.BudgetManager";

        private BudgetDB objBudgetDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public BudgetManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objBudgetDB = new BudgetDB(mCompanyCode);
        }

        /// <summary>
        /// Whether any budget has been defined in the budget master. False on error.
        /// </summary>
        public bool IsBudgetMasterExist()
        {
            try
            {
                return objBudgetDB.IsBudgetMasterExist();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check budget master.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return false;
            }
        }

        /// <summary>
        /// Whether salary has already been processed for any month. False on error.
        /// </summary>
        public bool IsSalaryProcessExists()
        {
            try
            {
                return objBudgetDB.IsSalaryProcessExists();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check salary process data.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return false;
            }
        }

        /// <summary>
        /// Whether non-salary (budget expenditure) amounts exist for the salary column col_code.
        /// False on error.
        /// </summary>
        public bool IsNonSalaryExists(string col_code)
        {
            try
            {
                return objBudgetDB.IsNonSalaryExists(col_code);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check non salary data.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return false;
            }
        }

        /// <summary>
        /// Whether the budget areas (BudgetBase) hold the field FieldName; with IsActive 1 only
        /// the areas chosen for the budget count, with 0 every area. False on error.
        /// </summary>
        public bool IsFieldExists(string FieldName, int IsActive)
        {
            try
            {
                return objBudgetDB.IsFieldExists(FieldName, IsActive);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check budget field.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return false;
            }
        }
    }
}
