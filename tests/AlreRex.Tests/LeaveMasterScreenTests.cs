/*
 * Runs the leave utility through its controller, first with year 0 and then with a nonzero year,
 * and then reads the leave summary report. The report's PL balance for E0001 therefore rests on
 * the successful run before it. The test is in the "db" collection, so xUnit does not run it in
 * parallel with the other database tests.
 */
using System;
using System.Collections.Generic;
using AlreRex.Areas.LeaveMaster.Controllers;
using DraroTro.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The leave utility and the leave report.</summary>
    [Collection("db")]
    public class LeaveMasterScreenTests
    {
        [Fact]
        public void TheUtilitySetsTheLeaveMasterFromTheStandardSettingsAndTheReportListsTheBalances()
        {
            var refused = ScreenRequest.Open<LeaveUtilityController>("LeaveMaster", "LeaveUtility", "StartProcess")
                .StartProcess(new StandardFilters { EmployeeStatus = "Current" }, 0, 1, 0);
            // A year of 0 is answered with the message in retMesg instead of a run.
            Assert.Equal("Invalid for year", ScreenRequest.Json(refused, "retMesg"));

            var run = ScreenRequest.Open<LeaveUtilityController>("LeaveMaster", "LeaveUtility", "StartProcess")
                .StartProcess(new StandardFilters { EmployeeStatus = "Current" }, 2026, 1, 0);
            Assert.Equal(true, ScreenRequest.Json(run, "success"));

            // The report is asked for current employees over the period string the leave screen
            // takes.
            var report = ScreenRequest.Open<LeaveReportController>("LeaveMaster", "LeaveReport", "LeaveSummaryReport")
                .LeaveSummaryReport(new StandardFilters { EmployeeStatus = "Current" }, "202604-202703", "");
            var rows = Assert.IsType<List<Dictionary<string, object>>>(ScreenRequest.Json(report, "data"));
            Assert.Contains(rows, x => (string)x["emp_T_code"] == "E0001" && (string)x["LeaveType"] == "PL" && Convert.ToDouble(x["Bal_Leave"]) == 15);
        }
    }
}
