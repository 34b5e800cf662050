using System;
using SylaTec;
using SpinePayCommon.BO;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the dashboard. Its callers only create it for
    /// the signed-in user.
    /// </summary>
    public class DashboardManager
    {
        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public DashboardManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }
    }
}
