/*
 * Exercises the AppSettings configuration screens, password changes and sign-in through their
 * controllers, checking both what the views return and what is stored. Most tests sign in on the
 * action's path and take the ConfigController for it. They build a post from the model its GET
 * returned, change a value or two, post it back, and then read the stored setting afresh through a
 * manager built from the session's identity. The password tests add a user and sign in with
 * LoginController on a request from WebRequest.New. They then reuse that request for
 * UsersController.ChangePassword, whose fields are AES-encrypted as the form's script sends them.
 * The SMTP tests post settings to a local port and inspect the mail returned by the shared
 * ServicesFixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AlreRex.Areas.AppSettings.Controllers;
using AlreRex.Areas.Home.Controllers;
using AlreRex.Areas.Menu.Controllers;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The Users screen's password change, the Masters, Reports and Password policy settings, with the licence refused, and the SMTP page.</summary>
    [Collection("db")]
    public class UsersConfigScreenTests : IClassFixture<ServicesFixture>
    {
        /// <summary>
        /// xUnit creates one ServicesFixture for the whole class and passes it to each test
        /// instance; its Mails() gives the captured messages the SMTP test searches.
        /// </summary>
        private readonly ServicesFixture services;

        public UsersConfigScreenTests(ServicesFixture services)
        {
            this.services = services;
        }

        private static SpineUserIdentity Identity()
        {
            // Reads the identity under the key "SpineUserIdentity" plus the session ID, the same
            // key WebRequest.SignedIn writes, and decrypts it. This needs HttpContext.Current to
            // have been set by an earlier sign-in.
            return Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(HttpContext.Current.Session["SpineUserIdentity" + HttpContext.Current.Session.SessionID]);
        }

        private static List<AppSetUp> Posted(IEnumerable<AppSetUp> shown)
        {
            // Each shown setting becomes a new object whose OldSetupValue equals its SetupValue,
            // so a post changes only what the test edits afterwards, and the edits leave the shown
            // model untouched.
            return shown.Select(x => new AppSetUp { SetupType = x.SetupType, DisplayValue = x.DisplayValue, OldSetupValue = x.SetupValue, SetupValue = x.SetupValue, SetupRemark = x.SetupRemark, ValueType = x.ValueType }).ToList();
        }

        private static List<AppSetUp> MastersForm(ConfigController controller)
        {
            // The Masters model is a list of dictionaries. The settings of the first two are
            // merged into one post.
            var shown = (List<Dictionary<string, AppSetUp>>)Assert.IsType<ViewResult>(controller.Masters()).Model;
            List<AppSetUp> posted = Posted(shown[0].Values.Concat(shown[1].Values));
            // Every Masters post built here sends ShwFrgPaswdlnk as "0", whatever the GET showed.
            posted.Single(x => x.SetupType == "ShwFrgPaswdlnk").SetupValue = "0";
            return posted;
        }

        /// <summary>The field as the change-password form's script sends it: AES-CBC, key and IV the bytes of sd.</summary>
        private static string Encrypted(string text, string sd)
        {
            using (Aes aes = Aes.Create())
            {
                // The same byte array is used as both key and IV. Key accepts only 16, 24 or 32
                // bytes, and IV must be the 16-byte AES block, so sd must encode to exactly 16
                // UTF-8 bytes or these setters throw. Aes.Create defaults to CBC with PKCS7
                // padding.
                aes.Key = aes.IV = Encoding.UTF8.GetBytes(sd);
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        [Fact]
        public void MastersOpensAndSavesItsEmployeeDefaultsWithTheLicenceRefused()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Masters");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Masters");
            List<AppSetUp> posted = MastersForm(controller);
            // ViewBag.IsReviewerClient is set by the GET and must be false while the licence is
            // refused.
            Assert.False((bool)controller.ViewBag.IsReviewerClient);
            posted.Single(x => x.SetupType == "DefaultShift").SetupValue = "1";

            var saved = (List<Dictionary<string, AppSetUp>>)Assert.IsType<ViewResult>(controller.Masters(posted)).Model;

            // The saved view keys its entries by setup type and group joined with an underscore,
            // so the changed shift is found in the second dictionary.
            Assert.Equal("1", saved[1]["DefaultShift_EmpDefaultSetting"].SetupValue);
        }

        [Fact]
        public void MastersRefusesAnEmployeeCodeShorterThanTheCompanyAliasAndSavesNothing()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Masters");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Masters");
            List<AppSetUp> posted = MastersForm(controller);
            // A prefix setting of "2" together with a code length of "1" must be refused as too
            // short.
            posted.Single(x => x.SetupType == "EmpCodePrefixSett").SetupValue = "2";
            posted.Single(x => x.SetupType == "EmpCodeLength").SetupValue = "1";

            controller.Masters(posted);

            // The refusal shows up only as the first toast in TempData, and its message carries
            // the length error.
            Assert.Contains("Length should be greater than", ((List<AlreRex.Models.ToastMessage>)controller.TempData["Toasts"])[0].Message);
            // Read fresh from storage, the prefix setting must not be "2", which shows the refused
            // post did not store it.
            Assert.NotEqual("2", new AppSetUpManager(Identity()).GetItem("Masters", "EmpCodePrefixSett").SetupValue);
        }

        [Fact]
        public void MandatoryFieldsAreSetFromTheMastersPageWithTheLicenceRefused()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Masters");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "SetIsMandatory");

            // Sends one field with IsMendatory 1; the JSON status must be true.
            var answer = controller.SetIsMandatory(new List<PageField> { new PageField { FieldId = 903, FieldName = "dept", IsMendatory = 1 } });

            Assert.Equal(true, ScreenRequest.Json(answer, "status"));
            // Read back through PageFieldManager for "empdept", the single listed field must now
            // be mandatory.
            Assert.Equal(1, new PageFieldManager(Identity()).GetList("empdept", false).Single().IsMendatory);
        }

        [Fact]
        public void TheReportsServerUserNameIsShownAgainAfterItsSaveAndIsNotStoredAsTyped()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Reports");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Reports");
            List<AppSetUp> posted = Posted(((Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(controller.Reports()).Model).Values);
            posted.Single(x => x.SetupType == "ServerUserName").SetupValue = "jvuser";

            var saved = (Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(controller.Reports(posted)).Model;

            // The view after the save shows the typed user name again.
            Assert.Equal("jvuser", saved["ServerUserName_Reports"].SetupValue);
            // The stored value must differ from the typed text.
            Assert.NotEqual("jvuser", new AppSetUpManager(Identity()).GetItem("Reports", "ServerUserName").SetupValue);
        }

        [Fact]
        public void AUserToChangeThePasswordAtFirstSignInIsLedToTheFormAndChangesIt()
        {
            // Adds the user through the Users screen's Add, with an empty SingleSelection beside
            // the name and password.
            ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "firstlog", UserPass = "first123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            ScreenSession.SignedIn("/AppSettings/Config/PasswordPolicy");
            var config = ScreenSession.Controller<ConfigController>("AppSettings", "PasswordPolicy");
            List<AppSetUp> policy = Posted(((Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(config.PasswordPolicy()).Model).Values);
            // Turns on both the first-sign-in password change and the password policies; the
            // post's result is not checked.
            policy.Single(x => x.SetupType == "FirstLogChangePass").SetupValue = "1";
            policy.Single(x => x.SetupType == "SetPassPolicies").SetupValue = "1";
            config.PasswordPolicy(policy);

            HttpContext context = WebRequest.New();
            var login = new LoginController();
            // The login controller is built by hand on a fresh request with empty route data, so
            // no identity is in its session beforehand.
            login.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), login);
            // The first sign-in must redirect to the ChangePassword action rather than to the
            // dashboard.
            Assert.Equal("ChangePassword", Assert.IsType<RedirectToRouteResult>(login.Index(SqlServerFixture.CompanyCode, "firstlog", "first123")).RouteValues["action"]);

            // Reuses the request the sign-in ran in, so ChangePassword sees the session that
            // sign-in left, and its route action is set to match.
            context.Request.RequestContext.RouteData.Values["action"] = "ChangePassword";
            var users = new UsersController();
            users.ControllerContext = new ControllerContext(context.Request.RequestContext, users);
            string sd = AESEncrytDecry.Random16();
            // Each field is encrypted with sd, and sd itself is sent in SD. A wrong current
            // password must produce the warning text.
            var wrong = users.ChangePassword(new UserSpine { UserName = Encrypted("firstlog", sd), OldUserPass = Encrypted("wrong", sd), UserPass = Encrypted("second123", sd), SD = sd });
            Assert.Equal("Current password is incorrect.", ScreenRequest.Json(wrong, "warnMsg"));
            var changed = users.ChangePassword(new UserSpine { UserName = Encrypted("firstlog", sd), OldUserPass = Encrypted("first123", sd), UserPass = Encrypted("second123", sd), SD = sd });
            // With the right current password, errState must be "Congratulations".
            Assert.Equal("Congratulations", ScreenRequest.Json(changed, "errState"));

            // A new request gives the second sign-in an empty session. Reaching Dashboard with
            // second123 shows the new password was stored.
            login.ControllerContext = new ControllerContext(new HttpContextWrapper(WebRequest.New()), new RouteData(), login);
            Assert.Equal("Dashboard", Assert.IsType<RedirectToRouteResult>(login.Index(SqlServerFixture.CompanyCode, "firstlog", "second123")).RouteValues["controller"]);
        }

        [Fact]
        public void ANewPasswordWithBracesIsKeptAsTypedAndSignsIn()
        {
            ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "bracepw", UserPass = "first123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            HttpContext context = WebRequest.New();
            var login = new LoginController();
            login.ControllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), login);
            // Only the session this sign-in leaves is needed; its result is not checked.
            login.Index(SqlServerFixture.CompanyCode, "bracepw", "first123");

            context.Request.RequestContext.RouteData.Values["action"] = "ChangePassword";
            var users = new UsersController();
            users.ControllerContext = new ControllerContext(context.Request.RequestContext, users);
            string sd = AESEncrytDecry.Random16();
            // The new password contains braces; errState must be "Congratulations".
            var changed = users.ChangePassword(new UserSpine { UserName = Encrypted("bracepw", sd), OldUserPass = Encrypted("first123", sd), UserPass = Encrypted("Pa{ss}123", sd), SD = sd });
            Assert.Equal("Congratulations", ScreenRequest.Json(changed, "errState"));

            login.ControllerContext = new ControllerContext(new HttpContextWrapper(WebRequest.New()), new RouteData(), login);
            // Signing in on a new request with the braced password must reach the dashboard, which
            // shows it was stored exactly as typed.
            Assert.Equal("Dashboard", Assert.IsType<RedirectToRouteResult>(login.Index(SqlServerFixture.CompanyCode, "bracepw", "Pa{ss}123")).RouteValues["controller"]);
        }

        [Fact]
        public async Task TheSmtpPageSendsATestMailFromThePostedSenderThroughThePostedServer()
        {
            ScreenSession.SignedIn("/AppSettings/Config/CheckSMTP");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "CheckSMTP");

            // Posts the server address, port, credentials and sender, and awaits the test mail
            // send.
            var answer = await controller.CheckSMTP(new SMTPSettings { Host = "127.0.0.1", Port = 12525, UserName = "mailer", Password = "secret", FromAddress = "hr.desk@payroll.test" });

            Assert.Equal(true, ScreenRequest.Json(answer, "IsValidate"));
            // Exactly one captured mail must carry the posted sender in its X-Envelope-From
            // header, and that mail must carry the test subject.
            Assert.Contains("Subject: Test Mail", Assert.Single(services.Mails(), m => m.Contains("X-Envelope-From: hr.desk@payroll.test")));
        }

        [Fact]
        public void TheSmtpPageRefusesAMalformedSenderAndSavesNothing()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Smtp");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Smtp");

            // A malformed FromAddress is posted; the result of the post is not checked.
            controller.Smtp(new SMTPSettings { Host = "127.0.0.1", Port = 12525, UserName = "payroll", FromAddress = "not-an-email" });

            Assert.Equal("From Address is not valid", ((List<AlreRex.Models.ToastMessage>)controller.TempData["Toasts"])[0].Message);
            // A fresh GET must not show the malformed address, so it was not saved.
            Assert.NotEqual("not-an-email", ((SMTPSettings)Assert.IsType<ViewResult>(controller.Smtp()).Model).FromAddress);
        }
    }
}
