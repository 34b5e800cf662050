/*
 * Works out and stores one employee's monthly pay figures. calculateNewBasic pro-rates the basic
 * pay from attendance and leave counts under several day-count modes. getDayBasedFormula wraps a
 * salary column's formula string in the same attendance terms. calculateSlabValue hands slab
 * lookups to SlabMastManager. saveCalculatedSalary copies a filled-in spread grid into a
 * SalaryStructure and saves it through SalaryStructureDB. UpdateCommandSaveAtPaySalary writes one
 * edited grid cell back, either inserting a new row or updating a single column. Both save paths
 * add user-log entries, and they share class fields such as objSpineUserIdentity,
 * objSalaryPayType, Tot_Days, cVarRows, cTotRows, objSalaryStructureDB and ErrorMsg.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using SylaTec;
using SylaTec.Properties;
using SpineDBHelper;
using FarPoint.Web.Spread;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using System.Linq;
using SpinePayCommon.BO;
using DraroTro.BO;
using global::DraroTro.BO;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using FarPoint.Mvc.Spread;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        #region "Private methods"
        /// <summary>
        /// Returns the slab amount for salary column colCode, passing the employee's grade, state,
        /// month-year, employee code and sex to SlabMastManager.CalculateSlabValue.
        /// </summary>
        public double calculateSlabValue(dynamic sp, DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView objEmp, string colCode)
        {
            SlabMastManager objSlabMastManger = null;
            // The HRMS flag picks which SlabMastManager constructor is used: with the provider and
            // database type, or with the user identity alone.
            if (genrateSalaryStructforHRMS)
                objSlabMastManger = new SlabMastManager(provider, objSpineUserIdentity, dbType);
            else
                objSlabMastManger = new SlabMastManager(objSpineUserIdentity);
            return objSlabMastManger.CalculateSlabValue(sp, colCode, objEmp.gradeId, objEmp.stateId, objEmp.mnth_year, objEmp.emp_code, objEmp.sex);
        }
        /// <summary>
        /// Returns the basic pay earned for the month, using salDays counts and the mode letter
        /// mBasicCalcMode. Supplementary runs (a setup given and not arrears) take their own short
        /// path. Otherwise month_daily together with the mode picks one formula. In the
        /// supplementary path and in the non-processing path, this method also writes back into
        /// salDays (new_basic, tot_day, day_present, wkly_off), so callers see those changes.
        /// </summary>
        private double calculateNewBasic(DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView objEmp, DraroTro.BO.Salary.SalaryStructure salDays, string mBasicCalcMode, bool bIsProcessing = false, DraroTro.BO.Salary.Helpers.SuplimenSetup objSuplimenSetup = null, bool bIsArrears = false)
        {
            double dblPayBasic = 0.0;
            string mDailyMonthlyDay = objEmp.month_daily;
            // Supplementary path. The divisor is tot_day by default, 30 for mode B and 26 for mode
            // C. For example, basic 26000 in mode C with 13 days present gives 26000 / 26 * 13 =
            // 13000.
            if (objSuplimenSetup != null && !bIsArrears){
                double mDaysDays = salDays.tot_day;
                if (mBasicCalcMode == "B"){
                    mDaysDays = 30;
                }
                else if (mBasicCalcMode == "C"){
                    mDaysDays = 26;
                }
                // When the setup is days-based, a daily-rated employee's basic is a day rate times
                // days present. If month_daily is neither D nor M, the result stays 0.
                if (objSuplimenSetup.DaysBased){
                    if (mDailyMonthlyDay == "D"){
                        dblPayBasic = salDays.basic * salDays.day_present;
                    }
                    else if (mDailyMonthlyDay == "M"){
                        dblPayBasic = salDays.basic / mDaysDays * salDays.day_present;
                    }
                }
                else{
                    // When the setup is not days-based, the new_basic already on salDays is kept
                    // as it is.
                    dblPayBasic = salDays.new_basic;
                }
                // The stored new_basic is rounded to 2 places, but the unrounded value is
                // returned.
                salDays.new_basic = SylaTec.CommonFunctions.RoundOff(dblPayBasic, 2);
                return dblPayBasic;
            }
            // Outside processing, the pay type comes from salDays rather than the employee list
            // row, and tot_day is reset to the class value Tot_Days. Without a supplementary
            // setup, day_present defaults to 30 for daily staff (and for monthly staff with none
            // recorded), and weekly offs are set to 4.
            if (bIsProcessing == false){ 
                mDailyMonthlyDay = salDays.month_daily;

                salDays.tot_day = Tot_Days;
                if (objSuplimenSetup == null){
                    salDays.day_present = (mDailyMonthlyDay == "D" || (mDailyMonthlyDay == "M" && salDays.day_present == 0)) ? 30 : salDays.day_present;
                    salDays.wkly_off = 4;
                }
            }
            // Monthly pro-rating: basic / tot_day times paid days (present plus every leave kind).
            // Mode N subtracts nothing, W subtracts weekly offs, and Y subtracts weekly offs and
            // paid holidays. For example, basic 30000, tot_day 30, 22 paid days and 4 weekly offs
            // in mode W give 30000 / 30 * 18 = 18000.
            if (mDailyMonthlyDay == "M" && (mBasicCalcMode == "N" || mBasicCalcMode == "Y" || mBasicCalcMode == "W")) //Monthly Basis
            {
                dblPayBasic = salDays.basic / salDays.tot_day * (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy - (mBasicCalcMode == "N" ? 0 : mBasicCalcMode == "W" ? salDays.wkly_off : salDays.wkly_off + salDays.paid_holiday));
            }
            else if (mDailyMonthlyDay == "M" && mBasicCalcMode == "A")//30/365 Basis
            {
                // Mode A starts from the full basic and deducts basic * 12 / 365 for each unpaid
                // day. For example, basic 36500, tot_day 31 and 29 paid days give 36500 - 1200 * 2
                // = 34100.
                dblPayBasic = (salDays.basic) - (salDays.basic) * 12 / 365 * (salDays.tot_day - (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy));
                // The result is forced to 0 when the deduction drives it negative or when there
                // are no paid days at all.
                if (dblPayBasic < 0 || (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy) == 0)
                {
                    dblPayBasic = 0;
                }
            }
            else if (mDailyMonthlyDay == "M" && mBasicCalcMode == "B")// 30/360
            {
                // Mode B pro-rates over tot_day - hr_rate days, then deducts basic * 12 / 360 for
                // each of those days not covered by paid days. For example, basic 36000, tot_day
                // 30, hr_rate 0 and 28 paid days give 36000 - 1200 * 2 = 33600.
                dblPayBasic = (salDays.basic) / salDays.tot_day * (salDays.tot_day - salDays.hr_rate) - (salDays.basic) * 12 / 360 * (salDays.tot_day - salDays.hr_rate - (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy));
                // The same zero clamp as mode A: a negative result or no paid days gives 0.
                if (dblPayBasic < 0 || (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy) == 0)
                {
                    dblPayBasic = 0;
                }
            }
            else if (mDailyMonthlyDay == "M" && mBasicCalcMode == "C")//30/312
            {
                // Mode C follows mode B but deducts basic * 12 / 312 (that is, basic / 26) for
                // each uncovered day.
                dblPayBasic = (salDays.basic) / salDays.tot_day * (salDays.tot_day - salDays.hr_rate) - (salDays.basic) * 12 / 312 * (salDays.tot_day - salDays.hr_rate - (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy));
                // The same zero clamp as modes A and B.
                if (dblPayBasic < 0 || (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy) == 0)
                {
                    dblPayBasic = 0;
                }
            }
            else if (mDailyMonthlyDay == "D") //Daily Basis
            {
                // Daily rate: basic is a per-day amount, multiplied by paid days less the
                // weekly-off and holiday offsets that modes N, W and Y use in the monthly branch.
                dblPayBasic = (salDays.basic) * (salDays.day_present + salDays.sk_leave + salDays.OthLeave + salDays.priv_leave + salDays.cas_leave + salDays.L1 + salDays.L2 + salDays.L3 + salDays.L4 + salDays.L5 + salDays.compen_leave_enjoy - (mBasicCalcMode == "N" ? 0 : mBasicCalcMode == "W" ? salDays.wkly_off : salDays.wkly_off + salDays.paid_holiday));
            }
            // Outside processing, mode D or a daily-rated row returns the raw basic, replacing any
            // value computed above.
            if (bIsProcessing == false && (mBasicCalcMode == "D" || mDailyMonthlyDay == "D"))
                dblPayBasic = salDays.basic;
            return dblPayBasic;
        }
        /// <summary>
        /// Builds an expression string that scales colformula by attendance. It uses the tokens
        /// tot_day, day_present, not_present, the leave fields, wkly_off and paid_holiday, whose
        /// names must match the variables the evaluator supplies. p_day and w_day choose which day
        /// counts are used. Modes B and C use a deduction form with a divisor of 30 or 26, and
        /// every other mode uses a simple ratio.
        /// </summary>
        private string getDayBasedFormula(string colformula, string mBasicCalcMode, DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay p_day, DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff w_day, DraroTro.BO.Salary.Helpers.SuplimenSetup objSuplimenSetup, bool isFixed = false, bool bIsArrears = false)
        {
            StringBuilder objStrBld = new StringBuilder();
            // For supplementary runs, a fixed column, a present-day column or a weekly-off column
            // becomes a simple present-days ratio. For example, colformula "a2" in mode C gives
            // "(a2) * ((day_present)/ 26)". Any other combination falls through to the regular
            // cases below.
            if (objSuplimenSetup != null && !bIsArrears){
                // The first test is true when isFixed is set or p_day is Yes.
                if (!(isFixed == false && p_day != DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.Yes) || w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.Yes){
                    string mDaysDays = "tot_day";
                    if (mBasicCalcMode == "B"){
                        mDaysDays = "30";
                    }
                    else if (mBasicCalcMode == "C"){
                        mDaysDays = "26";
                    }
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append(" * ((day_present)/ ");
                    objStrBld.Append(mDaysDays);
                    objStrBld.Append(")");
                    return objStrBld.ToString();
                }
            }
            // Present days with weekly offs. In modes B and C, the expression pro-rates to tot_day
            // - not_present, then deducts colformula / 30 (or / 26) for each day not covered by
            // paid days less weekly offs and paid holidays.
            if (p_day == DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.Yes && w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.Yes){
                if (mBasicCalcMode == "B"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 30 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off - paid_holiday)))");
                }
                else if (mBasicCalcMode == "C"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 26 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off - paid_holiday)))");
                }
                else{
                    // Other modes: colformula / tot_day times paid days less weekly offs and paid
                    // holidays.
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append("/ tot_Day * (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off - paid_holiday)");
                }
            
            }
            else if (p_day == DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.Yes && w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.No){
                if (mBasicCalcMode == "B"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 30 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy)))");
                }
                else if (mBasicCalcMode == "C"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 26 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy)))");
                }
                else{
                    // This shape differs from the one above only in grouping: the paid days
                    // divided by tot_day form the multiplier.
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append(" * ((day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy)/ tot_day)");
                }
            }
            else if (p_day == DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.No && w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.Yes){
                if (mBasicCalcMode == "B"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 30 * ((tot_day - not_present ) - (tot_day - wkly_off - paid_holiday)))");
                }
                else if (mBasicCalcMode == "C"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 26 * ((tot_day - not_present ) - (tot_day - wkly_off - paid_holiday)))");
                }
                else{
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append(" *((tot_Day - wkly_off - paid_holiday) / tot_Day)");
                }
            }
            else if (p_day == DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.Yes && w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.No_and_Present){
                if (mBasicCalcMode == "B"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 30 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off)))");
                }
                else if (mBasicCalcMode == "C"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / 26 * ((tot_day - not_present ) - (day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off)))");
                }
                else{
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append(" * ((day_present + sk_leave + othleave + priv_leave + l1 + l2 + l3 + l4 + l5 + cas_leave + compen_leave_enjoy - wkly_off)/ tot_Day)");
                }
            }
            else if (p_day == DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay.No && w_day == DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff.No_and_Present){
                if (mBasicCalcMode == "B"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append("  / 30 * ((tot_day - not_present) - (tot_day - wkly_off)))");
                }
                else if (mBasicCalcMode == "C"){
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(" / tot_day * (tot_day - not_present )) - (");
                    objStrBld.Append(colformula);
                    objStrBld.Append("  / 26 * ((tot_day - not_present) - (tot_day - wkly_off)))");
                }
                else{
                    objStrBld.Append("(");
                    objStrBld.Append(colformula);
                    objStrBld.Append(")");
                    objStrBld.Append(" * ((tot_Day - wkly_off)/ tot_Day) ");
                }
            }
            else{
                objStrBld.Append(colformula);
            }
            return objStrBld.ToString();
        }
        #region "Save"
        /// <summary>
        /// Copies one employee's calculated grid into objAttenBasketEmp and saves it. Grid reads
        /// are (row, column). Column 6 holds basic and attendance rows, column 14 net salary,
        /// columns 1 and 3 the a and d values, and column 5 the v values. Returns Save's result, or
        /// -1 after logging any exception.
        /// </summary>
        public int saveCalculatedSalary(FarPoint.Mvc.Spread.FpSpread sp, SalaryStructure objAttenBasketEmp, bool generatePayslip = false, List<DraroTro.BO.Salary.SalaryColumn> lstInce_EnchColumns = null, bool isReprocess = false)
        {
            String logRemarks = "";
            try
            {
                DaldeNix.DAL.SalaryStructureDB objSalaryStructureDB = null;
                objAttenBasketEmp.basic = SpreadFunctions.GetCellValue<double>(sp, 1, 6);
                objAttenBasketEmp.new_basic = SpreadFunctions.GetCellValue<double>(sp, 0, 6);
                // For attendance-posting pay types, the attendance, leave and net-pay cells are
                // not read, so the values already on the object are saved.
                if (objSalaryPayType != SalaryStructure.SalaryPayType.AttendencePosting)
                {
                    objAttenBasketEmp.wkly_off = SpreadFunctions.GetCellValue<double>(sp, 12, 6);
                    objAttenBasketEmp.tot_day = SpreadFunctions.GetCellValue<double>(sp, 2, 6);
                    objAttenBasketEmp.day_present = SpreadFunctions.GetCellValue<double>(sp, 3, 6);
                    objAttenBasketEmp.sk_leave = SpreadFunctions.GetCellValue<double>(sp, 4, 6);
                    objAttenBasketEmp.priv_leave = SpreadFunctions.GetCellValue<double>(sp, 5, 6);
                    objAttenBasketEmp.cas_leave = SpreadFunctions.GetCellValue<double>(sp, 6, 6);
                    objAttenBasketEmp.compen_leave_enjoy = SpreadFunctions.GetCellValue<double>(sp, 7, 6);
                    objAttenBasketEmp.ot_hours = SpreadFunctions.GetCellValue<double>(sp, 14, 6);
                    objAttenBasketEmp.compen_leave_accrued = SpreadFunctions.GetCellValue<double>(sp, 23, 6);
                    objAttenBasketEmp.leave_wo_pay = SpreadFunctions.GetCellValue<double>(sp, 9, 6);
                    objAttenBasketEmp.paid_holiday = SpreadFunctions.GetCellValue<double>(sp, 13, 6);
                    objAttenBasketEmp.day_absent = SpreadFunctions.GetCellValue<double>(sp, 10, 6);
                    objAttenBasketEmp.shift_1 = SpreadFunctions.GetCellValue<double>(sp, 15, 6);
                    objAttenBasketEmp.shift_2 = SpreadFunctions.GetCellValue<double>(sp, 16, 6);
                    objAttenBasketEmp.shift_3 = SpreadFunctions.GetCellValue<double>(sp, 17, 6);
                    // PL encashment comes from row cVarRows, not a fixed row like the other
                    // fields.
                    objAttenBasketEmp.PLEnch = SpreadFunctions.GetCellValue<double>(sp, cVarRows, 6);
                    objAttenBasketEmp.CLEnch = SpreadFunctions.GetCellValue<double>(sp, 19, 6);
                    objAttenBasketEmp.skench = SpreadFunctions.GetCellValue<double>(sp, 20, 6);
                    objAttenBasketEmp.OTEnch = SpreadFunctions.GetCellValue<double>(sp, 21, 6);
                    objAttenBasketEmp.COEnch = SpreadFunctions.GetCellValue<double>(sp, 22, 6);
                    objAttenBasketEmp.OthLeave = SpreadFunctions.GetCellValue<double>(sp, 8, 6);
                    objAttenBasketEmp.not_hours = SpreadFunctions.GetCellValue<double>(sp, 24, 6);
                    objAttenBasketEmp.L1 = SpreadFunctions.GetCellValue<double>(sp, 29, 6);
                    objAttenBasketEmp.L1_ench = SpreadFunctions.GetCellValue<double>(sp, 30, 6);
                    objAttenBasketEmp.L2 = SpreadFunctions.GetCellValue<double>(sp, 32, 6);
                    objAttenBasketEmp.L2_ench = SpreadFunctions.GetCellValue<double>(sp, 33, 6);
                    objAttenBasketEmp.L3 = SpreadFunctions.GetCellValue<double>(sp, 35, 6);
                    objAttenBasketEmp.L3_ench = SpreadFunctions.GetCellValue<double>(sp, 36, 6);
                    objAttenBasketEmp.L4 = SpreadFunctions.GetCellValue<double>(sp, 38, 6);
                    objAttenBasketEmp.L4_ench = SpreadFunctions.GetCellValue<double>(sp, 39, 6);
                    objAttenBasketEmp.L5 = SpreadFunctions.GetCellValue<double>(sp, 41, 6);
                    objAttenBasketEmp.L5_ench = SpreadFunctions.GetCellValue<double>(sp, 42, 6);
                    objAttenBasketEmp.net_sal = SpreadFunctions.GetCellValue<double>(sp, 1, 14);
                    objAttenBasketEmp.NetPaid = SpreadFunctions.GetCellValue<double>(sp, 0, 14);
                }

                objAttenBasketEmp.objEmpUnit.UnitID = Convert.ToInt32(objAttenBasketEmp.objEmpUnit.UnitID);
                objAttenBasketEmp.objCategory.CategoryID = Convert.ToInt32(objAttenBasketEmp.objCategory.CategoryID);
                objAttenBasketEmp.objGroup.GroupID = Convert.ToInt32(objAttenBasketEmp.objGroup.GroupID);
                objAttenBasketEmp.objDesignation.DesigId = Convert.ToInt32(objAttenBasketEmp.objDesignation.DesigId);
                // Fills a1..a60 from column 1 and d1..d60 from column 3 by reflection, with row
                // colCtr - 1. For example, a3 is row 2. A missing property name makes GetProperty
                // return null, SetValue then throws, and the method returns -1 through the catch.
                for (int colCtr = 1; colCtr <= 60; colCtr++)
                {
                    objAttenBasketEmp.GetType().GetProperty("a" + colCtr.ToString()).SetValue(objAttenBasketEmp, SpreadFunctions.GetCellValue<double>(sp, colCtr - 1, 1));
                    objAttenBasketEmp.GetType().GetProperty("d" + colCtr.ToString()).SetValue(objAttenBasketEmp, SpreadFunctions.GetCellValue<double>(sp, colCtr - 1, 3));
                }
                
                // v1..vN come from column 5, where N is cTotRows. This loop needs the same
                // reflection rule as the one above.
                for (int colCtr = 1; colCtr <= cTotRows; colCtr++)
                {
                    objAttenBasketEmp.GetType().GetProperty("v" + colCtr.ToString()).SetValue(objAttenBasketEmp, SpreadFunctions.GetCellValue<double>(sp, colCtr - 1, 5));
                }
                // This runs before Save so that whatever it sets on objAttenBasketEmp is stored
                // too.
                GetIncrEnchValues(lstInce_EnchColumns, objAttenBasketEmp);
                objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                int iRslt = objSalaryStructureDB.Save(objAttenBasketEmp);
                // A user log is written only for a positive save count with generatePayslip set. A
                // zero result is returned without any log.
                if (iRslt > 0)
                {
                    #region "user log"
                    if (generatePayslip)
                    {
                        SpinePayCommon.BO.UserLog objLog = new SpinePayCommon.BO.UserLog();
                        objLog.ModuleId = "Batch Process";
                        objLog.ActionId = (byte)SpinePayCommon.BO.UserLog.eActionType.Inserted;
                        // The remark states Processed, or Reprocessed with the P_Count run number,
                        // plus the employee code, month-year and batch code.
                        objLog.Remarks = string.Format("Salary {0} for Emp Code: {1} and Month Year: {2} for Batch: {3}", isReprocess ? string.Format("Reprocessed #{0}", objAttenBasketEmp.P_Count) : "Processed", objAttenBasketEmp.objEmployee.emp_t_code, objAttenBasketEmp.mnth_year, objAttenBasketEmp.objBatch.BatchCode);
                        AddLog(objLog);
                    }
                    #endregion
                }
                return iRslt;
            }
            catch (Exception ex)
            {
                // Any failure is written to the exception log and to the user log whether or not
                // generatePayslip is set. Returning -1 lets callers tell a failure apart from a
                // save count of 0.
                logRemarks = string.Format("Failed to generate salary slip for {0} and for month year - {1}", objAttenBasketEmp.objEmployee.emp_name, objAttenBasketEmp.mnth_year);
                System.Type objTypeOf = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save Calculated Salary.", ex, objTypeOf, ExceptionHandler.ExceptionType.Error);
                #region "user log"
                SpinePayCommon.BO.UserLog objLog = new SpinePayCommon.BO.UserLog();
                objLog.ModuleId = "Batch Process";
                objLog.ActionId = (byte)SpinePayCommon.BO.UserLog.eActionType.Inserted;
                objLog.Remarks = logRemarks;
                AddLog(objLog);
                #endregion
                return -1;
            }
        }
        #endregion
        /// <summary>
        /// Rewrites column references a1..a9 (and longer codes that start with them, such as a12)
        /// into their g-prefixed form. The second pass undoes the double prefix on tokens that
        /// already had it. For example, "a1+ga2" becomes "ga1+gga2" and then "ga1+ga2".
        /// </summary>
        private string returnGrossFormula(string frmla)
        {
            string str = "";
            str = frmla.Replace("a1", "ga1");
            str = str.Replace("a2", "ga2");
            str = str.Replace("a3", "ga3");
            str = str.Replace("a4", "ga4");
            str = str.Replace("a5", "ga5");
            str = str.Replace("a6", "ga6");
            str = str.Replace("a7", "ga7");
            str = str.Replace("a8", "ga8");
            str = str.Replace("a9", "ga9");
            str = str.Replace("gga1", "ga1");
            str = str.Replace("gga2", "ga2");
            str = str.Replace("gga3", "ga3");
            str = str.Replace("gga4", "ga4");
            str = str.Replace("gga5", "ga5");
            str = str.Replace("gga6", "ga6");
            str = str.Replace("gga7", "ga7");
            str = str.Replace("gga8", "ga8");
            str = str.Replace("gga9", "ga9");

            return str;
        }
        /// <summary>
        /// Returns the Code of the first grade setup whose Name exactly matches columnType, or an
        /// empty string when none matches.
        /// </summary>
        private string returnColumnCode(List<SpinePayCommon.BO.GradeSetup> objGradeSetupList, string columnType)
        {
            SpinePayCommon.BO.GradeSetup objGS = objGradeSetupList.Find(a => a.Name == columnType);
            if (objGS != null)
            {
                return objGS.Code;
            }
            return "";
        }
        /// <summary>
        /// Saves a single edited cell from row activeRowIndex. The row's keys come from fixed
        /// columns: 1 is the employee code, 2 the grade, 3 the month-year and 7 the month/daily
        /// flag. Uses the class-level objSalaryStructureDB, so it must be set before the call.
        /// Returns the save count, or -1 with ErrorMsg set.
        /// </summary>
        public int UpdateCommandSaveAtPaySalary(FarPoint.Mvc.Spread.FpSpread FpSpread1, int activeRowIndex, ArrayList EditedValues, bool IsMultipleSalaryStructure = false)
        {
            int modifiedIndex = 0;
            SpinePayCommon.BO.UserLog objLog = new SpinePayCommon.BO.UserLog();
            int empCode, monthYr, gradeId;
            String monthDaily;
            empCode = SpreadFunctions.GetCellValue<int>(FpSpread1, activeRowIndex, 1);
            monthYr = SpreadFunctions.GetCellValue<int>(FpSpread1, activeRowIndex, 3);
            gradeId = SpreadFunctions.GetCellValue<int>(FpSpread1, activeRowIndex, 2);
            monthDaily = SpreadFunctions.GetCellValue<String>(FpSpread1, activeRowIndex, 7);
            String columnCode = "";
            object cellValue = "";
            
            if (IsMultipleSalaryStructure)
            {
                objLog.ModuleId = "Salary Structure (Multiple)";
            }
            else
            {
                objLog.ModuleId = "At Pay Salary";
            }
            

            try
            {
                
                // Only the first entry that is not Unchanged is written to the grid and saved. If
                // no entry differs, modifiedIndex stays 0 and column 0 is used.
                for (int colCtr = 0; colCtr <= EditedValues.Count - 1; colCtr++)
                {
                    if (EditedValues[colCtr] != FarPoint.Web.Spread.FpSpread.Unchanged)
                    {
                        modifiedIndex = colCtr;
                        FpSpread1.ActiveSheetView.Cells[activeRowIndex, colCtr].Value = EditedValues[colCtr].ToString();
                        break;
                    }
                }
                // The column's header tag is used as both the SalaryStructure property name and
                // the database column name.
                columnCode = SpreadFunctions.GetColumnHeaderTag(FpSpread1, modifiedIndex);
                cellValue = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, modifiedIndex);
                #region "Status Set"
                // Setting column 0 to 1 marks the row's status as edited.
                FpSpread1.ActiveSheetView.Cells[activeRowIndex, 0].Value = 1;
                #endregion
                // Column 7 holds the month/daily flag, so its value is saved as a string instead
                // of the number read above.
                if (modifiedIndex == 7)
                {
                    monthDaily = SpreadFunctions.GetCellValue<String>(FpSpread1, activeRowIndex, S_MONTH_DAILY);
                    cellValue = monthDaily;
                }
                int cnt = 0;
                // When no row exists for this employee and month, a new structure holding only the
                // keys and the edited column is inserted. Otherwise just that one column is
                // updated.
                if (objSalaryStructureDB.CheckIfExists(empCode, monthYr, 0) == false)
                {
                    SalaryStructure tmpObject = new SalaryStructure();
                    tmpObject.objEmployee.emp_code = empCode;
                    tmpObject.mnth_year = monthYr;
                    tmpObject.objGrade.GradeId = gradeId;
                    tmpObject.month_daily = monthDaily;

                    // cellValue must match the property's type, otherwise SetValue throws and the
                    // catch returns -1.
                    tmpObject.GetType().GetProperty(columnCode).SetValue(tmpObject, cellValue);
                    cnt = objSalaryStructureDB.Save(tmpObject);
                    #region "user log"
                    if (cnt > 0)
                    {
                        objLog.ActionId = (byte)UserLog.eActionType.Inserted;
                        objLog.Remarks = string.Format("{0} inserted row with column {1} having value {2} for emp_code : {3} and mnth_year : {4}", objLog.ModuleId, columnCode, cellValue, empCode, monthYr);
                        AddLog(objLog);
                    }
                    else
                    {
                        objLog.ActionId = (byte)UserLog.eActionType.Inserted;
                        objLog.Remarks = string.Format("{0} failed to insert row with column {1} having value {2} for emp_code : {3} and mnth_year : {4}", objLog.ModuleId, columnCode, cellValue, empCode, monthYr);
                        AddLog(objLog);
                    }
                    #endregion
                }
                else
                {
                    Dictionary<String, Object> dictUpdateValue = new Dictionary<String, Object>();
                    dictUpdateValue.Add(columnCode, cellValue);
                    // The update passes a one-entry column-to-value dictionary along with the
                    // month-year and employee code.
                    cnt = objSalaryStructureDB.Save(dictUpdateValue, monthYr, empCode, "");
                    #region "user log"
                    if (cnt > 0)
                    {
                        objLog.ActionId = (byte)UserLog.eActionType.Updated;
                        objLog.Remarks = string.Format("{0} updated column {1} with value {2} for emp_code : {3} and mnth_year : {4}", objLog.ModuleId, columnCode, cellValue, empCode, monthYr);
                        AddLog(objLog);
                    }
                    else
                    {
                        objLog.ActionId = (byte)UserLog.eActionType.Inserted;
                        objLog.Remarks = string.Format("{0} failed to updated row with column {1} having value {2} for emp_code : {3} and mnth_year : {4}", objLog.ModuleId, columnCode, cellValue, empCode, monthYr);
                        AddLog(objLog);
                    }
                    #endregion
                }
                return cnt;
            }
            catch (Exception ex)
            {
                #region "user log"
                objLog.ActionId = (byte)UserLog.eActionType.Inserted;
                objLog.Remarks = string.Format("{0} failed to save column {1} having value {2} for emp_code : {3} and mnth_year : {4}", objLog.ModuleId, columnCode, cellValue, empCode, monthYr);
                AddLog(objLog);
                #endregion
                // The caller can show ErrorMsg, which names the column that failed to save.
                ErrorMsg = SylaTec.Properties.Resources.BasketColumnSaveError + " : " + columnCode;
                return -1;
            }
        }

        #endregion
    }
}
