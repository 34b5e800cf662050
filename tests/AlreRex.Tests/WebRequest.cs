using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using SpinePayCommon.BO;
using SylaTec;

namespace AlreRex.Tests
{
    /// <summary>What a controller gets from the host: a request with a session, and the signed-in identity in it.</summary>
    public static class WebRequest
    {
        /// <summary>The configuration the tests read (App.config), kept before System.Web starts: when it
        /// starts, Mono switches the process to web configuration, which does not read App.config.</summary>
        private static readonly object TestConfig = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>A request with an empty session, as the application gives each controller, in an
        /// application rooted at the test folder (as a host sets it).</summary>
        public static HttpContext New()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/Home/Login", ""), new HttpResponse(new StringWriter()));
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { TestConfig });
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        /// <summary>A controller in a new request whose session holds the seeded admin of the stand-in, as sign-in leaves it.</summary>
        public static T SignedIn<T>(T controller) where T : Controller
        {
            var context = New();
            var identity = new SpineUserIdentity
            {
                UserId = 1,
                UserName = "admin",
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            };
            context.Session["SpineUserIdentity" + context.Session.SessionID] = Validate.Serialize_Encrypt_Object(identity);
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), controller);
            return controller;
        }
    }
}
