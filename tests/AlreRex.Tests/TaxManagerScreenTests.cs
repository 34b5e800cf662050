/*
 * Drives the TaxManager controllers as a signed-in screen would and checks their results against
 * the database. Each test first signs in on the action's path and then obtains the controller for
 * the same area and action. Each JsonResult payload is read through reflection, because its type
 * is only known at run time. The TDS tests share DecemberTDSAfter, which seeds one employee's
 * December 2026 rows, can add a trigger that aborts any NetPaid update, runs the action and then
 * restores the rows. The "db" collection keeps these tests from running in parallel with others
 * that touch the same rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.TaxManager.Controllers;
using DraroTro.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The TaxManager screens' jobs, through their controllers in a signed-in request.</summary>
    [Collection("db")]
    public class TaxManagerScreenTests
    {
        /// <summary>
        /// Reads a boolean property of the payload by name. If the name is missing, GetProperty
        /// returns null and the call throws; if the value is not a bool, the cast throws. Either
        /// way the test fails.
        /// </summary>
        private static bool Flag(JsonResult result, string name)
        {
            return (bool)result.Data.GetType().GetProperty(name).GetValue(result.Data);
        }

        [Fact]
        public void TheForm12BAADataOfAnEmployeeFillsTheShippedTemplatesMacros()
        {
            ScreenSession.SignedIn("/TaxManager/Form12BAA/GetForm12BAAData");
            var controller = ScreenSession.Controller<Form12BAAController>("TaxManager", "GetForm12BAAData");
            // Only MacroName is set on each template; the assertions read the MacroValue found on
            // the templates the action returns.
            var macros = new[] { "@@emp_t_code", "@@EmpName", "@@Form12BAAData", "@@fn_year", "@@place", "@@date" }.Select(x => new SpinePayCommon.BO.MacroTemplate { MacroName = x }).ToList();

            var result = controller.GetForm12BAAData(new DraroTro.BO.StandardFilters { EmployeeID = "1" }, macros, 2026, 2027, 0, new System.DateTime(2026, 12, 31), "Pune", "M");

            Assert.True(Flag(result, "success"), result.Data.ToString());
            // The payload's data property holds a dictionary of macro lists. The test takes the
            // list stored under the key "" and finds macros in it by name; Single fails if a name
            // is missing or repeated.
            var values = ((System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<SpinePayCommon.BO.MacroTemplate>>)result.Data.GetType().GetProperty("data").GetValue(result.Data))[""];
            // The employee picked by EmployeeID "1" must come back with the code E0001, the same
            // code the import test's CSV uses for emp_code 1.
            Assert.Equal("E0001", values.Single(x => x.MacroName == "@@emp_t_code").MacroValue.ToString());
            Assert.Contains("SECTION 192", values.Single(x => x.MacroName == "@@Form12BAAData").MacroValue.ToString());
        }

        /// <summary>
        /// Signs in on /TaxManager/TaxProjector/ plus the action name, then returns the
        /// TaxProjector controller for that action.
        /// </summary>
        private static TaxProjectorController TaxProjector(string action)
        {
            ScreenSession.SignedIn("/TaxManager/TaxProjector/" + action);
            return ScreenSession.Controller<TaxProjectorController>("TaxManager", action);
        }

        private static StandardFilters Current()
        {
            // Filters on current employees, with both employment dates set to today.
            return new StandardFilters { EmployeeStatus = "Current", EmpFromDate = DateTime.Today, EmpToDate = DateTime.Today };
        }

        /// <summary>Runs a last-month TDS utility of the tax projection on E0001, whose December 2026 pay (the latest
        /// processed month) carries a TDS of 1,000 and a net of 47,000 (lastMonthTDS: what the projection stored as
        /// deducted in it); with refuseNetPaid the stand-in refuses any change of atten's NetPaid. Returns December's TDS.</summary>
        private static double DecemberTDSAfter(Action run, double lastMonthTDS, bool refuseNetPaid)
        {
            DalData.Run("UPDATE TaxProjection SET LastMonthTDS = " + lastMonthTDS + " WHERE emp_code = 1");
            // If the reset sets the TDS to zero and recomputes the net pay, the net should become
            // 47,000 + 1,000 = 48,000, which is the figure the reset test expects.
            DalData.Run("UPDATE atten SET d3 = 1000, NetPaid = 47000, net_sal = 47000 WHERE emp_code = 1 AND mnth_year = 202612");
            if (refuseNetPaid)
            {
                // The trigger aborts every UPDATE of NetPaid on atten, so the action cannot store
                // a new net pay. The tests that use it expect the TDS to stay at 1,000.
                DalData.Run("CREATE TRIGGER RefuseNetPaid BEFORE UPDATE OF NetPaid ON atten BEGIN SELECT RAISE(ABORT, 'net paid refused'); END");
            }
            try
            {
                // The value is read inside try, so the cleanup also runs when run throws a failed
                // assertion.
                run();
                return Convert.ToDouble(DalData.Value("SELECT d3 FROM atten WHERE emp_code = 1 AND mnth_year = 202612"));
            }
            finally
            {
                // The trigger must be dropped before the rows are restored; otherwise the
                // restoring UPDATE of NetPaid would itself be aborted.
                if (refuseNetPaid)
                {
                    DalData.Run("DROP TRIGGER RefuseNetPaid");
                }
                DalData.Run("UPDATE TaxProjection SET LastMonthTDS = 0 WHERE emp_code = 1");
                DalData.Run("UPDATE atten SET d3 = NULL, NetPaid = 48000, net_sal = 48000 WHERE emp_code = 1 AND mnth_year = 202612");
            }
        }

        [Fact]
        public void ResetLastMonthTDSPutsZeroInTheLatestProcessedMonthAndRecomputesItsNetPay()
        {
            // Captured inside the callback, because the helper resets NetPaid to 48,000 before it
            // returns; a read taken afterwards would pass whatever the action did.
            double net = 0;
            double tds = DecemberTDSAfter(() =>
            {
                Assert.Equal(true, ScreenRequest.Json(TaxProjector("ResetLastMonthTDS").ResetLastMonthTDS(Current(), 2026, 4, 3, 2027, false), "issave"));
                net = Convert.ToDouble(DalData.Value("SELECT NetPaid FROM atten WHERE emp_code = 1 AND mnth_year = 202612"));
            }, 1000, false);

            Assert.Equal(0, tds);
            Assert.Equal(48000, net);
        }

        [Fact]
        public void ResetLastMonthTDSKeepsTheTDSWhenTheNetPayCannotBeRecomputed()
        {
            object issave = null;
            // issave is kept so the JSON flag can be checked after the helper has restored the
            // rows.
            double tds = DecemberTDSAfter(() => issave = ScreenRequest.Json(TaxProjector("ResetLastMonthTDS").ResetLastMonthTDS(Current(), 2026, 4, 3, 2027, false), "issave"), 1000, true);

            // A false flag together with an unchanged 1,000 shows that the action reports the
            // failure and leaves December's TDS as seeded.
            Assert.Equal(false, issave);
            Assert.Equal(1000, tds);
        }

        [Fact]
        public void TransferTDSInLastMonthAtAFlatRateKeepsTheOldTDSWhenTheNetPayCannotBeRecomputed()
        {
            // 20 % of E0001's last paid 50,000 = 10,000 would go into December.
            object status = null;
            // lastMonthTDS is 0 here. Because the net-pay update is aborted, the status must be
            // false and December must keep the seeded 1,000 rather than the 10,000.
            double tds = DecemberTDSAfter(() => status = ScreenRequest.Json(TaxProjector("TransferTDSinLastMonth_Flat20Per").TransferTDSinLastMonth_Flat20Per(Current(), 2026, 3, 2027, false), "status"), 0, true);

            Assert.Equal(false, status);
            Assert.Equal(1000, tds);
        }

        [Fact]
        public void TransferTDSInLastMonthKeepsTheOldTDSWhenTheNetPayCannotBeRecomputed()
        {
            object issave = null;
            double tds = DecemberTDSAfter(() => issave = ScreenRequest.Json(TaxProjector("TransferTDSinLastMonth").TransferTDSinLastMonth(Current(), 2026, 4, 3, 2027, false), "issave"), 0, true);

            Assert.Equal(false, issave);
            Assert.Equal(1000, tds);
        }

        [Fact]
        public void TheTDSRateImportTakesTheRateOfAFileThatListsTheRateBeforeTheCode()
        {
            // The upload path is mapped to a folder; CreateDirectory does nothing if the folder
            // already exists.
            string folder = ScreenSession.MapPath(AlreRex.Areas.GeneralUtility.Controllers.CommonController.taxProjectionImportFileUploadPath);
            Directory.CreateDirectory(folder);
            // The header puts TDS Rate before Code, and the single data row gives E0001 a rate of
            // 15.
            File.WriteAllText(Path.Combine(folder, "rate-first.csv"), "TDS Rate,Code\n15,E0001\n");
            // The prior value is kept so the finally block can put it back; it may be DBNull.
            object before = DalData.Value("SELECT TDSRate FROM empinfo WHERE emp_code = 1");
            // Starting from 10 means a later reading of 15 can only come from the imported file.
            DalData.Run("UPDATE empinfo SET TDSRate = 10 WHERE emp_code = 1");
            try
            {
                // The action is given only the saved file name and finds the file in the upload
                // folder by that name.
                var imported = TaxProjector("ImportTDSRate").ImportTDSRate(new FileUploder { savedFileName = "rate-first.csv" });

                Assert.Equal("Success", ScreenRequest.Json(imported, "Type"));
                Assert.Equal(15.0, Convert.ToDouble(DalData.Value("SELECT TDSRate FROM empinfo WHERE emp_code = 1")));
            }
            finally
            {
                // A DBNull read is written back as NULL. The invariant culture keeps a decimal
                // such as 12.5 from being written as 12,5 in a comma-decimal locale.
                DalData.Run("UPDATE empinfo SET TDSRate = " + (before is DBNull ? "NULL" : Convert.ToString(before, System.Globalization.CultureInfo.InvariantCulture)) + " WHERE emp_code = 1");
            }
        }
    }
}
