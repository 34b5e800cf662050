/*
 * Drives the tax projector, Form 12BAA, CTC and company logo actions on controllers that
 * ScreenSession makes after a real admin sign-in on a request to the action's URL. Answers come
 * back as JsonResult data read through ScreenRequest.Json, and effects are read back from the
 * tables through DalData. Tests that change a setup flag, a stored projection, a field caption or
 * a pay row undo the change in finally blocks. This keeps the fixed numbers the other tests
 * expect, such as the 18408 balance and the 48000 net pay, true on the shared database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.EmpCTC.Controllers;
using AlreRex.Areas.PayMaster.Controllers;
using AlreRex.Areas.TaxManager.Controllers;
using DraroTro.BO;
using DraroTro.BO.Tax;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The tax projection's report, utilities and TDS rate import, Form 12BAA's employee list and the CTC
    /// of an employee, on E0001's seeded projection of FY 2026-27 and its form16 row; the company logo of Company Edit.</summary>
    [Collection("db")]
    public class TaxCTCScreenTests
    {
        /// <summary>
        /// Filters for current employees, with both employee dates set to today.
        /// </summary>
        private static StandardFilters Current()
        {
            return new StandardFilters { EmployeeStatus = "Current", EmpFromDate = DateTime.Today, EmpToDate = DateTime.Today };
        }

        /// <summary>
        /// Signs in on a request to the action's URL first, because ScreenSession.Controller makes
        /// the controller in HttpContext.Current.
        /// </summary>
        private static TaxProjectorController TaxProjector(string action)
        {
            ScreenSession.SignedIn("/TaxManager/TaxProjector/" + action);
            return ScreenSession.Controller<TaxProjectorController>("TaxManager", action);
        }

        [Fact]
        public void TheReportShowsTheStoredProjectionOfTheYear()
        {
            // Of the many arguments, only the stored projection list under taxProjectionList is
            // checked.
            var result = TaxProjector("Report").Report(Current(), 2026, 4, 3, 2027, "M", false, false, false, false, true, true, false, false, false, false, "");

            var list = Assert.IsType<List<TaxProjection>>(ScreenRequest.Json(result, "taxProjectionList"));
            // Only E0001 has a seeded projection, so the list holds exactly one row.
            TaxProjection e0001 = Assert.Single(list);
            Assert.Equal("E0001", e0001.objEmployee.emp_t_code);
            Assert.Equal(18408, e0001.BalanceTaxAmt);
            Assert.Equal("Old Regime", e0001.Taxregime);
        }

        [Fact]
        public void TransferTDSToSalarySettingPutsTheMonthlyBalanceInTheTDSColumnOfTheStructure()
        {
            var result = Assert.IsType<JsonResult>(TaxProjector("TransferTDStoSalarySetting").TransferTDStoSalarySetting(Current(), 2026, 4, 3, 2027, false));

            Assert.Equal(true, ScreenRequest.Json(result, "issave"));
            // d3 of EmpPay receives 6136, which is the report's 18408 balance divided by three:
            // 6136 x 3 = 18408.
            Assert.Equal(6136.0, Convert.ToDouble(DalData.Value("SELECT d3 FROM EmpPay WHERE emp_code = 1")));
        }

        [Fact]
        public void TransferTDSInLastMonthByTheAverageMethodLeavesTheMonthAloneWhenNoTaxIsLeft()
        {
            // Average method on; E0001 has paid 500 more than the year's tax (BalTaxLiability -500)
            // although BalanceTaxAmt is 18,408: no TDS of -500 goes into December's processed pay.
            DalData.Run("UPDATE AppSetUp SET SetupValue = '1' WHERE DisplayValue = 'TaxProjection' AND SetupType = 'AverageMthdCalcTDS'");
            // The REPLACE edits the projection stored as JSON text and only matches while the seed
            // writes the value exactly as "BalTaxLiability":18408.0.
            DalData.Run("UPDATE TaxProjection SET objIncomeTaxComp = REPLACE(objIncomeTaxComp, '\"BalTaxLiability\":18408.0', '\"BalTaxLiability\":-500.0') WHERE emp_code = 1");
            try
            {
                // With no tax left, the transfer must leave the processed month alone: d3 stays
                // NULL and NetPaid keeps 48000.
                TaxProjector("TransferTDSinLastMonth").TransferTDSinLastMonth(Current(), 2026, 4, 3, 2027, false);

                Assert.Equal(DBNull.Value, DalData.Value("SELECT d3 FROM atten WHERE emp_code = 1 AND mnth_year = 202612"));
                Assert.Equal(48000.0, Convert.ToDouble(DalData.Value("SELECT NetPaid FROM atten WHERE emp_code = 1 AND mnth_year = 202612")));
            }
            finally
            {
                // Switches the average method off again, puts the balance back to 18408, and
                // resets the atten row in case the transfer wrote to it.
                DalData.Run("UPDATE AppSetUp SET SetupValue = '0' WHERE DisplayValue = 'TaxProjection' AND SetupType = 'AverageMthdCalcTDS'");
                DalData.Run("UPDATE TaxProjection SET objIncomeTaxComp = REPLACE(objIncomeTaxComp, '\"BalTaxLiability\":-500.0', '\"BalTaxLiability\":18408.0') WHERE emp_code = 1");
                DalData.Run("UPDATE atten SET d3 = NULL, NetPaid = 48000, net_sal = 48000 WHERE emp_code = 1 AND mnth_year = 202612");
            }
        }

        [Fact]
        public void TheTDSRateImportSetsTheRateAndRefusesAFileWithoutItsColumns()
        {
            // The import reads from the program's tax projection upload folder, which MapPath
            // places under the test output.
            string folder = ScreenSession.MapPath(AlreRex.Areas.GeneralUtility.Controllers.CommonController.taxProjectionImportFileUploadPath);
            Directory.CreateDirectory(folder);
            // A file with the Code and TDS Rate columns sets E0001's rate to 12.
            File.WriteAllText(Path.Combine(folder, "rates.csv"), "Code,TDS Rate\nE0001,12\n");
            // This file names its column Rate instead of TDS Rate, so it must be refused with the
            // message naming the missing column.
            File.WriteAllText(Path.Combine(folder, "wrong.csv"), "Code,Rate\nE0001,30\n");

            // Only the saved file name is passed, since the file already sits in the upload
            // folder.
            var wrong = TaxProjector("ImportTDSRate").ImportTDSRate(new FileUploder { savedFileName = "wrong.csv" });
            Assert.Equal("'TDS Rate' column is not present. Please refer the name in given table.", ScreenRequest.Json(wrong, "Msg"));

            var imported = TaxProjector("ImportTDSRate").ImportTDSRate(new FileUploder { savedFileName = "rates.csv" });
            Assert.Equal("Success", ScreenRequest.Json(imported, "Type"));
            Assert.Equal(12.0, Convert.ToDouble(DalData.Value("SELECT TDSRate FROM empinfo WHERE emp_code = 1")));
        }

        [Fact]
        public void Form12BAAListsTheEmployeesWithAForm16AndAProjectionOfTheYearOnly()
        {
            ScreenSession.SignedIn("/TaxManager/Form12BAA/GetForm16EmployeeList");
            var controller = ScreenSession.Controller<Form12BAAController>("TaxManager", "GetForm16EmployeeList");

            // The same controller is asked for two years. Only the year with both the seeded
            // form16 row and the projection lists E0001; the other answers with ErrorMsg.
            var listed = controller.GetForm16EmployeeList(new StandardFilters(), 2026, 2027, 0);
            var none = controller.GetForm16EmployeeList(new StandardFilters(), 2025, 2026, 0);

            Assert.Equal("E0001", Assert.Single((List<SpinePayCommon.BO.PaySlipFilter>)ScreenRequest.Json(listed, "lstEmpList")).EmpTCode);
            Assert.Equal("No employee found", ScreenRequest.Json(none, "ErrorMsg"));
        }

        [Fact]
        public void TheCTCStatementOfAnEmployeeCarriesTheMacrosOfTheTemplate()
        {
            ScreenSession.SignedIn("/EmpCTC/CTC/GetEmpCTC");
            var controller = ScreenSession.Controller<CTCController>("EmpCTC", "GetEmpCTC");
            var ctc = new DraroTro.BO.Salary.EmployeeCTC { CTCReportType = 1 };

            // Employee id "1" is E0001; the data of the answer maps each employee id to its list
            // of template macros.
            var result = controller.GetEmpCTC(new StandardFilters { EmployeeID = "1", EmployeeStatus = "Current" }, ctc);

            Assert.Equal(true, ScreenRequest.Json(result, "isSuccess"));
            var macros = ((Dictionary<string, List<SpinePayCommon.BO.MacroTemplate>>)ScreenRequest.Json(result, "data"))["1"];
            Assert.Equal("E0001", macros.Single(x => x.MacroName == "emp_t_code").MacroValue);
            Assert.Contains("First Employee", macros.Single(x => x.MacroName == "emp_details").MacroValue.ToString());
            Assert.Contains("Cost To Company p.a.", macros.Single(x => x.MacroName == "cost_to_company_pa").MacroValue.ToString());
            // The deduction macro holds all deductions as one text, so both items are looked for
            // inside it.
            string deductions = macros.Single(x => x.MacroName == "deduction").MacroValue.ToString();
            Assert.Contains("Provident Fund", deductions);
            Assert.Contains("Professional Tax", deductions);
        }

        /// <summary>The CTC of E0001, who has not left, asked with the left date printed; do_left is given a caption
        /// for the time of the request (the seed has none, and a field without a caption is not printed).</summary>
        private static JsonResult CTCWithLeftDate(bool isNewReport)
        {
            // Field 9931 gives do_left a caption so that the left date is printed. The finally
            // deletes the row again even if the request throws.
            DalData.Run("INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (9931, 'do_left', 'Left Date', 'Left Date', 'empinfo', 1, 0)");
            try
            {
                ScreenSession.SignedIn("/EmpCTC/CTC/GetEmpCTC");
                var controller = ScreenSession.Controller<CTCController>("EmpCTC", "GetEmpCTC");
                var ctc = new DraroTro.BO.Salary.EmployeeCTC { CTCReportType = 1, PrintLeftDate = true };
                // isNewReport chooses between the two CTC reports that the two tests below ask
                // for.
                return controller.GetEmpCTC(new StandardFilters { EmployeeID = "1", EmployeeStatus = "Current" }, ctc, isNewReport);
            }
            finally
            {
                DalData.Run("DELETE FROM UA_PageFieldMaster WHERE FieldId = 9931");
            }
        }

        [Fact]
        public void TheCTCStatementPrintsABlankLeftDateForAnEmployeeWhoHasNotLeft()
        {
            // The report must succeed and still carry the employee details, even though E0001 has
            // no left date.
            var result = CTCWithLeftDate(false);

            Assert.Equal(true, ScreenRequest.Json(result, "isSuccess"));
            var macros = ((Dictionary<string, List<SpinePayCommon.BO.MacroTemplate>>)ScreenRequest.Json(result, "data"))["1"];
            Assert.Contains("First Employee", macros.Single(x => x.MacroName == "emp_details").MacroValue.ToString());
        }

        [Fact]
        public void TheNewCTCReportIsMadeWithABlankLeftDateForAnEmployeeWhoHasNotLeft()
        {
            Assert.Equal(true, ScreenRequest.Json(CTCWithLeftDate(true), "isSuccess"));
        }

        /// <summary>
        /// An upload whose length is the length of the bytes it holds and whose SaveAs writes
        /// exactly those bytes; its name always ends in .png.
        /// </summary>
        private class Upload : System.Web.HttpPostedFileBase
        {
            private readonly byte[] data;
            public Upload(byte[] data) { this.data = data; }
            public override int ContentLength { get { return data.Length; } }
            public override string FileName { get { return "logo.png"; } }
            public override void SaveAs(string filename) { File.WriteAllBytes(filename, data); }
        }

        [Fact]
        public void TheCompanyLogoIsUploadedAsLogoOfTheCodeKeptWithTheCompanyAndDeleted()
        {
            ScreenSession.SignedIn("/PayMaster/Company/UploadLogo").Request.RequestContext.RouteData.Values["action"] = "UploadLogo";
            var controller = ScreenSession.Controller<CompanyController>("PayMaster", "UploadLogo");

            // An empty upload is refused, with the message returned in name instead of a file
            // name.
            Assert.Equal("Uploaded File is of zero length.", ScreenRequest.Json(controller.UploadLogo(new Upload(new byte[0]), "SPINE"), "name"));
            var uploaded = controller.UploadLogo(new Upload(new byte[] { 137, 80, 78, 71 }), "SPINE");
            // The saved name is Logo_ plus the code SPINE and the extension of the uploaded file.
            Assert.Equal("Logo_SPINE.png", ScreenRequest.Json(uploaded, "name"));

            // The logo name is stored on company 1 through CompanyManager and read back from a
            // fresh GetItem.
            var companies = new DraroTro.BLL.CompanyManager(Bll.Admin());
            DraroTro.BO.Company company = companies.GetItem(1);
            company.Logo1 = "Logo_SPINE.png";
            // Save answers an empty string when the company is stored.
            Assert.Equal("", companies.Save(company, null));
            Assert.Equal("Logo_SPINE.png", companies.GetItem(1).Logo1);

            // Deleting must remove the file from the company logo folder under the test output.
            Assert.True(controller.DeleteLogo("Logo_SPINE.png"));
            Assert.False(File.Exists(ScreenSession.MapPath("~/Uploads/CompanyLogo/Logo_SPINE.png")));
        }
    }
}
