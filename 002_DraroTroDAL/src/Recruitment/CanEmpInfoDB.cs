using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace DraroTro.DAL.Recruitment
{
    /// <summary>
    /// Data access for the employee details of candidates (CanEmpInfo).
    /// </summary>
    public class CanEmpInfoDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Recruitment.CanEmpInfoDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public CanEmpInfoDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
    }
}
