/*
 * Runs the PaySalary screens' jobs (salary structure grid, supplementary batches, payslips and
 * their PDF, gratuity slabs, journal voucher, payment batches, zip downloads) through their
 * controllers in signed-in requests against the seeded database. Most tests rest on the seeded
 * processed month December 2026 for E0001: HRA 12000 among earnings of 50000, deductions 1800 and
 * 200, net pay 48000. Member reads properties of the anonymous objects inside JsonResult by
 * reflection, Routed supplies the route data some controllers need before they are built, Fill
 * applies macros to a template the way the page does, and Text lets a written PDF be searched as a
 * string. Tests that change setup or seed rows undo those changes in a finally block.
 */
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
            // ISO-8859-1 maps every byte to exactly one character, so the PDF's text operators
            // such as "(...) Tj" can be searched as plain text without bytes being replaced.
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdfFile));
        }

        private static object Member(JsonResult result, string name)
        {
            // GetProperty gives null for a missing name, so a misspelt name ends in a
            // NullReferenceException rather than a null result.
            return result.Data.GetType().GetProperty(name).GetValue(result.Data);
        }

        /// <summary>A shipped template with its macros replaced as the screen's page does (any letter case).</summary>
        private static string Fill(string template, IEnumerable<MacroTemplate> macros)
        {
            string html = File.ReadAllText(Path.Combine(SqlServerFixture.Root, "AlreRex", template));
            // Longest names go first, so a macro whose name starts a longer one does not replace
            // the start of the longer one before that one is applied.
            foreach (MacroTemplate m in macros.OrderByDescending(x => x.MacroName.Length))
            {
                // Regex.Escape makes the name match literally, case-insensitively; "$" is doubled
                // because Regex.Replace reads "$" as a group substitution, and a null value is
                // written as empty text.
                html = Regex.Replace(html, Regex.Escape(m.MacroName), (m.MacroValue ?? "").ToString().Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return html;
        }

        /// <summary>The controller of a request to url as MVC makes it after routing (the PaySalary controllers read the
        /// query, e.g. type=s, in their constructor only when the request has its route).</summary>
        private static T Routed<T>(string url, string action) where T : Controller, new()
        {
            var route = ScreenSession.SignedIn(url).Request.RequestContext.RouteData;
            // Without a Route object the route data counts as unrouted; the pattern and
            // MvcRouteHandler make it look as MVC leaves it after matching.
            route.Route = new System.Web.Routing.Route("PaySalary/{controller}/{action}", new MvcRouteHandler());
            // The controller value is the type name without "Controller", e.g.
            // SalaryStructureMultipleController gives "SalaryStructureMultiple".
            route.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            route.Values["action"] = action;
            // The controller is built only after the route is filled, so its constructor sees the
            // route and reads the query.
            return ScreenSession.Controller<T>("PaySalary", action);
        }

        private static List<AlreRex.Models.ToastMessage> Toasts(Controller controller)
        {
            // A request that left no "Toasts" entry gives an empty list instead of null.
            return (List<AlreRex.Models.ToastMessage>)controller.TempData["Toasts"] ?? new List<AlreRex.Models.ToastMessage>();
        }

        [Fact]
        public void TheMultipleSalaryStructureGridSavesAChangedBasicAndListsItBack()
        {
            var grid = new FarPoint.Mvc.Spread.FpSpread();
            // LoadFormPostMethod fills the grid with the current employees; type=s in the query
            // comes from the URL that Routed prepares.
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/LoadForm?type=s&makerCheckerType=", "LoadForm").LoadFormPostMethod(grid, new StandardFilters { EmployeeStatus = "Current", CurrentEmpFilter = true });
            // Columns are found by their header Tag rather than by position; Single fails if the
            // tag is missing or repeated.
            int basic = Enumerable.Range(0, grid.ActiveSheetView.ColumnCount).Single(c => (string)grid.ActiveSheetView.ColumnHeader.Cells[0, c].Tag == "basic");
            // The grade's heads (col_mast) are columns of the grid with the employee's EmpPay amounts.
            var heads = new[] { "a1", "a2", "d1", "d2" }.ToDictionary(h => h, h => Enumerable.Range(0, grid.ActiveSheetView.ColumnCount).Single(c => (string)grid.ActiveSheetView.ColumnHeader.Cells[0, c].Tag == h));
            // Row 0's amounts in the order a1, a2, d1, d2 must match the employee's EmpPay amounts
            // for those heads.
            Assert.Equal(new[] { 12000.0, 8000.0, 1800.0, 200.0 }, heads.Values.Select(c => System.Convert.ToDouble(grid.ActiveSheetView.Cells[0, c].Value)));
            // Column 5 of the first row holds the employee code, so row 0 is E0001.
            Assert.Equal("E0001", grid.ActiveSheetView.Cells[0, 5].Value);
            grid.ActiveSheetView.Cells[0, basic].Value = 31000;
            grid.ActiveSheetView.Cells[0, heads["a1"]].Value = 12400;

            // The save request's query has saveIfBudgetExceed=False, which the controller reads
            // from the route, as the page posts it.
            var save = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Save?type=s&makerCheckerType=&saveIfBudgetExceed=False", "Save");
            save.Save(grid, new FarPoint.Mvc.Spread.FpSpread());

            Assert.Contains(Toasts(save), t => t.ToastType == AlreRex.Models.ToastType.Success);
            var listed = new FarPoint.Mvc.Spread.FpSpread();
            // A fresh load reads the stored values back, not the edited grid.
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/LoadForm?type=s&makerCheckerType=", "LoadForm").LoadFormPostMethod(listed, new StandardFilters { EmployeeStatus = "Current", CurrentEmpFilter = true });
            // Both changed cells, basic 31000 and HRA 12400, must come back from the database.
            Assert.Equal(31000.0, System.Convert.ToDouble(listed.ActiveSheetView.Cells[0, basic].Value));
            Assert.Equal(12400.0, System.Convert.ToDouble(listed.ActiveSheetView.Cells[0, heads["a1"]].Value));
        }

        [Fact]
        public void ASupplementaryOfTheProcessedMonthIsRunEditedAndDeleted()
        {
            // Run: the employees of December 2026 (adjusted in December), 5000 of HRA (a1), saved as one batch, as the page posts it.
            var run = Routed<SupplementaryController>("/PaySalary/Supplementary/Run", "Run");
            // Month and adjustment month are both 202612; DoNotRestrictPF is taken from the Run
            // view's ViewBag, as the page carries it.
            var month = new AlreRex.Areas.PaySalary.Models.PaySalaryBO { mnth_year = 202612, AdjustInMnth_Year = 202612, DoNotRestrictPF = (byte)Assert.IsType<ViewResult>(run.Run()).ViewBag.DoNotRestrictPF };
            // Loading employees for head a1 answers the batch code, batch id and the month's from
            // and to dates that the batch is built from.
            var loaded = (JsonResult)run.LoadAddEmployees(month.objStandardFilters, month, new List<string> { "a1" }, null, false, month.DoNotRestrictPF);
            var batch = new DraroTro.BO.Salary.BatchMast { BatchCode = (string)Member(loaded, "BatchCode"), Remark = "HRA arrears", GU_BatchId = (string)Member(loaded, "batchId"),
                FromDate = ((System.DateTime?)Member(loaded, "monthOfFrom")).Value, ToDate = ((System.DateTime?)Member(loaded, "monthOfTo")).Value,
                lstBatchTrans = new List<DraroTro.BO.Salary.BatchTrans> { new DraroTro.BO.Salary.BatchTrans { mnth_year = 202612, objEmployee = new Employee { emp_code = 1 } } } };
            // One row for employee 1 with HRA (a1) at 5000.
            var rows = new List<DraroTro.BO.Salary.SuplementaryMultiple> { new DraroTro.BO.Salary.SuplementaryMultiple { emp_code = 1, emp_t_code = "E0001",
                lstSalaryColumn = new List<DraroTro.BO.Salary.SalaryColumn> { new DraroTro.BO.Salary.SalaryColumn { col_code = "a1", col_name = "HRA", col_amt = 5000 } } } };
            var saved = (JsonResult)Routed<SupplementaryController>("/PaySalary/Supplementary/Save", "Save").Save(new FarPoint.Mvc.Spread.FpSpread(), month, rows, batch);
            // On failure the controller's message is shown with the assertion.
            Assert.True((bool)Member(saved, "status"), (string)Member(saved, "message"));

            // Edit: the batch's grid of the employee, HRA typed over with 6000.
            var edit = Routed<SupplementaryController>("/PaySalary/Supplementary/LoadSpread", "LoadSpread");
            var grid = new FarPoint.Mvc.Spread.FpSpread();
            // LoadEditEmployees lists batches; the batch id is read from each row's Item8, and
            // Single requires exactly one batch.
            var batchId = ((List<object>)Member((JsonResult)edit.LoadEditEmployees(new StandardFilters()), "rows")).Select(r => (int)r.GetType().GetProperty("Item8").GetValue(r)).Single();
            // Column 1 of the first row holds the batch's HRA, 5000.
            edit.LoadSpread(grid, "1", batchId.ToString());
            Assert.Equal(5000.0, System.Convert.ToDouble(grid.ActiveSheetView.Cells[0, 1].Value));
            // The formula is cleared before typing so the cell holds the plain value 6000.
            grid.ActiveSheetView.Cells[0, 1].Formula = "";
            grid.ActiveSheetView.Cells[0, 1].Value = 6000;
            var edited = Routed<SupplementaryController>("/PaySalary/Supplementary/Edit", "Edit");
            // The basic comes from the ViewBag that LoadSpread set on the other controller.
            edited.Edit(grid, new SingleSelection { Sngl_EmployeeID = "E0001" }, (double?)edit.ViewBag.basic, batchId);
            Assert.True((bool)edited.ViewBag.bStructureFilled);

            // Delete: the month's supplementary list shows the edited amount; deleting the row empties it.
            var delete = Routed<SupplementaryController>("/PaySalary/Supplementary/LoadDeleteEmployees", "LoadDeleteEmployees");
            // The month's supplementary rows, whose a1 now shows the edited 6000.
            var listed = (List<DraroTro.BO.Salary.SalaryStructure>)Member((JsonResult)delete.LoadDeleteEmployees(new StandardFilters(), month, false), "rows");
            Assert.Equal(6000.0, listed.Single(x => x.objEmployee.emp_t_code == "E0001").a1);
            // Each listed row becomes a delete item that carries its own month and batch id.
            var deleted = (JsonResult)delete.Delete(listed.Select(x => new DraroTro.BO.Salary.ListView.SalaryDaysListView { emp_code = 1, emp_t_code = "E0001",
                objBatchMast = new DraroTro.BO.Salary.BatchMast { mnth_year = x.mnth_year, Batchid = x.objBatch.Batchid } }).ToList(), 202612, "A");
            Assert.True((bool)Member(deleted, "status"));
            // A null row list after the delete counts as empty.
            Assert.Empty((List<DraroTro.BO.Salary.SalaryStructure>)Member((JsonResult)delete.LoadDeleteEmployees(new StandardFilters(), month, false), "rows") ?? new List<DraroTro.BO.Salary.SalaryStructure>());
        }

        [Fact]
        public void TheMonthlyPayslipOfAProcessedMonthIsFilledFromTheTemplateAndWrittenAsAPdf()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "Index");
            // The employees paid in December 2026 that the slip data is built for.
            var employees = (List<PaySlipFilter>)Member(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, new StandardFilters { EmployeeStatus = "Current" }), "lstEmp");
            // The company's macros, reshaped into the templates GetSalarySlipData expects.
            var macros = ((List<MacroMaster>)Member((JsonResult)controller.GetMacroList(), "data")).Select(x => new MacroTemplate { MacroName = x.MacroName, MacroField = x.FieldName, MacroTabName = x.TabName }).ToList();
            var filter = new FilterAndFields();
            filter.ReportFilters.fromMnth_year = 202612;
            filter.ReportFilters.toMnth_year = 202612;

            // The answer is keyed "emp_code|mnth_year", so E0001 (emp_code 1) in December 2026 is
            // "1|202612".
            var data = (Dictionary<string, List<MacroTemplate>>)Member(controller.GetSalarySlipData(macros, employees, filter), "lstMacrowithEmp");
            string html = Fill("Templates/PaySlip/Format1.html", data["1|202612"]);
            // The PDF is written from the filled HTML for E0001 and month 202612.
            var generated = controller.GenratePDFFile(html, "../Templates/PaySlip/Format1.html", "E0001", "202612", 1, false);

            Assert.True((bool)Member(generated, "isSuccess"), generated.Data.ToString());
            // Single requires exactly one PDF for E0001 and the month in the folder.
            string pdf = Text(Directory.GetFiles(ScreenSession.MapPath("~/Generated/PaySlip/202612/"), "*_E0001_202612.pdf").Single());
            Assert.Contains("(Payslip for Dec - 2026) Tj", pdf);
            Assert.Contains("(HRA  12000.00) Tj", pdf);
            // 48000 in words is the net pay: 50000 of earnings less 1800 and 200.
            Assert.Contains("(Net Pay : Forty Eight Thousand) Tj", pdf);
        }

        [Fact]
        public void WithoutADeductionTableTheEarningsTableShowsTheNetPayAfterDeductions()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "Index");
            var employees = (List<PaySlipFilter>)Member(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, new StandardFilters { EmployeeStatus = "Current" }), "lstEmp");
            // @@DedTab is left out, so no deduction table is asked for.
            var macros = ((List<MacroMaster>)Member((JsonResult)controller.GetMacroList(), "data")).Where(x => x.MacroName != "@@DedTab").Select(x => new MacroTemplate { MacroName = x.MacroName, MacroField = x.FieldName, MacroTabName = x.TabName }).ToList();
            var filter = new FilterAndFields();
            filter.ReportFilters.fromMnth_year = 202612;
            filter.ReportFilters.toMnth_year = 202612;

            // With no deduction table, the earnings table (@@Allowtab) must carry the net pay
            // 48000.00 itself.
            var data = (Dictionary<string, List<MacroTemplate>>)Member(controller.GetSalarySlipData(macros, employees, filter), "lstMacrowithEmp");

            // Earnings 50000 less the deductions 1800 and 200.
            Assert.Contains("48000.00", (string)data["1|202612"].Single(x => x.MacroName == "@@Allowtab").MacroValue);
        }

        [Fact]
        public void AGratuitySlabIsSavedAndListedWithItsGradeAndTypes()
        {
            ScreenSession.SignedIn("/PaySalary/GratuitySlab_UAE/Save");
            var controller = ScreenSession.Controller<GratuitySlab_UAEController>("PaySalary", "Save");
            // One slab from day 1 to day 1825 at 21, for country 2, contract type 2, exit type 2
            // and head v1.
            var slab = new DraroTro.BO.Salary.GratuitySlab_UAE { CountryId = 2, ContractType = 2, ExitType = 2, col_code = "v1",
                lstSlabMast = new List<DraroTro.BO.Salary.SlabMast_UAE> { new DraroTro.BO.Salary.SlabMast_UAE { FromDays = 1, ToDays = 1825, Graduity = 21 } } };
            slab.objSingleSelection.Sngl_GradeID = "1";

            var saved = Assert.IsType<JsonResult>(controller.Save(slab));

            // SaveStatus is false when the save is refused; the whole answer is shown on failure.
            Assert.True((bool)Member(saved, "SaveStatus"), saved.Data.ToString());
            var list = (List<DraroTro.BO.Salary.GratuitySlab_UAE>)Assert.IsType<ViewResult>(controller.List()).Model;
            // The list shows names rather than ids: grade 1 as Staff, contract type Unlimited,
            // exit type Termination, country UAE.
            Assert.Contains(list, x => x.Grade == "Staff" && x.ContractTypeName == "Unlimited" && x.ExitTypeName == "Termination" && x.CountryIdName == "UAE");
        }

        [Fact]
        public void TheJournalVoucherOfAProcessedMonthBalancesItsDebitsAndCredits()
        {
            ScreenSession.SignedIn("/PaySalary/JV/GetJVData");
            var controller = ScreenSession.Controller<JVController>("PaySalary", "GetJVData");

            // Format "1" with employees, for December 2026, voucher dated 31 December 2026.
            var result = Assert.IsType<JsonResult>(controller.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", "1", new System.DateTime(2026, 12, 31)));

            var rows = (List<Dictionary<string, object>>)Member(result, "Yt");
            // Amounts come back as strings without decimals.
            Assert.Contains(rows, r => (string)r["Particular"] == "HRA" && (string)r["DebitAmt"] == "12000");
            Assert.Contains(rows, r => (string)r["Particular"] == "Provident Fund" && (string)r["CreditAmt"] == "1800");
            // The last row holds the totals in bold: debits 50000 of earnings, credits 1800 + 200
            // + 48000 net = 50000.
            Assert.Equal("<b>50000</b>", rows.Last()["DebitAmt"]);
            Assert.Equal("<b>50000</b>", rows.Last()["CreditAmt"]);
        }

        [Fact]
        public void TheJsonJournalVoucherGivesOneRowPerEmployeeHeadWithItsSide()
        {
            ScreenSession.SignedIn("/PaySalary/JV/GetJVData");
            var controller = ScreenSession.Controller<JVController>("PaySalary", "GetJVData");

            // Format "4" gives one row per employee and head, each with its side.
            var result = Assert.IsType<JsonResult>(controller.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", "4", new System.DateTime(2026, 12, 31)));

            var rows = (List<Dictionary<string, object>>)Member(result, "Yt");
            // Earnings such as HRA are debits and carry the employee's branch.
            Assert.Contains(rows, r => (string)r["emp_t_code"] == "E0001" && (string)r["SalaryCode"] == "a1" && (string)r["Amount"] == "12000" && (string)r["DRCR"] == "DR" && (string)r["Branch"] == "Head Office");
            Assert.Contains(rows, r => (string)r["SalaryCode"] == "d1" && (string)r["Amount"] == "1800" && (string)r["DRCR"] == "CR");
            // Net paid is a credit of 48000, which balances the debits with the deductions.
            Assert.Contains(rows, r => (string)r["SalaryCode"] == "net_paid" && (string)r["Amount"] == "48000" && (string)r["DRCR"] == "CR");
        }

        [Fact]
        public void APaymentBatchOfTheProcessedMonthIsLoadedSavedAndListed()
        {
            ScreenSession.SignedIn("/PaySalary/SalaryPayment/Add");
            var controller = ScreenSession.Controller<SalaryPaymentController>("PaySalary", "Add");
            var add = Assert.IsType<ViewResult>(controller.Add());
            // The first payment head and the first account base type offered by Add are the ones
            // used.
            string head = ((IEnumerable<SelectListItem>)add.ViewBag.PaymentCol).First().Value;
            string accBase = ((SelectList)add.ViewBag.AccBaseType).First().Value;
            var statement = new GenerateStatement { objReportFilters = new ReportFilters { fromMnth_year = 202612 }, objStandardFilters = new StandardFilters(),
                SalaryType = head, PaymentSalaryHead = head, OrderBy = "EmpCode", PayMode = "Bank", AccBaseType = accBase };

            // The employees to pay for December 2026, ordered by code and paid to the bank.
            var loaded = Assert.IsType<JsonResult>(controller.LoadAddEmployees(statement, new SingleSelection(), true));
            var details = (List<DraroTro.BO.Salary.PaymentDetail>)Member(loaded, "lstPaymentDetail");
            // E0001 is paid the net 48000 into the bank account from the seed.
            Assert.Contains(details, d => d.emp_t_code == "E0001" && d.PayAmt == 48000 && d.BankAccNo == "123456789012");
            var saved = Assert.IsType<JsonResult>(controller.Save(details, new DraroTro.BO.Salary.PaymentMast { BatchName = "Net pay Dec 2026", PayMode = "Bank", VarName = head, mnth_year = 202612, AccBaseType = accBase }));

            Assert.True((bool)Member(saved, "status"), saved.Data.ToString());
            // The list of saved batches; the head is shown by its caption, "Net Paid".
            var batches = (List<DraroTro.BO.Salary.PaymentMast>)Assert.IsType<ViewResult>(controller.List(null)).Model;
            Assert.Contains(batches, b => b.BatchName == "Net pay Dec 2026" && b.TotalPayAmt == 48000 && b.VarName == "Net Paid" && b.mnth_year == 202612);
        }

        [Fact]
        public void PaymentPagesOpenAndReportWhenTheirVariableHeadHasNoSalaryColumn()
        {
            // The payment columns set up on the Process page list v1, and the seed has no variable columns: Add offers
            // "v1" with no caption, and a batch paid on v1 is reported with no caption.
            DalData.Run("UPDATE AppSetUp SET SetupValue = 'Net Paid,Net Salary,Non Salary,v1' WHERE SetupType = 'PaymentCol'");
            try
            {
                ScreenSession.SignedIn("/PaySalary/SalaryPayment/Add");
                var controller = ScreenSession.Controller<SalaryPaymentController>("PaySalary", "Add");
                var add = Assert.IsType<ViewResult>(controller.Add());
                // v1 has no salary column, so its text is " - v1", with nothing before the
                // separator.
                Assert.Contains((IEnumerable<SelectListItem>)add.ViewBag.PaymentCol, x => x.Value == "v1" && x.Text == " - v1");
                string accBase = ((SelectList)add.ViewBag.AccBaseType).First().Value;

                var statement = new GenerateStatement { objReportFilters = new ReportFilters { fromMnth_year = 202612 }, objStandardFilters = new StandardFilters(),
                    SalaryType = "Net Paid", PaymentSalaryHead = "Net Paid", OrderBy = "EmpCode", PayMode = "Bank", AccBaseType = accBase };
                // The amounts are loaded from Net Paid, while the batch below is saved under head
                // v1.
                var details = (List<DraroTro.BO.Salary.PaymentDetail>)Member(Assert.IsType<JsonResult>(controller.LoadAddEmployees(statement, new SingleSelection(), true)), "lstPaymentDetail");
                Assert.True((bool)Member(Assert.IsType<JsonResult>(controller.Save(details, new DraroTro.BO.Salary.PaymentMast { BatchName = "Variable v1 Dec 2026", PayMode = "Bank", VarName = "v1", mnth_year = 202612, AccBaseType = accBase })), "status"));

                ScreenSession.SignedIn("/PaySalary/SalaryPayment/PaymentReport");
                // Payment report over the batches of December 2026.
                var report = Assert.IsType<JsonResult>(ScreenSession.Controller<SalaryPaymentController>("PaySalary", "PaymentReport")
                    .PaymentReport(new GenerateStatement { objStandardFilters = new StandardFilters() }, new SingleSelection { Sngl_BatchFromMnthYear = 202612, Sngl_BatchToMnthYear = 202612 }, ""));
                // The v1 batch is reported with the same caption-less " - v1".
                Assert.Contains((List<Dictionary<string, object>>)Member(report, "data"), r => (string)r["VarName"] == " - v1");
            }
            finally
            {
                // Puts the payment heads back to the three names without v1.
                DalData.Run("UPDATE AppSetUp SET SetupValue = 'Net Paid,Net Salary,Non Salary' WHERE SetupType = 'PaymentCol'");
            }
        }

        [Fact]
        public void AZipNameLeftEmptyIsRefusedAndTheOtherZipsAreKept()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/GetListFileUploader?payType=m");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "GetListFileUploader");
            Directory.CreateDirectory(ScreenSession.MapPath("~/Generated/Zip/"));
            // A zip that exists beforehand shows whether a call with an empty name removed other
            // files.
            File.WriteAllText(ScreenSession.MapPath("~/Generated/Zip/Kept.zip"), "kept");

            // Each of the three calls gets an empty zip name.
            var zipped = controller.GetListFileUploader(new List<PaySlipFilter> { new PaySlipFilter { EmpCode = 1, EmpTCode = "E0001", MnthYr = 202612 } }, "");
            var deleted = (JsonResult)controller.DeleteAllFiles("");
            var downloaded = Assert.IsType<JsonResult>(controller.DownloadZip(""));

            Assert.Equal("Invalid file name.", Member(zipped, "message"));
            Assert.Equal("Invalid file name.", Member(deleted, "message"));
            Assert.Equal("Invalid file name.", downloaded.Data);
            // Kept.zip surviving shows the empty name did not clear the folder.
            Assert.True(File.Exists(ScreenSession.MapPath("~/Generated/Zip/Kept.zip")));
        }

        [Fact]
        public void MonthWisePayslipsOfTwoMonthsAreMadeWhereAGradeHasNobodyPaidInOneMonth()
        {
            // Grade 96's heads print on the month-wise payslip; its employee 9601 (no resignation date) is paid in Jan 2042,
            // employee 9602 of grade Staff in Feb 2042. The template has @@Service_Months; @@do_resign is a macro of the company, not of the template.
            DalData.Run("INSERT INTO empgrade (GradeId, grade, WklyOff) VALUES (96, 'Arrear Grade', 'Y')");
            // Grade 96's head a1, HRA, is set to print on the slip.
            DalData.Run("INSERT INTO col_mast (GradeId, gr_code, col_code, col_name, col_amt, f_slab, f_slab_Arrears, slip, loan_part, taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit, FBTFlag, LIBFlag, PrintOrder, IsMatrix) "
                + "VALUES (96, 'Arrear Grade', 'a1', 'HRA', 0, 'F', 'F', 2, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0)");
            // Joining and resignation dates become company payslip macros.
            DalData.Run("INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('PaySlip', '@@do_join', 'EMPINFO', 'do_join', 'Joining Date', 'MASTER', 90, 1), ('PaySlip', '@@do_resign', 'EMPINFO', 'do_resign', 'Resignation Date', 'MASTER', 91, 1)");
            // E9601 is in grade 96 and E9602 in Staff, both joined 1 January 2020 with no
            // resignation date.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, br_code, deptId, dept, DesigId, desig, do_join, EmpStatus, Checker, Freeze) "
                + "VALUES (9601, 'E9601', 'Month Wise One', 1, 96, 'Arrear Grade', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '2020-01-01', 'E', 'Y', 'N'), (9602, 'E9602', 'Month Wise Two', 1, 1, 'Staff', 1, 'Head Office', 1, 'Administration', 1, 'Manager', '2020-01-01', 'E', 'Y', 'N')");
            // Processed salary rows: E9601 only in January 2042 and E9602 only in February 2042,
            // each with HRA 12000.
            DalData.Run("INSERT INTO atten (emp_code, mnth, year, mnth_year, PaidIn, BatchId, GradeId, BranchId, DeptId, DesigId, Mode_Pay, month_daily, Freeze, a1, new_basic, processed) "
                + "VALUES (9601, 1, 2042, 204201, 204201, 0, 96, 1, 1, 1, 'Bank', 'M', 'N', 12000, 30000, 'Y'), (9602, 2, 2042, 204202, 204202, 0, 1, 1, 1, 1, 'Bank', 'M', 'N', 12000, 30000, 'Y')");
            try
            {
                ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m");
                var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "Index");
                var macros = new List<MacroTemplate> { new MacroTemplate { MacroName = "@@EmpCode", MacroField = "emp_t_code", MacroTabName = "EMPINFO" },
                    new MacroTemplate { MacroName = "@@EmpName", MacroField = "emp_name", MacroTabName = "EMPINFO" }, new MacroTemplate { MacroName = "@@MonthlyAllEarnings" }, new MacroTemplate { MacroName = "@@Service_Months" } };
                var employees = new List<PaySlipFilter> { new PaySlipFilter { EmpCode = 9601, EmpTCode = "E9601", MnthYr = 204201 }, new PaySlipFilter { EmpCode = 9602, EmpTCode = "E9602", MnthYr = 204202 } };
                var filter = new FilterAndFields();
                filter.ReportFilters.fromMnth_year = 204201;
                filter.ReportFilters.toMnth_year = 204202;
                // Month-wise payslips are asked for over January and February 2042.
                filter.ReportFilters.shwMonthWisePaySlip = true;

                var result = controller.GetSalarySlipData(macros, employees, filter);

                // Success means the grade with nobody paid in February did not stop the slips.
                Assert.True((bool)Member(result, "isSuccess"), result.Data.ToString());
                // E9601's slip for January 2042.
                var slip = ((Dictionary<string, List<MacroTemplate>>)Member(result, "lstMacrowithEmp"))["9601|204201"];
                Assert.Contains("<td class='col-md-10'>HRA</td><td class='col-md-2 text-right'>12000.00</td>", (string)slip.Single(x => x.MacroName == "@@MonthlyAllEarnings").MacroValue);
                // The macro comes back under the lower-case name; with no resignation date the
                // service months run from 1 January 2020 to today.
                Assert.Equal(SylaTec.CommonFunctions.CalculateServiceMonth(System.DateTime.Today, new System.DateTime(2020, 1, 1)), slip.Single(x => x.MacroName == "@@service_months").MacroValue);
            }
            finally
            {
                // Removes the macros, head and grade the test added.
                DalData.Run("DELETE FROM MacroMaster WHERE MacroName IN ('@@do_join', '@@do_resign')");
                DalData.Run("DELETE FROM col_mast WHERE GradeId = 96");
                DalData.Run("DELETE FROM empgrade WHERE GradeId = 96");
            }
        }
    }
}
