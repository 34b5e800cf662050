using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Reim;
using DraroTro.BO.Salary;
using DraroTro.DAL.Reim;

namespace DraroTro.BLL.Reim
{
    /// <summary>
    /// Contains the business logic relating to the reimbursement master (reim_mas): the yearly
    /// reimbursement entitlements and balances of the employees.
    /// </summary>
    public class ReimMasterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Reim.ReimMasterManager";

        private ReimbursementMasterDB objReimbursementMasterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>The message of the last failed update, read by the callers.</summary>
        public string ErrorMsg = "";

        private string mCompanyCode = string.Empty;

        public ReimMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objReimbursementMasterDB = new ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public ReimMasterManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objReimbursementMasterDB = new ReimbursementMasterDB(provider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// The reimbursements of one employee for the reimbursement year holding the month
        /// mnth_year. Null on error.
        /// </summary>
        public List<ReimbursementMaster> GetList(int mnth_year, int emp_code)
        {
            try
            {
                return objReimbursementMasterDB.GetList(0, null, emp_code, null, mnth_year, 0, 0, null);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch reimbursement list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The reimbursements of the employees of the salary batch batchId whose reimbursement
        /// year holds a month of fromMnthYear..toMnthYear. Null on error.
        /// </summary>
        public List<ReimbursementMaster> GetList(int batchId, int fromMnthYear, int toMnthYear)
        {
            try
            {
                StandardFilters objStandardFilters = new StandardFilters();
                objStandardFilters.BatchID = Convert.ToString(batchId);
                return objReimbursementMasterDB.GetList(0, objStandardFilters, 0, null, 0, 0, 0, null)?.Where(x => x.year1 <= toMnthYear && x.year2 >= fromMnthYear).ToList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch reimbursement list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The balance of one reimbursement head of an employee for the period year1..year2; 0
        /// when there is none or on error.
        /// </summary>
        public double GetBalAmount(int emp_code, int year1, int year2, string col_code)
        {
            try
            {
                ReimbursementMaster objReim = objReimbursementMasterDB.GetList(0, null, emp_code, null, 0, year1, year2, col_code)?.FirstOrDefault();
                return objReim == null ? 0 : objReim.bal_amount;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch reimbursement balance.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return 0;
            }
        }

        /// <summary>
        /// The yearly reimbursement amounts of the employees of one grade for the employee CTC of
        /// mnth_year (emp_code, col_code, col_name, amt, round_to); printInPayslip keeps the heads
        /// printed (or not printed) in the payslip. Null on error.
        /// </summary>
        public DataTable GetEmpCTCReimAmt(int GradeId, int mnth_year, SalaryColumn.PrintInPayslip? printInPayslip)
        {
            return GetEmpCTCReimAmt(new List<int>() { GradeId }, mnth_year, printInPayslip);
        }

        /// <summary>
        /// The same for the employees of several grades. Null on error.
        /// </summary>
        public DataTable GetEmpCTCReimAmt(List<int> lstGradeId, int mnth_year, SalaryColumn.PrintInPayslip? printInPayslip)
        {
            try
            {
                return objReimbursementMasterDB.GetEmpCTCReimAmt(lstGradeId, mnth_year, printInPayslip);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee CTC reimbursement amounts.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Works the reimbursement master of the filtered employees out again for the
        /// reimbursement year of year up to mnth_year: the entitlement accrued from the salary
        /// structure, or with isFromSalary from the salary paid, the amounts used and the
        /// balances. lstColCode limits the heads (all when null); isFinal is set once the month's
        /// salary is final (saved or deleted). False with ErrorMsg set on failure.
        /// </summary>
        public bool UpdateReimValues(StandardFilters objStandardFilters, int year, List<string> lstColCode, int mnth_year, bool isFromSalary = false, bool isFinal = false)
        {
            try
            {
                ErrorMsg = string.Empty;
                bool result = objReimbursementMasterDB.UpdateReimValues(objStandardFilters, objSpineUserIdentity, year, lstColCode, mnth_year, isFromSalary, isFinal);
                if (!result)
                {
                    ErrorMsg = "Failed to update Reimbursement values.";
                }
                return result;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update reimbursement values.", ex, objType, ExceptionHandler.ExceptionType.Major);
                ErrorMsg = "Failed to update Reimbursement values.";
                return false;
            }
        }
    }
}
