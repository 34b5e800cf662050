/*
 * Builds, for a set of employees and pay months, the list of macro names and values that a payslip
 * template is filled from. GetSalarySlipData first widens the caller's macro list with the helper
 * macros that some macros depend on, matches it against the PaySlip macro master and turns the
 * matches into page fields for a report query. It then walks employees grade by grade and month by
 * month, runs the salary query once per pass (plus optional cumulative, supplementary and arrears
 * queries), and for every returned row fills plain fields, leave figures, status, ID numbers and
 * the earnings, deduction and variable tables. Results are keyed by a PaySlipFilter holding
 * employee code and month; if an exception reaches the catch, errMsg gets its message and null is
 * returned.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using SylaTec;
using PelriZa;
using SpineDBHelper;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using DraroTroBO = DraroTro.BO;
using DraroTroDAL = DraroTro.DAL;
using DaldeNixDAL = DaldeNix.DAL;
using SoldaFen = SpinePayCommon;
using DraroTro.BO.Salary;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        /// <summary>
        /// Returns one entry per salary row found, mapping that employee and month to its macro
        /// values. lstMacro is changed in place, so the caller sees the helper macros added here.
        /// It returns null with errMsg set when the macro master cannot be read or an exception is
        /// caught, and null with errMsg untouched when GetDistinctEmp_Grade_Mnth returns null,
        /// since dic is only created after that point. isNewReport picks
        /// GetSalarySlipData_ReportWriterNew over GetSalarySlipData_ReportWriter for every query
        /// the method runs.
        /// </summary>
        public Dictionary<SoldaFen.BO.PaySlipFilter, List<SoldaFen.BO.MacroTemplate>> GetSalarySlipData(SoldaFen.BO.FilterAndFields objFilter, SoldaFen.BO.SpineUserIdentity objSpineUserIdentity, List<SoldaFen.BO.MacroTemplate> lstMacro, List<SoldaFen.BO.PaySlipFilter> lstPaySlipFilter, ref string errMsg, bool isNewReport = false)
        {
            // Each section (earnings, deductions, variables) has four table shapes: plain, with a
            // gross column, with a cumulative column, and with both. Each flag is set later from
            // whether its macro name is present, and the flags decide which amount lists get
            // filled for a row and which table macros are emitted.
            bool IsEarningsTab = false;
            bool IsEarningsTabWithGross = false;
            bool IsEarningsTabWithCumu = false;
            bool IsEarningsTabWithGross_Cumu = false;
            bool IsDeductionTab = false;
            bool IsDeductionTabWithGross = false;
            bool IsDeductionTabWithCumu = false;
            bool IsDeductionTabWithGross_Cumu = false;
            bool IsVariableTab = false;
            bool IsVariableTabWithGross = false;
            bool IsVariableTabWithCumu = false;
            bool IsVariableTabWithGross_Cumu = false;
            // The AllEarnings flags pick one combined table holding all three sections; they are
            // tested as an if/else chain near the end, so at most one combined table is emitted
            // per row and, when one is, none of the per-section tables are.
            bool isAllearnings = false;
            bool isAllearningsWithGross = false;
            bool isAllearningsWithCumu = false;
            bool isAllearningsWithGross_Cumu = false;
            bool IsGross = false;
            // At most one of these becomes true, chosen at the precedence check after the flags
            // are read; the chosen section's table carries the net pay line built by
            // TableBuilderSingleNetPay.
            bool ShowNetPayInEarnings = false;
            bool ShowNetPayInDeduction = false;
            bool ShowNetPayInVariable = false;
            bool IsLeaveEnchas = false;
            bool IsLastBasic = false;
            bool IsServiceMonths = false;
            bool IsLeaveMacro = false;
            // Starts true so that, if the setup list cannot be read, the queries run with
            // BaseOnMasterActual set; otherwise the ActualMaster setting replaces it.
            bool IsActual = true;
            bool isFinalSetup = false;
            bool IsLoanDetails = false;
            // Passed unchanged to TableBuilderAll and TableBuilderSingleNetPay; stays 0 unless the
            // RoundNetSalary setting is read.
            int RoundNetPay = 0;

            // Holds the name of the row column that gives the slip's month, "PaidIn" or
            // "mnth_year", chosen with the @@ForMonth field mapping and read back per row when
            // MnthYr is set.
            string Suppl = string.Empty;
            // Empty unless gross columns are added to the query, then "G"; amounts are read from
            // column Prefix + code, so with no gross columns the gross amount is read from the
            // same column as the normal amount.
            string Prefix = "";
            // The variable names and texts are crossed: Arrears holds "Supplementary" and is
            // appended to rows from the supplementary query, while Suppl_Arrears holds "Arrears"
            // and is appended to rows from the arrears query.
            string Arrears = "Supplementary";
            string Suppl_Arrears = "Arrears";
            // Rebuilt for every grade and month pass; its ReportFilters flags are switched on and
            // off around the extra queries, so their order matters.
            SoldaFen.BO.FilterAndFields objFilterNew = null;
            // Stays null until employees are found; callers get null both on failure and when no
            // employee list comes back.
            Dictionary<SoldaFen.BO.PaySlipFilter, List<SoldaFen.BO.MacroTemplate>> dic = null;
            SoldaFen.DAL.MacroMasterDB objMacroMasterDB = null;
            List<SoldaFen.BO.MacroMaster> lstMacroTemplate = null;
            List<SoldaFen.BO.MacroMaster> macrolist = null;

            try
            {
                // Every data-access object in this method is built the same way: from mProvider
                // and dbType when genratePaySlipforHRMS is set, otherwise from mCompanyCode.
                DraroTroDAL.BankDB objBankDB = null;
                if (genratePaySlipforHRMS)
                {
                    objBankDB = new DraroTroDAL.BankDB(mProvider, dbType);
                }
                else
                {
                    objBankDB = new DraroTroDAL.BankDB(mCompanyCode);
                }
                // The bank list is loaded once and searched per row to turn the stored bank id of
                // @@EmpBank_Primary into a bank name.
                List<DraroTroBO.Bank> lstBankDB = objBankDB.GetList();

                SoldaFen.DAL.AppSetUpDB objAppSetUpDB = null;
                if (genratePaySlipforHRMS)
                {
                    objAppSetUpDB = new SoldaFen.DAL.AppSetUpDB(mProvider, dbType);
                }
                else
                {
                    objAppSetUpDB = new SoldaFen.DAL.AppSetUpDB(mCompanyCode);
                }
                // Only the Masters and Process setup groups are loaded; ActualMaster, FinalSett
                // and RoundNetSalary are read from them.
                List<string> setupGrpCode = new List<string>();
                setupGrpCode.Add("Masters");
                setupGrpCode.Add("Process");
                List<SoldaFen.BO.AppSetUp> lstAppSetup = objAppSetUpDB.GetList(setupGrpCode);
                if (lstAppSetup != null)
                {
                    // The setup value passes through Convert.ToByte before ToBoolean, so "0" gives
                    // false and "1" gives true; a text that is not a number in byte range throws
                    // and ends in the catch.
                    IsActual = Convert.ToBoolean(Convert.ToByte(SoldaFen.DAL.AppSetUpDB.GetSetupValue(lstAppSetup, "ActualMaster")));
                    isFinalSetup = Convert.ToBoolean(Convert.ToByte(SoldaFen.DAL.AppSetUpDB.GetSetupValue(lstAppSetup, "FinalSett")));
                    // RoundNetSalary is converted to int as stored; a missing or non-numeric value
                    // throws into the catch as well.
                    RoundNetPay = Convert.ToInt32(SoldaFen.DAL.AppSetUpDB.GetSetupValue(lstAppSetup, "RoundNetSalary"));
                }
                if (genratePaySlipforHRMS)
                {
                    objMacroMasterDB = new SoldaFen.DAL.MacroMasterDB(mProvider, dbType);
                }
                else
                {
                    objMacroMasterDB = new SoldaFen.DAL.MacroMasterDB(mCompanyCode);
                }
                // Loads every macro defined for PaySlip; when this is null nothing else runs and
                // the else branch at the end sets the "Macro(s) not defined" message.
                lstMacroTemplate = objMacroMasterDB.GetMacroMaster("PaySlip");
                if (lstMacroTemplate != null)
                {
                    // Macro names are compared lower-cased with null treated as empty, so
                    // "@@ForMonth" and "@@formonth" count as the same macro. Adding here changes
                    // the caller's list, since lstMacro is passed by reference to the same object.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@ForMonth" });
                    }
                    // Yearly slips drop @@ForMonth from the query macros because the yearly branch
                    // adds its own @@ForMonth value as a month range per row.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth") && objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                    {
                        lstMacro.Remove(lstMacro.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").FirstOrDefault());
                    }
                    // emp_code is always requested because every row's employee code is read to
                    // key the result and match the extra tables.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@emp_code" });
                    }
                    // The short-notice value needs the resignation offer date, resignation date
                    // and notice period from the row. These three are added without a duplicate
                    // check, but macrolist is filtered from the master list, so a name repeated in
                    // lstMacro still maps to one master entry.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@short_notice"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_resignOffer" });
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_resign" });
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@NoticePeriod" });
                    }
                    // Service months are measured from the joining date to the resignation date or
                    // today, so do_join and do_resign must be among the fetched columns.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months"))
                    {
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_resign"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_resign" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_join"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_join" });
                        }
                    }
                    // @@estatus reads do_left, do_resign and the freeze flag from the row, so
                    // those fields are added. Which freeze macro is added follows the incoming
                    // filter's BaseOnMasterActual or BaseOnMasterLatest flag; both are mapped to
                    // the field "freeze" further down.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@estatus"))
                    {
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_left"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_left" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_resign"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@do_resign" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterActual && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@afreeze" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterLatest && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze"))
                        {
                            lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@efreeze" });
                        }
                    }
                    // ESIC and PF helpers are only requested outside the International and UAE
                    // versions; the same guard is used where the displayed numbers are built per
                    // row, so the fields and their use stay paired.
                    if (!SpineDBHelper.SpinePayFilters.International_version && !SpineDBHelper.SpinePayFilters.UAE_Version)
                    {
                        // @@disp_esic_no is assembled per row from these ESIC parts, so each part
                        // is added if the caller did not ask for it.
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@disp_esic_no"))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_prefix"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@esic_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_compcode"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@esic_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_subcode"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@esic_subcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esicno"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@esicno" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_genevacode"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@esic_genevacode" });
                            }
                        }
                        // @@disp_pf_no is assembled per row from prefix, company code and employee
                        // PF number with "/" between them, so those parts are requested here.
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@disp_pf_no"))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_prefix"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@pf_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_compcode"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@pf_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pfno"))
                            {
                                lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@pfno" });
                            }
                        }
                    }
                    // The three currency macros are always ensured; their values come from the
                    // currency record looked up per row, not from the query columns.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencyunitname"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@currencyunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencydeciamlunitname"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@currencydeciamlunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencyid"))
                    {
                        lstMacro.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@CurrencyId" });
                    }

                    // Keeps the master entries whose names appear in lstMacro, ignoring case.
                    // Names asked for but not defined in the master are dropped here and get no
                    // value; the master objects themselves carry TabName, FieldName, FieldAlias
                    // and ColType used to build the query.
                    macrolist = lstMacroTemplate.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));

                    // Select with a side effect, forced to run by ToList, overwrites FieldName on
                    // the master entries for @@ForMonth so the query returns PaidIn by default.
                    if (macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                    {
                        macrolist.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x =>
                        {
                            x.FieldName = "PaidIn";
                            return x;
                        }).ToList();
                        Suppl = "PaidIn";
                        // For supplementary slips with PayslipType 2 or 3 the month comes from
                        // mnth_year instead of PaidIn; Suppl follows so the per-row MnthYr read
                        // uses the same column.
                        if (objFilter != null && objFilter.ReportFilters.Supplementary && (objFilter.ReportFilters.PayslipType == 2 || objFilter.ReportFilters.PayslipType == 3))
                        {
                            macrolist.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x =>
                            {
                                x.FieldName = "mnth_year";
                                return x;
                            }).ToList();
                            Suppl = "mnth_year";
                        }
                    }
                    // Both freeze macros are pointed at the single column "freeze", which the
                    // @@estatus logic reads per row.
                    if (macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze"))
                    {
                        macrolist.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze").Select(x =>
                        {
                            x.FieldName = "freeze";
                            return x;
                        }).ToList();
                    }
                    if (macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze"))
                    {
                        macrolist.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze").Select(x =>
                        {
                            x.FieldName = "freeze";
                            return x;
                        }).ToList();
                    }
                    // isAllearnings, IsLeaveEnchas, IsLastBasic and IsServiceMonths are read from
                    // lstMacro, so they are set even when the master has no entry for them; the
                    // other flags need the macro to exist in the master too.
                    isAllearnings = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allearnings");
                    isAllearningsWithGross = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allearningswithgross");
                    isAllearningsWithCumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allearningswithcumu");
                    isAllearningsWithGross_Cumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allearningswithgross_cumu");
                    // The per-section tab flags: Allowtab, Dedtab and Vartab, each in plain,
                    // gross, cumulative and gross-plus-cumulative forms.
                    IsEarningsTab = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allowtab");
                    IsDeductionTab = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@dedtab");
                    IsVariableTab = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@vartab");
                    IsEarningsTabWithGross = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allowtabwithgross");
                    IsDeductionTabWithGross = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@dedtabwithgross");
                    IsVariableTabWithGross = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@vartabwithgross");
                    IsEarningsTabWithCumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allowtabwithcumu");
                    IsDeductionTabWithCumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@dedtabwithcumu");
                    IsVariableTabWithCumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@vartabwithcumu");
                    IsEarningsTabWithGross_Cumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@allowtabwithgross_cumu");
                    IsDeductionTabWithGross_Cumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@dedtabwithgross_cumu");
                    IsVariableTabWithGross_Cumu = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@vartabwithgross_cumu");
                    IsLoanDetails = macrolist.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@loandetailstab");
                    IsLeaveEnchas = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@leave_ench");
                    IsLastBasic = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@last_basic");
                    IsServiceMonths = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower()
                                                == "@@service_months");

                    // Net pay is placed in one section only, with deductions first, then
                    // variables, then earnings. Example: a template holding both @@Allowtab and
                    // @@Dedtab puts net pay in the deduction table.
                    if (IsDeductionTab)
                    {
                        ShowNetPayInDeduction = true;
                    }
                    else if (IsVariableTab)
                    {
                        ShowNetPayInVariable = true;
                    }
                    else if (IsEarningsTab)
                    {
                        ShowNetPayInEarnings = true;
                    }

                    // The leave fields are handled apart from normal fields because their value is
                    // the taken leave plus its encashment column.
                    List<string> lstLeave = new List<string>();
                    lstLeave.Add("sk_leave"); lstLeave.Add("priv_leave"); lstLeave.Add("cas_leave"); lstLeave.Add("compen_leave_enjoy"); lstLeave.Add("compen_leave_accrued"); lstLeave.Add("OthLeave");
                    lstLeave.Add("L1"); lstLeave.Add("L2"); lstLeave.Add("L3"); lstLeave.Add("L4"); lstLeave.Add("L5");

                    // Normal macros have both a table and a field and are not leave fields; each
                    // becomes a page field and gets its value straight from the row.
                    List<SoldaFen.BO.MacroMaster> lstNormalMacroMaster = macrolist.Where(x => x.TabName != null && x.FieldName != null && !lstLeave.Any(l => l.Equals(x.FieldName))).ToList();
                    // Macros with neither table nor field get computed values, such as notice
                    // shortfall, note, status, ID numbers, today's date and currency names.
                    List<SoldaFen.BO.MacroMaster> lstOtherMacroMaster = macrolist.Where(x => x.TabName == null && x.FieldName == null).ToList();
                    // Macros with no table whose field starts with "bal" take their values from
                    // the leave balance table rather than the salary query. A macro that has a
                    // field but no table and does not start with "bal" fits none of these lists
                    // and gets no value, unless it is a leave field.
                    List<SoldaFen.BO.MacroMaster> lstLeaveBalMacroMaster = macrolist.Where(x => x.TabName == null && x.FieldName != null && Convert.ToString(x.FieldName ?? "").ToLower().StartsWith("bal")).ToList();
                    List<SoldaFen.BO.MacroMaster> lstLeaveMacroMaster = null;
                    // Leave macros are found by exact, case-sensitive FieldName match against the
                    // names above.
                    IsLeaveMacro = macrolist.Any(x => lstLeave.Any(l => l.Equals(x.FieldName)));
                    if (IsLeaveMacro)
                    {
                        lstLeaveMacroMaster = macrolist.Where(x => lstLeave.Any(l => l.Equals(x.FieldName))).ToList();
                    }

                    // CurrencyId is always the first page field so that every row carries the
                    // currency used for the currency macros and the table builders.
                    List<SoldaFen.BO.PageField> pgfield = new List<SoldaFen.BO.PageField>();
                    pgfield.Add(new SoldaFen.BO.PageField()
                    {
                        TabName = "DAYSSAL",
                        FieldName = "CurrencyId",
                        FieldCaption = "CurrencyId",
                        DefaultCaption = "CurrencyId",
                        ColType = "MASTER"
                    });

                    // RefTabName is set to "COL_MAST" when the field name contains a lowercase a,
                    // d or v anywhere and ColType is SALARY. The amount tables later skip page
                    // fields marked COL_MAST, so salary columns requested as plain macros are not
                    // listed a second time beside those from GetColumnMastFields2.
                    foreach (var normalMacroMaster in lstNormalMacroMaster)
                    {
                        // With an alias that differs from the field name, the alias becomes the
                        // caption, and the row value is later read from the alias column.
                        if (!string.IsNullOrEmpty(normalMacroMaster.FieldAlias) && normalMacroMaster.FieldName != normalMacroMaster.FieldAlias)
                        {
                            pgfield.Add(new SoldaFen.BO.PageField()
                            {
                                TabName = normalMacroMaster.TabName,
                                FieldName = normalMacroMaster.FieldName,
                                DefaultCaption = normalMacroMaster.FieldName,
                                FieldCaption = normalMacroMaster.FieldAlias,
                                ColType = normalMacroMaster.ColType,
                                RefTabName = ((normalMacroMaster.FieldName.Contains("a") || normalMacroMaster.FieldName.Contains("d") || normalMacroMaster.FieldName.Contains("v")) && normalMacroMaster.ColType == "SALARY") ? "COL_MAST" : ""
                            });
                        }
                        else
                        {
                            pgfield.Add(new SoldaFen.BO.PageField()
                            {
                                TabName = normalMacroMaster.TabName,
                                FieldName = normalMacroMaster.FieldName,
                                DefaultCaption = normalMacroMaster.FieldName,
                                FieldCaption = normalMacroMaster.FieldName,
                                ColType = normalMacroMaster.ColType,
                                RefTabName = ((normalMacroMaster.FieldName.Contains("a") || normalMacroMaster.FieldName.Contains("d") || normalMacroMaster.FieldName.Contains("v")) && normalMacroMaster.ColType == "SALARY") ? "COL_MAST" : ""
                            });
                        }
                    }
                    // When any leave macro is present, all base leave fields and their encashment
                    // counterparts are fetched from DAYSSAL, because each leave value adds the two
                    // columns together.
                    if (IsLeaveMacro && lstLeaveMacroMaster != null && pgfield != null)
                    {
                        // The encashment names are added after the macro lists above were split,
                        // so they only affect the fetched fields and not which macros count as
                        // leave macros.
                        lstLeave.Add("SKENCH"); lstLeave.Add("PLENCH"); lstLeave.Add("CLENCH"); lstLeave.Add("COENCH"); lstLeave.Add("OTENCH"); lstLeave.Add("L1_ENCH"); lstLeave.Add("L2_ENCH"); lstLeave.Add("L3_ENCH"); lstLeave.Add("L4_ENCH"); lstLeave.Add("L5_ENCH");

                        foreach (var variable in lstLeave)
                        {
                            pgfield.Add(new SoldaFen.BO.PageField()
                            {
                                TabName = "DAYSSAL",
                                FieldName = variable,
                                DefaultCaption = variable,
                                FieldCaption = variable,
                                ColType = "SALARY"
                            });
                        }
                    }
                    if (pgfield == null)
                    {
                        errMsg = "No matching Macro found.";
                        return dic;
                    }
                    // The month range spans every requested month. An empty lstPaySlipFilter makes
                    // Min throw, which the catch turns into errMsg and a null result.
                    int frmMnth_year = lstPaySlipFilter.Min(x => x.MnthYr);
                    int toMnth_year = lstPaySlipFilter.Max(x => x.MnthYr);
                    if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                    {
                        // Yearly slips take the range from the first filter entry's own from and
                        // to months instead of the spread of MnthYr values.
                        frmMnth_year = lstPaySlipFilter[0].FrmMnthYr;
                        toMnth_year = lstPaySlipFilter[0].ToMnthYr;
                    }
                    List<int> emp_code = lstPaySlipFilter.Select(x => x.EmpCode).Distinct().ToList();
                    // Returns one entry per employee, grade and month. Grades below are taken from
                    // it, and each grade is queried once for each of its months.
                    List<DraroTroBO.Salary.SalaryEmployee> lstEmployee = GetDistinctEmp_Grade_Mnth(frmMnth_year, toMnth_year, objFilter.ReportFilters, emp_code, objFilter.Filters);
                    // Only the first current grade is used, for the leave balance and encashment
                    // queries; a null list becomes empty, so FirstOrDefault gives 0.
                    List<int> currGradeList = GetDistinctListOfCurrrentGrade(emp_code) ?? new List<int>();
                    if (lstEmployee != null)
                    {
                        // Salary columns are read once per grade, because each grade can have its
                        // own set and print order.
                        List<int> GradeIdList = lstEmployee.Select(x => x.GradeId).Distinct().ToList();
                        SalaryColumnDB objSalaryColumnDB = null;

                        if (genratePaySlipforHRMS)
                        {
                            objSalaryColumnDB = new SalaryColumnDB(mProvider, objSpineUserIdentity, dbType);
                        }
                        else
                        {
                            objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                        }
                        // Columns marked Yes are requested for normal slips, and for final
                        // settlement only when the FinalSett setting is on; otherwise an empty
                        // list is passed to GetList.
                        List<DraroTroBO.Salary.SalaryColumn.PrintInPayslip> lstPaySlip = new List<DraroTroBO.Salary.SalaryColumn.PrintInPayslip>();
                        if (!(objFilter.ReportFilters.GetFinalSettlementData))
                        {
                            lstPaySlip.Add(DraroTroBO.Salary.SalaryColumn.PrintInPayslip.Yes);
                        }
                        else if (isFinalSetup)
                        {
                            lstPaySlip.Add(DraroTroBO.Salary.SalaryColumn.PrintInPayslip.Yes);
                        }

                        List<DraroTroBO.Salary.Atten1_Notes> lstAtten1_Notes = null;
                        // Notes are loaded for all employees at once, only for monthly slips that
                        // are not final settlement; the @@note branch skips otherwise.
                        if (!(objFilter.ReportFilters.GetYearlyPayslip) && !(objFilter.ReportFilters.GetFinalSettlementData))
                        {
                            DraroTroBO.StandardFilters objSF = new DraroTroBO.StandardFilters();
                            objSF.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(emp_code);
                            lstAtten1_Notes = GetAtten1_NotesList(objSF, objSpineUserIdentity, objFilter.ReportFilters);
                        }

                        // Keyed by the grade id as a string, with the grade's salary columns
                        // sorted by PrintOrder and a "new_basic" column at the front.
                        Dictionary<string, List<DraroTroBO.Salary.SalaryColumn>> dicColumnMast_Grade = new Dictionary<string, List<DraroTroBO.Salary.SalaryColumn>>();
                        foreach (var grade in GradeIdList)
                        {
                            // A null column list is not stored under the grade, but the grade
                            // still gets an entry holding only "new_basic" through the indexer
                            // assignment below.
                            var source = objSalaryColumnDB.GetList(grade, lstPaySlip);
                            List<DraroTroBO.Salary.SalaryColumn> varlistMast_Col = source == null ? null : source.OrderBy(x => x.PrintOrder).ToList();


                            List<SalaryColumn> lstColumnMast = varlistMast_Col;
                            List<SalaryColumn> lstColumnMast1 = new List<SalaryColumn>();
                            if (lstColumnMast != null)
                            {
                                dicColumnMast_Grade.Add(Convert.ToString(string.Concat(grade)), lstColumnMast);

                                // lstColumnMast1 is the same list object as the one just stored,
                                // so the insert below changes the stored list.
                                lstColumnMast1 = dicColumnMast_Grade[Convert.ToString(string.Concat(grade))];
                            }

                            List<SalaryColumn> cols = lstColumnMast1;
                            int Index = 0;
                            // A "new_basic" column is placed at index 0 with PrintOrder 0, so it
                            // leads the earnings table and its col_name "New Basic" is found when
                            // rows read the "new_basic" value.
                            DraroTroBO.Salary.SalaryColumn sp = new SalaryColumn()
                            {
                                col_code = "new_basic",
                                col_name = "New Basic",
                                PrintOrder = 0,
                                slip = SalaryColumn.PrintInPayslip.Yes
                            };
                            cols.Insert(Index, sp);
                            // For a grade whose list was stored, this reassigns the same list; for
                            // a grade with no columns it adds the key with a list that holds only
                            // "new_basic".
                            dicColumnMast_Grade[Convert.ToString(string.Concat(grade))] = lstColumnMast1;
                        }


                        ReportWriter.ReportWriterDB objReportWriterDB = null;
                        if (genratePaySlipforHRMS)
                        {
                            objReportWriterDB = new ReportWriter.ReportWriterDB(mProvider, dbType);
                        }
                        else
                        {
                            objReportWriterDB = new ReportWriter.ReportWriterDB(mCompanyCode);
                        }

                        DraroTro.DAL.EmployeeDB objEmployeeDB = null;
                        if (genratePaySlipforHRMS)
                        {
                            objEmployeeDB = new DraroTro.DAL.EmployeeDB(mProvider, dbType);
                        }
                        else
                        {
                            objEmployeeDB = new DraroTro.DAL.EmployeeDB(mCompanyCode);
                        }

                        dic = new Dictionary<SoldaFen.BO.PaySlipFilter, List<SoldaFen.BO.MacroTemplate>>();

                        // One pass per grade and month. Example: a grade with employee rows for
                        // two months runs two passes, each querying only that month. Yearly slips
                        // make one pass per grade using frmMnth_year.
                        foreach (var ColumnMast_Grade in dicColumnMast_Grade)
                        foreach (int gradeMnth_year in (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip) ? new List<int>() { frmMnth_year } : lstEmployee.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade.Key)).Select(x => x.mnth_year).Distinct().ToList())
                        {
                            List<SoldaFen.BO.PageField> pageFieldList = null;

                            // Both branches build the same list: the fixed fields above plus this
                            // grade's salary columns from GetColumnMastFields2.
                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip || objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData)
                            {
                                pageFieldList = pgfield.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "", "")).ToList();
                            }
                            else
                            {
                                pageFieldList = pgfield.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "", "")).ToList();

                            }
                            // These are the employees of this grade and month, used for the IN
                            // filter and the leave queries.
                            List<int> empList = lstEmployee.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade.Key) && ((objFilter != null && objFilter.ReportFilters.GetYearlyPayslip) || x.mnth_year == gradeMnth_year)).Select(x => x.emp_code).ToList();

                            if (!(objFilter != null && objFilter.ReportFilters.GetYearlyPayslip))
                            {
                                // For non-yearly slips the grade is queried once for each of its
                                // months, so frmMnth_year is overwritten on each pass.
                                frmMnth_year = gradeMnth_year;
                                toMnth_year = frmMnth_year;
                            }

                            // A fresh filter per pass, so settings from one grade or month do not
                            // reach the next through PageFieldList.
                            objFilterNew = new SoldaFen.BO.FilterAndFields();
                            objFilterNew.PageFieldList = pageFieldList;
                            // Gross columns are appended, read through the Emppayhis table and
                            // prefixed "G", when any gross-style table is requested, unless the
                            // incoming filter has yearly, supplementary and arrears all set
                            // together.
                            if (!(objFilter.ReportFilters.GetYearlyPayslip && objFilter.ReportFilters.GetSupplementaryPayslipData && objFilter.ReportFilters.GetArrearsPayslipData) && (isAllearningsWithGross | isAllearningsWithGross_Cumu | IsEarningsTabWithGross | IsEarningsTabWithGross_Cumu | IsDeductionTabWithGross | IsDeductionTabWithGross_Cumu | IsVariableTabWithGross | IsVariableTabWithGross_Cumu))
                            {
                                IsGross = true;
                                Prefix = "G";
                                objFilterNew.PageFieldList = objFilterNew.PageFieldList.ToList().Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "Emppayhis", "G")).ToList();
                            }

                            // Master choice comes from the ActualMaster setting, not from the
                            // caller; the rest of the flags are copied from the incoming filter,
                            // with defaults when it is null.
                            objFilterNew.ReportFilters = new SoldaFen.BO.ReportFilters()
                            {
                                fromMnth_year = frmMnth_year,
                                toMnth_year = toMnth_year,
                                BaseOnMasterActual = IsActual,
                                BaseOnMasterLatest = !(IsActual),
                                GetSupplementaryPayslipData = objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData,
                                GetArrearsPayslipData = objFilter != null && objFilter.ReportFilters.GetArrearsPayslipData,
                                PayslipType = objFilter == null ? Convert.ToByte(0) : objFilter.ReportFilters.PayslipType,
                                BatchId = objFilter == null ? 0 : objFilter.ReportFilters.BatchId,
                                GetYearlyPayslip = objFilter != null && objFilter.ReportFilters.GetYearlyPayslip,
                                ArrearsPaidIn = objFilter == null || !(objFilter.ReportFilters.ArrearsPaidIn && objFilter.ReportFilters.PrintArrearsSeparate) && objFilter.ReportFilters.ArrearsPaidIn,
                                Supplementary = objFilter == null || !(objFilter.ReportFilters.Supplementary && objFilter.ReportFilters.PrintSupplementarySeparate) && objFilter.ReportFilters.Supplementary,
                                PrintSupplementarySeparate = objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate,
                                PrintArrearsSeparate = objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate
                            };

                            // Restricts the query to this grade and month's employees. Example:
                            // employees 101 and 102 give " AND empinfo.emp_code IN(101,102)".
                            objFilterNew.ExtraFilterCondition = new SoldaFen.BO.ExtraFilterCondition()
                            {
                                FilterCondition = " AND empinfo.emp_code IN(" + String.Join(",", empList.ToArray()) + ")",
                                lstFilterCondTables = null
                            };

                            // The caller's own filters are passed through unchanged, on top of the
                            // employee IN condition.
                            objFilterNew.Filters = objFilter.Filters;

                            List<string> addDays = null;
                            if (IsLastBasic)
                            {
                                // Last basic sums the columns attached as AddDays plus
                                // "new_basic"; the code list is taken per grade because each grade
                                // has its own columns.
                                addDays = ColumnMast_Grade.Value.Where(x => x.loan_part == DraroTroBO.Salary.SalaryColumn.AttachAs.AddDays || x.col_code == "new_basic").Select(x => x.col_code).ToList();
                            }

                            // The main salary query; one row per employee for this pass, read for
                            // every field and amount below.
                            DataTable dtEmployee = isNewReport ? GetSalarySlipData_ReportWriterNew(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg)
                                                                     : GetSalarySlipData_ReportWriter(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg);

                            DataTable dtSupListNew = null;
                            // Cumulative figures come from a second run of the same filter with a
                            // wider month range, under the same all-three-flags exception as the
                            // gross columns.
                            if (!(objFilter.ReportFilters.GetYearlyPayslip && objFilter.ReportFilters.GetSupplementaryPayslipData && objFilter.ReportFilters.GetArrearsPayslipData) && (isAllearningsWithCumu | isAllearningsWithGross_Cumu | IsEarningsTabWithCumu | IsEarningsTabWithGross_Cumu | IsDeductionTabWithCumu | IsDeductionTabWithGross_Cumu | IsVariableTabWithCumu | IsVariableTabWithGross_Cumu))
                            {
                                int fFMntth = objFilterNew.ReportFilters.fromMnth_year;
                                bool supp_flag = objFilterNew.ReportFilters.Supplementary;
                                bool arrears_flag = objFilterNew.ReportFilters.ArrearsPaidIn;
                                // The from month is replaced by what CommonFunctions.MonthYear
                                // returns for the pattern year and 4, keeping toMnth_year, so the
                                // cumulative run covers from that point to the current month.
                                int yr = CommonFunctions.GetYearAsPerYearPatternFromMnthYear(frmMnth_year, 0);

                                objFilterNew.ReportFilters.fromMnth_year = CommonFunctions.MonthYear(yr, 4);
                                // When supplementary or arrears are printed separately, the
                                // cumulative run switches them back on so the cumulative totals
                                // include those amounts.
                                if (objFilter.ReportFilters.PrintSupplementarySeparate)
                                {
                                    objFilterNew.ReportFilters.Supplementary = true;
                                }
                                if (objFilter.ReportFilters.PrintArrearsSeparate)
                                {
                                    objFilterNew.ReportFilters.ArrearsPaidIn = true;
                                }
                                dtSupListNew = isNewReport ? GetSalarySlipData_ReportWriterNew(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg)
                                                                                        : GetSalarySlipData_ReportWriter(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg);

                                // The saved from month and flags are put back, because the later
                                // supplementary, arrears and leave balance calls reuse
                                // objFilterNew.
                                objFilterNew.ReportFilters.fromMnth_year = fFMntth;
                                objFilterNew.ReportFilters.Supplementary = supp_flag;
                                objFilterNew.ReportFilters.ArrearsPaidIn = arrears_flag;
                            }

                            DataTable dtSup1 = null;
                            DataTable dtSup2 = null;
                            // When supplementary pay is printed separately on a normal slip, a
                            // separate supplementary run (PayslipType 1) is made and its rows are
                            // later shown as extra lines; the flags are reset afterwards for the
                            // next query.
                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && objFilter.ReportFilters.Supplementary && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                            {
                                objFilterNew.ReportFilters.GetSupplementaryPayslipData = true;
                                objFilterNew.ReportFilters.PayslipType = Convert.ToByte(1);
                                dtSup1 = isNewReport ? GetSalarySlipData_ReportWriterNew(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg)
                                                                                        : GetSalarySlipData_ReportWriter(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg);
                                objFilterNew.ReportFilters.GetSupplementaryPayslipData = false;
                                objFilterNew.ReportFilters.PayslipType = Convert.ToByte(0);
                            }
                            // Arrears printed separately get their own run the same way; the flags
                            // are reset afterwards so the leave balance call sees the normal
                            // filter.
                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && objFilter.ReportFilters.ArrearsPaidIn && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                            {
                                objFilterNew.ReportFilters.GetArrearsPayslipData = true;
                                objFilterNew.ReportFilters.PayslipType = Convert.ToByte(1);
                                dtSup2 = isNewReport ? GetSalarySlipData_ReportWriterNew(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg)
                                                                                        : GetSalarySlipData_ReportWriter(objFilterNew, objSpineUserIdentity, IsActual, ref errMsg);
                                objFilterNew.ReportFilters.GetArrearsPayslipData = false;
                                objFilterNew.ReportFilters.PayslipType = Convert.ToByte(0);
                            }
                            // Leave balances are read for the pass's employees and month, using
                            // the first current grade; rows are matched later by emp_code.
                            DataTable dtLeaveBal = GetLeaveBalance(Convert.ToInt32(currGradeList.FirstOrDefault()), empList, frmMnth_year, objFilterNew, objSpineUserIdentity);
                            DataTable dtLeaveEnchas = null;
                            if (IsLeaveEnchas)
                            {
                                dtLeaveEnchas = GetLeaveEncashment(Convert.ToInt32(currGradeList.FirstOrDefault()), empList, frmMnth_year, objSpineUserIdentity);
                            }

                            // The salary month record for the pass's month gives the date range
                            // used for the loan balance query.
                            DraroTroBO.Salary.SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(frmMnth_year);

                            if (dtEmployee != null)
                            {

                                // Each row yields one PaySlipFilter key and its list of macro
                                // values.
                                foreach (DataRow dr in dtEmployee.Rows)
                                {
                                    DataRow drSup = null;
                                    DataRow drArrears = null;
                                    DataRow drCumulative = null;
                                    // Conversion.Val turns a missing or empty currency into 0; a
                                    // new currency data-access object is built for each row.
                                    int CurrencyId = Convert.ToInt32(Conversion.Val(dr["CurrencyId"] + ""));
                                    DraroTro.DAL.CurrencyDB objCurrencyDB = null;
                                    if (genratePaySlipforHRMS)
                                    {
                                        objCurrencyDB = new DraroTro.DAL.CurrencyDB(mProvider, dbType);
                                    }
                                    else
                                    {
                                        objCurrencyDB = new DraroTro.DAL.CurrencyDB(mCompanyCode);
                                    }
                                    DraroTro.BO.Currency objCurrency = null;

                                    // A currency id of 0 or less falls back to currency 1.
                                    if (CurrencyId > 0)
                                    { objCurrency = objCurrencyDB.GetItem(CurrencyId); }
                                    else
                                    {
                                        objCurrency = objCurrencyDB.GetItem(1);
                                    }

                                    // The key holds the employee and the month; yearly slips use
                                    // the range start, others the month column chosen for
                                    // @@ForMonth.
                                    SoldaFen.BO.PaySlipFilter objPaySlipFilter = new SoldaFen.BO.PaySlipFilter();
                                    objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);

                                    if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                    {
                                        objPaySlipFilter.MnthYr = frmMnth_year;
                                    }
                                    else
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr[Suppl]);
                                    }
                                    // The cumulative row is the first cumulative row with the same
                                    // employee code, or null when there is no cumulative table or
                                    // no match; every cumulative amount then reads as 0.
                                    drCumulative = dtSupListNew?.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                    // Supplementary and arrears rows are matched by employee the
                                    // same way and stay null when separate printing is off or the
                                    // employee had none.
                                    if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && dtSup1 != null))
                                    {
                                        drSup = dtSup1.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                    }
                                    if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && dtSup2 != null))
                                    {
                                        drArrears = dtSup2.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                    }

                                    // Collected in this order: normal fields, leave fields, month
                                    // range, leave balances, amount tables as requested, computed
                                    // macros, encashment, last basic, service months, combined or
                                    // per-tab tables, loans and @@TaxProj.
                                    List<SoldaFen.BO.MacroTemplate> lstMacroTemplateValue = new List<SoldaFen.BO.MacroTemplate>();
                                    foreach (var objNormalMacroMaster in lstNormalMacroMaster)
                                    {
                                        // An alias means the value sits in the alias column,
                                        // matching the caption used when the page field was built.
                                        if (!string.IsNullOrEmpty(objNormalMacroMaster.FieldAlias))
                                        {
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData(dr[objNormalMacroMaster.FieldAlias], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                        }
                                        else
                                        {
                                            // Days paid and present show the supplementary figure
                                            // after the normal one. Example: 30 normal and 2
                                            // supplementary days read "30 + 2" after formatting.
                                            if (objNormalMacroMaster.MacroName == "@@DaysPaid" || objNormalMacroMaster.MacroName == "@@DaysPresent")
                                            {
                                                object days = formatData(dr[objNormalMacroMaster.FieldName], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133);
                                                if (drSup != null)
                                                {
                                                    days = days + " + " + formatData(drSup[objNormalMacroMaster.FieldName], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133);
                                                }
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objNormalMacroMaster.MacroName, MacroValue = days });
                                            }
                                            else if (objNormalMacroMaster.MacroName == "@@EmpBank_Primary")
                                            {
                                                // The stored bank id is matched to the bank list
                                                // loaded at the start; an unknown id or missing list
                                                // gives a null name.
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objNormalMacroMaster.MacroName, MacroValue = lstBankDB?.Where(x => x.Bankid == Conversion.Val(dr[objNormalMacroMaster.FieldName] + "")).FirstOrDefault()?.BankName });
                                            }
                                            else
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objNormalMacroMaster.MacroName, MacroValue = formatData(dr[objNormalMacroMaster.FieldName], objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133) });
                                            }
                                        }
                                    }
                                    // Each leave value adds taken leave to its encashment column
                                    // through Conversion.Val, which reads an empty or null column
                                    // as 0. Example: SK_LEAVE 3 and SKENCH 1 give 4 before
                                    // formatting.
                                    if (IsLeaveMacro && lstLeaveMacroMaster != null)
                                    {
                                        foreach (var objLeaveMacroMaster in lstLeaveMacroMaster)
                                        {
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "SK_LEAVE")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["SK_LEAVE"] + "") + Conversion.Val(dr["SKENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "PRIV_LEAVE")
                                            {
                                                // Privilege leave also shows the supplementary run's
                                                // leave plus encashment after a " + ", like the days
                                                // fields.
                                                object priv = formatData(Conversion.Val(dr["PRIV_LEAVE"] + "") + Conversion.Val(dr["PLENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133);
                                                if (drSup != null)
                                                {
                                                    priv = priv + " + " + formatData(Conversion.Val(drSup["PRIV_LEAVE"] + "") + Conversion.Val(drSup["PLENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133);
                                                }
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = priv });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "CAS_LEAVE")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["CAS_LEAVE"] + "") + Conversion.Val(dr["CLENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "COMPEN_LEAVE_ACCRUED")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["COMPEN_LEAVE_ACCRUED"] + "") + Conversion.Val(dr["COENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            // Compensatory leave enjoyed has no encashment column
                                            // and shows the taken figure alone.
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "COMPEN_LEAVE_ENJOY")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["COMPEN_LEAVE_ENJOY"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "OTHLEAVE")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["OTHLEAVE"] + "") + Conversion.Val(dr["OTENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            // Leave types L1 to L5 follow the same leave plus
                                            // encashment rule with their L*_ENCH columns.
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "L1")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["L1"] + "") + Conversion.Val(dr["L1_ENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "L2")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["L2"] + "") + Conversion.Val(dr["L2_ENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "L3")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["L3"] + "") + Conversion.Val(dr["L3_ENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "L4")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["L4"] + "") + Conversion.Val(dr["L4_ENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                            if (Convert.ToString(objLeaveMacroMaster.FieldName ?? "").ToUpper().Trim() == "L5")
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = objLeaveMacroMaster.MacroName, MacroValue = formatData(Conversion.Val(dr["L5"] + "") + Conversion.Val(dr["L5_ENCH"] + ""), objLeaveMacroMaster.FieldTypeId, objLeaveMacroMaster.FieldName, true, 133) });
                                            }
                                        }
                                    }
                                    // Yearly slips get @@ForMonth as a range of month names when
                                    // the months differ, or one month name when the range is a
                                    // single month.
                                    if (lstMacroTemplateValue != null && lstMacroTemplateValue.Count > 0)
                                    {
                                        if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                        {
                                            if (frmMnth_year != toMnth_year)
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = "@@ForMonth", MacroValue = CommonFunctions.GetMonthYearName(frmMnth_year, "MMM") + " to " + CommonFunctions.GetMonthYearName(toMnth_year, "MMM") });
                                            }
                                            else
                                            {
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                { MacroName = "@@ForMonth", MacroValue = CommonFunctions.GetMonthYearName(frmMnth_year, "MMM") ?? "" });

                                            }
                                        }

                                    }
                                    //Leave Balance 
                                    if (dtLeaveBal != null)
                                    {
                                        if (lstLeaveBalMacroMaster != null)
                                        {
                                            // The first balance row with this employee's code is
                                            // used; an employee with no balance row gets none of
                                            // these macros.
                                            DataRow LeaveBal = dtLeaveBal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                            if (LeaveBal != null)
                                            {
                                                foreach (var objOtherMacroMaster in lstLeaveBalMacroMaster)
                                                {

                                                    // Balance values are passed as read from the table,
                                                    // without formatData.
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                    {
                                                        MacroName = objOtherMacroMaster.MacroName,
                                                        MacroValue = LeaveBal[objOtherMacroMaster.FieldName]
                                                    });

                                                }
                                            }
                                        }
                                    }

                                    DraroTroBO.Salary.SalaryHeading objSalaryHeadingAmount = null;
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmount = new List<DraroTroBO.Salary.SalaryAmount>();
                                    // Earnings are built when the earnings tab is asked for, or
                                    // when net pay sits in the deduction or variable table,
                                    // because the net pay line uses the earnings and deduction
                                    // lists.
                                    if (IsEarningsTab || ShowNetPayInDeduction || ShowNetPayInVariable)
                                    {
                                        objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading()
                                        {
                                            Col_Head = "Earnings",
                                            NormalHead = "Amount",
                                            SalaryCols = 2
                                        };

                                        // Allowance columns are names of a or A followed only by
                                        // digits, plus "new_basic"; "a12" matches, "ab1" does not.
                                        // Fields marked COL_MAST are excluded so a salary column
                                        // is not listed twice.
                                        List<string> lstAllowanceName = pageFieldList.Where(x => (Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var allowance in lstAllowanceName)
                                        {
                                            // Zero amounts are left out; the name comes from this
                                            // grade's column list by exact col_code match.
                                            if (Conversion.Val(dr[allowance] + "") != 0)
                                            {
                                                // GrossAmount is read from the "G" column when gross
                                                // columns were added; CumuAmount is 0 when there is
                                                // no cumulative row.
                                                lstSalaryAmount.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[allowance] + ""), GrossAmount = Conversion.Val(dr[Prefix + allowance] + ""), CumuAmount = Conversion.Val(drCumulative?[allowance] + "") });
                                                if (allowance == "new_basic")
                                                {
                                                    // Each earnings-style branch that sees a non-zero
                                                    // "new_basic" adds its own @@new_basic entry, so
                                                    // several enabled branches give several entries with
                                                    // the same value.
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@new_basic", MacroValue = formatData(Conversion.Val(dr[allowance] + ""), 10, allowance, true, 133) });
                                                }
                                            }
                                            // Separate arrears and supplementary amounts become
                                            // extra lines carrying only a normal amount, named
                                            // with the column name plus " Arrears" or "
                                            // Supplementary".
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmount.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[allowance] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmount.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[allowance] + "") });
                                                }

                                            }
                                        }
                                    }
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountDeduction = new List<DraroTroBO.Salary.SalaryAmount>();
                                    DraroTroBO.Salary.SalaryHeading objSalaryHeadingAmountDeduction = null;
                                    // Deductions are built for the deduction tab, or when net pay
                                    // sits in the earnings or variable table, since the net pay
                                    // line needs them.
                                    if (IsDeductionTab || ShowNetPayInEarnings || ShowNetPayInVariable)
                                    {
                                        objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading()
                                        {
                                            Col_Head = "Deductions & Recoveries",
                                            NormalHead = "Amount",
                                            SalaryCols = 2
                                        };
                                        // Deduction columns are d or D followed only by digits,
                                        // again skipping fields marked COL_MAST.
                                        List<string> lstDeductionName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var deduction in lstDeductionName)
                                        {
                                            if (Conversion.Val(dr[deduction] + "") != 0)
                                            {
                                                lstSalaryAmountDeduction.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[deduction] + ""), GrossAmount = Conversion.Val(dr[Prefix + deduction] + ""), CumuAmount = Conversion.Val(drCumulative?[deduction] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeduction.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[deduction] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeduction.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[deduction] + "") });
                                                }

                                            }
                                        }
                                    }

                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountVariable = new List<DraroTroBO.Salary.SalaryAmount>();
                                    DraroTroBO.Salary.SalaryHeading objSalaryHeadingAmountVariable = null;
                                    // Variables use v or V followed by digits and are built only
                                    // for the plain variable tab; net pay is built from earnings
                                    // and deductions only.
                                    if (IsVariableTab)
                                    {
                                        objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading()
                                        {
                                            Col_Head = "Variables",
                                            NormalHead = "Amount",
                                            SalaryCols = 2
                                        };

                                        List<string> lstVariableName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var variable in lstVariableName)
                                        {
                                            if (Conversion.Val(dr[variable] + "") != 0)
                                            {
                                                lstSalaryAmountVariable.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[variable] + ""), GrossAmount = Conversion.Val(dr[Prefix + variable] + ""), CumuAmount = Conversion.Val(drCumulative?[variable] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariable.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[variable] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariable.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[variable] + "") });
                                                }

                                            }
                                        }
                                    }
                                    // The gross-only lists carry normal and gross amounts without
                                    // a cumulative amount, while the plain lists carry all three.
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountEarningGross = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsEarningsTabWithGross)
                                    {
                                        List<string> lstAllowanceName = pageFieldList.Where(x => (Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var allowance in lstAllowanceName)
                                        {
                                            if (Conversion.Val(dr[allowance] + "") != 0)
                                            {
                                                lstSalaryAmountEarningGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[allowance] + ""), GrossAmount = Conversion.Val(dr[Prefix + allowance] + "") });
                                                if (allowance == "new_basic")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@new_basic", MacroValue = formatData(Conversion.Val(dr[allowance] + ""), 10, allowance, true, 133) });
                                                }
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[allowance] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[allowance] + "") });
                                                }

                                            }
                                        }
                                    }
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountDeductionGross = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsDeductionTabWithGross)
                                    {
                                        List<string> lstDeductionName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var deduction in lstDeductionName)
                                        {
                                            if (Conversion.Val(dr[deduction] + "") != 0)
                                            {
                                                lstSalaryAmountDeductionGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[deduction] + ""), GrossAmount = Conversion.Val(dr[Prefix + deduction] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[deduction] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[deduction] + "") });
                                                }

                                            }
                                        }
                                    }

                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountVariableGross = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsVariableTabWithGross)
                                    {
                                        List<string> lstVariableName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var variable in lstVariableName)
                                        {
                                            if (Conversion.Val(dr[variable] + "") != 0)
                                            {
                                                lstSalaryAmountVariableGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[variable] + ""), GrossAmount = Conversion.Val(dr[Prefix + variable] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[variable] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableGross.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[variable] + "") });
                                                }

                                            }
                                        }
                                    }
                                    // The cumulative-only lists carry normal and cumulative
                                    // amounts, read from the first cumulative row for the
                                    // employee.
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountEarningCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsEarningsTabWithCumu)
                                    {
                                        List<string> lstAllowanceName = pageFieldList.Where(x => (Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var allowance in lstAllowanceName)
                                        {
                                            if (Conversion.Val(dr[allowance] + "") != 0)
                                            {
                                                lstSalaryAmountEarningCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[allowance] + ""), CumuAmount = Conversion.Val(drCumulative?[allowance] + "") });
                                                if (allowance == "new_basic")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@new_basic", MacroValue = formatData(Conversion.Val(dr[allowance] + ""), 10, allowance, true, 133) });
                                                }
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {
                                                if (Conversion.Val(drArrears[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[allowance] + "") });
                                                }
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {
                                                if (Conversion.Val(drSup[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[allowance] + "") });
                                                }
                                            }
                                        }
                                    }
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountDeductionCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsDeductionTabWithCumu)
                                    {
                                        List<string> lstDeductionName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var deduction in lstDeductionName)
                                        {
                                            if (Conversion.Val(dr[deduction] + "") != 0)
                                            {
                                                lstSalaryAmountDeductionCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[deduction] + ""), CumuAmount = Conversion.Val(drCumulative?[deduction] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[deduction] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[deduction] + "") });
                                                }

                                            }
                                        }
                                    }

                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountVariableCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsVariableTabWithCumu)
                                    {
                                        List<string> lstVariableName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var variable in lstVariableName)
                                        {
                                            if (Conversion.Val(dr[variable] + "") != 0)
                                            {
                                                lstSalaryAmountVariableCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[variable] + ""), CumuAmount = Conversion.Val(drCumulative?[variable] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[variable] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[variable] + "") });
                                                }

                                            }
                                        }
                                    }
                                    // The gross-and-cumulative lists carry all three amounts for
                                    // the section, and the separate supplementary and arrears
                                    // lines are added as in the other lists.
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountEarningGrossCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsEarningsTabWithGross_Cumu)
                                    {
                                        List<string> lstAllowanceName = pageFieldList.Where(x => (Regex.IsMatch(x.FieldName, @"^[aA]{1}\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var allowance in lstAllowanceName)
                                        {
                                            if (Conversion.Val(dr[allowance] + "") != 0)
                                            {
                                                lstSalaryAmountEarningGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[allowance] + ""), GrossAmount = Conversion.Val(dr[Prefix + allowance] + ""), CumuAmount = Conversion.Val(drCumulative?[allowance] + "") });
                                                if (allowance == "new_basic")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@new_basic", MacroValue = formatData(Conversion.Val(dr[allowance] + ""), 10, allowance, true, 133) });
                                                }
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[allowance] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[allowance] + "") != 0)
                                                {
                                                    lstSalaryAmountEarningGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = allowance, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[allowance] + "") });
                                                }

                                            }
                                        }
                                    }
                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountDeductionGrossCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsDeductionTabWithGross_Cumu)
                                    {
                                        List<string> lstDeductionName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[dD]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                        foreach (var deduction in lstDeductionName)
                                        {
                                            if (Conversion.Val(dr[deduction] + "") != 0)
                                            {
                                                lstSalaryAmountDeductionGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[deduction] + ""), GrossAmount = Conversion.Val(dr[Prefix + deduction] + ""), CumuAmount = Conversion.Val(drCumulative?[deduction] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[deduction] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[deduction] + "") != 0)
                                                {
                                                    lstSalaryAmountDeductionGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = deduction, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[deduction] + "") });
                                                }

                                            }
                                        }
                                    }

                                    List<DraroTroBO.Salary.SalaryAmount> lstSalaryAmountVariableGrossCumu = new List<DraroTroBO.Salary.SalaryAmount>();
                                    if (IsVariableTabWithGross_Cumu)
                                    {
                                        List<string> lstVariableName = pageFieldList.Where(x => Regex.IsMatch(x.FieldName, @"^[vV]{1}\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();

                                        foreach (var variable in lstVariableName)
                                        {
                                            if (Conversion.Val(dr[variable] + "") != 0)
                                            {
                                                lstSalaryAmountVariableGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Conversion.Val(dr[variable] + ""), GrossAmount = Conversion.Val(dr[Prefix + variable] + ""), CumuAmount = Conversion.Val(drCumulative?[variable] + "") });
                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && drArrears != null))
                                            {

                                                if (Conversion.Val(drArrears[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Suppl_Arrears, NormalAmount = Conversion.Val(drArrears[variable] + "") });
                                                }

                                            }
                                            if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && drSup != null))
                                            {

                                                if (Conversion.Val(drSup[variable] + "") != 0)
                                                {
                                                    lstSalaryAmountVariableGrossCumu.Add(new DraroTroBO.Salary.SalaryAmount() { Col_Code = variable, Col_name = ColumnMast_Grade.Value.Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + Arrears, NormalAmount = Conversion.Val(drSup[variable] + "") });
                                                }

                                            }
                                        }
                                    }
                                    // Computed macros: each is matched by name and built from row
                                    // columns or lookups rather than read from a single field.
                                    if (lstOtherMacroMaster != null)
                                    {
                                        foreach (var variable in lstOtherMacroMaster)
                                        {
                                            if (Convert.ToString(variable.MacroName ?? "").Trim() == "@@short_notice")
                                            {
                                                // Without both dates or with a notice period of 0 or
                                                // less, the full notice period is reported as it
                                                // stands.
                                                if (dr["do_resignOffer"] != DBNull.Value && dr["do_resign"] != DBNull.Value && Conversion.Val(dr["NoticePeriod"] + "") > 0)
                                                {
                                                    // Shortfall is the notice period minus the days
                                                    // between resignation and offer, floored at 0.
                                                    // Example: 60 days notice and 45 days between the
                                                    // dates give 15; 70 days give 0.
                                                    double shortnotice = Conversion.Val(dr["NoticePeriod"] + "") - CommonFunctions.GetDaysDiff(Convert.ToDateTime(dr["do_resign"]), Convert.ToDateTime(dr["do_resignOffer"]), true);
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                    {
                                                        MacroName = variable.MacroName,
                                                        MacroValue = shortnotice < 0 ? 0 : shortnotice
                                                    });
                                                }
                                                else
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                    {
                                                        MacroName = variable.MacroName,
                                                        MacroValue = Conversion.Val(dr["NoticePeriod"] + "")
                                                    });
                                                }

                                            }
                                            else if (Convert.ToString(variable.MacroName ?? "").ToLower().Trim() == "@@note")
                                            {
                                                // The note is the first one for this employee and
                                                // the pass's month; it is skipped for yearly or
                                                // final settlement slips, where no notes were
                                                // loaded.
                                                if (!(objFilter.ReportFilters.GetYearlyPayslip) && !(objFilter.ReportFilters.GetFinalSettlementData) && lstAtten1_Notes != null)
                                                {
                                                    string Notes = (from x in lstAtten1_Notes
                                                                    where x.emp_code == Convert.ToInt32(dr["emp_code"]) && x.mnth_year == frmMnth_year
                                                                    select x.Notes).FirstOrDefault();
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                    {
                                                        MacroName = variable.MacroName,
                                                        MacroValue = Notes
                                                    });

                                                }
                                            }
                                            else if (Convert.ToString(variable.MacroName ?? "").ToLower().Trim() == "@@estatus")
                                            {
                                                // Status precedence: Left if the leaving date falls
                                                // in the pass's month, else Resign if the
                                                // resignation date does, then Freeze overrides
                                                // either when the freeze column is "Y", else Active.
                                                string estatus = string.Empty;
                                                if (Convert.ToString(dr["do_left"] + "").Trim() != string.Empty)
                                                {
                                                    if (CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_left"])) == frmMnth_year)
                                                    {
                                                        estatus = "Left";
                                                    }
                                                }
                                                if (Convert.ToString(dr["do_resign"] + "").Trim() != string.Empty && estatus == string.Empty)
                                                {
                                                    if (CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_resign"])) == frmMnth_year)
                                                    {
                                                        estatus = "Resign";
                                                    }
                                                }
                                                // Freeze wins even over Left or Resign. Example: an
                                                // employee who left this month with freeze "Y" shows
                                                // Freeze.
                                                if (Convert.ToString(dr["freeze"] + "") == "Y")
                                                {
                                                    estatus = "Freeze";
                                                }
                                                if (estatus == string.Empty)
                                                {
                                                    estatus = "Active";
                                                }

                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                {
                                                    MacroName = variable.MacroName,
                                                    MacroValue = estatus
                                                });

                                            }
                                            else
                                            {
                                                // ESIC and PF numbers are only assembled where the
                                                // helper fields were requested, under the same
                                                // version guard.
                                                if (!(SpineDBHelper.SpinePayFilters.International_version) && !(SpineDBHelper.SpinePayFilters.UAE_Version))
                                                {
                                                    if (Convert.ToString(variable.MacroName ?? "").ToLower().Trim() == "@@disp_esic_no")
                                                    {
                                                        // Non-empty parts are joined with "-". When the
                                                        // prefix is empty the string starts with "-", which
                                                        // the next step removes. Example: parts P, C and E
                                                        // give "P-C-E".
                                                        string esic = (Convert.ToString(dr["esic_prefix"]) == "" ? "" : Convert.ToString(dr["esic_prefix"]) + "") + (Convert.ToString(dr["esic_compcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_compcode"])) + (Convert.ToString(dr["esic_subcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_subcode"])) + (Convert.ToString(dr["esic_genevacode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_genevacode"])) + (Convert.ToString(dr["esic_empcode_t"]) == "" ? "" : "-" + Convert.ToString(dr["esic_empcode_t"]));
                                                        if (esic.StartsWith("-"))
                                                        {
                                                            esic = esic.Remove(0, 1);
                                                        }
                                                        // The joined number is only shown when the employee
                                                        // part is filled; otherwise an empty value is
                                                        // emitted.
                                                        if (Convert.ToString(dr["esic_empcode_t"] + "").Trim() != string.Empty)
                                                        {
                                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                            {
                                                                MacroName = variable.MacroName,
                                                                MacroValue = esic
                                                            });
                                                        }
                                                        else
                                                        {
                                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                            {
                                                                MacroName = variable.MacroName,
                                                                MacroValue = string.Empty
                                                            });
                                                        }

                                                        // continue skips the date and currency checks below,
                                                        // which cannot match this macro anyway.
                                                        continue;
                                                    }
                                                    if (Convert.ToString(variable.MacroName ?? "").ToLower().Trim() == "@@disp_pf_no")
                                                    {
                                                        // PF parts are joined with "/" in the same way, with
                                                        // a leading "/" removed when the prefix is empty,
                                                        // and shown only when pf_empcode is filled.
                                                        string pfno = (Convert.ToString(dr["pf_prefix"]) == "" ? "" : Convert.ToString(dr["pf_prefix"]) + "") + (Convert.ToString(dr["pf_compcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_compcode"])) + (Convert.ToString(dr["pf_empcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_empcode"]));
                                                        if (pfno.StartsWith("/"))
                                                        {
                                                            pfno = pfno.Remove(0, 1);
                                                        }
                                                        if (Convert.ToString(dr["pf_empcode"] + "").Trim() != string.Empty)
                                                        {
                                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                            {
                                                                MacroName = variable.MacroName,
                                                                MacroValue = pfno
                                                            });
                                                        }
                                                        else
                                                        {
                                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                                            {
                                                                MacroName = variable.MacroName,
                                                                MacroValue = string.Empty
                                                            });
                                                        }

                                                        continue;
                                                    }
                                                }
                                                // These four are independent ifs on the lowered
                                                // name; each uses the current time or the row's
                                                // currency record.
                                                if (variable.MacroName.ToLower() == "@@todaydate")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = variable.MacroName, MacroValue = CommonFunctions.FormatDate(DateTime.Now, "") });
                                                }
                                                if (variable.MacroName.ToLower() == "@@currencyunitname")
                                                {
                                                    // Empty currency unit names become an empty string
                                                    // rather than null.
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = variable.MacroName, MacroValue = (!(string.IsNullOrEmpty(objCurrency.RupeeUnitName)) ? objCurrency.RupeeUnitName : "") });
                                                }
                                                if (variable.MacroName.ToLower() == "@@currencydeciamlunitname")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = variable.MacroName, MacroValue = (!(string.IsNullOrEmpty(objCurrency.PaisaUnitName)) ? objCurrency.PaisaUnitName : "") });
                                                }
                                                if (variable.MacroName.ToLower() == "@@currencyid")
                                                {
                                                    lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = variable.MacroName, MacroValue = objCurrency.CurrencyId });
                                                }
                                            }
                                        }
                                    }

                                    // Encashment total is the sum of the ten encashment columns of
                                    // this employee's first encashment row; missing values count
                                    // as 0.
                                    if (IsLeaveEnchas && dtLeaveEnchas != null)
                                    {
                                        if (dtLeaveEnchas.Rows.Count > 0)
                                        {
                                            DataRow Leave_Ench = dtLeaveEnchas.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                            if (Leave_Ench != null)
                                            {
                                                double leaveEnc = Conversion.Val(Leave_Ench["ench_sk_leave"] + "") + Conversion.Val(Leave_Ench["ench_cas_leave"] + "") + Conversion.Val(Leave_Ench["ench_priv_leave"] + "") + Conversion.Val(Leave_Ench["ench_compen_leave"] + "") + Conversion.Val(Leave_Ench["ench_Oth_leave"] + "") + Conversion.Val(Leave_Ench["ench_L1_leave"] + "") + Conversion.Val(Leave_Ench["ench_L2_leave"] + "") + Conversion.Val(Leave_Ench["ench_L3_leave"] + "") + Conversion.Val(Leave_Ench["ench_L4_leave"] + "") + Conversion.Val(Leave_Ench["ench_L5_leave"] + "");
                                                lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@Leave_Ench", MacroValue = leaveEnc });
                                            }
                                        }
                                    }

                                    // Adds the row values of the AddDays columns and "new_basic"
                                    // for this grade. Example: new_basic 20000 and one AddDays
                                    // column 1500 give 21500.
                                    if (IsLastBasic && addDays != null)
                                    {
                                        double sum = 0;
                                        foreach (var item in addDays)
                                        {
                                            sum = sum + Conversion.Val(dr[item] + "");
                                        }
                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@Last_Basic", MacroValue = sum });
                                    }
                                    if (IsServiceMonths)
                                    {
                                        DateTime servicemonth;
                                        // Service is measured up to today when there is no
                                        // resignation date or it is today or later, otherwise up
                                        // to the resignation date.
                                        if (dr["do_resign"] == DBNull.Value || Convert.ToDateTime(dr["do_resign"]) >= System.DateTime.Today)
                                        {
                                            servicemonth = Convert.ToDateTime(System.DateTime.Today);
                                        }
                                        else

                                            servicemonth = Convert.ToDateTime(dr["do_resign"]);

                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate() { MacroName = "@@service_months", MacroValue = CommonFunctions.CalculateServiceMonth(servicemonth, Convert.ToDateTime(dr["do_join"])) });
                                    }
                                    // Only the first matching combined-table macro is built; when
                                    // none is set, the per-tab tables are built, each from its own
                                    // flag.
                                    if (isAllearnings)
                                    {
                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                        {
                                            MacroName = "@@AllEarnings",
                                            MacroValue = TableBuilderAll(lstSalaryAmount, objSalaryHeadingAmount,
                                                                                            lstSalaryAmountDeduction, objSalaryHeadingAmountDeduction,
                                                                                            lstSalaryAmountVariable, objSalaryHeadingAmountVariable, objCurrency, RoundNetPay)
                                        });
                                    }
                                    else
                                    if (isAllearningsWithGross)
                                    {
                                        // The combined gross and cumulative tables replace the
                                        // headings with 3 or 4 columns, but pass the same plain
                                        // lists, whose entries already carry gross and cumulative
                                        // amounts.
                                        objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                        objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                        objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                        {
                                            MacroName = "@@AllEarningsWithGross",
                                            MacroValue = TableBuilderAll(lstSalaryAmount, objSalaryHeadingAmount,
                                                                                            lstSalaryAmountDeduction, objSalaryHeadingAmountDeduction,
                                                                                            lstSalaryAmountVariable, objSalaryHeadingAmountVariable, objCurrency, RoundNetPay)
                                        });
                                    }
                                    else if (isAllearningsWithCumu)
                                    {
                                        objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };

                                        objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };

                                        objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };

                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                        {
                                            MacroName = "@@AllEarningsWithCumu",
                                            MacroValue = TableBuilderAll(lstSalaryAmount, objSalaryHeadingAmount,
                                                                                            lstSalaryAmountDeduction, objSalaryHeadingAmountDeduction,
                                                                                            lstSalaryAmountVariable, objSalaryHeadingAmountVariable, objCurrency, RoundNetPay)
                                        });
                                    }
                                    else if (isAllearningsWithGross_Cumu)
                                    {
                                        objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };

                                        objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };

                                        objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };

                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                        {
                                            MacroName = "@@AllEarningsWithGross_Cumu",
                                            MacroValue = TableBuilderAll(lstSalaryAmount, objSalaryHeadingAmount,
                                                                                            lstSalaryAmountDeduction, objSalaryHeadingAmountDeduction,
                                                                                            lstSalaryAmountVariable, objSalaryHeadingAmountVariable, objCurrency, RoundNetPay)
                                        });
                                    }
                                    else
                                    {
                                        // The net pay text is built once from the earnings and
                                        // deduction lists and handed to every per-tab table; only
                                        // the table whose ShowNetPay flag is true receives true
                                        // for it.
                                        string lstNetPayAmount = TableBuilderSingleNetPay(lstSalaryAmount, lstSalaryAmountDeduction, objCurrency, RoundNetPay);
                                        if (IsEarningsTab)
                                        {
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Allowtab", MacroValue = TableBuilderSingle(lstSalaryAmount, objSalaryHeadingAmount, lstNetPayAmount, ShowNetPayInEarnings) });
                                        }
                                        if (IsDeductionTab)
                                        {
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Dedtab", MacroValue = TableBuilderSingle(lstSalaryAmountDeduction, objSalaryHeadingAmountDeduction, lstNetPayAmount, ShowNetPayInDeduction) });
                                        }
                                        if (IsVariableTab)
                                        {
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Vartab", MacroValue = TableBuilderSingle(lstSalaryAmountVariable, objSalaryHeadingAmountVariable, lstNetPayAmount, ShowNetPayInVariable, false) });
                                        }

                                        // Each gross or cumulative tab swaps in its own heading
                                        // and uses the list built for that shape.
                                        if (IsEarningsTabWithGross)
                                        {
                                            objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Allowtabwithgross", MacroValue = TableBuilderSingle(lstSalaryAmountEarningGross, objSalaryHeadingAmount, lstNetPayAmount, ShowNetPayInEarnings) });
                                        }
                                        if (IsDeductionTabWithGross)
                                        {
                                            objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Dedtabwithgross", MacroValue = TableBuilderSingle(lstSalaryAmountDeductionGross, objSalaryHeadingAmountDeduction, lstNetPayAmount, ShowNetPayInDeduction) });
                                        }
                                        if (IsVariableTabWithGross)
                                        {
                                            objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@Vartabwithgross", MacroValue = TableBuilderSingle(lstSalaryAmountVariableGross, objSalaryHeadingAmountVariable, lstNetPayAmount, ShowNetPayInVariable, false) });
                                        }

                                        if (IsEarningsTabWithCumu)
                                        {
                                            objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@AllowtabwithCumu", MacroValue = TableBuilderSingle(lstSalaryAmountEarningCumu, objSalaryHeadingAmount, lstNetPayAmount, ShowNetPayInEarnings) });
                                        }
                                        if (IsDeductionTabWithCumu)
                                        {
                                            objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@DedtabwithCumu", MacroValue = TableBuilderSingle(lstSalaryAmountDeductionCumu, objSalaryHeadingAmountDeduction, lstNetPayAmount, ShowNetPayInDeduction) });
                                        }
                                        if (IsVariableTabWithCumu)
                                        {
                                            objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@VartabwithCumu", MacroValue = TableBuilderSingle(lstSalaryAmountVariableCumu, objSalaryHeadingAmountVariable, lstNetPayAmount, ShowNetPayInVariable, false) });
                                        }

                                        if (IsEarningsTabWithGross_Cumu)
                                        {
                                            objSalaryHeadingAmount = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Earnings", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@AllowtabwithGross_Cumu", MacroValue = TableBuilderSingle(lstSalaryAmountEarningGrossCumu, objSalaryHeadingAmount, lstNetPayAmount, ShowNetPayInEarnings) });
                                        }
                                        if (IsDeductionTabWithGross_Cumu)
                                        {
                                            objSalaryHeadingAmountDeduction = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Deductions & Recoveries", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@DedtabwithGross_Cumu", MacroValue = TableBuilderSingle(lstSalaryAmountDeductionGrossCumu, objSalaryHeadingAmountDeduction, lstNetPayAmount, ShowNetPayInDeduction) });
                                        }
                                        if (IsVariableTabWithGross_Cumu)
                                        {
                                            objSalaryHeadingAmountVariable = new DraroTroBO.Salary.SalaryHeading() { Col_Head = "Variables", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            { MacroName = "@@VartabwithGross_Cumu", MacroValue = TableBuilderSingle(lstSalaryAmountVariableGrossCumu, objSalaryHeadingAmountVariable, lstNetPayAmount, ShowNetPayInVariable, false) });
                                        }
                                    }

                                    LoanDetails objLoanDetails = null;
                                    List<LoanDetails> lstLoanDetails = new List<LoanDetails>();
                                    // Loan balances are read per row for the salary month's date
                                    // range; a header object supplies the column titles.
                                    if (IsLoanDetails)
                                    {
                                        objLoanDetails = new LoanDetails() { LoanNo = "Loan No", LoanName = "Loan Name", Amount = "Balance Amount", Int = "Recovered Interest" };
                                        DraroTro.DAL.Loan.LoanTransactionDB objLoanTransactionDB = null;
                                        if (genratePaySlipforHRMS)
                                        {
                                            objLoanTransactionDB = new DraroTro.DAL.Loan.LoanTransactionDB(mProvider, objSpineUserIdentity, dbType);
                                        }
                                        else
                                        {
                                            objLoanTransactionDB = new DraroTro.DAL.Loan.LoanTransactionDB(mCompanyCode, objSpineUserIdentity);
                                        }
                                        DataTable dtLoanDetails = objLoanTransactionDB.GetLoanBalanceDetails(Convert.ToInt32(dr["emp_code"]), objSalaryMonth.DtFrom1, objSalaryMonth.DtTo1);
                                        if (dtLoanDetails != null && dtLoanDetails.Rows.Count > 0)
                                        {
                                            foreach (DataRow row in dtLoanDetails.Rows)
                                            {
                                                // Loan columns are read by position: 0 loan number,
                                                // 1 balance, 2 name, 3 interest. The table macro is
                                                // emitted only when at least one loan row exists.
                                                lstLoanDetails.Add(new LoanDetails() { LoanNo = row[0].ToString(), LoanName = row[2].ToString(), BalAmount = Convert.ToDouble(row[1]), BalInt = Convert.ToDouble(row[3]) });
                                            }
                                        }
                                        if (lstLoanDetails.Count > 0)
                                        {
                                            lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                            {
                                                MacroName = "@@LoanDetailsTab",
                                                MacroValue = LoanDetailsTabBuilder(objLoanDetails, lstLoanDetails)
                                            });
                                        }
                                    }
                                    // @@TaxProj is emitted without a value when the caller asked
                                    // for it; this test is exact and case-sensitive, unlike the
                                    // lower-cased checks above.
                                    if (lstMacro.Exists(a => a.MacroName == "@@TaxProj"))
                                    {
                                        lstMacroTemplateValue.Add(new SoldaFen.BO.MacroTemplate()
                                        {
                                            MacroName = "@@TaxProj"
                                        });
                                    }

                                    // Adds this row's values under a new PaySlipFilter object for
                                    // the employee and month.
                                    dic.Add(objPaySlipFilter, lstMacroTemplateValue);

                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when the PaySlip macro master could not be loaded; dic stays
                    // null.
                    errMsg = "Macro(s) not defined. Please contact Administrator";
                }
            }
            catch (Exception ex)
            {
                // Any exception in the whole build becomes errMsg, is logged as a warning and
                // turns the result into null, discarding entries already built.
                errMsg = ex.Message;
                Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to genrate Salary slip data", ex, type, SylaTec.ExceptionHandler.ExceptionType.Warning);
                dic = null;
            }
            // Null on failure or when no employees were found; otherwise the dictionary, possibly
            // empty when queries returned no rows.
            return dic;
        }
    }
}
