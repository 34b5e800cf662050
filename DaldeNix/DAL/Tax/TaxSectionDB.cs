/*
 * Reads and updates the per-year exemption limit and active flag of rows in TaxSectionMaster,
 * where each financial year has its own pair of columns named with the year as a suffix. The
 * constructor resolves the company's configured connection string, derives a database type from
 * its provider name, passes the string through EncodeData and builds the database object that both
 * methods use. GetList and Save each check the year text before splicing it into column names,
 * then run through the shared command, builder and reader fields, which every call overwrites.
 * Failures are logged and returned as null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Data.SqlClient;
using PelriZa;
using DraroTro.BO.Tax;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL.Tax
{
    public class TaxSectionDB
    {
        /// <summary>
        /// Type name handed to Type.GetType when logging; if no loadable type has this name, the
        /// logged type is null.
        /// </summary>
        const string MYNAMESPACE = "DraroTro.DAL.SignatureDB";
        
        StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mCompanyCode = "";
        string mProvider = "";
        int mGDatabaseType = 0;
        public TaxSectionDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The indexer returns null for an unknown company code, so the property access throws
            // and no instance is created.
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
        public List<TaxSection> GetList(string FromFy)
        {
            try
            {
                // Only letters, digits and underscores pass, so "2023_24" is accepted and
                // "2023-24" is rejected; null or empty text skips the check and leaves bare
                // "ExeptionLimit_" and "IsActive_" column names. The throw lands in the catch
                // below, so callers get null, not the exception.
                if (!string.IsNullOrEmpty(FromFy) && !Regex.IsMatch(FromFy, @"^\w+$"))
                {
                    throw new ArgumentException("Invalid financial year.", "FromFy");
                }
                List<TaxSection> lstTaxSection = null;
                TaxSection objTaxSection = null;
                // For FromFy "2023_24" the selected columns become ExeptionLimit_2023_24 and
                // IsActive_2023_24, read back below by the same names.
                string ExeptionLimit = "ExeptionLimit_" + FromFy;
                string IsActive = "IsActive_" + FromFy;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select SectionId, SectionHead, SectionDetails, ");
                sb.Append(ExeptionLimit);
                sb.Append(" , ");
                sb.Append(IsActive);
                sb.Append(" from TaxSectionMaster ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The query has no placeholders, so the cleared parameter collection is sent
                // empty.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list exists only when rows come back, so an empty table yields null,
                        // the same value as a failure.
                        lstTaxSection = new List<TaxSection>();
                        while (dr.Read())
                        {
                            objTaxSection = new TaxSection();
                            objTaxSection.SectionId = Convert.ToInt32(dr["SectionId"]);
                            objTaxSection.SectionHead = Convert.ToString(dr["SectionHead"]);
                            objTaxSection.SectionDetails = Convert.ToString(dr["SectionDetails"]);
                            // A DBNull reads as empty text and Val turns empty or non-numeric text
                            // into 0, so a missing limit becomes 0 instead of an error.
                            objTaxSection.ExeptionLimit = Conversion.Val(Convert.ToString(dr[ExeptionLimit]));
                            // Unlike the limit, a DBNull flag makes ToByte throw, which aborts the
                            // whole list and returns null.
                            objTaxSection.IsActive = Convert.ToByte(dr[IsActive]);
                            lstTaxSection.Add(objTaxSection);
                        }
                    }
                    dr.Close();
                }
                return lstTaxSection;
            }
            catch (Exception ex)
            {
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Tax Section list.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.DATABASE);
                return null;
            }
            finally
            {
                // Closes the reader when an exception left it open; after a normal run it is
                // already closed.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

        }

        public bool Save(TaxSection objTaxSection, string FromFy)
        {
            try
            {
                if (!string.IsNullOrEmpty(FromFy) && !Regex.IsMatch(FromFy, @"^\w+$"))
                {
                    throw new ArgumentException("Invalid financial year.", "FromFy");
                }
                int ret = 0;
                DBCommon.GetCommand(ref mCmd1);
                string ExeptionLimit = "ExeptionLimit_" + FromFy;

                string IsActive = "IsActive_" + FromFy;

                sb = new StringBuilder();
                sb.Append(" update TaxSectionMaster set ");
                sb.Append(ExeptionLimit);
                // The placeholders are positional, so the values bind by the order they are added
                // below, not by their names.
                sb.Append(" = ? , ");
                sb.Append(IsActive);
                sb.Append(" = ? ");
                sb.Append(" where SectionId = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Added in the same order as the placeholders: limit, flag, then SectionId;
                // reordering these lines would write values into the wrong columns.
                mCmd1.Parameters.Add("@ExeptionLimit", OleDbType.Double).Value = objTaxSection.ExeptionLimit;
                mCmd1.Parameters.Add("@IsActive", OleDbType.TinyInt).Value = objTaxSection.IsActive;
                mCmd1.Parameters.Add("@SectionId", OleDbType.Integer).Value = objTaxSection.SectionId;
                ret = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                // True only if at least one row changed; a SectionId with no matching row returns
                // false.
                if (ret > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including the year check, also yields false, so callers cannot
                // tell it from an update that matched no row.
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Tax Section.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.DATABASE);
                return false;
            }
        }
    }
}
