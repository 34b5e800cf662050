using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Loan;
using DraroTro.DAL.Loan;

namespace DraroTro.BLL.Loan
{
    /// <summary>
    /// Contains the business logic relating to the loans of the employees (emploan).
    /// </summary>
    public class LoanMasterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Loan.LoanMasterManager";

        private LoanMasterDB objLoanMasterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;
        int retVal = 0;

        private string mCompanyCode = string.Empty;

        public LoanMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLoanMasterDB = new LoanMasterDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// One loan by its number, closed or not. Null when there is none or on error.
        /// </summary>
        public LoanMaster GetItem(int loan_no)
        {
            try
            {
                return objLoanMasterDB.GetList(objSpineUserIdentity, null, 0, loan_no, false)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The loans, closed ones included, of one employee, or of every employee when emp_code
        /// is 0. Null on error.
        /// </summary>
        public List<LoanMaster> GetList(int emp_code)
        {
            try
            {
                return objLoanMasterDB.GetList(objSpineUserIdentity, null, emp_code, 0, false);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Saves the tally ledger name (TlyLoanAcName) of each loan for the grade gradeId. Stops
        /// at the first failure. Returns an empty string on success, otherwise the save error;
        /// null on an exception.
        /// </summary>
        public string Save(List<LoanMaster> lstLoanMaster, int gradeId)
        {
            try
            {
                retVal = 1;
                Dictionary<string, object> newVals = null;
                foreach (LoanMaster obj in lstLoanMaster)
                {
                    newVals = new Dictionary<string, object>();
                    obj.TlyLoanAcName = (obj.TlyLoanAcName ?? "").Trim();
                    newVals.Add("TlyLoanAcName", obj.TlyLoanAcName);
                    retVal = objLoanMasterDB.Save(newVals, obj.loan_no, gradeId);
                    if (retVal <= 0)
                        break;
                }
                if (retVal >= 1)
                    return string.Empty;
                else
                    return SylaTec.Properties.Resources.SaveError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save loan tally names.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return null;
            }
        }
    }
}
