/*
 * Provides the branch master list for one user. The constructor decrypts the user's company code
 * and hands it, with the identity itself, to BranchDB. GetList passes BranchDB's list through; any
 * exception it throws is logged as Minor and answered with null rather than a list.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the branch master.
    /// </summary>
    public class BranchManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.BranchManager";

        private BranchDB objBranchDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public BranchManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // Unlike BankDB, BranchDB also receives the user's identity along with the decrypted
            // company code.
            objBranchDB = new BranchDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every branch. Null on error.
        /// </summary>
        public List<Branch> GetList()
        {
            try
            {
                return objBranchDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch branch list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Callers must check for null before using the result.
                return null;
            }
        }
    }
}
