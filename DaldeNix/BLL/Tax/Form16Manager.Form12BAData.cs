/*
 * Prepares the data behind an employee tax certificate and its perquisite statement. One method
 * lists employees that have both a Form16 record and a tax projection for a date range. Another
 * resolves the macro placeholders of a document template into values for one employee's financial
 * year. GetForm12BAData first has FillForm12BA populate the backing data. It then reads macro
 * definitions, employee columns, 12BA totals, perquisite rows, expenses and a chosen signature,
 * and turns each requested macro into a MacroTemplate carrying its value. The DAL objects it uses,
 * and retVal, are fields of the partial class assigned before use; failures in both public methods
 * are logged and become a null return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SpinePayCommon.BO;
using DaldeNix.DAL.Tax;
using DraroTro.BO.Tax;
using SylaTec;
using Microsoft.VisualBasic;


namespace DaldeNix.BLL.Tax
{
    public partial class Form16Manager
    {
        #region Declaration
        /// <summary>
        /// Sums expenses whose type_of_payment equals paymentType and whose type equals expType.
        /// With type "PA" it adds each amt; otherwise it keeps only rows with amt above zero and
        /// adds their RecrAmtFromEmp. Each value goes through ToString and Conversion.Val, which
        /// reads the leading numeric part of the text. For example, matching rows with amt 1200 and
        /// 800 give 2000 under "PA".
        /// </summary>
        private double GetAmount(string paymentType, string expType, List<Expenses> expenseList, string type)
        {
            double iAmount = 0;
            if (type == "PA")
            {
                iAmount = Convert.ToDouble(expenseList?.Where(a => a.type_of_payment == paymentType && a.type == expType)?.ToList()?.Sum(x => Conversion.Val(x.amt.ToString())));
            }
            else
            {
                // The amt > 0 test drops zero and negative rows before recovered amounts are
                // added, so a recovery on a row with no amount is not counted.
                iAmount = Convert.ToDouble(expenseList?.Where(a => a.type_of_payment == paymentType && a.type == expType && a.amt > 0)?.ToList()?.Sum(x => Conversion.Val(x.RecrAmtFromEmp.ToString())));
            }
            return iAmount;
        }
        #endregion
        #region Form16
        /// <summary>
        /// Gets the form16 employee list.
        /// </summary>
        /// <param name="objStandardFilters">The obj standard filters.</param>
        /// <param name="FromDate">From date.</param>
        /// <param name="ToDate">To date.</param>
        /// <returns></returns>
        public List<PaySlipFilter> GetForm16EmployeeList(DraroTro.BO.StandardFilters objStandardFilters, DateTime FromDate, DateTime ToDate)
        {
            try
            {
                // The tax projection manager is built once here and then queried once per Form16
                // record.
                TaxProjectionManager objTaxProjectionDB = new TaxProjectionManager(objSpineUserIdentity);
                List<PaySlipFilter> lstEmployee = new List<global::SpinePayCommon.BO.PaySlipFilter>();
                // Fetches Form16 records matching the standard filters within FromDate to ToDate.
                List<Form16> lstForm16 = objForm16DB.GetList(objStandardFilters, FromDate, ToDate, null);
                // A null list from GetList gives an empty result rather than an error.
                if (lstForm16 != null)
                {
                    foreach (Form16 objForm16 in lstForm16)
                    {
                        // Both dates are reduced to month-year keys by CommonFunctions.MonthYear.
                        // An employee is listed only when a projection exists for that span, so
                        // Form16 records without one are skipped.
                        TaxProjection objTaxProjection = objTaxProjectionDB.GetItem(objForm16.objEmployee.emp_code, CommonFunctions.MonthYear(FromDate), CommonFunctions.MonthYear(ToDate), string.Empty);
                        if (objTaxProjection != null)
                        {
                            // Only the three employee identifiers are copied; other PaySlipFilter
                            // members keep their defaults.
                            PaySlipFilter objPaySlipFilter = new PaySlipFilter();
                            objPaySlipFilter.EmpCode = objForm16.objEmployee.emp_code;
                            objPaySlipFilter.EmpTCode = objForm16.objEmployee.emp_t_code;
                            objPaySlipFilter.EmpName = objForm16.objEmployee.emp_name;
                            lstEmployee.Add(objPaySlipFilter);
                        }

                    }
                }
                // An empty list means no Form16 records or no projections were found, as opposed
                // to null on error.
                return lstEmployee;
            }
            catch (Exception ex)
            {
                // The exception is logged under the type resolved from MYNAMESPACE, and the caller
                // gets null rather than a thrown exception.
                Type objExType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16 Employee list.", ex, objExType, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Builds, for one employee and the financial year FromPeriod to ToPeriod, the macro names
        /// and values used to fill the template. Requested macros in lstMacro are matched against
        /// the "Form12BA" macro master. Those bound to a table column take their value from the
        /// employee query; unbound ones are computed here from 12BA totals, perquisite rows,
        /// expenses, the signature and PrintDate. errMsg is set only when FillForm12BA fails.
        /// Returns null on that failure, when the employee query yields no rows, or on an
        /// exception.
        /// </summary>
        public Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>> GetForm12BAData(DraroTro.BO.StandardFilters objStandardFilters, List<SpinePayCommon.BO.MacroTemplate> lstMacro, int FromPeriod, int ToPeriod, int SignId, DateTime PrintDate, ref string errMsg)
        {
            try
            {
                DataTable dtE = null;
                DataTable dtForm12BA = null;
                DataTable dtTotForm16Data = null;
                // Stays null unless the employee query returns rows, so callers see null both for
                // failure and for no data.
                Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>> dicDocData = null;
                List<string> lstAssoData = new List<string>();
                // Filter carries the standard filters plus the page fields added below, which
                // decide which columns the employee query returns.
                SpinePayCommon.BO.FilterAndFields Filter = new SpinePayCommon.BO.FilterAndFields();
                Filter.Filters = objStandardFilters;
                #region init objects
                // These DAL objects are class fields re-created for mCompanyCode on each call, so
                // every later read in this method depends on this block running first.
                objMacroMasterDB = new SpinePayCommon.DAL.MacroMasterDB(mCompanyCode);
                objEmployeeDB = new DraroTro.DAL.EmployeeDB(mCompanyCode);
                objForm12BADB = new DaldeNix.DAL.Tax.Form12BADB(mCompanyCode, objSpineUserIdentity);
                objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
                objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                #endregion
                List<SpinePayCommon.BO.MacroMaster> lstMacroMaster = null;
                List<SpinePayCommon.BO.MacroTemplate> lstMacroDocDefine = new List<SpinePayCommon.BO.MacroTemplate>();
                List<SpinePayCommon.BO.MacroMaster> lstDocDefine = null;
                objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                List<SpinePayCommon.BO.AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Form16", false);
                // The PrevJob setting from the Form16 setup group decides whether
                // previous-employer TDS is subtracted from the @@TDS value. Any value above zero
                // turns that on.
                int iPrevJob = Convert.ToInt32(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstAppSetUp, "PrevJob"));
                // The financial year runs from 1 April of FromPeriod to 31 March of ToPeriod; for
                // example, 2023 and 2024 give 01-Apr-2023 to 31-Mar-2024.
                DateTime dtFromDate = new DateTime(FromPeriod, 04, 01);
                DateTime dtToDate = new DateTime(ToPeriod, 03, 31);
                // Loads the employee's expenses within that year. EmployeeID is converted to int,
                // so it must hold a numeric value.
                List<Expenses> lstExp = objExpenceDB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID), dtFromDate, dtToDate, "");
                // A null result is replaced by an empty list so the @@TDS_Other_Income sum below
                // works when there is no data.
                if(lstExp == null)
                {
                    lstExp = new List<Expenses>();
                }
                // FillForm12BA must run before the 12BA reads below. retVal is a class field, and
                // a result of zero or less stops the method here with errMsg set.
                retVal = FillForm12BA(Convert.ToInt32(objStandardFilters.EmployeeID), FromPeriod, ToPeriod);
                if (retVal <= 0)
                {
                    errMsg = "Some error occurs to fill form12ba data";
                    return dicDocData;
                }
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("Form12BA", false);
                if (lstMacroMaster != null)
                {
                    // Employee code, employee T-code and signature image are added to the caller's
                    // lstMacro when absent, compared case-insensitively, so they are resolved even
                    // if the template does not request them. This changes the list the caller
                    // passed in.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new SpinePayCommon.BO.MacroTemplate() { MacroName = "@@emp_code", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code"))
                    {
                        lstMacro.Add(new SpinePayCommon.BO.MacroTemplate() { MacroName = "@@emp_t_code", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@signimage"))
                    {
                        // @@SignImage is added without a table name, unlike the two employee
                        // codes, so it is resolved among the unbound macros.
                        lstMacro.Add(new SpinePayCommon.BO.MacroTemplate() { MacroName = "@@SignImage" });
                    }
                }
                // Keeps only master definitions whose names match a requested macro, ignoring
                // case. A requested name with no master entry yields no value.
                lstDocDefine = lstMacroMaster.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                // Macros with both TabName and FieldName are read from the employee query; those
                // with both null are computed in code. A macro with only one of the two set falls
                // in neither list and gets no value.
                List<SpinePayCommon.BO.MacroMaster> lstAssoMacro = lstDocDefine.Where(x => x.TabName != null && x.FieldName != null).ToList();
                List<SpinePayCommon.BO.MacroMaster> lstNotAssoMacro = lstDocDefine.Where(x => x.TabName == null && x.FieldName == null).ToList();
                // Each bound macro adds its column to the query so that dr[FieldName] exists in
                // the rows below.
                for (int i = 0; i < lstAssoMacro.Count; i++)
                {
                    Filter.PageFieldList.Add(new SpinePayCommon.BO.PageField() { FieldName = lstAssoMacro[i].FieldName, TabName = lstAssoMacro[i].TabName });
                }
                dtE = objEmployeeDB.GetList(Filter, 0);
                // Per-employee 12BA totals for the starting year, looked up by emp_code below for
                // the tax and gross figures.
                dtForm12BA = objForm12BADB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID), FromPeriod);
                // Company Form16 details for the employee. Below, only whether it has rows
                // matters, as that gates the signature macros.
                dtTotForm16Data = objForm12BADB.CompForm16Details(Convert.ToInt32(objStandardFilters.EmployeeID), Convert.ToInt32(objStandardFilters.CompId));
                // Perquisite rows of the employee, used for @@GrossEarning and the valuation
                // table.
                List<Form12BA> objForm12BA = objForm12BADB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID));
                if (objForm12BA != null && objForm12BA.Count > 0)
                {
                    // Sorting by Srno fixes the row order later passed to TableBuilder.
                    objForm12BA = objForm12BA.OrderBy(x => x.Srno).ToList();
                    // The four renames below replace short perk names with longer statutory
                    // wording, matching names case-insensitively. Only the first matching row of
                    // each is renamed, and names spelled differently are left as they are.
                    if (objForm12BA.Where(x => x.PerkName.ToLower() == "Stock options (ESOP Qualified)".ToLower())?.FirstOrDefault() != null)
                    {
                        objForm12BA.Where(x => x.PerkName.ToLower() == "Stock options (ESOP Qualified)".ToLower()).FirstOrDefault().PerkName = "Stock options allotted or transferred by employer being an eligible start-up referred to in section 80-IAC";
                    }
                    if (objForm12BA.Where(x => x.PerkName.ToLower() == "Stock options (ESOP Non Qualified)".ToLower())?.FirstOrDefault() != null)
                    {
                        objForm12BA.Where(x => x.PerkName.ToLower() == "Stock options (ESOP Non Qualified)".ToLower()).FirstOrDefault().PerkName = "Stock options (non-qualified options) other than ESOP in col 16 above";
                    }
                    if (objForm12BA.Where(x => x.PerkName.ToLower() == "Contribution by employer to fund".ToLower())?.FirstOrDefault() != null)
                    {
                        objForm12BA.Where(x => x.PerkName.ToLower() == "Contribution by employer to fund".ToLower()).FirstOrDefault().PerkName = "Contribution by employer to fund and scheme taxable under section 17(2)(vii)";
                    }
                    if (objForm12BA.Where(x => x.PerkName.ToLower() == "Additional Annual accretion credited in fund and scheme".ToLower())?.FirstOrDefault() != null)
                    {
                        objForm12BA.Where(x => x.PerkName.ToLower() == "Additional Annual accretion credited in fund and scheme".ToLower()).FirstOrDefault().PerkName = "Annual accretion by way of interest, dividend etc. to the balance at the credit of fund and scheme referred to in section 17(2)(vii) and taxable under section 17(2)(viia)";
                    }
                }

                // A missing signature leaves ObjSign null. Every signature macro then resolves to
                // an empty string through the null-conditional reads.
                SignatureManager objSignManager = new SignatureManager(objSpineUserIdentity);
                Signature ObjSign = objSignManager.GetItem(SignId);
                if (dtE != null && dtE.Rows.Count > 0)
                {
                    dicDocData = new Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>>();
                    foreach (DataRow dr in dtE.Rows)
                    {
                        // Every bound macro first gets its raw column value, so the special cases
                        // below add a second entry with the same name rather than replacing the
                        // first.
                        foreach (SpinePayCommon.BO.MacroMaster objDocDefine in lstAssoMacro)
                        {
                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                            {
                                MacroName = objDocDefine.MacroName,
                                MacroValue = dr[objDocDefine.FieldName]
                            });
                            // A column value of "Y" becomes "Yes"; anything else, including
                            // DBNull, becomes "No".
                            if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@IsDirector")
                            {
                                lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                {
                                    MacroName = objDocDefine.MacroName,
                                    MacroValue = Convert.ToString(dr[objDocDefine.FieldName]) == "Y" ? "Yes" : "No"
                                });
                            }
                            // The signature and authority macros are filled only when the company
                            // Form16 data has at least one row.
                            if (dtTotForm16Data != null)
                            {
                                if (dtTotForm16Data.Rows.Count > 0)
                                {
                                    DataRow RowForm16 = dtTotForm16Data.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();

                                    // Each signature check below adds a value only for its own
                                    // macro name, taken from the matching Signature property.
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Authorised")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.SignName ?? "")
                                        });
                                    }
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Certifier_Relation")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.SignRelation ?? "")
                                        });
                                    }
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Certifier_FatherName")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.SignFatherName ?? "")
                                        });
                                    }
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Desigantion")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.SignDesig ?? "")
                                        });
                                    }
                                    
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Authority_Place")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.AuthoPlace ?? "")
                                        });
                                    }
                                    // The date comes from PrintDate rather than the signature and
                                    // is written in dd-MMM-yyyy form.
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Authority_Date")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = CommonFunctions.FormatDate(PrintDate, "dd-MMM-yyyy")
                                        });
                                    }
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Authority_Name")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.AuthoName ?? "")
                                        });
                                    }
                                    if (Convert.ToString(objDocDefine.MacroName ?? "").Trim() == "@@Authority_Designation")
                                    {
                                        lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                        {
                                            MacroName = objDocDefine.MacroName,
                                            MacroValue = Convert.ToString(ObjSign?.AuthoDesig ?? "")
                                        });
                                    }
                                }
                            }
                        }
                        // Unbound macros are resolved by name. Each check runs for every macro, so
                        // the order of the checks does not change the result.
                        if (lstNotAssoMacro != null)
                        {
                            foreach (global::SpinePayCommon.BO.MacroMaster objFormDefine in lstNotAssoMacro)
                            {
                                // The perquisite table is produced by TableBuilder from the sorted
                                // and renamed perk rows.
                                if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@Valuation_Perquisites")
                                {
                                    lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                    {
                                        MacroName = objFormDefine.MacroName,
                                        MacroValue = TableBuilder(objStandardFilters, objForm12BA, FromPeriod, ToPeriod)
                                    });
                                }
                                if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@TDS_Other_Income")
                                {
                                    // Sums amt over expenses with type "H" and payment "U"; with
                                    // none the sum is 0. The result is formatted through
                                    // formatData with the same arguments as the other amounts.
                                    double ded8 = Convert.ToDouble(lstExp.Where(x => x.type == "H" && x.type_of_payment == "U")?.Sum(x => x.amt));
                                    lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                    {
                                        MacroName = objFormDefine.MacroName,
                                        MacroValue = objSalarySlipDB.formatData(ded8, 11, "", true, 133)
                                    });
                                }
                                if (dtForm12BA != null)
                                {
                                    if (dtForm12BA.Rows.Count > 0)
                                    {
                                        // The row is found by this employee's emp_code.
                                        // Convert.ToInt32 on both sides means both columns must
                                        // hold numbers. Conversion.Val of Convert.ToString turns a
                                        // DBNull cell into 0 in the reads below.
                                        DataRow RowForm12BA = dtForm12BA.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                        if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@GrossEarning")
                                        {
                                            // @@GrossEarning is bal3 minus the net perquisite
                                            // total, which is PerkValue less RecoveredAmt of the
                                            // "Total value of perquisites" row. For example, bal3
                                            // 500000, PerkValue 60000 and RecoveredAmt 10000 give
                                            // 450000. With no perk rows the deduction stays 0;
                                            // without that named row an empty Form12BA is used.
                                            double perkValue = 0;
                                            if (objForm12BA != null && objForm12BA.Count > 0)
                                            {
                                                Form12BA tmpPerk12BA = objForm12BA.Where(x => x.PerkName.ToLower() == "Total value of perquisites".ToLower())?.FirstOrDefault() ?? new Form12BA();
                                                perkValue = Convert.ToDouble(tmpPerk12BA.PerkValue) - Convert.ToDouble(tmpPerk12BA.RecoveredAmt);
                                            }
                                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                            {
                                                MacroName = objFormDefine.MacroName,
                                                MacroValue = objSalarySlipDB.formatData(Conversion.Val(Convert.ToString(RowForm12BA["bal3"])) - perkValue, 11, "", true, 133)
                                            });
                                        }
                                        if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@TDS")
                                        {
                                            double tds = 0;
                                            // Previous-employer TDS (PTds) is subtracted only when
                                            // PrevJob is on and FromFy equals FromPeriod. For
                                            // example, TDS 80000 and PTds 20000 give 60000;
                                            // otherwise the full 80000 is shown.
                                            if (iPrevJob > 0 && Conversion.Val(Convert.ToString(RowForm12BA["FromFy"])) == FromPeriod)
                                            {
                                                tds = Conversion.Val(Convert.ToString(RowForm12BA["TDS"])) - Conversion.Val(Convert.ToString(RowForm12BA["PTds"]));
                                            }
                                            else
                                            {
                                                tds = Conversion.Val(Convert.ToString(RowForm12BA["TDS"]));
                                            }
                                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                            {
                                                MacroName = objFormDefine.MacroName,
                                                MacroValue = objSalarySlipDB.formatData(tds, 11, "", true, 133)
                                            });
                                        }
                                        // Tax paid by the employer is shown as read from
                                        // TdsPaidByEmpr, with no adjustment.
                                        if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@TdsPaidByEmpr")
                                        {
                                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                            {
                                                MacroName = objFormDefine.MacroName,
                                                MacroValue = objSalarySlipDB.formatData(Conversion.Val(Convert.ToString(RowForm12BA["TdsPaidByEmpr"])), 11, "", true, 133)
                                            });
                                        }
                                        if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@PrevTds")
                                        {
                                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                            {
                                                MacroName = objFormDefine.MacroName,
                                                MacroValue = objSalarySlipDB.formatData(Conversion.Val(Convert.ToString(RowForm12BA["PTds"])), 11, "", true, 133)
                                            });
                                        }
                                        // Total tax paid adds TDS and TdsPaidByEmpr, e.g. 80000 +
                                        // 5000 gives 85000. Unlike @@TDS, PTds is never subtracted
                                        // here.
                                        if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@Total_tax_paid")
                                        {
                                            lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                            {
                                                MacroName = objFormDefine.MacroName,
                                                MacroValue = objSalarySlipDB.formatData((Conversion.Val(Convert.ToString(RowForm12BA["TDS"])) + Conversion.Val(Convert.ToString(RowForm12BA["TdsPaidByEmpr"]))), 11, "", true, 133)
                                            });
                                        }
                                    }
                                }
                                // The year label joins the two periods, e.g. "2023 - 2024".
                                if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@fn_year")
                                {
                                    lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                    {
                                        MacroName = objFormDefine.MacroName,
                                        MacroValue = string.Format("{0} - {1}", FromPeriod, ToPeriod)
                                    });
                                }
                                // The image value is the signature's SignImage as a string, empty
                                // when no signature was found.
                                if (Convert.ToString(objFormDefine.MacroName ?? "").Trim() == "@@SignImage")
                                {
                                    lstMacroDocDefine.Add(new SpinePayCommon.BO.MacroTemplate()
                                    {
                                        MacroName = objFormDefine.MacroName,
                                        MacroValue = Convert.ToString(ObjSign?.SignImage ?? "")
                                    });
                                }
                            }
                        }
                        // The collected entries are stored under lstAssoData as the key.
                        dicDocData.Add(lstAssoData, lstMacroDocDefine);
                    }
                }
                return dicDocData;
            }
            catch (Exception ex)
            {
                // Logs under the MYNAMESPACE type and returns null; errMsg is left unchanged on
                // this path.
                Type objExType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch Form 12BA Detail.", ex, objExType, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }
        #endregion
    }
}
