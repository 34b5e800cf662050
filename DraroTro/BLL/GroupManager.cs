/*
 * Reads the group master for the signed-in user's company. The constructor decrypts the identity's
 * company code and builds a GroupDB on it. GetList passes the call through, logs any exception as
 * minor and returns null instead of throwing.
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
    /// Contains the business logic relating to the group master.
    /// </summary>
    public class GroupManager
    {
        /// <summary>
        /// Resolved with Type.GetType when an error is logged; if it does not match this class's
        /// full name, the type handed to the log is null.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.GroupManager";

        private GroupDB objGroupDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public GroupManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objGroupDB = new GroupDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every group. Null on error.
        /// </summary>
        public List<Group> GetList()
        {
            try
            {
                return objGroupDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch group list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Null here means the fetch failed, so callers must check for it before using the
                // list.
                return null;
            }
        }
    }
}
