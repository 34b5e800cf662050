/*
 * Reads and writes rows of the Registration_IC table through OLE DB-style positional parameters.
 * The constructor looks up the company's connection string and provider, encodes the string and
 * builds the database object that the other methods use for queries. Save inserts or updates a
 * whole row, UpdateToken rewrites only TransToken, GetList and GetItem map rows into
 * Registration_IC objects, and the two Is…Exists checks delegate to DBCommon. All methods share
 * one command, builder and reader held in fields, so overlapping calls on one instance overwrite
 * each other's state. Every failure is logged and turned into a sentinel result (-1, null or
 * false) instead of being thrown.
 */
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.BankAPI;
using DraroTro.DAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Text;
using System.Data.Common;
using SpinePayCommon.BO;
using SylaTec;
using System.Linq;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL.BankAPI
{
    public class Registration_ICDB
    {
        /// <summary>
        /// Full type name of this class, resolved with Type.GetType in each catch block so the
        /// exception log records where the error came from.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.BankAPI.Registration_ICDB";

        /// <summary>
        /// Command, SQL builder, reader and result objects are fields rather than locals, so each
        /// call replaces what the previous call left in them.
        /// </summary>
        StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        DbDataReader dr = null;
        Registration_IC objRegistration_IC = null;
        /// <summary>
        /// GetList assigns a fresh list on every call, so a list returned earlier is not changed by
        /// a later call.
        /// </summary>
        List<Registration_IC> lstRegistration_IC = null;

        string mCompanyCode = "";
        string mProvider = "";
        /// <summary>
        /// Database kind derived from the configured ProviderName by
        /// GlobalFunctions.SetDatabaseType and passed to the factory with the encoded connection
        /// string.
        /// </summary>
        int mGDatabaseType = 0;
        /// <summary>
        /// If the company code has no entry in connectionStrings, the indexer returns null and
        /// reading ConnectionString throws; the constructor has no catch, so this reaches the
        /// caller.
        /// </summary>
        public Registration_ICDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // From here on mProvider holds the encoded connection string, and that form is what
            // the factory and the DBCommon helpers receive.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
        #region  Save/Update
        /// <summary>
        /// ID 0 means a new row: it is inserted under an ID taken from DBCommon.GetMaxID. Any other
        /// ID updates the existing row, and an update to a missing ID changes nothing. Returns the
        /// ExecNonQuery result, or -1 after logging an exception.
        /// </summary>
        public int Save(Registration_IC objRegistration_IC)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                if (objRegistration_IC.ID == 0)
                {
                    sb.Append(" Insert into Registration_IC(");
                    sb.Append("  AGGRNAME, AGGRID, CORPID, USERID");
                    sb.Append(", URN, ALIASID, STATUS, REGISTERED");
                    sb.Append(", REGISTEREDDATE, APPROVEDDATE, RESPONSE, RESPONSECODE");
                    sb.Append(", Message,AccountNo, TransToken, ID ) ");
                    sb.Append(" values ( ");
                    // Placeholders are positional, so the parameters added below must follow this
                    // column order exactly; ID comes last here so the same sixteen parameters also
                    // fit the UPDATE, whose final placeholder is the WHERE ID.
                    sb.Append("?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ? ) ");
                    // The new ID is written back onto the caller's object before the insert runs,
                    // so the caller keeps it even if the insert then fails.
                    objRegistration_IC.ID = DBCommon.GetMaxID("Registration_IC", "ID", mProvider);
                }
                else
                {
                    sb.Append(" Update Registration_IC Set  ");
                    sb.Append("  AGGRNAME = ?, AGGRID = ?, CORPID = ?, USERID = ?");
                    sb.Append(", URN = ?, ALIASID = ?, STATUS = ?, REGISTERED = ?");
                    sb.Append(", REGISTEREDDATE = ?, APPROVEDDATE = ?, RESPONSE = ?, RESPONSECODE = ?");
                    sb.Append(", Message = ?, AccountNo = ?, TransToken = ? Where ID = ?  ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@AGGRNAME", OleDbType.VarChar).Value = objRegistration_IC.AGGRNAME ?? "";
                mCmd1.Parameters.Add("@AGGRID", OleDbType.VarChar).Value = objRegistration_IC.AGGRID ?? "";
                mCmd1.Parameters.Add("@CORPID", OleDbType.VarChar).Value = objRegistration_IC.CORPID ?? "";
                // Appending "" turns a null USERID into an empty string before upper-casing.
                // GetList and GetItem upper-case on read as well, so user IDs round-trip in upper
                // case.
                mCmd1.Parameters.Add("@USERID", OleDbType.VarChar).Value = (objRegistration_IC.USERID + "").ToUpper();
                mCmd1.Parameters.Add("@URN", OleDbType.VarChar).Value = objRegistration_IC.URN ?? "";
                mCmd1.Parameters.Add("@ALIASID", OleDbType.VarChar).Value = objRegistration_IC.ALIASID ?? "";
                mCmd1.Parameters.Add("@STATUS", OleDbType.VarChar).Value = objRegistration_IC.STATUS ?? "";
                // REGISTERED is derived from STATUS and not taken from the object's own REGISTERED
                // value; the comparison is exact and case-sensitive, so "Registered" gives 1 while
                // "registered" or "" gives 0.
                mCmd1.Parameters.Add("@REGISTERED", OleDbType.TinyInt).Value = (objRegistration_IC.STATUS == "Registered") ? 1 : 0;
                // Set to the current time on every save, so an update replaces the date stored at
                // insert.
                mCmd1.Parameters.Add("@REGISTEREDDATE", OleDbType.DBDate).Value = DateAndTime.Now;

                mCmd1.Parameters.Add("@APPROVEDDATE", OleDbType.Date);
                // Only a "Registered" status stamps an approval time; any other status writes
                // NULL, which also clears an approval date left by an earlier save.
                if (objRegistration_IC.STATUS == "Registered")
                {
                    mCmd1.Parameters["@APPROVEDDATE"].Value = System.DateTime.Now;
                }
                else
                {
                    mCmd1.Parameters["@APPROVEDDATE"].Value = DBNull.Value;
                }

                mCmd1.Parameters.Add("@RESPONSE", OleDbType.VarChar).Value = (objRegistration_IC.RESPONSE ?? "");
                // The value is turned into its string form and parsed back; if that text is not a
                // valid integer, Convert.ToInt32 throws and the catch returns -1.
                mCmd1.Parameters.Add("@RESPONSECODE", OleDbType.Integer).Value = Convert.ToInt32(objRegistration_IC.RESPONSECODE + "");
                mCmd1.Parameters.Add("@Message", OleDbType.VarChar).Value = objRegistration_IC.Message ?? "";
                mCmd1.Parameters.Add("@AccountNo", OleDbType.VarChar).Value = objRegistration_IC.AccountNo ?? "";
                mCmd1.Parameters.Add("@TransToken", OleDbType.VarChar).Value = objRegistration_IC.TransToken ?? "";
                mCmd1.Parameters.Add("@ID", OleDbType.Integer).Value = objRegistration_IC.ID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                // Type.GetType with a name that is not assembly-qualified may return null; the log
                // call receives whatever it yields.
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Bank Registration master.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
                return -1;
            }
        }
        #endregion

        #region    List
        /// <summary>
        /// Returns an empty list when the reader is null or the table has no rows, and null only
        /// when an exception was logged, so callers can tell "no rows" from "failed".
        /// </summary>
        public List<Registration_IC> GetList()
        {
            try
            {
                lstRegistration_IC = new List<Registration_IC>();
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" ID,AGGRNAME,AGGRID,CORPID, ");
                sb.Append(" USERID,URN,ALIASID,STATUS, ");
                sb.Append(" REGISTERED,REGISTEREDDATE,APPROVEDDATE,RESPONSE, ");
                sb.Append(" RESPONSECODE,Message,AccountNo,TransToken ");
                sb.Append(" FROM Registration_IC ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objRegistration_IC = new Registration_IC();
                            // Conversion.Val parses the leading number of the text and gives 0 for
                            // an empty string, so a NULL ID reads as 0 and "12abc" as 12.
                            objRegistration_IC.ID = Convert.ToInt32(Conversion.Val(dr["ID"] + ""));
                            objRegistration_IC.AGGRNAME = Convert.ToString(dr["AGGRNAME"] + "");
                            objRegistration_IC.AGGRID = Convert.ToString(dr["AGGRID"] + "");
                            objRegistration_IC.CORPID = Convert.ToString(dr["CORPID"] + "");
                            objRegistration_IC.USERID = Convert.ToString(dr["USERID"] + "").ToUpper();
                            objRegistration_IC.URN = Convert.ToString(dr["URN"] + "");
                            objRegistration_IC.ALIASID = Convert.ToString(dr["ALIASID"] + "");
                            objRegistration_IC.STATUS = Convert.ToString(dr["STATUS"] + "");
                            objRegistration_IC.REGISTERED = Convert.ToByte(Conversion.Val(dr["REGISTERED"] + ""));
                            // A NULL date becomes a null object, and Convert.ToDateTime(null)
                            // returns DateTime.MinValue, so a missing date reads back as MinValue
                            // and not as an error.
                            objRegistration_IC.REGISTEREDDATE = Convert.ToDateTime(dr["REGISTEREDDATE"] == DBNull.Value ? null : dr["REGISTEREDDATE"]);
                            objRegistration_IC.APPROVEDDATE = Convert.ToDateTime(dr["APPROVEDDATE"] == DBNull.Value ? null : dr["APPROVEDDATE"]);
                            objRegistration_IC.RESPONSE = Convert.ToString(dr["RESPONSE"] + "");
                            objRegistration_IC.RESPONSECODE = Convert.ToInt32(Conversion.Val(dr["RESPONSECODE"] + ""));
                            objRegistration_IC.Message = Convert.ToString(dr["Message"] + "");
                            objRegistration_IC.AccountNo = Convert.ToString(dr["AccountNo"] + "");
                            objRegistration_IC.TransToken = Convert.ToString(dr["TransToken"] + "");
                            lstRegistration_IC.Add(objRegistration_IC);
                        }
                    }
                    // Closed here on the normal path; the finally block closes it again only if an
                    // exception left it open partway through the loop.
                    dr.Close();
                }
                return lstRegistration_IC;
            }
            catch (Exception ex)
            {
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Bank Registration details.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    // Checking IsClosed avoids a second Close after the normal path has already
                    // closed the reader.
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
        #endregion

        #region    GetItem
        /// <summary>
        /// Creates the result object before querying, so an ID with no matching row returns an
        /// unpopulated object rather than null; null means an exception was logged.
        /// </summary>
        public Registration_IC GetItem(int id)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                objRegistration_IC = new Registration_IC();
                sb.Append(" SELECT  ");
                sb.Append(" ID,AGGRNAME,AGGRID,CORPID, ");
                sb.Append(" USERID,URN,ALIASID,STATUS, ");
                sb.Append(" REGISTERED,REGISTEREDDATE,APPROVEDDATE,RESPONSE, ");
                sb.Append(" RESPONSECODE,Message,AccountNo,TransToken ");
                sb.Append(" FROM Registration_IC ");
                sb.Append(" WHERE ID = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ID", OleDbType.Integer).Value = id;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Reads only the first row returned; the filter is equality on ID.
                        dr.Read();
                        objRegistration_IC.ID = Convert.ToInt32(Conversion.Val(dr["ID"] + ""));
                        objRegistration_IC.AGGRNAME = Convert.ToString(dr["AGGRNAME"] + "");
                        objRegistration_IC.AGGRID = Convert.ToString(dr["AGGRID"] + "");
                        objRegistration_IC.CORPID = Convert.ToString(dr["CORPID"] + "");
                        objRegistration_IC.USERID = Convert.ToString(dr["USERID"] + "").ToUpper();
                        objRegistration_IC.URN = Convert.ToString(dr["URN"] + "");
                        objRegistration_IC.ALIASID = Convert.ToString(dr["ALIASID"] + "");
                        objRegistration_IC.STATUS = Convert.ToString(dr["STATUS"] + "");
                        objRegistration_IC.REGISTERED = Convert.ToByte(Conversion.Val(dr["REGISTERED"] + ""));
                        objRegistration_IC.REGISTEREDDATE = Convert.ToDateTime(dr["REGISTEREDDATE"] == DBNull.Value ? null : dr["REGISTEREDDATE"]);
                        objRegistration_IC.APPROVEDDATE = Convert.ToDateTime(dr["APPROVEDDATE"] == DBNull.Value ? null : dr["APPROVEDDATE"]);
                        objRegistration_IC.RESPONSE = Convert.ToString(dr["RESPONSE"] + "");
                        objRegistration_IC.RESPONSECODE = Convert.ToInt32(Conversion.Val(dr["RESPONSECODE"] + ""));
                        objRegistration_IC.Message = Convert.ToString(dr["Message"] + "");
                        objRegistration_IC.AccountNo = Convert.ToString(dr["AccountNo"] + "");
                        objRegistration_IC.TransToken = Convert.ToString(dr["TransToken"] + "");

                    }
                    dr.Close();
                }
                return objRegistration_IC;
            }
            catch (Exception ex)
            {
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Bank Registration details.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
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
        #endregion

        #region    Exists
        /// <summary>
        /// True only when DBCommon.IsRecordExist finds the URN in Registration_IC. An exception is
        /// logged and also gives false, so false can mean "not found" or "check failed".
        /// </summary>
        public bool IsURNExists(string mURNName)
        {
            try
            {
                bool IsExists = false;
                if (DBCommon.IsRecordExist<String>("Registration_IC", "URN", mProvider, mURNName, OleDbType.VarChar))
                {
                    IsExists = true;
                }
                return IsExists;
            }
            catch (Exception ex)
            {
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find record of Bank Registration Master.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
                return false;
            }
        } 
        /// <summary>
        /// Same check as IsURNExists, applied to the AccountNo column, with the same false result
        /// on failure.
        /// </summary>
        public bool IsAccountNumberExists(string mAccountNumberName)
        {
            try
            {
                bool IsExists = false;
                if (DBCommon.IsRecordExist<String>("Registration_IC", "AccountNo", mProvider, mAccountNumberName, OleDbType.VarChar))
                {
                    IsExists = true;
                }
                return IsExists;
            }
            catch (Exception ex)
            {
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find record of Bank Registration Master.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
                return false;
            }
        }
        #endregion

        #region  Save Token/Update
        /// <summary>
        /// Rewrites only TransToken for the row with this ID and leaves every other column alone,
        /// unlike Save, which always resets REGISTEREDDATE and APPROVEDDATE. An ID that matches no
        /// row updates nothing.
        /// </summary>
        public int UpdateToken(Registration_IC objRegistration_IC)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Update Registration_IC Set TransToken = ? ");
                sb.Append(" Where ID = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // Parameter order must match the placeholders: token first, then the ID used in
                // the WHERE clause.
                mCmd1.Parameters.Add("@TransToken", OleDbType.VarChar).Value = objRegistration_IC.TransToken ?? "";
                mCmd1.Parameters.Add("@ID", OleDbType.Integer).Value = objRegistration_IC.ID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                System.Type objErrorType = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Token for Bank Registration master.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.BLLException_);
                return -1;
            }
        }
        #endregion

    }
}
