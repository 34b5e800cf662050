/*
 * Drives the Users screen of the Menu area through its controller actions, inside a request
 * prepared by ScreenRequest.Open for the given area, controller and action. The tests cover saving
 * and listing users, refusing a user with no name, keeping the stored password out of the edit
 * form, and how the super user (id 1) behaves when another signed-in user asks to edit or delete
 * it under a different name. AsAnotherUser replaces the session identity after Open has prepared
 * the request, and builds its own controller on that request. The "db" collection stops these
 * tests from running in parallel with the other database tests, and the users they add are not
 * removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlreRex.Areas.Menu.Controllers;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.ListView;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The Users screen (Menu area).</summary>
    [Collection("db")]
    public class MenuScreenTests
    {
        [Fact]
        public void AUserIsSavedAndListedAndOneWithoutANameIsRefused()
        {
            // A user that is accepted ends in a redirect to the List action rather than a view.
            var saved = ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "clerk", UserPass = "clerk123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            Assert.Equal("List", Assert.IsType<RedirectToRouteResult>(saved).RouteValues["action"]);

            // With an empty name the action returns a view, the form again, instead of
            // redirecting.
            var refused = ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "", UserPass = "x123", objSingleSelection = new DraroTro.BO.SingleSelection() });
            Assert.IsType<ViewResult>(refused);

            // The List view's model is the stored user list, so this checks both the saved user
            // and that no empty-named row was stored.
            var list = Assert.IsType<List<UserSpineListView>>(Assert.IsType<ViewResult>(
                ScreenRequest.Open<UsersController>("Menu", "Users", "List").List()).Model);
            Assert.Contains(list, x => x.UserName == "clerk");
            Assert.DoesNotContain(list, x => x.UserName == "");
        }

        /// <summary>The Users screen as a signed-in user other than the super user (user id 1) opens it.</summary>
        private static UsersController AsAnotherUser(string action)
        {
            // Open prepares HttpContext.Current and its session; the controller it returns is not
            // used.
            ScreenRequest.Open<UsersController>("Menu", "Users", action);
            HttpContext context = HttpContext.Current;
            // The identity is written under "SpineUserIdentity" plus the session id, as a
            // serialized and encrypted object whose company code is itself encrypted with the hash
            // key; user id 2 makes the request a user other than id 1.
            context.Session["SpineUserIdentity" + context.Session.SessionID] = Validate.Serialize_Encrypt_Object(new SpineUserIdentity
            {
                UserId = 2,
                UserName = "clerk",
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            });
            // A fresh controller on the same request context reads the replaced identity.
            var screen = new UsersController();
            screen.ControllerContext = new ControllerContext(context.Request.RequestContext, screen);
            return screen;
        }

        [Fact]
        public void AnotherUserCannotOpenTheSuperUserForEditUnderAnotherName()
        {
            // Asking for user 1's edit form under the name "someone" returns the List view instead
            // of the form.
            var refused = Assert.IsType<ViewResult>(AsAnotherUser("Edit").Edit(1, "someone"));
            Assert.Equal("List", refused.ViewName);
        }

        [Fact]
        public void AnotherUserCannotDeleteTheSuperUserUnderAnotherName()
        {
            AsAnotherUser("Delete").Delete(new List<UserSpine> { new UserSpine { UserId = 1, UserName = "someone" } });
            // User 1 still exists under the name "admin" after the delete request, so nothing was
            // removed.
            Assert.Equal("admin", new UserSpineManager(Bll.Admin()).GetItem(1)?.UserName);
        }

        [Fact]
        public void TheEditFormCarriesNoPasswordAndAnEditSavedWithoutOneKeepsIt()
        {
            ScreenRequest.Open<UsersController>("Menu", "Users", "Add")
                .Add(new UserSpine { UserName = "editkeep", UserPass = "keep1234", objSingleSelection = new DraroTro.BO.SingleSelection() });
            // The new user's id is looked up by name, since Add gives it back only as a redirect.
            int id = new UserSpineManager(Bll.Admin()).GetItem("editkeep").UserId;
            var screen = ScreenRequest.Open<UsersController>("Menu", "Users", "Edit");

            var form = Assert.IsType<UserSpine>(Assert.IsType<ViewResult>(screen.Edit(id, "editkeep")).Model);
            // The form must not carry the plain password; a null UserPass counts as empty.
            Assert.DoesNotContain("keep1234", form.UserPass ?? "");

            // The UserPass that came with the form is posted back unchanged, as a page would post
            // it.
            var saved = screen.Edit(new UserSpine { UserId = id, UserName = "editkeep", UserPass = form.UserPass, Email = "editkeep@payroll.test", objSingleSelection = new DraroTro.BO.SingleSelection() });
            Assert.Equal("List", Assert.IsType<RedirectToRouteResult>(saved).RouteValues["action"]);
            UserSpine stored = new UserSpineManager(Bll.Admin()).GetItem(id);
            Assert.Equal("editkeep@payroll.test", stored.Email);
            // The stored value still decrypts to the password given at Add, so saving the form's
            // value did not overwrite it.
            Assert.Equal("keep1234", GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), stored.UserPass));
        }

        [Fact]
        public void UsersAreDeletedOnlyByAPostCarryingThePageToken()
        {
            var screen = ScreenRequest.Open<UsersController>("Menu", "Users", "Delete");
            var descriptor = new ReflectedControllerDescriptor(typeof(UsersController));

            // The prepared request is a GET, so finding no Delete action means a verb selector on
            // Delete turns such requests away.
            Assert.Null(descriptor.FindAction(screen.ControllerContext, "Delete"));   // a plain GET
            // The one canonical Delete action must carry the anti-forgery token filter.
            Assert.Contains(descriptor.GetCanonicalActions().Single(a => a.ActionName == "Delete").GetFilterAttributes(true), f => f is ValidateAntiForgeryTokenAttribute);
        }
    }
}
