/*
 * Reads and writes salary bank-payment batches held in BankAPI_Batch_IC and their per-employee
 * transfer rows in BankAPI_Trans_IC, through the PelriZa database object built once in the
 * constructor from the company's connection string. Save writes a batch header, then one row per
 * employee, then derives and stores the batch status, all inside one transaction; Delete removes
 * the rows and then the header in one transaction. The read methods return typed objects,
 * anonymous paged rows or a DataTable for reporting. Each method that builds SQL starts a fresh
 * StringBuilder and command, and values mostly travel as positional ? parameters, so they must be
 * added in the order the placeholders appear. Failures inside the try blocks are logged and turned
 * into null, a negative code or, for SaveLog, nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using PelriZa.Factory;
using PelriZa;
using DraroTro.BO.BankAPI;
using DraroTro.BO;
using SpinePayCommon.BO;
using System.Configuration;
using SylaTec;
using System.Data.Common;
using System.Web;
using SpinePayCommon.DAL;
using Newtonsoft.Json;
using SpineDBHelper;
using System.Runtime;

namespace DaldeNix.DAL.BankAPI
{
    /// <summary>
    /// Holds one database object for its lifetime, so an instance is tied to the company code given
    /// to the constructor; the working fields below are reassigned by each call rather than
    /// carrying results from one call to the next.
    /// </summary>
    public class BankPayment_ICDB
    {
        /// <summary>
        /// Passed to Type.GetType when logging exceptions in every catch block.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL";
        /// <summary>
        /// Identity supplied at construction; GetPaymentReport passes it to
        /// SpinePayFilters.BuildStdCondition, while SaveLog takes its own identity parameter
        /// instead.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity;

        /// <summary>
        /// Shared SQL buffer; each SQL-building method assigns a new StringBuilder and clears it
        /// between the statements it runs.
        /// </summary>
        StringBuilder sb = null;

        /// <summary>
        /// Created by the constructor from the encoded connection string and database type; its
        /// BeginTrans, ExecTrans, CommitTrans and RollbackTrans bracket the writes in Save and
        /// Delete.
        /// </summary>
        PelriZa.Interface.IDatabase objDB = null;
        /// <summary>
        /// Command whose CommandText and Parameters are handed to objDB;
        /// PelriZa.DBCommon.GetCommand refreshes it at the start of each query method.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader from the latest ExecReader call; the finally blocks close it when an exception
        /// left it open.
        /// </summary>
        DbDataReader dr = null;
        string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string after the constructor passes it through
        /// SylaTec.GlobalFunctions.EncodeData; Save also hands this value to DBCommon.GetMaxID.
        /// </summary>
        string mProvider = "";
        /// <summary>
        /// Database type code derived from the connection string entry's provider name and given to
        /// the factory.
        /// </summary>
        int mGDatabaseType = 0;

        #region "constructor"
        /// <summary>
        /// Looks up the connection string entry named by the company code; a missing entry makes
        /// the ConnectionStrings indexer return null, and reading its ConnectionString then throws,
        /// since nothing here catches it.
        /// </summary>
        public BankPayment_ICDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The database factory receives the encoded form, not the raw connection string.
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }
        #endregion

        /// <summary>
        /// Get List of Bank Api Batches
        /// </summary>
        /// <returns>list of paymentmaster</returns>
        public List<BankAPI_Batch_IC> GetList()
        {
            try
            {
                List<BankAPI_Batch_IC> lstBankAPI_Batch_IC = null;
                BankAPI_Batch_IC objBankAPI_Batch_IC = null;

                // Refreshes the shared command before its text and parameters are set.
                PelriZa.DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                sb.Append(" SELECT ");
                sb.Append(" BATCHID as BatchId, BATCHCODE as BatchName, BATCHREMARK as BatchRemark, TRANSDATE as PayDate, TOT_PAY_AMT as TotalPayAmt, ");
                sb.Append(" MNTHYEAR as mnth_year, EMPCOUNT as EmpCount, BATCHSTATUS as BatchStatus, ");
                sb.Append(" TXNTYPE , REGISTEREDACCID, VarName ");
                sb.Append(" FROM BankAPI_Batch_IC ");
                sb.Append(" Order by PayDate desc ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when the reader has rows, so an empty table
                        // gives null, the same value the catch returns on failure.
                        lstBankAPI_Batch_IC = new List<BankAPI_Batch_IC>();

                        while (dr.Read())
                        {
                            objBankAPI_Batch_IC = new BankAPI_Batch_IC();
                            // Concatenating with an empty string turns DBNull into "", and
                            // Convert.ToInt32("") throws, so a NULL in BatchId, mnth_year,
                            // EmpCount or REGISTEREDACCID ends the read in the catch and the
                            // method returns null.
                            objBankAPI_Batch_IC.BATCHID = Convert.ToInt32(dr["BatchId"] + "");
                            objBankAPI_Batch_IC.BATCHCODE = Convert.ToString(dr["BatchName"] + "");
                            // A NULL PayDate becomes a null DateTime?, and Convert.ToDateTime on
                            // null gives DateTime.MinValue instead of throwing.
                            objBankAPI_Batch_IC.TRANSDATE = Convert.ToDateTime((dr["PayDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)dr["PayDate"]));
                            // Val reads the leading number from the text, so an empty or NULL
                            // amount becomes 0; the result is rounded to two places, for example
                            // 1234.567 becomes 1234.57.
                            objBankAPI_Batch_IC.TOT_PAY_AMT = Math.Round(Convert.ToDecimal(Microsoft.VisualBasic.Conversion.Val(dr["TotalPayAmt"] + "")), 2);
                            objBankAPI_Batch_IC.MNTHYEAR = Convert.ToInt32(dr["mnth_year"] + "");
                            objBankAPI_Batch_IC.EMPCOUNT = Convert.ToInt32(dr["EmpCount"] + "");
                            objBankAPI_Batch_IC.BATCHREMARK = Convert.ToString(dr["BatchRemark"] + "");
                            objBankAPI_Batch_IC.BATCHSTATUS = Convert.ToString(dr["BatchStatus"] + "");
                            // DBNull.ToString() is empty, so NULL becomes ""; Trim removes padding
                            // around the stored code.
                            objBankAPI_Batch_IC.TXNTYPE = Convert.ToString(dr["TXNTYPE"].ToString().Trim());
                            objBankAPI_Batch_IC.REGISTEREDACCID = Convert.ToInt32(dr["REGISTEREDACCID"] + "");
                            objBankAPI_Batch_IC.VarName = Convert.ToString(dr["VarName"].ToString().Trim());
                            lstBankAPI_Batch_IC.Add(objBankAPI_Batch_IC);
                        }
                    }

                    dr.Close();
                }

                return lstBankAPI_Batch_IC;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                return null;
            }
            finally
            {
                // Closing here as well matters when an exception is thrown mid-read; IsClosed
                // guards against a second close after the normal path.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Get details of Bank Api Batch to view
        /// </summary>
        /// <param name="batchId">id of Bank Api Batch</param>
        /// <returns>BankAPI_Batch_IC</returns>
        public BankAPI_Batch_IC GetItem(int batchId)
        {
            try
            {
                BankAPI_Batch_IC objBankAPI_Batch_IC = null;

                PelriZa.DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                sb.Append(" SELECT ");
                sb.Append(" BATCHID as BatchId, BATCHCODE as BatchName, BATCHREMARK as BatchRemark, TRANSDATE as PayDate, TOT_PAY_AMT as TotalPayAmt, ");
                sb.Append(" MNTHYEAR as mnth_year, EMPCOUNT as EmpCount, BATCHSTATUS as BatchStatus, ");
                sb.Append(" TXNTYPE , REGISTEREDACCID, VarName ");
                sb.Append(" FROM BankAPI_Batch_IC ");
                sb.Append(" Where 1=1 ");
                
                mCmd1.Parameters.Clear();

                // With batchId zero or negative no filter is added and, as the query has no ORDER
                // BY, the first row the database returns from the whole table is used.
                if (batchId > 0)
                {
                    sb.Append(" and BATCHID = ? ");
                    mCmd1.Parameters.Add("@BATCHID", OleDbType.Integer).Value = batchId;
                }

                mCmd1.CommandText = sb.ToString();
                
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read; a missing batch leaves the result null.
                        dr.Read();
                        objBankAPI_Batch_IC = new BankAPI_Batch_IC();
                        objBankAPI_Batch_IC.BATCHID = Convert.ToInt32(dr["BatchId"] + "");
                        objBankAPI_Batch_IC.BATCHCODE = Convert.ToString(dr["BatchName"] + "");
                        objBankAPI_Batch_IC.TRANSDATE = Convert.ToDateTime((dr["PayDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)dr["PayDate"]));
                        objBankAPI_Batch_IC.TOT_PAY_AMT = Math.Round(Convert.ToDecimal(Microsoft.VisualBasic.Conversion.Val(dr["TotalPayAmt"] + "")), 2);
                        objBankAPI_Batch_IC.MNTHYEAR = Convert.ToInt32(dr["mnth_year"] + "");
                        objBankAPI_Batch_IC.EMPCOUNT = Convert.ToInt32(dr["EmpCount"] + "");
                        objBankAPI_Batch_IC.BATCHREMARK = Convert.ToString(dr["BatchRemark"] + "");
                        objBankAPI_Batch_IC.BATCHSTATUS = Convert.ToString(dr["BatchStatus"] + "");
                        objBankAPI_Batch_IC.TXNTYPE = Convert.ToString(dr["TXNTYPE"].ToString().Trim());
                        objBankAPI_Batch_IC.REGISTEREDACCID = Convert.ToInt32(dr["REGISTEREDACCID"] + "");
                        objBankAPI_Batch_IC.VarName = Convert.ToString(dr["VarName"].ToString().Trim());
                    }

                    dr.Close();
                }

                return objBankAPI_Batch_IC;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Deleting Batch For Bank API
        /// </summary>
        /// <param name="objBankAPI_Batch_IC">BankAPITransfer BO Object</param>
        /// <returns>1 if success else -1</returns>
        public int Delete(BankAPI_Batch_IC objBankAPI_Batch_IC)
        {
            try
            {
                int result = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Both deletes run in one transaction so the header is removed only together with
                // its rows.
                objDB.BeginTrans();

                // Transaction rows go first; their row count decides whether the header delete
                // runs at all.
                sb.Append(" Delete from  BankAPI_Trans_IC Where BatchId = ?  ");
                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBankAPI_Batch_IC.BATCHID;

                result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // A batch with no transaction rows deletes nothing here, so result stays 0, the
                // header is kept and the transaction is rolled back.
                if (result > 0)
                {
                    sb.Clear();
                    sb.Append(" Delete from  BankAPI_Batch_IC Where BatchId = ?  ");
                    mCmd1.CommandText = sb.ToString();

                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBankAPI_Batch_IC.BATCHID;

                    result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }

                if (result > 0)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }

                // On success this is the header delete's row count, normally 1; 0 means the
                // transaction was rolled back without an error.
                return result;
            }
            catch (Exception ex)
            {
                // An exception from either delete is logged and the transaction rolled back before
                // -1 is returned.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete Payment Master.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                objDB.RollbackTrans(true);
                return -1;
            }
        }

        /// <summary>
        /// Reads the transfer rows of one batch joined to empinfo for employee code and name and to
        /// the batch for month and total; batchId of zero or less returns rows of every batch.
        /// Unlike the parameterless GetList it returns an empty list, not null, when nothing
        /// matches, but still null on failure. Rows whose emp_code has no empinfo match are dropped
        /// by the inner join.
        /// </summary>
        public List<BankAPI_Trans_IC> GetList(int batchId)
        {
            try
            {
                List<BankAPI_Trans_IC> lstBankAPI_Trans_IC = new List<BankAPI_Trans_IC>();
                BankAPI_Trans_IC objBankAPI_Trans_IC = null;

                PelriZa.DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  ");
                sb.Append(" BankAPI_Trans_IC.emp_code, BankAPI_Batch_IC.MNTHYEAR , BankAPI_Trans_IC.PAY_AMT , BankAPI_Trans_IC.BATCHID, ");
                sb.Append(" BankAPI_Trans_IC.Remark, BankAPI_Trans_IC.TRANSID , BankAPI_Trans_IC.TRANS_DATE , BankAPI_Trans_IC.ErrMsg, ");
                sb.Append(" BankAPI_Trans_IC.IFSC , BankAPI_Trans_IC.DEBITACC, BankAPI_Trans_IC.CREDITACC, ");
                sb.Append(" BankAPI_Trans_IC.TXNTYPE, BankAPI_Trans_IC.PAYEENAME, ");
                sb.Append(" empinfo.emp_t_code, empinfo.emp_name, BankAPI_Batch_IC.TOT_PAY_AMT as TotalPayAmt, ");
                sb.Append(" BankAPI_Trans_IC.CURRENCY, BankAPI_Trans_IC.RESPONSE , ");
                sb.Append(" BankAPI_Trans_IC.STATUS, BankAPI_Trans_IC.UNIQUEID, ");
                sb.Append(" BankAPI_Trans_IC.UTRNUMBER,");
                sb.Append(" BankAPI_Trans_IC.CUSTOMERINDUCED,");
                sb.Append(" BankAPI_Trans_IC.REQID ");
                sb.Append(" FROM BankAPI_Trans_IC ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = BankAPI_Trans_IC.emp_code ");
                sb.Append(" INNER JOIN BankAPI_Batch_IC ON BankAPI_Batch_IC.BATCHID = BankAPI_Trans_IC.BATCHID ");
                sb.Append(" WHERE 1=1 ");

                if (batchId > 0)
                {
                    sb.Append(" and BankAPI_Batch_IC.BATCHID = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objBankAPI_Trans_IC = new BankAPI_Trans_IC();
                            objBankAPI_Trans_IC.TRANSID = Convert.ToInt32(dr["TRANSID"] + "");
                            objBankAPI_Trans_IC.BATCHID = Convert.ToInt32(dr["BATCHID"] + "");
                            objBankAPI_Trans_IC.emp_code = Convert.ToInt32(dr["emp_code"] + "");
                            objBankAPI_Trans_IC.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            objBankAPI_Trans_IC.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // A NULL TRANS_DATE becomes "" and Convert.ToDateTime("") throws,
                            // sending the call to the catch.
                            objBankAPI_Trans_IC.TRANS_DATE = Convert.ToDateTime(dr["TRANS_DATE"] + "");
                            objBankAPI_Trans_IC.PAY_AMT = Convert.ToDecimal(Microsoft.VisualBasic.Conversion.Val(dr["PAY_AMT"] + ""));
                            objBankAPI_Trans_IC.TOT_PAY_AMT = Convert.ToDecimal(Microsoft.VisualBasic.Conversion.Val(dr["TotalPayAmt"] + ""));
                            objBankAPI_Trans_IC.REMARKS = Convert.ToString(dr["REMARK"] + "");
                            objBankAPI_Trans_IC.IFSC = Convert.ToString(dr["IFSC"] + "");
                            objBankAPI_Trans_IC.DEBITACC = Convert.ToString(dr["DEBITACC"] + "");
                            objBankAPI_Trans_IC.CREDITACC = Convert.ToString(dr["CREDITACC"] + "");
                            objBankAPI_Trans_IC.PAYEENAME = Convert.ToString(dr["PAYEENAME"] + "");
                            objBankAPI_Trans_IC.TXNTYPE = Convert.ToString(dr["TXNTYPE"].ToString().Trim());
                            objBankAPI_Trans_IC.CURRENCY = Convert.ToString(dr["CURRENCY"] + "");
                            objBankAPI_Trans_IC.RESPONSE = Convert.ToString(dr["RESPONSE"].ToString().Trim());
                            objBankAPI_Trans_IC.STATUS = Convert.ToString(dr["STATUS"] + "");
                            objBankAPI_Trans_IC.UNIQUEID = Convert.ToString(dr["UNIQUEID"] + "");
                            objBankAPI_Trans_IC.UTRNUMBER = Convert.ToString(dr["UTRNUMBER"] + ""); ;
                            objBankAPI_Trans_IC.CUSTOMERINDUCED = Convert.ToString(dr["CUSTOMERINDUCED"] + "");
                            // Converted without the + "" step, so a NULL MNTHYEAR throws
                            // InvalidCastException rather than FormatException; both end in the
                            // catch.
                            objBankAPI_Trans_IC.MNTHYEAR = Convert.ToInt32(dr["MNTHYEAR"]);
                            objBankAPI_Trans_IC.REQID = Convert.ToString(dr["REQID"] + "");
                            objBankAPI_Trans_IC.ErrMsg = Convert.ToString(dr["ErrMsg"] + "");
                            // CREDITACC is never null here because of the + "" above, so Length
                            // can be read before the whitespace check.
                            int remainingChar = objBankAPI_Trans_IC.CREDITACC.Length;

                            // All but the last four characters are replaced by X, keeping the
                            // length: "123456789012" has 12 characters, so its first 8 become
                            // XXXXXXXX and the mask is "XXXXXXXX9012". Numbers of four characters
                            // or fewer leave CREDITACCMask unset.
                            if (!string.IsNullOrWhiteSpace(objBankAPI_Trans_IC.CREDITACC) && remainingChar > 4)
                            {
                                objBankAPI_Trans_IC.CREDITACCMask = Convert.ToString(objBankAPI_Trans_IC.CREDITACC).Replace(Convert.ToString(objBankAPI_Trans_IC.CREDITACC).Substring(0, remainingChar - 4), new string('X', remainingChar - 4));
                            }

                            lstBankAPI_Trans_IC.Add(objBankAPI_Trans_IC);
                        }
                    }

                    dr.Close();
                }

                return lstBankAPI_Trans_IC;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Saving the details of Bank Transaction
        /// </summary>
        /// <param name="lstBankAPI_Trans_IC">List of BankAPI_Trans_IC BO Objects</param>
        /// <param name="objBankAPI_Batch_IC">BankAPI_Batch_IC BO Object</param>
        /// <returns>1 if success else -1</returns>
        public int Save(List<BankAPI_Trans_IC> lstBankAPI_Trans_IC, BankAPI_Batch_IC objBankAPI_Batch_IC)
        {
            try
            {
                // result always holds the row count of the latest statement; the two counters
                // tally items by the STATUS they carry, and finalStatus is recomputed from them
                // before it is stored.
                int result = 0;
                int itemAdded = 0;
                int successcount = 0;
                int failurecount = 0;

                string finalStatus = "COMPLETED"; // IssueStatus like - COMPLETED, PARTIALLY PROCESSED, FAILED, 
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // The header, every transaction row and the status update share this transaction;
                // it is committed only at the end, when the status update touches a row.
                objDB.BeginTrans();
                int mBatchId = objBankAPI_Batch_IC.BATCHID;
                // A BATCHID of 0 marks a new batch: the header and every item are inserted with
                // fresh ids. Any other value updates the existing header and matches each item by
                // batch, employee and TRANSID.
                if (mBatchId == 0)
                {
                    // The new id is written back into the passed object, so the caller sees it
                    // after the call, even if the transaction is later rolled back.
                    objBankAPI_Batch_IC.BATCHID = DBCommon.GetMaxID("BankAPI_Batch_IC", "BatchId", mProvider);
                    AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                    // VarName comes from the Process/PaymentCol setup entry; when no entry exists
                    // the null-conditional gives null. On update the caller's VarName is written
                    // as it is.
                    objBankAPI_Batch_IC.VarName = objAppSetUpDB.GetItem("Process", "PaymentCol")?.SetupValue;

                    // Eleven placeholders in the listed column order; BATCHID is last so that
                    // insert and update can share one parameter list.
                    sb.Append(" Insert into BankAPI_Batch_IC( ");
                    sb.Append(" BATCHCODE,BATCHREMARK,TXNTYPE,MNTHYEAR,REGISTEREDACCID, ");
                    sb.Append(" EMPCOUNT,TOT_PAY_AMT,TRANSDATE,BATCHSTATUS,VarName,BATCHID ) ");
                    sb.Append(" values ( ");
                    sb.Append("?, ?, ?, ?" );
                    sb.Append(", ?, ?, ?, ?");
                    sb.Append(", ? , ?,? ) ");
                }
                else
                {
                    // The SET list follows the insert's column order and the WHERE on BATCHID
                    // comes last, matching the single parameter sequence built below.
                    sb.Append(" Update BankAPI_Batch_IC Set  ");
                    sb.Append(" BATCHCODE = ?, BATCHREMARK = ?, TXNTYPE = ?, MNTHYEAR = ? ");
                    sb.Append(" , REGISTEREDACCID = ?, EMPCOUNT = ?, TOT_PAY_AMT = ?, TRANSDATE = ? ");
                    sb.Append(" , BATCHSTATUS = ?, VarName = ?");                   
                    sb.Append(" Where BATCHID = ?  ");
                }

                mCmd1.CommandText = sb.ToString();

                // OLE DB binds ? by position, not by name, so these Add calls must stay in the
                // order BATCHCODE, BATCHREMARK, TXNTYPE, mnth_year, REGISTEREDACCID, EMPCOUNT,
                // TOT_PAY_AMT, TRANSDATE, BATCHSTATUS, VarName, BatchId; the @ names are only
                // labels.
                mCmd1.Parameters.Clear();
                // Missing text values are stored as empty strings here, while the nullable numeric
                // fields and BATCHSTATUS below are stored as NULL.
                mCmd1.Parameters.Add("@BATCHCODE", OleDbType.VarChar).Value = objBankAPI_Batch_IC.BATCHCODE ?? "";
                mCmd1.Parameters.Add("@BATCHREMARK", OleDbType.VarChar).Value = objBankAPI_Batch_IC.BATCHREMARK ?? "";

                if (objBankAPI_Batch_IC.TXNTYPE == null)
                {
                    mCmd1.Parameters.Add("@TXNTYPE", OleDbType.VarChar).Value = "";
                }
                else
                {
                    mCmd1.Parameters.Add("@TXNTYPE", OleDbType.VarChar).Value = objBankAPI_Batch_IC.TXNTYPE;
                }

                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objBankAPI_Batch_IC.MNTHYEAR;

                if (!objBankAPI_Batch_IC.REGISTEREDACCID.HasValue)
                {
                    mCmd1.Parameters.Add("@REGISTEREDACCID", OleDbType.Integer).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@REGISTEREDACCID", OleDbType.Integer).Value = objBankAPI_Batch_IC.REGISTEREDACCID;
                }

                if (!objBankAPI_Batch_IC.EMPCOUNT.HasValue)
                {
                    mCmd1.Parameters.Add("@EMPCOUNT", OleDbType.Integer).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@EMPCOUNT", OleDbType.Integer).Value = objBankAPI_Batch_IC.EMPCOUNT;
                }

                if (!objBankAPI_Batch_IC.TOT_PAY_AMT.HasValue)
                {
                    mCmd1.Parameters.Add("@TOT_PAY_AMT", OleDbType.Double).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@TOT_PAY_AMT", OleDbType.Double).Value = objBankAPI_Batch_IC.TOT_PAY_AMT;
                }

                mCmd1.Parameters.Add("@TRANSDATE", OleDbType.DBDate).Value = objBankAPI_Batch_IC.TRANSDATE;

                if (objBankAPI_Batch_IC.BATCHSTATUS == null)
                {
                    mCmd1.Parameters.Add("@BATCHSTATUS", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@BATCHSTATUS", OleDbType.VarChar).Value = objBankAPI_Batch_IC.BATCHSTATUS;
                }

                mCmd1.Parameters.Add("@VarName", OleDbType.VarChar).Value = objBankAPI_Batch_IC.VarName;
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBankAPI_Batch_IC.BATCHID;

               
                result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Items are written only when the header write affected a row.
                if (result > 0)
                {
                    foreach (BankAPI_Trans_IC item in lstBankAPI_Trans_IC)
                    {
                        sb.Clear();

                        if (mBatchId == 0)
                        {
                            // Each new item gets its id from DBCommon.GetMaxID, and the id is
                            // written back into the item the caller holds.
                            item.TRANSID = DBCommon.GetMaxID("BankAPI_Trans_IC", "TRANSID", mProvider);

                            // Nineteen placeholders: sixteen data columns, then BATCHID, emp_code
                            // and TRANSID.
                            sb.Append(" Insert into BankAPI_Trans_IC ( ");
                            sb.Append(" UNIQUEID, DEBITACC, CREDITACC, IFSC, PAY_AMT, CURRENCY, TXNTYPE, PAYEENAME, ");
                            sb.Append(" REMARK, CUSTOMERINDUCED, STATUS, RESPONSE, UTRNUMBER, REQID, TRANS_DATE, ErrMsg, BATCHID, emp_code ,TRANSID ) ");
                            sb.Append(" values ( ");
                            sb.Append("?, ?, ?, ?" );
                            sb.Append(", ?, ?, ?, ?");
                            sb.Append(",?, ?, ?, ?");
                            sb.Append(", ?, ?, ?, ? , ? , ? , ? )");
                        }
                        else
                        {
                            sb.Append(" Update BankAPI_Trans_IC Set  ");
                            sb.Append(" UNIQUEID = ?, DEBITACC = ?, CREDITACC = ? ");
                            sb.Append(" , IFSC = ?, PAY_AMT = ?, CURRENCY = ?, TXNTYPE = ? ");
                            sb.Append(" , PAYEENAME = ?, REMARK = ?, CUSTOMERINDUCED = ?, STATUS = ? ");
                            sb.Append(" , RESPONSE = ?, UTRNUMBER = ?, REQID= ?, TRANS_DATE = ? ");
                            sb.Append(" , ErrMsg = ? ");
                            // The last three placeholders take BatchId, emp_code and TRANSID, the
                            // same three that close the insert, so one parameter order serves both
                            // forms.
                            sb.Append(" Where BATCHID = ? and emp_code = ? and TRANSID = ?");
                        }

                        mCmd1.CommandText = sb.ToString();

                        // Same positional rule as the header: the order of these Adds must follow
                        // the column order above.
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@UNIQUEID", OleDbType.VarChar).Value = item.UNIQUEID;
                        mCmd1.Parameters.Add("@DEBITACC", OleDbType.VarChar).Value = item.DEBITACC;
                        mCmd1.Parameters.Add("@CREDITACC", OleDbType.VarChar).Value = item.CREDITACC;
                        mCmd1.Parameters.Add("@IFSC", OleDbType.VarChar).Value = item.IFSC;
                        mCmd1.Parameters.Add("@PAY_AMT", OleDbType.Double).Value = item.PAY_AMT;
                        mCmd1.Parameters.Add("@CURRENCY", OleDbType.VarChar).Value = item.CURRENCY;
                        mCmd1.Parameters.Add("@TXNTYPE", OleDbType.VarChar).Value = item.TXNTYPE;
                        mCmd1.Parameters.Add("@PAYEENAME", OleDbType.VarChar).Value = item.PAYEENAME;
                        // Null or empty remarks are stored as an empty string; a null
                        // CUSTOMERINDUCED, STATUS, UTRNUMBER or REQID and an empty ErrMsg become
                        // NULL.
                        mCmd1.Parameters.Add("@REMARK", OleDbType.VarChar).Value = String.IsNullOrEmpty(item.REMARKS) ? string.Empty : item.REMARKS;

                        if (item.CUSTOMERINDUCED == null)
                        {
                            mCmd1.Parameters.Add("@CUSTOMERINDUCED", OleDbType.VarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@CUSTOMERINDUCED", OleDbType.VarChar).Value = item.CUSTOMERINDUCED;
                        }

                        if (item.STATUS == null)
                        {
                            mCmd1.Parameters.Add("@STATUS", OleDbType.VarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@STATUS", OleDbType.VarChar).Value = item.STATUS;
                        }
                        mCmd1.Parameters.Add("@RESPONSE", OleDbType.VarChar).Value = item.RESPONSE;

                        if (item.UTRNUMBER == null)
                        {
                            mCmd1.Parameters.Add("@UTRNUMBER", OleDbType.VarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@UTRNUMBER", OleDbType.VarChar).Value = item.UTRNUMBER;
                        }

                        if (item.REQID == null)
                        {
                            mCmd1.Parameters.Add("@REQID", OleDbType.VarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@REQID", OleDbType.VarChar).Value = item.REQID;
                        }

                        mCmd1.Parameters.Add("@TRANS_DATE", OleDbType.Date).Value = item.TRANS_DATE;

                        if (String.IsNullOrEmpty(item.ErrMsg))
                        {
                            mCmd1.Parameters.Add("@ErrMsg", OleDbType.VarChar).Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@ErrMsg", OleDbType.VarChar).Value = item.ErrMsg;
                        }

                        // The batch id comes from the header object, so on a new batch every item
                        // gets the id assigned above, whatever BATCHID the item carried.
                        mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBankAPI_Batch_IC.BATCHID;
                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = item.emp_code;
                        mCmd1.Parameters.Add("@TRANSID", OleDbType.Integer).Value = item.TRANSID;

                        // result is overwritten by each item, so after the loop it holds only the
                        // last item's row count.
                        result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                        if (result > 0)
                        {
                            // Case-insensitive: SUCCESS, PENDING, PENDING FOR PROCESSING, PENDING
                            // FOR APPROVAL, PROCESSING and DUPLICATE count as success; a null or
                            // any other status counts as failure.
                            if (item.STATUS != null && (item.STATUS.ToUpper() == "SUCCESS" || item.STATUS.ToUpper() == "PENDING FOR PROCESSING" || item.STATUS.ToUpper() == "PENDING FOR APPROVAL" || item.STATUS.ToUpper() == "PENDING" || item.STATUS.ToUpper() == "DUPLICATE" || item.STATUS.ToUpper() == "PROCESSING"))
                            {
                                successcount = successcount + 1;
                            }
                            else
                            {
                                failurecount = failurecount + 1;
                            }
                        }
                        else
                        {
                            // A write that matched no row counts as a failure even if its status
                            // is SUCCESS, and the loop carries on with the next item.
                            failurecount = failurecount + 1;
                        }
                    }
                }

                // Reflects the last item's write, or the header write when the list is empty; a
                // last item that matched no row rolls back everything, including items already
                // written.
                if (result > 0)
                {
                    // Example: with three items, two SUCCESS and one FAILED give PARTIALLY
                    // PROCESSED, three SUCCESS give COMPLETED, and none successful gives FAILED;
                    // an empty list also gives FAILED because successcount stays 0.
                    if (successcount > 0 && failurecount == 0)
                        finalStatus = "COMPLETED";
                    else if (successcount > 0 && failurecount > 0)
                        finalStatus = "PARTIALLY PROCESSED";
                    else
                        finalStatus = "FAILED";

                    sb.Clear();
                    // The derived status overwrites whatever BATCHSTATUS was written with the
                    // header above.
                    sb.Append(" update BankAPI_Batch_IC ");
                    sb.Append(" set BATCHSTATUS= ? ");
                    sb.Append(" where BATCHID= ? ");

                    mCmd1.CommandText = sb.ToString();

                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@BATCHSTATUS", OleDbType.VarChar).Value = finalStatus;
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBankAPI_Batch_IC.BATCHID;

                    result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                    if (result > 0)
                    {
                        objDB.CommitTrans(true);
                    }
                    else
                    {
                        objDB.RollbackTrans(true);
                    }
                }
                else
                {
                    // The header write matched no row, for example an update of a BATCHID that
                    // does not exist, so nothing from this call is kept.
                    objDB.RollbackTrans(true);
                }

                // Row count of the final statement, normally 1 after commit; 0 after a rollback
                // caused by a write that matched no row.
                return result;
            }
            catch (Exception exp)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Payment Detail master.", exp, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                objDB.RollbackTrans(true);

                // A duplicate batch name, recognised by the SQL Server unique-key message naming
                // uk_BankAPI_Batch_IC_BatchName, returns -3 so callers can tell it from other
                // failures, which return -1.
                if (exp.Message.Contains("Violation of UNIQUE KEY constraint 'uk_BankAPI_Batch_IC_BatchName'"))
                    return -3;

                return -1;
            }
        }


        /// <summary>
        /// Saving Log for Bank API
        /// </summary>
        /// <param name="batchName">BatchName of Transaction which we are going to save</param>
        /// <param name="type">type - A/R</param>
        /// <param name="objSpineUserIdentity">SpineUserIdentity Bo Property</param>
        private void SaveLog(string batchName, string type, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                // Builds one user-log entry and saves it through UserLogDB; the identity comes
                // from the parameter, not the field set by the constructor.
                UserLogDB objUserLogDB = new UserLogDB(mCompanyCode);
                UserLog objUserLog = new UserLog();

                string typename = "";
                // Only "A" means approved; any other type, null included, is logged as rejected.
                if (type == "A")
                {
                    typename = "approved";
                }
                else
                {
                    typename = "rejected";
                }
                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.EntryTime = DateTime.Now;
                objUserLog.ModuleId = "Salary Payment";
                objUserLog.ActionId = 2;
                // Example: batch "B12" with type "A" gives "Salary Payment: Batch name - B12 is
                // approved".
                objUserLog.Remarks = objUserLog.ModuleId + ": Batch name - " + batchName + " is " + typename;
                objUserLogDB.Save(objUserLog);
            }
            catch (Exception exp)
            {
                // Failures are logged and swallowed, so a logging error never reaches the caller.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save log for Payment Master.", exp, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
            }
        }

        /// <summary>
        /// Get the number of BatchCode then increment it by one
        /// </summary>
        /// <returns>incremented number of BatchCode</returns> 
        public string GetBatchCode(string BatchCode, int Mnth_year,int startIndex, int digitlen)
        {
            // Builds the next batch code as the given prefix followed by one more than the highest
            // number found in existing codes; null is returned on failure.
            string result = string.Empty;
            // This call sits outside the try, so an exception from it reaches the caller instead
            // of becoming null.
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            string GeneratedBatchCode = null;

            try
            {
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  ");
                // startIndex and digitlen are ints placed straight into the SQL; SUBSTRING is
                // 1-based, and TRY_CAST yields NULL for parts that are not numbers, which MAX
                // ignores.
                sb.Append($" MAX(TRY_CAST(SUBSTRING(BATCHCODE, {startIndex}, {digitlen}) AS INT))  as BatchCode ");
                sb.Append(" FROM BANKAPI_BATCH_IC ");
                sb.Append(" WHERE 1=1 ");
                // A month value of zero or less searches codes of every month.
                if (Mnth_year > 0)
                {
                    sb.Append(" AND mnthyear = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = Mnth_year;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // An aggregate without GROUP BY always returns one row, so Read is called
                    // without checking its result.
                    dr.Read();
                    int incrementedBatch;
                    // MAX is NULL when no code exists or none has a number at that position, and
                    // the sequence then starts at 1.
                    if (string.IsNullOrEmpty(dr["BatchCode"].ToString()))
                    {
                        incrementedBatch = 1;
                    }
                    else
                    {
                        incrementedBatch = Convert.ToInt32(dr["BatchCode"]) + 1;
                    }

                    // The number is appended without padding: codes PAY0007 and PAY0012 with
                    // startIndex 4 and digitlen 4 give a maximum of 12, so prefix PAY yields
                    // PAY13, not PAY0013.
                    GeneratedBatchCode = BatchCode + incrementedBatch;

                    dr.Close();
                }

                return GeneratedBatchCode;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not fetch BatchCode for Payment Master.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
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
        /// get the list of batch with pagination
        /// </summary>
        /// <param name="objStandardFilters">StandardFilters Bo property</param>
        /// <param name="totalRecords">Number of total records</param> 
        /// <returns>List of Batch Fields </returns>
        public List<dynamic> GetListWithPagination(StandardFilters objStandardFilters, ref int totalRecords, string filterQuery)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // Holds one page of batches as anonymous objects; the SQL is an inner DISTINCT
                // select whose outer wrapper is prepended last, and the total count rides along on
                // each row.
                List<dynamic> lstBankAPI_Batch_IC = new List<dynamic>();

                sb = new StringBuilder();

                sb.Append(" SELECT DISTINCT BatchId, BatchCode as Name, BatchRemark, mnthyear, txntype,  ");
                sb.Append(" EMPCOUNT, TOT_PAY_AMT, TRANSDATE, BATCHSTATUS ");
                sb.Append(" FROM BankAPI_Batch_IC ");
                // The opening "SELECT ... FROM (" for this derived table is inserted at position 0
                // further down, once the rest of the statement is built.
                sb.Append(" ) as T ");
                sb.Append(" WHERE 1 = 1 ");

                // Both bounds must be non-zero; a single bound is ignored and no month filter
                // applies.
                if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                {
                    sb.Append(" AND mnthyear >= ? AND mnthyear <= ? ");
                    mCmd1.Parameters.Add("@BatchFromMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                    mCmd1.Parameters.Add("@BatchToMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                }

                sb.Append(" AND T.Batchid NOT IN (");
                // Excluded ids are comma-separated text turned into integers with Val, so only
                // numbers reach the SQL: "5, 7,abc" becomes NOT IN (5,7,0); an empty value becomes
                // NOT IN (0).
                sb.Append(string.IsNullOrEmpty(objStandardFilters.BatchID) ? "0" : string.Join(",", objStandardFilters.BatchID.Split(',').Select(id => Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(id)))));
                // Search text matches anywhere in the joined name, remark, month, type and status.
                // With SQL Server's default NULL concatenation, a NULL in any of these columns
                // makes the whole value NULL, so such a row never matches, even for empty search
                // text.
                sb.Append(") AND Name + BatchRemark + CONVERT(VARCHAR(10), mnthyear) + txntype + BATCHSTATUS like ? ");
                mCmd1.Parameters.Add("@SearchText", OleDbType.VarChar).Value = "%" + objStandardFilters.SearchText + "%";

                if (!string.IsNullOrEmpty(filterQuery))
                {
                    // Appended as given, after the search condition and before ORDER BY.
                    sb.Append(filterQuery);
                }

                sb.Append(" ORDER BY ");
                // Only names made of letters, digits, underscores and dots, not starting with a
                // digit, are accepted as the sort column; anything else, null included, sorts by
                // BatchId.
                string orderByColumn = System.Text.RegularExpressions.Regex.IsMatch(objStandardFilters.orderByColumn ?? "", @"^[A-Za-z_][A-Za-z0-9_\.]*$") ? objStandardFilters.orderByColumn : "BatchId";
                // DESC only for "desc" in any case after trimming, so " Desc " sorts descending;
                // every other value sorts ascending.
                string orderByDirection = string.Equals((objStandardFilters.orderByDirection ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
                sb.Append(orderByColumn + " " + orderByDirection);

                // Parameters are added in placeholder order: PageIndex and PageSize for the
                // offset, then PageSize again for the fetch. PageIndex is zero-based: index 2 with
                // size 10 skips 20 rows and returns rows 21 to 30.
                sb.Append(" OFFSET ? * ? ROWS FETCH NEXT ? ROWS ONLY ");

                mCmd1.Parameters.Add("@PageIndex1", OleDbType.Integer).Value = objStandardFilters.PageIndex;
                mCmd1.Parameters.Add("@PageSize1", OleDbType.Integer).Value = objStandardFilters.PageSize;
                mCmd1.Parameters.Add("@PageSize2", OleDbType.Integer).Value = objStandardFilters.PageSize;
                // COUNT(1) OVER () is evaluated before OFFSET/FETCH, so every returned row carries
                // the number of all matching rows, not the page size.
                sb.Insert(0, " SELECT *, TotalRows = COUNT(1) OVER () FROM ( ");

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Only these fields reach the caller; code is always empty, and
                            // MnthYear is the text from CommonFunctions.GetMonthYearName with
                            // format MMM.
                            lstBankAPI_Batch_IC.Add(new
                            {
                                code = "",
                                BatchId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"] + "")),
                                Name = Convert.ToString(dr["Name"] + ""),
                                BatchRemark = Convert.ToString(dr["BatchRemark"] + ""),
                                MnthYear = CommonFunctions.GetMonthYearName(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnthyear"] + "")), "MMM"),
                                Txntype = Convert.ToString(dr["TXNTYPE"] + ""),
                                TotalRows = dr[dr.GetOrdinal("TotalRows")]
                            });
                        }
                    }

                    dr.Close();
                }

                if (lstBankAPI_Batch_IC.Count > 0)
                {
                    // Read through dynamic from the first row; when the page is empty totalRecords
                    // keeps the caller's value.
                    totalRecords = lstBankAPI_Batch_IC[0].TotalRows;
                }

                return lstBankAPI_Batch_IC;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Bank Payment Batch list.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Returns transfer rows for a payment report as a DataTable, joined to empinfo and the
        /// batch and filtered by batch, the standard filters, status and an inclusive month range;
        /// null when the query fails or yields no table.
        /// </summary>
        public DataTable GetPaymentReport(StandardFilters objStandardFilters, SingleSelection objSingleSelection, int fromMnthYear, int toMnthYear,string status)
        {
            try
            {
                DataTable dtReport = null;
                DataSet dsReport = null;

                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb = new StringBuilder();
                sb.Append(" SELECT ");

                sb.Append(" empinfo.emp_t_code, empinfo.emp_name, ");
                sb.Append(" BankAPI_Trans_IC.emp_code, BankAPI_Batch_IC.MNTHYEAR , BankAPI_Trans_IC.PAY_AMT , BankAPI_Trans_IC.BATCHID, ");
                sb.Append(" BankAPI_Trans_IC.Remark, BankAPI_Trans_IC.TRANSID , BankAPI_Trans_IC.TRANS_DATE , ");
                // The account is masked in SQL as nine X characters plus its last four:
                // "123456789012" becomes "XXXXXXXXX9012". Unlike the mask in GetList(int), the
                // original length is not kept.
                sb.Append(" BankAPI_Trans_IC.IFSC , BankAPI_Trans_IC.DEBITACC, concat('XXXXXXXXX',right(BankAPI_Trans_IC.CREDITACC,4)) as CREDITACC , ");
                sb.Append(" BankAPI_Trans_IC.TXNTYPE, BankAPI_Trans_IC.PAYEENAME, ");
                sb.Append(" BankAPI_Batch_IC.TOT_PAY_AMT as TotalPayAmt, ");
                sb.Append(" BankAPI_Trans_IC.CURRENCY, BankAPI_Trans_IC.RESPONSE , ");
                sb.Append(" BankAPI_Trans_IC.STATUS, BankAPI_Trans_IC.UNIQUEID, ");
                sb.Append(" BankAPI_Trans_IC.UTRNUMBER,");
                sb.Append(" BankAPI_Trans_IC.CUSTOMERINDUCED,");
                sb.Append(" BankAPI_Trans_IC.REQID,BankAPI_Batch_IC.VarName,ErrMsg ");
                sb.Append(" FROM BankAPI_Trans_IC ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = BankAPI_Trans_IC.emp_code ");
                sb.Append(" INNER JOIN BankAPI_Batch_IC ON BankAPI_Batch_IC.BATCHID = BankAPI_Trans_IC.BATCHID ");
                sb.Append(" WHERE 1=1 ");

                // A non-numeric Sngl_BatchID makes Convert.ToInt32 throw, and the catch returns
                // null.
                if (!string.IsNullOrEmpty(objSingleSelection.Sngl_BatchID))
                {
                    sb.Append("AND BankAPI_Trans_IC.BATCHID = ? ");
                    mCmd1.Parameters.Add("@BATCHID", OleDbType.Integer).Value = Convert.ToInt32(objSingleSelection.Sngl_BatchID);
                }

                // The standard filter text is built for the empinfo alias with the identity given
                // to the constructor.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                // Exact match on STATUS; an empty or null status leaves every status in the
                // report.
                if (!string.IsNullOrEmpty(status))
                {
                    sb.Append("AND BankAPI_Trans_IC.STATUS = ? ");
                    mCmd1.Parameters.Add("@STATUS", OleDbType.VarChar).Value = status;
                }

                // Each bound applies only when above zero and is inclusive, so from 0 with a to
                // value gives everything up to that month.
                if (fromMnthYear > 0)
                {
                    sb.Append("AND BankAPI_Batch_IC.MNTHYEAR >= ? ");
                    mCmd1.Parameters.Add("@FROM", OleDbType.Integer).Value = fromMnthYear;
                }

                if (toMnthYear > 0)
                {
                    sb.Append("AND BankAPI_Batch_IC.MNTHYEAR <= ? ");
                    mCmd1.Parameters.Add("@TO", OleDbType.Integer).Value = toMnthYear;
                }

                // Rows for one employee are grouped together and listed by month.
                sb.Append(" Order By empinfo.emp_t_code ,BankAPI_Batch_IC.MNTHYEAR ");

                mCmd1.CommandText = sb.ToString();

                // ExecDataSet fills a DataSet, so no reader is left to close and the method needs
                // no finally block.
                dsReport = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                if (dsReport != null)
                {
                    if (dsReport.Tables.Count > 0)
                    {
                        dtReport = dsReport.Tables[0];
                    }
                }

                return dtReport;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch record of Payment Report.", ex, MethodBase, SylaTec.ExceptionHandler.ExceptionType.Error);

                return null;
            }
        }
    }
}
