/*
 * Serves a page that merges one or more records of an employee master, such as grade, branch or
 * department, into a single target record. Index builds the master dropdown. RenderFilterView
 * returns the filter partial with only the chosen master's filter shown. UpdateCCMasters sends the
 * target and source records to the merge manager and reports the outcome as JSON. The constructor
 * restores the user identity from session and creates the manager, and every later call relies on
 * that identity. The dropdown's Value strings are the same names that RenderFilterView removes
 * from its hidden-filter list.
 */
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BO;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace AlreRex.Areas.PayMaster.Controllers
{
    public class LetterWritingFilter
    {
        public string EmpTCode { get; set; }
        public string EmpName { get; set; }
    }

    public class MergeCCMasterController : Controller
    {
        /// <summary>
        /// Both fields stay null when the session holds no identity; UpdateCCMasters then fails on
        /// the null manager and ends in its catch branch.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        DraroTro.BLL.MergeCCMasterManager objMergeMaster = null;
        public MergeCCMasterController()
        {
            // The session key is the fixed prefix joined with the current session ID, so only the
            // identity stored for this session is read.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                string strPageHeader = objUserPageManager.GetPageHeader("Merge Master");
                // The title combines the configured header for "Merge Master" with the current
                // action name taken from route data.
                ViewBag.Title = General.SetTitle(strPageHeader, System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action"));
                objMergeMaster = new DraroTro.BLL.MergeCCMasterManager(objSpineUserIdentity);
            }
        }

        /// <summary>
        /// Every merge action here is gated by the same add, edit and delete actions and the same
        /// id.
        /// </summary>
        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit, UserAction.Delete }, 189)]
        public ActionResult Index()
        {
            FillDropdown();
            return View();
        }

        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit, UserAction.Delete }, 189)]
        public ActionResult RenderFilterView(string masterName)
        {
            StandardFilters objStnadardFilter = new StandardFilters();
            // Starts with every standard filter hidden; the next steps unhide exactly one.
            objStnadardFilter.HideFilters = "Grade,Branch,Division,Department,Designation,Group,Category,Unit,Employee,Base,EmpFreeze,EmpFromDate,EmpToDate,StdMonthYear,Multigroup,CompId,Batch";
            string hideFilters = "";
            // Removing the master name with its trailing comma unhides only that filter; for
            // example masterName "Grade" drops "Grade," so only the Grade filter is shown. Replace
            // is case-sensitive, so the name must match this casing, which the dropdown Values do.
            hideFilters = objStnadardFilter.HideFilters.Replace(masterName.Trim() + ",", "");
            objStnadardFilter.HideFilters = hideFilters;
            // Ajax callers get the filter partial; any other request gets the Index view.
            if (Request.IsAjaxRequest())
            {
                return PartialView("~/Areas/GeneralUtility/Views/StandardFilters/Filters.cshtml", objStnadardFilter);
            }
            else
            {
                return View("Index");
            }
        }

        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit, UserAction.Delete }, 189)]
        public ActionResult UpdateCCMasters(string masterName, string masterFieldName, string masterFieldId, string updateMastersName, string UpdateMastersId, bool IsDelMaster)
        {
            string strMessage = "";
            bool blnSuccess = false;
            try
            {
                MergeCcMaster objMergeCC = new MergeCcMaster();
                objMergeCC.TableNameList = new List<TablesData>();
                // Pairs each source name with the id at the same position. Zip stops at the
                // shorter list, and a repeated name makes ToDictionary throw, which the catch
                // turns into the generic error.
                Dictionary<string, int> dcName = ((IEnumerable<string>)SylaTec.CsharpHelper.ConvertToListString(updateMastersName))
                    .Zip(SylaTec.CsharpHelper.ConvertToListInt(UpdateMastersId), (k, v) => new { Key = k, Value = v })
                    .ToDictionary(x => x.Key, x => x.Value);
                objMergeCC.MergeMasterName = masterFieldName;
                // A non-numeric masterFieldId throws here and is reported through the catch.
                objMergeCC.MergeMasterId = Convert.ToInt32(masterFieldId);
                objMergeCC.MergableMasters = dcName;
                objMergeCC.MergableMasterIds = SylaTec.CsharpHelper.ConvertToListInt(UpdateMastersId);

                // The manager signals success with an empty string; any other text is its own
                // message and is returned unchanged with success false.
                string strReturn = objMergeMaster.UpdateCCMaster(masterName, objMergeCC, IsDelMaster);
                strMessage = strReturn;
                if (strReturn == "")
                {
                    // For masterName "Grade", masterFieldName "G1", updateMastersName "G2" and
                    // IsDelMaster true, this gives "Grade :- G2 is/are successfully merged with
                    // Grade:- G1 and Grade:- G2 is/are removed".
                    strMessage = masterName + " :- " + updateMastersName + " is/are successfully merged with " + masterName + ":- " + masterFieldName + ((IsDelMaster) ? " and " + masterName + ":- " + updateMastersName + " is/are removed" : "");
                    blnSuccess = true;
                }
            }
            catch (Exception)
            {
                // Exception details are dropped, so the client sees only this text with success
                // false.
                strMessage = "Error Occured while update CC Master";
            }

            // The client reads the outcome from the success and scalar properties of this object.
            return Json(new { success = blnSuccess, scalar = strMessage }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the field configuration stored for the MergeCCMaster page so the client can
        /// decide which controls to show.
        /// </summary>
        public JsonResult GethdnCtrls(string module)
        {
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<string> lstPageName = new List<string>();
            lstPageName.Add("MergeCCMaster");
            List<PageField> lstFields = objPageFieldManager.GetList(lstPageName, false, false);

            return Json(new { success = true, scalar = lstFields }, JsonRequestBehavior.AllowGet);
        }

        void FillDropdown()
        {
            List<SelectListItem> item = new List<SelectListItem>();
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            String strfield = string.Empty;
            // Keys are field names and values are their table names; the two lists are passed to
            // GetList in matching order, so each field is looked up in its own table.
            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            {
                { "grade", "empgrade" },
                { "branch", "empbranch" },
                { "dept", "empdept" },
                { "designame", "desigmaster"},
                { "divisionName", "divisionmaster"},
                { "emp_t_code", "empinfo"},
                { "emp_name", "empinfo"},
                { "unitname", "empunit" },
                { "categoryname","empcategory" },
                { "groupname", "empgroup" }
            };
            // The placeholder goes first with an empty Value, so no master is preselected.
            item.Add(new SelectListItem { Text = "Select", Value = "" });
            List<PageField> lstPageField = objPageFieldManager.GetList(dictionary.Values.ToList<string>(), dictionary.Keys.ToList<string>(), false, false);
            // When the lookup returns null, the dropdown offers only the placeholder.
            if (lstPageField != null)
            {
                // Each caption comes from the field whose name and table match,
                // case-insensitively. If a caption is not configured, FirstOrDefault returns null
                // and the entry is shown under its master's name (its Value) instead.
                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "grade" && x.TabName.ToLower() == "empgrade").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Grade" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "branch" && x.TabName.ToLower() == "empbranch").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Branch" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "dept" && x.TabName.ToLower() == "empdept").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Department" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "designame" && x.TabName.ToLower() == "desigmaster").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Designation" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "divisionname" && x.TabName.ToLower() == "divisionmaster").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Division" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "unitname" && x.TabName.ToLower() == "empunit").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Unit" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "categoryname" && x.TabName.ToLower() == "empcategory").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Category" });

                strfield = lstPageField.Where(x => x.FieldName.ToLower() == "groupname" && x.TabName.ToLower() == "empgroup").Select(y => y.FieldCaption).FirstOrDefault();
                item.Add(new SelectListItem { Text = strfield, Value = "Group" });
                // Sets each item that has an empty caption to its Value as text; the placeholder
                // already has text and stays as it is.
                item.Where(x => string.IsNullOrEmpty(x.Text)).ToList().ForEach(x => x.Text = x.Value);
            }
            // The view builds its master dropdown from this list.
            ViewBag.MasterName = item;
        }
    }
}
