/*
 * Lists nominees from the NomineeInfo table joined to empinfo, for one employee or many, through a
 * database object built from the company's connection string. GetList adds an AND clause and a
 * matching positional parameter for each filter it is given. It reads the rows through the shared
 * reader dr into NomineeInfo objects, each with a partly filled Employee, and closes dr in
 * finally. Since sb, mCmd1 and dr are instance fields, calls on one instance must not overlap.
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
using DraroTro.BO.EmployeeInfo;

namespace DraroTro.DAL.EmployeeInfo
{
    /// <summary>
    /// Data access for nominees (FamilyMem).
    /// </summary>
    public class NomineeInfoDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeInfo.NomineeInfoDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public NomineeInfoDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // An unknown company code makes the indexer return null, so this throws before objDB
            // exists.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The nominees (NomineeInfo) with their employee, by employee. Each filter applies when
        /// given: emp_code above 0, NomineeType (e.g. the nomination's form) and NomineeRel. An empty
        /// list when nothing matches, null on error.
        /// </summary>
        public List<NomineeInfo> GetList(int emp_code = 0, string NomineeType = null, string NomineeRel = null)
        {
            try
            {
                List<NomineeInfo> objList = new List<NomineeInfo>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT NomineeInfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, NomineeInfo.NomineeType, ");
                sb.Append(" NomineeInfo.NomineeName, NomineeInfo.NomineeRel, NomineeInfo.NomineeRelName, NomineeInfo.NomineeAddress, ");
                sb.Append(" NomineeInfo.NomineeBirthDate, NomineeInfo.NomineePer, NomineeInfo.NomineeGuardian, ");
                sb.Append(" NomineeInfo.NomineeGuardianAddress, NomineeInfo.NomineeStayingWith ");
                // The INNER JOIN drops nominee rows whose emp_code has no empinfo record.
                sb.Append(" FROM NomineeInfo INNER JOIN empinfo ON empinfo.emp_code = NomineeInfo.emp_code ");
                // 1=1 lets every optional filter below start with AND, whether or not an earlier
                // filter was added.
                sb.Append(" WHERE 1=1 ");
                // Clauses and parameters are added in the same order because OLE DB binds ?
                // markers by position. For example, emp_code 0, a NomineeType and a null
                // NomineeRel give one marker and one VarChar parameter.
                if (emp_code > 0)
                {
                    sb.Append(" AND NomineeInfo.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                // An empty string counts as no filter, the same as null.
                if (!string.IsNullOrEmpty(NomineeType))
                {
                    sb.Append(" AND NomineeInfo.NomineeType = ? ");
                    mCmd1.Parameters.Add("@NomineeType", OleDbType.VarChar).Value = NomineeType;
                }
                if (!string.IsNullOrEmpty(NomineeRel))
                {
                    sb.Append(" AND NomineeInfo.NomineeRel = ? ");
                    mCmd1.Parameters.Add("@NomineeRel", OleDbType.VarChar).Value = NomineeRel;
                }
                sb.Append(" ORDER BY NomineeInfo.emp_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            NomineeInfo obj = new NomineeInfo();
                            obj.objEmployee = new Employee();
                            // Each column is concatenated with an empty string, so a DB null
                            // becomes empty text; emp_code then goes through Conversion.Val and
                            // gives 0.
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            obj.NomineeType = Convert.ToString(dr["NomineeType"] + "");
                            obj.NomineeName = Convert.ToString(dr["NomineeName"] + "");
                            obj.NomineeRel = Convert.ToString(dr["NomineeRel"] + "");
                            obj.NomineeRelName = Convert.ToString(dr["NomineeRelName"] + "");
                            obj.NomineeAddress = Convert.ToString(dr["NomineeAddress"] + "");
                            // The birth date and percentage are kept as the string form of the
                            // stored value, with no parsing.
                            obj.NomineeBirthDate = Convert.ToString(dr["NomineeBirthDate"] + "");
                            obj.NomineePer = Convert.ToString(dr["NomineePer"] + "");
                            obj.NomineeGuardian = Convert.ToString(dr["NomineeGuardian"] + "");
                            obj.NomineeGuardianAddress = Convert.ToString(dr["NomineeGuardianAddress"] + "");
                            obj.NomineeStayingWith = Convert.ToString(dr["NomineeStayingWith"] + "");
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
                ExceptionHandler.ExceptionLog("Cannot fetch nominee list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // Closes dr when an exception left it open; after a normal run it is already
                // closed.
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
