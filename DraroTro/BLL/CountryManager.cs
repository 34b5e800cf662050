/*
 * Serves the country list to callers: the constructor works out the company code from the
 * signed-in identity and binds a CountryDB to it, and GetList hands back that DB's list, or logs
 * the exception and returns null.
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
    /// Contains the business logic relating to the country master.
    /// </summary>
    public class CountryManager
    {
        /// <summary>
        /// Must match this class's full name so that Type.GetType can find the type recorded with
        /// each logged error.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.CountryManager";

        private CountryDB objCountryDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public CountryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The code handed to CountryDB is the identity's CompanyCode after
            // GlobalFunctions.SpineDecrypt.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCountryDB = new CountryDB(mCompanyCode);
        }

        /// <summary>
        /// Every country. Null on error.
        /// </summary>
        public List<Country> GetList()
        {
            try
            {
                return objCountryDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch country list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
