/*
 * Builds the values that fill a payslip template for each requested employee and month, and
 * returns them as macro name and value pairs keyed by PaySlipFilter. The caller's macro list is
 * first widened with helper macros and matched against the "PaySlip" macro master; the match
 * decides which tables and fields the salary query must return. Salary columns are then gathered
 * per grade, adding reimbursement heads and a leading new_basic entry. Next the code walks every
 * distinct month and every grade, running the report-writer query for the main slip and, when
 * needed, again for cumulative, supplementary and arrears figures. Each returned row becomes one
 * list of MacroTemplate values, including earnings, deduction, loan and reimbursement tables built
 * by helper methods. Connections come from the class members genratePaySlipforHRMS, mProvider,
 * dbType and mCompanyCode, and any exception is logged and makes the result null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;

using SpineDBHelper;
using SylaTec;
using DraroTro.DAL.Loan;
using DraroTro.BO.Loan;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BO.Reim;
using DraroTro.DAL.Reim;
using DraroTro.BO.Salary;
using DaldeNix.DAL.ReportWriter;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using static Microsoft.VisualBasic.Conversion;


namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        /// <summary>
        /// Returns null when the PaySlip macro master cannot be read, when no employee-grade list
        /// comes back, or when any step throws; in the first and last cases errMsg carries the
        /// reason. lstMacro is changed in place, so the caller sees the helper macros added below.
        /// objFilter is dereferenced without a null test on several paths, and lstPaySlipFilter
        /// needs at least one entry because its Min and Max are taken, so an empty list ends in the
        /// catch block. isNewReport only chooses between the two report-writer loaders.
        /// </summary>
        public Dictionary<PaySlipFilter, List<MacroTemplate>> GetSalarySlipDataNew(FilterAndFields objFilter, SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, ref string errMsg, bool isNewReport = false)
        {
            // These flags record which table macros the template contains. The three blnNetPayIn
            // flags later decide which one table carries the net pay block; the rest switch on the
            // gathering and building of the earnings, deductions and variables tables.
            bool blnNetPayInAllow = false, blnNetPayInDed = false, blnNetPayInVar = false,
                 blnMacroNormalIsCumu = false, blnMacroGrossIsCumu = false, blnMacroGrossNormalIsCumu = false,
                 blnMacroNormalGrossIsCumu = false, blnMacroGrossGrossIsCumu = false, blnMacroGrossNormalGrossIsCumu = false,
                 blnMacroLoan = false, blnMacroReim = false;
            // blnActualMaster starts as true, so when the setup list cannot be read the slip is
            // built from actual master data (tab dayssal for pay mode and BaseOnMasterActual in
            // the query filters).
            bool blnNormal = false, blnGross = false, blnNormalCumu = false,
                 blnMacroNormal = false, blnMacroGross = false, blnMacroNormalCumu = false,
                 blnMacroDaysSal = false, blnActualMaster = true, blnFinalSett = false,
                 blnAllEarning = false, blnAllEarningWithGross = false, blnAllEarningWithCumu = false, blnAllEarningWithGrossCumu = false,
                 blnMacroAmount = false, blnMacroLeaveAmountTab = false, blnMacroService = false, blnMaskAadharAndPan = false;

            // Rounding setting read from RoundNetSalary and handed unchanged to TableBuilderAll
            // and TableBuilderSingleNetPay.
            int intRoundNetSalary = 0;

            // Prefix put in front of a salary column code to read its gross figure, for example
            // "G" + "a1" gives "Ga1". While it is still empty, dr[strGrossAllowCol + code] reads
            // the same column as the normal amount, so GrossAmount equals NormalAmount. Once set
            // to "G" it stays so for every later month and grade in this call.
            string strGrossAllowCol = string.Empty;
            // Name of the result column whose value becomes the month in each row's key: "PaidIn"
            // by default, or "mnth_year" for supplementary slips of type 2 or 3. It stays empty
            // only when no @@ForMonth entry exists in the macro master.
            string strArrearsSuffix = "";
            // Holds the name of the tax-regime column for the row being processed, rebuilt for
            // each row from that row's month.
            string strMacro_TaxRegime = string.Empty;
            // Appended after a space to a head name when supplementary or arrears amounts are
            // printed as their own lines, so a head named Basic shows as "Basic Supplementary" or
            // "Basic Arrears".
            string strSupplementarySuffix = "Supplementary";
            string strArrearsSuffix2 = "Arrears";

            // Query definition rebuilt for each month and grade pair and then briefly altered for
            // the extra cumulative, supplementary and arrears queries.
            FilterAndFields objGetSalarySlip = null;
            // Stays null unless an employee-grade list is found; the catch block sets it back to
            // null so a partial result is never returned.
            Dictionary<PaySlipFilter, List<MacroTemplate>> objdicTemplateValue = null;

            try
            {
                MacroMasterDB objMacroMasterDB = null;
                List<MacroMaster> lstMacroMaster = null, lstPayslipMacroMaster = null;
                BankDB objBankDB = null;

                // genratePaySlipforHRMS decides how every database helper in this method is built:
                // from the provider and database type, or from the company code. The same two-way
                // choice repeats for each helper below.
                if (genratePaySlipforHRMS)
                {
                    objBankDB = new BankDB(mProvider, dbType);
                }
                else
                {
                    objBankDB = new BankDB(mCompanyCode);
                }
                // The bank list is read once and later used to turn a bank id stored on the row
                // into a bank name for @@EmpBank_Primary.
                List<Bank> lstBank = objBankDB.GetList();

                AppSetUpDB objAppSetUpDB = null;

                if (genratePaySlipforHRMS)
                {
                    objAppSetUpDB = new AppSetUpDB(mProvider, dbType);
                }
                else
                {
                    objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                }

                // Setup entries from the Masters and Process groups supply the actual-master,
                // final-settlement, net-salary rounding and ID masking settings.
                List<AppSetUp> lstSetup = objAppSetUpDB.GetList(new List<string> { "Masters", "Process" });

                if (lstSetup != null)
                {
                    // The stored value is turned into a byte first, so "1" gives true and "0"
                    // gives false; text that is not a number throws and ends in the catch block.
                    blnActualMaster = Convert.ToBoolean(Convert.ToByte(AppSetUpDB.GetSetupValue(lstSetup, "ActualMaster")));
                    blnFinalSett = Convert.ToBoolean(Convert.ToByte(AppSetUpDB.GetSetupValue(lstSetup, "FinalSett")));
                    intRoundNetSalary = Convert.ToInt32(AppSetUpDB.GetSetupValue(lstSetup, "RoundNetSalary"));
                    // Val reads the leading number of the text and gives 0 for text that is not
                    // numeric, so masking is on only when the setting holds a non-zero number.
                    blnMaskAadharAndPan = Convert.ToBoolean(Val(AppSetUpDB.GetSetupValue(lstSetup, "ShowAdharPanWithMasking")));
                }

                if (genratePaySlipforHRMS)
                {
                    objMacroMasterDB = new MacroMasterDB(mProvider, dbType);
                }
                else
                {
                    objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                }
                // Macro definitions for the "PaySlip" category give each macro its table, field,
                // alias, column type and format type; without them the method only sets errMsg.
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("PaySlip");
                if (lstMacroMaster != null)
                {
                    // Helper macros are injected here, compared case-insensitively with null names
                    // treated as empty. @@ForMonth sets the key column chosen below and @@Grade
                    // supplies the Grade column that the per-row grade check reads.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@ForMonth" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@grade"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@Grade" });
                    }
                    // A yearly payslip drops @@ForMonth again, even if it was just added, because
                    // the yearly path writes its own period text such as a from-to month range
                    // after the macro loop.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth") && objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                    {
                        lstMacro.Remove(lstMacro.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").FirstOrDefault());
                    }
                    // @@emp_code guarantees an emp_code column, which every row needs to build its
                    // key and to find its cumulative, supplementary, arrears, leave and encashment
                    // rows.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@emp_code" });
                    }
                    // @@short_notice needs the offer date, resignation date and notice period to
                    // compute the remaining notice. These are added without a presence check; a
                    // repeated name does no harm because the master list is later picked by
                    // existence, not by count.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@short_notice"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@do_resignOffer" });
                        lstMacro.Add(new MacroTemplate { MacroName = "@@do_resign" });
                        lstMacro.Add(new MacroTemplate { MacroName = "@@NoticePeriod" });
                    }
                    // @@service_months counts service from the joining date up to today or an
                    // earlier resignation date, so both date columns are added when missing.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months"))
                    {
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_join"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@do_join" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_resign"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@do_resign" });
                        }
                    }
                    // The employee status text reads the left date, resignation date and a freeze
                    // column. The freeze column is requested through @@afreeze or @@efreeze,
                    // chosen by the caller's BaseOnMasterActual or BaseOnMasterLatest flag.
                    if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@estatus"))
                    {
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_left"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@do_left" });
                        }
                        if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_resign"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@do_resign" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterActual && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@afreeze" });
                        }
                        if (objFilter.ReportFilters.BaseOnMasterLatest && !lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze"))
                        {
                            lstMacro.Add(new MacroTemplate { MacroName = "@@efreeze" });
                        }
                    }

                    // ESIC and PF macros exist only when neither the international nor the UAE
                    // version flag is set. The display macros are assembled from their parts, so
                    // each part is added as its own macro to bring its column into the query.
                    if (!SpineDBHelper.SpinePayFilters.International_version && !SpineDBHelper.SpinePayFilters.UAE_Version)
                    {
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@disp_esic_no"))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_prefix"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@esic_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_compcode"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@esic_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_subcode"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@esic_subcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esicno"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@esicno" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_genevacode"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@esic_genevacode" });
                            }

                        }
                        if (lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@disp_pf_no"))
                        {
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_prefix"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@pf_prefix" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pf_compcode"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@pf_compcode" });
                            }
                            if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@pfno"))
                            {
                                lstMacro.Add(new MacroTemplate { MacroName = "@@pfno" });
                            }
                        }
                    }

                    // Currency unit names and id are always added; they are filled from the
                    // currency record looked up for each row, not from the query.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencyunitname"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@currencyunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencydeciamlunitname"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@currencydeciamlunitname" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@currencyid"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@CurrencyId" });
                    }

                    //Payslip Templates
                    lstPayslipMacroMaster = lstMacroMaster.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));

                    if (lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth"))
                    {
                        // Select is used here only for its side effect of setting FieldName, and
                        // ToList forces it to run. The MacroMaster objects are the same ones held
                        // in lstMacroMaster, so they are changed there too.
                        lstPayslipMacroMaster.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x => { x.FieldName = "PaidIn"; return x; }).ToList();
                        strArrearsSuffix = "PaidIn";
                        // Supplementary slips of type 2 or 3 take their key month from mnth_year
                        // instead of PaidIn, and strArrearsSuffix follows so the per-row key reads
                        // the matching column.
                        if (objFilter != null && objFilter.ReportFilters.Supplementary && (objFilter.ReportFilters.PayslipType == 2 || objFilter.ReportFilters.PayslipType == 3))
                        {
                            lstPayslipMacroMaster.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@formonth").Select(x => { x.FieldName = "mnth_year"; return x; }).ToList();
                            strArrearsSuffix = "mnth_year";
                        }
                    }

                    // Both freeze macros point at the same "freeze" field, so whichever one was
                    // added, the status logic finds dr["freeze"].
                    if (lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze"))
                    {
                        lstPayslipMacroMaster.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@afreeze").Select(x => { x.FieldName = "freeze"; return x; }).ToList();
                    }
                    if (lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze"))
                    {
                        lstPayslipMacroMaster.Where(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@efreeze").Select(x => { x.FieldName = "freeze"; return x; }).ToList();
                    }

                    // @@AllEarnings, @@leave_ench, @@last_basic and @@service_months are tested on
                    // the caller's list, so they work without a master entry; the other table
                    // flags need the macro to be in the master list.
                    blnAllEarning = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allearnings");
                    blnAllEarningWithGross = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allearningswithgross");
                    blnAllEarningWithCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allearningswithcumu");
                    blnAllEarningWithGrossCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allearningswithgross_cumu");

                    // Mapping of flags to macros: blnNormal, blnGross and blnNormalCumu stand for
                    // @@allowtab, @@dedtab and @@vartab; the blnMacro flags stand for the
                    // with-gross, with-cumulative and gross-plus-cumulative forms of the same
                    // three tables.
                    blnNormal = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allowtab");
                    blnGross = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@dedtab");
                    blnNormalCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@vartab");
                    blnMacroNormal = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allowtabwithgross");
                    blnMacroGross = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@dedtabwithgross");
                    blnMacroNormalCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@vartabwithgross");
                    blnMacroGrossIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allowtabwithcumu");
                    blnMacroGrossNormalIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@dedtabwithcumu");
                    blnMacroNormalIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@vartabwithcumu");
                    blnMacroGrossGrossIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@allowtabwithgross_cumu");
                    blnMacroGrossNormalGrossIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@dedtabwithgross_cumu");
                    blnMacroNormalGrossIsCumu = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@vartabwithgross_cumu");
                    blnMacroLoan = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@loandetailstab");
                    blnMacroReim = lstPayslipMacroMaster.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@reimbursementdetail");
                    blnMacroLeaveAmountTab = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@leave_ench");
                    blnMacroAmount = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@last_basic");
                    blnMacroService = lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@service_months");

                    // Pay mode is redirected only when exactly one @@paymode entry exists: to
                    // mode_pay in dayssal when actual master data is used, otherwise to mode in
                    // empinfo.
                    if (lstPayslipMacroMaster.Where(x => x.MacroName.ToLower() == "@@paymode").Count() == 1)
                    {
                        MacroMaster objMacroMaster = lstPayslipMacroMaster.Where(x => x.MacroName.ToLower() == "@@paymode").FirstOrDefault();
                        if (blnActualMaster)
                        {
                            objMacroMaster.FieldName = "mode_pay";
                            objMacroMaster.TabName = "dayssal";
                        }
                        else
                        {
                            objMacroMaster.FieldName = "mode";
                            objMacroMaster.TabName = "empinfo";
                        }
                    }

                    // Only one table carries the net pay, with the deduction table first, then the
                    // variables table, then the earnings table. For a template with both
                    // @@allowtab and @@dedtab, net pay goes under deductions. The flags come from
                    // the plain table macros only and are reused by the gross and cumulative
                    // forms.
                    if (blnGross)
                        blnNetPayInDed = true;
                    else if (blnNormalCumu)
                        blnNetPayInVar = true;
                    else if (blnNormal)
                        blnNetPayInAllow = true;

                    // Leave macros are kept out of the normal field list so they are read only
                    // through the DAYSSAL list below, by caption. Matching is exact and
                    // case-sensitive. @@PayMode is kept out of the DAYSSAL list because, under
                    // actual master, it also carries tab dayssal and would otherwise be read
                    // twice.
                    List<string> lstLeave = new List<string> { "@@SL", "@@PL", "@@CL", "@@CO+", "@@CO-", "@@OL", "@@L1", "@@L2", "@@L3", "@@L4", "@@L5" };
                    List<string> lstExlucdeFromLeave = new List<string> { "@@PayMode" };

                    // The selected macros are split by how their value is found: normal ones read
                    // a table field, simple ones (no table and no field) are computed per row in
                    // code, and balance ones (no table, field starting with "bal") are read from
                    // the leave-balance table.
                    List<MacroMaster> lstNormalMacroMaster = lstPayslipMacroMaster.Where(x => x.TabName != null && x.FieldName != null && !lstLeave.Any(l => l.Equals(x.MacroName))).ToList();
                    List<MacroMaster> lstSimpleMacroMaster = lstPayslipMacroMaster.Where(x => x.TabName == null && x.FieldName == null).ToList();
                    List<MacroMaster> lstBalMacroMaster = lstPayslipMacroMaster.Where(x => x.TabName == null && x.FieldName != null && Convert.ToString(x.FieldName ?? "").ToLower().StartsWith("bal")).ToList();
                    List<MacroMaster> lstMacroMasterDaysSal = null;
                    List<ReimbursementMaster> lstReimbursementbefore = null;
                    HashSet<string> lstReimGrades = new HashSet<string>();

                    // Macros whose table is DAYSSAL, in any case, are read again in a second pass
                    // by their caption; this list exists only when at least one such macro is
                    // present.
                    blnMacroDaysSal = lstPayslipMacroMaster.Any(x => x.TabName != null && x.TabName.ToUpper() == "DAYSSAL");
                    if (blnMacroDaysSal)
                    {
                        lstMacroMasterDaysSal = lstPayslipMacroMaster.Where(x => x.TabName != null && x.TabName.ToUpper() == "DAYSSAL" && !lstExlucdeFromLeave.Any(a => a.Equals(x.MacroName))).ToList();
                    }

                    // CurrencyId and mnth_year are always requested, because each row picks its
                    // currency and checks its month against the request even when the template
                    // shows neither.
                    List<PageField> lstPageField = new List<PageField>();
                    lstPageField.Add(new PageField { TabName = "DAYSSAL", FieldName = "CurrencyId", FieldCaption = "CurrencyId", DefaultCaption = "CurrencyId", ColType = "MASTER" });
                    lstPageField.Add(new PageField { TabName = "DAYSSAL", FieldName = "mnth_year", FieldCaption = "mnth_year", DefaultCaption = "mnth_year", ColType = "MASTER" });
                    foreach (MacroMaster objNormalMacroMaster in lstNormalMacroMaster)
                    {
                        // When an alias differs from the field name, the alias becomes the column
                        // caption and the macro loop later reads dr[FieldAlias]. A salary field
                        // whose name contains the letter a, d or v anywhere, such as a12 or d3, is
                        // tagged COL_MAST; tagged fields are left out of the earnings, deductions
                        // and variables tables.
                        if (!string.IsNullOrEmpty(objNormalMacroMaster.FieldAlias) && objNormalMacroMaster.FieldName != objNormalMacroMaster.FieldAlias)
                        {
                            lstPageField.Add(new PageField
                            {
                                TabName = objNormalMacroMaster.TabName,
                                FieldName = objNormalMacroMaster.FieldName,
                                DefaultCaption = objNormalMacroMaster.FieldName,
                                FieldCaption = objNormalMacroMaster.FieldAlias,
                                ColType = objNormalMacroMaster.ColType,
                                RefTabName = ((objNormalMacroMaster.FieldName.Contains("a") || objNormalMacroMaster.FieldName.Contains("d") || objNormalMacroMaster.FieldName.Contains("v")) && objNormalMacroMaster.ColType == "SALARY") ? "COL_MAST" : ""
                            });
                        }
                        else
                        {
                            // @@TaxRegime asks for seven fixed year columns, and the row loop
                            // picks one by the month's financial year. A month whose year maps to
                            // none of these names finds no column, and the row lookup then throws.
                            if (objNormalMacroMaster.MacroName.ToLower() == "@@TaxRegime".ToLower())
                            {
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2021",
                                    DefaultCaption = "Taxregime_2021",
                                    FieldCaption = "Taxregime_2021"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "TaxRegime_2122",
                                    DefaultCaption = "TaxRegime_2122",
                                    FieldCaption = "TaxRegime_2122"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2223",
                                    DefaultCaption = "Taxregime_2223",
                                    FieldCaption = "Taxregime_2223"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2324",
                                    DefaultCaption = "Taxregime_2324",
                                    FieldCaption = "Taxregime_2324"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2425",
                                    DefaultCaption = "Taxregime_2425",
                                    FieldCaption = "Taxregime_2425"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2526",
                                    DefaultCaption = "Taxregime_2526",
                                    FieldCaption = "Taxregime_2526"
                                });
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = "Taxregime_2627",
                                    DefaultCaption = "Taxregime_2627",
                                    FieldCaption = "Taxregime_2627"
                                });
                            }
                            else
                            {
                                lstPageField.Add(new PageField
                                {
                                    TabName = objNormalMacroMaster.TabName,
                                    FieldName = objNormalMacroMaster.FieldName,
                                    DefaultCaption = objNormalMacroMaster.FieldName,
                                    FieldCaption = objNormalMacroMaster.FieldName,
                                    ColType = objNormalMacroMaster.ColType,
                                    RefTabName = ((objNormalMacroMaster.FieldName.Contains("a") || objNormalMacroMaster.FieldName.Contains("d") || objNormalMacroMaster.FieldName.Contains("v")) && objNormalMacroMaster.ColType == "SALARY") ? "COL_MAST" : ""
                                });
                            }
                        }
                    }
                    // DAYSSAL macros are added with the macro caption as column caption, except
                    // the month columns mnth_year and PaidIn, which keep their field name; the row
                    // loop reads them back under those same names.
                    if (blnMacroDaysSal && lstMacroMasterDaysSal != null && lstPageField != null)
                    {
                        foreach (MacroMaster objMacroMaster in lstMacroMasterDaysSal)
                        {
                            if (objMacroMaster.FieldName == "mnth_year" || objMacroMaster.FieldName == "PaidIn")
                            {
                                lstPageField.Add(new PageField
                                {
                                    TabName = "DAYSSAL",
                                    FieldName = objMacroMaster.FieldName,
                                    DefaultCaption = objMacroMaster.FieldName,
                                    FieldCaption = objMacroMaster.FieldName,
                                    ColType = objMacroMaster.ColType
                                });
                            }
                            else
                            {
                                lstPageField.Add(new PageField
                                {
                                    TabName = "DAYSSAL",
                                    FieldName = objMacroMaster.FieldName,
                                    DefaultCaption = objMacroMaster.FieldCaption,
                                    FieldCaption = objMacroMaster.FieldCaption,
                                    ColType = objMacroMaster.ColType
                                });
                            }
                        }
                    }

                    if (lstPageField != null)
                    {
                        // The query range spans the lowest to the highest requested month, or the
                        // FrmMnthYr and ToMnthYr of the first filter for a yearly payslip. For a
                        // single month both ends are equal.
                        int frmMnth_year = lstPaySlipFilter.Min(x => x.MnthYr);
                        int toMnth_year = lstPaySlipFilter.Max(x => x.MnthYr);
                        if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                        {
                            frmMnth_year = lstPaySlipFilter[0].FrmMnthYr;
                            toMnth_year = lstPaySlipFilter[0].ToMnthYr;
                        }
                        // Employees are listed once each. The employee-grade list returns the
                        // grade for each employee in the range; an employee whose grade changed
                        // may appear under more than one grade. A null result ends the method with
                        // a null return and no errMsg.
                        List<int> lstEmpCode = lstPaySlipFilter.Select(x => x.EmpCode).Distinct().ToList();
                        List<SalaryEmployee> lstEmpGrade = GetDistinctEmp_Grade_Mnth(frmMnth_year, toMnth_year, objFilter.ReportFilters, lstEmpCode, objFilter.Filters);
                        List<int> lstGradeId = GetDistinctListOfCurrrentGrade(lstEmpCode) ?? new List<int>();
                        if (lstEmpGrade != null)
                        {
                            // Columns are fetched once per distinct grade and shared by all months
                            // of the run.
                            List<int> GradeIds = lstEmpGrade.Select(x => x.GradeId).Distinct().ToList();

                            #region Gather Column Master(s)
                            SalaryColumnDB objSalaryColumnDB = null;
                            if (genratePaySlipforHRMS)
                            {
                                objSalaryColumnDB = new SalaryColumnDB(mProvider, objSpineUserIdentity, dbType);
                            }
                            else
                            {
                                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                            }

                            List<SalaryColumn.PrintInPayslip> lstPrintInPayslip = new List<SalaryColumn.PrintInPayslip>();

                            // A final-settlement request asks only for columns flagged to print
                            // when the FinalSett setting is on; with the setting off the list
                            // stays empty. Every other request asks for flagged columns.
                            if (objFilter.ReportFilters.GetFinalSettlementData)
                            {
                                if (blnFinalSett)
                                {
                                    lstPrintInPayslip.Add(SalaryColumn.PrintInPayslip.Yes);
                                }
                            }
                            else
                            {
                                lstPrintInPayslip.Add(SalaryColumn.PrintInPayslip.Yes);
                            }

                            List<Atten1_Notes> lstNotes = null;
                            // Notes are read once for all employees, and only for ordinary monthly
                            // slips; @@note later picks the note by employee and month.
                            if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData)
                            {
                                StandardFilters objStandardFilters = new StandardFilters();
                                objStandardFilters.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(lstEmpCode);
                                lstNotes = GetAtten1_NotesList(objStandardFilters, objSpineUserIdentity, objFilter.ReportFilters);
                            }
                            // Key is the grade id as text, because later lookups compare it with
                            // strings, such as the reimbursement grade set.
                            Dictionary<string, List<SalaryColumn>> dicColumnMast_Grade = new Dictionary<string, List<SalaryColumn>>();
                            foreach (int GradeId in GradeIds)
                            {
                                // Columns come back sorted by print order, which is the order
                                // heads appear in the earnings, deductions and variables tables.
                                List<SalaryColumn> lstGradeCols = objSalaryColumnDB.GetList(GradeId, lstPrintInPayslip)?.OrderBy(x => x.PrintOrder).ToList();

                                List<SalaryColumn> lstSalaryCols = lstGradeCols;
                                List<SalaryColumn> lstPageFields = new List<SalaryColumn>();
                                if (lstSalaryCols != null)
                                {
                                    // lstPageFields and the dictionary entry are the same list
                                    // object here, so the reimbursement inserts below change the
                                    // stored entry directly until the list is re-sorted into a new
                                    // one.
                                    dicColumnMast_Grade.Add(Convert.ToString(GradeId), lstSalaryCols);
                                    lstPageFields = dicColumnMast_Grade[Convert.ToString(GradeId)];

                                    // Reimbursement columns are added only for ordinary monthly
                                    // slips. Grades that have reimbursement heads are recorded, so
                                    // the later reimbursement check looks at the row's own grade.
                                    if ((blnMacroReim && !objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                                    {
                                        // The reimbursement helpers are class members, not locals;
                                        // they are replaced for every grade and again per row in
                                        // the reimbursement step.
                                        if (genratePaySlipforHRMS)
                                        {
                                            objReimbursementMasterDB = new ReimbursementMasterDB(mProvider, objSpineUserIdentity, dbType);
                                            objStandardReimbursementDB = new StandardReimbursementDB(mProvider, objSpineUserIdentity, dbType);
                                        }
                                        else
                                        {
                                            objReimbursementMasterDB = new ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                                            objStandardReimbursementDB = new StandardReimbursementDB(mCompanyCode, objSpineUserIdentity);
                                        }
                                        List<StandardReimbursement> lstStandardReim = objStandardReimbursementDB.GetList(GradeId);
                                        // Runs only when the grade has standard reimbursement
                                        // entries. The smallest distinct cal value becomes the
                                        // year pattern used to find the current reimbursement
                                        // period.
                                        if (lstStandardReim != null && lstStandardReim.Select(a => a.cal).Distinct().Count() > 0)
                                        {
                                            byte bytYearPattern = lstStandardReim.Select(a => a.cal).Distinct().OrderBy(a => a).Select(a => a).FirstOrDefault();
                                            int intCurrentYear = CommonFunctions.GetYearFromMnthYear(frmMnth_year);
                                            int intPeriod = frmMnth_year;
                                            int intCurrentPeriod = intCurrentYear;
                                            // With pattern 0, a start month from January to March
                                            // belongs to the year before. For example, a start
                                            // month of February of one year gives the previous
                                            // year as the period year; April of the same year
                                            // keeps it.
                                            if (bytYearPattern == 0)
                                            {
                                                if (intPeriod != 0 && ((CommonFunctions.GetMnthFromMnthYear(intPeriod) >= 1) && (CommonFunctions.GetMnthFromMnthYear(intPeriod) <= 3)))
                                                {
                                                    intCurrentPeriod = intCurrentYear - 1;
                                                }
                                            }

                                            int intStart = 0;
                                            // ReturnPeriod turns the period year into a month-year
                                            // value and sets intStart through the ref argument;
                                            // both are turned back into years for the
                                            // reimbursement query.
                                            intCurrentPeriod = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)bytYearPattern, intCurrentPeriod, ref intStart);

                                            //Get Reim detail for current period
                                            lstReimbursementbefore = objReimbursementMasterDB.GetList(GradeId, null, 0, null, 0, CommonFunctions.GetYearFromMnthYear(intCurrentPeriod), CommonFunctions.GetYearFromMnthYear(intStart), null, true);
                                            // Only grades that have reimbursement heads for the
                                            // period are recorded, and the per-row reimbursement
                                            // step checks this set before building its table.
                                            if (lstReimbursementbefore != null && lstReimbursementbefore.Count > 0)
                                            {
                                                lstReimGrades.Add(Convert.ToString(GradeId));
                                                List<SalaryColumn> lstSalCols = lstReimbursementbefore.Select(a => new SalaryColumn
                                                {
                                                    col_code = a.objSalaryColumn.col_code,
                                                    col_name = a.objSalaryColumn.col_name,
                                                    PrintOrder = a.objSalaryColumn.PrintOrder
                                                }).Distinct().ToList();

                                                foreach (SalaryColumn objReimAdd in lstSalCols)
                                                {
                                                    // Each reimbursement head is put at the front of the
                                                    // grade's columns and the list is then re-sorted by
                                                    // print order, so the heads end up between the
                                                    // grade's own columns. OrderBy keeps the earlier
                                                    // position for equal print orders.
                                                    lstPageFields.Insert(0, new SalaryColumn { col_code = objReimAdd.col_code, col_name = objReimAdd.col_name, PrintOrder = objReimAdd.PrintOrder, slip = SalaryColumn.PrintInPayslip.Yes });
                                                }

                                                lstPageFields = lstPageFields.OrderBy(a => a.PrintOrder).ToList();
                                            }
                                        }
                                    }
                                }
                                // new_basic is put first with print order 0 for every grade, even
                                // a grade with no columns, which then still gets a dictionary
                                // entry holding only this head. Writing the list back stores the
                                // re-sorted copy made above.
                                lstPageFields.Insert(0, new SalaryColumn { col_code = "new_basic", col_name = "New Basic", PrintOrder = 0, slip = SalaryColumn.PrintInPayslip.Yes });
                                dicColumnMast_Grade[Convert.ToString(GradeId)] = lstPageFields;
                            }
                            #endregion Gather Column Master(s)

                            #region Parsing Variable to Payslip
                            ReportWriterDB objReportWriter = null;
                            if (genratePaySlipforHRMS)
                            {
                                objReportWriter = new ReportWriterDB(mProvider, dbType);
                            }
                            else
                            {
                                objReportWriter = new ReportWriterDB(mCompanyCode);
                            }

                            EmployeeDB objEmployeeDB = null;
                            if (genratePaySlipforHRMS)
                            {
                                objEmployeeDB = new EmployeeDB(mProvider, dbType);
                            }
                            else
                            {
                                objEmployeeDB = new EmployeeDB(mCompanyCode);
                            }
                            objdicTemplateValue = new Dictionary<PaySlipFilter, List<MacroTemplate>>();
                            // Months are handled in ascending order, so keys for earlier months
                            // enter the result first; this matters for the duplicate-key handling
                            // at the end of the row loop.
                            List<int> lstMnthYr = lstPaySlipFilter.OrderBy(c => c.MnthYr).Select(x => x.MnthYr).Distinct().ToList();
                            foreach (int MnthYear in lstMnthYr)
                            {
                                // The salary month gives the date range used for loan balances; it
                                // is read once per month and shared by all grades.
                                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(MnthYear);
                                foreach (var ColumnMast_Grade in dicColumnMast_Grade)
                                {
                                    #region Create FilterAndFields
                                    List<PageField> objPageFields = null;
                                    // Both branches add the same grade column fields to the macro
                                    // fields.
                                    if ((objFilter != null && objFilter.ReportFilters.GetYearlyPayslip) || (objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData))
                                    {
                                        objPageFields = lstPageField.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "", "")).ToList();
                                    }
                                    else
                                    {
                                        objPageFields = lstPageField.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "", "")).ToList();
                                    }

                                    // The query is limited to the employees who hold this grade in
                                    // the range.
                                    List<int> lstEmpCodes = lstEmpGrade.Where(x => x.GradeId == Convert.ToInt32(ColumnMast_Grade.Key)).Select(x => x.emp_code).ToList();

                                    // A yearly payslip keeps the whole range read earlier; other
                                    // slips narrow the range to the current month. frmMnth_year is
                                    // a method-level variable, so later steps, such as leave
                                    // balance, notes and status, see the narrowed value.
                                    if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                    {

                                    }
                                    else
                                    {
                                        frmMnth_year = MnthYear;
                                        toMnth_year = frmMnth_year;
                                    }

                                    objGetSalarySlip = new FilterAndFields();
                                    objGetSalarySlip.PageFieldList = objPageFields;
                                    // The first clause is true unless all three of the yearly,
                                    // supplementary and arrears flags are set. When a gross form
                                    // of any table is used, G-prefixed copies of the grade's
                                    // columns from Emppayhis are added, and the prefix is set so
                                    // gross figures are read from them.
                                    if ((!objFilter.ReportFilters.GetYearlyPayslip || !objFilter.ReportFilters.GetSupplementaryPayslipData || !objFilter.ReportFilters.GetArrearsPayslipData) && (blnAllEarningWithGross || blnAllEarningWithGrossCumu || blnMacroNormal || blnMacroGrossGrossIsCumu || blnMacroGross || blnMacroGrossNormalGrossIsCumu || blnMacroNormalCumu || blnMacroNormalGrossIsCumu))
                                    {
                                        strGrossAllowCol = "G";
                                        objGetSalarySlip.PageFieldList = objGetSalarySlip.PageFieldList.Concat(GetColumnMastFields2(ColumnMast_Grade.Value, false, "Emppayhis", "G")).ToList();
                                    }
                                    // Separately printed parts are taken out of the main query:
                                    // ArrearsPaidIn becomes ArrearsPaidIn and not
                                    // PrintArrearsSeparate. For example true with separate
                                    // printing gives false, true without it gives true, and false
                                    // stays false; Supplementary works the same way. Those parts
                                    // are fetched by their own queries below.
                                    objGetSalarySlip.ReportFilters = new ReportFilters
                                    {
                                        fromMnth_year = frmMnth_year,
                                        toMnth_year = toMnth_year,
                                        BaseOnMasterActual = blnActualMaster,
                                        BaseOnMasterLatest = !blnActualMaster,
                                        GetSupplementaryPayslipData = objFilter != null && objFilter.ReportFilters.GetSupplementaryPayslipData,
                                        GetArrearsPayslipData = objFilter != null && objFilter.ReportFilters.GetArrearsPayslipData,
                                        PayslipType = objFilter != null ? objFilter.ReportFilters.PayslipType : (byte)0,
                                        BatchId = objFilter != null ? objFilter.ReportFilters.BatchId : 0,
                                        GetYearlyPayslip = objFilter != null && objFilter.ReportFilters.GetYearlyPayslip,
                                        ArrearsPaidIn = objFilter != null ? (objFilter.ReportFilters.ArrearsPaidIn && objFilter.ReportFilters.PrintArrearsSeparate ? false : objFilter.ReportFilters.ArrearsPaidIn) : false,
                                        Supplementary = objFilter != null ? (objFilter.ReportFilters.Supplementary && objFilter.ReportFilters.PrintSupplementarySeparate ? false : objFilter.ReportFilters.Supplementary) : false,
                                        PrintSupplementarySeparate = objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate,
                                        PrintArrearsSeparate = objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate
                                    };
                                    // The employee codes are joined into an IN list, for example
                                    // 101,102,105, giving " AND empinfo.emp_code IN(101,102,105)".
                                    objGetSalarySlip.ExtraFilterCondition = new ExtraFilterCondition
                                    {
                                        FilterCondition = " AND empinfo.emp_code IN(" + String.Join(",", lstEmpCodes) + ")",
                                        lstFilterCondTables = null
                                    };
                                    // This writes into the caller's filter object, and
                                    // objGetSalarySlip.Filters then shares that same instance, so
                                    // the caller's EmployeeStatus stays "All" after the call.
                                    objFilter.Filters.EmployeeStatus = "All";
                                    objGetSalarySlip.Filters = objFilter.Filters;

                                    List<string> lstAmountAllow = null;
                                    if (blnMacroAmount)
                                    {
                                        // @@Last_Basic adds up new_basic and every column of this
                                        // grade attached as PTax; the list is rebuilt for each
                                        // grade because the columns differ.
                                        lstAmountAllow = ColumnMast_Grade.Value.Where(x => x.loan_part == SalaryColumn.AttachAs.PTax || x.col_code == "new_basic").Select(x => x.col_code).ToList();
                                    }

                                    // The main query; both loaders take the same arguments and may
                                    // write errMsg without throwing.
                                    DataTable dtSalarySlip = (isNewReport) ? GetSalarySlipData_ReportWriterNew(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg) : GetSalarySlipData_ReportWriter(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg);
                                    DataTable dtSalarySlipMaster = null;

                                    // The cumulative query runs once per month and grade when any
                                    // cumulative form is used. It temporarily changes the shared
                                    // filter and restores the three changed values right after, so
                                    // the later supplementary and arrears queries see the narrowed
                                    // range again.
                                    if ((!objFilter.ReportFilters.GetYearlyPayslip || !objFilter.ReportFilters.GetSupplementaryPayslipData || !objFilter.ReportFilters.GetArrearsPayslipData) && (blnAllEarningWithCumu || blnAllEarningWithGrossCumu || blnMacroGrossIsCumu || blnMacroGrossGrossIsCumu || blnMacroGrossNormalIsCumu || blnMacroGrossNormalGrossIsCumu || blnMacroNormalIsCumu || blnMacroNormalGrossIsCumu))
                                    {
                                        int OldfrmMnth_Year = objGetSalarySlip.ReportFilters.fromMnth_year;
                                        bool OldSupplementary = objGetSalarySlip.ReportFilters.Supplementary;
                                        bool OldArrearsPaidIn = objGetSalarySlip.ReportFilters.ArrearsPaidIn;

                                        // The start month moves back to month 4 of the year
                                        // CommonFunctions returns for pattern 0, so the cumulative
                                        // figures run from that month up to toMnth_year.
                                        int _startYear = CommonFunctions.GetYearAsPerYearPatternFromMnthYear(frmMnth_year, 0);
                                        objGetSalarySlip.ReportFilters.fromMnth_year = CommonFunctions.MonthYear(_startYear, (byte)4);
                                        // For cumulative totals the separately printed
                                        // supplementary and arrears amounts are included again,
                                        // since the main filter left them out.
                                        if (objFilter.ReportFilters.PrintSupplementarySeparate)
                                        {
                                            objGetSalarySlip.ReportFilters.Supplementary = true;
                                        }
                                        if (objFilter.ReportFilters.PrintArrearsSeparate)
                                        {
                                            objGetSalarySlip.ReportFilters.ArrearsPaidIn = true;
                                        }
                                        dtSalarySlipMaster = (isNewReport) ? GetSalarySlipData_ReportWriterNew(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg) : GetSalarySlipData_ReportWriter(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg);

                                        objGetSalarySlip.ReportFilters.fromMnth_year = OldfrmMnth_Year;
                                        objGetSalarySlip.ReportFilters.Supplementary = OldSupplementary;
                                        objGetSalarySlip.ReportFilters.ArrearsPaidIn = OldArrearsPaidIn;
                                    }

                                    DataTable dtSalarySlipSuppl = null;
                                    DataTable dtSalarySlipArrears = null;

                                    // Supplementary amounts are fetched on their own only when
                                    // they should print separately and the request is not itself a
                                    // supplementary or arrears slip. PayslipType 1 is used for
                                    // this query, and the flags are set back to false and 0
                                    // afterwards.
                                    if ((objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate && objFilter.ReportFilters.Supplementary && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                                    {
                                        objGetSalarySlip.ReportFilters.GetSupplementaryPayslipData = true;
                                        objGetSalarySlip.ReportFilters.PayslipType = 1;

                                        dtSalarySlipSuppl = (isNewReport) ? GetSalarySlipData_ReportWriterNew(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg) : GetSalarySlipData_ReportWriter(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg);

                                        objGetSalarySlip.ReportFilters.GetSupplementaryPayslipData = false;
                                        objGetSalarySlip.ReportFilters.PayslipType = 0;
                                    }

                                    // Same step for arrears paid in the month, with the same
                                    // temporary flag changes and reset.
                                    if ((objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate && objFilter.ReportFilters.ArrearsPaidIn && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                                    {
                                        objGetSalarySlip.ReportFilters.GetArrearsPayslipData = true;
                                        objGetSalarySlip.ReportFilters.PayslipType = 1;

                                        dtSalarySlipArrears = (isNewReport) ? GetSalarySlipData_ReportWriterNew(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg) : GetSalarySlipData_ReportWriter(objGetSalarySlip, objSpineUserIdentity, blnActualMaster, ref errMsg);

                                        objGetSalarySlip.ReportFilters.GetArrearsPayslipData = false;
                                        objGetSalarySlip.ReportFilters.PayslipType = 0;
                                    }


                                    // Leave balances are read per grade for the start month;
                                    // @@leave_ench encashment amounts only when that macro is
                                    // present.
                                    DataTable dtLeaveBalance = GetLeaveBalance(Convert.ToInt32(ColumnMast_Grade.Key), lstEmpCodes, frmMnth_year, objGetSalarySlip, objSpineUserIdentity);
                                    DataTable dtReimLeaveEnchashment = null;
                                    if (blnMacroLeaveAmountTab)
                                    {
                                        dtReimLeaveEnchashment = GetLeaveEncashment(Convert.ToInt32(ColumnMast_Grade.Key), lstEmpCodes, frmMnth_year, objSpineUserIdentity);
                                    }
                                    #endregion

                                    #region Calulate Salary and other Macro heading value
                                    if (dtSalarySlip != null)
                                    {
                                        // Each row is one employee for one month (or for the whole
                                        // range of a yearly slip) and becomes one entry in the
                                        // result unless a check below skips it.
                                        foreach (DataRow dr in dtSalarySlip.Rows)
                                        {
                                            DataRow drSalarySlipSuppl = null;
                                            DataRow drSalarySlipArrears = null;
                                            DataRow drSalarySlipMatster = null;


                                            // Masking keeps the last four characters and replaces
                                            // the rest with X. For example "1234567890" has 10
                                            // characters; its first 6 are replaced, giving
                                            // "XXXXXX7890". Values of four or fewer characters are
                                            // left as they are.
                                            if (blnMaskAadharAndPan)
                                            {
                                                if (dtSalarySlip.Columns.Contains("AadharNo_new"))
                                                {
                                                    int intNoofDigits = Convert.ToString(dr["AadharNo_new"]).Length;
                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["AadharNo_new"])) && intNoofDigits > 4)
                                                        dr["AadharNo_new"] = Convert.ToString(dr["AadharNo_new"]).Replace(Convert.ToString(dr["AadharNo_new"]).Substring(0, intNoofDigits - 4), new string('X', (intNoofDigits - 4)));
                                                }
                                                if (dtSalarySlip.Columns.Contains("empinfo_pan_no"))
                                                {
                                                    int intNoofDigits = Convert.ToString(dr["empinfo_pan_no"]).Length;
                                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["empinfo_pan_no"])) && intNoofDigits > 4)
                                                        dr["empinfo_pan_no"] = Convert.ToString(dr["empinfo_pan_no"]).Replace(Convert.ToString(dr["empinfo_pan_no"]).Substring(0, intNoofDigits - 4), new string('X', (intNoofDigits - 4)));
                                                }
                                            }

                                            // A non-empty sex code becomes Male for M, Female for
                                            // F and Other for any other code; an empty value stays
                                            // empty.
                                            if (dtSalarySlip.Columns.Contains("sex"))
                                            {
                                                if (Convert.ToString(dr["sex"]) != string.Empty)
                                                {
                                                    string strSex = Convert.ToString(dr["sex"]);
                                                    dr["sex"] = (strSex == "M" ? "Male" : strSex == "F" ? "Female" : "Other");
                                                }
                                            }

                                            // Text that is not numeric or an id of 0 falls back to
                                            // currency 1. The currency record is read for each row
                                            // because rows may carry different currencies.
                                            int CurrencyId = Convert.ToInt32(Val(Convert.ToString(dr["CurrencyId"])));

                                            CurrencyDB objCurrencyDB = null;
                                            if (genratePaySlipforHRMS)
                                            {
                                                objCurrencyDB = new CurrencyDB(mProvider, dbType);
                                            }
                                            else
                                            {
                                                objCurrencyDB = new CurrencyDB(mCompanyCode);
                                            }
                                            Currency objCurrency = null;
                                            if (CurrencyId > 0)
                                            {
                                                objCurrency = objCurrencyDB.GetItem(CurrencyId);
                                            }
                                            else
                                            {
                                                objCurrency = objCurrencyDB.GetItem(1);
                                            }

                                            // The key starts as the employee and the month: the
                                            // range start for a yearly slip, otherwise the value
                                            // of the PaidIn or mnth_year column chosen earlier.
                                            PaySlipFilter objPaySlipFilter = new PaySlipFilter();
                                            objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);
                                            if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                objPaySlipFilter.MnthYr = frmMnth_year;
                                            }
                                            else
                                            {
                                                objPaySlipFilter.MnthYr = Convert.ToInt32(dr[strArrearsSuffix]);
                                            }

                                            // A row is kept only if its Grade text matches,
                                            // ignoring case, the grade of the first column of the
                                            // grade being processed. This drops rows that the
                                            // employee filter brought in for another grade. Yearly
                                            // slips skip this check.
                                            bool blnPayslipToDisplay = (ColumnMast_Grade.Value?.Where(x => !string.IsNullOrEmpty(x.objGrade.grade))?.FirstOrDefault()?.objGrade?.grade.ToLower() == Convert.ToString(dr["Grade"]).ToLower()) ? true : false;
                                            if (!blnPayslipToDisplay)
                                            {
                                                if (objFilter.ReportFilters.GetYearlyPayslip)
                                                {
                                                    blnPayslipToDisplay = true;
                                                }
                                            }

                                            if (!blnPayslipToDisplay)
                                            {
                                                continue;
                                            }

                                            // For monthly slips a row also needs an attendance
                                            // record for that employee, month and grade, and a
                                            // request entry for the employee whose month equals
                                            // either the key month or the row's mnth_year.
                                            if (!objFilter.ReportFilters.GetYearlyPayslip && (!(isRecordExistInAtten(objPaySlipFilter.EmpCode, objPaySlipFilter.MnthYr, Convert.ToInt32(ColumnMast_Grade.Key), objGetSalarySlip.ReportFilters)
                                                  && lstPaySlipFilter.Any(x => x.EmpCode == objPaySlipFilter.EmpCode && (x.MnthYr == objPaySlipFilter.MnthYr || x.MnthYr == Convert.ToInt32(dr["mnth_year"])))
                                                  )))
                                            {
                                                continue;
                                            }
                                            // A yearly slip keeps only the first row found for
                                            // each employee; later grades or months for that
                                            // employee are skipped.
                                            if (objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                if (objdicTemplateValue.Any(x => x.Key.EmpCode == objPaySlipFilter.EmpCode))
                                                {
                                                    continue;
                                                }
                                            }

                                            // The first cumulative row with the same employee code
                                            // is used; with no match, the cumulative amounts read
                                            // as 0 through the null-conditional lookup.
                                            if (dtSalarySlipMaster != null)
                                            {
                                                drSalarySlipMatster = dtSalarySlipMaster.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                            }

                                            // Supplementary and arrears rows are matched by
                                            // employee code only when they print separately;
                                            // otherwise they stay null and add nothing.
                                            if (objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate)
                                            {
                                                if (dtSalarySlipSuppl != null)
                                                {
                                                    drSalarySlipSuppl = dtSalarySlipSuppl.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                                }
                                            }


                                            if (objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate)
                                            {
                                                if (dtSalarySlipArrears != null)
                                                {
                                                    drSalarySlipArrears = dtSalarySlipArrears.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPaySlipFilter.EmpCode).FirstOrDefault();
                                                }
                                            }


                                            List<MacroTemplate> lstTemplateValue = new List<MacroTemplate>();
                                            #region PayslipMacroMaster

                                            // Each normal macro is read by alias when it has one,
                                            // or else by field name. @@basic, and any salary
                                            // column when a part prints separately, is the sum of
                                            // the main, supplementary and arrears rows. For
                                            // example 20000 main plus 1500 arrears shows 21500.
                                            foreach (MacroMaster objNormalMacroMaster in lstNormalMacroMaster)
                                            {
                                                if (!string.IsNullOrEmpty(objNormalMacroMaster.FieldAlias))
                                                {
                                                    if (objNormalMacroMaster.MacroName.ToLower() == "@@basic")
                                                    {
                                                        Double totalBasic = Convert.ToDouble(dr[objNormalMacroMaster.FieldAlias]);
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            totalBasic += Convert.ToDouble(drSalarySlipSuppl[objNormalMacroMaster.FieldAlias]);
                                                        }
                                                        if (drSalarySlipArrears != null)
                                                        {
                                                            totalBasic += Convert.ToDouble(drSalarySlipArrears[objNormalMacroMaster.FieldAlias]);
                                                        }
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objNormalMacroMaster.MacroName,
                                                            MacroValue = formatData(totalBasic, objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133)
                                                        });
                                                    }
                                                    else
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objNormalMacroMaster.MacroName,
                                                            MacroValue = formatData((dr[objNormalMacroMaster.FieldAlias]), objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133)
                                                        });
                                                    }
                                                }
                                                else
                                                {
                                                    // The bank id on the row is matched against the bank
                                                    // list by its numeric value; with no match the value
                                                    // is null.
                                                    if (objNormalMacroMaster.MacroName == "@@EmpBank_Primary")
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objNormalMacroMaster.MacroName,
                                                            MacroValue = lstBank?.Where(x => x.Bankid == Val(Convert.ToString(dr[objNormalMacroMaster.FieldName])))?.FirstOrDefault()?.BankName
                                                        });
                                                    }
                                                    else
                                                    {
                                                        if (objNormalMacroMaster.ColType.ToLower() == "salary" && (objFilter.ReportFilters.PrintArrearsSeparate || objFilter.ReportFilters.PrintSupplementarySeparate))
                                                        {
                                                            Double totalCommon = Convert.ToDouble(dr[objNormalMacroMaster.FieldName]);
                                                            if (drSalarySlipSuppl != null)
                                                            {
                                                                totalCommon += Convert.ToDouble(drSalarySlipSuppl[objNormalMacroMaster.FieldName]);
                                                            }
                                                            if (drSalarySlipArrears != null)
                                                            {
                                                                totalCommon += Convert.ToDouble(drSalarySlipArrears[objNormalMacroMaster.FieldName]);
                                                            }
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objNormalMacroMaster.MacroName,
                                                                MacroValue = formatData(totalCommon, objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133)
                                                            });
                                                        }
                                                        else if (objNormalMacroMaster.MacroName.ToLower() == "@@taxregime")
                                                        {
                                                            // The tax regime is shown only on monthly slips. The
                                                            // column name is built from the financial year of
                                                            // the row's month: a year given as "2023-2024"
                                                            // yields "23" and "24", so TaxRegime_2324 is read. A
                                                            // non-zero value shows the new regime, zero the old
                                                            // one; other slip types get an empty value.
                                                            if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData)
                                                            {
                                                                var finYear = CommonFunctions.GetFinancialYear(CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(dr["mnth_year"])));
                                                                strMacro_TaxRegime = "TaxRegime_" + finYear.Split('-')[0].Substring(2, (finYear.Split('-')[0].Length) - 2) + finYear.Split('-')[1].Substring(2, (finYear.Split('-')[0].Length) - 2);
                                                                lstTemplateValue.Add(new MacroTemplate
                                                                {
                                                                    MacroName = objNormalMacroMaster.MacroName,
                                                                    MacroValue = Convert.ToBoolean(Val(Convert.ToString(dr[strMacro_TaxRegime]))) ? "New Tax Regime" : "Old Tax Regime",
                                                                });
                                                            }
                                                            else
                                                            {
                                                                lstTemplateValue.Add(new MacroTemplate
                                                                {
                                                                    MacroName = objNormalMacroMaster.MacroName,
                                                                    MacroValue = "",
                                                                });
                                                            }

                                                        }
                                                        else
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objNormalMacroMaster.MacroName,
                                                                MacroValue = formatData((dr[objNormalMacroMaster.FieldName]), objNormalMacroMaster.FieldTypeId, objNormalMacroMaster.FieldName, true, 133)
                                                            });
                                                        }
                                                    }
                                                }
                                            }
                                            // DAYSSAL values are read from the column named by the
                                            // macro caption. @@ForMonth is the exception and is
                                            // read by its field, PaidIn or mnth_year.
                                            if (blnMacroDaysSal && lstMacroMasterDaysSal != null)
                                            {
                                                foreach (MacroMaster objMacroMaster in lstMacroMasterDaysSal)
                                                {
                                                    if (objMacroMaster.MacroName.ToUpper() == "@@FORMONTH")
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objMacroMaster.MacroName,
                                                            MacroValue = formatData(Val(Convert.ToString(dr[objMacroMaster.FieldName])), objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133)
                                                        });
                                                    }
                                                    else if (objMacroMaster.MacroName == "@@DaysPaid" || objMacroMaster.MacroName == "@@DaysPresent")
                                                    {
                                                        // Days paid and present are shown as text, joined
                                                        // with the supplementary figure when one exists, for
                                                        // example "20 + 2".
                                                        var daysPaid = formatData(dr[objMacroMaster.FieldCaption], objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133);
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            daysPaid += " + " + formatData(drSalarySlipSuppl[objMacroMaster.FieldCaption], objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133);
                                                        }
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objMacroMaster.MacroName,
                                                            MacroValue = daysPaid
                                                        });
                                                    }
                                                    else if (Convert.ToString(objMacroMaster.FieldCaption ?? "").ToUpper().Trim() == "PRIVILEGE LEAVE")
                                                    {
                                                        var daysPaid = formatData(Val(Convert.ToString(dr[objMacroMaster.FieldCaption])), objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133);
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            daysPaid += " + " + formatData(Val(Convert.ToString(drSalarySlipSuppl[objMacroMaster.FieldCaption])), objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133);
                                                        }
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objMacroMaster.MacroName,
                                                            MacroValue = daysPaid
                                                        });
                                                    }
                                                    else
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objMacroMaster.MacroName,
                                                            MacroValue = formatData(Val(Convert.ToString(dr[objMacroMaster.FieldCaption])), objMacroMaster.FieldTypeId, objMacroMaster.FieldName, true, 133)
                                                        });
                                                    }
                                                }
                                            }
                                            // For a yearly slip, @@ForMonth becomes a month range
                                            // such as "Apr to Mar" built from the short month
                                            // names of the range ends, or a single month name when
                                            // both ends are the same month.
                                            if (lstTemplateValue != null && lstTemplateValue.Count > 0)
                                            {
                                                if (objFilter != null && objFilter.ReportFilters.GetYearlyPayslip)
                                                {
                                                    if (frmMnth_year != toMnth_year)
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = "@@ForMonth",
                                                            MacroValue = CommonFunctions.GetMonthYearName(frmMnth_year, "MMM") + " to " + CommonFunctions.GetMonthYearName(toMnth_year, "MMM")
                                                        });
                                                    }
                                                    else
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = "@@ForMonth",
                                                            MacroValue = (CommonFunctions.GetMonthYearName(frmMnth_year, "MMM") ?? "")
                                                        });
                                                    }
                                                }
                                            }
                                            // Balance macros take the raw column value from the
                                            // employee's leave-balance row; an employee with no
                                            // such row gets no balance macros at all.
                                            if (dtLeaveBalance != null && lstBalMacroMaster != null)
                                            {
                                                DataRow drLeaveBalance = dtLeaveBalance.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                                if (drLeaveBalance != null)
                                                {
                                                    foreach (MacroMaster objMacroMaster in lstBalMacroMaster)
                                                    {
                                                        lstTemplateValue.Add(new MacroTemplate { MacroName = objMacroMaster.MacroName, MacroValue = drLeaveBalance[objMacroMaster.FieldName] });
                                                    }
                                                }
                                            }
                                            List<SalaryAmount> lstAllow = new List<SalaryAmount>();

                                            SalaryHeading objSalaryAllow = null;

                                            bool blnAdd = false;
                                            // Earnings are gathered when an earnings table is
                                            // shown, and also when net pay sits in the deduction
                                            // or variables table, because the net pay block needs
                                            // both earnings and deductions.
                                            if (blnNormal || blnMacroNormal || blnMacroGrossIsCumu || blnMacroGrossGrossIsCumu || blnNetPayInDed || blnNetPayInVar)
                                            {
                                                // Earning heads are the requested fields named a
                                                // followed by digits, such as a1 or A12, plus
                                                // new_basic, leaving out fields tagged COL_MAST. A
                                                // name such as a1x does not match.
                                                List<string> lstMacroNormal = objPageFields.Where(x => (Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$") || x.FieldName == "new_basic") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).Distinct().ToList();
                                                objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", NormalHead = "Amount", SalaryCols = 2 };
                                                foreach (string allowance in lstMacroNormal)
                                                {
                                                    blnAdd = false;
                                                    // A head with a non-zero amount is listed with its
                                                    // normal, gross and cumulative figures. A zero head
                                                    // is listed only if its cumulative figure is
                                                    // non-zero, so a head paid earlier in the year still
                                                    // shows. new_basic also feeds @@new_basic, which is
                                                    // empty when the amount is zero.
                                                    if (Val(Convert.ToString(dr[allowance])) != 0)
                                                    {
                                                        lstAllow.Add(new SalaryAmount { Col_Code = allowance, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[allowance])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + allowance])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[allowance])) });
                                                        if (allowance == "new_basic")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = "@@new_basic",
                                                                MacroValue = formatData((Val(Convert.ToString(dr[allowance]))), 10, allowance, true, 133)
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (allowance == "new_basic")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = "@@new_basic",
                                                                MacroValue = ""
                                                            });
                                                        }
                                                        blnAdd = true;
                                                    }
                                                    // Separately printed arrears and supplementary
                                                    // amounts become extra lines with the suffix on the
                                                    // name and only a normal amount. Here arrears lines
                                                    // come before supplementary lines.
                                                    if (objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate)
                                                    {
                                                        if (drSalarySlipArrears != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipArrears[allowance])) != 0)
                                                            {
                                                                lstAllow.Add(new SalaryAmount { Col_Code = allowance, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + strArrearsSuffix2, NormalAmount = Val(Convert.ToString(drSalarySlipArrears[allowance])) });
                                                            }
                                                        }
                                                    }
                                                    if (objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate)
                                                    {
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipSuppl[allowance])) != 0)
                                                            {
                                                                lstAllow.Add(new SalaryAmount { Col_Code = allowance, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == allowance).FirstOrDefault().col_name + " " + strSupplementarySuffix, NormalAmount = Val(Convert.ToString(drSalarySlipSuppl[allowance])) });
                                                            }
                                                        }
                                                    }
                                                    if (blnAdd)
                                                    {
                                                        if (Val(Convert.ToString(drSalarySlipMatster?[allowance])) != 0)
                                                        {
                                                            lstAllow.Add(new SalaryAmount { Col_Code = allowance, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == allowance).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[allowance])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + allowance])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[allowance])) });
                                                        }
                                                    }
                                                }
                                            }
                                            List<SalaryAmount> lstDeduction = new List<SalaryAmount>();

                                            SalaryHeading objSalaryDeduction = null;

                                            // Deductions are gathered for a deduction table, or
                                            // when net pay sits in the earnings or variables
                                            // table.
                                            if (blnGross || blnMacroGross || blnMacroGrossNormalIsCumu || blnMacroGrossNormalGrossIsCumu || blnNetPayInAllow || blnNetPayInVar)
                                            {
                                                // Deduction heads are requested fields named d
                                                // followed by digits, excluding COL_MAST fields; the
                                                // same zero and cumulative rule as for earnings
                                                // applies.
                                                List<string> lstMacroGross = objPageFields.Where(x => Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                                objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", SalaryCols = 2 };

                                                foreach (string deduction in lstMacroGross)
                                                {
                                                    blnAdd = false;
                                                    if (Val(Convert.ToString(dr[deduction])) != 0)
                                                    {
                                                        lstDeduction.Add(new SalaryAmount { Col_Code = deduction, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[deduction])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + deduction])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[deduction])) });
                                                    }
                                                    else
                                                    {
                                                        blnAdd = true;
                                                    }
                                                    // For deductions the supplementary line comes before
                                                    // the arrears line, the reverse of the earnings and
                                                    // variables order.
                                                    if (objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate)
                                                    {
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipSuppl[deduction])) != 0)
                                                            {
                                                                lstDeduction.Add(new SalaryAmount { Col_Code = deduction, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + strSupplementarySuffix, NormalAmount = Val(Convert.ToString(drSalarySlipSuppl[deduction])) });
                                                            }
                                                        }
                                                    }
                                                    if (objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate)
                                                    {
                                                        if (drSalarySlipArrears != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipArrears[deduction])) != 0)
                                                            {
                                                                lstDeduction.Add(new SalaryAmount { Col_Code = deduction, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == deduction).FirstOrDefault().col_name + " " + strArrearsSuffix2, NormalAmount = Val(Convert.ToString(drSalarySlipArrears[deduction])) });
                                                            }
                                                        }
                                                    }
                                                    if (blnAdd)
                                                    {
                                                        if (Val(Convert.ToString(drSalarySlipMatster?[deduction])) != 0)
                                                        {
                                                            lstDeduction.Add(new SalaryAmount { Col_Code = deduction, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == deduction).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[deduction])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + deduction])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[deduction])) });
                                                        }
                                                    }
                                                }
                                            }

                                            List<SalaryAmount> lstVariable = new List<SalaryAmount>();

                                            SalaryHeading objSalaryVariable = null;

                                            // Variables are gathered only for a variables table;
                                            // net pay never needs them.
                                            if (blnNormalCumu || blnMacroNormalCumu || blnMacroNormalIsCumu || blnMacroNormalGrossIsCumu)
                                            {
                                                // Variable heads are requested fields named v
                                                // followed by digits, excluding COL_MAST fields.
                                                List<string> lstMacroNormalCumu = objPageFields.Where(x => Regex.IsMatch(x.FieldName, "^[vV]{1}\\d+$") && x.RefTabName != "COL_MAST").Select(x => x.FieldName).ToList();
                                                objSalaryVariable = new SalaryHeading { Col_Head = "Variables", NormalHead = "Amount", SalaryCols = 2 };
                                                foreach (string variable in lstMacroNormalCumu)
                                                {
                                                    blnAdd = false;
                                                    if (Val(Convert.ToString(dr[variable])) != 0)
                                                    {
                                                        lstVariable.Add(new SalaryAmount { Col_Code = variable, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[variable])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + variable])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[variable])) });
                                                    }
                                                    else
                                                    {
                                                        blnAdd = true;
                                                    }
                                                    if (objFilter != null && objFilter.ReportFilters.PrintArrearsSeparate)
                                                    {
                                                        if (drSalarySlipArrears != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipArrears[variable])) != 0)
                                                            {
                                                                lstVariable.Add(new SalaryAmount { Col_Code = variable, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + strArrearsSuffix2, NormalAmount = Val(Convert.ToString(drSalarySlipArrears[variable])) });
                                                            }
                                                        }
                                                    }
                                                    if (objFilter != null && objFilter.ReportFilters.PrintSupplementarySeparate)
                                                    {
                                                        if (drSalarySlipSuppl != null)
                                                        {
                                                            if (Val(Convert.ToString(drSalarySlipSuppl[variable])) != 0)
                                                            {
                                                                lstVariable.Add(new SalaryAmount { Col_Code = variable, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == variable).FirstOrDefault().col_name + " " + strSupplementarySuffix, NormalAmount = Val(Convert.ToString(drSalarySlipSuppl[variable])) });
                                                            }
                                                        }
                                                    }
                                                    if (blnAdd)
                                                    {
                                                        if (Val(Convert.ToString(drSalarySlipMatster?[variable])) != 0)
                                                        {
                                                            lstVariable.Add(new SalaryAmount { Col_Code = variable, Col_name = dicColumnMast_Grade[ColumnMast_Grade.Key].Where(x => x.col_code == variable).FirstOrDefault().col_name, NormalAmount = Val(Convert.ToString(dr[variable])), GrossAmount = Val(Convert.ToString(dr[strGrossAllowCol + variable])), CumuAmount = Val(Convert.ToString(drSalarySlipMatster?[variable])) });
                                                        }
                                                    }
                                                }
                                            }
                                            // Simple macros have no table or field, so each is
                                            // computed here from other row columns, the notes or
                                            // the currency record.
                                            if (lstSimpleMacroMaster != null)
                                            {
                                                foreach (MacroMaster objMacroMaster in lstSimpleMacroMaster)
                                                {
                                                    if (Convert.ToString(objMacroMaster.MacroName ?? "").Trim() == "@@short_notice")
                                                    {
                                                        // Remaining notice is the notice period minus the
                                                        // day count GetDaysDiff returns between the
                                                        // resignation and offer dates, never below zero. For
                                                        // example 90 and 60 give 30, while 90 and 100 give
                                                        // 0. Without both dates, or with no positive notice
                                                        // period, the plain notice period is shown.
                                                        if (dr["do_resignOffer"] != DBNull.Value && dr["do_resign"] != DBNull.Value && Val(Convert.ToString(dr["NoticePeriod"])) > 0)
                                                        {
                                                            Double _dblNp = Val(Convert.ToString(dr["NoticePeriod"])) - CommonFunctions.GetDaysDiff(Convert.ToDateTime(dr["do_resign"]), Convert.ToDateTime(dr["do_resignOffer"]), true);
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = _dblNp < 0 ? 0 : _dblNp
                                                            });
                                                        }
                                                        else
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = Val(Convert.ToString(dr["NoticePeriod"]))
                                                            });
                                                        }
                                                    }
                                                    else if (Convert.ToString(objMacroMaster.MacroName ?? "").ToLower().Trim() == "@@note")
                                                    {
                                                        // The note for the employee and start month is used,
                                                        // or null when none exists. For yearly or
                                                        // final-settlement slips no @@note value is added at
                                                        // all.
                                                        if (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetFinalSettlementData && lstNotes != null)
                                                        {
                                                            string aa = lstNotes.Where(x => x.emp_code == Convert.ToInt32(dr["emp_code"]) && x.mnth_year == frmMnth_year).Select(x => x.Notes).FirstOrDefault();
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = aa
                                                            });
                                                        }
                                                    }
                                                    else if (Convert.ToString(objMacroMaster.MacroName ?? "").ToLower().Trim() == "@@estatus")
                                                    {
                                                        // Status is Left if the left date falls in the start
                                                        // month, else Resign if the resignation date does. A
                                                        // freeze flag of "Y" overrides both, and with none
                                                        // of these the status is Active.
                                                        string estatus = string.Empty;
                                                        if (Convert.ToString(dr["do_left"]).Trim() != string.Empty)
                                                        {
                                                            if (CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_left"])) == frmMnth_year)
                                                            {
                                                                estatus = "Left";
                                                            }
                                                        }
                                                        if (Convert.ToString(dr["do_resign"]).Trim() != string.Empty && estatus == string.Empty)
                                                        {
                                                            if (CommonFunctions.MonthYear(Convert.ToDateTime(dr["do_resign"])) == frmMnth_year)
                                                            {
                                                                estatus = "Resign";
                                                            }
                                                        }
                                                        if (Convert.ToString(dr["freeze"]) == "Y")
                                                        {
                                                            estatus = "Freeze";
                                                        }

                                                        if (estatus == string.Empty)
                                                        {
                                                            estatus = "Active";
                                                        }
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = objMacroMaster.MacroName,
                                                            MacroValue = estatus
                                                        });
                                                    }
                                                    else
                                                    {
                                                        if (!SpineDBHelper.SpinePayFilters.International_version && !SpineDBHelper.SpinePayFilters.UAE_Version)
                                                        {
                                                            // The ESIC number joins the non-empty parts with
                                                            // "-". For example an empty prefix with parts 12 and
                                                            // 345 gives "-12-345", and stripping the leading
                                                            // dash gives "12-345". The value stays empty when
                                                            // the employee part is blank. continue skips the
                                                            // date and currency checks for this macro.
                                                            if (Convert.ToString(objMacroMaster.MacroName ?? "").ToLower().Trim() == "@@disp_esic_no")
                                                            {
                                                                string strESICNos = (Convert.ToString(dr["esic_prefix"]) == "" ? "" : Convert.ToString(dr["esic_prefix"])) +
                                                                                    (Convert.ToString(dr["esic_compcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_compcode"])) +
                                                                                    (Convert.ToString(dr["esic_subcode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_subcode"])) +
                                                                                    (Convert.ToString(dr["esic_genevacode"]) == "" ? "" : "-" + Convert.ToString(dr["esic_genevacode"])) +
                                                                                    (Convert.ToString(dr["esic_empcode_t"]) == "" ? "" : "-" + Convert.ToString(dr["esic_empcode_t"]));
                                                                if (strESICNos.StartsWith("-"))
                                                                {
                                                                    strESICNos = strESICNos.Remove(0, 1);
                                                                }
                                                                if (Convert.ToString(dr["esic_empcode_t"]).Trim() != string.Empty)
                                                                {
                                                                    lstTemplateValue.Add(new MacroTemplate
                                                                    {
                                                                        MacroName = objMacroMaster.MacroName,
                                                                        MacroValue = strESICNos
                                                                    });
                                                                }
                                                                else
                                                                {
                                                                    lstTemplateValue.Add(new MacroTemplate
                                                                    {
                                                                        MacroName = objMacroMaster.MacroName,
                                                                        MacroValue = string.Empty
                                                                    });
                                                                }
                                                                continue;
                                                            }
                                                            else if (Convert.ToString(objMacroMaster.MacroName ?? "").ToLower().Trim() == "@@disp_pf_no")
                                                            {
                                                                // The PF number is built the same way with "/"
                                                                // between parts, for example "AB/123/45", and stays
                                                                // empty when the employee part is blank.
                                                                string strPFNos = (Convert.ToString(dr["pf_prefix"]) == "" ? "" : Convert.ToString(dr["pf_prefix"])) +
                                                                                    (Convert.ToString(dr["pf_compcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_compcode"])) +
                                                                                    (Convert.ToString(dr["pf_empcode"]) == "" ? "" : "/" + Convert.ToString(dr["pf_empcode"]));
                                                                if (strPFNos.StartsWith("/"))
                                                                {
                                                                    strPFNos = strPFNos.Remove(0, 1);
                                                                }
                                                                if (Convert.ToString(dr["pf_empcode"]).Trim() != string.Empty)
                                                                {
                                                                    lstTemplateValue.Add(new MacroTemplate
                                                                    {
                                                                        MacroName = objMacroMaster.MacroName,
                                                                        MacroValue = strPFNos
                                                                    });
                                                                }
                                                                else
                                                                {
                                                                    lstTemplateValue.Add(new MacroTemplate
                                                                    {
                                                                        MacroName = objMacroMaster.MacroName,
                                                                        MacroValue = string.Empty
                                                                    });
                                                                }
                                                                continue;
                                                            }
                                                        }
                                                        // Today's date is formatted with the class's
                                                        // datefrmt member. The checks below are separate
                                                        // ifs, but a macro name can match only one of them.
                                                        if (objMacroMaster.MacroName.ToLower() == "@@todaydate")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = CommonFunctions.FormatDate(DateTime.Now, datefrmt)
                                                            });
                                                        }

                                                        // Currency names and id come from the currency
                                                        // record found for this row; empty names become
                                                        // empty strings.
                                                        if (objMacroMaster.MacroName.ToLower() == "@@currencyunitname")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = (!string.IsNullOrEmpty(objCurrency.RupeeUnitName) ? objCurrency.RupeeUnitName : "")
                                                            });
                                                        }

                                                        if (objMacroMaster.MacroName.ToLower() == "@@currencydeciamlunitname")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = (!string.IsNullOrEmpty(objCurrency.PaisaUnitName) ? objCurrency.PaisaUnitName : "")
                                                            });
                                                        }
                                                        if (objMacroMaster.MacroName.ToLower() == "@@currencyid")
                                                        {
                                                            lstTemplateValue.Add(new MacroTemplate
                                                            {
                                                                MacroName = objMacroMaster.MacroName,
                                                                MacroValue = objCurrency.CurrencyId
                                                            });
                                                        }
                                                    }
                                                }
                                            }
                                            // Encashment is the sum of the ten leave encashment
                                            // columns of the employee's row, for example 1200 sick
                                            // plus 800 casual with the rest zero gives 2000.
                                            if (blnMacroLeaveAmountTab && dtReimLeaveEnchashment != null)
                                            {
                                                if (dtReimLeaveEnchashment.Rows.Count > 0)
                                                {
                                                    DataRow drEnc = dtReimLeaveEnchashment.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                                    if (drEnc != null)
                                                    {
                                                        Double dblAmt = (Val(Convert.ToString(drEnc["ench_sk_leave"])) + Val(Convert.ToString(drEnc["ench_cas_leave"])) + Val(Convert.ToString(drEnc["ench_priv_leave"])) + Val(Convert.ToString(drEnc["ench_compen_leave"])) + Val(Convert.ToString(drEnc["ench_Oth_leave"])) + Val(Convert.ToString(drEnc["ench_L1_leave"])) + Val(Convert.ToString(drEnc["ench_L2_leave"])) + Val(Convert.ToString(drEnc["ench_L3_leave"])) + Val(Convert.ToString(drEnc["ench_L4_leave"])) + Val(Convert.ToString(drEnc["ench_L5_leave"])));
                                                        lstTemplateValue.Add(new MacroTemplate
                                                        {
                                                            MacroName = "@@Leave_Ench",
                                                            MacroValue = dblAmt
                                                        });
                                                    }
                                                }
                                            }
                                            // For example new_basic 12500 plus a PTax column of
                                            // 1500 gives "14000.00"; the total goes through Val
                                            // again before formatting.
                                            if (blnMacroAmount && lstAmountAllow != null)
                                            {
                                                Double dblLastBasic = 0;
                                                foreach (string strCode in lstAmountAllow)
                                                {
                                                    dblLastBasic += Val(Convert.ToString(dr[strCode]));
                                                }
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@Last_Basic",
                                                    MacroValue = string.Format((Val(Convert.ToString(dblLastBasic)) > 0 ? "{0:0.00}" : "{0:.}"), Val(Convert.ToString(dblLastBasic)))
                                                });
                                            }
                                            // Service runs from today, unless a resignation date
                                            // earlier than today exists, back to the joining date.
                                            if (blnMacroService)
                                            {
                                                DateTime dtFrom = new DateTime();

                                                if (dr["do_resign"] == DBNull.Value || Convert.ToDateTime(dr["do_resign"]) >= DateTime.Today)
                                                {
                                                    dtFrom = DateTime.Today;
                                                }
                                                else
                                                {
                                                    dtFrom = Convert.ToDateTime(dr["do_resign"]);
                                                }

                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@service_months",
                                                    MacroValue = CommonFunctions.CalculateServiceMonth(dtFrom, Convert.ToDateTime(dr["do_join"]))
                                                });
                                            }
                                            // Only one combined table is built, with the first
                                            // matching form winning. Each form rebuilds the
                                            // headings with the Gross and Cumulative titles it
                                            // needs, and SalaryCols rises from 2 to 3 or 4.
                                            // Without a combined form, separate tables are built
                                            // below.
                                            if (blnAllEarning)
                                            {
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@AllEarnings",
                                                    MacroValue = TableBuilderAll(lstAllow, objSalaryAllow,
                                           lstDeduction, objSalaryDeduction,
                                           lstVariable, objSalaryVariable,
                                           objCurrency, intRoundNetSalary)
                                                });
                                            }
                                            else if (blnAllEarningWithGross)
                                            {
                                                objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                                objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                                objSalaryVariable = new SalaryHeading { Col_Head = "Variables", NormalHead = "Amount", GrossHead = "Gross", SalaryCols = 3 };
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@AllEarningsWithGross",
                                                    MacroValue = TableBuilderAll(lstAllow, objSalaryAllow,
                                           lstDeduction, objSalaryDeduction,
                                           lstVariable, objSalaryVariable,
                                           objCurrency, intRoundNetSalary)
                                                });
                                            }
                                            else if (blnAllEarningWithCumu)
                                            {
                                                objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                objSalaryVariable = new SalaryHeading { Col_Head = "Variables", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@AllEarningsWithCumu",
                                                    MacroValue = TableBuilderAll(lstAllow, objSalaryAllow,
                                           lstDeduction, objSalaryDeduction,
                                           lstVariable, objSalaryVariable,
                                           objCurrency, intRoundNetSalary)
                                                });
                                            }
                                            else if (blnAllEarningWithGrossCumu)
                                            {
                                                objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };
                                                objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };
                                                objSalaryVariable = new SalaryHeading { Col_Head = "Variables", NormalHead = "Amount", GrossHead = "Gross", CumuHead = "Cumulative", SalaryCols = 4 };
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@AllEarningsWithGross_Cumu",
                                                    MacroValue = TableBuilderAll(lstAllow, objSalaryAllow,
                                           lstDeduction, objSalaryDeduction,
                                           lstVariable, objSalaryVariable,
                                           objCurrency, intRoundNetSalary)
                                                });
                                            }
                                            else
                                            {
                                                // The net pay block is built once per row from
                                                // earnings and deductions and handed to every
                                                // separate table; the blnNetPayIn flag passed along
                                                // decides which one shows it.
                                                string strNetPayTable = TableBuilderSingleNetPay(lstAllow, lstDeduction, objCurrency, intRoundNetSalary);

                                                if (blnNormal)
                                                {
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Allowtab", MacroValue = TableBuilderSingle(lstAllow, objSalaryAllow, strNetPayTable, blnNetPayInAllow) });
                                                }
                                                if (blnGross)
                                                {
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Dedtab", MacroValue = TableBuilderSingle(lstDeduction, objSalaryDeduction, strNetPayTable, blnNetPayInDed) });
                                                }
                                                if (blnNormalCumu)
                                                {
                                                    // The variables tables are the only ones called with
                                                    // the extra false argument.
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Vartab", MacroValue = TableBuilderSingle(lstVariable, objSalaryVariable, strNetPayTable, blnNetPayInVar, false) });
                                                }
                                                // Gross and cumulative forms replace the heading
                                                // objects before each call, so a later form never
                                                // inherits an earlier form's titles.
                                                if (blnMacroNormal)
                                                {
                                                    objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Allowtabwithgross", MacroValue = TableBuilderSingle(lstAllow, objSalaryAllow, strNetPayTable, blnNetPayInAllow) });
                                                }
                                                if (blnMacroGross)
                                                {
                                                    objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Dedtabwithgross", MacroValue = TableBuilderSingle(lstDeduction, objSalaryDeduction, strNetPayTable, blnNetPayInDed) });
                                                }
                                                if (blnMacroNormalCumu)
                                                {
                                                    objSalaryVariable = new SalaryHeading { Col_Head = "Variables", GrossHead = "Gross", NormalHead = "Amount", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@Vartabwithgross", MacroValue = TableBuilderSingle(lstVariable, objSalaryVariable, strNetPayTable, blnNetPayInVar, false) });
                                                }

                                                if (blnMacroGrossIsCumu)
                                                {
                                                    objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@AllowtabwithCumu", MacroValue = TableBuilderSingle(lstAllow, objSalaryAllow, strNetPayTable, blnNetPayInAllow) });
                                                }
                                                if (blnMacroGrossNormalIsCumu)
                                                {
                                                    objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@DedtabwithCumu", MacroValue = TableBuilderSingle(lstDeduction, objSalaryDeduction, strNetPayTable, blnNetPayInDed) });
                                                }
                                                if (blnMacroNormalIsCumu)
                                                {
                                                    objSalaryVariable = new SalaryHeading { Col_Head = "Variables", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 3 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@VartabwithCumu", MacroValue = TableBuilderSingle(lstVariable, objSalaryVariable, strNetPayTable, blnNetPayInVar, false) });
                                                }

                                                if (blnMacroGrossGrossIsCumu)
                                                {
                                                    objSalaryAllow = new SalaryHeading { Col_Head = "Earnings", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@AllowtabwithGross_Cumu", MacroValue = TableBuilderSingle(lstAllow, objSalaryAllow, strNetPayTable, blnNetPayInAllow) });
                                                }
                                                if (blnMacroGrossNormalGrossIsCumu)
                                                {
                                                    objSalaryDeduction = new SalaryHeading { Col_Head = "Deductions & Recoveries", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@DedtabwithGross_Cumu", MacroValue = TableBuilderSingle(lstDeduction, objSalaryDeduction, strNetPayTable, blnNetPayInDed) });
                                                }
                                                if (blnMacroNormalGrossIsCumu)
                                                {
                                                    objSalaryVariable = new SalaryHeading { Col_Head = "Variables", GrossHead = "Gross", NormalHead = "Amount", CumuHead = "Cumulative", SalaryCols = 4 };
                                                    lstTemplateValue.Add(new MacroTemplate { MacroName = "@@VartabwithGross_Cumu", MacroValue = TableBuilderSingle(lstVariable, objSalaryVariable, strNetPayTable, blnNetPayInVar, false) });
                                                }

                                            }

                                            LoanDetails objSalaryLoanDetails = null;
                                            List<LoanDetails> lstLoanDetails = new List<LoanDetails>();

                                            // Loan balances are read for each row within the
                                            // salary month's date range. Result columns are taken
                                            // by position: loan number, balance, loan name, then
                                            // interest.
                                            if (blnMacroLoan)
                                            {
                                                objSalaryLoanDetails = new LoanDetails { LoanNo = "Loan No", LoanName = "Loan Name", Amount = "Balance Amount", Int = "Recovered Interest" };
                                                LoanTransactionDB objLoanTransactionDB = null;
                                                if (genratePaySlipforHRMS)
                                                {
                                                    objLoanTransactionDB = new LoanTransactionDB(mProvider, objSpineUserIdentity, dbType);
                                                }
                                                else
                                                {
                                                    objLoanTransactionDB = new LoanTransactionDB(mCompanyCode, objSpineUserIdentity);
                                                }
                                                DataTable dtLoanBalance = objLoanTransactionDB.GetLoanBalanceDetails(Convert.ToInt32(dr["emp_code"]), objSalaryMonth.DtFrom1, objSalaryMonth.DtTo1);
                                                if (dtLoanBalance != null && dtLoanBalance.Rows.Count > 0)
                                                {
                                                    foreach (DataRow row in dtLoanBalance.Rows)
                                                    {
                                                        lstLoanDetails.Add(new LoanDetails { LoanNo = row[0].ToString(), LoanName = row[2].ToString(), BalAmount = Convert.ToDouble(row[1]), BalInt = Convert.ToDouble(row[3]) });
                                                    }
                                                }
                                                // With no loans the macro is still added with an
                                                // empty value, so a template placeholder is cleared
                                                // rather than left behind.
                                                if (lstLoanDetails.Count > 0)
                                                {
                                                    lstTemplateValue.Add(new MacroTemplate
                                                    {
                                                        MacroName = "@@LoanDetailsTab",
                                                        MacroValue = LoanDetailsTabBuilder(objSalaryLoanDetails, lstLoanDetails)
                                                    });
                                                }
                                                else
                                                {
                                                    lstTemplateValue.Add(new MacroTemplate
                                                    {
                                                        MacroName = "@@LoanDetailsTab",
                                                        MacroValue = string.Empty
                                                    });
                                                }
                                            }

                                            // Reimbursement details appear on monthly slips only,
                                            // and only for grades recorded with reimbursement
                                            // heads. The builder gets the employee's
                                            // reimbursements for the key month together with the
                                            // whole result table.
                                            if (blnMacroReim && (!objFilter.ReportFilters.GetYearlyPayslip && !objFilter.ReportFilters.GetSupplementaryPayslipData && !objFilter.ReportFilters.GetArrearsPayslipData))
                                            {
                                                if (lstReimGrades.Contains(ColumnMast_Grade.Key))
                                                {
                                                    if (genratePaySlipforHRMS)
                                                    {
                                                        objReimbursementMasterDB = new ReimbursementMasterDB(mProvider, objSpineUserIdentity, dbType);
                                                    }
                                                    else
                                                    {
                                                        objReimbursementMasterDB = new ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                                                    }
                                                    List<ReimbursementMaster> lstReimbursement = objReimbursementMasterDB.GetList(0, null, objPaySlipFilter.EmpCode, null, objPaySlipFilter.MnthYr, 0, 0, "", false);

                                                    lstTemplateValue.Add(new MacroTemplate
                                                    {
                                                        MacroName = "@@ReimbursementDetail",
                                                        MacroValue = ReimbursementDetailBuilder(lstReimbursement, dtSalarySlip)
                                                    });
                                                }
                                            }

                                            // @@TaxProj is added with a null value only when the
                                            // caller's list has that exact spelling.
                                            if (lstMacro.Exists(a => a.MacroName == "@@TaxProj"))
                                            {
                                                lstTemplateValue.Add(new MacroTemplate
                                                {
                                                    MacroName = "@@TaxProj",
                                                    MacroValue = null
                                                });
                                            }

                                            // For monthly slips the key month is set to the
                                            // matching request entry. If that employee and month
                                            // is already a key, as when two rows map to the same
                                            // month, the request entry equal to the row's paidin
                                            // value is used. Either lookup needs a matching entry,
                                            // or it throws into the catch block.
                                            if (objFilter != null && !objFilter.ReportFilters.GetYearlyPayslip)
                                            {
                                                objPaySlipFilter.MnthYr = lstPaySlipFilter.Where(x => x.EmpCode == objPaySlipFilter.EmpCode && (x.MnthYr == objPaySlipFilter.MnthYr || x.MnthYr == Convert.ToInt32(dr["mnth_year"]))).FirstOrDefault().MnthYr;
                                                if (objdicTemplateValue.Keys.Any(x => x.EmpCode == objPaySlipFilter.EmpCode && x.MnthYr == objPaySlipFilter.MnthYr))
                                                {
                                                    objPaySlipFilter.MnthYr = lstPaySlipFilter.Where(x => x.EmpCode == objPaySlipFilter.EmpCode && x.MnthYr == Convert.ToInt32(dr["paidin"])).FirstOrDefault().MnthYr;
                                                }
                                            }
                                            // A new PaySlipFilter object is added as the key each
                                            // time; duplicates are avoided only by the checks
                                            // above.
                                            objdicTemplateValue.Add(objPaySlipFilter, lstTemplateValue);
                                            #endregion PayslipMacroMaster
                                        }
                                    }
                                    #endregion
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        errMsg = "No matching Macro found.";
                    }
                }
                else
                {
                    // Reached when the PaySlip macro master list is null; the method then returns
                    // null.
                    errMsg = "Macro(s) not defined. Please contact Administrator";
                }

            }
            catch (Exception ex)
            {
                // Any failure clears the whole result, so callers get either complete data or null
                // with the exception message in errMsg.
                errMsg = ex.Message;
                Type objCurrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to genrate Salary slip data", ex, objCurrType, ExceptionHandler.ExceptionType.FatalError);
                objdicTemplateValue = null;
            }

            return objdicTemplateValue;

        }

    }
}
