/*
 * Drives the salary structure, payment and supplementary screens through their controllers. Each
 * test builds a signed-in request with route data, calls actions, and reads the grid, the JSON
 * fields or the files they produce. The private helpers build on one another: Routed makes a
 * routed controller, Grid uses it to load a structure grid for employees 41 and 42, Column finds a
 * grid column by its header tag, and Basic reads an employee's basic from a freshly loaded grid.
 * As a result, saved changes are checked by reloading rather than by what an action returned.
 * Import files are written into the folders the controllers map before the import runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Areas.PaySalary.Controllers;
using DraroTro.BO;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>Salary structure maker/checker/reviewer and import, payment report, supplementary helpers and import,
    /// through their controllers in a signed-in request. They touch the employees E0041/E0042 only.</summary>
    [Collection("db")]
    public class SalaryStructureScreenTests
    {
        /// <summary>The controller of a request to url as MVC makes it after routing (the constructor reads the query).</summary>
        private static T Routed<T>(string url, string action) where T : Controller, new()
        {
            // The route data is filled in before the controller is created, because the
            // controller's constructor reads the request.
            var route = ScreenSession.SignedIn(url).Request.RequestContext.RouteData;
            // The route pattern supplies the area prefix and the controller and action
            // placeholders that the values below fill.
            route.Route = new System.Web.Routing.Route("PaySalary/{controller}/{action}", new MvcRouteHandler());
            // The controller value is the type name without "Controller":
            // SalaryStructureMultipleController gives SalaryStructureMultiple.
            route.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            route.Values["action"] = action;
            return ScreenSession.Controller<T>("PaySalary", action);
        }

        private static FarPoint.Mvc.Spread.FpSpread Grid(string type, string mc)
        {
            // The grid stays empty until LoadFormPostMethod fills it. Type and makerCheckerType go
            // in the query, as on the screen's URL, and the filter limits rows to employees 41 and
            // 42 on a single page of up to 100.
            var grid = new FarPoint.Mvc.Spread.FpSpread();
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/LoadForm?type=" + type + "&makerCheckerType=" + mc, "LoadForm")
                .LoadFormPostMethod(grid, new StandardFilters { EmployeeStatus = "Current", EmployeeID = "41,42", PageSize = 100 });
            return grid;
        }

        private static int Column(FarPoint.Mvc.Spread.FpSpread grid, string tag)
        {
            // Columns are found by the Tag on header row 0; Single throws when no column, or more
            // than one, has the tag.
            return Enumerable.Range(0, grid.ActiveSheetView.ColumnCount).Single(c => (string)grid.ActiveSheetView.ColumnHeader.Cells[0, c].Tag == tag);
        }

        private static double Basic(string emp_t_code)
        {
            // A new grid is loaded on every call with type "s" and no maker-checker type, so the
            // value reflects what has been saved by the time of the call.
            var grid = Grid("s", "");
            // Column 5 holds the employee code text; Single throws if the code is missing or
            // listed twice.
            int row = Enumerable.Range(0, grid.ActiveSheetView.RowCount).Single(r => (string)grid.ActiveSheetView.Cells[r, 5].Value == emp_t_code);
            return System.Convert.ToDouble(grid.ActiveSheetView.Cells[row, Column(grid, "basic")].Value);
        }

        [Fact]
        public void TheCheckerApprovesOneSubmittedStructureAndRejectsTheOther()
        {
            // The maker's proposed grid ("p", "M") lists E0041 in row 0 and E0042 in row 1, an
            // order the later assertions rely on.
            var maker = Grid("p", "M");
            int basic = Column(maker, "basic");
            maker.ActiveSheetView.Cells[0, basic].Value = 25500;
            maker.ActiveSheetView.Cells[1, basic].Value = 20500;
            // Submits the edited grid with an empty second grid; saveIfBudgetExceed=False goes in
            // the query.
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Submit?type=p&makerCheckerType=M&saveIfBudgetExceed=False", "Submit").Submit(maker, new FarPoint.Mvc.Spread.FpSpread());
            // E0042's basic is read after submitting but before approval, so the rejected row can
            // be compared against the value it had.
            double before = Basic("E0042");

            // The checker's grid lists both (PageSize rows), with the action column (8): Y approves, "" rejects.
            var checker = Grid("p", "C");
            // Both submitted structures wait for the checker, one row each.
            Assert.Equal(2, checker.ActiveSheetView.RowCount);
            checker.ActiveSheetView.Cells[0, 8].Value = "Y";
            checker.ActiveSheetView.Cells[1, 8].Value = "";
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Approve?type=p&makerCheckerType=C&saveIfBudgetExceed=False", "Approve").Approve(checker, new FarPoint.Mvc.Spread.FpSpread());

            // Only the approved row changes the basic: E0041 now has 25,500, while E0042 keeps the
            // value it had.
            Assert.Equal(25500.0, Basic("E0041"));
            Assert.Equal(before, Basic("E0042"));
        }

        [Fact]
        public void TheRegularStructureGridListsTheEmployeesWithAMakerCheckerType()
        {
            var grid = new FarPoint.Mvc.Spread.FpSpread();
            // Employee 1 alone is loaded by a maker on the regular type.
            Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/LoadForm?type=s&makerCheckerType=M", "LoadForm")
                .LoadFormPostMethod(grid, new StandardFilters { EmployeeStatus = "Current", EmployeeID = "1", PageSize = 100 });

            // E0001 has no proposed structure, so the maker's list holds its regular one.
            Assert.Equal(1, grid.ActiveSheetView.RowCount);
        }

        [Fact]
        public void TheReviewerStepRefusesWhileTheSettingIsOff()
        {
            // The reviewer's URL carries makerCheckerType=R; CheckUserAuth is then asked about the
            // reviewer role and the checker role.
            var controller = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple?type=p&makerCheckerType=R", "Index");

            // With the reviewer setting off, "R" gets the error and "C" gets an empty errMsg.
            Assert.Equal("Reviewer Setup is not activated. Contact to your administrator.", ScreenRequest.Json((JsonResult)controller.CheckUserAuth("R"), "errMsg"));
            Assert.Equal("", ScreenRequest.Json((JsonResult)controller.CheckUserAuth("C"), "errMsg"));
        }

        [Fact]
        public void AFileInTheSamplesColumnsImportsTheStructuresOfTwoEmployees()
        {
            var controller = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple?type=s", "Index");
            // Index runs first because it sets ViewBag.sampleFileName, which the DownloadSample
            // call reads.
            controller.Index();
            var sample = Assert.IsType<FilePathResult>(controller.DownloadSample((string)controller.ViewBag.sampleFileName));
            string header = File.ReadAllLines(sample.FileName)[0];
            // The sample's first line is the tab-separated header: the code, then each salary
            // column by its caption.
            Assert.Equal("Code\tSYS_Basic\tHRA\tSpecial Allowance\tProvident Fund\tProfessional Tax\tTDS", header);
            string folder = CommonController.GetServerMapPath(CommonController.SalaryStructurePath);
            Directory.CreateDirectory(folder);
            // The import file reuses that header with one row per employee: a basic of 26,000 for
            // E0041 and 21,000 for E0042. The second file names a column, Bonus, that is not among
            // the sample's.
            File.WriteAllText(Path.Combine(folder, "h4import.txt"), header + "\nE0041\t26000\t10400\t5200\t1560\t200\t0\nE0042\t21000\t8400\t4200\t1260\t200\t0\n");
            File.WriteAllText(Path.Combine(folder, "h4wrong.txt"), "Code\tBonus\nE0041\t100\n");

            var import = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Import?type=s&makerCheckerType=", "Import");
            // The import reads the saved file by name from the folder above; "type" reports the
            // outcome.
            Assert.Equal("Success", ScreenRequest.Json((JsonResult)import.Import(new FarPoint.Mvc.Spread.FpSpread(), new FileUploder { savedFileName = "h4import.txt" }), "type"));
            var wrong = (JsonResult)import.Import(new FarPoint.Mvc.Spread.FpSpread(), new FileUploder { savedFileName = "h4wrong.txt" });

            Assert.Equal(26000.0, Basic("E0041"));
            Assert.Equal(21000.0, Basic("E0042"));
            // The refused file's message names the bad column and comes back under "content".
            Assert.Equal("Column 'Bonus' is an invalid column. Please refer the name in given table.", ScreenRequest.Json(wrong, "content"));
        }

        [Fact]
        public void AnImportedStructureIsSavedForAnEmployeeWithoutADivisionUnitCategoryOrGroup()
        {
            var db = Bll.Db();
            // E0042 loses its division, unit, category and group, so the import has to save a
            // structure with all four NULL.
            db.ExecNonQuery("UPDATE empinfo SET DivisionId = NULL, UnitId = NULL, CategoryId = NULL, GroupId = NULL WHERE emp_code = 42", null);
            try
            {
                var import = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Import?type=s&makerCheckerType=", "Import");
                string folder = CommonController.GetServerMapPath(CommonController.SalaryStructurePath);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "h1nodivision.txt"), "Code\tSYS_Basic\tHRA\tSpecial Allowance\tProvident Fund\tProfessional Tax\tTDS\nE0042\t23000\t9200\t4600\t1380\t200\t0\n");

                Assert.Equal("Success", ScreenRequest.Json((JsonResult)import.Import(new FarPoint.Mvc.Spread.FpSpread(), new FileUploder { savedFileName = "h1nodivision.txt" }), "type"));
                Assert.Equal(23000.0, Basic("E0042"));
            }
            finally
            {
                // The four columns are set to 0 even when the import fails, so the other tests
                // find values in them for E0042.
                db.ExecNonQuery("UPDATE empinfo SET DivisionId = 0, UnitId = 0, CategoryId = 0, GroupId = 0 WHERE emp_code = 42", null);
            }
        }

        [Fact]
        public void ThePaymentReportListsTheBatchesOfTheChosenMonthsWithTheirBank()
        {
            ScreenSession.SignedIn("/PaySalary/SalaryPayment/Report");
            var controller = ScreenSession.Controller<SalaryPaymentController>("PaySalary", "Report");
            foreach (var part in new[] { 1, 2 })
            {
                // Each batch pays 24,000, half of E0001's 48,000 payable, to a bank account; the
                // loop saves two batches named by their part.
                var detail = new DraroTro.BO.Salary.PaymentDetail { emp_code = 1, emp_t_code = "E0001", mnth_year = 202612, PayableAmount = 48000, PayAmt = 24000, BankAccNo = "123456789012", VarName = "Net Paid" };
                controller.Save(new List<DraroTro.BO.Salary.PaymentDetail> { detail }, new DraroTro.BO.Salary.PaymentMast { BatchName = "H4 part " + part, PayMode = "B", VarName = "Net Paid", mnth_year = 202612, AccBaseType = "0" });
            }
            var statement = new GenerateStatement { objStandardFilters = new StandardFilters { EmployeeStatus = "Current" } };

            // The report is asked for 202612 alone and for 202611 alone; the rows come back under
            // "data".
            var rows = (List<Dictionary<string, object>>)ScreenRequest.Json((JsonResult)controller.PaymentReport(statement, new SingleSelection { Sngl_BatchFromMnthYear = 202612, Sngl_BatchToMnthYear = 202612 }, ""), "data");
            var none = (List<Dictionary<string, object>>)ScreenRequest.Json((JsonResult)controller.PaymentReport(statement, new SingleSelection { Sngl_BatchFromMnthYear = 202611, Sngl_BatchToMnthYear = 202611 }, ""), "data");

            // Only the batches saved here are compared, picked by their "H4" name prefix and
            // sorted; rows of other batches are ignored.
            Assert.Equal(new[] { "H4 part 1", "H4 part 2" }, rows.Where(r => ((string)r["BatchName"]).StartsWith("H4")).Select(r => (string)r["BatchName"]).OrderBy(x => x));
            // Every row listed for the month carries the same bank name.
            Assert.All(rows, r => Assert.Equal("State Bank", r["BankName"]));
            // 202611 has no batch, so its list is empty.
            Assert.Empty(none);
        }

        [Fact]
        public void TheSupplementaryAmountsOfAnUploadedFileComeBackPerEmployee()
        {
            var controller = Routed<SupplementaryController>("/PaySalary/Supplementary/Import", "Import");
            string folder = CommonController.GetServerMapPath(CommonController.suppaySlipsImportPath);
            Directory.CreateDirectory(folder);
            // Both files are tab-separated with the code first and one salary column by caption;
            // the second holds a code that no employee has.
            File.WriteAllText(Path.Combine(folder, "h4supp.txt"), "Code\tHRA\nE0041\t500\nE0042\t400\n");
            File.WriteAllText(Path.Combine(folder, "h4suppwrong.txt"), "Code\tHRA\nE9999\t500\n");
            // The month and the adjust-in month are both 202612; the same object carries, in turn,
            // each file to read.
            var month = new AlreRex.Areas.PaySalary.Models.PaySalaryBO { mnth_year = 202612, AdjustInMnth_Year = 202612 };

            month.objFileUploder = new FileUploder { savedFileName = "h4supp.txt" };
            // The parsed rows come back under "rows", one per employee in the file.
            var rows = (List<DraroTro.BO.Salary.SuplementaryMultiple>)ScreenRequest.Json((JsonResult)controller.Import(month, false), "rows");
            month.objFileUploder = new FileUploder { savedFileName = "h4suppwrong.txt" };
            var wrong = (JsonResult)controller.Import(month, false);

            // Each row has exactly one salary column, HRA, with the amount from its line; Single
            // throws otherwise.
            Assert.Equal(new[] { "E0041:HRA=500", "E0042:HRA=400" }, rows.Select(r => r.emp_t_code + ":" + r.lstSalaryColumn.Single().col_name + "=" + r.lstSalaryColumn.Single().col_amt));
            // Here the line number counts data rows only, so the first row after the header is
            // line no.1.
            Assert.Equal("No such employee code: 'E9999' exists, at line no.1.", ScreenRequest.Json(wrong, "message"));
        }

        [Fact]
        public void TheMonthsOfASavedSupplementaryAreOfferedByItsAdjustInMonth()
        {
            var run = Routed<SupplementaryController>("/PaySalary/Supplementary/Run", "Run");
            var month = new AlreRex.Areas.PaySalary.Models.PaySalaryBO { mnth_year = 202612, AdjustInMnth_Year = 202612, DoNotRestrictPF = 1 };
            month.objStandardFilters.EmployeeID = "41";
            // Loading employee 41 with column a1 returns a batch code, batch id and from and to
            // months in the JSON; these build the BatchMast saved below.
            var loaded = (JsonResult)run.LoadAddEmployees(month.objStandardFilters, month, new List<string> { "a1" }, null, false, 1);
            var batch = new DraroTro.BO.Salary.BatchMast { BatchCode = (string)ScreenRequest.Json(loaded, "BatchCode"), Remark = "H4", GU_BatchId = (string)ScreenRequest.Json(loaded, "batchId"),
                FromDate = ((System.DateTime?)ScreenRequest.Json(loaded, "monthOfFrom")).Value, ToDate = ((System.DateTime?)ScreenRequest.Json(loaded, "monthOfTo")).Value,
                lstBatchTrans = new List<DraroTro.BO.Salary.BatchTrans> { new DraroTro.BO.Salary.BatchTrans { mnth_year = 202612, objEmployee = new Employee { emp_code = 41 } } } };
            // A single HRA amount of 700 under column a1 for E0041.
            var rows = new List<DraroTro.BO.Salary.SuplementaryMultiple> { new DraroTro.BO.Salary.SuplementaryMultiple { emp_code = 41, emp_t_code = "E0041",
                lstSalaryColumn = new List<DraroTro.BO.Salary.SalaryColumn> { new DraroTro.BO.Salary.SalaryColumn { col_code = "a1", col_name = "HRA", col_amt = 700 } } } };
            Routed<SupplementaryController>("/PaySalary/Supplementary/Save", "Save").Save(new FarPoint.Mvc.Spread.FpSpread(), month, rows, batch);
            var helpers = Routed<SupplementaryController>("/PaySalary/Supplementary/GetForMonthYr", "GetForMonthYr");

            // What the helpers offer for 202612 is read before the cleanup below removes the saved
            // supplementary.
            var adjustIn = (SelectList)ScreenRequest.Json(helpers.GetAdjustInMonthYr(202612), "AdjustInMonthList");
            var forMonths = helpers.GetForMonthYr(202612);
            var delete = Routed<SupplementaryController>("/PaySalary/Supplementary/LoadDeleteEmployees", "LoadDeleteEmployees");
            var saved = (List<DraroTro.BO.Salary.SalaryStructure>)ScreenRequest.Json((JsonResult)delete.LoadDeleteEmployees(new StandardFilters(), month, false), "rows");
            // The saved supplementary of employee 41 is deleted before the assertions, so a failed
            // assertion cannot leave it behind for the other tests.
            delete.Delete(saved.Where(x => x.objEmployee.emp_code == 41).Select(x => new DraroTro.BO.Salary.ListView.SalaryDaysListView { emp_code = 41, emp_t_code = "E0041",
                objBatchMast = new DraroTro.BO.Salary.BatchMast { mnth_year = x.mnth_year, Batchid = x.objBatch.Batchid } }).ToList(), 202612, "A");

            // The adjust-in list offers only 202612, and the for-month range runs from 202612 to
            // 202612.
            Assert.Equal(new[] { "202612" }, adjustIn.Select(x => x.Value));
            Assert.Equal(202612, ScreenRequest.Json(forMonths, "min"));
            Assert.Equal(202612, ScreenRequest.Json(forMonths, "max"));
        }

        [Fact]
        public void AnImportWithoutThePagesTokenIsRefusedAsTheGridsSaveIs()
        {
            var controller = Routed<SalaryStructureMultipleController>("/PaySalary/SalaryStructureMultiple/Import?type=s", "Import");
            // The descriptor finds the controller's actions by reflection; for each action, the
            // filters registered for it are then run as MVC would run them before the call.
            var descriptor = new ReflectedControllerDescriptor(typeof(SalaryStructureMultipleController));
            foreach (string action in new[] { "Save", "Import" })
            {
                // Single requires exactly one action with that name.
                ActionDescriptor found = descriptor.GetCanonicalActions().Single(a => a.ActionName == action);
                var context = new AuthorizationContext(controller.ControllerContext, found);
                // The request carries no anti-forgery token, so running the authorization filters
                // throws. ToList is needed because ForEach is a List method.
                var refused = Assert.ThrowsAny<System.Web.HttpException>(() => FilterProviders.Providers.GetFilters(controller.ControllerContext, found)
                    .Select(f => f.Instance).OfType<IAuthorizationFilter>().ToList().ForEach(f => f.OnAuthorization(context)));
                // Save and Import both stop with the anti-forgery message.
                Assert.Contains("anti-forgery", refused.Message);
            }
        }
    }
}
