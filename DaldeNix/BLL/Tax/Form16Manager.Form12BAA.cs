/*
 * Produces the Form 12BAA print data and the accommodation amounts behind it. GetForm12BAAData
 * matches the caller's macros against the "Form12BAA" macro master, reads employee columns through
 * EmployeeDB.GetList, and fills one shared macro list with those column values and with computed
 * values for the table, year range, signature, place and date. GetQlyAmtValues sums accommodation
 * perquisite, rent and furniture amounts over an employee's qualifying expenses and returns them
 * through four ref outputs. formatNumber is a number-to-text helper that blanks zeros unless asked
 * not to. The managers and DB objects it uses are built on mCompanyCode and objSpineUserIdentity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.BLL;
using DraroTro.DAL;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using SpinePayCommon.BLL;

namespace DaldeNix.BLL.Tax
{
	public partial class Form16Manager
	{
		#region "Methods"

		#region "Manipulations Methods"

        /// <summary>
        /// Formats with the "n" pattern, which adds group separators and the culture's default
        /// decimals; printDecimal false switches to "n0". In an en-US culture 1234.5 gives
        /// "1,234.50", or "1,235" without decimals. A zero value gives an empty string unless
        /// printZero is true, in which case it is formatted like any other value.
        /// </summary>
        private string formatNumber(double value, bool printZero = false, bool printDecimal = true)
        {
            string strvalue = String.Empty;
            string strformat = "{0:n}";

            if (!printDecimal)
            {
                strformat = "{0:n0}";
            }

            if (value != 0)
            {
                strvalue = string.Format(strformat, value);
            }
            else if (printZero)
            {
                strvalue = string.Format(strformat, value);
            }
            return strvalue;
        }

        /// <summary>
        /// Results arrive only through the four ref amounts; if no expense passes the filter, they
        /// keep whatever the caller passed in. objExpenses, vehical, amt and Recramt are not read
        /// in this body.
        /// </summary>
        private void GetQlyAmtValues(Expenses objExpenses, List<Expenses> expenseList, double? vehical, double? amt, double? Recramt, ref double QlyAmt1,
           ref double QlyAmt2, ref double QlyAmt3, ref double QlyAmt4, Form12BA objForm, int FromPeriod, int ToPeriod)
        {
            try
            {
                int processedMonth;
                int monthLeft;
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                ExpensesDB objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                TaxLimits objTaxLimits = null;
                EmployeeManager objEmployee = new EmployeeManager(objSpineUserIdentity);
                Employee objEmp = objEmployee.GetItem(objForm.emp_code);
                TaxProjectionManager objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);

                // The year arguments become month-year values through CommonFunctions.MonthYear,
                // with 4 for the start and 3 for the end. Both the processed-month count and the
                // tax projection below are looked up with these values.
                FromPeriod = CommonFunctions.MonthYear(FromPeriod, 4);
                ToPeriod = CommonFunctions.MonthYear(ToPeriod, 3);
                int fyear = objForm.ForYear;
                // Keeps only entries with type "P", type_of_payment "A", a positive InvAmt and
                // LeasedByEmployer not equal to 1. Only these entries feed the sums below.
                List<Expenses> expenseListTemp = expenseList.Where(a => a.type == "P" && a.type_of_payment == "A" && a.InvAmt > 0 && !(a.LeasedByEmployer == 1)).ToList();

                processedMonth = objSalaryMonthDB.GetTotalProcessedMnth(objForm.emp_code, FromPeriod, ToPeriod, false);
                TaxProjection objTP = objTaxProjectionManager.GetItem(objForm.emp_code, FromPeriod, ToPeriod, string.Empty);
                Form16 objf16 = objForm16DB.GetItem(objForm.emp_code, fyear);
                // Month count is capped at 12. For example, 5 projected, 4 processed and 2
                // previous-job months give 11, while 7, 4 and 2 give 12.
                monthLeft = (objTP.SalaryMonth + processedMonth + objTP.objPreviousJobSalary.Noofmths) < 12 ? (objTP.SalaryMonth + processedMonth + objTP.objPreviousJobSalary.Noofmths) : 12;

                // A missing setup row or value gives a null string, which Convert.ToByte turns
                // into 0, so the flag is false.
                bool excludePrevJobAcc = Convert.ToBoolean(Convert.ToByte(objAppSetUpDB.GetItem("Form16", "ExcludePrevJobAcc")?.SetupValue));

                if (excludePrevJobAcc)
                {
                    // Applied after the cap, so with the flag set, 12 months minus 2 previous-job
                    // months leaves 10.
                    monthLeft -= objTP.objPreviousJobSalary.Noofmths;
                }

                if (expenseListTemp.Count > 0)
                {
                    TaxLimits objOldTaxLimits = null;
                    // For fyear 2023, an entry dated before the start of month 202309 makes the
                    // previous year's limits get loaded once. The flag computed in the loop then
                    // sends those older limits to the perquisite calculation for that entry only.
                    if (fyear == 2023 && expenseListTemp.Any(x => x.dt < CommonFunctions.GetStartDateOfMonth(202309)))
                    {
                        objOldTaxLimits = objExpensesDB.GetTaxLimit(fyear - 1);
                    }

                    double totalAccom = 0;
                    double totalfur = 0;
                    double totalcostofaccom = 0;
                    double sumAccom = 0;
                    double sumFur = 0;
                    double sumCostOfAccom = 0;

                    foreach (Expenses objNew in expenseListTemp)
                    {

                        bool isOldRegime = fyear == 2023 && objOldTaxLimits != null && objNew.dt < CommonFunctions.GetStartDateOfMonth(202309);

                        // Limits are fetched again on every iteration for the year of the
                        // converted FromPeriod and then adjusted by regime. objOldTaxLimits is
                        // passed on as fetched, without the regime adjustment.
                        objTaxLimits = objExpensesDB.GetTaxLimit(CommonFunctions.GetYearFromMnthYear(FromPeriod));

                        byte taxRegime = 0;

                        // Picks the employee's regime field that matches fyear. Years outside
                        // 2020–2026 leave taxRegime at 0.
                        if(fyear== 2020)
                        {
                            taxRegime = objEmp.Taxregime_2021;
                        }
                        else if(fyear == 2021)
                        {
                            taxRegime = objEmp.Taxregime_2122;
                        }
                        else if (fyear == 2022)
                        {
                            taxRegime = objEmp.Taxregime_2223;
                        }
                        else if (fyear == 2023)
                        {
                            taxRegime = objEmp.Taxregime_2324;
                        }
                        else if (fyear == 2024)
                        {
                            taxRegime = objEmp.Taxregime_2425;
                        }
                        else if (fyear == 2025)
                        {
                            taxRegime = objEmp.Taxregime_2526;
                        }
                        else if (fyear == 2026)
                        {
                            taxRegime = objEmp.Taxregime_2627;
                        }

                        objTaxLimits = objTaxProjectionManager.GetTaxLimitAsPerNewRegime(objTaxLimits, taxRegime);

                        totalAccom = objTaxProjectionManager.CalculateAccommodationPerk(objNew.InvAmt, objf16.AccomodationSalary,
                            objNew.rent_value, objNew.cost_of_fur, objNew.rent_per_a, monthLeft, objNew.stayingin, isOldRegime ? objOldTaxLimits : objTaxLimits, true);
                        // Spreads the annual amounts over monthLeft. For example, rent_per_a
                        // 120000 and monthLeft 10 give 100000.
                        totalfur = objNew.rent_per_a / 12 * monthLeft;
                        totalcostofaccom = objNew.cost_of_fur / 12 * monthLeft;

                        // A negative perquisite from an accommodation adds nothing, and the totals
                        // keep the running sums of the other entries.
                        if (totalAccom < 0)
                        {
                            totalAccom = sumAccom;
                            totalfur = sumFur;
                            totalcostofaccom = sumCostOfAccom;
                        }
                        else
                        {
                            if (objNew.InvAmt > 0)
                            {
                                // Rescales from monthLeft to InvAmt months, so the net result is
                                // annual amount / 12 × InvAmt. For example, 100000 × 6 / 10 gives
                                // 60000. InvAmt is already known to be positive from the filter,
                                // so this branch runs for every non-negative perquisite.
                                totalfur = totalfur * objNew.InvAmt / monthLeft;
                                totalcostofaccom = totalcostofaccom * objNew.InvAmt / monthLeft;

                                sumAccom += totalAccom;
                                sumFur += totalfur;
                                sumCostOfAccom += totalcostofaccom;

                                // The totals hold the running sums, so after the loop they cover
                                // every accommodation with a positive InvAmt and a non-negative
                                // perquisite.
                                totalAccom = sumAccom;
                                totalfur = sumFur;
                                totalcostofaccom = sumCostOfAccom;
                            }


                        }
                    }


                    QlyAmt1 = totalAccom;
                    QlyAmt2 = totalfur;
                    QlyAmt3 = totalcostofaccom;
                    // The fourth amount is 10% of the furniture-cost total and is 0 when that
                    // total is not positive. For example, 50000 gives 5000.
                    QlyAmt4 = totalcostofaccom > 0 ? totalcostofaccom * 10 / 100 : 0;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        } 

        #endregion

        #region "get methods"

        /// <summary>
        /// Returns a dictionary from a list of strings to macro values, or null when the employee
        /// query returns no rows or any step throws. The caller's lstMacro is modified in place.
        /// </summary>
        public Dictionary<List<string>, List<MacroTemplate>> GetForm12BAAData(DraroTro.BO.StandardFilters objStandardFilters, List<MacroTemplate> lstMacro, int FromPeriod,int ToPeriod,int SignId, DateTime PrintDate, string place, string MadeOrDec, ref string errMsg)
        {
            try
            {
                DataTable objDT = null;
                Dictionary<List<string>, List<MacroTemplate>> objPageData = null;
                List<string> lstTempData = new List<string>();
                FilterAndFields objFF = new FilterAndFields();
                objFF.Filters = objStandardFilters;
                objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                objEmployeeDB = new EmployeeDB(mCompanyCode);
                objForm12BADB = new Form12BADB(mCompanyCode, objSpineUserIdentity);
                objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                SignatureManager objSignM = new SignatureManager(objSpineUserIdentity);

                List<MacroMaster> objList = null;
                List<MacroTemplate> objFormulae = new List<MacroTemplate>();
                List<MacroMaster> objTempCPGList = null;
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                List<AppSetUp> lstsetup = objAppSetUpDB.GetList("Form16");
                int prevjob = Convert.ToInt32(AppSetUpManager.GetSetupValue(lstsetup, "PrevJob"));


                // The period runs from 1 April of FromPeriod to 31 March of ToPeriod. For example,
                // 2023 and 2024 give 1 April 2023 to 31 March 2024.
                DateTime fDate = new DateTime(FromPeriod, 4, 1);
                DateTime tDate = new DateTime(ToPeriod, 3, 31);
                List<Expenses> objExpenses = objExpenceDB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID),fDate, tDate, "") ;
                
                if (objExpenses == null)
                {
                    objExpenses = new List<Expenses>();
                }
                
                objList = objMacroMasterDB.GetMacroMaster("Form12BAA");
                if (objList != null)
                {
                    // Adds the employee-code and @@SignImage macros when they are missing, using a
                    // case-insensitive comparison. This way the master lookup below always
                    // requests those columns and the signature even if the template omitted them.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@emp_code", MacroTabName = "empinfo" });
                    }

                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code"))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@emp_t_code", MacroTabName = "empinfo" });
                    }

                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@signimage"))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@SignImage" });
                    }

                }
                // Keeps master entries whose name matches a requested macro, ignoring case.
                // Entries with both TabName and FieldName set become query columns. Entries with
                // both null are computed values. An entry with only one of the two set lands in
                // neither list.
                objTempCPGList = objList.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                List<MacroMaster> listTableCols = objTempCPGList.Where(x => x.TabName != null && x.FieldName != null).ToList();
                List<MacroMaster> lstOtherCols = objTempCPGList.Where(x => x.TabName == null && x.FieldName == null).ToList();
                for (int i = 0; i < listTableCols.Count; i++)
                {
                    objFF.PageFieldList.Add(new PageField()
                    {
                        FieldName = listTableCols[i].FieldName,
                        TabName = listTableCols[i].TabName
                    });
                }

                // Each table column becomes a PageField, so the employee query returns exactly the
                // fields that listTableCols reads back by FieldName below.
                objDT = objEmployeeDB.GetList(objFF, 0);

                Signature objSign = objSignM.GetItem(SignId);

                if (objDT != null && objDT.Rows.Count > 0)
                {
                    objPageData = new Dictionary<List<string>, List<MacroTemplate>>();
                    // One macro list and one key list are created before the loop and reused for
                    // every row. Values from each row are appended to that same objFormulae.
                    foreach (DataRow dr in objDT.Rows)
                    {
                        foreach (MacroMaster item in listTableCols)
                        {
                            objFormulae.Add(new MacroTemplate()
                            {
                                MacroName = item.MacroName,
                                MacroValue = dr[item.FieldName]
                            });
                        }

                        if (lstOtherCols != null)
                        {
                            foreach (MacroMaster objCol in lstOtherCols)
                            {
                                // Matched after trimming and ignoring case. @@fn_year and
                                // @@SignImage below are compared with case intact, while @@place
                                // and @@date ignore case.
                                if (Convert.ToString(objCol.MacroName ?? "").Trim().ToLower() == "@@Form12BAAData".ToLower())
                                {
                                    objFormulae.Add(new MacroTemplate()
                                    {
                                        MacroName = objCol.MacroName,
                                        MacroValue = Form12BAATableBuilder(objStandardFilters,FromPeriod,ToPeriod, MadeOrDec),
                                    });
                                }
                                if (Convert.ToString(objCol.MacroName ?? "").Trim() == "@@fn_year")
                                {
                                    objFormulae.Add(new MacroTemplate()
                                    {
                                        MacroName = objCol.MacroName,
                                        MacroValue = string.Format("{0} - {1}",FromPeriod,ToPeriod),
                                    });
                                }
                                if (Convert.ToString(objCol.MacroName ?? "").Trim() == "@@SignImage")
                                {
                                    objFormulae.Add(new MacroTemplate()
                                    {
                                        MacroName = objCol.MacroName,
                                        MacroValue = Convert.ToString(objSign?.SignImage ?? ""),
                                    });
                                }
                                if (Convert.ToString(objCol.MacroName ?? "").Trim().ToLower() == "@@place")
                                {
                                    objFormulae.Add(new MacroTemplate()
                                    {
                                        MacroName = objCol.MacroName,
                                        MacroValue = place.ToString(),
                                    });
                                }
                                if (Convert.ToString(objCol.MacroName ?? "").Trim().ToLower() == "@@date")
                                {
                                    objFormulae.Add(new MacroTemplate()
                                    {
                                        MacroName = objCol.MacroName,
                                        MacroValue = Convert.ToString(CommonFunctions.FormatDate(Convert.ToDateTime(PrintDate), CommonFunctions.dateFormatNo)??"").Trim(),
                                    });
                                }
                            }
                        }
                        objPageData.Add(lstTempData, objFormulae);
                    }
                }
                return objPageData;
            }
            catch (Exception objExp)
            {
                // Any failure is logged under the MYNAMESPACE type with a fixed message, and the
                // caller gets null instead of an exception.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch Form 12BAA Detail.", objExp, objType, ExceptionHandler.ExceptionType.ExErrorlog);
                return null;
            }
        }
        #endregion


        #endregion
    }
}
