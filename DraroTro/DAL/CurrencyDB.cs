/*
 * Reads the currency master for one company, either one currency by id or all of them ordered by
 * id. An instance is built either from a company code, whose connection string and provider name
 * come from the configuration, or from a provider string and database type given directly. Both
 * constructors end in the same database object, which the two readers use. Each reader fills a
 * fresh command, runs it through that object, copies the row values into Currency objects and
 * closes the reader; the finally block closes it again if an exception left it open. On any
 * exception the error is logged and null is returned.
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
    /// Data access for the currency master (CurrencyMast).
    /// </summary>
    public class CurrencyDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.CurrencyDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public CurrencyDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public CurrencyDB(String mProvider, int dbType)
        {
            // With this constructor mCompanyCode stays empty, and the provider string goes to the
            // factory without passing through EncodeData.
            this.mProvider = mProvider;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// One currency; a new Currency with default values when none has this id, null on error.
        /// </summary>
        public Currency GetItem(int CurrencyId)
        {
            try
            {
                Currency obj = new Currency();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                sb.Append(" SELECT CurrencyId, CurrencyName, RupeeUnitName, PaisaUnitName, IsRetire ");
                sb.Append(" FROM CurrencyMast ");
                // OleDb binds ? placeholders by position, not by name, so the single parameter
                // added below fills this one; the name @CurrencyId plays no part in the match.
                sb.Append(" WHERE CurrencyId = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = CurrencyId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read; further rows with the same id would be
                        // ignored. Without a row the fields keep the defaults of a new Currency.
                        dr.Read();
                        // Conversion.Val reads the leading number of the text, so a NULL column
                        // (empty text) gives 0 and "12" gives 12; Convert.ToInt32 then turns that
                        // double into an int.
                        obj.CurrencyId = Convert.ToInt32(Conversion.Val(dr["CurrencyId"] + ""));
                        obj.CurrencyName = Convert.ToString(dr["CurrencyName"] + "");
                        obj.RupeeUnitName = Convert.ToString(dr["RupeeUnitName"] + "");
                        obj.PaisaUnitName = Convert.ToString(dr["PaisaUnitName"] + "");
                        // IsRetire is read the same way, so a NULL flag becomes 0.
                        obj.IsRetire = Convert.ToInt32(Conversion.Val(dr["IsRetire"] + ""));
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch currency details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // This null, unlike the default Currency returned for an absent id, is how a
                // caller can tell a failed read from a row that does not exist.
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Every currency, by id. An empty list when there is none, null on error.
        /// </summary>
        public List<Currency> GetList()
        {
            try
            {
                List<Currency> objList = new List<Currency>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // WHERE 1=1 filters nothing, so the list holds every row of CurrencyMast.
                sb.Append(" SELECT CurrencyId, CurrencyName, RupeeUnitName, PaisaUnitName, IsRetire FROM CurrencyMast WHERE 1=1 ");
                sb.Append(" ORDER BY CurrencyId ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Currency obj = new Currency();
                            // As in GetItem, a NULL or non-numeric CurrencyId becomes 0 rather
                            // than raising an error.
                            obj.CurrencyId = Convert.ToInt32(Conversion.Val(dr["CurrencyId"] + ""));
                            obj.CurrencyName = Convert.ToString(dr["CurrencyName"] + "");
                            obj.RupeeUnitName = Convert.ToString(dr["RupeeUnitName"] + "");
                            obj.PaisaUnitName = Convert.ToString(dr["PaisaUnitName"] + "");
                            obj.IsRetire = Convert.ToInt32(Conversion.Val(dr["IsRetire"] + ""));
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
                ExceptionHandler.ExceptionLog("Cannot fetch currency list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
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
