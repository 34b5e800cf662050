using SylaTec;
using PelriZa;
using PelriZa.Factory;
using System;
using System.Configuration;
using System.Data.OleDb;

namespace DraroTro.DAL
{
    /// <summary>
    /// Database upgrade steps: the fields and the constructor.
    /// </summary>
    public partial class DataUpgradeDB
    {
        PelriZa.Interface.IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// The database version this build of the product brings (the version the default company
        /// must carry once upgraded).
        /// </summary>
        string UpgradedNo
        {
            get { return SpineDBHelper.SpinePayFilters.UpgradedNo; }
        }

        public DataUpgradeDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
    }
}
