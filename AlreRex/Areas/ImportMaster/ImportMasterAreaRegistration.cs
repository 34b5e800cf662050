/*
 * Registers the ImportMaster MVC area with a single default route,
 * ImportMaster/{controller}/{action}/{id}, where a missing action falls back to Index and id may
 * be omitted.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.ImportMaster
{
    public class ImportMasterAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ImportMaster";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ImportMaster_default",
                "ImportMaster/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
