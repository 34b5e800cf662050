/*
 * Registers the PaySalary area with MVC routing. URLs shaped PaySalary/{controller}/{action}/{id}
 * reach this area's controllers, with the action defaulting to Index and the id optional.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.PaySalary
{
    public class PaySalaryAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "PaySalary";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "PaySalary_default",
                "PaySalary/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
