/*
 * Drives the application settings Reports screen through ConfigController in a signed-in session.
 * Each test reads the GET action's model, copies its rows into a posted list, changes the
 * ServerUrl value and posts the list back. The first test checks the value in the returned model
 * and again through a new AppSetUpManager. The second test first rewrites the session's encrypted
 * identity with user id 300, then checks the user log row and the Info toast.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlreRex.Areas.AppSettings.Controllers;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The application settings screen's job, through ConfigController in a signed-in request.</summary>
    [Collection("db")]
    public class AppSettingsScreenTests
    {
        [Fact]
        public void ChangedReportSettingsAreSavedAndShownAgain()
        {
            ScreenSession.SignedIn("/AppSettings/Config/Reports");
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Reports");
            var shown = (Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(controller.Reports()).Model;
            // Each copy takes OldSetupValue from the shown SetupValue, so the posted list carries
            // the stored value beside the value being posted.
            List<AppSetUp> posted = shown.Values.Select(x => new AppSetUp { SetupType = x.SetupType, DisplayValue = x.DisplayValue, OldSetupValue = x.SetupValue, SetupValue = x.SetupValue, SetupRemark = x.SetupRemark, ValueType = x.ValueType }).ToList();
            posted.Single(x => x.SetupType == "ServerUrl").SetupValue = "http://127.0.0.1/jv";

            var saved = (Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(controller.Reports(posted)).Model;

            // The returned model keys the changed row as ServerUrl_Reports, not by its SetupType
            // alone.
            Assert.Equal("http://127.0.0.1/jv", saved["ServerUrl_Reports"].SetupValue);
            var identity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID]);
            // A new manager built from the session identity reads the setting back, so the check
            // covers what was stored, not only the model.
            Assert.Equal("http://127.0.0.1/jv", new AppSetUpManager(identity).GetItem("Reports", "ServerUrl").SetupValue);
        }

        [Fact]
        public void ASettingSavedByAUserWithAnIdAbove255IsLoggedUnderThatUser()
        {
            var session = ScreenSession.SignedIn("/AppSettings/Config/Reports").Session;
            var identity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(session["SpineUserIdentity" + session.SessionID]);
            // 300 is outside the byte range 0..255.
            identity.UserId = 300;
            // The changed identity is encrypted and put back under the same session key before the
            // controller is created on the next line.
            session["SpineUserIdentity" + session.SessionID] = Validate.Serialize_Encrypt_Object(identity);
            var controller = ScreenSession.Controller<ConfigController>("AppSettings", "Reports");
            var shown = (Dictionary<string, AppSetUp>)Assert.IsType<ViewResult>(controller.Reports()).Model;
            List<AppSetUp> posted = shown.Values.Select(x => new AppSetUp { SetupType = x.SetupType, DisplayValue = x.DisplayValue, OldSetupValue = x.SetupValue, SetupValue = x.SetupValue, SetupRemark = x.SetupRemark, ValueType = x.ValueType }).ToList();
            posted.Single(x => x.SetupType == "ServerUrl").SetupValue = "http://127.0.0.1/jv300";

            controller.Reports(posted);

            // Exactly one log row must name user 300 and carry the new value in its remarks.
            Assert.Equal(1L, System.Convert.ToInt64(DalData.Value("SELECT COUNT(*) FROM UserLog WHERE UserId = 300 AND Remarks LIKE '%jv300%'")));
            Assert.Contains((List<AlreRex.Models.ToastMessage>)controller.TempData["Toasts"], t => t.ToastType == AlreRex.Models.ToastType.Info);
        }
    }
}
