using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the user activity log.</summary>
    public class UserLogManager
    {
        private UserLogDB objUserLogDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public UserLogManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objUserLogDB = new UserLogDB(mCompanyCode);
        }

        /// <summary>
        /// Adds the entry. An entry without user or address is made in the name of the
        /// signed-in user. Returns an empty string on success, else the error.
        /// </summary>
        public string Save(UserLog objUserLog)
        {
            if (objUserLog.UserId == 0)
            {
                objUserLog.UserId = objSpineUserIdentity.UserId;
            }
            if (objUserLog.IPAddress == null)
            {
                objUserLog.IPAddress = objSpineUserIdentity.IPAddress;
            }
            if (objUserLogDB.Save(objUserLog) < 0)
            {
                return string.Format(SylaTec.Properties.Resources.SaveError, "log");
            }
            return string.Empty;
        }
    }
}
