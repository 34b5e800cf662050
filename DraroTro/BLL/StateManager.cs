/*
 * Looks up a single state for the signed-in user's company through the state data object. Any
 * exception is logged as minor and returned as null instead of being thrown. The company code is
 * decrypted once, when the manager is built.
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
    /// Contains the business logic relating to the state master.
    /// </summary>
    public class StateManager
    {
        /// <summary>
        /// Keep equal to the full class name, because the log call resolves the Type from it.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.StateManager";

        private StateDB objStateDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public StateManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Must come before the next line, which builds the data object for this company; a
            // null identity throws here.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objStateDB = new StateDB(mCompanyCode);
        }

        /// <summary>
        /// One state by its id. Null on error.
        /// </summary>
        public State GetItem(int State_ID)
        {
            try
            {
                return objStateDB.GetItem(State_ID);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch state details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
