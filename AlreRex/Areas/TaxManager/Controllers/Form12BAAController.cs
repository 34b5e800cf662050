/*
 * Serves the Form12BAA pages. Index fills the signatory and HTML template lists, the employee list
 * is fetched for a financial-year range, and form data is built from chosen macros. The page's
 * rendered HTML is then posted back and turned into a PDF, either streamed to the browser or saved
 * on the server. Each action builds its own manager from the user identity that the constructor
 * reads from session. Saved PDFs are named database_employeeCode_Form12BAA, and SetDownloadLink
 * checks for that same name so listed employees can carry a link to a form already generated.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SpinePayCommon.BLL;
using WinLibrary = SylaTec;
using AlreRex.Models;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BLL;
using System.IO;
using AlreRex.Areas.GeneralUtility.Controllers;
using DaldeNix.BLL;
using DaldeNix.BLL.Tax;

namespace AlreRex.Areas.TaxManager.Controllers
{
    public class Form12BAAController : Controller
    {
        /// <summary>
        /// Identity read from session in the constructor; stays null when the session holds no
        /// entry, and every manager below is built from it.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        UserSpineManager objUserSpineManager = null;
        Form16Manager objForm16Manager = null;
        MacroMasterManager objMacroMasterManager = null;
        /// <summary>
        /// Folder for saved PDFs; GenratePDFFile appends a "/" to this instance copy before using
        /// it.
        /// </summary>
        private string Form12BAAGenratePath = CommonController.Form12BAAGenratePath;
        private string Form12BAATemplatePath = CommonController.Form12BAATemplatePath;
        /// <summary>
        /// Database name from the connection string, used as the first part of every PDF file name;
        /// empty when no session identity was found.
        /// </summary>
        string mDbName = string.Empty;
        public Form12BAAController()
        {
            // The session key is "SpineUserIdentity" followed by the session ID, so each session
            // reads only its own encrypted identity object.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = WinLibrary.Validate.Decrypt_Deserialize_Object<SpinePayCommon.BO.SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
                mDbName = objUserSpineManager.GetDataBaseNameFromConnectionString();
                ViewBag.Title = "Form12BAA";
            }
        }

        [MenuAccessFilter(UserAction.View, 197)]
        public ActionResult Index()
        {
            FillDropDowns();
            GetAccessRights();
            return View(new StandardFilters());
        }


        [MenuAccessFilter(UserAction.View, 197)]
        public JsonResult GetForm16EmployeeList(StandardFilters objStandardFilters, int FromPeriod, int ToPeriod
            , int SignId)
        {
            string ErrorMsg = string.Empty;

            // Periods are years: FromPeriod N gives April 1 of year N and ToPeriod N+1 gives March
            // 31 of year N+1, one financial year.
            DateTime From_Date = new DateTime(FromPeriod, 4, 1);
            DateTime To_Date = new DateTime(ToPeriod, 3, 31);
            
            objForm16Manager = new Form16Manager(objSpineUserIdentity);
            List<PaySlipFilter> lstEmpList = objForm16Manager.GetForm16EmployeeList(objStandardFilters, From_Date, To_Date);
            if (lstEmpList == null || lstEmpList.Count == 0)
            {
                ErrorMsg = "No employee found";
            }
            else
            {
                if(lstEmpList!=null)
                {
                    // Each employee gets a FileUploder filled by SetDownloadLink, so the client
                    // can see whether a saved PDF already exists for that employee.
                    foreach(PaySlipFilter objPaySlipFilter in lstEmpList)
                    {
                        objPaySlipFilter.objFileUploader = new FileUploder();
                        SetDownloadLink(objPaySlipFilter.EmpTCode, objPaySlipFilter.objFileUploader);
                    }
                }
            }


            // success is false for both a null and an empty list, and ErrorMsg is set in those
            // same cases.
            var obj = new
            {
                success = (lstEmpList == null || lstEmpList.Count == 0) ? false : true,
                ErrorMsg = ErrorMsg,
                lstEmpList = lstEmpList
            };

            return Json(obj, JsonRequestBehavior.AllowGet);
        }


        [MenuAccessFilter(UserAction.View, 197)]
        [HttpPost]
        public JsonResult GetForm12BAAData(StandardFilters objStandardFilters,
            List<MacroTemplate> lstMacroName, int FromPeriod, int ToPeriod, int SignId,DateTime PrintDate, 
            string place,string MadeOrDec)
        {
            string ErrorMsg = string.Empty;
            objForm16Manager = new Form16Manager(objSpineUserIdentity);
            // The manager may put an error text into ErrorMsg through ref. The returned
            // dictionary's string-list keys are not sent on; only the macro lists go to the
            // client.
            Dictionary<List<string>, List<MacroTemplate>> lstTaxTemplateList = objForm16Manager.GetForm12BAAData(objStandardFilters, lstMacroName,
                                                                FromPeriod, ToPeriod, SignId,PrintDate,place,MadeOrDec, ref ErrorMsg);
            if (lstTaxTemplateList != null)
            {
                Dictionary<string, List<MacroTemplate>> lstDict = new Dictionary<string,List<MacroTemplate>>();
                foreach (var objDict in lstTaxTemplateList)
                {
                    lstDict.Add("",  objDict.Value);
                }

                return Json(new
                {
                    success = true,
                    data = lstDict
                }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                bool IsNotRecordsFound = false;
                // A null result with no error text from the manager is treated as "no records",
                // which the client can tell apart from a real error through IsNotRecordsFound.
                if (Convert.ToString(ErrorMsg ?? "").Trim() == string.Empty)
                {
                    ErrorMsg = "No details available.";
                    IsNotRecordsFound = true;
                }

                return Json(new
                {
                    success = false,
                    ErrorMsg = ErrorMsg,
                    IsNotRecordsFound = IsNotRecordsFound,
                }, JsonRequestBehavior.AllowGet);
            }

        }

        [MenuAccessFilter(UserAction.View, 197)]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult DownloadForm12BAA(string htmlData, string templateName,
          string emp_T_code,
                               int empcode, bool addPass)
        {
            string ReportFileName = string.Empty;
            string pdfPassword = string.Empty;
            string extraWatermark = string.Empty;
            // With emp_T_code "E101" and database "pay", this gives "pay_E101_Form12BAA", the same
            // pattern GenratePDFFile saves under.
            ReportFileName = string.Format("{0}_{1}_{2}", mDbName, emp_T_code, "Form12BAA");
            // Template values from FillDropDowns begin with "../"; that text is removed before the
            // path is resolved.
            templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
            if (!addPass)
            {
                // When addPass is false the per-employee name is replaced by one shared name for a
                // combined download.
                ReportFileName = "Multiple Form12BAA";
            }
            // This overload returns the PDF as the action result instead of writing it to disk.
            return PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, ReportFileName, extraWatermark, null);
        }
        [MenuAccessFilter(UserAction.View, 197)]
        [HttpPost]
        public JsonResult GenratePDFFile(string htmlData, string templateName, int empcode, string emptcode)
        {
            try
            {
                string ReportFileName = string.Empty;
                string pdfPassword = string.Empty;
                string extraWatermark = string.Empty;

                // Rejects an employee code holding characters not allowed in file names, since it
                // becomes part of the saved file name. A null code passes this check.
                if (emptcode != null && emptcode.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    return Json(
                             new
                             {
                                 IsPdfGenerated = false,
                             }, JsonRequestBehavior.AllowGet);
                }

                ReportFileName = string.Format("{0}_{1}_{2}", mDbName, emptcode, "Form12BAA");
                Form12BAAGenratePath = string.Format("{0}/", Form12BAAGenratePath);
                templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
                // Removes the PageBreakClass marker from the HTML before it is converted.
                htmlData = htmlData.Replace("PageBreakClass", "");
                // This overload saves the PDF under the mapped generate folder and returns whether
                // it succeeded. The name and folder sent back let the client build the download
                // link.
                bool isSuccessfull = PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, ReportFileName,
                                                      CommonController.GetServerMapPath(Form12BAAGenratePath), pdfPassword, "", null);
                if (isSuccessfull == true)
                {
                    return Json(
                        new
                        {
                            IsPdfGenerated = true,
                            pdfFileName = ReportFileName,
                            pdfFilePath = Form12BAAGenratePath,
                        }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(
                             new
                             {
                                 IsPdfGenerated = false,
                             }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception is returned as a failed result with its message instead of being
                // thrown.
                return Json(
                          new
                          {
                              IsPdfGenerated = false,
                              Message = ex.Message,
                          }, JsonRequestBehavior.AllowGet);
            }
        }




        [MenuAccessFilter(UserAction.View, 197)]
        public ActionResult GetMacroList()
        {
            try
            {
                objMacroMasterManager = new MacroMasterManager(objSpineUserIdentity);
                string tempFOrm = "Form12BAA";
                // Loads macro definitions for the "Form12BAA" form; the list is returned under the
                // key IsPdfGenerated, and null becomes an empty list.
                List<MacroMaster> lstMCode = objMacroMasterManager.GetMacroMaster(tempFOrm, false);
                JsonResult res = Json(
                            new
                            {
                                IsPdfGenerated = lstMCode == null ? new List<MacroMaster>() : lstMCode,
                                message = "",
                            }, JsonRequestBehavior.AllowGet);
                // Raises the JSON size limit so a long macro list does not exceed the serializer's
                // default maximum length.
                res.MaxJsonLength = int.MaxValue;
                return res;
            }
            catch (Exception ex)
            {
                return Json(
                          new
                          {
                              IsPdfGenerated = false,
                              Message = ex.Message,
                          }, JsonRequestBehavior.AllowGet);
            }
        }
       
        public JsonResult GethdnCtrls()
        {
            // Returns the page field list from GethdnCtrlsList for the client.
            return Json(
                new
                {
                    IsSuccessful = true,
                    PageFields = GethdnCtrlsList()
                }, JsonRequestBehavior.AllowGet);
        }

        private void FillDropDowns()
        {

            // Signatories bind to the dropdown with SignId as value and SignName as text. A null
            // list becomes an empty SelectList, so the view always receives one.
            SignatureManager objSignatureManager = new SignatureManager(objSpineUserIdentity);
            List<DraroTro.BO.Tax.Signature> objSignaturelst = objSignatureManager.GetList();
            if (objSignaturelst != null)
            {
                ViewBag.Signator = new SelectList(objSignaturelst, "SignId", "SignName");
            }
            else
            {
                ViewBag.Signator = new SelectList(new List<string>(), "SignId", "SignName");
            }


            List<SelectListItem> objhtmlTemplatelst = new List<SelectListItem>();
            if (Directory.Exists(CommonController.GetServerMapPath(Form12BAATemplatePath)))
            {
                // Every .html file in the template folder becomes one dropdown entry; no entries
                // are added when the folder is missing.
                string[] fileComponent = Directory.GetFiles(CommonController.GetServerMapPath(Form12BAATemplatePath), "*.html");
                if (fileComponent != null)
                {
                    foreach (string fileItem in fileComponent)
                    {
                        FileInfo objfileInfo = new FileInfo(fileItem);
                        // The text is the file name without extension. The value is the encoded
                        // path with "~/" turned into "../", which the PDF actions strip again.
                        // Every entry is marked selected.
                        objhtmlTemplatelst.Add(new SelectListItem
                        {
                            Text = Path.GetFileNameWithoutExtension(objfileInfo.Name),
                            Value = CommonController.EncodePath(Form12BAATemplatePath.Replace("~/", "../") + objfileInfo.Name),
                            Selected = true
                        });

                    }
                }
            }
            ViewBag.htmlTemplate = objhtmlTemplatelst;
        }

        /// <summary>
        /// Fills objFileUploader only when a PDF named as GenratePDFFile names it exists in the
        /// generate folder, and clears all three fields otherwise so no stale link remains.
        /// </summary>
        public void SetDownloadLink(string emp_T_code, FileUploder objFileUploader)
        {
            string filename = string.Empty;
            string path = Form12BAATemplatePath;

            // The first value from the template path is replaced here, so only the generate folder
            // is searched.
            path = string.Format("{0}", Form12BAAGenratePath);
            if (System.IO.File.Exists(CommonController.GetServerMapPath(string.Format("{0}{1}_{2}_{3}.pdf", path, mDbName, emp_T_code, "Form12BAA"))))
            {
                objFileUploader.userFileName = string.Format("{0}_{1}_{2}.pdf", mDbName, emp_T_code, "Form12BAA");
                objFileUploader.savedFileName = string.Format("{0}_{1}_{2}.pdf", mDbName, emp_T_code, "Form12BAA");
                objFileUploader.uploadPath = path;
            }
            else
            {
                objFileUploader.userFileName = string.Empty;
                objFileUploader.savedFileName = string.Empty;
                objFileUploader.uploadPath = string.Empty;
            }
        }

        private void GetAccessRights()
        {
            GroupMenuRights objButtonRights = new GroupMenuRights();
            // Button rights for the "Form12BAA" menu are placed in ViewBag for the view to show or
            // hide actions.
            objButtonRights = EmployeeManager.GetUserCRUDButtonRights("Form12BAA", true);
            ViewBag.MenuRights = objButtonRights;
        }

        private List<PageField> GethdnCtrlsList()
        {
            PageFieldManager objPF = new PageFieldManager(objSpineUserIdentity);

            // Reads page fields for "user_info"; GethdnCtrls returns this list unchanged.
            return objPF.GetList("user_info", false, false);
        }

    }
}
