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
            Assert.Contains("already upgraded", ((System.Collections.Generic.List<AlreRex.Models.ToastMessage>)screen.TempData["Toasts"])[0].Message);
        }
    }
}
