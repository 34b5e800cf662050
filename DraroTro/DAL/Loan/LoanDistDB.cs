/*
 * Maintains the LoanDist table of code and name pairs: listing the rows, fetching one by code,
 * inserting or renaming, deleting, and checking whether a name exists. Every method works on the
 * database object and encoded connection string that the constructor prepares, and reuses the
 * instance's builder, command and reader fields. Failures are logged and reported through the
 * return value: -1 from the writes, null from the reads and false from the name check. Delete
 * returns -2 instead when emploan still refers to the code.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace DraroTro.DAL.Loan
{
    public class LoanDistDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.LoanTypeDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;
        
        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        DraroTro.BO.Loan.LoanDist obj = null;
        List<DraroTro.BO.Loan.LoanDist> objList = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Prepared as in EmpRequestDB: the connection string and provider name are looked up under
        /// the company code, the string is encoded, and both go to the factory. A missing entry
        /// makes construction throw.
        /// </summary>
        public LoanDistDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Returns every row in whatever order the database gives them. An empty table yields an
        /// empty list rather than null; null appears only after an error. The finally block closes
        /// the reader if an exception left it open.
        /// </summary>
        public List<DraroTro.BO.Loan.LoanDist> GetList()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                objList = new List<DraroTro.BO.Loan.LoanDist>();

                sb.Append(" SELECT  ");
                sb.Append(" Code,Name ");
                sb.Append(" FROM LoanDist ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            obj = new DraroTro.BO.Loan.LoanDist();
                            obj.Code = Convert.ToInt32(Conversion.Val(dr["Code"] + ""));
                            obj.Name = Convert.ToString(dr["Name"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fech Loan distribution list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// Code 0 inserts a new row with the next ID from GetMaxID, and any other code renames the
        /// existing row. The parameters Name then Code fit both statements, since the insert lists
        /// Name, Code and the update reads Name = ? Where Code = ?. The new code is written into
        /// obj before the insert runs.
        /// </summary>
        public int Save(DraroTro.BO.Loan.LoanDist obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                if (obj.Code == 0)
                {
                    sb.Append(" Insert into LoanDist( ");
                    sb.Append(" Name, Code ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ?  ) ");
                    obj.Code = DBCommon.GetMaxID("LoanDist", "Code", mProvider);
                }
                else
                {
                    sb.Append(" Update LoanDist Set  ");
                    sb.Append(" Name = ? ");
                    sb.Append(" Where Code = ?  ");
                }

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Appending "" turns a null name into empty text before Trim, and any other name
                // loses its surrounding spaces.
                mCmd1.Parameters.Add("@Name", OleDbType.VarChar).Value = (obj.Name + "").Trim();
                mCmd1.Parameters.Add("@Code", OleDbType.Integer).Value = obj.Code;

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Loan distribution master.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Returns -2 when DBCommon.IsRecordExist finds an emploan row whose Code equals obj.Code.
        /// Otherwise it deletes and returns the affected-row count, which is 0 when no such code
        /// exists.
        /// </summary>
        public int Delete(DraroTro.BO.Loan.LoanDist obj)
        {
            try
            {

                if (!DBCommon.IsRecordExist<int>("emploan", "Code", mProvider, obj.Code, OleDbType.Integer))
                {
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    sb.Append("	Delete from  LoanDist Where Code = ?  ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@Code", OleDbType.Integer).Value = obj.Code;
                    return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
                return -2;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Loan distribution master.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Returns a new LoanDist filled from the first row with that code. When no row matches,
        /// the object comes back as constructed rather than null, so callers check its fields. Null
        /// means an error was logged.
        /// </summary>
        public DraroTro.BO.Loan.LoanDist GetItem(int id)
        {
            try
            {
                obj = new DraroTro.BO.Loan.LoanDist();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" Name, Code ");
                sb.Append(" FROM LoanDist ");
                sb.Append(" WHERE Code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Code", OleDbType.Integer).Value = id;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj.Name = Convert.ToString(dr["Name"] + "");
                        obj.Code = Convert.ToInt32(Conversion.Val(dr["Code"] + ""));
                    }
                    dr.Close();
                }

                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Loan distribution details.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// Asks DBCommon.IsRecordExist whether a LoanDist row has this Name. An error is logged and
        /// reported as false, the same answer as no match.
        /// </summary>
        public bool IsLoanDistExists(string mName)
        {
            try
            {
                bool mExits = false;

                if (DBCommon.IsRecordExist<string>("LoanDist", "Name", mProvider, mName, OleDbType.VarChar))
                {
                    mExits = true;
                }


                return mExits;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of Loan distribution master.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return false;
            }
        }
    }
}
