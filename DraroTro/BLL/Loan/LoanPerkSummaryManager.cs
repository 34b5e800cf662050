using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Loan;
using DraroTro.DAL.Loan;

namespace DraroTro.BLL.Loan
{
    /// <summary>
    /// Contains the business logic relating to the loan perquisite summary: the month by month
    /// interest perquisite of the loans, worked out by the tax projection.
    /// </summary>
    public class LoanPerkSummaryManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Loan.LoanPerkSummaryManager";

        private LoanPerkSummaryDB objLoanPerkSummaryDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LoanPerkSummaryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLoanPerkSummaryDB = new LoanPerkSummaryDB(mCompanyCode);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public LoanPerkSummaryManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objLoanPerkSummaryDB = new LoanPerkSummaryDB(provider, dbType);
        }

        /// <summary>
        /// The perquisite summary rows of one employee for the months fromMnthYear..toMnthYear;
        /// loan_no above 0 keeps one loan. Null on error.
        /// </summary>
        public List<LoanPerkSummary> GetList(int emp_code, int fromMnthYear, int toMnthYear, int loan_no)
        {
            try
            {
                return objLoanPerkSummaryDB.GetList(emp_code, fromMnthYear, toMnthYear, loan_no);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch loan perquisite summary.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Replaces the perquisite summary of the loan loan_no for the months
        /// fromMnthYear..toMnthYear with the given rows. Returns an empty string on success,
        /// otherwise the save error.
        /// </summary>
        public string Save(List<LoanPerkSummary> lstLoanPerkSummary, int fromMnthYear, int toMnthYear, int loan_no)
        {
            try
            {
                int retVal = objLoanPerkSummaryDB.Save(lstLoanPerkSummary, fromMnthYear, toMnthYear, loan_no);
                return retVal >= 0 ? string.Empty : SylaTec.Properties.Resources.SaveError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save loan perquisite summary.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
    }
}
