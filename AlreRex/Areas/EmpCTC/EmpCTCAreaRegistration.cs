/*
 * Maps the single route of the EmpCTC area, so its controllers answer under the EmpCTC/ prefix.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.EmpCTC
{
    public class EmpCTCAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "EmpCTC";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The controller segment has no default, so a bare EmpCTC/ address does not match this
            // route.
            context.MapRoute(
                "EmpCTC_default",
                "EmpCTC/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
