/*
 * Serves the application-settings screens: each GET action loads one named group of setup rows
 * through GetSetup and renders it, and each POST stores the posted rows for the same group with
 * SaveAppSetup, then reads the group back and renders it. The constructor rebuilds the user
 * identity from an encrypted session entry, sets the page title and fills DicAppSetup through
 * GetAppSetup when it is empty. Every action uses objSpineUserIdentity, which is set only when the
 * session holds that entry. Some screens also need drop-down or ViewBag data, which is filled
 * before the view is returned.
 */
#region NameSpaces

using SylaTec;
using SylaTec.Properties;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using AlreRex.Models;
using System;
using System.Configuration;
using System.Web.Mvc;
using DraroTro.BO;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using SpineEssData;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;

#endregion NameSpaces

namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        #region Variables

        /// <summary>
        /// Decrypted from session in the constructor and passed to each manager created here, so
        /// managers work for the current user.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        AppSetUpManager objAppSetUpManager = null;
        EmployeeManager objEmployeeManager = null;
        BudgetManager objBudgetManager = null;
        string result = string.Empty;
        /// <summary>
        /// Section names that select which group of setup rows GetSetup returns and SaveAppSetup
        /// writes; a GET action and its POST use the same name.
        /// </summary>
        string appSetup_Reim = "Reim";
        string appSetup_Process = "Process";
        string appSetup_Reports = "Reports";
        string appSetup_Log = "Log";
        string appSetup_Loan = "Loan";
        string appSetup_Masters = "Masters";
        string appSetup_Company = "Company";
        string appSetup_Leave = "Leave";
        string appSetup_Budget = "Budget";
        string appSetup_Form16 = "Form16";
        string appSetup_TaxProjection = "TaxProjection";
        string appSetup_PasswordPolicy = "PasswordPolicy";
        string appSetup_TDSChallan = "TDSChallan";
        string appSetup_EmpDefaultSetting = "EmpDefaultSetting";
        string CompanySettingPath = "~/App_Data/";
        string appConfigFile = "~/App_Data/Configs/AppConfig.xml";
        #endregion Variables
        public ConfigController()
        {
            // The session key is "SpineUserIdentity" followed by the session id, so a session id
            // "abc" reads the entry "SpineUserIdentityabc".
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                ViewBag.Title = objUserPageManager.GetPageHeader("appsetup");
                // GetAppSetup runs only while DicAppSetup has no entries, so a filled dictionary
                // is not loaded again here.
                if (DicAppSetup.Count <= 0)
                {
                    GetAppSetup();
                }
            }
        }
        #region Web Methods
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Index()
        {
            return View();
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Reim()
        {
            return View(GetSetup(appSetup_Reim));
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Reim(List<AppSetUp> lstAppSetUp)
        {
            // Saving first and then calling GetSetup makes the redisplayed page show the values as
            // stored.
            SaveAppSetup(lstAppSetUp, appSetup_Reim);
            return View(GetSetup(appSetup_Reim));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Process()
        {
            FillDropDown_Process();
            return View(GetSetup(appSetup_Process));
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Process(List<AppSetUp> lstAppSetUp)
        {
            // The drop-downs are filled again on POST because the redisplayed view needs them too.
            FillDropDown_Process();
            SaveAppSetup(lstAppSetUp, appSetup_Process);
            return View(GetSetup(appSetup_Process));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Reports()
        {
            // The flag turns true when menu id 190 appears in the comma-separated AvoidMenuList.
            // Each item is trimmed, so "12, 190" matches.
            bool AvoidHDFCSetup = false;
            if (!string.IsNullOrWhiteSpace(objSpineUserIdentity.AvoidMenuList))
            {
                var avoidmenu = objSpineUserIdentity.AvoidMenuList.Split(',')?.ToList();
                if (avoidmenu != null && avoidmenu.Exists(x => x.Trim() == Convert.ToString(190)))
                {
                    AvoidHDFCSetup = true;
                }
            }
            ViewBag.AvoidHDFCSetup = AvoidHDFCSetup;
            return View(GetSetup(appSetup_Reports));
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Reports(List<AppSetUp> lstAppSetUp)
        {
            // Repeats the GET check so the view shown after saving gets the same flag.
            bool AvoidHDFCSetup = false;
            if (!string.IsNullOrWhiteSpace(objSpineUserIdentity.AvoidMenuList))
            {
                var avoidmenu = objSpineUserIdentity.AvoidMenuList.Split(',')?.ToList();
                if (avoidmenu != null && avoidmenu.Exists(x => x.Trim() == Convert.ToString(190)))
                {
                    AvoidHDFCSetup = true;
                }
            }
            ViewBag.AvoidHDFCSetup = AvoidHDFCSetup;
            SaveAppSetup(lstAppSetUp, appSetup_Reports);
            return View(GetSetup(appSetup_Reports));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Log()
        {
            return View(GetSetup(appSetup_Log));
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Log(List<AppSetUp> lstAppSetUp)
        {
            SaveAppSetup(lstAppSetUp, appSetup_Log);
            return View(GetSetup(appSetup_Log));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Loan()
        {
            return View(GetSetup(appSetup_Loan));
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Loan(List<AppSetUp> lstAppSetUp)
        {
            SaveAppSetup(lstAppSetUp, appSetup_Loan);
            return View(GetSetup(appSetup_Loan));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Utility()
        {
            FillDropDown_Utility();
            return View();
        }
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Utility(string Module)
        {
            FillDropDown_Utility();
            objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // Module must be a key of DictionaryModule(), or the indexer throws
            // KeyNotFoundException; the Value of that entry's first item is passed along with
            // Module.
            objAppSetUpManager.RemoveExtraSpace(Module, DictionaryModule()[Module].FirstOrDefault().Value);

            UserLog objUserLog = new UserLog();
            objUserLog.ActionId = 2;
            objUserLog.ModuleId = "Utility Settings";
            // For Module "Leave" the remark reads "Utility Settings for Leave updated".
            objUserLog.Remarks = string.Format("{0} for {1} updated", objUserLog.ModuleId, Module);
            AddLog(objUserLog);

            this.AddToastMessage("Success", Resources.AppSettingsSave, ToastType.Info);
            return View();
        }
        /// <summary>
        /// Access here is checked against menu 152 rather than menu 1.
        /// </summary>
        [MenuAccessFilter(UserAction.View, 152)]
        public ActionResult Budget()
        {
            FillDropDown_Process();
            GetActiveBudgetVariables();
            return View(GetSetup(appSetup_Budget));
        }
        [MenuAccessFilter(UserAction.Add, 152)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Budget(List<AppSetUp> lstAppSetUp, string col_code)
        {

            objBudgetManager = new BudgetManager(objSpineUserIdentity);

            bool isExist = false;
            bool isSalaryProcessExist = false;
            bool isNonSalaryExist = false;
            bool IsEnabled = false;

            // Only a BudgExpenditure row whose value is "1" enables the extra checks; when
            // lstAppSetUp is null the whole chain is null, so IsEnabled stays false.
            if (lstAppSetUp?.Where(x => x.SetupType == "BudgExpenditure")?.FirstOrDefault().SetupValue == "1")
            {
                IsEnabled = true;
            }

            // All three checks run before any warning is chosen, so their results are ready for
            // the branch below.
            isExist = objBudgetManager.IsBudgetMasterExist();
            isSalaryProcessExist = objBudgetManager.IsSalaryProcessExists();
            isNonSalaryExist = objBudgetManager.IsNonSalaryExists(col_code);
            FillDropDown_Process();
            GetActiveBudgetVariables();
            // At most one warning is shown, in this order of priority: an existing budget master
            // first, then salary-process and non-salary problems, the last two only when
            // expenditure is enabled. None of the warnings stops the save that follows.
            if (isExist)
            {
                this.AddToastMessage("Warning", "To make any changes in setting you have to reinitialise the budget", ToastType.Warning);
            }
            else if (isSalaryProcessExist & IsEnabled)
            {
                this.AddToastMessage("Warning", "Active employees salary structure must be defined", ToastType.Warning);
            }
            else if (isNonSalaryExist & IsEnabled)
            {
                this.AddToastMessage("Warning", "Active employees must have salary amount in selected variable", ToastType.Warning);
            }

            SaveAppSetup(lstAppSetUp, appSetup_Budget);
            // Renders the budget base view from the PayMaster area instead of a view named after
            // this action.
            return View("~/Areas/PayMaster/Views/BudgetMaster/BudgetBase.cshtml", GetSetup(appSetup_Budget));
        }
        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Masters()
        {

            // The ESS data is looked up by the user's key and may be null, which the client check
            // below allows for.
            SpineEssData.SpineEssData spineEssData = General.GetEssData(objSpineUserIdentity.UserKey);
            // The view gets a list of two dictionaries: index 0 holds the Masters settings and
            // index 1 the employee default settings.
            List<Dictionary<string, AppSetUp>> list = new List<Dictionary<string, AppSetUp>>();
            list.Add(GetSetup(appSetup_Masters));
            list.Add(GetSetup(appSetup_EmpDefaultSetting));
            FillDropdown_Master();
            AppSetUpManager appsetupmanager = new AppSetUpManager(objSpineUserIdentity);

            // Conversion.Val reads the leading number of the text: "1" gives 1 and so true, while
            // a missing item gives "" and so 0, false.
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appsetupmanager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

            // Reviewer options are shown only for these two client ids or a demo data set; a refused
            // licence (null) licenses none of them.
            if (spineEssData != null && (spineEssData.ClientID == 6555 || spineEssData.ClientID == 10409 || spineEssData.isDemo))
            {
                ViewBag.IsReviewerClient = true;
            }
            else
            {
                ViewBag.IsReviewerClient = false;
            }
            string ShwFrgPaswdlnk = ConfigurationManager.AppSettings["ShowForgotPasswordLink"];
            AppSetUp ShwFrgPaswdlnkDisplayValue = MapShwFrgPaswdlnk(ShwFrgPaswdlnk);
            // The key is SetupType and DisplayValue joined by "_", the form the setup dictionaries
            // use for their keys.
            string ShwFrgPaswdlnkKey = string.Format("{0}_{1}", ShwFrgPaswdlnkDisplayValue.SetupType, ShwFrgPaswdlnkDisplayValue.DisplayValue);
            // The row is added only when neither dictionary already has its key, because
            // Dictionary.Add throws on a duplicate key.
            if (!list.Any(a => a.ContainsKey(ShwFrgPaswdlnkKey)))
            {
                list[0].Add(ShwFrgPaswdlnkKey, ShwFrgPaswdlnkDisplayValue);
            }

            // The maximum employee-code length is read from the description of the
            // "EmpCodeLength_Masters" row rather than from its value.
            var dr = list[0].Where(kv => kv.Key == "EmpCodeLength_Masters")?.Select(kv => kv.Value.SetupDesc).FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(dr))
            {
                // Takes the digits after "max size" and whitespace, so a description ending in
                // "max size 15" gives 15. When the text has no such match, or the row is missing,
                // the limit falls back to 10.
                Match m = Regex.Match(dr, @"max size\s+(\d+)");
                if (m.Success)
                {
                    ViewBag.maxEmpCodeLength = int.Parse(m.Groups[1].Value);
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
            return View(list);
        }
        #endregion WebMethods
    }
}
