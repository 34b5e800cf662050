/*
 * Backs the employee-master screens of a maker, checker and reviewer approval flow. Three list
 * actions share one "List" view and differ only in the module tag and setup flag they put in
 * ViewBag. JSON actions approve employees, assign maker and checker codes, check whether the
 * current user may act, and turn candidate records into employee records while writing error and
 * duplicate log files. Each section action passes the posted Employee to its save helper, rebuilds
 * it with PopulateSingleSelection, reloads that section's list after a successful save, fills
 * drop-downs and redirects to the referring page.
 */
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BLL.EmployeeInfo;
using DraroTro.BLL.Recruitment;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.BO.Recruitment;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using static SpineEssData.SpineEssData;

namespace AlreRex.Areas.PayMaster.Controllers
{
    public partial class EmployeeMasterController : Controller
    {
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 147)]
        [SkipDecryptActionParam]
        public ActionResult MakerList(string type)
        {
            ViewBag.Module = "emp_maker";
            AppSetUpManager appSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
            // Val parses the leading number of the setup text and ToBoolean treats any nonzero
            // value as true. So "1" gives true, "0" gives false, and a missing item falls back to
            // "", which also gives false.
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // Only the maker list gets this status filter. "All" is preselected, and "N" and "Y"
            // are the values sent for in-process and approved.
            ViewBag.MakerCheckerStatus = new List<SelectListItem> { new SelectListItem { Text = "All", Value = "All", Selected = true }, new SelectListItem { Text = "In Process", Value = "N" }, new SelectListItem { Text = "Approved", Value = "Y" } };
            return View("List");
        }

        [MenuAccessFilter(AlreRex.Models.UserAction.View, 148)]
        [SkipDecryptActionParam]
        public ActionResult CheckerList(string type)
        {
            AppSetUpManager appSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(appSetUpManager.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            ViewBag.Module = "emp_checker";
            return View("List");
        }

        [MenuAccessFilter(AlreRex.Models.UserAction.View, 195)]
        [SkipDecryptActionParam]
        public ActionResult ReviewerList(string type)
        {
            AppSetUpManager appSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
            // Unlike the maker and checker lists, this flag is read from the EmployeeMakerChecker
            // item, with the same Val conversion.
            ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(appSetUpManager.GetItem("Masters", "EmployeeMakerChecker")?.SetupValue ?? ""));
            ViewBag.Module = "emp_reviewer";
            return View("List");
        }

        public ActionResult ApproveEmployee(List<int> selected, string type)
        {
            try
            {

                objEmployeeManager = new DraroTro.BLL.EmployeeManager(this.objSpineUserIdentity);
                // selected and type go to the manager as posted, and its status is returned to the
                // client as is.
                var status = objEmployeeManager.ApproveEmployee(selected, type);
                AppSetUpManager appSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
                ViewBag.ReviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(appSetUpManager.GetItem("Masters", "EmployeeMakerChecker")?.SetupValue ?? ""));
                return Json(new { valid = true, status = status }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any exception, from the manager or the setup lookup, yields valid false without
                // the exception text.
                return Json(new { valid = false }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult SaveMakerChecker(string type, int emp_code, int? makerCode, int? checkerCode)
        {
            try
            {
                objEmployeeManager = new DraroTro.BLL.EmployeeManager(this.objSpineUserIdentity);
                // A null makerCode or checkerCode is passed through as null. The client sees only
                // valid true on success.
                var status = objEmployeeManager.SaveMakerChecker(type, emp_code, makerCode, checkerCode);
                return Json(new { valid = true }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { valid = false }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult CheckMakerCheckerAuth(string type)
        {
            try
            {
                string msg = "";
                var objEssData = CommonController.ReturnEssData();
                // The rules apply only when the ESS data enables maker-checker. Otherwise msg
                // stays empty and the caller gets valid true with no message.
                if (objEssData.MakerChecker)
                {
                    AppSetUpManager appSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
                    AppSetUp objAppSetUp = appSetUpManager.GetItem("Masters", "EmployeeMakerChecker");
                    // If GetItem returns null here, reading SetupValue throws and the catch
                    // answers valid false.
                    if (objAppSetUp.SetupValue != "1")
                    {
                        msg = "Please select option for employee master to implement authorization rule for payroll users";
                    }
                    // Each later rule runs only while msg is still empty, so only the first
                    // failing rule is reported. A UserMapId of zero or less fails this rule.
                    if (!(this.objSpineUserIdentity.UserMapId > 0) && msg == "")
                    {
                        msg = "Please map the employee with payroll users to implement authorization rule";
                    }
                    objAppSetUp = appSetUpManager.GetItem("Masters", "ReviewerReq");
                    // Only type "R" checks the reviewer flag, and a missing ReviewerReq item skips
                    // this rule instead of throwing.
                    if (objAppSetUp != null && objAppSetUp.SetupValue != "1" && type == "R" && msg == "")
                    {
                        msg = "Reviewer Setup is not activated. Contact to your administrator.";

                    }
                }
                // valid true with an empty msg means every applicable rule passed. A non-empty msg
                // is the reason the user may not proceed.
                return Json(new { valid = true, msg }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { valid = false }, JsonRequestBehavior.AllowGet);
            }
        }

        public JsonResult GetCandidateEmpList(string fromDate, string toDate)
        {
            List<CanEmpInfo> objCandidateList = null;
            try
            {
                objCandidateManager = new CanEmpInfoManager(this.objSpineUserIdentity);
                objCandidateList = objCandidateManager.GetCandidateMast(fromDate, toDate);
                // valid is false only when the manager returns null, so an empty list still counts
                // as valid.
                JsonResult objResult = Json(new { valid = objCandidateList == null ? false : true, data = objCandidateList }, JsonRequestBehavior.AllowGet);
                // Lifted to the maximum so large candidate lists do not exceed the serializer's
                // default length limit.
                objResult.MaxJsonLength = int.MaxValue;
                return objResult;
            }
            catch (Exception ex)
            {
                // data is normally null here, because the list is assigned only after
                // GetCandidateMast returns.
                JsonResult objResult = Json(new { valid = false, data = objCandidateList }, JsonRequestBehavior.AllowGet);
                return objResult;
            }
        }



        [HttpPost]
        public JsonResult SaveCandidateRecords(List<CanEmpInfo> lstEmp, bool isMakerChecker = false)
        {
            string duplicateLogs = "";
            // Result carries error text for records that were not saved, and duplicateLogs carries
            // the duplicate report. An empty string in either means nothing to report.
            string Result = objCandidateManager.SaveCandidateRecords(lstEmp, isMakerChecker, out duplicateLogs);
            string msg = "";
            // The error log name joins the current year and the current millisecond. The duplicate
            // file name below uses a full timestamp down to milliseconds.
            string file = "CandidateTranfer" + DateTime.Now.Year + DateTime.Now.Millisecond + ".txt";
            string dupFileName = DuplicateLogfileName + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";
            string dupPath = string.Empty;
            string ErrMsg = string.Empty;
           
            // Errors go to the transfer error folder under the file name without its .txt
            // extension. Setting msg here is what later makes valid false.
            if (!string.IsNullOrWhiteSpace(Result) && Result.Length > 0) {
                string errPath = CommonController.GetServerMapPath(CommonController.CompanyTransferErrFilePath);
                msg = this.GetResStrValue("msgEmpDataNaveBeenSaved");//"For some employees data is/are not saved please refer error file";
                ExceptionHandler.LogErrorInFile(errPath, Path.GetFileNameWithoutExtension(file), Result.ToString());
            }

            if (!string.IsNullOrWhiteSpace(duplicateLogs) && duplicateLogs.Length > 0)
            {
                // The duplicate folder is created on first use, and any file with the same name is
                // removed before the report is written.
                dupPath = CommonController.GetServerMapPath($"{DuplicateLogGeneratePath}/");
                ErrMsg = this.GetResStrValue("msgEmpNumberDuplicate");//"Aadhar/Pan/Bank Acc No. seems to be duplicate, it may assign to some other employees, please view list.";
                if (!System.IO.Directory.Exists(dupPath))
                    System.IO.Directory.CreateDirectory(dupPath);

                if (System.IO.File.Exists(dupPath + dupFileName))
                    System.IO.File.Delete(dupPath + dupFileName);

                if (duplicateLogs.Length > 0)
                {
                    using (System.IO.StreamWriter file1 = new System.IO.StreamWriter(dupPath + dupFileName))
                    {
                        file1.Write(duplicateLogs);
                    }
                }
            }
            // file and duplicateLogsExists both follow Result, while dupFile follows
            // duplicateLogs. valid is true whenever no save errors were logged, so duplicates
            // alone leave valid true with dupMsg set.
            var objResult = Json(new { valid = string.IsNullOrWhiteSpace(msg) ? true : false, duplicateLogsExists = Result.Length > 0 ? true : false,msg, file = Result.Length > 0 ? file : "",dupMsg = ErrMsg, dupFile = duplicateLogs.Length > 0  ? dupFileName : "" }, JsonRequestBehavior.AllowGet);
            objResult.MaxJsonLength = int.MaxValue;
            return objResult;
        }

        #region Personal Details Section
        [ValidateFieldsSess("List")]
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult PersonalDetailsPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            PersonalDetail objPersonalDetail = obj.objPersonalDetails;
            bool saved = SavePersonalDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            FillDropDown_List(obj);
            // The redirect sends the browser back to the referring page, which the browser then
            // requests again.
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }

        [MenuAccessFilter(new[] { UserAction.Delete }, new[] { 41, 147, 148 })]
        public ActionResult DeletePersonalDetails(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            string res = string.Empty;
            objPersonalDetailManager = new PersonalDetailManager(objSpineUserIdentity);
            // Deletion takes the whole posted Employee. The page then reloads through the
            // referrer, just as after the save actions.
            res = objPersonalDetailManager.Delete(obj);

            obj = PopulateSingleSelection(obj, objSingleSelection);
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        #region Contact & Payment Details Section
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult EmpInfo_IntPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            EmpInfo_Int objEmpInfo_Int = obj.objEmpInfo_Int;
            bool saved = SaveEmpInfo_IntDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        #region Qualification Details Section
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult QualificationDetailsPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            // The posted qualification list and the hidden-control list from GethdnCtrlsList are
            // stored in controller fields before SaveQualificationDetails runs.
            lstQualification = obj.lstQualification;
            lstPageField = GethdnCtrlsList("");
            bool saved = SaveQualificationDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            if (saved)
            {
                // After a successful save the list is read back by emp_code. An empty result is
                // stored as null rather than as an empty list.
                lstQualification = GetQualificationDetails(obj.emp_code);
                if (lstQualification != null && lstQualification.Count > 0)
                {
                    obj.lstQualification = lstQualification;
                }
                else
                {
                    obj.lstQualification = null;
                }
            }
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        /// <summary>
        /// Json is called without AllowGet, so MVC refuses this result on a GET request.
        /// CommonFunctions.CalculateAge does the age arithmetic.
        /// </summary>
        public JsonResult CalculateAge(DateTime Date)
        {
            int Age = CommonFunctions.CalculateAge(Date);
            return Json(Age);
        }

        #region Family Details Section
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult FamilyDetailPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            // The posted family list is kept in the shared field first. After a save it is
            // replaced by the stored rows, or by null when none are returned.
            lstFamilyMembers = obj.lstFamily;
            bool saved = SaveFamilyDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            if (saved)
            {
                lstFamilyMembers = GetFamilyMembersDetails(obj.emp_code);
                if (lstFamilyMembers != null && lstFamilyMembers.Count > 0)
                {
                    obj.lstFamily = lstFamilyMembers;
                }
                else
                {
                    obj.lstFamily = null;
                }
            }
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        #region Policy & Beneficiary Details
        /// <summary>
        /// This action has no HttpPost attribute, so unlike the other section saves it also answers
        /// GET requests.
        /// </summary>
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        public ActionResult PolicyDetailsPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            bool saved = SavePolicyDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            if (saved)
            {
                // Stored policies are reloaded only when SavePolicyDetails reports success.
                // Otherwise obj keeps the posted list.
                lstPolicies = GetPoliciesDetails(obj.emp_code);
                if (lstPolicies != null && lstPolicies.Count > 0)
                {
                    obj.lstPoliciesDetail = lstPolicies;
                }
                else
                {
                    obj.lstPoliciesDetail = null;
                }
            }
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        #region Visa Details Section
        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult VisaDetailPartial(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            // Family members are loaded once, so each non-self visa row can be matched to a Mem_Id
            // by member name.
            FamilyMembersManager objFamilyManager = new FamilyMembersManager(objSpineUserIdentity);
            var objFaimlies = objFamilyManager.GetList(obj.emp_code);
            List<VisaInfo> tmpLst = new List<VisaInfo>();
            lstVisaInfo = obj.lstVisaInfo;
            if (lstVisaInfo != null && lstVisaInfo.Count > 0)
            {
                for (int i = 0; i < lstVisaInfo.Count; i++)
                {
                    var objVisaInfo = lstVisaInfo[i];
                    // Rows without a document are added to tmpLst unchanged. Only rows with a
                    // VisaDoc are renamed.
                    if (!string.IsNullOrEmpty(objVisaInfo.VisaDoc))
                    {
                        string docName = string.Empty;
                        // "self" matches in any letter case. It gets Mem_Id 0 and a name of the
                        // form empTCode_timestamp.ext, with no member part.
                        if (objVisaInfo.MemName.ToUpper() == "SELF")
                        {
                            objVisaInfo.Mem_Id = 0;
                            // AddSeconds(i) offsets each row's timestamp, so rows 0 and 1 posted
                            // together get names one second apart and do not overwrite each other.
                            docName = string.Format("{0}_{1}{2}", obj.emp_t_code, DateTime.Now.AddSeconds(i).ToString("ddMMyyyyHHmmss"), Path.GetExtension(objVisaInfo.VisaDoc));
                        }
                        else
                        {
                            // When no family member matches, FirstOrDefault gives null and
                            // Convert.ToInt32(null) gives 0, the same id used for self.
                            objVisaInfo.Mem_Id = Convert.ToInt32(objFaimlies?.Where(x => x.MemName == objVisaInfo.MemName && x.objEmployee.emp_code == obj.emp_code).FirstOrDefault()?.Mem_Id);
                            docName = string.Format("{0}_{1}_{2}{3}", obj.emp_t_code, objVisaInfo.Mem_Id, DateTime.Now.AddSeconds(i).ToString("ddMMyyyyHHmmss"), Path.GetExtension(objVisaInfo.VisaDoc));
                        }
                        string visaDocFolder = CommonController.GetServerMapPath(VisaDocPath);
                        string sourceDocPath = CommonController.GetServerMapPath(VisaDocPath + objVisaInfo.VisaDoc);
                        string targetDocPath = CommonController.GetServerMapPath(VisaDocPath + docName);
                        // Both paths must resolve inside the visa folder, so a VisaDoc such as
                        // ..\x.pdf is not moved. The move also needs the source file to exist.
                        if (IsInsideFolder(visaDocFolder, sourceDocPath) && IsInsideFolder(visaDocFolder, targetDocPath) && System.IO.File.Exists(sourceDocPath))
                        {
                            System.IO.File.Move(sourceDocPath, targetDocPath);
                        }
                        // VisaDoc takes the new name even when the move was skipped.
                        objVisaInfo.VisaDoc = docName;
                    }
                    tmpLst.Add(objVisaInfo);

                }
                obj.lstVisaInfo = tmpLst;
            }
            bool saved = SaveVisaDetails(obj);
            obj = PopulateSingleSelection(obj, objSingleSelection);
            if (saved)
            {
                lstVisaInfo = GetVisaInfoDetails(obj.emp_code);
                if (lstVisaInfo != null && lstVisaInfo.Count > 0)
                {
                    obj.lstVisaInfo = lstVisaInfo;
                }
                else
                {
                    obj.lstVisaInfo = null;
                }
            }
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }
        #endregion

        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            // Example: base C:\docs\visa becomes root C:\docs\visa\. C:\docs\visa\..\x.pdf
            // resolves to C:\docs\x.pdf and fails. C:\docs\visaOld\a.pdf also fails, because of
            // the trailing separator.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses . and .. segments before the prefix test, and the test ignores
            // letter case.
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #region Statutory Info

        [MenuAccessFilter(new[] { UserAction.Add, UserAction.Edit }, new[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult SatutoryDetail(DraroTro.BO.Employee obj, DraroTro.BO.SingleSelection objSingleSelection)
        {
            // Unlike the other sections, PopulateSingleSelection runs before the save here, so
            // SaveSatutoryDetails receives the object it returns.
            obj = PopulateSingleSelection(obj, objSingleSelection);
            bool saved = SaveSatutoryDetails(obj);
            FillDropDown_List(obj);
            return Redirect(HttpContext.Request.UrlReferrer.ToString());
        }

        #endregion
    }
}
