/*
 * Registers the GeneralUtility MVC area with a single default route,
 * GeneralUtility/{controller}/{action}/{id}, where action falls back to Index and id may be left
 * out.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.GeneralUtility
{
    public class GeneralUtilityAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "GeneralUtility";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "GeneralUtility_default",
                "GeneralUtility/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
