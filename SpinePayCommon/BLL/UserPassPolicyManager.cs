using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the users' password state and history.</summary>
    public class UserPassPolicyManager
    {
        private UserPassPolicyDB objUserPassPolicyDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public UserPassPolicyManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objUserPassPolicyDB = new UserPassPolicyDB(mCompanyCode);
        }

        /// <summary>The password state of the user, or null when there is no such user.</summary>
        public UserPassPolicy GetItem(int userId)
        {
            return objUserPassPolicyDB.GetList(userId)?.FirstOrDefault();
        }

        /// <summary>The password state of every user.</summary>
        public List<UserPassPolicy> GetList()
        {
            return objUserPassPolicyDB.GetList();
        }

        /// <summary>Saves the password state of the user. Returns an empty string on success, else the error.</summary>
        public string Save(UserPassPolicy objUserPassPolicy)
        {
            if (objUserPassPolicyDB.Save(objUserPassPolicy) < 0)
            {
                return string.Format(SylaTec.Properties.Resources.SaveError, "password policy");
            }
            return string.Empty;
        }

        /// <summary>Clears the password history of the users. Returns an empty string on success, else the error.</summary>
        public string DeleteUserPassLog(UserPassLog objUserPassLog)
        {
            if (objUserPassPolicyDB.DeleteUserPassLog() < 0)
            {
                return string.Format(SylaTec.Properties.Resources.DeleteError, "password history");
            }
            return string.Empty;
        }
    }
}
