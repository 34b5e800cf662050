/*
 * The GET action shows the empty form, and the POST trims the inputs, rejects blanks, and only
 * then looks the user up. Every failure shows the same view again with a message in ModelState.
 * Success writes three encrypted session entries and redirects to the change-password screen or to
 * the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using AlreRex.Models;
using AlreRex.Models.SpineDBCalls;

namespace AlreRex.Areas.Home.Controllers
{
    /// <summary>
    /// Signs a user in: the company code names the connection string, the user and password are
    /// checked against the company's user table, and the identity, menus and rights go to the
    /// session, where every controller and MenuAccessFilter read them.
    /// </summary>
    public class LoginController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(string CompanyCode, string UserName, string UserPass)
        {
            // Null inputs become empty strings. The password is not trimmed, so spaces around it
            // are part of it.
            CompanyCode = (CompanyCode ?? "").Trim();
            UserName = (UserName ?? "").Trim();

            if (CompanyCode == string.Empty || UserName == string.Empty || string.IsNullOrEmpty(UserPass))
            {
                // The first blank field, in the order company code, user name, password, names the
                // message; e.g. when only the password is empty the message names "Password".
                string field = CompanyCode == string.Empty ? "Company Code" : (UserName == string.Empty ? "User Name" : "Password");
                General.ShowMsg(string.Format(SylaTec.Properties.Resources.CannotBeBlank, field).TrimEnd(','), General.Msg.Error, ModelState);
                return View();
            }

            UserSpine objUserSpine = null;
            SpineUserIdentity objSpineUserIdentity = new SpineUserIdentity();
            // An unknown company code leaves objUserSpine null, so the user gets the same message
            // as for a wrong password.
            if (ConfigurationManager.ConnectionStrings[CompanyCode] != null)
            {
                objSpineUserIdentity.CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), CompanyCode);
                objUserSpine = new UserSpineManager(objSpineUserIdentity).GetItem(UserName);
            }

            // Passwords are kept encrypted as the Users screen saves them.
            if (objUserSpine == null || GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objUserSpine.UserPass) != UserPass)
            {
                General.ShowMsg("Invalid company code, user name or password.", General.Msg.Error, ModelState);
                return View();
            }

            objSpineUserIdentity.UserId = objUserSpine.UserId;
            objSpineUserIdentity.UserName = objUserSpine.UserName;
            objSpineUserIdentity.UserMapId = objUserSpine.UserMapId;
            objSpineUserIdentity.IPAddress = Request.UserHostAddress;

            // A null rights list becomes empty, so the user signs in with no menus instead of
            // failing.
            List<GroupMenuRights> lstGroupMenuRights = new MenuRightsDB(CompanyCode).GetGroupMenuRights(objUserSpine.UserId) ?? new List<GroupMenuRights>();
            Session["App_Mnu"] = Validate.Serialize_Encrypt_Object(lstGroupMenuRights.Select(x => x.objMenuInfo).ToList());
            Session["App_GrpMnuRights"] = Validate.Serialize_Encrypt_Object(lstGroupMenuRights);
            // The key carries the session id, and DashboardController and the other controllers
            // look the identity up under this exact format.
            Session[string.Format("SpineUserIdentity{0}", Session.SessionID)] = Validate.Serialize_Encrypt_Object(objSpineUserIdentity);

            // A user to change the password at first sign-in (Password policy) is led to the change-password form.
            if (objUserSpine.objUserPassPolicy != null && objUserSpine.objUserPassPolicy.FirstLogFlag == "Y")
            {
                // The identity and menus are already in the session at this point, so the
                // change-password screen runs as a signed-in user.
                Session["ChngPassFirstTime"] = "Y";
                return RedirectToAction("ChangePassword", "Users", new { area = "Menu" });
            }

            return RedirectToAction("Index", "Dashboard");
        }

        public ActionResult InvalidRequest()
        {
            return View();
        }

        public ActionResult SessionExpire()
        {
            return View();
        }

        public ActionResult ShowErrorLog(string filename)
        {
            // ReadLog keeps only the file-name part and reads from ~/ErrorInfo, and a missing file
            // shows empty text.
            ViewBag.Log = ExceptionController.ReadLog(filename);
            return View();
        }
    }
}
