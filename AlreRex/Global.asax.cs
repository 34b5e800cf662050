using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using AlreRex.Models;

namespace AlreRex
{
    /// <summary>
    /// The web application: its areas, the route to the sign-in page and the filters every action
    /// goes through.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        static FileSystemWatcher appConfigWatcher;

        protected void Application_Start()
        {
            // Web.config's appSettings are kept in App_Data/Configs/AppConfig.xml, which AppSettings -> API
            // configuration writes: read them again when it changes.
            appConfigWatcher = new FileSystemWatcher(Server.MapPath("~/App_Data/Configs"), "AppConfig.xml");
            appConfigWatcher.Changed += (s, e) => ReadConfigAgain("configurations", "sectionCache");
            appConfigWatcher.EnableRaisingEvents = true;
            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }

        /// <summary>Mono hands every OpenWebConfiguration("~") the one configuration object it keeps, so a save
        /// that its own check refuses (AppSettings -> SMTP) would leave its values there: each request opens its own.</summary>
        protected void Application_BeginRequest()
        {
            ReadConfigAgain("configurations");
        }

        /// <summary>Mono's WebConfigurationManager keeps what it has read (ConfigurationManager.RefreshSection
        /// does not reach it): dropping it makes the next read take the files again.</summary>
        static void ReadConfigAgain(params string[] caches)
        {
            foreach (string name in caches)
            {
                object cache = typeof(WebConfigurationManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
                cache?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(cache, null);
            }
        }

        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new ExceptionLog());
            filters.Add(new OnActionFilter());
            filters.Add(new DecryptActionParam());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Home/Login/Index, the sign-in page, is where the application starts.
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Login", action = "Index", id = UrlParameter.Optional },
                new[] { "AlreRex.Areas.Home.Controllers" }
            ).DataTokens["area"] = "Home";
        }
    }
}
