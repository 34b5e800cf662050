using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the column setup (which salary column each statutory setup uses).</summary>
    public class ColumnSetupManager
    {
        private ColumnSetupDB objColumnSetupDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public ColumnSetupManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
        }

        /// <summary>
        /// The data layer is built from the caller's (encoded) connection string and database
        /// type; the company code stays empty.
        /// </summary>
        public ColumnSetupManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objColumnSetupDB = new ColumnSetupDB(provider, dbType);
        }

        /// <summary>Every setup; with onlyWithColumn only the setups that have a salary column.</summary>
        public List<ColumnSetup> GetList(bool onlyWithColumn)
        {
            return objColumnSetupDB.GetList(onlyWithColumn);
        }

        /// <summary>Every setup, grouped by its setup group.</summary>
        public Dictionary<string, List<ColumnSetup>> GetColumnSetupList()
        {
            return objColumnSetupDB.GetColumnSetupList();
        }
    }
}
