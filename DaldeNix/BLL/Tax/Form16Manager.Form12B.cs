/*
 * Builds Form 12B macro values for one employee over a financial year running from 1 April of
 * FromPeriod to 31 March of ToPeriod. It matches the caller's macro list against the Form12B macro
 * master. Macros mapped to an employee column are read straight from the employee query, which is
 * widened to return those columns. The rest are computed from the tax projection's allowance list,
 * the employee's Form16 record and their Form12BA perquisite rows. A perquisite total built up
 * across macros feeds the final column total, so the order of macros in the master list matters.
 * An exception, or an employee query with no rows, makes the method return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SpinePayCommon.BO;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using SylaTec;
using SpinePayCommon.BLL;
using Microsoft.VisualBasic;
namespace DaldeNix.BLL.Tax
{

		public partial class Form16Manager
    {

		/// <summary>
		/// Return all information of Form12B
		/// </summary>
		/// <param name="objStandardFilters"> Object of StandardFilter having all filter condition </param>
		/// <param name="lstMacro">List of macro passed by user</param>     
		/// <param name="FromPeriod">Date of Period from </param>   
		/// <param name="ToPeriod">Date of Period To</param>  
		/// <param name="errMsg">Error Message if any</param>       
		/// <returns>Returns List of Form 12B Object</returns>
		public Dictionary<List<string>, List<MacroTemplate>> GetForm12BData(StandardFilters objStandardFilters, List<MacroTemplate> lstMacro, int FromPeriod, int ToPeriod, ref string errMsg)
        {
            DataTable dtbl = null;
            Dictionary<List<string>, List<MacroTemplate>> dicData = null;
            List<string> lstKey = new List<string>();
            Form12BA perk = new Form12BA();
            FilterAndFields filterAndFields = new FilterAndFields();
            filterAndFields.Filters = objStandardFilters;
            // Running perquisite total for @@totalofcol9_15, kept for the whole call and never
            // reset between rows or macros. Only @@valueperquisite, @@carsautomotive,
            // @@personalattendant and @@empcontripf add to it.
            double totalvaluepeq = 0;
            // The data-access helpers are created on each call for the current company code. The
            // Form12BA and expenses helpers also take the user identity.
            objMacroMasterDB = new MacroMasterDB(mCompanyCode);
            objEmployeeDB = new EmployeeDB(mCompanyCode);
            objForm12BADB = new Form12BADB(mCompanyCode, objSpineUserIdentity);
            objSalarySlipDB = new SalarySlipDB(mCompanyCode);
            objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
            TaxProjectionManager ObjTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
            try
            {
				List<MacroMaster> lstMacroMaster = null;				
				List<MacroTemplate> lstMacroTemplate = new List<MacroTemplate>();
				List<MacroMaster> lstMacroMasterBind = null;

				objAppSetUpDB = new AppSetUpDB(mCompanyCode);

                // Consider New Job Annexure 
                List<SpinePayCommon.BO.AppSetUp> lstAppType = objAppSetUpDB.GetList("Form16", false);
                Int32 NewJob = Convert.ToInt32(AppSetUpManager.GetSetupValue( lstAppType, "PrevJob"));
                // FromPeriod and ToPeriod are plain years that bound an April–March financial
                // year. For example, 2023 and 2024 give 01/04/2023 to 31/03/2024, and these dates
                // drive the projection lookup and the employment-period clamping.
                DateTime dtFromPeriod = new DateTime(FromPeriod, 4, 1);
                DateTime dtToPeriod = new DateTime(ToPeriod, 3 , 31);

                List<Expenses> lstExpenceList = objExpenceDB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID), dtFromPeriod, dtToPeriod, "");
                if(lstExpenceList == null)
                {
                    lstExpenceList = new List<Expenses>();
                }
                // Only macro master entries for the "Form12B" module are loaded. They decide which
                // requested macros can be answered at all.
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("Form12B", false);

                if (lstMacroMaster != null)
                {
                    // The two employee-code macros are added to the caller's own list when they
                    // are missing, so the list passed in is changed by this call. The check
                    // ignores case, so an existing "@@EMP_CODE" stops a duplicate.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                        lstMacro.Add(new MacroTemplate { MacroName = "@@emp_code", MacroTabName = "empinfo" });

                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code"))
                        lstMacro.Add(new MacroTemplate { MacroName = "@@emp_t_code", MacroTabName = "empinfo" });
                }


                // A master entry is kept when its name matches a requested macro, ignoring case.
                // Requested names with no master entry get no value.
                lstMacroMasterBind = lstMacroMaster.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                // Entries with both a tab and a field name are read directly from a column of the
                // employee query.
                List<MacroMaster> lstTemp = lstMacroMasterBind.Where(x => x.TabName != null && x.FieldName != null).ToList();
                // Entries with neither a tab nor a field name are computed in the loop below. An
                // entry with only one of the two set falls into neither list and yields no value.
                List<MacroMaster> lstTempOther = lstMacroMasterBind.Where(x => x.TabName == null && x.FieldName == null).ToList();

                // Each direct macro's column is added to the requested fields, so rw[FieldName]
                // later finds that column in the result table.
                for (int i = 0; i < lstTemp.Count; i++)
                {
                    filterAndFields.PageFieldList.Add(new PageField { FieldName = lstTemp[i].FieldName, TabName = lstTemp[i].TabName });
                }

                // @@employment_period needs the join and leave dates, so both columns are
                // requested even though that macro has no field of its own. This check matches the
                // name exactly in lower case and also requires the "Form12B" module.
                if (lstMacroMasterBind.Where(x => x.MacroName.ToLower() == "@@employment_period" && x.ModuleName == "Form12B").Count() > 0)
                {
                    filterAndFields.PageFieldList.Add(new PageField { FieldName = "do_join", TabName = "empinfo" });
                    filterAndFields.PageFieldList.Add(new PageField { FieldName = "do_left", TabName = "empinfo" });
                }
                
                // Runs the employee query with the standard filters and the collected field list.
                // The rows it returns drive the loop below.
                dtbl = objEmployeeDB.GetList(filterAndFields, 0);

                // The tax projection covers the same April–March span, given as month-year values
                // of the two boundary dates. It may be null, which the allowance code below allows
                // for.
                TaxProjection form16 = ObjTaxProjectionManager.GetItem(Convert.ToInt32(objStandardFilters.EmployeeID), CommonFunctions.MonthYear(dtFromPeriod), CommonFunctions.MonthYear(dtToPeriod),string.Empty);
                // The Form16 record is looked up by employee and the start year. The @@perks,
                // @@totalofcol6_7_8, @@DedVI_Addamt and @@tds branches read it without a null
                // check, so a missing record there throws and the method returns null.
                Form16 objForm16 = objForm16DB.GetItem(Convert.ToInt32(objStandardFilters.EmployeeID), FromPeriod);
				// Perquisite rows are fetched by employee id alone. Each perk macro below picks
				// the first row whose PerkName matches a fixed lower-case label.
				List<Form12BA> lstForm12BA = objForm12BADB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID));
                // When the employee query returns null or no rows, dicData stays null and the
                // method returns null.
                if (dtbl != null && dtbl.Rows.Count > 0)
                {
                    dicData = new Dictionary<List<string>, List<MacroTemplate>>();
                    // These totals are declared outside the row loop. When the projection has no
                    // AllowList they keep their earlier values, which are 0 on the first row.
                    double allowance = 0;
                    double not_new_basic = 0;
                    double totalallowances = 0;
                    // A null projection or AllowList leaves Actual_new_basic null. The lookup uses
                    // col_name, while the exclusion sums below use col_code.
                    HeadList Actual_new_basic = form16?.AllowList?.Where(x => Convert.ToString(x.col_name ?? "").ToLower().Trim() == "new_basic").FirstOrDefault();
                    foreach (DataRow rw in dtbl.Rows)
                    {
                        if (form16?.AllowList != null)
                        {
                            // Both sums skip the new_basic head, matched on col_code trimmed and
                            // lower-cased. For example, heads with ActualAmount 50000 and 30000
                            // and PrevAmount 10000 and 0 give allowance 80000 and not_new_basic
                            // 10000.
                            allowance = form16.AllowList.Where(x => x.col_code.ToLower().Trim() != Convert.ToString("New_basic").ToLower()).Sum(x => x.ActualAmount);
                            not_new_basic = form16.AllowList.Where(x => x.col_code.ToLower().Trim() != Convert.ToString("New_basic").ToLower()).Sum(x => x.PrevAmount);
                        }
                        // The net allowance figure is actual minus previous. In the example, 80000
                        // − 10000 = 70000, which feeds @@total_allowance and @@totalofcol6_7_8.
                        totalallowances = allowance - not_new_basic;

                        foreach (MacroMaster rset in lstTemp)
                        {
                            // Direct macros take the raw cell value with no formatting, including
                            // DBNull when the column is empty.
                            lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = rw[rset.FieldName] });
                        }
                        if (lstTempOther != null)
                        {
                            foreach (MacroMaster rset in lstTempOther)
                            {
                                // Per-macro subtotal used only by @@empcontripf. It is reset for
                                // every macro, unlike totalvaluepeq.
                                double totalvaluepeqq = 0;
								// perk is reset to the accommodation row at the start of every
								// macro. This way a macro that switches perk to another row (cars,
								// attendant, the @@empcontripf group) does not affect the
								// accommodation macros that come after it.
								Form12BA objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "accommodation")?.FirstOrDefault();
								perk = objForm12BA;
                                // Each computed macro is matched exactly and case-sensitively
                                // after trimming, so the master entry's casing must match these
                                // literals.
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@fn_year")
                                {                                   
                                    // The year shown is derived from ToPeriod by a common helper
                                    // and is formatted as text.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = string.Format("{0}", CommonFunctions.GetYearFromMnthYear(ToPeriod)) });
                                }


                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@employment_period")
                                {
                                    // do_join must hold a date, because a DBNull there throws in
                                    // Convert.ToDateTime and the outer catch returns null. do_left
                                    // is checked for DBNull before it is converted, so only the
                                    // leave date may be empty.
                                    string yearofempJoin = "";
                                    string yearofempLeft = "";

                                    // The join date is clamped to the year start and the leave
                                    // date to the year end. An empty do_left is treated as the
                                    // year end. For example, a
                                    // joiner on 15/06/2023 in FY 2023-24 gets "15/06/2023<br> -
                                    // <br>31/03/2024".
                                    if (Convert.ToDateTime(rw["do_join"]) <= dtFromPeriod)
                                    {
                                        yearofempJoin = Convert.ToString(CommonFunctions.FormatDate(dtFromPeriod, "dd/MM/yyyy"));
                                    }
                                    else
                                    {
                                        yearofempJoin = Convert.ToString(CommonFunctions.FormatDate(Convert.ToDateTime(rw["do_join"]), "dd/MM/yyyy"));
                                    }

                                    if (rw["do_left"] == DBNull.Value || Convert.ToDateTime(rw["do_left"]) >= dtToPeriod)
                                    {
                                        yearofempLeft = Convert.ToString(CommonFunctions.FormatDate(dtToPeriod, "dd/MM/yyyy"));
                                    }
                                    else
                                    {
                                        yearofempLeft = Convert.ToString(CommonFunctions.FormatDate(Convert.ToDateTime(rw["do_left"]), "dd/MM/yyyy"));
                                    }
                                    // Both strings are always assigned by the branches above. The
                                    // value is added only when neither formatted date comes back
                                    // blank.
                                    if (!string.IsNullOrWhiteSpace(yearofempJoin) && !string.IsNullOrWhiteSpace(yearofempLeft))
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = yearofempJoin + "<br> - <br>" + yearofempLeft });
                                    }
                                }

                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@EarnedBased_Actual")
                                {
                                    // A missing new_basic head makes the string empty, and
                                    // Conversion.Val("") gives 0. Otherwise the amount goes
                                    // through a string and is parsed back, so 240000 becomes
                                    // "240000" and then 240000.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(Conversion.Val(Actual_new_basic?.ActualAmount + ""), true, true) });
                                }

                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@total_allowance")
                                {                                    
                                    // Outputs the net allowance worked out for this row: actual
                                    // amounts minus previous amounts, excluding new_basic.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(totalallowances, true, true) });
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@perks")
                                {                                    
                                    // A zero or negative Perks value is shown as 0.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = objForm16.Perks > 0 ? formatNumber(objForm16.Perks, true, true) : formatNumber(0, true, true) });
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@totalofcol6_7_8")
                                {                                    
                                    // Adds the new_basic actual, the net allowances and Perks as
                                    // stored, without the zero floor used for @@perks. For
                                    // example, 240000 + 70000 + 15000 gives 325000.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(Conversion.Val(Actual_new_basic?.ActualAmount + "") +  totalallowances + objForm16.Perks, true, true) });
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@DedVI_Addamt")
                                {                                    
                                    // Reports the sum of the two Chapter VI-A additional-amount
                                    // fields of the Form16 record.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(objForm16.DedVI_Addamt1 + objForm16.dedvi_addamt9, true, true) });
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@tds")
                                {                                    
                                    // Outputs the tds field of the Form16 record as it is.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(objForm16.tds, true, true) });
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@accommodation_unfurnished")
                                {
                                    // Unlike the other accommodation macros, this one is left out
                                    // entirely when the employee has no Form12BA rows, instead of
                                    // being reported as 0.
                                    if (lstForm12BA != null && lstForm12BA.Count > 0)
                                    {
                                        if (perk != null)
                                        {
                                            // QlyAmt1 is reported in exactly one of two columns.
                                            // It goes here when QlyAmt3 is 0 or less, and to
                                            // @@accommodation_value when QlyAmt3 is positive. For
                                            // example, QlyAmt1 60000 with QlyAmt3 20000 puts 0
                                            // here and 60000 there.
                                            lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.QlyAmt3 > 0 ? 0 : perk.QlyAmt1, true, true) });
                                        }
                                        else
                                        {
                                            lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                        }
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@accommodation_value")
                                {
                                    if (perk != null)
                                    {
                                        // This is the counterpart of @@accommodation_unfurnished:
                                        // QlyAmt1 appears here only when QlyAmt3 is positive.
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.QlyAmt3 > 0 ? perk.QlyAmt1 : 0, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@Costoffurniture")
                                {
                                    if (perk != null)
                                    {
                                        // Shows QlyAmt3 itself, the same amount that chooses
                                        // between the unfurnished and furnished columns.
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.QlyAmt3, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@Perquisitevalfurniture")
                                {
                                    if (perk != null)
                                    {
                                        // Shows QlyAmt4 of the accommodation row.
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.QlyAmt4, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@totalofcol4_6")
                                {
                                    if (perk != null)
                                    {
                                        // Adds the conditional QlyAmt1 and QlyAmt4. For example,
                                        // QlyAmt3 20000, QlyAmt1 60000 and QlyAmt4 6000 give
                                        // 66000, while QlyAmt3 0 gives just QlyAmt4.
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber((perk.QlyAmt3 > 0 ? perk.QlyAmt1 : 0) + perk.QlyAmt4, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@rentpaid")
                                {

                                    if (perk != null)
                                    {
                                        // Shows QlyAmt2 of the accommodation row.
                                        // @@valueperquisite subtracts this same amount.
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.QlyAmt2, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }                                
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@valueperquisite")
                                {
                                    if (perk != null)
                                    {
                                        double valueperquisite = 0;

                                        // With a positive QlyAmt3 the value is QlyAmt1 + QlyAmt4 −
                                        // QlyAmt2, for example 60000 + 6000 − 12000 = 54000.
                                        // Otherwise it is QlyAmt1 − QlyAmt2.
                                        if (perk.QlyAmt3 > 0)
                                        {
                                            valueperquisite = perk.QlyAmt1 + perk.QlyAmt4 - perk.QlyAmt2;
                                        }
                                        else
                                        {
                                            valueperquisite = perk.QlyAmt1 - perk.QlyAmt2;
                                        }
                                        // Only this branch adds the accommodation value to the
                                        // running total, so @@totalofcol9_15 includes it only if
                                        // @@valueperquisite was processed first.
                                        totalvaluepeq = totalvaluepeq + valueperquisite;
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(valueperquisite, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@carsautomotive")
                                {
									// Switches perk to the vehicle row for this macro only. The
									// next macro iteration resets perk to the accommodation row.
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "cars/other automotive")?.FirstOrDefault();
									perk = objForm12BA; 

                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.PerkValue, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@personalattendant")
                                {

									// Uses the sweeper/gardener row, and its PerkValue also goes
									// into the running total.
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "sweeper/gardener expenses incurred by employer")?.FirstOrDefault();
									perk = objForm12BA;

                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(perk.PerkValue, true, true) });
                                    }
                                    else
                                    {
                                        lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(0, true, true) });
                                    }
                                }
                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@empcontripf")
                                {
									// Fourteen perk labels are looked up one after another. The
									// PerkValue of each one found is added both to this macro's
									// subtotal and to the running total. A missing label adds
									// nothing, and a label matched by several rows counts only its
									// first row.
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "gas/electricity expenses incurred by employer")?.FirstOrDefault();
									perk = objForm12BA;

                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "interest free or concessional loans")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "tour/travel for holiday exp. incurred by employer")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "free or concessional travel")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "taxable free meal")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "free education")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "gifts,vouchers etc.")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "taxable credit card expenses")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "taxable club expenses")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "use of movable assets by employees")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "transfer of assets to employees")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "value of any other benefit/amenity/service/privilege")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "stock options (esop non qualified)")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
									objForm12BA = lstForm12BA?.Where(a => a.PerkName.ToLower() == "other benefits or amenities")?.FirstOrDefault();
									perk = objForm12BA;
                                    if (perk != null)
                                    {
                                        totalvaluepeq = totalvaluepeq + perk.PerkValue;
                                        totalvaluepeqq = totalvaluepeqq + perk.PerkValue;
                                    }
                                    // Reports only the fourteen-perk subtotal. The wider running
                                    // total is reported by @@totalofcol9_15.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(totalvaluepeqq, true, true) });
                                }

                                if (Convert.ToString(rset.MacroName ?? "").Trim() == "@@totalofcol9_15")
                                {                                    
                                    // Shows the running total as it stands at this point. It
                                    // covers only the perk macros handled earlier in
                                    // lstTempOther's order, plus any amounts left from earlier
                                    // rows.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = rset.MacroName, MacroValue = formatNumber(totalvaluepeq, true, true) });
                                }
                            }
                        }
                        // Stores the macro list built so far under lstKey. Both objects are
                        // created once, before the row loop.
                        dicData.Add(lstKey, lstMacroTemplate);
                    }
                }
               
                // Null here means the employee query returned no rows.
                return dicData;
            }
            catch (Exception ex)
            {
                // Every failure, including missing Form16 data or a bad join date, is logged as an
                // error under the type named by MYNAMESPACE. It then ends in null, the same value
                // returned for an empty result.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch Form 12B Detail.", ex, t, ExceptionHandler.ExceptionType.ERROR);
                return null;
            }
        }

	}
}
