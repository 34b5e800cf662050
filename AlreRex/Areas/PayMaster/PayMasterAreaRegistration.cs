/*
 * Registers the PayMaster area with MVC routing. URLs shaped PayMaster/{controller}/{action}/{id}
 * reach this area's controllers, with the action defaulting to Index and the id optional.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.PayMaster
{
    public class PayMasterAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "PayMaster";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "PayMaster_default",
                "PayMaster/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
