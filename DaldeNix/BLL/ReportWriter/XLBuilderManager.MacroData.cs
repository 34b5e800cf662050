/*
 * GetData turns report data into rows of display values for a spreadsheet report, keyed by macro
 * name. GetCommonData fills the macro definitions, the transaction table, the employee table,
 * attendance, currency, company, sponsor and bank data through its ref arguments. Each transaction
 * row then becomes one dictionary, and each requested body macro in it is resolved from the row,
 * the employee record, attendance records or a fixed rule. After all rows are built, the list is
 * optionally sorted and gets an optional totals row. Header macros are resolved last into the
 * caller's headerData. Row building, sorting, totals and headers all run only when the transaction
 * table has rows.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DraroTro.BO.Salary;
using DaldeNix.BLL.Attend;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        /// <summary>
        /// Returns one dictionary per transaction row, plus a trailing totals row when one is
        /// requested. Resolved header values are added to the caller's headerData under lower-cased
        /// macro keys. Every value is added with Dictionary.Add, so a key that is already present
        /// makes the call throw. Header values reuse the employee, company and sponsor data loaded
        /// for the body.
        /// </summary>
        public List<Dictionary<string, object>> GetData(XLBuilder objXLBuilder, ref string msg, ref Dictionary<string, object> headerData)
        {
            MacroMasterManager objMacroMasterManager = new MacroMasterManager(objSpineUserIdentity);
            List<Dictionary<string, dynamic>> lstDicData = new List<Dictionary<string, dynamic>>();
            Dictionary<string, dynamic> dic = new Dictionary<string, dynamic>();
            CurrencyManager objCurrencyManager = new CurrencyManager(objSpineUserIdentity);
            DailyAttenManager objDailyAttenManager = new DailyAttenManager(objSpineUserIdentity);
            Currency objCurrency = new Currency();
            // These start as non-null default dates. They are overwritten by GetDate for each
            // attendance macro before they are tested.
            DateTime? dt = default(DateTime), dtPrev = default(DateTime);
            string fieldName = "";
            // This running serial counter is shared by all rows, so @@srno keeps counting across
            // the whole report and does not restart per row.
            int srNo = 0;
            // This flag becomes true once any row resolves a field of type 11. Together with
            // showTotal, it decides whether a totals row is appended.
            bool blIsTotal = false;
            // Each macro is later added to a row dictionary with Add, so duplicates must go first.
            // Otherwise the second Add of the same key would throw.
            objXLBuilder.bodyMacroList = objXLBuilder.bodyMacroList.Distinct().ToList();
            // The header list may be null here, so the null-conditional keeps this step from
            // throwing. The header loop further down is skipped when the list is null.
            objXLBuilder.headerMacroList = objXLBuilder.headerMacroList?.Distinct()?.ToList();
            // These lists and tables start empty and are replaced through the ref arguments of
            // GetCommonData below. Body macros and header macros are told apart by membership in
            // lstBodyMacro and lstHeaderMacro.
            List<MacroMaster> lstBodyMacro = new List<MacroMaster>();
            List<MacroMaster> lstDBMacro = new List<MacroMaster>();
            List<MacroMaster> lstHeaderMacro = new List<MacroMaster>();
            DataTable dtTranData = new DataTable();
            DataTable empDt = new DataTable();
            List<ConstantMaster> objConstMasterList = new List<ConstantMaster>();
            Company objCompany = new Company();
            List<DailyAtten> objDailyAttenList = new List<DailyAtten>();
            List<DailyAtten> objDailyAttenListPrev = new List<DailyAtten>();
            SalaryMonth objSalaryMonth = new SalaryMonth();
            List<Currency> objCurrencyList = new List<Currency>();
            SalaryMonth SalaryMonthPrev = new SalaryMonth();
            List<MacroMaster> objMacroMaserList = new List<MacroMaster>();
            Sponsor objSponsor = new Sponsor();
            List<Bank> lstBank = new List<Bank>();
            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
            int currentSalaryMonth = 0;
            // A null or empty sortingOrder skips this step. The later sort block also checks for
            // null and empty.
            if (objXLBuilder.sortingOrder != null && objXLBuilder.sortingOrder.Count() > 0)
            {
                // These names are dropped from the sort keys before any row is built. Only the
                // remaining macro names are later used to index the row dictionaries when sorting.
                objXLBuilder.sortingOrder = objXLBuilder.sortingOrder.Where(x => x != "Branch").Where(x => x != "Department").Where(x => x != "Designation").Where(x => x != "Designation").Where(x => x != "Grade").Where(x => x != "EmpCode").Where(x => x != "EmpStatus").Where(x => x != "Division").Where(x => x != "Category").Where(x => x != "Project").Where(x => x != "Unit").ToList();
            }
            // This call must run before anything reads the report data, because it supplies every
            // list and table used below. Any message it produces comes back through msg.
            GetCommonData(objXLBuilder.objReportFilters, objXLBuilder.objStandardFilters, objXLBuilder.bodyMacroList, objXLBuilder.headerMacroList, objXLBuilder.includeSalary, objXLBuilder.includeStructure, objXLBuilder.includeAttendence, objXLBuilder.includeFNF, ref msg, ref lstBodyMacro, ref lstHeaderMacro, ref lstDBMacro, ref dtTranData, ref empDt, ref objConstMasterList, ref objCompany, ref objDailyAttenList, ref objDailyAttenListPrev, ref objCurrencyList, ref objSalaryMonth, ref SalaryMonthPrev, ref objMacroMaserList, ref objSponsor, ref lstBank);

            int curMonthYear = 0;
            int prevMonthYear = 0;
            // curMonthYear holds the month number before the salary month, and prevMonthYear holds
            // the year of that earlier month. For month 1 of year Y, that gives 12 and Y-1. For
            // month 5 of year Y, it gives 4 and Y.
            curMonthYear = objSalaryMonth.mnth == 1 ? 12 : objSalaryMonth.mnth - 1;
            prevMonthYear = objSalaryMonth.mnth == 1 ? objSalaryMonth.year - 1 : objSalaryMonth.year;

            if (dtTranData != null && dtTranData.Rows.Count > 0)
            {
                // Every transaction row yields exactly one dictionary, in table order, before the
                // optional sort.
                foreach (DataRow salaryRow in dtTranData.Rows)
                {
                    // The counter is set to 0 at the start of each row. So the branch below runs,
                    // and reloads the salary month, the previous month and attendance, for each
                    // row whose mnth_year is not 0.
                    currentSalaryMonth = 0;
                    if (currentSalaryMonth != Convert.ToInt32(salaryRow["mnth_year"]))
                    {
                        currentSalaryMonth = Convert.ToInt32(salaryRow["mnth_year"]);
                        objSalaryMonth = objSalaryMonthManager.GetItem(currentSalaryMonth);
                        curMonthYear = objSalaryMonth.mnth == 1 ? 12 : objSalaryMonth.mnth - 1;
                        prevMonthYear = objSalaryMonth.mnth == 1 ? objSalaryMonth.year - 1 : objSalaryMonth.year;
                        // The previous salary month is looked up by combining the year and month
                        // numbers derived on the two lines above.
                        SalaryMonthPrev = objSalaryMonthManager.GetItem(SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear));
                        if (objXLBuilder.includeAttendence)
                        {
                            // Attendance is loaded for this row's employee only. It covers the
                            // first to the last date of both the current salary month and the
                            // month before it.
                            objDailyAttenList = objDailyAttenManager.GetList(Convert.ToInt32(salaryRow["EMP_CODE"]), SylaTec.CommonFunctions.GetStartDateOfMonth(currentSalaryMonth), SylaTec.CommonFunctions.GetLastDateOfMonth(currentSalaryMonth));
                            objDailyAttenListPrev = objDailyAttenManager.GetList(Convert.ToInt32(salaryRow["EMP_CODE"]), SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear)));
                        }
                    }
                    else if (currentSalaryMonth == 0)
                    {
                        // This branch is reached only when mnth_year is 0. In that case, the month
                        // comes from the salary month that GetCommonData loaded.
                        currentSalaryMonth = SylaTec.CommonFunctions.MonthYear(objSalaryMonth.year, (int)objSalaryMonth.mnth);
                    }
                    // A fresh dictionary per row keeps earlier rows from being changed when later
                    // macros are added.
                    dic = new Dictionary<string, dynamic>();
                    foreach (var macro in objXLBuilder.bodyMacroList)
                    {
                        // Body macros are checked first. A macro that also appears among the
                        // header macros is therefore read from the transaction row.
                        if (lstBodyMacro.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Count() > 0)
                        {
                            fieldName = objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldName).FirstOrDefault();
                            // When the macro's FieldName is not a column of the transaction table,
                            // its FieldCaption is used as the column name instead.
                            fieldName = dtTranData.Columns.Contains(fieldName) ? fieldName : (objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldCaption).FirstOrDefault());
                            if (macro.ToUpper().Contains("AmtInWords".ToUpper()))
                            {
                                // The currency comes from the employee row whose code matches the
                                // report's empCode filter. A missing, null or non-positive value
                                // falls back to currency id 1 on the next line.
                                int? currencyId = empDt?.AsEnumerable()?.Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode)?.Select(y => Convert.ToInt32(Conversion.Val(Convert.ToString(y["CurrencyId"]))))?.FirstOrDefault();
                                currencyId = currencyId > 0 ? currencyId : 1;
                                objCurrency = objCurrencyList?.Where(x => x.CurrencyId == currencyId)?.FirstOrDefault();
                                // Taking the upper-case suffix out of FieldName leaves the column
                                // that holds the amount to be spelled out.
                                fieldName = objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldName).FirstOrDefault().ToString().Replace("_AmtInWords".ToUpper(), "");
                                // When the amount is zero, the word "Zero " is placed in front of
                                // the text that ConvertNumberToWord returns. A currency id of 0
                                // and null unit names are passed when no matching currency was
                                // found.
                                dic.Add(macro, Convert.ToDecimal(salaryRow[fieldName]) == 0 ? "Zero " + SylaTec.CommonFunctions.ConvertNumberToWord(objCurrency?.CurrencyId ?? 0, Convert.ToDouble(salaryRow[fieldName]), (objCurrency?.RupeeUnitName), (objCurrency?.PaisaUnitName)) : SylaTec.CommonFunctions.ConvertNumberToWord(objCurrency?.CurrencyId ?? 0, Convert.ToDouble(salaryRow[fieldName]), (objCurrency?.RupeeUnitName), (objCurrency?.PaisaUnitName)));
                            }
                            else
                            {
                                // FieldTypeId 12 marks a date field. Its value is formatted with
                                // the shared date format number.
                                if (objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 12)
                                {
                                    dic.Add(macro, Convert.ToString(SylaTec.CommonFunctions.FormatDate(Convert.ToDateTime(salaryRow[fieldName]), SylaTec.CommonFunctions.dateFormatNo)));
                                }
                                else if (objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 11)
                                {
                                    // Seeing a type-11 field in any row is enough to allow the
                                    // totals row later on.
                                    blIsTotal = true;
                                    // A zero value shows as "-". Fields from the DAYSSAL tab
                                    // always show two decimals with grouping. Other fields show
                                    // two decimals only when printDecimalPlace is set, and
                                    // otherwise are grouped with no decimals, so 1234.5 shows as
                                    // 1,235.
                                    dic.Add(macro, (Convert.ToDouble(salaryRow[fieldName]) == 0 ? "-" : objMacroMaserList.Any(x => x.MacroName.ToUpper() == macro.ToUpper() && x.TabName.ToUpper() == "DAYSSAL") ? string.Format("{0:0,0.00}", (Convert.ToDouble(salaryRow[fieldName]))) : (objXLBuilder.printDecimalPlace ? string.Format("{0:0,0.00}", (Convert.ToDouble(salaryRow[fieldName]))) : string.Format("{0:0,0}", (Convert.ToDouble(salaryRow[fieldName]))))));
                                }
                                else
                                {
                                    // Fields of any other type are stored as their plain string
                                    // form.
                                    dic.Add(macro, Convert.ToString(salaryRow[fieldName]));
                                }
                            }
                        }
                        else if (lstHeaderMacro.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Count() > 0)
                        {
                            // For the TRANSFERDATE field, the caption names the employee-table
                            // column instead of the field name.
                            if (objMacroMaserList.Any(x => x.MacroName.ToUpper() == macro.ToUpper() && x.FieldName.ToUpper() == "TRANSFERDATE"))
                            {
                                fieldName = objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldCaption).FirstOrDefault();
                            }
                            else
                            {
                                fieldName = objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldName).FirstOrDefault();
                            }
                            if (objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 12)
                            {
                                // Header fields always read the single employee row that matches
                                // objReportFilters.empCode, whatever the current transaction row
                                // is. A date that formats as "01-Jan-1900" is shown as an empty
                                // string.
                                dic.Add(macro, SylaTec.CommonFunctions.FormatDate(Convert.ToDateTime(empDt.AsEnumerable().Where(x => x.Field<Decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => Convert.ToString(x[fieldName])).FirstOrDefault()), SylaTec.CommonFunctions.dateFormatNo) == "01-Jan-1900" ? "" : SylaTec.CommonFunctions.FormatDate(Convert.ToDateTime(empDt.AsEnumerable().Where(x => x.Field<Decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => Convert.ToString(x[fieldName])).FirstOrDefault()), SylaTec.CommonFunctions.dateFormatNo));
                            }
                            else if (fieldName.ToLower() == "sex" || fieldName.ToLower() == "marital_status" || fieldName.ToLower() == "empstatus")
                            {
                                // Sex, marital status and employee status hold codes. Each code is
                                // mapped to its text through the constants whose ItemTypeId equals
                                // the lower-cased field name.
                                dic.Add(macro, objConstMasterList.Where(y => y.ItemTypeId == fieldName.ToLower()).Where(y => y.ItemCode == Convert.ToInt32(empDt.AsEnumerable().Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => x[fieldName]).FirstOrDefault())).Select(y => y.ItemText).FirstOrDefault());
                            }
                            else if (macro.ToUpper() == "@@EMPBANK_PRIMARY")
                            {
                                try
                                {
                                    // The primary bank name comes from the employee's BankId. Any
                                    // exception is swallowed, and then no entry is added for this
                                    // macro in this row.
                                    int? bankId = empDt?.AsEnumerable()?.Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode)?.Select(x => Convert.ToInt32(Conversion.Val(Convert.ToString(x["BankId"]))))?.FirstOrDefault();
                                    dic.Add(macro, bankId > 0 ? lstBank?.Where(x => x.Bankid == bankId)?.FirstOrDefault()?.BankName : "");
                                }
                                catch { }

                            }
                            else if (macro.ToLower() == "@@bankname")
                            {
                                // @@bankname uses StatutoryBankId rather than BankId. An id of 0
                                // or one without a matching bank gives an empty string or null.
                                int? bankId = empDt?.AsEnumerable()?.Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode)?.Select(x => Convert.ToInt32(Conversion.Val(Convert.ToString(x["StatutoryBankId"]))))?.FirstOrDefault();
                                dic.Add(macro, bankId > 0 ? lstBank?.Where(x => x.Bankid == bankId)?.FirstOrDefault()?.BankName : "");
                            }
                            else if (macro.ToLower() == "@@taxregime")
                            {
                                // The tax regime is resolved only when a starting month filter is
                                // set. Otherwise it is blank.
                                if (objXLBuilder.objReportFilters.fromMnth_year > 0)
                                {
                                    var FinancialYear = SylaTec.CommonFunctions.GetFinancialYear(SylaTec.CommonFunctions.GetStartDateOfMonth(objXLBuilder.objReportFilters.fromMnth_year));
                                    // The employee column is named from the financial year of the
                                    // starting month. If that year comes back as two four-digit
                                    // years joined by a hyphen, such as ABCD-EFGH, the column is
                                    // TaxRegime_CDGH. The second part's substring length is taken
                                    // from the first part.
                                    string TaxRegime = "TaxRegime_" + FinancialYear.Split('-')[0].Substring(2, FinancialYear.Split('-')[0].Length - 2) + FinancialYear.Split('-')[1].Substring(2, FinancialYear.Split('-')[0].Length - 2);

                                    // A column value that Val reads as non-zero gives "New Tax
                                    // Regime". A value of zero gives "Old Tax Regime".
                                    dic.Add(macro, Convert.ToBoolean(Conversion.Val(empDt.AsEnumerable().Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => Convert.ToString(x[TaxRegime])).FirstOrDefault())) == true ? "New Tax Regime" : "Old Tax Regime");
                                }
                                else
                                {
                                    dic.Add(macro, "");
                                }
                            }
                            else
                            {
                                // Any other header macro copies the named column from the filtered
                                // employee row as a string.
                                dic.Add(macro, empDt.AsEnumerable().Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => Convert.ToString(x[fieldName])).FirstOrDefault());
                            }
                        }
                        else if (macro.ToUpper().Contains("@@dtype".ToUpper()) || macro.ToUpper().Contains("@@prevdtype".ToUpper()) || macro.ToUpper().Contains("@@at".ToUpper()) || macro.ToUpper().Contains("@@af".ToUpper()) || macro.ToUpper().Contains("@@prevaf".ToUpper())
                            || macro.ToUpper().Contains("@@prevat".ToUpper()) || macro.ToUpper().Contains("@@OldDaType".ToUpper()) || macro.ToUpper().Contains("@@PrevOldDaType".ToUpper())
                            )
                        {
                            // Attendance macros carry a day number after an underscore, such as a
                            // name followed by _5. That number is matched against AttenDate in
                            // both the current month's and the previous month's records.
                            var objDailyAttenData = objDailyAttenList?.Where(x => x.AttenDate == Convert.ToInt32(macro.Split('_')[1]))?.ToList();
                            var objDailyAttenDataPrev = objDailyAttenListPrev?.Where(x => x.AttenDate == Convert.ToInt32(macro.Split('_')[1]))?.ToList();
                            // The filtered list is null only when the attendance list itself is
                            // null. In that case no entry is added for this macro.
                            if (objDailyAttenData != null)
                            {
                                dt = GetDate(Convert.ToInt32(macro.Split('_')[1]), currentSalaryMonth, SylaTec.CommonFunctions.GetStartDateOfMonth(currentSalaryMonth), SylaTec.CommonFunctions.GetLastDateOfMonth(currentSalaryMonth));
                                dtPrev = GetDate(Convert.ToInt32(macro.Split('_')[1]), SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear), SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(prevMonthYear, curMonthYear)));
                                // If GetDate returns no value for either month, no entry is added
                                // for this macro in this row.
                                if (dt.HasValue || dtPrev.HasValue)
                                {
                                    // fieldName starts as the macro text itself. The branches
                                    // below replace it with the resolved value.
                                    fieldName = macro;
                                    if (macro.ToUpper().Contains("@@dtype".ToUpper()))
                                    {
                                        // The day type is the first UDAType1 that is not "00". A
                                        // second code is appended after a slash when UDAType2 is
                                        // present and not "---", so X and Y give "X/Y".
                                        fieldName = objDailyAttenData?.Where(x => x.UDAType1 != "00")?.Select(x => x.UDAType1)?.FirstOrDefault();
                                        if (!string.IsNullOrEmpty(objDailyAttenData?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault()) && objDailyAttenData?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault() != "---")
                                        {
                                            fieldName = fieldName + "/" + objDailyAttenData?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault();
                                        }
                                    }
                                    else if (macro.ToUpper().Contains("@@prevdtype".ToUpper()))
                                    {
                                        fieldName = objDailyAttenDataPrev?.Where(x => x.UDAType1 != "00")?.Select(x => x.UDAType1)?.FirstOrDefault();
                                        if (!string.IsNullOrEmpty(objDailyAttenDataPrev?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault()) && objDailyAttenDataPrev?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault() != "---")
                                        {
                                            fieldName = fieldName + "/" + objDailyAttenDataPrev?.Where(x => x.UDAType2 != "00")?.Select(x => x.UDAType2)?.FirstOrDefault();
                                        }
                                    }
                                    else if (macro.ToUpper().Contains("@@olddatype1".ToUpper()) || macro.ToUpper().Contains("@@PrevOlddatype1".ToUpper()))
                                    {
                                        // Any macro containing the prev prefix reads the previous
                                        // month's records. All others read the current month.
                                        if (macro.ToUpper().Contains("@@prev".ToUpper()))
                                        {
                                            fieldName = objDailyAttenDataPrev?.Where(x => x.UDAType1 != "")?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                        }
                                        else
                                        {
                                            fieldName = objDailyAttenData?.Where(x => x.UDAType1 != "")?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                        }

                                    }
                                    else if (macro.ToUpper().Contains("@@olddatype2".ToUpper()) || macro.ToUpper().Contains("@@PrevOlddatype2".ToUpper()))
                                    {
                                        if (macro.ToUpper().Contains("@@prev".ToUpper()))
                                        {
                                            fieldName = objDailyAttenDataPrev?.Where(x => x.UDAType1 != "")?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                        }
                                        else
                                        {
                                            fieldName = objDailyAttenData?.Where(x => x.UDAType1 != "")?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (macro.ToUpper().Contains("@@prev".ToUpper()))
                                            {
                                                // The value is read by reflection from the first
                                                // record for that day. The property name is the
                                                // macro text before the underscore, with "@@prev"
                                                // removed and upper-cased. If the lookup throws,
                                                // fieldName keeps the macro text set above.
                                                fieldName = objDailyAttenDataPrev?.Where(x => x.AttenDate > 0)?.ToList()?.Count > 0 ? Convert.ToString(objDailyAttenDataPrev?.Where(x => x.AttenDate > 0)?.ToList()[0].GetType().GetProperty(macro.Split('_')[0].Replace("@@prev", "").ToUpper()).GetValue(objDailyAttenDataPrev?.Where(x => x.AttenDate > 0)?.ToList()[0])) : string.Empty;
                                            }
                                            else
                                            {
                                                // The current-month form removes only "@@", so a
                                                // macro beginning "@@at" reads the property AT.
                                                fieldName = objDailyAttenData?.Where(x => x.AttenDate > 0)?.ToList()?.Count > 0 ? Convert.ToString(objDailyAttenData?.Where(x => x.AttenDate > 0)?.ToList()[0].GetType().GetProperty(macro.Split('_')[0].Replace("@@", "").ToUpper()).GetValue(objDailyAttenData?.Where(x => x.AttenDate > 0)?.ToList()[0])) : string.Empty;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }

                                    }
                                    // An empty or null result is shown as "-".
                                    if (!string.IsNullOrEmpty(fieldName))
                                    {
                                        dic.Add(macro, fieldName);
                                    }
                                    else
                                    {
                                        dic.Add(macro, "-");
                                    }
                                }
                            }
                        }
                        else if (macro.ToLower() == "@@srno")
                        {
                            // With no maxSrNo, the counter is simply incremented. A maxSrNo of 0
                            // gives blank. Otherwise the number is left-padded to that width and
                            // goes blank once the next value would need more digits. With width 2,
                            // a counter of 98 gives "99", and from 99 onward it gives "" and stops
                            // counting.
                            dic.Add(macro, string.IsNullOrEmpty(objXLBuilder.maxSrNo) ? Convert.ToString(++srNo) : Convert.ToInt32(objXLBuilder.maxSrNo) == 0 ? "" : Convert.ToInt32((Convert.ToString(srNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0'))) + 1 >= Convert.ToInt32("1".PadRight(Convert.ToInt32(objXLBuilder.maxSrNo) + 1, '0')) ? "" : Convert.ToString(++srNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0'));
                        }
                        else if (macro.ToLower() == "@@photo")
                        {
                            // The photo value is copied as stored in the employee row for the
                            // filtered employee code.
                            dic.Add(macro, empDt.AsEnumerable().Where(x => x.Field<decimal?>(AppKeyData.AppName + "EmpCode") == objXLBuilder.objReportFilters.empCode).Select(x => Convert.ToString(x["photo"])).FirstOrDefault());
                        }
                        else if (macro.ToUpper() == "@@DATE")
                        {
                            // The date is taken at build time, so every row built in one call can
                            // show the same date.
                            dic.Add(macro, SylaTec.CommonFunctions.FormatDate(DateTime.Now, SylaTec.CommonFunctions.dateFormatNo));
                        }
                        else if (macro.ToUpper() == "@@SALARYMONTH")
                        {
                            // Structure reports leave the salary month and the notes blank. Other
                            // reports read them from the current transaction row.
                            dic.Add(macro, objXLBuilder.includeStructure ? "" : SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(salaryRow["mnth_year"]), "MMM"));
                        }
                        else if (macro.ToUpper() == "@@NOTES")
                        {
                            dic.Add(macro, objXLBuilder.includeStructure ? "" : Convert.ToString(salaryRow["Notes"]));
                        }
                        else
                        {
                            // Any macro that matches none of the rules above still gets an entry,
                            // shown as "-". Sorting and the totals row rely on each macro key
                            // existing.
                            dic.Add(macro, "-");
                        }
                    }
                    lstDicData.Add(dic);
                }
                // Sorting runs before the totals row is appended, so the totals row stays last.
                if (objXLBuilder.sortingOrder != null && objXLBuilder.sortingOrder.Count() > 0 && lstDicData.Count() > 0)
                {
                    // Every sort key must be a key in every row dictionary, or the indexer throws.
                    // The first key is applied again by the first ThenBy, which does not change
                    // the order.
                    var sortExpression = lstDicData.OrderBy(x => x[objXLBuilder.sortingOrder[0]]);
                    foreach (var sort in objXLBuilder.sortingOrder)
                    {
                        sortExpression = sortExpression.ThenBy(x => x[sort]);
                    }
                    lstDicData = sortExpression.ToList();
                }
                // The non-short-circuit & still needs both flags to be true. A totals row appears
                // only when requested and when at least one type-11 field was seen.
                if (objXLBuilder.showTotal & blIsTotal)
                {
                    dic = new Dictionary<string, dynamic>();
                    foreach (var macro in objXLBuilder.bodyMacroList)
                    {
                        // Only body macros of type 11 are totalled. All other columns of the
                        // totals row are blank strings.
                        if (lstBodyMacro.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Count() > 0)
                        {
                            fieldName = objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldName).FirstOrDefault();
                            if (objMacroMaserList.Where(x => x.MacroName.ToUpper() == macro.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 11)
                            {
                                // The total is summed over the whole transaction table, not over
                                // the formatted row values. It follows the same decimal choice as
                                // the body cells.
                                string strAmount = !objXLBuilder.printDecimalPlace ? string.Format("{0:0,0}", Convert.ToDouble(dtTranData.AsEnumerable().Sum(x => Convert.ToDouble(x[fieldName])))) : string.Format("{0:0,0.00}", Convert.ToDouble(dtTranData.AsEnumerable().Sum(x => Convert.ToDouble(x[fieldName]))));
                                // A zero total is shown as "-", matching the body cells.
                                dic.Add(macro, Convert.ToDouble(dtTranData.AsEnumerable().Sum(x => Convert.ToDouble(x[fieldName]))) == 0 ? "-" : strAmount);
                            }
                            else
                            {
                                dic.Add(macro, "");
                            }
                        }
                        else
                        {
                            dic.Add(macro, "");
                        }
                    }
                    lstDicData.Add(dic);
                }
                // Headers are filled only inside the non-empty branch, so headerData gets nothing
                // when there are no transaction rows.
                if (objXLBuilder.headerMacroList != null)
                foreach (var header in objXLBuilder.headerMacroList)
                {
                    if (header.ToUpper().Contains("@@MonthYear".ToUpper()))
                    {
                        // Any header that contains @@MonthYear shows the month name of the
                        // starting month filter. It does not use the transaction rows' own months.
                        headerData.Add(header.ToLower(), SylaTec.CommonFunctions.GetMonthYearName(objXLBuilder.objReportFilters.fromMnth_year, "MMM"));
                    }
                    else if (header.ToUpper() == "@@WPS_MNTHYEARYYYYMM")
                    {
                        // The three WPS headers format the current time with fixed patterns, for
                        // example yyyyMM for the month and year.
                        var format = "yyyyMM";
                        var mnthyear = DateTime.Now.ToString(format);
                        headerData.Add(header.ToLower(), mnthyear);
                    }
                    else if (header.ToUpper() == "@@WPS_TIMEHHMM")
                    {
                        var format = "HHmm";
                        var time = DateTime.Now.ToString(format);
                        headerData.Add(header.ToLower(), time);
                    }
                    else if (header.ToUpper() == "@@WPS_DATEYYYYMMDD")
                    {
                        var format = "yyyyMMdd";
                        var date = DateTime.Now.ToString(format);
                        headerData.Add(header.ToLower(), date);
                    }
                    else if (header.ToUpper().Contains("@@companyaddress".ToUpper()))
                    {
                        // The company address joins the three address fields with single spaces,
                        // even when some of them are empty.
                        headerData.Add(header.ToLower(), (objCompany.add1 + " " + objCompany.add2 + " " + objCompany.add3));
                    }
                    else if (header.ToUpper().Contains("@@GradeFilter".ToUpper()))
                    {
                        // Each filter header lists the distinct non-empty values of its column
                        // across all employee rows, joined with commas. A null result becomes an
                        // empty string.
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["gradefilter"]) != "").Select(x => Convert.ToString(x["gradefilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@BranchFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["branchfilter"]) != "").Select(x => Convert.ToString(x["branchfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@DepartmentFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["departmentfilter"]) != "").Select(x => Convert.ToString(x["departmentfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@DesignationFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["designationfilter"]) != "").Select(x => Convert.ToString(x["designationfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@DivisionFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["divisionfilter"]) != "").Select(x => Convert.ToString(x["divisionfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@UnitFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["unitfilter"]) != "").Select(x => Convert.ToString(x["unitfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@CategoryFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["categoryfilter"]) != "").Select(x => Convert.ToString(x["categoryfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@ProjectFilter".ToUpper()))
                    {
                        headerData.Add(header.ToLower(), SylaTec.CsharpHelper.ConvertToCommaSeperatedString(empDt.AsEnumerable().Where(x => Convert.ToString(x["projectfilter"]) != "").Select(x => Convert.ToString(x["projectfilter"])).Distinct().ToList()) ?? "");
                    }
                    else if (header.ToUpper().Contains("@@PTREGNO"))
                    {
                        // Uses Contains, so any header holding the upper-cased text @@PTREGNO
                        // resolves to the company's PT registration number.
                        headerData.Add(header.ToLower(), objCompany.PTRegNo);
                    }
                    else
                    {
                        // Any other header is mapped to a property name through the macro
                        // definitions. That property is then read by reflection.
                        fieldName = lstDBMacro.Where(x => x.MacroName.ToLower() == header.ToLower()).Select(x => x.FieldName).FirstOrDefault();
                        // Sponsor-table macros read the sponsor object only when the country code
                        // is 974 or 973. Otherwise the same property name is read from the company
                        // object.
                        if (lstDBMacro.Where(x => x.TabName.ToUpper() == "sponsormaster".ToUpper() && x.MacroName.ToUpper() == header.ToUpper()).Count() > 0 && (SpinePayFilters.CountryCode == "974" || SpinePayFilters.CountryCode == "973"))
                        {
                            headerData.Add(header.ToLower(), Convert.ToString(objSponsor.GetType().GetProperty(fieldName).GetValue(objSponsor)));
                        }
                        else
                        {
                            headerData.Add(header.ToLower(), Convert.ToString(objCompany.GetType().GetProperty(fieldName).GetValue(objCompany)));
                        }
                    }
                }
            }
            // The list is returned empty when the transaction table is null or has no rows.
            return lstDicData;
        }
    }
}
