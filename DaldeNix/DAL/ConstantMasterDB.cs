/*
 * Reads and writes ConstMast rows, each keyed by TabName, FieldName and ItemText and carrying an
 * ItemVal string. The constructor picks a connection string and database type by company code and
 * builds the database object that every method runs its SQL through. All methods share one
 * command, one string builder and one reader held in fields, so calls on one instance must not
 * overlap. Save relies on this sharing: it calls IsRecordUnique first, then reuses the command and
 * builder that call left behind. Failures are logged and turned into -1, null or false rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using DraroTro.BO.Salary;
using System.Data.OleDb;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using SylaTec.Interface;
using System.Configuration;
using SylaTec;
using PelriZa.Interface;
using PelriZa.Factory;
using PelriZa;

namespace DaldeNix.DAL
{
    public class ConstantMasterDB : IMaster<ConstantMaster, ConstantMaster>
    {
        /// <summary>
        /// Type name handed to the exception logger by Save, Delete, GetItem and the parameterless
        /// GetList; the other two methods pass the literal "DaldeNix.DAL.ConstantMasterDB" instead.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.BranchDB";

        StringBuilder sb = null;
        IDatabase objDB = null;
        /// <summary>
        /// Filled by DBCommon.GetCommand through a ref argument, so a call may replace this object;
        /// only its CommandText and Parameters reach objDB, never the command itself.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Kept in a field so each finally block can close a reader left open when an exception
        /// interrupts reading.
        /// </summary>
        DbDataReader dr = null;
        ConstantMaster obj = null;
        List<ConstantMaster> objList = null;

        string mCompanyCode = "";
        string mProvider = ""; 
        int mGDatabaseType = 0;

        #region "Constructor"

        public ConstantMasterDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // Throws if no connection string exists under this company code, because the indexer
            // then returns null and .ConnectionString is read from it.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name is read before the string is encoded below, so the database type
            // comes from the raw configuration entry.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);

            // Built once per instance; every method afterwards runs its SQL through this object.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);        
        }
                     
        #endregion

        #region Create New ConstMaster
        public int Save(ConstantMaster constMast)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();

            try
            {
                sb = new StringBuilder();
                // Runs before any text is appended: IsRecordUnique replaces sb with its own
                // builder and clears it in its finally block, so the appends below land on that
                // emptied builder.
                if (this.IsRecordUnique(constMast))
                {
                    sb.Append(" Insert into ConstMast( ");
                    sb.Append(" ItemVal, TabName, FieldName, ItemText ) ");
                    sb.Append(" values ( ");
                    // A key that is new, such as ("Emp", "Grade", "A"), gets an insert; a key
                    // already present gets an update of ItemVal only, since the three key columns
                    // are the match.
                    sb.Append("?, ?, ?, ? ) ");
                }
                else
                {
                    sb.Append(" Update ConstMast Set  ");
                    sb.Append(" ItemVal = ? Where TabName = ? and FieldName = ? and ItemText = ?  ");
                }

                mCmd1.CommandText = sb.ToString();
                // Removes the three parameters IsRecordUnique may have left on the same command.
                mCmd1.Parameters.Clear();
                // OLE DB binds ? placeholders by position, not by name. Both the insert column
                // list and the update text take ItemVal, TabName, FieldName, ItemText in that
                // order, so this single parameter list fits either statement.
                mCmd1.Parameters.Add("@ItemVal", OleDbType.VarChar).Value = constMast.ItemVal;
                mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = constMast.TabName;
                mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = constMast.FieldName;
                mCmd1.Parameters.Add("@ItemText", OleDbType.VarChar).Value = constMast.ItemText;
                // Returns whatever ExecNonQuery reports; -1 below marks a caught exception.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType(ConstantMasterDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Constant master.", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return -1;
            }
        }

        #endregion

        #region Delete ConstMaster
        public int Delete(ConstantMaster constMast)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();

            try
            {
                // All three key parts must match; a key with no row deletes nothing and is not
                // treated as an error.
                sb.Append(" Delete from  constMast Where TabName = ? and FieldName = ? and ItemText = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = constMast.TabName;
                mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = constMast.FieldName;
                mCmd1.Parameters.Add("@ItemText", OleDbType.VarChar).Value = constMast.ItemText;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType(ConstantMasterDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete Constant Master.", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return -1;
            }
        }
        #endregion

        #region Get Constant Master from TabName and  FieldName
        public ConstantMaster GetItem(ConstantMaster constMast)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();

            try
            {
                sb = new StringBuilder();
                sb.Append(" Select TabName, FieldName, ItemText, ItemVal  ");
                sb.Append(" from ConstMast ");
                // The always-true condition lets each optional filter below start with "and"
                // whatever filters come before it. For example, TabName "Emp" with blank FieldName
                // and ItemText gives "where 1=1 and TabName = ?" with one parameter.
                sb.Append(" where 1=1  ");

                mCmd1.Parameters.Clear();
                // A blank or whitespace-only field adds no filter. A null field throws here, which
                // the catch turns into a null return. With all three blank, every row is read.
                if (constMast.TabName.Trim() != string.Empty)
                {
                    sb.Append(" and TabName = ? ");
                    mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = constMast.TabName;
                }
                if (constMast.FieldName.Trim() != string.Empty)
                {
                    sb.Append(" and FieldName = ? ");
                    mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = constMast.FieldName;
                }
                if (constMast.ItemText.Trim() != string.Empty)
                {
                    sb.Append(" and ItemText = ? ");
                    mCmd1.Parameters.Add("@ItemText", OleDbType.VarChar).Value = constMast.ItemText;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        // Each row read overwrites the same object, so when several rows match,
                        // the values of the last row read are kept.
                        while (dr.Read())
                        {
                            constMast.TabName = Convert.ToString(dr["TabName"]);
                            constMast.FieldName = Convert.ToString(dr["FieldName"]);
                            constMast.ItemText = Convert.ToString(dr["ItemText"]);
                            constMast.ItemVal = Convert.ToString(dr["ItemVal"]);
                        }
                    }
                    dr.Close();
                }
                // Returns the caller's own object, filled in place; with no matching row, it comes
                // back with the values the caller put in.
                return constMast;
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType(ConstantMasterDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Constant details.", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return null;
            }
            finally
            {
                // Closes the reader only when an exception skipped the Close inside the try.
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }

        #endregion

        #region Get Constant Master list
        public List<ConstantMaster> GetList()
        {
            try
            {
                // A new list is built on each call, so an earlier result is not changed, though
                // the field now points to the new one.
                objList = new List<ConstantMaster>();
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select TabName, FieldName, ItemText, ItemVal  ");
                sb.Append(" from ConstMast ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // With no rows the list stays empty, so an empty table gives an empty list,
                    // not null.
                    if (dr.HasRows == true)
                    {
                        while (dr.Read())
                        {
                            obj = new ConstantMaster();
                            obj.TabName = Convert.ToString(dr["TabName"]);
                            obj.FieldName = Convert.ToString(dr["FieldName"]);
                            obj.ItemText = Convert.ToString(dr["ItemText"]);
                            obj.ItemVal = Convert.ToString(dr["ItemVal"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType(ConstantMasterDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch constant details.", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }
        #endregion

        #region Get Constant masters from Tabname
        public List<ConstantMaster> GetList(string pTabName, string pFieldName)
        {
            objList = new List<ConstantMaster>();
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();

            try
            {
                sb = new StringBuilder();
                sb.Append(" Select TabName, FieldName, ItemText, ItemVal  ");
                sb.Append(" from ConstMast ");
                sb.Append(" where 1=1  ");

                mCmd1.Parameters.Clear();
                // Same optional filtering as GetItem: blank arguments add no condition, and
                // passing two blanks returns the whole table.
                if (pTabName.Trim() != string.Empty)
                {
                    sb.Append(" and TabName = ? ");
                    mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = pTabName;
                }

                if (pFieldName.Trim() != string.Empty)
                {
                    sb.Append(" and FieldName = ? ");
                    mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = pFieldName;
                }  
                // ItemVal is bound as VarChar elsewhere in this class; if the column holds text,
                // the sort is by text, so "10" comes before "9".
                sb.Append(" order by ItemVal");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read())
                        {
                            obj = new ConstantMaster();
                            obj.TabName = Convert.ToString(dr["TabName"]);
                            obj.FieldName = Convert.ToString(dr["FieldName"]);
                            obj.ItemText = Convert.ToString(dr["ItemText"]);
                            obj.ItemVal = Convert.ToString(dr["ItemVal"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType("DaldeNix.DAL.ConstantMasterDB");
                ExceptionHandler.ExceptionLog("Can not fetch Constant Master list from fn GetList(string pTabName, string pFieldName).", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }
        #endregion

        #region Record Unique or Not
        public bool IsRecordUnique(ConstantMaster constMast)
        {
            // Stays false unless the query returns zero rows, so a null reader or a caught
            // exception both report the key as taken, and Save then issues an update.
            bool mRecordUnique = false;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {
                sb = new StringBuilder();
                sb.Append(" Select TabName, FieldName, ItemText, ItemVal  ");
                sb.Append(" from ConstMast ");
                // Matches on the same three key columns used by the update and delete statements,
                // so uniqueness here means no row with that exact TabName, FieldName and ItemText.
                sb.Append(" where 1=1  and TabName = ? and FieldName = ?  and ItemText = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = constMast.TabName;
                mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = constMast.FieldName;
                mCmd1.Parameters.Add("@ItemText", OleDbType.VarChar).Value = constMast.ItemText;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == false)
                    {
                        mRecordUnique = true;
                    }
                    dr.Close();
                }
                return mRecordUnique;
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType("DaldeNix.DAL.ConstantMasterDB");
                ExceptionHandler.ExceptionLog("Can not fetch record in fn IsRecordUnique.", ex, mType, ExceptionHandler.ExceptionType.E0002);
                return mRecordUnique;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
                // Clearing here is what leaves sb empty for Save, which appends its insert or
                // update text to this same builder after the call returns.
                sb.Clear();
            }
        }
        #endregion

        #region "FillCombo or Get Paged List "
        public List<ConstantMaster> GetList(SylaTec.Filter objFilter, List<string> listCol)
        {

            List<ConstantMaster> list = null;

            try
            {
                list = new List<ConstantMaster>();
                return list;
            }
            catch (Exception)
            {
                return list;
            }
        }

        #endregion
    }
}
