/*
 * Drives the upgrade controller: a company already at the application's version is redirected to
 * the Dashboard with an 'already upgraded' toast, and an upgrade posted without a session throws
 * but leaves CommonController.AllowToRun true.
 */
using System.Web.Mvc;
using AlreRex.Areas.Home.Controllers;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The upgrade screen (Home area).</summary>
    [Collection("db")]
    public class HomeScreenTests
    {
        [Fact]
        public void ACompanyAlreadyAtTheApplicationsVersionIsSentOnToTheDashboard()
        {
            var screen = ScreenRequest.Open<UpgradeController>("Home", "Upgrade", "Index");
            var result = Assert.IsType<RedirectToRouteResult>(screen.Index());
            Assert.Equal("Dashboard", result.RouteValues["controller"]);
            // TempData keeps the toasts under Toasts as a list, and the first toast carries the
            // message.
            Assert.Contains("already upgraded", ((System.Collections.Generic.List<AlreRex.Models.ToastMessage>)screen.TempData["Toasts"])[0].Message);
        }

        [Fact]
        public void AnUpgradePostedAfterTheSessionEndedLeavesTheProcessesFreeToRun()
        {
            // The upgrade posted from a page whose session has ended stops with an error.
            System.Web.HttpContext context = WebRequest.New();
            var screen = new UpgradeController();
            // A new context with empty route data and no signed-in session, so Index(1) is
            // expected to throw.
            screen.ControllerContext = new ControllerContext(new System.Web.HttpContextWrapper(context), new System.Web.Routing.RouteData(), screen);
            Assert.NotNull(Xunit.Record.Exception(() => screen.Index(1)));

            Assert.True(AlreRex.Areas.GeneralUtility.Controllers.CommonController.AllowToRun());
        }
    }
}
