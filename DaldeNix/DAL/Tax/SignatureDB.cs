/*
 * Reads, inserts, updates and deletes rows of the SignatureMaster table through a database object
 * that the constructor builds from a configured connection string. Each method resets the shared
 * command with GetCommand, writes SQL with "?" placeholders into a fresh builder, and adds
 * parameters in placeholder order. It then hands the command text and parameter collection to the
 * database object instead of running the command itself. Save picks insert or update from SignId
 * and fetches a new id before inserting. The read methods map each row's columns onto a Signature
 * by column name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Configuration;

using DraroTro.BO;
using DraroTro.BO.Tax;

namespace DaldeNix.DAL.Tax
{
    /// <summary>
    /// The command, reader and builder are held in fields and reused by every method, so one
    /// instance should not serve overlapping calls.
    /// </summary>
    public class SignatureDB
    {
        /// <summary>
        /// Every catch block resolves this name with Type.GetType and passes the resulting type to
        /// the exception logger along with its message.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.SignatureDB";
 
        /// <summary>
        /// Each method assigns a new builder before appending, so SQL text from an earlier call
        /// never leaks into the next one.
        /// </summary>
        private StringBuilder sb = null;
        /// <summary>
        /// Created once in the constructor; every read and write in this class goes through its
        /// ExecReader or ExecNonQuery.
        /// </summary>
        private PelriZa.Interface.IDatabase objDB = null;
        /// <summary>
        /// Only its CommandText and Parameters are used, as a carrier for the text and values
        /// passed to objDB; it is never executed directly.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Held in a field rather than a local so the finally blocks can close whatever reader the
        /// try block opened.
        /// </summary>
        private DbDataReader dr = null;
        private string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string, which is replaced by its EncodeData form in the
        /// constructor; Save passes that form to GetMaxID.
        /// </summary>
        private string mProvider = "";
        /// <summary>
        /// Set from the configured provider name; together with mProvider it tells the factory
        /// which kind of database object to create.
        /// </summary>
        private int mGDatabaseType = 0;

        public SignatureDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // If no connection string has this name, the indexer gives null and reading
            // ConnectionString throws, so no object is created.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name comes from the same configuration entry as the connection string,
            // so both must be set together for the company code.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // The factory receives the encoded connection string, not the raw text from the config
            // file.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Returns null, not an empty list, when the table has no rows. It also returns null after
        /// a logged failure, so callers must check for null before using the result.
        /// </summary>
        public List<Signature> GetList()
        {
            // Any exception while building, running or reading, including a bad column value, is
            // logged by the catch block. Rows read before the failure are then discarded.
            try
            {
                List<Signature> oList = null; Signature objSignature = null;

                // Resets the shared command before reuse, so nothing set by an earlier method is
                // relied upon here.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The row loop reads columns by these names. A column dropped from this list makes
                // its dr["..."] lookup throw, and the catch block then returns null.
                sb.Append(" select SignId, SignName, SignFatherName, SignRelation, SignDesig, AuthoName, ");
                // State is written in brackets as a quoted identifier here, in GetItem and in both
                // statements of Save.
                sb.Append(" AuthoDesig,AuthoPlace, AuthoTDS1, AuthoTDS2, AuthoSign, FlatNo, Building, Road, Area, City ,[State],");
                sb.Append(" Pincode, STDCode, Email, Phone, Mobile, Branch, PanNo, SignImage ");
                // There is no WHERE or ORDER BY, so every row is returned in whatever order the
                // database gives them.
                sb.Append(" from SignatureMaster ");

                mCmd1.CommandText = sb.ToString();
                // The command is shared, so parameters from an earlier Save or GetItem are
                // cleared; this query sends an empty collection.
                mCmd1.Parameters.Clear();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only once a row is known to exist, so callers never
                        // get an empty list from this method.
                        oList = new List<Signature>();

                        while (dr.Read())
                        {
                            // A fresh object per row keeps rows independent. Convert.ToInt32 on
                            // SignId throws if that column is DBNull, which ends the whole call in
                            // the catch block.
                            objSignature = new Signature();

                            // Convert.ToString turns DBNull into an empty string, so a null text
                            // column comes back as "" rather than null.
                            objSignature.SignId = Convert.ToInt32(dr["SignId"]);
                            objSignature.SignName = Convert.ToString(dr["SignName"]);
                            objSignature.SignFatherName = Convert.ToString(dr["SignFatherName"]);
                            objSignature.SignRelation = Convert.ToString(dr["SignRelation"]);
                            objSignature.SignDesig = Convert.ToString(dr["SignDesig"]);
                            objSignature.AuthoName = Convert.ToString(dr["AuthoName"]);
                            objSignature.AuthoDesig = Convert.ToString(dr["AuthoDesig"]);
                            objSignature.AuthoPlace = Convert.ToString(dr["AuthoPlace"]);
                            objSignature.AuthoTDS1 = Convert.ToString(dr["AuthoTDS1"]);
                            objSignature.AuthoTDS2 = Convert.ToString(dr["AuthoTDS2"]);
                            objSignature.AuthoSign = Convert.ToString(dr["AuthoSign"]);

                            // Appending "" first turns a DBNull into "" before conversion, so
                            // these fields also come back as "" for null, the same as the fields
                            // above.
                            objSignature.FlatNo = Convert.ToString(dr["FlatNo"] + "");
                            objSignature.Building = Convert.ToString(dr["Building"] + "");
                            objSignature.Road = Convert.ToString(dr["Road"] + "");
                            objSignature.Area = Convert.ToString(dr["Area"] + "");
                            objSignature.City = Convert.ToString(dr["City"] + "");
                            objSignature.State = Convert.ToString(dr["State"] + "");
                            objSignature.Pincode = Convert.ToString(dr["Pincode"] + "");
                            objSignature.STDCode = Convert.ToString(dr["STDCode"] + "");
                            objSignature.Email = Convert.ToString(dr["Email"] + "");
                            objSignature.Phone = Convert.ToString(dr["Phone"] + "");
                            objSignature.Mobile = Convert.ToString(dr["Mobile"] + "");
                            objSignature.Branch = Convert.ToString(dr["Branch"] + "");
                            objSignature.PanNo = Convert.ToString(dr["PanNo"] + "");
                            // This is the stored name, which Save may already have rewritten with
                            // the record's id.
                            objSignature.SignImage = Convert.ToString(dr["SignImage"] + "");
                           

                            // Rows are added in reader order, so the list order matches the order
                            // the database returned.
                            oList.Add(objSignature);
                        }
                    }
                    // On the normal path the reader is closed here, and the finally check then
                    // finds it already closed.
                    dr.Close();
                }
                // oList is still null when the reader is null or has no rows.
                return oList;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // The log entry carries the type resolved from MYNAMESPACE and marks the failure
                // as a data exception.
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Signature list.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.DataException);
                                return null;
            }
            finally
            {
                // If an exception is thrown before the Close call in the try block, the reader is
                // closed here instead.
                if (dr != null) { if (!dr.IsClosed) { dr.Close(); } }
            }
        }

        /// <summary>
        /// A SignId of 0 means a new record and is inserted. Any other value updates the row with
        /// that id. Returns the result of ExecNonQuery, or -1 after a logged failure.
        /// </summary>
        public int Save(Signature objSignature)
        {
            // There is no finally here because this method opens no reader; ExecNonQuery is the
            // only call that touches the database.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Only exactly 0 takes the insert path. Any other value, negative ones included,
                // builds an UPDATE against that id.
                if (objSignature.SignId == 0)
                {
                    sb.Append(" Insert into SignatureMaster( ");
                    sb.Append(" SignName, SignFatherName, SignRelation, SignDesig, AuthoName, AuthoDesig, AuthoPlace, ");
                    sb.Append(" AuthoTDS1, AuthoTDS2 ,AuthoSign,FlatNo, Building, Road, Area, City ,[State],");
                    // SignId is placed last in the insert column list so that, by position, it
                    // lines up with the last parameter, the same one that fills the update's WHERE
                    // clause.
                    sb.Append(" Pincode, STDCode, Email, Phone, Mobile, Branch, PanNo, SignImage, SignId )");

                    sb.Append(" values ( ");
                    // There are 25 placeholders across these three lines (7, 9 and 9), matching
                    // the 24 text columns plus SignId in the column list above.
                    sb.Append(" ?, ?, ?, ?, ?, ?, ?, ");
                    sb.Append(" ?, ?, ?, ?, ?, ?, ?, ?, ? ,");
                    sb.Append(" ?, ?, ?, ?, ?, ?, ?, ? , ? ) ");

                    // The new id is written back into the caller's object before the insert runs,
                    // so the object keeps this id even if the insert later fails. Getting the id
                    // here, before the image name is set, lets the "new" token below be replaced
                    // with the real id.
                    objSignature.SignId = PelriZa.DBCommon.GetMaxID("SignatureMaster", "SignId", mProvider);
                }
                else
                {
                    // Every column is set. A field left null or empty on the object clears the
                    // stored value rather than keeping it.
                    sb.Append(" Update SignatureMaster Set  ");
                    sb.Append(" SignName = ?, SignFatherName = ?, SignRelation = ?, SignDesig = ?, AuthoName = ?, ");
                    sb.Append(" AuthoDesig = ?,AuthoPlace = ?, AuthoTDS1 = ?, AuthoTDS2 = ?, AuthoSign = ?, FlatNo= ?, Building= ?, ");
                    sb.Append(" Road= ?, Area= ?, City= ?, [State]= ?, Pincode= ?, STDCode= ?, Email= ?, Phone= ?,");
                    sb.Append(" Mobile= ?, Branch= ?, PanNo= ?, SignImage= ? ");
                    // The update has 24 set placeholders before this one, so SignId is again the
                    // 25th, the same position it takes in the insert.
                    sb.Append(" Where SignId = ?  ");
                }

                mCmd1.CommandText = sb.ToString();
                // Without this, the reused command would still hold the previous call's parameters
                // and the names added below would be duplicated.
                mCmd1.Parameters.Clear();

                // These parameters are added in the same order as the placeholders in both the
                // insert and the update. Adding, removing or reordering a column means changing
                // the SQL text and this list together.
                mCmd1.Parameters.Add("@SignName", OleDbType.VarChar);
                mCmd1.Parameters.Add("@SignFatherName", OleDbType.VarChar);
                mCmd1.Parameters.Add("@SignRelation", OleDbType.VarChar);
                mCmd1.Parameters.Add("@SignDesig", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoName", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoDesig", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoPlace", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoTDS1", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoTDS2", OleDbType.VarChar);
                mCmd1.Parameters.Add("@AuthoSign", OleDbType.VarChar);
                mCmd1.Parameters.Add("@FlatNo", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Building", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Road", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Area", OleDbType.VarChar);
                mCmd1.Parameters.Add("@City", OleDbType.VarChar);
                mCmd1.Parameters.Add("@State", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Pincode", OleDbType.VarChar);
                mCmd1.Parameters.Add("@STDCode", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Email", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Phone", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Mobile", OleDbType.VarChar);
                mCmd1.Parameters.Add("@Branch", OleDbType.VarChar);
                mCmd1.Parameters.Add("@PanNo", OleDbType.VarChar);
                mCmd1.Parameters.Add("@SignImage", OleDbType.VarChar);
                // This is the only integer parameter. All the others are sent as VarChar, whatever
                // the column types in the table.
                mCmd1.Parameters.Add("@SignId", OleDbType.Integer);
                

                // Null and empty strings are both stored as DBNull. When the record is read back
                // they come out as "", so an empty string survives a save and reload.
                if (string.IsNullOrEmpty(objSignature.SignName))
                {
                    mCmd1.Parameters["@SignName"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@SignName"].Value = objSignature.SignName; }

                if (string.IsNullOrEmpty(objSignature.SignFatherName))
                {
                    mCmd1.Parameters["@SignFatherName"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@SignFatherName"].Value = objSignature.SignFatherName; }

                 if (string.IsNullOrEmpty(objSignature.SignRelation))
                {
                    mCmd1.Parameters["@SignRelation"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@SignRelation"].Value = objSignature.SignRelation; }
                
                if (string.IsNullOrEmpty(objSignature.SignDesig))
                {
                    mCmd1.Parameters["@SignDesig"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@SignDesig"].Value = objSignature.SignDesig; }
                if (string.IsNullOrEmpty(objSignature.AuthoName))
                {
                    mCmd1.Parameters["@AuthoName"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoName"].Value = objSignature.AuthoName; }
                if (string.IsNullOrEmpty(objSignature.AuthoDesig))
                {
                    mCmd1.Parameters["@AuthoDesig"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoDesig"].Value = objSignature.AuthoDesig; }
                if (string.IsNullOrEmpty(objSignature.AuthoPlace))
                {
                    mCmd1.Parameters["@AuthoPlace"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoPlace"].Value = objSignature.AuthoPlace; }
                if (string.IsNullOrEmpty(objSignature.AuthoTDS1))
                {
                    mCmd1.Parameters["@AuthoTDS1"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoTDS1"].Value = objSignature.AuthoTDS1; }

                if (string.IsNullOrEmpty(objSignature.AuthoTDS2))
                {
                    mCmd1.Parameters["@AuthoTDS2"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoTDS2"].Value = objSignature.AuthoTDS2; }

                if (string.IsNullOrEmpty(objSignature.AuthoSign))
                {
                    mCmd1.Parameters["@AuthoSign"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@AuthoSign"].Value = objSignature.AuthoSign; }

                // The address and contact fields below follow the same rule as the name fields:
                // null or "" becomes DBNull.
                if (string.IsNullOrEmpty(objSignature.FlatNo))
                {
                    mCmd1.Parameters["@FlatNo"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@FlatNo"].Value = objSignature.FlatNo; }

                if (string.IsNullOrEmpty(objSignature.Building))
                {
                    mCmd1.Parameters["@Building"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Building"].Value = objSignature.Building; }

                if (string.IsNullOrEmpty(objSignature.Road))
                {
                    mCmd1.Parameters["@Road"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Road"].Value = objSignature.Road; }

                if (string.IsNullOrEmpty(objSignature.Area))
                {
                    mCmd1.Parameters["@Area"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Area"].Value = objSignature.Area; }

                if (string.IsNullOrEmpty(objSignature.City))
                {
                    mCmd1.Parameters["@City"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@City"].Value = objSignature.City; }

                if (string.IsNullOrEmpty(objSignature.State))
                {
                    mCmd1.Parameters["@State"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@State"].Value = objSignature.State; }

                if (string.IsNullOrEmpty(objSignature.Pincode))
                {
                    mCmd1.Parameters["@Pincode"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Pincode"].Value = objSignature.Pincode; }

                if (string.IsNullOrEmpty(objSignature.STDCode))
                {
                    mCmd1.Parameters["@STDCode"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@STDCode"].Value = objSignature.STDCode; }

                if (string.IsNullOrEmpty(objSignature.Email))
                {
                    mCmd1.Parameters["@Email"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Email"].Value = objSignature.Email; }

                if (string.IsNullOrEmpty(objSignature.Phone))
                {
                    mCmd1.Parameters["@Phone"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Phone"].Value = objSignature.Phone; }

                if (string.IsNullOrEmpty(objSignature.Mobile))
                {
                    mCmd1.Parameters["@Mobile"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Mobile"].Value = objSignature.Mobile; }

                if (string.IsNullOrEmpty(objSignature.Branch))
                {
                    mCmd1.Parameters["@Branch"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@Branch"].Value = objSignature.Branch; }

                if (string.IsNullOrEmpty(objSignature.PanNo))
                {
                    mCmd1.Parameters["@PanNo"].Value = DBNull.Value;
                }
                else { mCmd1.Parameters["@PanNo"].Value = objSignature.PanNo; }

                // An empty image name is stored as DBNull before any renaming, so the "new" token
                // check below never sees it.
                if (string.IsNullOrEmpty(objSignature.SignImage))
                {
                    mCmd1.Parameters["@SignImage"].Value = DBNull.Value;
                }
                else
                {
                    // An image name holding the "new" token is renamed with the record's id. For
                    // example, "new.jpg" becomes "7.jpg" for SignId 7. The renamed value is also
                    // written back to the caller's object.
                    if (objSignature.SignImage.ToLower().Contains("new"))
                    {
                        // Contains checks a lowercased copy, but Replace matches only lowercase
                        // "new". For example, "NEW.jpg" passes the check yet stays unchanged.
                        // Every lowercase occurrence is replaced, so "newsnew.png" becomes
                        // "7s7.png" for SignId 7. On the update path the existing id is used.
                        objSignature.SignImage = objSignature.SignImage.Replace("new", objSignature.SignId.ToString());
                        mCmd1.Parameters["@SignImage"].Value = objSignature.SignImage;
                    }
                    else
                    {
                        // Names without the token are sent unchanged and the caller's object is
                        // left untouched.
                        mCmd1.Parameters["@SignImage"].Value = objSignature.SignImage;
                    }
                }
               
                // On insert this is the id fetched above; on update it selects the row to change.
                mCmd1.Parameters["@SignId"].Value = objSignature.SignId;
                
                // Whatever count or status objDB reports for the statement is returned as is.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // By the time this runs on the insert path, the caller's object may already hold
                // the new id and a renamed image.
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Signature master.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.DataException);
                                return -1;
            }
        }

        /// <summary>
        /// Reads only the first matching row. Returns null when no row has this id, and also after
        /// a logged failure.
        /// </summary>
        public Signature GetItem(int SignId)
        {
            try
            {
                // Stays null unless a row is read, which gives the null return when nothing
                // matches.
                Signature objSignature = null;
                
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select SignId, SignName, SignFatherName, SignRelation, SignDesig, AuthoName, ");
                sb.Append(" AuthoDesig,AuthoPlace, AuthoTDS1, AuthoTDS2, AuthoSign, FlatNo, Building, Road, Area, City ,[State],");
                sb.Append(" Pincode, STDCode, Email, Phone, Mobile, Branch, PanNo, SignImage ");
                sb.Append(" from SignatureMaster ");
                // The id is bound as a parameter, not written into the SQL text.
                sb.Append(" where SignId = ? ");
                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // This is the only placeholder, so the collection holds just this value.
                mCmd1.Parameters.Add("@SignId", OleDbType.Integer).Value = SignId;
                
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // HasRows was checked above, so this first Read is expected to land on a
                        // row.
                        dr.Read();

                        objSignature = new Signature();

                        // The mapping matches GetList column for column, so a record loads the
                        // same way through either method. A null SignId throws and ends in the
                        // catch block.
                        objSignature.SignId = Convert.ToInt32(dr["SignId"]);
                        objSignature.SignName = Convert.ToString(dr["SignName"]);
                        objSignature.SignFatherName = Convert.ToString(dr["SignFatherName"]);
                        objSignature.SignRelation = Convert.ToString(dr["SignRelation"]);
                        objSignature.SignDesig = Convert.ToString(dr["SignDesig"]);
                        objSignature.AuthoName = Convert.ToString(dr["AuthoName"]);
                        objSignature.AuthoDesig = Convert.ToString(dr["AuthoDesig"]);
                        objSignature.AuthoPlace = Convert.ToString(dr["AuthoPlace"]);
                        objSignature.AuthoTDS1 = Convert.ToString(dr["AuthoTDS1"]);
                        objSignature.AuthoTDS2 = Convert.ToString(dr["AuthoTDS2"]);
                        objSignature.AuthoSign = Convert.ToString(dr["AuthoSign"]);

                        // As in GetList, the fields from here on append "" before conversion, and
                        // a null column still becomes "".
                        objSignature.FlatNo = Convert.ToString(dr["FlatNo"] + "");
                        objSignature.Building = Convert.ToString(dr["Building"] + "");
                        objSignature.Road = Convert.ToString(dr["Road"] + "");
                        objSignature.Area = Convert.ToString(dr["Area"] + "");
                        objSignature.City = Convert.ToString(dr["City"] + "");
                        objSignature.State = Convert.ToString(dr["State"] + "");
                        objSignature.Pincode = Convert.ToString(dr["Pincode"] + "");
                        objSignature.STDCode = Convert.ToString(dr["STDCode"] + "");
                        objSignature.Email = Convert.ToString(dr["Email"] + "");
                        objSignature.Phone = Convert.ToString(dr["Phone"] + "");
                        objSignature.Mobile = Convert.ToString(dr["Mobile"] + "");
                        objSignature.Branch = Convert.ToString(dr["Branch"] + "");
                        objSignature.PanNo = Convert.ToString(dr["PanNo"] + "");
                        objSignature.SignImage = Convert.ToString(dr["SignImage"] + "");
                         
                        
                    }
                    // Any rows after the first are left unread when the reader is closed here.
                    dr.Close();
                }
                return objSignature;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Signature details.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.DataException);
                                // The failure is logged, and the caller gets the same null as for
                                // a missing row, so the two cases look alike from outside.
                                return null;
            }
            finally
            {
                // This closes the reader only when the try block left it open, such as after a
                // failed column read.
                if (dr != null) { if (!dr.IsClosed) { dr.Close(); } }
            }
        }

        /// <summary>
        /// Deletes only by objSignature.SignId, so the object must not be null. Returns the result
        /// of ExecNonQuery, or -1 after a logged failure.
        /// </summary>
        public int Delete(Signature objSignature)
        {
            // A null objSignature throws when SignId is read below, and that too is logged and
            // returns -1.
            try
            {
                int iVal = 0;

                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The statement matches on SignId alone, so any other values on the object have no
                // effect.
                sb.Append(" Delete from  SignatureMaster Where SignId = ?  ");
                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                
                // A SignId of 0 is passed through as is; no check stops the delete from running
                // with it.
                mCmd1.Parameters.Add("@SignId", OleDbType.Integer).Value = objSignature.SignId;

                // objDB's result is passed straight back, so the caller sees the same value Save
                // would return for a write.
                iVal = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                return iVal;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // As in Save, the catch logs a data exception and the caller gets -1 instead of
                // the exception.
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete Signature Master.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.DataException);
                                return -1;
            }
        }
    }
}
