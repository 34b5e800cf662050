using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.TaxManager.Controllers;
using DraroTro.BO;
using DraroTro.BO.Tax;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The tax projection's report, utilities and TDS rate import, Form 12BAA's employee list on E0001's
    /// seeded projection of FY 2026-27 and its form16 row.</summary>
    [Collection("db")]
    public class TaxCTCScreenTests
    {
        private static StandardFilters Current()
        {
            return new StandardFilters { EmployeeStatus = "Current", EmpFromDate = DateTime.Today, EmpToDate = DateTime.Today };
        }

        private static TaxProjectorController TaxProjector(string action)
        {
            ScreenSession10.SignedIn("/TaxManager/TaxProjector/" + action);
            return ScreenSession10.Controller<TaxProjectorController>("TaxManager", action);
        }

        [Fact]
        public void TheReportShowsTheStoredProjectionOfTheYear()
        {
            var result = TaxProjector("Report").Report(Current(), 2026, 4, 3, 2027, "M", false, false, false, false, true, true, false, false, false, false, "");

            var list = Assert.IsType<List<TaxProjection>>(ScreenRequest.Json(result, "taxProjectionList"));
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
            Assert.Equal(6136.0, Convert.ToDouble(DalData.Value("SELECT d3 FROM EmpPay WHERE emp_code = 1")));
        }

        [Fact]
        public void TheTDSRateImportSetsTheRateAndRefusesAFileWithoutItsColumns()
        {
            string folder = ScreenSession10.MapPath(AlreRex.Areas.GeneralUtility.Controllers.CommonController.taxProjectionImportFileUploadPath);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "rates.csv"), "Code,TDS Rate\nE0001,12\n");
            File.WriteAllText(Path.Combine(folder, "wrong.csv"), "Code,Rate\nE0001,30\n");

            var wrong = TaxProjector("ImportTDSRate").ImportTDSRate(new FileUploder { savedFileName = "wrong.csv" });
            Assert.Equal("'TDS Rate' column is not present. Please refer the name in given table.", ScreenRequest.Json(wrong, "Msg"));

            var imported = TaxProjector("ImportTDSRate").ImportTDSRate(new FileUploder { savedFileName = "rates.csv" });
            Assert.Equal("Success", ScreenRequest.Json(imported, "Type"));
            Assert.Equal(12.0, Convert.ToDouble(DalData.Value("SELECT TDSRate FROM empinfo WHERE emp_code = 1")));
        }

        [Fact]
        public void Form12BAAListsTheEmployeesWithAForm16AndAProjectionOfTheYearOnly()
        {
            ScreenSession10.SignedIn("/TaxManager/Form12BAA/GetForm16EmployeeList");
            var controller = ScreenSession10.Controller<Form12BAAController>("TaxManager", "GetForm16EmployeeList");

            var listed = controller.GetForm16EmployeeList(new StandardFilters(), 2026, 2027, 0);
            var none = controller.GetForm16EmployeeList(new StandardFilters(), 2025, 2026, 0);

            Assert.Equal("E0001", Assert.Single((List<SpinePayCommon.BO.PaySlipFilter>)ScreenRequest.Json(listed, "lstEmpList")).EmpTCode);
            Assert.Equal("No employee found", ScreenRequest.Json(none, "ErrorMsg"));
        }
    }
}
