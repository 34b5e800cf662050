/*
 * Covers sign-in through the Home area's LoginController and the two action filters that guard the
 * screens. The menu filter tests fill the session by hand with encrypted App_Mnu and
 * App_GrpMnuRights lists. The request filter test instead signs in through ScreenSession on a URL
 * with a query string. Each filter is then run on a bare ActionExecutingContext: a null Result
 * lets the action run, and a redirect to InvalidRequest refuses it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AlreRex.Areas.Home.Controllers;
using AlreRex.Models;
using SpinePayCommon.BO;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The start: signing in against the stand-in, and the menu rights every action checks.</summary>
    [Collection("db")]
    public class StartTests
    {
        /// <summary>
        /// Each sign-in starts from WebRequest.New with an empty route and the seeded company's
        /// admin user.
        /// </summary>
        private static ActionResult SignIn(string password)
        {
            var context = WebRequest.New();
            var controller = new LoginController();
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            return controller.Index(SqlServerFixture.CompanyCode, "admin", password);
        }

        [Fact]
        public void TheSeededAdminSignsInAndAWrongPasswordIsRefused()
        {
            // A wrong password returns the login view with an invalid model state and stores no
            // identity in the session.
            var wrong = Assert.IsType<ViewResult>(SignIn("wrong"));
            Assert.False(wrong.ViewData.ModelState.IsValid);
            Assert.Null(HttpContext.Current.Session["SpineUserIdentity" + HttpContext.Current.Session.SessionID]);

            // The right password redirects to Dashboard and leaves the encrypted identity under
            // "SpineUserIdentity" plus the session id.
            var right = Assert.IsType<RedirectToRouteResult>(SignIn("admin123"));
            Assert.Equal("Dashboard", right.RouteValues["controller"]);
            var identity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(HttpContext.Current.Session["SpineUserIdentity" + HttpContext.Current.Session.SessionID]);
            Assert.Equal("admin", identity.UserName);
            // After sign-in, the admin's rights allow View on menu 6.
            Assert.True(MenuAccessFilter.CheckUserHasAccess(6, UserAction.View));
        }

        [Fact]
        public void MenuAccessFilterLetsAGrantedActionThroughAndSendsARefusedOneToInvalidRequest()
        {
            var session = WebRequest.New().Session;
            // One rights row for menu 6 with AllowView set to 1 and no other Allow flag set.
            var rights = new List<GroupMenuRights> { new GroupMenuRights { objMenuInfo = new MenuInfo { MenuId = 6 }, AllowView = 1 } };
            session["App_Mnu"] = Validate.Serialize_Encrypt_Object(new List<MenuInfo> { rights[0].objMenuInfo });
            session["App_GrpMnuRights"] = Validate.Serialize_Encrypt_Object(rights);

            var granted = new ActionExecutingContext();
            // View is granted by that row, so the filter leaves Result null.
            new MenuAccessFilter(UserAction.View, 6).OnActionExecuting(granted);
            Assert.Null(granted.Result);

            var refused = new ActionExecutingContext();
            // Add is not granted on the same row, so the filter sets a redirect to InvalidRequest.
            new MenuAccessFilter(UserAction.Add, 6).OnActionExecuting(refused);
            Assert.Equal("InvalidRequest", Assert.IsType<RedirectToRouteResult>(refused.Result).RouteValues["action"]);
        }

        [Fact]
        public void MenuAccessFilterRefusesAMenuThatHasNoRightsRow()
        {
            var session = WebRequest.New().Session;
            // Menu 6 is known, but the rights list has no row for it, so any action on it is
            // refused.
            session["App_Mnu"] = Validate.Serialize_Encrypt_Object(new List<MenuInfo> { new MenuInfo { MenuId = 6 } });
            session["App_GrpMnuRights"] = Validate.Serialize_Encrypt_Object(new List<GroupMenuRights>());

            var refused = new ActionExecutingContext();
            new MenuAccessFilter(UserAction.Delete, 6).OnActionExecuting(refused);
            Assert.Equal("InvalidRequest", Assert.IsType<RedirectToRouteResult>(refused.Result).RouteValues["action"]);
        }

        [Fact]
        public void OnActionFilterChecksTheSecondParameterAfterTheFirstHasPassed()
        {
            // The request type check reads payType first and then payDel from the query, each
            // against its own list of allowed values.
            var filter = new OnActionFilter { ValidateRequestType = true, RequestPara1 = "payType", RequestPara1Values = new[] { "m|71|3" },
                RequestPara2 = "payDel", RequestPara2Values = new[] { "1|73|3" } };

            // ScreenSession.SignedIn makes this request current, with the query string the filter
            // reads.
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m&payDel=1");
            var granted = new ActionExecutingContext();
            filter.OnActionExecuting(granted);
            Assert.Null(granted.Result);

            // payType passes as before, but payDel=0 is not accepted, so the second check refuses
            // the request.
            ScreenSession.SignedIn("/PaySalary/PrintPayslip1/Index?payType=m&payDel=0");
            var refused = new ActionExecutingContext();
            filter.OnActionExecuting(refused);
            Assert.Equal("InvalidRequest", Assert.IsType<RedirectToRouteResult>(refused.Result).RouteValues["action"]);
        }
    }
}
