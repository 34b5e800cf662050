/*
 * Lists the mail log rows of one employee from LetterMailLog, ordered by SrNo. The constructor
 * resolves the company's connection from configuration and creates the database object. GetList
 * then runs a query with a single parameter, copies each row into a LetterMailLog, and closes the
 * reader in its finally block whether reading succeeded or not.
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
    /// Data access for the log of letters mailed to employees.
    /// </summary>
    public class LetterMailLogDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.LetterMailLogDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public LetterMailLogDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // Construction throws if the company code names no configured connection string, since
            // the indexer then returns null.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The letters mailed to one employee (LetterMailLog: template name and company), in the order sent. Null on error.
        /// </summary>
        public List<LetterMailLog> GetList(int emp_code)
        {
            try
            {
                List<LetterMailLog> objList = new List<LetterMailLog>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // Emp_Code is the only filter; 1=1 just lets it be appended with AND. An emp_code
                // with no log rows gives an empty list, not null.
                sb.Append(" SELECT SrNo, Emp_Code, CompId, TemplateName FROM LetterMailLog WHERE 1=1 ");
                sb.Append(" AND Emp_Code = ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                sb.Append(" ORDER BY SrNo ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            LetterMailLog obj = new LetterMailLog();
                            // Each numeric column is passed through "" and Val, so DBNull or
                            // non-numeric text becomes 0; a null TemplateName becomes an empty
                            // string.
                            obj.SrNo = Convert.ToInt32(Conversion.Val(dr["SrNo"] + ""));
                            obj.Emp_Code = Convert.ToInt32(Conversion.Val(dr["Emp_Code"] + ""));
                            obj.CompId = Convert.ToInt32(Conversion.Val(dr["CompId"] + ""));
                            obj.TemplateName = Convert.ToString(dr["TemplateName"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch letter mail log.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes a reader still open after an exception; after a normal read it was
                // already closed at the end of the try block.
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
