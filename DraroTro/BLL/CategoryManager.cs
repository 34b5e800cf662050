/*
 * Provides the category master list for one user. On construction the user's encrypted company
 * code is decrypted and given, with the identity, to CategoryDB, which GetList then reads. A
 * failed read is logged as a Minor exception under this class's type and comes back as null.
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
    /// Contains the business logic relating to the category master.
    /// </summary>
    public class CategoryManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.CategoryManager";

        private CategoryDB objCategoryDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public CategoryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Decrypted once per manager, so every GetList call reuses the same CategoryDB.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objCategoryDB = new CategoryDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every category. Null on error.
        /// </summary>
        public List<Category> GetList()
        {
            try
            {
                return objCategoryDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch category list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Null, unlike any list, signals that the read failed.
                return null;
            }
        }
    }
}
