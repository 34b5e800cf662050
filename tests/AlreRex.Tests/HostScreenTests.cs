/*
 * Covers jobs that run through the host and the database: saving a gratuity slab again, saving the
 * JV to SQL Server twice, and deleting duplicate leave records behind an OTP. The leave tests
 * insert two overlapping leave_mast rows and read them back through StartProcess. They put a known
 * OTP into the session under the key the check reads, then check a right or a wrong code before
 * DeleteLeaveRecords. Of the two leave tests, the delete succeeds only in the one where the right
 * OTP was checked first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.LeaveMaster.Controllers;
using AlreRex.Areas.PaySalary.Controllers;
using DaldeNix.BLL;
using DraroTro.BO;
using DraroTro.BO.Leave.ListView;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>Jobs that rested on the host and the SQL Server stand-in, and the leave delete with OTP.</summary>
    [Collection("db")]
    public class HostScreenTests
    {
        [Fact]
        public void AGratuitySlabSavedAgainReplacesItsDays()
        {
            ScreenSession.SignedIn("/PaySalary/GratuitySlab_UAE/Save");
            var controller = ScreenSession.Controller<GratuitySlab_UAEController>("PaySalary", "Save");
            // Slab builds a UAE slab with one band from 1 to 365 days; id 0 adds a new slab, and a
            // stored id makes the save replace that slab's days.
            GratuitySlab_UAE Slab(int id, int days)
            {
                var slab = new GratuitySlab_UAE { SlabID = id, CountryId = 2, ContractType = 1, ExitType = 1, col_code = "v1",
                    lstSlabMast = new List<SlabMast_UAE> { new SlabMast_UAE { FromDays = 1, ToDays = 365, Graduity = days } } };
                slab.objSingleSelection.Sngl_GradeID = "1";
                return slab;
            }
            Assert.True((bool)ScreenRequest.Json(controller.Save(Slab(0, 7)), "SaveStatus"));
            // The new slab's id is found in the list by its contract and exit type names, which
            // the list shows for contract type 1 and exit type 1.
            int id = ((List<GratuitySlab_UAE>)Assert.IsType<ViewResult>(controller.List()).Model).Single(x => x.ContractTypeName == "Limited" && x.ExitTypeName == "Resignation").SlabID;

            // the save deletes the old days inside its transaction and inserts the new ones on another connection
            var saved = controller.Save(Slab(id, 10));

            Assert.True((bool)ScreenRequest.Json(saved, "SaveStatus"), (string)ScreenRequest.Json(saved, "SaveMessage"));
            // Reading the slab back must show a single band with 10, so the old band with 7 was
            // removed and not kept beside it.
            Assert.Equal(10, new GratuitySlabManager_UAE(Bll.Admin()).GetItem(id).lstSlabMast.Single().Graduity);
        }

        [Fact]
        public void TheJVIsSavedToSqlAgainOverTheTableItMade()
        {
            var jv = new JVManager(Bll.Admin());
            // JV data for one month, passed unchanged to both saves.
            System.Data.DataTable data = jv.GetJVData(new StandardFilters { EmployeeStatus = "Current" }, new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, "WithEmp", new System.DateTime(2026, 12, 31), "2");
            string msg = "";

            // the first save makes table JVData; the next widens its SalaryHead and looks for OppAccountCode in sys.columns
            Assert.True(jv.SaveJVSql(data, SqlServerFixture.ConnectionString, ref msg), msg);
            // The second save runs over the table the first one made and must also succeed.
            Assert.True(jv.SaveJVSql(data, SqlServerFixture.ConnectionString, ref msg), msg);
        }

        [Fact]
        public void LeaveRecordsAreDeletedOnceTheOtpIsConfirmedAndKeptInTheHistory()
        {
            DalData.Run("INSERT INTO leave_mast (emp_code, year1, year2) VALUES (1, 203101, 203112)");
            // This row's range overlaps the first row's, so StartProcess is expected to list both
            // as duplicates.
            DalData.Run("INSERT INTO leave_mast (emp_code, year1, year2) VALUES (1, 203104, 203203)");
            var utility = ScreenRequest.Open<LeaveUtilityController>("LeaveMaster", "LeaveUtility", "StartProcess");
            var records = (List<LeaveMasterListView>)ScreenRequest.Json(utility.StartProcess(new StandardFilters { EmployeeStatus = "Current" }, 2031, 9, 0), "lstduplicateindividualleave");
            Assert.Equal(new[] { 203101, 203104 }, records.Select(x => x.year1));
            // The session key is OTP plus the action name, which CompareValidateOTP gets as its
            // second argument.
            System.Web.HttpContext.Current.Session["OTPDeleteLeaveRecords"] = "482913";   // as CommonController.SendOTP keeps it

            // A wrong code is refused before the right one is accepted in the same session.
            Assert.Equal(false, ScreenRequest.Json(utility.CompareValidateOTP("482914", "DeleteLeaveRecords"), "isValid"));
            Assert.Equal(true, ScreenRequest.Json(utility.CompareValidateOTP("482913", "DeleteLeaveRecords"), "isValid"));
            // Only the first listed record is deleted.
            Assert.Equal(true, ScreenRequest.Json(utility.DeleteLeaveRecords(records.Take(1).ToList()), "status"));

            Assert.Equal(1L, System.Convert.ToInt64(DalData.Value("SELECT COUNT(*) FROM leave_mast WHERE emp_code = 1 AND year1 BETWEEN 203101 AND 203112")));
            // The deleted row is copied to leave_mast_history with IsDeleted set to 1, while one
            // row stays in leave_mast.
            Assert.Equal(1L, System.Convert.ToInt64(DalData.Value("SELECT COUNT(*) FROM leave_mast_history WHERE emp_code = 1 AND year1 = 203101 AND IsDeleted = 1")));
        }

        [Fact]
        public void LeaveRecordsAreKeptWhenTheOtpIsNotConfirmed()
        {
            DalData.Run("INSERT INTO leave_mast (emp_code, year1, year2) VALUES (2, 203501, 203512)");
            DalData.Run("INSERT INTO leave_mast (emp_code, year1, year2) VALUES (2, 203504, 203603)");
            var utility = ScreenRequest.Open<LeaveUtilityController>("LeaveMaster", "LeaveUtility", "StartProcess");
            var records = (List<LeaveMasterListView>)ScreenRequest.Json(utility.StartProcess(new StandardFilters { EmployeeStatus = "Current" }, 2035, 9, 0), "lstduplicateindividualleave");
            Assert.Equal(new[] { 203501, 203504 }, records.Select(x => x.year1));
            System.Web.HttpContext.Current.Session["OTPDeleteLeaveRecords"] = "482913";   // as CommonController.SendOTP keeps it

            Assert.Equal(false, ScreenRequest.Json(utility.CompareValidateOTP("482914", "DeleteLeaveRecords"), "isValid"));
            // After only a failed OTP check in this session, the delete answers status false.
            Assert.Equal(false, ScreenRequest.Json(utility.DeleteLeaveRecords(records.Take(1).ToList()), "status"));

            // Both inserted rows remain.
            Assert.Equal(2L, System.Convert.ToInt64(DalData.Value("SELECT COUNT(*) FROM leave_mast WHERE emp_code = 2 AND year1 BETWEEN 203501 AND 203512")));
        }
    }
}
