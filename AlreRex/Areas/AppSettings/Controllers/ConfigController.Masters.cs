/*
 * Handles the application-setup pages for Masters, Company, Leave, Form16 and PasswordPolicy, plus
 * two JSON endpoints for mandatory page fields and login settings. Each page's GET action loads
 * its setup groups through GetSetup, and its POST action saves the posted list through
 * SaveAppSetup and then re-reads the groups, so the view always shows stored values. Masters adds
 * extra work around that save. It keeps the ShowForgotPasswordLink key in web.config in step with
 * the posted ShwFrgPaswdlnk value, where the setup list uses "1"/"0" and web.config uses "Y"/"N".
 * It also checks the employee code length against company alias lengths before saving.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpineEssData;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DaldeNix.BLL;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;

namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        /// <summary>
        /// Saves the Masters and EmpDefaultSetting groups and redisplays them; both branches
        /// rebuild the same view model, so the page is shown whether or not the save ran.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Masters(List<AppSetUp> lstAppSetUp)
        {
            var flag = true;
            List<Dictionary<string, AppSetUp>> lstsetup_Masters = new List<Dictionary<string, AppSetUp>>();
            // The two setup groups this page saves and reloads; their order fixes which dictionary
            // is index 0 in the view model.
            List<string> lstSetups = new List<string>() { appSetup_Masters, appSetup_EmpDefaultSetting };
            var data = Models.General.GetEssData(objSpineUserIdentity.UserKey);

            Configuration config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            var showForgotPasswordLink = config.AppSettings.Settings["ShowForgotPasswordLink"]?.Value;
            // Normalises the web.config value to the setup-list form: "Y" becomes "1", and
            // anything else, including a missing key, becomes "0".
            showForgotPasswordLink = showForgotPasswordLink == "Y" ? "1" : "0";
            // The view is flagged as a reviewer client for these two client IDs and for demo
            // accounts; no ESS data means false.
            if (data != null && (data.ClientID == 6555 || data.ClientID == 10409 || data.isDemo))
            {
                ViewBag.IsReviewerClient = true;
            }
            else
            {
                ViewBag.IsReviewerClient = false;
            }

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // Web.config is written only when the posted value differs from the normalised stored
            // value, which avoids a save on every post.
            if (lstAppSetUp.Where(x => x.SetupType == "ShwFrgPaswdlnk").FirstOrDefault().SetupValue != showForgotPasswordLink)
            {
                var showForgotPassword = lstAppSetUp.Where(x => x.SetupType == "ShwFrgPaswdlnk").FirstOrDefault().SetupValue;
                // Converts back to the web.config form: "1" becomes "Y" and any other value
                // becomes "N".
                showForgotPassword = showForgotPassword == "1" ? "Y" : "N";

                // Updates the key in place when it exists and otherwise adds it, so later reads
                // find it either way.
                if (config.AppSettings.Settings["ShowForgotPasswordLink"] != null)
                {
                    config.AppSettings.Settings["ShowForgotPasswordLink"].Value = showForgotPassword;
                }
                else
                {
                    config.AppSettings.Settings.Add("ShowForgotPasswordLink", showForgotPassword);
                }

                config.Save();

            }
            // The forgot-password flag lives only in web.config, so it is taken out before
            // SaveAppSetup stores the rest of the list.
            lstAppSetUp.RemoveAll(x => x.SetupType == "ShwFrgPaswdlnk");
            // The length check runs only when the prefix setting is "2".
            if (lstAppSetUp?.Where(x => x.SetupType == "EmpCodePrefixSett").Select(x => x.SetupValue == "2").Single() == true)
            {
                int _maxPrefixLength = 0;
                CompanyManager objCompanyManager = new CompanyManager(objSpineUserIdentity);
                var companyList = objCompanyManager.GetList();
                if (companyList != null)
                {
                    // Finds the longest company alias; for aliases "AB" and "XYZ" this gives 3.
                    _maxPrefixLength = companyList.Max(x => x.CompAlias.Length);
                }

                AppSetUp emplenth = lstAppSetUp?.Where(x => x.SetupType == "EmpCodeLength")?.FirstOrDefault();
                // Conversion.Val reads the leading number of the text. With a longest alias of 3,
                // a length of "3" gives 3 < 4, so the toast is shown and nothing is saved. A blank
                // length skips the check.
                if (!string.IsNullOrEmpty(emplenth.SetupValue) && Conversion.Val(emplenth.SetupValue) < (_maxPrefixLength + 1))
                {
                    this.AddToastMessage("Invalid selection", $"Length should be greater than {_maxPrefixLength} for Prefix Master Alias", ToastType.Error);
                    flag = false;
                }
            }

            // SaveAppSetup is not called when validation failed, because the && stops at a false
            // flag.
            if (flag && SaveAppSetup(lstAppSetUp, lstSetups))
            {

                lstsetup_Masters.Add(GetSetup(appSetup_Masters));
                lstsetup_Masters.Add(GetSetup(appSetup_EmpDefaultSetting));


                // Adds a built ShwFrgPaswdlnk entry to the first dictionary, because the entry was
                // removed from the saved list and GetSetup does not return it.
                string showPasswordLinkSetting = ConfigurationManager.AppSettings["ShowForgotPasswordLink"];
                if (!string.IsNullOrWhiteSpace(showPasswordLinkSetting))
                {
                    var showForgotPasswordLinkSetup = MapShwFrgPaswdlnk(showPasswordLinkSetting);
                    // The key has the form SetupType_DisplayValue, here "ShwFrgPaswdlnk_Masters".
                    // The Any check stops a duplicate-key exception if a group already holds it.
                    string ShwFrgPaswdlnkKey = string.Format("{0}_{1}", showForgotPasswordLinkSetup.SetupType, showForgotPasswordLinkSetup.DisplayValue);
                    if (!lstsetup_Masters.Any(a => a.ContainsKey(ShwFrgPaswdlnkKey)))
                    {
                        lstsetup_Masters[0].Add(ShwFrgPaswdlnkKey, showForgotPasswordLinkSetup);
                    }
                }


                FillDropdown_Master();
                // A missing ReviewerReq setup becomes "", which Val turns into 0 and then false.
                // "1" becomes true.
                ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
                // Reads the EmpCodeLength setup's description from the Masters dictionary, using
                // the same key form as the forgot-password entry.
                var empCodelength = lstsetup_Masters[0].Where(kv => kv.Key == "EmpCodeLength_Masters").Select(kv => kv.Value.SetupDesc).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(empCodelength))
                {
                    // regular expression pattern
                    Match match = Regex.Match(empCodelength, "max size\\s+(\\d+)");

                    // A description such as "... max size 12" gives 12. With no match the limit
                    // falls back to 10.
                    if (match.Success)
                    {
                        // Conversion the matched substring to an int.
                        ViewBag.maxEmpCodeLength = int.Parse(match.Groups[1].Value);
                    }
                    else
                    {
                        ViewBag.maxEmpCodeLength = 10;
                    }

                }
                else
                {
                    // A missing or blank description also falls back to a limit of 10.
                    ViewBag.maxEmpCodeLength = 10;
                }
                return View(lstsetup_Masters);
            }
            else
            {
                // Failure path: rebuilds the same view model so the page shows stored values along
                // with the toast.
                lstsetup_Masters.Add(GetSetup(appSetup_Masters));
                lstsetup_Masters.Add(GetSetup(appSetup_EmpDefaultSetting));


                string showPasswordLinkSetting = ConfigurationManager.AppSettings["ShowForgotPasswordLink"];
                if (!string.IsNullOrWhiteSpace(showPasswordLinkSetting))
                {
                    var showForgotPasswordLinkSetup = MapShwFrgPaswdlnk(showPasswordLinkSetting);
                    string ShwFrgPaswdlnkKey = string.Format("{0}_{1}", showForgotPasswordLinkSetup.SetupType, showForgotPasswordLinkSetup.DisplayValue);
                    if (!lstsetup_Masters.Any(a => a.ContainsKey(ShwFrgPaswdlnkKey)))
                    {
                        lstsetup_Masters[0].Add(ShwFrgPaswdlnkKey, showForgotPasswordLinkSetup);
                    }
                }

                FillDropdown_Master();
                ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
                var employeecodelength = lstsetup_Masters[0].Where(kv => kv.Key == "EmpCodeLength_Masters").Select(kv => kv.Value.SetupDesc).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(employeecodelength))
                {
                    // regular expression pattern
                    Match match = Regex.Match(employeecodelength, "max size\\s+(\\d+)");

                    if (match.Success)
                    {
                        // Conversion the matched substring to an int.
                        ViewBag.maxEmpCodeLength = int.Parse(match.Groups[1].Value);
                    }
                    else
                    {
                        ViewBag.maxEmpCodeLength = 10;
                    }

                }
                else
                {
                    ViewBag.maxEmpCodeLength = 10;
                }
                return View(lstsetup_Masters);
            }
        }

        /// <summary>
        /// Builds an in-memory AppSetUp for the forgot-password flag from the web.config value. "Y"
        /// maps to "1", any other non-blank value maps to "0", and a blank value uses the default
        /// "1". DisplayValue "Masters" places its key alongside the Masters entries.
        /// </summary>
        private AppSetUp MapShwFrgPaswdlnk(string shwFrgPaswdlnk)
        {

            AppSetUp setup = new AppSetUp()
            {
                SetupType = "ShwFrgPaswdlnk",
                DisplayValue = "Masters",
                DefaultValue = "1",
                SetupRemark = "Show Forgot Password link on login page.",
                SetupDesc = "If this setup is opted then it will show Forgot Password link on login page.",
                DisplayOrder = 0,
                IsActive = 1,
                ValueType = 1
            };
            if (!string.IsNullOrWhiteSpace(shwFrgPaswdlnk))
            {
                setup.SetupValue = shwFrgPaswdlnk == "Y" ? "1" : "0";
            }
            else
            {
                setup.SetupValue = "1";
            }
            return setup;
        }

        /// <summary>
        /// Returns JSON whose status is true when the manager reports no message; a non-empty
        /// message is returned with status false.
        /// </summary>
        [HttpPost]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult SetIsMandatory(List<PageField> lstPageFields)
        {
            string result = string.Empty;
            // A null or empty list calls nothing and reports success with an empty message.
            if (lstPageFields != null && lstPageFields.Count > 0)
            {

                var data = Models.General.GetEssData(objSpineUserIdentity.UserKey);
                // Assigns the controller's shared objAppSetUpManager field rather than a local.
                objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);

                // The multi-group flag is false when no ESS data is found for the user.
                result = objAppSetUpManager.SetIsMandatory(lstPageFields, data != null && data.MultiGroup);
            }
            if (string.IsNullOrEmpty(result))
            {
                return Json(new { status = true, message = result }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { status = false, message = result }, JsonRequestBehavior.AllowGet);
            }

        }
        /// <summary>
        /// Stores the value lowercased in the HideCompanyListFromLogin app setting, so "True" is
        /// stored as "true"; the JSON result is always true.
        /// </summary>
        [HttpPost]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult SaveLoginSettings(string hideCompanyList)
        {
            Areas.GeneralUtility.Controllers.CommonController.AddKeyInAppSettings("HideCompanyListFromLogin", hideCompanyList.ToLower());
            return Json(true);
        }

        #region Other
        [MenuAccessFilter(UserAction.View, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Company()
        {
            return View(GetSetup(appSetup_Company));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Company(List<AppSetUp> lstAppSetUp)
        {
            // The save result is not checked; the page always re-reads the group from storage.
            SaveAppSetup(lstAppSetUp, appSetup_Company);
            return View(GetSetup(appSetup_Company));
        }

        [MenuAccessFilter(UserAction.View, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Leave()
        {
            // Leave's dropdowns must be filled on both GET and POST, because the view uses them on
            // each render.
            FillDropDwon_Leave();
            return View(GetSetup(appSetup_Leave));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Leave(List<AppSetUp> lstAppSetUp)
        {
            SaveAppSetup(lstAppSetUp, appSetup_Leave);
            FillDropDwon_Leave();
            return View(GetSetup(appSetup_Leave));
        }

        [MenuAccessFilter(UserAction.View, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Form16()
        {
            FillDropDown_Form16();
            // Form16's page covers three groups: Form16, TaxProjection and TDSChallan.
            List<string> lstSetups = new List<string>() { appSetup_Form16, appSetup_TaxProjection, appSetup_TDSChallan };
            return View(GetSetup(lstSetups));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult Form16(List<AppSetUp> lstAppSetUp)
        {
            // Dropdowns are filled before the save, so they do not depend on its result.
            FillDropDown_Form16();
            List<string> lstSetups = new List<string>() { appSetup_Form16, appSetup_TaxProjection, appSetup_TDSChallan };
            SaveAppSetup(lstAppSetUp, lstSetups);
            return View(GetSetup(lstSetups));
        }

        [MenuAccessFilter(UserAction.View, (int)CheckMenuAccessFrom.OnActionExecuting)]
        public ActionResult PasswordPolicy()
        {
            // Read-only display of the PasswordPolicy group; no POST action for it appears here.
            return View(GetSetup(appSetup_PasswordPolicy));
        }
        #endregion
    }

}
