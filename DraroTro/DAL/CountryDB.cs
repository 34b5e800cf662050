/*
 * Reads the country master for one company. The constructor looks up the company's connection
 * string and provider name in the application configuration and builds a database object from
 * them. GetList runs a fixed, parameterless query through that object and copies each row into a
 * Country. The string builder, the command and the reader are fields, so each call replaces what
 * the previous call left in them. Errors are logged and turned into a null result instead of an
 * exception.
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
    /// Data access for the country master (CountryMaster).
    /// </summary>
    public class CountryDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.CountryDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public CountryDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The company code must name a connection string in the configuration; otherwise the
            // indexer yields null and this line throws, so no instance is created.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every country, by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Country> GetList()
        {
            try
            {
                List<Country> objList = new List<Country>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT CountryId, CountryName FROM CountryMaster WHERE 1=1 ");
                sb.Append(" ORDER BY CountryName ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Country obj = new Country();
                            // Appending an empty string turns a database NULL into empty text, so
                            // CountryId is kept as text and is never null; a value 7 comes out as
                            // "7".
                            obj.CountryId = Convert.ToString(dr["CountryId"] + "");
                            obj.CountryName = Convert.ToString(dr["CountryName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch country list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // The reader is closed here as well because an exception thrown while reading
                // skips the Close inside the try; the IsClosed check avoids closing it twice after
                // a normal run.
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
