using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.DAL.EmployeeInfo;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the salary of the employees' previous employment
    /// (taken into the income tax of the year they join).
    /// </summary>
    public class PreviousJobSalaryManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.PreviousJobSalaryManager";

        private PreviousJobSalaryDB objPreviousJobSalaryDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public PreviousJobSalaryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objPreviousJobSalaryDB = new PreviousJobSalaryDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public PreviousJobSalaryManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objPreviousJobSalaryDB = new PreviousJobSalaryDB(provider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// The previous employment salary of every employee, by employee and year. Null on error.
        /// </summary>
        public List<PreviousJobSalary> GetList()
        {
            try
            {
                return objPreviousJobSalaryDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch previous job salary list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The previous employment salary of one employee for the financial year starting in
        /// year (FromFy). Null when there is none or on error.
        /// </summary>
        public PreviousJobSalary GetItem(int emp_code, int year)
        {
            try
            {
                return objPreviousJobSalaryDB.GetList()?.Where(x => x.emp_code == emp_code && x.FromFy == year).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch previous job salary.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
