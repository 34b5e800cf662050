using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.TaxManager.Controllers;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The TaxManager screens' jobs, through their controllers in a signed-in request.</summary>
    [Collection("db")]
    public class TaxManagerScreenTests
    {
        private static bool Flag(JsonResult result, string name)
        {
            return (bool)result.Data.GetType().GetProperty(name).GetValue(result.Data);
        }

        [Fact]
        public void TheForm12BAADataOfAnEmployeeFillsTheShippedTemplatesMacros()
        {
            ScreenSession10.SignedIn("/TaxManager/Form12BAA/GetForm12BAAData");
            var controller = ScreenSession10.Controller<Form12BAAController>("TaxManager", "GetForm12BAAData");
            var macros = new[] { "@@emp_t_code", "@@EmpName", "@@Form12BAAData", "@@fn_year", "@@place", "@@date" }.Select(x => new SpinePayCommon.BO.MacroTemplate { MacroName = x }).ToList();

            var result = controller.GetForm12BAAData(new DraroTro.BO.StandardFilters { EmployeeID = "1" }, macros, 2026, 2027, 0, new System.DateTime(2026, 12, 31), "Pune", "M");

            Assert.True(Flag(result, "success"), result.Data.ToString());
            var values = ((System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<SpinePayCommon.BO.MacroTemplate>>)result.Data.GetType().GetProperty("data").GetValue(result.Data))[""];
            Assert.Equal("E0001", values.Single(x => x.MacroName == "@@emp_t_code").MacroValue.ToString());
            Assert.Contains("SECTION 192", values.Single(x => x.MacroName == "@@Form12BAAData").MacroValue.ToString());
        }
    }
}
