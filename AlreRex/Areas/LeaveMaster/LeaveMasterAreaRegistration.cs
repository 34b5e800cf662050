/*
 * Maps the single route of the LeaveMaster area, so its controllers answer under the LeaveMaster/
 * prefix.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.LeaveMaster
{
    public class LeaveMasterAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "LeaveMaster";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The route name LeaveMaster_default must stay unique among all registered routes, and
            // each area here uses its own name and prefix.
            context.MapRoute(
                "LeaveMaster_default",
                "LeaveMaster/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
