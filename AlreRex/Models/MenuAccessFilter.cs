using System;
using System.Web;
using System.Web.Mvc;
using SylaTec;
using System.Linq;
using System.Collections.Generic;
using SpinePayCommon.BO;
using System.Web.Routing;
using System.Data;

namespace AlreRex.Models
{
    /// <summary>
    /// Class to check user has rights or not
    /// </summary>
    public class MenuAccessFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Constant to set user action - Add
        /// </summary>
        public const string Add = "0";

        /// <summary>
        /// Constant to set user action - Edit
        /// </summary>
        public const string Edit = "1";

        /// <summary>
        /// Constant to set user action - Delete
        /// </summary>
        public const string Delete = "2";

        /// <summary>
        /// Constant to set user action - View
        /// </summary>
        public const string View = "3";

        /// <summary>
        /// Constant to set user action - Print
        /// </summary>
        public const string Print = "4";

        /// <summary>
        /// Menu Id
        /// </summary>
        private int _MenuId = 0;
        /// <summary>
        /// Default empty lists let every constructor leave unused fields in a usable state.
        /// </summary>
        private List<UserAction> _UserActions = new List<UserAction>();
        private List<int> _MenuIds = new List<int>();

        /// <summary>
        /// Parameterized constructor to set user action and menu id
        /// Validate all menu wise user action rights
        /// </summary>
        /// <param name="pUserAction">User Action to be performed</param>
        /// <param name="pMenuId">Menu Id</param>
        public MenuAccessFilter(UserAction pUserAction, int pMenuId)
        {
            _UserActions.Add(pUserAction);
            _MenuId = pMenuId;
        }

        /// <summary>
        /// Parameterized constructor to set user action and menu id
        /// Validate all menu wise user action rights
        /// </summary>
        /// <param name="pUserAction">User Action to be performed</param>
        /// <param name="pMenuId">Menu Id</param>
        public MenuAccessFilter(List<UserAction> pUserActions, int pMenuId)
        {
            // The caller's list is stored as is, not copied; a null list leads to the redirect
            // below.
            _UserActions = pUserActions;
            _MenuId = pMenuId;
        }

        /// <summary>
        /// Parameterized constructor to set user action and menu id
        /// Validate all menu wise user action rights
        /// </summary>
        /// <param name="pUserAction">User Action to be performed</param>
        /// <param name="pMenuId">Menu Id</param>
        public MenuAccessFilter(UserAction[] pUserActions, int pMenuId)
        {
            foreach (var item in pUserActions)
            {
                _UserActions.Add(item);
            }
            _MenuId = pMenuId;
        }

        /// <summary>
        /// Parameterized constructor to set user action and menu id
        /// Validate all menu wise user action rights
        /// </summary>
        /// <param name="pUserAction">User Action to be performed</param>
        /// <param name="pMenuId">Menu Id</param>
        public MenuAccessFilter(UserAction[] pUserActions, int[] pMenuIds)
        {
            foreach (var item in pUserActions)
            {
                _UserActions.Add(item);
            }
            // When menu ids are given, _MenuId is ignored and each id in this list is checked in
            // turn.
            _MenuIds.AddRange(pMenuIds.ToList());
        }

        /// <summary>
        /// Function to check user action rights on action method
        /// </summary>
        /// <param name="filterContext">Filter context</param>
        public override void OnActionExecuting(System.Web.Mvc.ActionExecutingContext filterContext)
        {
            // Access is denied unless some check below returns true, so no actions also means
            // redirect.
            bool bCanDsiplayMenu = false;

            if (_UserActions != null && _UserActions.Count > 0)
            {
                if (_MenuIds.Count > 0)
                {
                    // Access is granted if any pair of menu id and action is allowed; checking
                    // stops at the first allowed pair.
                    foreach (var _Menuid in _MenuIds)
                    {
                        _MenuId = _Menuid;

                        foreach (var action in _UserActions)
                        {
                            // Throws when the value's base type is not Enum; this runs before its
                            // access check.
                            if (action.GetType().BaseType != typeof(Enum))
                                throw new ArgumentException("User Action");

                            bCanDsiplayMenu = CheckUserHasAccess(_MenuId, action);

                            if (bCanDsiplayMenu)
                            {
                                break;
                            }
                        }

                        if (bCanDsiplayMenu)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var action in _UserActions)
                    {
                        if (action.GetType().BaseType != typeof(Enum))
                            throw new ArgumentException("User Action");

                        bCanDsiplayMenu = CheckUserHasAccess(_MenuId, action);

                        if (bCanDsiplayMenu)
                        {
                            break;
                        }
                    }
                }
            }

            // On denial the action does not run; the user goes to the invalid-request page.
            if (!bCanDsiplayMenu)
            {
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { {"controller", "Login"}, 
                                                                        { "action", "InvalidRequest"}, 
                                                                        { "area", "Home"}});
            }
        }

        /// <summary>
        /// Function to check user have access to perform action or not
        /// </summary>
        /// <param name="pMenuId">Menu Id</param>
        /// <param name="pUserAction">User Action to be performed</param>
        /// <returns>True/ False on Access</returns>
        public static bool CheckUserHasAccess(int pMenuId, UserAction pUserAction)
        {
            bool bCanDsiplayMenu = false;
            // Menus come from the encrypted session value App_Mnu; if it is null or empty, access
            // is denied.
            List<MenuInfo> lstAppMnu = SylaTec.Validate.Decrypt_Deserialize_Object<List<MenuInfo>>(HttpContext.Current.Session["App_Mnu"]);

            //check menu is accessible by group or not
            if (lstAppMnu != null && lstAppMnu.Count > 0)
            {
                // First step: the menu must be in the user's menu list; only then are the detailed
                // rights looked at.
                if (lstAppMnu.Where(x => x.MenuId == pMenuId).Count() > 0)
                {
                    bCanDsiplayMenu = true;
                }
            }

            //check user has right to access menu or not
            if (bCanDsiplayMenu)
            {
                List<GroupMenuRights> lstAppGrpMnuRights = SylaTec.Validate.Decrypt_Deserialize_Object<List<GroupMenuRights>>(HttpContext.Current.Session["App_GrpMnuRights"]);
                bCanDsiplayMenu = false;
                if (lstAppGrpMnuRights != null && lstAppGrpMnuRights.Count > 0)
                {
                    var menu = lstAppGrpMnuRights.Where(x => x.objMenuInfo.MenuId == pMenuId).FirstOrDefault();

                    if (menu != null)
                    {
                        // Access stays denied unless a rights row is found and a flag equal to 1
                        // for the requested action grants it.
                        bCanDsiplayMenu = false;
                        if (pUserAction == UserAction.Add && menu.AllowAdd == 1)
                        {
                            bCanDsiplayMenu = true;
                        }
                        else if (pUserAction == UserAction.Edit && menu.AllowEdit == 1)
                        {
                            bCanDsiplayMenu = true;
                        }
                        else if (pUserAction == UserAction.Delete && menu.AllowDel == 1)
                        {
                            bCanDsiplayMenu = true;
                        }
                        else if (pUserAction == UserAction.View && menu.AllowView == 1)
                        {
                            bCanDsiplayMenu = true;
                        }
                        else if (pUserAction == UserAction.Print && menu.AllowPrint == 1)
                        {
                            bCanDsiplayMenu = true;
                        }
                    }
                }
            }

            return bCanDsiplayMenu;
        }
    }
}
