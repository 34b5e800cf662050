using System.Collections.Generic;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;

namespace AlreRex.Areas.PaySalary.Controllers
{
    /// <summary>
    /// The declarations the actions of FileGeneratorController use: the signed-in identity,
    /// the page field manager, the report type whose extra filter fields are read, and the hidden
    /// controls of the page.
    /// </summary>
    public partial class FileGeneratorController : Controller
    {
        SpineUserIdentity objSpineUserIdentity = null;
        PageFieldManager objPageFieldManager = null;
        string mReportType = "FileGenerator";

        public FileGeneratorController()
        {
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
            }
        }

        private List<PageField> GethdnCtrlsList()
        {
            return new PageFieldManager(objSpineUserIdentity).GetList("empinfo", false, false);
        }
    }
}
