using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.BO.Leave.ListView;
using DraroTro.BO.ListView;
using DraroTro.DAL.Leave;

namespace DraroTro.BLL.Leave
{
    /// <summary>
    /// Contains the business logic relating to the leave master (leave_mast): the leave balances
    /// of the employees per leave year, its reports and the leave utilities.
    /// </summary>
    public class LeaveMasterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Leave.LeaveMasterManager";

        /// <summary>The leave codes of the balance reports when no leave type is chosen.</summary>
        private const string ALLLEAVETYPES = "SL,PL,CL,CO,OL,L1,L2,L3,L4,L5";

        private LeaveMasterDB objLeaveMasterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LeaveMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLeaveMasterDB = new LeaveMasterDB(mCompanyCode);
        }

        /// <summary>
        /// The leave master rows of the filtered employees: lstColumns keeps only those columns
        /// (a table prefix such as "leave_mast." is ignored; all columns when null), orderBy is the
        /// sort; mnth_year picks the leave year holding that month, batchId the employees of a
        /// salary batch (inBasket: its attendance basket). Null on error.
        /// </summary>
        public DataTable GetList(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, string orderBy, List<string> lstColumns, int mnth_year, int year1, int year2, int batchId, List<int> lstEmpCode = null, string emp_name = null, bool inBasket = false)
        {
            try
            {
                DataTable dtLeaveMast = objLeaveMasterDB.GetList(objStandardFilters, objSpineUserIdentity, orderBy, null, mnth_year, year1, year2, batchId, lstEmpCode, emp_name, inBasket);
                if (dtLeaveMast == null || lstColumns == null || lstColumns.Count == 0)
                {
                    return dtLeaveMast;
                }
                string[] columns = lstColumns.Select(x => x.Substring(x.LastIndexOf('.') + 1))
                                             .Where(x => dtLeaveMast.Columns.Contains(x))
                                             .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                return new DataView(dtLeaveMast).ToTable(false, columns);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave master list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The closing balance (Bal_Leave) of one leave code (e.g. "PL") in a balance summary
        /// table of one employee; 0 when the table is null or holds no row of that code.
        /// </summary>
        public double GetLeaveBal(DataTable dtLeaveSummary, string leaveType)
        {
            if (dtLeaveSummary == null)
            {
                return 0;
            }
            return dtLeaveSummary.AsEnumerable()
                .Where(x => string.Equals(Convert.ToString(x["LeaveType"]).Trim(), leaveType, StringComparison.OrdinalIgnoreCase))
                .Sum(x => Conversion.Val(Convert.ToString(x["Bal_Leave"])));
        }

        /// <summary>
        /// Whether the employee has a leave master row for the leave year holding mnth_year.
        /// False on error.
        /// </summary>
        public bool CheckIfExists(int emp_code, int mnth_year)
        {
            try
            {
                return objLeaveMasterDB.GetItem(emp_code, null, null, 0, 0, 0, null, objSpineUserIdentity, mnth_year) != null;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check leave master.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return false;
            }
        }

        /// <summary>
        /// The leave balance summary of the filtered employees for the leave year forFromYear to
        /// forToYear (month-years): one row per employee and leave code, with opening, monthly
        /// increment, accrued, used, encashed and closing leave. An empty leaveType reports every
        /// leave code. Null on error.
        /// </summary>
        public DataTable GetLeaveBalanceSummaryReport(StandardFilters objStandardFilters, int forFromYear, int forToYear, string leaveType)
        {
            try
            {
                return objLeaveMasterDB.GetLeaveBalanceSummaryReport(objStandardFilters, objSpineUserIdentity, forFromYear, forToYear, string.IsNullOrWhiteSpace(leaveType) ? ALLLEAVETYPES : leaveType);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave balance summary report.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The month by month leave balance of the filtered employees for the leave year
        /// forFromYear to forToYear; showNonZeroRecords leaves out the months without any
        /// movement. An empty leaveType reports every leave code. Null on error.
        /// </summary>
        public DataTable GetLeaveBalanceDetailReport(StandardFilters objStandardFilters, int forFromYear, int forToYear, string leaveType, bool showNonZeroRecords)
        {
            try
            {
                return objLeaveMasterDB.GetLeaveBalanceDetailReport(objStandardFilters, objSpineUserIdentity, forFromYear, forToYear, string.IsNullOrWhiteSpace(leaveType) ? ALLLEAVETYPES : leaveType, showNonZeroRecords);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave balance detail report.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The leave years present in the leave master, each as "year1-year2" (first and last
        /// month-year, e.g. "202304-202403"). Null on error.
        /// </summary>
        public List<string> GetDistinctYearPatternCombo()
        {
            try
            {
                return objLeaveMasterDB.GetDistinctYearPatternCombo();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave year patterns.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The leave master rows (employee and leave year) of the filtered employees; emp_code and
        /// GradeId keep one employee or grade when above 0, year1 one leave year when 0 or above
        /// (-1: every year). Null on error.
        /// </summary>
        public List<LeaveMasterListView> GetEmpWiseLeaveSettingList(int emp_code, int GradeId, int year1, StandardFilters objStandardFilters)
        {
            try
            {
                return objLeaveMasterDB.GetEmpWiseLeaveSettingList(emp_code, GradeId, year1, objStandardFilters, objSpineUserIdentity);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee wise leave settings.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Deletes the given leave master rows (employee and leave year). False with retMesg set
        /// when nothing could be deleted.
        /// </summary>
        public bool DeleteLeaveMasterRecords(List<LeaveMasterListView> lstLeave, int utilityFor, ref string retMesg)
        {
            try
            {
                if (lstLeave == null || lstLeave.Count == 0)
                {
                    retMesg = "No leave record selected.";
                    return false;
                }
                int count = objLeaveMasterDB.DeleteLeaveMasterRecords(lstLeave);
                if (count < 0)
                {
                    retMesg = SylaTec.Properties.Resources.DeleteError;
                    return false;
                }
                retMesg = string.Format("{0} leave record(s) deleted.", count);
                AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Delete, string.Join(", ", lstLeave.Select(x => string.Format("Emp Code - {0}, Year - {1}", x.emp_code, x.year1))));
                return true;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete leave master records.", ex, objType, ExceptionHandler.ExceptionType.Major);
                retMesg = SylaTec.Properties.Resources.DeleteError;
                return false;
            }
        }

        /// <summary>
        /// Keeps a copy of the given leave master rows in the history table, with the user, the
        /// route it came from and whether they were deleted.
        /// </summary>
        public void InsertToTableHistoryPage(int userId, string route, List<LeaveMasterListView> lstLeave, bool isDeleted)
        {
            try
            {
                if (lstLeave != null && lstLeave.Count > 0)
                {
                    objLeaveMasterDB.InsertToTableHistoryPage(userId, route, lstLeave, isDeleted);
                }
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save leave master history.", ex, objType, ExceptionHandler.ExceptionType.Minor);
            }
        }

        /// <summary>
        /// Updates the leave master of year_no for the filtered employees from the standard leave
        /// settings of their grade (leave_info); rows missing are inserted. updated_count and
        /// inserted_count receive the numbers; overwriteOpening also sets the opening balances.
        /// </summary>
        public bool UpdateFrmStdLeaveMaster(StandardFilters objStandardFilters, int year_no, ref string ErrorMsg, ref int updated_count, ref int inserted_count, bool overwriteOpening, int mnth_year)
        {
            try
            {
                List<EmpInfoListView> lstNotUpdated = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.UpdateFrmStdLeaveMaster(objStandardFilters, objSpineUserIdentity, year_no, mnth_year, overwriteOpening, ref updated_count, ref inserted_count, ref lstNotUpdated);
                if (result)
                {
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Process, string.Format("Update from STD Leave Master for year {0}: {1} updated, {2} inserted", year_no, updated_count, inserted_count));
                }
                else
                {
                    ErrorMsg = "Failed to update leave master from standard leave master.";
                }
                return result;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update leave master from standard leave master.", ex, objType, ExceptionHandler.ExceptionType.Major);
                ErrorMsg = "Failed to update leave master from standard leave master.";
                return false;
            }
        }

        /// <summary>
        /// The leave utility form of the update from the standard leave settings: the employees
        /// updated or inserted count in totEffEmp, those not updated in totNonEffEmp and are
        /// listed in empNonEffectedList (never null afterwards).
        /// </summary>
        public bool UpdateFrmStdLeaveMaster(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList, bool overwriteOpening)
        {
            try
            {
                int updated_count = 0, inserted_count = 0;
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.UpdateFrmStdLeaveMaster(objStandardFilters, objSpineUserIdentity, forYear, 0, overwriteOpening, ref updated_count, ref inserted_count, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                totEffEmp = updated_count + inserted_count;
                totNonEffEmp = empNonEffectedList.Count;
                return FinishUtility(result, "Update from STD Leave Master", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Update from STD Leave Master", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Updates the leave master of forYear from the standard leave settings and carries the
        /// closing balances of the year before forward as opening balances.
        /// </summary>
        public bool Update_CarryForwardLastYrLeaveMaster(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.Update_CarryForwardLastYrLeaveMaster(objStandardFilters, objSpineUserIdentity, forYear, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Update and Carry Forward from Last Year", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Update and Carry Forward from Last Year", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Recalculates the used leave of forYear from the processed salary (attendance) data;
        /// updateBalance works the closing balances out again too.
        /// </summary>
        public bool RecalcUserLeaveFrmProcessData(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList, bool updateBalance)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.RecalcUserLeaveFrmProcessData(objStandardFilters, objSpineUserIdentity, forYear, updateBalance, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Recalc Used Leave from Process data", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Recalc Used Leave from Process data", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Updates the used leave of forYear from the muster (daily attendance).
        /// </summary>
        public bool UpdateUsedLeaveFrmMuster(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.UpdateUsedLeaveFrmMuster(objStandardFilters, objSpineUserIdentity, forYear, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Update Used Leave from Muster", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Update Used Leave from Muster", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Credits the privilege leave (PL) of forYear from the attendance of the year before: one
        /// day for every noOfDaysPLCalc days present.
        /// </summary>
        public bool CalcPLBasedOnLastYearAtten(StandardFilters objStandardFilters, int forYear, int noOfDaysPLCalc, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                if (noOfDaysPLCalc <= 0)
                {
                    retMesg = "Number of Days can not be zero or less than zero";
                    return false;
                }
                bool result = objLeaveMasterDB.CalcPLBasedOnLastYearAtten(objStandardFilters, objSpineUserIdentity, forYear, noOfDaysPLCalc, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Calculate PL on the Basis of Last Year Atten", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Calculate PL on the Basis of Last Year Atten", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Deletes (utilityFor 6) or resets to zero (utilityFor 8) the leave master rows of
        /// forYear; rows of employees whose leave is already processed stay and are listed in
        /// empNonEffectedList.
        /// </summary>
        public bool DeleteMultipleLeaveMaster(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList, int utilityFor)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.DeleteMultipleLeaveMaster(objStandardFilters, objSpineUserIdentity, forYear, utilityFor == 8, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, utilityFor == 8 ? "Reset Leave Record" : "Delete Multiple Records", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed(utilityFor == 8 ? "Reset Leave Record" : "Delete Multiple Records", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Moves the leave master rows of forYear to the year pattern (financial, calendar ...)
        /// of the employee's grade.
        /// </summary>
        public bool AdjustYearPattern(StandardFilters objStandardFilters, int forYear, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList, int utilityFor)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                bool result = objLeaveMasterDB.AdjustYearPattern(objStandardFilters, objSpineUserIdentity, forYear, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Adjustment Of Year Pattern", forYear, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Adjustment Of Year Pattern", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Creates the leave master rows, for the leave year holding mnth_year, of the filtered
        /// employees who resigned without one.
        /// </summary>
        public bool DefineLeaveForResignedEmployee(StandardFilters objStandardFilters, ref string retMesg, ref int totEffEmp, ref int totNonEffEmp, ref List<EmpInfoListView> empNonEffectedList, int mnth_year)
        {
            try
            {
                empNonEffectedList = new List<EmpInfoListView>();
                if (mnth_year <= 0)
                {
                    retMesg = "Invalid month year";
                    return false;
                }
                bool result = objLeaveMasterDB.DefineLeaveForResignedEmployee(objStandardFilters, objSpineUserIdentity, mnth_year, ref totEffEmp, ref totNonEffEmp, ref empNonEffectedList);
                empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
                return FinishUtility(result, "Define Leave For Resigned Employee", mnth_year, totEffEmp, totNonEffEmp, ref retMesg);
            }
            catch (Exception ex)
            {
                return UtilityFailed("Define Leave For Resigned Employee", ex, ref retMesg, ref empNonEffectedList);
            }
        }

        /// <summary>
        /// Logs a utility run that succeeded, or sets retMesg for one that failed.
        /// </summary>
        private bool FinishUtility(bool result, string utilityName, int forYear, int totEffEmp, int totNonEffEmp, ref string retMesg)
        {
            if (result)
            {
                AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Process, string.Format("{0} for {1}: {2} employee(s) successful, {3} failed", utilityName, forYear, totEffEmp, totNonEffEmp));
            }
            else
            {
                retMesg = utilityName + " failed.";
            }
            return result;
        }

        private bool UtilityFailed(string utilityName, Exception ex, ref string retMesg, ref List<EmpInfoListView> empNonEffectedList)
        {
            System.Type objType = System.Type.GetType(MYNAMESPACE);
            ExceptionHandler.ExceptionLog(utilityName + " failed.", ex, objType, ExceptionHandler.ExceptionType.Major);
            retMesg = utilityName + " failed.";
            empNonEffectedList = empNonEffectedList ?? new List<EmpInfoListView>();
            return false;
        }

        private void AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, string remark)
        {
            SpinePayCommon.DAL.UserPageDB userpageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog ul = new SpinePayCommon.BO.UserLog();
            ul.UserId = objSpineUserIdentity.UserId;
            ul.EntryTime = System.DateTime.Now;
            ul.ModuleId = userpageDB.GetPageHeader("leave_mast");
            ul.ActionId = (byte)pAction;
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
                ul.Remarks = ul.ModuleId + " record deleted : " + remark;
            else
                ul.Remarks = ul.ModuleId + " " + remark;
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(ul);
        }
    }
}
