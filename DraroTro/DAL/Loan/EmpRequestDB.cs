/*
 * Reads and writes EmpRequest rows using SQL with ? placeholders, over a database object that the
 * constructor builds from the connection string stored under the company code. SaveTrans decides
 * between insert and update, and can run inside a caller's transaction; Save calls it without one.
 * The three GetList overloads each turn reader rows into EmpRequest objects, and return null both
 * when nothing matches and when the query fails. The StringBuilder, command and reader are
 * instance fields that every method reuses, so each method rebuilds the SQL text and clears the
 * parameters before binding its own.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpineDBHelper;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace DraroTro.DAL.Loan
{
    public class EmpRequestDB
    {
        /// <summary>
        /// Passed to Type.GetType only to tag the entries written by ExceptionHandler.ExceptionLog
        /// in the catch blocks.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.LoanProcessDB";

        /// <summary>
        /// Shared scratch state: sb is replaced, and the command's parameters are cleared, at the
        /// start of each data method, so nothing left over from an earlier call is bound again.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        DraroTro.BO.Loan.LoanTransaction obj = null;
        List<DraroTro.BO.Loan.LoanTransaction> objList = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Looks up the connection string and provider name stored under the company code. The
        /// provider name is mapped to a database type number, and the connection string goes
        /// through GlobalFunctions.EncodeData before both are handed to the factory. The encoded
        /// string stays in mProvider, which GetMaxID receives later. A company code with no
        /// configured entry makes the ConnectionStrings indexer return null, so construction
        /// throws.
        /// </summary>
        public EmpRequestDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Saves without a caller transaction by passing null to SaveTrans. SaveTrans catches its
        /// own errors, but it reads obj.RequestID before its try block, so a null obj throws there;
        /// this catch logs it and returns -1.
        /// </summary>
        public int Save(DraroTro.BO.Loan.EmpRequest obj)
        {
            try
            {
                return SaveTrans(obj, null);

            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Loan Transaction master", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Inserts when obj.RequestID is 0 and updates otherwise. Returns the affected-row count,
        /// or -1 when the write is skipped or throws. On any result of 0 or less, obj.RequestID is
        /// set back to its value on entry, so a failed insert leaves the object at 0 and a retry
        /// takes the insert path again. When objDBTrans is given, the statement runs through its
        /// ExecTrans inside the caller's transaction.
        /// </summary>
        public int SaveTrans(DraroTro.BO.Loan.EmpRequest obj, PelriZa.Interface.IDatabase objDBTrans)
        {
            // Kept so that each failure path can undo the ID that the insert branch assigns.
            int mOrigID = obj.RequestID;
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                // RequestID 0 marks a new request. Both branches produce twelve placeholders in
                // the same order: RequestDt through WebTransNo, then loan_no, then RequestID. That
                // shared order lets the single parameter list below serve either statement.
                if (obj.RequestID == 0)
                {
                    sb.Append(" Insert into EmpRequest( ");
                    sb.Append(" RequestDt, emp_code, mnth_year ");
                    sb.Append(", Amount, Processed, EntryType, Narration");
                    sb.Append(", IntAmt, UploadId, WebTransNo, loan_no , RequestID ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ?  ) ");
                    // The new ID is taken from the current maximum before the insert, and obj
                    // keeps it only if the insert succeeds. Two
                    // concurrent inserts can read the same maximum.
                    obj.RequestID = DBCommon.GetMaxID("EmpRequest", "RequestID", mProvider);
                }
                else
                {
                    sb.Append(" Update EmpRequest Set  ");
                    sb.Append(" RequestDt = ?, emp_code = ?, mnth_year = ?");
                    sb.Append(", Amount = ?, Processed = ?, EntryType = ?, Narration = ?");
                    sb.Append(", IntAmt = ?, UploadId = ?, WebTransNo = ? ");
                    // Rows are matched on both loan_no and RequestID, so an update that carries a
                    // different loan_no from the stored row changes nothing and returns 0.
                    sb.Append(" Where loan_no = ? and RequestID = ?  ");
                }

                mCmd1.CommandText = sb.ToString();
                // OleDb fills ? placeholders by position, not by name, so the Add calls must
                // follow the column order in the SQL text. The @ names are labels only.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@RequestDt", OleDbType.DBDate).Value = obj.RequestDt;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@Amount", OleDbType.Double).Value = obj.Amount;
                mCmd1.Parameters.Add("@Processed", OleDbType.VarChar).Value = obj.Processed;
                mCmd1.Parameters.Add("@EntryType", OleDbType.VarChar).Value = obj.EntryType;
                mCmd1.Parameters.Add("@Narration", OleDbType.VarChar).Value = obj.Narration;
                mCmd1.Parameters.Add("@IntAmt", OleDbType.Double).Value = obj.IntAmt;
                mCmd1.Parameters.Add("@UploadId", OleDbType.Integer).Value = obj.UploadId;
                mCmd1.Parameters.Add("@WebTransNo", OleDbType.Integer).Value = obj.WebTransNo;
                mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = obj.loan_no;
                mCmd1.Parameters.Add("@RequestID", OleDbType.Integer).Value = obj.RequestID;

                // A request is written only when both RequestID and loan_no are positive. For
                // example, a new object with loan_no 0 gets an ID from GetMaxID, fails this test,
                // has its RequestID reset to 0 and returns -1, so nothing is stored.
                if (obj.RequestID > 0 && obj.loan_no > 0)
                {
                    int mResult;
                    if (objDBTrans != null)
                    {
                        mResult = objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }
                    else
                    {
                        mResult = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                    }
                    if (mResult <= 0)
                        obj.RequestID = mOrigID;
                    return mResult;
                }
                obj.RequestID = mOrigID;
                return -1;

            }
            catch (Exception ex)
            {
                // The same reset as on the normal failure paths, so an exception during GetMaxID
                // or during execution also leaves obj's ID as it was on entry.
                obj.RequestID = mOrigID;
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Loan Transaction master", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Lists the requests for one month and processing flag. A mnth_year of 0 or less, or an
        /// empty Processed, drops that filter, so with both unset every row comes back. The result
        /// is null when no row matches, when the reader is null, or after an error, so callers must
        /// test for null before counting.
        /// </summary>
        public List<DraroTro.BO.Loan.EmpRequest> GetList(int mnth_year, String Processed)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                List<DraroTro.BO.Loan.EmpRequest> objList = null;

                sb.Append(" SELECT  ");
                sb.Append(" RequestID,RequestDt,emp_code,loan_no, ");
                sb.Append(" mnth_year,Amount,Processed,EntryType, ");
                sb.Append(" Narration,IntAmt,UploadId,WebTransNo ");
                sb.Append(" FROM EmpRequest ");
                // WHERE 1=1 lets each optional filter begin with AND, whichever filters are added.
                sb.Append(" WHERE 1=1 ");

                mCmd1.Parameters.Clear();

                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                if (!String.IsNullOrEmpty(Processed))
                {
                    // An 'N' filter, in either case, also takes rows whose Processed is empty or
                    // NULL. Those two extra conditions are literals, so only one parameter is
                    // bound in either branch, and it holds Processed exactly as passed, for
                    // example a lowercase 'n'.
                    if (Processed.ToUpper()=="N")
                        sb.Append(" AND (Processed = ? OR Processed = '' OR Processed IS NULL) ");
                    else
                        sb.Append(" AND Processed = ? ");
                    mCmd1.Parameters.Add("@Processed", OleDbType.VarChar).Value = Processed;
                }
                

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<DraroTro.BO.Loan.EmpRequest>();
                        while (dr.Read())
                        {
                            DraroTro.BO.Loan.EmpRequest obj = new DraroTro.BO.Loan.EmpRequest();
                            // Appending "" turns a DBNull into an empty string, and Conversion.Val
                            // of an empty string is 0, so NULL numeric columns read as 0. Val also
                            // takes only the leading number of a text value.
                            obj.RequestID = Convert.ToInt32(Conversion.Val(dr["RequestID"] + ""));
                            // A NULL date reaches Convert.ToDateTime as null, which yields
                            // DateTime.MinValue instead of throwing.
                            obj.RequestDt = Convert.ToDateTime(dr["RequestDt"] == DBNull.Value ? null : dr["RequestDt"]);
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.loan_no = Convert.ToInt32(Conversion.Val(dr["loan_no"] + ""));
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.Amount = Conversion.Val(dr["Amount"] + "");
                            obj.Processed = Convert.ToString(dr["Processed"] + "");
                            obj.EntryType = Convert.ToString(dr["EntryType"] + "");
                            obj.Narration = Convert.ToString(dr["Narration"] + "");
                            obj.IntAmt = Conversion.Val(dr["IntAmt"] + "");
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + ""));
                            obj.WebTransNo = Convert.ToInt32(Conversion.Val(dr["WebTransNo"] + ""));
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
                ExceptionHandler.ExceptionLog("Failed to get EmpRequest for processing.", ex, type, ExceptionHandler.ExceptionType.Data);
                return null;
            }
        }
        /// <summary>
        /// Lists loans that have a positive balance and were taken on or before date_taken, each
        /// with its EmpRequest for the given month. The list is narrowed by the standard filters,
        /// the user identity, an optional loan code and an optional loan number. With locked true,
        /// the lock flag comes from loanbasket; otherwise each row gets 0. Returns null when there
        /// are no rows or on error.
        /// </summary>
        public List<DraroTro.BO.Loan.EmpRequest> GetList(BO.StandardFilters objStandardFilters, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity,
            DateTime date_taken, int mnth_year, string LoanType,
            bool locked = true, int loan_no = 0)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                List<DraroTro.BO.Loan.EmpRequest> objList = null;


                sb.Append(" select empinfo.emp_code,empinfo.emp_t_code,empinfo.emp_name,emploan.loan_no,EmpRequest.RequestID, ");
                sb.Append(" EmpRequest.RequestDt,EmpRequest.Amount,EmpRequest.IntAmt,EmpRequest.Narration,EmpRequest.Processed," + (locked ? "loanbasket.locked" : "0 as locked") + ", ");
                sb.Append(" emploan.bal_loan,emploan.ins_loan,emploan.int_amount,loantype.loandesc ");
                sb.Append(" from emploan inner join empinfo on emploan.emp_code=empinfo.emp_code ");

                // The month sits in the join condition rather than in the WHERE clause. This keeps
                // loans that have no request for that month, whose RequestID and Amount then read
                // as 0 below.
                sb.Append(" left join EmpRequest on emploan.loan_no=EmpRequest.loan_no AND EmpRequest.mnth_year = ? ");

                mCmd1.Parameters.Add("@EmpReq_mnth_year", OleDbType.Integer).Value = mnth_year;

                // With locked false, loanbasket is not joined, so locked is selected as the
                // constant 0.
                if (locked)
                {
                    // Only loanbasket rows for the same month with locked = 1 and EntryType 'S'
                    // join. A loan without such a row gets a NULL locked value, which reads as 0.
                    sb.Append(" left outer join loanbasket on emploan.loan_no = loanbasket.loan_no ");
                    sb.Append(" AND loanbasket.loan_mnth_year = ?  and locked = 1 and loanbasket.EntryType = 'S' ");
                    mCmd1.Parameters.Add("@loan_mnth_year", OleDbType.Integer).Value = mnth_year;
                }


                sb.Append(" left outer join LoanType on LoanType.loanTypeId=emploan.loanTypeId ");
                sb.Append(" where 1=1 ");


                // BuildStdCondition returns text only, while BuildCurrentEmpCond receives mCmd1 by
                // reference. Because placeholders bind by position, every parameter added after
                // this point must keep following the order of the text appended with it.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters, ""));

                sb.Append(" AND emploan.date_taken <= ? ");
                mCmd1.Parameters.Add("@date_taken", OleDbType.Date).Value = date_taken;
                sb.Append(" AND emploan.bal_loan > 0 ");


                    // A null or empty LoanType leaves every loan code in.
                    if (!String.IsNullOrEmpty(LoanType))
                    {
                        sb.Append(" AND emploan.loan_code = ? ");
                        mCmd1.Parameters.Add("@loan_code", OleDbType.VarChar).Value = LoanType;
                    }


                    if (loan_no > 0)
                    {
                        sb.Append(" AND emploan.loan_no = ? ");
                        mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                    }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<DraroTro.BO.Loan.EmpRequest>();
                        while (dr.Read())
                        {
                            DraroTro.BO.Loan.EmpRequest obj = new DraroTro.BO.Loan.EmpRequest();
                            obj.RequestID = Convert.ToInt32(Conversion.Val(dr["RequestID"] + ""));
                            obj.RequestDt = Convert.ToDateTime(dr["RequestDt"] == DBNull.Value ? null : dr["RequestDt"]);
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.emp_name = Convert.ToString(dr["emp_name"] + "");
                            obj.loan_no = Convert.ToInt32(Conversion.Val(dr["loan_no"] + ""));
                            obj.Amount = Conversion.Val(dr["Amount"] + "");
                            obj.Processed = Convert.ToString(dr["Processed"] + "");
                            obj.Narration = Convert.ToString(dr["Narration"] + "");
                            obj.IntAmt = Conversion.Val(dr["IntAmt"] + "");
                            // Joined loanbasket rows all have locked = 1, and unmatched or
                            // unjoined rows give 0, so this byte is 1 or 0.
                            obj.Locked = Convert.ToByte(Conversion.Val(dr["locked"] + ""));
                            obj.bal_loan = Conversion.Val(dr["bal_loan"] + "");
                            obj.ins_loan = Conversion.Val(dr["ins_loan"] + "");
                            obj.int_amount = Conversion.Val(dr["int_amount"] + "");
                            obj.loandesc = Convert.ToString(dr["loandesc"] + "");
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
                ExceptionHandler.ExceptionLog("Failed to get EmpRequest for processing.", ex, type, ExceptionHandler.ExceptionType.Data);
                return null;
            }
        }
        /// <summary>
        /// Lists requests for one employee, one loan, or both. Each filter is skipped when its
        /// value is not positive, so (0, 0) returns every EmpRequest row. As in the other
        /// overloads, the result is null when there are no rows or on error.
        /// </summary>
        public List<DraroTro.BO.Loan.EmpRequest> GetList(int emp_code, int loan_no)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                List<DraroTro.BO.Loan.EmpRequest> objList = null;

                sb.Append(" SELECT  ");
                sb.Append(" RequestID,RequestDt,emp_code,loan_no, ");
                sb.Append(" mnth_year,Amount,Processed,EntryType, ");
                sb.Append(" Narration,IntAmt,UploadId,WebTransNo ");
                sb.Append(" FROM EmpRequest ");
                sb.Append(" WHERE 1=1 ");

                mCmd1.Parameters.Clear();

                if (emp_code > 0)
                {
                    sb.Append(" AND emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (loan_no > 0)
                {
                    sb.Append(" AND loan_no = ? ");
                    mCmd1.Parameters.Add("@loan_no", OleDbType.VarChar).Value = loan_no;
                }


                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<DraroTro.BO.Loan.EmpRequest>();
                        while (dr.Read())
                        {
                            DraroTro.BO.Loan.EmpRequest obj = new DraroTro.BO.Loan.EmpRequest();
                            obj.RequestID = Convert.ToInt32(Conversion.Val(dr["RequestID"] + ""));
                            obj.RequestDt = Convert.ToDateTime(dr["RequestDt"] == DBNull.Value ? null : dr["RequestDt"]);
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.loan_no = Convert.ToInt32(Conversion.Val(dr["loan_no"] + ""));
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.Amount = Conversion.Val(dr["Amount"] + "");
                            obj.Processed = Convert.ToString(dr["Processed"] + "");
                            obj.EntryType = Convert.ToString(dr["EntryType"] + "");
                            obj.Narration = Convert.ToString(dr["Narration"] + "");
                            obj.IntAmt = Conversion.Val(dr["IntAmt"] + "");
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + ""));
                            obj.WebTransNo = Convert.ToInt32(Conversion.Val(dr["WebTransNo"] + ""));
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
                ExceptionHandler.ExceptionLog("Failed to get EmpRequest.", ex, type, ExceptionHandler.ExceptionType.Data);
                return null;
            }
        }
        /// <summary>
        /// Deletes by request ID, by loan number, or by both when both are positive. Returns the
        /// affected-row count, or -1 if the statement throws.
        /// </summary>
        public int Delete(int reqid, int loan_no = 0)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append("	Delete from  EmpRequest ");
                if (reqid > 0)
                {
                    sb.Append("	Where RequestID = ? ");
                    mCmd1.Parameters.Add("@reqid", OleDbType.Integer).Value = reqid;
                }
                if (loan_no > 0)
                {
                    // The keyword depends on whether the RequestID condition was written. With
                    // reqid 7 and loan_no 3 the text becomes Where RequestID = ? And loan_no = ?;
                    // with reqid 0 it is Where loan_no = ?.
                    sb.Append(reqid > 0 ? "	And loan_no = ? " : "	Where loan_no = ? ");
                    mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan_no;
                }
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);




            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete loan adjustment.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
