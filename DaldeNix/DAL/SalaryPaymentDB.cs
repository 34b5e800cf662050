/*
 * Reads and writes salary payment batches, each a master row in PaymentMast with one PaymentDetail
 * row per employee, through OLE DB style positional `?` parameters. The constructor resolves the
 * connection for one company code, and every method then borrows the same command, builder and
 * reader fields, so calls on one instance run one after another. A batch moves through Save, then
 * IsLock, then ApproveRejectBatch, which either authorizes it or sets it back to unlocked. Fetch
 * methods feed lists, paged pickers and a report. Most methods log failures through
 * ExceptionHandler and return null, -1, false or true instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Configuration;
using PelriZa;
using PelriZa.Interface;
using PelriZa.Factory;
using SylaTec;
using DraroTro.BO;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using System.Linq;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Data access class for payment batches of a single company. Its instance fields hold per-call
    /// state, so a method that calls another method of the class (ApproveRejectBatch calling
    /// GetList, or the detail fetches calling CheckMaxRecordExistByBatch inside their read loop)
    /// has its command text and builder replaced by the inner call.
    /// </summary>
    public class SalaryPaymentDB
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block so the exception logger receives a type
        /// argument.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL";
        // Local Variables
        private StringBuilder sb = null;
        /// <summary>
        /// Database wrapper built once in the constructor; it runs every query, reader, data set
        /// and transaction in this class.
        /// </summary>
        private IDatabase objDB = null;
        /// <summary>
        /// Shared command whose Parameters collection is built up and then handed to objDB together
        /// with its CommandText. The order of Parameters.Add calls must match the order of `?`
        /// marks in the SQL, because the placeholders are positional and the parameter names are
        /// not matched.
        /// </summary>
        private System.Data.OleDb.OleDbCommand mCmd1 = null;
        /// <summary>
        /// Shared reader that each fetch method assigns and closes in its finally block;
        /// CheckMaxRecordExistByBatch reads through a DataSet instead, so it leaves this field
        /// alone while a caller is still looping over it.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// Company code that picks the connection string entry and is passed on to UserLogDB and
        /// AppSetUpDB.
        /// </summary>
        private string mCompanyCode = "";
        /// <summary>
        /// Holds the company connection string after GlobalFunctions.EncodeData has been applied;
        /// the same value goes to the factory and to DBCommon.GetMaxID.
        /// </summary>
        private string mProvider = "";
        /// <summary>
        /// Database type worked out by GlobalFunctions.SetDatabaseType from the configured provider
        /// name, passed to the database factory.
        /// </summary>
        private int mGDatabaseType = 0;

        /// <summary>
        /// Looks up the connection string entry named by the company code. A missing entry makes
        /// the indexer return null, and reading ConnectionString then throws here, before any
        /// method can run.
        /// </summary>
        public SalaryPaymentDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The raw connection string is read first and then replaced by its encoded form on the
            // next lines; only the encoded form is kept in the field.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        #region Fetch
        /// <summary>
        /// Returns one PaymentMast per batch that has at least one detail row for an employee
        /// passing the user's standard filter, newest PayDate first. type picks a status filter,
        /// compared case-insensitively: "auth" keeps locked batches and authType "P" or "A" narrows
        /// them to unauthorized or authorized; "make" keeps authorized; "locked" or "unlocked" test
        /// IsLocked. authType is compared case-sensitively, and an empty type adds no status
        /// filter. Returns null when nothing matches or on error.
        /// </summary>
        public List<PaymentMast> GetList(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, string type = "", string authType = "All")
        {
            try
            {
                // Left null and only created once the reader has rows, so callers get null rather
                // than an empty list for no matches.
                List<PaymentMast> lstPaymentMast = null;
                PaymentMast objPaymentMast = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // DISTINCT is needed because the join to PaymentDetail yields one row per detail
                // line; without it a batch of three employees would appear three times.
                sb.Append(" SELECT distinct " );
                sb.Append(" PaymentMast.BatchId,BatchName,PayDate,TotalPayAmt, ");
                sb.Append(" IsLocked,Lock_UserId,LockDate,IsAuthorized, ");
                sb.Append(" Autho_UserId,AuthoDate,AccBaseType,PaymentMast.PayMode, PaymentMast.mnth_year, VarName ");
                sb.Append(" FROM PaymentMast ");
                // The detail and empinfo joins exist so the standard employee filter on empinfo
                // can limit which batches the user sees. The detail join matches on both BatchId
                // and mnth_year.
                sb.Append(" inner join PaymentDetail on PaymentMast.BatchId = PaymentDetail.BatchId and PaymentMast.mnth_year = PaymentDetail.mnth_year ");
                sb.Append(" inner join empinfo on PaymentDetail.emp_code=empinfo.emp_code ");
                sb.Append(" WHERE 1=1 ");

                // The "auth" and "make" blocks can both add conditions, but a single type value
                // only ever equals one of them, so at most one status block runs, apart from the
                // independent locked/unlocked check below.
                if (type.ToLower() == "auth")
                {
                    sb.Append(" AND IsLocked = 1 ");
                    if (authType == "P")
                    {
                        sb.Append(" AND IsAuthorized = 0 ");
                    }
                    if (authType == "A")
                    {
                        sb.Append(" AND IsAuthorized = 1 ");
                    }
                }

                // Batches already authorized, for example type "Make" with the default authType
                // adds only "AND IsAuthorized = 1".
                if (type.ToLower() == "make")
                {
                    sb.Append(" AND IsAuthorized = 1 ");
                }

                // This check is independent of the "auth" block, so "locked" adds the same
                // IsLocked = 1 condition without any authorization filter.
                if (type.ToLower() == "locked")
                {
                    sb.Append(" AND IsLocked = 1 ");
                }
                else if (type.ToLower() == "unlocked")
                {
                    sb.Append(" AND IsLocked = 0 ");
                }

                // Apply filter
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(new StandardFilters(), objSpineUserIdentity, "empinfo"));

                // The query has no `?` marks, which is why the parameter collection is cleared and
                // left empty before execution.
                sb.Append(" Order by PayDate desc ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lstPaymentMast = new List<PaymentMast>();
                        while (dr.Read())
                        {
                            objPaymentMast = new PaymentMast();
                            objPaymentMast.BatchId = Convert.ToInt32(dr["BatchId"]);
                            objPaymentMast.BatchName = Convert.ToString(dr["BatchName"]);
                            // Convert.ToDateTime(null) returns DateTime.MinValue, so a NULL
                            // PayDate, LockDate or AuthoDate column comes back as
                            // DateTime.MinValue rather than null.
                            objPaymentMast.PayDate = Convert.ToDateTime((dr["PayDate"] == DBNull.Value) ? null : dr["PayDate"]);
                            objPaymentMast.TotalPayAmt = Convert.ToDouble(dr["TotalPayAmt"]);
                            objPaymentMast.IsLocked = Convert.ToByte(dr["IsLocked"]);
                            objPaymentMast.Lock_UserId = Convert.ToInt32(dr["Lock_UserId"]);
                            objPaymentMast.LockDate = Convert.ToDateTime((dr["LockDate"] == DBNull.Value) ? null : dr["LockDate"]);
                            objPaymentMast.IsAuthorized = Convert.ToByte(dr["IsAuthorized"]);
                            objPaymentMast.Autho_UserId = Convert.ToInt32(dr["Autho_UserId"]);
                            objPaymentMast.AuthoDate = Convert.ToDateTime((dr["AuthoDate"] == DBNull.Value) ? null : dr["AuthoDate"]);
                            objPaymentMast.AccBaseType = Convert.ToString(dr["AccBaseType"]);
                            objPaymentMast.PayMode = Convert.ToString(dr["PayMode"]);
                            objPaymentMast.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                            objPaymentMast.VarName = Convert.ToString(dr["VarName"]);

                            lstPaymentMast.Add(objPaymentMast);
                        }
                    }
                    // The reader is closed here on the normal path; the finally block closes it
                    // again only if an exception left it open.
                    dr.Close();
                }

                return lstPaymentMast;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                // Any failure, including a null type string reaching ToLower, is logged and turned
                // into a null result.
                ExceptionHandler.ExceptionLog("Cannot fetch Payment Mast list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion

        /// <summary>
        /// Deletes a batch's detail rows and then its master row inside one transaction and returns
        /// the master delete's row count. If the batch has no detail rows the first delete affects
        /// 0 rows, the master delete is skipped and the transaction is rolled back, so such a batch
        /// is not removed and 0 is returned. Returns -1 after rolling back on an exception.
        /// </summary>
        public int Delete(PaymentMast objPaymentMast)
        {
            try
            {
                int r = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Opened before either delete so that a failure or zero count after the detail
                // delete undoes it and detail rows never disappear while their master stays.
                objDB.BeginTrans();

                // Detail rows are matched by BatchId alone, so every month's rows for that batch
                // are removed.
                sb.Append(" Delete from  PaymentDetail Where BatchId = ?  ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;

                r = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // r holds the detail rows removed, for example 12; only then is the master delete
                // attempted and r is replaced by its count, normally 1.
                if (r > 0)
                {
                    sb.Clear();
                    sb.Append(" Delete from  PaymentMast Where BatchId = ?  ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();

                    mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;

                    r = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }

                // Commit depends only on the last statement run: the master delete count, or the
                // detail count of 0 when the master delete was skipped.
                if (r > 0)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }
                return r;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Payment Master.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                objDB.RollbackTrans(true);
                return -1;
            }
        }

        /// <summary>
        /// Marks one batch as locked, stamping the lock time with the database server's GetDate()
        /// and the lock user from objPaymentMast.Lock_UserId. Runs outside any transaction and
        /// returns the affected row count, so 0 means no batch had that BatchId; -1 on error.
        /// </summary>
        public int IsLock(PaymentMast objPaymentMast)
        {
            try
            {
                int r = 0;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Parameter order below must stay Lock_UserId then BatchId to match the two `?`
                // marks in this statement.
                sb.Append(" update PaymentMast set IsLocked = 1 , LockDate = GetDate() , Lock_UserId = ? where BatchId = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@Lock_UserId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.Lock_UserId;
                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;

                r = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                return r;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot lock Payment Mast.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return -1;
            }
        }

        /// <summary>
        /// Returns the number of PaymentMast rows with this BatchId whose IsLocked is 1, so 0 means
        /// either unlocked or no such batch. An exception also yields 0, the same as "not locked".
        /// </summary>
        public int IsLockExist(int BatchId)
        {
            try
            {
                int r = 0;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // COUNT always returns one row, so HasRows is true even when nothing matches and
                // the value read is 0.
                sb.Append(" select count(BatchId) as IsLocked from PaymentMast where BatchId= ? and IsLocked=1 ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = BatchId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        r = Convert.ToInt32(dr["IsLocked"]);
                    }
                    dr.Close();
                }

                // r stays 0 if the reader came back null.
                return r;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("fetch lock Payment Mast.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return 0;
            }
        }

        #region Fetch Payment Details
        /// <summary>
        /// Returns the detail lines of one batch, or of every batch when batchId is 0 or negative,
        /// with employee code and name from empinfo and VarName from the master. Each row also
        /// carries IsMaxRecExist from CheckMaxRecordExistByBatch, which costs one extra query per
        /// row. Unlike the master GetList, no rows gives an empty list; an error gives null.
        /// </summary>
        public List<PaymentDetail> GetList(int batchId)
        {
            try
            {
                // Created up front so an empty result is an empty list, not null.
                List<PaymentDetail> lstPaymentDetail = new List<PaymentDetail>();
                PaymentDetail objPaymentDetail = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Cleared before the optional batch filter adds its parameter, since that filter
                // is the only `?` in this query.
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  " );
                sb.Append(" PaymentDetail.emp_code,PaymentDetail.mnth_year,PayAmt,PaymentDetail.BatchId, ");
                sb.Append(" ChequeNo,ChequeDate,PaymentDetail.Remarks,BankBranch, ");
                sb.Append(" BankIFSC,BankAccNo,PaymentDetail.PayMode,PayType,empinfo.emp_t_code, empinfo.emp_name,PayableAmt, ");
                sb.Append(" PaymentMast.VarName ");
                sb.Append(" FROM PaymentDetail ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = PaymentDetail.emp_code ");
                // Joining on BatchId and mnth_year keeps only detail rows whose month equals the
                // master's month.
                sb.Append(" INNER JOIN PaymentMast on PaymentMast.BatchId = PaymentDetail.BatchId and PaymentMast.mnth_year = PaymentDetail.mnth_year ");
                sb.Append(" WHERE 1=1 ");

                if (batchId > 0)
                {
                    sb.Append(" and PaymentDetail.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", System.Data.OleDb.OleDbType.Integer).Value = batchId;
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        double PayAmt = 0;
                        while (dr.Read())
                        {
                            objPaymentDetail = new PaymentDetail();
                            objPaymentDetail.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objPaymentDetail.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                            // PayAmt is rounded to two decimals, e.g. 1234.5678 becomes 1234.57;
                            // PayableAmount below is kept as stored.
                            PayAmt = Convert.ToDouble(dr["PayAmt"]);
                            objPaymentDetail.PayAmt = Math.Round(PayAmt, 2);
                            objPaymentDetail.BatchId = Convert.ToInt32(dr["BatchId"]);
                            objPaymentDetail.ChequeNo = Convert.ToString(dr["ChequeNo"]);
                            objPaymentDetail.ChequeDate = Convert.ToDateTime((dr["ChequeDate"] == DBNull.Value) ? null : dr["ChequeDate"]);
                            objPaymentDetail.Remarks = Convert.ToString(dr["Remarks"]);
                            objPaymentDetail.BankBranch = Convert.ToString(dr["BankBranch"]);
                            objPaymentDetail.BankIFSC = Convert.ToString(dr["BankIFSC"]);
                            objPaymentDetail.BankAccNo = Convert.ToString(dr["BankAccNo"]);
                            objPaymentDetail.PayMode = Convert.ToString(dr["PayMode"]);
                            objPaymentDetail.PayType = Convert.ToByte(dr["PayType"]);
                            objPaymentDetail.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objPaymentDetail.emp_name = Convert.ToString(dr["emp_name"]);
                            objPaymentDetail.PayableAmount = Convert.ToDouble(dr["PayableAmt"]);
                            objPaymentDetail.VarName = Convert.ToString(dr["VarName"]);
                            // Runs while this method's reader is still open. The nested call
                            // replaces mCmd1 and sb, but the loop only reads from dr, which the
                            // nested call does not touch, so the remaining rows are still read
                            // correctly.
                            objPaymentDetail.IsMaxRecExist = Convert.ToByte(CheckMaxRecordExistByBatch(objPaymentDetail.BatchId, objPaymentDetail.VarName, objPaymentDetail.emp_code));
                            lstPaymentDetail.Add(objPaymentDetail);
                        }
                    }
                    dr.Close();
                }
                return lstPaymentDetail;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment details list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion

        #region Fetch Payment Details
        /// <summary>
        /// Same row shape and per-row IsMaxRecExist check as GetList(int), with optional filters on
        /// batch, month range and a comma-separated employee code list. Parameters are added in the
        /// same order their conditions are appended: batch, from month, to month, then employee
        /// codes. Returns an empty list for no rows and null on error.
        /// </summary>
        public List<PaymentDetail> GetPaymentDetailsList(int batchId, int fromMnth_year = 0, int toMnth_year = 0, bool isFromMnthYear = false, string lstEmp_Code = "")
        {
            try
            {
                List<PaymentDetail> lstPaymentDetail = new List<PaymentDetail>();
                PaymentDetail objPaymentDetail = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  ");
                sb.Append(" PaymentDetail.emp_code,PaymentDetail.mnth_year,PayAmt,PaymentDetail.BatchId, ");
                sb.Append(" ChequeNo,ChequeDate,PaymentDetail.Remarks,BankBranch, ");
                sb.Append(" BankIFSC,BankAccNo,PaymentDetail.PayMode,PayType,empinfo.emp_t_code, empinfo.emp_name,PayableAmt, ");
                sb.Append(" PaymentMast.VarName ");
                sb.Append(" FROM PaymentDetail ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = PaymentDetail.emp_code ");
                sb.Append(" INNER JOIN PaymentMast on PaymentMast.BatchId = PaymentDetail.BatchId and PaymentMast.mnth_year = PaymentDetail.mnth_year ");
                sb.Append(" WHERE 1=1 ");

                if (batchId > 0)
                {
                    sb.Append(" and PaymentDetail.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", System.Data.OleDb.OleDbType.Integer).Value = batchId;
                }

                // With isFromMnthYear false, fromMnth_year is a lower bound; with it true, an
                // exact month. A value of 0 disables both. Combined with toMnth_year the exact
                // case still adds the upper bound, so from 5, exact, to 3 returns nothing.
                if (fromMnth_year > 0 && !isFromMnthYear)
                {
                    sb.Append(" and PaymentDetail.mnth_year >= ? ");
                    mCmd1.Parameters.Add("@fromMnth_year", System.Data.OleDb.OleDbType.Integer).Value = fromMnth_year;
                }
                else if (fromMnth_year > 0 & isFromMnthYear)
                {
                    sb.Append(" and PaymentDetail.mnth_year = ? ");
                    mCmd1.Parameters.Add("@fromMnth_year", System.Data.OleDb.OleDbType.Integer).Value = fromMnth_year;
                }

                // Upper bound applied on its own, so passing only toMnth_year returns everything
                // up to and including that month.
                if (toMnth_year > 0)
                {
                    sb.Append(" and PaymentDetail.mnth_year <= ?  ");
                    mCmd1.Parameters.Add("@toMnth_year", System.Data.OleDb.OleDbType.Integer).Value = toMnth_year;
                }

                // lstEmp_Code is text such as "12,15,7"; each number becomes its own integer
                // parameter instead of being pasted into the SQL.
                if (!string.IsNullOrWhiteSpace(lstEmp_Code))
                {
                    string empCodePlaceholders = AddIntegerListParameters(mCmd1, lstEmp_Code, "@emp_code");
                    // When no item in the list parses as an integer, "IN (NULL)" is used, which
                    // matches no row, so a list of only non-numbers returns an empty list rather
                    // than every employee.
                    sb.Append(" and empinfo.emp_code  in (" + (empCodePlaceholders.Length > 0 ? empCodePlaceholders : "NULL") + ") ");
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        double PayAmt = 0;
                        while (dr.Read())
                        {
                            objPaymentDetail = new PaymentDetail();
                            objPaymentDetail.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objPaymentDetail.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                            PayAmt = Convert.ToDouble(dr["PayAmt"]);
                            objPaymentDetail.PayAmt = Math.Round(PayAmt, 2);
                            objPaymentDetail.BatchId = Convert.ToInt32(dr["BatchId"]);
                            objPaymentDetail.ChequeNo = Convert.ToString(dr["ChequeNo"]);
                            objPaymentDetail.ChequeDate = Convert.ToDateTime((dr["ChequeDate"] == DBNull.Value) ? null : dr["ChequeDate"]);
                            objPaymentDetail.Remarks = Convert.ToString(dr["Remarks"]);
                            objPaymentDetail.BankBranch = Convert.ToString(dr["BankBranch"]);
                            objPaymentDetail.BankIFSC = Convert.ToString(dr["BankIFSC"]);
                            objPaymentDetail.BankAccNo = Convert.ToString(dr["BankAccNo"]);
                            objPaymentDetail.PayMode = Convert.ToString(dr["PayMode"]);
                            objPaymentDetail.PayType = Convert.ToByte(dr["PayType"]);
                            objPaymentDetail.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objPaymentDetail.emp_name = Convert.ToString(dr["emp_name"]);
                            objPaymentDetail.PayableAmount = Convert.ToDouble(dr["PayableAmt"]);
                            objPaymentDetail.VarName = Convert.ToString(dr["VarName"]);
                            objPaymentDetail.IsMaxRecExist = Convert.ToByte(CheckMaxRecordExistByBatch(objPaymentDetail.BatchId, objPaymentDetail.VarName, objPaymentDetail.emp_code));

                            lstPaymentDetail.Add(objPaymentDetail);
                        }
                    }
                    dr.Close();
                }
                return lstPaymentDetail;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment details list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion


        #region Fetch Payment Details
        /// <summary>
        /// Returns detail lines joined to the employee's bank record for the batch's account base
        /// type and to the company's User_Info row, adding beneficiary name, company email,
        /// transaction type and batch name. The master is joined on BatchId only, and a detail line
        /// appears once per matching BankDetail row and once per User_Info row of the employee's
        /// company.
        /// </summary>
        public List<PaymentDetail> GetListDetails(int batchId, string extraCondition = "")
        {
            try
            {
                List<PaymentDetail> lstPaymentDetail = new List<PaymentDetail>();
                PaymentDetail objPaymentDetail = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                mCmd1.Parameters.Clear();

                sb.Append(" SELECT  ");
                sb.Append(" PaymentMast.mnth_year,PayAmt,PaymentDetail.BatchId,PaymentDetail.BankIFSC IFSC,PaymentDetail.BankAccNo,PaymentDetail.PayMode, ");
                sb.Append(" ChequeNo,ChequeDate,PaymentDetail.Remarks,BankBranch,PayType,PaymentMast.BatchName, ");
                sb.Append(" empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, BankDetail.BenefiName,User_Info.email,BankDetail.TransType ");
                sb.Append(" FROM PaymentDetail ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = PaymentDetail.emp_code ");
                // Unlike the other detail fetches, mnth_year is not part of this join, so rows
                // from any month of the batch are returned.
                sb.Append(" INNER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId ");
                sb.Append(" INNER JOIN BankDetail ON BankDetail.AccBaseType = PaymentMast.AccBaseType ");
                sb.Append(" AND BankDetail.emp_code = PaymentDetail.emp_code ");
                // Detail lines with no BankDetail row for the batch's AccBaseType, or no User_Info
                // row for the company, are dropped by these inner joins.
                sb.Append(" INNER JOIN User_Info ON User_Info.CompId = empinfo.CompId ");
                sb.Append(" WHERE 1=1 ");

                if (batchId > 0)
                {
                    sb.Append(" and PaymentDetail.BatchId = ? ");
                    mCmd1.Parameters.Add("@batchId", System.Data.OleDb.OleDbType.Integer).Value = batchId;
                }

                // extraCondition is appended as SQL text right after the batch filter, so it must
                // start with a connector such as " AND ". It gets no parameters of its own, so any
                // `?` in it would shift the positional binding.
                if (!string.IsNullOrWhiteSpace(extraCondition))
                {
                    sb.Append(extraCondition);
                }

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objPaymentDetail = new PaymentDetail();
                            objPaymentDetail.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                            // PayAmt is taken as stored here, without the two-decimal rounding
                            // used by the other detail fetches.
                            objPaymentDetail.PayAmt = Convert.ToDouble(dr["PayAmt"]);
                            objPaymentDetail.BatchId = Convert.ToInt32(dr["BatchId"]);
                            objPaymentDetail.ChequeNo = Convert.ToString(dr["ChequeNo"]);
                            objPaymentDetail.ChequeDate = Convert.ToDateTime((dr["ChequeDate"] == DBNull.Value) ? null : dr["ChequeDate"]);
                            objPaymentDetail.Remarks = Convert.ToString(dr["Remarks"]);
                            objPaymentDetail.BankBranch = Convert.ToString(dr["BankBranch"]);
                            objPaymentDetail.BankIFSC = Convert.ToString(dr["IFSC"]);
                            objPaymentDetail.BankAccNo = Convert.ToString(dr["BankAccNo"]);
                            objPaymentDetail.PayMode = Convert.ToString(dr["PayMode"]);
                            objPaymentDetail.PayType = Convert.ToByte(dr["PayType"]);
                            objPaymentDetail.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objPaymentDetail.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objPaymentDetail.emp_name = Convert.ToString(dr["emp_name"]);
                            objPaymentDetail.BenefiName = Convert.ToString(dr["BenefiName"]);
                            objPaymentDetail.CompEmail = Convert.ToString(dr["email"]);
                            objPaymentDetail.TransType = Convert.ToString(dr["TransType"]);
                            objPaymentDetail.BatchName = Convert.ToString(dr["BatchName"]);
                            lstPaymentDetail.Add(objPaymentDetail);
                        }
                    }
                    dr.Close();
                }
                return lstPaymentDetail;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment details list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion

        #region Approve/Reject
        /// <summary>
        /// Sets each listed batch to authorized ("A") or back to unlocked ("R") in one transaction
        /// and writes a user log line per batch. type is compared case-insensitively for the SQL.
        /// Returns true after commit, false after rollback on any exception, including one raised
        /// while logging.
        /// </summary>
        public bool ApproveRejectBatch(List<int> lstbatchId, string type, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                // Fetched before the UPDATE is built because GetList reuses mCmd1 and sb; done
                // afterwards it would overwrite the prepared statement. The list only supplies
                // batch names for the log.
                List<PaymentMast> lstPaymentMast = GetList(objSpineUserIdentity);

                // Fresh builder and cleared parameters undo what GetList left in the shared
                // fields.
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" UPDATE paymentmast ");

                // Approval stamps the current user and the application's local time, unlike IsLock
                // which uses the database clock.
                if (type.ToUpper() == "A")
                {
                    sb.Append("SET IsAuthorized = 1, Autho_userId = ?, AuthoDate = ? ");

                    mCmd1.Parameters.Add("@Autho_userId", System.Data.OleDb.OleDbType.Integer).Value = objSpineUserIdentity.UserId;
                    mCmd1.Parameters.Add("@AuthDate", System.Data.OleDb.OleDbType.Date).Value = DateTime.Now;
                }
                else if (type.ToUpper() == "R")
                {
                    // Rejection only clears IsLocked, leaving IsAuthorized, the lock user and
                    // dates unchanged, so the batch shows again as unlocked.
                    sb.Append("SET IsLocked = 0 ");
                }
                sb.Append(" WHERE batchId = ?");
                mCmd1.CommandText = sb.ToString();
                // Added last because batchId is the final `?` in the statement; for "A" the order
                // is Autho_userId, AuthDate, batchId.
                mCmd1.Parameters.Add("@batchId", System.Data.OleDb.OleDbType.Integer);
                // The transaction starts only after GetList has finished, so the read is not part
                // of it.
                objDB.BeginTrans();
                foreach (int batchId in lstbatchId)
                {
                    // One command is reused for every batch; only the batchId value changes
                    // between executions. ExecTrans row counts are not checked, so an unknown
                    // BatchId does not stop the commit.
                    mCmd1.Parameters["@batchId"].Value = batchId;
                    objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                    // Batch name comes from the earlier GetList result; a batch missing from that
                    // list logs a null name. If GetList returned null because nothing matched,
                    // this lookup throws and the whole update is rolled back.
                    SaveLog(lstPaymentMast.Where(x => x.BatchId == batchId).Select(x => x.BatchName).FirstOrDefault(), type, objSpineUserIdentity);
                }
                // Reached only when every update and log call succeeded, so either all listed
                // batches change or none do.
                objDB.CommitTrans(true);

                return true;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update batch status", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return false;
            }
        }
        #endregion 

        #region Save/Update Payment Details
        /// <summary>
        /// Inserts a new batch when objPaymentMast.BatchId is 0, otherwise updates that batch, then
        /// inserts or updates one PaymentDetail row per list item, all in one transaction. Returns
        /// the row count of the last statement run; commits when it is above 0, otherwise rolls
        /// back. On an exception returns -3 if the message names the batch name unique key, else
        /// -1.
        /// </summary>
        public int Save(List<PaymentDetail> lstPaymentDetail, PaymentMast objPaymentMast)
        {
            try
            {
                int r = 0;
                int batchId = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                objDB.BeginTrans();

                // The incoming BatchId is saved before it is replaced below, because it later
                // decides whether detail rows are inserted (new batch) or updated (existing
                // batch).
                batchId = objPaymentMast.BatchId;
                if (objPaymentMast.BatchId == 0)
                {
                    // The new id comes from DBCommon.GetMaxID and is written explicitly as the
                    // last INSERT column, and the same value is later written into each detail
                    // row.
                    objPaymentMast.BatchId = DBCommon.GetMaxID("PaymentMast", "BatchId", mProvider);

                    SpinePayCommon.DAL.AppSetUpDB appsetupdb = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                    objPaymentMast.VarName = objPaymentMast.VarName;

                    // Both the INSERT and the UPDATE use the same fourteen fields in the same
                    // order, with BatchId last (as the final column or in WHERE), so the one
                    // parameter list below serves either statement.
                    sb.Append(" Insert into PaymentMast( ");
                    sb.Append("BatchName, PayDate, TotalPayAmt, IsLocked");
                    sb.Append(", Lock_UserId, LockDate, IsAuthorized, Autho_UserId");
                    sb.Append(", AuthoDate,AccBaseType,PayMode,mnth_year,VarName, BatchId ) ");
                    sb.Append(" values ( ");
                    sb.Append("?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ?, ?, ? ) ");
                }
                else
                {
                    // Updating overwrites every master column, including lock and authorization
                    // fields, with whatever objPaymentMast holds.
                    sb.Append(" Update PaymentMast Set  ");
                    sb.Append("BatchName = ?, PayDate = ?, TotalPayAmt = ?, IsLocked = ?");
                    sb.Append(", Lock_UserId = ?, LockDate = ?, IsAuthorized = ?, Autho_UserId = ?");
                    sb.Append(", AuthoDate = ?, AccBaseType = ?,PayMode = ?, mnth_year = ?, VarName = ? Where BatchId = ?  ");
                }

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@BatchName", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentMast.BatchName ?? "";
                // PayDate is always the current time when saving; any PayDate on objPaymentMast is
                // ignored.
                mCmd1.Parameters.Add("@PayDate", System.Data.OleDb.OleDbType.DBDate).Value = DateTime.Now;
                // The batch total is the sum of detail PayAmt values, e.g. 1000.50 and 2000 give
                // 3000.50, so it always matches the list being saved.
                mCmd1.Parameters.Add("@TotalPayAmt", System.Data.OleDb.OleDbType.Double).Value = lstPaymentDetail?.Sum(x => x.PayAmt);
                mCmd1.Parameters.Add("@IsLocked", System.Data.OleDb.OleDbType.TinyInt).Value = objPaymentMast.IsLocked;
                mCmd1.Parameters.Add("@Lock_UserId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.Lock_UserId;
                // LockDate and AuthoDate are sent as database NULL when unset, so an unlocked or
                // unapproved batch stores no date.
                mCmd1.Parameters.Add("@LockDate", System.Data.OleDb.OleDbType.DBDate); mCmd1.Parameters["@LockDate"].IsNullable = true;
                if (objPaymentMast.LockDate == null)
                {
                    mCmd1.Parameters["@LockDate"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@LockDate"].Value = objPaymentMast.LockDate;
                }
                mCmd1.Parameters.Add("@IsAuthorized", System.Data.OleDb.OleDbType.TinyInt).Value = objPaymentMast.IsAuthorized;
                mCmd1.Parameters.Add("@Autho_UserId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.Autho_UserId;
                mCmd1.Parameters.Add("@AuthoDate", System.Data.OleDb.OleDbType.DBDate); mCmd1.Parameters["@AuthoDate"].IsNullable = true;
                if (objPaymentMast.AuthoDate == null)
                {
                    mCmd1.Parameters["@AuthoDate"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@AuthoDate"].Value = objPaymentMast.AuthoDate;
                }
                mCmd1.Parameters.Add("@AccBaseType", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentMast.AccBaseType;
                mCmd1.Parameters.Add("@PayMode", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentMast.PayMode;
                mCmd1.Parameters.Add("@mnth_year", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.mnth_year;
                mCmd1.Parameters.Add("@VarName", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentMast.VarName;
                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;
                // A 0 count here means the UPDATE found no such BatchId; the detail loop is then
                // skipped and the transaction rolled back.
                r = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // r is overwritten by each detail statement, so only the last detail's count
                // decides commit. With an empty detail list r keeps the master count and the
                // master alone is committed.
                if (r > 0)
                {
                    foreach (PaymentDetail objPaymentDetail in lstPaymentDetail)
                    {
                        sb.Clear();

                        // Uses the saved original BatchId: a new batch inserts all detail rows, an
                        // existing batch updates rows matched by emp_code and BatchId.
                        if (batchId == 0)
                        {
                            sb.Append(" Insert into PaymentDetail( ");
                            sb.Append("mnth_year, PayAmt, ChequeNo");
                            sb.Append(", ChequeDate, Remarks, BankBranch, BankIFSC");
                            sb.Append(", BankAccNo, PayMode, PayType,PayableAmt, emp_code,BatchId ) ");
                            sb.Append(" values ( ");
                            sb.Append("?, ?, ?, ?");
                            sb.Append(", ?, ?, ?, ?");
                            sb.Append(", ?, ?, ?, ?, ? ) ");
                        }
                        else
                        {
                            sb.Append(" Update PaymentDetail Set  ");
                            sb.Append("mnth_year = ?, PayAmt = ?, ChequeNo = ?");
                            sb.Append(", ChequeDate = ?, Remarks = ?, BankBranch = ?, BankIFSC = ?");
                            // An employee not already in an existing batch updates 0 rows; if that
                            // employee is last in the list the whole save rolls back.
                            sb.Append(", BankAccNo = ?, PayMode = ?, PayType = ?, PayableAmt = ? Where emp_code = ? and BatchId = ?  ");
                        }

                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();

                        mCmd1.Parameters.Add("@mnth_year", System.Data.OleDb.OleDbType.Integer).Value = objPaymentDetail.mnth_year;
                        mCmd1.Parameters.Add("@PayAmt", System.Data.OleDb.OleDbType.Double).Value = objPaymentDetail.PayAmt;
                        mCmd1.Parameters.Add("@ChequeNo", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.ChequeNo??"";
                        mCmd1.Parameters.Add("@ChequeDate", System.Data.OleDb.OleDbType.DBDate); mCmd1.Parameters["@ChequeDate"].IsNullable = true;
                        if (objPaymentDetail.ChequeDate == null)
                        {
                            mCmd1.Parameters["@ChequeDate"].Value = DBNull.Value;
                        }
                        else
                        {
                            mCmd1.Parameters["@ChequeDate"].Value = objPaymentDetail.ChequeDate;
                        }
                        mCmd1.Parameters.Add("@Remarks", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.Remarks ??"";
                        mCmd1.Parameters.Add("@BankBranch", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.BankBranch ?? "";
                        mCmd1.Parameters.Add("@BankIFSC", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.BankIFSC ?? "";
                        mCmd1.Parameters.Add("@BankAccNo", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.BankAccNo ?? "";
                        mCmd1.Parameters.Add("@PayMode", System.Data.OleDb.OleDbType.VarChar).Value = objPaymentDetail.PayMode ?? "";
                        // PayType is always written as 1, whatever the PaymentDetail object holds.
                        mCmd1.Parameters.Add("@PayType", System.Data.OleDb.OleDbType.TinyInt).Value = 1;
                        mCmd1.Parameters.Add("@PayableAmt", System.Data.OleDb.OleDbType.Double).Value = objPaymentDetail.PayableAmount;
                        mCmd1.Parameters.Add("@emp_code", System.Data.OleDb.OleDbType.Integer).Value = objPaymentDetail.emp_code;
                        mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;
                        // Detail rows get objPaymentMast.BatchId, which by now is the newly
                        // assigned id for a new batch.
                        r = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }
                }
                if (r > 0)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }
                return r;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Payment Detail master.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                objDB.RollbackTrans(true);
                // The catch turns a duplicate batch name into -3 so callers can tell it apart from
                // other failures, which return -1.
                if (ex.Message.Contains("Violation of UNIQUE KEY constraint 'uk_PaymentMast_BatchName'"))
                {
                    return -3; // unique constraint voilation on batch name field
                }
                else
                    return -1; // Error
            }
        }
        #endregion

        /// <summary>
        /// Overwrites only TotalPayAmt of one batch, outside any transaction, and returns the
        /// affected row count (0 for an unknown BatchId, -1 on error). Unlike Save, the total is
        /// taken as given rather than summed from detail rows.
        /// </summary>
        public int UpdateTotalPayAmt(PaymentMast objPaymentMast)
        {
            try
            {
                int r = 0;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" update PaymentMast set TotalPayAmt = ?  where BatchId = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // Sent with the Decimal OLE DB type, while Save sends the same column as Double.
                mCmd1.Parameters.Add("@TotalPayAmt", System.Data.OleDb.OleDbType.Decimal).Value = objPaymentMast.TotalPayAmt;
                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = objPaymentMast.BatchId;

                r = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                return r;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Payment Mast.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return -1;
            }
        }

        /// <summary>
        /// Turns a comma-separated string into one integer parameter per valid item and returns the
        /// matching "?, ?" text for an IN list. Spaces and single quotes around each item are
        /// trimmed, and items that do not parse are skipped. For "12, '15', abc,7" it adds
        /// prefix0=12, prefix1=15, prefix2=7 and returns "?, ?, ?"; an empty or null string returns
        /// "".
        /// </summary>
        private static string AddIntegerListParameters(System.Data.OleDb.OleDbCommand cmd, string values, string prefix)
        {
            List<string> placeholders = new List<string>();
            // Null is treated as an empty string, whose single empty item fails to parse, so no
            // parameter is added.
            foreach (string item in (values ?? "").Split(','))
            {
                int value;
                if (int.TryParse(item.Trim(' ', '\''), out value))
                {
                    // The name suffix is the count of placeholders made so far, which keeps names
                    // unique even when invalid items are skipped.
                    cmd.Parameters.Add(prefix + placeholders.Count, System.Data.OleDb.OleDbType.Integer).Value = value;
                    placeholders.Add("?");
                }
            }
            // Callers append these parameters at the point the IN list appears in the SQL, which
            // keeps positional binding in step.
            return string.Join(", ", placeholders);
        }

        #region SaveLog
        /// <summary>
        /// Writes one user log entry saying a batch was approved or rejected. Any type other than
        /// exactly "A" is logged as rejected. Exceptions are rethrown so ApproveRejectBatch rolls
        /// back its transaction.
        /// </summary>
        private void SaveLog(string batchName, string type, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                SpinePayCommon.DAL.UserLogDB userLogDB = new SpinePayCommon.DAL.UserLogDB(mCompanyCode);
                SpinePayCommon.BO.UserLog saveLog = new SpinePayCommon.BO.UserLog();
                string actionType = "";
                if(type == "A")
                {
                    actionType = "approved";
                }
                else
                {
                    actionType = "rejected";
                }
                saveLog.UserId = objSpineUserIdentity.UserId;
                saveLog.EntryTime = DateTime.Now;
                saveLog.ModuleId = "Salary Payment";
                saveLog.ActionId = (byte)2;
                // For batch "May Run" and type "A" the text is "Salary Payment: Batch name - May
                // Run is approved".
                saveLog.Remarks = saveLog.ModuleId + ": Batch name - " + batchName + " is " + actionType;
                userLogDB.Save(saveLog);
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace and lets the caller decide on
                // rollback.
                throw;
            }
        }
        #endregion

        #region BatchIsAuthorized
        /// <summary>
        /// Returns true as soon as any listed batch has IsAuthorized equal to 1, running one query
        /// per batch. A NULL flag counts as 0. An empty list or no authorized batch gives false; an
        /// exception gives true.
        /// </summary>
        public bool CheckBatchIsApproved(List<int> lstbatchId)
        {
            try
            {
                bool result = false;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // ISNULL turns a NULL flag into 0 so Convert.ToInt32 below does not meet DBNull.
                sb.Append("SELECT ISNULL(IsAuthorized,0) IsAuthorized FROM PaymentMast WHERE BatchId = ?");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Parameter added once with no value; each loop pass sets it before running the
                // query.
                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer);

                // For ids 5 and 9 where only 9 is authorized, the query for 5 reads 0 and closes,
                // then the query for 9 returns true.
                foreach (int batchId in lstbatchId)
                {
                    mCmd1.Parameters["@BatchId"].Value = batchId;
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            while(dr.Read())
                            {
                                // The reader is closed before the early return because this method
                                // has no finally block.
                                if(Convert.ToInt32(dr["IsAuthorized"]) == 1)
                                {
                                    dr.Close();
                                    return true;
                                }                                
                            }
                        }
                        dr.Close();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check batch approve or not", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                // Errors report the batches as approved, the same answer as finding an authorized
                // one.
                return true;
            }            
        }
        #endregion

        #region Get paymentbatch List       
        /// <summary>
        /// Builds one page of batches for a picker: id, name and a month label, with TotalRows
        /// giving the count before paging. The SQL is written from the inner query outward, and the
        /// outer SELECT is prefixed last. Parameters are added in text order: month filter,
        /// excluded ids, search text, then paging. totalRecords is set only when the page has rows.
        /// </summary>
        public List<object> GetList(StandardFilters objStandardFilters, string filterQuery, ref int totalRecords)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<object> lstObject = new List<object>();
                sb = new StringBuilder();

                StringBuilder sbTable = new StringBuilder("");

                // The inner query becomes derived table T, and the outer query filters, sorts and
                // pages it.
                sbTable.Append(" SELECT DISTINCT BatchId,BatchName as Name,mnth_year  ");
                sbTable.Append(" from PaymentMast ");
                sb.Append(sbTable.ToString());

                // Both months set gives a range; otherwise mnth_year must equal BatchFromMnthYear,
                // so when the from month is 0 only rows whose mnth_year is 0 match.
                if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                {
                    sb.Append(" Where  mnth_year >= ? AND mnth_year <= ? ");
                    mCmd1.Parameters.Add("@BatchFromMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                    mCmd1.Parameters.Add("@BatchToMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                }
                else
                {
                    sb.Append(" Where mnth_year = ? ");
                    mCmd1.Parameters.Add("@BatchMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                }
                
                // Closes the parenthesis that the later Insert at position 0 opens.
                sb.Append(" ) as T ");

                sb.Append(" WHERE 1 = 1 ");
                // Batches listed in BatchID are left out of the picker.
                sb.Append(" AND T.BatchId NOT IN (");
                // The ids become parameters here, after the month parameters and before the search
                // parameter, matching the order of their `?` marks.
                string batchIdPlaceholders = string.IsNullOrEmpty(objStandardFilters.BatchID) ? "" : AddIntegerListParameters(mCmd1, objStandardFilters.BatchID, "@ExcludeBatchId");
                // With nothing to exclude, "NOT IN (0)" keeps every batch whose id is not 0.
                sb.Append(batchIdPlaceholders.Length == 0 ? "0" : batchIdPlaceholders);
                // The search runs over the month number concatenated with the name, so the text
                // may match either part.
                sb.Append(") AND CONVERT(VARCHAR(10), mnth_year) + Name like ? ");
                // The search text is wrapped in % so it matches anywhere; an empty or null
                // SearchText gives "%%", which matches all rows.
                mCmd1.Parameters.Add("@SearchText", System.Data.OleDb.OleDbType.VarWChar).Value = "%" + objStandardFilters.SearchText + "%";
                // filterQuery is appended as raw SQL after the search condition, so it must start
                // with a connector such as " AND " and contain no `?`.
                if (!string.IsNullOrEmpty(filterQuery))
                {
                    sb.Append(filterQuery);
                }
                sb.Append(" ORDER BY ");

                // Only these column names can reach ORDER BY; any other requested value, null or
                // blank falls back to BatchId.
                string[] sortColumns = { "BatchId", "Name", "mnth_year", "TotalRows" };
                string requestedColumn = (objStandardFilters.orderByColumn ?? "").Trim();
                string orderColumn = sortColumns.FirstOrDefault(c => string.Equals(c, requestedColumn, StringComparison.OrdinalIgnoreCase)) ?? "BatchId";
                // Only "desc" in any case sorts descending; any other value sorts ascending.
                string orderDirection = string.Equals((objStandardFilters.orderByDirection ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
                sb.Append(orderColumn + " " + orderDirection);
                // Skips PageIndex times PageSize rows, so PageIndex is zero-based: index 2 with
                // size 20 skips 40 rows and returns rows 41 to 60.
                sb.Append(" OFFSET ? * ? ROWS FETCH NEXT ? ROWS ONLY ");
                mCmd1.Parameters.Add("@PageIndex1", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.PageIndex;
                mCmd1.Parameters.Add("@PageSize1", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.PageSize;
                mCmd1.Parameters.Add("@PageSize2", System.Data.OleDb.OleDbType.Integer).Value = objStandardFilters.PageSize;

                // COUNT(1) OVER () is evaluated before OFFSET/FETCH, so TotalRows is the count of
                // all matching rows, the same on every row of the page.
                sb.Insert(0, " SELECT *, TotalRows = COUNT(1) OVER () FROM ( ");
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Anonymous objects with an empty Code field; the month is turned into
                            // a label by CommonFunctions.GetMonthYearName with the "MMM" format.
                            lstObject.Add(new { Code=string.Empty, ID=Convert.ToInt32(dr["BatchId"]), Name = Convert.ToString(dr["Name"]), mnth_year = CommonFunctions.GetMonthYearName(Convert.ToInt32(dr["mnth_year"]), "MMM"),TotalRows=dr["TotalRows"] });
                        }
                    }
                    dr.Close();
                }

                // Read through dynamic because the list holds anonymous objects; with no rows the
                // caller's totalRecords is left unchanged.
                if (lstObject.Count > 0)
                  totalRecords = ((dynamic)lstObject[0]).TotalRows;

                return lstObject;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Branch master list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion

        #region Fetch Item
        /// <summary>
        /// Returns one PaymentMast for the given BatchId, or null if none exists or on error. With
        /// batchId 0 or less there is no filter, and the first row in descending BatchName order is
        /// returned.
        /// </summary>
        public PaymentMast GetItem(int batchId)
        {
            try
            {
                PaymentMast objPaymentMast = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT " );
                sb.Append(" BatchId,BatchName,PayDate,TotalPayAmt, ");
                sb.Append(" IsLocked,Lock_UserId,LockDate,IsAuthorized, ");
                sb.Append(" Autho_UserId,AuthoDate,AccBaseType,PayMode, mnth_year" + ",VarName ");
                sb.Append(" FROM PaymentMast WHERE 1=1 ");
                mCmd1.Parameters.Clear();

                // Without this filter the reader may hold many rows, but only the first is read
                // below.
                if (batchId > 0)
                {
                    sb.Append("  AND BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = batchId;
                }
                // The ordering matters only in the unfiltered case, where it picks which batch
                // comes back.
                sb.Append(" Order by BatchName desc ");

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Dates are converted as in GetList, so NULL dates come back as
                        // DateTime.MinValue.
                        dr.Read();
                        objPaymentMast = new PaymentMast();
                        objPaymentMast.BatchId = Convert.ToInt32(dr["BatchId"]);
                        objPaymentMast.BatchName = Convert.ToString(dr["BatchName"]);
                        objPaymentMast.PayDate = Convert.ToDateTime((dr["PayDate"] == DBNull.Value) ? null : dr["PayDate"]);
                        objPaymentMast.TotalPayAmt = Convert.ToDouble(dr["TotalPayAmt"]);
                        objPaymentMast.IsLocked = Convert.ToByte(dr["IsLocked"]);
                        objPaymentMast.Lock_UserId = Convert.ToInt32(dr["Lock_UserId"]);
                        objPaymentMast.LockDate = Convert.ToDateTime((dr["LockDate"] == DBNull.Value) ? null : dr["LockDate"]);
                        objPaymentMast.IsAuthorized = Convert.ToByte(dr["IsAuthorized"]);
                        objPaymentMast.Autho_UserId = Convert.ToInt32(dr["Autho_UserId"]);
                        objPaymentMast.AuthoDate = Convert.ToDateTime((dr["AuthoDate"] == DBNull.Value) ? null : dr["AuthoDate"]);
                        objPaymentMast.AccBaseType = Convert.ToString(dr["AccBaseType"]);
                        objPaymentMast.PayMode = Convert.ToString(dr["PayMode"]);
                        objPaymentMast.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                        objPaymentMast.VarName = Convert.ToString(dr["VarName"]);
                    }
                    dr.Close();
                }

                return objPaymentMast;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment Mast list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                return null;
            }
            finally
            {
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
            }
        }
        #endregion

        #region Payment Report
        /// <summary>
        /// Returns a DataTable of payment lines for the report, one per detail row, with employee,
        /// batch, bank name and amounts, filtered by the standard employee filters, a batch month
        /// or month range, an optional single batch and an optional pay mode, ordered by employee
        /// name. Returns null if no table comes back or on error.
        /// </summary>
        public DataTable GetPaymentReport(GenerateStatement objGenerateStatement, SingleSelection objSingleSelection, string GroupBy, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DataTable dtTable = null;
                DataSet ds = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" empinfo.emp_code , empinfo.emp_t_code as emp_T_code, empinfo.emp_name, PaymentMast.BatchName , PaymentMast.mnth_year , ");
                sb.Append(" PaymentMast.PayDate, VarName , PaymentDetail.Remarks , PaymentMast.PayMode, ");
                sb.Append(" BankMaster.BankName, ");
                sb.Append(" PaymentDetail.BankAccNo, PaymentDetail.BankIFSC , PaymentDetail.PayAmt , PaymentDetail.PayableAmt  ");
                sb.Append(" FROM PaymentDetail ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = PaymentDetail.emp_code ");
                sb.Append(" INNER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId ");
                sb.Append(" INNER JOIN BankDetail ON BankDetail.AccBaseType = PaymentMast.AccBaseType ");
                sb.Append(" AND BankDetail.emp_code = PaymentDetail.emp_code ");
                sb.Append(" INNER JOIN User_Info ON User_Info.CompId = empinfo.CompId ");
                sb.Append(" INNER JOIN BankMaster ON BankMaster.Bankid = BankDetail.BankId ");
                sb.Append(" Where 1=1 ");

                // Condition text from BuildStdCondition is appended before the parameters are
                // cleared; any `?` it wrote would lose its bound value.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objGenerateStatement.objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Cleared before BuildCurrentEmpCond, which receives the command by reference, so
                // whatever that call adds stays and sits ahead of the period parameters, matching
                // the SQL text order.
                mCmd1.Parameters.Clear();
                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objGenerateStatement.objStandardFilters));

                // Period
                if (objSingleSelection.Sngl_BatchFromMnthYear != 0 && objSingleSelection.Sngl_BatchToMnthYear != 0)
                {
                    // Both months set gives an inclusive range; otherwise PaymentMast.mnth_year
                    // must equal the from month.
                    sb.Append(" AND  PaymentMast.mnth_year >= ? AND PaymentMast.mnth_year <= ? ");
                    mCmd1.Parameters.Add("@BatchFromMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objSingleSelection.Sngl_BatchFromMnthYear;
                    mCmd1.Parameters.Add("@BatchToMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objSingleSelection.Sngl_BatchToMnthYear;
                }
                else
                {
                    sb.Append(" AND PaymentMast.mnth_year = ? ");
                    mCmd1.Parameters.Add("@BatchMnthYearForProc", System.Data.OleDb.OleDbType.Integer).Value = objSingleSelection.Sngl_BatchFromMnthYear;
                }

                // Sngl_BatchID holds one id as text; a value that is not a number makes
                // Convert.ToInt32 throw, and the method returns null.
                if (!string.IsNullOrEmpty(objSingleSelection.Sngl_BatchID))
                {
                    sb.Append(" AND PaymentMast.BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(objSingleSelection.Sngl_BatchID);
                }
                
                // Pay mode filters on the batch's PayMode, not the detail row's.
                if (!string.IsNullOrEmpty(objGenerateStatement.PayMode))
                {
                    sb.Append(" AND PaymentMast.PayMode = ? ");
                    mCmd1.Parameters.Add("@PayMode", System.Data.OleDb.OleDbType.VarChar).Value = objGenerateStatement.PayMode;
                }

                sb.Append(" Order By empinfo.emp_name ");

                mCmd1.CommandText = sb.ToString();

                // Loaded into a DataSet, not the shared reader, so the reader check in finally
                // finds whatever an earlier call left in dr.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtTable = ds.Tables[0];
                    }
                }

                return dtTable;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment details list.", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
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

        #endregion Payment Report

        /// <summary>
        /// Returns true when the employee's rows in this batch, for this VarName and matching
        /// month, also appear in any higher-numbered batch with the same VarName that is neither
        /// locked nor authorized. With emp_code 0 every employee in the batch is checked. The
        /// detail fetches store the answer as IsMaxRecExist. An exception also returns true.
        /// </summary>
        public bool CheckMaxRecordExistByBatch(int batchid = 0, string varName = "", int emp_code = 0)
        {
            try
            {
                bool isMaxRecExist = false;
                
                DataSet ds = null;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Selects a constant because only whether any row exists matters.
                sb.Append(" SELECT 1 from PaymentDetail ");
                sb.Append(" inner join PaymentMast on PaymentMast.BatchId=PaymentDetail.BatchId ");
                sb.Append(" and PaymentMast.mnth_year=PaymentDetail.mnth_year and PaymentMast.VarName= ? ");
                sb.Append(" where PaymentMast.BatchId = ? ");
                sb.Append(" and emp_code in (");
                sb.Append(" select emp_code ");
                sb.Append(" from PaymentDetail PD ");
                sb.Append(" inner join PaymentMast PM on PM.BatchId=PD.BatchId ");
                sb.Append(" and PM.mnth_year=PD.mnth_year and PM.VarName= ? ");
                // "PM.BatchId > ?" limits the check to batches created after this one by id, e.g.
                // for batch 40 only batches 41 and up count.
                sb.Append(" where PM.BatchId > ? and IsLocked = 0 and IsAuthorized = 0 ) ");
                // The optional employee filter is appended last, so its parameter is also added
                // last.
                if (emp_code > 0)
                {
                    sb.Append(" and emp_code = ? ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // The four parameters follow the `?` order: outer VarName, outer BatchId, inner
                // VarName, inner BatchId; the inner pair repeats the same values. A null varName
                // is sent as an empty string.
                mCmd1.Parameters.Add("@VarName", System.Data.OleDb.OleDbType.VarChar);
                mCmd1.Parameters["@VarName"].Value = varName ?? "";

                mCmd1.Parameters.Add("@BatchId", System.Data.OleDb.OleDbType.Integer);
                mCmd1.Parameters["@BatchId"].Value = batchid;

                mCmd1.Parameters.Add("@VarName2", System.Data.OleDb.OleDbType.VarChar);
                mCmd1.Parameters["@VarName2"].Value = varName ?? "";

                mCmd1.Parameters.Add("@BatchId2", System.Data.OleDb.OleDbType.Integer);
                mCmd1.Parameters["@BatchId2"].Value = batchid;

                if (emp_code > 0)
                {
                    mCmd1.Parameters.Add("@EMP_CODE", System.Data.OleDb.OleDbType.Integer);
                    mCmd1.Parameters["@EMP_CODE"].Value = emp_code;
                }                

                // A DataSet is used instead of the shared reader, which lets this run inside a
                // caller's open read loop without replacing dr.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        isMaxRecExist = true;
                    }                    
                }

                return isMaxRecExist;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Check Max Payment Batch Record Exist By Batch", ex, t, ExceptionHandler.ExceptionType.LogType__Error);
                // Errors report a later open record as existing, the same answer as finding one.
                return true;
            }
        }

    }
}
