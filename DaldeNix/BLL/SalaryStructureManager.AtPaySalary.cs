/*
 * Builds the salary grid's data for a month and batch, saves edited grid rows back, and fetches an
 * employee list for CTC. GetAtPaySalaryAndDaysList turns an ordered list of column descriptors
 * into two SQL select-list strings, one of values and one of captions, and passes both to
 * SalaryStructureDB.GetList. While building them it may switch the shared tabName field, and it
 * restores that field when it ends. SaveAtPaySalary does not create objSalaryStructureDB itself;
 * it uses whatever instance the field holds, such as one set by the list methods here. For each
 * grid row it inserts or updates, then records a user log entry through AddLog.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using FarPoint.Mvc.Spread;
using SylaTec;
using SpineDBHelper;
using Newtonsoft.Json;

using DraroTro.BLL;

using DraroTro.BO;
using SpinePayCommon.BO;
using FarPoint.Web.Spread;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        #region Variable Declaration
        #endregion

        #region Constructor

        #endregion

        /// <summary>
        /// Doubles each single quote so the name can sit inside a quoted SQL alias; for example
        /// O'Neil becomes O''Neil. A null name stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
       
        /// <summary>
        /// What each column becomes depends on its position in listColCodeAndNames. Index 2 becomes
        /// the mnth_year literal, index 6 becomes ISNULL(table.col, 'M'), and index 3 and every
        /// index above 6 become a defaulted value. Indexes 0, 1, 4 and 5 are copied as raw column
        /// codes. Both strings start with an empty 'Select' column.
        /// </summary>
        public DataTable GetAtPaySalaryAndDaysList(StandardFilters objStandardFilters, List<DraroTro.BO.Salary.SalaryColumn> listColCodeAndNames, int mnth_year, int batchId, bool DoNotShowProcessedEmp = false, bool IsMultipleStruct = false, bool RequiredEmpPay = false)
        {
            // The finally block restores this value, so a switch to emppay or the Checker table
            // never outlasts the call, even when an exception is thrown.
            string tabNameOriginal = tabName;
            try
            {
                // These fixed positions assume callers always send the columns in the same order;
                // moving a column changes the SQL built for it.
                int iCounterSelect = 2;
                int iCounterMnthYear = 6;
                int iCounterCol_code = 3;
                // The current tabName is kept so the Checker branch can decide which table name to
                // restore. The RequiredEmpPay switch below is undone when this method ends.
                string tabNameTemp = tabName;

                if (RequiredEmpPay)
                {
                    tabName = "emppay";
                }
                
                
                StringBuilder sbColCode = new StringBuilder();
                StringBuilder sbCaption = new StringBuilder();
              

                // With a null list, both builders stay empty and GetList receives two empty select
                // lists.
                if (listColCodeAndNames != null)
                {
                    int iCount = listColCodeAndNames.Count;
                    sbColCode.Append(" '' as 'Select', ");
                    sbCaption.Append(" '' as 'Select', ");

                    for (int i = 0; i < iCount; i++)
                    {
                        // The index 6 test comes first, so that column always gets the 'M'
                        // default, whatever its code is.
                        if (i == iCounterMnthYear)
                        {
                            sbColCode.Append(" ISNULL(");
                            sbColCode.Append(tabName);
                            sbColCode.Append(".");
                            sbColCode.Append(listColCodeAndNames[i].col_code);
                            sbColCode.Append(", 'M') ");

                            sbCaption.Append(" ISNULL(");
                            sbCaption.Append(tabName);
                            sbCaption.Append(".");
                            sbCaption.Append(listColCodeAndNames[i].col_code);
                            sbCaption.Append(", 'M') ");
                        }
                        else if (i == iCounterSelect)
                        {
                            // Every row in the value query shows the requested month-year in this
                            // column, while the caption query shows 0.
                            sbColCode.Append(mnth_year);

                            sbCaption.Append(" 0 ");
                        }
                        else if (i == iCounterCol_code || i > iCounterMnthYear)
                        {
                            // When the structure row has no basic value, the grade's gr_basic is
                            // used, looked up through empinfo.gradeid, with 0 as the final
                            // fallback. The caption list gets a plain 0 through the check after
                            // this block.
                            if (IsMultipleStruct && listColCodeAndNames[i].col_code == "basic")
                            {
                                sbColCode.Append(" ISNULL(");
                                sbColCode.Append(" CASE WHEN ");
                                sbColCode.Append(tabName);
                                sbColCode.Append(".");
                                sbColCode.Append(listColCodeAndNames[i].col_code);
                                sbColCode.Append(" IS NULL THEN ");
                                sbColCode.Append(" (SELECT gr_basic FROM empgrade WHERE GradeId = empinfo.gradeid) ");
                                sbColCode.Append(" ELSE ");
                                sbColCode.Append(tabName);
                                sbColCode.Append(".");
                                sbColCode.Append(listColCodeAndNames[i].col_code);
                                sbColCode.Append(" END ");
                                sbColCode.Append(", 0) ");
                            }
                            else
                            {
                                // The Checker value comes from Emppay_Proposed_Mkr_Ckr with 'N' as
                                // the default, and the same expression goes into the caption list.
                                if(listColCodeAndNames[i].col_code== "Checker")
                                {
                                    tabNameTemp = tabName;
                                    tabName = "Emppay_Proposed_Mkr_Ckr";

                                    sbColCode.Append(" ISNULL(");
                                    sbColCode.Append(tabName);
                                    sbColCode.Append(".");
                                    sbColCode.Append(listColCodeAndNames[i].col_code);

                                    sbColCode.Append(",'N') ");

                                    sbCaption.Append(" ISNULL(");
                                    sbCaption.Append(tabName);
                                    sbCaption.Append(".");
                                    sbCaption.Append(listColCodeAndNames[i].col_code);
                                    sbCaption.Append(", 'N') ");

                                    // Only emppay_proposed is kept. Any other earlier table name
                                    // is replaced by emppay for the columns that follow.
                                    if (tabNameTemp == "emppay_proposed")
                                    {
                                        tabName = "emppay_proposed";
                                    }
                                    else
                                    {
                                        tabName = "emppay";
                                    }
                                }
                                else
                                {
                                    sbColCode.Append(" ISNULL(");
                                    sbColCode.Append(tabName);
                                    sbColCode.Append(".");
                                    sbColCode.Append(listColCodeAndNames[i].col_code);
                                    sbColCode.Append(", 0) ");
                                }
                               
                            }
                            // Checker has already added its own caption expression, so it must not
                            // also get the 0 placeholder.
                            if (listColCodeAndNames[i].col_code != "Checker")
                            {
                                sbCaption.Append(" 0 ");
                            }
                        }
                        else
                        {
                            sbColCode.Append(listColCodeAndNames[i].col_code);
                            sbCaption.Append(listColCodeAndNames[i].col_code);
                        }

                        // The closing quote of this alias is added by the separator step below,
                        // together with the comma.
                        sbColCode.Append(" as '");
                        sbColCode.Append(EscapeSqlLiteral(listColCodeAndNames[i].col_name));
                        
                        sbCaption.Append(" as ");
                        sbCaption.Append("'" + EscapeSqlLiteral(listColCodeAndNames[i].col_name) + "'");

                        // A comma follows every column except the last, so the list never ends
                        // with a trailing comma. For example, with three columns only the third
                        // ends in "' ".
                        if (i != iCount - 1)
                        {
                            sbColCode.Append("', ");
                            sbCaption.Append(" , ");
                        }
                        else
                        {
                            sbColCode.Append("' ");
                            sbCaption.Append(" ");
                        }
                    }
                }

                // This replaces the shared objSalaryStructureDB, and the new instance stays in the
                // field after the method returns, so later calls such as SaveAtPaySalary use it.
                // RequiredEmpPay forces the ActualSal pay type.
                if (RequiredEmpPay)
                {
                    objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.ActualSal, objSpineUserIdentity);
                }
                else
                {
                    objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                }

                // The value list and the caption list are built side by side, with the same
                // aliases in the same order.
                return objSalaryStructureDB.GetList(objStandardFilters, sbColCode.ToString(), mnth_year, batchId, DoNotShowProcessedEmp, sbCaption.ToString(), IsMultipleStruct);
             

            }
            catch (Exception e)
            {
                // Errors are logged and the method returns null, so callers must check for null
                // before using the table.
                Type objClassType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fill spread structure.", e, objClassType, ExceptionHandler.ExceptionType.DataException);
                return null;
            }
            finally
            {
                tabName = tabNameOriginal;
            }
        }

        /// <summary>
        /// Rebuilds objSalaryStructureDB on each call and forwards every filter to it, with a fixed
        /// final argument of "N". On error it logs and returns null.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryStructure> GetList(DraroTro.BO.StandardFilters objStandardFilters, int mEmpCode, int mYear1 = 0, int mYear2 = 0, int batchId = 0, bool isSuplimenDelete = false, string SupType = "", int PaidIn=0)
        {
            try
            {
                // When this flag is set, the DAL is built with the provider and dbType fields as
                // well as the pay type and user identity.
                if (genrateSalaryStructforHRMS)
                {
                    objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(provider, objSalaryPayType, objSpineUserIdentity, dbType);
                }
                else
                {
                    objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                }

                return objSalaryStructureDB.GetList(objStandardFilters, mEmpCode, mYear1, mYear2, batchId, isSuplimenDelete, SupType, PaidIn,"N");
               
            }
            catch (Exception e)
            {
                Type objClassType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch list.", e, objClassType, ExceptionHandler.ExceptionType.DataException);
                return null;
            }
        }

        /// <summary>
        /// Returns true only when UserLogManager.Save returns an empty string.
        /// </summary>
        private bool AddLog(SpinePayCommon.BO.UserLog objUserLog)
        {
            // Stamps the entry with the current user's id and the local time before saving.
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.EntryBy = 0;
            objUserLog.EntryBy = 1;
            SpinePayCommon.BLL.UserLogManager obj = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            
            if (obj.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Grid layout: column 1 holds emp_code, column 2 the grade id, column 5 the employee's
        /// display code, and every column from index 8 on holds a salary head. Each such column's
        /// header tag is the code used to save it. skipCounter is added to, never reset, and a
        /// failed save is only logged, so the method still returns true.
        /// </summary>
        public bool SaveAtPaySalary(FarPoint.Mvc.Spread.FpSpread FpSpread1, int mnth_year, int batchId, List<PaySlipFilter> lstInProgress, ref int skipCounter)
        {
            try
            {
                DraroTro.BLL.EmployeeManager bllEmpMgr = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                for (int i = 0; i < FpSpread1.Rows.Count; i++)
                {
                    SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
                    objUserLog.ModuleId = "Paytime Basket";
                    int rowNo = 0;
                    int emp_code = SpreadFunctions.GetCellValue<int>(FpSpread1, i, 1);
                    int gradeId = SpreadFunctions.GetCellValue<int>(FpSpread1, i, 2);
                    string emp_t_Code = SpreadFunctions.GetCellValue<string>(FpSpread1, i, 5);
                    string col_code = "";
                    double val = 0;

                    // A row whose employee and month are already in progress is left untouched and
                    // counted as skipped.
                    if (lstInProgress != null && lstInProgress.Count > 0)
                    {
                        if (lstInProgress.Exists(x => x.EmpCode == emp_code && x.MnthYr == mnth_year))
                        {
                            skipCounter = skipCounter + 1;
                            continue;
                        }
                    }

                   
                    // Whether a record already exists for the employee and month decides between a
                    // full insert and a column-wise update.
                    if (objSalaryStructureDB.CheckIfExists(emp_code, mnth_year, 0) == false)
                    {
                        DraroTro.BO.Salary.SalaryStructure objSalaryStructure = new DraroTro.BO.Salary.SalaryStructure();
                        for (int j = 8; j < FpSpread1.Columns.Count; j++)
                        {
                            col_code = SpreadFunctions.GetColumnHeaderTag(FpSpread1, j);
                            val = SpreadFunctions.GetCellValue<double>(FpSpread1, i, j);
                            // Each header tag must name a public SalaryStructure property that
                            // accepts a double. If GetProperty finds no match it returns null, and
                            // the call then throws into the catch, which stops the rows that
                            // follow.
                            objSalaryStructure.GetType().GetProperty(col_code).SetValue(objSalaryStructure, val);
                        }

                        objSalaryStructure.objEmployee = bllEmpMgr.GetItem(emp_code);
                        objSalaryStructure.mnth_year = mnth_year;
                        objSalaryStructure.mnth = CommonFunctions.GetMnthFromMnthYear(mnth_year);
                        objSalaryStructure.year = CommonFunctions.GetYearFromMnthYear(mnth_year);
                        objSalaryStructure.objGrade.GradeId = gradeId;
                        objSalaryStructure.month_daily = "M";
                        

                        // Save's row count decides which log text is written. Both outcomes use
                        // ActionId 1.
                        rowNo = objSalaryStructureDB.Save(objSalaryStructure);
                        if (rowNo > 0)
                        {
                            objUserLog.ActionId = 1;
                            objUserLog.Remarks = $"{objUserLog.ModuleId} Row Generated for Emp Code : {emp_t_Code} and Month Year : {mnth_year}";
                            AddLog(objUserLog);

                        }
                        else
                        {
                            objUserLog.ActionId = 1;
                            objUserLog.Remarks = $"{objUserLog.ModuleId} failed to Generate for Emp Code : {emp_t_Code} and Month Year : {mnth_year}";
                            AddLog(objUserLog);
                        }
                    }
                    else
                    {
                        // Dictionary.Add throws on a repeated key, so two columns with the same
                        // header tag end the loop through the catch.
                        Dictionary<string, object> dictColumnValues = new Dictionary<string, object>();
                        for (int j = 8; j < FpSpread1.Columns.Count; j++)
                        {
                            col_code = SpreadFunctions.GetColumnHeaderTag(FpSpread1, j);
                            val = SpreadFunctions.GetCellValue<double>(FpSpread1, i, j);
                            dictColumnValues.Add(col_code, val);
                        }

                        // Only the heads collected from the grid are sent; the other arguments are
                        // fixed at an empty string and zeros.
                        rowNo = objSalaryStructureDB.Save(dictColumnValues, mnth_year, emp_code, "", 0, 0);
                        if (rowNo > 0)
                        {
                            // A successful update is logged with ActionId 2, while a failed update
                            // uses 1.
                            objUserLog.ActionId = 2;
                            objUserLog.Remarks = $"{objUserLog.ModuleId} updated for Emp Code : {emp_t_Code} and Month Year : {mnth_year}";
                            AddLog(objUserLog);
                        }
                        else
                        {
                            objUserLog.ActionId = 1;
                            objUserLog.Remarks = $"{objUserLog.ModuleId} failed to update row for Emp Code : {emp_t_Code} and Month Year : {mnth_year}";
                            AddLog(objUserLog);

                        }
                    }

                    

                }
                // Example: with 5 rows, skipCounter starting at 0 and every row in progress,
                // skipCounter reaches 5, which equals the row count, so the method returns false.
                // Any other mix returns true.
                if (FpSpread1.Rows.Count == skipCounter)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Type objClassType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save At Pay Salary.", e, objClassType, ExceptionHandler.ExceptionType.DataException);
                // On error the shared ErrorMsg field is set to the save-error resource text and
                // the method returns false.
                ErrorMsg = SylaTec.Properties.Resources.FileSaveError;
                return false; 
            }
        }

        /// <summary>
        /// Asks the report writer for each employee's emp_code, emp_t_code, emp_name and Email,
        /// using the caller's filters. On error it logs, sets ErrorMsg and returns null.
        /// </summary>
        public DataTable GetCTCEmployeeList(StandardFilters objStandardFilters, ref string errMsg)
        {
            try
            {
                DraroTro.BLL.EmployeeReportWriterManager objEmpMgr = null;
                FilterAndFields objFilterAndFields = null;
                DataTable dtResult = null;
                List<PageField> lstParam = null;

                lstParam = new List<PageField>();
                lstParam.Add(new PageField { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                lstParam.Add(new PageField { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code" });
                lstParam.Add(new PageField { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name" });
                
                lstParam.Add(new PageField { TabName = "empinfo", FieldName = "Email", DefaultCaption = "Email", FieldCaption = "Email" });

                // For a chosen month with BasedOnMasterActual set, emppayhis.emp_code is also
                // requested. The flag is cleared before the filters go to the report writer.
                if (objStandardFilters.StdMonthYear > 0 && objStandardFilters.BasedOnMasterActual)
                {
                    lstParam.Add(new PageField { TabName = "emppayhis", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                    objStandardFilters.BasedOnMasterActual = false;
                }
                objFilterAndFields = new FilterAndFields();
                objFilterAndFields.PageFieldList = lstParam;
                objFilterAndFields.Filters = objStandardFilters;
                objEmpMgr = new DraroTro.BLL.EmployeeReportWriterManager(objSpineUserIdentity);

                // GetDataForReport receives the field list and the filters together in one
                // FilterAndFields object.
                dtResult = objEmpMgr.GetDataForReport(objFilterAndFields);

                return dtResult;

            }
            catch (Exception e)
            {
                Type objClassType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while fetching Employee list for CTC", e, objClassType, ExceptionHandler.ExceptionType.DataException);
                ErrorMsg = SylaTec.Properties.Resources.FileSaveError;
                return null;
            }
        }
    }
}
