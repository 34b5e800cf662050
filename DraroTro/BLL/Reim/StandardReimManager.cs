/*
 * Builds a company's standard reimbursement list by asking the grade table for every grade and
 * then the reimbursement table for each grade's heads, joining the results in grade order. The
 * constructor decrypts the caller's company code once and shares it with both data objects. Any
 * failure is logged and returned to the caller as null.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Reim;
using DraroTro.DAL;
using DraroTro.DAL.Reim;

namespace DraroTro.BLL.Reim
{
    /// <summary>
    /// Contains the business logic relating to the standard reimbursement master.
    /// </summary>
    public class StandardReimManager
    {
        /// <summary>
        /// Must stay equal to this class's full name, because the catch block turns this string
        /// back into a Type for the log entry.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.Reim.StandardReimManager";

        private StandardReimbursementDB objStandardReimbursementDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public StandardReimManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Must run before the next line, which builds the data object with the decrypted code;
            // a null identity throws here.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objStandardReimbursementDB = new StandardReimbursementDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// The standard reimbursement heads of every grade, grade by grade. Null on error.
        /// </summary>
        public List<StandardReimbursement> GetList()
        {
            try
            {
                List<StandardReimbursement> lstStandardReim = new List<StandardReimbursement>();
                GradeDB objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                // A null grade list makes foreach throw, so the catch returns null as well; no
                // grades gives an empty list.
                foreach (Grade objGrade in objGradeDB.GetList())
                {
                    // Runs one query per grade, so the cost grows with the number of grades.
                    List<StandardReimbursement> lstGradeReim = objStandardReimbursementDB.GetList(objGrade.GradeId);
                    // A null for any one grade throws away the heads already gathered, so the
                    // caller gets null rather than a partial list.
                    if (lstGradeReim == null)
                    {
                        return null;
                    }
                    lstStandardReim.AddRange(lstGradeReim);
                }
                return lstStandardReim;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch standard reimbursement list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
