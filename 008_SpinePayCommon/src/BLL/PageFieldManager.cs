using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the page fields and their captions.</summary>
    public class PageFieldManager
    {
        private const string MYNAMESPACE = "SpinePayCommon.BLL.PageFieldManager";

        private PageFieldDB objPageFieldDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public PageFieldManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objPageFieldDB = new PageFieldDB(mCompanyCode);
        }

        /// <summary>
        /// The caption of the field in the list, or defaultValue when the list has no such
        /// field.
        /// </summary>
        public static string FieldCaption(List<PageField> lstPageField, string fieldName, string defaultValue = "")
        {
            return lstPageField?.Where(a => a.FieldName == fieldName).FirstOrDefault()?.FieldCaption ?? defaultValue;
        }

        /// <summary>
        /// The fields of the table; with isLocal also the fields its key fields refer to, with
        /// isForListingComponent only the fields a list shows.
        /// </summary>
        public List<PageField> GetList(string tabName, bool isLocal, bool isForListingComponent = false)
        {
            return objPageFieldDB.GetList(tabName, isLocal, isForListingComponent);
        }

        /// <summary>The fields of the tables; see GetList(string, bool, bool).</summary>
        public List<PageField> GetList(List<string> lstTabName, bool isLocal, bool isForListingComponent)
        {
            return objPageFieldDB.GetList(lstTabName, null, isLocal, isForListingComponent);
        }

        /// <summary>The fields fld of the tables grp; see GetList(string, bool, bool).</summary>
        public List<PageField> GetList(List<string> grp, List<string> fld, bool isLocal = false, bool isForListingComponent = false)
        {
            return objPageFieldDB.GetList(grp, fld, isLocal, isForListingComponent);
        }
    }
}
