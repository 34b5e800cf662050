/*
 * Copies leave-encashment and overtime figures into the salary records of a batch, trims monthly
 * leave increments against each grade's leave limits, and works out paid and present days from a
 * spreadsheet row. UpdateLeaveEnch and UpdateMonthlyOTSummary each load the batch's employees with
 * SalaryStructureDB.GetList, build a dictionary of column name to value for each employee and save
 * it with SalaryStructureDB.Save. Both stop at the first negative result and leave a message in
 * ErrorMsg. UpdateLeaveIncreamValues groups employees by grade and reads their leave balances for
 * the grade's leave year. It hands each leave type that has a positive limit to
 * CalculateLeaveIncrem, which lowers the increment column by any balance above that limit.
 * GetDays_Paid and GetDay_Present only read FpSpread cells and subtract deductions from a total
 * held in a cell tag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BLL.Leave;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DraroTro.BO.Leave;
using DraroTro.BO.Salary;
using DraroTro.DAL.Leave;
using DaldeNix.DAL;
using DaldeNix.DAL.Attend;

namespace DaldeNix.BLL
{

    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Update Leave Encashment 
        /// </summary>
        private bool UpdateLeaveEnch(int mnth_year, BatchMast objBatchMast)
        {
            try
            {
                bool isSucceed = true;
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                // mnth_year is split into month and year to fetch the salary month, whose DtFrom1
                // and ProcessDT bound the encashment query below.
                SalaryMonth objSalaryMonth = objSalaryMonthDB.GetItem(
                               Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year)), CommonFunctions.GetYearFromMnthYear(mnth_year));
                // Two SalaryStructureDB instances are built with the same pay type; the first is
                // only used to read the batch and the second only to save.
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(
                 SalaryStructure.SalaryPayType.DAILY_SALARY, objSpineUserIdentity);
                SalaryStructureDB objSalaryStructureupdateDB = new SalaryStructureDB(
                  SalaryStructure.SalaryPayType.DAILY_SALARY, objSpineUserIdentity);

                // Only the employee code and emp_t_code are requested; emp_t_code is used solely
                // in the failure message.
                List<string> lstString = new List<string>() { "atten_basket.emp_code", "empinfo.emp_t_code" };

                DataTable dtSalary = objSalaryStructureDB.GetList(null, lstString, mnth_year, objBatchMast.Batchid);
                // Distinct makes each employee be processed and saved once even if the batch
                // returns several rows for the same emp_code.
                List<int> lstEmployee = dtSalary.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).Distinct().ToList();

                // Encashment transactions for all batch employees, from DtFrom1 to ProcessDT plus
                // one day, so the range reaches past the processing date.
                DataTable dtEncash = objSalaryProcessDB.GetLeaveAdjTrans(lstEmployee, objSalaryMonth.DtFrom1, objSalaryMonth.ProcessDT.AddDays(1), "1", mnth_year);
                Dictionary<string, object> lstPayElement = null;

                // With no employees or no encashment rows the method writes nothing and returns
                // true.
                if (lstEmployee != null && lstEmployee.Count > 0 && dtEncash != null && dtEncash.Rows.Count > 0)
                {
                    foreach (int emp_code in lstEmployee)
                    {
                        // Leave Encasment
                        if (dtEncash.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Count() > 0)
                        {
                            // Each employee gets a fresh dictionary, and types with no rows sum to
                            // 0, so an employee with only PL rows still saves 0 in the other nine
                            // columns.
                            lstPayElement = new Dictionary<string, object>();
                            string emp_id = dtSalary.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();
                            // The Count check above guarantees at least one matching row, which
                            // CopyToDataTable needs because it throws on an empty sequence.
                            DataTable dtEncashment = dtEncash.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).CopyToDataTable();

                            // Each column sums EnchDays for one AppType. string.Concat turns
                            // DBNull into an empty string and Conversion.Val reads the leading
                            // number, giving 0 for empty or non-numeric text; two PL rows holding
                            // 2 and 1.5 give plench 3.5.
                            lstPayElement.Add("plench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "PL").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("clench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "CL").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("skench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "SL").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("otench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "OL").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            // Both CO and CO+ rows are counted toward coench.
                            lstPayElement.Add("coench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "CO" || Convert.ToString(a["AppType"]) == "CO+").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("L1_ench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "L1").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("L2_ench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "L2").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("L3_ench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "L3").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("L4_ench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "L4").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));
                            lstPayElement.Add("L5_ench", dtEncashment.AsEnumerable().Where(a => Convert.ToString(a["AppType"]) == "L5").Sum(a => Conversion.Val(string.Concat(a["EnchDays"]))));

                            // Always true at this point, since ten keys were just added.
                            if (lstPayElement != null && lstPayElement.Count > 0)
                            {
                                // The empty string and two zeros go to Save unchanged; only a
                                // negative return is treated as failure.
                                int val = objSalaryStructureupdateDB.Save(lstPayElement, mnth_year, emp_code, "", 0, 0);
                                if (val < 0)
                                {
                                    ErrorMsg = string.Format("failed to Update Leave Encashment for employee code: {0} and month - year: {1}.", emp_id, mnth_year);
                                    // Returning ends the loop, so later employees are not saved in
                                    // this call.
                                    return false;
                                }
                            }
                        }
                    }
                }
                return isSucceed;
            }
            catch (Exception)
            {
                // Any exception, such as a missing column or a null objSalaryMonth, ends here with
                // a generic message; the exception itself is not kept.
                ErrorMsg = "failed to Update Leave Encashment";
                return false;
            }
        }

        /// <summary>
        /// Update Monthly OT Summary values
        /// </summary>
        private bool UpdateMonthlyOTSummary(int mnth_year, BatchMast objBatchMast)
        {
            try
            {
                bool isSucceed = true;
                string col_code = "";
                ColumnSetupManager objColumnSetupManager= new ColumnSetupManager(objSpineUserIdentity);
                MonthlyAttenDB objMonthlyAttenDB = new MonthlyAttenDB(mCompanyCode, objSpineUserIdentity);
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.DAILY_SALARY, objSpineUserIdentity);
                SalaryStructureDB objSalaryStructureupdateDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.DAILY_SALARY, objSpineUserIdentity);
                // The column setup maps named setups such as Actual OT Hours to the col_code of a
                // salary column.
                List<ColumnSetup> lstColumnSetup = objColumnSetupManager.GetList(false);
                List<string> lstString = new List<string>() { "atten_basket.emp_code", "empinfo.emp_t_code" };

                DataTable dtSalary = objSalaryStructureDB.GetList(null, lstString, mnth_year, objBatchMast.Batchid);
                // OT figures per employee for the month and batch; employees not found in dtSalary
                // are skipped below.
                List<MonthlyAtten> lstMonthlyAtten = objMonthlyAttenDB.GetMonthlyAttenOT(mnth_year, objBatchMast.Batchid);
                Dictionary<string, object> lstPayElement = null;

                if (lstMonthlyAtten != null && lstMonthlyAtten.Count > 0)
                {
                    foreach (MonthlyAtten objMonthlyAtten in lstMonthlyAtten)
                    {
                        // Field<Int32> needs emp_code to be stored as Int32; any other column type
                        // throws and the catch returns false.
                        if (dtSalary.AsEnumerable().Any(a => a.Field<Int32>("emp_code") == objMonthlyAtten.emp_code))
                        {
                            lstPayElement = new Dictionary<string, object>();
                            string emp_id = dtSalary.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objMonthlyAtten.emp_code).Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();
                            // Actual OT Hours
                            col_code = lstColumnSetup?.Where(a => a.SetupName == "Actual OT Hours")?.FirstOrDefault()?.col_code;
                            // Each of the four named setups is looked up by SetupName. When none
                            // matches or its col_code is empty the value is left out, so only
                            // configured columns are written.
                            if (!string.IsNullOrEmpty(col_code))
                            {
                                lstPayElement.Add(col_code, objMonthlyAtten.ActOTHrs);
                            }
                            // Effective OT Hours
                            col_code = lstColumnSetup?.Where(a => a.SetupName == "Effective OT Hours")?.FirstOrDefault()?.col_code;
                            if (!string.IsNullOrEmpty(col_code))
                            {
                                lstPayElement.Add(col_code, objMonthlyAtten.EffectiveHrsOT);
                            }
                            // AT9
                            col_code = lstColumnSetup?.Where(a => a.SetupName == "AT9")?.FirstOrDefault()?.col_code;
                            if (!string.IsNullOrEmpty(col_code))
                            {
                                lstPayElement.Add(col_code, objMonthlyAtten.AT9);
                            }
                            // AT10
                            col_code = lstColumnSetup?.Where(a => a.SetupName == "AT10")?.FirstOrDefault()?.col_code;
                            if (!string.IsNullOrEmpty(col_code))
                            {
                                lstPayElement.Add(col_code, objMonthlyAtten.AT10);
                            }
                            // ot_hours and not_hours are always written under fixed column names,
                            // regardless of the column setup.
                            lstPayElement.Add("ot_hours", objMonthlyAtten.ot_hours);
                            lstPayElement.Add("not_hours", objMonthlyAtten.not_hours);

                            // Same saving contract as in UpdateLeaveEnch: a negative result stops
                            // the run with a message naming the employee.
                            int val = objSalaryStructureupdateDB.Save(lstPayElement, mnth_year, objMonthlyAtten.emp_code, "", 0, 0);
                            if (val < 0)
                            {
                                ErrorMsg = string.Format("failed to Update Monthly OT Summary for employee code: {0} and month - year: {1}.", emp_id, mnth_year);
                                return false;
                            }
                        }
                    }
                }
                return isSucceed;
            }
            catch (Exception)
            {
                // Exceptions end the run with a generic message and are not logged here.
                ErrorMsg = "failed to Update Monthly OT Summary";
                return false;
            }
        }

        public double GetDays_Paid(FarPoint.Mvc.Spread.FpSpread FpSpread1, int RowIndex)
        {
            double DTotalPaidDays = Convert.ToDouble(SpreadFunctions.GetCellTag(FpSpread1, RowIndex, D_DAY_PAID));
            double DLeaveWOPay = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_LEAVE_WO_PAY);
            double DDayAbsent = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_DAY_ABSENT);
            // DProcHol is taken from the D_HR_RATE column and deducted like the other values.
            double DProcHol = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_HR_RATE);

            double DWklyOff = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_WKLY_OFF);
            double DPaidHoliday = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_PAID_HOLIDAY);

            GradeManager objGrade = new GradeManager(objSpineUserIdentity);

            // The grade comes from the row's grade id cell, and its WklyOff setting decides which
            // off days are deducted.
            Grade objGradeEnt= objGrade.GetItem(SpreadFunctions.GetCellValue<int>(FpSpread1, RowIndex, D_GRADEID));

            string weeklyOffType = objGradeEnt.WklyOff;
            // W deducts weekly offs, Y deducts weekly offs and paid holidays, and any other value
            // deducts neither. With tag 30, leave without pay 1, absent 2, DProcHol 0, weekly off
            // 4 and paid holiday 1, the result is 23 for W, 22 for Y and 27 otherwise.
            double DRetVal = (DTotalPaidDays - (DLeaveWOPay + DDayAbsent + DProcHol + 
                (weeklyOffType == "W" ? DWklyOff : weeklyOffType == "Y" ? DWklyOff + DPaidHoliday : 0)));
            return DRetVal;
        }

        public double GetDay_Present(FarPoint.Mvc.Spread.FpSpread FpSpread1, int RowIndex)
        {
            // Starts from the Tag of the D_DAY_PRESENT cell and subtracts every leave, absence and
            // D_HR_RATE value in the row, with no grade rule. Tag 26 with SL 1, PL 2, absent 1 and
            // the rest 0 gives 22, and nothing stops the result going negative.
            double DTotalPaidDays = Convert.ToDouble(SpreadFunctions.GetCellTag(FpSpread1, RowIndex, D_DAY_PRESENT));
            double DSkLeave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_SK_LEAVE);
            double DPrivLeave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_PRIV_LEAVE);
            double DCasLeave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_CAS_LEAVE);
            double DCompLeave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_COMP_LEAVE_ENJOY);
            double DOthLeave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_OTHLEAVE);

            double DLeaveWOPay = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_LEAVE_WO_PAY);
            double DDayAbsent = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_DAY_ABSENT);
            double DProcHol = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_HR_RATE);

            double DL1Leave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_L1);
            double DL2Leave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_L2);
            double DL3Leave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_L3);
            double DL4Leave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_L4);
            double DL5Leave = SpreadFunctions.GetCellValue<double>(FpSpread1, RowIndex, D_L5);

            return (DTotalPaidDays - (DSkLeave
                + DPrivLeave + DCasLeave
                + DCompLeave + DOthLeave
                + DLeaveWOPay + DDayAbsent
                + DProcHol + DL1Leave + DL2Leave
                + DL3Leave + DL4Leave + DL5Leave));
        }

        /// <summary>
        /// Trims each employee's monthly leave increment columns, grade by grade, so balances above
        /// the grade's leave limit are cut back. Returns false on the first failing leave type or
        /// on any exception, which is logged.
        /// </summary>
        public bool UpdateLeaveIncreamValues(int year, int monthYear, int batchId)
        {
            try
            {
                LeaveInfoManager objLeaveInfo = new LeaveInfoManager(objSpineUserIdentity);
                StandardFilters objFilter = new StandardFilters();
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.MONTHLY_SALARY, objSpineUserIdentity);
                // GradeId links employees to LeaveInfo rows, and the *_increm columns hold the
                // values CalculateLeaveIncrem adjusts.
                string leaveColums = "empinfo.emp_code, empinfo.GradeId,sk_increm, cas_increm, priv_increm,compen_increm,OthIncrement,L1_increm,L2_increm,L3_increm,L4_increm,L5_increm";

                // Only grade leave settings with at least one positive limit are kept; if GetList
                // returns null the list is null and the method returns true without work.
                List<LeaveInfo> lstLeaveInfo = objLeaveInfo.GetList()?.Where(x => x.lm_sk_leave > 0 || x.lm_priv_leave > 0 ||
                                              x.lm_cas_leave > 0 || x.lm_com_leave > 0 || x.lm_OthLeave > 0 || x.lm_L1_leave > 0
                                              || x.lm_L2_leave > 0 || x.lm_L3_leave > 0 || x.lm_L4_leave > 0 || x.lm_L5_leave > 0).ToList();


                // Read with the still-empty filter, so the whole batch is loaded before EmployeeID
                // is set below.
                DataTable dtGradeWiseEmployee = objSalaryStructureDB.GetList(objFilter, leaveColums, monthYear, batchId, false, "", false);

                if (lstLeaveInfo != null && dtGradeWiseEmployee != null)
                {
                    foreach (LeaveInfo objLeaveInfoEnt in lstLeaveInfo)
                    {
                        // Employees of this grade; a grade with no employees in the batch is
                        // skipped.
                        List<DataRow> drEmp = dtGradeWiseEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["GradeId"]) == objLeaveInfoEnt.GradeId).ToList();
                        if (drEmp != null && drEmp.Count > 0)
                        {
                            DataTable dtEmp = drEmp.CopyToDataTable();

                            var objLeaveMasterDB = new LeaveMasterDB(mCompanyCode);
                            int year1 = 0;
                            // The leave year follows the grade's cal pattern: tempYear is derived
                            // from monthYear, and ReturnPeriod returns the period and fills year1
                            // through ref, both used by the balance query.
                            int tempYear = CommonFunctions.GetYearAsPerYearPatternFromMnthYear(monthYear, (int)objLeaveInfoEnt.cal);
                            int period = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)(int)objLeaveInfoEnt.cal, tempYear, ref year1);

                            // objFilter is shared by all grades, so EmployeeID is overwritten on
                            // each pass to hold only this grade's employee codes as a
                            // comma-separated list.
                            objFilter.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(dtEmp.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).ToList());
                            // Get Leave Balance by Employee for all leave types
                            DataTable dtBalLeaves = objLeaveMasterDB.GetLeaveBalanceSummaryReport(objFilter, objSpineUserIdentity, period, year1,
                                "SL,PL,CL,CO,OL,L1,L2,L3,L4,L5");

                            // Each leave code is paired with its increment column and adjusted
                            // only when the grade's limit is positive; the first failure ends the
                            // whole update.
                            if (objLeaveInfoEnt.lm_sk_leave > 0)
                                if (!CalculateLeaveIncrem("SL", "sk_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_sk_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_priv_leave > 0)
                                if (!CalculateLeaveIncrem("PL", "priv_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_priv_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_cas_leave > 0)
                                if (!CalculateLeaveIncrem("CL", "cas_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_cas_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_com_leave > 0)
                                if (!CalculateLeaveIncrem("CO", "compen_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_com_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_OthLeave > 0)
                                if (!CalculateLeaveIncrem("OL", "OthIncrement", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_OthLeave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_L1_leave > 0)
                                if (!CalculateLeaveIncrem("L1", "L1_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_L1_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_L2_leave > 0)
                                if (!CalculateLeaveIncrem("L2", "L2_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_L2_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_L3_leave > 0)
                                if (!CalculateLeaveIncrem("L3", "L3_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_L3_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_L4_leave > 0)
                                if (!CalculateLeaveIncrem("L4", "L4_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_L4_leave, monthYear))
                                    return false;
                            if (objLeaveInfoEnt.lm_L5_leave > 0)
                                if (!CalculateLeaveIncrem("L5", "L5_increm", dtBalLeaves, dtEmp, objLeaveInfoEnt.lm_L5_leave, monthYear))
                                    return false;
                        }
                        
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged under the type named by MYNAMESPACE and reported to the
                // caller only as false.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Update monthly leave increm values in atten", ex, objType, ExceptionHandler.ExceptionType.BUSINESS_ERROR);
                return false;
            }
        }

        /// <summary>
        /// Only balance rows of this leave type whose Bal_Leave exceeds carryForwordLimit are
        /// adjusted; each one's increment becomes the current value in incremColumnName minus the
        /// excess.
        /// </summary>
        bool CalculateLeaveIncrem(string leaveType, string incremColumnName, DataTable dtBalLeaves, DataTable dtGradeWiseEmployee, decimal carryForwordLimit, int monthYear)
        {
            try
            {
                decimal DIncrement = 0;
                List<DataRow> drEmp = dtBalLeaves.AsEnumerable().Where(x => Convert.ToString(x["LeaveType"]) == leaveType && Convert.ToDecimal(x["Bal_Leave"])> carryForwordLimit).ToList();

                if (drEmp!= null && drEmp.Count > 0)
                {
                    // Replaces the class's shared objSalaryProcessDB field with a new instance
                    // before writing.
                    objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                    foreach (DataRow row in drEmp)
                    {
                        // With limit 10, Bal_Leave 13 and a current increment of 5, the result is
                        // 5 - 3 = 2; with an increment of 1 it is -2. An employee missing from
                        // dtGradeWiseEmployee starts from 0, giving -3.
                        DIncrement =
                           dtGradeWiseEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(row["emp_code"])).Select(x => Convert.ToDecimal(x[incremColumnName])).FirstOrDefault()
                            - (Convert.ToDecimal(row["Bal_Leave"]) - carryForwordLimit);

                        // A false from the update stops here, so later employees of this type are
                        // not changed and the caller returns false.
                        if (!objSalaryProcessDB.UpdateLeaveIncrementValues(Convert.ToInt32(row["emp_code"]), monthYear, DIncrement, incremColumnName))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not calculate Leave Increment", ex, objType, ExceptionHandler.ExceptionType.BUSINESS_ERROR);
                return false;
            }
        }
    }
}
