/*
 * Handles the employee create and edit screens in a plain mode and in maker ("M"), checker ("C")
 * and reviewer ("R") modes, all rendered through the shared "Add" view. GET actions build a blank
 * employee or load one by code, fill the dropdowns, put the model in TempData["Employee"] and show
 * the view. POST actions stamp the mode letter on the posted model and pass it to
 * SaveEmployeeDetails, which reports success through a ref flag. A failed save redisplays the view
 * with the posted data; a successful one redirects to the list for that mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using DraroTro.BO;
using SpinePayCommon.BO;
using AlreRex.Models;
using SylaTec;
using DaldeNix.BLL;
using DraroTro.BLL;
using DraroTro.BO.EmployeeInfo;
using AlreRex.Areas.GeneralUtility.Controllers;
using SpineDBHelper;
using SpinePayCommon.BLL;
using Microsoft.VisualBasic;


namespace AlreRex.Areas.PayMaster.Controllers
{
    public partial class EmployeeMasterController : Controller
    {
        #region ValidFromDate

        /// <summary>
        /// This function is used to Calculate Confrimation Date
        /// </summary>
        [HttpPost]
        public JsonResult CalculateConfirmationDate(DateTime do_join)
        {
            // Starts as the default DateTime (year 1) and is replaced only when the joining date
            // passes validation.
            DateTime LastEndDate = new DateTime().Date;
            String InvalidMsg = String.Empty;
            EmployeeManager _emp = new EmployeeManager(objSpineUserIdentity);
            // InputDate writes its reason into InvalidMsg, but the failure branch returns only
            // success=false, so the caller never receives that text.
            if (Validate.InputDate(do_join, ref InvalidMsg) == true)
            {

                // Converting a value that is already a DateTime returns it unchanged; the manager
                // works out the confirmation date from the joining date.
                LastEndDate = _emp.CalculateConfirmationDate(Convert.ToDateTime(do_join));

                // The client should check success before reading ConfirmDate, because the failure
                // response has no ConfirmDate member.
                return Json(new { success = true, ConfirmDate = LastEndDate }, JsonRequestBehavior.AllowGet);

            }
            else
            {
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }



        #endregion

        #region Add
        /// <summary>
        /// This function is used to Add Employee Data.
        /// </summary>
        [SkipDecryptActionParam]
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 41)]
        public ActionResult Add()
        {
            objEmployee = new Employee();
            // The licence data is looked up by the user's key; a null result means the key did not
            // validate, so the form is refused and the user goes back to List.
            SpineEssData.SpineEssData lic = AlreRex.Models.General.GetEssData(objSpineUserIdentity.UserKey);
            if (lic == null)
            {
                this.AddToastMessage("Error", "Validate to failed your key. Your application may not function properly", ToastType.Error);
                return RedirectToAction("List");
            }
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            // Counts only active employees, and the licence limit is compared against that number.
            int count = objEmployeeManager.GetActiveEmployeeCount();

            // The test is >=, so the form is blocked once the limit is reached: with MaxEmpCount
            // 50, a count of 49 opens the form and a count of 50 does not.
            if (count >= lic.MaxEmpCount)
            {
                this.AddToastMessage("Error", String.Format("Number of licensed employee(s) utilized. Available licensed count : {0}", lic.MaxEmpCount), ToastType.Error);
                return RedirectToAction("List");
            }

            FillDropDown_List(objEmployee);
            // TempData keeps the blank model for the next request only.
            TempData["Employee"] = objEmployee;
            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);

            // A missing setup item or a null SetupValue becomes "", which Val reads as 0 and so
            // false; "1" gives 1.0 and so true. Val reads only the leading number, so "1abc" also
            // gives true.
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

            return View(objEmployee);
        }


        /// <summary>
        /// This function is used to call Add View of Employee Data. With MakerCheckerType
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 147)]
        [ActionName("Maker")]
        public ActionResult Maker()
        {
            // Dropdowns are filled from this blank employee even when a model carried over in
            // TempData["EmployeeData"] replaces it further down.
            objEmployee = new Employee();
            ViewBag.MakerCheckerType = "M";
            FillDropDown_List(objEmployee);
            TempData["Employee"] = objEmployee;

            // A model left in TempData["EmployeeData"] by an earlier request is shown in place of
            // the blank one, so its entered values reappear.
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = (TempData["EmployeeData"] as Employee);
            }
            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // The mode is set after the possible swap, so a restored model is also marked as
            // maker.
            objEmployee.MakerCheckerType = "M";
            return View("Add", objEmployee);
        }


        /// <summary>
        /// This function is used to call Add View of Employee Data. With MakerCheckerType
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 148)]
        [ActionName("Checker")]
        public ActionResult Checker()
        {
            objEmployee = new Employee();
            // Unlike Maker, this action does not set ViewBag.ReviewerReq.
            ViewBag.MakerCheckerType = "C";
            FillDropDown_List(objEmployee);
            TempData["Employee"] = objEmployee;
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = (TempData["EmployeeData"] as Employee);
            }
            objEmployee.MakerCheckerType = "C";

            return View("Add", objEmployee);
        }
        /// <summary>
        /// Reviewer entry form: it follows the checker flow exactly but marks the model "R" and
        /// uses its own menu id.
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 195)]
        [ActionName("Reviewer")]
        public ActionResult Reviewer()
        {
            objEmployee = new Employee();
            ViewBag.MakerCheckerType = "R";
            FillDropDown_List(objEmployee);
            TempData["Employee"] = objEmployee;
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = (TempData["EmployeeData"] as Employee);
            }
            objEmployee.MakerCheckerType = "R";

            return View("Add", objEmployee);
        }
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 195)]
        [HttpPost]
        public ActionResult Reviewer(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto)
        {

            // The mode is set before saving so SaveEmployeeDetails handles the record as a
            // reviewer entry.
            obj.MakerCheckerType = "R";
            Boolean blnResult = false;
            // The final argument is passed as null in every save call in this file.
            obj = SaveEmployeeDetails(obj, objSingleSelection, BrowsePhoto, ref blnResult, null);

            if (blnResult == false)
            {
                // On failure the posted model goes back into the shared view so the user's input
                // is kept.
                return View("Add", obj);
            }
            return RedirectToAction("ReviewerList", "EmployeeMaster", new { MakerChecker = obj.MakerCheckerType });
        }
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 41)]
        [HttpPost]
        public ActionResult Add(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto)
        {

            Boolean blnResult = false;
            // Plain Add does not set MakerCheckerType. Whatever value was posted reaches the save
            // and is passed on to List as the MakerChecker route value.
            obj = SaveEmployeeDetails(obj, objSingleSelection, BrowsePhoto, ref blnResult, null);
            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // ReviewerReq is read again after the save because a failed save redisplays the view,
            // which also needs the value.
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            if (blnResult == false)
            {
                // With no view name given, MVC resolves to "Add" because that is the action name.
                return View(obj);
            }
            return RedirectToAction("List", "EmployeeMaster", new { MakerChecker = obj.MakerCheckerType });
        }

        /// <summary>
        /// This function is used to Add Employee Data With maker checker type
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 147)]
        [HttpPost]
        public ActionResult Maker(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto)
        {
            // Marked as maker before saving. A successful save lands on MakerList rather than
            // List.
            obj.MakerCheckerType = "M";
            Boolean blnResult = false;
            obj = SaveEmployeeDetails(obj, objSingleSelection, BrowsePhoto, ref blnResult, null);
            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));


            if (blnResult == false)
            {
                return View("Add", obj);
            }
            return RedirectToAction("MakerList", "EmployeeMaster", new { MakerChecker = obj.MakerCheckerType });
        }

        /// <summary>
        /// This function is used to Add Employee Data in checker
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(UserAction.Add, 148)]
        [HttpPost]
        public ActionResult Checker(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto)
        {
            // Marked as checker before saving. A successful save goes to CheckerList; ReviewerReq
            // is not set on this path.
            obj.MakerCheckerType = "C";
            Boolean blnResult = false;
            obj = SaveEmployeeDetails(obj, objSingleSelection, BrowsePhoto, ref blnResult, null);

            if (blnResult == false)
            {
                return View("Add", obj);
            }
            return RedirectToAction("CheckerList", "EmployeeMaster", new { MakerChecker = obj.MakerCheckerType });
        }
        #endregion

        #region Edit
        /// <summary>
        /// This function is used to Edit Employee Data.
        /// </summary>
        [StoreFieldsSess]
        [AlreRex.Models.MenuAccessFilter(UserAction.Edit, 41)]
        public ActionResult Edit(int Emp_code)
        {
            List<SelectListItem> items = new List<SelectListItem>();
            objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            // Loads the full record for the code. All later steps, and the access check, work on
            // this loaded object.
            objEmployee = GetDetails(Emp_code);
            errMsg = string.Empty;
            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // Fills errMsg on failure; that message becomes the toast on the redirect branch.
            if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
            {
                // The loaded model is kept in TempData for the following request, just as the Add
                // form does with its blank model.
                TempData["Employee"] = objEmployee;

                FillDropDown_List(objEmployee);

                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);

                // The MinValue test excludes employees without a leaving date. The form is locked
                // only when the leaving date is strictly before today: a date two days ago locks
                // it, while today's date does not.
                DateTime Left_Date = Convert.ToDateTime(objEmployee.do_left);
                if (Left_Date != DateTime.MinValue && DateTime.Today > Left_Date)
                {
                    ViewBag.Disable = true;
                }

                // Only an empty string is defaulted; a null nationality or origin country is left
                // as it is.
                if (objEmployee.objPersonalDetails.PF_Nationality == "")
                {
                    objEmployee.objPersonalDetails.PF_Nationality = "Indian";
                }
                if (objEmployee.objPersonalDetails.PF_OriginCountry == "")
                {
                    objEmployee.objPersonalDetails.PF_OriginCountry = "INDIA";
                }



                // The three certificate uploaders share the COVID certificate folder, and each
                // uses the stored file name as both its saved name and its user-facing name.
                objEmployee.CovidCertificate1.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate1.savedFileName = objEmployee.Vac1Certi;
                objEmployee.CovidCertificate1.userFileName = objEmployee.Vac1Certi;


                objEmployee.CovidCertificate2.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate2.savedFileName = objEmployee.Vac2Certi;
                objEmployee.CovidCertificate2.userFileName = objEmployee.Vac2Certi;


                objEmployee.CovidCertificate3.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate3.savedFileName = objEmployee.BoosterVac1Certi;
                objEmployee.CovidCertificate3.userFileName = objEmployee.BoosterVac1Certi;

                // Milestones are loaded separately. Any whose file is no longer on disk has its
                // saved file name blanked, so the model does not name a missing file.
                objEmployee.lstMilestoneInfo = this.GetMileStoneList(Emp_code);
                if (objEmployee.lstMilestoneInfo != null && objEmployee.lstMilestoneInfo.Count > 0)
                {
                    foreach (MilestoneInfo milestoneInfo in objEmployee.lstMilestoneInfo)
                    {
                        // Path.Combine throws if either the upload path or the saved file name is
                        // null.
                        string mymilestoneFilePath = Path.Combine(milestoneInfo.objFileUploader.uploadPath, milestoneInfo.objFileUploader.savedFileName);
                        if (!System.IO.File.Exists(CommonController.GetServerMapPath(mymilestoneFilePath)))
                        {
                            milestoneInfo.objFileUploader.savedFileName = string.Empty;
                        }
                    }
                }



                return View("Add", objEmployee);
            }
            else
            {
                //validation of group and branch on edit page
                this.AddToastMessage("Error", this.errMsg, ToastType.Error);
                return RedirectToAction("List");
            }
        }

        [AlreRex.Models.MenuAccessFilter(UserAction.Edit, 147)]
        public ActionResult MakerEdit(int Emp_code)
        {
            // Set from TempData["IsEditedMaker"], which is removed after reading, so the redirect
            // below happens once and later visits open the form again.
            Boolean IsEdited = false;
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = (TempData["EmployeeData"] as Employee);
            }
            if (TempData["IsEditedMaker"] != null)
            {
                IsEdited = Convert.ToBoolean(Conversion.Val(TempData["IsEditedMaker"]));
                TempData.Remove("IsEditedMaker");
            }
            List<SelectListItem> items = new List<SelectListItem>();
            objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            // The record is always reloaded from the database here, replacing any model taken from
            // TempData["EmployeeData"] above.
            objEmployee = GetDetails(Emp_code);
            errMsg = string.Empty;

            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
            {
                TempData["Employee"] = objEmployee;

                FillDropDown_List(objEmployee);

                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);

                DateTime Left_Date = Convert.ToDateTime(objEmployee.do_left);
                // This lock compares calendar years, not whole dates. A leaving date in an earlier
                // year locks the form, while one earlier in the current year leaves it editable.
                if (Left_Date != DateTime.MinValue && DateTime.Now.Year > Left_Date.Year)
                {
                    ViewBag.Disable = true;
                }

                if (objEmployee.objPersonalDetails.PF_Nationality == "")
                {
                    objEmployee.objPersonalDetails.PF_Nationality = "Indian";
                }
                if (objEmployee.objPersonalDetails.PF_OriginCountry == "")
                {
                    objEmployee.objPersonalDetails.PF_OriginCountry = "INDIA";
                }

                objEmployee.CovidCertificate1.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate1.savedFileName = objEmployee.Vac1Certi;
                objEmployee.CovidCertificate1.userFileName = objEmployee.Vac1Certi;

                objEmployee.CovidCertificate2.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate2.savedFileName = objEmployee.Vac2Certi;
                objEmployee.CovidCertificate2.userFileName = objEmployee.Vac2Certi;

                objEmployee.CovidCertificate3.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate3.savedFileName = objEmployee.BoosterVac1Certi;
                objEmployee.CovidCertificate3.userFileName = objEmployee.BoosterVac1Certi;

                // The same milestone check as Edit: a saved file name is cleared when its file
                // cannot be found under the mapped server path.
                objEmployee.lstMilestoneInfo = this.GetMileStoneList(Emp_code);
                if (objEmployee.lstMilestoneInfo != null && objEmployee.lstMilestoneInfo.Count > 0)
                {
                    foreach (MilestoneInfo milestoneInfo in objEmployee.lstMilestoneInfo)
                    {
                        string mymilestoneFilePath = Path.Combine(milestoneInfo.objFileUploader.uploadPath, milestoneInfo.objFileUploader.savedFileName);
                        if (!System.IO.File.Exists(CommonController.GetServerMapPath(mymilestoneFilePath)))
                        {
                            milestoneInfo.objFileUploader.savedFileName = string.Empty;
                        }
                    }
                }


                // All of the loading above runs even when the action ends in a redirect to
                // MakerList.
                if (IsEdited == false)
                {
                    return View("Add", objEmployee);
                }
                else
                {
                    //if maker get modify page on edit details return to makerlist
                    return RedirectToAction("MakerList", new { MakerChecker = "M" });
                }

            }
            else
            {
                //validation of group and branch on edit page
                this.AddToastMessage("Error", this.errMsg, ToastType.Error);
                // A failed group or branch check returns the user to List with the maker route
                // value, not to MakerList.
                return RedirectToAction("List", new { MakerChecker = "M" });

            }
        }
        #endregion

    }
}
