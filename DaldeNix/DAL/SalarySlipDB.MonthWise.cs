/*
 * Turns payroll data into payslip placeholder values for a set of requested employee and month
 * pairs, covering monthly, yearly, supplementary and arrear runs. It first reads setup values and
 * the bank list. It then adds to the caller's placeholder list the fields that computed
 * placeholders depend on, keeps only the master placeholder definitions the template uses, and
 * points some of them at other columns. From those it builds the column list for the report
 * queries, groups employees by grade and prepares each grade's salary columns. For every month and
 * grade it runs detail, arrear and process queries, and turns each qualifying detail row into
 * placeholder values, including a month-wise arrear table, stored under an employee-and-month key.
 * Class fields decide whether each data helper is built from a provider and database type or from
 * a company code; problems come back through errMsg, and an exception yields null.
 */
using Newtonsoft.Json;
using PelriZa;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Reim;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.BO;
using DaldeNix.BO.ReportWriter;
using DaldeNix.DAL.ReportWriter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region GetSalarySlipDataMonthWiseNew
        /// <summary>
        /// get Data Month Wise New
        /// </summary>
        public Dictionary<PaySlipFilter, List<MacroTemplate>> GetSalarySlipDataMonthWiseNew(FilterAndFields objFilter, SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, ref string errMsg, bool isNewReport = false)
        {
            // The result stays null when the master placeholders cannot be loaded or no salary
            // employees are found. Otherwise it holds one entry per slip that passed every check,
            // and errMsg can still carry a message about employees left out, so callers need to
            // look at both the return value and errMsg.
            try
            {
                // Defaults to true and is replaced by the ActualMaster setup value when setup rows
                // exist. It later decides where the pay mode is read from, and it is passed to
                // every report query as BaseOnMasterActual, with its opposite as
                // BaseOnMasterLatest.
                bool TabAllow = true;
                // These three flags are set further down from the template's tab placeholders with
                // a fixed priority: deduction first, then variable, then allowance. At most one of
                // them becomes true.
                bool TabDed = false;
                bool TabVariable = false;
                bool TabAllowance = false;
                // Becomes true, together with caption being set to G, for the first grade whose
                // run adds the gross-style arrear columns. It is not reset for later grades or
                // months.
                bool hasArrearColumns = false;
                bool getFinalSettlement = false;
                bool hasLoan = false;
                bool hasReimbursement = false;
                bool isLeaveEnchashment = false;
                bool hasLastBasic = false;
                bool hasServiceMonth = false;
                // Recomputed once the master placeholders are filtered. It is true when any of
                // them reads from the DAYSSAL table, and it decides whether leave columns are
                // requested.
                bool BalTab = true;
                // Set from the ShowAdharPanWithMasking setup value. When true, the Aadhaar and PAN
                // columns of each detail row are masked before any placeholder value is taken from
                // them.
                bool isMasking = false;
                // Read from the RoundNetSalary setup value and passed unchanged to
                // TableBuilderMonthWiseArrear when the month-wise earnings table is built.
                int NoOfDays = 0;
                // Names the detail column that supplies the slip month in monthly runs. It is only
                // set when the filtered master list contains @@ForMonth, either to PaidIn or, for
                // supplementary slips of type 2 or 3, to mnth_year.
                string FieldNameUsedForMnthYr = string.Empty;
                string caption = string.Empty;
                // Holds the TaxRegime column name computed for the current row, and is overwritten
                // on each row that prints @@TaxRegime.
                string est = string.Empty;
                bool IsmonthlyAllEarningsOnly = false;
                string Supplementary = "Supplementary";
                string Arrears = "Arrears";
                // Rebuilt for every month and grade pair with that pair's field list, date range
                // and employee filter. The detail, arrear and process queries of the pair all
                // share it.
                FilterAndFields objFilterArrear = null;
                // Created only after employees are found, so every earlier exit returns null
                // through this variable.
                Dictionary<PaySlipFilter, List<MacroTemplate>> lstEmpSalarySlip = null;
                MacroMasterDB objMacroMasterDB = null;
                List<MacroMaster> lstMacroMaster = null;
                List<MacroMaster> lstMacroMaster_Filtered = null;
                BankDB objBankDB = null;
                // Every data helper in this method is built the same way: from the provider and
                // database type when the class generates for HRMS, and from the company code
                // otherwise.
                if (genratePaySlipforHRMS)
                    objBankDB = new DraroTro.DAL.BankDB(mProvider, dbType);
                else
                    objBankDB = new DraroTro.DAL.BankDB(mCompanyCode);
                // The bank list is loaded once. Each row later searches it to turn an employee's
                // primary bank id into a bank name.
                List<Bank> lstBank = objBankDB.GetList();

                AppSetUpDB objAppSetUpDB = null;
                if (genratePaySlipforHRMS)
                    objAppSetUpDB = new AppSetUpDB(mProvider, dbType);
                else
                    objAppSetUpDB = new AppSetUpDB(mCompanyCode);

                // Only the Masters and Process setup groups are read. When this returns null, the
                // defaults declared above stay in force.
                List<AppSetUp> lstAppSetUpDet = objAppSetUpDB.GetList(new List<string> { "Masters", "Process" });
                if (lstAppSetUpDet != null)
                {
                    // Each flag is converted to a byte first, so a setup value of 1 gives true and
                    // 0 gives false. A value that cannot be read as a byte throws, which ends in
                    // the catch block and a null result.
                    TabAllow = Convert.ToBoolean(Convert.ToByte(AppSetUpDB.GetSetupValue(lstAppSetUpDet, "ActualMaster")));
                    getFinalSettlement = Convert.ToBoolean(Convert.ToByte(AppSetUpDB.GetSetupValue(lstAppSetUpDet, "FinalSett")));
                    // A RoundNetSalary value that is not a number throws here in the same way.
                    NoOfDays = Convert.ToInt32(AppSetUpDB.GetSetupValue(lstAppSetUpDet, "RoundNetSalary"));
                    // Val is used here instead of a byte conversion. An empty or non-numeric value
                    // therefore reads as 0 and leaves masking off instead of throwing, while any
                    // non-zero number, such as 1, turns masking on.
                    isMasking = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(AppSetUpDB.GetSetupValue(lstAppSetUpDet, "ShowAdharPanWithMasking")));
                }

                if (genratePaySlipforHRMS)
                    objMacroMasterDB = new MacroMasterDB(mProvider, dbType);
                else
                    objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                // Loads the master definition of every payslip placeholder, including the table
                // and field each one reads from. Some of these entries are changed in place
                // further down.
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("PaySlip", false);
                // Without master definitions no placeholder can be resolved, so the method goes to
                // the Administrator message and returns null.
                if (lstMacroMaster != null)
                {
                    #region AddMethod

                    // @@ForMonth, @@Grade and @@emp_code are always added so that later steps can
                    // key each slip by month, grade and employee. The match on names ignores case.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@forMonth".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@ForMonth" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@grade".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@Grade" });
                    }


                    // Yearly payslips do not use a single month, so the month placeholder is
                    // removed again here.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@forMonth".ToLower()) && objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                    {
                        // Only the first @@ForMonth entry found is removed, and the match ignores
                        // case.
                        lstMacro.Remove(lstMacro.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@forMonth".ToLower()).FirstOrDefault());
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@EMP_CODE".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@emp_code" });
                    }
                    // Short notice needs the resignation offer date, the resignation date and the
                    // notice period. Those fields are added so that they get fetched.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@SHORT_NOTICE".ToLower()))
                    {
                        // These three are appended without checking for existing entries.
                        // Duplicates in lstMacro do not duplicate fetched fields, because the
                        // master list is filtered by name match rather than built from lstMacro.
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resignOffer" });
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resign" });
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@NoticePeriod" });
                    }
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@Service_Months".ToLower()))
                    {
                        // Service months are computed from the joining date up to the resignation
                        // date or today, so both dates must be present on each detail row.
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DO_JOIN".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_join" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DO_RESIGN".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resign" });
                        }
                    }
                    // The status placeholder needs the left date, the resignation date and a
                    // freeze flag. Which freeze source is added depends on the master basis.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@eStatus".ToLower()))
                    {
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DO_LEFT".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_left" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DO_RESIGN".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@do_resign" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterActual && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@afreeze" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterLatest && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze".ToLower()))
                        {
                            lstMacro.Add(new MacroTemplate() { MacroName = "@@efreeze" });
                        }
                    }

                    #region UK Version Filter

                    // The composite ESIC and PF placeholders need their component fields fetched.
                    // This applies only outside the international and UAE builds.
                    if (!SpineDBHelper.SpinePayFilters.International_version && !SpineDBHelper.SpinePayFilters.UAE_Version)
                    {
                        // Each component is added only when missing. The composite numbers are put
                        // together per row in the Indian-version branch further down.
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DISP_ESIC_NO".ToLower()))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_prefix".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@esic_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_compcode".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@esic_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_subcode".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@esic_subcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@ESICNO".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@esicno" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_genevacode".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@esic_genevacode" });
                            }
                        }
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DISP_PF_NO".ToLower()))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_prefix".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@pf_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_compcode".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@pf_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pfno".ToLower()))
                            {
                                lstMacro.Add(new MacroTemplate() { MacroName = "@@pfno" });
                            }
                        }
                    }
                    #endregion
                    // The three currency placeholders are always requested. When their master
                    // entries name no table or field, the later loop fills them from the row's
                    // currency record instead of from a query column.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@CURRENCYUNITNAME".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@currencyunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@CURRENCYDECIAMLUNITNAME".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@currencydeciamlunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencyid".ToLower()))
                    {
                        lstMacro.Add(new MacroTemplate() { MacroName = "@@CurrencyId" });
                    }
                    #endregion

                    // Only master macros that the template references are kept. Renaming a field
                    // on these objects changes the shared master list.
                    lstMacroMaster_Filtered = lstMacroMaster.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                    // When the template uses @@ForMonth, its master entry is pointed at PaidIn,
                    // and the same column name is kept to read the slip month from each row.
                    if (lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                    {
                        // The Select only changes each match. ToList forces the deferred query to
                        // run; without it, no assignment would happen.
                        lstMacroMaster_Filtered.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@forMonth".ToLower()).Select(x =>
                        {
                            x.FieldName = "PaidIn";
                            return x;
                        }).ToList();
                        FieldNameUsedForMnthYr = "PaidIn";

                        // Supplementary slips of payslip type 2 or 3 switch the month source to
                        // mnth_year, both on the master entry and in FieldNameUsedForMnthYr.
                        if (objFilter != null && objFilter.ReportFilters.Supplementary)
                        {
                            if ((objFilter.ReportFilters.PayslipType == 2) || (objFilter.ReportFilters.PayslipType == 3))
                            {
                                lstMacroMaster_Filtered.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@forMonth".ToLower()).Select(x =>
                                {
                                    x.FieldName = "mnth_year";
                                    return x;
                                }).ToList();
                                FieldNameUsedForMnthYr = "mnth_year";
                            }
                        }
                    }
                    // Both freeze placeholders read the same freeze column. The status logic later
                    // reads dr["freeze"] whichever of the two was added.
                    if (lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze"))
                    {
                        lstMacroMaster_Filtered.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze").Select(x =>
                        {
                            x.FieldName = "freeze";
                            return x;
                        }).ToList();
                    }
                    if (lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze"))
                    {
                        lstMacroMaster_Filtered.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze").Select(x =>
                        {
                            x.FieldName = "freeze";
                            return x;
                        }).ToList();
                    }

                    // This flag and the next look in lstMacro, the template's own list, while most
                    // flags below look in the filtered master list. As a result,
                    // @@MonthlyAllEarnings produces its table even when it has no master entry.
                    bool EmpADVT_Tabs = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@MonthlyAllEarnings".ToLower());
                    bool AllEarnings_tab = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllEarnings".ToLower());
                    // These gross-style flags, together with the gross tab flags below, decide
                    // whether the grade-level G arrear columns are added to each query.
                    IsmonthlyAllEarningsOnly = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllEarningsWithGross".ToLower());
                    bool IsmonthlyAllEarningsWithCumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllEarningsWithCumu".ToLower());
                    bool IsmonthlyAllEarningsWithGross_cumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllEarningsWithGross_cumu".ToLower());
                    bool AllowanceTab = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllowTab".ToLower());
                    bool DeductionTab = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DedTab".ToLower());
                    bool VariableTab = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@VarTab".ToLower());
                    bool AllowanceTabwithgross = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllowTabwithgross".ToLower());
                    bool DeductionTabwithgross = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DedTabwithgross".ToLower());
                    bool VariableTabwithgross = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@VarTabwithgross".ToLower());
                    bool AllowanceTabwithcumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllowTabwithcumu".ToLower());
                    bool DeductionTabwithcumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DedTabwithcumu".ToLower());
                    bool VariableTabwithcumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@VarTabwithcumu".ToLower());
                    bool AllowanceTabwithgross_cumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@AllowTabwithgross_cumu".ToLower());
                    bool DeductionTabwithgross_cumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@DedTabwithgross_cumu".ToLower());
                    bool VariableTabwithgross_cumu = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@VarTabwithgross_cumu".ToLower());

                    // The loan and reimbursement flags need a master entry, like the gross flags.
                    // The leave encashment, last basic and service month flags only need the
                    // placeholder to be in the template.
                    hasLoan = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@loanDetailsTab".ToLower());
                    hasReimbursement = lstMacroMaster_Filtered.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@reimbursementdetail".ToLower());
                    isLeaveEnchashment = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@leave_ench".ToLower());
                    hasLastBasic = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@last_basic".ToLower());
                    hasServiceMonth = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months".ToLower());

                    // The pay mode is read from dayssal when TabAllow is set, and from empinfo
                    // otherwise. This is done only when exactly one pay mode macro matches.
                    if (lstMacroMaster_Filtered.Count(x => x.MacroName.ToLower() == "@@paymode".ToLower()) == 1)
                    {
                        MacroMaster objpayMode = lstMacroMaster_Filtered.Where(x => x.MacroName.ToLower() == "@@paymode".ToLower()).FirstOrDefault();
                        // The master entry itself is changed. For example, an ActualMaster value
                        // of 1 sends the pay mode to mode_pay in dayssal, and 0 sends it to mode
                        // in empinfo.
                        if (TabAllow)
                        {
                            objpayMode.FieldName = "mode_pay";
                            objpayMode.TabName = "dayssal";
                        }
                        else
                        {
                            objpayMode.FieldName = "mode";
                            objpayMode.TabName = "empinfo";
                        }
                    }

                    if (DeductionTab)
                    {
                        TabDed = true;
                    }
                    else if (VariableTab)
                    {
                        TabVariable = true;
                    }
                    else if (AllowanceTab)
                    {
                        TabAllowance = true;
                    }

                    // Leave macros are kept out of the general fields. They are taken from the
                    // DAYSSAL rows as leave columns instead.
                    List<string> lstLeave = new List<string>() { "@@SL", "@@PL", "@@CL", "@@CO+", "@@CO-", "@@OL", "@@L1", "@@L2", "@@L3", "@@L4", "@@L5" };
                    // @@PayMode is kept out of the leave columns because it may have just been
                    // pointed at dayssal, which would otherwise make it count as a leave column.
                    List<string> lstExlucdeFromLeave = new List<string>() { "@@PayMode" };
                    // The general fields are the entries with both a table and a field, minus the
                    // fixed leave names. The leave check is case-sensitive, so an entry spelled
                    // @@sl would stay in this list.
                    var lstGen = lstMacroMaster_Filtered.Where(x => x.TabName != null && x.FieldName != null && !lstLeave.Any(l => l.Equals(x.MacroName))).ToList();
                    // Entries with neither a table nor a field are computed placeholders. Their
                    // values are produced per row in the loop over list further down.
                    var list = lstMacroMaster_Filtered.Where(x => x.TabName == null && x.FieldName == null).ToList();
                    var list2 = lstMacroMaster_Filtered.Where(x => x.TabName == null && x.FieldName != null && Convert.ToString(x.FieldName ?? "").ToLower().StartsWith("bal")).ToList();
                    List<MacroMaster> lstLeaveCols = null;
                    // The table name is compared in upper case, so the lower-case dayssal set for
                    // the pay mode above counts as DAYSSAL.
                    BalTab = lstMacroMaster_Filtered.Any(x => x.TabName != null && x.TabName.ToUpper() == "DAYSSAL");
                    if (BalTab)
                    {
                        // Every DAYSSAL entry except the pay mode becomes a leave column. This
                        // includes entries that are also in lstGen, so such a field can appear
                        // twice in the page field list.
                        lstLeaveCols = lstMacroMaster_Filtered.Where(x => x.TabName != null && x.TabName.ToUpper() == "DAYSSAL" && !lstExlucdeFromLeave.Any(a => a.Equals(x.MacroName))).ToList();
                    }

                    #region TabWiseColMast

                    // This list is the shared base of the columns requested from the report
                    // queries. Each grade later adds its own salary columns to a copy of it.
                    List<PageField> pageFieldList = new List<PageField>();

                    // CurrencyId and mnth_year are always requested, because every row later reads
                    // dr["CurrencyId"] and dr["mnth_year"].
                    pageFieldList.Add(new PageField() { TabName = "DAYSSAL", FieldName = "CurrencyId", FieldCaption = "CurrencyId", DefaultCaption = "CurrencyId", ColType = "MASTER" });
                    pageFieldList.Add(new PageField() { TabName = "DAYSSAL", FieldName = "mnth_year", FieldCaption = "mnth_year", DefaultCaption = "mnth_year", ColType = "MASTER" });
                    foreach (MacroMaster objNormalMacroMaster in lstGen)
                    {
                        // An entry whose alias differs from its field is requested with the alias
                        // as caption, and its value is read back as dr[FieldAlias]. A SALARY field
                        // whose name contains a, d or v, such as d3, is tagged COL_MAST, and the
                        // arrear lists later skip fields with that tag.
                        if (!string.IsNullOrEmpty(objNormalMacroMaster.FieldAlias) && objNormalMacroMaster.FieldName != objNormalMacroMaster.FieldAlias)
                        {
                            pageFieldList.Add(new PageField()
                            {
                                TabName = objNormalMacroMaster.TabName,
                                FieldName = objNormalMacroMaster.FieldName,
                                DefaultCaption = objNormalMacroMaster.FieldName,
                                FieldCaption = objNormalMacroMaster.FieldAlias,
                                ColType = objNormalMacroMaster.ColType,
                                RefTabName = (objNormalMacroMaster.FieldName.Contains("a") || objNormalMacroMaster.FieldName.Contains("d") || objNormalMacroMaster.FieldName.Contains("v")) && objNormalMacroMaster.ColType == "SALARY" ? "COL_MAST" : "",
                            });
                        }
                        else
                        {
                            // @@TaxRegime expands into one column per listed financial year. A
                            // year missing here leaves dr[est] without a column at runtime.
                            if (objNormalMacroMaster.MacroName.ToLower() == "@@TaxRegime".ToLower())
                            {
                                // All seven columns are requested for every row. Only the one
                                // matching the row's financial year is read later.
                                pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2021",
                                    DefaultCaption = "Taxregime_2021",
                                    FieldCaption = "Taxregime_2021"
                                });
                                pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "TaxRegime_2122",
                                    DefaultCaption = "TaxRegime_2122",
                                    FieldCaption = "TaxRegime_2122"
                                }); pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2223",
                                    DefaultCaption = "Taxregime_2223",
                                    FieldCaption = "Taxregime_2223"
                                }); pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2324",
                                    DefaultCaption = "Taxregime_2324",
                                    FieldCaption = "Taxregime_2324"
                                }); pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2425",
                                    DefaultCaption = "Taxregime_2425",
                                    FieldCaption = "Taxregime_2425"
                                }); pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2526",
                                    DefaultCaption = "Taxregime_2526",
                                    FieldCaption = "Taxregime_2526"
                                }); pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2627",
                                    DefaultCaption = "Taxregime_2627",
                                    FieldCaption = "Taxregime_2627"
                                });
                            }
                            else
                            {
                                // Without an alias, the caption is the field name itself, so the
                                // value is read back as dr[FieldName]. The COL_MAST tagging works
                                // as in the aliased case.
                                pageFieldList.Add(new PageField()
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = objNormalMacroMaster.FieldName,
                                    DefaultCaption = objNormalMacroMaster.FieldName,
                                    FieldCaption = objNormalMacroMaster.FieldName,
                                    ColType = objNormalMacroMaster.ColType,
                                    RefTabName = (objNormalMacroMaster.FieldName.Contains("a") || objNormalMacroMaster.FieldName.Contains("d") || objNormalMacroMaster.FieldName.Contains("v")) && objNormalMacroMaster.ColType == "SALARY" ? "COL_MAST" : "",
                                });
                            }
                        }

                    }
                    if (BalTab)
                    {
                        if ((lstLeaveCols != null) && (pageFieldList != null))
                        {
                            foreach (var item in lstLeaveCols)
                            {
                                // mnth_year and PaidIn keep their field names as captions, so rows
                                // can be indexed by those names. Other leave columns use the
                                // master's caption.
                                if (item.FieldName == "mnth_year" || item.FieldName == "PaidIn")
                                {
                                    pageFieldList.Add(new PageField()
                                    {
                                        TabName = "DAYSSAL",
                                        FieldName = item.FieldName,
                                        DefaultCaption = item.FieldName,
                                        FieldCaption = item.FieldName,
                                        ColType = item.ColType
                                    });
                                }
                                else
                                {
                                    pageFieldList.Add(new PageField()
                                    {
                                        TabName = "DAYSSAL",
                                        FieldName = item.FieldName,
                                        DefaultCaption = item.FieldCaption,
                                        FieldCaption = item.FieldCaption,
                                        ColType = item.ColType
                                    });
                                }
                            }
                        }
                    }

                    #endregion
                    if (pageFieldList == null)
                    {
                        errMsg = "No matching Macro found.";
                    }
                    else
                    {
                        // Monthly runs cover the span between the earliest and latest requested
                        // months. Yearly runs take the span from the first filter's range.
                        int fromPaidIn = lstPaySlipFilter.Min(x => x.MnthYr);
                        int toPaidIn = lstPaySlipFilter.Max(x => x.MnthYr);
                        if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                        {
                            // Yearly runs read the range from index 0, so they need a non-empty
                            // filter list. On an empty list, Min above already throws and the
                            // catch block returns null.
                            fromPaidIn = lstPaySlipFilter[0].FrmMnthYr;
                            toPaidIn = lstPaySlipFilter[0].ToMnthYr;
                        }
                        // Each employee appears once here, even when several months are requested
                        // for them.
                        List<int> distinctEmp = lstPaySlipFilter.Select(x => x.EmpCode).Distinct().ToList();
                        // Returns the employees with salary data in the range, each with a grade.
                        // The grade ids drive the per-grade column sets, and the employee codes
                        // drive each grade's query filter.
                        List<SalaryEmployee> lstEmployee = GetDistinctEmp_Grade_Mnth(fromPaidIn, toPaidIn, objFilter.ReportFilters, distinctEmp, objFilter.Filters);
                        // The current grades are used only in the error message below. A null
                        // result is replaced by an empty list.
                        List<int> lstCurGradeEmp = GetDistinctListOfCurrrentGrade(distinctEmp) ?? new List<int>();
                        if (lstEmployee == null || lstEmployee.Count == 0)
                        {
                            // The message lists each requested month name once, followed by the
                            // employee codes and the current grade ids, each as a comma-separated
                            // list.
                            errMsg = "There is no salary data available for the selected filters. Kindly schedule the salary for the following required months and then try generating paid slip again. Required Month(s):" + string.Join(",", lstPaySlipFilter.Select(x => SylaTec.CommonFunctions.GetMonthYearName(x.MnthYr)).Distinct()) + ", Employees:" + string.Join(",", distinctEmp) + ",  Current Grade(s):" + string.Join(",", lstCurGradeEmp);
                        }
                        else
                        {
                            // Each grade found among the employees gets its own column set and its
                            // own set of queries per month.
                            var grades = lstEmployee.Select(a => a.GradeId).Distinct().ToList();

                            SalaryColumnDB objSalaryColumnDB = null;
                            if (genratePaySlipforHRMS)
                                objSalaryColumnDB = new SalaryColumnDB(mProvider, objSpineUserIdentity, dbType);
                            else
                                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);

                            // Only columns marked A for printing are fetched.
                            List<SalaryColumn.PrintInPayslip> printInPayslip = new List<SalaryColumn.PrintInPayslip>();
                            // For final settlement, columns are fetched only when the FinalSett
                            // setup value is on. Otherwise the print list stays empty.
                            if (objFilter.ReportFilters.GetFinalSettlementData)
                            {
                                if (getFinalSettlement)
                                {
                                    printInPayslip.Add(SalaryColumn.PrintInPayslip.A);
                                }
                            }
                            else
                            {
                                printInPayslip.Add(SalaryColumn.PrintInPayslip.A);
                            }

                            List<Atten1_Notes> lstAtten1_Notes = null;
                            // Attendance notes are fetched once for all employees, and only for
                            // regular monthly runs. @@note checks the same condition, so it adds
                            // no value in other runs.
                            if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData)
                            {
                                StandardFilters objStandardFilters = new StandardFilters();
                                objStandardFilters.EmployeeID = SylaTec.CsharpHelper.ConvertToCommaSeperatedString(distinctEmp);
                                lstAtten1_Notes = GetAtten1_NotesList(objStandardFilters, objSpineUserIdentity, objFilter.ReportFilters);
                            }

                            // Keyed by the grade id in text form. The key is converted back to an
                            // integer wherever the grade's employees or attendance are looked up.
                            Dictionary<string, List<SalaryColumn>> dictFilterData = new Dictionary<string, List<SalaryColumn>>();
                            foreach (var grd in grades)
                            {
                                // When the column service returns null, the grade is not added
                                // below. The new_basic step still stores a list holding only
                                // new_basic under that grade key.
                                List<SalaryColumn> ColumnMast = objSalaryColumnDB.GetList(grd, printInPayslip)?.OrderBy(x => x.PrintOrder).ToList();
                                List<SalaryColumn> ColumnMast_Grade = new List<SalaryColumn>();

                                if (ColumnMast != null)
                                {
                                    dictFilterData.Add(Convert.ToString(grd), ColumnMast);

                                    // This is the same list object just stored, so inserts into it
                                    // show up in the dictionary until OrderBy replaces it with a
                                    // new list.
                                    ColumnMast_Grade = dictFilterData[Convert.ToString(grd)];

                                    // Reimbursement heads are added only for regular monthly
                                    // slips, and not for yearly, supplementary or arrears slips.
                                    if (hasReimbursement && (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetSupplementaryPayslipData &&
                                        !objFilter.ReportFilters.GetArrearsPayslipData))
                                    {
                                        #region Reimbursement Logic
                                        List<StandardReimbursement> objListStandardReimbursement;

                                        if (genratePaySlipforHRMS)
                                        {
                                            // These calls assign class fields, so the helpers stay
                                            // set on the instance after this call.
                                            objReimbursementMasterDB = new DraroTro.DAL.Reim.ReimbursementMasterDB(mProvider, objSpineUserIdentity, dbType);
                                            objStandardReimbursementDB = new DraroTro.DAL.Reim.StandardReimbursementDB(mProvider, objSpineUserIdentity, dbType);
                                        }
                                        else
                                        {
                                            objReimbursementMasterDB = new DraroTro.DAL.Reim.ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                                            objStandardReimbursementDB = new DraroTro.DAL.Reim.StandardReimbursementDB(mCompanyCode, objSpineUserIdentity);
                                        }

                                        // Loads the grade's standard reimbursements. Their cal
                                        // value chooses the period pattern.
                                        objListStandardReimbursement = objStandardReimbursementDB.GetList(grd, null);

                                        if (objListStandardReimbursement != null)
                                        {
                                            // The period pattern is taken from the first distinct
                                            // cal value. In pattern 0, months 1 to 3 belong to the
                                            // previous year's period.
                                            byte calculateType = objListStandardReimbursement.Select(a => a.cal).Distinct().FirstOrDefault();

                                            // fromPaidIn still holds the start of the whole
                                            // requested span here, because the month loop only
                                            // narrows it later.
                                            int objReimbursementFromYear = SylaTec.CommonFunctions.GetYearFromMnthYear(fromPaidIn);
                                            int FromMonth = fromPaidIn;
                                            int _objReimbursementFromYear = objReimbursementFromYear;
                                            // For example, pattern 0 with a start in February
                                            // looks up the period that belongs to the year before.
                                            if (calculateType == 0)
                                            {
                                                if (FromMonth != 0)
                                                {
                                                    if (SylaTec.CommonFunctions.GetMnthFromMnthYear(FromMonth) >= 1 && SylaTec.CommonFunctions.GetMnthFromMnthYear(FromMonth) <= 3)
                                                    {
                                                        _objReimbursementFromYear = objReimbursementFromYear - 1;
                                                    }
                                                }
                                            }
                                            int FromPeriod = 0;

                                            // ReturnPeriod gives the period year to query and sets
                                            // FromPeriod through the ref argument. Both values
                                            // select the reimbursement masters of that period.
                                            _objReimbursementFromYear = SylaTec.CommonFunctions.ReturnPeriod((SylaTec.CommonFunctions.YearPatternType)calculateType, _objReimbursementFromYear, ref FromPeriod);
                                            List<ReimbursementMaster> lstReimbursement = objReimbursementMasterDB.GetList(grd, null, 0, null, 0, _objReimbursementFromYear, FromPeriod, null);
                                            if (lstReimbursement != null && lstReimbursement.Count > 0)
                                            {
                                                // Each reimbursement master contributes the code,
                                                // name and print order of its salary column.
                                                List<SalaryColumn> lstReimbursementGrades = lstReimbursement.Select(a => new SalaryColumn()
                                                {
                                                    col_code = a.objSalaryColumn.col_code,
                                                    col_name = a.objSalaryColumn.col_name,
                                                    PrintOrder = a.objSalaryColumn.PrintOrder
                                                }).Distinct().ToList();

                                                foreach (SalaryColumn reimGrd in lstReimbursementGrades)
                                                {
                                                    // Each reimbursement head is put at the front, and
                                                    // then the list is sorted by print order. OrderBy is
                                                    // stable, so a head that shares a print order with
                                                    // an existing column stays ahead of it.
                                                    ColumnMast_Grade.Insert(0, new SalaryColumn()
                                                    {
                                                        col_code = reimGrd.col_code,
                                                        col_name = reimGrd.col_name,
                                                        PrintOrder = reimGrd.PrintOrder,
                                                        slip = SalaryColumn.PrintInPayslip.A
                                                    });
                                                }
                                                ColumnMast_Grade = ColumnMast_Grade.OrderBy(a => a.PrintOrder).ToList();
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                // new_basic is always placed first in every grade's column list,
                                // so that it exists as an allowance column and as part of the loan
                                // set.
                                ColumnMast_Grade.Insert(0, new SalaryColumn()
                                {
                                    col_code = "new_basic",
                                    col_name = "New Basic",
                                    PrintOrder = 0,
                                    slip = SalaryColumn.PrintInPayslip.A
                                });

                                // Stored back because OrderBy above produced a new list, and
                                // because a grade with no columns has no entry yet.
                                dictFilterData[Convert.ToString(grd)] = ColumnMast_Grade;
                            }

                            ReportWriterDB objReportWriterDB = null;
                            if (genratePaySlipforHRMS)
                                objReportWriterDB = new ReportWriterDB(mProvider, dbType);
                            else
                                objReportWriterDB = new ReportWriterDB(mCompanyCode);
                            EmployeeDB employeeDB = null;
                            if (genratePaySlipforHRMS)
                                employeeDB = new EmployeeDB(mProvider, dbType);
                            else
                                employeeDB = new EmployeeDB(mCompanyCode);
                            lstEmpSalarySlip = new Dictionary<PaySlipFilter, List<MacroTemplate>>();

                            // Months run in ascending order, each one once, however many employees
                            // asked for it.
                            List<int> passMonth = lstPaySlipFilter.OrderBy(c => c.MnthYr).Select(x => x.MnthYr).Distinct().ToList();

                            foreach (int frmMnth_year in passMonth)
                            {
                                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(frmMnth_year);
                                // Within a month, every grade is queried separately and restricted
                                // to that grade's employees. The results are then checked against
                                // the grade name.
                                foreach (KeyValuePair<string, List<SalaryColumn>> ColumnMast_Grade in dictFilterData)
                                {

                                    List<PageField> pageFieldList_grade;
                                    if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip || (objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData))
                                    {
                                        // Each grade's field list is the shared base plus the
                                        // grade's own salary columns, so columns of other grades
                                        // are not requested.
                                        pageFieldList_grade = pageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade.Value)).ToList();
                                    }
                                    else
                                    {
                                        pageFieldList_grade = pageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade.Value)).ToList();
                                    }
                                    // These are the grade's employees across the whole requested
                                    // span, not only the current month.
                                    List<int> lstempcode = lstEmployee.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade.Key)).Select(x => x.emp_code).ToList();
                                    if (objFilter == null || !objFilter.ReportFilters.GetYearlyPayslip)
                                    {
                                        // Monthly runs query one month at a time, so the from and
                                        // to values are set to the current month.
                                        fromPaidIn = frmMnth_year;
                                        toPaidIn = fromPaidIn;
                                    }

                                    objFilterArrear = new FilterAndFields();
                                    objFilterArrear.PageFieldList = pageFieldList_grade;
                                    if ((objFilter == null || !objFilter.ReportFilters.GetYearlyPayslip) || (objFilter == null || !objFilter.ReportFilters.GetSupplementaryPayslipData) || (objFilter == null || !objFilter.ReportFilters.GetArrearsPayslipData))
                                    {
                                        // The grade-level "G" arrear columns from Emppayhis are
                                        // added only when a gross-style earnings or tab
                                        // placeholder is used.
                                        if (IsmonthlyAllEarningsOnly || IsmonthlyAllEarningsWithGross_cumu || AllowanceTabwithgross || AllowanceTabwithgross_cumu || DeductionTabwithgross || DeductionTabwithgross_cumu || VariableTabwithgross || VariableTabwithgross_cumu)
                                        {
                                            hasArrearColumns = true;
                                            caption = "G";
                                            // The extra columns come from GetColumnMastFields2
                                            // with the Emppayhis table and the G caption, and are
                                            // appended after the grade's own columns.
                                            objFilterArrear.PageFieldList = objFilterArrear.PageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "Emppayhis", "G")).ToList();
                                        }
                                    }
                                    // ArrearsPaidIn and Supplementary are turned off when the
                                    // caller also asks for them to be printed separately;
                                    // otherwise they follow the caller. For example, ArrearsPaidIn
                                    // true with PrintArrearsSeparate false stays true. With no
                                    // filter, both are true.
                                    objFilterArrear.ReportFilters = new ReportFilters()
                                    {
                                        fromMnth_year = fromPaidIn,
                                        toMnth_year = toPaidIn,
                                        BaseOnMasterActual = TabAllow,
                                        BaseOnMasterLatest = !TabAllow,
                                        GetSupplementaryPayslipData = objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData,
                                        GetArrearsPayslipData = objFilter != null && objFilter.ReportFilters.GetArrearsPayslipData,
                                        PayslipType = objFilter == null ? (byte)0 : objFilter.ReportFilters.PayslipType,
                                        BatchId = objFilter == null ? 0 : objFilter.ReportFilters.BatchId,
                                        GetYearlyPayslip = objFilter != null && objFilter.ReportFilters.GetYearlyPayslip,
                                        ArrearsPaidIn = objFilter == null || (objFilter.ReportFilters.ArrearsPaidIn == true && objFilter.ReportFilters.PrintArrearsSeparate == true ? false : objFilter.ReportFilters.ArrearsPaidIn),
                                        Supplementary = objFilter == null || (objFilter.ReportFilters.Supplementary == true && objFilter.ReportFilters.PrintSupplementarySeparate == true ? false : objFilter.ReportFilters.Supplementary),
                                        PrintSupplementarySeparate = objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate,
                                        PrintArrearsSeparate = objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate
                                    };
                                    ExtraFilterCondition objExtraFilterCondition = new ExtraFilterCondition();
                                    // The grade's employee codes are integers joined straight into
                                    // the IN list, which limits each query to that grade.
                                    objExtraFilterCondition.FilterCondition = " AND empinfo.emp_code IN(" + String.Join(",", lstempcode) + ")";
                                    objExtraFilterCondition.lstFilterCondTables = null;
                                    objFilterArrear.ExtraFilterCondition = objExtraFilterCondition;
                                    // The caller's filter is changed here so that employees of
                                    // every status are fetched.
                                    objFilter.Filters.EmployeeStatus = "All";
                                    // The arrear filter shares the caller's Filters object, so the
                                    // status change above applies to it as well.
                                    objFilterArrear.Filters = objFilter.Filters;

                                    List<string> lstLoanSetNames = null;
                                    if (hasLastBasic)
                                    {
                                        // The loan set is the grade's LOAN-attached columns plus
                                        // new_basic. These columns are summed per row into
                                        // @@Last_Basic.
                                        lstLoanSetNames = ColumnMast_Grade.Value.Where(x =>
                                                    x.loan_part == SalaryColumn.AttachAs.LOAN ||
                                                    x.col_code == "new_basic" //means loan +basic
                                                    ).Select(x => x.col_code).ToList();
                                    }

                                    // The field list is saved and put back before each query, so
                                    // the arrear and process queries get the same fields even if a
                                    // query replaces PageFieldList on the filter.
                                    List<PageField> existing_Pagefield = objFilterArrear.PageFieldList;

                                    // The three queries share objFilterArrear and errMsg, so a
                                    // message from a later query replaces a message from an
                                    // earlier one.
                                    DataTable objDTDetail = GetDetailDataMonthwiseReportWriterNew(objFilterArrear, objSpineUserIdentity, TabAllow, ref errMsg);

                                    objFilterArrear.PageFieldList = existing_Pagefield;

                                    DataTable objDTArrearDetail = GetArrearDataMonthwiseReportWriterNew(objFilterArrear, objSpineUserIdentity, TabAllow, ref errMsg);

                                    // The arrear table must exist and hold an integer mnth_year
                                    // column. A null table makes AsEnumerable throw, which ends in
                                    // the catch block.
                                    List<int> lstArrearsMonths = objDTArrearDetail.AsEnumerable().Select(al => al.Field<int>("mnth_year")).Distinct().ToList();

                                    // The process-data query is widened to cover every month that
                                    // has arrears. The paid figures for earlier months can only be
                                    // found in the process table when that range is used. With no
                                    // arrear rows the range stays on the payslip month, and no
                                    // employee of this grade gets a slip for the month (see below).
                                    if (lstArrearsMonths.Count > 0)
                                    {
                                        objFilterArrear.ReportFilters.fromMnth_year = lstArrearsMonths.Min();
                                        objFilterArrear.ReportFilters.toMnth_year = lstArrearsMonths.Max();
                                    }

                                    // The saved field list is restored again before the process
                                    // query, which now uses the widened month range.
                                    objFilterArrear.PageFieldList = existing_Pagefield;

                                    DataTable objDTProcess = GetProcessDataMonthwiseReportWriterNew(objFilterArrear, objSpineUserIdentity, TabAllow, ref errMsg);

                                    // sb and inc collect the employees skipped for missing data.
                                    // Both start empty for each grade and month.
                                    StringBuilder sb = new StringBuilder();
                                    int inc = 0;
                                    if (objDTDetail != null)
                                    {
                                        // Each detail row produces at most one slip.
                                        foreach (DataRow dr in objDTDetail.Rows)
                                        {
                                            if (isMasking)
                                            {
                                                if (objDTDetail.Columns.Contains("AadharNo_new"))
                                                {
                                                    // Masking replaces every character except the last
                                                    // four with X. For example, a 12-digit number
                                                    // becomes 8 X characters followed by its final 4
                                                    // digits. The Replace call also rewrites any later
                                                    // occurrence of the same prefix.
                                                    int addharLength = Convert.ToString(dr["AadharNo_new"]).Length;

                                                    // A value of four characters or fewer is left as it is.
                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["AadharNo_new"])) && (addharLength > 4))
                                                        dr["AadharNo_new"] = Convert.ToString(dr["AadharNo_new"]).Replace(Convert.ToString(dr["AadharNo_new"]).Substring(0, addharLength - 4), new string('X', addharLength - 4));
                                                }
                                                if (objDTDetail.Columns.Contains("empinfo_pan_no"))
                                                {
                                                    // The PAN column follows the same rule, so a
                                                    // 10-character PAN keeps its last 4 characters
                                                    // behind 6 X characters.
                                                    int panLength = Convert.ToString(dr["empinfo_pan_no"]).Length;

                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["empinfo_pan_no"])) && (panLength > 4))
                                                        dr["empinfo_pan_no"] = Convert.ToString(dr["empinfo_pan_no"]).Replace(Convert.ToString(dr["empinfo_pan_no"]).Substring(0, panLength - 4), new string('X', panLength - 4));
                                                }
                                            }

                                            if (objDTDetail.Columns.Contains("sex"))
                                            {
                                                // Convert.ToString turns DBNull into an empty
                                                // string, so a missing sex value is left as it is.
                                                if (Convert.ToString(dr["sex"]) != string.Empty)
                                                {
                                                    string sex = Convert.ToString(dr["sex"]);
                                                    // Single-letter codes are expanded for display. Any
                                                    // non-empty code other than M or F is shown as
                                                    // Other.
                                                    dr["sex"] = (sex == "M" ? "Male" : ((sex == "F" ? "Female" : "Other")));
                                                }
                                            }


                                            // Val reads DBNull or non-numeric text as 0, which
                                            // sends the row to the fallback currency below.
                                            int intCurrencyId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["CurrencyId"])));

                                            // A currency helper and a lookup are made for each
                                            // row. The row's currency record feeds the three
                                            // currency placeholders.
                                            CurrencyDB objCurrencyDB = null;
                                            if (genratePaySlipforHRMS)
                                                objCurrencyDB = new DraroTro.DAL.CurrencyDB(mProvider, dbType);
                                            else
                                                objCurrencyDB = new DraroTro.DAL.CurrencyDB(mCompanyCode);
                                            Currency objCurrency = null;
                                            // A missing or zero CurrencyId falls back to currency
                                            // 1.
                                            if (intCurrencyId > 0)
                                            {
                                                objCurrency = objCurrencyDB.GetItem(intCurrencyId);
                                            }
                                            else
                                            {
                                                objCurrency = objCurrencyDB.GetItem(1);
                                            }

                                            PaySlipFilter objPaySlipFilter = new PaySlipFilter();
                                            // The key uses the internal employee code. emp_t_code
                                            // is read separately for messages.
                                            objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);
                                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                // A yearly slip is keyed by the loop month, because
                                                // its rows span several months.
                                                objPaySlipFilter.MnthYr = frmMnth_year;
                                            }
                                            else
                                            {
                                                // In a monthly run the slip key takes its month from
                                                // the field chosen for @@ForMonth. That field is
                                                // PaidIn, or mnth_year for supplementary slips of
                                                // type 2 or 3.
                                                objPaySlipFilter.MnthYr = Convert.ToInt32(dr[FieldNameUsedForMnthYr]);
                                            }
                                            // Rows are kept only when their Grade matches the
                                            // grade of the current column set, because the same
                                            // detail rows come back once per grade key. A yearly
                                            // run accepts every grade.
                                            bool _exists = ColumnMast_Grade.Value?.Where(x => !string.IsNullOrEmpty(x.objGrade.grade))?.FirstOrDefault()?.objGrade?.grade.ToLower()
                                                == Convert.ToString(dr["Grade"]).ToLower();

                                            // Yearly slips span months where the grade may change,
                                            // so the grade check is bypassed for them.
                                            if (!_exists && objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                _exists = true;
                                            }


                                            if (_exists)
                                            {
                                                // In a monthly run, a row is skipped when there is
                                                // no attendance record for it, or when the employee
                                                // and month were not in the requested filters.
                                                // Either mnth_year or the month-field column is
                                                // allowed to match.
                                                if (!objFilter.ReportFilters.GetYearlyPayslip && (!isRecordExistInAtten(objPaySlipFilter.EmpCode, objPaySlipFilter.MnthYr, Convert.ToInt32(ColumnMast_Grade.Key), objFilterArrear.ReportFilters)
                                                    || (!lstPaySlipFilter.Any(x => x.EmpCode == objPaySlipFilter.EmpCode && (x.MnthYr == objPaySlipFilter.MnthYr || x.MnthYr == Convert.ToInt32(dr["mnth_year"]))))))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    // A yearly payslip keeps only the first row for each
                                                    // employee, because one yearly slip is produced per
                                                    // employee.
                                                    if (objFilter.ReportFilters.GetYearlyPayslip)
                                                    {
                                                        // The check looks at every slip added so far in this
                                                        // call, across all grades and months.
                                                        if (lstEmpSalarySlip.Any(x => x.Key.EmpCode == objPaySlipFilter.EmpCode))
                                                        {
                                                            continue;
                                                        }
                                                    }

                                                    // Values are collected in this order: the lstGen
                                                    // fields, then the computed placeholders, then last
                                                    // basic, service months and the earnings table.
                                                    List<MacroTemplate> lstMacroTemplate = new List<MacroTemplate>();

                                                    foreach (MacroMaster objNormalMacroMaster in lstGen)
                                                    {
                                                        if (!string.IsNullOrEmpty(objNormalMacroMaster.FieldAlias))
                                                        {
                                                            if (objNormalMacroMaster.MacroName.ToLower() == "@@basic")
                                                            {
                                                                // @@basic is converted to a double before
                                                                // formatting, so formatData receives a number rather
                                                                // than the raw column value.
                                                                double _basic = Convert.ToDouble(dr[objNormalMacroMaster.FieldAlias]);
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData((object)_basic, objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                                            }
                                                            else
                                                            {
                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData(dr[objNormalMacroMaster.FieldAlias], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (objNormalMacroMaster.MacroName == "@@EmpBank_Primary")
                                                            {
                                                                // The bank id is read with Val, so an empty value
                                                                // looks for bank 0. When no bank matches, the value
                                                                // is null.
                                                                lstMacroTemplate.Add(new MacroTemplate()
                                                                {
                                                                    MacroName = objNormalMacroMaster.MacroName,
                                                                    MacroValue = lstBank?.Where(x => x.Bankid == Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr[objNormalMacroMaster.FieldName])))?.FirstOrDefault()?.BankName
                                                                });
                                                            }
                                                            else
                                                            {
                                                                // When arrears or supplementary amounts are printed
                                                                // separately, salary columns are converted to double
                                                                // before formatting. In that case a DBNull value in
                                                                // such a column throws.
                                                                if ((objNormalMacroMaster.ColType.ToLower() == "salary" && (objFilter.ReportFilters.PrintArrearsSeparate || objFilter.ReportFilters.PrintSupplementarySeparate)))
                                                                {
                                                                    double _SalaryColumn = Convert.ToDouble(dr[objNormalMacroMaster.FieldName]);
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData((object)_SalaryColumn, objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                                                }
                                                                else if (objNormalMacroMaster.MacroName.ToLower() == "@@taxregime")
                                                                {
                                                                    // The tax regime is resolved only for regular
                                                                    // monthly slips; other runs print an empty value.
                                                                    if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetSupplementaryPayslipData &&
                                                                        !objFilter.ReportFilters.GetArrearsPayslipData)
                                                                    {

                                                                        // The financial year is taken from the first day of
                                                                        // the row's month, as a string of two years joined
                                                                        // by a hyphen.
                                                                        var fy = SylaTec.CommonFunctions.GetFinancialYear(SylaTec.CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(dr["mnth_year"])));

                                                                        // The column name is built from the financial year
                                                                        // string. A year such as 2024-2025 gives
                                                                        // TaxRegime_2425, which matches the columns added
                                                                        // for @@TaxRegime. A non-zero value there prints New
                                                                        // Tax Regime.
                                                                        est = $"TaxRegime_{fy.Split('-')[0].Substring(2, (fy.Split('-')[0].Length - 2))}{fy.Split('-')[1].Substring(2, (fy.Split('-')[0].Length - 2))}";

                                                                        lstMacroTemplate.Add(new MacroTemplate()
                                                                        {
                                                                            MacroName = objNormalMacroMaster.MacroName,
                                                                            MacroValue = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr[est]))) ? "New Tax Regime" : "Old Tax Regime"

                                                                        });
                                                                    }
                                                                    else
                                                                    {
                                                                        lstMacroTemplate.Add(new MacroTemplate()
                                                                        {
                                                                            MacroName = objNormalMacroMaster.MacroName,
                                                                            MacroValue = "",
                                                                        });
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Any other general field is formatted straight from
                                                                    // its column by its field type.
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData(dr[objNormalMacroMaster.FieldName], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                                                }
                                                            }
                                                        }
                                                    }

                                                    #region Arrears with in One Month comparing ColumnMast_Grade  & dtArrears 


                                                    List<MonthwiseSalaryAmount> lstItems = new List<MonthwiseSalaryAmount>();
                                                    List<MonthwiseSalaryAmount> lstDedItems = new List<MonthwiseSalaryAmount>();
                                                    List<MonthwiseSalaryAmount> lstVarItems = new List<MonthwiseSalaryAmount>();

                                                    MonthwiseSalaryHeading allowanceHeading = null;
                                                    MonthwiseSalaryHeading deductionHeading = null;
                                                    MonthwiseSalaryHeading variableHeading = null;

                                                    // The display code and name identify employees in
                                                    // the incomplete-process message.
                                                    string emp_code = Convert.ToString(dr["emp_t_code"]);
                                                    string emp_name = Convert.ToString(dr["emp_name"]);

                                                    // An employee is only placed on a payslip when both
                                                    // the arrear data and the process data are present.
                                                    // Otherwise the employee code and name are added to
                                                    // the incomplete-process list, and the employee is
                                                    // skipped for this grade and month.
                                                    if (objDTArrearDetail != null && objDTArrearDetail.Rows.Count > 0 && objDTProcess != null && objDTProcess.Rows.Count > 0)
                                                    {

                                                        DataTable objArrearsDataTable = null;
                                                        DataTable objProcessDataTable = null;

                                                        // Arrear rows are copied into their own table in
                                                        // ascending mnth_year order. This keeps the
                                                        // month-wise table chronological.
                                                        if (objDTArrearDetail != null && objDTArrearDetail.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).ToList().Count > 0) //arrears
                                                        {
                                                            objArrearsDataTable = (objDTArrearDetail.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"]))).OrderBy(x => Convert.ToInt32(x["mnth_year"])).CopyToDataTable();
                                                        }
                                                        else
                                                        {
                                                            sb.Append(emp_code + "-" + emp_name + " ");
                                                            inc++;
                                                            continue;
                                                        }


                                                        // The employee's process rows are copied in the same
                                                        // way. Their paidin values are matched against each
                                                        // arrear month below.
                                                        if (objDTProcess != null && objDTProcess.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).ToList().Count > 0) //process
                                                        {
                                                            objProcessDataTable = (objDTProcess.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"]))).OrderBy(x => Convert.ToInt32(x["mnth_year"])).CopyToDataTable();
                                                        }
                                                        else
                                                        {
                                                            sb.Append(emp_code + "-" + emp_name + " ");
                                                            inc++;
                                                            continue;
                                                        }

                                                        if (objArrearsDataTable != null && objArrearsDataTable.Rows.Count > 0 && objProcessDataTable != null && objProcessDataTable.Rows.Count > 0)
                                                        {
                                                            // Each arrear row covers one month. The allowance,
                                                            // deduction and variable entries from all months
                                                            // collect in the same three lists.
                                                            foreach (DataRow drArrear in objArrearsDataTable.Rows)
                                                            {

                                                                #region Allowances

                                                                // The allowance columns are field names of the form
                                                                // "a" followed by digits, plus new_basic. Fields
                                                                // tagged COL_MAST are skipped so that each salary
                                                                // head is picked up only once.
                                                                List<string> lstArrearAllColumns = pageFieldList_grade.Where(x => (System.Text.RegularExpressions.Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).Distinct().ToList();
                                                                // The headings are rebuilt on each arrear row with
                                                                // the same values, and they are passed to the table
                                                                // builder.
                                                                allowanceHeading = new MonthwiseSalaryHeading() { Month_Head = "Month", Year_Head = "Year", ParticularsHead = "PARTICULARS", PaidHead = "PAID", payableHead = "PAYABLE", DiffrenceHead = "DIFFRENCE", SalaryCols = 6 };
                                                                // A field name such as a12 or A3 qualifies, while
                                                                // aa1 or a12x does not. new_basic is included
                                                                // whenever it is in the field list without the
                                                                // COL_MAST tag.
                                                                foreach (string allowance in lstArrearAllColumns)
                                                                {
                                                                    // Only columns with a non-zero arrear for the month
                                                                    // become rows in the table, so a month with no
                                                                    // change leaves no entry behind.
                                                                    if (Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[allowance]))) != 0)
                                                                    {
                                                                        double _paidAmount = 0;
                                                                        // For each arrear month, the paid figure comes from
                                                                        // the process row whose paidin equals that arrear
                                                                        // month. The payable figure is paid plus the arrear
                                                                        // difference. For example, a paid amount of 10000
                                                                        // and an arrear of 1500 give 11500 payable and 1500
                                                                        // difference.
                                                                        _paidAmount = (objProcessDataTable.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == Convert.ToInt32(drArrear["mnth_year"])).Select(x => Convert.ToDouble(x[allowance]))).FirstOrDefault();
                                                                        // The column name is looked up in the grade's column
                                                                        // set, so every arrear field needs a matching
                                                                        // col_code there. new_basic resolves to New Basic.
                                                                        lstItems.Add(new MonthwiseSalaryAmount()
                                                                        {
                                                                            mnth = SylaTec.CommonFunctions.GetMonthName(SylaTec.CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(drArrear["mnth_year"])), "MMM"),
                                                                            year = Convert.ToString(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(SylaTec.CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(drArrear["mnth_year"]))))),
                                                                            Col_Code = allowance,
                                                                            Col_name = dictFilterData[Convert.ToString(ColumnMast_Grade.Key)].Where(x => x.col_code == allowance).FirstOrDefault().col_name,
                                                                            PaidAmount = Convert.ToDouble(_paidAmount),
                                                                            PayableAmount = Convert.ToDouble(_paidAmount) + Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[allowance]))),
                                                                            DiffrenceAmount = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[allowance])))
                                                                        }); ;
                                                                    }
                                                                }

                                                                // The deduction columns follow the same pattern with
                                                                // a leading "d". Their headings read as recovered
                                                                // and recoverable rather than paid and payable.
                                                                List<string> lstArrearAllColumnsded = pageFieldList_grade.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).Distinct().ToList();
                                                                deductionHeading = new MonthwiseSalaryHeading() { Month_Head = "Month", Year_Head = "Year", ParticularsHead = "PARTICULARS", PaidHead = "RECOVERED", payableHead = "RECOVERABLE", DiffrenceHead = "DIFFRENCE", SalaryCols = 6 };
                                                                foreach (string deduction in lstArrearAllColumnsded)
                                                                {
                                                                    if (Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[deduction]))) != 0)
                                                                    {
                                                                        double _paidDeduction = 0;
                                                                        // The recovered figure is the process row's
                                                                        // deduction for the arrear month, or 0 when no row
                                                                        // matches. Recoverable adds the arrear difference,
                                                                        // so 800 recovered and an arrear of 200 give 1000.
                                                                        _paidDeduction = (objProcessDataTable.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == Convert.ToInt32(drArrear["mnth_year"])).Select(x => Convert.ToDouble(x[deduction]))).FirstOrDefault();
                                                                        lstDedItems.Add(new MonthwiseSalaryAmount()
                                                                        {
                                                                            mnth = SylaTec.CommonFunctions.GetMonthName(SylaTec.CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(drArrear["mnth_year"])), "MMM"),
                                                                            year = Convert.ToString(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(SylaTec.CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(drArrear["mnth_year"]))))),
                                                                            Col_Code = deduction,
                                                                            Col_name = dictFilterData[Convert.ToString(ColumnMast_Grade.Key)].Where(x => x.col_code == deduction).FirstOrDefault().col_name,
                                                                            PaidAmount = _paidDeduction,
                                                                            PayableAmount = Convert.ToDouble(_paidDeduction) + Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[deduction]))),
                                                                            DiffrenceAmount = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[deduction])))
                                                                        }); ;
                                                                    }
                                                                }

                                                                // The variable-pay columns are the fields that start
                                                                // with "v" followed by digits.
                                                                List<string> lstArrearAllColumnsvar = pageFieldList_grade.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).Distinct().ToList();
                                                                variableHeading = new MonthwiseSalaryHeading() { Month_Head = "Month", Year_Head = "Year", ParticularsHead = "PARTICULARS", PaidHead = "Paid", payableHead = "Payable", DiffrenceHead = "Diffrence", SalaryCols = 6 };
                                                                foreach (string variable in lstArrearAllColumnsvar)
                                                                {
                                                                    if (Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[variable]))) != 0)
                                                                    {
                                                                        double _paidVariable = 0;
                                                                        // Variable pay uses the same paid-plus-difference
                                                                        // arithmetic. A missing process month gives 0 paid,
                                                                        // so payable then equals the difference.
                                                                        _paidVariable = (objProcessDataTable.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == Convert.ToInt32(drArrear["mnth_year"])).Select(x => Convert.ToDouble(x[variable]))).FirstOrDefault();

                                                                        lstVarItems.Add(new MonthwiseSalaryAmount()
                                                                        {
                                                                            mnth = SylaTec.CommonFunctions.GetMonthName(SylaTec.CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(drArrear["mnth_year"])), "MMM"),
                                                                            year = Convert.ToString(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(SylaTec.CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(drArrear["mnth_year"]))))),
                                                                            Col_Code = variable,
                                                                            Col_name = dictFilterData[Convert.ToString(ColumnMast_Grade.Key)].Where(x => x.col_code == variable).FirstOrDefault().col_name,
                                                                            PaidAmount = Convert.ToDouble(_paidVariable),
                                                                            PayableAmount = Convert.ToDouble(_paidVariable) + Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[variable]))),
                                                                            DiffrenceAmount = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(drArrear[variable])))
                                                                        }); ;
                                                                    }
                                                                }

                                                                #endregion
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when either whole query came back empty.
                                                        // Every employee of the grade and month who gets
                                                        // this far lands in the message.
                                                        sb.Append(emp_code + "-" + emp_name + " ");
                                                        inc++;
                                                        continue;
                                                    }

                                                    #endregion

                                                    // list is never null here, so every computed
                                                    // placeholder is visited. Any placeholder that no
                                                    // branch below matches adds no value.
                                                    if (list != null)
                                                    {
                                                        foreach (var objNormalMacroMaster in list)
                                                        {
                                                            if (Convert.ToString(objNormalMacroMaster.MacroName ?? "").Trim() == "@@short_notice")
                                                            {
                                                                // All three inputs must be present and the notice
                                                                // period must be positive. Otherwise the placeholder
                                                                // shows the notice period itself, or 0 when it is
                                                                // empty.
                                                                if ((dr["do_resignOffer"] != DBNull.Value) && (dr["do_resign"] != DBNull.Value) && Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["NoticePeriod"])) > 0)
                                                                {
                                                                    // Short notice is the notice period minus the days
                                                                    // between the resignation offer and the resignation
                                                                    // date, floored at zero. For example, a 60-day
                                                                    // notice period with 45 days served gives 15.
                                                                    var diff = Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["NoticePeriod"])) - SylaTec.CommonFunctions.GetDaysDiff(Convert.ToDateTime(dr["do_resign"]), Convert.ToDateTime(dr["do_resignOffer"]), true);
                                                                    lstMacroTemplate.Add(new MacroTemplate()
                                                                    {
                                                                        MacroName = objNormalMacroMaster.MacroName,
                                                                        MacroValue = diff < 0 ? 0 : diff
                                                                    });
                                                                }
                                                                else
                                                                {
                                                                    lstMacroTemplate.Add(new MacroTemplate()
                                                                    {
                                                                        MacroName = objNormalMacroMaster.MacroName,
                                                                        MacroValue = Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["NoticePeriod"]))
                                                                    });
                                                                }
                                                            }
                                                            #region Attendance Note

                                                            else if (Convert.ToString(objNormalMacroMaster.MacroName ?? "").ToLower().Trim() == "@@note")
                                                            {
                                                                if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData)
                                                                {
                                                                    if (lstAtten1_Notes != null)
                                                                    {
                                                                        // The note is the first one found for this employee
                                                                        // and the loop month, and it is null when none
                                                                        // exists.
                                                                        string Notes = lstAtten1_Notes.Where(x => x.emp_code == Convert.ToInt32(dr["emp_code"]) && x.mnth_year == frmMnth_year).Select(x => x.Notes).FirstOrDefault();
                                                                        lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = Notes });
                                                                    }
                                                                }

                                                            }

                                                            #endregion //attendance Note                       
                                                            #region Status

                                                            else if (Convert.ToString(objNormalMacroMaster.MacroName ?? "").ToLower().Trim() == "@@estatus")
                                                            {
                                                                string Status = string.Empty;
                                                                // An empty do_left, which includes DBNull, skips the
                                                                // Left check.
                                                                if (Convert.ToString(dr["do_left"]).Trim() != string.Empty)
                                                                {
                                                                    // Left and Resign are shown only when the date falls
                                                                    // within the payslip month itself.
                                                                    if (SylaTec.CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_left"])) == frmMnth_year)
                                                                    {
                                                                        Status = "Left";
                                                                    }
                                                                }
                                                                // For example, a resignation dated in the payslip
                                                                // month gives Resign only when Left was not already
                                                                // set. A resignation in an earlier month sets
                                                                // nothing here.
                                                                if (Convert.ToString(dr["do_resign"]).Trim() != string.Empty)
                                                                {
                                                                    if (Status == string.Empty)
                                                                    {
                                                                        if (SylaTec.CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_resign"])) == frmMnth_year)
                                                                        {
                                                                            Status = "Resign";
                                                                        }
                                                                    }
                                                                }

                                                                // Freeze takes priority over Left and Resign. Left
                                                                // takes priority over Resign. Active is used only
                                                                // when none of these apply.
                                                                if (Convert.ToString(dr["freeze"]) == "Y")
                                                                {
                                                                    Status = "Freeze";
                                                                }
                                                                if (Status == string.Empty)
                                                                {
                                                                    Status = "Active";
                                                                }

                                                                lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = Status });
                                                            }

                                                            #endregion //Status
                                                            else
                                                            {
                                                                #region IndianVersion
                                                                if ((!SpineDBHelper.SpinePayFilters.International_version) && (!SpineDBHelper.SpinePayFilters.UAE_Version))
                                                                {
                                                                    if (Convert.ToString(objNormalMacroMaster.MacroName ?? "").ToLower().Trim() == "@@disp_esic_no")
                                                                    {
                                                                        // Each non-empty part after the prefix is joined
                                                                        // with a hyphen. For example, prefix AB, company
                                                                        // code 12, empty sub and Geneva codes and employee
                                                                        // code 345 give AB-12-345.
                                                                        string esicNo = (Convert.ToString(dr["esic_prefix"]) == "" ? "" : Convert.ToString(dr["esic_prefix"]))
                                                                            + (Convert.ToString(dr["esic_compcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_compcode"]))
                                                                            + (Convert.ToString(dr["esic_subcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_subcode"]))
                                                                            + (Convert.ToString(dr["esic_genevacode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_genevacode"]))
                                                                            + (Convert.ToString(dr["esic_empcode_t"]) == "" ? "" : "-" + Convert.ToString(dr["esic_empcode_t"]));

                                                                        // When the prefix is empty, the joined number would
                                                                        // start with a separator, so that leading separator
                                                                        // is removed here.
                                                                        if (esicNo.StartsWith("-"))
                                                                        {
                                                                            esicNo = esicNo.Remove(0, 1);
                                                                        }

                                                                        // The composite ESIC number is shown only when an
                                                                        // employee ESIC code exists. Otherwise the
                                                                        // placeholder stays empty.
                                                                        if (Convert.ToString(dr["esic_empcode_t"]).Trim() != string.Empty)
                                                                        {
                                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = esicNo });
                                                                        }
                                                                        else
                                                                        {
                                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = string.Empty });
                                                                        }
                                                                        // continue moves on to the next computed
                                                                        // placeholder, so the date and currency checks below
                                                                        // are not reached for this one.
                                                                        continue;
                                                                    }
                                                                    else if (Convert.ToString(objNormalMacroMaster.MacroName ?? "").ToLower().Trim() == "@@disp_pf_no")
                                                                    {
                                                                        // The PF number joins its parts with slashes. For
                                                                        // example, prefix AB, company code 12 and employee
                                                                        // code 345 give AB/12/345.
                                                                        string pfNo = (Convert.ToString(dr["pf_prefix"]) == "" ? "" : Convert.ToString(dr["pf_prefix"]))
                                                                            + (Convert.ToString(dr["pf_compcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_compcode"]))
                                                                            + (Convert.ToString(dr["pf_empcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_empcode"]));

                                                                        // An empty prefix leaves a leading slash, and that
                                                                        // slash is removed here.
                                                                        if (pfNo.StartsWith("/"))
                                                                        {
                                                                            pfNo = pfNo.Remove(0, 1);
                                                                        }

                                                                        // The PF number is shown only when the employee PF
                                                                        // code is present.
                                                                        if (Convert.ToString(dr["pf_empcode"]).Trim() != string.Empty)
                                                                        {
                                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = pfNo });
                                                                        }
                                                                        else
                                                                        {
                                                                            lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = string.Empty });
                                                                        }
                                                                        continue;
                                                                    }
                                                                }
                                                                #endregion
                                                                #region Today's Date

                                                                // Uses the server's current date at the moment the
                                                                // row is processed.
                                                                if (objNormalMacroMaster.MacroName.ToLower() == "@@todaydate")
                                                                {
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = SylaTec.CommonFunctions.FormatDate(DateTime.Now, "") });
                                                                }

                                                                #endregion //Today's Date
                                                                #region Currency Unit

                                                                else if (objNormalMacroMaster.MacroName.ToLower() == "@@currencyunitname")
                                                                {
                                                                    // The currency unit names come from the row's
                                                                    // currency record. An empty name prints as an empty
                                                                    // string.
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = (!string.IsNullOrEmpty(objCurrency.RupeeUnitName) ? objCurrency.RupeeUnitName : "") });
                                                                }

                                                                #endregion //Currency Unit Name
                                                                #region Currency Deciaml Unit

                                                                else if (objNormalMacroMaster.MacroName.ToLower() == "@@currencydeciamlunitname")
                                                                {
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = (!string.IsNullOrEmpty(objCurrency.PaisaUnitName) ? objCurrency.PaisaUnitName : "") });
                                                                }

                                                                #endregion //Currency Deciaml Unit
                                                                #region CURRENCY_ID

                                                                else if (objNormalMacroMaster.MacroName.ToLower() == "@@currencyid")
                                                                {
                                                                    // This is the id of the currency record that was
                                                                    // actually used, so it reads 1 when the row had no
                                                                    // currency.
                                                                    lstMacroTemplate.Add(new MacroTemplate() { MacroName = objNormalMacroMaster.MacroName, MacroValue = objCurrency.CurrencyId });
                                                                }

                                                                #endregion //CURRENCY_ID
                                                            }

                                                        }
                                                    }

                                                    if (hasLastBasic)
                                                    {
                                                        if (lstLoanSetNames != null)
                                                        {
                                                            double LastTotalLoan = 0;
                                                            foreach (string loan in lstLoanSetNames)
                                                            {
                                                                // Val treats DBNull and non-numeric text as 0. For
                                                                // example, a new_basic of 20000 and one loan column
                                                                // of 500 give 20500.
                                                                LastTotalLoan += Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr[loan])));
                                                            }
                                                            // A positive total prints with two decimals, such as
                                                            // 20500.00; a zero or negative total uses the other
                                                            // format pattern.
                                                            lstMacroTemplate.Add(new MacroTemplate()
                                                            {
                                                                MacroName = "@@Last_Basic",
                                                                MacroValue = string.Format(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(LastTotalLoan)) > 0 ? "{0:0.00}" : "{0:.}", Microsoft.VisualBasic.Conversion.Val(Convert.ToString(LastTotalLoan)))
                                                            });
                                                        }
                                                    }
                                                    #region Service Month 
                                                    if (hasServiceMonth)
                                                    {
                                                        DateTime dtpLastDate = System.DateTime.Now;
                                                        // Service is counted up to today when there is no
                                                        // resignation date or it is in the future. When it is
                                                        // in the past, the resignation date itself is used.
                                                        if (dr["do_resign"] == DBNull.Value || Convert.ToDateTime(dr["do_resign"]) >= DateTime.Today)
                                                        {
                                                            dtpLastDate = DateTime.Today;
                                                        }
                                                        else
                                                        {
                                                            dtpLastDate = Convert.ToDateTime(dr["do_resign"]);
                                                        }
                                                        // Service months run from do_join to the end date
                                                        // chosen above. do_join must hold a date, or the
                                                        // conversion throws.
                                                        lstMacroTemplate.Add(new MacroTemplate()
                                                        {
                                                            MacroName = "@@service_months",
                                                            MacroValue = SylaTec.CommonFunctions.CalculateServiceMonth(dtpLastDate, Convert.ToDateTime(dr["do_join"]))
                                                        });
                                                    }

                                                    if (EmpADVT_Tabs)
                                                    {
                                                        // The table is built from what the arrear loop
                                                        // collected for this row, together with the row's
                                                        // currency and the RoundNetSalary value. A row with
                                                        // no non-zero arrears still gets a table, built from
                                                        // empty lists.
                                                        lstMacroTemplate.Add(new MacroTemplate()
                                                        {
                                                            MacroName = "@@MonthlyAllEarnings",
                                                            MacroValue = TableBuilderMonthWiseArrear(lstItems, allowanceHeading, lstDedItems, deductionHeading, lstVarItems, variableHeading, objCurrency, NoOfDays)
                                                        });
                                                    }

                                                    #endregion


                                                    // Adding the same PaySlipFilter key twice throws,
                                                    // unless PaySlipFilter overrides equality. In that
                                                    // case the catch block turns the whole result into
                                                    // null.
                                                    lstEmpSalarySlip.Add(objPaySlipFilter, lstMacroTemplate);
                                                }
                                            }
                                        }
                                        if (inc > 0)
                                        {
                                            // The employee tokens are separated by spaces in sb,
                                            // and here they are turned into a comma-separated list
                                            // for the message. The message is built again for each
                                            // grade, so a later grade can overwrite errMsg.
                                            string sen_emp_code = string.Join(",", sb).Trim().Replace(" ", ",");
                                            // errMsg is set here only when some employee was
                                            // skipped, and it can replace an earlier query
                                            // message.
                                            errMsg = "It seems that Salary process is not complete for some employees." + System.Environment.NewLine + " Please re-check : " + Environment.NewLine + sen_emp_code;
                                        }
                                    }
                                    else
                                        errMsg = "Error while getting Employee details.";
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The result stays null in this case.
                    errMsg = "Macro(s) not defined. Please contact Administrator";
                }

                // Returns the collected slips even when errMsg names skipped employees.
                return lstEmpSalarySlip;
            }
            catch (Exception ex)
            {
                // On any exception the message goes back through errMsg, the error is logged, and
                // null is returned.
                errMsg = ex.Message;
                // The logger receives the type named by the class's MYNAMESPACE value. That type
                // is null when no type with that name can be found.
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to genrate Salary slip data", ex, type, SylaTec.ExceptionHandler.ExceptionType.Error);
                return null;
            }
        }
        #endregion
    }
}
