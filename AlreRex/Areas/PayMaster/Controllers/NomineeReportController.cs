/*
 * Serves a nominee report. Report renders the filter page with current employees preselected and
 * with the user's button rights, and GetReport returns the nominee rows that match the posted
 * filters as JSON. The constructor restores the user identity from session and sets the page
 * title, and both actions depend on that identity.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using AlreRex.Models;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL.EmployeeInfo;

namespace AlreRex.Areas.PayMaster.Controllers
{
    public class NomineeReportController : Controller
    {
        /// <summary>
        /// Stays null when the session has no stored identity, and is then passed on as null.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        NomineeInfoManager objNomineeInfoManager = null;

        public NomineeReportController()
        {
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                ViewBag.Title = objUserPageManager.GetPageHeader("pfnominee");
            }
        }

        #region "Action Methods"

        [MenuAccessFilter(UserAction.View, 166)]
        public ActionResult Report()
        {
            FillDropDown();
            StandardFilters objStnadardFilter = new StandardFilters();
            // Sets the default status filter so the page opens on current employees.
            objStnadardFilter.EmployeeStatus = "Current";
            return View(objStnadardFilter);
        }

        [MenuAccessFilter(UserAction.View, 166)]
        public JsonResult GetReport(StandardFilters objStandardFilters)
        {
            // The manager is built on each call from the session identity, and that identity is
            // also passed to GetList.
            objNomineeInfoManager = new NomineeInfoManager(objSpineUserIdentity);
            List<NomineeInfo> nominee = objNomineeInfoManager.GetList(0, objStandardFilters,objSpineUserIdentity);

            // success is false when the manager returns null and also when it returns an empty
            // list; data is sent in both cases.
            return Json(new { success = (nominee != null && nominee.Count > 0) ? true : false, data = nominee }, JsonRequestBehavior.AllowGet);
        }


        #endregion
        #region "Private Methods"

        private void FillDropDown()
        {
            GetAccessRights();
        }

        private void GetAccessRights()
        {
            GroupMenuRights objGroupRights = new GroupMenuRights();
            // Reads the rights for the PFNominee menu and places them in ViewBag for the view's
            // buttons.
            objGroupRights = EmployeeManager.GetUserCRUDButtonRights("PFNominee", true);
            ViewBag.MenuRights = objGroupRights;
        }

        #endregion
    }
}
