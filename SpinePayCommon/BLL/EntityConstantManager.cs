/*
 * Hands requests for the fixed lists to the data layer of the signed-in user's company. The
 * constructor decrypts the company code carried in the identity and builds the data object with
 * it, and GetList forwards the table and field names unchanged.
 */
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the fixed lists (EntityConstant).</summary>
    public class EntityConstantManager
    {
        private EntityConstantDB objEntityConstantDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public EntityConstantManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // A null identity throws here, before the data object is built.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objEntityConstantDB = new EntityConstantDB(mCompanyCode);
        }

        /// <summary>The items of the list tabName/fieldName.</summary>
        public List<EntityConstant> GetList(string tabName, string fieldName)
        {
            return objEntityConstantDB.GetList(tabName, fieldName);
        }
    }
}
