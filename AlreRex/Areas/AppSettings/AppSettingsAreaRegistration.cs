/*
 * Maps the one route of the AppSettings area, so its controllers answer under the AppSettings/
 * prefix.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.AppSettings
{
    public class AppSettingsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AppSettings";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // E.g. AppSettings/Items/Edit/5 runs Edit with id 5, and AppSettings/Items runs Index
            // with no id.
            context.MapRoute(
                "AppSettings_default",
                "AppSettings/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
