/*
 * Reads and writes TDS challan headers (table Form16b) and their per-employee detail rows (table
 * Form16d) through one IDatabase object built from the company's connection string, and builds the
 * payroll queries that feed TDS figures. Save methods insert when the key is zero and update
 * otherwise, binding values to positional "?" placeholders in the order the SQL lists them. Read
 * methods copy reader rows into Form16B, Form16D or TDSAdjustment objects, or return
 * DataSet/DataTable results, and aggregate methods return per-employee totals keyed by emp_code.
 * Every public method logs through ExceptionHandler and returns -1, null or "" instead of
 * throwing. The SQL builder, command, reader and row objects are shared instance fields, so calls
 * on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Configuration;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO.Salary;
using PelriZa;
using PelriZa.Interface;
using System.Data.OleDb;
using System.Data.Common;
using SylaTec;
using SpineDBHelper;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL.Tax
{
    public class TDSChallanEntryDB
    {
        #region Constants and Variables Declaration
        //MYNAMESPACE is for exception management.  
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.TDSChallanEntryDB";
        /// <summary>
        /// Every method replaces sb and refetches mCmd1 through DBCommon.GetCommand before building
        /// its statement, so nothing from an earlier call's text is reused.
        /// </summary>
        private StringBuilder sb = null;
        IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// The reader is a field so each finally block can close a reader opened in the try block,
        /// even when mapping a row throws part-way through.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// These holders are reassigned on every call; a fresh Form16B or Form16D is created per
        /// row, so entries in a returned list are distinct objects.
        /// </summary>
        private Form16B obj16B = null;
        private Form16D obj16D = null;
        private List<Form16B> objList16B = null;
        private List<Form16D> objList16D = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = "";
        /// <summary>
        /// After the constructor this holds the encoded connection string, not the raw one, and
        /// that encoded form is what both the database factory and DBCommon.GetMaxID receive.
        /// </summary>
        private string mProvider = "";
        private int mGDatabaseType = 0;

        #endregion Constants and Variables Declaration

        #region Constructor
        /// <summary>
        /// Resolves the connection string and provider name for the given company code, derives the
        /// database type from the provider name, and creates the IDatabase that every query in this
        /// class runs against.
        /// </summary>
        public TDSChallanEntryDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            // ConfigurationManager.ConnectionStrings returns null for an unknown name, so a
            // company code with no entry makes this line throw, and the constructor has no catch.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[ mCompanyCode].ProviderName);
            // The encoded string replaces the raw one, so later uses of mProvider never see the
            // plain connection string.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }
        #endregion Constructor

        #region Form16B Transactions
        /// <summary>
        /// These three methods only drive objDB's transaction; SaveForm16B sends its statement
        /// through objDB.ExecTrans on that same object, while the other writes use ExecNonQuery.
        /// </summary>
        public void BeginTransForm16B()
        {
            objDB.BeginTrans();
        }
        public void RollBackTransForm16B()
        {
            objDB.RollbackTrans(true);
        }
        public void CommitTransForm16B()
        {
            objDB.CommitTrans(true);
        }
        #endregion Form16B Transactions

        /// <summary>
        /// Method for Inserting Form16B in the Database.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int SaveForm16B(Form16B obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // A key of zero marks a new challan: the insert branch runs, and the key is
                // generated below; any other value updates the row with that sr_no.
                if (obj.sr_no == 0)
                {
                    sb.Append(" Insert into Form16b( ");
                    sb.Append(" amt, dt, bank, ChallanNo");
                    sb.Append(", ForFY, SurCharge, Cess, Interest");
                    sb.Append(", Others, chqno, BSRCode, BookEntry");
                    sb.Append(", quarter, DepDate, mnth_year, PayMode");
                    sb.Append(", tmnth_year, HCess, Epayment, TanId");
                    sb.Append(", CompId, latefilefee, ChallanDoc, sr_no ) ");
                    sb.Append(" values ( ");
                    // There are 24 placeholders, one per listed column, matched purely by position
                    // to the 24 parameters added below, so adding a column means adding the
                    // placeholder, the column name and the parameter at the same position.
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ?  ) ");
                    // The key is fetched before the parameters are bound, so the insert writes it
                    // as the last value, and because obj is the caller's object, the caller sees
                    // the new sr_no after the call returns.
                    obj.sr_no = DBCommon.GetMaxID("Form16b", "sr_no", mProvider);
                }
                else
                {
                    // The update lists the same 23 columns in the same order as the insert and
                    // moves sr_no into the WHERE clause; since sr_no is last in both statements,
                    // the single parameter list below fits either branch.
                    sb.Append(" Update Form16b Set  ");
                    sb.Append(" amt = ?, dt = ?, bank = ?, ChallanNo = ?");
                    sb.Append(", ForFY = ?, SurCharge = ?, Cess = ?, Interest = ?");
                    sb.Append(", Others = ?, chqno = ?, BSRCode = ?, BookEntry = ?");
                    sb.Append(", quarter = ?, DepDate = ?, mnth_year = ?, PayMode = ?");
                    sb.Append(", tmnth_year = ?, HCess = ?, Epayment = ?, TanId = ?");
                    sb.Append(", CompId = ?, latefilefee = ?, ChallanDoc = ? ");
                    sb.Append(" Where sr_no = ?  ");
                }
                mCmd1.CommandText = sb.ToString();
                // mCmd1 is a shared field, so leftover parameters from an earlier call must be
                // dropped or positional binding would shift every value.
                mCmd1.Parameters.Clear();
                // OLE DB binds "?" placeholders by order and ignores these names, so the names are
                // labels only.
                mCmd1.Parameters.Add("@amt", OleDbType.Double).Value = obj.amt;
                mCmd1.Parameters.Add("@dt", OleDbType.DBDate).Value = obj.dt;
                // Null strings for bank, chqno, BSRCode, BookEntry, PayMode and ChallanDoc are
                // stored as empty strings; ChallanNo is passed as it is.
                mCmd1.Parameters.Add("@bank", OleDbType.VarChar).Value = Convert.ToString(obj.bank ?? "");
                mCmd1.Parameters.Add("@ChallanNo", OleDbType.VarChar).Value = obj.ChallanNo;
                mCmd1.Parameters.Add("@ForFY", OleDbType.Double).Value = obj.ForFY;
                mCmd1.Parameters.Add("@SurCharge", OleDbType.Double).Value = obj.SurCharge;
                mCmd1.Parameters.Add("@Cess", OleDbType.Double).Value = obj.Cess;
                mCmd1.Parameters.Add("@Interest", OleDbType.Double).Value = obj.Interest;
                mCmd1.Parameters.Add("@Others", OleDbType.Double).Value = obj.Others;
                mCmd1.Parameters.Add("@chqno", OleDbType.VarChar).Value = Convert.ToString(obj.chqno ?? "");
                mCmd1.Parameters.Add("@BSRCode", OleDbType.VarChar).Value = Convert.ToString(obj.BSRCode ?? "");
                mCmd1.Parameters.Add("@BookEntry", OleDbType.VarChar).Value = Convert.ToString(obj.BookEntry ?? "");
                mCmd1.Parameters.Add("@quarter", OleDbType.TinyInt).Value = obj.quarter;
                mCmd1.Parameters.Add("@DepDate", OleDbType.DBDate).Value = obj.DepDate;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@PayMode", OleDbType.VarChar).Value = Convert.ToString(obj.PayMode ?? "");
                mCmd1.Parameters.Add("@tmnth_year", OleDbType.Integer).Value = obj.tmnth_year;
                mCmd1.Parameters.Add("@HCess", OleDbType.Double).Value = obj.HCess;
                mCmd1.Parameters.Add("@Epayment", OleDbType.TinyInt).Value = obj.Epayment;
                mCmd1.Parameters.Add("@TanId", OleDbType.Integer).Value = obj.TanId;
                mCmd1.Parameters.Add("@CompId", OleDbType.Integer).Value = obj.CompId;
                mCmd1.Parameters.Add("@latefilefee", OleDbType.Double).Value = obj.latefilefee;
                mCmd1.Parameters.Add("@ChallanDoc", OleDbType.VarChar).Value = Convert.ToString(obj.ChallanDoc ?? "");
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = obj.sr_no;

                // Returns whatever ExecTrans returns on success; on any exception the error is
                // logged and -1 is returned, so callers must check for -1 rather than catch.
                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters );
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form16B.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return -1;
            }
        }

        /// <summary>
        /// Method for Inserting Form16D in the Database.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int SaveForm16D(Form16D obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb = new StringBuilder();
                // Sr_no zero means a new detail row; otherwise the row with that Sr_no is updated
                // in place.
                if (obj.Sr_no == 0)
                {
                    sb.Append(" Insert into Form16d( ");
                    sb.Append(" Amt, emp_code, form16b_sr_no, SurCharge");
                    sb.Append(", Cess, TaxIncome, TaxRate, Reason");
                    sb.Append(", Adjamt, Adjcess, HCess, TransNo");
                    sb.Append(", PanValidated, Sr_no ) ");
                    sb.Append(" values ( ");
                    // There are 14 placeholders in column order, with Sr_no last, which matches
                    // the parameter order below.
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ?  ) ");
                    // The generated key is written back into the caller's Form16D before binding,
                    // so it is both inserted and visible to the caller.
                    obj.Sr_no = DBCommon.GetMaxID("Form16d", "Sr_no", mProvider);
                }
                else
                {
                    // This is the same column order as the insert, minus Sr_no, which becomes the
                    // WHERE value; it is still the last parameter, so one binding list serves both
                    // statements.
                    sb.Append(" Update Form16d Set  ");
                    sb.Append(" Amt = ?, emp_code = ?, form16b_sr_no = ?, SurCharge = ?");
                    sb.Append(", Cess = ?, TaxIncome = ?, TaxRate = ?, Reason = ?");
                    sb.Append(", Adjamt = ?, Adjcess = ?, HCess = ?, TransNo = ?");
                    sb.Append(", PanValidated = ? ");
                    sb.Append(" Where Sr_no = ?  ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // The parameters are added in exactly the placeholder order; Reason, TransNo and
                // PanValidated are passed without null coalescing.
                mCmd1.Parameters.Add("@Amt", OleDbType.Double).Value = obj.Amt;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@form16b_sr_no", OleDbType.Integer).Value = obj.form16b_sr_no;
                mCmd1.Parameters.Add("@SurCharge", OleDbType.Double).Value = obj.SurCharge;
                mCmd1.Parameters.Add("@Cess", OleDbType.Double).Value = obj.Cess;
                mCmd1.Parameters.Add("@TaxIncome", OleDbType.Double).Value = obj.TaxIncome;
                mCmd1.Parameters.Add("@TaxRate", OleDbType.Double).Value = obj.TaxRate;
                mCmd1.Parameters.Add("@Reason", OleDbType.VarChar).Value = obj.Reason;
                mCmd1.Parameters.Add("@Adjamt", OleDbType.Double).Value = obj.Adjamt;
                mCmd1.Parameters.Add("@Adjcess", OleDbType.Double).Value = obj.Adjcess;
                mCmd1.Parameters.Add("@HCess", OleDbType.Double).Value = obj.HCess;
                mCmd1.Parameters.Add("@TransNo", OleDbType.VarChar).Value = obj.TransNo;
                mCmd1.Parameters.Add("@PanValidated", OleDbType.VarChar).Value = obj.PanValidated;
                mCmd1.Parameters.Add("@Sr_no", OleDbType.Integer).Value = obj.Sr_no;

                // Returns the ExecNonQuery result, or -1 after logging if anything throws.
                return objDB .ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form16D.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return -1;
            }
        }

        /// <summary>
        /// Method for deleting From 16-B entries
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int DeleteForm16B(Form16B obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Removes only the header row; detail rows that reference it through form16b_sr_no
                // are removed separately by DeleteForm16D.
                sb.Append(" Delete from  Form16b Where sr_no = ?  ");
                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = obj.sr_no;

                return objDB .ExecNonQuery(mCmd1.CommandText,mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Form16b.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return -1;
            }
        }
        /// <summary>
        /// Method for deleting From 16-D entries
        /// </summary>
        /// <param name="form16b_sr_no"></param>
        /// <returns></returns>
        public int DeleteForm16D(int form16b_sr_no)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Deletes every detail row attached to one header, keyed by the header's sr_no
                // rather than the detail's own Sr_no; DeleteForm16DBySrNo removes a single row
                // instead.
                sb.Append(" Delete from  Form16D Where form16b_sr_no = ?");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@form16b_sr_no", OleDbType.Integer).Value = form16b_sr_no;

                return objDB .ExecNonQuery(mCmd1.CommandText,mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Form16D.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return -1;
            }
        }

        /// <summary>
        /// Method for fetch From 16-B entries
        /// </summary>
        /// <returns></returns>
        public List<Form16B> GetList()
        {
            // Zero for every filter means no filter, so this returns all challan headers.
            return GetList(0d, 0, (byte)0);
        }
        public List<Form16B>  GetList(double ForFY)
        {
            return GetList(ForFY, 0, (byte)0);
        }
        /// <summary>
        /// Each argument greater than zero adds one AND condition; for example, ForFY 7, CompId 3
        /// and quarter 2 add ForFY, then quarter, then CompId conditions, each with its parameter
        /// in that same order.
        /// </summary>
        public List<Form16B> GetList(double ForFY, int CompId, byte quarter)
        {
            try
            {
                // The list stays null unless the reader has rows, so an empty result comes back as
                // null, not as an empty list.
                objList16B = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT  ");
                sb.Append(" sr_no, amt,dt,bank, ");
                sb.Append(" ChallanNo,ForFY,SurCharge,Cess, ");
                sb.Append(" Interest,Others,chqno,BSRCode, ");
                sb.Append(" BookEntry,quarter,DepDate,mnth_year, ");
                sb.Append(" PayMode,tmnth_year,HCess,Epayment, ");
                sb.Append(" TanId,CompId,latefilefee,ChallanDoc ");
                sb.Append(" FROM Form16b ");
                // "1=1" lets every optional filter start with AND, whichever ones are present.
                sb.Append(" WHERE 1=1 ");
                if (ForFY > 0)
                {
                    // The placeholder and its parameter are added together inside the same branch,
                    // which keeps positional binding aligned when filters are skipped.
                    sb.Append(" AND ForFY = ?");
                    mCmd1.Parameters.Add("@ForFY", OleDbType.Double).Value = ForFY;
                }
                if (quarter > 0)
                {
                    sb.Append(" AND quarter = ?");
                    mCmd1.Parameters.Add("@quarter", OleDbType.TinyInt).Value = quarter;
                }
                if (CompId > 0)
                {
                    sb.Append(" AND CompId = ?");
                    mCmd1.Parameters.Add("@CompId", OleDbType.TinyInt).Value = CompId;
                }
                mCmd1.CommandText = sb.ToString();

                // A null reader skips mapping and returns the still-null list.
                dr = objDB .ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList16B = new List<Form16B>();
                        while (dr.Read())
                        {
                            obj16B = new Form16B();
                            // Appending "" turns DBNull into an empty string, and Conversion.Val
                            // of an empty string is 0, so a NULL numeric column reads as 0 instead
                            // of throwing.
                            obj16B.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + ""));
                            obj16B.amt = Convert.ToDouble(Conversion.Val(dr["amt"] + ""));
                            // A NULL date passes null to Convert.ToDateTime, which yields
                            // DateTime.MinValue rather than an exception.
                            obj16B.dt =Convert.ToDateTime(dr["dt"] == DBNull.Value ? null : dr["dt"]);
                            obj16B.bank = Convert.ToString(dr["bank"] + "");
                            obj16B.ChallanNo = Convert.ToString(dr["ChallanNo"] + "");
                            // ForFY is read back as a decimal, although SaveForm16B writes it as a
                            // Double parameter.
                            obj16B.ForFY = Convert.ToDecimal(Conversion.Val(dr["ForFY"] + ""));
                            obj16B.SurCharge = Convert.ToDouble(Conversion.Val(dr["SurCharge"] + ""));
                            obj16B.Cess = Convert.ToDouble(Conversion.Val(dr["Cess"] + ""));
                            obj16B.Interest = Convert.ToDouble(Conversion.Val(dr["Interest"] + ""));
                            obj16B.Others = Convert.ToDouble(Conversion.Val(dr["Others"] + ""));
                            obj16B.chqno = Convert.ToString(dr["chqno"] + "");
                            obj16B.BSRCode = Convert.ToString(dr["BSRCode"] + "");
                            obj16B.BookEntry = Convert.ToString(dr["BookEntry"] + "");
                            obj16B.quarter = Convert.ToByte(Conversion.Val(dr["quarter"] + ""));
                            obj16B.DepDate =Convert.ToDateTime(dr["DepDate"] == DBNull.Value ? null : dr["DepDate"]);
                            obj16B.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj16B.PayMode = Convert.ToString(dr["PayMode"] + "");
                            obj16B.tmnth_year = Convert.ToInt32(Conversion.Val(dr["tmnth_year"] + ""));
                            obj16B.HCess = Convert.ToDouble(Conversion.Val(dr["HCess"] + ""));
                            obj16B.Epayment = Convert.ToByte(Conversion.Val(dr["Epayment"] + ""));
                            obj16B.TanId = Convert.ToInt32(Conversion.Val(dr["TanId"] + ""));
                            obj16B.CompId =Convert.ToInt32(Conversion.Val(dr["CompId"] + ""));
                            obj16B.latefilefee = Convert.ToDouble(Conversion.Val(dr["latefilefee"] + ""));
                            obj16B.ChallanDoc = Convert.ToString(dr["ChallanDoc"] + "");
                            objList16B.Add(obj16B);
                        }
                    }
                    dr.Close();
                }
                // Returns null if there are no rows or no reader, the filled list otherwise, and
                // null again from the catch block on error.
                return objList16B;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B details.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                // The reader is also closed if an exception stopped mapping before the normal
                // Close call.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Method for fetching Form16B details based on the sr_no
        /// </summary>
        /// <param name="sr_no"></param>
        /// <returns></returns>
        public Form16B GetItem(int sr_no)
        {
            try
            {
                // The object is created before the query, so a missing sr_no returns a default
                // Form16B with sr_no 0, not null; null means an error occurred.
                obj16B = new Form16B();
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" sr_no, amt,dt,bank, ");
                sb.Append(" ChallanNo,ForFY,SurCharge,Cess, ");
                sb.Append(" Interest,Others,chqno,BSRCode, ");
                sb.Append(" BookEntry,quarter,DepDate,mnth_year, ");
                sb.Append(" PayMode,tmnth_year,HCess,Epayment, ");
                sb.Append(" TanId,CompId,latefilefee,ChallanDoc ");
                sb.Append(" FROM Form16b ");
                sb.Append(" WHERE sr_no = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = sr_no;

                dr = objDB .ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is mapped; sr_no is the lookup key here, so at most
                        // one row is expected.
                        dr.Read();
                        obj16B.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + ""));
                        obj16B.amt = Convert.ToDouble(Conversion.Val(dr["amt"] + ""));
                        obj16B.dt = Convert.ToDateTime(dr["dt"] == DBNull.Value ? null : dr["dt"]);
                        obj16B.bank = Convert.ToString(dr["bank"] + "");
                        obj16B.ChallanNo = Convert.ToString(dr["ChallanNo"] + "");
                        obj16B.ForFY = Convert.ToDecimal(Conversion.Val(dr["ForFY"] + ""));
                        obj16B.SurCharge = Convert.ToDouble(Conversion.Val(dr["SurCharge"] + ""));
                        obj16B.Cess = Convert.ToDouble(Conversion.Val(dr["Cess"] + ""));
                        obj16B.Interest = Convert.ToDouble(Conversion.Val(dr["Interest"] + ""));
                        obj16B.Others = Convert.ToDouble(Conversion.Val(dr["Others"] + ""));
                        obj16B.chqno = Convert.ToString(dr["chqno"] + "");
                        obj16B.BSRCode = Convert.ToString(dr["BSRCode"] + "");
                        obj16B.BookEntry = Convert.ToString(dr["BookEntry"] + "");
                        obj16B.quarter = Convert.ToByte(Conversion.Val(dr["quarter"] + ""));
                        obj16B.DepDate = Convert.ToDateTime(dr["DepDate"] == DBNull.Value ? null : dr["DepDate"]);
                        obj16B.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                        obj16B.PayMode = Convert.ToString(dr["PayMode"] + "");
                        obj16B.tmnth_year = Convert.ToInt32(Conversion.Val(dr["tmnth_year"] + ""));
                        obj16B.HCess = Convert.ToDouble(Conversion.Val(dr["HCess"] + ""));
                        obj16B.Epayment = Convert.ToByte(Conversion.Val(dr["Epayment"] + ""));
                        obj16B.TanId = Convert.ToInt32(Conversion.Val(dr["TanId"] + ""));
                        obj16B.CompId = Convert.ToInt32(Conversion.Val(dr["CompId"] + ""));
                        obj16B.latefilefee = Convert.ToDouble(Conversion.Val(dr["latefilefee"] + ""));
                        obj16B.ChallanDoc = Convert.ToString(dr["ChallanDoc"] + "");
                    }
                    dr.Close();
                }
                return obj16B;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B details.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Method for fetching Employee details. 
        /// </summary>
        /// <param name="sr_no"></param>
        /// <returns></returns>
        public DataSet GetDataSet(int sr_no)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {

                // The column aliases are display captions in single quotes; the result goes
                // straight into a DataSet, so these captions become the column names callers see.
                sb.Append(" Select ");
                sb.Append(" empinfo.emp_t_code 'Emp. Code', empinfo.emp_name 'Employee Name', ");
                // "Amount to Pay" is a constant 0 column, not a computed total; GetList16D
                // computes the summed amount instead.
                sb.Append(" 0 'Amount to Pay', ");
                sb.Append(" Adjamt 'Adjusted Amount', Amt 'TDS', SurCharge, Cess,");
                sb.Append(" HCess 'High. Cess', Reason, SurChargeApp 'Surcharge App.',");
                sb.Append(" TaxIncome 'Tax Income', empinfo.pan_no 'PAN No.', ");
                sb.Append(" PanValidated 'Pan is Validated', TransNo 'UTN (Unique Transaction No.)'");
                sb.Append(" FROM form16d ");
                sb.Append(" inner join empinfo ");
                sb.Append(" on form16d.emp_code = empinfo.emp_code ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.Parameters.Clear();
                // A key of zero or less drops the header filter and returns detail rows for every
                // challan, each joined to its employee.
                if (sr_no > 0)
                {
                    sb.Append(" AND form16b_sr_no = ?");
                    mCmd1.Parameters.Add("@form16b_sr_no", OleDbType.Integer).Value = sr_no;
                }
                mCmd1.CommandText = sb.ToString();

                // Returns the DataSet from ExecDataSet, or null after logging on error.
                return objDB .ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Employee Details.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
        }

        /// <summary>
        /// Method for fetching Employees details
        /// in a data table.
        /// </summary>
        /// <param name="objForm16B"></param>
        /// <param name="objStandardFilters"></param>
        /// <returns></returns>
        public DataTable GetDataSet(Form16B objForm16B, StandardFilters objStandardFilters)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            string and = "1=1";

            mCmd1.Parameters.Clear();

            try
            {

                // DISTINCT applies to the whole selected row despite the parentheses, so each
                // employee appears once per distinct combination of the listed columns, including
                // col_code.
                sb.Append(" SELECT DISTINCT (empinfo.emp_code), empinfo.emp_t_code, empinfo.surchargeapp, ");
                sb.Append(" empinfo.emp_name, columnsetup.col_code, empuserlogin.Pan_no_new, empinfo.GradeId ");
                // columnsetup is listed without a join condition, so every employee row is paired
                // with every columnsetup row that passes the SetupName filter below.
                sb.Append(" from columnsetup,empinfo ");
                // The inner join on DedSal keeps only employees who have deduction rows; the
                // PaidIn range below narrows them to the challan's period.
                sb.Append(" INNER JOIN DedSal ON empinfo.emp_code = DedSal.emp_code ");
                sb.Append(" INNER JOIN empuserlogin ON empinfo.emp_code = empuserlogin.emp_code ");
                if (objStandardFilters != null)
                {

                    // When BasedOnMasterActual is set, the DaysSal join also requires a DaysSal
                    // row for the employee.
                    if (objStandardFilters.BasedOnMasterActual == true)
                    {
                        sb.Append(" INNER JOIN DaysSal ON empinfo.emp_code = DaysSal.emp_code ");
                    }
                }
                sb.Append(" Where columnsetup.SetupName = 'TDS'");
                // IsProfessional is not qualified with a table, so it resolves to whichever joined
                // table has that column.
                sb.Append(" AND IsProfessional<> 'Y'");
                // The range is inclusive on both ends, taken from the challan's mnth_year and
                // tmnth_year, and bound in that order.
                sb.Append(" AND DedSal.PaidIn >= ?");
                sb.Append(" AND DedSal.PaidIn <= ?");
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objForm16B.mnth_year;
                mCmd1.Parameters.Add("@tmnth_year", OleDbType.Integer).Value = objForm16B.tmnth_year;
                // The standard filter text is appended after the two PaidIn placeholders and
                // before the optional CompId placeholder, so the positional order of the
                // parameters follows that same sequence.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                // A CompId of zero or less leaves employees of every company in the result.
                if (objForm16B.CompId > 0)
                {
                    sb.Append(" AND empinfo.compId = ? ");
                    mCmd1.Parameters.Add("@CompId", OleDbType.Integer).Value = objForm16B.CompId;
                }
                
               

                sb.Append(" AND ");
                sb.Append(and);
                // The rows are ordered by grade and then by employee code, so callers receive them
                // grouped by grade.
                sb.Append(" ORDER BY empinfo.gradeid,empinfo.emp_t_code ");

                mCmd1.CommandText = sb.ToString();


                // Only the first table of the returned DataSet is used; the catch block returns
                // null on any error.
                return objDB .ExecDataSet(mCmd1.CommandText,mCmd1.Parameters).Tables [0];

              

               
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Employee Details.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
        }






        /// <summary>
        /// Method for fetching Employee's From 16D features.
        /// </summary>
        /// <param name="sr_no"></param>
        /// <returns></returns>
        public List<Form16D> GetList16D(int sr_no)
        {
            // Public entry for one challan: a header key with no list filter.
            return GetList16D(sr_no, null);
        }
        public List<Form16D> GetList16D(List<int> lstSr_No)
        {
            // Public entry for several challans: key 0 disables the single-key filter, so only the
            // IN list restricts the rows.
            return GetList16D(0, lstSr_No);
        }
        /// <summary>
        /// Method for fetching Employee's From 16D features.
        /// </summary>
        /// <param name="sr_no"></param>
        /// <param name="lstSr_No"></param>
        /// <returns></returns>
        private List<Form16D> GetList16D(int sr_no, List<int> lstSr_No)
        {
            // Builds the list before the try block, so a successful query with no rows returns an
            // empty list, unlike GetList, which returns null in that case.
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            objList16D = new List<Form16D>();
            try
            {
                sb.Append(" SELECT ");
                sb.Append(" Form16d.Amt, Form16d.emp_code, form16b_sr_no, ");
                sb.Append(" Form16d.SurCharge, Form16d.Cess, Form16d.TaxIncome, Form16d.TaxRate, ");
                sb.Append(" Form16d.Reason, Form16d.Adjamt, Form16d.Adjcess, Form16d.HCess, ");
                sb.Append(" Form16d.TransNo, Form16d.PanValidated, Form16d.sr_no, ");
                // The database computes the payable amount per row; for example, Amt 1000,
                // SurCharge 0, Cess 30 and HCess 10 give 1040. If any of the four is NULL, the sum
                // is NULL and reads back below as 0.
                sb.Append(" Form16d.Amt + Form16d.SurCharge + Form16d.Cess + Form16d.HCess as Amount_To_Pay, ");
                // The adjustment total is also computed in SQL as Adjamt plus Adjcess, with the
                // same NULL behaviour.
                sb.Append(" Form16d.Adjamt + Form16d.Adjcess as Adj_Amount, ");
                sb.Append(" empinfo.emp_t_code, empinfo.emp_name, empuserlogin.Pan_no_new ");
                sb.Append(" FROM Form16d ");
                sb.Append(" INNER JOIN empinfo on Form16d.emp_code = empinfo.emp_code ");
                sb.Append(" INNER JOIN empuserlogin on Form16d.emp_code = empuserlogin.emp_code ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.Parameters.Clear();
                // Both filters can apply at once, since the single key and the list are
                // independent AND conditions.
                if (sr_no > 0)
                {
                    sb.Append(" AND form16b_sr_no = ? ");
                    mCmd1.Parameters.Add("@form16b_sr_no", OleDbType.Integer).Value = sr_no;
                }
                if (lstSr_No != null)
                {
                    sb.Append(" AND form16b_sr_no IN (");
                    // The list values are written into the SQL text as a comma-separated string
                    // rather than bound as parameters, so only the single-key filter uses a
                    // placeholder.
                    sb.Append(SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstSr_No));
                    sb.Append(")");
                }
                mCmd1.CommandText = sb.ToString();

                dr = objDB .ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            obj16D = new Form16D();
                            obj16D.Sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + ""));
                            // Conversion.Val already returns a double, so the amount fields are
                            // assigned directly without Convert.
                            obj16D.Amt = Conversion.Val(dr["Amt"] + "");
                            obj16D.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj16D.form16b_sr_no = Convert.ToInt32(Conversion.Val(dr["form16b_sr_no"] + ""));
                            obj16D.SurCharge = Conversion.Val(dr["SurCharge"] + "");
                            obj16D.Cess = Conversion.Val(dr["Cess"] + "");
                            obj16D.TaxIncome = Conversion.Val(dr["TaxIncome"] + "");
                            obj16D.TaxRate = Conversion.Val(dr["TaxRate"] + "");
                            obj16D.Reason = Convert.ToString(dr["Reason"] + "");
                            obj16D.Adjamt = Conversion.Val(dr["Adjamt"] + "");
                            obj16D.Adjcess = Conversion.Val(dr["Adjcess"] + "");
                            obj16D.HCess = Conversion.Val(dr["HCess"] + "");
                            obj16D.TransNo = Convert.ToString(dr["TransNo"] + "");
                            obj16D.PanValidated = Convert.ToString(dr["PanValidated"] + "");
                            obj16D.Amount_To_Pay = Conversion.Val(dr["Amount_To_Pay"] + "");
                            obj16D.Adj_Amount = Conversion.Val(dr["Adj_Amount"] + "");
                          
                            // The employee fields come from the joined empinfo and empuserlogin
                            // rows and are copied into the nested objEmployee of each Form16D.
                            obj16D.objEmployee.emp_code =Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj16D.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj16D.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // The stored PAN is passed through GlobalFunctions.dCodePwd with the
                            // key 27 before it is kept on the employee.
                            obj16D.objEmployee.Pan_no_new = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"] + ""), 27);
                            objList16D.Add(obj16D);
                        }
                    }
                    dr.Close();
                }
                // No finally block closes the reader here; it is closed on the normal path just
                // above.
                return objList16D;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Employee Details.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
        }
        /// <summary>
        /// Method for fetching TDS amount and Net Paid of Employees
        /// </summary>
        /// <returns></returns>
        public string GetTDSAmt_NetPaidQuery(int gradeid)
        {
            // Only builds SQL text; nothing is executed here, and the text is meant to be passed
            // to CalculateTDSAmountAndNetPaidExecution, which binds its six placeholders.
            sb = new StringBuilder();
            try
            {
                sb.Append(" Select ");
                //*****************************Dedsal fields***************************
                ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                // Deduction columns come from the column setup list: each col_code whose first
                // character is a lowercase "d", with duplicates removed. A null list leaves ded
                // null, so no deduction sums are emitted.
                List<ColumnSetup> lstColumnSetUp = objColumnSetupDB.GetList(false);
                // Substring(0, 1) throws for an empty col_code; the catch then logs the error and
                // the method returns "".
                List<string> ded = lstColumnSetUp == null ? null : lstColumnSetUp.Where(a => a.col_code.Substring(0, 1).Equals("d")).Select(a => a.col_code).Distinct().ToList();
                //*****************************Dedsal fields***************************
                //*****************************Allowsal fields***************************
                SalaryColumnDB objAllowsal = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                List<object> source = new List<object>();
                source.Add(SalaryColumn.Taxable.Yes);
                source.Add(SalaryColumn.Taxable.Optional);
                // Allowance columns are the ones SalaryColumnDB reports as taxable Yes or Optional
                // for the given grade; their codes are deduplicated below.
                List<SalaryColumn> allow = objAllowsal.GetList<object>(null, "", null, gradeid, source, "a");

                List<string> ColList = allow == null ? null : allow.Select(a => a.col_code).Distinct().ToList();

                //*****************************Allowsal fields***************************
                if (ded != null && ded.Count > 0)
                {
                    // Each deduction column becomes its own "sum(col) as col" output, so callers
                    // read the totals by the column code itself.
                    foreach (string e in ded)
                    {
                        sb.Append(" sum(");
                        sb.Append(e);
                        sb.Append(") as ");
                        sb.Append(e);
                        sb.Append(", ");
                    }
                }
                // NetPaid is one SUM over new_basic plus every taxable allowance column; for
                // example, allowances a1 and a2 give "sum(AllowSal.new_basic + a1 + a2) as
                // NetPaid". A NULL in any added column makes that row's whole term NULL, and SUM
                // skips it.
                sb.Append(" sum(AllowSal.new_basic ");
                if (ColList != null && ColList.Count > 0)
                {
                    foreach (string allowItem in ColList)
                    {
                        sb.Append(" + ");
                        sb.Append(allowItem);
                    }
                }
                sb.Append(") as NetPaid, AllowSal.emp_code ");
                // AllowSal and DedSal rows pair only when employee, month, PaidIn, SupType and
                // batch all match, so each salary line is summed once against its own deduction
                // line.
                sb.Append(" FROM AllowSal inner join DedSal on AllowSal.emp_code = DedSal.emp_code ");
                sb.Append(" and AllowSal.mnth_year = DedSal.mnth_year ");
                sb.Append(" and AllowSal.PaidIn = DedSal.PaidIn ");
                sb.Append(" AND AllowSal.SupType = DedSal.SupType ");
                sb.Append(" AND AllowSal.batchid = DedSal.batchid ");
                sb.Append(" Where 1=1 ");
                // The placeholders are bound in order: PaidIn from, PaidIn to, emp_code, then the
                // same three again for the subquery, which is the order
                // CalculateTDSAmountAndNetPaidExecution adds them.
                sb.Append("and AllowSal.PaidIn >= ? and AllowSal.PaidIn <= ?  ");
                sb.Append(" AND AllowSal.emp_code = ? ");
                // Employee code and PaidIn are cast to nvarchar and concatenated so one IN test
                // can check the pair; a row is counted only if, in the same PaidIn period, the
                // employee also has a SupType 'P' row.
                sb.Append(" AND ((CAST(AllowSal.emp_code as nvarchar) + CAST(AllowSal.paidin AS nvarchar)) IN ( ");
                sb.Append(" select DISTINCT CAST(emp_code as nvarchar) + CAST(paidin AS nvarchar) from AllowSal where ");
                sb.Append(" PaidIn >= ? and PaidIn <= ? AND SupType = 'P' AND AllowSal.emp_code = ? )) ");
                // Grouping by emp_code alone gives one row for the single employee bound to the
                // emp_code placeholder, with all periods in range added together.
                sb.Append(" group by AllowSal.emp_code ");


                return sb.ToString();
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Calculate TDS Amount And NetPaid.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                // An empty string signals failure; passing it on to the execution method would run
                // an empty command.
                return "";
            }
        }
        /// <summary>
        /// Runs the text from GetTDSAmt_NetPaidQuery for one employee and period range and returns
        /// the first result table, or null after logging on error.
        /// </summary>
        public DataTable CalculateTDSAmountAndNetPaidExecution(string query, int fromPeriod, int toPeriod, int emp_code)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {
                sb.Append(query);
                // The six parameters must match the placeholder order in the built query: from,
                // to, employee, then from, to, employee again for the subquery.
                mCmd1.Parameters.Add("@PaidIn1", OleDbType.Integer).Value = fromPeriod;
                mCmd1.Parameters.Add("@PaidIn2", OleDbType.Integer).Value = toPeriod;
                mCmd1.Parameters.Add("@emp_code1", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@PaidIn3", OleDbType.Integer).Value = fromPeriod;
                mCmd1.Parameters.Add("@PaidIn4", OleDbType.Integer).Value = toPeriod;
                mCmd1.Parameters.Add("@emp_code2", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();

                return objDB .ExecDataSet(mCmd1.CommandText,mCmd1.Parameters).Tables [0];
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Calculate TDS Amount And NetPaid.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }



        /// <summary>
        /// Method for calculating deposited TDS.
        /// </summary>
        /// <param name="forFY"></param>
        /// <param name="mnth_year"></param>
        /// <param name="tmnth_year"></param>
        /// <returns></returns>
        public Dictionary<int, double> CalculateDepositedTDS(decimal forFY, int mnth_year, int tmnth_year)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            Dictionary<int, double> keyvaluepair = null;
            try
            {
                sb.Append(" SELECT ");
                // Deposited tax per employee is the sum of amt, surcharge, cess and Hcess over all
                // detail rows of matching challans; for example, rows totalling 1040 and 520 give
                // 1560 for that employee.
                sb.Append(" emp_code, SUM(form16d.amt + form16d.surcharge + form16d.cess + form16d.Hcess) Deposited");
                sb.Append(" FROM form16b,form16d ");
                sb.Append(" WHERE form16b.sr_no = form16d.form16b_sr_no ");
                // The financial-year filter always applies; the period filter below is optional.
                sb.Append(" AND form16b.ForFY = ? ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ForFY", OleDbType.Double).Value = forFY;
                // The period filter applies only when both bounds are positive, and it keeps
                // challans whose whole span lies inside the range; for example, bounds 4 and 6
                // include a challan spanning 4 to 6 and exclude one spanning 5 to 7.
                if (mnth_year > 0 && tmnth_year > 0)
                {
                    sb.Append(" AND mnth_year >= ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                    sb.Append(" AND tmnth_year <= ? ");
                    mCmd1.Parameters.Add("@tmnth_year", OleDbType.Integer).Value = tmnth_year;
                }
                // Grouping by emp_code makes the keys unique, so the dictionary Add below cannot
                // meet a duplicate key.
                sb.Append(" group by emp_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB .ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The dictionary exists only when rows were returned, so "no deposits"
                        // comes back as null rather than as an empty dictionary.
                        keyvaluepair = new Dictionary<int, double>();
                        while (dr.Read())
                        {
                            // A NULL emp_code would make Convert.ToInt32 throw; a NULL total reads
                            // as 0 through Conversion.Val.
                            keyvaluepair.Add(Convert.ToInt32(dr["emp_code"]), Convert.ToDouble(Conversion.Val(dr["Deposited"] + "")));
                        }
                        dr.Close();
                    }
                }
                // Returns null for no rows, no reader or an error, and the per-employee totals
                // otherwise.
                return keyvaluepair;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Calculate Deposited TDS.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }
        }

        /// <summary>
        /// Method for calculating total tax Income.
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, double> CalculateTotalTaxIncome(int mnth_year, int tmnth_year)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            Dictionary<int, double> keyvaluepair = null;
            try
            {
                // Totals TaxIncome per employee across all detail rows whose challan starts inside
                // the range; unlike CalculateDepositedTDS, there is no financial-year filter.
                sb.Append(" SELECT emp_code, sum(TaxIncome) as TotalTaxIncome ");
                sb.Append(" FROM form16b,form16d ");
                sb.Append(" Where form16b.sr_no = form16d.form16b_sr_no");
                // Both bounds test the challan's starting mnth_year, so a challan is included by
                // its first month even if its tmnth_year runs past the upper bound.
                sb.Append(" AND mnth_year >= ? ");
                sb.Append(" AND mnth_year <= ? ");
                sb.Append(" group by emp_code");

                mCmd1.Parameters.Clear();
                mCmd1.CommandText = sb.ToString();
                // Bound in placeholder order: lower bound, then upper bound.
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@tmnth_year", OleDbType.Integer).Value = tmnth_year;

                dr = objDB .ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // As in CalculateDepositedTDS, a result with no rows leaves the dictionary
                        // null.
                        keyvaluepair = new Dictionary<int, double>();
                        while (dr.Read())
                        {
                            keyvaluepair.Add(Convert.ToInt32(dr["emp_code"]), Convert.ToDouble(Conversion.Val(dr["TotalTaxIncome"] + "")));
                        }
                        dr.Close();
                    }
                }
                return keyvaluepair;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Calculate TotalTaxIncome.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }
        }

        /// <summary>
        /// Accepts only a name that starts with a letter or underscore and continues with letters,
        /// digits or underscores; for example, "d12" and "_x" pass, while "1d", "d-1", "" and null
        /// fail. GetTdsAdjList uses this check because those names are pasted into the SQL text,
        /// not bound as parameters.
        /// </summary>
        private static bool IsSafeColumnName(string name)
        {
            return name != null && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
        }

        /// <summary>
        /// Method for fetching TDS Adjustments.
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="TDSAdjCol"></param>
        /// <param name="FromFy"></param>
        /// <param name="ToFy"></param>
        /// <param name="tdscol_code"></param>
        /// <returns></returns>
        public List<TDSAdjustment> GetTdsAdjList(string emp_code, string TDSAdjCol, string FromFy, string ToFy, string tdscol_code)
        {
            try
            {
                List<TDSAdjustment> objList = null;
                TDSAdjustment obj = null;
                // The period bounds are built by appending "04" to FromFy and "03" to ToFy; for
                // example, "12" and "13" give 1204 and 1303. A non-numeric year makes
                // Convert.ToInt32 throw, and the method then logs the error and returns null.
                int f_year = Convert.ToInt32(FromFy + "04");
                int t_year = Convert.ToInt32(ToFy + "03");
                // Both column names are checked before any SQL is built; if either fails, null
                // comes back, the same value as an error or an empty result.
                if (!IsSafeColumnName(tdscol_code) || !IsSafeColumnName(TDSAdjCol))
                    return null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();


                // Each branch selects the TDS column and the adjustment column from dedsal by the
                // caller-supplied names, so the result columns carry those names and are read back
                // by them below.
                sb.Append(" select dayssal.paidin,dayssal.mnth_year,dayssal.BatchId,empgrade.grade,dayssal.SupType,dayssal.GradeId,dedsal. ");
                sb.Append(tdscol_code);
                sb.Append(", dedsal. ");
                sb.Append(TDSAdjCol);
                sb.Append(" from dayssal inner join dedsal on dayssal.emp_code=dedsal.emp_code ");
                sb.Append(" and  dayssal.paidin=dedsal.paidin and dayssal.SupType=dedsal.SupType ");
                sb.Append(" and dayssal.SupSubType=dedsal.SupSubType and dayssal.Batchid=dedsal.batchid ");
                sb.Append(" inner join empgrade on dayssal.GradeId=empgrade.GradeId ");
                sb.Append(" where dayssal.emp_code= ? ");
                sb.Append(" and dayssal.paidin >= ? and dayssal.paidin <= ? ");
                // Regular rows (SupType 'P') are matched on paidin within the range and must have
                // Processed NULL.
                sb.Append(" and dayssal.SupType='P' and dayssal.Processed is null ");
                sb.Append(" union ");
                sb.Append(" select dayssal.paidin,dayssal.mnth_year,dayssal.BatchId,empgrade.grade,dayssal.SupType,dayssal.GradeId,dedsal. ");
                sb.Append(tdscol_code);
                sb.Append(", dedsal. ");
                sb.Append(TDSAdjCol);
                sb.Append(" from dayssal inner join dedsal on dayssal.emp_code=dedsal.emp_code ");
                sb.Append(" and  dayssal.paidin=dedsal.paidin and dayssal.SupType=dedsal.SupType ");
                sb.Append(" and dayssal.SupSubType=dedsal.SupSubType and dayssal.Batchid=dedsal.batchid ");
                sb.Append(" inner join empgrade on dayssal.GradeId=empgrade.GradeId ");
                sb.Append(" where dayssal.emp_code= ?  ");
                sb.Append(" and dayssal.mnth_year >= ? and dayssal.mnth_year <= ? ");
                // The 'S' and 'A' branches match on mnth_year instead of paidin and require
                // Processed = 'Y', so they pick rows by the month they belong to rather than the
                // month they were paid.
                sb.Append(" and dayssal.SupType='S' and dayssal.Processed = 'Y' ");
                sb.Append(" union ");
                sb.Append(" select dayssal.paidin,dayssal.mnth_year,dayssal.BatchId,empgrade.grade,dayssal.SupType,dayssal.GradeId,dedsal. ");
                sb.Append(tdscol_code);
                sb.Append(", dedsal. ");
                sb.Append(TDSAdjCol);
                sb.Append(" from dayssal inner join dedsal on dayssal.emp_code=dedsal.emp_code ");
                sb.Append(" and  dayssal.paidin=dedsal.paidin and dayssal.SupType=dedsal.SupType ");
                sb.Append(" and dayssal.SupSubType=dedsal.SupSubType and dayssal.Batchid=dedsal.batchid ");
                sb.Append(" inner join empgrade on dayssal.GradeId=empgrade.GradeId ");
                sb.Append(" where dayssal.emp_code= ?  ");
                sb.Append(" and dayssal.mnth_year >= ? and dayssal.mnth_year <= ? ");
                sb.Append(" and dayssal.SupType='A' and dayssal.Processed = 'Y' ");
                // UNION removes duplicate rows across the three branches, and the combined result
                // is ordered newest month first.
                sb.Append(" order by mnth_year desc ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // There are nine parameters, one set of employee, from and to for each union
                // branch, in the same order as the placeholders.
                mCmd1.Parameters.Add("@emp_code_p", OleDbType.Integer).Value = Convert.ToInt32(emp_code);
                mCmd1.Parameters.Add("@paidinfrom_p", OleDbType.Integer).Value = f_year;
                mCmd1.Parameters.Add("@paidinto_p", OleDbType.Integer).Value = t_year;
                mCmd1.Parameters.Add("@emp_code_s", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@mnth_yearfrom_s", OleDbType.Integer).Value = f_year;
                mCmd1.Parameters.Add("@mnth_yearto_s", OleDbType.Integer).Value = t_year;
                mCmd1.Parameters.Add("@emp_code_a", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@mnth_yearfrom_a", OleDbType.Integer).Value = f_year;
                mCmd1.Parameters.Add("@mnth_yearto_a", OleDbType.Integer).Value = t_year;

                dr = objDB .ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<TDSAdjustment>();
                        while (dr.Read())
                        {
                            obj = new TDSAdjustment();
                            obj.Grade = Convert.ToString(dr["grade"]);
                            obj.GradeId = Convert.ToInt32(dr["GradeId"]);
                            // The month label is derived from paidin, not mnth_year, so an 'S' or
                            // 'A' row shows the month it was paid in.
                            obj.Month = CommonFunctions.GetMonthYearName(Convert.ToInt32(dr["paidin"]), "MMM");
                            obj.paidin = Convert.ToInt32(dr["paidin"]);
                            obj.mnth_year = Convert.ToInt32(dr["mnth_year"]);
                            obj.BatchId = Convert.ToInt32(dr["BatchId"]);
                            obj.TDSAmt = Convert.ToDouble(dr[tdscol_code]);
                            obj.TDSAdj = Convert.ToDouble(dr[TDSAdjCol]);
                            // OrgTotal and RunningTotal both start as TDSAmt plus TDSAdj; for
                            // example, 500 and -100 give 400 for each.
                            obj.OrgTotal = obj.TDSAmt + obj.TDSAdj;
                            obj.RunningTotal = obj.TDSAmt + obj.TDSAdj;
                            obj.SupType = Convert.ToString(dr["SupType"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                // Returns null when no rows match, as well as on a failed check or an error;
                // otherwise it returns the rows in the query's order.
                return objList;
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch TDS Adjustment  List.", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }
        

        /// <summary>
        /// Method for deleting From 16-D entries By Sr No
        /// </summary>
        /// <param name="sr_no"></param>
        /// <returns></returns>
        public int DeleteForm16DBySrNo(int sr_no)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Removes one detail row by its own key; DeleteForm16D instead removes all rows of
                // a challan.
                sb.Append(" DELETE FROM Form16d WHERE Sr_no = ?");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = sr_no;
                mCmd1.CommandText = sb.ToString();

                // Returns the ExecNonQuery result, or -1 after logging if the delete throws.
                return objDB .ExecNonQuery(mCmd1.CommandText,mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type CurrentClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete Form16D By Sr No", ex, CurrentClass, ExceptionHandler.ExceptionType.System_Error);
                return -1;
            }
        }
    }
}
