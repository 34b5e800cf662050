/*
 * Reads the grade-wise leave settings for the signed-in user's company. The constructor decrypts
 * the identity's company code and hands it, with the identity, to a LeaveInfoDB. GetList forwards
 * to it; any exception is logged as minor and turned into a null result, so callers must check for
 * null rather than catch.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Leave;
using DraroTro.DAL.Leave;

namespace DraroTro.BLL.Leave
{
    /// <summary>
    /// Contains the business logic relating to the grade-wise leave settings (leave info).
    /// </summary>
    public class LeaveInfoManager
    {
        /// <summary>
        /// Looked up with Type.GetType in the error path; a mismatch with the class's full name
        /// gives the log a null type.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.Leave.LeaveInfoManager";

        private LeaveInfoDB objLeaveInfoDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LeaveInfoManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLeaveInfoDB = new LeaveInfoDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// The leave settings of every grade. Null on error.
        /// </summary>
        public List<LeaveInfo> GetList()
        {
            try
            {
                return objLeaveInfoDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave info list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
