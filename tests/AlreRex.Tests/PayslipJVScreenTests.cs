/*
 * Drives the payslip and journal voucher screens end to end. Each test signs in a request for a
 * screen's URL, builds that screen's controller, calls its actions directly and reads named fields
 * back out of the returned JSON. All tests share the database of the "db" collection, so any rows
 * or settings a test adds are removed or reset in a finally block, leaving the seeded 202612 pay
 * of E0001 for the next test. Files that an action reads are written under the site's mapped
 * upload folders before the call. Files it produces are read back from the mapped output folders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.AppSettings.Controllers;
using AlreRex.Areas.PaySalary.Controllers;
using DraroTro.BO;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The payslip and JV screens' jobs, through their controllers in a signed-in request.</summary>
    [Collection("db")]
    public class PayslipJVScreenTests
    {
        [Fact]
        public void TheYearlyPayslipListsEachEmployeeOverTheYearAndItsDataIsKeyedByTheFirstMonth()
        {
            // The URL's payType=y belongs to the signed-in request; the controller is built
            // afterwards for the same area and action, so it runs against that request.
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=y");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "Index");
            // The list is asked for a single month, 202612 to 202612, with GetYearlyPayslip set;
            // the action's JSON holds the employees under "lstEmp", which is cast back to the list
            // type.
            var employees = (List<PaySlipFilter>)ScreenRequest.Json(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612, GetYearlyPayslip = true }, new StandardFilters { EmployeeStatus = "Current" }), "lstEmp");
            var first = employees.Single(x => x.EmpTCode == "E0001");
            // A yearly row has no single month: MnthYr stays 0, and the chosen range sits in
            // FrmMnthYr and ToMnthYr, both 202612 here.
            Assert.Equal(new[] { 0, 202612, 202612 }, new[] { first.MnthYr, first.FrmMnthYr, first.ToMnthYr });
            var filter = new FilterAndFields();
            filter.ReportFilters.fromMnth_year = 202612;
            filter.ReportFilters.toMnth_year = 202612;
            // One macro is enough to identify the employee: @@EmpCode is filled from emp_t_code of
            // EMPINFO.
            var macros = new List<MacroTemplate> { new MacroTemplate { MacroName = "@@EmpCode", MacroField = "emp_t_code", MacroTabName = "EMPINFO" } };

            // The row returned above is passed as it came back, so its yearly range rather than a
            // month goes with it; the filter repeats the same range.
            var data = (Dictionary<string, List<MacroTemplate>>)ScreenRequest.Json(controller.GetSalarySlipData(macros, new List<PaySlipFilter> { first }, filter), "lstMacrowithEmp");

            // The key joins employee code 1 and the first month of the range with a bar, giving
            // "1|202612"; the indexer throws if the data was keyed any other way, for example by
            // the MnthYr of 0.
            Assert.Equal("E0001", data["1|202612"].First(x => x.MacroName == "@@EmpCode").MacroValue);
        }

        [Fact]
        public void YearlyPayslipPdfsGeneratedAtOnceAreZippedFromTheirYearFolder()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/GenratePDFFileNew?payType=y");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "GenratePDFFileNew");
            // A yearly row as the list screen would send it: a range instead of a month, plus a
            // template path and the already rendered HTML.
            var payslip = new PaySlipFilter { EmpCode = 1, EmpTCode = "E0001", EmpName = "First Employee", FrmMnthYr = 202612, ToMnthYr = 202612,
                templateName = "../Templates/YearlyPaySlip/Format1.html", htmlData = "<html><body><p>Yearly payslip of E0001</p></body></html>" };

            // The same one-row list goes to both calls; the zip takes its name from the second
            // argument, as the path read below shows.
            var generated = Assert.IsType<JsonResult>(controller.GenratePDFFileNew(new List<PaySlipFilter> { payslip }, false));
            var zipped = controller.GetListFileUploader(new List<PaySlipFilter> { payslip }, "YearlyTest");

            // Each assertion passes the whole JSON data as its message, so a false flag shows what
            // the action reported.
            Assert.True((bool)ScreenRequest.Json(generated, "isSuccess"), generated.Data.ToString());
            Assert.True((bool)ScreenRequest.Json(zipped, "iszipFileCreated"), zipped.Data.ToString());
            // Zip entry names are stored as plain bytes in the archive's headers, so decoding the
            // file as ASCII and searching it finds the PDF's name without unpacking; the name is
            // built from the employee code and the from and to months.
            Assert.Contains("SpinePay_E0001_202612_202612.pdf", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(ScreenSession.MapPath("~/Generated/Zip/YearlyTest.zip"))));
        }

        [Fact]
        public void PayslipNotesImportedFromAnUploadedFileShowOnTheListAndAnUnknownCodeIsRefused()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/ImportNote?payType=m");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "ImportNote");
            // The upload folder may not exist on a fresh site, and CreateDirectory does nothing
            // when it already does.
            Directory.CreateDirectory(ScreenSession.MapPath("~/Uploads/Import/PaySlip/"));
            File.WriteAllText(ScreenSession.MapPath("~/Uploads/Import/PaySlip/notes.csv"), "Employee Code,Month Year,Note\nE0001,202612,Bonus paid separately\n");
            File.WriteAllText(ScreenSession.MapPath("~/Uploads/Import/PaySlip/unknown.csv"), "Employee Code,Month Year,Note\nE0999,202612,Nobody\n");

            var imported = Assert.IsType<JsonResult>(controller.ImportNote(new FileUploder { savedFileName = "notes.csv" }, "M"));
            var refused = Assert.IsType<JsonResult>(controller.ImportNote(new FileUploder { savedFileName = "unknown.csv" }, "M"));

            Assert.Equal("Success", ScreenRequest.Json(imported, "status"));
            // The refused row is reported by its line in the file, counting the header, hence line
            // no. 2.
            Assert.Equal("Employee Code is incorrect at line no. 2.", ScreenRequest.Json(refused, "message"));
            // Reloading the list for 202612 without the yearly flag shows the note imported for
            // E0001 in objAtten1_Notes.
            var employees = (List<PaySlipFilter>)ScreenRequest.Json(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, new StandardFilters()), "lstEmp");
            Assert.Equal("Bonus paid separately", employees.Single(x => x.EmpTCode == "E0001").objAtten1_Notes.Notes);
        }

        [Fact]
        public void TheThirdFormatJournalVoucherPostsTheNetPayOfEachUnitAndGroupOnce()
        {
            // December 2026 pay of E0001 (seeded, net 48,000, no unit) and of E0008 (net 20,000, unit Plant), no group:
            // the regular payslip's format 3 voucher has one net salary line for each unit, not one per unit for every pay row.
            DalData.Run("INSERT INTO empunit (unitid, unitname) VALUES (71, 'Plant')");
            // E0008 belongs to unit 71 through UnitId, while E0001 has no unit, so the voucher has
            // two units to post.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, deptId, DesigId, do_join, sex, EmpStatus, Checker, UnitId) VALUES (8, 'E0008', 'Eighth Employee', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', 'F', 'E', 'Y', 71)");
            // Its pay row for 202612 is processed, carries the same unit, and has a net_sal and
            // NetPaid of 20,000.
            DalData.Run("INSERT INTO atten (emp_code, mnth_year, mnth, year, PaidIn, BatchId, gradeid, gr_code, BranchId, DeptId, desigid, Mode_Pay, month_daily, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType, UnitId) VALUES (8, 202612, 12, 2026, 202612, 1, 1, 'Staff', 1, 1, 1, 'Bank', 'M', 'N', 20000, 20000, 0, 0, 0, 0, 20000, 20000, 31, 31, 31, 'Y', 'P', 'P', 71)");
            // The finally block removes all three rows even when an assertion fails, so the other
            // tests of the collection find the database as seeded.
            try
            {
                ScreenSession.SignedIn("/PaySalary/JV/GetJVData");
                var controller = ScreenSession.Controller<JVController>("PaySalary", "GetJVData");

                // Format "3" with "WithEmp" and PayslipType 1 asks for the regular payslip's
                // voucher; its lines come back under "Yt".
                var lines = (List<Dictionary<string, object>>)ScreenRequest.Json(controller.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612, PayslipType = 1 }, "WithEmp", "3", new System.DateTime(2026, 12, 31)), "Yt");

                // One net line per unit, in order: 48,000 for E0001's pay without a unit, then
                // 20,000 for Plant. Convert.ToString compares the amounts as text, whatever
                // numeric type the rows hold.
                Assert.Equal(new[] { "48000", "20000" }, lines.Select(x => System.Convert.ToString(x["Amount"])));
            }
            finally
            {
                // The rows are deleted in reverse order of insertion: the pay row, then the
                // employee, then the unit they refer to.
                DalData.Run("DELETE FROM atten WHERE emp_code = 8 AND mnth_year = 202612");
                DalData.Run("DELETE FROM empinfo WHERE emp_code = 8");
                DalData.Run("DELETE FROM empunit WHERE unitid = 71");
            }
        }

        [Fact]
        public void TheNetPayOfAJournalVoucherForAChosenGradeGoesToThatGradesLedger()
        {
            // December 2026 pay of E0001 (seeded, grade Staff, net 48,000); grade Contract, listed before Staff, has
            // ledgers of its own. With Staff chosen in the filter, format 3 and the combined format 1 post the net
            // pay to Staff's net salary ledger.
            DalData.Run("UPDATE empgrade SET JVOppAccCode = 'Staff Net A/c', TlyNetSalName = 'Staff Net Salary' WHERE GradeId = 1");
            // Contract gets GradeId 2 and ledgers with names that differ from Staff's, so any
            // voucher line posted to Contract shows up by name.
            DalData.Run("INSERT INTO empgrade (GradeId, grade, WklyOff, JVOppAccCode, TlyNetSalName) VALUES (2, 'Contract', 'Y', 'Contract Net A/c', 'Contract Net Salary')");
            try
            {
                ScreenSession.SignedIn("/PaySalary/JV/GetJVData");
                var controller = ScreenSession.Controller<JVController>("PaySalary", "GetJVData");
                // Both calls share the grade filter GradeID "1"; only the format, the voucher kind
                // and the report filter change between them.
                System.Func<string, string, ReportFilters, List<Dictionary<string, object>>> jv = (format, jvWith, report) => (List<Dictionary<string, object>>)ScreenRequest.Json(
                    controller.GetJVData(new StandardFilters { EmployeeStatus = "Current", GradeID = "1" }, report, jvWith, format, new System.DateTime(2026, 12, 31)), "Yt");

                // Format 3 uses "WithEmp" and the regular payslip type; format 1 uses "CombineJV"
                // and no payslip type.
                var format3 = jv("3", "WithEmp", new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612, PayslipType = 1 });
                var format1 = jv("1", "CombineJV", new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 });

                // Exactly one line is expected, with Staff's account code, its net salary name and
                // 48,000; a Contract name or any extra line fails the sequence comparison.
                Assert.Equal(new[] { "Staff Net A/c|Staff Net Salary|48000" }, format3.Select(x => x["GlCd"] + "|" + x["SalHead"] + "|" + x["Amount"]));
                // In format 1 the net pay is a credit line of 48,000; Single requires exactly one
                // such line and reads its account code and particular.
                Assert.Equal("Staff Net A/c|Staff Net Salary", format1.Where(x => (string)x["DR/CR"] == "CR" && System.Convert.ToString(x["CreditAmt"]) == "48000").Select(x => x["AccountCode"] + "|" + x["Particular"]).Single());
            }
            finally
            {
                // Deletes the added grade and sets Staff's two ledger columns back to NULL, even
                // when an assertion failed.
                DalData.Run("DELETE FROM empgrade WHERE GradeId = 2");
                DalData.Run("UPDATE empgrade SET JVOppAccCode = NULL, TlyNetSalName = NULL WHERE GradeId = 1");
            }
        }

        [Fact]
        public void AnImportedPayslipNoteKeepsTheCommaOfItsText()
        {
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/ImportNote?payType=m");
            var controller = ScreenSession.Controller<PrintPayslip1Controller>("PaySalary", "ImportNote");
            Directory.CreateDirectory(ScreenSession.MapPath("~/Uploads/Import/PaySlip/"));
            // The note itself contains a comma, so the row has four comma-separated pieces; the
            // expected note is everything after the month, "Paid late, by cheque".
            File.WriteAllText(ScreenSession.MapPath("~/Uploads/Import/PaySlip/comma.csv"), "Employee Code,Month Year,Note\nE0001,202612,Paid late, by cheque\n");

            var imported = Assert.IsType<JsonResult>(controller.ImportNote(new FileUploder { savedFileName = "comma.csv" }, "M"));

            Assert.Equal("Success", ScreenRequest.Json(imported, "status"));
            var employees = (List<PaySlipFilter>)ScreenRequest.Json(controller.GetSalariedEmployeeList(new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, new StandardFilters()), "lstEmp");
            Assert.Equal("Paid late, by cheque", employees.Single(x => x.EmpTCode == "E0001").objAtten1_Notes.Notes);
        }

        [Fact]
        public void TheJsonJournalVoucherNamesEachMasterByItsCaption()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Reports");
            var config = ScreenSession.Controller<ConfigController>("AppSettings", "Reports");
            // The settings screen's model maps each setup to an AppSetUp. Each one is posted back
            // unchanged, except those whose SetupType starts with "Server", which get a loopback
            // address; OldSetupValue keeps the value that was shown.
            var shown = (Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(config.Reports()).Model;
            List<AppSetUp> posted = shown.Values.Select(x => new AppSetUp { SetupType = x.SetupType, DisplayValue = x.DisplayValue, OldSetupValue = x.SetupValue, SetupValue = x.SetupType.StartsWith("Server") ? "http://127.0.0.1/jv" : x.SetupValue, SetupRemark = x.SetupRemark, ValueType = x.ValueType }).ToList();
            // The settings are saved first; the JV controller is then built on a new signed-in
            // request.
            config.Reports(posted);
            ScreenSession.SignedIn("/PaySalary/JV/SaveJVJson");
            var controller = ScreenSession.Controller<JVController>("PaySalary", "SaveJVJson");

            // Format "4" writes the voucher as JSON; the file is named by the month,
            // JV_202612.JSON, under the JV upload folder.
            var result = Assert.IsType<JsonResult>(controller.SaveJVJson(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", "4", new System.DateTime(2026, 12, 31)));

            // On failure the assertion shows the action's "Msg" field.
            Assert.True((bool)ScreenRequest.Json(result, "success"), (string)ScreenRequest.Json(result, "Msg"));
            string json = File.ReadAllText(ScreenSession.MapPath("~/Uploads/JV/JV_202612.JSON"));
            // Each master appears by its caption, such as the grade "Staff", the branch, the
            // department and the designation.
            Assert.Contains("\"Grade\": \"Staff\"", json);
            Assert.Contains("\"Branch\": \"Head Office\"", json);
            Assert.Contains("\"Department\": \"Administration\"", json);
            Assert.Contains("\"Designation\": \"Manager\"", json);
        }

        [Fact]
        public void TheSummaryJournalVoucherPostsTheRoundOffOnTheSideThatBalancesIt()
        {
            // December 2026 pay of E0001 (seeded, 50,000 on each side) and of E0008, earning 20,004: a net pay rounded
            // down to 20,000 leaves 4 to credit, one rounded up to 20,010 leaves 6 to debit.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, deptId, DesigId, do_join, sex, EmpStatus, Checker) VALUES (8, 'E0008', 'Eighth Employee', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', 'F', 'E', 'Y')");
            // E0008 earns 20,004 in basic and new_basic, but its net_sal and NetPaid are 20,000, a
            // net pay rounded down by 4.
            DalData.Run("INSERT INTO atten (emp_code, mnth_year, mnth, year, PaidIn, BatchId, gradeid, gr_code, BranchId, DeptId, desigid, Mode_Pay, month_daily, Freeze, basic, new_basic, a1, a2, d1, d2, net_sal, NetPaid, tot_day, day_present, day_paid, processed, SupType, SupSubType) VALUES (8, 202612, 12, 2026, 202612, 1, 1, 'Staff', 1, 1, 1, 'Bank', 'M', 'N', 20004, 20004, 0, 0, 0, 0, 20000, 20000, 31, 31, 31, 'Y', 'P', 'P')");
            try
            {
                ScreenSession.SignedIn("/PaySalary/JV/GetJVData");
                var controller = ScreenSession.Controller<JVController>("PaySalary", "GetJVData");
                // Runs format 1 with "WithEmp" and returns the round-off line's side, debit and
                // credit, followed by the debit and credit totals from the last line.
                System.Func<string[]> roundOff = () =>
                {
                    var lines = (List<Dictionary<string, object>>)ScreenRequest.Json(controller.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", "1", new System.DateTime(2026, 12, 31)), "Yt");
                    // Single requires exactly one round-off line, found by its account code.
                    var line = lines.Single(x => (string)x["AccountCode"] == "Round Off Diff.");
                    // Convert.ToString turns an absent amount into "", and the totals keep their
                    // bold markup.
                    return new[] { line["DR/CR"], line["DebitAmt"], line["CreditAmt"], lines.Last()["DebitAmt"], lines.Last()["CreditAmt"] }.Select(x => System.Convert.ToString(x)).ToArray();
                };

                // Debits are 50,000 + 20,004 = 70,004 and credits 50,000 + 20,000 = 70,000, so 4
                // goes on the credit side and both totals read 70,004.
                Assert.Equal(new[] { "CR", "", "4", "<b>70004</b>", "<b>70004</b>" }, roundOff());
                // A net of 20,010 makes credits 70,010 against debits of 70,004, so the round-off
                // moves to the debit side with 6 and both totals become 70,010.
                DalData.Run("UPDATE atten SET net_sal = 20010, NetPaid = 20010 WHERE emp_code = 8 AND mnth_year = 202612");
                Assert.Equal(new[] { "DR", "6", "", "<b>70010</b>", "<b>70010</b>" }, roundOff());
            }
            finally
            {
                // Both rows for E0008 are removed even when an assertion fails, leaving only the
                // seeded pay.
                DalData.Run("DELETE FROM atten WHERE emp_code = 8 AND mnth_year = 202612");
                DalData.Run("DELETE FROM empinfo WHERE emp_code = 8");
            }
        }
    }
}
