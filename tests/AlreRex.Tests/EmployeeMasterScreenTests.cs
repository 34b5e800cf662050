/*
 * Drives the employee master controller as a signed-in screen would and reads results back through
 * EmployeeManager. It covers a full edit, the maker/reviewer/checker approval chain, the edit form
 * of each stage, the ESIC remark options, the checker-tab delete, section saves, photo upload and
 * candidate transfer. SignedIn prepares the session and route for an action before each controller
 * is made, and FromTheEmployeePage wraps the request so that section actions see the employee page
 * as their referrer. Manager builds a new EmployeeManager for the admin on every call, so each
 * read goes back to the database. Rows a test inserts directly are removed in finally blocks.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.PayMaster.Controllers;
using DraroTro.BLL;
using DraroTro.BO;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The employee master screens: the whole record, its sections, the maker/reviewer/checker flow.</summary>
    [Collection("db")]
    public class EmployeeMasterScreenTests
    {
        [Fact]
        public void AnEditedEmployeeReadsBackWithTheFieldsOfTheFormAndKeepsItsStage()
        {
            // The posted model starts from the stored record, so fields this test does not set go
            // back unchanged.
            Employee posted = Manager().GetItem(22);
            posted.pf_no = "PF/22";
            posted.AltEmailID = "two@example.in";
            posted.mode = "C";
            posted.pf_flag = "1";
            posted.esic_flag = "1";
            posted.lab_flag = "1";
            posted.NRIFlag = "N";
            posted.ticket_no = 222;
            posted.ProcessStartDt = new DateTime(2026, 5, 1);
            posted.EmpStatus = "P";
            posted.marital_status = "M";
            // Checker is posted as null, yet the read-back after the save expects 'N', so the
            // stage does not come from the form's value.
            posted.Checker = null;
            // The three trailing nulls leave the other Edit arguments empty; the photo test passes
            // a file as the third.
            ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "Edit").Edit(posted, null, null, null);

            Employee saved = Manager().GetItem(22);
            // All eleven fields are compared as one array, so a failure shows every field that did
            // not read back.
            Assert.Equal(new object[] { "PF/22", "two@example.in", "C", "1", "1", "1", "N", 222, new DateTime(2026, 5, 1), "P", "M" },
                new object[] { saved.pf_no, saved.AltEmailID, saved.mode, saved.pf_flag, saved.esic_flag, saved.lab_flag, saved.NRIFlag, saved.ticket_no, saved.ProcessStartDt, saved.EmpStatus, saved.marital_status });
            Assert.Equal("N", saved.Checker);

            // An employee code that another employee has is refused, and nothing is written.
            saved.emp_t_code = "E0001";
            saved.pf_no = "PF/X";
            ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "Edit").Edit(saved, null, null, null);
            // pf_no still reading 'PF/22' shows that the refused edit wrote none of its fields,
            // not only the duplicate code.
            Assert.Equal("PF/22", Manager().GetItem(22).pf_no);
        }

        [Fact]
        public void TheMakerSubmitsTheReviewerReviewsAndTheCheckerApprovesAnEmployee()
        {
            // approve posts one employee code with the stage letter M, R or C, or no list at all
            // when 0 is given, and returns the status from the JSON answer.
            Func<string, int, object> approve = (type, emp_code) => ScreenRequest.Json(SignedIn("ApproveEmployee")
                .ApproveEmployee(emp_code == 0 ? null : new System.Collections.Generic.List<int> { emp_code }, type), "status");
            Assert.Equal(true, approve("M", 21));
            // After the maker step the employee waits for the checker ('N') at stage M, and
            // MakerCode is 1, the admin's user map id; the unlinked-user test sees 999 in the same
            // place.
            Assert.Equal(new object[] { "N", "M", 1 }, new object[] { Manager().GetItem(21).Checker, Manager().GetItem(21).MakerCheckerType, Manager().GetItem(21).MakerCode });
            Assert.Equal(true, approve("R", 21));
            Assert.Equal(true, approve("C", 21));
            Employee approved = Manager().GetItem(21);
            // After the checker step the record reads Checker 'Y' at stage C, and ReviewerCode
            // holds 1 from the reviewer step.
            Assert.Equal(new object[] { "Y", "C", 1 }, new object[] { approved.Checker, approved.MakerCheckerType, approved.ReviewerCode });

            // Nothing selected is refused.
            Assert.Equal(false, approve("C", 0));
        }

        [Fact]
        public void AUserLinkedToNoEmployeeSubmitsAnEmployeeAndIsToldItIsDone()
        {
            // A direct database handle for seeding; the factory is given the connection string in
            // its encoded form.
            var db = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
            // Employee 9802 is inserted already approved ('Y'), so the maker step has to move it
            // back to waiting.
            db.ExecNonQuery("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, GradeId, BranchId, DeptId, Checker) VALUES (9802, 'TA1', 'Approved Employee', 1, 1, 1, 1, 'Y')", null);
            try
            {
                // UserMapId 999 belongs to a user with no linked employee; the company code is
                // encrypted with the same key the other identities use.
                var unlinked = new EmployeeManager(new SpinePayCommon.BO.SpineUserIdentity
                {
                    UserId = 1,
                    UserName = "admin",
                    UserMapId = 999,
                    CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
                });
                Assert.True(unlinked.ApproveEmployee(new System.Collections.Generic.List<int> { 9802 }, "M"));
                // MakerCode reads 999, the identity's user map id, even though that user has no
                // employee record.
                Assert.Equal(new object[] { "N", "M", 999 }, new object[] { Manager().GetItem(9802).Checker, Manager().GetItem(9802).MakerCheckerType, Manager().GetItem(9802).MakerCode });
            }
            finally
            {
                // Removes the inserted row even when an assertion fails, so emp_code 9802 is free
                // on the next run.
                db.ExecNonQuery("DELETE FROM empinfo WHERE emp_code = 9802", null);
            }
        }

        [Fact]
        public void AnEmployeeWithNoLeavingDateIsEditableOnEveryStageAndOneWhoLeftInAnEarlierYearIsNot()
        {
            var db = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
            // Employee 9801 has a leaving date in an earlier year, which gives the edit forms a
            // record they should lock.
            db.ExecNonQuery("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, GradeId, BranchId, DeptId, do_join, do_left, Checker) VALUES (9801, 'TL1', 'Left Employee', 1, 1, 1, 1, '2019-04-01', '2020-03-31', 'Y')", null);
            try
            {
                // disabled opens the four stage edit forms for one employee, requires each answer
                // to be a view, and collects its Disable flag in the order Edit, MakerEdit,
                // ReviewerEdit, CheckerEdit.
                Func<int, object[]> disabled = emp_code => new object[] {
                    SignedIn("Edit").Edit(emp_code), SignedIn("MakerEdit").MakerEdit(emp_code),
                    SignedIn("ReviewerEdit").ReviewerEdit(emp_code), SignedIn("CheckerEdit").CheckerEdit(emp_code) }
                    .Select(x => Assert.IsType<ViewResult>(x).ViewData["Disable"]).ToArray();
                // Employee 1 has no leaving date: the edit form of each stage is open.
                Assert.Equal(new object[] { null, null, null, null }, disabled(1));
                // Every stage sets Disable to true for the employee who left, while for employee 1
                // the flag is never set and reads null.
                Assert.Equal(new object[] { true, true, true, true }, disabled(9801));
            }
            finally
            {
                db.ExecNonQuery("DELETE FROM empinfo WHERE emp_code = 9801", null);
            }
        }

        [Fact]
        public void EsicRemarkOptionsWithAndWithoutAHyphenAreOfferedInTheOrderOfTheirNumbers()
        {
            var db = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
            // Three remark values are inserted out of order, two with a number and hyphen in front
            // and one bare number; a numeric sort gives 2, 10, 11, while a text sort would put 10
            // and 11 before 2.
            db.ExecNonQuery("INSERT INTO ConstMast (TabName, FieldName, ItemVal, ItemText) VALUES ('EMPINFO', 'EsicRemarks', '11', 'Non-implemented area'), ('EMPINFO', 'EsicRemarks', '10-Retired', 'Retired'), ('EMPINFO', 'EsicRemarks', '2-Left service', 'Left service')", null);
            try
            {
                var form = Assert.IsType<ViewResult>(SignedIn("Edit").Edit(1));
                var remarks = Assert.IsAssignableFrom<System.Collections.Generic.IEnumerable<SelectListItem>>(form.ViewData["EsicRemarks"]);
                Assert.Equal(new[] { "2-Left service", "10-Retired", "11" }, remarks.Select(x => x.Value).ToArray());
            }
            finally
            {
                // This delete removes every EsicRemarks option of EMPINFO, not only the three this
                // test inserted.
                db.ExecNonQuery("DELETE FROM ConstMast WHERE TabName = 'EMPINFO' AND FieldName = 'EsicRemarks'", null);
            }
        }

        [Fact]
        public void DeletingOnTheCheckerTabAnEmployeeNotWaitingForTheCheckerIsReportedAndNothingDeleted()
        {
            // Employee 1 is approved (Checker 'Y'), so the checker tab does not list it.
            var result = SignedIn("DeleteEmp").DeleteEmp(new System.Collections.Generic.List<int> { 1 }, "emp_checker");
            Assert.Equal(false, ScreenRequest.Json(result, "Success"));
            Assert.Equal(new[] { "Unauthorized access" }, (System.Collections.Generic.List<string>)ScreenRequest.Json(result, "lstResult"));
            // The code still reading E0001 shows that the employee row was left in place.
            Assert.Equal("E0001", Manager().GetItem(1).emp_t_code);
        }

        [Fact]
        public void TheSectionsOfAnEmployeeAreStoredAndReadBackAndThePersonalDetailsDeleted()
        {
            // One model carries three sections; each section action below is given the same model,
            // and the read-back checks one field of each section.
            var posted = new Employee
            {
                emp_code = 21,
                objPersonalDetails = new DraroTro.BO.EmployeeInfo.PersonalDetail { Nationality = "Indian", PF_Nationality = "Indian", PF_OriginCountry = "INDIA" },
                lstQualification = new System.Collections.Generic.List<DraroTro.BO.EmployeeInfo.Qualification> { new DraroTro.BO.EmployeeInfo.Qualification { QualName = "B.Com", PassingYear = 2013 } },
                lstVisaInfo = new System.Collections.Generic.List<DraroTro.BO.EmployeeInfo.VisaInfo> { new DraroTro.BO.EmployeeInfo.VisaInfo { MemName = "SELF", VisaNo = "V-1" } }
            };
            // Called through FromTheEmployeePage because these actions send their answer back to
            // the referring page.
            FromTheEmployeePage("PersonalDetailsPartial").PersonalDetailsPartial(posted, null);
            FromTheEmployeePage("QualificationDetailsPartial").QualificationDetailsPartial(posted, null);
            FromTheEmployeePage("VisaDetailPartial").VisaDetailPartial(posted, null);

            Employee saved = Manager().GetEmpMasterItem(21);
            Assert.Equal("INDIA", saved.objPersonalDetails.PF_OriginCountry);
            Assert.Equal(2013, Assert.Single(saved.lstQualification).PassingYear);
            Assert.Equal("V-1", Assert.Single(saved.lstVisaInfo).VisaNo);

            // Only emp_code is needed for the delete; afterwards GetEmpMasterItem still returns a
            // personal-details object, but its origin country reads null.
            FromTheEmployeePage("DeletePersonalDetails").DeletePersonalDetails(new Employee { emp_code = 21 }, null);
            Assert.Null(Manager().GetEmpMasterItem(21).objPersonalDetails.PF_OriginCountry);

            // A section of no employee is refused.
            Assert.NotEqual(string.Empty, Manager().SaveDetails(new Employee { lstQualification = posted.lstQualification }, "Qualification"));
        }

        [Fact]
        public void ThePhotoChosenOnTheFormIsKeptWhereThePayslipReadsItAndAnotherFileIsRefused()
        {
            // Employee 1 is posted back unchanged apart from the photo, first with a .txt name and
            // then with a .jpg name.
            Employee posted = Manager().GetItem(1);
            SignedIn("Edit").Edit(posted, null, new Photo("me.txt"), null);
            // A name that is not an image leaves photo empty, and the edit call itself does not
            // throw.
            Assert.Equal("", Manager().GetItem(1).photo);

            SignedIn("Edit").Edit(posted, null, new Photo("me.jpg"), null);
            string photo = Manager().GetItem(1).photo;
            // The stored value is a file name ending in .jpg, and the file is found under
            // Uploads/EmpPhotoes, where Photo.SaveAs wrote it.
            Assert.EndsWith(".jpg", photo);
            Assert.True(System.IO.File.Exists(ScreenSession.MapPath("~/Uploads/EmpPhotoes/" + photo)));
        }

        [Fact]
        public void ASelectedCandidateIsTransferredToTheEmployeesAndAnUnknownOneIsReported()
        {
            // candidates reads the list for the given range from the JSON data field; it is called
            // again after the transfer to check that candidate 2 has dropped out.
            Func<System.Collections.Generic.List<DraroTro.BO.Recruitment.CanEmpInfo>> candidates = () => (System.Collections.Generic.List<DraroTro.BO.Recruitment.CanEmpInfo>)
                ScreenRequest.Json(SignedIn("GetCandidateEmpList").GetCandidateEmpList("2026-11-01", "2026-11-30"), "data");
            var candidate = Assert.Single(candidates(), x => x.CandidateID == 2);

            var saved = SignedIn("SaveCandidateRecords").SaveCandidateRecords(new System.Collections.Generic.List<DraroTro.BO.Recruitment.CanEmpInfo> { candidate }, true);
            Assert.Equal(true, ScreenRequest.Json(saved, "valid"));
            // The transferred candidate becomes employee C0002 under the candidate's name and
            // waits for the checker ('N').
            Assert.Equal(new object[] { "Candidate Two", "N" }, new object[] { Manager().GetItem("C0002").emp_name, Manager().GetItem("C0002").Checker });
            Assert.DoesNotContain(candidates(), x => x.CandidateID == 2);

            // Candidate 99 is not in the seed, so the same save answers valid false.
            var unknown = SignedIn("SaveCandidateRecords").SaveCandidateRecords(new System.Collections.Generic.List<DraroTro.BO.Recruitment.CanEmpInfo> { new DraroTro.BO.Recruitment.CanEmpInfo { CandidateID = 99, CanName = "Nobody" } }, true);
            Assert.Equal(false, ScreenRequest.Json(unknown, "valid"));
        }

        /// <summary>
        /// A posted file whose name each test chooses; it reports four bytes and SaveAs writes four
        /// characters of text, so the upload path has a file to store.
        /// </summary>
        private class Photo : System.Web.HttpPostedFileBase
        {
            private readonly string name;
            public Photo(string name) { this.name = name; }
            public override string FileName { get { return name; } }
            public override int ContentLength { get { return 4; } }
            public override void SaveAs(string filename) { System.IO.File.WriteAllText(filename, "jpeg"); }
        }

        /// <summary>A section's action as the employee page posts it: its answer goes back to the page (the referrer).</summary>
        private static EmployeeMasterController FromTheEmployeePage(string action)
        {
            // Opens the screen normally, then replaces its context with one whose request reports
            // a referrer, keeping the route data and the controller.
            var screen = ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", action);
            screen.ControllerContext = new ControllerContext(new PageRequest(System.Web.HttpContext.Current), screen.ControllerContext.RouteData, screen);
            return screen;
        }

        private class PageRequest : System.Web.HttpContextWrapper
        {
            private readonly System.Web.HttpRequestBase request;
            /// <summary>
            /// The current request is wrapped once, when the object is built, so every read of
            /// Request returns the same Referred object.
            /// </summary>
            public PageRequest(System.Web.HttpContext context) : base(context) { request = new Referred(context.Request); }
            public override System.Web.HttpRequestBase Request { get { return request; } }
        }

        private class Referred : System.Web.HttpRequestWrapper
        {
            public Referred(System.Web.HttpRequest request) : base(request) { }
            /// <summary>
            /// Always the employee Edit page, so a section action that answers to its referrer goes
            /// back there.
            /// </summary>
            public override Uri UrlReferrer { get { return new Uri("http://127.0.0.1/PayMaster/EmployeeMaster/Edit"); } }
        }

        /// <summary>The screen as the admin, whom the seed links to the first employee, opens it after signing in.</summary>
        private static EmployeeMasterController SignedIn(string action)
        {
            // Signs the session in for the action's path and sets the route's action value to
            // match before the controller is made.
            ScreenSession.SignedIn("/PayMaster/EmployeeMaster/" + action).Request.RequestContext.RouteData.Values["action"] = action;
            return ScreenSession.Controller<EmployeeMasterController>("PayMaster", action);
        }

        private static EmployeeManager Manager()
        {
            // A new manager on each call, acting as the admin with user map id 1; the company code
            // is encrypted with the key from getHashKey.
            return new EmployeeManager(new SpinePayCommon.BO.SpineUserIdentity
            {
                UserId = 1,
                UserName = "admin",
                UserMapId = 1,
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            });
        }
    }
}
