using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the multi-group masters (group types and the
    /// groups of each type).
    /// </summary>
    public class GroupMultiMastManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.GroupMultiMastManager";

        private GroupMultiMastDB objGroupMultiMastDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public GroupMultiMastManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objGroupMultiMastDB = new GroupMultiMastDB(mCompanyCode);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public GroupMultiMastManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objGroupMultiMastDB = new GroupMultiMastDB(provider, dbType);
        }

        /// <summary>
        /// The multi-group types (their employee field and the salary variable they attach to).
        /// Null on error.
        /// </summary>
        public List<MultiGroupTypeMaster> GetGroupMultiTypeMast()
        {
            try
            {
                return objGroupMultiMastDB.GetGroupMultiTypeMast();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch multi group types.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One group of the multi-group master by its id. Null on error.
        /// </summary>
        public GroupMultiMast GetItem(int GroupId)
        {
            try
            {
                return objGroupMultiMastDB.GetItem(GroupId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch multi group details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
