/*
 * Runs salary arrears. It lists the employees who are due arrears between two months. For each
 * month in the range it recalculates each selected employee's pay with the arrears slab types in
 * force. It then saves the difference as an arrears batch row dated to the paid-in month. The
 * constructor decrypts the company code once, and every database and manager object is built from
 * that code and the user identity. Save checks that no full-month salary blocks a month range and
 * that tax slabs exist, then swaps the column slabs. It then walks month by month and employee by
 * employee, saving each employee-month as it goes. AssignDaysToBasketArrears moves attendance
 * figures between structures along that path.
 */
using FarPoint.Mvc.Spread;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BLL.Reim;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.Helpers;
using DraroTro.BO.Salary.ListView;
using DraroTro.BO.Tax;
using DaldeNix.BLL.Tax;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Every instance works for the one company whose code is decrypted in the constructor, and
    /// every call uses that code and identity.
    /// </summary>
    public class ArrearsManager
    {
        public static string MODULENAME = "Arrears";

        #region Declare Variables

        /// <summary>
        /// Given to Type.GetType when an exception is logged, so it must match this class's full
        /// name for the log to receive a resolved type rather than null.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.ArrearsManager";
        /// <summary>
        /// Created in the constructor with the decrypted company code, and used here only to list
        /// the employees eligible for arrears.
        /// </summary>
        private DaldeNix.DAL.ArrearsDB objArrearsDB;
        private int retVal = 0;
        /// <summary>
        /// Holds the plain company code that every database object built in this class receives.
        /// Any object created before the constructor sets it would get an empty string.
        /// </summary>
        string mCompanyCode = string.Empty;
        /// <summary>
        /// Kept so each call can build the managers it needs for the same user.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Passed as the message text whenever an exception is logged from this class.
        /// </summary>
        string ErrorMsg = "";

        #endregion Declare Variables

        #region Constructor

        /// <summary>
        /// The identity carries the company code in encrypted form. Decrypting it here, before the
        /// ArrearsDB is created, is what lets that database object and every later one use the
        /// plain code.
        /// </summary>
        public ArrearsManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objArrearsDB = new DaldeNix.DAL.ArrearsDB(mCompanyCode, objSpineUserIdentity, null);
        }

        #endregion Constructor

        /// <summary>
        /// Returns employees eligible for arrears between the two months, to be paid in
        /// AdjustInMnth_Year; null on error.
        /// </summary>
        public List<Employee> GetEmpForArrearProcess(StandardFilters objStandardFilters, int fromMnthYear, int toMnthYear, int AdjustInMnth_Year)
        {
            // The month arguments are month-year integers. They are widened to dates here, from
            // the first day of the first month to the last day of the last month, plus both ends
            // of the paid-in month. The database call receives both the integers and the dates.
            try
            {
                List<Employee> lstEmployee = null;
                DateTime FromDate = CommonFunctions.GetStartDateOfMonth(fromMnthYear);
                DateTime ToDate = CommonFunctions.GetLastDateOfMonth(toMnthYear);
                DateTime PaidInMonthStart = CommonFunctions.GetStartDateOfMonth(AdjustInMnth_Year);
                DateTime PaidInMonthEnd = CommonFunctions.GetLastDateOfMonth(AdjustInMnth_Year);

                // The Arrears settle type is passed so that only employees matching that
                // settlement kind come back.
                lstEmployee = objArrearsDB.GetEmpForArrearProcess(objStandardFilters, fromMnthYear, toMnthYear, FromDate, ToDate, SpinePayFilters.EmpSettleType.Arrears, PaidInMonthStart, PaidInMonthEnd);

                return lstEmployee;
            }
            catch (Exception ex)
            {
                // Errors are logged as serious SQL errors and reported to the caller only as a
                // null list.
                System.Type _classNameType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, _classNameType, ExceptionHandler.ExceptionType.Serious_sql);
                return null;
            }
        }

        /// <summary>
        /// Returns false with ErrMsg set on a validation or save failure; on an exception it
        /// returns false and ErrMsg may be empty.
        /// </summary>
        public bool Save(FpSpread FpSpread1, StandardFilters objStandardFilters, List<SalaryDaysListView> lstEmployee, BatchMast objBatchMast, int fromMnthYear, int toMnthyear, int PaidInMnthYear, 
            ref string ErrMsg)
        {
            // Any exception in the validation, the month loop or the saves ends here and returns
            // false. Rows already saved for earlier employee-months remain saved.
            try
            {
                // Set below to the April that opens the financial year of fromMnthYear. Only the
                // tax check reads it.
                int PayRollMnthYear = 0;
                // Collects the rows to save. It is emptied after each save, so it never holds more
                // than one employee-month at a time.
                List<SalaryStructure> lstDataIN = new List<SalaryStructure>();
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                ColumnSetupManager objColumnSetupManager = new ColumnSetupManager(objSpineUserIdentity);
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                // Three managers differ only by pay type. The Arrears one loads, fills and saves
                // the arrears spread. The FULL_MONTH one supplies the paid-in-month check, each
                // month's attendance structures and the mid-month spread. The AMOUNT one supplies
                // the amount structure that each employee must have.
                SalaryStructureManager SalaryStructureManagerArrears = new SalaryStructureManager(SalaryStructure.SalaryPayType.Arrears, objSpineUserIdentity);
                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.FULL_MONTH, objSpineUserIdentity);
                SalaryStructureManager SalaryStructureManagerAmount = new SalaryStructureManager(SalaryStructure.SalaryPayType.AMOUNT, objSpineUserIdentity);

                EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                List<Employee> lstEmployeeMaster = new List<Employee>();
                // Saves the caller's employee filter so it can be put back after the checks.
                string empCodeTemp = objStandardFilters.EmployeeID;
                // The employee filter is narrowed to the selected employees only for the checks
                // below and restored before the master list is read.
                if (lstEmployee != null && lstEmployee.Count > 0)
                    objStandardFilters.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(lstEmployee.Select(x => x.emp_code).ToList());
                // A month range is refused when full-month salary already exists for the paid-in
                // month.
                if (fromMnthYear != toMnthyear && objSalaryStructureManager.GetList(objStandardFilters, 0, PaidInMnthYear, 0, 0, false, "", 0)?.Count() > 0)
                {
                    // This check runs only for a range. A single month passes even when the
                    // paid-in month already holds full-month salary.
                    ErrMsg = "The paidin month for some employee/s is already processed and the selection contains month range";
                    return false;
                }
                // Picks the April that opens the financial year holding fromMnthYear, e.g. 202307
                // gives 202304 and 202302 gives 202204.
                if (CommonFunctions.GetMnthFromMnthYear(fromMnthYear) > 3)
                {
                    PayRollMnthYear = Convert.ToInt32(CommonFunctions.GetYearFromMnthYear(fromMnthYear).ToString() + "04");
                }
                else
                {
                    PayRollMnthYear = Convert.ToInt32(((CommonFunctions.GetYearFromMnthYear(fromMnthYear)) - 1).ToString() + "04");
                }

                // The tax check takes the year from the April value, so every month of one
                // financial year checks the same tax year.
                if (!IsTaxSlabTaxLimitExist(PayRollMnthYear))
                {
                    // The message names the financial year that begins with the first day of
                    // fromMnthYear, the same year that failed the check.
                    ErrMsg = $"Tax Slab / Tax Limit does not exist for FY {CommonFunctions.GetFinancialYear(CommonFunctions.GetStartDateOfMonth(fromMnthYear))}";
                    return false;
                }
                // Restores the caller's filter, so the employee master list follows the original
                // filter, not the selection.
                objStandardFilters.EmployeeID = empCodeTemp;
                // Read with the caller's own filter. Later, PAN and TDS checks look up each
                // employee here, and an employee who is missing gets no forced TDS rate.
                lstEmployeeMaster = objEmployeeManager.GetList(objStandardFilters);
                List<ColumnSetup> lstColumnSetup = objColumnSetupManager.GetList(false);
                // Column setup and the "Process" application settings are read once and passed to
                // every spread fill and save in the loop.
                List<AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process", false);

                SuplimenSetup suplimenSetup = new SuplimenSetup();
                // Only the exact value "1" turns on rate-based TDS. An empty or missing setting
                // leaves it off.
                suplimenSetup.TDSRateBased = ((AppSetUpManager.GetSetupValue(lstAppSetUp, "CalTDSArrears") == "1") ? true : false);

                string ResValue = AppSetUpManager.GetSetupValue(lstAppSetUp, "DoNotRestrictPF");
                // A blank setting counts as 0. A value that is not a number makes Convert.ToByte
                // throw, so the catch ends the whole save with false.
                byte DoNotRestrictPF = string.IsNullOrWhiteSpace(ResValue) ? Convert.ToByte("0") : Convert.ToByte(ResValue);

                List<SalaryColumn> lstSalaryColumnArrears = objSalaryColumnManager.GetList();
                var lstSalaryColumnActual = lstSalaryColumnArrears;

                // The slab type is swapped to the arrears slab for the run, keeping the normal
                // slab in Actual_f_slab; lstSalaryColumnActual is the same list as
                // lstSalaryColumnArrears, so both names see the swap.
                lstSalaryColumnActual.ForEach(a => a.Actual_f_slab = a.f_slab);
                // Must run after the copy above, or the original slab value is lost.
                lstSalaryColumnActual.ForEach(a => a.f_slab = a.f_slab_Arrears);

                // Months come back for the whole range and are sorted by month-year, so
                // employee-months are saved in calendar order.
                var lstMonth = objSalaryMonthDB.GetList(0, 0, fromMnthYear, toMnthyear).OrderBy(a => a.mnth_year).ToList();
                foreach (SalaryMonth objSalaryMonth in lstMonth)
                {
                    // A fresh process database object is built for each month. It is given the
                    // restored caller filter, not the narrowed selection.
                    SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(this.mCompanyCode, objSpineUserIdentity, objStandardFilters);
                    // Reads rows from the arrears history table that PushEmpPayToEmpPayHis fills
                    // further down.
                    SalaryStructureManager SalaryStructureManagerArrearsTable = new SalaryStructureManager(SalaryStructure.SalaryPayType.ARREARS_DATE_WISE, objSpineUserIdentity);
                    // This month's full-month structures. Each employee's attendance structure is
                    // taken from here, and so is the separate copy handed to CalculateArrears.
                    var lstsalaryStructureManager = objSalaryStructureManager.GetList(objStandardFilters, 0, objSalaryMonth.mnth_year, 0, 0, false, "", 0);

                    SalaryStructureManager SalaryStructureManagerAttendance = new SalaryStructureManager(SalaryStructure.SalaryPayType.ATTENDANCE, objSpineUserIdentity);
                    // Attendance-type structures for this month. The employee's match becomes the
                    // structure that the mid-month spread is filled from.
                    var lstStructManagerSuppl = SalaryStructureManagerAttendance.GetList(objStandardFilters, 0, objSalaryMonth.mnth_year, 0, 0, false, "", 0);

                    // Month argument 0, so the list is not tied to this month. It is still read
                    // again for every month.
                    var lstsalaryStructureManagerAmount = SalaryStructureManagerAmount.GetList(objStandardFilters, 0, 0, 0, 0, false, "", 0);
                    SalaryStructureManager SalaryStructureManagerSuppl = new SalaryStructureManager(SalaryStructure.SalaryPayType.SUPPLEMENTORY, objSpineUserIdentity);
                    // The two supplementary reads differ only by the flag argument, "A" here and
                    // "S" on the next line.
                    var tmpStructureAttnAdhoc = SalaryStructureManagerSuppl.GetList(objStandardFilters, 0, objSalaryMonth.mnth_year, 0, 0, false, "A", 0);
                    var tmpStructureAttnCompSalAdhoc = SalaryStructureManagerSuppl.GetList(objStandardFilters, 0, objSalaryMonth.mnth_year, 0, 0, false, "S", 0);

                    // Keeps only the "S" rows that carry at least one nonzero day, leave, shift or
                    // overtime figure. A row with all ten fields at zero is dropped, and a null
                    // list stays null.
                    var tmpStructureAttnCompSalAdhocSubset = tmpStructureAttnCompSalAdhoc?
                                                                .Where(x => x.day_present != 0 || x.day_paid != 0 || x.leave_wo_pay != 0 || x.paid_holiday != 0 || 
                                                                            x.PLEnch != 0 || x.ot_hours != 0 || x.shift_1 != 0 || x.shift_2 != 0 || 
                                                                            x.shift_3 != 0 || x.not_hours != 0)
                                                                .ToList();

                    if (tmpStructureAttnCompSalAdhocSubset != null)
                    {
                        // Creates the list when the "A" read returned nothing, so the filtered "S"
                        // rows still have somewhere to go.
                        if (tmpStructureAttnAdhoc == null)
                        {
                            tmpStructureAttnAdhoc = new List<SalaryStructure>();
                        }
                        // From here on, the "A" list holds both kinds of rows. This merged list is
                        // the one handed to CalculateArrears.
                        tmpStructureAttnAdhoc.AddRange(tmpStructureAttnCompSalAdhocSubset);
                    }


                    // The two employee views differ only by the last flag. The false view is used
                    // for the arrears fill and CalculateArrears, and the true view for the
                    // mid-month fill. An employee missing from either view is passed on as null.
                    List<SalaryProcessEmployeeListView> lstEmployeeOrig = objSalaryProcessDB.SalaryProcessEmployeeList(objStandardFilters, objSalaryMonth.mnth_year, 0, "atten", false);
                    List<SalaryProcessEmployeeListView> lstEmployeeSuppl = objSalaryProcessDB.SalaryProcessEmployeeList(objStandardFilters, objSalaryMonth.mnth_year, 0, "atten", true);

                    // These three are reassigned for each processed employee, so they never carry
                    // values from one employee into the next.
                    List<SalaryColumn> lstSalaryColumnOrig = null;
                    List<SalaryColumn> lstSalaryColumnSuppl = null;
                    List<SalaryStructure> lstOldAmt = null;
                    // Walks the caller's selection. A null lstEmployee passed the filter check
                    // earlier but throws here, and the catch returns false.
                    foreach (SalaryDaysListView objEmployee in lstEmployee)
                    {
                        var objEmployeeOrg = lstEmployeeOrig.Where(a => a.emp_code == objEmployee.emp_code).FirstOrDefault();
                        var objEmployeeSuppl = lstEmployeeSuppl.Where(a => a.emp_code == objEmployee.emp_code).FirstOrDefault();
                        var objStructureAttendance = (lstsalaryStructureManager != null) ? lstsalaryStructureManager.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).FirstOrDefault() : null;
                        // Same query and same list as the line above. The line above may later be
                        // replaced by the mid-month result, while this one keeps the month's own
                        // lookup for CalculateArrears.
                        var objStructureAttendanceCurr = (lstsalaryStructureManager != null) ? lstsalaryStructureManager.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).FirstOrDefault() : null;
                        var objStructureAttendanceADH = (lstStructManagerSuppl != null) ? lstStructManagerSuppl.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).FirstOrDefault() : null;
                        var lstStructureAmt = (lstsalaryStructureManagerAmount != null) ? lstsalaryStructureManagerAmount.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).FirstOrDefault() : null;

                        // Reset for each employee. It records whether the arrears date fell inside
                        // this month after its first day.
                        bool siMidCompletionArrears = false;
                        // All three structures are required; without any of them processing stops
                        // for the whole run, not just this employee.
                        if (objStructureAttendance != null && objStructureAttendanceADH != null && lstStructureAmt != null)
                        {
                            #region Arrears EmpPayHistory
                            // The current pay is copied to the arrears history table first; the
                            // history row read back below depends on it.
                            int resultArrearsPayHis = objSalaryProcessDB.PushEmpPayToEmpPayHis(objSalaryMonth, SpinePayFilters.EmpSettleType.None, objEmployee.emp_code, "EmpPayHisArrears", PaidInMnthYear);
                            // A push result of zero or less ends the whole run with false. ErrMsg
                            // is left as it was.
                            if (resultArrearsPayHis <= 0)
                                return false;

                            // Reads this employee's arrears history rows for the month being
                            // recalculated and the paid-in month.
                            var lstArrearsPayHistory = SalaryStructureManagerArrearsTable.GetList(objStandardFilters, objEmployee.emp_code, objSalaryMonth.mnth_year, 0, 0, false, "", PaidInMnthYear);
                            // Batchid 0 marks the history row just pushed for this run; if none is
                            // found, the grade lookup below throws and the method returns false
                            // through the catch.
                            var objArrearsPayHistory = lstArrearsPayHistory?.Where(a => a.objBatch.Batchid == 0).FirstOrDefault();

                            // Both column variables point to the same list, now on arrears slabs,
                            // so the two filters differ only by grade. This one uses the grade in
                            // the history row, which is the grade for the recalculated month.
                            lstSalaryColumnOrig = lstSalaryColumnArrears.Where(a => a.objGrade.GradeId == objArrearsPayHistory.objGrade.GradeId).ToList();
                            // This one uses the employee's current grade from the selection.
                            lstSalaryColumnSuppl = lstSalaryColumnActual.Where(a => a.objGrade.GradeId == objEmployee.gradeId).ToList();
                            #endregion

                            // lstSuplimen holds only the filtered "S" rows for this employee.
                            // lstOldAmt takes this employee's rows from the merged "A" and "S"
                            // list.
                            var lstSuplimen = tmpStructureAttnCompSalAdhocSubset?.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).ToList();
                            lstOldAmt = tmpStructureAttnAdhoc?.Where(a => a.objEmployee.emp_code == objEmployee.emp_code).ToList();

                            // Mid-month case: the arrears date falls inside this month but not on
                            // its first day, so only the days from that date are recalculated at
                            // the revised rates.
                            if (objEmployee.DateArrears != objSalaryMonth.DtFrom1 && objEmployee.DateArrears >= objSalaryMonth.DtFrom1 && objEmployee.DateArrears <= objSalaryMonth.DtTo1)
                            {
                                // Example: a month from the 1st to the 31st with an arrears date
                                // of the 11th takes this branch. An arrears date on the 1st, or
                                // outside the month, does not.
                                siMidCompletionArrears = true;

                                // Days from the arrears date to month end, e.g. 31 days with an
                                // arrears date of the 11th gives 31 - 10 = 21, assuming
                                // GetDaysDiff counts whole days between the dates.
                                double TotalDays = objSalaryMonth.tot_day - CommonFunctions.GetDaysDiff(objEmployee.DateArrears, objSalaryMonth.DtFrom1);

                                // Absence and leave without pay after the arrears date replace the
                                // month's full figures when they are given.
                                if (objEmployee.post_absent != null)
                                {
                                    // post_absent and post_leave_wo_pay may be null. In that case
                                    // the month's own absence or leave without pay figure stays in
                                    // the sum below.
                                    objStructureAttendance.day_absent = Convert.ToDouble(objEmployee.post_absent);
                                }

                                if (objEmployee.post_leave_wo_pay != null)
                                {
                                    objStructureAttendance.leave_wo_pay = Convert.ToDouble(objEmployee.post_leave_wo_pay);
                                }

                                // Paid days are the remaining days less absence and leave without
                                // pay; present days further exclude paid leaves.
                                double total = TotalDays - (objStructureAttendance.day_absent + objStructureAttendance.leave_wo_pay);
                                // Example: 21 remaining days with 2 absent and 1 leave without pay
                                // gives 18 paid days. With 3 days of paid leave on top, that gives
                                // 15 present days.
                                objStructureAttendance.day_paid = total;
                                objStructureAttendance.day_present = total - (objStructureAttendance.sk_leave + objStructureAttendance.priv_leave
                                    + objStructureAttendance.cas_leave + objStructureAttendance.compen_leave_enjoy + objStructureAttendance.OthLeave + objStructureAttendance.L1 + objStructureAttendance.L2 +
                                    objStructureAttendance.L3 + objStructureAttendance.L4 + objStructureAttendance.L5);
                                // Pours these recalculated days into the attendance-type
                                // structure. AssignEmpPayHis is true, so the slab column values
                                // are not copied in this call.
                                AssignDaysToBasketArrears(objStructureAttendance, objStructureAttendanceADH, lstSuplimen, lstSalaryColumnOrig, false, true, siMidCompletionArrears);

                                // The spread is cleared and reloaded before each fill so values
                                // from the previous employee or month do not carry over.
                                FpSpread1.Rows.Remove(0, FpSpread1.Rows.Count);
                                FpSpread1.Columns.Remove(0, FpSpread1.Columns.Count);

                                // Loads the full-month spread layout, which the mid-month fill
                                // below depends on.
                                objSalaryStructureManager.salarySpreadLoad(FpSpread1);

                                // Earlier supplementary amounts for this employee are added into
                                // the attendance structure field by field so the mid-month
                                // reprocess sees the full amount already paid.
                                if (lstOldAmt != null && lstOldAmt.Count > 0)
                                {
                                    foreach (var item in lstOldAmt)
                                    {
                                        objStructureAttendanceADH.basic += item.basic;
                                        objStructureAttendanceADH.new_basic += item.new_basic;
                                        objStructureAttendanceADH.net_sal += item.net_sal;
                                        objStructureAttendanceADH.NetPaid += item.NetPaid;

                                        // Properties a1 to a60, d1 to d60 and v1 to v200 must
                                        // exist on SalaryStructure; a missing one makes
                                        // GetProperty return null and throws.
                                        for (int i = 1; i <= 60; i++)
                                        {
                                            objStructureAttendanceADH.GetType().GetProperty("a" + i.ToString()).SetValue(objStructureAttendanceADH, Convert.ToDouble(objStructureAttendanceADH.GetType().GetProperty("a" + i.ToString()).GetValue(objStructureAttendanceADH)) + Convert.ToDouble(item.GetType().GetProperty("a" + i.ToString()).GetValue(item)));
                                            objStructureAttendanceADH.GetType().GetProperty("d" + i.ToString()).SetValue(objStructureAttendanceADH, Convert.ToDouble(objStructureAttendanceADH.GetType().GetProperty("d" + i.ToString()).GetValue(objStructureAttendanceADH)) + Convert.ToDouble(item.GetType().GetProperty("d" + i.ToString()).GetValue(item)));
                                        }

                                        // Variable fields run to 200, unlike the 60 earnings and
                                        // deductions above.
                                        for (int i = 1; i <= 200; i++)
                                        {
                                            objStructureAttendanceADH.GetType().GetProperty("v" + i.ToString()).SetValue(objStructureAttendanceADH, Convert.ToDouble(objStructureAttendanceADH.GetType().GetProperty("v" + i.ToString()).GetValue(objStructureAttendanceADH)) + Convert.ToDouble(item.GetType().GetProperty("v" + i.ToString()).GetValue(item)));
                                        }
                                    }

                                    // This employee's supplementary rows are dropped once merged
                                    // so CalculateArrears does not subtract them again.
                                    tmpStructureAttnAdhoc = tmpStructureAttnAdhoc?.Where(a => a.objEmployee.emp_code != objEmployee.emp_code).ToList();
                                }

                                // The mid-month fill uses the history-grade columns and the
                                // supplementary employee view. On failure, the manager's own error
                                // text is returned.
                                if (!objSalaryStructureManager.salarySpreadFill(FpSpread1, lstSalaryColumnOrig, objEmployeeSuppl, objStructureAttendanceADH, lstColumnSetup, lstAppSetUp, 
                                    suplimenSetup, true, true, false))
                                {
                                    ErrMsg = objSalaryStructureManager.ErrorMsg;
                                    return false;
                                }

                                // The mid-month result replaces the attendance structure used for
                                // the arrears calculation below.
                                objStructureAttendance = objSalaryStructureManager.ReprocessSalaryForMidMonth(FpSpread1, objStructureAttendanceADH);
                            }

                            // Supplementary days are added only when the month is not mid-month,
                            // since in the mid-month case they were already merged above.
                            AssignDaysToBasketArrears(objStructureAttendance, objArrearsPayHistory, siMidCompletionArrears ? null : lstSuplimen, lstSalaryColumnSuppl, false, false, siMidCompletionArrears);
                            FpSpread1.Rows.Remove(0, FpSpread1.Rows.Count);
                            FpSpread1.Columns.Remove(0, FpSpread1.Columns.Count);
                            // The arrears layout replaces whatever the mid-month step left in the
                            // spread.
                            SalaryStructureManagerArrears.salarySpreadLoad(FpSpread1);

                            // Fills the arrears spread from the history row at the current grade's
                            // columns. On failure, the else branch returns the arrears manager's
                            // error text.
                            if (SalaryStructureManagerArrears.salarySpreadFill(FpSpread1, lstSalaryColumnSuppl, objEmployeeOrg, objArrearsPayHistory, lstColumnSetup, lstAppSetUp, 
                                suplimenSetup, true, true, false))
                            {
                                // After the arrears fill, the day and leave fields are reset to
                                // zero so the saved arrears row carries amounts only.
                                AssignDaysToBasketArrears(objStructureAttendance, objArrearsPayHistory, null, lstSalaryColumnSuppl, true);

                                // Finds the employee's master record so PAN and professional
                                // status can decide whether a fixed TDS rate applies.
                                Employee objEmp = lstEmployeeMaster.Where(x => x.emp_code == objArrearsPayHistory.objEmployee.emp_code).FirstOrDefault();
                                // Row 2, column 14 of the first sheet is the tax cell the rate is
                                // written into.
                                byte istaxcolno = 2, taxcolno = 14;
                                bool isAdhocTDScutEmp = false;
                                //For PAN UnLinked/Non Avilable
                                if (objEmp != null && (objEmp.IsProfessional == "Y" || string.IsNullOrWhiteSpace(objEmp.Pan_no_new)
                                    || objEmp.Pan_no_new.ToUpper() == "PANNOTAVBL" || objEmp.IsAdharPanLink == 0))
                                {
                                    // Written before saveCalculatedSalary so the calculated
                                    // amounts include the employee's fixed TDS rate.
                                    FpSpread1.Sheets[0].Cells[istaxcolno, taxcolno].Value = objEmp.TDSRate;
                                    isAdhocTDScutEmp = true;
                                }

                                // This result is overwritten by the batch save result further
                                // down.
                                int result = SalaryStructureManagerArrears.saveCalculatedSalary(FpSpread1, objArrearsPayHistory);

                                // A non-null return means the arrears were worked out into the
                                // history row. A null return ends the run with false, and no
                                // message is set.
                                if (SalaryStructureManagerSuppl.CalculateArrears(FpSpread1, objStructureAttendance, objArrearsPayHistory, 
                                    lstSalaryColumnOrig, lstSalaryColumnSuppl, tmpStructureAttnAdhoc, lstAppSetUp, lstColumnSetup, objEmployeeOrg, 
                                    objStructureAttendanceCurr, isAdhocTDScutEmp) != null)
                                {
                                    // The history row now holds the arrears amounts and is the row
                                    // that gets saved.
                                    lstDataIN.Add(objArrearsPayHistory);

                                    // lstDataIN holds one row at a time here, so each
                                    // employee-month is saved as its own call against the same
                                    // batch.
                                    if (lstDataIN.Count > 0)
                                    {
                                        SuplimenDB objSuplimenDB = new SuplimenDB(this.mCompanyCode, objSpineUserIdentity, objStandardFilters);

                                        // The batch is always saved as an arrears batch in the
                                        // paid-in month, whatever month is being recalculated.
                                        objBatchMast.BatchFor = (byte)SpinePayCommon.BO.Constants.BatchType.Arrears;
                                        objBatchMast.mnth_year = PaidInMnthYear;
                                        // Only a negative result counts as failure. Zero is
                                        // treated as saved.
                                        result = objSuplimenDB.Save(lstColumnSetup, lstAppSetUp, lstDataIN, objBatchMast, DoNotRestrictPF, ref ErrMsg);
                                        if (result < 0)
                                        {
                                            if (!string.IsNullOrWhiteSpace(ErrMsg))
                                            {
                                                ErrMsg = $"Failed to save Arrears As {ErrMsg}";
                                            }
                                            else
                                            {
                                                ErrMsg = "Failed to save Arrears.";
                                            }
                                            return false;
                                        }

                                        // Reimbursement values are refreshed per month for the
                                        // employees just saved.
                                        var lstMnthYear = lstDataIN.Select(a => a.mnth_year).Distinct().ToList();
                                        ReimMasterManager objReimMasterManager = new ReimMasterManager(objSpineUserIdentity);
                                        foreach (var mnthYr in lstMnthYear)
                                        {
                                            var lstEmpCodes = lstDataIN.Where(a => a.mnth_year == mnthYr).Select(a => a.objEmployee.emp_code).ToList();
                                            // Each distinct month gets one reimbursement update
                                            // for its employee codes. The year is taken from that
                                            // month-year.
                                            objReimMasterManager.UpdateReimValues(new StandardFilters() { EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(lstEmpCodes) }, CommonFunctions.GetYearFromMnthYear(mnthYr), null, mnthYr, true);
                                        }

                                        // Cleared so the next employee's save does not write this
                                        // row again.
                                        lstDataIN.Clear();
                                    }
                                }
                                else
                                    return false;
                            }
                            else
                            {
                                ErrMsg = SalaryStructureManagerArrears.ErrorMsg;
                                return false;
                            }
                        }
                        else
                        {
                            // The default message names the employee and the month whose
                            // attendance structures were missing.
                            ErrMsg = $"We did not find salary structure history for Code : {objEmployee.emp_t_code} in {objSalaryMonth.mnth_year_name}.";
                            // A missing amount structure gives the more general message.
                            if (lstStructureAmt == null)
                                ErrMsg = $"We did not find salary structure for Code : {objEmployee.emp_t_code}.";

                            // Stops the whole run, not just this employee. Earlier saves in the
                            // run are kept.
                            return false;
                        }
                    }
                }

                // Earlier employee-months stay saved if a later one fails; each save happens as
                // the loop goes.
                return true;
            }
            catch (Exception ex)
            {
                // Logged as a serious SQL error. The caller sees only false, and ErrMsg may still
                // be empty.
                System.Type _classNameType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, _classNameType, ExceptionHandler.ExceptionType.Serious_sql);
                return false;
            }
        }

        /// <summary>
        /// Copies days, increments and adhoc leaves from the attendance structure plus the sum of
        /// supplementary rows into the target; a null supplementary list adds 0. With ResetDays
        /// every such field becomes 0. Net salary and net paid are always zeroed.
        /// </summary>
        private void AssignDaysToBasketArrears(SalaryStructure objAtten, SalaryStructure objArrearsPayHistory, List<SalaryStructure> lstSuplimen, List<SalaryColumn> lstSalaryColumn,
            bool ResetDays = false, bool AssignEmpPayHis = false, bool isMidArrear = false)
        {
            #region Days
            objArrearsPayHistory.tot_day = !ResetDays ? objAtten.tot_day + Convert.ToDouble(lstSuplimen?.Sum(a => a.tot_day)) : 0;
            objArrearsPayHistory.day_paid = !ResetDays ? objAtten.day_paid + Convert.ToDouble(lstSuplimen?.Sum(a => a.day_paid)) : 0;
            objArrearsPayHistory.day_present = !ResetDays ? objAtten.day_present + Convert.ToDouble(lstSuplimen?.Sum(a => a.day_present)) : 0;
            objArrearsPayHistory.sk_leave = !ResetDays ? objAtten.sk_leave + Convert.ToDouble(lstSuplimen?.Sum(a => a.sk_leave)) : 0;
            objArrearsPayHistory.priv_leave = !ResetDays ? objAtten.priv_leave + Convert.ToDouble(lstSuplimen?.Sum(a => a.priv_leave)) : 0;
            objArrearsPayHistory.cas_leave = !ResetDays ? objAtten.cas_leave + Convert.ToDouble(lstSuplimen?.Sum(a => a.cas_leave)) : 0;
            objArrearsPayHistory.compen_leave_enjoy = !ResetDays ? objAtten.compen_leave_enjoy + Convert.ToDouble(lstSuplimen?.Sum(a => a.compen_leave_enjoy)) : 0;
            objArrearsPayHistory.compen_leave_accrued = !ResetDays ? objAtten.compen_leave_accrued + Convert.ToDouble(lstSuplimen?.Sum(a => a.compen_leave_accrued)) : 0;
            objArrearsPayHistory.OthLeave = !ResetDays ? objAtten.OthLeave + Convert.ToDouble(lstSuplimen?.Sum(a => a.OthLeave)) : 0;
            objArrearsPayHistory.wkly_off = !ResetDays ? objAtten.wkly_off + Convert.ToDouble(lstSuplimen?.Sum(a => a.wkly_off)) : 0;
            objArrearsPayHistory.paid_holiday = !ResetDays ? objAtten.paid_holiday + Convert.ToDouble(lstSuplimen?.Sum(a => a.paid_holiday)) : 0;
            objArrearsPayHistory.leave_wo_pay = !ResetDays ? objAtten.leave_wo_pay + Convert.ToDouble(lstSuplimen?.Sum(a => a.leave_wo_pay)) : 0;
            objArrearsPayHistory.day_absent = !ResetDays ? objAtten.day_absent + Convert.ToDouble(lstSuplimen?.Sum(a => a.day_absent)) : 0;
            objArrearsPayHistory.PLEnch = !ResetDays ? objAtten.PLEnch + Convert.ToDouble(lstSuplimen?.Sum(a => a.PLEnch)) : 0;
            objArrearsPayHistory.CLEnch = !ResetDays ? objAtten.CLEnch + Convert.ToDouble(lstSuplimen?.Sum(a => a.CLEnch)) : 0;
            objArrearsPayHistory.skench = !ResetDays ? objAtten.skench + Convert.ToDouble(lstSuplimen?.Sum(a => a.skench)) : 0;
            objArrearsPayHistory.OTEnch = !ResetDays ? objAtten.OTEnch + Convert.ToDouble(lstSuplimen?.Sum(a => a.OTEnch)) : 0;
            objArrearsPayHistory.COEnch = !ResetDays ? objAtten.COEnch + Convert.ToDouble(lstSuplimen?.Sum(a => a.COEnch)) : 0;

            // Overtime hours and shift counts follow the same add-or-reset rule as the day counts.
            objArrearsPayHistory.ot_hours = !ResetDays ? objAtten.ot_hours + Convert.ToDouble(lstSuplimen?.Sum(a => a.ot_hours)) : 0;
            objArrearsPayHistory.not_hours = !ResetDays ? objAtten.not_hours + Convert.ToDouble(lstSuplimen?.Sum(a => a.not_hours)) : 0;
            objArrearsPayHistory.shift_1 = !ResetDays ? objAtten.shift_1 + Convert.ToDouble(lstSuplimen?.Sum(a => a.shift_1)) : 0;
            objArrearsPayHistory.shift_2 = !ResetDays ? objAtten.shift_2 + Convert.ToDouble(lstSuplimen?.Sum(a => a.shift_2)) : 0;
            objArrearsPayHistory.shift_3 = !ResetDays ? objAtten.shift_3 + Convert.ToDouble(lstSuplimen?.Sum(a => a.shift_3)) : 0;

            #endregion Days

            #region Increments
            // Leave increments are summed the same way, so supplementary increments add on top of
            // the attendance figures.
            objArrearsPayHistory.sk_increm = !ResetDays ? objAtten.sk_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.sk_increm)) : 0;
            objArrearsPayHistory.cas_increm = !ResetDays ? objAtten.cas_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.cas_increm)) : 0;
            objArrearsPayHistory.priv_increm = !ResetDays ? objAtten.priv_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.priv_increm)) : 0;
            objArrearsPayHistory.compen_increm = !ResetDays ? objAtten.compen_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.compen_increm)) : 0;

            objArrearsPayHistory.OthIncrement = !ResetDays ? objAtten.OthIncrement + Convert.ToDouble(lstSuplimen?.Sum(a => a.OthIncrement)) : 0;
            // hr_rate is summed like the counts, so a supplementary row with a nonzero rate raises
            // it.
            objArrearsPayHistory.hr_rate = !ResetDays ? objAtten.hr_rate + Convert.ToDouble(lstSuplimen?.Sum(a => a.hr_rate)) : 0;
            #endregion Increments

            #region Adhoc Leaves
            // Each adhoc leave slot moves its count, increment and encashment together under the
            // same rule.
            objArrearsPayHistory.L1 = !ResetDays ? objAtten.L1 + Convert.ToDouble(lstSuplimen?.Sum(a => a.L1)) : 0;
            objArrearsPayHistory.L1_increm = !ResetDays ? objAtten.L1_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.L1_increm)) : 0;
            objArrearsPayHistory.L1_ench = !ResetDays ? objAtten.L1_ench + Convert.ToDouble(lstSuplimen?.Sum(a => a.L1_ench)) : 0;

            objArrearsPayHistory.L2 = !ResetDays ? objAtten.L2 + Convert.ToDouble(lstSuplimen?.Sum(a => a.L2)) : 0;
            objArrearsPayHistory.L2_increm = !ResetDays ? objAtten.L2_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.L2_increm)) : 0;
            objArrearsPayHistory.L2_ench = !ResetDays ? objAtten.L2_ench + Convert.ToDouble(lstSuplimen?.Sum(a => a.L2_ench)) : 0;

            objArrearsPayHistory.L3 = !ResetDays ? objAtten.L3 + Convert.ToDouble(lstSuplimen?.Sum(a => a.L3)) : 0;
            objArrearsPayHistory.L3_increm = !ResetDays ? objAtten.L3_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.L3_increm)) : 0;
            objArrearsPayHistory.L3_ench = !ResetDays ? objAtten.L3_ench + Convert.ToDouble(lstSuplimen?.Sum(a => a.L3_ench)) : 0;

            objArrearsPayHistory.L4 = !ResetDays ? objAtten.L4 + Convert.ToDouble(lstSuplimen?.Sum(a => a.L4)) : 0;
            objArrearsPayHistory.L4_increm = !ResetDays ? objAtten.L4_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.L4_increm)) : 0;
            objArrearsPayHistory.L4_ench = !ResetDays ? objAtten.L4_ench + Convert.ToDouble(lstSuplimen?.Sum(a => a.L4_ench)) : 0;

            objArrearsPayHistory.L5 = !ResetDays ? objAtten.L5 + Convert.ToDouble(lstSuplimen?.Sum(a => a.L5)) : 0;
            objArrearsPayHistory.L5_increm = !ResetDays ? objAtten.L5_increm + Convert.ToDouble(lstSuplimen?.Sum(a => a.L5_increm)) : 0;
            objArrearsPayHistory.L5_ench = !ResetDays ? objAtten.L5_ench + Convert.ToDouble(lstSuplimen?.Sum(a => a.L5_ench)) : 0;
            #endregion Adhoc Leaves

            // Both net figures are cleared on every call, whatever the flags say. The spread fill
            // that follows sets them again.
            objArrearsPayHistory.net_sal = 0;
            objArrearsPayHistory.NetPaid = 0;

            // Attendance-driven and fixed TDS column values are copied as well, but only for an
            // ordinary fill.
            if (!ResetDays && !AssignEmpPayHis)
            {
                // Each col_code must name a property on SalaryStructure, or GetProperty returns
                // null and this throws.
                var lstSlabColumns = lstSalaryColumn.Where(a => a.f_slab == SalaryColumn.SalaryColumnType.Atten || a.f_slab == SalaryColumn.SalaryColumnType.TDS_Not_Option)?.ToList();

                if (lstSlabColumns != null)
                {
                    foreach (var objSalaryColumn in lstSlabColumns)
                    {
                        // The value is copied as an object from one SalaryStructure property to
                        // the same-named property on the other, so no conversion takes place.
                        objArrearsPayHistory.GetType().GetProperty(objSalaryColumn.col_code).SetValue(objArrearsPayHistory, objAtten.GetType().GetProperty(objSalaryColumn.col_code).GetValue(objAtten));
                    }
                }
            }
        }

        /// <summary>
        /// Reads adhoc supplementary rows of a batch for the paid-in month; returns null on error.
        /// </summary>
        public List<SalaryStructure> GetList(StandardFilters objStandardFilters, int batchId, int PaidIn)
        {
            try
            {
                // A supplementary-type database reader. The batch, paid-in month and the fixed
                // arguments true, "A" and "N" narrow the rows returned.
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.SUPPLEMENTORY, objSpineUserIdentity);
                return objSalaryStructureDB.GetList(objStandardFilters, 0, 0, 0, batchId, true, "A", PaidIn, "N");
            }
            catch (Exception ex)
            {
                System.Type _classNameType = System.Type.GetType(MYNAMESPACE);
                // Logged with a fixed message, and the caller receives null.
                ExceptionHandler.ExceptionLog("Cannot fetch suplimen list.", ex, _classNameType, ExceptionHandler.ExceptionType.Serious);
                return null;
            }
        }

        /// <summary>
        /// True when tax slabs and a tax limit exist for the year of period; slabs are looked up a
        /// second time with the extra argument 1 if the first lookup finds none. Any error gives
        /// false.
        /// </summary>
        public bool IsTaxSlabTaxLimitExist(int period)
        {
            try
            {
                bool result = false;
                List<TaxSlab> lstTaxSlab = null;
                TaxLimits objTaxLimit = null;

                TaxSlabManager objTaxSlabManager = new TaxSlabManager(objSpineUserIdentity);
                ExpensesDB objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);

                // The year comes from the month-year value, for example 2023 from 202304. The slab
                // list and the tax limit are read for that same year.
                lstTaxSlab = objTaxSlabManager.GetList(CommonFunctions.GetYearFromMnthYear(period));
                objTaxLimit = objExpensesDB.GetTaxLimit(CommonFunctions.GetYearFromMnthYear(period));

                if (lstTaxSlab != null && lstTaxSlab.Count > 0 && objTaxLimit != null)
                {
                    result = true;
                }
                else
                {
                    // Only the slab list is read a second time. A missing tax limit still gives
                    // false after the second read.
                    lstTaxSlab = objTaxSlabManager.GetList(CommonFunctions.GetYearFromMnthYear(period), 1);
                    if (lstTaxSlab != null && lstTaxSlab.Count > 0 && objTaxLimit != null)
                    {
                        result = true;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // The exception is not logged, so an error here looks the same to the caller as
                // missing tax data.
                return false;
            }
        }
    }
}
