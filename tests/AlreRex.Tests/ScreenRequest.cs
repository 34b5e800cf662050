using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using SpinePayCommon.BO;
using SylaTec;

namespace AlreRex.Tests
{
    /// <summary>
    /// A screen's controller as a request of the signed-in admin makes it: the controllers of the
    /// screens read the identity from the session and the action from the route in their constructor,
    /// so both are in place before the controller is made.
    /// </summary>
    public static class ScreenRequest
    {
        public static T Open<T>(string area, string controller, string action) where T : Controller, new()
        {
            HttpContext context = WebRequest.New();
            var identity = new SpineUserIdentity
            {
                UserId = 1,
                UserName = "admin",
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            };
            context.Session["SpineUserIdentity" + context.Session.SessionID] = Validate.Serialize_Encrypt_Object(identity);
            RouteData routeData = context.Request.RequestContext.RouteData;
            routeData.Values["area"] = area;
            routeData.Values["controller"] = controller;
            routeData.Values["action"] = action;
            T screen = new T();
            screen.ControllerContext = new ControllerContext(context.Request.RequestContext, screen);
            return screen;
        }

        /// <summary>A member of the object a JsonResult answers with.</summary>
        public static object Json(ActionResult result, string name)
        {
            return new RouteValueDictionary(Xunit.Assert.IsType<JsonResult>(result).Data)[name];
        }
    }
}
