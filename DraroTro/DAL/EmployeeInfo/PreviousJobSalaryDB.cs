/*
 * Reads salary earned in previous employment from the Prevsal table, joined to empinfo, for the
 * employees allowed by the user's grade filter. Either constructor builds objDB: one from the
 * company's configured connection string, which it encodes first, and the other from a provider
 * string and database type passed in as they are. GetList assembles the query into the shared sb
 * and mCmd1, reads the rows through the shared reader dr into PreviousJobSalary objects with a
 * partly filled Employee, and closes dr in finally.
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
    /// Data access for previous employment salary (Prevsal).
    /// </summary>
    public class PreviousJobSalaryDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeInfo.PreviousJobSalaryDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Supplies the grade filter that GetList applies; both constructors set it.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public PreviousJobSalaryDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // Unlike the other constructor, this path runs EncodeData on the configured string
            // before the factory receives it.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code.
        /// </summary>
        public PreviousJobSalaryDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // mCompanyCode stays empty on this path, and the string reaches the factory unchanged.
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// The salary of previous employment (Prevsal) of every employee the user may see, by
        /// employee and year. An empty list when there is none, null on error.
        /// </summary>
        public List<PreviousJobSalary> GetList()
        {
            try
            {
                List<PreviousJobSalary> objList = new List<PreviousJobSalary>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT Prevsal.emp_code, empinfo.emp_t_code, empinfo.emp_name, Prevsal.FromFy, Prevsal.ToFy, ");
                sb.Append(" Prevsal.Noofmths, Prevsal.TotalBasic, Prevsal.TotalDA, Prevsal.TotalHra, Prevsal.Totalallow, ");
                sb.Append(" Prevsal.TotalPF, Prevsal.ProfTax, Prevsal.Tds ");
                sb.Append(" FROM Prevsal INNER JOIN empinfo ON empinfo.emp_code = Prevsal.emp_code ");
                // 1=1 keeps the WHERE clause valid whatever text the grade filter appends after
                // it.
                sb.Append(" WHERE 1=1 ");
                // The filter text is built from the identity given to the constructor, with
                // empinfo as the table it names.
                sb.Append(SpineDBHelper.SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empinfo"));
                // Sorting by emp_code and then FromFy keeps each employee's rows together, with
                // the lowest FromFy first.
                sb.Append(" ORDER BY Prevsal.emp_code, Prevsal.FromFy ");

                mCmd1.CommandText = sb.ToString();
                // No parameters were added, so the collection passed in is empty after the Clear
                // above.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            PreviousJobSalary obj = new PreviousJobSalary();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.objEmployee = new Employee();
                            // The employee code is read from the row once, so the record and its
                            // Employee carry the same key.
                            obj.objEmployee.emp_code = obj.emp_code;
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // Year and month counts go through Conversion.Val, so a null gives 0.
                            // The amounts below are the doubles Val returns; for example, a null
                            // TotalDA reads as 0.0.
                            obj.FromFy = Convert.ToInt32(Conversion.Val(dr["FromFy"] + ""));
                            obj.ToFy = Convert.ToInt32(Conversion.Val(dr["ToFy"] + ""));
                            obj.Noofmths = Convert.ToInt32(Conversion.Val(dr["Noofmths"] + ""));
                            obj.TotalBasic = Conversion.Val(dr["TotalBasic"] + "");
                            obj.TotalDA = Conversion.Val(dr["TotalDA"] + "");
                            obj.TotalHra = Conversion.Val(dr["TotalHra"] + "");
                            obj.Totalallow = Conversion.Val(dr["Totalallow"] + "");
                            obj.TotalPF = Conversion.Val(dr["TotalPF"] + "");
                            obj.ProfTax = Conversion.Val(dr["ProfTax"] + "");
                            obj.Tds = Conversion.Val(dr["Tds"] + "");
                            objList.Add(obj);
                        }
                    }
                    // Closing here ends the read on the normal path, and the finally block then
                    // finds dr closed and skips it.
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch previous job salary list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
