/*
 * Serves two JSON endpoints for the salary file generator: one returns the extra filter condition
 * fields for the current report type, and the other returns the hidden-control list. Both allow
 * GET requests to receive JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using AlreRex.Areas.PaySalary.Models;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Mvc;
using DTOReadExcelRefFile = AlreRex.Areas.PaySalary.Models.ReadExcelReferenceFile;

namespace AlreRex.Areas.PaySalary.Controllers
{
    public partial class FileGeneratorController : Controller
    {
        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <returns></returns>
        public JsonResult GetFieldNameExtrFltrCond()
        {
            // The shared objPageFieldManager field is replaced on each call with a manager built
            // from the current user identity.
            objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<List<object>> Fields;
            Fields = objPageFieldManager.GetReportWriterExtraFilterCondFields(mReportType, "", false);
            // Only a result of exactly two lists is mapped to nc and lc, in that order. Any other
            // count, including zero, returns a JSON null body.
            if (Fields.Count == 2)
            {
                return Json(new { nc = Fields[0], lc = Fields[1] }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Gets the HDN controls.
        /// </summary>
        /// <returns></returns>
        public JsonResult GethdnCtrls()
        {
            // The success flag is always true here, whatever GethdnCtrlsList returns.
            return Json(new { success = true, hdnCtrls = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }
    }
}
