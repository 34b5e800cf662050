/*
 * Fetches one recruitment candidate by id. The constructor decrypts the identity's company code
 * and builds a CandidateMasterDB from it. GetItem passes the id straight through, and any
 * exception is logged as Minor and returned as null.
 */
using System;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Recruitment;
using DraroTro.DAL.Recruitment;

namespace DraroTro.BLL.Recruitment
{
    /// <summary>
    /// Contains the business logic relating to the candidate master (recruitment).
    /// </summary>
    public class CandidateMasterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Recruitment.CandidateMasterManager";

        private CandidateMasterDB objCandidateMasterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public CandidateMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The decrypted code, not the identity's raw CompanyCode, is what CandidateMasterDB
            // receives. It is computed once here and reused by every later call.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCandidateMasterDB = new CandidateMasterDB(mCompanyCode);
        }

        /// <summary>
        /// One candidate by CandidateID. Null when there is none or on error.
        /// </summary>
        public CandidateMaster GetItem(int CandidateID)
        {
            try
            {
                return objCandidateMasterDB.GetItem(CandidateID);
            }
            catch (Exception ex)
            {
                // The full type name must match this class so the error log names it.
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch candidate details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Callers cannot tell a failed read from a missing candidate, since both give
                // null.
                return null;
            }
        }
    }
}
