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
    }
}
