/*
 * MVC controller for UAE gratuity slab records, with pages to create, edit, view and list slabs
 * and JSON endpoints for saving, deleting and lookups. The constructor restores the user identity
 * from session, and every manager created later receives that identity. Index, Edit and Details
 * all render the Index view after CommomMethods loads dropdowns and page fields into ViewBag;
 * Details differs only in setting IsDetail to "true". Save and GethdnCtrls use the same page-field
 * list from GethdnCtrlsList, and Save and Delete turn exceptions into JSON replies with Success
 * false.
 */
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BO.Salary;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace AlreRex.Areas.PaySalary.Controllers
{
    public class GratuitySlab_UAEController : Controller
    {
        SpineUserIdentity objSpineUserIdentity = null;

        public GratuitySlab_UAEController()
        {
            // The session key is the fixed prefix joined with the current session ID; when no
            // entry exists, objSpineUserIdentity stays null and that null is what the managers
            // below receive.
            if (System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);


                // The title is set only when an identity was found; List replaces it with its own
                // title.
                ViewBag.Title = "Gratuity Slab UAE";
            }
        }
        public ActionResult Index()
        {
            GratuitySlab_UAE obj = new GratuitySlab_UAE();
            CommomMethods(obj);
            ViewBag.IsDetail = "false";
            return View(obj);
        }
        public JsonResult GetVariablesList(int gradeId)
        {

            return Json(new { Success = true, lstVariablesList = GetVariablesListById(gradeId) }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Save(GratuitySlab_UAE obj)
        {
            try
            {
                string Message = "";
                GratuitySlabManager_UAE objManager = new GratuitySlabManager_UAE(objSpineUserIdentity);
                List<PageField> lstHdnCtrls = GethdnCtrlsList();
                // The manager fills Message through ref, so the reply carries whatever text it set
                // even when saveStatus is false.
                bool saveStatus = objManager.Save(obj, lstHdnCtrls, ref Message);
                // Success true only means no exception was thrown; whether the save happened is
                // reported separately in SaveStatus.
                return Json(new { Success = true, SaveStatus = saveStatus, SaveMessage = Message }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { Success = false, SaveStatus = false, SaveMessage = "Something Went wrong" }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult List()
        {
            ViewBag.Title = "Gratuity List UAE";
            // GetList returns null on any exception, so the List view can receive a null model.
            return View(GetList());
        }
        public ActionResult Edit(int SlabId)
        {
            GratuitySlabManager_UAE objSlabManager = new GratuitySlabManager_UAE(objSpineUserIdentity);
            GratuitySlab_UAE obj = new GratuitySlab_UAE();
            obj = objSlabManager.GetItem(SlabId);
            CommomMethods(obj);
            ViewBag.IsDetail = "false";
            return View("Index", obj);
        }
        public ActionResult Details(int SlabId)
        {
            GratuitySlabManager_UAE objSlabManager = new GratuitySlabManager_UAE(objSpineUserIdentity);
            GratuitySlab_UAE obj = new GratuitySlab_UAE();
            obj = objSlabManager.GetItem(SlabId);
            CommomMethods(obj);
            // IsDetail is a string, not a bool, and "true" here is the only difference from Edit.
            ViewBag.IsDetail = "true";
            return View("Index", obj);
        }
        public JsonResult GethdnCtrls()
        {
            return Json(new { Success = true, lstPageField = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }
        public ActionResult Delete(List<int> slabIds, List<GratuitySlab_UAE> dataParaList)
        {
            try
            {
                GratuitySlabManager_UAE objSlabManager = new GratuitySlabManager_UAE(objSpineUserIdentity);
                // Success in the reply is the manager's result; an exception gives the same false
                // reply as a failed delete.
                bool deleteStatus = objSlabManager.Delete(slabIds, dataParaList);
                return Json(new { Success = deleteStatus }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
            }

        }
        List<GratuitySlab_UAE> GetList()
        {
            try
            {
                GratuitySlabManager_UAE objSlabManager = new GratuitySlabManager_UAE(objSpineUserIdentity);
                return objSlabManager.GetList();
            }
            catch (Exception)
            {
                return null;
            }
        }
        List<SalaryColumn> GetVariablesListById(int gradeId)
        {
            SalaryColumnManager salColMan = new SalaryColumnManager(objSpineUserIdentity);
            List<int> lstgradeIds;
            List<int> tmplstCtTypeIds = new List<int>();
            // The manager's GetList takes a list, so the single grade ID is wrapped; gradeId 3
            // becomes the list [3].
            tmplstCtTypeIds.Add(gradeId);
            lstgradeIds = tmplstCtTypeIds;
            return salColMan.GetList(lstgradeIds);

        }
        void CommomMethods(GratuitySlab_UAE obj)
        {
            // Both dropdowns come from constant master data for this module, with the slab's
            // current value passed in as the selection.
            ViewBag.ContractType = CommonController.FillConstMasterDropDown("GratuitySlab_UAE", "ContractType", obj.ContractType);
            ViewBag.ExitType = CommonController.FillConstMasterDropDown("GratuitySlab_UAE", "ExitType", obj.ExitType);

            List<SelectListItem> lstCtrl = new List<SelectListItem>();
            // The country choices are fixed here rather than loaded, with India as "1" and UAE as
            // "2".
            lstCtrl.Add(new SelectListItem { Value = "1", Text = "India" });
            lstCtrl.Add(new SelectListItem { Value = "2", Text = "UAE" });
            ViewBag.CountryId = lstCtrl;


            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<string> lstModuleNames = new List<string>();
            // The module name must match the one used in GethdnCtrlsList so the form and Save see
            // the same fields.
            lstModuleNames.Add("GratuitySlab_UAE");
            List<PageField> lstPageField = objPageFieldManager.GetList(lstModuleNames, false, false);
            ViewBag.lstPageField = lstPageField;


            List<SelectListItem> lstCtrl1 = new List<SelectListItem>();
            // Builds 60 entries, v1 through v60, each using the same string as text and value.
            for (int i = 1; i <= 60; i++)
            {
                lstCtrl1.Add(new SelectListItem { Text = "v" + i, Value = "v" + i });
            }
            // The same list goes to the view twice: as JSON text for script and as a SelectList
            // with an empty selected value.
            ViewBag.lstSumCodes = JsonConvert.SerializeObject(lstCtrl1);
            ViewBag.col_code = new SelectList(lstCtrl1, "Value", "Text", "");


        }
        List<PageField> GethdnCtrlsList()
        {
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            // Uses the single-name overload with the same module name and flags as CommomMethods.
            return objPageFieldManager.GetList("GratuitySlab_UAE", false, false);
        }
    }
}
