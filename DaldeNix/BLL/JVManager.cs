/*
 * Builds a manager from a user identity, keeping the identity and deriving the company code once
 * at construction through SpineDecrypt.
 */
using DaldeNix.DAL;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.JVManager";
        private string mCompanyCode = string.Empty;

        /// <summary>
        /// Starts null, and the constructor does not create it.
        /// </summary>
        private DraroTro.DAL.Loan.LoanMasterDB objLoanMasterDB = null;
        private SpineEssData.SpineEssData objEssData = new SpineEssData.SpineEssData();

        /// <summary>
        /// A null objSpineUserIdentity throws NullReferenceException here, because its CompanyCode is read
        /// during construction.
        /// </summary>
        public JVManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The key comes from getHashKey on a fixed GlobalFunctions constant, and the
            // identity's CompanyCode is the input.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

    }
}
