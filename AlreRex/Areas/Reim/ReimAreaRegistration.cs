/*
 * Registers the Reim MVC area so that URLs under Reim/ reach its controllers.
 */
using System.Web.Mvc;

namespace AlreRex.Areas.Reim {
    public class ReimAreaRegistration : AreaRegistration { 
        public override string AreaName {
            get {
                return "Reim";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) {
            // The action defaults to Index and id may be omitted, so Reim/Home reaches Index; the
            // controller has no default.
            context.MapRoute(
                "Reim_default",
                "Reim/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
