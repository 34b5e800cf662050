/*
 * Builds month-to-month payroll reconciliation tables from report writer data for one company.
 * Each public method fetches rows through ReportWriterDB. When rows come back, it drops the paidin
 * column, inserts eight descriptive columns at the front and fills employee details from the
 * dtEmployee table passed in, matching on emp_code, which it then removes. GetCurrentEmployee runs
 * two single-month queries and subtracts from-month figures from to-month figures for employees
 * found in both months. GetLeftEmployee adds a filter for employees paid in the from month but not
 * in the to month, and GetNewJoinEmployee queries the whole range. The methods share the instance
 * fields sb and dtTemp, which each call replaces, and on any exception each method logs it and
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using SpinePayCommon.BO;
using SylaTec;
using SpineDBHelper;
using PelriZa;
using System.Data.SqlClient;
using DaldeNix.DAL.ReportWriter;
using Microsoft.VisualBasic;


namespace DaldeNix.DAL
{
    /// <summary>
    /// Each instance is bound to the company code given to the constructor and holds one database
    /// handle and one ReportWriterDB for that company.
    /// </summary>
    public class ReconciliationDB
    {  
        private const string MYNAMESPACE = "";
        private StringBuilder sb = null;
        private PelriZa.Interface.IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        string mCompanyCode = "";
        string mProvider = "";
        int mGDatabaseType = 0;
        private DbDataReader dr = null;
        private DataTable dtTemp = null;
        /// <summary>
        /// These positions hold only after the eight inserts below, each moved to position 0:
        /// ColHead 0, ColDefination 1, Emp_name 2, Employee Code 3, Branch 4, do_left 5, do_join 6,
        /// EmpStatus 7. That leaves the first report column at 8.
        /// </summary>
        int ColFirstNumeric = 8;
        //index of empstatus row
        int indexEmpStatus = 7;
        //index of branch row
        int indexBranch = 4;
        //index of employee code row
        int indexEmpTcode = 3;
        /// <summary>
        /// GetCurrentEmployee writes the scratch row by these indexes, so reordering or adding an
        /// inserted column means updating these numbers too.
        /// </summary>
        int indexDoLeft = 5;
        int indexDoJoin = 6;
        int indexEmpName = 2;
        int emp_code = 0;
        string ErrorMsg = string.Empty;
        ReportWriterDB objReportWriterDB = null;

        /// <summary>
        /// mCompanyCode must name an entry in the connectionStrings configuration section. For a
        /// missing entry the indexer returns null, and the next line throws NullReferenceException.
        /// </summary>
        public ReconciliationDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;

            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The entry's ProviderName decides the database type handed to the factory, so both
            // the string and the type come from the same configuration entry.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // The factory receives the EncodeData form of the connection string, not the raw value
            // read above.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            // Every report query in the methods below goes through this ReportWriterDB, built for
            // the same company code.
            objReportWriterDB = new ReportWriterDB(mCompanyCode);
        }

        /// <summary>
        /// Access all employees from dtEmployee datatable whose 
        /// Emp_Code matches with records present in both FromMonth and ToMonth DaysSal.
        /// </summary>
        /// <param name="dtEmployee">All employee datatble</param>
        /// <param name="objFilterAndFields"></param>
        /// <returns>DataTable containing the differences between ToMonth and FromMonth for each employee</returns>
        public DataTable GetCurrentEmployee(DataTable dtEmployee, FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                dtTemp = new DataTable();
                ErrorMsg = string.Empty;
                // A separate FilterAndFields lets the month bounds change per query while the
                // field list, filters and extra condition are taken over by assignment.
                var objPrevMnthFields = new FilterAndFields();

                objPrevMnthFields.PageFieldList = objFilterAndFields.PageFieldList;
                objPrevMnthFields.Filters = objFilterAndFields.Filters;
                objPrevMnthFields.ExtraFilterCondition = objFilterAndFields.ExtraFilterCondition;

                objPrevMnthFields.ReportFilters.fromMnth_year = objFilterAndFields.ReportFilters.fromMnth_year;
                // Both bounds are set to the from month, so this first query covers that single
                // month.
                objPrevMnthFields.ReportFilters.toMnth_year = objFilterAndFields.ReportFilters.fromMnth_year;

                DataTable prevMonthData = objReportWriterDB.GetReportWriterData(objPrevMnthFields, objSpineUserIdentity, ref ErrorMsg, false,false);

                // The same object is reused for the second query, now bounded to the to month
                // alone. ErrorMsg is passed by ref to both calls.
                objPrevMnthFields.ReportFilters.fromMnth_year = objFilterAndFields.ReportFilters.toMnth_year;
                objPrevMnthFields.ReportFilters.toMnth_year = objFilterAndFields.ReportFilters.toMnth_year;
                DataTable currMonthData = objReportWriterDB.GetReportWriterData(objPrevMnthFields, objSpineUserIdentity, ref ErrorMsg, false,false);
                // Both months need rows. Otherwise the method returns dtTemp as just created:
                // empty and without columns.
                if ((currMonthData != null && currMonthData.Rows.Count > 0) && (prevMonthData != null && prevMonthData.Rows.Count > 0))
                {

                    // DataColumnCollection.Remove throws ArgumentException when the column is
                    // absent, so both results must carry paidin. Removing it from both keeps their
                    // column positions aligned for the position-based subtraction below.
                    currMonthData.Columns.Remove("paidin");
                    prevMonthData.Columns.Remove("paidin");
                    DataTable resultTable = new DataTable();

                    // Clone copies only the schema, so the result starts with the report columns,
                    // emp_code included, and no rows.
                    resultTable = currMonthData.Clone();
                    
                    #region "This code is for adding column at runtime"
                    //EmpStatus
                    DataColumn Col3 = resultTable.Columns.Add("EmpStatus");
                    // Each added column is moved to position 0, so the last one added ends up
                    // first. The final order is the one the index fields assume.
                    Col3.SetOrdinal(0);
                    //do_join
                    DataColumn Col0 = resultTable.Columns.Add("do_join");
                    Col0.SetOrdinal(0);
                    //do_left
                    DataColumn Col1 = resultTable.Columns.Add("do_left");
                    Col1.SetOrdinal(0);
                    //Branch
                    DataColumn Col6 = resultTable.Columns.Add("Branch");
                    Col6.SetOrdinal(0);
                    //Employye Code: add column tcode
                    DataColumn Col4 = resultTable.Columns.Add("Employee Code");
                    Col4.SetOrdinal(0);
                    //Employye Name
                    DataColumn Col5 = resultTable.Columns.Add("Emp_name");
                    Col5.SetOrdinal(0);
                    DataColumn Col7 = resultTable.Columns.Add("ColDefination");
                    Col7.SetOrdinal(0);
                    DataColumn Col8 = resultTable.Columns.Add("ColHead");
                    Col8.SetOrdinal(0);
                    #endregion
                    // One scratch row is reused for every employee. Rows.Add with its ItemArray
                    // creates a new row from the current values each time.
                    DataRow nrDataRow = resultTable.NewRow();
                    DataRow nrPrevDataRow = null;
                    DataRow nrCurrDataRow = null;
                    var strHeader = string.Empty;

                    // Convert.ToInt32 throws on DBNull, so every emp_code must be numeric. The
                    // catch turns such a failure into a null result.
                    var lstPrevMnthEmpcode=prevMonthData.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).ToList();
                    var lstCurrMnthEmpcode = currMonthData.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).ToList();

                    // Keeps from-month codes that also appear in the to month, in from-month
                    // order. Example: from {101, 102, 103} and to {102, 103, 104} give {102, 103}.
                    // A code repeated in prevMonthData yields repeated result rows.
                    var lstNewEmployees = lstPrevMnthEmpcode != null ? lstPrevMnthEmpcode.Where(x => lstCurrMnthEmpcode.Any(y => y.Equals(x))).ToList() : null;


                    if (lstNewEmployees != null)
                    {
                        foreach (var emp_code in lstNewEmployees)
                        {
                            nrPrevDataRow = prevMonthData.NewRow();
                            nrCurrDataRow = currMonthData.NewRow();
                            // FirstOrDefault takes the first matching row, so further rows with
                            // the same emp_code play no part in the subtraction.
                            nrPrevDataRow = prevMonthData.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).FirstOrDefault();
                            nrCurrDataRow = currMonthData.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).FirstOrDefault();
                            // Each detail is a linear scan of dtEmployee. For an emp_code missing
                            // there, FirstOrDefault yields null, which Convert.ToString turns into
                            // an empty string.
                            nrDataRow[indexEmpName] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).Select(y => y["emp_name"]).FirstOrDefault());
                            nrDataRow[indexEmpTcode] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).Select(y => y["emp_t_code"]).FirstOrDefault());
                            nrDataRow[indexBranch] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).Select(y => y["branch"]).FirstOrDefault());
                            nrDataRow[indexDoJoin] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).Select(y => y["do_join"]).FirstOrDefault());
                            nrDataRow[indexDoLeft] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(emp_code)).Select(y => y["do_left"]).FirstOrDefault());
                            // EmpStatus is set to an empty string for every row here.
                            nrDataRow[indexEmpStatus] = "";
                            if (nrPrevDataRow != null && nrCurrDataRow != null)
                            {
                                // Columns are walked by position in currMonthData, and the
                                // previous row is read at the same position. This relies on both
                                // queries returning the same column layout; the result row, by
                                // contrast, is written by name.
                                for (int i = 0; i < currMonthData.Columns.Count; i++)
                                {
                                    var colName = currMonthData.Columns[i].ColumnName;
                                    if (colName.ToLower() != "emp_code")
                                    {
                                        nrDataRow[colName] = Conversion.Val(Convert.ToDouble(nrCurrDataRow[i]) - Convert.ToDouble(nrPrevDataRow[i]));
                                    }
                                }
                            }
                            resultTable.Rows.Add(nrDataRow.ItemArray);
                        }
                    }
                    // emp_code served only as the matching key and was skipped when filling the
                    // row, so it is dropped from the output.
                    resultTable.Columns.Remove("emp_code");
                    
                    // Merging into the empty dtTemp brings over resultTable's schema and rows, and
                    // dtTemp is what the method returns.
                    dtTemp.Merge(resultTable);
                }
                return dtTemp;
            }
            catch (Exception ex)
            {
                // Any failure is logged as a DAL exception and null is returned. Callers must
                // treat null as a failure, distinct from an empty table.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch record of reconciliation master", ex, objType, ExceptionHandler.ExceptionType.DAL);
                return null;
            }
            finally
            {
                // dr is an instance field, so this closes any reader still open on this object,
                // whichever call left it open.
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
        /// Access Employees present in Days_Sal for FromMonth but not for ToMonth
        /// </summary>
        /// <param name="dtEmployee">Left employees datatble</param>
        /// <param name="objFilterAndFields"></param>
        /// <returns>DataTable containing records of Left Employees</returns>
        public DataTable GetLeftEmployee(DataTable dtEmployee, FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                dtTemp = new DataTable();
                var objPrevMnthFields = new FilterAndFields();
                ErrorMsg = string.Empty;

                objPrevMnthFields.PageFieldList = objFilterAndFields.PageFieldList;
                objPrevMnthFields.Filters = objFilterAndFields.Filters;
                objPrevMnthFields.ExtraFilterCondition = objFilterAndFields.ExtraFilterCondition;
                objPrevMnthFields.ReportFilters.fromMnth_year = objFilterAndFields.ReportFilters.fromMnth_year;
                // Unlike GetCurrentEmployee, this uses one query over the whole from-to range, and
                // the condition added below narrows it.
                objPrevMnthFields.ReportFilters.toMnth_year = objFilterAndFields.ReportFilters.toMnth_year;



                // The fragment begins with AND so it extends whatever condition is already
                // present. Its two ? placeholders are positional: paidin first, then the
                // subquery's paidin.
                sb.Append(" AND Dayssal.paidin=? AND ");
                sb.Append(" DaysSal.emp_code not in (select emp_code from Dayssal where DaysSal.paidin=?) ");




                // Appending with += keeps any condition text already held by ExtraFilterCondition
                // in front of the new fragment.
                objPrevMnthFields.ExtraFilterCondition.FilterCondition += sb.ToString();
                // A new dictionary replaces any earlier parameters. PrevMonth, the from month, is
                // added before CurrMonth, the to month, matching the order of the two
                // placeholders.
                objPrevMnthFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();
                ((Dictionary<string, object>)objPrevMnthFields.ExtraFilterCondition.fieldParameters).Add("PrevMonth", objPrevMnthFields.ReportFilters.fromMnth_year);
                ((Dictionary<string, object>)objPrevMnthFields.ExtraFilterCondition.fieldParameters).Add("CurrMonth", objPrevMnthFields.ReportFilters.toMnth_year);

                dtTemp = objReportWriterDB.GetReportWriterData(objPrevMnthFields,objSpineUserIdentity,ref ErrorMsg, false, false );
                // A null or empty result is returned as it is, without the extra columns.
                if (dtTemp != null && dtTemp.Rows.Count > 0)
                {
                    // paidin must be present, since Remove throws when it is absent.
                    dtTemp.Columns.Remove("paidin");
                    #region "This code is for adding column at runtime"
                    //EmpStatus
                    DataColumn Col3 = dtTemp.Columns.Add("EmpStatus");
                    Col3.SetOrdinal(0);
                    //do_join
                    DataColumn Col0 = dtTemp.Columns.Add("do_join");
                    Col0.SetOrdinal(0);
                    //do_left
                    DataColumn Col1 = dtTemp.Columns.Add("do_left");
                    Col1.SetOrdinal(0);
                    //Branch
                    DataColumn Col6 = dtTemp.Columns.Add("Branch");
                    Col6.SetOrdinal(0);
                    //emp code: add column tcode
                    DataColumn Col4 = dtTemp.Columns.Add("Employee Code");
                    Col4.SetOrdinal(0);
                    //Emp name
                    DataColumn Col5 = dtTemp.Columns.Add("Emp_name");
                    Col5.SetOrdinal(0);
                    DataColumn Col7 = dtTemp.Columns.Add("ColDefination");
                    Col7.SetOrdinal(0);
                    DataColumn Col8 = dtTemp.Columns.Add("ColHead");
                    Col8.SetOrdinal(0);
                    #endregion
                    // Fills the inserted columns by name, using each row's own emp_code to look up
                    // dtEmployee. An employee missing from dtEmployee gets empty strings, and
                    // EmpStatus is left unset.
                    for (int i = 0; i < dtTemp.Rows.Count; i++)
                    {
                        dtTemp.Rows[i]["Emp_name"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["emp_name"]).FirstOrDefault());
                        dtTemp.Rows[i]["Employee Code"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["emp_t_code"]).FirstOrDefault());
                        dtTemp.Rows[i]["Branch"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["branch"]).FirstOrDefault());

                        dtTemp.Rows[i]["do_join"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["do_join"]).FirstOrDefault());
                        dtTemp.Rows[i]["do_left"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["do_left"]).FirstOrDefault());
                        
                    }
                    // emp_code is removed only after the loop, because every lookup inside it
                    // reads that column.
                    dtTemp.Columns.Remove("emp_code");
                }
                return dtTemp;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // Failures are logged and null is returned, so callers must separate null from an
                // empty table.
                ExceptionHandler.ExceptionLog("Can not fetch record for left employees of reconciliation master", ex, objType, ExceptionHandler.ExceptionType.DAL);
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
        /// Access employees from the report data for the FromMonth to ToMonth range
        /// </summary>
        /// <param name="dtEmployee">All employee datatble</param>
        /// <param name="objFilterAndFields"></param>
        /// <returns>DataTable containing records of New Employees</returns>
        public DataTable GetNewJoinEmployee(DataTable dtEmployee, FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);

                // sb is created empty here, and nothing is appended to it in this method.
                sb = new StringBuilder();
                dtTemp = new DataTable();
                var objCurrMnthFields = new FilterAndFields();


                objCurrMnthFields.PageFieldList = objFilterAndFields.PageFieldList;
                objCurrMnthFields.Filters = objFilterAndFields.Filters;
                objCurrMnthFields.ExtraFilterCondition = objFilterAndFields.ExtraFilterCondition;
                objCurrMnthFields.ReportFilters.fromMnth_year = objFilterAndFields.ReportFilters.fromMnth_year;
                // The query spans the from month through the to month, with no extra narrowing
                // condition added.
                objCurrMnthFields.ReportFilters.toMnth_year = objFilterAndFields.ReportFilters.toMnth_year;


                // Because sb is empty, this leaves the condition text exactly as the caller
                // supplied it.
                objCurrMnthFields.ExtraFilterCondition.FilterCondition += sb.ToString();
                // The parameters dictionary is still replaced, dropping any entries it held
                // before. It gets CurrMonth, the to month, then PrevMonth, the from month.
                objCurrMnthFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();
                ((Dictionary<string, object>)objCurrMnthFields.ExtraFilterCondition.fieldParameters).Add("CurrMonth", objCurrMnthFields.ReportFilters.toMnth_year);
                ((Dictionary<string, object>)objCurrMnthFields.ExtraFilterCondition.fieldParameters).Add("PrevMonth", objCurrMnthFields.ReportFilters.fromMnth_year);

                dtTemp = objReportWriterDB.GetReportWriterData(objCurrMnthFields, objSpineUserIdentity, ref ErrorMsg, false, false);


                // Null or empty results skip the column work and are returned unchanged.
                if (dtTemp != null && dtTemp.Rows.Count > 0)
                {
                    // As in the other methods, the report data must contain paidin, or Remove
                    // throws and the catch returns null.
                    dtTemp.Columns.Remove("paidin");

                    #region "This code is for adding column at runtime"
                    //EmpStatus
                    DataColumn Col3 = dtTemp.Columns.Add("EmpStatus");
                    Col3.SetOrdinal(0);
                    //do_join
                    DataColumn Col0 = dtTemp.Columns.Add("do_join");
                    Col0.SetOrdinal(0);
                    //do_left
                    DataColumn Col1 = dtTemp.Columns.Add("do_left");
                    Col1.SetOrdinal(0);
                    //Branch
                    DataColumn Col6 = dtTemp.Columns.Add("Branch");
                    Col6.SetOrdinal(0);
                    //emp code: add column tcode
                    DataColumn Col4 = dtTemp.Columns.Add("Employee Code");
                    Col4.SetOrdinal(0);
                    //Emp name
                    DataColumn Col5 = dtTemp.Columns.Add("Emp_name");
                    Col5.SetOrdinal(0);
                    DataColumn Col7 = dtTemp.Columns.Add("ColDefination");
                    Col7.SetOrdinal(0);
                    DataColumn Col8 = dtTemp.Columns.Add("ColHead");
                    Col8.SetOrdinal(0);
                    #endregion
                    // Each row's details come from dtEmployee by emp_code. Missing employees get
                    // empty strings, and EmpStatus stays unset.
                    for (int i = 0; i < dtTemp.Rows.Count; i++)
                    {
                        dtTemp.Rows[i]["Emp_name"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["emp_name"]).FirstOrDefault());
                        dtTemp.Rows[i]["Employee Code"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["emp_t_code"]).FirstOrDefault());

                        dtTemp.Rows[i]["Branch"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["branch"]).FirstOrDefault());

                        dtTemp.Rows[i]["do_join"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["do_join"]).FirstOrDefault());
                        dtTemp.Rows[i]["do_left"] = Convert.ToString(dtEmployee.AsEnumerable().Where(x => Convert.ToInt32((x["emp_code"])) == Convert.ToInt32(dtTemp.Rows[i]["emp_code"])).Select(y => y["do_left"]).FirstOrDefault());
                       
                    }
                    // emp_code is dropped once the lookups that need it are done.
                    dtTemp.Columns.Remove("emp_code");
                }
                return dtTemp;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                // Failures here are logged and null is returned, as in the other methods.
                ExceptionHandler.ExceptionLog("Can not fetch record for left employees of reconciliation master", ex, objType, ExceptionHandler.ExceptionType.DAL);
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
