/*
 * Reads an employee's family members from the FamilyMem table through a database object built once
 * per instance from the company's connection string. GetList writes a positional query into the
 * shared mCmd1 and sb, streams rows from objDB through the shared reader dr into FamilyMembers
 * objects, and closes dr in finally. Because mCmd1, sb and dr are instance fields, one instance
 * serves one call at a time.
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
    /// Data access for employees' family members (FamilyMem).
    /// </summary>
    public class FamilyMembersDB
    {
        /// <summary>
        /// Full class name handed to Type.GetType so the exception log can record which data class
        /// failed.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeInfo.FamilyMembersDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public FamilyMembersDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // ConfigurationManager returns null for an unknown name, so a company code with no
            // connection string entry throws here; the provider name of the same entry picks
            // mGDatabaseType.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The family members (FamilyMem) of one employee, in entry order. Null on error.
        /// </summary>
        public List<FamilyMembers> GetList(int emp_code)
        {
            try
            {
                List<FamilyMembers> objList = new List<FamilyMembers>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT FamilyMem.Mem_Id, FamilyMem.MemName, FamilyMem.emp_code FROM FamilyMem WHERE 1=1 ");
                sb.Append(" AND FamilyMem.emp_code = ? ");
                // OLE DB binds the ? marker by position, not by the @emp_code name, so this
                // parameter must stay the first one added.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                sb.Append(" ORDER BY FamilyMem.Mem_Id ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            FamilyMembers obj = new FamilyMembers();
                            // Appending an empty string turns a DB null into empty text, which
                            // Conversion.Val reads as 0, so a null Mem_Id becomes 0 instead of
                            // throwing.
                            obj.Mem_Id = Convert.ToInt32(Conversion.Val(dr["Mem_Id"] + ""));
                            obj.MemName = Convert.ToString(dr["MemName"] + "");
                            // Only emp_code is filled on the attached Employee; its other fields
                            // keep their defaults.
                            obj.objEmployee = new Employee();
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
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
                ExceptionHandler.ExceptionLog("Cannot fetch family members.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null, unlike the empty list returned when the employee has no rows, tells the
                // caller that the read failed.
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
    }
}
