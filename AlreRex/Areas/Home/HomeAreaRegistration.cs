/*
 * Maps the Home area's route, and LoginController and DashboardController are reached through it
 * as Home/Login and Home/Dashboard.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.Home
{
    public class HomeAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Home";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Home/Login gives Login's Index. In Home/Login/ShowErrorLog/x the x is bound as id,
            // not as filename.
            context.MapRoute(
                "Home_default",
                "Home/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
