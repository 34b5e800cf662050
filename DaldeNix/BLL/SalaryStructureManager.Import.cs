/*
 * Imports employee salary structures from a tab- or comma-delimited file, one employee per line,
 * and saves each through the same spread grid the salary screens use. The heading row is checked
 * against the employee-code caption and the known salary column names. Each data line then
 * resolves the employee, loads or creates their structure, and applies the currency and component
 * values by reflection. The shared ErrorMsg field carries both the running result and the stop
 * signal: after a save it holds the slip numbers, and any other message halts parsing of later
 * lines. Non-blank maker-checker modes skip employees already pending in the proposed table and
 * report them through the caller's list.
 */
namespace DaldeNix.BLL
{
    #region Using Directives

    using FarPoint.Mvc.Spread;
    using Microsoft.VisualBasic;
    using RestSharp;
    using SylaTec;
    using SpineDBHelper;
    using DaldeNix.DAL;
    using SpinePayCommon.BLL;
    using SpinePayCommon.BO;
    using SpinePayCommon.DAL;
    using DraroTro.BLL;
    using DraroTro.BO;
    using DraroTro.BO.Salary;
    using DraroTro.DAL;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    #endregion

    /// <summary>
    /// Salary Structure Manager
    /// </summary>
    public partial class SalaryStructureManager
    {
        #region Import Salary-Structure


        /// <summary>
        /// Method to import salary structure from file
        /// </summary>
        public string ImportSalaryStructure(FpSpread FpSpread1, string sFileWithPath, string makerCheckerImport, ref List<string> ImportFailedEmpMkrCkr)
        {
            // Counts data lines skipped for having a single field or only empty fields. Together
            // with noOfLines it decides at the end whether the file held no employees at all.
            int error = 0;
            // Zero-based index of the field being read in the heading or the current line. The
            // catch reports it, so an exception in the third field of a line is reported as column
            // 2.
            int iColumnNo = 0;
            int noOfLines = 0;
            // SaveSalaryStructure fills this by reference. After a successful save ErrorMsg is set
            // equal to it, and the per-line guard treats that value as "no error" so parsing goes
            // on.
            string slipNOS = "";
            try
            {
                bool isValid = true;
                bool flag = true;

                // All lookups below are loaded once before the file is read. Each line is then
                // resolved against these in-memory lists, except the employee, structure and
                // proposed-status queries, which run per line.
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode, objSpineUserIdentity, null);
                PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
                ColumnSetupManager objColumnSetupManager = new ColumnSetupManager(objSpineUserIdentity);
                CurrencyManager objCurrencyManager = new CurrencyManager(objSpineUserIdentity);
                // Only these five column types form the list used to validate headings and map
                // values. lstOtherSalaryComponent is fetched without the type list and is used to
                // fill the spread.
                List<object> columnTypes = new List<object>
                {
                    SalaryColumn.SalaryColumnType.Company,
                    SalaryColumn.SalaryColumnType.Employee,
                    SalaryColumn.SalaryColumnType.Earning,
                    SalaryColumn.SalaryColumnType.Deduction,
                    SalaryColumn.SalaryColumnType.Loan
                };

                List<SalaryColumn> lstSalaryComponent = objSalaryColumnManager.GetList(0, columnTypes);
                List<SalaryColumn> lstOtherSalaryComponent = objSalaryColumnManager.GetList(0);
                List<PageField> lstPageField = objPageFieldManager.GetList(new List<string> { "empinfo" }, new List<string> { "emp_t_code" }, false, false);
                // The caption of the emp_t_code field is the heading users see for the employee
                // code; it locates the key column and appears in every message. If no such page
                // field is returned, the null result raises an exception that the catch turns into
                // an error string.
                string emp_t_codeCaption = lstPageField.Where(b => b.FieldName == "emp_t_code").FirstOrDefault().FieldCaption;
                DataTable dtEmployee = null;
                // Only the code, display code and grade of each employee are loaded. Lines are
                // matched on emp_t_code here, and the full employee is fetched by emp_code
                // afterwards.
                Dictionary<string, string> cols = new Dictionary<string, string> { { "emp_code", "empinfo" }, { "emp_t_code", "empinfo" }, { "gradeid", "empinfo" } };
                dtEmployee = objEmployeeManager.GetList(null, cols, 0);

                List<Employee> empIdWageUpdated = new List<Employee>();
                EmployeeDB objEmployeeDb = new EmployeeDB(mCompanyCode, objSpineUserIdentity, null);
                // The employee list is fetched only for the maker-checker modes; in a plain import
                // an empty list is passed to SaveSalaryStructure.
                if (makerCheckerImport == "M" || makerCheckerImport == "C" || makerCheckerImport == "R")
                {
                    empIdWageUpdated = objEmployeeDb.GetEmployeeList();
                }
                List<AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process", false);
                List<ColumnSetup> lstColumnSetup = objColumnSetupManager.GetList(false);
                List<Currency> lstCurrency = objCurrencyManager.GetList();
                // Active currencies are those with IsRetire equal to 0. lstCurrency, which still
                // includes retired ones, is used to recognise a name, and this subset is used to
                // reject a change to a retired currency.
                var lstActiveCurrency = lstCurrency == null ? null : lstCurrency.Where(x => x.IsRetire == 0)?.ToList();
                // Two pseudo-columns are appended so the heading check accepts "sys_basic" and
                // "Currency Name". The value loop handles them by heading name rather than mapping
                // them to a property through col_code.
                lstSalaryComponent.Add(new SalaryColumn { col_name = "sys_basic" });
                lstSalaryComponent.Add(new SalaryColumn { col_name = "Currency Name" });
                using (StreamReader objStreamReader = new StreamReader(sFileWithPath))
                {
                    // The separator depends only on the path: any path containing ".txt" is split
                    // on tabs and every other file on commas, so "pay.csv" uses ",". Splitting is
                    // plain, so a quoted value containing the separator is still cut apart.
                    char strSeperator = new char();
                    if (sFileWithPath.Contains(".txt"))
                        strSeperator = '\t';
                    else
                        strSeperator = Convert.ToChar(",");
                    string strLine = objStreamReader.ReadLine(); //read  the first  line  as headings

                    //check if headings are present  in  the file
                    if (strLine != null && strLine != "")
                    {
                        noOfLines = noOfLines + 1;
                        string[] headerLine = strLine.Split(strSeperator);
                        // For this presence test the employee-code heading may sit anywhere, and
                        // case is ignored. The loop below also requires it to be the first heading
                        // and to match the caption exactly, including case, so "EMP CODE" against
                        // a caption "Emp Code" passes here but fails there.
                        if (headerLine.Where(a => a.ToLower() == emp_t_codeCaption.ToLower()).FirstOrDefault() != null)
                        {
                            foreach (string data in headerLine)
                            {
                                // Empty headings, such as one left by a trailing separator, are
                                // not validated but still advance iColumnNo. This keeps heading
                                // positions aligned with data fields.
                                if (data != "")
                                {
                                    // Salary headings match ignoring case and surrounding spaces.
                                    // The first heading is compared to the caption instead,
                                    // because it is not a salary column.
                                    SalaryColumn currentColumn = lstSalaryComponent.Where(a => a.col_name.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
                                    if (iColumnNo == 0)
                                    {
                                        if (data != emp_t_codeCaption)
                                        {
                                            isValid = false;
                                            // An invalid heading returns at once, before any data
                                            // line is read, so nothing is saved.
                                            return "Column '" + data + "' is an invalid column. Please refer the name in given table.";
                                        }
                                    }
                                    else
                                    {
                                        if (currentColumn == null)
                                        {
                                            isValid = false;
                                            return "Column '" + data + "' is an invalid column. Please refer the name in given table.";
                                        }
                                    }
                                }
                                iColumnNo = iColumnNo + 1;
                            }
                            if (isValid)
                            {
                                // A file with headings but no data lines ends with NoEmployeeFound
                                // as the result.
                                if (!objStreamReader.EndOfStream)
                                {
                                    while (objStreamReader.EndOfStream != true)
                                    {
                                        noOfLines = noOfLines + 1;
                                        strLine = objStreamReader.ReadLine();
                                        // A fresh reader of the configured pay type is built for
                                        // every line. This means a switch to Proposed made below
                                        // for one employee does not carry over to the next.
                                        objSalaryPayDB = new SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                                        SalaryStructure objSalaryStructure = new SalaryStructure();
                                        // Fields are matched to headings by position, so field i
                                        // is read under headerLine[i]. A line with more fields
                                        // than headings makes headerLine[iColumnNo] throw, and the
                                        // catch reports the line and column.
                                        string[] saFields = strLine.Split(strSeperator);
                                        Employee objEmployee = null;
                                        // This is still null when the save step is reached, so the
                                        // grade's component list is rebuilt for each employee.
                                        List<SalaryColumn> objNewEmpComponent = null; ;
                                        iColumnNo = 0;
                                        // Once a line has set an error in ErrorMsg, the next
                                        // lines are not parsed.
                                        if (ErrorMsg == string.Empty || ErrorMsg == slipNOS)
                                        {
                                            // Lines with one field or only empty fields are
                                            // counted in error and skipped without touching
                                            // ErrorMsg. For example, ",,," splits into four empty
                                            // strings and is skipped.
                                            if (saFields.Length > 1 && saFields.Any(a => !a.Equals("")))
                                            {
                                                //start reading a single line
                                                foreach (string data in saFields)
                                                {
                                                    if (iColumnNo == 0)
                                                    {
                                                        // The first field must hold the employee code. An
                                                        // empty or unknown code sets ErrorMsg and leaves
                                                        // objEmployee null, so this line is not saved and
                                                        // later lines are no longer parsed.
                                                        if (data != "")
                                                        {
                                                            // Codes match ignoring case. If dtEmployee is null,
                                                            // the row is null and the code is reported as
                                                            // incorrect.
                                                            DataRow empRow = dtEmployee?.AsEnumerable().Where(a => Convert.ToString(a["emp_t_code"]).ToLower() == data.ToLower()).FirstOrDefault();
                                                            if (empRow != null)
                                                            {
                                                                // Conversion.Val reads the leading number of the
                                                                // stored emp_code text, and Convert.ToInt32 turns it
                                                                // into an int before the full employee is fetched.
                                                                objEmployee = objEmployeeManager.GetItem(Convert.ToInt32(Conversion.Val(empRow["emp_code"].ToString())));
                                                                // In a Proposed import, an employee who already has
                                                                // an unapproved proposed structure ends the whole
                                                                // import at once with a message naming the line.
                                                                // Earlier lines have already gone through their save
                                                                // step.
                                                                if (objSalaryPayType == SalaryStructure.SalaryPayType.Proposed)
                                                                {
                                                                    StandardFilters filter = new StandardFilters();
                                                                    filter.EmployeeID = objEmployee.emp_code.ToString();
                                                                    DataTable lstUnApprovedEMployee = objSalaryStructureDB.GetProposedEmployeeList(filter);
                                                                    if (lstUnApprovedEMployee != null && lstUnApprovedEMployee.Rows.Count > 0)
                                                                    {
                                                                        return string.Format("Salary structure not saved for employee with code {0} because salary structure in not approved at line no. {1}.", objEmployee.emp_t_code, noOfLines);
                                                                    }
                                                                }
                                                                // In maker-checker modes the returned dictionary
                                                                // decides where the existing structure is read from.
                                                                // If key 0 is present, or if there is no key 0 and
                                                                // no value "N", the reader switches to the Proposed
                                                                // store; otherwise the configured pay type stays. In
                                                                // other modes the result has no effect.
                                                                Dictionary<int, string> empNoInProcess = objSalaryStructureDB.CheckEmpExistsInEmpayProposed(Convert.ToInt32(Conversion.Val(empRow["emp_code"].ToString())));
                                                                if (empNoInProcess != null && (makerCheckerImport == "M" || makerCheckerImport == "C" || makerCheckerImport == "R"))
                                                                {
                                                                    if (empNoInProcess.ContainsKey(0))
                                                                    {
                                                                        objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Proposed, objSpineUserIdentity);
                                                                    }
                                                                    else if (!empNoInProcess.ContainsKey(0) && !empNoInProcess.ContainsValue("N"))
                                                                    {
                                                                        objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Proposed, objSpineUserIdentity);
                                                                    }
                                                                }
                                                                // Loads the employee's existing structure. When none
                                                                // exists, a new monthly one is built with the
                                                                // employee's grade, so a first-time employee can
                                                                // still be imported.
                                                                objSalaryStructure = objSalaryPayDB.GetItem(objEmployee.emp_code, 0);
                                                                if (objEmployee != null && objSalaryStructure == null)
                                                                {
                                                                    GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                                                                    objSalaryStructure = new SalaryStructure();
                                                                    objSalaryStructure.objEmployee = objEmployee;
                                                                    objSalaryStructure.objGrade = objGradeManager.GetItem(objEmployee.GradeId);
                                                                    objSalaryStructure.month_daily = "M";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ErrorMsg = string.Format("{0} is incorrect at line no. {1}.", emp_t_codeCaption, noOfLines);
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ErrorMsg = string.Format("{0} is missing at line no. {1}.", emp_t_codeCaption, noOfLines);
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The heading name, not the field position alone,
                                                        // decides how a value is applied. Where a Currency
                                                        // Name column is present, every line must give it a
                                                        // value.
                                                        if (headerLine[iColumnNo].ToLower().ToString() == "currency name")
                                                        {
                                                            if (data != "")
                                                            {
                                                                // The name is looked up among all currencies,
                                                                // retired ones included. A retired name is therefore
                                                                // found here and rejected only below.
                                                                Currency currency = lstCurrency.Where(a => a.CurrencyName.ToLower() == data.ToLower()).FirstOrDefault();
                                                                int? prevCurrency = objSalaryStructure.CurrencyId;
                                                                if (currency != null)
                                                                {
                                                                    objSalaryStructure.CurrencyId = currency.CurrencyId;

                                                                    // The retired check runs only when the line changes
                                                                    // the currency, so keeping a structure's existing
                                                                    // currency is accepted. For example, a structure
                                                                    // already on currency 5 that names 5 again passes,
                                                                    // while moving it to a retired 7 returns the
                                                                    // retired-currency message and ends the import.
                                                                    if (prevCurrency != objSalaryStructure.CurrencyId && objSalaryStructure.CurrencyId != null)
                                                                    {
                                                                        var lstDataForCurrencyChange = lstActiveCurrency?.Where(x => x.CurrencyId == Convert.ToInt32(objSalaryStructure.CurrencyId))?.ToList();

                                                                        // When lstActiveCurrency is null the comparison
                                                                        // becomes null == 0, which is false, so no error is
                                                                        // raised.
                                                                        if (lstDataForCurrencyChange?.Count() == 0)
                                                                        {
                                                                            return String.Format("Retired Currency selected at line no {0}", noOfLines);
                                                                        }

                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    ErrorMsg = string.Format("No such '{0}' currency name exists at line no. {1}.", data, noOfLines);
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ErrorMsg = string.Format("Currency Name is missing at line no. {0}.", noOfLines);
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Empty value fields are skipped, leaving whatever
                                                            // the loaded or new structure already holds for that
                                                            // component.
                                                            if (data != "")
                                                            {
                                                                // col_code is looked up only among components of the
                                                                // employee's grade, matched by heading name. A
                                                                // heading with no component in that grade yields
                                                                // null, and its value is ignored without a message.
                                                                var currentColumn = lstSalaryComponent.Where(a => a.objGrade.GradeId == objEmployee.GradeId && a.col_name.ToLower().Trim() == headerLine[iColumnNo].ToLower().Trim())?.FirstOrDefault()?.col_code;
                                                                if (headerLine[iColumnNo].ToLower().Trim().ToString() == "sys_basic")
                                                                {
                                                                    objSalaryStructure.basic = Convert.ToDouble(data);
                                                                }
                                                                else if (!string.IsNullOrEmpty(currentColumn))
                                                                {
                                                                    // col_code names a property on SalaryStructure, and
                                                                    // that property type's TypeConverter parses the
                                                                    // text; for a double property, "1500.50" becomes
                                                                    // 1500.5. Text the converter cannot parse throws and
                                                                    // is reported by the catch.
                                                                    Type objectType = objSalaryStructure.GetType().GetProperty(currentColumn)?.PropertyType;
                                                                    TypeConverter cn = TypeDescriptor.GetConverter(objectType);
                                                                    object o = cn.ConvertFromString(data.ToString());
                                                                    objSalaryStructure.GetType().GetProperty(currentColumn)?.SetValue(objSalaryStructure, o);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    iColumnNo = iColumnNo + 1;
                                                }
                                                // Any message other than the slip numbers ends the
                                                // read loop at once, so later lines are neither
                                                // parsed nor saved.
                                                if (ErrorMsg != string.Empty && ErrorMsg != slipNOS)
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Blank lines do not stop the import; they only
                                                // count toward the no-employee check after the loop.
                                                error = error + 1;
                                                continue;
                                            }
                                        }

                                        //savesalary structure
                                        if (objEmployee != null)
                                        {
                                            // Builds a monthly structure for the employee's grade
                                            // if none was loaded or created during parsing.
                                            if (objSalaryStructure == null)
                                            {
                                                GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                                                objSalaryStructure = new SalaryStructure();
                                                objSalaryStructure.objEmployee = objEmployee;
                                                objSalaryStructure.objGrade = objGradeManager.GetItem(objEmployee.GradeId);
                                                objSalaryStructure.month_daily = "M";
                                            }
                                            if (objNewEmpComponent == null)
                                            {
                                                // Narrows the components fetched without a type
                                                // filter to the employee's grade for filling the
                                                // spread.
                                                objNewEmpComponent = lstOtherSalaryComponent.Where(a => a.objGrade.GradeId == objEmployee.GradeId).ToList();
                                            }
                                            // The shared spread is cleared and rebuilt for every
                                            // employee, so when SaveSalaryStructure reads it, the
                                            // grid holds only this line's structure. The order of
                                            // clear, load, fill and save must be kept.
                                            FpSpread1.Rows.Remove(0, FpSpread1.Rows.Count);
                                            FpSpread1.Columns.Remove(0, FpSpread1.Columns.Count);
                                            salarySpreadLoad(FpSpread1);
                                            tabName = "emppay";
                                            // Passes the fill the first emppay processing row for
                                            // this employee, or null if there is none.
                                            var empSalInfo = objSalaryProcessDB.SalaryProcessEmployeeList(null, 0, objEmployee.emp_code, "emppay", false).FirstOrDefault();
                                            // If the fill returns false, nothing is saved and a
                                            // failure message stops parsing of later lines.
                                            if (salarySpreadFill(FpSpread1, objNewEmpComponent, empSalInfo, objSalaryStructure, lstColumnSetup, lstAppSetUp, null, false, false, flag))
                                            {
                                                int componentSlipNOS = 0;
                                                // A blank mode saves directly, while a non-blank
                                                // mode goes through the pending check below. Exactly
                                                // one of the two save paths runs for each employee.
                                                if (String.IsNullOrWhiteSpace(makerCheckerImport))
                                                {
                                                    // The structure is saved from the spread.
                                                    // componentSlipNOS and slipNOS are updated by
                                                    // reference, and a negative result is treated as a
                                                    // failure.
                                                    int isSave = SaveSalaryStructure(FpSpread1, objEmployee.emp_code, objSalaryStructure.month_daily, objSalaryStructure.CurrencyId, ref componentSlipNOS, ref slipNOS, false, "", true, "", empIdWageUpdated);
                                                    if (isSave > 0 && !String.IsNullOrEmpty(makerCheckerImport))
                                                    {
                                                        SaveSalaryMakerChecker(objEmployee.emp_code, makerCheckerImport, "", componentSlipNOS);
                                                    }
                                                    UserLog userLog = new UserLog();
                                                    // In this branch the mode is blank, so neither "C"
                                                    // nor "M" matches and the log module ends as the
                                                    // bulk label.
                                                    userLog.ModuleId = objSalaryPayType == SalaryStructure.SalaryPayType.Confirmed ? "Salary Structure" : "Proposed";
                                                    if (makerCheckerImport == "C")
                                                    {
                                                        userLog.ModuleId = "Salary Structure (Approved)";
                                                    }
                                                    else if (makerCheckerImport == "M")
                                                    {
                                                        userLog.ModuleId = "Salary Structure (Proposed)";
                                                    }
                                                    else
                                                    {
                                                        userLog.ModuleId = "Salary Structure (Bulk)";
                                                    }
                                                    userLog.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.Add;
                                                    // A result of 0 counts as success. On failure,
                                                    // ErrorMsg carries the grade, code and slip numbers;
                                                    // because it then differs from slipNOS, the
                                                    // remaining lines are read but no longer parsed or
                                                    // saved.
                                                    if (isSave < 0)
                                                    {
                                                        userLog.Remarks = userLog.ModuleId + " : failed to structure for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                        ErrorMsg = "Failed to Save Multiple Salary Structure" + string.Format(" for the Grade : " + objSalaryStructure.objGrade.grade + " and for the " + emp_t_codeCaption + " : " + objSalaryStructure.objEmployee.emp_t_code + ", " + slipNOS);
                                                    }
                                                    else
                                                    {
                                                        // Setting ErrorMsg to slipNOS marks the line as done
                                                        // while letting the guard accept the next line.
                                                        ErrorMsg = slipNOS;
                                                        userLog.Remarks = userLog.ModuleId + " : successfully import structure for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                    }

                                                    // One log entry is written per employee that reaches
                                                    // the save, whether it succeeded or failed.
                                                    AddLog(userLog);
                                                }
                                                // if makercheck , files update - Start
                                                if (!String.IsNullOrWhiteSpace(makerCheckerImport))
                                                {
                                                    // An employee already pending in the proposed table
                                                    // for this mode is not saved. Their code is returned
                                                    // in ImportFailedEmpMkrCkr, ErrorMsg is left
                                                    // unchanged, and the import goes on with the next
                                                    // line.
                                                    if (!objSalaryStructureDB.CheckIfExistsInEmpPayProposed(objEmployee.emp_code, makerCheckerImport))
                                                    {
                                                        // Performs the same save, maker-checker record and
                                                        // logging as the direct path. Here the mode is
                                                        // non-blank, so a positive result always writes the
                                                        // maker-checker record, and the log module follows
                                                        // "C", "M", or the bulk label for any other mode
                                                        // such as "R".
                                                        int isSave = SaveSalaryStructure(FpSpread1, objEmployee.emp_code, objSalaryStructure.month_daily, objSalaryStructure.CurrencyId, ref componentSlipNOS, ref slipNOS, false, "", true, "", empIdWageUpdated);
                                                        if (isSave > 0 && !String.IsNullOrEmpty(makerCheckerImport))
                                                        {
                                                            SaveSalaryMakerChecker(objEmployee.emp_code, makerCheckerImport, "", componentSlipNOS);
                                                        }
                                                        UserLog userLog = new UserLog();
                                                        userLog.ModuleId = objSalaryPayType == SalaryStructure.SalaryPayType.Confirmed ? "Salary Structure" : "Proposed";
                                                        if (makerCheckerImport == "C")
                                                        {
                                                            userLog.ModuleId = "Salary Structure (Approved)";
                                                        }
                                                        else if (makerCheckerImport == "M")
                                                        {
                                                            userLog.ModuleId = "Salary Structure (Proposed)";
                                                        }
                                                        else
                                                        {
                                                            userLog.ModuleId = "Salary Structure (Bulk)";
                                                        }
                                                        userLog.ActionId = (byte)SpinePayCommon.BO.UserLog.UserLogMode.Add;
                                                        if (isSave < 0)
                                                        {
                                                            userLog.Remarks = userLog.ModuleId + " : failed to structure for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                            ErrorMsg = "Failed to Save Multiple Salary Structure" + string.Format(" for the Grade : " + objSalaryStructure.objGrade.grade + " and for the " + emp_t_codeCaption + " : " + objSalaryStructure.objEmployee.emp_t_code + ", " + slipNOS);
                                                        }
                                                        else
                                                        {
                                                            ErrorMsg = slipNOS;
                                                            userLog.Remarks = userLog.ModuleId + " : successfully import structure for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                        }

                                                        AddLog(userLog);
                                                    }
                                                    else
                                                    {
                                                        ImportFailedEmpMkrCkr.Add(objSalaryStructure.objEmployee.emp_t_code);
                                                    }
                                                }
                                                // if makercheck , files update - End
                                            }
                                            else
                                            {
                                                // A failed fill saves nothing. The message differs
                                                // from slipNOS, so later lines are no longer parsed.
                                                ErrorMsg = "Failed to save Multiple Salary Structure" + String.Format(" for the Grade : {0} and for the {1} : {2}", objSalaryStructure.objGrade.grade, emp_t_codeCaption, objSalaryStructure.objEmployee.emp_t_code);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the file holds only the heading line.
                                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                                }
                            }
                        }
                        else
                        {
                            // No heading matched the caption, so no line is read.
                            ErrorMsg = "'" + emp_t_codeCaption + "' column is not present. Please refer the name in given table.";
                        }
                    }
                    else
                    {
                        // An empty first line, or an empty file where ReadLine returns null, is
                        // reported as missing headings.
                        ErrorMsg = "Column Names(Headings) are not present.";
                    }
                }
                // If every data line was blank, the result is NoEmployeeFound; a heading plus
                // three empty lines gives noOfLines 4 and error 3. Otherwise the result is either
                // an error message or, after success, the slip numbers of the last save.
                if (ErrorMsg == string.Empty && error == (noOfLines - 1))
                {
                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                }
                return ErrorMsg;
            }
            catch (Exception ex)
            {
                // The exception is logged against the type named by MYNAMESPACE. The caller
                // receives text instead of an exception, with noOfLines and the zero-based
                // iColumnNo at the point of failure.
                Type objectType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.ImportFailed, ex, objectType, ExceptionHandler.ExceptionType.CUSTOM_ERROR);
                return String.Format("Error: Line no. {0} column no. {1}, {2}", noOfLines, iColumnNo, ex.Message);
            }
        }

        #endregion

        #region Salary-Structure-DB

        /// <summary>
        /// Gets the structure change indicator for the given batch and month.
        /// </summary>
        public int GetEmpStructureChanged(int batchId, int mnth_year)
        {
            // Delegates to the shared objSalaryStructureDB field, which uses whatever pay type
            // that instance was last built with; SaveSalaryMakerChecker replaces that instance.
            return objSalaryStructureDB.GetEmpStructureChanged(batchId, mnth_year);
        }

        /// <summary>
        /// Records the maker-checker state for one employee after a save, passing the mode letter
        /// and the slip serial number filled by SaveSalaryStructure.
        /// </summary>
        private void SaveSalaryMakerChecker(int emp_code, string makerCheckerType, string saveType, int slipSrNo)
        {
            try
            {
                // Replaces the shared objSalaryStructureDB field with a new instance of the
                // configured pay type. Later uses of that field in this class, including the
                // pending check and GetEmpStructureChanged, go through this instance.
                objSalaryStructureDB = new SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                objSalaryStructureDB.SaveSalaryMakerChecker(emp_code, makerCheckerType, saveType, slipSrNo);
            }
            catch (Exception)
            {
                // A throw with no operand passes the exception to the import's catch with its
                // original stack trace.
                throw;
            }
        }

        #endregion
    }
}
