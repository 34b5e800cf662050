/*
 * Runs the flat-rate TDS transfer into the last month for an April-to-chosen-month range by
 * delegating to TaxProjectionManager. Any error text the manager appends is written to a
 * timestamped file under the tax projection folder. The outcome is returned as JSON, and the file
 * name is included only when that error text is non-blank.
 */
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BO;
using DaldeNix.BLL.Tax;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace AlreRex.Areas.TaxManager.Controllers
{
    public partial class TaxProjectorController : Controller
    {
        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit }, 82)]
        public ActionResult TransferTDSinLastMonth_Flat20Per(StandardFilters objStandardFilters, int FromYear, int ToMonth, int ToYear,bool ShowTaxableEmp)
        {
            var status = false;
            var successMessage = string.Empty;
            var errorMessage = string.Empty;
            var unexpectedError = string.Empty;
            // This is a bare file name; it is joined to the mapped directory when the file is
            // written.
            var errorLogPath = "ErrorLog_TaxProjector_" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";

            // The start month is fixed at April of FromYear, so FromYear 2023 with ToMonth 3 and
            // ToYear 2024 spans April 2023 to March 2024.
            int fromMonthYear = SylaTec.CommonFunctions.MonthYear(FromYear, 4);//default from month April
            int toMonthYear = SylaTec.CommonFunctions.MonthYear(ToYear, ToMonth);
            
            this.objTaxProjectionManager = new TaxProjectionManager(this.objSpineUserIdentity);
            StringBuilder errorLog = new StringBuilder();            
            // The manager reports its outcome through the ref messages and by appending to
            // errorLog.
            status = this.objTaxProjectionManager.TransferTDSinLastMonth_Flat20Per(objStandardFilters, fromMonthYear, toMonthYear, ShowTaxableEmp, ref successMessage, ref errorMessage, ref errorLog);
            if (!string.IsNullOrWhiteSpace(errorLog.ToString()))
            {
                string dir = CommonController.GetServerMapPath(taxProjectionGenratePath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // Removes any file of the same name before writing the new log.
                if (System.IO.File.Exists(dir + errorLogPath))
                    System.IO.File.Delete(dir + errorLogPath);
                if (errorLog.Length > 0)
                {
                    using (StreamWriter objStreamWrite = new StreamWriter(dir + errorLogPath))
                    {
                        objStreamWrite.Write(errorLog.ToString());
                    }
                }
            }

            // errorLogPath is empty when nothing was logged, so the client can tell whether a log
            // file exists.
            return Json(new
            {
                status = status,
                successMessage = successMessage,
                errorMessage = errorMessage,
                errorLogPath = !string.IsNullOrWhiteSpace(errorLog.ToString()) ? errorLogPath : "",
                errorDocPath = taxProjectionGenratePath,
                unexpectedError = unexpectedError,

            });
        }
    }
}
