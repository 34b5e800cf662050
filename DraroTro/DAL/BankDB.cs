/*
 * Reads the bank master of a company database into Bank objects. Either constructor leaves objDB
 * ready to run queries. GetList builds its query in sb, runs it through objDB with the parameters
 * of mCmd1 and reads the rows from dr. The command, builder and reader are instance fields that
 * every call reuses, so one call must end before the next one starts on the same object.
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

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for the bank master (BankMaster).
    /// </summary>
    public class BankDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.BankDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public BankDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The connection string is looked up by the company code, and when no entry has that
            // name the lookup is null and the constructor throws. mProvider is then replaced by
            // its encoded form, and that encoded form is what the factory receives.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public BankDB(String mProvider, int dbType)
        {
            // mCompanyCode stays empty here, and the caller must pass the provider string already
            // encoded, in the form the first constructor would produce.
            this.mProvider = mProvider;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Every bank of the bank master, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Bank> GetList()
        {
            try
            {
                List<Bank> objList = new List<Bank>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT Bankid, BankName FROM BankMaster ORDER BY BankName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Bank obj = new Bank();
                            // Conversion.Val reads the leading number of the text, so a null id
                            // (an empty string after the concatenation) becomes 0 instead of
                            // throwing.
                            obj.Bankid = Convert.ToInt32(Conversion.Val(dr["Bankid"] + ""));
                            obj.BankName = Convert.ToString(dr["BankName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch bank list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // This closes a reader that an exception left open in the middle of the read; on
                // the normal path the reader is already closed.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }
    }
}
