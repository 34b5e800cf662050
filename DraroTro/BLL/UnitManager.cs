/*
 * Lists units for the signed-in user's company through a unit data object built with the decrypted
 * company code and the identity. Exceptions are logged as minor and reach the caller as null.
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
    /// Contains the business logic relating to the unit master.
    /// </summary>
    public class UnitManager
    {
        /// <summary>
        /// Keep equal to the full class name, because it is turned back into a Type for the
        /// exception log.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.UnitManager";

        private UnitDB objUnitDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public UnitManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objUnitDB = new UnitDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every unit. Null on error.
        /// </summary>
        public List<EmpUnit> GetList()
        {
            try
            {
                // The data object's list is returned without filtering.
                return objUnitDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch unit list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
