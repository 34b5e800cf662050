using System.Web.Mvc;

namespace AlreRex.Areas.TaxManager
{
    public class TaxManagerAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "TaxManager";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Serves TaxManager/{controller}/{action}/{id}; without an action Index runs, and id
            // may be left out.
            context.MapRoute(
                "TaxManager_default",
                "TaxManager/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
