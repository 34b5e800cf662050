using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the currency master.
    /// </summary>
    public class CurrencyManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.CurrencyManager";

        private CurrencyDB objCurrencyDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public CurrencyManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCurrencyDB = new CurrencyDB(mCompanyCode);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public CurrencyManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objCurrencyDB = new CurrencyDB(provider, dbType);
        }

        /// <summary>
        /// Every currency. Null on error.
        /// </summary>
        public List<Currency> GetList()
        {
            try
            {
                return objCurrencyDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch currency list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
