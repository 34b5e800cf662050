using System.Collections.Generic;
using System.Linq;
using AlreRex.Areas.EmpCTC.Controllers;
using DraroTro.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The deductions of the CTC statement: the deduction heads the CTC code asks for (attached as EMPVAR/LOAN).</summary>
    [Collection("db")]
    public class CTCDeductionTests
    {
        [Fact]
        public void TheCTCStatementListsTheDeductionsOfTheStructure()
        {
            ScreenSession10.SignedIn("/EmpCTC/CTC/GetEmpCTC");
            var controller = ScreenSession10.Controller<CTCController>("EmpCTC", "GetEmpCTC");

            var result = controller.GetEmpCTC(new StandardFilters { EmployeeID = "41", EmployeeStatus = "Current" }, new DraroTro.BO.Salary.EmployeeCTC { CTCReportType = 1 });

            var macros = ((Dictionary<string, List<SpinePayCommon.BO.MacroTemplate>>)ScreenRequest.Json(result, "data"))["41"];
            string deductions = macros.Single(x => x.MacroName == "deduction").MacroValue.ToString();
            Assert.Contains("Provident Fund", deductions);
            Assert.Contains("Professional Tax", deductions);
        }
    }
}
