/*
 * Runs year-wide leave-record utilities from a LeaveMaster area page and reports their outcome as
 * JSON. Index fills a salary-month drop-down and returns an empty filter model. StartProcess
 * validates the posted year, utility code and day count. It then dispatches on the leaveUtilityFor
 * code to a LeaveMasterManager method that fills counters and a failed-employee list by reference,
 * and turns those into HTML status text. Deleting chosen leave records takes two calls:
 * CompareValidateOTP stores an OTP result in session, and DeleteLeaveRecords proceeds only while
 * that flag is true, consuming it.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.BLL.Leave;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.BO.Leave.ListView;
using DraroTro.BO.ListView;
using DraroTro.BO.Salary;
using DaldeNix.BLL;
using DaldeNix.BLL.Attend;
using AlreRex.Models;
using SylaTec;
using System.Web;
using System.Linq;


namespace AlreRex.Areas.LeaveMaster.Controllers
{
    public class LeaveUtilityController : Controller
    {
        #region Private Members
        /// <summary>
        /// Set by the constructor from session and passed to each manager this controller builds;
        /// it stays null when the session holds no identity entry.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        private LeaveMasterManager objLeaveMasterManager = null;
        private EmployeeManager objEmployeeManager = null;
        private MonthlyAttenManager objMonthlyAttenManager = null;
        #endregion


        #region Constructor
        public LeaveUtilityController()
            : base()
        {
            // The identity is stored encrypted under a key made of "SpineUserIdentity" plus the
            // session id. When that entry is absent, neither the identity nor the page title is
            // set.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                var objUserMgrBLL = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);
                // The title comes from the page-header lookup for "leave_utility", so every action
                // of this controller shares it.
                ViewBag.Title = objUserMgrBLL.GetPageHeader("leave_utility");
            }
        }
        #endregion

        /// <summary>
        /// purpose:To run leave Utility
        /// </summary>
        /// <returns></returns>
        // GET: LeaveMaster/LeaveUtility
        [MenuAccessFilter(UserAction.Edit, 49)]
        public ActionResult Index()
        {
            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
            List<SelectListItem> items = new List<SelectListItem>();

            List<SalaryMonth> objSalaryMonthList = objSalaryMonthManager.GetProcessMonthList();

            // Only month 4 entries, and month 1 entries whose lock_st is "N", reach the drop-down.
            // For example, months 1 (lock_st "Y"), 3 and 4 leave only month 4. A null list from
            // the manager yields an empty drop-down rather than an exception.
            List<SalaryMonth> filteredActiveSalMonth = objSalaryMonthList?.Where(a => a.mnth == 4 || (a.mnth == 1 && a.lock_st == "N")).ToList();
            if (filteredActiveSalMonth != null && filteredActiveSalMonth.Count > 0)
            {               
                foreach (var item in filteredActiveSalMonth)
                {
                    // The option value is the numeric mnth_year, which is what StartProcess can
                    // receive back as mnth_year; the visible text is mnth_year_name.
                    items.Add(new SelectListItem { Value = Convert.ToString(item.mnth_year), Text = Convert.ToString(item.mnth_year_name) });
                }
            }

            #region Viewbag
            ViewBag.SalaryMonthList = new SelectList(items, "Value", "Text");
            #endregion

            // The view starts with a blank filter model; the filled-in filters come back as the
            // first argument of StartProcess.
            StandardFilters objStd_filters = new StandardFilters();

            return View(objStd_filters);
        }

        /// <summary>
        /// The numeric values are the codes posted as hdnUtilFor, so both switches in StartProcess
        /// cast that integer to this enum. Renumbering a member would change which utility a posted
        /// code runs.
        /// </summary>
        private enum leaveUtilityFor
        {
            Update_from_STD_Leave_Master = 1,
            Update_and_Carry_Forward_from_Last_Year = 2,
            Recalc_Used_Leave_from_Process_data = 3,
            Update_Used_Leave_from_Muster = 4,
            Calculate_PL_for_Current_Year_on_the_Basis_of_Last_Year_Atten = 5,
            Delete_Multiple_Records = 6,
            LTC_Master = 7,
            Reset_Leave_Record = 8,
            Delete_Leave_Records = 9,
            adjustment_year_pattern = 10,
            define_leave_for_resigned_emp = 11
        }

        /// <summary>
        /// purpose:To run leave Utility
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="forYear"></param>
        /// <param name="hdnUtilFor"></param>
        /// <param name="noOfDaysPLCalc"></param>
        /// <param name="mnth_year"></param>
        /// <returns></returns>
        [MenuAccessFilter(UserAction.Edit, 49)]
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult StartProcess(StandardFilters objStandardFilters, int forYear, int hdnUtilFor, int noOfDaysPLCalc,
            Int32 mnth_year = 0)
        {
            string retMesg = string.Empty;
            string status = string.Empty;
            string statusr = string.Empty;
            string r_retmesg = string.Empty;

            try
            {
                bool valid = true;
                bool suc = true;
                int totEffEmp = 0;
                int totNonEffEmp = 0;
                List<EmpInfoListView> empNonEffectedList = null;
 
                // Starts as an empty list so every successful response carries this property, even
                // for utilities other than Delete_Leave_Records.
                List<LeaveMasterListView> lstduplicateindividualleave = new List<LeaveMasterListView>();

                // Checks run in order and only the first failure sets retMesg. A zero forYear is
                // rejected except for LTC_Master, then a zero utility code, then a non-positive
                // day count for the PL calculation. For example, hdnUtilFor 5 with a nonzero
                // forYear and noOfDaysPLCalc 0 gives "Number of Days can not be zero or less than
                // zero".
                if (forYear == 0 && hdnUtilFor != (int)leaveUtilityFor.LTC_Master)
                {
                    retMesg = "Invalid for year";
                    valid = false;
                }
                else if (hdnUtilFor == 0)
                {
                    retMesg = "Invalid Utility Selected";
                    valid = false;
                }
                else if(hdnUtilFor == (int)leaveUtilityFor.Calculate_PL_for_Current_Year_on_the_Basis_of_Last_Year_Atten && noOfDaysPLCalc <= 0)
                {
                    retMesg = "Number of Days can not be zero or less than zero";
                    valid = false;
                }


                if (valid)
                {
                    // Each manager call below returns its success flag into suc and fills retMesg,
                    // totEffEmp, totNonEffEmp and empNonEffectedList through ref parameters. The
                    // second switch reads these values to build the status text.
                    objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
                    switch ((leaveUtilityFor)hdnUtilFor)
                    {
                        case leaveUtilityFor.Update_from_STD_Leave_Master:
                            r_retmesg = "Update from STD Leave Master - Utility";
                            suc = objLeaveMasterManager.UpdateFrmStdLeaveMaster(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, false);
                            break;
                        case leaveUtilityFor.Update_and_Carry_Forward_from_Last_Year:
                            r_retmesg = "Update and Carry Forward from Last Year - Utility";
                            suc = objLeaveMasterManager.Update_CarryForwardLastYrLeaveMaster(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                            break;
                        case leaveUtilityFor.Recalc_Used_Leave_from_Process_data:
                            r_retmesg = "Recalc-Used Leave from Process data - Utility";
                            suc = objLeaveMasterManager.RecalcUserLeaveFrmProcessData(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, true);
                            break;
                        case leaveUtilityFor.Update_Used_Leave_from_Muster:
                            r_retmesg = "Update Used Leave from Muster - Utility";
                            suc = objLeaveMasterManager.UpdateUsedLeaveFrmMuster(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                            break;
                        case leaveUtilityFor.Calculate_PL_for_Current_Year_on_the_Basis_of_Last_Year_Atten:
                            r_retmesg = "Calculate PL for Current Year on the Basis of Last Year Atten - Utility";
                            suc = objLeaveMasterManager.CalcPLBasedOnLastYearAtten(objStandardFilters, forYear, noOfDaysPLCalc, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                            break;

                        case leaveUtilityFor.Delete_Multiple_Records:
                            r_retmesg = "Delete Multiple Records - Utility";
                            // Delete_Multiple_Records and Reset_Leave_Record call the same manager
                            // method; the utility code passed as the last argument is the only
                            // thing that tells the two runs apart.
                            suc = objLeaveMasterManager.DeleteMultipleLeaveMaster(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, Convert.ToInt32(hdnUtilFor));
                            break;
                        case leaveUtilityFor.Reset_Leave_Record:
                            r_retmesg = "Reset Leave Record - Utility";
                            suc = objLeaveMasterManager.DeleteMultipleLeaveMaster(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, Convert.ToInt32(hdnUtilFor));
                            break;

                        // Nothing is deleted in this case and suc stays true. It only collects,
                        // for the chosen year, every row of employees who hold more than one leave
                        // record, and returns them in the JSON.
                        case leaveUtilityFor.Delete_Leave_Records:
                            r_retmesg = "Delete Leave Record - Utility";

                            #region GetAllData
                            List<LeaveMasterListView> lstEmpwiseLeaveExistingList = new List<LeaveMasterListView>();

                            lstEmpwiseLeaveExistingList = objLeaveMasterManager.GetEmpWiseLeaveSettingList(0, 0, -1, objStandardFilters);
                            // Keeps the rows whose year1, reduced to a year by
                            // GetYearFromMnthYear, equals forYear.
                            lstEmpwiseLeaveExistingList = lstEmpwiseLeaveExistingList?.Where(x => CommonFunctions.GetYearFromMnthYear(x.year1) == forYear)?.ToList();

                            // Groups the rows by emp_code and keeps groups with two or more rows.
                            // For example, rows A, A, B give one group, A.
                            var filteredLeave = lstEmpwiseLeaveExistingList?
                                .GroupBy(x => x.emp_code)
                                .Where(g => g.Count() > 1)
                                .ToList();
                            
                            // Returns every row of the duplicated employees, so both of A's rows
                            // are kept and B's row is dropped. A null list from the manager gives
                            // null instead of an empty list.
                            lstduplicateindividualleave = lstEmpwiseLeaveExistingList == null
                                ? null
                                : lstEmpwiseLeaveExistingList
                                .Where(x => filteredLeave.Exists(a => a.Key == x.emp_code))
                                .ToList();
                            #endregion

                            break;

                       case leaveUtilityFor.adjustment_year_pattern:
                            r_retmesg = "Adjustment Of Year Pattern - Utility";
                            suc = objLeaveMasterManager.AdjustYearPattern(objStandardFilters, forYear, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, Convert.ToInt32(hdnUtilFor));
                            break;
                        case leaveUtilityFor.define_leave_for_resigned_emp:
                            r_retmesg = "Define Leave For Resigned Employee";
                            // This utility takes no year; it runs on mnth_year, which defaults to
                            // 0 when the request does not send it.
                            suc = objLeaveMasterManager.DefineLeaveForResignedEmployee(objStandardFilters, ref retMesg, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList, mnth_year);
                            break;
                    }

                }

                // Validation failures and manager failures share this response, carrying whichever
                // message was set into retMesg.
                if (!valid || !suc)
                {
                    return Json(new { success = false, retMesg }, JsonRequestBehavior.AllowGet);
                }

                switch ((leaveUtilityFor)hdnUtilFor)
                {
                    case leaveUtilityFor.Update_from_STD_Leave_Master:
                    case leaveUtilityFor.Update_and_Carry_Forward_from_Last_Year:
                    case leaveUtilityFor.Recalc_Used_Leave_from_Process_data:
                    case leaveUtilityFor.Update_Used_Leave_from_Muster:
                    case leaveUtilityFor.Calculate_PL_for_Current_Year_on_the_Basis_of_Last_Year_Atten:
                        // statusr is a heading shown above the failed-employee list and counts the
                        // entries in that list.
                        statusr = string.Format("<h2>{0} failed Employee(s) for {1}.</h2>", empNonEffectedList.Count, r_retmesg);
                        if (totEffEmp > 0 || totNonEffEmp > 0)
                        {
                            // The employee total is totEffEmp plus the absolute value of
                            // totNonEffEmp. For example, 8 and 2 give "Completed for : 10
                            // Employee(s). With 8 Successful and 2 Failed".
                            status = string.Format("{0} Completed for : {1} Employee(s).<br/>With {2} Successful and {3} Failed", r_retmesg, totEffEmp + Math.Abs(totNonEffEmp), totEffEmp, totNonEffEmp);
                        }
                        else
                        {
                            // Both counters at zero is reported as success with nothing left to
                            // process, not as an error.
                            status = string.Format("{0} Run Successfully. Employee(s) Leave data already processed", r_retmesg);
                        }
                        break;
                    case leaveUtilityFor.Delete_Multiple_Records:
                        // A null list is replaced with an empty one so the Count checks below can
                        // run and the JSON carries an empty array.
                        if (empNonEffectedList == null)
                        {
                            empNonEffectedList = new List<EmpInfoListView>();
                        }
                        statusr = "<h2>Records of these Employee(s) are already processed, hence cannot be deleted.</h2>";
                        if (totEffEmp > 0 || totNonEffEmp > 0 || empNonEffectedList.Count > 0)
                        {
                            // Employees the manager left in empNonEffectedList are reported as a
                            // separate "not deleted" count. For example, 5 successful, 0 failed
                            // and 2 listed give 5 total with 2 not deleted.
                            if (empNonEffectedList.Count > 0)
                            {
                                status = string.Format("{0} Completed for : {1} Employee(s).<br/>With {2} Successful, {3} Failed and {4} not deleted.", r_retmesg, totEffEmp + Math.Abs(totNonEffEmp), totEffEmp, totNonEffEmp, empNonEffectedList.Count);
                            }
                            else
                            {
                                status = string.Format("{0} Completed for : {1} Employee(s).<br/>With {2} Successful and {3} Failed", r_retmesg, totEffEmp + Math.Abs(totNonEffEmp), totEffEmp, totNonEffEmp);
                            }
                        }
                        else
                        {
                            status = string.Format("{0} Run Successfully. Employee(s) Leave data already deleted", r_retmesg);
                        }
                        break;
                    // Builds the same messages as Delete_Multiple_Records, with this utility's
                    // name in r_retmesg.
                    case leaveUtilityFor.Reset_Leave_Record:
                        if (empNonEffectedList == null)
                        {
                            empNonEffectedList = new List<EmpInfoListView>();
                        }
                        statusr = "<h2>Records of these Employee(s) are already processed, hence cannot be deleted.</h2>";
                        if (totEffEmp > 0 || totNonEffEmp > 0 || empNonEffectedList.Count > 0)
                        {
                            if (empNonEffectedList.Count > 0)
                            {
                                status = string.Format("{0} Completed for : {1} Employee(s).<br/>With {2} Successful, {3} Failed and {4} not deleted.", r_retmesg, totEffEmp + Math.Abs(totNonEffEmp), totEffEmp, totNonEffEmp, empNonEffectedList.Count);
                            }
                            else
                            {
                                status = string.Format("{0} Completed for : {1} Employee(s).<br/>With {2} Successful and {3} Failed", r_retmesg, totEffEmp + Math.Abs(totNonEffEmp), totEffEmp, totNonEffEmp);
                            }
                        }
                        else
                        {
                            status = string.Format("{0} Run Successfully. Employee(s) Leave data already deleted", r_retmesg);
                        }
                        break;
                    case leaveUtilityFor.Delete_Leave_Records:
                        // The status stays empty because the result for this utility is the
                        // duplicate list in lstduplicateindividualleave.
                        status = "";
                        break;
                }

                
                // All utilities share this response shape. Fields that a utility did not fill go
                // out as empty strings, empty lists or null.
                return Json(new { success = true, status, empNonEffectedList, statusr, lstduplicateindividualleave }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a manager call, comes back as success false
                // with the exception message as retMesg.
                return Json(new { success = false, retMesg = ex.Message }, JsonRequestBehavior.AllowGet);
            }

        }


        /// <summary>
        /// The session key is "OTPValid" plus usedFor, so DeleteLeaveRecords only sees the result
        /// when usedFor is "DeleteLeaveRecords". The response always has success true; the check's
        /// outcome is in isValid.
        /// </summary>
        public ActionResult CompareValidateOTP(string otp, string usedFor)
        {
            bool isValid = AlreRex.Areas.GeneralUtility.Controllers.CommonController.ValidateOTP(otp, usedFor);
            // A failed check overwrites any earlier true result for the same usedFor, so a stale
            // success cannot be reused after a wrong OTP.
            System.Web.HttpContext.Current.Session["OTPValid" + usedFor] = isValid;
            if (isValid)
                return Json(new { success = true, isValid = true }, JsonRequestBehavior.AllowGet);
            else
                return Json(new { success = true, isValid = false }, JsonRequestBehavior.AllowGet);
        }




        [MenuAccessFilter(UserAction.Edit, 49)]
        [HttpPost]
        public ActionResult DeleteLeaveRecords(List<LeaveMasterListView> lstLeave)
        {
            try
            {
                // true.Equals passes only when the session value is a boxed bool true; a missing
                // entry or a stored false both fail.
                if (!true.Equals(System.Web.HttpContext.Current.Session["OTPValidDeleteLeaveRecords"]))
                {
                    return Json(new { status = false, retMesg = "The OTP is not valid." }, JsonRequestBehavior.AllowGet);
                }
                // The flag is removed before the delete runs, so one OTP check allows one delete
                // call even if the delete later fails or throws.
                System.Web.HttpContext.Current.Session.Remove("OTPValidDeleteLeaveRecords");
                bool status = false;
                string retMesg = "";
                objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
                // Passes the Delete_Leave_Records code so the manager can tell this request apart
                // from the other delete utilities.
                status = objLeaveMasterManager.DeleteLeaveMasterRecords(lstLeave, (int)leaveUtilityFor.Delete_Leave_Records, ref retMesg);

                // The history entry records the user and the submitted list whether or not the
                // delete reported success.
                objLeaveMasterManager.InsertToTableHistoryPage(objSpineUserIdentity.UserId, "Route: LeaveUtility->DeleteLeaveRecords", lstLeave, true);
                    return Json(new { status = status, retMesg = retMesg }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                // Any exception returns status false with no retMesg. This action uses the key
                // status, while StartProcess uses success.
                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
