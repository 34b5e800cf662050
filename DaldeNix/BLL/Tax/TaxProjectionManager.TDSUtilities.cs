/*
 * Runs two payroll utilities over the employees returned by the tax projection list for a
 * month-year range. The first sets the TDS salary head to zero in each employee's latest processed
 * month. The second writes a flat percentage of the last paid amount into that head, but only when
 * no TDS was deducted last month and net paid stays above the new amount. Both find the latest
 * processed month per employee, skip it when that month is locked or absent from the preloaded
 * salary months, and pass the new value to SaveTDSAndNetPay, which saves it and recomputes net
 * paid and net salary in one transaction per employee. Successes and run summaries go to the user
 * log through UtilityAddLog, and results reach the caller through the bool return, the ref
 * messages and, for the percentage utility, a warning builder grouped by skip reason.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Transactions;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using SylaTec;
using PelriZa.Factory;
using PelriZa.Interface;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using DaldeNix.DAL.ReportWriter;
using static SpinePayCommon.BO.Enums;
using static DraroTro.BO.Tax.TaxProjection;
using static SylaTec.ExceptionHandler;
using Microsoft.VisualBasic;
using System.Security.Policy;

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {
        #region Utility - Last Month TDS Reset to Zero

        /// <summary>
        /// Reset last month tds to zero.
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <param name="ShowTaxableEmp"></param>
        /// <param name="msg"></param>
        /// <param name="infoMsg"></param>
        /// <returns></returns>
        public bool ResetLastMonthTDS(StandardFilters objStandardFilters, int year1, int year2, bool ShowTaxableEmp, ref string msg, ref string infoMsg)
        {
            // Employees are handled one at a time. A locked or unprocessed month or a failed save
            // only adds that employee to the failure count, and the loop carries on with the next
            // one.
            try
            {
                msg = string.Empty;
                bool success = false;

                string sTdsColCode = string.Empty;
                int result = 0;
                int latestProcessedMnthYr = 0;
                int recCount = 0;
                int recFailed = 0;

                // The data-access objects and the TDS column code are created once per run and
                // shared by every employee in the loop. Each employee's save still runs in its own
                // transaction inside SaveTDSAndNetPay.
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Employee, objSpineUserIdentity);
                var taxProjectionList = GetList(objStandardFilters, year1, year2, string.Empty, ShowTaxableEmp, ref msg);
                ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);

                // The TDS head is found through the column setup, and its col_code becomes the
                // single key that SaveTrans writes for each employee.
                ColumnSetup objcolsetup = objColumnSetupDB.GetItem("TDS");
                sTdsColCode = objcolsetup.col_code;

                StringBuilder sbLog = new StringBuilder();
                AppSetUpDB objappSetUpDB = new AppSetUpDB(mCompanyCode);
                // A missing RoundNetSalary setting gives 0, because Convert.ToByte turns null into
                // 0. The byte is passed unchanged to both net pay recalculations.
                byte roundNetSalary = Convert.ToByte(objappSetUpDB.GetItem("Process", "RoundNetSalary")?.SetupValue);

                // Salary months are loaded once for the years that cover year1 and year2, then
                // searched in memory for each employee instead of being queried per employee.
                var salMonthList = objSalaryMonthDB.GetList(CommonFunctions.GetYearFromMnthYear(year1), CommonFunctions.GetYearFromMnthYear(year2));

                string sInformation = string.Empty;
                Dictionary<string, object> sColumnValues = new Dictionary<string, object>();

                if (taxProjectionList != null)
                {
                    if (salMonthList != null)
                    {
                        foreach (TaxProjection obj in taxProjectionList)
                        {
                            sbLog.Clear();
                            // Employees with no TDS in the last month have nothing to reset, so
                            // they are counted neither as a success nor as a failure.
                            if (obj.LastMonthTDS == 0)
                            {
                                continue;
                            }

                            //Get Latest Processed month year list.
                            sColumnValues.Clear();
                            // The shared dictionary is cleared and refilled for each employee with
                            // one entry, TDS column code to 0, so only that head is written.
                            sColumnValues.Add(sTdsColCode, 0);

                            // A result of 0 or less means no processed month was found for the
                            // employee in the projection years. That goes to the else branch and
                            // counts as a failure.
                            latestProcessedMnthYr = objSalaryMonthDB.GetLatestProcessedMnthYr(obj.objEmployee.emp_code, obj.year1, obj.year2);

                            if (latestProcessedMnthYr > 0)
                            {
                                // Each preloaded month is turned back into its combined month-year
                                // with MonthYear and compared with the latest processed month. If
                                // nothing matches, the month lies outside the loaded years and is
                                // treated as not processed.
                                var salMonth = salMonthList.Where(x => CommonFunctions.MonthYear(x.year, x.mnth).Equals(latestProcessedMnthYr)).FirstOrDefault();

                                if (salMonth != null)
                                {
                                    // A lock status of Y stops the change for this employee, so a
                                    // locked payroll month is not rewritten. msg is overwritten on
                                    // every failure, so only the last message survives unless a
                                    // success summary replaces it.
                                    if (salMonth.lock_st == "Y")
                                    {
                                        recFailed++;
                                        msg = $"Utility - Reset Latest Processed Month TDS to Zero : Can not run as Last processed Month is locked for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                        result = 0;
                                        continue;
                                    }
                                }
                                else
                                {
                                    recFailed++;
                                    msg = $"Utility - Reset Latest Processed Month TDS to Zero : Month not processed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                    result = 0;
                                    continue;
                                }

                                // Zero goes into the TDS head, and net paid and net salary are
                                // recomputed in the same transaction. A negative result therefore
                                // leaves the month as it was.
                                result = SaveTDSAndNetPay(objSalaryStructureDB, objSalaryProcessDB, sColumnValues, latestProcessedMnthYr, obj.objEmployee.emp_code, obj.GradeId, roundNetSalary);

                                if (result < 0)
                                {
                                    recFailed++;
                                    msg = $"Utility - Reset Latest Processed Month TDS to Zero failed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                    continue;
                                }
                                else
                                {
                                    // Each reset is logged against the employee code, with the
                                    // month shown by its MMM name, before the success count is
                                    // raised.
                                    sbLog.Append($"TDS Updated As Zero For Salary Month : {CommonFunctions.GetMonthYearName(latestProcessedMnthYr, "MMM")} For Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code} for Head : {sTdsColCode.ToUpper()} ");
                                    UtilityAddLog(sbLog.ToString(), obj.emp_code);
                                }
                                recCount++;
                            }
                            else
                            {
                                recFailed++;
                                msg = $"Utility - Reset Latest Processed Month TDS to Zero : Month not processed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                result = 0;
                            }
                        }
                    }
                    else
                    {
                        msg = $"Utility - Reset Latest Processed Month TDS to Zero : Can not run as Month not processed.";
                        result = 0;
                    }
                }

                string log = string.Empty;

                // The run counts as successful when at least one employee was reset. If none was,
                // msg keeps whatever was last written to it and only the failure line is logged.
                if (recCount > 0)
                {
                    success = true;
                    log = $"Utility - Reset Latest Processed Month TDS to Zero run successfully [{CommonFunctions.GetMonthYearName(year1, "MMM")} - {CommonFunctions.GetMonthYearName(year2, "MMM")}]";
                    // Example: with 10 employees listed, 6 reset, 1 locked and 3 with zero TDS,
                    // the line reads Total Count: 10, Success Count: 6, Fail Count: 1, because the
                    // zero-TDS employees are counted in neither.
                    log += $" Total Count: { taxProjectionList?.Count }, Success Count: {recCount}, Fail Count: {recFailed} for Employee(s).";

                    msg = log;
                }
                else
                {
                    log = $"Utility - Reset Latest Processed Month TDS to Zero failed [{CommonFunctions.GetMonthYearName(year1, "MMM")} - {CommonFunctions.GetMonthYearName(year2, "MMM")}]";
                }

                // The summary line is logged without an employee code, so it is stored as a
                // run-level entry.
                UtilityAddLog(log);

                // infoMsg is extended only when the caller already passed in text. The figure is
                // the list size less the failures, so 8 listed with 2 failed reads 6 employee/s.
                if (success && !string.IsNullOrEmpty(infoMsg))
                {
                    infoMsg = infoMsg + $" Utility successfully run for {taxProjectionList.Count - recFailed} employee/s.";
                }

                return success;
            }
            catch (Exception ex)
            {
                // Any exception aborts the remaining employees, but changes already saved for
                // earlier ones stay in place, because each employee is committed separately.
                msg = ex.Message;
                // The exception is logged with the type resolved from MYNAMESPACE and tagged as a
                // BLL error. The method then returns false instead of rethrowing.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while running utility - Reset Latest Processed Month TDS to Zero.", ex, t, ExceptionType.BLL);
                return false;
            }
        }        

        #endregion

        #region Utility - 20% TDS in last month based on last paid

        /// <summary>
        /// Transfer TDS in last month based on last paid
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <param name="ShowTaxableEmp"></param>
        /// <param name="msg"></param>
        /// <param name="infoMsg"></param>
        /// <param name="sbWarning"></param>
        /// <returns></returns>
        public bool TransferTDSinLastMonth_Flat20Per(StandardFilters objStandardFilters, int year1, int year2, bool ShowTaxableEmp, ref string msg, ref string infoMsg, ref StringBuilder sbWarning)
        {
            // The rate is read before the try block, so a failure while reading the setting goes
            // to the caller instead of the exception log below.
            AppSetUpDB objappSetUpDB = new AppSetUpDB(mCompanyCode);
            // Conversion.Val reads the leading number of the setting. A missing, empty or
            // non-numeric value therefore gives 0, which the next step replaces with the default
            // 20.
            double tdsRateConsideration = Conversion.Val(objappSetUpDB.GetItem("TaxProjection", "ConsiderTDSRate")?.SetupValue??"");
            tdsRateConsideration = (tdsRateConsideration == 0) ? 20 : tdsRateConsideration;

            try
            {
                msg = string.Empty;
                bool success = false;

                double dTdsValue = 0;
                string sTdsColCode = string.Empty;
                int result = 0;
                int latestProcessedMnthYr = 0;

                int recCount = 0;
                int recFailed = 0;

                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Employee, objSpineUserIdentity);
                List<TaxProjection> taxProjectionList = GetList(objStandardFilters, year1, year2, string.Empty, ShowTaxableEmp, ref msg);
                ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);

                // Separate counters and lists for each skip reason let the warning group employees
                // by cause. Each counter also decides when its list gets a heading, which is added
                // before the first entry.
                int zeroLastPaidCount = 0, netPaidLessCount = 0, lastMonthTDSCount = 0, lockedEmployeeCount = 0, failedTransferCount = 0, nonProcessedEmployeeCount = 0;
                StringBuilder sbZeroLastPaidList = new StringBuilder();
                StringBuilder sbLastMonthTDSList = new StringBuilder();
                StringBuilder sbNonProcessedEmployeeList = new StringBuilder();
                StringBuilder sbLockedEmployeeList = new StringBuilder();

                ColumnSetup objcolsetup = objColumnSetupDB.GetItem("TDS");
                sTdsColCode = objcolsetup.col_code;

                StringBuilder sbLog = new StringBuilder();
                StringBuilder sbWarninglog = new StringBuilder();
                StringBuilder sbPreviousMonthTDSTransferExits = new StringBuilder();


                byte roundNetSalary = Convert.ToByte(objappSetUpDB.GetItem("Process", "RoundNetSalary")?.SetupValue);

                var salMonthList = objSalaryMonthDB.GetList(CommonFunctions.GetYearFromMnthYear(year1), CommonFunctions.GetYearFromMnthYear(year2));

                string sInformation = string.Empty;

                #region Report Writer Filter and Object Setup

                // One report writer query is prepared here and reused for each employee to read
                // the net paid amount of the month being changed. Its filter object is changed in
                // place for each employee.
                ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);

                List<PageField> PageFieldList = new List<PageField>();
                // Two fields are requested: emp_code, which picks the employee's row, and netpaid
                // from the salary tab, which the new TDS is checked against.
                PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                PageFieldList.Add(new PageField() { TabName = "allowsal", FieldName = "netpaid", DefaultCaption = "netpaid", FieldCaption = "netpaid", ColType = "SALARY" });

                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.PageFieldList = PageFieldList;
                objFilterAndFields.Filters = objStandardFilters;

                #endregion

                Dictionary<string, object> sColumnValues = new Dictionary<string, object>();
                if (taxProjectionList != null)
                {
                    if (salMonthList != null)
                    {
                        foreach (TaxProjection obj in taxProjectionList)
                        {
                            sbLog.Clear();
                            // An employee with no positive last paid amount has no base for the
                            // percentage and is listed as a failure. The else-if chain then ends
                            // this iteration with no further work.
                            if (obj.LastPaid <= 0)
                            {
                                recFailed++;
                                zeroLastPaidCount++;
                                if (zeroLastPaidCount == 1)
                                {
                                    sbZeroLastPaidList.AppendLine("Employee List With Zero Last Paid : ");
                                }
                                sbZeroLastPaidList.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run for {recFailed} employee/s. Please view error log file for more details.";
                            }
                            else if (obj.LastMonthTDS > 0)
                            {
                                // Employees whose TDS was already deducted in the last month are
                                // skipped and listed, so an existing deduction is not replaced.
                                recFailed++;
                                lastMonthTDSCount++;
                                if (lastMonthTDSCount == 1)
                                {
                                    sbLastMonthTDSList.AppendLine("Employee List With Last Month TDS Deducted : ");
                                }
                                sbLastMonthTDSList.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run for {recFailed} employee/s. Please view error log file for more details.";
                            }
                            else
                            {
                                // Example: a last paid amount of 45,000 at the default 20% gives
                                // 45,000 × 20 / 100 = 9,000, which RoundOff keeps at 0 decimal
                                // places.
                                dTdsValue = CommonFunctions.RoundOff(obj.LastPaid * tdsRateConsideration / 100, 0);

                                sColumnValues.Clear();
                                sColumnValues.Add(sTdsColCode, dTdsValue);

                                // This is the same month lookup as the reset utility: a result of
                                // 0 or less sends the employee to the not-processed list in the
                                // else branch.
                                latestProcessedMnthYr = objSalaryMonthDB.GetLatestProcessedMnthYr(obj.objEmployee.emp_code, obj.year1, obj.year2);

                                if (latestProcessedMnthYr > 0)
                                {
                                    var salMonth = salMonthList.Where(x => CommonFunctions.MonthYear(x.year, x.mnth).Equals(latestProcessedMnthYr)).FirstOrDefault();

                                    if (salMonth != null)
                                    {
                                        // Locked months are listed with their combined month-year,
                                        // so the warning shows which month blocked the transfer.
                                        // Unlike the counters above, this counter is raised after
                                        // its heading check.
                                        if (salMonth.lock_st == "Y")
                                        {
                                            msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run as Last processed Month is locked for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                            result = 0;
                                            if (lockedEmployeeCount == 0)
                                            {
                                                sbLockedEmployeeList.AppendLine(" Employee List whose last processed month is locked : ");
                                            }
                                            sbLockedEmployeeList.AppendLine($" Month Year: {CommonFunctions.MonthYear(salMonth.year, salMonth.mnth)}, {obj.objEmployee.emp_t_code}-{obj.objEmployee.emp_name} ");
                                            lockedEmployeeCount++;
                                            recFailed++;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // A processed month that is missing from the preloaded
                                        // list is reported under the same not-processed heading as
                                        // having no processed month at all.
                                        msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Month not processed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                        result = 0;
                                        if (nonProcessedEmployeeCount == 0)
                                        {
                                            sbNonProcessedEmployeeList.AppendLine(" Employee List which are not processed : ");
                                        }
                                        sbNonProcessedEmployeeList.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                        nonProcessedEmployeeCount++;
                                        recFailed++;
                                        continue;
                                    }

                                    // Both ends of the report range are set to the month being
                                    // changed, and EmployeeID is set to this one employee. The
                                    // query therefore returns only that employee's net paid for
                                    // that month.
                                    objFilterAndFields.ReportFilters.fromMnth_year = latestProcessedMnthYr;
                                    objFilterAndFields.ReportFilters.toMnth_year = latestProcessedMnthYr;
                                    objFilterAndFields.Filters.EmployeeID = Convert.ToString(obj.objEmployee.emp_code);

                                    var rwTableData = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref sInformation, false, false);

                                    var netPaid = rwTableData?.AsEnumerable()
                                        .Where(x => Convert.ToInt32(x["emp_code"]) == obj.objEmployee.emp_code)
                                        .Select(a => Convert.ToDouble(a["netpaid"])).FirstOrDefault();

                                    double netSalaryPaid = Convert.ToDouble(netPaid);
                                    // The TDS must be strictly below net paid, so a net paid of 0
                                    // blocks any positive TDS. Example: TDS of 9,000 is rejected
                                    // against net paid of 8,500 or exactly 9,000, and goes ahead
                                    // against 9,500.
                                    if (dTdsValue >= netSalaryPaid)
                                    {
                                        recFailed++;
                                        netPaidLessCount++;
                                        if (netPaidLessCount == 1)
                                        {
                                            sbWarninglog.AppendLine("Employee List With Net Paid Less Than TDS Amount : ");
                                        }
                                        sbWarninglog.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                        msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run for {recFailed} employee/s. Please view error log file for more details.";
                                        continue;
                                    }

                                    // The TDS head is written before net pay is recomputed.
                                    // UpdateNetPaid and UpdateNetSalary read the saved structure,
                                    // so reversing the order would recompute from the old TDS. A
                                    // failure after the save rolls the new TDS back, and the
                                    // employee is counted as failed.
                                    result = SaveTDSAndNetPay(objSalaryStructureDB, objSalaryProcessDB, sColumnValues, latestProcessedMnthYr, obj.objEmployee.emp_code, obj.GradeId, roundNetSalary);

                                    // A negative result means the transaction was rolled back, so
                                    // the employee keeps the earlier TDS and is listed among the
                                    // failed transfers.
                                    if (result < 0)
                                    {
                                        msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid failed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                        if (failedTransferCount == 0)
                                        {
                                            sbPreviousMonthTDSTransferExits.AppendLine(" Employee List which are failed to transfer 20% tds in last month : ");
                                        }
                                        sbPreviousMonthTDSTransferExits.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                        failedTransferCount++;
                                        recFailed++;
                                        continue;
                                    }
                                    else
                                    {
                                        // The log line records the rate, the month name, the TDS
                                        // amount and the head, and is tied to the employee code.
                                        sbLog.Append($"TDS Transfer @ {tdsRateConsideration}% For Salary Month : {CommonFunctions.GetMonthYearName(latestProcessedMnthYr, "MMM")} For Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code} with TDS Amount : {dTdsValue} for Head : {sTdsColCode.ToUpper()} ");
                                        UtilityAddLog(sbLog.ToString(), obj.emp_code);
                                    }

                                    recCount++;
                                }
                                else
                                {
                                    // This branch is reached when GetLatestProcessedMnthYr returns
                                    // 0 or less. The employee still counts as not processed, as in
                                    // the locked and unmatched paths.
                                    msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Month not processed for Employee : {obj.objEmployee.emp_name} - {obj.objEmployee.emp_t_code}";
                                    result = 0;
                                    if (nonProcessedEmployeeCount == 0)
                                    {
                                        sbNonProcessedEmployeeList.AppendLine(" Employee List which are not processed : ");
                                    }
                                    sbNonProcessedEmployeeList.AppendLine($"{obj.objEmployee.emp_t_code}-{ obj.objEmployee.emp_name}");
                                    nonProcessedEmployeeCount++;
                                    recFailed++;
                                }
                            }

                        }
                    }
                    else
                    {
                        // Without salary months nothing can be matched, so no employee is changed
                        // and the run ends with this message and a failure log.
                        msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run as Month not processed.";
                        result = 0;
                    }
                }

                // Each reason list is copied into the caller's warning only when it holds text,
                // followed by a blank line as a separator.
                if (!string.IsNullOrWhiteSpace(sbZeroLastPaidList.ToString()) && sbZeroLastPaidList.Length > 0)
                {
                    sbWarning.AppendLine(sbZeroLastPaidList.ToString());
                    sbWarning.AppendLine("");
                }

                if (!string.IsNullOrWhiteSpace(sbLastMonthTDSList.ToString()) && sbLastMonthTDSList.Length > 0)
                {
                    sbWarning.AppendLine(sbLastMonthTDSList.ToString());
                    sbWarning.AppendLine("");
                }

                if (!string.IsNullOrWhiteSpace(sbWarninglog.ToString()) && sbWarninglog.Length > 0)
                {
                    sbWarning.AppendLine(sbWarninglog.ToString());
                    sbWarning.AppendLine("");
                }

                // These three lists are appended even when empty. On their own that adds only line
                // breaks, which still count as empty for the whitespace test below.
                sbWarning.AppendLine(sbLockedEmployeeList.ToString());
                sbWarning.AppendLine("");
                sbWarning.AppendLine(sbNonProcessedEmployeeList.ToString());
                sbWarning.AppendLine("");
                sbWarning.AppendLine(sbPreviousMonthTDSTransferExits.ToString());

                if (!string.IsNullOrWhiteSpace(sbWarning.ToString()) && sbWarning.Length > 0)
                {
                    // Any warning replaces msg with the failure count message. On a successful run
                    // msg is replaced again by the summary, and the count message moves to infoMsg
                    // instead.
                    msg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run for {recFailed} employee/s. Please view error log file for more details.";
                }

                string log = string.Empty;

                if (recCount > 0)
                {
                    success = true;
                    log = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid run successfully [{CommonFunctions.GetMonthYearName(year1, "MMM")} - {CommonFunctions.GetMonthYearName(year2, "MMM")}]";
                    // Every skip path raises recFailed, so success and fail counts always add up
                    // to the total. Example: 12 listed, 9 transferred and 3 skipped reads Total
                    // Count: 12, Success Count: 9, Fail Count: 3.
                    log += $" Total Count: { taxProjectionList.Count }, Success Count: {recCount}, Fail Count: {recFailed} for Employee(s).";

                    msg = log;

                    if (!string.IsNullOrWhiteSpace(sbWarning.ToString()) && sbWarning.Length > 0)
                    {
                        infoMsg = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid : Can not run for {recFailed} employee/s. Please view error log file for more details.";
                    }
                }
                else
                {
                    log = $"Utility - Transfer {tdsRateConsideration}% TDS in last month based on last paid failed [{CommonFunctions.GetMonthYearName(year1, "MMM")} - {CommonFunctions.GetMonthYearName(year2, "MMM")}]";
                }

                // As in the reset utility, the summary is logged without an employee code.
                UtilityAddLog(log);
                return success;
            }
            catch (Exception ex)
            {
                // Anything thrown inside the try block ends up here: the message goes to msg, the
                // exception goes to the log, and the method returns false.
                msg = ex.Message;
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while running utility - Transfer {ConsiderTDSRate}% TDS in last month based on last paid.", ex, t, ExceptionType.BLL);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Saves the TDS head of one employee into the month and recomputes net paid and net salary
        /// from it, in one transaction on the company's connection: a step that fails (below 0)
        /// rolls all of them back.
        /// </summary>
        private int SaveTDSAndNetPay(SalaryStructureDB objSalaryStructureDB, SalaryProcessDB objSalaryProcessDB, Dictionary<string, object> sColumnValues, int mnthYear, int empCode, int gradeId, byte roundNetSalary)
        {
            // The connection is looked up by company code, and a new database object is created on
            // every call. Each employee therefore gets a separate transaction that later employees
            // cannot roll back.
            ConnectionStringSettings connection = ConfigurationManager.ConnectionStrings[mCompanyCode];
            IDatabase objDBTrans = SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(connection.ConnectionString), GlobalFunctions.SetDatabaseType(connection.ProviderName));
            objDBTrans.BeginTrans();
            int result;
            try
            {
                // Each step runs only while the previous result is 0 or more. The first negative
                // result skips the remaining steps and becomes the return value.
                result = objSalaryStructureDB.SaveTrans(sColumnValues, mnthYear, empCode, objDBTrans);
                if (result >= 0)
                    result = objSalaryProcessDB.UpdateNetPaid(mnthYear, empCode, gradeId, roundNetSalary, objDBTrans, "ATTEN");
                if (result >= 0)
                    result = objSalaryProcessDB.UpdateNetSalary(mnthYear, empCode, roundNetSalary, objDBTrans, "ATTEN");
            }
            catch
            {
                // An exception from any step rolls the transaction back and is then rethrown with
                // its stack intact, so the caller's catch block still receives it.
                objDBTrans.RollbackTrans(true);
                throw;
            }
            // A negative result rolls back the earlier steps, including a TDS save that succeeded.
            // A result of 0 or more commits all three steps together.
            if (result < 0)
                objDBTrans.RollbackTrans(true);
            else
                objDBTrans.CommitTrans(true);
            return result;
        }

        #region Utility Log.

        /// <summary>
        /// Utility - Add Log.
        /// </summary>
        /// <param name="Msg"></param>
        /// <param name="emp_code"></param>
        private void UtilityAddLog(string Msg, int? emp_code = null)
        {
            // One user log entry is built for the current user, stamped with local time and the
            // Save action.
            UserLog obj_UserLog = new UserLog();
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            obj_UserLog.UserId = objSpineUserIdentity.UserId;
            obj_UserLog.EntryTime = DateTime.Now;
            // The module name is the header text looked up for TaxProjection with " Utility"
            // appended. It is looked up again on every call.
            obj_UserLog.ModuleId = objUserPageDB.GetPageHeader("TaxProjection") + " Utility";
            obj_UserLog.ActionId = (byte)UserLogActions.Save;
            obj_UserLog.Remarks = Msg;
            // emp_code stays null for run summaries and holds the employee code for per-employee
            // lines.
            obj_UserLog.emp_code_log = emp_code;
            UserLogManager userLogMgr = new UserLogManager(objSpineUserIdentity);
            userLogMgr.Save(obj_UserLog);
        }

        #endregion
    }
}
