/*
 * Imports attendance days or salary-structure amounts for one month from a tab- or comma-separated
 * file into each employee's salary record. The header row is matched against the caller's salary
 * column captions and an employee-code column, whose caption comes from the "empinfo" page fields,
 * to build a list of column codes by position. Each data row is resolved to an employee through
 * dtEmployee. Its values are converted to the matching SalaryStructure property types and
 * range-checked, then merged into that month's stored record or saved as a new one. Attendance
 * imports also recompute present and paid days, and every outcome is reported through the returned
 * message string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic;
using DaldeNix.BLL;
using DaldeNix.DAL;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BLL;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Returns ErrorMsg, or an early message when a value fails to convert or falls outside the
        /// amount limits. Rows read before such a message have already been saved, because saving
        /// happens row by row. Any exception is caught below, logged, and turned into a message
        /// that includes the line and column counters.
        /// </summary>
        public string ImportAtPayDaysOrSalary(string sFileWithPath, DraroTro.BO.Salary.Enum.ImportType enumImportType, int mnth_year, bool DoNotUpdateZero, List<SalaryColumn> lstUserSalaryColumn, DataTable dtEmployee)
        {
            // Column counter, shared by the header loop and the row loop; the outer catch reports
            // it as the failing column.
            int iColumnNo = 0;
            int linecount = 0;

            // Counts rows whose employee code was not found in dtEmployee; compared with linecount
            // at the end.
            int respctrec = 0;
            try
            {
                bool blnProperFile = true;
                List<string> listColumnCodes = new List<string>();

                // Loads the full Employee for each matched row, by emp_code.
                var objEmployeeManager = new EmployeeManager(objSpineUserIdentity);

                List<SalaryColumn> lstSalaryColumnsActiveForCurrentMonth = null;

                var objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
                // Field definitions for the employee info page; only used to find the caption the
                // file uses for the employee-code column.
                List<PageField> pflist = objPageFieldManager.GetList("empinfo", false, false);

                AppSetUpManager objAppSetupManager = new AppSetUpManager(objSpineUserIdentity);
                // When this setup value is missing or "0", the salary-structure import also
                // accepts the SalaryStructureOtherColumns group (see below).
                AppSetUp objAppSetup = objAppSetupManager.GetItem("Process", "DntModReim");
                // The employee code is removed from the salary columns so that its header is
                // recognised only through the page-field caption below.
                lstUserSalaryColumn = lstUserSalaryColumn.Where(a => a.col_code != "emp_t_code").ToList();
                // Requires the page fields to contain emp_t_code; otherwise this throws and the
                // outer catch returns the error message.
                string emp_t_codeCaption = pflist.Where(b => b.FieldName == "emp_t_code").FirstOrDefault().FieldCaption;

                using (StreamReader objRead = new StreamReader(sFileWithPath))
                {
                    // Any path containing ".txt" is read as tab-separated; every other file is
                    // read as comma-separated.
                    char separator = '\0';
                    if (sFileWithPath.Contains(".txt"))
                        separator = '\t';
                    else
                        separator = ',';

                    // The first line is the header; an empty or missing first line skips the whole
                    // import body.
                    string line = objRead.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        string[] arrColumn = line.Split(separator);
                        // The header must contain the employee-code caption, compared without
                        // regard to case, or the file is rejected.
                        if (arrColumn.FirstOrDefault(a => a.ToLower() == emp_t_codeCaption.ToLower()) != null)
                        {
                            // Only the salary-structure import restricts columns to those active
                            // for the month. For other import types this list stays null, and the
                            // active-column checks below are skipped.
                            if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.SalaryStructure)
                            {
                                var enumCols = new List<object>();
                                enumCols.Add(SalaryColumn.SalaryColumnType.SalaryStructure);
                                if (objAppSetup == null || objAppSetup.SetupValue == "0")
                                {
                                    enumCols.Add(SalaryColumn.SalaryColumnType.SalaryStructureOtherColumns);
                                }
                                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                                lstSalaryColumnsActiveForCurrentMonth = objSalaryColumnManager.GetList<object>(0, enumCols);
                            }

                            // Builds listColumnCodes in header order, so that listColumnCodes[i]
                            // names the property for the i-th value of every data row.
                            foreach (string data in arrColumn)
                            {
                                // Header cells are matched to salary columns by display name,
                                // ignoring case, not by code.
                                SalaryColumn objSalaryColumnByCaption = lstUserSalaryColumn.FirstOrDefault(a => a.col_name.ToLower() == data.ToLower());
                                SalaryColumn objSalaryColumnActiveForCurrentMonthByCaption = lstSalaryColumnsActiveForCurrentMonth == null ? null : lstSalaryColumnsActiveForCurrentMonth.Where(x => x.col_name.ToLower() == data.ToLower()).FirstOrDefault();

                                // For the employee-code column the header text itself is stored,
                                // not a code. The row loop recognises that position by comparing
                                // the entry with the caption again.
                                if (objSalaryColumnByCaption == null
                                    && data.ToLower() == emp_t_codeCaption.ToLower())
                                {
                                    listColumnCodes.Add(data);
                                }
                                else
                                {
                                    // The first unknown header stops the loop and marks the file
                                    // as improper, so no rows are imported.
                                    if (objSalaryColumnByCaption == null)
                                    {
                                        blnProperFile = false;
                                        ErrorMsg = "Column '" + data + "' is an invalid column(Either there could be spelling mistake or extra space).";
                                        break;
                                    }
                                    else if (objSalaryColumnActiveForCurrentMonthByCaption == null && enumImportType == DraroTro.BO.Salary.Enum.ImportType.SalaryStructure)
                                    {
                                        blnProperFile = false;
                                        ErrorMsg = "Column '" + data + "' is an invalid column(Column is unavailable to import).";
                                        break;
                                    }
                                    else if (listColumnCodes.Contains(objSalaryColumnByCaption.col_code))
                                    {
                                        objSalaryColumnByCaption = lstSalaryColumnsActiveForCurrentMonth.FirstOrDefault(x => x.col_name.ToLower() == data.ToLower() && !listColumnCodes.Contains(x.col_code));
                                        if (objSalaryColumnByCaption != null)
                                        {
                                            listColumnCodes.Add(objSalaryColumnByCaption.col_code);
                                        }
                                    }
                                    else
                                    {
                                        listColumnCodes.Add(objSalaryColumnByCaption.col_code);
                                    }
                                }
                                // iColumnNo is left at the header length; the row loop resets it
                                // for each row.
                                iColumnNo += 1;
                            }

                            if (blnProperFile)
                            {
                                // A file with only a header row sets the no-employee message
                                // instead of importing.
                                if (!objRead.EndOfStream)
                                {
                                    // To Import Records in Loop only if file is not empty
                                    while (objRead.EndOfStream == false)// To Import Records in Loop
                                    {
                                        line = objRead.ReadLine();
                                        // method importing rows/records in columns
                                        objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Import, objSpineUserIdentity);

                                        // objBO collects the row's values when no record exists
                                        // yet; objSalaryStructure holds the stored record, or
                                        // objBO itself for a new one.
                                        SalaryStructure objBO = new SalaryStructure();
                                        SalaryStructure objSalaryStructure = new SalaryStructure();
                                        string[] arr = line.Split(separator);
                                        Employee objEmployee = null;
                                        // intEmp and intMonthYear start at 0 for each row, so the
                                        // first value column of the row triggers the lookup of the
                                        // stored record.
                                        iColumnNo = 0;
                                        bool isSalaryStrucExist = false;
                                        int intMonthYear = 0;
                                        int intEmp = 0;

                                        // Column code to value, for a partial update of an
                                        // existing record; only codes added here are written.
                                        Dictionary<string, object> dicKeyValues = new Dictionary<string, object>();
                                        foreach (string data in arr)
                                        {
                                            // Recognises the employee-code position because the
                                            // header loop stored the caption text there.
                                            if (listColumnCodes[iColumnNo].ToLower() == emp_t_codeCaption.ToLower())
                                            {
                                                // Matches the cell against emp_t_code in dtEmployee,
                                                // ignoring case. A null table gives no match, so
                                                // every row is then skipped.
                                                DataRow drEmployee = dtEmployee?.AsEnumerable()?.Where(a => Convert.ToString(a["emp_t_code"]).ToLower() == data.ToLower())?.FirstOrDefault();
                                                if (drEmployee != null)
                                                {
                                                    // Conversion.Val reads the leading number of
                                                    // emp_code, so the value is parsed even when stored
                                                    // as text.
                                                    objEmployee = objEmployeeManager.GetItem(Convert.ToInt32(Conversion.Val(string.Format("{0}", drEmployee["emp_code"]))));
                                                }
                                                else
                                                {
                                                    // An unknown employee skips the rest of the row.
                                                    // objEmployee stays null, so nothing is saved for
                                                    // it, but linecount still counts the row.
                                                    respctrec += 1;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // The column code doubles as a SalaryStructure
                                                // property name; its type selects the TypeConverter
                                                // used to parse the cell.
                                                Type dataType = objBO.GetType().GetProperty(listColumnCodes[iColumnNo])?.PropertyType;
                                                TypeConverter tc = TypeDescriptor.GetConverter(dataType);
                                                object convertedData = null;

                                                try
                                                {
                                                    // An empty cell in a double column is read as 0, so
                                                    // it passes conversion and the range check.
                                                    if (dataType.Name == "Double" && data.ToString() == "")
                                                    {
                                                        convertedData = tc.ConvertFromString("0");
                                                    }
                                                    else
                                                    {
                                                        convertedData = tc.ConvertFromString(data.ToString());
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    // A cell that cannot be converted ends the whole
                                                    // import. Example: a letter in the second column of
                                                    // the third data row gives "Line no. 3 column no.
                                                    // 2".
                                                    return string.Format("Error: Line no. {0} column no. {1}, due to invalid data.", (linecount + 1), (iColumnNo + 1));
                                                }

                                                // Loads the stored record only once per row, on its
                                                // first value column. This relies on the employee
                                                // column coming earlier in the row so that
                                                // objEmployee is already set.
                                                if (intEmp != objEmployee.emp_code || intMonthYear != mnth_year)
                                                {
                                                    objSalaryStructure = objSalaryPayDB.GetItem(objEmployee.emp_code, mnth_year);
                                                    if (objSalaryStructure != null)
                                                    {
                                                        isSalaryStrucExist = true;
                                                    }
                                                    else
                                                    {
                                                        isSalaryStrucExist = false;
                                                        // A new record's days are worked out from its own
                                                        // values, which the row sets on objBO below.
                                                        objSalaryStructure = objBO;
                                                    }
                                                    intMonthYear = mnth_year;
                                                    intEmp = objEmployee.emp_code;
                                                }


                                                // An existing record is updated through
                                                // dicKeyValues, while a new record gets its values
                                                // set on objBO through reflection.
                                                if (isSalaryStrucExist)
                                                {
                                                    // Values for an existing record are only collected
                                                    // when RedProc is 0 or P_Count is above 0; otherwise
                                                    // the row leaves the stored record unchanged.
                                                    if (objSalaryStructure.RedProc == 0 || objSalaryStructure.P_Count > 0)
                                                    {
                                                        if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.SalaryStructure)
                                                        {
                                                            // Only columns active for the employee's grade, or
                                                            // month_daily, take the file value. Any other column
                                                            // is written as 0 for this employee.
                                                            if ((lstSalaryColumnsActiveForCurrentMonth.Exists(a => a.col_code == listColumnCodes[iColumnNo] && a.objGrade.GradeId == objEmployee.GradeId)) || listColumnCodes[iColumnNo] == "month_daily")
                                                            {
                                                                if (dataType == typeof(double))
                                                                {
                                                                    // Amounts must lie within
                                                                    // SpreadFunctions.MinAmountLimit..MaxAmountLimit
                                                                    // inclusive; a value outside this range ends the
                                                                    // import with a message naming the header and
                                                                    // employee code.
                                                                    if ((double)convertedData >= SpreadFunctions.MinAmountLimit
                                                                            && (double)convertedData <= SpreadFunctions.MaxAmountLimit)
                                                                    {
                                                                        // With DoNotUpdateZero, a zero (or empty) cell is
                                                                        // left out of the update, so the stored value is
                                                                        // kept.
                                                                        if (DoNotUpdateZero)
                                                                        {
                                                                            if ((double)convertedData != 0)
                                                                            {
                                                                                dicKeyValues.Add(listColumnCodes[iColumnNo], convertedData);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            dicKeyValues.Add(listColumnCodes[iColumnNo], (double)convertedData);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        return arrColumn[iColumnNo] + " " + string.Format(SylaTec.Properties.Resources.RangeBetween, SpreadFunctions.MinAmountLimit, SpreadFunctions.MaxAmountLimit) + " for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    dicKeyValues.Add(listColumnCodes[iColumnNo], convertedData);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                dicKeyValues.Add(listColumnCodes[iColumnNo], 0);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Other import types apply the same range and zero
                                                            // rules without the grade check.
                                                            if (dataType == typeof(double))
                                                            {
                                                                if ((double)convertedData >= SpreadFunctions.MinAmountLimit
                                                                        && (double)convertedData <= SpreadFunctions.MaxAmountLimit)
                                                                {
                                                                    if (DoNotUpdateZero)
                                                                    {
                                                                        if ((double)convertedData != 0)
                                                                        {
                                                                            dicKeyValues.Add(listColumnCodes[iColumnNo], convertedData);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        dicKeyValues.Add(listColumnCodes[iColumnNo], (double)convertedData);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    return arrColumn[iColumnNo] + " " + string.Format(SylaTec.Properties.Resources.RangeBetween, SpreadFunctions.MinAmountLimit, SpreadFunctions.MaxAmountLimit) + " for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                dicKeyValues.Add(listColumnCodes[iColumnNo], convertedData);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // For a new record in the salary-structure import,
                                                    // values are set with the same amount range check that
                                                    // the other paths apply.
                                                    if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.SalaryStructure)
                                                    {
                                                        // For a new record, columns not active for the grade
                                                        // are not set at all, so they keep the
                                                        // SalaryStructure default instead of an explicit 0.
                                                        if ((lstSalaryColumnsActiveForCurrentMonth.Exists(a => a.col_code == listColumnCodes[iColumnNo] && a.objGrade.GradeId == objEmployee.GradeId)) || listColumnCodes[iColumnNo] == "month_daily")
                                                        {
                                                            if (dataType == typeof(double) && ((double)convertedData < SpreadFunctions.MinAmountLimit || (double)convertedData > SpreadFunctions.MaxAmountLimit))
                                                            {
                                                                return arrColumn[iColumnNo] + " " + string.Format(SylaTec.Properties.Resources.RangeBetween, SpreadFunctions.MinAmountLimit, SpreadFunctions.MaxAmountLimit) + " for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                            }
                                                            objBO.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objBO, convertedData);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // New records in other import types set every
                                                        // column, zeros included; DoNotUpdateZero is not
                                                        // applied on this path.
                                                        if (dataType == typeof(double))
                                                        {
                                                            if ((double)convertedData >= SpreadFunctions.MinAmountLimit
                                                                    && (double)convertedData <= SpreadFunctions.MaxAmountLimit)
                                                            {
                                                                objBO.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objBO, convertedData);
                                                            }
                                                            else
                                                            {
                                                                return arrColumn[iColumnNo] + " " + string.Format(SylaTec.Properties.Resources.RangeBetween, SpreadFunctions.MinAmountLimit, SpreadFunctions.MaxAmountLimit) + " for " + emp_t_codeCaption + " : " + objEmployee.emp_t_code;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            objBO.GetType().GetProperty(listColumnCodes[iColumnNo])?.SetValue(objBO, convertedData);
                                                        }
                                                    }
                                                }
                                            }
                                            iColumnNo += 1;
                                        }

                                        // Only rows with a resolved employee are saved; skipped
                                        // rows reach here with objEmployee still null.
                                        if (objEmployee != null)
                                        {
                                            // Atpay Calculations

                                            double day_present = 0;
                                            double day_paid = 0;

                                            if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.AttendanceStructure)
                                            {
                                                // A value given in the file takes priority. Any
                                                // leave or day column missing from the row falls
                                                // back to the value already stored for that employee
                                                // and month, or for a new record to the value the row
                                                // set on it.
                                                double sk_leave = dicKeyValues.ContainsKey("sk_leave") ? (double)dicKeyValues["sk_leave"] : objSalaryStructure.sk_leave;
                                                double priv_leave = dicKeyValues.ContainsKey("priv_leave") ? (double)dicKeyValues["priv_leave"] : objSalaryStructure.priv_leave;
                                                double cas_leave = dicKeyValues.ContainsKey("cas_leave") ? (double)dicKeyValues["cas_leave"] : objSalaryStructure.cas_leave;
                                                double compen_leave_enjoy = dicKeyValues.ContainsKey("compen_leave_enjoy") ? (double)dicKeyValues["compen_leave_enjoy"] : objSalaryStructure.compen_leave_enjoy;
                                                double othLeave = dicKeyValues.ContainsKey("OthLeave") ? (double)dicKeyValues["OthLeave"] : objSalaryStructure.OthLeave;
                                                double leave_wo_pay = dicKeyValues.ContainsKey("leave_wo_pay") ? (double)dicKeyValues["leave_wo_pay"] : objSalaryStructure.leave_wo_pay;
                                                double day_absent = dicKeyValues.ContainsKey("day_absent") ? (double)dicKeyValues["day_absent"] : objSalaryStructure.day_absent;
                                                double l1 = dicKeyValues.ContainsKey("L1") ? (double)dicKeyValues["L1"] : objSalaryStructure.L1;
                                                double l2 = dicKeyValues.ContainsKey("L2") ? (double)dicKeyValues["L2"] : objSalaryStructure.L2;
                                                double l3 = dicKeyValues.ContainsKey("L3") ? (double)dicKeyValues["L3"] : objSalaryStructure.L3;
                                                double l4 = dicKeyValues.ContainsKey("L4") ? (double)dicKeyValues["L4"] : objSalaryStructure.L4;
                                                double l5 = dicKeyValues.ContainsKey("L5") ? (double)dicKeyValues["L5"] : objSalaryStructure.L5;
                                                double hr_rate = dicKeyValues.ContainsKey("hr_rate") ? (double)dicKeyValues["hr_rate"] : objSalaryStructure.hr_rate;
                                                double wkly_off = dicKeyValues.ContainsKey("wkly_off") ? (double)dicKeyValues["wkly_off"] : objSalaryStructure.wkly_off;
                                                double paid_holiday = dicKeyValues.ContainsKey("paid_holiday") ? (double)dicKeyValues["paid_holiday"] : objSalaryStructure.paid_holiday;

                                                // Present days are the month's total days minus
                                                // every leave and absence column. Example: tot_day
                                                // 30, sk_leave 1, day_absent 2 and the rest 0 give
                                                // 27.
                                                day_present = objSalaryStructure.tot_day - (hr_rate + sk_leave + priv_leave + cas_leave + compen_leave_enjoy + othLeave + leave_wo_pay + day_absent + l1 + l2 + l3 + l4 + l5);

                                                // The grade's WklyOff value chooses what paid days
                                                // exclude. "W" also subtracts weekly offs, "Y"
                                                // subtracts weekly offs and paid holidays, and any
                                                // other value subtracts only hr_rate, absences and
                                                // leave without pay. Example: "W" with tot_day 30,
                                                // day_absent 2, leave_wo_pay 1, wkly_off 4 and
                                                // hr_rate 0 gives 23.
                                                if (objSalaryStructure.objGrade.WklyOff == "W")
                                                {
                                                    day_paid = objSalaryStructure.tot_day - (hr_rate + day_absent + leave_wo_pay + wkly_off);
                                                }
                                                else if (objSalaryStructure.objGrade.WklyOff == "Y")
                                                {
                                                    day_paid = objSalaryStructure.tot_day - (hr_rate + day_absent + leave_wo_pay + wkly_off + paid_holiday);
                                                }
                                                else
                                                {
                                                    day_paid = objSalaryStructure.tot_day - (hr_rate + day_absent + leave_wo_pay);
                                                }
                                            }
                                            // End Atpay Calculations

                                            if (isSalaryStrucExist)
                                            {
                                                // An existing record is only written when the row
                                                // added at least one value, so a row whose cells
                                                // were all skipped changes nothing.
                                                if (dicKeyValues != null && dicKeyValues.Count > 0)
                                                {
                                                    if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.AttendanceStructure)
                                                    {
                                                        // The recomputed day counts are written together
                                                        // with the row's values in the same save.
                                                        dicKeyValues.Add("day_present", day_present);
                                                        dicKeyValues.Add("day_paid", day_paid);
                                                    }
                                                    objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                                                    objSalaryAtPayDB.Save(dicKeyValues, mnth_year, objEmployee.emp_code, 0);
                                                }
                                            }
                                            else
                                            {
                                                // A new record needs its month and employee set
                                                // here, because the row only filled the value
                                                // columns.
                                                objBO.mnth_year = mnth_year;
                                                objBO.objEmployee = objEmployee;
                                                // month_daily defaults to "M" when the file did not
                                                // supply it.
                                                objBO.month_daily = string.IsNullOrEmpty(objBO.month_daily) ? "M" : objBO.month_daily;
                                                if (enumImportType == DraroTro.BO.Salary.Enum.ImportType.AttendanceStructure)
                                                {
                                                    objBO.day_present = day_present;
                                                    objBO.day_paid = day_paid;
                                                }
                                                objSalaryPayDB.Save(objBO);
                                            }
                                        }
                                        // Counts every data row, whether saved or skipped, and
                                        // feeds both the error line numbers and the final check.
                                        linecount += 1;
                                    }
                                }
                                else
                                {
                                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                                }
                            }
                        }
                        else
                        {
                            ErrorMsg = emp_t_codeCaption + " column is not present.";
                        }
                    }
                }

                // When every data row was skipped for an unknown employee, the result becomes the
                // no-employee message. Example: three rows, all unknown, give respctrec 3 and
                // linecount 3.
                if (respctrec == linecount && ErrorMsg == "")
                {
                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                }

                return ErrorMsg;
            }
            catch (Exception ex)
            {
                // The failure is logged under the type named by MYNAMESPACE before a message is
                // built from the counters.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.ImportFailed, ex, objType, ExceptionHandler.ExceptionType.DAL);

                // linecount and iColumnNo hold the position reached when the exception was thrown,
                // so the message points at the row and column in progress.
                return string.Format("Error: Line no. {0} column no. {1}, {2}", (linecount + 1), (iColumnNo + 2), ex.Message);
            }
        }
    }
}
