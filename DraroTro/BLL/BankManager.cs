/*
 * Provides the bank master list for one user. The constructor decrypts the user's company code and
 * builds a BankDB on it. GetList passes BankDB's list through; any exception is logged as Minor
 * and answered with null, so callers must tell null (failure) apart from a list.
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
    /// Contains the business logic relating to the bank master.
    /// </summary>
    public class BankManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.BankManager";

        private BankDB objBankDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public BankManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted, and BankDB is built on the
            // decrypted value.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objBankDB = new BankDB(mCompanyCode);
        }

        /// <summary>
        /// Every bank. Null on error.
        /// </summary>
        public List<Bank> GetList()
        {
            try
            {
                return objBankDB.GetList();
            }
            catch (Exception ex)
            {
                // The type is looked up by name so that the log records which manager failed.
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch bank list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
