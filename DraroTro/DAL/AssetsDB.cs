/*
 * Lists the articles an employee still holds. The constructor reads the company's connection
 * string and provider name by company code, turns the provider name into a database type, encodes
 * the string and builds a database object from both. GetArticleNotReceived fills a command field
 * with a parameterised query and runs it through that object.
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
    /// Data access for articles (assets) issued to employees.
    /// </summary>
    public class AssetsDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.AssetsDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public AssetsDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // ConfigurationManager returns null for an unknown company code, so this access throws
            // and no instance is built.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory receives the encoded string, while the database type comes from the
            // provider name read before encoding.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The articles issued to the employee and not received back (no ReceivedDate), by issue
        /// date: AssetCode, ArticleName, AssetDesc, IssueDate, DueDate. Null on error.
        /// </summary>
        public DataTable GetArticleNotReceived(int emp_code)
        {
            try
            {
                DataTable dtArticle = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                sb.Append(" SELECT EmpAssets.AssetCode, ArticleMaster.ArticleName, EmpAssets.AssetDesc, ");
                sb.Append(" EmpAssets.IssueDate, EmpAssets.DueDate ");
                sb.Append(" FROM EmpAssets LEFT JOIN ArticleMaster ON ArticleMaster.ArticleId = EmpAssets.ArticleId ");
                // Rows with a ReceivedDate are left out; the LEFT JOIN keeps assets with no
                // matching ArticleMaster row, with ArticleName null.
                sb.Append(" WHERE EmpAssets.emp_code = ? AND EmpAssets.ReceivedDate IS NULL ");
                sb.Append(" ORDER BY EmpAssets.IssueDate ");
                mCmd1.CommandText = sb.ToString();
                // Parameters are cleared first because the command is a reused field; the one ?
                // placeholder is bound by position to emp_code.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;

                DataSet dsArticle = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // A null DataSet or one with no tables returns null.
                if (dsArticle != null && dsArticle.Tables.Count > 0)
                {
                    dtArticle = dsArticle.Tables[0];
                }
                return dtArticle;
            }
            catch (Exception ex)
            {
                // Failures are logged under this class's type, and the caller sees only null.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch articles not received.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }
    }
}
