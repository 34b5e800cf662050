/*
 * Exercises the PayMaster screens. Each controller is made either through ScreenRequest.Open or,
 * for the logo actions, through ScreenSession after a real admin sign-in. Each test then checks
 * the action result and reads the database or the file system back. Saves go through the
 * controllers, while lists are read through the managers, built with an admin identity that
 * carries the encrypted company code. The merge and caption tests write to the shared database
 * directly, and the caption test puts its deleted row back in a finally block so later tests see
 * the seed unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.PayMaster.Controllers;
using DraroTro.BLL;
using DraroTro.BO;
using PelriZa.Factory;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The PayMaster screens: company master, employee master, merging masters, nominee report.</summary>
    [Collection("db")]
    public class PayMasterScreenTests
    {
        [Fact]
        public void ACompanyIsSavedAndListedAndOneWithoutANameIsRefused()
        {
            var saved = ScreenRequest.Open<CompanyController>("PayMaster", "Company", "Add")
                .Add(new Company { CompCode = "TC1", com_name = "Test Company", BusinessCategory = "1", OrgType = "1" });
            // A valid save redirects to the List action, so the redirect's route values are how
            // success is seen.
            Assert.Equal("List", Assert.IsType<RedirectToRouteResult>(saved).RouteValues["action"]);

            var refused = ScreenRequest.Open<CompanyController>("PayMaster", "Company", "Add")
                .Add(new Company { CompCode = "TC2", com_name = "", BusinessCategory = "1", OrgType = "1" });
            // An empty com_name returns the form view again instead of a redirect; the list read
            // below confirms TC2 was not stored.
            Assert.IsType<ViewResult>(refused);

            // What the list page lists (CompanyController.List; the page itself also reads the statutory
            // files' folder, which has no physical path outside a host).
            var list = new CompanyManager(Identity()).GetList();
            Assert.Contains(list, x => x.CompCode == "TC1" && x.com_name == "Test Company");
            Assert.DoesNotContain(list, x => x.CompCode == "TC2");
        }

        [Fact]
        public void AnEmployeeIsSavedAndListedAndOneWithoutANameIsRefused()
        {
            var saved = ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "Add")
                .Add(new Employee { emp_t_code = "TE1", emp_name = "Test Employee", GradeId = 1, BranchId = 1, DeptId = 1, Compid = 1 }, null, null);
            Assert.Equal("List", Assert.IsType<RedirectToRouteResult>(saved).RouteValues["action"]);

            var refused = ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "Add")
                .Add(new Employee { emp_t_code = "TE2", emp_name = "", GradeId = 1, Compid = 1 }, null, null);
            // The refused employee has an empty emp_name, and it must come back as the form view
            // rather than a redirect to List.
            Assert.IsType<ViewResult>(refused);

            // The employee list page lists the rows of the employee grid.
            var screen = ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "List");
            // The view is only checked for its type; the rows are read straight from
            // EmployeeManager.GetEmployeeGridList below.
            Assert.IsType<ViewResult>(screen.List(null));
            // total is passed by ref as the grid call requires; the test does not check its value.
            int total = 0;
            var rows = new EmployeeManager(Identity()).GetEmployeeGridList(new StandardFilters(), ref total, false, "", false)
                .Cast<IDictionary<string, object>>().ToList();
            Assert.Contains(rows, x => (string)x["emp_t_code"] == "TE1" && (string)x["emp_name"] == "Test Employee");
            Assert.DoesNotContain(rows, x => (string)x["emp_t_code"] == "TE2");
        }

        [Fact]
        public void MergingAGradeMovesItsEmployeesAndRemovesIt()
        {
            // The database handle is opened on the fixture's connection string, encoded with
            // GlobalFunctions.EncodeData before the factory gets it.
            var db = SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
            // Grade 77 and employee 77 are made for this test alone, so the merge has an employee
            // to move.
            db.ExecNonQuery("INSERT INTO empgrade (GradeId, grade) VALUES (77, 'Merged Grade')", null);
            db.ExecNonQuery("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, GradeId, Compid) VALUES (77, 'TM1', 'Merged Employee', 77, 1)", null);

            var result = ScreenRequest.Open<MergeCCMasterController>("PayMaster", "MergeCCMaster", "UpdateCCMasters")
                .UpdateCCMasters("Grade", "Staff", "1", "Merged Grade", "77", true);

            // After a successful merge, the employee that was on grade 77 must be on grade 1, and
            // the grade 77 row must be gone, as the two queries below check.
            Assert.Equal(true, ScreenRequest.Json(result, "success"));
            // The cell comes back boxed, so it goes through Convert.ToInt32 before it is compared
            // with 1.
            Assert.Equal(1, System.Convert.ToInt32(db.ExecDataSet("SELECT GradeId FROM empinfo WHERE emp_code = 77", null).Tables[0].Rows[0][0]));
            Assert.Equal(0, db.ExecDataSet("SELECT GradeId FROM empgrade WHERE GradeId = 77", null).Tables[0].Rows.Count);
        }

        [Fact]
        public void TheMergeMasterPageOffersAMasterWhoseCaptionIsNotConfiguredUnderItsName()
        {
            var db = SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
            // Deleting the caption row of field 908, the groupname field, leaves the Group master
            // without a configured caption.
            db.ExecNonQuery("DELETE FROM UA_PageFieldMaster WHERE FieldId = 908", null);
            try
            {
                var page = Assert.IsType<ViewResult>(ScreenRequest.Open<MergeCCMasterController>("PayMaster", "MergeCCMaster", "Index").Index());
                var masters = Assert.IsAssignableFrom<IEnumerable<SelectListItem>>(page.ViewData["MasterName"]).ToList();
                // Value and Text must both equal the master's name. For Group, that can only come
                // from the name itself, since its caption row was deleted.
                Assert.Contains(masters, x => x.Value == "Grade" && x.Text == "Grade");
                Assert.Contains(masters, x => x.Value == "Group" && x.Text == "Group");
            }
            finally
            {
                // Restores field 908 with the caption Group, so later tests on the shared database
                // see the seed row again even if an assertion failed.
                db.ExecNonQuery("INSERT INTO UA_PageFieldMaster (FieldId, FieldName, FieldCaption, DefaultCaption, TabName, IsActive, IsMendatory) VALUES (908, 'groupname', 'Group', 'Group', 'empgroup', 1, 0)", null);
            }
        }

        [Fact]
        public void TheNomineeReportListsTheNomineesOfTheCurrentEmployees()
        {
            var result = ScreenRequest.Open<NomineeReportController>("PayMaster", "NomineeReport", "GetReport")
                .GetReport(new StandardFilters { EmployeeStatus = "Current" });

            Assert.Equal(true, ScreenRequest.Json(result, "success"));
            // The data member is cast element by element to NomineeInfo; an element of any other
            // type would make Cast throw.
            var nominees = Assert.IsAssignableFrom<IEnumerable>(ScreenRequest.Json(result, "data")).Cast<DraroTro.BO.EmployeeInfo.NomineeInfo>();
            // The seeded nominee of type PF must be listed among the current employees' nominees.
            Assert.Contains(nominees, x => x.NomineeName == "Asha Devi" && x.NomineeType == "PF");
        }

        [Fact]
        public void ALogoOfAFileTypeThePageDoesNotOfferIsNotSaved()
        {
            var screen = LogoScreen("UploadLogo");
            // A .txt upload is refused, and no Logo_SPINE.txt may appear under the logo folder
            // that MapPath resolves in the test output.
            Assert.Equal(false, ScreenRequest.Json(screen.UploadLogo(new LogoFile("notes.txt"), "SPINE"), "success"));
            Assert.False(System.IO.File.Exists(ScreenSession.MapPath("~/Uploads/CompanyLogo/Logo_SPINE.txt")));

            // A .gif is accepted and named Logo_ plus the company code passed, SPINE, keeping its
            // own extension.
            Assert.Equal("Logo_SPINE.gif", ScreenRequest.Json(screen.UploadLogo(new LogoFile("logo.gif"), "SPINE"), "name"));
            // DeleteLogo answers true for the logo it just saved, so nothing is left for the next
            // test.
            Assert.True(screen.DeleteLogo("Logo_SPINE.gif"));
        }

        [Fact]
        public void DeletingALogoLeavesTheCompanysStatutoryFiles()
        {
            string pan = ScreenSession.MapPath("~/Uploads/CompanyLogo/SPINE_PAN.pdf");
            // The logo folder may not exist yet in the test output, so it is created before the
            // file is written.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pan));
            System.IO.File.WriteAllText(pan, "pan");

            // A file that is not named as a logo is refused: DeleteLogo answers false and the PAN
            // file stays on disk.
            Assert.False(LogoScreen("DeleteLogo").DeleteLogo("SPINE_PAN.pdf"));
            Assert.True(System.IO.File.Exists(pan));
            // The test removes its own PAN file afterwards.
            System.IO.File.Delete(pan);
        }

        /// <summary>The company page (Edit) of the signed-in admin, as its logo script calls it.</summary>
        private static CompanyController LogoScreen(string action)
        {
            // The action is also put in the signed-in request's route data, since the screens'
            // controllers read it from there as they are made.
            ScreenSession.SignedIn("/PayMaster/Company/" + action).Request.RequestContext.RouteData.Values["action"] = action;
            return ScreenSession.Controller<CompanyController>("PayMaster", action);
        }

        /// <summary>
        /// An upload whose length is fixed at 4 and whose SaveAs writes the text "logo", so only
        /// the file name changes between calls.
        /// </summary>
        private class LogoFile : System.Web.HttpPostedFileBase
        {
            private readonly string name;
            public LogoFile(string name) { this.name = name; }
            public override string FileName { get { return name; } }
            /// <summary>
            /// A nonzero length keeps the upload clear of the zero-length refusal that the company
            /// logo test checks.
            /// </summary>
            public override int ContentLength { get { return 4; } }
            public override void SaveAs(string filename) { System.IO.File.WriteAllText(filename, "logo"); }
        }

        /// <summary>
        /// User 1, the admin, with the fixture's company code encrypted under the program's hash
        /// key, built the same way ScreenRequest.Open builds its session identity.
        /// </summary>
        private static SpinePayCommon.BO.SpineUserIdentity Identity()
        {
            return new SpinePayCommon.BO.SpineUserIdentity
            {
                UserId = 1,
                UserName = "admin",
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            };
        }
    }
}
