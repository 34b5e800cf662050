/*
 * Builds the leave round-off dropdown and tests posted SMTP settings by sending a trial mail.
 * FillDropDwon_Leave reads the stored LeaveRoundOff setup value and puts options 0, 1 and 2 into
 * ViewBag, marking the stored one as selected. CheckSMTP checks the sender address, then mails
 * that address from itself and returns JSON with a success flag and any validation message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Web.Routing;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using System.Threading.Tasks;
using AlreRex.Models;

namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        void FillDropDwon_Leave()
        {
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // The null-conditional yields null when the setup item is missing, so no option is
            // then selected.
            string LeaveRoundOff = objAppSetUpManager.GetItem(appSetup_Leave, "LeaveRoundOff")?.SetupValue;
            List<SelectListItem> LeaveRoundOffList = new List<SelectListItem>();
            LeaveRoundOffList.Add(new SelectListItem { Text = "0", Value = "0" });
            LeaveRoundOffList.Add(new SelectListItem { Text = "1", Value = "1" });
            LeaveRoundOffList.Add(new SelectListItem { Text = "2", Value = "2" });
            // A stored "1" selects the second option; a value such as "3" matches nothing and
            // leaves every option unselected.
            if (!string.IsNullOrEmpty(LeaveRoundOff) && LeaveRoundOffList.Any(x => x.Value == LeaveRoundOff))
                LeaveRoundOffList.Where(x => x.Value == LeaveRoundOff).First().Selected = true;
            ViewBag.LeaveRoundOff = LeaveRoundOffList;
        }

        public static Dictionary<string, string> DicAppSetup = new Dictionary<string, string>();


        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> CheckSMTP(SpinePayCommon.BO.Helpers.SMTPSettings objSMTPSettings)
        {
            bool IsValidate = false;
            string Val = string.Empty;

            // Val receives the validation message by reference; the email-pattern argument is
            // false only when ValidateEmailPatter returns "Y".
            if (SylaTec.Validate.InputString(objSMTPSettings.FromAddress, ref Val, true, false, false, 0, AlreRex.Models.General.ValidateEmailPatter() == "Y" ? false : true, false, false))
            {
                try
                {
                    SylaTec.SpineEmail oSpineEmail = new SylaTec.SpineEmail(objSMTPSettings.Host, objSMTPSettings.Port, objSMTPSettings.UserName, objSMTPSettings.Password, objSMTPSettings.EnableSsl);
                    IsValidate = await oSpineEmail.SendEmail(objSMTPSettings.FromAddress, objSMTPSettings.FromAddress, "Test Mail", "This is a test mail.", true);
                    oSpineEmail = null;
                }
                catch (Exception ex)
                {
                    // Any send failure is reported only as false, and Val stays empty.
                    IsValidate = false;
                }
            }
            else
                Val = string.Format("UserName {0}", Val);
            // On failed validation Val carries the "UserName " prefix.
            return Json(new { IsValidate, Val }, JsonRequestBehavior.AllowGet);
        }
    }
}
