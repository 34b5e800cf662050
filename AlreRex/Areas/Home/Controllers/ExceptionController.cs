using System.IO;
using System.Web.Mvc;

namespace AlreRex.Areas.Home.Controllers
{
    /// <summary>
    /// The pages the ExceptionLog filter sends a failed request to: a plain error page, and (for
    /// sign-in and upgrade errors) the day's exception log that ExceptionHandler writes under ErrorInfo.
    /// </summary>
    public class ExceptionController : Controller
    {
        public ActionResult Error(string filename)
        {
            ViewBag.FileName = filename;
            return View();
        }

        public static string ReadLog(string filename)
        {
            string path = System.Web.Hosting.HostingEnvironment.MapPath("~/ErrorInfo/" + Path.GetFileName(filename + ""));
            return path != null && System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : "";
        }
    }
}
