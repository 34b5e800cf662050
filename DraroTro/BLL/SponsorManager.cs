/*
 * Reads sponsors for the signed-in user's company by passing each call straight to the sponsor
 * data object. Any exception becomes a logged minor error and a null result. The company code is
 * decrypted once in the constructor and kept for the life of the manager.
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
    /// Contains the business logic relating to the sponsor master.
    /// </summary>
    public class SponsorManager
    {
        /// <summary>
        /// Keep equal to the full class name, because the catch blocks look the Type up by this
        /// string.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.SponsorManager";

        private SponsorDB objSponsorDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public SponsorManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // Unlike the unit and reimbursement data objects, this one gets only the company code,
            // not the identity.
            objSponsorDB = new SponsorDB(mCompanyCode);
        }

        /// <summary>
        /// Every sponsor. Null on error.
        /// </summary>
        public List<Sponsor> GetList()
        {
            try
            {
                return objSponsorDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch sponsor list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One sponsor by its id. Null on error.
        /// </summary>
        public Sponsor GetItem(int SponsorId)
        {
            try
            {
                // Whatever the data object returns is passed through unchanged, including its
                // result for an unknown id.
                return objSponsorDB.GetItem(SponsorId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch sponsor details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
