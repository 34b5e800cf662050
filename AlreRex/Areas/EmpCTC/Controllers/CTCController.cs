/*
 * Serves the employee CTC (cost to company) screen. It lists employees with links to any CTC PDFs
 * already stored, returns CTC report data, and turns posted HTML into a PDF, either as a download
 * or as a file saved in a folder per year. The constructor reads an encrypted user identity from
 * session to set the identity, database name and page title, and every action later passes these
 * to its managers. Template names come from the client and are checked against the two template
 * folders before use. SetDownloadLink looks for saved PDFs in the same folder and under the same
 * name that GenratePDFFile builds.
 */
using FarPoint.Excel;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SpineDBHelper;

namespace AlreRex.Areas.EmpCTC.Controllers
{
    public class CTCController : Controller
    {
        PageFieldManager objPageFieldManager = null;
        SpineUserIdentity objSpineUserIdentity = null;
        DaldeNix.BLL.SalaryStructureManager objSalaryStructureManager = null;
        UserSpineManager objUserSpineManager = null;
        EmployeeManager objEmployeeManager = null;
        /// <summary>
        /// Each controller instance copies the three folder paths from CommonController, so changes
        /// to them last only for one request.
        /// </summary>
        string empCTCTemplatePath = CommonController.empCTCTemplatePath;
        string empCTCTemplateTabularPath = CommonController.empCTCTemplateTabularPath;
        /// <summary>
        /// GenratePDFFile appends a year folder to this field. SetDownloadLink builds its own year
        /// folder from the field's starting value.
        /// </summary>
        string empCTCGenratePath = CommonController.empCTCGenratePath;

        /// <summary>
        /// Prefixes every CTC PDF file name. It stays empty when the session holds no identity.
        /// </summary>
        string mDbName = string.Empty;
        public CTCController()
        {
            // The session key is the fixed text followed by the session ID. When no entry exists,
            // the identity, the database name and the page title all stay unset.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
                mDbName = objUserSpineManager.GetDataBaseNameFromConnectionString();
                UserPageManager objUserPageManager;
                objUserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);
                ViewBag.Title = objUserPageManager.GetPageHeader("emp_ctc");
            }
        }

        /// <summary>
        /// Puts the dropdown lists and the button rights into ViewBag, then renders the view with a
        /// filter that defaults to current employees.
        /// </summary>
        [MenuAccessFilter(UserAction.View, (int)GroupMenuList.CTC)]
        public ActionResult Index()
        {
            FillDropDown();
            GetAccessRights();
            DraroTro.BO.StandardFilters objStandardFilters = new DraroTro.BO.StandardFilters();
            objStandardFilters.EmployeeStatus = "Current";
            return View(objStandardFilters);
        }

        /// <summary>
        /// Method to get CTC employee list
        /// </summary>
        /// <param name="objStandardFilters">standardFilter object</param>
        /// <param name="forMnthYr">CTC mnthYr Selection</param>
        [MenuAccessFilter(UserAction.View, (int)GroupMenuList.CTC)]
        [HttpPost]
        public JsonResult GetCTCEmployeeList(DraroTro.BO.StandardFilters objStandardFilters, string forMnthYr)
        {

            string strMessage = string.Empty;

            objSalaryStructureManager = new DaldeNix.BLL.SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmployeeCTC, objSpineUserIdentity);

            // A blank or whitespace month selection becomes 0. Any other value must parse as an
            // integer, or Convert throws.
            objStandardFilters.StdMonthYear = string.IsNullOrWhiteSpace(forMnthYr) ? 0 : Convert.ToInt32(forMnthYr);

            System.Data.DataTable dt = objSalaryStructureManager.GetCTCEmployeeList(objStandardFilters, ref strMessage);

            List<Dictionary<string, object>> lstEmployees = GetTableRows(dt, forMnthYr);
            // GetTableRows returns null only for a null table. An empty table therefore gives an
            // empty list and isSuccess true, and this fallback message is used only when the
            // manager left no message of its own.
            if (lstEmployees == null && Convert.ToString(strMessage ?? "").Trim() == string.Empty)
            {
                strMessage = "No employee found";
            }

            // isSuccess is false only when the list is null.
            var r = new { isSuccess = lstEmployees == null ? false : true, message = strMessage, lstEmployees = lstEmployees, };
            return Json(r, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// A forMnthYr of 0 on the CTC object builds the manager for salary structure; any other
        /// value builds it for monthly salary. isNewReport then chooses which of the manager's data
        /// methods to call. The result is returned as a dynamic object because its shape depends on
        /// that choice.
        /// </summary>
        [MenuAccessFilter(UserAction.View, (int)GroupMenuList.CTC)]
        public JsonResult GetEmpCTC(DraroTro.BO.StandardFilters objStandardFilters, DraroTro.BO.Salary.EmployeeCTC objEmployeeCTC, bool isNewReport = false, List<string> PrintMasterlst = null)
        {

            if (objEmployeeCTC != null)
            {
                if ((SpinePayFilters.International_version || SpinePayFilters.UAE_Version) && objEmployeeCTC != null)
                {
                    // International and UAE versions always clear the PF, PT and ESIC flags before
                    // the data is fetched, whatever the client sent.
                    objEmployeeCTC.IncludePF = objEmployeeCTC.IncludePT = objEmployeeCTC.IncludeESIC = false;
                }
                // The logo folder is resolved once, without its leading "~", and combined with
                // each employee's logo value below.
                string logoPath = CommonController.GetFullPath(CommonController.GetFinalPath("CompanyLogo/").Replace("~", ""));
                string strComapanyLogo = string.Empty;
                #region CTCReportType
                if (objEmployeeCTC.forMnthYr == 0)
                {
                    objSalaryStructureManager = new DaldeNix.BLL.SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.SalaryStructure, objSpineUserIdentity);
                }
                else
                {
                    objSalaryStructureManager = new DaldeNix.BLL.SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.MonthlySalary, objSpineUserIdentity);
                }
                #endregion
                string strmessage = string.Empty;

                dynamic dbstddLvReport = null;
                if (isNewReport)
                {
                    dbstddLvReport = objSalaryStructureManager.GetEmployeeCTCDataNew(objStandardFilters, objEmployeeCTC, ref strmessage);
                }
                else
                {
                    dbstddLvReport = objSalaryStructureManager.GetEmployeeCTCData(objStandardFilters, objEmployeeCTC, PrintMasterlst, ref strmessage);

                    // Only the older report path with report type 1 rewrites logos. For each
                    // employee key, the "logo1" macro, matched without regard to case, has its
                    // value replaced by the encoded full path of the logo file it named.
                    if (objEmployeeCTC.CTCReportType == 1 && dbstddLvReport != null)
                    {
                        foreach (string EmpID in dbstddLvReport.Keys)
                        {
                            List<MacroTemplate> lstMacroTemplate = dbstddLvReport[EmpID];
                            strComapanyLogo = Convert.ToString(lstMacroTemplate.Where(a => a.MacroName.ToLower() == "logo1").FirstOrDefault().MacroValue);
                            (lstMacroTemplate.Where(a => a.MacroName.ToLower() == "logo1").FirstOrDefault().MacroValue) = string.Format("{0}", CommonController.EncodePath(Path.Combine(logoPath, strComapanyLogo)));
                        }
                    }
                }
                if (dbstddLvReport != null)
                {
                    return Json(new { isSuccess = true, data = dbstddLvReport }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // When the manager returns no data and no message, the library's standard "no
                    // employee found" text is sent.
                    if (strmessage == string.Empty)
                    {
                        strmessage = SylaTec.Properties.Resources.NoEmployeeFound;
                    }
                    return Json(new { isSuccess = false, data = dbstddLvReport, message = strmessage }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                // A null CTC object is the only case that reports "Invalid Filters".
                return Json(new { isSuccess = false, data = new { }, message = "Invalid Filters" }, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Input validation is off so that the posted HTML body reaches the action intact. The
        /// template name must pass IsTemplatePath, or the action returns 404 before any PDF work is
        /// done.
        /// </summary>
        [MenuAccessFilter(UserAction.View, (int)GroupMenuList.CTC)]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult DownloadCTC(string htmlData, string templateName, string emp_T_code, int emp_code, string mnthYr)
        {
            string html = htmlData;
            string pdfName = string.Empty;

            if (!IsTemplatePath(templateName))
            {
                return HttpNotFound();
            }

            objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);

            #region change attachmentPassword
            // The password year is the current year when mnthYr is blank, and otherwise its first
            // four characters; for example, "202403" gives "2024".
            if (Convert.ToString(mnthYr ?? "").Trim() == string.Empty)
            {
                mnthYr = DateTime.Now.Date.ToString("yyyy");
            }
            else
            {
                mnthYr = mnthYr.Substring(0, 4);
            }
            string attachmentPassword = string.Empty;
            // The template's file name seeds the password pattern. The employee manager resolves
            // it for this employee and year; the false flag here differs from the true passed in
            // GenratePDFFile.
            attachmentPassword = Path.GetFileName(templateName);
            attachmentPassword = objEmployeeManager.GetEmpPasswordFromPasswordPattern(emp_code, mnthYr, false, TemplateModules.EmployeeCTC, attachmentPassword);
            #endregion
            // The download name is "<database>_<employee code>", the same pattern that
            // SetDownloadLink looks for on disk.
            pdfName = string.Format("{0}_{1}", mDbName, emp_T_code);
            // Leading "../" segments are removed so that GetFullPath receives a path relative to
            // the application.
            templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
            return PDFCreator.ConvertHtmlToPdf(this, html, templateName, pdfName, attachmentPassword, null);
        }


        /// <summary>
        /// Builds the PDF on the server instead of streaming it. It reports success only as a flag,
        /// and any exception becomes isSuccess false with the exception message.
        /// </summary>
        [MenuAccessFilter(UserAction.View, (int)GroupMenuList.CTC)]
        [HttpPost]
        public JsonResult GenratePDFFile(string htmlData, string templateName, string emp_T_code, string mnthYr, int emp_code)
        {
            try
            {
                if (!IsTemplatePath(templateName))
                {
                    return Json(new { isSuccess = false }, JsonRequestBehavior.AllowGet);
                }
                string pdfName = string.Empty;
                string attachmentPassword = string.Empty;

                #region change attachmentPassword
                objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);

                if (Convert.ToString(mnthYr ?? "").Trim() == string.Empty)
                {
                    mnthYr = DateTime.Now.Date.ToString("yyyy");
                }
                else
                {
                    mnthYr = mnthYr.Substring(0, 4);
                }
                string attachmentPasswordPattern = string.Empty;
                attachmentPasswordPattern = Path.GetFileName(templateName);
                attachmentPassword = objEmployeeManager.GetEmpPasswordFromPasswordPattern(emp_code, mnthYr, true, TemplateModules.EmployeeCTC, attachmentPasswordPattern);
                #endregion
                // Path.GetFileName keeps only the last segment of the employee code, so the PDF
                // name cannot point into another folder.
                pdfName = string.Format("{0}_{1}", mDbName, Path.GetFileName(emp_T_code));
                // The year becomes a subfolder, which is how SetDownloadLink later finds the file
                // for the year chosen in the list.
                empCTCGenratePath = string.Format("{0}{1}/", empCTCGenratePath, mnthYr);
                templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
                // This overload writes the PDF into the server-mapped year folder and returns
                // whether it succeeded, instead of returning a file result.
                bool isSuccess = PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, pdfName, CommonController.GetServerMapPath(empCTCGenratePath), attachmentPassword, "", null);
                if (isSuccess)
                {
                    return Json(new { isSuccess = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { isSuccess = false }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { isSuccess = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }




        public ActionResult GetMacroList()
        {
            try
            {
                MacroMasterManager objMacroMasterManager = new MacroMasterManager(objSpineUserIdentity);
                string groupname = "EmpCTC";
                // Loads the macro definitions for the "EmpCTC" group; a null result is sent as an
                // empty list.
                List<MacroMaster> lstMacroMaster = objMacroMasterManager.GetMacroMaster(groupname, false);

                // DenyGet makes MVC refuse to serialize this result for a GET request, so only
                // POST calls get the data. The error branch, by contrast, allows GET.
                var jsonResult = Json(new { data = lstMacroMaster == null ? new List<MacroMaster>() : lstMacroMaster, message = "" }, JsonRequestBehavior.DenyGet);
                // The length limit is raised to the maximum so that a large macro list does not
                // fail serialization.
                jsonResult.MaxJsonLength = int.MaxValue;

                return jsonResult;
            }
            catch (Exception ex)
            {
                return Json(new { isSuccess = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns the page field list for "user_info" that GethdnCtrlsList loads.
        /// </summary>
        public JsonResult GethdnCtrls()
        {
            return Json(new { isSuccess = true, data = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }

        #region Common Methods

        /// <summary>
        /// Fills ViewBag with the month list, the payslip flag list, and two lists of HTML
        /// templates: standard and tabular. Each template list comes from the .html files in its
        /// folder and is matched against its own TemplateMaster record.
        /// </summary>
        void FillDropDown()
        {
            int selectedMonth = 0;
            ViewBag.forMnthYr = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillMonthsDropDown(selectedMonth);

            ViewBag.PrintInPayslipFlag = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("col_mast", "slip", null);

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);

            //Get TemplateMaster
            TemplateMaster objTemplateMaster = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.EmployeeCTC);
            List<SelectListItem> lstTemplateFileNames = new List<SelectListItem>();
            if (System.IO.Directory.Exists(CommonController.GetServerMapPath(empCTCTemplatePath)))
            {
                string[] extensions = System.IO.Directory.GetFiles(CommonController.GetServerMapPath(empCTCTemplatePath), "*.html");

                bool isTemplateActive = false;
                if (extensions != null)
                {
                    foreach (string extension in extensions)
                    {
                        FileInfo fileInfo = new FileInfo(extension);
                        isTemplateActive = false;
                        if (objTemplateMaster != null)
                        {
                            // A template is marked selected only when its file name exactly equals
                            // the trimmed DataTemplateName. Case counts, and a blank name selects
                            // nothing.
                            if (Convert.ToString(objTemplateMaster.DataTemplateName ?? "").Trim() != string.Empty)
                            {
                                if (fileInfo.Name == Convert.ToString(objTemplateMaster.DataTemplateName ?? "").Trim())
                                {
                                    isTemplateActive = true;
                                }
                            }
                        }
                        // Standard template values are the "../"-prefixed path passed through
                        // EncodePath. The tabular values below stay unencoded.
                        lstTemplateFileNames.Add(new SelectListItem
                        {
                            Text = Path.GetFileNameWithoutExtension(fileInfo.Name),
                            Value = AlreRex.Areas.GeneralUtility.Controllers.CommonController.EncodePath(empCTCTemplatePath.Replace("~/", "../") + fileInfo.Name),
                            Selected = isTemplateActive
                        });
                    }
                }
            }
            ViewBag.htmlTemplate = lstTemplateFileNames;

            if (objTemplateMaster != null)
            {
                if (Convert.ToString(objTemplateMaster.EmailTemplate ?? "").Trim() != string.Empty)
                {
                    // The email template path and the password flag are set only when an email
                    // template name is configured; otherwise both ViewBag entries stay unset.
                    ViewBag.emailTemplate = CommonController.EncodePath(Convert.ToString(CommonController.empCTCEmailTemplatePath + System.Convert.ToString(objTemplateMaster.EmailTemplate ?? "").Trim()).Replace("~", ".."));
                    ViewBag.IsPassReq = objTemplateMaster.IsPassReq;
                }
            }

            // The same variable is reused for the tabular template record, so the email settings
            // above come only from the standard CTC record.
            objTemplateMaster = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.EmployeeCTCTabular);
            List<SelectListItem> lstTabularTemplateFileNames = new List<SelectListItem>();
            if (System.IO.Directory.Exists(CommonController.GetServerMapPath(empCTCTemplateTabularPath)))
            {
                string[] extensions = System.IO.Directory.GetFiles(CommonController.GetServerMapPath(empCTCTemplateTabularPath), "*.html");

                bool isTemplateActive = false;
                if (extensions != null)
                {
                    foreach (string extension in extensions)
                    {
                        FileInfo fileInfo = new FileInfo(extension);
                        isTemplateActive = false;
                        if (objTemplateMaster != null)
                        {
                            if (Convert.ToString(objTemplateMaster.DataTemplateName ?? "").Trim() != string.Empty)
                            {
                                if (fileInfo.Name == Convert.ToString(objTemplateMaster.DataTemplateName ?? "").Trim())
                                {
                                    isTemplateActive = true;
                                }
                            }
                        }
                        lstTabularTemplateFileNames.Add(new SelectListItem
                        {
                            Text = Path.GetFileNameWithoutExtension(fileInfo.Name),
                            Value = empCTCTemplateTabularPath.Replace("~/", "../") + fileInfo.Name,
                            Selected = isTemplateActive
                        });
                    }
                }
            }
            ViewBag.htmlTabularTemplate = lstTabularTemplateFileNames;

        }

        /// <summary>
        /// Turns each row into a dictionary keyed by column name and adds a "Download" entry that
        /// describes any stored PDF for the row's employee. It returns null only for a null table.
        /// </summary>
        private List<Dictionary<string, object>> GetTableRows(DataTable dt, string forMnthYr)
        {
            if (dt == null)
                return null;

            string year = string.Empty;
            FileUploder objFileUploader = null;

            // Only an empty string falls back to the current year. A null value goes to the else
            // branch, where Val of "" yields 0 before the year is taken from the month value.
            if (forMnthYr == "")
                year = DateTime.Now.Date.ToString("yyyy");
            else
                year = Convert.ToString(SylaTec.CommonFunctions.GetYearFromMnthYear(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(forMnthYr ?? ""))));


            List<Dictionary<string, object>>
            lstRow = new List<Dictionary<string, object>>();


            Dictionary<string, object> dictRow = null;
            List<string> lstColNames = new List<string>();
            foreach (DataColumn dc in dt.Columns)
            {
                lstColNames.Add(dc.ColumnName);
            }
            // Every row must have an emp_T_code column. A column already named "Download" would
            // make the later Add throw on a duplicate key.
            foreach (DataRow dr in dt.Rows)
            {
                dictRow = new Dictionary<string, object>();
                foreach (string col in lstColNames)
                {
                    dictRow.Add(col, dr[col]);
                }
                objFileUploader = new FileUploder();
                SetDownloadLink(Convert.ToString(dr["emp_T_code"] + "").Trim(), objFileUploader, year);
                // Each row gets its own FileUploder, so rows never share link data.
                dictRow.Add("Download", objFileUploader);
                lstRow.Add(dictRow);
            }
            return lstRow;
        }

        /// <summary>
        /// Looks for "&lt;database&gt;_&lt;code&gt;.pdf" in the generate folder under the year
        /// subfolder. When the file exists, the display name, the saved name and the folder are
        /// filled in; otherwise all three are set to empty strings so that the client can tell no
        /// link exists.
        /// </summary>
        public void SetDownloadLink(string emp_T_code, FileUploder objFileUploader, string year)
        {
            string EmpCTCFilePath = string.Empty, pdfName = string.Empty;

            EmpCTCFilePath = string.Format("{0}{1}/", empCTCGenratePath, year);
            if (System.IO.File.Exists(CommonController.GetServerMapPath(string.Format("{0}{1}_{2}.pdf", EmpCTCFilePath, mDbName, emp_T_code))))
            {
                objFileUploader.userFileName = string.Format("{0}_{1}.pdf", mDbName, emp_T_code);
                objFileUploader.savedFileName = string.Format("{0}_{1}.pdf", mDbName, emp_T_code);
                objFileUploader.uploadPath = EmpCTCFilePath;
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
            SpinePayCommon.BO.GroupMenuRights objGroupMenuRights = new SpinePayCommon.BO.GroupMenuRights();
            // The right to use the CRUD buttons is looked up for the "EmpCTC" menu and replaces
            // the empty object created just before.
            objGroupMenuRights = EmployeeManager.GetUserCRUDButtonRights("EmpCTC", true);
            ViewBag.MenuRights = objGroupMenuRights;
        }

        /// <summary>
        /// Accepts a client template path only when it equals one of the two template folders, with
        /// "~/" written as "../", followed directly by the path's own file name. Any extra folder
        /// between them, or a different prefix, fails the comparison.
        /// </summary>
        private bool IsTemplatePath(string templateName)
        {
            if (string.IsNullOrEmpty(templateName))
                return false;
            string fileName = Path.GetFileName(templateName);
            // A missing file name, ".", or ".." is rejected before the comparison.
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                return false;
            return templateName == empCTCTemplatePath.Replace("~/", "../") + fileName
                || templateName == empCTCTemplateTabularPath.Replace("~/", "../") + fileName;
        }

        /// <summary>
        /// Loads the "user_info" page fields through a new PageFieldManager; the instance field of
        /// that type is not used here.
        /// </summary>
        private List<PageField> GethdnCtrlsList()
        {
            SpinePayCommon.BLL.PageFieldManager objVerifierManager = new PageFieldManager(objSpineUserIdentity);
            return objVerifierManager.GetList("user_info", false);
        }

        #endregion Common Methods
    }
}
