using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the pages of the application.</summary>
    public class UserPageManager
    {
        private UserPageDB objUserPageDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public UserPageManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objUserPageDB = new UserPageDB(mCompanyCode);
        }

        /// <summary>The header of the page with the code pageCode (empty when there is none).</summary>
        public string GetPageHeader(string pageCode)
        {
            return objUserPageDB.GetPageHeader(pageCode);
        }
    }
}
