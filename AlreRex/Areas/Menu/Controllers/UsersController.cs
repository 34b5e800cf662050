/*
 * Handles user-account maintenance: listing, adding, editing and deleting users, a self-service
 * password change, and a few JSON lookups. The constructor restores the signed-in identity from
 * session, and each action builds its own UserSpineManager, PageFieldManager or AppSetUpManager
 * from that identity. Add and Edit posts run ValidateSMTP and then SaveData, which nulls fields
 * marked inactive in the page-field list, saves, and raises toast messages. Edit's GET stores the
 * loaded user in TempData, and Edit's post reads it back to compare the employee mapping. The
 * configured super user account is guarded against being added, deleted, or edited by another
 * user.
 */
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SpinePayCommon.BO.ListView;
using DraroTro.BO;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Configuration;
using System.Net.Configuration;
using System.Web.Configuration;

namespace AlreRex.Areas.Menu.Controllers
{
    /// <summary>
    /// MVC creates a controller per request, so these fields hold per-request state, and each
    /// action assigns the managers it needs instead of reusing earlier ones.
    /// </summary>
    public class UsersController : Controller
    {
        #region Private variables

        UserSpine objUserSpine = null;
        UserSpineManager objUserSpineManager = null;
        SpineUserIdentity objSpineUserIdentity = null;

        PageFieldManager objPageFieldManager = null;
        System.Text.StringBuilder sb = null;
        AppSetUpManager objAppSetUpManager = null;

        /// <summary>
        /// Copied from SpinePayFilters when the controller is constructed; the ID and name together
        /// identify the super user account that the add, edit and delete guards compare against.
        /// </summary>
        int UserID = SpinePayFilters.UserID;
        string superUserName = SpinePayFilters.superUserName;
        string superPassword = SpinePayFilters.superPassword;
        /// <summary>
        /// Passwords that ChangePassword refuses for the super user only, compared
        /// case-insensitively.
        /// </summary>
        List<string> lstSuperRestrictedPass = SpinePayFilters.lstSuperRestrictedPass;

        List<PageField> lstPageField = null;
        #endregion

        public UsersController()
        {
            // The session key is "SpineUserIdentity" followed by the session ID, so a session
            // "abc" reads key "SpineUserIdentityabc"; when it is absent the identity stays null
            // and neither the module name nor the title is set.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);

                UserPageManager upm = new UserPageManager(objSpineUserIdentity);
                // MODULENAME is assigned on the type, so the header text read for "UA_UserMaster"
                // is shared by every instance, not just this request.
                UserSpineManager.MODULENAME = upm.GetPageHeader("UA_UserMaster");

                // The title combines the module name with the current route's action name, so it
                // differs between List, Add and Edit.
                ViewBag.Title = General.SetTitle(UserSpineManager.MODULENAME, System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action"));

            }

        }

        #region Public Methods

        /// <summary>
        /// Returns the "UA_UserMaster" page-field list as JSON, allowed over GET.
        /// </summary>
        public JsonResult GethdnCtrls()
        {
            return Json(new { success = true, response = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }

        [MenuAccessFilter(UserAction.Add, 6)]
        public ActionResult Add()
        {
            objUserSpineManager = new UserSpineManager(objSpineUserIdentity);

            // Without data for the user's key the form is not shown at all; the user is sent back
            // to List with an error toast.
            SpineEssData.SpineEssData objEssData = General.GetEssData(objSpineUserIdentity.UserKey);

            if (objEssData == null)
            {
                this.AddToastMessage("Error", "Validate to failed your key. Your application may not function properly", ToastType.Error);
                return RedirectToAction("List");
            }
            objUserSpine = new UserSpine();

            // Seeds TempData with a blank user; the Edit post reads this slot, the Add post does
            // not.
            TempData["Users"] = objUserSpine;

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // Val takes the leading number of the setup value, and a missing item yields "" and so
            // 0; Convert.ToBoolean then maps 0 to false and any nonzero value, such as "1", to
            // true.
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            return View(objUserSpine);
        }

        [MenuAccessFilter(UserAction.Add, 6)]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult Add(UserSpine obj)
        {
            string errMsg = "";
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

            // Both the posted ID and the posted name must differ from the super user's; a match on
            // either one blocks the add.
            if (UserID != obj.UserId && superUserName != obj.UserName)
            {
                if (ValidateSMTP(obj, ref errMsg))
                {
                    if (SaveData(obj, ref errMsg))
                    {
                        return RedirectToAction("List");

                    }
                    else
                    {
                        // The ID goes back to 0 before redisplay, and the selected employee is
                        // copied into the single-selection model so the picker keeps its choice.
                        obj.UserId = 0;
                        obj.objSingleSelection.Sngl_EmployeeID = obj.Sngl_EmployeeID.ToString();
                        return View(obj);
                    }
                }
                else
                {
                    this.AddToastMessage("Error", errMsg, ToastType.Error);
                    return View("Add", obj);
                }
            }
            else
            {
                this.AddToastMessage("Error", "Can not add Super user.", ToastType.Error);
                return View("Add", obj);
            }
        }

        [MenuAccessFilter(UserAction.Edit, 6)]
        public ActionResult Edit(int UserId, string UserName)
        {
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

            // The edit is refused only when all three hold: the ID is the super user's, the stored
            // name is the super user name, and the signed-in user is someone else. The super user
            // can therefore still edit its own account.
            if (UserID == UserId && superUserName == GetDetails(UserId)?.UserName && UserID != objSpineUserIdentity.UserId)
            {
                this.AddToastMessage("Error", "Can not change Super user.", ToastType.Error);
                return View("List", GetList());
            }
            else
            {
                objUserSpine = GetDetails(UserId);
                // The form shows no password: left empty, the post keeps the stored one.
                objUserSpine.UserPass = string.Empty;
                // Pre-fills the employee picker from the stored mapping.
                objUserSpine.objSingleSelection.Sngl_EmployeeID = objUserSpine.UserMapId.ToString();
                // Keeps the loaded record so the Edit post can compare the previously mapped
                // employee with the posted one.
                TempData["Users"] = objUserSpine;
                return View("Add", objUserSpine);
            }
        }

        [MenuAccessFilter(UserAction.Edit, 6)]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult Edit(UserSpine obj)
        {
            string errMsg = "";
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            
            // For the super user account, the posted name, password and pass lock are replaced
            // with the stored values. The stored password is decrypted back to plain text, the
            // same form a typed password has.
            if (obj.UserId == SpinePayFilters.UserID)
            {
                UserSpine data = GetDetails(obj.UserId);
                obj.UserName = data.UserName;
                obj.UserPass = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), data.UserPass);
                obj.objUserPassPolicy.PassLock = data.objUserPassPolicy.PassLock;
            }
            else if (string.IsNullOrEmpty(obj.UserPass))
            {
                // Pairs with the GET clearing the password: an empty post reuses the stored
                // password, decrypted.
                obj.UserPass = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), GetDetails(obj.UserId)?.UserPass);
            }

            // Reads the record stored by the Edit GET; TempData is marked for removal once read,
            // which is why the error path below stores it again.
            UserSpine objempMapId = TempData["Users"] as UserSpine;   
            // Changing the mapped employee is blocked while CheckEmpPresenInMaker reports a count
            // above 0 for this user; e.g. stored mapping 12, posted 15 and count 2 gives the
            // error, while an unchanged mapping skips the check.
            if ((objempMapId.UserMapId != obj.Sngl_EmployeeID) && (CheckEmpPresenInMaker(Convert.ToInt32(obj.UserId)) > 0))
            {                
                errMsg = "'Employees created but not submitted by currently mapped user in Emp By Maker.'";
                obj.objSingleSelection.Sngl_EmployeeID = obj.Sngl_EmployeeID.ToString();
                this.AddToastMessage("Error", errMsg, ToastType.Error);

                // Puts the original record back so a corrected resubmission can still compare
                // against the stored mapping.
                TempData["Users"] = objempMapId;
                return View("Add", obj);
            }
            else if (ValidateSMTP(obj, ref errMsg))
            {
                if (SaveData(obj, ref errMsg))
                {
                    return RedirectToAction("List");
                }
                else
                {
                    // SaveData has already raised its toast; only the picker value is restored
                    // before redisplay.
                    obj.objSingleSelection.Sngl_EmployeeID = obj.Sngl_EmployeeID.ToString();
                    return View("Add", obj);
                }
            }
            else
            {
                this.AddToastMessage("Error", errMsg, ToastType.Error);
                return View("Add", obj);
            }                       
        }

        [MenuAccessFilter(UserAction.Delete, 6)]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult Delete(List<UserSpine> UserList)
        {
            string strDeleteResult = String.Empty;
            List<string> lstDeleteResult = new List<string>();

            objUserSpineManager = new UserSpineManager(objSpineUserIdentity);

            // Each selected user is handled separately: the super user row gets a refusal message,
            // and every other row gets whatever the manager's Delete returns. LogDeleteMsg
            // collects the messages and ToastDeleteMsg turns them into toasts once the loop ends.
            foreach (UserSpine item in UserList)
            {
                if (UserID == item.UserId && superUserName == GetDetails(item.UserId)?.UserName)
                {
                    strDeleteResult = "Can not delete Super user.";
                }
                else
                {
                    // A null result becomes an empty string before trimming.
                    strDeleteResult = Convert.ToString(objUserSpineManager.Delete(item) ?? "").Trim();
                }
                CommonController.LogDeleteMsg(strDeleteResult, lstDeleteResult);
            }
            CommonController.ToastDeleteMsg(lstDeleteResult, this);
            return Json(JsonRequestBehavior.AllowGet);
        }

        [MenuAccessFilter(UserAction.View, 6)]
        public ActionResult List()
        {
            return View(GetList());
        }

        /// <summary>
        /// Pre-fills only the signed-in user's name; the form supplies the passwords.
        /// </summary>
        public ActionResult ChangePassword()
        {
            return View(new UserSpine() { UserName = objSpineUserIdentity.UserName });
        }

        [HttpPost]
        public ActionResult ChangePassword(UserSpine obj)
        {
            string errState = "";
            string errMsg = "";
            string msg = "";
            string AleartMsg = "";

            // The name and both passwords arrive AES-encrypted, with obj.SD passed as the second
            // argument, and are decrypted before any lookup or comparison.
            obj.UserName = SylaTec.AESEncrytDecry.DecryptStringAES(obj.UserName, obj.SD);
            obj.UserPass = SylaTec.AESEncrytDecry.DecryptStringAES(obj.UserPass, obj.SD);
            obj.OldUserPass = SylaTec.AESEncrytDecry.DecryptStringAES(obj.OldUserPass, obj.SD);

            UserSpineManager objUserSpineManager = new UserSpineManager(objSpineUserIdentity);

            // An unknown name skips every branch, so the JSON returns empty strings in all message
            // fields.
            UserSpine objUser = objUserSpineManager.GetItem(obj.UserName);
            if (objUser != null)
            {
                // The stored password is decrypted and compared with the typed one using ordinal,
                // case-sensitive string equality.
                string oldPass = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objUser.UserPass);
                if (obj.OldUserPass == oldPass)
                {
                    if (obj.OldUserPass != obj.UserPass)
                    {
                        // The weak-password list applies only to the super user and ignores case;
                        // a list entry "abc" blocks a new password "ABC".
                        if (obj.UserName == superUserName && lstSuperRestrictedPass.Exists(a => a.ToLower() == obj.UserPass.ToLower()))
                        {
                            errState = "Sorry";
                            errMsg = "You cannot keep the new password as this (Weak password).";
                        }
                        else
                        {
                            objUser.UserPass = obj.UserPass;
                            objUser.OldUserPass = obj.OldUserPass;
                            // This flag makes SaveData skip its toasts and return any failure text
                            // through errMsg, because this action reports its result as JSON.
                            objUser.isChangePassword = true;
                            if (SaveData(objUser, ref errMsg))
                            {
                                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                                List<AppSetUp> lstAppSetUp = objAppSetUpManager.GetList("PasswordPolicy", false);
                                if (lstAppSetUp != null)
                                {
                                    // A SetPassPolicies value above 0 turns on expiry handling;
                                    // otherwise the plain success message is returned.
                                    int set = Convert.ToInt32(AppSetUpManager.GetSetupValue(lstAppSetUp, "SetPassPolicies"));
                                    if (set > 0)
                                    {
                                        int days = Convert.ToInt32(objAppSetUpManager.GetItem("PasswordPolicy", "PassExpiryDays").SetupValue);

                                        UserPassPolicyManager objUserPassPolicyManager = new UserPassPolicyManager(objSpineUserIdentity);

                                        UserPassPolicy objUser_PassPolicy = objUserPassPolicyManager.GetItem(objUser.UserId);

                                        int firstChange = Convert.ToInt32(objAppSetUpManager.GetItem("PasswordPolicy", "FirstLogChangePass").SetupValue);
                                        if (firstChange > 0)
                                        {
                                            // The first-login flag is cleared only when
                                            // FirstLogChangePass is above 0 and the session marker
                                            // exists; removing the marker makes this happen once.
                                            if (Session["ChngPassFirstTime"] != null)
                                            {
                                                objUser_PassPolicy.FirstLogFlag = "N";
                                                Session.Remove("ChngPassFirstTime");
                                            }
                                        }


                                        // An expiry of 0 days means 100 years from now; 90 means
                                        // now plus 90 days.
                                        objUser_PassPolicy.ExpDate = days == 0 ? DateTime.Now.AddYears(100) : DateTime.Now.AddDays(days);
                                        string saveMsg = objUserPassPolicyManager.Save(objUser_PassPolicy);
                                        // A non-empty string from Save is treated as the error
                                        // text.
                                        if (saveMsg != string.Empty)
                                        {
                                            errState = "Sorry";
                                            errMsg = saveMsg;
                                        }
                                        else
                                        {
                                            // The expiry notice is given only for a positive day
                                            // count and never to the super user.
                                            if (days > 0 && obj.UserName != superUserName)
                                            {
                                                errState = "Congratulations";
                                                msg = string.Format("New password has been set. Your password will expire in {0} day(s).", days);
                                            }
                                            else
                                            {
                                                errState = "Congratulations";
                                                msg = "New password has been set.";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        errState = "Congratulations";
                                        msg = "New password has been set.";
                                    }
                                }
                                else
                                {
                                    errState = "Congratulations";
                                    msg = "New password has been set.";
                                }
                            }
                            else
                            {
                                errState = "Sorry";
                            }
                        }
                    }
                    else
                    {
                        errState = "Sorry";
                        errMsg = "You cannot keep the new password same as the old password.";
                    }
                }
                else
                {

                    errState = "Incorrect password";
                    errMsg = "Current password is incorrect.";
                }
            }
            // errState carries the heading, warnMsg the error text and msg the success text;
            // aleartMsg is always empty here.
            return Json(new { warnMsg = errMsg, aleartMsg = AleartMsg, msg = msg, errState = errState }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetMakerCheckerSetting()
        {
            try
            {
                // Returns the "Masters" settings keyed as SetupType_DisplayValue; any exception is
                // rethrown unchanged.
                Dictionary<string, AppSetUp> lstAppSetup = GetSetup("Masters");
                return Json(lstAppSetup, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ActionResult GetUsersData()
        {
            try
            {
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

                // Counts users that are mapped to an employee, meaning UserMapId is above 0.
                var count = GetList().Where(x => x.UserMapId > 0).Count();
                return Json(count, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ActionResult CheckUserMapId(int UserMapId, int UserId)
        {
            try
            {
                objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
                bool checkEmpId = objUserSpineManager.CheckUserMapId(UserMapId, UserId);
                // bResult tells the client that the check ran, and PresentEmpId carries the
                // manager's answer; the catch sets bResult to false so a failure is not mistaken
                // for a negative answer.
                return Json(new { bResult = true, PresentEmpId = checkEmpId }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { bResult = false, PresentEmpId = false }, JsonRequestBehavior.AllowGet);
            }
        }

        #endregion
        #region Private Methods

        private List<PageField> GethdnCtrlsList()
        {
            objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            return objPageFieldManager.GetList("UA_UserMaster", false, false);
        }

        /// <summary>
        /// Saves the user and reports the outcome two ways. Ordinary add and edit saves report
        /// through toasts only. Saves for the super user, and password changes, also fill ErrMsg,
        /// and they toast only when they are not a password change.
        /// </summary>
        private bool SaveData(UserSpine obj, ref string ErrMsg)
        {

            try
            {
                string strResult = string.Empty;
                objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
                System.Reflection.PropertyInfo objProp = null;

                lstPageField = GethdnCtrlsList();

                foreach (var item in lstPageField)
                {
                    // A null IsActive leaves the field alone; 0 nulls the property whose name
                    // exactly matches FieldName, so the field is not saved. A name with no
                    // matching property is ignored.
                    int? _IsActive = item.IsActive == null ? default(int?) : Convert.ToInt32(item.IsActive);
                    if (_IsActive == 0)
                    {
                        objProp = obj.GetType().GetProperty(item.FieldName);
                        if (objProp != null)
                        {
                            objProp.SetValue(obj, null);
                        }
                    }
                }

                objUserSpineManager.skipEmailValidation = General.ValidateEmailPatter();

                strResult = objUserSpineManager.Save(obj, lstPageField);

                // Ordinary saves, meaning not a password change and not the super user, are
                // finished inside this block and return without setting ErrMsg.
                if (!obj.isChangePassword && obj.UserId != SpinePayFilters.UserID)
                {
                    if (strResult == string.Empty)
                    {
                        AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                        List<AppSetUp> lstAppSetUp = objAppSetUpManager.GetList("PasswordPolicy", false);
                        if (lstAppSetUp != null)
                        {
                            int set = Convert.ToInt32(AppSetUpManager.GetSetupValue(lstAppSetUp, "SetPassPolicies"));
                            if (set > 0)
                            {
                                // A missing PassExpiryDays entry converts to 0, so only the plain
                                // success toast is shown.
                                int days = Convert.ToInt32(lstAppSetUp.Where(a => a.SetupType == "PassExpiryDays").FirstOrDefault()?.SetupValue);
                                if (days > 0)
                                {
                                    this.AddToastMessage("Success", string.Format("{0}.Your password will expire in {1} day(s).", SylaTec.Properties.Resources.SaveSuccess, days), ToastType.Success);
                                }
                                else
                                { this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success); }
                            }
                            else
                            { this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success); }
                        }
                        else
                        { this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success); }

                        return true;
                    }
                    else
                    {
                        this.AddToastMessage("Error", strResult, ToastType.Error);
                    }
                    return false;


                }

                // Reached only for the super user or for a password change; a password change
                // raises no toast here and leaves reporting to its caller.
                if (strResult == string.Empty)
                {
                    if (!obj.isChangePassword && obj.UserId == SpinePayFilters.UserID)
                    { this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success); }
                    return true;
                }
                else
                {
                    if (!obj.isChangePassword && obj.UserId == SpinePayFilters.UserID)
                    { this.AddToastMessage("Error", strResult, ToastType.Error); }
                    ErrMsg = strResult;
                }
                return false;
            }
            catch (Exception ex)
            {
                // An exception becomes an error toast and false; ErrMsg is left unchanged.
                this.AddToastMessage("Error", ex.Message, ToastType.Error);
                return false;
            }
        }

        private UserSpine GetDetails(int id)
        {
            objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
            return objUserSpineManager.GetItem(id);
        }

        private int CheckEmpPresenInMaker(int UserId)
        {
            int strResult = 0;
            objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
            strResult = objUserSpineManager.CheckEmpPresenInMaker(UserId);
            return strResult;
        }

        private List<UserSpineListView> GetList()
        {
            objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
            return objUserSpineManager.GetUsersList();
        }

        private Dictionary<string, AppSetUp> GetSetup(string forModule)
        {
            List<AppSetUp> lstAppSetUp = new List<AppSetUp>();
            objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            lstAppSetUp = objAppSetUpManager.GetList(forModule, false);
            return GetDictionaryObj(lstAppSetUp);
        }

        /// <summary>
        /// The first item wins on a duplicate SetupType_DisplayValue key; a null list returns null,
        /// not an empty dictionary.
        /// </summary>
        private Dictionary<string, AppSetUp> GetDictionaryObj(List<AppSetUp> lstAppSetUp)
        {
            Dictionary<string, AppSetUp> objDictAppSetUp = null;
            if (lstAppSetUp != null)
            {
                objDictAppSetUp = new Dictionary<string, AppSetUp>();
                foreach (var item in lstAppSetUp)
                {
                    if (!objDictAppSetUp.Keys.Contains($"{item.SetupType}_{item.DisplayValue}"))
                    {
                        objDictAppSetUp.Add($"{item.SetupType}_{item.DisplayValue}", item);
                    }
                }
            }
            return objDictAppSetUp;
        }

        private bool ValidateSMTP(UserSpine obj, ref string errMsg)
        {
            bool isValid = true;
            SMTPSettings smtp = new SMTPSettings();
            Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            // Mail settings come from the application's root web.config; a missing section leaves
            // Host and UserName null.
            MailSettingsSectionGroup mailSettings = config?.GetSectionGroup("system.net/mailSettings") as MailSettingsSectionGroup;

            smtp.Host = mailSettings?.Smtp?.Network.Host;
            smtp.UserName = mailSettings?.Smtp?.Network.UserName;
            smtp.FromAddress = config?.AppSettings?.Settings["FromAddress"]?.Value;
            // Checked only when IsOTPAuth is 1: Host, UserName and FromAddress must all be
            // non-empty. A set host with an empty UserName fails, and so does an empty
            // FromAddress.
            if (obj.IsOTPAuth == 1)
            {
                if (!(!string.IsNullOrEmpty(smtp.Host) && !string.IsNullOrEmpty(smtp.UserName)) || string.IsNullOrEmpty(smtp.FromAddress))
                {
                    isValid = false;
                    errMsg = "Please fill smtp settings with Host, UserName and FromAddress for OTP Authentication";
                }
            }
            return isValid;
        }

        #endregion

    }
}           
