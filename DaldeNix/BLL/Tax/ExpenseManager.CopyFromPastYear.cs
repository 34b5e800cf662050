/*
 * Copies last financial year's expense and investment entries into the selected year for a chosen
 * set of employees, and supplies the helpers around that copy. GetEmployeeList builds the employee
 * list that SaveCopyFromPastFY takes as input. SaveCopyFromPastFY then finds which of those
 * employees have entries in the year before, optionally drops those who already have a Form16 for
 * the selected year, and saves the copies. It writes one user-log entry per copied employee
 * through AddLog and writes every problem into an error log file. The class fields mCompanyCode,
 * objSpineUserIdentity, objExpensesDB and MYNAMESPACE are shared by all methods. Most public
 * methods catch every exception, log it under MYNAMESPACE, and return null or false instead of
 * throwing.
 */
namespace DaldeNix.BLL.Tax
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Data;
    using DraroTro.BO.Tax;
    using DaldeNix.DAL.Tax;
    using SylaTec;
    using DraroTro.BO;
    using DraroTro.BLL;
    using DraroTro.DAL;
    using SpinePayCommon.BO;
    using SpinePayCommon.DAL;
    using SpinePayCommon.BLL;
    using System.Linq;

    public partial class ExpenseManager
    {
        /// <summary>
        /// Get EmployeeList from SpineMasters
        /// </summary>
        /// <returns>List</returns>
        public List<SpinePayCommon.BO.PaySlipFilter> GetEmployeeList(StandardFilters objStandardFilters, DateTime FromDate,DateTime ToDate)
        {
            // Any exception is logged here and null is returned, so a caller gets null both on
            // failure and when no employee matches the filters.
            try
            {
                // This stays null unless at least one row comes back, so callers must test for
                // null rather than an empty list.
                List<SpinePayCommon.BO.PaySlipFilter> lstEmp = null;
                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters = objStandardFilters;

                // The loop below reads columns by position 0 to 3 and relies on them matching
                // emp_code, emp_t_code, emp_name and Email in this order; adding or reordering
                // fields here shifts those indexes.
                objFilterAndFields.PageFieldList.Add(new SpinePayCommon.BO.PageField { FieldName = "emp_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new SpinePayCommon.BO.PageField { FieldName = "emp_t_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new SpinePayCommon.BO.PageField { FieldName = "emp_name", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new SpinePayCommon.BO.PageField { FieldName = "Email", TabName = "empinfo" });

                DataTable dt = new DataTable();
                EmployeeDB objEmployeeDB = new EmployeeDB(this.mCompanyCode, this.objSpineUserIdentity,objStandardFilters);
                dt = objEmployeeDB.GetList(objFilterAndFields, 0);                
                DataRow[] empAll = dt.AsEnumerable().ToArray();
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstEmp = new List<SpinePayCommon.BO.PaySlipFilter>();
                    SpinePayCommon.BO.PaySlipFilter objPaySlipFilter = null;
                    foreach (DataRow row in empAll)
                    {
                        objPaySlipFilter = new SpinePayCommon.BO.PaySlipFilter();
                        // A non-numeric emp_code makes Convert.ToInt32 throw, which sends the
                        // whole call to the catch block and returns null.
                        objPaySlipFilter.EmpCode = Convert.ToInt32(row.ItemArray[0]);
                        objPaySlipFilter.EmpTCode = Convert.ToString(row.ItemArray[1]);
                        objPaySlipFilter.EmpName = Convert.ToString(row.ItemArray[2]);
                        objPaySlipFilter.Email = Convert.ToString(row.ItemArray[3]);
                        lstEmp.Add(objPaySlipFilter);
                    }                                        
                }
                return lstEmp;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not get Employee list of Form12BB master.", ex, thisType, ExceptionHandler.ExceptionType.BusinessError);
                return null;
            }
        }

        /// <summary>
        /// Get EmployeeDetail from SpineMasters
        /// </summary>
        /// <returns>DraroTro.BO.Employee</returns>
        private DraroTro.BO.Employee GetEmployeeDetail(int emp_code)
        {
            // A new EmployeeManager is created on every call, using the current user identity.
            DraroTro.BLL.EmployeeManager objEmployeeManager = new EmployeeManager(this.objSpineUserIdentity);
            return objEmployeeManager.GetEmpMasterItem(emp_code);
        }

        /// <summary>
        /// Save records into User log master
        /// </summary>
        /// <returns>bool</returns>
        private bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, string pRemark, bool IsDocumentSubmit = false)
        {
            SpinePayCommon.BO.UserLog objLog = new SpinePayCommon.BO.UserLog();
            SpinePayCommon.BLL.UserLogManager objLogManager = new UserLogManager(this.objSpineUserIdentity);
            SpinePayCommon.BLL.UserPageManager objUserPageManager = new UserPageManager(this.objSpineUserIdentity);
            objLog.UserId = this.objSpineUserIdentity.UserId;
            // The module id comes from the "expenses" page header and is also used as the prefix
            // of every remark built below.
            objLog.ModuleId = objUserPageManager.GetPageHeader("expenses");
            objLog.EntryTime = DateTime.Now;
            objLog.ActionId = (byte)pAction;

            // AddNew and AddFromSalary share the same "new record added" wording; any mode not
            // listed below leaves Remarks unset but is still saved.
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.AddNew || pAction == SpinePayCommon.BO.UserLog.UserLogMode.AddFromSalary)
            {
                objLog.Remarks = objLog.ModuleId + " new record added : " + pRemark;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit && !IsDocumentSubmit)
            {
                objLog.Remarks = objLog.ModuleId + " record edited : " + pRemark;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Edit && IsDocumentSubmit)
            {
                // When a document is submitted, the remark is written as is, with no "edited"
                // wording, so the caller supplies the full text.
                objLog.Remarks = objLog.ModuleId + " " + pRemark;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
            {
                objLog.Remarks = objLog.ModuleId + " record deleted : " + pRemark;
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.UploadExcelSheet)
            {
                objLog.Remarks = objLog.ModuleId + " " + pRemark;
            }

            // Save signals success by returning an empty string; any other text counts as failure
            // and makes AddLog return false.
            if (objLogManager.Save(objLog) == string.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check Form 16 is already download or not.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsForm16Generated(int emp_code,DateTime dt, int ForYear =0)
        {
            try
            {
                Form16Manager objF16Manager = new Form16Manager(this.objSpineUserIdentity);
                // When ForYear is 0, it is taken from the first four characters of the
                // financial-year string for dt, which is the starting year.
                if (ForYear == 0)
                {
                    ForYear = Convert.ToInt32(SylaTec.CommonFunctions.GetFinancialYear(dt).Substring(0,4));
                }

                var sit = objF16Manager.GetItem(emp_code, ForYear);
                
                // Any stored Form16 item for the employee and year counts as generated; an
                // exception returns false, so it cannot be told apart from "not generated".
                return sit == null ? false : true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get EmpCodeList from SpineMasters
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetEmpCodeList(string empCodes, DateTime FromDate, DateTime ToDate)
        {
            try
            {
                DataTable dt = new DataTable();
                // Unlike the lookup in SaveCopyFromPastFY, this passes an empty type filter and an
                // extra true flag to the data layer.
                dt = this.objExpensesDB.GetEmpCodeList(empCodes, FromDate, ToDate, "", true);                
                return dt;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not get Employee list of Expense master.", ex, thisType, ExceptionHandler.ExceptionType.BusinessError);
                return null;
            }
        }

        /// <summary>
        /// Save records into expense master
        /// </summary>
        /// <returns>bool</returns>
        public bool SaveCopyFromPastFY(List<SpinePayCommon.BO.PaySlipFilter> lstPaySlipFilter, DateTime FromDate, DateTime ToDate, string filePath, string ErrorLogfileName, ref string errMsg, ref string WarnMsg, string typeCode = "")
        {
            // The save call is the only thing that sets this to true, and a non-empty sbLog forces
            // it back to false at the end.
            bool flgResult = false;
            // sbLog holds every message that goes into the error log file; if it has any text at
            // the end, the method returns false.
            StringBuilder sbLog = new StringBuilder();
            // sbLogHistory gathers the employees who lack an entry for each requested type,
            // grouped under a header per type, before it is merged into sbLog.
            StringBuilder sbLogHistory = new StringBuilder();
            StandardFilters objStand = new StandardFilters();
            List<DraroTro.BO.Tax.Form16> lstForm16 = new List<DraroTro.BO.Tax.Form16>();
            List<int> form16Emp_Code = new List<int>();
            string strForm16Emp_Code = string.Empty;

            try
            {
                AppSetUpDB objAppStp = new AppSetUpDB(this.mCompanyCode);
                Form16Manager objF16Manager = new Form16Manager(this.objSpineUserIdentity);
                bool restrictLessInvest = false;
                // If the setup row is missing, ?. gives null and Convert.ToByte turns it into 0,
                // so the restriction is off; any non-zero value such as "1" turns it on.
                restrictLessInvest = Convert.ToBoolean(Convert.ToByte(objAppStp.GetItem("Form16", "RestrictInvest")?.SetupValue));

                string empCodes = CsharpHelper.ConvertToCommaSeperatedString(lstPaySlipFilter.Select(x => x.EmpCode.ToString()).ToList());

                //1.Check whether investment found for past FY or not
                DataTable dt = objExpensesDB.GetEmpCodeList(empCodes, FromDate.AddYears(-1), ToDate.AddYears(-1), typeCode);

                // The past-year window is the selected window with both ends moved back one year.
                // When it is empty, the message goes into both WarnMsg and sbLog, so a log file is
                // written and the method returns false.
                if (dt == null || dt.Rows.Count == 0)
                {
                    WarnMsg = "No records found for past FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate.AddYears(-1)) + "";
                    sbLog.Append("No records found for past FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate.AddYears(-1)) + "");
                }
                else
                {
                    // This becomes false only when every employee with past-year entries already
                    // has a Form16 in the selected year.
                    bool hasRecords = true;

                    //2.not copy data of investment for emp, for whom, form16 already downloaded
                    empCodes = CsharpHelper.ConvertToCommaSeperatedString(dt.Rows.OfType<DataRow>().Select<DataRow, string>(r => r["emp_code"].ToString()).ToList());

                    // Check current FY ( for past FY, 16 will generate first.) Form16 is downloaded or not
                    if (restrictLessInvest)
                    {
                        // The Form16 lookup is limited to employees who actually have past-year
                        // rows, not the whole selection.
                        objStand.EmployeeID = empCodes;
                        lstForm16 = objF16Manager.GetList(objStand, FromDate, ToDate);
                        if (lstForm16 != null && lstForm16.Count > 0)
                        {
                            form16Emp_Code = lstForm16.Select(x => x.emp_code).ToList();
                        }
                    }

                    // When the restriction is off, the list stays empty, this block is skipped,
                    // and strForm16Emp_Code remains an empty string for the expense query.
                    if (form16Emp_Code != null && form16Emp_Code.Count > 0)
                    {
                        strForm16Emp_Code = CsharpHelper.ConvertToCommaSeperatedString(form16Emp_Code);

                        // Field<int> needs emp_code to be an int column; any other column type
                        // throws, and the outer catch then returns false.
                        List<DataRow> lstEmpForm16 = dt.AsEnumerable().Where(x => !form16Emp_Code.Contains(Convert.ToInt32(x.Field<int>("emp_code")))).ToList();
                        if (sbLog.Length > 0) { sbLog.Append(Environment.NewLine); }
                        // Listing these employees fills sbLog, so the method returns false even if
                        // copying for the others succeeds.
                        sbLog.Append(" Form16 already generated for selected FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate) + ", for below employees. ");
                        foreach (int code in form16Emp_Code)
                        {
                            if (sbLog.Length > 0) { sbLog.Append(Environment.NewLine); }
                            var empRow = lstPaySlipFilter.Where(x => x.EmpCode == code).FirstOrDefault();
                            sbLog.Append(" Emp Code: " + empRow.EmpTCode + ", Employee Name: " + empRow.EmpName + ".");
                        }
                        if (lstEmpForm16 == null || lstEmpForm16.Count == 0)
                        {
                            WarnMsg = "No records found for past FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate.AddYears(-1)) + "";
                            hasRecords = false;
                        }
                        else
                        {
                            // dt is replaced by only the employees without a Form16, so the
                            // user-log and missing-type loops below cover just those, and empCodes
                            // is rebuilt to match.
                            dt = lstEmpForm16 != null ? lstEmpForm16.CopyToDataTable() : null;
                            empCodes = CsharpHelper.ConvertToCommaSeperatedString(dt.Rows.OfType<DataRow>().Select<DataRow, string>(r => r["emp_code"].ToString()).ToList());
                        }
                    }

                    if (hasRecords)
                    {
                        //2. Get investment list
                        List<Expenses> lstExpenses = objExpensesDB.GetExpensesList(FromDate.AddYears(-1), ToDate.AddYears(-1), strForm16Emp_Code, empCodes, typeCode);
                        // When no past expenses come back, flgResult stays false and the else
                        // branch below records "Unable to save record" unless the data layer has
                        // already set errMsg.
                        if (lstExpenses != null && lstExpenses.Count > 0)
                        {
                            flgResult = this.objExpensesDB.SaveInvestmentEntriesFromPastFY(lstExpenses, lstPaySlipFilter, FromDate.AddYears(-1), ToDate.AddYears(-1), ref errMsg);
                        }

                        if (flgResult)
                        {
                            //Write Log
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Each employee left in dt gets one user-log entry;
                                // UploadExcelSheet mode makes AddLog add only the module-id prefix
                                // to this remark.
                                var objPaySlipFilter = lstPaySlipFilter.Where(x => x.EmpCode == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                remark = " Records copied successfully from past FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate.AddYears(-1))
                                        + " to selected FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate) + ", for Employee ("
                                        + objPaySlipFilter.EmpTCode + ") " + objPaySlipFilter.EmpName + ". ";

                                this.AddLog(SpinePayCommon.BO.UserLog.UserLogMode.UploadExcelSheet, remark);
                            }
                          
                            // This success text replaces anything the data layer wrote into
                            // errMsg.
                            errMsg = SylaTec.Properties.Resources.SaveSuccess;
                        }   
                        else
                        {
                            // A message set by the data layer is kept; the generic text is used
                            // only when errMsg is empty.
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                errMsg = "Unable to save record";
                            }
                            if (sbLog.Length > 0) { sbLog.Append(Environment.NewLine); }
                            sbLog.Append(errMsg);
                        }

                        if (!string.IsNullOrEmpty(typeCode))
                        {
                            string[] sep = { "," };
                            // typeCode may hold quoted, comma-separated codes; for example,
                            // 'A','B' becomes A and B once the quotes are removed, and empty
                            // pieces are dropped.
                            string[] arrTypeCode = typeCode.Replace("'", "").Split(sep, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string strTypeCode in arrTypeCode)
                            {
                                // The year passed in is the part of the selected financial-year
                                // string before the first '-'.
                                DataTable dtEmp = GetTaxInvestmentDesc(Convert.ToInt32(SylaTec.CommonFunctions.GetFinancialYear(FromDate).Split('-')[0]), strTypeCode);
                                if (dtEmp != null && dtEmp.Rows.Count > 0)
                                {
                                    // Only the first description row is used, and its InvDetails
                                    // text labels the group for this type code.
                                    DataRow emp = dtEmp.AsEnumerable().ToArray()?.FirstOrDefault();
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        var objPaySlipFilter = lstPaySlipFilter.Where(x => x.EmpCode == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                        // The match on tax code ignores case; an employee with no
                                        // copied entry for this type is listed as missing.
                                        Expenses objExpense = lstExpenses.Where(x => x.emp_code == objPaySlipFilter.EmpCode && x.TaxCode.ToLower() == strTypeCode.ToLower()).FirstOrDefault();

                                        if (objExpense == null)
                                        {
                                            // The header for a type is added only when its
                                            // description text does not already appear anywhere in
                                            // the history, so it is written once.
                                            if (sbLogHistory.ToString().IndexOf(Convert.ToString(emp["InvDetails"])) == -1)
                                            {
                                                if (sbLogHistory.Length > 0) { sbLogHistory.Append(Environment.NewLine); }
                                                sbLogHistory.Append(" Investment Type: " + Convert.ToString(emp["InvDetails"]));
                                            }

                                            if (sbLogHistory.Length > 0) { sbLogHistory.Append(Environment.NewLine); }
                                            sbLogHistory.Append(" Emp Code: " + objPaySlipFilter.EmpTCode + ", Employee Name: " + objPaySlipFilter.EmpName + ".");
                                        }
                                    }
                                }
                            }
                            if (sbLogHistory.Length > 0)
                            {
                                // The heading is inserted at the front after all types are
                                // processed, so it appears once above every group.
                                sbLogHistory.Insert(0, " Investment entries have not found for past FY " + SylaTec.CommonFunctions.GetFinancialYear(FromDate.AddYears(-1)) + " , for below employees." + Environment.NewLine);
                                if (sbLog.Length > 0) { sbLog.Append(Environment.NewLine); }
                                sbLog.Append(sbLogHistory);
                            }
                        }
                    }
                }

                // filePath and ErrorLogfileName are joined by plain concatenation, so filePath
                // must end with a path separator.
                if (!System.IO.Directory.Exists(filePath)) System.IO.Directory.CreateDirectory(filePath);
                // Any previous log file is deleted first, so a file from an earlier run never
                // remains when this run logs nothing.
                if (System.IO.File.Exists(filePath + ErrorLogfileName)) System.IO.File.Delete(filePath + ErrorLogfileName);
                if (sbLog.Length > 0)
                {
                    using (StreamWriter outfile = new StreamWriter(filePath + ErrorLogfileName))
                    {
                        outfile.Write(sbLog.ToString());
                    }
                    // The generic warning is used only when no more specific WarnMsg was set
                    // earlier.
                    if (string.IsNullOrWhiteSpace(WarnMsg)) { WarnMsg = "Investment entries have not copied for few employees, please view the error log file."; }
                    flgResult = false;
                }
                
                return flgResult;                
            }
            catch (Exception ex)
            {
                // After an exception the log file may not have been written, and the caller gets
                // false with errMsg possibly unchanged.
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save records of Expense master.", ex, thisType, ExceptionHandler.ExceptionType.BusinessError);
                return false;
            }
        }
        
        /// <summary>
        /// Forwards the year check to the data layer; an exception is logged and reported as false,
        /// the same as "no slab".
        /// </summary>
        public bool checkTaxSlabExist(int toYear)
        {
            try
            {
                return this.objExpensesDB.checkTaxSlabExist(toYear);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch tax slab for expenses.", ex, thisType, ExceptionHandler.ExceptionType.BusinessError);
                return false;
            }
        }
    }
}
