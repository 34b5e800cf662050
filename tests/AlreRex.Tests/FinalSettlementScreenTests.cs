/*
 * Checks that the final settlement list follows the posted employee status: Left lists only E0002,
 * and Current lists E0001 but not E0002.
 */
using System.Collections.Generic;
using System.Linq;
using AlreRex.Areas.PaySalary.Controllers;
using DraroTro.BO;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The final settlement screen.</summary>
    [Collection("db")]
    public class FinalSettlementScreenTests
    {
        [Fact]
        public void TheListTakesTheEmployeesOfThePostedStatus()
        {
            Assert.Equal(new[] { "E0002" }, List("Left"));
            Assert.Contains("E0001", List("Current"));
            Assert.DoesNotContain("E0002", List("Current"));
        }

        private static List<string> List(string status)
        {
            var result = ScreenRequest.Open<FinalSettlementController>("PaySalary", "FinalSettlement", "GetEmpList")
                .GetEmpList(new StandardFilters { EmployeeStatus = status, CurrentEmpFilter = true }, false);
            // The JSON data field must be a list of PaySlipFilter; only the employee codes are
            // kept for the comparison.
            return Assert.IsType<List<PaySlipFilter>>(ScreenRequest.Json(result, "data")).Select(x => x.EmpTCode).ToList();
        }
    }
}
