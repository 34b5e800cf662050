using System.IO;
using System.Linq;
using System.Text;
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

        private static string Text(string pdfFile)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdfFile));
        }

        [Fact]
        public void ATaxProjectionIsGeneratedAsAPdfOfTheYear()
        {
            ScreenSession10.SignedIn("/TaxManager/TaxProjector/GenratePDFFile");
            var controller = ScreenSession10.Controller<TaxProjectorController>("TaxManager", "GenratePDFFile");
            string html = "<html><body><h2>Tax projection</h2><p>E0001 - First Employee</p><table><tr><td>Taxable Income</td><td>576000.00</td></tr></table></body></html>";

            var result = Assert.IsType<JsonResult>(controller.GenratePDFFile(html, "../Templates/TaxProjection/Format1.html", 1, "E0001", 2026, 4, 3, 2027));

            Assert.True(Flag(result, "success"), result.Data.ToString());
            string pdf = Directory.GetFiles(ScreenSession10.MapPath("~/Generated/TaxProjection/202604-202703/"), "*-Tax-E0001.pdf").Single();
            Assert.Contains("(Taxable Income  576000.00) Tj", Text(pdf));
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

        [Fact]
        public void AForm12BAAIsGeneratedAsAPdf()
        {
            ScreenSession10.SignedIn("/TaxManager/Form12BAA/GenratePDFFile");
            var controller = ScreenSession10.Controller<Form12BAAController>("TaxManager", "GenratePDFFile");
            string html = "<html><body><h2>FORM NO. 12BA</h2><p>E0001</p></body></html>";

            var result = Assert.IsType<JsonResult>(controller.GenratePDFFile(html, "../Templates/Form12BAA/Format1.html", 1, "E0001"));

            Assert.True(Flag(result, "IsPdfGenerated"), result.Data.ToString());
            string pdf = Directory.GetFiles(ScreenSession10.MapPath("~/Generated/Form12BAA/"), "*_E0001_Form12BAA.pdf").Single();
            Assert.Contains("(FORM NO. 12BA) Tj", Text(pdf));
        }
    }
}
