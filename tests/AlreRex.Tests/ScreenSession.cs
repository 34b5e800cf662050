using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using AlreRex.Areas.Home.Controllers;

namespace AlreRex.Tests
{
    /// <summary>
    /// A signed-in request for the screens: the admin of
    /// the seeded company signs in through the Home area's LoginController, as the program does, and each
    /// controller is then made in that request, as MVC makes it.
    /// </summary>
    internal static class ScreenSession
    {
        /// <summary>The tests' configuration (App.config), kept before System.Web starts: once it has started,
        /// Mono reads web configuration, which does not read App.config.</summary>
        private static readonly object TestConfig = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>The application's folder in the tests: the test output (templates are copied there by
        /// the tests that read them; generated files go there).</summary>
        public static string AppFolder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>A new request to url (path and query) in a session where the admin is signed in.</summary>
        public static HttpContext SignedIn(string url)
        {
            HttpContext context = NewRequest("http://127.0.0.1/Home/Login", "");
            var login = new LoginController();
            login.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), login);
            login.Index(SqlServerFixture.CompanyCode, "admin", "admin123");
            HttpSessionStateBase session = new HttpSessionStateWrapper(context.Session);

            Uri uri = new Uri(new Uri("http://127.0.0.1"), url);
            HttpContext next = NewRequest(uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?'));
            foreach (string key in session.Keys)
            {
                next.Session[key] = session[key];
            }
            return next;
        }

        /// <summary>The controller in the current request, under the route area/controller/action.</summary>
        public static T Controller<T>(string area, string action) where T : Controller, new()
        {
            var route = new RouteData();
            route.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            route.Values["action"] = action;
            route.DataTokens["area"] = area;
            T controller = new T();
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), route, controller);
            controller.Url = new UrlHelper(controller.ControllerContext.RequestContext);
            return controller;
        }

        /// <summary>The physical file of a path under the application ("~/...").</summary>
        public static string MapPath(string path)
        {
            return Path.Combine(AppFolder, path.TrimStart('~', '/'));
        }

        private static HttpContext NewRequest(string url, string query)
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppFolder);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // A worker request over the application's folder that maps "~/..." there, as it does under a host
            // (Mono's SimpleWorkerRequest maps paths only when it is marked hosted): CommonController.GetServerMapPath.
            var worker = new System.Web.Hosting.SimpleWorkerRequest("/", AppFolder, new Uri(url).AbsolutePath.TrimStart('/'), query, new StringWriter());
            typeof(System.Web.Hosting.SimpleWorkerRequest).GetField("hosted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(worker, true);
            var context = new HttpContext(worker);
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { TestConfig });
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("screen", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }
    }
}
