/*
 * Maps the Menu area's route, and LoginController's first-sign-in redirect reaches
 * Menu/Users/ChangePassword through it.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.Menu
{
    public class MenuAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Menu";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The action defaults to Index and id is optional, so Menu/Users is the same as
            // Menu/Users/Index.
            context.MapRoute(
                "Menu_default",
                "Menu/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
