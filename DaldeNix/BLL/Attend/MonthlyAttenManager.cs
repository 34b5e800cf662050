/*
 * Business layer for monthly attendance that passes each call to a MonthlyAttenDB built in the
 * constructor for the caller's company, or, in SaveMonthlyAtten, to salary month and salary
 * structure data. Every exception is logged through ExceptionHandler and turned into a neutral
 * result. Save and Delete return an empty string on success and a message on failure. The Get
 * methods return null on failure, and the methods that return counts give 0. The retVal and
 * ErrorMsg fields are shared across calls on one instance, so a message set by SaveMonthlyAtten is
 * what Save later returns when its own save fails.
 */
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DraroTro.BO.Salary;
using DaldeNix.DAL.Attend;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;

namespace DaldeNix.BLL.Attend
{
    /// <summary>
    /// Create one per user identity; the constructor fixes the company code that every later DB
    /// call uses.
    /// </summary>
    public class MonthlyAttenManager
    {
        /// <summary>
        /// Kept so SaveMonthlyAtten can build its salary managers for the same user.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Type name resolved with Type.GetType when each method logs an exception.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.MonthlyAttenManager";
        MonthlyAttenDB objMonthlyAttenDB = null;
        /// <summary>
        /// Only SaveMonthlyAtten assigns this; Save returns it instead of the resource text when it
        /// is not empty.
        /// </summary>
        String ErrorMsg = "";
        /// <summary>
        /// Holds the last count from Save or Delete; the two Update methods declare their own local
        /// and leave this field alone.
        /// </summary>
        int retVal = 0;
        String mCompanyCode = string.Empty;
        public MonthlyAttenManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code arrives encrypted in the identity and is decrypted with a hash key
            // derived from a library constant before the DB layer is built.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objMonthlyAttenDB = new MonthlyAttenDB(mCompanyCode, objSpineUserIdentity);

        }

        /// <summary>
        /// This functions save the Monthly attendance Irrespactive of Employee
        /// </summary>
        public string Save(MonthlyAtten obj)
        {
            try
            {
                retVal = objMonthlyAttenDB.Save(obj);
                // A count below 1 means nothing was written; success returns an empty string, so
                // callers test for emptiness rather than for a message.
                if (retVal < 1)
                {
                    // An empty ErrorMsg selects the shared resource text; a message left by an
                    // earlier failed SaveMonthlyAtten on this instance takes its place.
                    if (ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return ErrorMsg;
                }
                else { return ""; }


            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save MonthlyAtten master.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                // An exception returns a fixed message rather than the resource text used for a
                // zero count.
                return "Record not saved.";
            }
        }

        /// <summary>
        /// This function will delete monthly attenance table Irrespactive employees
        /// </summary>
        public string Delete(MonthlyAtten obj)
        {
            try
            {
                retVal = objMonthlyAttenDB.Delete(obj);
                // One or more affected rows counts as deleted; a zero count and an exception
                // return the same failure text.
                if (retVal >= 1)
                {
                    return "";
                }
                else
                    return "Record not deleted.";

            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete MonthlyAtten.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return "Record not deleted.";
            }
        }

        /// <summary>
        /// This function is useed to selct monthly attendance for given month year and emoloyee
        /// </summary>
        public MonthlyAtten GetItem(int mnth_year, int emp_code)
        {
            MonthlyAtten obj = null;
            try
            {
                // The DB result is returned as is; null is also what an exception yields, so a
                // null result alone does not say which happened.
                obj = objMonthlyAttenDB.GetItem(mnth_year, emp_code);

                return obj;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Monthly Atten record.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// This function gets the monthly summary based on month-year
        /// </summary>
        public List<MonthlyAtten> GetList(StandardFilters objStandardFilters, int mnth_year)
        {
            try
            {
                // The filters are applied by the DB layer; null here means the query threw and was
                // logged.
                List<MonthlyAtten> lstMonthlyAtten = objMonthlyAttenDB.GetList(objStandardFilters, mnth_year);

                return lstMonthlyAtten;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch monthly summary list.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// This function gets the monthly summary based on month-year
        /// </summary>
        public List<MonthlyAtten> GetList(int mnth_year, int batchId)
        {
            try
            {
                // Same result shape as the filter overload, but narrowed by batch id instead of
                // standard filters.
                List<MonthlyAtten> lstMonthlyAtten = objMonthlyAttenDB.GetList(mnth_year, batchId);

                return lstMonthlyAtten;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch monthly summary list.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// Monthly summary generation is not performed here; always returns false.
        /// </summary>
        public bool MonthlySummaryGeneration(int mnth_year)
        {
            return false;
        }

        /// <summary>
        /// This function gets the monthly attendance summary
        /// </summary>
        public List<MonthlyAtten> GetMonthlyAttendanceFromSummary(int mnth_year, String lstEmp_codes, string con)
        {
            try
            {
                List<MonthlyAtten> lstMonthlyAtten = new List<MonthlyAtten>();

                // The employee codes arrive as one string and are passed, with the connection
                // argument, unchanged to the DB layer.
                lstMonthlyAtten = objMonthlyAttenDB.GetMonthlyAttendanceFromSummary(mnth_year, lstEmp_codes, con);

                return lstMonthlyAtten;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while getting monthly attendance summary data.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// This function saves the attendance in the salary structure
        /// </summary>
        public int SaveMonthlyAtten(MonthlyAtten ObjMonthlyAtten)
        {
            try
            {
                // Stays 0, meaning nothing saved, when the employee code text is blank or the
                // structure save fails.
                int a = 0;
                Dictionary<String, Object> cols_Values_ToUpdate = null;
                string lstValues = ObjMonthlyAtten.emp_t_code.ToString();
                SalaryMonthManager objSalMonM = new SalaryMonthManager(objSpineUserIdentity);
                SalaryStructureDB objSalStrucDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.MONTHLY, objSpineUserIdentity);
                // Month and year are split out of mnth_year to load that payroll month, whose
                // tot_day is the day count the attendance is checked against.
                SalaryMonth ObjSalMon = objSalMonM.GetItem(Convert.ToByte(SylaTec.CommonFunctions.GetMnthFromMnthYear(ObjMonthlyAtten.mnth_year)), SylaTec.CommonFunctions.GetYearFromMnthYear(ObjMonthlyAtten.mnth_year));
                double TotDay = ObjSalMon.tot_day;
                // Blank employee code text skips the whole update and returns 0.
                if (!string.IsNullOrWhiteSpace(lstValues))
                {

                    // Keys are salary structure column names and values are the attendance figures
                    // written into them.
                    cols_Values_ToUpdate = new Dictionary<string, Object>();
                    cols_Values_ToUpdate.Add("day_present", ObjMonthlyAtten.day_present);
                    cols_Values_ToUpdate.Add("sk_leave", ObjMonthlyAtten.sk_leave);
                    cols_Values_ToUpdate.Add("priv_leave", ObjMonthlyAtten.priv_leave);
                    cols_Values_ToUpdate.Add("cas_leave", ObjMonthlyAtten.cas_leave);
                    cols_Values_ToUpdate.Add("compen_leave_accrued", ObjMonthlyAtten.compen_leave_accrued);
                    cols_Values_ToUpdate.Add("compen_leave_enjoy", ObjMonthlyAtten.compen_leave_enjoy);
                    cols_Values_ToUpdate.Add("OthLeave", ObjMonthlyAtten.OthLeave);
                    cols_Values_ToUpdate.Add("wkly_off", ObjMonthlyAtten.wkly_off);
                    cols_Values_ToUpdate.Add("paid_holiday", ObjMonthlyAtten.paid_holiday);
                    cols_Values_ToUpdate.Add("leave_wo_pay", ObjMonthlyAtten.leave_wo_pay);
                    cols_Values_ToUpdate.Add("day_absent", ObjMonthlyAtten.day_absent);
                    cols_Values_ToUpdate.Add("ot_hours", ObjMonthlyAtten.ot_hours);


                    double Diff = 0;
                    // When present days, weekly offs and paid holidays exceed the month's days,
                    // hr_rate gets the negative excess. For example, TotDay 30 with 25 present, 4
                    // weekly off and 2 paid holidays sums to 31, so hr_rate is 30 - 31 = -1.
                    if ((ObjMonthlyAtten.day_present + ObjMonthlyAtten.wkly_off + ObjMonthlyAtten.paid_holiday) > TotDay)
                    {
                        Diff = TotDay - (ObjMonthlyAtten.day_present + ObjMonthlyAtten.wkly_off + ObjMonthlyAtten.paid_holiday);

                        cols_Values_ToUpdate.Add("hr_rate", Diff);
                    }
                    else if ((ObjMonthlyAtten.day_present - TotDay - ObjMonthlyAtten.wkly_off - ObjMonthlyAtten.paid_holiday - ObjMonthlyAtten.day_absent - ObjMonthlyAtten.leave_wo_pay) > 0)
                    {
                        // Otherwise, if present days still exceed the month's days plus weekly
                        // offs, paid holidays, absences and unpaid leave, hr_rate gets that
                        // surplus negated; when neither test holds, no hr_rate key is added and
                        // that column is left out of the update.
                        Diff = (ObjMonthlyAtten.day_present - TotDay - ObjMonthlyAtten.wkly_off - ObjMonthlyAtten.paid_holiday - ObjMonthlyAtten.day_absent - ObjMonthlyAtten.leave_wo_pay) * -1;
                        cols_Values_ToUpdate.Add("hr_rate", Diff);

                    }

                    // Leave columns L1 to L5 are copied straight across, while shift_1 to shift_3
                    // carry weekly off hours, paid holiday pay and weekly off pay.
                    cols_Values_ToUpdate.Add("L1", ObjMonthlyAtten.L1);
                    cols_Values_ToUpdate.Add("L2", ObjMonthlyAtten.L2);
                    cols_Values_ToUpdate.Add("L3", ObjMonthlyAtten.L3);
                    cols_Values_ToUpdate.Add("L4", ObjMonthlyAtten.L4);
                    cols_Values_ToUpdate.Add("L5", ObjMonthlyAtten.L5);
                    cols_Values_ToUpdate.Add("shift_1", ObjMonthlyAtten.WklyOffHrs);
                    cols_Values_ToUpdate.Add("shift_2", ObjMonthlyAtten.Paid_Holiday_Paid);
                    cols_Values_ToUpdate.Add("shift_3", ObjMonthlyAtten.Wkly_Off_paid);

                    // Writes the columns for this month and employee; the empty string and the two
                    // zeros are fixed extra arguments to the structure save.
                    a = objSalStrucDB.Save(cols_Values_ToUpdate, ObjMonthlyAtten.mnth_year, ObjMonthlyAtten.emp_code, "", 0, 0);
                    // A negative result is recorded as a readable message in the shared ErrorMsg
                    // field, using the short month name, and is reported to the caller as 0.
                    if (a < 0)
                    {
                        ErrorMsg = "failed to execute for employee code: " + lstValues + " for Month-Year: " + SylaTec.CommonFunctions.GetMonthYearName(ObjMonthlyAtten.mnth_year, "MMM") + ".";
                        a = 0;
                    }

                }
                return a;

            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save monthly attendance record.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                // Any exception, including one from loading the payroll month, is logged and
                // reported as 0.
                return 0;
            }
        }

        /// <summary>
        /// This function will update tr flag in the attendance summary
        /// </summary>
        public int UpdateTRFlagMonthlyAttenSummary(int mnth_year, String emp_t_code, String con)
        {
            try
            {
                // This local hides the class field, so the shared retVal is not changed.
                int retVal = 0;
                // Returns the DB layer's result for the flag update unchanged.
                retVal = objMonthlyAttenDB.UpdateTRFlagMonthlyAttenSummary(mnth_year, emp_t_code, con);

                return retVal;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update TR Flag in  attendance summary.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return 0;
            }
        }

        /// <summary>
        /// This function will update the error message in the attendance summary
        /// </summary>
        public int UpdateErrMsgMonthlyAttenSummary(int mnth_year, String emp_t_code, String ErrMsg, String con)
        {
            try
            {
                int retVal = 0;
                // The message is stored against the month and employee code in the summary; an
                // exception is logged and returns 0.
                retVal = objMonthlyAttenDB.UpdateErrMsgMonthlyAttenSummary(mnth_year, emp_t_code, ErrMsg, con);

                return retVal;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update error message in  attendance summary.", ex, t, SylaTec.ExceptionHandler.ExceptionType.OPEN_SAVE_PAGE_EXCEPTION);
                return 0;
            }
        }

    }
}
