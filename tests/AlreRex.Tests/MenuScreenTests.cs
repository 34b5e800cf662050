using System.Collections.Generic;
using System.Web.Mvc;
using AlreRex.Areas.Menu.Controllers;
using SpinePayCommon.BO;
using SpinePayCommon.BO.ListView;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The Users screen (Menu area).</summary>
    [Collection("db")]
    public class MenuScreenTests
    {
        [Fact]
        public void AUserIsSavedAndListedAndOneWithoutANameIsRefused()
        {
            var saved = ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "clerk", UserPass = "clerk123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            Assert.Equal("List", Assert.IsType<RedirectToRouteResult>(saved).RouteValues["action"]);

            var refused = ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "", UserPass = "x123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            Assert.IsType<ViewResult>(refused);

            var list = Assert.IsType<List<UserSpineListView>>(Assert.IsType<ViewResult>(
                ScreenRequest.Open<UsersController>("Menu", "Users", "List").List()).Model);
            Assert.Contains(list, x => x.UserName == "clerk");
            Assert.DoesNotContain(list, x => x.UserName == "");
        }
    }
}
