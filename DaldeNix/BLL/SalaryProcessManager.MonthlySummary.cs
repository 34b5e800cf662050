/*
 * Copies one batch's monthly attendance summary into per-employee pay records for a given
 * month-year, reshaping absence and leave counts along the way. UploadFromMonthlySummary first
 * reads the attendance rows, leave-used records, salary month, column setup and the "Process"
 * settings. It then walks the attendance rows, keeping only employees who have a salary-structure
 * row whose RedProc is not 1. For each kept employee it builds a dictionary keyed by column code,
 * recomputes present, absent and leave-without-pay figures, and passes the dictionary to
 * SalaryAtPayDB.Save. The first failed save stops the loop with ErrorMsg set, and any exception is
 * logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DaldeNix.BLL.Attend;
using DaldeNix.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.BO.Salary;
using static DraroTro.BO.Salary.SalaryStructure;
using DraroTro.BO.Tax;
using SylaTec;
using System.Web;
using DraroTro.BO.Attend;
using DraroTro.BLL.Leave;
using System.Web.Hosting;
using Microsoft.VisualBasic;
using System.Web.UI.WebControls;
using DaldeNix.BO;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Provides business logic for processing active employees monthly pay.
    /// </summary>
    public partial class SalaryProcessManager
    {
        #region "UploadFromMonthlySummary"

        /// <summary>
        /// Upload Monthly Summary to SalaryMonth table
        /// </summary>
        /// <param name="objBatchMast"></param>
        /// <param name="mnth_year"></param>
        /// <returns></returns>
        private bool UploadFromMonthlySummary(BatchMast objBatchMast, int mnth_year)
        {
            // Every failure below, including null lookups, invalid casts and duplicate dictionary
            // keys, lands in the catch block, so callers only ever see true or false plus
            // ErrorMsg.
            try
            {
                // Holds the status code from each employee's save; a negative value ends the whole
                // upload.
                int save;
                // Reused as a scratch key: first for configured extra columns, then for the fixed
                // attendance keys that are overwritten later.
                string colcode = string.Empty;
                // days is the period length used by the leave-without-pay formula, day_absent is
                // the absence written for the current employee, and dayPaid holds that employee's
                // hr_rate value.
                double days, day_absent, dayPaid;
                // Recreated for every kept employee, so no column value carries over from one
                // employee to the next.
                Dictionary<string, object> dicParams = null;

                // These managers and data objects are built once and shared by every iteration of
                // the employee loop.
                SalaryAtPayDB objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                ColumnSetupManager objColumnSetupManager = new ColumnSetupManager(objSpineUserIdentity);
                MonthlyAttenManager objMonthlyAttenManager = new MonthlyAttenManager(objSpineUserIdentity);
                LeaveUsedManager objLeaveUsedManager = new LeaveUsedManager(objSpineUserIdentity);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                // The salary structure is read through the monthly pay type; this object supplies
                // the emp_code, RedProc and hr_rate table filtered further down.
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryPayType.Monthly, objSpineUserIdentity);

                //get list of all active employees
                List<MonthlyAtten> monthlyAttenList = objMonthlyAttenManager.GetList(mnth_year, objBatchMast.Batchid);

                //get list of all leave used of active employees
                List<LeaveUsed> leaveUsedList = objLeaveUsedManager.GetList(mnth_year);

                // The salary month row is looked up by the month (as a byte) and year split out of
                // mnth_year. If no row is found, the later read of tot_day or DtFrom1/DtTo1 throws
                // and the method returns false.
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year)),
                                                                      CommonFunctions.GetYearFromMnthYear(mnth_year));

                // Column setup maps a setup name such as "Total Hours" to the col_code under which
                // that attendance value is saved.
                List<ColumnSetup> colSetupList = objColumnSetupManager.GetList(false);

                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                // Only the "Process" group of settings is loaded; both flags below are read from
                // this list.
                List<AppSetUp> appSetUpList = objAppSetUpDB.GetList("Process", false);

                // Both flags are compared with the exact string "1". Any other value, including a
                // missing one, takes the alternative path.
                string addLevToLWP = AppSetUpDB.GetSetupValue(appSetUpList, "AddLevToLWP");
                string procTotDays = AppSetUpDB.GetSetupValue(appSetUpList, "ProcTotDays");

                // ProcTotDays chooses whether the period length comes from the stored total or
                // from the span between the month's from and to dates.
                if (procTotDays == "1")
                {
                    // The int cast drops any fraction, so a stored total of 30.5 gives days = 30.
                    days = (int)objSalaryMonth.tot_day;
                }
                else
                {
                    // The day count comes from CommonFunctions.GetDaysDiff over DtFrom1 to DtTo1,
                    // with the extra flag passed as true.
                    days = CommonFunctions.GetDaysDiff(objSalaryMonth.DtTo1, objSalaryMonth.DtFrom1, true);
                }

                GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                List<Grade> gradeList = objGradeManager.GetList();

                // Only these three columns are needed: emp_code to match attendance rows, RedProc
                // to filter, and hr_rate for dayPaid.
                List<string> listColums = new List<string> { "empinfo.emp_code", "RedProc", "hr_rate" };

                // The table holds salary-structure rows for this month-year and batch; it can come
                // back null.
                DataTable dtHrRate = objSalaryStructureDB.GetList(null, listColums, mnth_year, objBatchMast.Batchid);

                // Rows whose RedProc is 1 are excluded. Conversion.Val parses the leading numeric
                // text, so an empty or DBNull value gives 0 and the row is kept. Convert.ToInt32
                // rounds, so "1.4" becomes 1 and is dropped, while "1.7" becomes 2 and is kept.
                if (dtHrRate != null
                    && dtHrRate.AsEnumerable().Where(a => Convert.ToInt32(Conversion.Val(a["RedProc"].ToString())) != 1)?.Count() > 0)
                {
                    // The Count check above is needed because CopyToDataTable throws on an empty
                    // sequence. When every row is filtered out, the table is set to null instead.
                    dtHrRate = dtHrRate.AsEnumerable().Where(a => Convert.ToInt32(Conversion.Val(a["RedProc"].ToString())) != 1).CopyToDataTable();
                }
                else
                {
                    // A null table means no employee passes the check in the loop, so nothing is
                    // saved and the method still returns true.
                    dtHrRate = null;
                }

                // With no attendance rows the loop is skipped and the method reports success
                // without saving anything.
                if (monthlyAttenList != null)
                {
                    // Each attendance row is one employee; rows are saved one at a time in list
                    // order.
                    foreach (MonthlyAtten objMonthlyAtten in monthlyAttenList)
                    {
                        // Only employees present in the filtered table are processed. Field<int>
                        // requires emp_code to be stored as int; any other column type throws
                        // InvalidCastException, which the catch turns into false.
                        if (dtHrRate != null && dtHrRate.AsEnumerable().Any(a => a.Field<int>("emp_code") == objMonthlyAtten.emp_code) == true)
                        {
                            // Keys are column codes and values are the figures to save. Add throws
                            // on a repeated key, so every configured col_code must be unique and
                            // must differ from the fixed keys added after this region.
                            dicParams = new Dictionary<string, object>();

                            #region "additional columns" 

                            // With no column setup list, only the fixed attendance keys below are
                            // saved.
                            if (colSetupList != null)
                            {
                                //Total Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Total Hours")?.FirstOrDefault()?.col_code;
                                // An empty or missing col_code means that field is not configured
                                // and is simply left out of the save.
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.TotHrs);
                                }

                                //Late Hours 
                                colcode = colSetupList.Where(a => a.SetupName == "Late Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.LateHrs);
                                }

                                //Early Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Early Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.EarlyHrs);
                                }

                                //Extra Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Extra Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.ExtraHrs);
                                }

                                //Late Mark
                                colcode = colSetupList.Where(a => a.SetupName == "Late Mark")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.LateMark);
                                }

                                //Extra Off
                                colcode = colSetupList.Where(a => a.SetupName == "Extra Off")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.Extra_Off);
                                }

                                //Actual OT Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Actual OT Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.ActOTHrs);
                                }

                                //Effective Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Effective Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.EffectiveHrs);
                                }

                                //Effective Shift Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Effective Shift Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.EffectiveHrsShift);
                                }

                                //Effective OT Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Effective OT Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.EffectiveHrsOT);
                                }

                                //Compensation Hours
                                colcode = colSetupList.Where(a => a.SetupName == "Compensation Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.CompMinHrs);
                                }

                                //InTime LateMark
                                colcode = colSetupList.Where(a => a.SetupName == "InTime LateMark")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.LatemarkIn);
                                }

                                //OutTime LateMark
                                colcode = colSetupList.Where(a => a.SetupName == "OutTime LateMark")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.LatemarkOut);
                                }

                                //WOP/PHP Hours
                                colcode = colSetupList.Where(a => a.SetupName == "WOP/PHP Hours")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.WklyOffHrs);
                                }

                                //AF1
                                colcode = colSetupList.Where(a => a.SetupName == "AF1")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF1);
                                }

                                //AF2
                                colcode = colSetupList.Where(a => a.SetupName == "AF2")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF2);
                                }

                                //AF3
                                colcode = colSetupList.Where(a => a.SetupName == "AF3")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF3);
                                }

                                //AF4
                                colcode = colSetupList.Where(a => a.SetupName == "AF4")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF4);
                                }

                                //AF5
                                colcode = colSetupList.Where(a => a.SetupName == "AF5")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF5);
                                }

                                //AF6
                                colcode = colSetupList.Where(a => a.SetupName == "AF6")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF6);
                                }

                                //AF7
                                colcode = colSetupList.Where(a => a.SetupName == "AF7")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF7);
                                }

                                //AF8
                                colcode = colSetupList.Where(a => a.SetupName == "AF8")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF8);
                                }

                                //AF9
                                colcode = colSetupList.Where(a => a.SetupName == "AF9")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF9);
                                }

                                //AF10
                                colcode = colSetupList.Where(a => a.SetupName == "AF10")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AF10);
                                }

                                //AT1
                                colcode = colSetupList.Where(a => a.SetupName == "AT1")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT1);
                                }

                                //AT2
                                colcode = colSetupList.Where(a => a.SetupName == "AT2")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT2);
                                }

                                //AT3
                                colcode = colSetupList.Where(a => a.SetupName == "AT3")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT3);
                                }

                                //AT4
                                colcode = colSetupList.Where(a => a.SetupName == "AT4")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT4);
                                }

                                //AT5
                                colcode = colSetupList.Where(a => a.SetupName == "AT5")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT5);
                                }

                                //AT6
                                colcode = colSetupList.Where(a => a.SetupName == "AT6")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT6);
                                }

                                //AT7
                                colcode = colSetupList.Where(a => a.SetupName == "AT7")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT7);
                                }

                                //AT8
                                colcode = colSetupList.Where(a => a.SetupName == "AT8")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT8);
                                }

                                //AT9
                                colcode = colSetupList.Where(a => a.SetupName == "AT9")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT9);
                                }

                                //AT10
                                colcode = colSetupList.Where(a => a.SetupName == "AT10")?.FirstOrDefault()?.col_code;
                                if (!string.IsNullOrEmpty(colcode))
                                {
                                    dicParams.Add(colcode, objMonthlyAtten.AT10);
                                }
                            }

                            #endregion 

                            // These fixed keys are always added, whatever the column setup.
                            // Several are overwritten below, and Add fails if a configured
                            // col_code above already used one of these names.
                            dicParams.Add("day_present", objMonthlyAtten.day_present);
                            dicParams.Add("day_absent", objMonthlyAtten.day_absent);
                            dicParams.Add("leave_wo_pay", objMonthlyAtten.leave_wo_pay);                          
                            dicParams.Add("priv_leave", objMonthlyAtten.priv_leave);
                            dicParams.Add("sk_leave", objMonthlyAtten.sk_leave);
                            dicParams.Add("cas_leave", objMonthlyAtten.cas_leave);
                            dicParams.Add("OthLeave", objMonthlyAtten.OthLeave);
                            dicParams.Add("compen_leave_enjoy", objMonthlyAtten.compen_leave_enjoy);
                            dicParams.Add("compen_leave_accrued", objMonthlyAtten.compen_leave_accrued);
                            dicParams.Add("ot_hours", objMonthlyAtten.ot_hours);
                            dicParams.Add("not_hours", objMonthlyAtten.not_hours);
                            dicParams.Add("L1", objMonthlyAtten.L1);
                            dicParams.Add("L2", objMonthlyAtten.L2);
                            dicParams.Add("L3", objMonthlyAtten.L3);
                            dicParams.Add("L4", objMonthlyAtten.L4);
                            dicParams.Add("L5", objMonthlyAtten.L5);
                            // day_paid is always saved as zero from this method.
                            dicParams.Add("day_paid", 0d);
                            // shift_1 receives WklyOffHrs, the same value the "WOP/PHP Hours"
                            // setup column gets when it is configured.
                            dicParams.Add("shift_1", objMonthlyAtten.WklyOffHrs);
                            dicParams.Add("shift_2", objMonthlyAtten.Paid_Holiday_Paid);
                            dicParams.Add("shift_3", objMonthlyAtten.Wkly_Off_paid);
                            dicParams.Add("wkly_off", objMonthlyAtten.wkly_off);
                            dicParams.Add("paid_holiday", objMonthlyAtten.paid_holiday);

                            // Find returns the first leave-used record for this employee, or null
                            // when none exists; a null leaveUsedList throws here.
                            LeaveUsed objLeaveUsed = leaveUsedList.Find(a => a.emp_code == objMonthlyAtten.emp_code);

                            colcode = "day_present";
                            // Saved presence counts weekly offs, paid holidays and extra offs as
                            // present days. For example, present 20, weekly off 4, holiday 1 and
                            // extra off 0 give 25.
                            dicParams[colcode] = objMonthlyAtten.day_present + objMonthlyAtten.wkly_off + objMonthlyAtten.paid_holiday + objMonthlyAtten.Extra_Off;

                            // FirstOrDefault is not null here because the Any check above found
                            // this employee in the same table. A non-numeric hr_rate parses to 0.
                            dayPaid = Conversion.Val(dtHrRate.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == objMonthlyAtten.emp_code)
                                                              .FirstOrDefault()["hr_rate"].ToString());
                            // By default the saved absence is the raw attendance figure; the
                            // leave-used branch may enlarge it.
                            day_absent = objMonthlyAtten.day_absent;

                            if (objLeaveUsed != null)
                            {
                                // When the processed month-year value is below the employee's
                                // leave start_mnth_year, each leave taken is treated as absence.
                                // mnth_year and start_mnth_year are compared as plain integers.
                                if (mnth_year < objLeaveUsed.start_mnth_year)
                                {
                                    // All leave types except compensatory leave are folded into
                                    // absence. For example, absent 1, privilege 2 and sick 1 give
                                    // day_absent = 4.
                                    day_absent = objMonthlyAtten.day_absent
                                                 + objMonthlyAtten.priv_leave + objMonthlyAtten.sk_leave
                                                 + objMonthlyAtten.cas_leave + objMonthlyAtten.OthLeave
                                                 + objMonthlyAtten.L1 + objMonthlyAtten.L2 + objMonthlyAtten.L3
                                                 + objMonthlyAtten.L4 + objMonthlyAtten.L5;

                                    // The folded leave columns are zeroed so the same days are not
                                    // saved both as leave and as absence. The zeros are stored as
                                    // boxed int values.
                                    colcode = "priv_leave";
                                    dicParams[colcode] = 0;

                                    colcode = "sk_leave";
                                    dicParams[colcode] = 0;

                                    colcode = "cas_leave";
                                    dicParams[colcode] = 0;

                                    colcode = "OthLeave";
                                    dicParams[colcode] = 0;

                                    colcode = "L1";
                                    dicParams[colcode] = 0;

                                    colcode = "L2";
                                    dicParams[colcode] = 0;

                                    colcode = "L3";
                                    dicParams[colcode] = 0;

                                    colcode = "L4";
                                    dicParams[colcode] = 0;

                                    colcode = "L5";
                                    dicParams[colcode] = 0;
                                }
                            }

                            // Written after the leave branch, so it holds either the raw absence
                            // or the folded total.
                            colcode = "day_absent";
                            dicParams[colcode] = day_absent;

                            // colcode now points at the leave-without-pay key, which one of the
                            // two branches below overwrites.
                            colcode = "leave_wo_pay";

                            // With AddLevToLWP set to "1", leave without pay is the remainder of
                            // the period. It is days minus absent, present (including offs),
                            // dayPaid, every leave type and compensatory leave used. For example,
                            // with days 30, absent 2, present 25, dayPaid 0 and leaves 1, the
                            // result is 30 - 28 = 2. The leave terms use the raw attendance values
                            // even when they were zeroed above, with the recorded absence, so
                            // folded leave is counted once. The result can go negative; nothing clamps it.
                            if (addLevToLWP == "1")
                            {
                                // The cast unboxes the sum stored under day_present above, so that
                                // sum must be a double; any other boxed type throws
                                // InvalidCastException and the method returns false.
                                dicParams[colcode] = days - (objMonthlyAtten.day_absent + (double)dicParams["day_present"] + dayPaid
                                                            + objMonthlyAtten.priv_leave + objMonthlyAtten.cas_leave
                                                            + objMonthlyAtten.sk_leave + objMonthlyAtten.OthLeave
                                                            + objMonthlyAtten.L1 + objMonthlyAtten.L2
                                                            + objMonthlyAtten.L3 + objMonthlyAtten.L4
                                                            + objMonthlyAtten.L5 + objMonthlyAtten.compen_leave_enjoy);
                            }
                            else
                            {
                                // Without the flag, the attendance figure is kept as is, the same
                                // value already added with the fixed keys.
                                dicParams[colcode] = objMonthlyAtten.leave_wo_pay;
                            }

                            Grade objGrade = gradeList.Where(a => a.GradeId == objMonthlyAtten.GradeId)?.FirstOrDefault();

                            #region "Save"

                            // Each employee is saved separately, with the dictionary, the
                            // month-year and the employee code. The method does nothing to undo
                            // saves already made for earlier employees.
                            save = objSalaryAtPayDB.Save(dicParams, mnth_year, objMonthlyAtten.emp_code, 0);

                            // A negative result stops the loop at once; later employees in the
                            // list are not processed.
                            if (save < 0)
                            {
                                // The message names the employee and month-year that failed so the
                                // caller can report it.
                                ErrorMsg = string.Format("failed to execute for employee code: {0} and month - year: {1}.", objMonthlyAtten.emp_code, mnth_year);
                                return false;
                            }

                            #endregion
                        }
                    }
                }

                // Also reached when no employee qualified, so true means no save failed, not that
                // rows were written.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged as a warning under the type resolved from MYNAMESPACE,
                // with the shared upload-failure resource message.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.UplaodMonthlySummaryFail, ex, type, ExceptionHandler.ExceptionType.Warning);
                // ErrorMsg gets the same fixed message rather than the exception text, so callers
                // see a generic failure.
                ErrorMsg = SylaTec.Properties.Resources.UplaodMonthlySummaryFail;
                return false;
            }
        }

        #endregion
    }
}
