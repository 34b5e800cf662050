/*
 * Data-access routines for salary work, built on SQL Server. SaveJVSql writes journal-voucher rows
 * through its own connection and transaction, creating or adjusting the target table first.
 * IsRecordExist and GetProposedEmployeeList run their queries through the shared instance members
 * mCmd1 and objDB. Compare diffs two salary structures by reflection. No method calls another, and
 * each failure is logged through ExceptionHandler with the type resolved from MYNAMESPACE.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Text;
using System.Reflection;
using System.Data.OleDb;
using System.Data.SqlClient;
using DraroTro.BO.Salary;
using SylaTec;
using SpinePayCommon.BO;
using System.Linq;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {

        #region '           Variable declaration                    '

        #endregion '-----

        #region '                   Save Function               '

        #region ' Save JV Sql
        /// <summary>
        /// Replaces and inserts journal-voucher rows from objJvData in the table named by
        /// SpineDBHelper.SpinePayFilters.JVData. Each row of objJvData becomes one inserted row.
        /// Returns true only after the transaction commits. Returns false for an empty table, a
        /// rollback or any exception, and errMsg is written only when the connection reports a
        /// missing database.
        /// </summary>
        public bool SaveJVSql(DataTable objJvData ,string con,ref string errMsg)
        {
            try
            {
                SqlCommand cmd1 = new SqlCommand();
                bool lbTableCreat = false;
                bool lbColumnFoundOppAcc = false;
                StringBuilder sbDel = new StringBuilder();
                // Clears one employee's rows for one period before that employee's new rows are
                // inserted, so saving the same month again replaces rather than duplicates.
                sbDel.Append(" DELETE FROM dbo." + SpineDBHelper.SpinePayFilters.JVData + " WHERE emp_t_code = @emp_t_code AND mnth_year = @mnth_year ");

                StringBuilder sb = new StringBuilder();
                sb.Append(" INSERT INTO dbo." + SpineDBHelper.SpinePayFilters.JVData + " (emp_t_code,ticket_no,emp_name,dt,mnth,yr,mnth_year,AccountCode,SalaryCode,SalaryHead,Amount,DRCR,Grade,Branch,Dept,DivisionName,CategoryName,GroupName,UnitName,BankName,DesigName,IFSCCode,bank_acno,AltBankAccNo,AltBankAccNo1,AltBankAccNo2,Narration,TrfFlag,user_code,OppAccountCode) VALUES ( @emp_t_code, @ticket_no, @emp_name, @dt, @mnth, @yr, @mnth_year, @AccountCode, @SalaryCode, @SalaryHead, @Amount, @DRCR, @Grade, @Branch,  @Dept, @DivisionName, @CategoryName, @GroupName, @UnitName, @BankName, @DesigName,  @IFSCCode, @bank_acno, @AltBankAccNo, @AltBankAccNo1, @AltBankAccNo2, @Narration, @TrfFlag, @user_code,@OppAccountCode) ");
                // An empty objJvData returns false without opening a connection or touching the
                // schema.
                if (objJvData.Rows.Count > 0)
                {
                    // tmpStr holds the employee code of the block being written. Because it starts
                    // empty, a first row whose code converts to an empty string (including DBNull)
                    // triggers no delete.
                    string tmpStr = "";
                    int tmpyrmnth = 0;
                    using (SqlConnection mycon = new SqlConnection(con))
                    {
                        cmd1.Connection = mycon;
                        mycon.Open();
                        

                        StringBuilder sbTbl = new StringBuilder();
                        // The table name is concatenated into the query text and matched by name
                        // only. Any row back from sys.Tables marks the table as present.
                        sbTbl.Append(" SELECT name FROM sys.Tables WHERE name = '" + SpineDBHelper.SpinePayFilters.JVData + "' ");
                        cmd1.CommandText = sbTbl.ToString();
                        SqlDataReader dr = cmd1.ExecuteReader();
                        if (dr != null)
                        {
                            if (dr.HasRows==true){
                                lbTableCreat = true;
                            }
                            dr.Close();
                        }
                        

                        #region Create Table

                        // On first use the table is created with the full column set, so the
                        // insert below never needs the alter steps.
                        if (lbTableCreat == false)
                        {
                            sbTbl = new StringBuilder();                            
                            sbTbl.Append(" CREATE TABLE DBO." + SpineDBHelper.SpinePayFilters.JVData + "( ");
                            sbTbl.Append(" emp_t_code NVARCHAR(10), ");
                            sbTbl.Append(" ticket_no INT,");
                            sbTbl.Append(" emp_name NVARCHAR(40),");
                            sbTbl.Append(" dt NVARCHAR(10),");
                            sbTbl.Append(" mnth INT,");
                            sbTbl.Append(" yr INT,");
                            sbTbl.Append(" mnth_year INT,");
                            sbTbl.Append(" AccountCode NVARCHAR(15),");
                            sbTbl.Append(" SalaryCode NVARCHAR(20),");
                            sbTbl.Append(" SalaryHead NVARCHAR(80),");
                            sbTbl.Append(" Amount MONEY,");
                            sbTbl.Append(" DRCR NVARCHAR(2),");
                            sbTbl.Append(" Grade NVARCHAR(20),");
                            sbTbl.Append(" Branch NVARCHAR(20),");
                            sbTbl.Append(" Dept NVARCHAR(35),");
                            sbTbl.Append(" DivisionName NVARCHAR(40),");
                            sbTbl.Append(" CategoryName NVARCHAR(50),");
                            sbTbl.Append(" GroupName NVARCHAR(50),");
                            sbTbl.Append(" UnitName NVARCHAR(50),");
                            sbTbl.Append(" BankName NVARCHAR(100),");
                            sbTbl.Append(" DesigName NVARCHAR(60),");
                            sbTbl.Append(" IFSCCode NVARCHAR(20),");
                            sbTbl.Append(" bank_acno NVARCHAR(20),");
                            sbTbl.Append(" AltBankAccNo NVARCHAR(50),");
                            sbTbl.Append(" AltBankAccNo1 NVARCHAR(50),");
                            sbTbl.Append(" AltBankAccNo2 NVARCHAR(50),");
                            sbTbl.Append(" Narration NVARCHAR(50),");
                            sbTbl.Append(" TrfFlag TINYINT,");
                            sbTbl.Append(" user_code INT, ");
                            sbTbl.Append(" OppAccountCode NVARCHAR(50))");

                            cmd1.CommandText = sbTbl.ToString();
                            cmd1.ExecuteNonQuery();
                        }
                        else
                        {
                            // An existing table gets SalaryHead set to NVARCHAR(80), the same
                            // width the create branch uses.
                            sbTbl.Append(" ALTER TABLE DBO." + SpineDBHelper.SpinePayFilters.JVData + " ALTER COLUMN SalaryHead  NVARCHAR(80) ");
                            cmd1.CommandText = sbTbl.ToString();
                            cmd1.ExecuteNonQuery();

                            sbTbl.Clear();
                            // Tables created before OppAccountCode existed lack that column. This
                            // lookup finds out whether it must be added before the insert, which
                            // names it, can run.
                            sbTbl.Append("SELECT * FROM sys.columns WHERE Name = 'OppAccountCode' AND Object_ID = Object_ID('DBO." + SpineDBHelper.SpinePayFilters.JVData + "') ");
                            cmd1.CommandText = sbTbl.ToString();
                            dr = cmd1.ExecuteReader();
                            if (dr != null)
                            {
                                if (dr.HasRows == true)
                                {
                                    lbColumnFoundOppAcc = true;
                                }
                                dr.Close();
                            }
                            if (lbColumnFoundOppAcc == false)
                            {
                                sbTbl.Clear();
                                sbTbl.Append( " alter table  DBO." + SpineDBHelper.SpinePayFilters.JVData + " add OppAccountCode nvarchar(50) " );
                                cmd1.CommandText = sbTbl.ToString();
                                cmd1.ExecuteNonQuery();
                            }
                                    
                        }
                        #endregion '-----
                        // The create and alter statements above ran outside this transaction. They
                        // stay in place even when the deletes and inserts below are rolled back.
                        SqlTransaction tran = mycon.BeginTransaction();
                        cmd1.Transaction = tran;
                        try
                        {
                            #region For Each
                            
                            foreach (DataRow dr1 in objJvData.Rows)
                            {
                                // A delete runs only when the employee code changes from the
                                // previous row, using the mnth_year of the first row in that
                                // block. Rows of one employee must therefore be adjacent. For
                                // codes A, A, B, A, the fourth row deletes the two A rows already
                                // inserted in this transaction when their mnth_year matches.
                                if (tmpStr != Convert.ToString(dr1["emp_t_code"]))
                                {
                                    tmpStr = Convert.ToString(dr1["emp_t_code"]);
                                    tmpyrmnth = Convert.ToInt32(dr1["mnth_year"]);
                                    cmd1.CommandText = sbDel.ToString();
                                    cmd1.Parameters.Clear();
                                    cmd1.Parameters.Add("@emp_t_code", SqlDbType.VarChar).Value = tmpStr;
                                    cmd1.Parameters.Add("@mnth_year", SqlDbType.Int).Value = tmpyrmnth;

                                    // For a DELETE, ExecuteNonQuery returns the number of rows
                                    // removed, so an employee with no earlier rows gives 0 and the
                                    // loop carries on.
                                    if (cmd1.ExecuteNonQuery() < 0)
                                    {
                                        tran.Rollback();
                                        return false;
                                    }
                                }

                                    cmd1.CommandText = sb.ToString();
                                    cmd1.Parameters.Clear();
                                    // Every row must supply all the columns read here. The source
                                    // column is "year", but it fills yr. A missing column or a
                                    // value that will not convert throws into the inner catch,
                                    // which rolls back.
                                    cmd1.Parameters.Add("@emp_t_code", SqlDbType.VarChar).Value = Convert.ToString(dr1["emp_t_code"]);
                                    cmd1.Parameters.Add("@ticket_no", SqlDbType.Int).Value = Convert.ToInt32(dr1["ticket_no"]);
                                    cmd1.Parameters.Add("@emp_name", SqlDbType.VarChar).Value = Convert.ToString(dr1["emp_name"]);
                                    cmd1.Parameters.Add("@dt", SqlDbType.VarChar).Value = Convert.ToString(dr1["dt"]);
                                    cmd1.Parameters.Add("@mnth", SqlDbType.Int).Value = Convert.ToInt32(dr1["mnth"]);
                                    cmd1.Parameters.Add("@yr", SqlDbType.Int).Value = Convert.ToInt32(dr1["year"]);
                                    cmd1.Parameters.Add("@mnth_year", SqlDbType.Int).Value = Convert.ToInt32(dr1["mnth_year"]);
                                    cmd1.Parameters.Add("@AccountCode", SqlDbType.VarChar).Value = ( Convert.ToString(dr1["AccountCode"]) ==  null ? "" : Convert.ToString(dr1["AccountCode"]));
                                    cmd1.Parameters.Add("@SalaryCode", SqlDbType.VarChar).Value = (Convert.ToString(dr1["SalaryCode"]) == null ? "" : Convert.ToString(dr1["SalaryCode"]));
                                    cmd1.Parameters.Add("@SalaryHead", SqlDbType.VarChar).Value = (Convert.ToString(dr1["SalaryHead"]) == null ? "" : Convert.ToString(dr1["SalaryHead"]));
                                    // The value is sent as Decimal into the MONEY column Amount.
                                    cmd1.Parameters.Add("@Amount", SqlDbType.Decimal).Value = Convert.ToDecimal(dr1["Amount"]);
                                    cmd1.Parameters.Add("@DRCR", SqlDbType.VarChar).Value = Convert.ToString(dr1["DRCR"]);
                                    cmd1.Parameters.Add("@Grade", SqlDbType.VarChar).Value = Convert.ToString(dr1["Grade"]);
                                    cmd1.Parameters.Add("@Branch", SqlDbType.VarChar).Value = Convert.ToString(dr1["Branch"]);
                                    cmd1.Parameters.Add("@Dept", SqlDbType.VarChar).Value = Convert.ToString(dr1["Dept"]);
                                    cmd1.Parameters.Add("@DivisionName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["DivisionName"]) == null ? "" : Convert.ToString(dr1["DivisionName"]));
                                    cmd1.Parameters.Add("@CategoryName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["CategoryName"]) == null ? "" : Convert.ToString(dr1["CategoryName"]));
                                    cmd1.Parameters.Add("@GroupName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["GroupName"]) == null ? "" : Convert.ToString(dr1["GroupName"]));
                                    cmd1.Parameters.Add("@UnitName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["UnitName"]) == null ? "" : Convert.ToString(dr1["UnitName"]));
                                    cmd1.Parameters.Add("@BankName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["BankName"]) == null ? "" : Convert.ToString(dr1["BankName"]));
                                    cmd1.Parameters.Add("@DesigName", SqlDbType.VarChar).Value = (Convert.ToString(dr1["DesigName"]) == null ? "" : Convert.ToString(dr1["DesigName"]));
                                    cmd1.Parameters.Add("@IFSCCode", SqlDbType.VarChar).Value = (Convert.ToString(dr1["IFSCCode"]) == null ? "" : Convert.ToString(dr1["IFSCCode"]));
                                    cmd1.Parameters.Add("@bank_acno", SqlDbType.VarChar).Value = (Convert.ToString(dr1["bank_acno"]) == null ? "" : Convert.ToString(dr1["bank_acno"]));
                                    cmd1.Parameters.Add("@AltBankAccNo", SqlDbType.VarChar).Value = (Convert.ToString(dr1["AltBankAccNo"]) == null ? "" : Convert.ToString(dr1["AltBankAccNo"]));
                                    cmd1.Parameters.Add("@AltBankAccNo1", SqlDbType.VarChar).Value = (Convert.ToString(dr1["AltBankAccNo1"]) == null ? "" : Convert.ToString(dr1["AltBankAccNo1"]));
                                    cmd1.Parameters.Add("@AltBankAccNo2", SqlDbType.VarChar).Value = (Convert.ToString(dr1["AltBankAccNo2"]) == null ? "" : Convert.ToString(dr1["AltBankAccNo2"]));
                                    cmd1.Parameters.Add("@Narration", SqlDbType.VarChar).Value = Convert.ToString(dr1["Narration"]);
                                    cmd1.Parameters.Add("@TrfFlag", SqlDbType.TinyInt).Value = Convert.ToInt32(dr1["TrfFlag"]);
                                    cmd1.Parameters.Add("@user_code", SqlDbType.Int).Value = Convert.ToInt32(dr1["user_code"]);
                                    cmd1.Parameters.Add("@OppAccountCode", SqlDbType.VarChar).Value = Convert.ToString(dr1["OppAccountCode"]);
                                    if (cmd1.ExecuteNonQuery() < 0)
                                    {
                                        tran.Rollback();
                                        return false;
                                    }
                            }

                            // The commit happens only after every delete and insert succeeds, so
                            // the table never keeps part of a batch.
                            tran.Commit();
                                #endregion
                            }
                        catch (Exception ex)
                        {
                            // Any failure inside the loop undoes all deletes and inserts of this
                            // call, logs the exception and returns false. The using block then
                            // closes the connection.
                            tran.Rollback();
                            Type t = Type.GetType(MYNAMESPACE);
                            ExceptionHandler.ExceptionLog("Cannot SaveJVSql .", ex, t, ExceptionHandler.ExceptionType.MethodException);
                            return false;
                        }
                    }
                    // True is reached only after a commit. Every failure path returns false.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                // Connection and schema failures land here. Only an exception message containing
                // "cannot open database" (compared in lower case) sets errMsg. Other failures
                // leave errMsg as the caller passed it.
                if (ex.Message.ToLower().Contains("Cannot open database".ToLower()))
                {
                    errMsg = "Database not present";
                }
                ExceptionHandler.ExceptionLog("Cannot SaveJVSql .", ex, t, ExceptionHandler.ExceptionType.MethodException);
                return false;
            }
        }

        #endregion
        
        
        #endregion '-----

        #region'                    Existance Function              '

        #region ' Recordset Exist
        /// <summary>
        /// This function return boolean varielable if the records exists for supplied query.
        /// </summary>
        /// <param name="query"> Sql string to verify of data exists in database </param>
        /// <param name="paraList"> Optional. Sql Parameter list. The sql can be parametrised using the sql passed in first paramenter or through
        /// the Parameter list passed here. If no ParameterList passed then it will be considered as null.</param>
        /// <returns> True if the Recordset exists else false. </returns>
        public bool IsRecordExist(string query, DbParameterCollection paraList = null)
        {
            try
            {
                bool is_exists = false;

                DataSet ds = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // The query text runs as given, with paraList when supplied. Only the first result
                // table is examined.
                ds = objDB.ExecDataSet(query, paraList);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        DataTable dt = ds.Tables[0];
                        // One returned row is enough, whatever its values. No table, or a table
                        // without rows, gives false.
                        if (dt.Rows.Count > 0)
                        {
                            is_exists = true;
                        }
                    }
                }
                return is_exists;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot check IsRecordExist .", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.MethodException);
                // Unlike the other methods here, this one logs and then rethrows, so callers see
                // the exception instead of a false result.
                throw;
            }
        } 
        #endregion'-----
        #endregion'----
        #region  '      ---Get Proposed Emp---'
        public DataTable GetProposedEmployeeList(DraroTro.BO.StandardFilters objStandardFilters)
        {
            try {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // sb is an instance field that this method replaces with a new builder, so it
                // holds this query afterwards.
                sb = new StringBuilder();
                
                mCmd1.Parameters.Clear();
                sb.Append(" WITH CTE AS (  ");
                sb.Append(" SELECT Emppay_Proposed_Mkr_Ckr.emp_code, SlipSrNo, Emppay_Proposed_Mkr_Ckr.Checker, ");
                // RANK numbers each employee's rows from the highest SlipSrNo down, so LastSlipNo
                // = 1 marks the newest slip. Ties on the highest SlipSrNo all get rank 1, and that
                // employee can then appear more than once.
                sb.Append(" RANK () OVER ( PARTITION BY Emppay_Proposed_Mkr_Ckr.emp_code ORDER BY SlipSrNo DESC) AS LastSlipNo ");
                sb.Append(" FROM Emppay_Proposed_Mkr_Ckr  ");
                // The LEFT JOIN gives the standard filter text an "empinfo" alias to refer to.
                // WHERE 1 = 1 leaves a WHERE clause for that text to attach to.
                sb.Append(" LEFT JOIN empinfo ON empinfo.emp_code = Emppay_Proposed_Mkr_Ckr.emp_code  ");
                sb.Append(" WHERE 1 = 1 ");
                // With null filters no condition is added, and every employee in
                // Emppay_Proposed_Mkr_Ckr is considered.
                if(objStandardFilters != null)
                    sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, this.objSpineUserIdentity, "empinfo"));
                sb.Append(" )  ");
                sb.Append(" SELECT CTE.emp_code FROM CTE ");
                // Only the newest slip decides the result. An employee whose slips 3 and 5 have
                // Checker 'N' and 'Y' is left out, while one whose slip 5 has a null Checker is
                // returned.
                sb.Append(" WHERE CTE.LastSlipNo = 1 AND (CTE.Checker IS NULL OR CTE.Checker = 'N') ");
                mCmd1.CommandText = sb.ToString();
                // The first table of the result is returned, with a single emp_code column.
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex) {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Propposed employee list", ex, t, ExceptionHandler.ExceptionType.MethodException);
                // On any error the failure is logged and null is returned instead of an empty
                // table, so callers must check for null.
                return null;
            }
        }
        #endregion

        #region "        --Compare --"
        /// <summary>
        /// Fills changedStructure from two salary structures. Each Double property gets new minus
        /// old where the values differ, and every other property is copied from oldStructure.
        /// Returns true if at least one Double property differs. Properties are matched by their
        /// position in GetProperties, so all three objects are expected to be of the same runtime
        /// type.
        /// </summary>
        private bool Compare(DraroTro.BO.Salary.SalaryStructure oldStructure, DraroTro.BO.Salary.SalaryStructure newStructure, DraroTro.BO.Salary.SalaryStructure changedStructure)
        {
            bool IfChanged = false;
            int ct;
            // The property count comes from oldStructure alone. The index i is then applied to
            // newStructure and changedStructure as well.
            ct = oldStructure.GetType().GetProperties().Count();

            double structureold = 0;
            double structurenew = 0;
            for (int i = 0; i < ct; i++)
            {
                Type _type = oldStructure.GetType().GetProperties()[i].PropertyType;
                // Only properties whose type name is exactly "Double" are compared. A nullable
                // double has the name "Nullable`1" and falls into the copy branch.
                if (_type.Name == "Double")
                {

                    // Each value is turned into text and parsed back with Conversion.Val. A null
                    // property becomes "" and so counts as 0.
                    structureold = Conversion.Val(oldStructure.GetType().GetProperties()[i].GetValue(oldStructure, null) + "");
                    structurenew = Conversion.Val(newStructure.GetType().GetProperties()[i].GetValue(newStructure, null) + "");

                    if (structureold != structurenew)
                    {
                        // For old 1000 and new 1200, the property on changedStructure is set to
                        // 200. When the values are equal, that property on changedStructure is
                        // left as it already was.
                        changedStructure.GetType().GetProperties()[i].SetValue(changedStructure, structurenew - structureold);
                        IfChanged = true;
                    }

                }
                else
                {
                    // Every property that is not Double is copied from oldStructure, so all of
                    // them need a setter on changedStructure, or SetValue throws.
                    changedStructure.GetType().GetProperties()[i].SetValue(changedStructure, oldStructure.GetType().GetProperties()[i].GetValue(oldStructure, null));
                }
            }
            return IfChanged;
        }
        #endregion
    }
}
