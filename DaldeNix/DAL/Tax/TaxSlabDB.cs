/*
 * Reads income-tax slab rows, ordered by IncomeFrom, from TaxSlab or, when the regime flag is 1,
 * from TaxSlabNew. The company-code constructor resolves the configured connection string and
 * provider type and encodes the string before building the database object; the other builds it
 * from a provider string and type as given. GetList maps rows into TaxSlab objects through a
 * reader and closes it in a finally block, while GetIncomeTaxSlabReport returns the first table of
 * a data set, optionally filtered by start and end year. Both log errors and return null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using PelriZa;
using DraroTro.BO.Tax;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL.Tax
{
    public class TaxSlabDB
    {
        const string MYNAMESPACE = "DraroTro.DAL.Tax.TaxSlabDB";

        public object DbCommon { get; private set; }

        StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        Expenses obj = null;
        List<Expenses> objList = null;
        string mCompanyCode = "";
        string mProvider = "";
        int mGDatabaseType = 0;
        public TaxSlabDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);

        }
        /// <summary>
        /// The provider string goes to the factory as given, without EncodeData, and mCompanyCode,
        /// mProvider and mGDatabaseType keep their defaults.
        /// </summary>
        public TaxSlabDB(string mProvider, int dbType)
        {
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }
        public List<TaxSlab> GetList(int fromYear, byte Taxregime_2021=0)
        {
            try
            {
                string sTablename = "TaxSlab";
                // Any value other than 1 selects TaxSlab; the table name comes only from these two
                // literals, which is why it is concatenated into the text.
                if (Taxregime_2021 == 1)
                {
                    sTablename = "TaxSlabNew";
                }
                List<TaxSlab> lstTaxSlab = null;
                TaxSlab obj = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess ");
                sb.Append(" from " + sTablename + " ");
                // The always-true condition lets each optional filter be appended with a leading
                // And.
                sb.Append(" where 1=1 ");
                // An int always converts to non-empty text, so the f_year filter is added on every
                // call; fromYear 2023 gives f_year = 2023.
                if (!string.IsNullOrEmpty(Convert.ToString(fromYear)))
                {
                    sb.Append(" And f_year = ? ");
                    mCmd1.Parameters.Add("@f_year", OleDbType.Integer).Value = fromYear;
                }
                sb.Append(" ORDER BY IncomeFrom ");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Stays null when no rows match, the same value returned on failure.
                        lstTaxSlab = new List<TaxSlab>();
                        while (dr.Read())
                        {
                            obj = new TaxSlab();
                            obj.IncomeFrom = Convert.ToDouble(dr["IncomeFrom"]);
                            obj.IncomeTo = Convert.ToDouble(dr["IncomeTo"]);
                            obj.Rate = Convert.ToDouble(dr["Rate"]);
                            obj.Surcharge = Convert.ToDouble(dr["Surcharge"]);
                            obj.Cess = Convert.ToDouble(dr["Cess"]);
                            obj.HCess = Convert.ToDouble(dr["HCess"]);
                            lstTaxSlab.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return lstTaxSlab;
            }
            catch (Exception ex)
            {
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Income Tax Slab List.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.DATABASE);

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

        public DataTable GetIncomeTaxSlabReport(string FromYear, string ToYear, byte Taxregime_2021=0)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                string sTablename = "TaxSlab";
                if (Taxregime_2021 == 1)
                {
                    sTablename = "TaxSlabNew";
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess ");
                sb.Append(" from " + sTablename + " ");
                sb.Append(" where 1=1 ");
                if (!string.IsNullOrEmpty(FromYear))
                {
                    sb.Append(" And f_year = ? ");
                    // Non-numeric year text makes ToInt32 throw, which the catch turns into a null
                    // result.
                    mCmd1.Parameters.Add("@f_year", OleDbType.Integer).Value = Convert.ToInt32(FromYear);
                }
                if (!string.IsNullOrEmpty(ToYear))
                {
                    // Added after f_year, matching the placeholder order, since the positional
                    // parameters bind by sequence.
                    sb.Append(" And t_year = ? ");
                    mCmd1.Parameters.Add("@t_year", OleDbType.Integer).Value = Convert.ToInt32(ToYear);
                }
                sb.Append(" Order By IncomeFrom ");
                mCmd1.CommandText = sb.ToString();
                // A data set needs no reader, so this method has no finally block to close one.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // Only the first table is returned; dt stays null if the data set is null
                        // or empty.
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Income Tax Slab Report.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.DATABASE);
                return null;
            }
        }
    }
}
