using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using AlreRex.Areas.PaySalary.Controllers;
using DraroTro.BO;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The PaySalary screens' jobs, through their controllers in a signed-in request.</summary>
    [Collection("db")]
    public class PaySalaryScreenTests
    {
        private static string Text(string pdfFile)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdfFile));
        }

        private static object Member(JsonResult result, string name)
        {
            return result.Data.GetType().GetProperty(name).GetValue(result.Data);
        }

        /// <summary>A shipped template with its macros replaced as the screen's page does (any letter case).</summary>
        private static string Fill(string template, IEnumerable<MacroTemplate> macros)
        {
            string html = File.ReadAllText(Path.Combine(StandIn.Root, "006_AlreRex", template));
            foreach (MacroTemplate m in macros.OrderByDescending(x => x.MacroName.Length))
            {
                html = Regex.Replace(html, Regex.Escape(m.MacroName), (m.MacroValue ?? "").ToString().Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return html;
        }

        [Fact]
        public void TheMonthlyPayslipOfAProcessedMonthIsFilledFromTheTemplateAndWrittenAsAPdf()
        {
            ScreenSession10.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m");
            var controller = ScreenSession10.Controller<PrintPayslip1Controller>("PaySalary", "Index");
            var employees = (List<PaySlipFilter>)Member(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, new StandardFilters { EmployeeStatus = "Current" }), "lstEmp");
            var macros = ((List<MacroMaster>)Member((JsonResult)controller.GetMacroList(), "data")).Select(x => new MacroTemplate { MacroName = x.MacroName, MacroField = x.FieldName, MacroTabName = x.TabName }).ToList();
            var filter = new FilterAndFields();
            filter.ReportFilters.fromMnth_year = 202612;
            filter.ReportFilters.toMnth_year = 202612;

            var data = (Dictionary<string, List<MacroTemplate>>)Member(controller.GetSalarySlipData(macros, employees, filter), "lstMacrowithEmp");
            string html = Fill("Templates/PaySlip/Format1.html", data["1|202612"]);
            var generated = controller.GenratePDFFile(html, "../Templates/PaySlip/Format1.html", "E0001", "202612", 1, false);

            Assert.True((bool)Member(generated, "isSuccess"), generated.Data.ToString());
            string pdf = Text(Directory.GetFiles(ScreenSession10.MapPath("~/Generated/PaySlip/202612/"), "*_E0001_202612.pdf").Single());
            Assert.Contains("(Payslip for Dec - 2026) Tj", pdf);
            Assert.Contains("(HRA  12000.00) Tj", pdf);
            Assert.Contains("(Net Pay : Forty Eight Thousand) Tj", pdf);
        }

        [Fact]
        public void AGratuitySlabIsSavedAndListedWithItsGradeAndTypes()
        {
            ScreenSession10.SignedIn("/PaySalary/GratuitySlab_UAE/Save");
            var controller = ScreenSession10.Controller<GratuitySlab_UAEController>("PaySalary", "Save");
            var slab = new DraroTro.BO.Salary.GratuitySlab_UAE { CountryId = 2, ContractType = 2, ExitType = 2, col_code = "v1",
                lstSlabMast = new List<DraroTro.BO.Salary.SlabMast_UAE> { new DraroTro.BO.Salary.SlabMast_UAE { FromDays = 1, ToDays = 1825, Graduity = 21 } } };
            slab.objSingleSelection.Sngl_GradeID = "1";

            var saved = Assert.IsType<JsonResult>(controller.Save(slab));

            Assert.True((bool)Member(saved, "SaveStatus"), saved.Data.ToString());
            var list = (List<DraroTro.BO.Salary.GratuitySlab_UAE>)Assert.IsType<ViewResult>(controller.List()).Model;
            Assert.Contains(list, x => x.Grade == "Staff" && x.ContractTypeName == "Unlimited" && x.ExitTypeName == "Termination" && x.CountryIdName == "UAE");
        }

        [Fact]
        public void TheJournalVoucherOfAProcessedMonthBalancesItsDebitsAndCredits()
        {
            ScreenSession10.SignedIn("/PaySalary/JV/GetJVData");
            var controller = ScreenSession10.Controller<JVController>("PaySalary", "GetJVData");

            var result = Assert.IsType<JsonResult>(controller.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", "1", new System.DateTime(2026, 12, 31)));

            var rows = (List<Dictionary<string, object>>)Member(result, "Yt");
            Assert.Contains(rows, r => (string)r["Particular"] == "HRA" && (string)r["DebitAmt"] == "12000");
            Assert.Contains(rows, r => (string)r["Particular"] == "Provident Fund" && (string)r["CreditAmt"] == "1800");
            Assert.Equal("<b>50000</b>", rows.Last()["DebitAmt"]);
            Assert.Equal("<b>50000</b>", rows.Last()["CreditAmt"]);
        }

        [Fact]
        public void APayslipPageIsWrittenAsAPdfUnderTheApplication()
        {
            ScreenSession10.SignedIn("/PaySalary/PrintPayslip1/GenratePDFFile?payType=m");
            var controller = ScreenSession10.Controller<PrintPayslip1Controller>("PaySalary", "GenratePDFFile");
            string html = "<html><body><h2>Payslip for Dec - 2026</h2><table><tr><td>Net pay</td><td>48000</td></tr></table></body></html>";

            var result = Assert.IsType<JsonResult>(controller.GenratePDFFile(html, "../Templates/PaySlip/Format1.html", "E0001", "202612", 1, false));

            Assert.True((bool)result.Data.GetType().GetProperty("isSuccess").GetValue(result.Data), result.Data.ToString());
            string pdf = Directory.GetFiles(ScreenSession10.MapPath("~/Generated/PaySlip/202612/"), "*_E0001_202612.pdf").Single();
            Assert.StartsWith("%PDF-", Text(pdf));
            Assert.Contains("(Payslip for Dec - 2026) Tj", Text(pdf));
        }

        [Fact]
        public void AFinalSettlementStatementIsGeneratedAsAPdf()
        {
            ScreenSession10.SignedIn("/PaySalary/FinalSettlement/GenratePDFFile");
            var controller = ScreenSession10.Controller<FinalSettlementController>("PaySalary", "GenratePDFFile");
            var statement = new SpinePayCommon.BO.PaySlipFilter { EmpCode = 1, EmpTCode = "E0001", templateName = "../Templates/FinalSettlement/FNF_Statement.html",
                htmlData = "<html><body><h2>Full and final settlement statement</h2><p>E0001</p></body></html>" };

            var result = Assert.IsType<JsonResult>(controller.GenratePDFFile(new System.Collections.Generic.List<SpinePayCommon.BO.PaySlipFilter> { statement }));

            Assert.True((bool)result.Data.GetType().GetProperty("success").GetValue(result.Data), result.Data.ToString());
            string pdf = Directory.GetFiles(ScreenSession10.MapPath("~/Generated/FinalSettlement/"), "*_E0001_Statement.pdf").Single();
            Assert.Contains("(Full and final settlement statement) Tj", Text(pdf));
        }
    }
}
