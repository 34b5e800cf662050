/*
 * Reads the standard reimbursement heads set for one employee grade and turns each row into a
 * StandardReimbursement carrying its grade and salary column. A constructor builds the database
 * object in one of two ways: from the company's connection-string entry, or from a provider string
 * and database type passed in ready-made. GetList then builds a parameterised query, reads it
 * through that database object and maps the columns. The command, query builder and reader are
 * fields reused by every call, so calls on one instance must not run at the same time.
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
using DraroTro.BO.Reim;

namespace DraroTro.DAL.Reim
{
    /// <summary>
    /// Data access for standard reimbursements per grade (stdreim).
    /// </summary>
    public class StandardReimbursementDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Reim.StandardReimbursementDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// The company code must name a connection-string entry; otherwise the indexer gives null
        /// and construction throws NullReferenceException. The provider name sets the database
        /// type, and the connection string is passed through EncodeData before the factory sees it.
        /// </summary>
        public StandardReimbursementDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public StandardReimbursementDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The standard reimbursement heads of a grade (stdreim) with the head's name and print
        /// order, by print order; col_code, when given, keeps one head. Null on error.
        /// </summary>
        public List<StandardReimbursement> GetList(int GradeId, string col_code = null)
        {
            try
            {
                List<StandardReimbursement> objList = new List<StandardReimbursement>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Parameters are cleared before any are added, so the values line up with this
                // call's placeholders only.
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT stdreim.gradeid, empgrade.grade, stdreim.col_code, col_mast.col_name, col_mast.PrintOrder, ");
                sb.Append(" stdreim.Increment_col_code, stdreim.AllowCF, stdreim.cal ");
                // Both joins are LEFT, so a stdreim row with no matching grade or column-master
                // row is still returned, with empty names and print order 0. The column join picks
                // the column-master row of the same grade.
                sb.Append(" FROM stdreim LEFT JOIN empgrade ON empgrade.GradeId = stdreim.gradeid ");
                sb.Append(" LEFT JOIN col_mast ON col_mast.col_code = stdreim.col_code AND col_mast.GradeId = stdreim.gradeid ");
                sb.Append(" WHERE stdreim.gradeid = ? ");
                // OleDb binds ? placeholders by position, not by name, so GradeId must be added
                // before col_code to match their order in the text.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                if (!string.IsNullOrEmpty(col_code))
                {
                    sb.Append(" AND stdreim.col_code = ? ");
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = col_code;
                }
                sb.Append(" ORDER BY col_mast.PrintOrder ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            StandardReimbursement obj = new StandardReimbursement();
                            obj.objGrade = new Grade();
                            // Appending "" turns DBNull into empty text, which Conversion.Val
                            // reads as 0; a NULL gradeid thus becomes 0.
                            obj.objGrade.GradeId = Convert.ToInt32(Conversion.Val(dr["gradeid"] + ""));
                            obj.objGrade.grade = Convert.ToString(dr["grade"] + "");
                            obj.objSalaryColumn = new DraroTro.BO.Salary.SalaryColumn();
                            obj.objSalaryColumn.col_code = Convert.ToString(dr["col_code"] + "");
                            obj.objSalaryColumn.col_name = Convert.ToString(dr["col_name"] + "");
                            obj.objSalaryColumn.PrintOrder = Convert.ToInt32(Conversion.Val(dr["PrintOrder"] + ""));
                            obj.Increment_col_code = Convert.ToString(dr["Increment_col_code"] + "");
                            obj.AllowCF = Convert.ToString(dr["AllowCF"] + "");
                            // Val returns a double that Convert.ToByte rounds. A value outside 0
                            // to 255, say 300, throws OverflowException, and the catch then
                            // returns null for the whole list.
                            obj.cal = Convert.ToByte(Conversion.Val(dr["cal"] + ""));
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
                ExceptionHandler.ExceptionLog("Cannot fetch standard reimbursement list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null marks a failure, unlike the empty list returned when the grade has no rows,
                // so callers must test for both.
                return null;
            }
            finally
            {
                // Closes a reader left open when an exception broke off the read loop.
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
