/*
 * Lays out and fills a FarPoint spreadsheet that works out one employee's pay with cell formulas.
 * salarySpreadLoad sizes the sheet, hides the working columns and binds custom names to cells.
 * salarySpreadFill then clears every cell, writes the basic, attendance and month values into
 * their named cells, and turns each salary column into a formula in its head's cell. Slab heads,
 * statutory resets and the net-pay formulas come last. HeadPosition and CellName map head codes
 * and row/column indexes to cells, while RoundFormula and NetRoundFormula wrap formulas in the
 * column limits and the net-pay rounding; the supplementary pair only forward to the other two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FarPoint.Web.Spread;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.Helpers;
using DraroTro.BO.Salary.ListView;

namespace DaldeNix.BLL
{
    /// <summary>
    /// The pay-split sheet on which one employee's salary is worked out. Row i holds the heads
    /// a(i+1), d(i+1) and v(i+1): the caption (tag = col_code) in columns 0, 2 and 4 and the
    /// amount in columns 1, 3 and 5. Column 6 holds basic, new basic and the attendance figures
    /// (rows as the *_G constants), column 7 the full-month allowances (ga1..), column 9 the
    /// month values (rows as the *_N constants), column 12 the sum variables (s1..) and column 14
    /// the outputs (rows as the *_O constants). Every one of these cells has a custom name, so
    /// the column formulas (e.g. "new_basic * 40 / 100 + a2") are worked out by the sheet.
    /// </summary>
    public partial class SalaryStructureManager
    {
        /// <summary>Column of the allowance amounts; the deduction and variable amounts are two and four columns on.</summary>
        private enum GetSheetPaySplitArrangeIndex
        {
            PayHead = cAllowance_amt
        }

        /// <summary>Rows of column 6 (cNew_basic_others) by custom name.</summary>
        private static readonly Dictionary<string, int> dictGroupNameRows = new Dictionary<string, int>
        {
            { "new_basic", NEW_BASIC_G }, { "basic", BASIC_G }, { "tot_day", TOT_DAY_G }, { "day_present", DAY_PRESENT_G },
            { "sk_leave", SK_LEAVE_G }, { "priv_leave", PRIV_LEAVE_G }, { "cas_leave", CAS_LEAVE_G },
            { "compen_leave_enjoy", COMPEN_LEAVE_ENJOY_G }, { "othleave", OTHLEAVE_G }, { "leave_wo_pay", LEAVE_WO_PAY_G },
            { "day_absent", DAY_ABSENT_G }, { "not_present", NOT_PRESENT_G }, { "wkly_off", WKLY_OFF_G },
            { "paid_holiday", PAID_HOLIDAY_G }, { "ot_hours", OT_HOURS_G }, { "shift_1", SHIFT_1_G }, { "shift_2", SHIFT_2_G },
            { "shift_3", SHIFT_3_G }, { "plench", PLENCH_G }, { "clench", CLENCH_G }, { "skench", SKENCH_G },
            { "otench", OTENCH_G }, { "coench", COENCH_G }, { "compen_leave_accrued", COMPEN_LEAVE_ACCRUED_G },
            { "not_hours", NOT_HOURS_G }, { "mda_point", DA_G }, { "plb_point", PLB_G }, { "cri_point", CRI_G },
            { "isarrears", ISARREARS_G }, { "l1", L1_G }, { "l1_ench", L1ENCH_G }, { "l2", L2_G }, { "l2_ench", L2ENCH_G },
            { "l3", L3_G }, { "l3_ench", L3ENCH_G }, { "l4", L4_G }, { "l4_ench", L4ENCH_G }, { "l5", L5_G },
            { "l5_ench", L5ENCH_G }, { "hr_rate", HR_RATE_G }, { "sk_increm", SK_INCREM_G }, { "cas_increm", CAS_INCREM_G },
            { "priv_increm", PRIV_INCREM_G }, { "compen_increm", COMPEN_INCREM_G }, { "othincrement", OTHINCREMENT_G },
            { "day_paid", DAY_PAID_G }, { "ot_amount", OT_AMOUNT_G }
        };

        /// <summary>Rows of column 9 (cCol) by custom name.</summary>
        private static readonly Dictionary<string, int> dictMonthNameRows = new Dictionary<string, int>
        {
            { "mnth_year", MNTH_YEAR_N }, { "emp_confirm", EMP_CONFIRM_N }, { "new_join", NEW_JOIN_N }, { "emp_left", EMP_LEFT_N },
            { "month_join", MONTH_JOIN_N }, { "month_confirm", MONTH_CONFIRM_N }, { "emp_age", EMP_AGE_N },
            { "pf_flag", PF_FLAG_N }, { "esic_flag", ESIC_FLAG_N }, { "pt_flag", PT_FLAG_N }, { "emp_resign", EMP_RESIGN_N },
            { "month_pfjoin", MONTH_PFJOIN_N }, { "month_prob", MONTH_PROB_N }, { "month_groupjoin", MONTH_GROUPJOIN_N },
            { "month_resignoffer", MONTH_RESIGNOFFER_N }, { "month_resign", MONTH_RESIGN_N }, { "mnth", MNTH_N },
            { "grflagval", GRFLAGVAL_N }, { "brflagval", BRFLAGVAL_N }, { "deptflagval", DEPTFLAGVAL_N },
            { "desigflagval", DESIGFLAGVAL_N }, { "divflagval", DIVFLAGVAL_N }, { "cateflagval", CATEFLAGVAL_N },
            { "groupflagval", GROUPFLAGVAL_N }, { "unitflagval", UNITFLAGVAL_N }, { "staflagval", STAFLAGVAL_N },
            { "currate", CURRATE_N }, { "p_count", P_COUNT_N }, { "sup_mode", SUP_MODE_N }
        };

        /// <summary>Rows of column 14 (cOtherAllowance) by custom name.</summary>
        private static readonly Dictionary<string, int> dictOutputNameRows = new Dictionary<string, int>
        {
            { "netpaid", NETPAID_O }, { "net_sal", NET_SAL_O }, { "tdsrate", TDSRATE_O }, { "tdsamt", TDSAMT_O }, { "taxableincome", TAXABLEINCOME_O }
        };

        /// <summary>
        /// Setup names of the PF heads, each passed to ResetStatutoryValue when the employee's
        /// pf_flag is 0; the ESIC names below are used the same way for esic_flag.
        /// </summary>
        private static readonly string[] arrPFSetups = { "PROV.FUND", "VPF", "P.F Contribution", "Pension_Cont.", "EDLI #21", "EDLI #22", "Admin.Charges", "T_PROV.FUND", "T_VPF", "T_P.F Contribution", "T_Pension_Cont." };
        private static readonly string[] arrESICSetups = { "E.S.I.C", "E.S.I.C E_Cont." };

        /// <summary>
        /// Lays out an empty pay-split sheet: cTotRows rows, the columns up to cTaxableAllowance
        /// and the custom names of every cell the column formulas may name.
        /// </summary>
        public void salarySpreadLoad(FarPoint.Web.Spread.FpSpread sp)
        {
            SheetView sheet = sp.Sheets[0];
            // The column count makes cTaxableAllowance the last column. Filling only clears cell
            // contents, so a sheet laid out once keeps its size and names and can be refilled for
            // each employee.
            sheet.RowCount = cTotRows;
            sheet.ColumnCount = cTaxableAllowance + 1;

            sheet.Columns[cAllowance_name].Label = "Allowance";
            sheet.Columns[cAllowance_amt].Label = "Amount";
            sheet.Columns[cDeduction_name].Label = "Deduction";
            sheet.Columns[cDeduction_amt].Label = "Amount";
            sheet.Columns[cVariable_name].Label = "Variable";
            sheet.Columns[cVariable_amt].Label = "Amount";
            sheet.Columns[cNew_basic_others].Label = "Basic / Days";
            sheet.Columns[cOtherAllowance].Label = "Net";
            // The working columns are not shown; the captions, amounts, days and net are.
            for (int col = cGrossVariables; col <= cTaxableAllowance; col++)
            {
                // Every column from cGrossVariables through cTaxableAllowance is hidden except
                // cOtherAllowance, where the outputs appear; formulas still read the hidden cells.
                sheet.Columns[col].Visible = (col == cOtherAllowance);
            }

            // Allowance, deduction and full-month names stop at 60 rows, the same limit
            // HeadPosition puts on a and d codes: a1 names row 1 of the amount column and a60 row
            // 60.
            for (int i = 1; i <= 60; i++)
            {
                sheet.AddCustomName("a" + i, CellName(i - 1, cAllowance_amt), 0, 0);
                sheet.AddCustomName("d" + i, CellName(i - 1, cDeduction_amt), 0, 0);
                sheet.AddCustomName("ga" + i, CellName(i - 1, cGrossVariables), 0, 0);
            }
            // Variable and sum names cover every sheet row, e.g. v3 names row 3 of cVariable_amt
            // and s3 names row 3 of cSumVariables.
            for (int i = 1; i <= cTotRows; i++)
            {
                sheet.AddCustomName("v" + i, CellName(i - 1, cVariable_amt), 0, 0);
                sheet.AddCustomName("s" + i, CellName(i - 1, cSumVariables), 0, 0);
            }
            // Each name in the three dictionaries is bound to its fixed row in a single column, so
            // a column formula can write new_basic or netpaid instead of a cell address.
            foreach (KeyValuePair<string, int> item in dictGroupNameRows)
                sheet.AddCustomName(item.Key, CellName(item.Value, cNew_basic_others), 0, 0);
            foreach (KeyValuePair<string, int> item in dictMonthNameRows)
                sheet.AddCustomName(item.Key, CellName(item.Value, cCol), 0, 0);
            foreach (KeyValuePair<string, int> item in dictOutputNameRows)
                sheet.AddCustomName(item.Key, CellName(item.Value, cOtherAllowance), 0, 0);
        }

        /// <summary>
        /// Fills the pay-split sheet for one employee: the days and basic from salDays, every
        /// head of lstSalaryColumn with its amount or formula, slab heads from the slab master,
        /// the statutory heads the employee is not covered by set to 0, and the net salary. When
        /// processing (bIsProcessing) or on a days-based supplementary (objSetup, a
        /// SuplimenSetup), the heads are prorated on the attendance as each column says; on a
        /// salary structure (bIsSalaryStructure) or a supplementary sheet the fixed amounts stay editable. Returns false
        /// with ErrorMsg set when the sheet cannot be filled.
        /// </summary>
        public bool salarySpreadFill(FarPoint.Web.Spread.FpSpread sp, List<SalaryColumn> lstSalaryColumn, SalaryProcessEmployeeListView objEmp, SalaryStructure salDays, List<ColumnSetup> lstColumnSetup, List<AppSetUp> lstAppSetUp, object objSetup = null, bool bIsProcessing = false, bool bIsArrears = false, bool bIsSalaryStructure = true)
        {
            try
            {
                // A missing column list and a missing employee or days record leave different
                // messages in ErrorMsg; the sheet is not touched in either case.
                if (lstSalaryColumn == null)
                {
                    ErrorMsg = SylaTec.Properties.Resources.Column_MastMissing;
                    return false;
                }
                if (objEmp == null || salDays == null)
                {
                    ErrorMsg = SylaTec.Properties.Resources.SalaryStructureLoadFail;
                    return false;
                }

                // An objSetup that is not a SuplimenSetup is treated as no supplementary setup, so
                // later checks only test objSuplimenSetup for null.
                SuplimenSetup objSuplimenSetup = objSetup as SuplimenSetup;
                SheetView sheet = sp.Sheets[0];
                // A sheet with at least cTotRows rows that reaches column cTaxableAllowance is
                // reused with the names already on it; a smaller one is laid out afresh, because
                // the formulas rely on those names.
                if (sheet.RowCount < cTotRows || sheet.ColumnCount <= cTaxableAllowance)
                {
                    salarySpreadLoad(sp);
                }
                // Every cell's formula, value and tag is cleared and the cell locked, so nothing
                // from a previously filled employee survives; only fixed-amount cells are unlocked
                // again further down.
                for (int row = 0; row < sheet.RowCount; row++)
                {
                    for (int col = 0; col < sheet.ColumnCount; col++)
                    {
                        sheet.Cells[row, col].Formula = "";
                        sheet.Cells[row, col].Value = null;
                        sheet.Cells[row, col].Tag = null;
                        sheet.Cells[row, col].Locked = true;
                    }
                }

                // The monthly/daily mode falls back from the days record to the employee and then
                // to "M", and the two records are made to agree. For example, an empty salDays
                // value and "D" on objEmp leave both as "D".
                if (string.IsNullOrEmpty(salDays.month_daily))
                    salDays.month_daily = string.IsNullOrEmpty(objEmp.month_daily) ? "M" : objEmp.month_daily;
                if (string.IsNullOrEmpty(objEmp.month_daily))
                    objEmp.month_daily = salDays.month_daily;
                // The employee's wkly_off string serves as the basic calculation mode, "N" when
                // empty. It is passed to both the new-basic calculation and the proration
                // formulas.
                string mBasicCalcMode = string.IsNullOrEmpty(objEmp.wkly_off) ? "N" : objEmp.wkly_off;
                // The days record's month wins over the employee's. When both are 0, the
                // month-dependent values below are not written.
                int mnthYear = salDays.mnth_year != 0 ? salDays.mnth_year : objEmp.mnth_year;
                // Proration applies during processing, or on a supplementary whose setup is
                // days-based; otherwise heads keep their full-month amounts.
                bool bProrate = bIsProcessing || (objSuplimenSetup != null && objSuplimenSetup.DaysBased);

                // calculateNewBasic also settles tot_day, day_present and wkly_off on salDays.
                double newBasic = CommonFunctions.RoundOff(calculateNewBasic(objEmp, salDays, mBasicCalcMode, bIsProcessing, objSuplimenSetup, bIsArrears), 2);

                #region Basic and days
                double notPresent = 0;
                // Only during processing with a known month. Joining on the 10th of a 30-day month
                // adds 9 days, and leaving on the 25th adds 5. Joining on the 1st or leaving on
                // the last day adds nothing.
                if (bIsProcessing && mnthYear > 0)
                {
                    DateTime firstDate = CommonFunctions.GetStartDateOfMonth(mnthYear);
                    DateTime lastDate = CommonFunctions.GetLastDateOfMonth(mnthYear);
                    // Days of the month before joining and after leaving are not on the rolls.
                    if (objEmp.do_join > firstDate && objEmp.do_join <= lastDate)
                        notPresent += (objEmp.do_join.Date - firstDate.Date).Days;
                    if (objEmp.do_left >= firstDate && objEmp.do_left < lastDate)
                        notPresent += (lastDate.Date - objEmp.do_left.Date).Days;
                }
                // Keyed by the same row constants as dictGroupNameRows, so each value lands in the
                // cell its custom name points to. All of them are written before any head formula
                // is set.
                Dictionary<int, double> dictGroupValues = new Dictionary<int, double>
                {
                    { NEW_BASIC_G, newBasic }, { BASIC_G, salDays.basic }, { TOT_DAY_G, salDays.tot_day },
                    { DAY_PRESENT_G, salDays.day_present }, { SK_LEAVE_G, salDays.sk_leave }, { PRIV_LEAVE_G, salDays.priv_leave },
                    { CAS_LEAVE_G, salDays.cas_leave }, { COMPEN_LEAVE_ENJOY_G, salDays.compen_leave_enjoy },
                    { OTHLEAVE_G, salDays.OthLeave }, { LEAVE_WO_PAY_G, salDays.leave_wo_pay }, { DAY_ABSENT_G, salDays.day_absent },
                    { NOT_PRESENT_G, notPresent }, { WKLY_OFF_G, salDays.wkly_off }, { PAID_HOLIDAY_G, salDays.paid_holiday },
                    { OT_HOURS_G, salDays.ot_hours }, { SHIFT_1_G, salDays.shift_1 }, { SHIFT_2_G, salDays.shift_2 },
                    { SHIFT_3_G, salDays.shift_3 }, { PLENCH_G, salDays.PLEnch }, { CLENCH_G, salDays.CLEnch },
                    { SKENCH_G, salDays.skench }, { OTENCH_G, salDays.OTEnch }, { COENCH_G, salDays.COEnch },
                    { COMPEN_LEAVE_ACCRUED_G, salDays.compen_leave_accrued }, { NOT_HOURS_G, salDays.not_hours },
                    { DA_G, salDays.mda_point }, { PLB_G, salDays.plb_point }, { CRI_G, salDays.cri_point },
                    { ISARREARS_G, bIsArrears ? 1 : 0 }, { L1_G, salDays.L1 }, { L1ENCH_G, salDays.L1_ench },
                    { L2_G, salDays.L2 }, { L2ENCH_G, salDays.L2_ench }, { L3_G, salDays.L3 }, { L3ENCH_G, salDays.L3_ench },
                    { L4_G, salDays.L4 }, { L4ENCH_G, salDays.L4_ench }, { L5_G, salDays.L5 }, { L5ENCH_G, salDays.L5_ench },
                    { HR_RATE_G, salDays.hr_rate }, { SK_INCREM_G, salDays.sk_increm }, { CAS_INCREM_G, salDays.cas_increm },
                    { PRIV_INCREM_G, salDays.priv_increm }, { COMPEN_INCREM_G, salDays.compen_increm },
                    { OTHINCREMENT_G, salDays.OthIncrement }, { DAY_PAID_G, salDays.day_paid }, { OT_AMOUNT_G, salDays.ot_amount }
                };
                foreach (KeyValuePair<int, double> item in dictGroupValues)
                {
                    sheet.Cells[item.Key, cNew_basic_others].Value = item.Value;
                }
                #endregion

                #region Month values
                // The join, leave and resign flags are 1 only when the date falls inside the
                // month. The confirmation flag is 1 for any set confirmation date on or before the
                // month's end.
                if (mnthYear > 0)
                {
                    DateTime firstDate = CommonFunctions.GetStartDateOfMonth(mnthYear);
                    DateTime lastDate = CommonFunctions.GetLastDateOfMonth(mnthYear);
                    sheet.Cells[MNTH_YEAR_N, cCol].Value = mnthYear;
                    sheet.Cells[MNTH_N, cCol].Value = CommonFunctions.GetMnthFromMnthYear(mnthYear);
                    sheet.Cells[NEW_JOIN_N, cCol].Value = (objEmp.do_join >= firstDate && objEmp.do_join <= lastDate) ? 1 : 0;
                    sheet.Cells[EMP_LEFT_N, cCol].Value = (objEmp.do_left >= firstDate && objEmp.do_left <= lastDate) ? 1 : 0;
                    sheet.Cells[EMP_RESIGN_N, cCol].Value = (objEmp.do_resign >= firstDate && objEmp.do_resign <= lastDate) ? 1 : 0;
                    sheet.Cells[EMP_CONFIRM_N, cCol].Value = (objEmp.date_cm != DateTime.MinValue && objEmp.date_cm <= lastDate) ? 1 : 0;
                    sheet.Cells[EMP_AGE_N, cCol].Value = objEmp.do_birth == DateTime.MinValue ? 0 : CommonFunctions.CalculateAge(objEmp.do_birth);
                }
                // Month-year values are written even without a month. An unset date
                // (DateTime.MinValue) gives 0 through MonthYearOf.
                sheet.Cells[MONTH_JOIN_N, cCol].Value = MonthYearOf(objEmp.do_join);
                sheet.Cells[MONTH_CONFIRM_N, cCol].Value = MonthYearOf(objEmp.date_cm);
                sheet.Cells[MONTH_PFJOIN_N, cCol].Value = MonthYearOf(objEmp.PF_joindt);
                sheet.Cells[MONTH_PROB_N, cCol].Value = MonthYearOf(objEmp.ProbDate);
                sheet.Cells[MONTH_GROUPJOIN_N, cCol].Value = MonthYearOf(objEmp.groupjoindt);
                sheet.Cells[MONTH_RESIGNOFFER_N, cCol].Value = MonthYearOf(objEmp.do_resignOffer);
                sheet.Cells[MONTH_RESIGN_N, cCol].Value = MonthYearOf(objEmp.do_resign);
                sheet.Cells[PF_FLAG_N, cCol].Value = objEmp.pf_flag;
                sheet.Cells[ESIC_FLAG_N, cCol].Value = objEmp.esic_flag;
                sheet.Cells[PT_FLAG_N, cCol].Value = objEmp.lab_flag;
                sheet.Cells[GRFLAGVAL_N, cCol].Value = objEmp.GrFlagVal;
                sheet.Cells[BRFLAGVAL_N, cCol].Value = objEmp.BrFlagVal;
                sheet.Cells[DEPTFLAGVAL_N, cCol].Value = objEmp.DeptFlagVal;
                sheet.Cells[DESIGFLAGVAL_N, cCol].Value = objEmp.DesigFlagVal;
                sheet.Cells[DIVFLAGVAL_N, cCol].Value = objEmp.DivFlagVal;
                sheet.Cells[CATEFLAGVAL_N, cCol].Value = objEmp.CateFlagVal;
                sheet.Cells[GROUPFLAGVAL_N, cCol].Value = objEmp.GroupFlagVal;
                sheet.Cells[UNITFLAGVAL_N, cCol].Value = objEmp.UnitFlagVal;
                sheet.Cells[STAFLAGVAL_N, cCol].Value = objEmp.STAFlagVal;
                // The days record's conversion rate is used unless it is 0, in which case the
                // employee's rate is used.
                sheet.Cells[CURRATE_N, cCol].Value = salDays.ConvRate != 0 ? salDays.ConvRate : objEmp.ConvRate;
                sheet.Cells[P_COUNT_N, cCol].Value = salDays.P_Count;
                // sup_mode lets formulas tell a supplementary sheet (1) from any other (0).
                sheet.Cells[SUP_MODE_N, cCol].Value = objSuplimenSetup != null ? 1 : 0;
                #endregion

                #region Heads
                // The TDS head is the col_code of the first column setup named "TDS". Without a
                // setup list or such a setup it is null, and the TDS override and the TDSAMT link
                // below never apply.
                string tdsCode = lstColumnSetup?.Where(a => a.SetupName == "TDS").Select(a => a.col_code).FirstOrDefault();
                List<SalaryColumn> lstSlabColumns = new List<SalaryColumn>();
                foreach (SalaryColumn objColumn in lstSalaryColumn)
                {
                    int row, nameCol, amtCol;
                    // Columns whose code is not a valid a, d, v or s head are skipped entirely,
                    // with no caption or formula.
                    if (!HeadPosition(objColumn.col_code, out row, out nameCol, out amtCol))
                        continue;

                    // s heads have no caption column, so only their amount is written.
                    if (nameCol >= 0)
                    {
                        sheet.Cells[row, nameCol].Value = objColumn.col_name;
                        sheet.Cells[row, nameCol].Tag = objColumn.col_code;
                    }
                    // Slab heads are captioned now but valued only after every other head has its
                    // formula, since calculateSlabValue is handed the whole sheet.
                    if (objColumn.f_slab == SalaryColumn.SalaryColumnType.Slab)
                    {
                        lstSlabColumns.Add(objColumn);
                        continue;
                    }

                    // The stored amount is read by reflection from the salDays property named by
                    // the trimmed, lower-cased code, e.g. "A5 " reads property a5. A code with no
                    // such property, or a null value, gives 0.
                    double storedAmt = Convert.ToDouble(salDays.GetType().GetProperty(objColumn.col_code.Trim().ToLower())?.GetValue(salDays) ?? 0.0);
                    bool isFixed = string.IsNullOrWhiteSpace(objColumn.frmla);
                    // A column without a formula gets its stored amount as a culture-invariant
                    // literal, e.g. 1500.5 becomes "1500.5". A formula column drops any leading
                    // "=" so it can be wrapped in other functions.
                    string formula = isFixed ? storedAmt.ToString(CultureInfo.InvariantCulture) : objColumn.frmla.Trim().TrimStart('=');
                    // The unprorated formula is kept for the full-month column before proration
                    // rewrites formula.
                    string grossFormula = formula;
                    // Only allowance and deduction heads are prorated; v and s heads keep their
                    // formula unchanged.
                    bool isHead = objColumn.col_code.StartsWith("a", StringComparison.OrdinalIgnoreCase) || objColumn.col_code.StartsWith("d", StringComparison.OrdinalIgnoreCase);

                    if (bProrate && isHead)
                    {
                        formula = getDayBasedFormula(formula, mBasicCalcMode, objColumn.p_day, objColumn.w_day, objSuplimenSetup, isFixed, bIsArrears);
                    }
                    // Limits and rounding are applied after proration, so they act on the prorated
                    // amount.
                    formula = RoundFormula(formula, objColumn);
                    // Applies only to a fixed TDS head during processing or on a supplementary,
                    // and it replaces the rounded formula entirely. With tdsrate 10 and new basic
                    // plus allowances of 30000, the TDS is ROUND(3000,0) = 3000. With a rate of 0,
                    // the stored amount is used.
                    if (isFixed && (bIsProcessing || objSuplimenSetup != null) && string.Equals(objColumn.col_code, tdsCode, StringComparison.OrdinalIgnoreCase))
                    {
                        // With a TDS rate on the sheet the TDS is that rate of the taxable pay;
                        // otherwise the TDS amount of the structure stands.
                        formula = "IF(tdsrate>0,ROUND((new_basic+SUM(" + CellName(0, cAllowance_amt) + ":" + CellName(59, cAllowance_amt) + "))*tdsrate/100,0)," + storedAmt.ToString(CultureInfo.InvariantCulture) + ")";
                    }
                    sheet.Cells[row, amtCol].Formula = formula;
                    // Fixed amounts are unlocked for editing on a structure or supplementary
                    // sheet. Formula cells stay locked, so their result cannot be typed over.
                    if ((bIsSalaryStructure || objSuplimenSetup != null) && isFixed)
                    {
                        sheet.Cells[row, amtCol].Locked = false;
                    }

                    // Only allowance heads get a full-month copy, in the same row of
                    // cGrossVariables, so ga5 holds the unprorated a5. Formula columns go through
                    // returnGrossFormula first.
                    if (amtCol == cAllowance_amt)
                    {
                        sheet.Cells[row, cGrossVariables].Formula = RoundFormula(isFixed ? grossFormula : returnGrossFormula(grossFormula), objColumn);
                    }
                }

                // Slab heads (e.g. P.Tax) look up the slab master on the amounts worked out above.
                foreach (SalaryColumn objColumn in lstSlabColumns)
                {
                    int row, nameCol, amtCol;
                    // The position was already validated in the first loop, so the result is not
                    // checked here.
                    HeadPosition(objColumn.col_code, out row, out nameCol, out amtCol);
                    sheet.Cells[row, amtCol].Value = calculateSlabValue(sp, objEmp, objColumn.col_code);
                }

                // Statutory heads of a scheme the employee is not covered by are set to 0.
                if (lstColumnSetup != null)
                {
                    // Runs only with a setup list. Each flag that is 0 zeroes every head named by
                    // its matching setup names.
                    if (objEmp.pf_flag == 0)
                        foreach (string setupName in arrPFSetups) ResetStatutoryValue(sp, lstColumnSetup, setupName);
                    if (objEmp.esic_flag == 0)
                        foreach (string setupName in arrESICSetups) ResetStatutoryValue(sp, lstColumnSetup, setupName);
                    if (objEmp.lab_flag == 0)
                        ResetStatutoryValue(sp, lstColumnSetup, "P.Tax");
                }
                #endregion

                #region Outputs
                // The sums cover rows 1 to 60 of the allowance and deduction amount columns, the
                // same range the a and d names cover.
                string sumAllow = "SUM(" + CellName(0, cAllowance_amt) + ":" + CellName(59, cAllowance_amt) + ")";
                string sumDeduct = "SUM(" + CellName(0, cDeduction_amt) + ":" + CellName(59, cDeduction_amt) + ")";
                // net_sal is the new basic plus all allowances less all deductions, to two
                // decimals, e.g. 20000 + 8000 - 2500 = 25500.
                sheet.Cells[NET_SAL_O, cOtherAllowance].Formula = "ROUND(new_basic+" + sumAllow + "-" + sumDeduct + ",2)";
                // Perquisite allowances are part of the salary but not paid out.
                string perks = string.Join("", lstSalaryColumn.Where(a => a.perk == 1 && a.col_code != null && a.col_code.StartsWith("a", StringComparison.OrdinalIgnoreCase)).Select(a => "-" + a.col_code.ToLower()));
                // The RoundNetSalary setting is read as a number through Val, so a missing setup
                // list or setting reads as 0.
                int roundNetSalary = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(lstAppSetUp == null ? "" : (AppSetUpManager.GetSetupValue(lstAppSetUp, "RoundNetSalary") ?? "")));
                sheet.Cells[NETPAID_O, cOtherAllowance].Formula = NetRoundFormula("ROUND(net_sal" + perks + ",2)", roundNetSalary);
                // The TDS rate starts at 0, which makes the TDS override formula fall back to the
                // stored TDS amount.
                sheet.Cells[TDSRATE_O, cOtherAllowance].Value = 0;
                int tdsRow, tdsNameCol, tdsAmtCol;
                // TDSAMT points at the TDS head's cell only when the TDS code is a valid head and
                // one of the given columns. Otherwise it holds the employee's TDSAmt as a fixed
                // value.
                if (HeadPosition(tdsCode, out tdsRow, out tdsNameCol, out tdsAmtCol) && lstSalaryColumn.Exists(a => string.Equals(a.col_code, tdsCode, StringComparison.OrdinalIgnoreCase)))
                    sheet.Cells[TDSAMT_O, cOtherAllowance].Formula = CellName(tdsRow, tdsAmtCol);
                else
                    sheet.Cells[TDSAMT_O, cOtherAllowance].Value = objEmp.TDSAmt;
                sheet.Cells[TAXABLEINCOME_O, cOtherAllowance].Value = objEmp.TaxableIncome;
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Any exception while filling is logged and reported as a load failure; cells
                // written before the failure stay as they are.
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.SalaryStructureLoadFail, ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Custom);
                ErrorMsg = SylaTec.Properties.Resources.SalaryStructureLoadFail;
                return false;
            }
        }

        /// <summary>The supplementary sheet has the layout of the pay-split sheet.</summary>
        public void suplimenSpreadLoad(FarPoint.Web.Spread.FpSpread sp)
        {
            salarySpreadLoad(sp);
        }

        /// <summary>
        /// Fills the supplementary sheet of one employee: as salarySpreadFill, with the
        /// supplementary setup deciding the proration and TDS.
        /// </summary>
        public bool SuplimenSpreadFill(FarPoint.Web.Spread.FpSpread sp, List<SalaryColumn> lstSalaryColumn, SalaryProcessEmployeeListView objEmp, SalaryStructure salDays, List<ColumnSetup> lstColumnSetup, List<AppSetUp> lstAppSetUp, SuplimenSetup objSuplimenSetup, bool bIsProcessing = false, bool bIsArrears = false, bool bIsSalaryStructure = false)
        {
            // Unlike salarySpreadFill, bIsSalaryStructure defaults to false here. Fixed amounts
            // are still unlocked whenever objSuplimenSetup is not null.
            return salarySpreadFill(sp, lstSalaryColumn, objEmp, salDays, lstColumnSetup, lstAppSetUp, objSuplimenSetup, bIsProcessing, bIsArrears, bIsSalaryStructure);
        }

        /// <summary>
        /// Row, caption column and amount column of a head code: "a5" is row 4 in columns 0/1,
        /// "d" heads are in columns 2/3, "v" in 4/5 and "s" in column 12 (no caption column).
        /// </summary>
        private static bool HeadPosition(string colCode, out int row, out int nameCol, out int amtCol)
        {
            row = -1; nameCol = -1; amtCol = -1;
            // Codes shorter than two characters, such as "a", fail before any parsing.
            if (string.IsNullOrWhiteSpace(colCode) || colCode.Trim().Length < 2) return false;
            colCode = colCode.Trim().ToLower();
            int number;
            // The part after the letter must be a positive integer: "a05" gives row 4, while "a0"
            // and "ax" fail.
            if (!int.TryParse(colCode.Substring(1), out number) || number < 1) return false;
            switch (colCode[0])
            {
                case 'a': nameCol = cAllowance_name; amtCol = cAllowance_amt; break;
                case 'd': nameCol = cDeduction_name; amtCol = cDeduction_amt; break;
                case 'v': nameCol = cVariable_name; amtCol = cVariable_amt; break;
                case 's': amtCol = cSumVariables; break;
                default: return false;
            }
            // a and d heads stop at 60, matching their custom names; v and s heads may use every
            // row. For example, "a61" fails while "v61" passes when cTotRows is at least 61.
            if ((colCode[0] == 'a' || colCode[0] == 'd') ? number > 60 : number > cTotRows) return false;
            row = number - 1;
            return true;
        }

        /// <summary>Absolute A1 name of a cell, e.g. row 0, column 1 is "$B$1".</summary>
        private static string CellName(int row, int col)
        {
            string letters = "";
            // Builds the column letters base 26 with no zero digit: column 25 gives "Z", 26 gives
            // "AA" and 27 gives "AB".
            for (int n = col + 1; n > 0; n = (n - 1) / 26)
                letters = (char)('A' + (n - 1) % 26) + letters;
            return "$" + letters + "$" + (row + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a date into the month-year number of CommonFunctions.MonthYear, with 0 for an
        /// unset DateTime.MinValue date, so formulas can test for a missing date.
        /// </summary>
        private static int MonthYearOf(DateTime date)
        {
            return date == DateTime.MinValue ? 0 : CommonFunctions.MonthYear(date);
        }

        /// <summary>
        /// Applies the column's monthly limits and rounding to a formula: two decimals when the
        /// column allows decimals, else whole units, rounded as round_to says.
        /// </summary>
        private static string RoundFormula(string formula, SalaryColumn objColumn)
        {
            // Trace: new_basic*40/100 with MonthlyMax 5000, MonthlyMin 1000, no decimals and
            // Nearest gives ROUND(MAX(MIN((new_basic*40/100),5000),1000),0).
            string result = "(" + formula + ")";
            if (objColumn.MonthlyMax > 0)
                result = "MIN(" + result + "," + objColumn.MonthlyMax.ToString(CultureInfo.InvariantCulture) + ")";
            // The minimum wraps the maximum, so a MonthlyMin above MonthlyMax wins. A limit of 0
            // or less is not applied.
            if (objColumn.MonthlyMin > 0)
                result = "MAX(" + result + "," + objColumn.MonthlyMin.ToString(CultureInfo.InvariantCulture) + ")";
            string decimals = objColumn.AllowDecimal == 1 ? "2" : "0";
            switch (objColumn.round_to)
            {
                case SalaryColumn.RoundOff.Ceiling: return "ROUNDUP(" + result + "," + decimals + ")";
                case SalaryColumn.RoundOff.Floor: return "ROUNDDOWN(" + result + "," + decimals + ")";
                case SalaryColumn.RoundOff.Nearest: return "ROUND(" + result + "," + decimals + ")";
                // Any other round_to value rounds to two decimals, whatever AllowDecimal says.
                default: return "ROUND(" + result + ",2)";
            }
        }

        /// <summary>The net pay rounded as the RoundNetSalary setting (CommonFunctions.RndOffNetSalary) says.</summary>
        private static string NetRoundFormula(string net, int roundNetSalary)
        {
            switch ((CommonFunctions.RndOffNetSalary)roundNetSalary)
            {
                // Net 1234.50 becomes ROUND(1234.51,0) = 1235.
                case CommonFunctions.RndOffNetSalary.NearToRupee: return "ROUND(" + net + "+0.01,0)";
                // Net 1234.10 becomes ROUND(1234.59,0) = 1235.
                case CommonFunctions.RndOffNetSalary.NextToRupee: return "ROUND(" + net + "+0.49,0)";
                // Net 1234.90 becomes ROUND(1234.41,0) = 1234.
                case CommonFunctions.RndOffNetSalary.PriorToRupee: return "ROUND(" + net + "-0.49,0)";
                // Net 1234.70 becomes ROUND(1234.20,0) = 1234, then ROUND(123.4,0)*10 = 1230.
                case CommonFunctions.RndOffNetSalary.NearTo10Rupee: return "ROUND(ROUND(" + net + "-0.5,0)/10,0)*10";
                // Net 1231 becomes 1240.
                case CommonFunctions.RndOffNetSalary.NextTo10Rupee: return "CEILING(" + net + ",10)";
                // Any other setting value leaves the net at its two-decimal rounding.
                default: return net;
            }
        }
    }
}
