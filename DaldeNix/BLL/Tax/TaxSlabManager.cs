/*
 * Wraps one read of tax slabs behind a manager bound to the user's company. The constructor
 * decrypts the company code from the identity and builds the slab DB object with it, so every
 * later call uses that plain code. GetList passes the year and regime straight through, and an
 * exception there comes back to the caller as null.
 */
#region Override Default Directives

#pragma warning disable 0219, 0162, 1591

#endregion

#region Import Directives

using System;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DaldeNix.DAL;
using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BO.Tax;
using DaldeNix.DAL.Tax;
using SylaTec;
#endregion

namespace DaldeNix.BLL.Tax
{   
    /// <summary>
    /// Reads tax slabs for a financial year and regime. Failures are logged and returned as null.
    /// </summary>
    public class TaxSlabManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.TaxSlabManager";
        #region Variable Declarations
        TaxSlabDB objTaxSlabDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        #endregion
        #region "Common Procedures"
        public bool IsImport = false;
        string ErrorMsg = "";
        int retVal = 0;
        string mCompanyCode = string.Empty;
        #endregion
        #region Constructor
        public TaxSlabManager(SpineUserIdentity objSpineUserIdentity) 
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity holds the company code encrypted. It is decrypted once here, and the DB
            // object below must get the plain code.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objTaxSlabDB = new TaxSlabDB(mCompanyCode);
        }
        #endregion
        /// <summary>
        /// Get Tax slab List
        /// </summary>
        /// <returns>null/return at least a blank row</returns>
        public System.Collections.Generic.List<DraroTro.BO.Tax.TaxSlab> GetList(int FromFy, byte Taxregime_2021 = 0)
        {
            try
            {
                // When the caller omits Taxregime_2021 it is 0, and both arguments reach the DB
                // layer unchanged.
                return objTaxSlabDB.GetList(FromFy, Taxregime_2021);
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax slab list.", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                // A null result here means failure, because the exception is logged and not
                // rethrown.
                return null;
            }
        }

        public static string MODULENAME = "Tax Slab";
    }
}
