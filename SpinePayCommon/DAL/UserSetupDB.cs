/*
 * Looks up a company's connection string and provider name in the application configuration. It
 * encodes the string and keeps the database object that the factory builds from the two values.
 */
using SylaTec;
using PelriZa.Factory;
using System;
using System.Configuration;

namespace SpinePayCommon.DAL
{
    /// <summary>Data access for the user setup of a company; only the connection is made from it.</summary>
    public class UserSetupDB
    {
        PelriZa.Interface.IDatabase objDB = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public UserSetupDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // A company code with no configuration entry makes this line throw.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
    }
}
