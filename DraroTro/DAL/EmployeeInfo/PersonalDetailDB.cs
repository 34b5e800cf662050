/*
 * Removes an employee's PersonalDetail rows through a database object built from the company's
 * connection string in the constructor. Delete sends one parameterised DELETE to objDB and passes
 * back its affected row count. So 0 means no row held that emp_code, while -1 signals a failure
 * that was logged.
 */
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

namespace DraroTro.DAL.EmployeeInfo
{
    /// <summary>
    /// Data access for employees' personal details (PersonalDetail).
    /// </summary>
    public class PersonalDetailDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeInfo.PersonalDetailDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public PersonalDetailDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // An unknown company code makes the connection string lookup return null, so this
            // throws.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Deletes the employee's personal details (PersonalDetail). The affected row count, or -1
        /// on error.
        /// </summary>
        public int Delete(int emp_code)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" DELETE FROM PersonalDetail WHERE emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                // mCmd1 is an instance field, so clearing keeps values from an earlier call off
                // the single ? marker; the order against setting CommandText does not matter.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete personal details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
