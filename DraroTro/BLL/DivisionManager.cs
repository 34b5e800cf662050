/*
 * Serves the division list: the constructor works out the company code from the signed-in identity
 * and builds a DivisionDB from it and the identity, and GetList returns that DB's list, or null
 * after logging any exception.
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
    /// Contains the business logic relating to the division master.
    /// </summary>
    public class DivisionManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.DivisionManager";

        private DivisionDB objDivisionDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public DivisionManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objDivisionDB = new DivisionDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every division. Null on error.
        /// </summary>
        public List<Division> GetList()
        {
            try
            {
                return objDivisionDB.GetList();
            }
            catch (Exception ex)
            {
                // Type.GetType with an unqualified name looks in this assembly, so MYNAMESPACE
                // must match the class's full name or the log gets a null type.
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch division list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Null, not an empty list, marks a failure.
                return null;
            }
        }
    }
}
