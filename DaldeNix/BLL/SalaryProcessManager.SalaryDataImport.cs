/*
 * Imports salary or salary-history rows from a tab- or comma-delimited file into payroll storage,
 * one employee-month per line. The header line is matched to the import columns by name. Each data
 * row then resolves the employee by code, checks the month (it must exist, be unlocked and fall
 * within the employee's join and left dates), copies the other fields onto a SalaryStructure by
 * reflection, and saves it once leave data exists for that employee and month. For salary data,
 * net paid, net salary and reimbursement values are then updated in that order. The ErrorMsg and
 * objSalaryPayDB members are shared instance state that the method both reads and writes.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BLL.Leave;
using DraroTro.BLL.Reim;
using DraroTro.BO;
using DraroTro.BO.Salary;  
using DraroTro.BO.Salary.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using DaldeNix.DAL;
using static DraroTro.BO.Salary.SalaryStructure;

using System.Reflection;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// An empty return means no error was recorded. Without ContinueImport, the first failing
        /// row ends the import and its message is returned at once, which skips the failure summary
        /// at the end. With ContinueImport, each failing row is written to ErrorLogFilePath, the
        /// row is skipped, and a summary message is returned instead. salaryData chooses the Salary
        /// or SalaryHistory store, and only the Salary path updates net pay and reimbursements
        /// afterwards. gradeId chooses which import columns the header may name.
        /// </summary>
        public string ImportSalaryData(string sFileWithPath, bool salaryData, int StartLineNo, bool ContinueImport, string ModuleText, string ErrorLogFilePath, int gradeId = 0)
        {
            // err holds the most recent row error; it is returned only when ErrorMsg is empty at
            // the end.
            string err = "";
            bool isSuccessful = true, isError = false;
            // Counts data lines that have at most one field or only empty fields. It is compared
            // with rowNo at the end to spot a file that has no employee rows.
            int countEmptyData = 0;
            // While the header is parsed this counts its columns. In each data row it is reset and
            // used as the index into listColumnCodes, so field i is read as header column i.
            int iColumnNo = 0;
            // Set to 1 by the header and raised by one for each line read inside the loop. Lines
            // skipped to reach StartLineNo are not counted, so with StartLineNo 5 the first row
            // read reports rowNo 2 in its messages.
            int rowNo = 0;

            // confFileName drops the extension, so "jan.csv" gives "jan". It names the error log
            // entries and the summary mail text. importFrom removes every "Import" from
            // ModuleText, so "SalaryImport" gives "Salary", and it is used in every message.
            FileInfo file = new FileInfo(sFileWithPath);
            string confFileName = Path.GetFileNameWithoutExtension(file.Name);
            string importFrom = ModuleText.Replace("Import", "");

            try
            {
                bool isColumnCodesValid = true;
                // Column codes in header order. Data rows are read by position against this list.
                List<string> listColumnCodes = new List<string>();

                EmployeeManager objEmpMgr = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                // Used only after a row is saved, to update net paid and net salary for that
                // employee and month.
                SalaryProcessDB salProcessDBObj = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode, objSpineUserIdentity, null);

                AppSetUpDB objSetupDB1 = new AppSetUpDB(mCompanyCode);
                PageFieldManager objPager = new PageFieldManager(objSpineUserIdentity);

                SalaryColumnManager objColMgr = new SalaryColumnManager(objSpineUserIdentity);
                SalaryMonthManager objMthMgr = new SalaryMonthManager(objSpineUserIdentity);

                ReimMasterManager ReimManager = new ReimMasterManager(objSpineUserIdentity);
                // The import columns allowed for gradeId. Each header caption must match one of
                // their col_name values.
                List<SalaryColumn> col = GetImportColumns(ImportType.Column, gradeId);
                // Columns set up for gradeId. A value column is kept only if this list has it for
                // the employee's own grade; otherwise the other rules at the save decision apply.
                List<SalaryColumn> gradeColumns = objColMgr.GetList(gradeId);
                // Attendance, leave and overtime columns, plus emp_t_code and mnth_year, picked
                // from the pay-days columns. A value column found here is stored as imported
                // whatever the employee's grade.
                List<SalaryColumn> sys_fixed = GetAtPayDaysColumns().Where(a => (a.col_code == "emp_t_code" || a.col_code == "mnth_year" || a.col_code == "day_paid"
                 || a.col_code == "day_present" || a.col_code == "sk_leave" || a.col_code == "priv_leave" || a.col_code == "cas_leave" || a.col_code == "compen_leave_enjoy"
                   || a.col_code == "compen_leave_accrued" || a.col_code == "OthLeave"
                 || a.col_code == "wkly_off" || a.col_code == "paid_holiday" || a.col_code == "leave_wo_pay" || a.col_code == "ot_hours"
                 || a.col_code == "not_hours" || a.col_code == "day_absent" || a.col_code == "L1" || a.col_code == "L2" || a.col_code == "L3" || a.col_code == "L4" || a.col_code == "L5")).ToList();
                // tot_day is added by hand because it is not among the filtered codes. Any
                // imported tot_day is still replaced later by the month's own total days.
                sys_fixed.Add(new SalaryColumn { col_code = "tot_day", col_name = "Total Days" });

                // The RoundNetSalary setup value as a byte, passed unchanged to both net-pay
                // updates. A value that cannot be converted throws into the outer catch before any
                // line is read.
                byte decCount = Convert.ToByte(objSetupDB1.GetItem("Process", "RoundNetSalary")?.SetupValue);
                List<PageField> list = new List<PageField>();
                // Looks up the caption configured for the emp_t_code field on the empinfo page.
                // The header must contain this caption, and it appears in every row message. If no
                // such field exists, FirstOrDefault gives null and the property read throws into
                // the outer catch.
                list = objPager.GetList(new List<string>() { "empinfo" }, new List<string>() { "emp_t_code" }, false, false);
                string emp_t_codeCaption = list.Where(b => b.FieldName == "emp_t_code").FirstOrDefault().FieldCaption;


                // The display name of the mnth_year import column. It is used only in messages and
                // user-log remarks.
                string dataFieldValue = col.Where(x => x.col_code == "mnth_year").Select(x => x.col_name).FirstOrDefault().ToString();
                DataTable empTable = null;

                // Chooses the empinfo fields loaded into empTable: just the internal code, the
                // employee code used in files, and the grade.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("emp_code", "empinfo");
                dic.Add("emp_t_code", "empinfo");
                dic.Add("gradeid", "empinfo");

                // Loaded once before reading, so each row's employee-code lookup runs in memory
                // against this table rather than against the database.
                empTable = objEmpMgr.GetList(null, dic, 0);
                char delimiter = '\t';
                // The using block disposes the reader on every early return inside it.
                using (StreamReader reader = new StreamReader((sFileWithPath)))
                {
                    delimiter = '\0';
                    // The delimiter depends on whether the path contains ".txt" anywhere, with
                    // case mattering. "pay.txt" uses tab, while "pay.TXT" or "pay.csv" uses comma.
                    // Lines are split plainly with no quoting, so a value that contains the
                    // delimiter becomes two fields and shifts every field after it.
                    if (sFileWithPath.Contains(".txt"))
                        delimiter = '\t';
                    else delimiter = ',';
                    // The first line must be the header. If it is empty or missing, the "Column
                    // Names(Headings) are not present." message is set further down.
                    string line1 = reader.ReadLine();
                    if (!string.IsNullOrEmpty(line1))
                    {
                        rowNo += 1;
                        string[] fields = line1.Split(delimiter);
                        // This presence test lowercases but does not trim, while the column
                        // mapping below also trims. A caption padded with spaces therefore maps to
                        // a column but fails this test.
                        if (fields.Where(a => a.ToLower() == emp_t_codeCaption.ToLower()).FirstOrDefault() != null)
                        {
                            foreach (string data in fields)
                            {
                                SalaryColumn column = new SalaryColumn();
                                // Each header caption must match an import column's col_name,
                                // ignoring case and surrounding spaces. The first unknown caption
                                // returns an error at once and nothing is imported.
                                column = col.Where(a => a.col_name.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
                                if (column == null)
                                {
                                    isColumnCodesValid = false;
                                    err = ErrorMsg = string.Format("Column '{0}' is an invalid column. Please refer the name in given table.", data);
                                    return err;
                                }
                                // Duplicate captions both map to the same code, so that column is
                                // written twice per row.
                                listColumnCodes.Add(column.col_code);
                                iColumnNo++;
                            }
                            if (isColumnCodesValid == true)
                            {
                                // A file holding only the header gets the NoEmployeeFound message.
                                if (!reader.EndOfStream)
                                {
                                    // This is the file's total line count, with the header and
                                    // blank lines included. In a 10-line file, StartLineNo 11 is
                                    // rejected, while StartLineNo 10 is accepted and reads only
                                    // the last line.
                                    int countEmptyRows = File.ReadAllLines(sFileWithPath).Count();
                                    if (StartLineNo > countEmptyRows)
                                    {
                                        err = ErrorMsg = string.Format("No data found to import , at line no. {0}.", StartLineNo);
                                        return err;
                                    }
                                    for (int i = 0; i < StartLineNo - 2; i++)
                                    {
                                        line1 = reader.ReadLine();
                                    }
                                    // Each iteration handles one employee-month line. The per-row
                                    // variables are declared inside the loop, so only ErrorMsg,
                                    // objSalaryPayDB and the import-wide counters carry over from
                                    // one row to the next.
                                    while (!reader.EndOfStream)
                                    {
                                        rowNo += 1;
                                        line1 = reader.ReadLine();

                                        // objSalaryPayDB is an instance member rebuilt for each
                                        // row. The existence check and the Save below both use it,
                                        // so both act on the store chosen by salaryData.
                                        if (salaryData)
                                        {
                                            objSalaryPayDB = new SalaryStructureDB(SalaryPayType.Salary, objSpineUserIdentity);
                                        }
                                        else
                                        {
                                            objSalaryPayDB = new SalaryStructureDB(SalaryPayType.SalaryHistory, objSpineUserIdentity);
                                        }
                                        // Every row starts from a fresh object, so columns that
                                        // are absent or empty keep the type's default values.
                                        SalaryStructure objSalaryPay = new SalaryStructure();
                                        fields = line1.Split(delimiter);
                                        DraroTro.BO.Employee objEmployee = null;
                                        iColumnNo = 0;
                                        bool isDataExist = false;
                                        double tot = 0;
                                        // monthYear is filled in by ValidateMonthYear. prevMonth
                                        // and prevEmpCode are reset for each row, so the existence
                                        // check runs on the row's first non-empty value column and
                                        // its result is reused for the rest of the row.
                                        int monthYear = 0, prevMonth = 0, prevEmpCode = 0;

                                        string dataFieldText1 = string.Empty;
                                        // In continue mode, ErrorMsg is cleared before each row, so
                                        // an error left by the previous row does not stop this row
                                        // from being parsed and saved.
                                        if (ContinueImport) ErrorMsg = string.Empty;
                                        // Without continue mode a row is parsed only if ErrorMsg
                                        // is already empty. Nothing in this method clears it
                                        // before the loop, so parsing depends on the value
                                        // ErrorMsg holds when the method starts.
                                        if (ErrorMsg == string.Empty)
                                        {
                                            // A line with one field, or with only empty fields,
                                            // counts as empty and leaves objEmployee null, so
                                            // nothing is saved for it. ",,," gives four empty
                                            // fields, and a line with no delimiter counts as empty
                                            // even if it holds text.
                                            if (fields.Length > 1 && fields.Any(a => !a.Equals("")))
                                            {
                                                // A row with more fields than the header makes
                                                // listColumnCodes[iColumnNo] throw. The outer catch
                                                // then ends the whole import, even in continue mode.
                                                foreach (string data1 in fields)
                                                {
                                                    // Fields are handled in header order, and the
                                                    // mnth_year and value branches both use objEmployee.
                                                    // So emp_t_code must come before them, or a null
                                                    // reference ends the import. mnth_year must also
                                                    // come before the value columns, or the existence
                                                    // check runs with monthYear still 0.
                                                    if (listColumnCodes[iColumnNo].ToLower() == "emp_t_code")
                                                    {
                                                        if (data1 != "")
                                                        {
                                                            // The code lookup ignores case, and the first
                                                            // matching employee row wins.
                                                            DataRow drow = empTable?.AsEnumerable().Where(a => Convert.ToString(a["emp_t_code"]).ToLower() == data1.ToLower()).FirstOrDefault();
                                                            if (drow != null)
                                                            {
                                                                // The full employee record is loaded by emp_code
                                                                // because empTable holds only three lookup fields.
                                                                // The checks and the save below also need the join
                                                                // and left dates, grade, branch and the other ids.
                                                                objEmployee = objEmpMgr.GetItem(Convert.ToInt32(Conversion.Val(drow["emp_code"] + "")));
                                                            }
                                                            else
                                                            {   // if emp_t_code is incorrect or not found
                                                                if (ContinueImport == false)
                                                                {
                                                                    err = ErrorMsg = string.Format("Error: Error in importing {0}, {1} is incorrect/not found at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                    return err;
                                                                }
                                                                else
                                                                {
                                                                    isSuccessful = false;
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, {1} is incorrect/not found at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                    err = ErrorMsg;
                                                                    if (err != "") { isError = true; }
                                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                    // Breaking out of the field loop with ErrorMsg set
                                                                    // lets the check after the loop skip the rest of
                                                                    // this row, including the save.
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (ContinueImport == false)
                                                            {
                                                                err = ErrorMsg = string.Format("Error: Error in importing {0}, {1} is missing at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                return err;
                                                            }
                                                            else
                                                            {
                                                                isSuccessful = false;
                                                                ErrorMsg = string.Format("Error: Error in importing {0}, {1} is missing at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                err = ErrorMsg;
                                                                if (err != "") { isError = true; }
                                                                ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (listColumnCodes[iColumnNo].ToLower() == "mnth_year")
                                                    {
                                                        if (data1 != "")
                                                        {
                                                            // The raw month text is kept for messages. The
                                                            // parsed value is only available once
                                                            // ValidateMonthYear succeeds.
                                                            dataFieldText1 = data1;
                                                            SalaryMonth objMth = new SalaryMonth();
                                                            // ValidateMonthYear parses the text and writes the
                                                            // result into monthYear. That one integer is then
                                                            // used for the month lookup, the existence check,
                                                            // the leave check and the stored mnth and year.
                                                            if (CommonFunctions.ValidateMonthYear(data1, ref monthYear))
                                                            {
                                                                objMth = objMthMgr.GetItem(monthYear);
                                                                if (objMth == null)
                                                                {
                                                                    if (ContinueImport == false)
                                                                    {
                                                                        ErrorMsg = string.Format("Error: Error in importing {0}, No such Month - Year: {1} exists, at line no. {2}.", importFrom, dataFieldText1, rowNo);
                                                                        // In stop mode this is a break rather than a return.
                                                                        // The import still ends, because the check after the
                                                                        // field loop returns ErrorMsg.
                                                                        break;
                                                                    }
                                                                    else
                                                                    {
                                                                        isSuccessful = false;
                                                                        ErrorMsg = string.Format("Error: Error in importing {0}, No such Month - Year: {1} exists, at line no. {2}.", importFrom, dataFieldText1, rowNo);
                                                                        err = ErrorMsg;
                                                                        if (err != "") { isError = true; }
                                                                        ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                        break;
                                                                    }
                                                                }

                                                                // A month whose lock_st is "Y" cannot receive
                                                                // imported rows.
                                                                if (objMth.lock_st == "Y")
                                                                {
                                                                    if (ContinueImport == false)
                                                                    {
                                                                        err = ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year: {1} is locked at line no. {2}.", importFrom, dataFieldText1, rowNo);
                                                                        return err;
                                                                    }
                                                                    else
                                                                    {
                                                                        isSuccessful = false;
                                                                        ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year: {1} is locked at line no. {2}.", importFrom, dataFieldText1, rowNo);
                                                                        err = ErrorMsg;
                                                                        if (err != "") { isError = true; }
                                                                        ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                        break;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The month's total days become the row's tot_day
                                                                    // and the starting figure for day_present.
                                                                    tot = objMth.tot_day;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (ContinueImport == false)
                                                                {
                                                                    err = ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year is not valid for {1} at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                    return err;
                                                                }
                                                                else
                                                                {
                                                                    isSuccessful = false;
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year is not valid for {1} at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                    err = ErrorMsg;
                                                                    if (err != "") { isError = true; }
                                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                    break;
                                                                }
                                                            }

                                                            // The month's cycle must overlap the employee's
                                                            // service: it is rejected if it ends (DtTo1) before
                                                            // the join date. A comparison with a null date is
                                                            // false, so a missing join date never rejects a row,
                                                            // and .Value is read only when the date exists.
                                                            if (objMth.DtTo1 < objEmployee.do_join)
                                                            {
                                                                if (ContinueImport == false)
                                                                {
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Cannot import salary data for {1} {2} at line no. {3}," +
                                                                        " due to import data for {4}" + "(" + CommonFunctions.GetMonthYearName(monthYear) + ") process cycle is less than joining date " + CommonFunctions.FormatDate(objEmployee.do_join.Value) + " of employee.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, rowNo, dataFieldValue);
                                                                    err = ErrorMsg;
                                                                    return err;
                                                                }
                                                                else
                                                                {
                                                                    isSuccessful = false;
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Cannot import salary data for {1} {2} at line no. {3}," +
                                                                        " due to import data for {4}" + "(" + CommonFunctions.GetMonthYearName(monthYear) + ") process cycle is less than joining date " + CommonFunctions.FormatDate(objEmployee.do_join.Value) + " of employee.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, rowNo, dataFieldValue);
                                                                    err = ErrorMsg;
                                                                    if (err != "") { isError = true; }
                                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                    break;
                                                                }
                                                            }
                                                            else if (objMth.DtFrom1 > objEmployee.do_left)
                                                            {
                                                                if (ContinueImport == false)
                                                                {
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Cannot import salary data for {1} {2} at line no. {3}," +
                                                                        " due to import data for {4}" + "(" + CommonFunctions.GetMonthYearName(monthYear) + ") process cycle is greater than left date " + CommonFunctions.FormatDate(objEmployee.do_left.Value) + " of employee.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, rowNo, dataFieldValue);
                                                                    err = ErrorMsg;
                                                                    return err;
                                                                }
                                                                else
                                                                {
                                                                    isSuccessful = false;
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Cannot import salary data for {1} {2} at line no. {3}," +
                                                                        " due to import data for {4}" + "(" + CommonFunctions.GetMonthYearName(monthYear) + ") process cycle is greater than left date " + CommonFunctions.FormatDate(objEmployee.do_left.Value) + " of employee.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, rowNo, dataFieldValue);
                                                                    err = ErrorMsg;
                                                                    if (err != "") { isError = true; }
                                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (ContinueImport == false)
                                                            {
                                                                err = ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year is missing for {1} at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                return err;
                                                            }
                                                            else
                                                            {
                                                                isSuccessful = false;
                                                                ErrorMsg = string.Format("Error: Error in importing {0}, Month - Year is missing for {1} at line no. {2}.", importFrom, emp_t_codeCaption, rowNo);
                                                                err = ErrorMsg;
                                                                if (err != "") { isError = true; }
                                                                ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (data1 != "")
                                                        {
                                                            // The column code is used as a SalaryStructure
                                                            // property name, and the text is converted with that
                                                            // property type's TypeConverter, so "12.5" becomes a
                                                            // double for a double property. Text that cannot be
                                                            // converted throws into the outer catch, which ends
                                                            // the import whatever ContinueImport is.
                                                            Type type = objSalaryPay.GetType().GetProperty(listColumnCodes[iColumnNo])?.PropertyType;
                                                            TypeConverter obj = TypeDescriptor.GetConverter(type);
                                                            object value = obj.ConvertFromString(data1.ToString());

                                                            // The existence check runs once per row for this
                                                            // employee and month in the chosen store. It runs
                                                            // again only if the employee or month changes within
                                                            // the row.
                                                            if (prevEmpCode != objEmployee.emp_code || prevMonth != monthYear)
                                                            {
                                                                isDataExist = objSalaryPayDB.CheckIfExists(objEmployee.emp_code, monthYear, 0);
                                                                prevMonth = monthYear;
                                                                prevEmpCode = objEmployee.emp_code;
                                                            }
                                                            // An employee-month already stored is never
                                                            // overwritten. The row fails with "Record already
                                                            // exist" instead.
                                                            if (!isDataExist)
                                                            {
                                                                // IF basic column then set value.
                                                                // if for selected grade it is specific then set value .
                                                                // if it is in system generated BY DEFAULT Column then also assign a value, ELSE set zero.
                                                                if (listColumnCodes[iColumnNo].ToLower().Trim() == "basic")
                                                                {
                                                                    objSalaryPay.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objSalaryPay, value);
                                                                }
                                                                else if (gradeColumns.Exists(a => a.objGrade.GradeId == objEmployee.GradeId && a.col_code.ToLower().Trim() == listColumnCodes[iColumnNo].ToLower().Trim()))
                                                                {
                                                                    objSalaryPay.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objSalaryPay, value);
                                                                }
                                                                else if (sys_fixed.Exists(a => a.col_code.ToLower().Trim() == listColumnCodes[iColumnNo].ToLower().Trim()))
                                                                {
                                                                    objSalaryPay.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objSalaryPay, value);
                                                                }
                                                                else
                                                                {
                                                                    // A column that is not basic, not set up for the
                                                                    // employee's grade and not in sys_fixed is stored as
                                                                    // 0, whatever value the file holds.
                                                                    objSalaryPay.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objSalaryPay, 0);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The check result is reused for the row, so the
                                                                // error fires on the row's first non-empty value
                                                                // column.
                                                                if (ContinueImport == false)
                                                                {
                                                                    err = ErrorMsg = string.Format("Error: Error in importing {0}, Record already exist for {1}: {2} for Month - Year: {3} at line no. {4}.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, dataFieldText1, rowNo);
                                                                    return err;
                                                                }
                                                                else
                                                                {
                                                                    isSuccessful = false;
                                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Record already exist for {1}: {2} for Month - Year: {3} at line no. {4}.", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, dataFieldText1, rowNo);
                                                                    err = ErrorMsg;
                                                                    if (err != "") { isError = true; }
                                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                                    break;
                                                                }

                                                            }
                                                        }
                                                    }
                                                    // Empty fields are skipped but still advance the
                                                    // index, which keeps the later fields aligned with
                                                    // their header columns.
                                                    iColumnNo++;
                                                }
                                                // Any error set during the field loop stops the row
                                                // here, before the leave check and the save.
                                                // Continue mode clears ErrorMsg and moves on to the
                                                // next line.
                                                if (ErrorMsg != string.Empty)
                                                {
                                                    if (ContinueImport == false)
                                                    {
                                                        err = ErrorMsg;
                                                        return err;
                                                    }
                                                    else
                                                    {
                                                        isSuccessful = false;
                                                        ErrorMsg = string.Empty;
                                                        continue;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // These lines are compared with rowNo after the loop
                                                // to decide whether the file had no employee rows.
                                                countEmptyData += 1;
                                            }
                                        }
                                        // Only a row whose employee was resolved and which passed
                                        // every field check reaches here. Empty lines and rows
                                        // skipped by the ErrorMsg test leave objEmployee null.
                                        if (objEmployee != null)
                                        {
                                            LeaveMasterManager objLeaveMgr = new LeaveMasterManager(objSpineUserIdentity);

                                            // A row is saved only when leave data exists for this
                                            // employee and month. Otherwise it fails with the
                                            // leave-data message below.
                                            if (objLeaveMgr.CheckIfExists(objEmployee.emp_code, monthYear) == true)
                                            {
                                                // tot_day is set from the month's total days,
                                                // replacing any imported value. mnth_year and PaidIn
                                                // are both the imported month, and mnth and year are
                                                // split from it.
                                                objSalaryPay.tot_day = tot;
                                                objSalaryPay.mnth_year = monthYear;
                                                objSalaryPay.PaidIn = monthYear;
                                                objSalaryPay.mnth = CommonFunctions.GetMnthFromMnthYear(monthYear);
                                                objSalaryPay.year = CommonFunctions.GetYearFromMnthYear(monthYear);

                                                objSalaryPay.objEmployee = objEmployee;
                                                // The grade, branch, department and other ids are
                                                // copied from the employee record, not read from the
                                                // file.
                                                objSalaryPay.objGrade.GradeId = objEmployee.GradeId;
                                                objSalaryPay.objBranch.BranchId = objEmployee.BranchId;
                                                objSalaryPay.objDepartment.DeptId = objEmployee.DeptId;
                                                // A designation, division, category, unit or group
                                                // that the employee lacks is stored as the default
                                                // value.
                                                objSalaryPay.objDesignation.DesigId = objEmployee.DesigId.GetValueOrDefault();
                                                objSalaryPay.objDivision.DivisionId = objEmployee.DivisionId.GetValueOrDefault();
                                                objSalaryPay.objCategory.CategoryID = objEmployee.CategoryID.GetValueOrDefault();
                                                objSalaryPay.objEmpUnit.UnitID = objEmployee.UnitID.GetValueOrDefault();
                                                objSalaryPay.objGroup.GroupID = objEmployee.GroupId.GetValueOrDefault();

                                                // new_basic copies the imported basic. It is 0 when
                                                // the basic column is absent or empty.
                                                objSalaryPay.new_basic = objSalaryPay.basic;
                                                objSalaryPay.month_daily = "M";
                                                objSalaryPay.ProcessType = "N";
                                                // day_present is recalculated, so any imported value
                                                // is replaced. It starts from the month's total days
                                                // and subtracts the leave and absence columns below.
                                                objSalaryPay.day_present = tot;

                                                // Only sk_leave, priv_leave, cas_leave,
                                                // compen_leave_enjoy, OthLeave, leave_wo_pay and
                                                // day_absent are subtracted. With 30 total days,
                                                // sk_leave 2, cas_leave 1, day_absent 1 and the rest
                                                // 0, day_present is 26. wkly_off, paid_holiday,
                                                // compen_leave_accrued and L1 to L5 are not
                                                // subtracted.
                                                objSalaryPay.day_present = objSalaryPay.day_present - (objSalaryPay.sk_leave +
                                                      objSalaryPay.priv_leave + objSalaryPay.cas_leave + objSalaryPay.compen_leave_enjoy +
                                                    objSalaryPay.OthLeave + objSalaryPay.leave_wo_pay + objSalaryPay.day_absent);


                                                // A negative result means the save failed. In
                                                // continue mode the failure is logged, but the row
                                                // is not skipped: only the user log is left out, and
                                                // the salary-data updates below still run for this
                                                // employee and month.
                                                int intResult = objSalaryPayDB.Save(objSalaryPay);
                                                if (intResult < 0)
                                                {
                                                    if (ContinueImport == false)
                                                    {
                                                        err = ErrorMsg = string.Format("Error: Error in importing {0}, Failed to import salary data for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                        return err;
                                                    }
                                                    else
                                                    {
                                                        isSuccessful = false;
                                                        ErrorMsg = string.Format("Error: Error in importing {0}, Failed to import salary data for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                        err = ErrorMsg;
                                                        if (err != "") { isError = true; }
                                                        ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                    }
                                                }
                                                else
                                                {
                                                    // A user-log entry is written only after a
                                                    // successful save, and its remarks differ between
                                                    // salary data and salary history.
                                                    UserPageManager userMgr = new UserPageManager(objSpineUserIdentity);
                                                    UserLog log = new UserLog();

                                                    log.ModuleId = userMgr.GetPageHeader("month");
                                                    log.ActionId = 7;
                                                    if (salaryData)
                                                    {
                                                        log.Remarks = string.Format("{0} new record added for {1} {2}, {3} {4}", log.ModuleId, emp_t_codeCaption, objSalaryPay.objEmployee.emp_t_code, dataFieldValue, objSalaryPay.mnth_year);
                                                    }
                                                    else
                                                    {
                                                        log.Remarks = string.Format("Salary Data History new record added for {0} {1}, {2} {3}", emp_t_codeCaption, objSalaryPay.objEmployee.emp_t_code, dataFieldValue, objSalaryPay.mnth_year);
                                                    }

                                                    AddLog(log);
                                                }

                                                // These three updates run only for salary data,
                                                // after the save, in this order. Each receives only
                                                // the month, employee and settings, not
                                                // objSalaryPay, so they work from what is stored. In
                                                // stop mode a failure returns at once, and nothing
                                                // here undoes the row already saved.
                                                if (salaryData)
                                                {
                                                    // The result uses the same convention as Save: a
                                                    // negative value is treated as failure.
                                                    if (salProcessDBObj.UpdateNetPaid(monthYear, objEmployee.emp_code, objEmployee.GradeId, decCount, "ATTEN", "", 0, "") < 0)
                                                    {
                                                        if (ContinueImport == false)
                                                        {
                                                            err = ErrorMsg = string.Format("Error: Error in importing {0}, Failed to save netpaid for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            return err;
                                                        }
                                                        else
                                                        {
                                                            isSuccessful = false;
                                                            ErrorMsg = string.Format("Error: Error in importing {0}, Failed to save netpaid for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            err = ErrorMsg;
                                                            if (err != "") { isError = true; }
                                                            ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                        }
                                                    }

                                                    // A failure here reports the same net-paid message
                                                    // as the update above, so the two cannot be told
                                                    // apart from the text alone.
                                                    if (salProcessDBObj.UpdateNetSalary(monthYear, objEmployee.emp_code, decCount, "ATTEN", "", 0) < 0)
                                                    {
                                                        if (ContinueImport == false)
                                                        {
                                                            err = ErrorMsg = string.Format("Error: Error in importing {0}, Failed to save netpaid for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            return err;
                                                        }
                                                        else
                                                        {
                                                            isSuccessful = false;
                                                            ErrorMsg = string.Format("Error: Error in importing {0}, Failed to save netpaid for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            err = ErrorMsg;
                                                            if (err != "") { isError = true; }
                                                            ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                        }
                                                    }

                                                    // Reimbursement values are updated for this employee
                                                    // alone, for the row's year and month.
                                                    StandardFilters generalFilters = new StandardFilters();
                                                    generalFilters.EmployeeID = objEmployee.emp_code + "";
                                                    if (ReimManager.UpdateReimValues(generalFilters, objSalaryPay.year, null, monthYear) == false)
                                                    {
                                                        if (ContinueImport == false)
                                                        {
                                                            err = ErrorMsg = string.Format("Error: Error in importing {0}, Failed to updating Reimbursement values for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            return err;
                                                        }
                                                        else
                                                        {
                                                            isSuccessful = false;
                                                            ErrorMsg = string.Format("Error: Error in importing {0}, Failed to updating Reimbursement values for {1}:{2} for Month - Year: {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_code, monthYear, rowNo);
                                                            err = ErrorMsg;
                                                            if (err != "") { isError = true; }
                                                            ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A row with no leave data is never saved. Continue
                                                // mode logs it, and the next row clears ErrorMsg
                                                // before it is parsed.
                                                if (ContinueImport == false)
                                                {
                                                    err = ErrorMsg = string.Format("Error: Error in importing {0}, Leave data doesn't exist for {1}: {2} for Month - Year {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, monthYear, rowNo);
                                                    return err;
                                                }
                                                else
                                                {
                                                    isSuccessful = false;
                                                    ErrorMsg = string.Format("Error: Error in importing {0}, Leave data doesn't exist for {1}: {2} for Month - Year {3} at line no.{4}", importFrom, emp_t_codeCaption, objEmployee.emp_t_code, monthYear, rowNo);
                                                    err = ErrorMsg;
                                                    if (err != "") { isError = true; }
                                                    ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the header is valid but no line follows it.
                                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                                }
                            }
                        }
                        else
                        {
                            // The header must include the caption configured for emp_t_code,
                            // because each row is matched to an employee through that column.
                            ErrorMsg = ("'" + emp_t_codeCaption + "' column is not present. Please refer the name in given table.");
                        }
                    }
                    else
                    {
                        ErrorMsg = ("Column Names(Headings) are not present.");
                    }

                    //Check for no employee found in File
                    if (ErrorMsg == string.Empty)
                    {
                        // The message is set only when every line read after the header was empty.
                        // A header followed by three blank lines gives rowNo 4 and countEmptyData
                        // 3.
                        if (countEmptyData == rowNo - 1)
                        {
                            ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                        }
                    }


                }
            }

            catch (Exception er)
            {
                // Any exception ends the whole import, including in continue mode, and rows saved
                // before it stay saved. The caller gets a generic message, while the exception
                // itself goes to the exception log.
                isSuccessful = false;
                ErrorMsg = "Error: Error in importing " + importFrom + ".";
                ExceptionHandler.LogErrorInFile(ErrorLogFilePath, confFileName, ErrorMsg);

                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.ImportFailed, er, type, ExceptionHandler.ExceptionType.BLLException);
            }

            // isError is set only by row errors recorded in continue mode. It replaces whatever
            // ErrorMsg holds with a summary message, which is also recorded as an ImportFailed log
            // entry.
            if (isError)
            {
                string mailText = string.Empty;
                // The resource template has "data" removed before importFrom is formatted into it.
                ErrorMsg = string.Format(SylaTec.Properties.Resources.ImportMultiErrorMessage.Replace("data", ""), importFrom);
                // Every "." in the message becomes " : " plus confFileName and ".txt", so the file
                // name follows each sentence. ".txt" is added even when the file was
                // comma-delimited.
                mailText = ErrorMsg.Replace(".", " : " + confFileName + ".txt");
                ImportManager objM = new ImportManager(objSpineUserIdentity);
                objM.AddLog(UserLog.UserLogMode.ImportFailed, mailText, ModuleText);
            }

            // If no message is left in ErrorMsg, the most recent row error in err is returned
            // instead.
            if (string.IsNullOrEmpty(ErrorMsg))
                ErrorMsg = err;

            return ErrorMsg;
        }



    }
}
