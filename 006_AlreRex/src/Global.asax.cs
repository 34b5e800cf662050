using System.Web;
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
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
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
