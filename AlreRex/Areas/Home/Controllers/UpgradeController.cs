/*
 * Serves the upgrade pages. The GET actions check whether the application is already upgraded and
 * either redirect to the dashboard with a toast or show an upgrade or contact view. The POST
 * action runs DataUpgradeManager.UpgradeDatabase and answers with JSON holding Isupgraded and Msg.
 * Each controller instance rebuilds the user identity from session and passes it to every manager
 * it creates. CommonFunctions.IsUpgradeStarted is shared across requests, so while an upgrade runs
 * the GET shows InProgress and a second POST backs off.
 */
using FarPoint.Web.Spread.Charting;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DaldeNix.BLL;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;



namespace AlreRex.Areas.Home.Controllers
{
    public class UpgradeController : Controller
    {
        /// <summary>
        /// Stays null when the session holds no identity for this session id, and the managers
        /// below then receive null.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        private static readonly object upgradeLock = new object();

        public UpgradeController()
        {
            // Reads through HttpContext.Current because the controller's own Session property has
            // no context yet while the constructor runs; the key joins the fixed prefix with the
            // session id.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
            }
        }
        public ActionResult Index()
        {
            bool IsalreadyUpgraded = false;
            DataUpgradeManager dataManager = new DataUpgradeManager(objSpineUserIdentity);
            // A true result counts as already upgraded, so the session flag is dropped and the
            // user is redirected with a success toast.
            IsalreadyUpgraded = dataManager.ValidateUpgradeNo(objSpineUserIdentity);
            if (!IsalreadyUpgraded)
            {
                Session["IsAllowUpgrade"] = IsalreadyUpgraded;
				if (CommonFunctions.IsUpgradeStarted)
				{
					return View("InProgress");
				}
				else
				{
					return View();
				}
            }
            else
            {
                Session.Remove("IsAllowUpgrade");
                this.AddToastMessage("Success", string.Format("Application already upgraded to version {0}", SpinePayFilters.UpgradedNo), ToastType.Success);
                return RedirectToAction("Index", "Dashboard", new { id = "Dashboard" });
            }
        }
        [ValidateAntiForgeryToken()]
        [HttpPost()]
        public ActionResult Index(int? id)
        {
            bool IsUpgraded = true;
            bool isSuccess = false;
            string msg = string.Empty;
            // When upgrading is not allowed, the response carries Isupgraded false and the
            // resource message, and no upgrade runs.
            if (!GeneralUtility.Controllers.CommonController.AllowUpgrade())
            {
                msg = SylaTec.Properties.Resources.AllowUpgradeMsg;
                IsUpgraded = false;
            }
            else
            {
                // The flag is set before the upgrade and cleared after it, even if
                // UpgradeDatabase throws.
                lock (upgradeLock)
                {
                    // Checking and setting the flag inside the lock makes this one step, so of two
                    // concurrent posts only one starts the upgrade and the other gets the
                    // allow-upgrade message.
                    if (CommonFunctions.IsUpgradeStarted)
                    {
                        return Json(new { Isupgraded = false, Msg = SylaTec.Properties.Resources.AllowUpgradeMsg }, JsonRequestBehavior.AllowGet);
                    }
                    CommonFunctions.IsUpgradeStarted = true;
                }
                IsUpgraded = true;
                try
                {
                    var objSpineEssData = GeneralUtility.Controllers.CommonController.ReturnEssData();
                    DataUpgradeManager dataManager = new DataUpgradeManager(objSpineUserIdentity);
                    isSuccess = dataManager.UpgradeDatabase(User.Identity.Name, objSpineEssData, ref msg);
                }
                finally
                {
                    CommonFunctions.IsUpgradeStarted = false;
                }
            }
            return Json(new { Isupgraded = IsUpgraded, Msg = msg }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ContactAdmin()
        {
            bool IsalreadyUpgraded = false;
            CompanyManager objCompanyManager = new CompanyManager(objSpineUserIdentity);
            // The default company is the one with IsDefault equal to 1; a null list or no match
            // leaves objComp null, which counts as not upgraded.
            Company objComp = objCompanyManager.GetCompanyAllDataList()?.Where(x => x.IsDefault == 1)?.FirstOrDefault();
            Session.Remove("IsAllowUpgrade");
            if (objComp != null)
            {
                if (objComp.PayNxNo == SpinePayFilters.UpgradedNo)
                {
                    IsalreadyUpgraded = true;
                }
            }

            if (!IsalreadyUpgraded)
            {
                ViewBag.IsAllowUpgrade = GeneralUtility.Controllers.CommonController.AllowUpgrade();
                System.Web.HttpContext.Current.Session["IsAllowUpgrade"] = ViewBag.IsAllowUpgrade;
                return View();
            }
            else
            {
                this.AddToastMessage("Success", string.Format("Application already upgraded to version {0}", SpinePayFilters.UpgradedNo),
                    ToastType.Success);
                return RedirectToAction("Index", "Dashboard", new { id = "Dashboard" });
            }
        }

        /// <summary>
        /// Allows an upgrade until the expiry date plus the extension days plus 15 more days; a
        /// failed ValidateWebPay or an expiry not in three parts returns false.
        /// </summary>
        private bool AllowUpgrade()
        {
            bool IsAllowUpgrade = false;
            //Get expiry date
            SpineEssData.SpineEssData objSpineEssData = new SpineEssData.SpineEssData();
            if (objSpineEssData.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                // ExpDate is read as day/month/year; non-numeric parts or an impossible date make
                // Convert or the DateTime constructor throw.
                string[] expDate = objSpineEssData.ExpDate.Split('/');
                if (expDate.Length == 3)
                {
                    DateTime AmcDate = new DateTime(Convert.ToInt32(expDate[2]), Convert.ToInt32(expDate[1]), Convert.ToInt32(expDate[0])).AddDays(Microsoft.VisualBasic.Conversion.Val(string.Concat(objSpineEssData.AmcExtentionDays)));
                    // Example: an expiry on day 1 with 4 extension days puts AmcDate on day 5 and
                    // this cutoff on day 20, and upgrades stay allowed through day 20.
                    DateTime AmcDateBefore15Days = AmcDate.AddDays(15);
                    if (AmcDateBefore15Days < System.DateTime.Now.Date)
                    {
                        IsAllowUpgrade = false;
                    }
                    else
                    {
                        IsAllowUpgrade = true;
                    }
                }
                else
                {
                    IsAllowUpgrade = false;
                }


            }
            return IsAllowUpgrade;
        }


    }
}
