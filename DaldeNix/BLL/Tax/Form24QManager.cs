/*
 * Holds shared state for Form 24Q operations: the constructor keeps the caller's identity,
 * decrypts its company code, and creates a database helper bound to that decrypted code.
 */
using System;

using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using SpineDBHelper;
using SylaTec;

using DaldeNix.BO;
using DaldeNix.DAL.Tax;

namespace DaldeNix.BLL.Tax
{
    public partial class Form24QManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Tax.Form24Q";

        private SpineUserIdentity objSpineUserIdentity = null;
        private Form24QDB objForm24QDB = null;
        private ExpensesDB objExpensesDB = null;

        private String ErrorMsg = "";
        private int retVal = 0;
        private string mCompanyCode = string.Empty;

        /// <summary>
        /// The identity must not be null, since its CompanyCode is read right away.
        /// </summary>
        public Form24QManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // This must run before the next line, because the helper is created with the decrypted
            // code.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objForm24QDB = new Form24QDB(mCompanyCode);
        }
    }
}
