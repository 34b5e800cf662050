/*
 * Supports the reviewer ("R") side of maker-checker editing for employee master records, and
 * builds the static list of fields that are validated for this controller. The static constructor
 * fills the shared lstSessFields once for the type. The GET ReviewerEdit reloads the employee,
 * checks access with ValidateGRBR_All, prepares defaults, file links and dropdowns, then renders
 * the Add view. The POST ReviewerEdit saves through EditEmployeeData, stores the result in
 * TempData and redirects back to the GET action. That redirect either shows the form again or,
 * when the reviewer flag was set, moves on to ReviewerList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
namespace AlreRex.Areas.PayMaster.Controllers
{
    public partial class EmployeeMasterController : Controller
    {
        #region Declaration

        /// <summary>
        /// Runs once per application domain, before the type is first used, so lstSessFields is
        /// built a single time and shared by every request and controller instance.
        /// </summary>
        static EmployeeMasterController()
        {

            // Entries either carry IsSessCheckReq or are constant-backed (IsConstant), and TabName
            // groups some constant fields as EMPINFO or PersonalDetail.
            List<ValidateFields> lstFields = new List<ValidateFields>();
            lstFields.Add(new ValidateFields() { FieldName = "emp_code", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "WklyOff", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "Checker", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "MakerCode", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "MakerCheckerType", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "FirstLogFlag", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "Compid", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "SEX", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "EMPSTATUS", TabName = "EMPINFO", IsConstant = true, IsConstReq = false });
            // The three do_ date fields are the only entries here that set a FieldTypeId, all with
            // the same value 12.
            lstFields.Add(new ValidateFields() { FieldName = "do_resignOffer", IsSessCheckReq = true, FieldTypeId = 12 });
            lstFields.Add(new ValidateFields() { FieldName = "do_left", IsSessCheckReq = true, FieldTypeId = 12 });
            lstFields.Add(new ValidateFields() { FieldName = "do_resign", IsSessCheckReq = true, FieldTypeId = 12 });
            lstFields.Add(new ValidateFields() { FieldName = "no_years", IsSessCheckReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "MODE", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "MARITAL_STATUS", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "BankId", IsConstant = true, IsConstReq = false });
            lstFields.Add(new ValidateFields() { FieldName = "EMP_TYPE", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "LAB_FLAG", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "PF_FLAG", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });
            lstFields.Add(new ValidateFields() { FieldName = "ESIC_FLAG", TabName = "EMPINFO", IsConstant = true, IsConstReq = true });


            // FieldParent names the nested objPersonalDetails object, so these five entries refer
            // to members of that object rather than to the employee's own properties.
            lstFields.Add(new ValidateFields() { FieldName = "BloodGroup", TabName = "PersonalDetail", FieldParent = "objPersonalDetails", IsConstant = true, IsConstReq = false });
            lstFields.Add(new ValidateFields() { FieldName = "DisabilityType", TabName = "PersonalDetail", FieldParent = "objPersonalDetails", IsConstant = true, IsConstReq = false });
            lstFields.Add(new ValidateFields() { FieldName = "PF_Nationality", FieldParent = "objPersonalDetails", IsConstant = true, IsConstReq = false });
            lstFields.Add(new ValidateFields() { FieldName = "PF_OriginCountry", FieldParent = "objPersonalDetails", IsConstant = true, IsConstReq = false });
            lstFields.Add(new ValidateFields() { FieldName = "IsInternational", TabName = "PersonalDetail", FieldParent = "objPersonalDetails", IsConstant = true, IsConstReq = true });


            // The field is static, so this assignment replaces the list for all instances.
            lstSessFields = lstFields;
        }

        #endregion

        #region Reviewer

        #region GetCheckerEmployeeCount

        [HttpPost]
        public int GetCheckerEmployeeCount()
        {
            // Any failure while creating the managers or counting returns -1, which a caller can
            // tell apart from a real count of zero.
            try
            {
                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                // Conversion.Val reads the leading number of the setup value, so a missing item
                // becomes "", then 0, then false, and "1" becomes true.
                ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
                return objEmployeeManager.GetCheckerEmployeeCount();
            }
            catch (Exception)
            {
                return -1;
            }
        }

        #endregion GetCheckerEmployeeCount

        #region Reviewer Edit
        [MenuAccessFilter(UserAction.Edit, 195)]
        public ActionResult ReviewerEdit(int Emp_code)
        {
            // Both TempData entries read below are written by the POST ReviewerEdit just before it
            // redirects here.
            bool IsEditedReviewer = false;
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = TempData["EmployeeData"] as Employee;
            }
            if (TempData["IsEditedReviewer"] != null)
            {
                IsEditedReviewer = Convert.ToBoolean(Conversion.Val(TempData["IsEditedReviewer"]));
                // The flag is removed so that loading this page again shows the form instead of
                // repeating the redirect.
                TempData.Remove("IsEditedReviewer");
            }

            var saList = new List<SelectListItem>();

            objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);

            // GetDetails reloads the record by code, so the values taken from TempData above are
            // replaced by the stored data.
            objEmployee = GetDetails(Emp_code);
            errMsg = string.Empty;
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // If this check fails, errMsg holds the reason, which is shown as a toast before the
            // redirect to List.
            if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
            {
                // Keeps the loaded record in TempData for the next request.
                TempData["Employee"] = objEmployee;
                FillDropDown_List(objEmployee);
                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                // When do_left is empty or null this gives DateTime.MinValue, year 1, which is
                // skipped so such records stay enabled; a leaving date in 2023 viewed in 2024 disables it.
                DateTime do_left = Convert.ToDateTime(objEmployee.do_left);
                if (do_left != DateTime.MinValue && DateTime.Now.Year > do_left.Year)
                {
                    ViewBag.Disable = true;
                }
                // Only an empty string is replaced, so a null nationality or origin country stays
                // null.
                if (objEmployee.objPersonalDetails.PF_Nationality == "")
                {
                    objEmployee.objPersonalDetails.PF_Nationality = "Indian";
                }
                if (objEmployee.objPersonalDetails.PF_OriginCountry == "")
                {
                    objEmployee.objPersonalDetails.PF_OriginCountry = "INDIA";
                }
                // The three certificate uploaders share one upload path, and for each the saved
                // and displayed file names are both set to the stored certificate name.
                objEmployee.CovidCertificate1.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate1.savedFileName = objEmployee.Vac1Certi;
                objEmployee.CovidCertificate1.userFileName = objEmployee.Vac1Certi;
                objEmployee.CovidCertificate2.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate2.savedFileName = objEmployee.Vac2Certi;
                objEmployee.CovidCertificate2.userFileName = objEmployee.Vac2Certi;
                objEmployee.CovidCertificate3.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate3.savedFileName = objEmployee.BoosterVac1Certi;
                objEmployee.CovidCertificate3.userFileName = objEmployee.BoosterVac1Certi;


                objEmployee.lstMilestoneInfo = GetMileStoneList(Emp_code);

                // The null and count guards skip the loop when no milestones are returned.
                if (objEmployee.lstMilestoneInfo != null && objEmployee.lstMilestoneInfo.Count > 0)
                {
                    foreach (MilestoneInfo info in objEmployee.lstMilestoneInfo)
                    {
                        // Path.Combine joins the upload folder and saved name, and
                        // GetServerMapPath turns that into the server path that File.Exists
                        // checks.
                        string FilePath = Path.Combine(info.objFileUploader.uploadPath, info.objFileUploader.savedFileName);
                        if (!System.IO.File.Exists(CommonController.GetServerMapPath(FilePath)))
                        {
                            // Clearing the saved name when the file is missing, for example after
                            // it was deleted from disk, leaves the uploader with no file.
                            info.objFileUploader.savedFileName = string.Empty;
                        }
                    }

                }

                // This is true only after a POST where Reviewer was "Y", so a reviewer's save
                // leads on to ReviewerList instead of back to the form.
                if (IsEditedReviewer)
                {
                    return RedirectToAction("ReviewerList", new { MakerCheckerType = "R" });
                }
                else
                {
                    return View("Add", objEmployee);
                }

            }
            else
            {
                this.AddToastMessage("Error", errMsg, ToastType.Error);
                return RedirectToAction("List", new { MakerCheckerType = "R" });
            }

        }
        #endregion

        #region Allow Edit using Maker Checker

        [MenuAccessFilter(UserAction.Edit, 195)]
        [HttpPost]
        public ActionResult ReviewerEdit(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, List<HttpPostedFileBase> CustomFieldAttachement)
        {
            // Sets the type to "R" before the save, overwriting whatever value came with the
            // posted form.
            obj.MakerCheckerType = "R";
            FillDropDown_List(obj);
            bool Isedited = false;
            bool IsHoliday = false;
            // EditEmployeeData returns the updated employee and also reports through the two ref
            // flags whether the record was edited and whether a holiday case applied.
            obj = EditEmployeeData(obj, objSingleSelection, BrowsePhoto, CustomFieldAttachement, ref Isedited, ref IsHoliday);
            // TempData carries the saved object across the redirect, where the GET action reads it
            // together with the reviewer flag.
            TempData["EmployeeData"] = obj;
            if (!string.IsNullOrWhiteSpace(obj.Reviewer) && obj.Reviewer == "Y")
            {
                TempData["IsEditedReviewer"] = true;
            }
            // Redirecting after the POST means a browser refresh reloads the GET page and does not
            // resubmit the form. The employee code is passed through SpineEncryptURL.
            return RedirectToAction("ReviewerEdit", new { Emp_code = SylaTec.GlobalFunctions.SpineEncryptURL(obj.emp_code.ToString()) });
        }

        #endregion
        #endregion Reviewer
    }
}
