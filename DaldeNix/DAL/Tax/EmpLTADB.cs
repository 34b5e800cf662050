/*
 * Reads and writes per-employee LTA exemption rows in the EmpLTA table through an IDatabase object
 * built from a connection string and a database type. GetList pivots four exemption years into one
 * row per employee and salary column, and can flag carry-forward for an earlier year block.
 * GetItem returns raw rows, and checkIsCarryForwardUsed counts exempted rows against a threshold.
 * Save opens a transaction and calls Delete once per year to clear the rows for one employee and
 * column. It then inserts four fresh rows and commits only if every step succeeded. All methods
 * share the instance's command, reader, query builder and result fields, so each call resets the
 * ones it uses.
 */
using System;
using PelriZa;
using PelriZa.Factory;
using SylaTec;
using System.Data.OleDb;
using System.Text;
using Microsoft.VisualBasic;   // Included for the value function
using DraroTro.BO.Tax;
using System.Collections.Generic;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using System.Linq;

namespace DaldeNix.DAL.Tax
{
    public class EmpLTADB
    {
        /// <summary>
        /// Type name passed to Type.GetType in every catch block, so the exception log records
        /// which class failed.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.Tax.EmpLTADB";

        // sb: to build sql query
        private StringBuilder sb = null;

        // objDb: to manage database connection and other db helper methods
        private PelriZa.Interface.IDatabase objDB = null;

        // Command object used to build and run the queries
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader held as a field so each read method's finally block can close it even when the
        /// method returns early or throws.
        /// </summary>
        private System.Data.Common.DbDataReader dr = null;
        //To set the employee value
        private EmpLTA obj = null;
        //List to build the employee object list
        private List<EmpLTA> objList = null;

        // Company code used to look up the connection string
        string mCompanyCode = "";

        // Database type derived from the provider name of the connection string
        int mGDatabaseType = 0;

        //Used to get the connection string so as to open the database
        string mProvider = "";

        /// <summary>
        /// Looks up the connection string by company code in the application configuration; a
        /// missing entry makes the indexer return null, so the property access throws here before
        /// any query runs.
        /// </summary>
        public EmpLTADB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name, not the connection string, decides the database type handed to
            // the factory.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The connection string goes through EncodeData before the factory receives it, so the
            // factory gets that encoded form rather than the configured text.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Builds the database object straight from a given connection string and type, skipping
        /// the configuration lookup and encoding; the company code field stays empty.
        /// </summary>
        public EmpLTADB(string mProvider, int dbType)
        {
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// To fetch  Employee LTA  master  Data of specific empcode ExmpYear
        /// </summary>
        /// <param name="objEmpLTA"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="objPreviousYearBlock"></param>
        /// <returns></returns>
        public List<EmpLTA> GetList(EmpLTA objEmpLTA, SpineUserIdentity objSpineUserIdentity, string objPreviousYearBlock = "")
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // Reset so that a call finding no rows returns null rather than the list left by
                // an earlier call on this instance.
                objList = null;
                sb = new StringBuilder();

                // Subquery template for one year's Exempted flag, correlated to the outer employee
                // and salary column; its single '-' is a placeholder that Replace swaps for each
                // of the four years below.
                string sqlExemptedFilter = "(SELECT Distinct Exempted FROM EmpLTA WHERE emp_code = empinfo.Emp_Code AND ExmpYear = - AND col_code = Col_Mast.Col_code)";

                // To get allow carry forward this logic will crate string aggregation 
                string sqlAllowCarryForward = string.Empty;
                // Built only when a previous year block such as "14-17" is given: both sides of
                // the '-' go through Val and become the BETWEEN bounds 14 and 17. A block without
                // '-' makes Split return one element, index [1] throws, and the catch returns
                // null.
                if (!string.IsNullOrWhiteSpace(objPreviousYearBlock))
                {

                    // Yields 1 when exactly one exempted row falls in the block for this employee
                    // and column, and 0 for two or more; with no matching rows GROUP BY returns no
                    // group, so the subquery is null and the reader maps it to false.
                    sqlAllowCarryForward = " (SELECT CASE WHEN count(1)=1 THEN 1 ELSE 0 END AS CarryForward  ";
                    sqlAllowCarryForward += " FROM EMPLTA WHERE emp_code = empinfo.Emp_Code " +
                        " and exmpyear between " + Convert.ToInt32(Conversion.Val(objPreviousYearBlock.Split('-')[0])) + " and " + Convert.ToInt32(Conversion.Val(objPreviousYearBlock.Split('-')[1])) + " ";
                    sqlAllowCarryForward += " and exempted='Y' AND col_code = Col_Mast.Col_code " +
                        " group by col_code) as AllowCarryForward ";

                }



                // Each year gets two columns: the Exempted subquery, and max(case ...), which
                // gives the year itself if the employee has any EmpLTA row for it and null
                // otherwise.
                sb.Append(" Select ");
                sb.Append(" empinfo.Emp_Code,EmpInfo.emp_name,EmpInfo.emp_t_code,Col_Mast.Col_code, ");
                sb.Append(sqlExemptedFilter.Replace("-", objEmpLTA.ExmpYear1.ToString()) + "as 'ExemptedYear1',");
                sb.Append(" max(case when Exmpyear =  ");
                sb.Append(objEmpLTA.ExmpYear1);
                sb.Append(" then ExmpYear end) as 'ExmpYear1', ");
                sb.Append(sqlExemptedFilter.Replace("-", objEmpLTA.ExmpYear2.ToString()) + "as 'ExemptedYear2',");
                sb.Append(" max(case when Exmpyear =  ");
                sb.Append(objEmpLTA.ExmpYear2);
                sb.Append(" then ExmpYear end) as 'ExmpYear2', ");
                sb.Append(sqlExemptedFilter.Replace("-", objEmpLTA.ExmpYear3.ToString()) + "as 'ExemptedYear3',");
                sb.Append(" max(case when Exmpyear =  ");
                sb.Append(objEmpLTA.ExmpYear3);
                sb.Append(" then ExmpYear end) as 'ExmpYear3', ");
                sb.Append(sqlExemptedFilter.Replace("-", objEmpLTA.ExmpYear4.ToString()) + "as 'ExemptedYear4',");
                sb.Append(" max(case when Exmpyear =  ");
                sb.Append(objEmpLTA.ExmpYear4);
                sb.Append(" then ExmpYear end) as 'ExmpYear4' ");

                if (!string.IsNullOrWhiteSpace(objPreviousYearBlock))
                {
                    sb.Append("," + sqlAllowCarryForward);
                }
                else
                {
                    // Without a block the column is still selected as null, so the reader below
                    // can always read AllowCarryForward.
                    sb.Append(", null as AllowCarryForward ");
                }

                // The left join keeps employees who have no EmpLTA rows; they come back with null
                // year columns and the reader fills in the requested years.
                sb.Append(" From EmpInfo Left Join EmpLTA ON EmpLTA.Emp_code=empInfo.emp_code ");
                sb.Append(" Inner Join User_Info ON EmpInfo.CompId=User_Info.CompId ");
                sb.Append(" Inner Join Col_Mast ON Col_Mast.GradeId=EmpInfo.GradeId ");
                // Limits rows to the requested salary column and to columns whose f_slab is one of
                // the three type strings taken from the SalaryColumnType attributes.
                sb.Append(" Where Col_Mast.col_code = ? AND Col_Mast.f_slab in ('");
                sb.Append(StrEnum.StringValueAttribute.GetStringValue(SalaryColumn.SalaryColumnType.Real));
                sb.Append("','");
                sb.Append(StrEnum.StringValueAttribute.GetStringValue(SalaryColumn.SalaryColumnType.Deduction));
                sb.Append("','");
                sb.Append(StrEnum.StringValueAttribute.GetStringValue(SalaryColumn.SalaryColumnType.Allowance));
                sb.Append("')");

                // OleDb binds each '?' by position, so parameters are added in the order their
                // placeholders are appended: Col_code first, then CompId, then whatever the filter
                // helpers add to the command.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Col_code", OleDbType.VarChar).Value = objEmpLTA.Col_code;
                if (objEmpLTA != null)
                {
                    // A CompId of 0 means no company filter is applied.
                    if (objEmpLTA.CompId != 0)
                    {
                        sb.Append(" AND EmpInfo.CompId= ? ");
                        mCmd1.Parameters.Add("@CompId", OleDbType.Integer).Value = objEmpLTA.CompId;
                    }

                    // Standard filters commonly present in all 
                    if (objEmpLTA.objStandardFilters != null)
                    {
                        sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objEmpLTA.objStandardFilters, objSpineUserIdentity, "empinfo"));
                        // The command is passed by reference, and the current time is used as both
                        // dates, with the settle type mapped from the filter's EmployeeStatus.
                        sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1,
                            System.DateTime.Now,
                            System.DateTime.Now,
                            SpineDBHelper.SpinePayFilters.GetEmpSettleType(objEmpLTA.objStandardFilters.EmployeeStatus),
                            "", false, false));
                    }
                }


                // Grouping collapses the joined EmpLTA and User_Info rows to one row per employee
                // and salary column, which is why each year column is wrapped in max.
                sb.Append(" group by empinfo.Emp_Code,EmpInfo.emp_name,EmpInfo.emp_t_code,Col_Mast.Col_code ");

                //Store the query in the command object
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@FromYear", OleDbType.Integer).Value = objEmpLTA.ExmpYear1;
                mCmd1.Parameters.Add("@ToYear", OleDbType.Integer).Value = objEmpLTA.ExmpYear4;

                //Execute the query and store the result in data reader object
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so an empty result returns
                        // null, the same value as a failure.
                        objList = new List<EmpLTA>();
                        //Read from data reader, is there any row, store it in object and go on until all the rows over 
                        while (dr.Read())
                        {
                            obj = new EmpLTA();
                            // Appending "" turns DBNull into an empty string, and Val turns that
                            // or any non-numeric text into 0 instead of throwing.
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);

                            // A null year column means no stored row for that year, and the
                            // requested year is used instead, so every returned row carries all
                            // four years. For example, a request for 14 to 17 with a stored row
                            // only for 15 still gives 14, 15, 16, 17.
                            obj.ExmpYear1 = Convert.ToInt32(dr["ExmpYear1"] == System.DBNull.Value ? objEmpLTA.ExmpYear1 : Conversion.Val(dr["ExmpYear1"] + ""));
                            obj.ExmpYear2 = Convert.ToInt32(dr["ExmpYear2"] == System.DBNull.Value ? objEmpLTA.ExmpYear2 : Conversion.Val(dr["ExmpYear2"] + ""));
                            obj.ExmpYear3 = Convert.ToInt32(dr["ExmpYear3"] == System.DBNull.Value ? objEmpLTA.ExmpYear3 : Conversion.Val(dr["ExmpYear3"] + ""));
                            obj.ExmpYear4 = Convert.ToInt32(dr["ExmpYear4"] == System.DBNull.Value ? objEmpLTA.ExmpYear4 : Conversion.Val(dr["ExmpYear4"] + ""));

                            // Any Exempted value other than "Y", null included, becomes "N".
                            obj.ExemptedYear1 = Convert.ToString(dr["ExemptedYear1"] + "") == "Y" ? "Y" : "N";
                            obj.ExemptedYear2 = Convert.ToString(dr["ExemptedYear2"] + "") == "Y" ? "Y" : "N";
                            obj.ExemptedYear3 = Convert.ToString(dr["ExemptedYear3"] + "") == "Y" ? "Y" : "N";
                            obj.ExemptedYear4 = Convert.ToString(dr["ExemptedYear4"] + "") == "Y" ? "Y" : "N";

                            if (dr["AllowCarryForward"] == System.DBNull.Value)
                            {
                                obj.AllowCarryForward = false;
                            }
                            else
                            {
                                // Converts the subquery's 1 or 0 into true or false.
                                obj.AllowCarryForward = Convert.ToBoolean(dr["AllowCarryForward"]);
                            }
                            obj.Col_code = Convert.ToString(dr["Col_code"] + "");
                            objList.Add(obj);
                        }
                        dr.Close();
                    }
                }
                return objList;
            }
            catch (System.Exception Err)
            {
                System.Type tp = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee LTA list.", Err, tp, ExceptionHandler.ExceptionType.NONQUERY);
                return null;
            }
            finally
            {
                // Closes the reader when the HasRows branch did not, such as for an empty result
                // or an exception while reading.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// To insert/update the Employee LTA  master Data
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Save(EmpLTA obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);

                // isSave carries each step's result: deletes pass with 0 or more affected rows,
                // inserts need at least 1, and -1 from Delete stops the chain.
                int isSave = 0;

                // Every delete and insert below runs through ExecTrans inside this transaction,
                // which is committed or rolled back at the end.
                objDB.BeginTrans();

                // Delete existing entries for the selected years
                obj.ExmpYear = obj.ExmpYear1;
                // Delete reads the year from obj.ExmpYear, so Save sets that field before each
                // call, and after all four calls it holds ExmpYear4. Delete also assigns a new sb,
                // which the insert below clears and reuses.
                isSave = Delete(obj, ref mCmd1);

                if (isSave >= 0)
                {
                    obj.ExmpYear = obj.ExmpYear2;
                    isSave = Delete(obj, ref mCmd1);
                }

                if (isSave >= 0)
                {
                    obj.ExmpYear = obj.ExmpYear3;
                    isSave = Delete(obj, ref mCmd1);
                }

                if (isSave >= 0)
                {
                    obj.ExmpYear = obj.ExmpYear4;
                    isSave = Delete(obj, ref mCmd1);
                }




                // insert all rows only if the deletes were successful
                if (isSave >= 0)
                {


                    //Query to insert the Employee LTA  master  data 
                    sb.Clear();
                    // One parameterized insert is prepared once and run up to four times, with
                    // only the parameter values changed.
                    sb.Append(" Insert into EmpLTA( ");
                    sb.Append(" ExmpYear, Exempted, Col_code, Emp_Code ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ?  ) ");

                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();

                    //Parameter to  insert the   ExmpYear
                    mCmd1.Parameters.Add("@ExmpYear", OleDbType.Integer);
                    //Parameter to  insert the   Exempted
                    mCmd1.Parameters.Add("@Exempted", OleDbType.VarChar);
                    //Parameter to  insert the   Col_code
                    mCmd1.Parameters.Add("@Col_code", OleDbType.VarChar);
                    //Parameter to  insert the   Emp_Code
                    mCmd1.Parameters.Add("@Emp_Code", OleDbType.Integer);



                    mCmd1.Parameters["@ExmpYear"].Value = obj.ExmpYear1;
                    mCmd1.Parameters["@Exempted"].Value = obj.ExemptedYear1;
                    mCmd1.Parameters["@Col_code"].Value = obj.Col_code;
                    mCmd1.Parameters["@Emp_Code"].Value = obj.objEmployee.emp_code;


                    isSave = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                    // Each later insert runs only if the previous one affected at least one row.
                    if (isSave >= 1)
                    {
                        mCmd1.Parameters["@ExmpYear"].Value = obj.ExmpYear2;
                        mCmd1.Parameters["@Exempted"].Value = obj.ExemptedYear2;
                        mCmd1.Parameters["@Col_code"].Value = obj.Col_code;
                        mCmd1.Parameters["@Emp_Code"].Value = obj.objEmployee.emp_code;
                        isSave = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }

                    if (isSave >= 1)
                    {
                        mCmd1.Parameters["@ExmpYear"].Value = obj.ExmpYear3;
                        mCmd1.Parameters["@Exempted"].Value = obj.ExemptedYear3;
                        mCmd1.Parameters["@Col_code"].Value = obj.Col_code;
                        mCmd1.Parameters["@Emp_Code"].Value = obj.objEmployee.emp_code;
                        isSave = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }

                    if (isSave >= 1)
                    {
                        mCmd1.Parameters["@ExmpYear"].Value = obj.ExmpYear4;
                        mCmd1.Parameters["@Exempted"].Value = obj.ExemptedYear4;
                        mCmd1.Parameters["@Col_code"].Value = obj.Col_code;
                        mCmd1.Parameters["@Emp_Code"].Value = obj.objEmployee.emp_code;
                        isSave = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }
                }



                // Commit only when the last step succeeded; because each step is skipped after a
                // failure, this holds only when all four deletes and all four inserts went
                // through.
                if (isSave >= 1)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }

                // Returns the last insert's affected-row count on success, or 0 or -1 after a
                // rolled-back failure.
                return isSave;
            }
            catch (Exception Err)
            {
                // An exception rolls back the whole transaction and reports -1.
                objDB.RollbackTrans(true);
                Type tp = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Employee LTA  master", Err, tp, ExceptionHandler.ExceptionType.NONQUERY);
                return -1;
            }
        }

        /// <summary>
        /// To delete the Employee LTA  master  Data
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="mCmd1"></param>
        /// <returns></returns>
        public int Delete(EmpLTA obj, ref OleDbCommand mCmd1)
        {
            try
            {
                sb = new StringBuilder();
                // Query used to delete the entry of the employee, year and column
                sb.Append(" Delete from  EmpLTA Where Emp_Code = ?   and  ExmpYear=? AND col_code = ?");

                // Removes the rows for one employee, one year and one salary column; the year
                // comes from obj.ExmpYear, not from the four per-year fields.
                mCmd1.CommandText = sb.ToString();
                // Clears parameters left by the caller, so the three placeholders bind in the
                // order Emp_Code, ExmpYear, Col_code.
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@Emp_Code", OleDbType.Integer).Value = obj.objEmployee.emp_code;

                mCmd1.Parameters.Add("@ExmpYear", OleDbType.Integer).Value = obj.ExmpYear;
                mCmd1.Parameters.Add("@Col_code", OleDbType.VarChar).Value = obj.Col_code;

                // Returns the affected-row count; 0 means there was nothing to delete, and Save
                // still treats that as success.
                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception Err)
            {
                Type tp = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Employee LTA  Master", Err, tp, ExceptionHandler.ExceptionType.NONQUERY);
                // Errors are logged and reported as -1 without a rollback here; Save sees the -1
                // and rolls back its transaction.
                return -1;
            }
        }

        /// <summary>
        /// To fetch  Employee LTA  master  Data of specific emp_code, ExmpYear
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="exmpYear"></param>
        /// <returns></returns>
        public List<EmpLTA> GetItem(int emp_code, int exmpYear)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                obj = null;
                objList = null;
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" Emp_Code,ExmpYear,Exempted,Col_code ");
                sb.Append(" FROM emplta ");
                // 1=1 lets each optional filter be appended with AND. An emp_code or exmpYear of 0
                // or less drops that filter, so with both at 0 every EmpLTA row is returned.
                sb.Append(" WHERE 1=1 ");

                mCmd1.Parameters.Clear();

                if (emp_code > 0)
                {
                    sb.Append(" AND  Emp_Code = ? ");
                    mCmd1.Parameters.Add("@Emp_Code", OleDbType.Integer).Value = emp_code;
                }
                if (exmpYear > 0)
                {
                    sb.Append(" AND  ExmpYear = ? ");
                    mCmd1.Parameters.Add("@exmpYear", OleDbType.Integer).Value = exmpYear;
                }

                //Store the query in the command object
                mCmd1.CommandText = sb.ToString();
                //Execute the query and store the result in data reader object
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Null is returned for no rows as well as for an error.
                        objList = new List<EmpLTA>();
                        //Read from data reader, is there any row, store it in object and go on until all the rows over 
                        while (dr.Read())
                        {
                            obj = new EmpLTA();
                            obj.objEmployee.emp_code = Convert.ToInt32(Conversion.Val(dr["Emp_Code"] + ""));
                            // Each row fills ExmpYear and Exempted, not the four per-year fields
                            // that GetList and Save use.
                            obj.ExmpYear = Convert.ToInt32(Conversion.Val(dr["ExmpYear"] + ""));
                            obj.Col_code = Convert.ToString(dr["Col_code"] + "");
                            obj.Exempted = Convert.ToString(dr["Exempted"] + "");

                            objList.Add(obj);
                        }
                        dr.Close();
                    }
                }
                return objList;
            }
            catch (System.Exception Err)
            {
                System.Type tp = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch EmpLTA Data.", Err, tp, ExceptionHandler.ExceptionType.NONQUERY);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) { dr.Close(); }
                }
            }
        }


        /// <summary>
        /// To check Emp has 3 yrs exempted for carry forward
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="exmpYearBlock"></param>
        /// <param name="col_code"></param>
        /// <param name="checkCount"></param>
        /// <param name="operatorGtEq"></param>
        /// <returns></returns>
        public bool checkIsCarryForwardUsed(int emp_code, string exmpYearBlock, string col_code, int checkCount = 3, bool operatorGtEq = true)
        {
            try
            {
              
                bool isCarryUsed = false;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                obj = null;
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" count(1) as ExemptedCount ");
                sb.Append(" FROM emplta ");
                // Counts only rows with exempted='Y'; the employee, year block and column filters
                // are each optional.
                sb.Append(" WHERE 1=1 and exempted='Y' ");

                mCmd1.Parameters.Clear();

                if (emp_code > 0)
                {
                    sb.Append(" AND  Emp_Code = ? ");
                    mCmd1.Parameters.Add("@Emp_Code", OleDbType.Integer).Value = emp_code;
                }

                if (!string.IsNullOrWhiteSpace(exmpYearBlock))
                {
                    sb.Append(" AND  ExmpYear  between ? and ? ");
                    // The block is split on '-' and each side is bound as text, so "14-17" gives
                    // the bounds "14" and "17"; a block without '-' throws on index [1], and the
                    // method returns false.
                    mCmd1.Parameters.Add("@exmpYear1", OleDbType.VarChar).Value = exmpYearBlock.Split('-')[0];
                    mCmd1.Parameters.Add("@exmpYear2", OleDbType.VarChar).Value = exmpYearBlock.Split('-')[1];
                }

                if (!string.IsNullOrWhiteSpace(col_code))
                {
                    sb.Append(" And Col_code = ? ");
                    mCmd1.Parameters.Add("@Col_code", OleDbType.VarChar).Value = col_code;
                }

                //Store the query in the command object
                mCmd1.CommandText = sb.ToString();
                //Execute the query and store the result in data reader object
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // count(1) with no GROUP BY returns a single row even when nothing matches, so
                    // a count of 0 reaches the comparison below.
                    if (dr.HasRows)
                    {
                        dr.Read();

                        int exemptedCount = Convert.ToInt32(Conversion.Val(dr["ExemptedCount"] + ""));
                        // With operatorGtEq the test is count >= checkCount, otherwise count ==
                        // checkCount. For a checkCount of 3, four exempted rows give true in the
                        // first case and false in the second.
                        if (operatorGtEq)
                        {
                            if (exemptedCount >= checkCount)
                            {
                                isCarryUsed = true;
                            }
                        }
                        else
                        {
                            if (exemptedCount == checkCount)
                            {
                                isCarryUsed = true;
                            }
                        }
                    }
                    dr.Close();
                }
                return isCarryUsed;
            }
            catch (System.Exception Err)
            {
                System.Type tp = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot to validate EmpLTA Data.", Err, tp, ExceptionHandler.ExceptionType.NONQUERY);
                // A failure is logged and reads as carry-forward not used.
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
    }
}
