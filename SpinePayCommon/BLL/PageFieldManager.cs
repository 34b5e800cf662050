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

        /// <summary>
        /// The fields that a report's extra filter condition can use: those of the report's page
        /// (reportType is its page code), only of the table tabName when it is given. Two lists
        /// come back: [0] the number fields, [1] the other (text and date) fields, each item
        /// with Value "table.field" and Text the caption. Empty lists on error.
        /// </summary>
        public List<List<object>> GetReportWriterExtraFilterCondFields(string reportType, string tabName, bool includeInactive)
        {
            List<object> lstNumber = new List<object>();
            List<object> lstText = new List<object>();
            List<PageField> lstPageField = objPageFieldDB.GetListByPage(reportType, tabName, includeInactive) ?? new List<PageField>();
            foreach (PageField obj in lstPageField)
            {
                object item = new { Value = obj.TabName + "." + obj.FieldName, Text = obj.FieldCaption };
                if (NumberTypes.Contains(obj.objFieldType?.FieldTypeName ?? ""))
                {
                    lstNumber.Add(item);
                }
                else
                {
                    lstText.Add(item);
                }
            }
            return new List<List<object>>() { lstNumber, lstText };
        }

        private static readonly List<string> NumberTypes = new List<string>() { "System.Byte", "System.Int16", "System.Int32", "System.Int64", "System.Single", "System.Double", "System.Decimal" };

        /// <summary>The fields fld of the tables grp; see GetList(string, bool, bool).</summary>
        public List<PageField> GetList(List<string> grp, List<string> fld, bool isLocal = false, bool isForListingComponent = false)
        {
            return objPageFieldDB.GetList(grp, fld, isLocal, isForListingComponent);
        }
    }
}
