using System.Collections.Generic;
using AlreRex.Areas.EmpCTC.Controllers;
using DraroTro.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The employee CTC screen.</summary>
    [Collection("db")]
    public class EmpCTCScreenTests
    {
        [Fact]
        public void TheEmployeesWithASalaryStructureAreListed()
        {
            var result = ScreenRequest.Open<CTCController>("EmpCTC", "CTC", "GetCTCEmployeeList")
                .GetCTCEmployeeList(new StandardFilters { EmployeeStatus = "Current" }, "");

            Assert.Equal(true, ScreenRequest.Json(result, "isSuccess"));
            var employees = Assert.IsType<List<Dictionary<string, object>>>(ScreenRequest.Json(result, "lstEmployees"));
            Assert.Contains(employees, x => (string)x["emp_t_code"] == "E0001");
        }

        [Fact]
        public void AStatementThatCannotBeMadeAnswersWithTheMessageNotAnError()
        {
            // E0002 is in the list but left on 20 November 2026, so no salary process row is found for her and the
            // CTC data comes back null with the reason: the statement (type 1) answers that reason.
            ScreenSession.SignedIn("/EmpCTC/CTC/GetEmpCTC");
            var result = ScreenSession.Controller<CTCController>("EmpCTC", "GetEmpCTC")
                .GetEmpCTC(new StandardFilters { EmployeeID = "2", EmployeeStatus = "Current" }, new DraroTro.BO.Salary.EmployeeCTC { CTCReportType = 1 });

            Assert.Equal(false, ScreenRequest.Json(result, "isSuccess"));
            Assert.False(string.IsNullOrEmpty((string)ScreenRequest.Json(result, "message")));
        }
    }
}
