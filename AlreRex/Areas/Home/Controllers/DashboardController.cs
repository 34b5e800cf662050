using System.Collections.Generic;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BO;

namespace AlreRex.Areas.Home.Controllers
{
    /// <summary>
    /// The page after the sign-in: a link to each menu the user may open.
    /// </summary>
    public class DashboardController : Controller
    {
        public ActionResult Index()
        {
            if (Session[string.Format("SpineUserIdentity{0}", Session.SessionID)] == null)
            {
                return RedirectToAction("SessionExpire", "Login");
            }
            return View(Validate.Decrypt_Deserialize_Object<List<MenuInfo>>(Session["App_Mnu"]));
        }
    }
}
