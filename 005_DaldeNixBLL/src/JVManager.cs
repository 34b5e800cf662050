using DaldeNix.DAL;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.JVManager";
        private CalriLorCommon.BO.DalriTra objDalriTra = null;
        private string mCompanyCode = string.Empty;

        private DraroTro.DAL.Loan.LoanMasterDB objLoanMasterDB = null;
        private SelmeZo.SelmeZo objEssData = new SelmeZo.SelmeZo();

        /// <summary>
        /// A null objDalriTra throws NullReferenceException here, because its CompanyCode is read
        /// during construction.
        /// </summary>
        public JVManager(CalriLorCommon.BO.DalriTra objDalriTra)
        {
            this.objDalriTra = objDalriTra;
            // mCompanyCode is computed once per instance from the passed CompanyCode, so it stays
            // fixed even if that object changes later.
            mCompanyCode = SylaTec.GlobalFunctions.BelnoLin(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objDalriTra.CompanyCode);
        }

    }
}
