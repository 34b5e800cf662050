/*
 * Serves the final settlement statement and projection pages: it fills the template and
 * payment-column dropdowns, gets macro values for each employee, turns client-supplied HTML into
 * PDFs and bundles the stored PDFs into a zip. The constructor reads the user identity from
 * session and sets mDbName and the page title; every action depends on that state. mDbName
 * prefixes file names: SetLink and GenratePDFFile use "{mDbName}_{EmpTCode}_Statement.pdf", and
 * DownloadAllInOnZip looks for the same names. GetEmpList is meant to run first so each employee
 * can carry a link to an existing statement, then GenratePDFFile creates the PDFs, and
 * DownloadAllInOnZip packages them.
 */
#region "NamespacesUsed"

using FarPoint.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System.Text;
using System.Data;
using System.IO.Compression;

#endregion "NamespacesUsed"

namespace AlreRex.Areas.PaySalary.Controllers
{
    public class FinalSettlementController : Controller
    {
        #region "Declaration"

        /// <summary>
        /// Resolved with Type.GetType in DownloadErrorLogFile to tag the exception log entry with a
        /// type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.FinalSettlementController";
        /// <summary>
        /// Stays null unless the constructor finds the session entry, and every manager in this
        /// controller is built from it.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        private FinalSettlementManager objFinalSettlementManager = null;
        private DraroTro.BLL.EmployeeManager objEmployeeManager = null;
        private SpinePayCommon.BLL.UserSpineManager objUserSpineManager = null;
        private string finalSettlementTemplatePath = CommonController.finalSettlementTemplatePath;
        private string fnfEmailTemplatePath = CommonController.fnfEmailTemplatePath;
        
        /// <summary>
        /// Database name from the connection string, set in the constructor; it prefixes generated
        /// PDF file names so that each database's statements get distinct names in the shared
        /// folders.
        /// </summary>
        private string mDbName = string.Empty;

        public string FinalSettlementErrFilePath = CommonController.FinalSettlementErrFilePath;
        private string FinalSettlementGenratePath = CommonController.FinalSettlementGenratePath;
        private string commonZipPath = CommonController.commonZipPath;

        /// <summary>
        /// Holds the same value as FinalSettlementGenratePath. SetLink and GenratePDFFile use the
        /// other field and DownloadAllInOnZip uses this one, so both must point to the same folder
        /// or the zip will not find the generated files.
        /// </summary>
        private string finalSettlementGenratePath = CommonController.FinalSettlementGenratePath;


        #endregion "Declaration"

        #region "Constructor"

        public FinalSettlementController()
        {
            // The session key is "SpineUserIdentity" followed by the session id, and its value is
            // stored encrypted and serialized, so it is decrypted before use.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = (SpineUserIdentity)SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                objUserSpineManager = new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity); mDbName = objUserSpineManager.GetDataBaseNameFromConnectionString();
                SpinePayCommon.BLL.UserPageManager UserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);
                string strPageHeader = string.Empty;

                // A request URL containing "projection" (in any case) picks the projection header;
                // FillDropDown makes the same check to choose the default template, which lets
                // both routes share the Index view.
                if (System.Web.HttpContext.Current.Request.Url.ToString().ToLower().Contains("projection"))
                {
                    strPageHeader = UserPageManager.GetPageHeader("FinalSettProjection");
                }
                else
                {
                    strPageHeader = UserPageManager.GetPageHeader("FNFStatement");
                }

                ViewBag.Title = strPageHeader;
            }
        }

        #endregion "Constructor"

        /// <summary>
        /// Statement page; IsProjectionPage false tells the shared view which mode it is in.
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(AlreRex.Models.UserAction.View, 104)]
        public ActionResult Index()
        {
            FillDropDown();
            ViewBag.IsProjectionPage = false;
            return View(new DraroTro.BO.StandardFilters());
        }

        /// <summary>
        /// The result is keyed "EmpCode|MnthYr", for example employee E101 gives "E101|" followed
        /// by its MnthYr. Dictionary.Add throws if the same employee and month come back twice.
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(AlreRex.Models.UserAction.View, 106)]
        [HttpPost]
        
        public JsonResult GetFinalSettlementData(List<SpinePayCommon.BO.MacroTemplate> lstMacro, List<SpinePayCommon.BO.PaySlipFilter> lstPaySlipFilter, bool UnpaidAmount, string PaymentSalaryHead)
        {
            string strError = string.Empty;
            string hasMultipleDvTable = string.Empty;
            Dictionary<string, List<SpinePayCommon.BO.MacroTemplate>> Result = new Dictionary<string, List<SpinePayCommon.BO.MacroTemplate>>();
            string empContPath = CommonController.GetFullPath(CommonController.GetFinalPath("CompanyLogo/", false).Replace("~", ""));

            string empcodewiselogoname = string.Empty;
            objFinalSettlementManager = new DaldeNix.BLL.FinalSettlementManager(objSpineUserIdentity);
            
            // The manager gets a one-item filter list on each pass, so it is called once per
            // employee rather than once for the whole batch.
            foreach (SpinePayCommon.BO.PaySlipFilter item in lstPaySlipFilter)
            {
                List<SpinePayCommon.BO.PaySlipFilter> lstForEachPaySlipFilter = new List<SpinePayCommon.BO.PaySlipFilter>();
                lstForEachPaySlipFilter.Add(item);
                
                // hasMultipleDvTable and strError are passed by ref on every call, so the response
                // carries whatever the last call left in them.
                Dictionary<SpinePayCommon.BO.PaySlipFilter, List<SpinePayCommon.BO.MacroTemplate>> resultData = objFinalSettlementManager.GetFinalSettlementData(objSpineUserIdentity, lstMacro, lstForEachPaySlipFilter, UnpaidAmount, PaymentSalaryHead, ref hasMultipleDvTable, ref strError);

                if (resultData != null)
                {
                    foreach (var logoitem in resultData)
                    {
                        // Replaces the stored logo file name in the first "@@logo1" macro (name
                        // matched in any case) with the encoded full path under CompanyLogo. A
                        // blank name becomes an empty string.
                        if (logoitem.Value.Where(a => a.MacroName.ToLower() == "@@logo1").Count() > 0)
                        {
                            empcodewiselogoname = Convert.ToString(logoitem.Value.Where(a => a.MacroName.ToLower() == "@@logo1").FirstOrDefault().MacroValue);
                            logoitem.Value.Where(a => a.MacroName.ToLower() == "@@logo1").FirstOrDefault().MacroValue = (string.IsNullOrWhiteSpace(empcodewiselogoname) ? "" : string.Format("{0}", CommonController.EncodePath(Path.Combine(empContPath, empcodewiselogoname))));
                        }

                        Result.Add(string.Format("{0}|{1}", logoitem.Key.EmpCode, logoitem.Key.MnthYr), logoitem.Value);
                    }
                }
            }

            // Result is never null here, so success depends only on having at least one entry; any
            // manager message still goes back as recordNotFound.
            if (Result != null && Result.Count > 0)
            {
                return Json(new { success = true, data = Result, dvTableName = hasMultipleDvTable, recordNotFound = strError }, JsonRequestBehavior.AllowGet); ;
            }
            else
            {
                bool recordNotFound = false;
                // recordNotFound is true only when the manager gave no message and the default "No
                // details available." is used.
                if (Convert.ToString(strError ?? "").Trim() == string.Empty)
                {
                    strError = "No details available.";
                    recordNotFound = true;
                }
                return Json(new { success = false, errorMsg = strError, recordNotFound = recordNotFound }, JsonRequestBehavior.AllowGet); ;
            }
        }
        
        /// <summary>
        /// ValidateInput(false) lets the raw HTML body through. Template values come from
        /// FillDropDown with a "../" prefix, which is stripped before resolving the full path. A
        /// single statement fits both page height and width and is named "{mDbName}_{emp_T_code}";
        /// multiple statements fit width only and use the fixed name "MultipleFinalSettlement".
        /// empcode and addPass are not read.
        /// </summary>
        [AlreRex.Models.MenuAccessFilter(AlreRex.Models.UserAction.View, 104)]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult DownloadFinalSettlement(string htmlData, string templateName, string emp_T_code, int empcode, bool addPass, bool isMultiple)
        {
            string savedFilename = string.Empty;
            string strFolder = string.Empty;
            string logFileName = string.Empty;


            savedFilename = string.Format("{0}_{1}", mDbName, emp_T_code);
            
            templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
            PDFSetting settings = new PDFSetting();
            if (!isMultiple)
            {                
                settings.FitPageHeight = true;
                settings.FitPageWidth = true;
            }
            else
            {
                settings.FitPageWidth = true;
                savedFilename = "MultipleFinalSettlement";
            }

            return PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, savedFilename, strFolder, settings);
        }

        /// <summary>
        /// Reuses the Index view with IsProjectionPage true; because the URL contains "projection",
        /// FillDropDown picks the "fnf_projection" template.
        /// </summary>
        public ActionResult Projection()
        {
            FillDropDown();
            ViewBag.IsProjectionPage = true;
            return View("Index", new DraroTro.BO.StandardFilters());
        }

        /// <summary>
        /// Returns the "empinfo" page field list from GethdnCtrlsList.
        /// </summary>
        public JsonResult GethdnCtrls()
        {
            List<SpinePayCommon.BO.PageField> hdnCntrls = GethdnCtrlsList();
            JsonResult result = Json(new { success = true, data = hdnCntrls }, JsonRequestBehavior.AllowGet);
            return result;
        }
                
        /// <summary>
        /// The error log name joins "FinalSettlementErr", the current year and the current
        /// millisecond (0–999). The log is written only when there are errors and GenerateFile is
        /// true, but FileName is returned whenever errors exist. MaxJsonLength is raised to
        /// Int32.MaxValue so large employee lists can be serialized.
        /// </summary>
        public JsonResult GetEmpList(DraroTro.BO.StandardFilters obj, bool GenerateFile)
        {
            FinalSettlementManager finalSettlementManager = new FinalSettlementManager(objSpineUserIdentity);

            string errFilePath = CommonController.GetServerMapPath(FinalSettlementErrFilePath);
            string errLogFileName = "FinalSettlementErr" + DateTime.Now.Year + DateTime.Now.Millisecond + ".txt";
            StringBuilder sbErr = new StringBuilder();

            List<SpinePayCommon.BO.PaySlipFilter> lstPaySlipFilter = finalSettlementManager.GetEmployeeList(obj, ref sbErr);
            if (lstPaySlipFilter != null)
            {
                foreach (var item in lstPaySlipFilter)
                {
                    // Each employee gets a new FileUploder that SetLink fills, so the page can
                    // link to a statement that was already generated.
                    item.objFileUploader = new DraroTro.BO.FileUploder();
                    SetLink(item.EmpTCode, item.objFileUploader);
                }
            }
            
            if (sbErr.Length > 0 & GenerateFile)
            {
                SylaTec.ExceptionHandler.LogErrorInFile(errFilePath, Path.GetFileNameWithoutExtension(errLogFileName), sbErr.ToString());

            }

            JsonResult result = Json(new { success = (lstPaySlipFilter == null ? false : true), data = lstPaySlipFilter, FileName = sbErr.Length > 0 ? errLogFileName : "" }, JsonRequestBehavior.AllowGet);
            result.MaxJsonLength = Int32.MaxValue;
            return result;
        }

        /// <summary>
        /// Reads "{FinalSettlementErrFilePath}{name without extension}_error.txt", deletes it, and
        /// returns the text under the requested FileName, so each log can be downloaded once. Any
        /// exception, such as a missing file, is logged and sent back as a JSON message instead of
        /// a file.
        /// </summary>
        [AlreRex.Models.SkipDecryptActionParam]
        public ActionResult DownloadErrorLogFile(string FileName)
        {
            try
            {
                string errFilePath = FinalSettlementErrFilePath + Path.GetFileNameWithoutExtension(FileName) + "_error.txt";
                string StrSandbox = System.IO.File.ReadAllText(CommonController.GetServerMapPath(errFilePath));
                if (System.IO.File.Exists(CommonController.GetServerMapPath(errFilePath)))
                {
                    System.IO.File.Delete(CommonController.GetServerMapPath(errFilePath));
                }
                return File(System.Text.Encoding.UTF8.GetBytes(StrSandbox), "text/plain", FileName);
            }
            catch (Exception ex)
            {
                string message = "Error: In downloading file";
                Type currentType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(string.Format("Error in downloading file {0}.", FileName), ex, currentType, ExceptionHandler.ExceptionType.Critical);
                return Json(message, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Looks for "{mDbName}_{emp_T_code}_Statement.pdf" in the generate folder, the same name
        /// GenratePDFFile writes. When the file is absent all three fields are blanked, so no link
        /// is offered.
        /// </summary>
        public void SetLink(string emp_T_code, DraroTro.BO.FileUploder objFileUploader)
        {
            string userFileName = string.Empty;
            string filesFolderPath = FinalSettlementGenratePath;
            filesFolderPath = string.Format("{0}", filesFolderPath);

            if (System.IO.File.Exists(CommonController.GetServerMapPath(string.Format("{0}{1}_{2}_{3}.pdf", filesFolderPath, mDbName, emp_T_code, "Statement"))))
            {
                objFileUploader.userFileName = string.Format("{0}_{1}_{2}.pdf", mDbName, emp_T_code, "Statement");
                objFileUploader.savedFileName = string.Format("{0}_{1}_{2}.pdf", mDbName, emp_T_code, "Statement");
                objFileUploader.uploadPath = filesFolderPath;
            }
            else
            {
                objFileUploader.userFileName = string.Empty;
                objFileUploader.savedFileName = string.Empty;
                objFileUploader.uploadPath = string.Empty;
            }
        }

        /// <summary>
        /// The template path comes from the first item and applies to all items, and one settings
        /// object is reused. Path.GetFileName keeps only the last path segment of EmpTCode in the
        /// file name. Success means every conversion returned true; the counts are not returned. An
        /// empty or null list throws, and the catch returns success false with the message.
        /// </summary>
        [HttpPost]
        public JsonResult GenratePDFFile(List<SpinePayCommon.BO.PaySlipFilter> lstPaySlipFilter)
        {
            try
            {
                int successFile = 0;
                int failedFile = 0;
                string templateName = CommonController.GetFullPath(lstPaySlipFilter.FirstOrDefault().templateName.Replace("../", ""));
                PDFSetting settings = new PDFSetting();
                foreach (SpinePayCommon.BO.PaySlipFilter item in lstPaySlipFilter)
                {
                    string savedFilename = string.Empty;
                    string strFolder = string.Empty;
                    string logFileName = string.Empty;

                    savedFilename = string.Format("{0}_{1}_{2}", mDbName, Path.GetFileName(item.EmpTCode), "Statement");
                    settings.FitPageHeight = true;
                    settings.FitPageWidth = true;
                    bool result = PDFCreator.ConvertHtmlToPdf(this, item.htmlData, templateName, savedFilename, CommonController.GetServerMapPath(FinalSettlementGenratePath), logFileName, "", settings);
                    if (result) successFile++; else failedFile++;
                }

                if (successFile == lstPaySlipFilter.Count)
                {
                    return Json(new { success = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
               return Json(new { success = false, errMsg = ex.Message }, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// zipFileName is cut down to its file-name part: "../x" becomes "x", while a name made
        /// only of dots and spaces, such as "..", is rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [ValidateAntiForgeryToken]
        public JsonResult DownloadAllInOnZip(List<SpinePayCommon.BO.PaySlipFilter> lstPaySlipFilter, string zipFileName)
        {
            try
            {
                zipFileName = Path.GetFileName(zipFileName ?? string.Empty);
                if (zipFileName.Trim('.', ' ').Length == 0)
                {
                    return Json(new { success = false, errMsg = "Invalid file name." }, JsonRequestBehavior.AllowGet);
                }

                // path and tempZipFilePath both name "{zipFileName}.zip" under commonZipPath, the
                // first as a virtual path and the second as a mapped physical path.
                string path = string.Format("{0}{1}.zip", commonZipPath, zipFileName);
                string tempZipFolderPath = string.Format("{0}{1}/", commonZipPath, zipFileName);
                string tempZipFilePath = Path.Combine(CommonController.GetServerMapPath(commonZipPath), string.Format("{0}.zip", zipFileName));

                string templatePath = string.Empty;
                string errFilePath = string.Empty;
                List<DraroTro.BO.FileUploder> fileUploderList = new List<DraroTro.BO.FileUploder>();
                string errLogFileName = "ErrorLog_FianlSettlement_" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";
                bool isLogFilePresent = false;
                StringBuilder sbErr = new StringBuilder();
                string msg = string.Empty;
                bool isFileDownloaded = false;
                int length = 0;

                templatePath = finalSettlementGenratePath;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // leaveOpen true keeps memoryStream usable after the archive is disposed;
                    // disposing the archive writes the zip's central directory, so the copy to
                    // disk has to come after this block.
                    using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(memoryStream, System.IO.Compression.ZipArchiveMode.Create, true))
                    {
                        foreach (SpinePayCommon.BO.PaySlipFilter item in lstPaySlipFilter)
                        {
                            string fileName = string.Empty;
                            string fileNameWithoutExtention = string.Empty;
                            string strFolder = string.Empty;
                            string strFolderMapPath = string.Empty;

                            strFolder = string.Format("{0}/", templatePath);
                            strFolderMapPath = CommonController.GetServerMapPath(string.Format("{0}/", templatePath));


                            fileName = string.Format("{0}_{1}_Statement.pdf", mDbName, item.EmpTCode);
                            // Only PDFs already created by GenratePDFFile are added; each employee
                            // without one is listed as "Name (Code)" for the error log.
                            if (System.IO.File.Exists(string.Format("{0}/{1}", strFolderMapPath, fileName)))
                            {
                                archive.CreateEntryFromFile(CommonController.GetServerMapPath(strFolder + fileName), fileName);
                                length++;
                            }
                            else
                            {
                                isLogFilePresent = true;
                                sbErr.AppendLine(string.Format("{0} ({1}) ", item.EmpName, item.EmpTCode));
                            }
                        }
                    }

                    if (Directory.Exists(CommonController.GetServerMapPath(tempZipFolderPath)))
                    {
                        Directory.Delete(CommonController.GetServerMapPath(tempZipFolderPath), true);
                    }
                    else
                    {
                        Directory.CreateDirectory(CommonController.GetServerMapPath(tempZipFolderPath));
                    }

                    // Removes any earlier zip of the same name before the new one is written.
                    if (System.IO.File.Exists(CommonController.GetServerMapPath(path)))
                    {
                        System.IO.File.Delete(CommonController.GetServerMapPath(path));
                    }

                    // The zip is written only when at least one PDF was added; isFileDownloaded
                    // tells the client whether a zip exists.
                    if (length > 0)
                    {
                        using (FileStream fileStream = new FileStream(tempZipFilePath, FileMode.Create))
                        {
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            memoryStream.CopyTo(fileStream);
                            isFileDownloaded = true;
                        }
                    }
                }

                // The list of missing files goes to a timestamped log in the generate folder,
                // headed by a "File not found" line; the client gets errFilePath and
                // errLogFileName so it can fetch it.
                if (isLogFilePresent)
                {
                    string errFilePathMapPath = CommonController.GetServerMapPath(templatePath);

                    msg = "Some details missing, please view the error log file.";

                    sbErr.Insert(0, string.Format("File not found for below employees.{0}", Environment.NewLine));
                    if (!Directory.Exists(errFilePathMapPath)) Directory.CreateDirectory(errFilePathMapPath);
                    if (System.IO.File.Exists(errFilePathMapPath + errLogFileName)) System.IO.File.Delete(errFilePathMapPath + errLogFileName);
                    if (sbErr.Length > 0)
                    {
                        using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(errFilePathMapPath + errLogFileName))
                        {
                            outfile.Write(sbErr.ToString());
                        }
                        msg = "Some details missing, please view the error log file.";
                    }
                }

                // success is true even when no zip was written; isLogFilePresent carries the
                // message text, which is empty when no files were missing, not a bool.
                return Json(new { success = true, isLogFilePresent = msg, errLogFileName = errLogFileName, errFilePath = templatePath, isFileDownloaded = isFileDownloaded, filename = string.Format("{0}.zip", zipFileName), tempZipPath = commonZipPath }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { success = false, errMsg = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        #region "Methods"
        /// <summary>
        /// Lists every *.html file in the template folder: Text is the name without extension and
        /// Value is the encoded "../" path that the PDF actions strip again. The default is chosen
        /// by the names "fnf_projection" or "fnf_statement" in any case, and
        /// ViewBag.lstPaymentColumn is built from the PaymentCol setup value.
        /// </summary>
        private void FillDropDown()
        {
            List<SelectListItem> lstTemplate = new List<SelectListItem>();
            string paymentCol = string.Empty;
            SpinePayCommon.BLL.AppSetUpManager objApp = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            List<SpinePayCommon.BO.AppSetUp> lstGateway = objApp.GetList("Process", false);
            string paymentColumns = Convert.ToString(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstGateway, "PaymentCol"));
            if (Directory.Exists(CommonController.GetServerMapPath(finalSettlementTemplatePath)))
            {
                string[] files = Directory.GetFiles(CommonController.GetServerMapPath(finalSettlementTemplatePath), "*.html");
                if (files != null)
                {
                    foreach (string filename in files)
                    {
                        FileInfo fi = new FileInfo(filename);
                        lstTemplate.Add(new SelectListItem { Text = Path.GetFileNameWithoutExtension(fi.Name), Value = CommonController.EncodePath(finalSettlementTemplatePath.Replace("~/", "../") + fi.Name) });
                    }
                }
            }

            if (System.Web.HttpContext.Current.Request.Url.ToString().ToLower().Contains("projection"))
            {
                ViewBag.FinalSettlTemp = lstTemplate != null ? lstTemplate.Where(x => x.Text.ToLower() == "fnf_projection").FirstOrDefault().Value : null;
            }
            else
            {
                ViewBag.FinalSettlTemp = lstTemplate != null ? lstTemplate.Where(x => x.Text.ToLower() == "fnf_statement").FirstOrDefault().Value : null;
            }

            ViewBag.emailTemplate = CommonController.EncodePath(fnfEmailTemplatePath.Replace("~/", "../") + "Format1.html");

            //Add salary column in dropdownlist
            string paymentColumn = paymentColumns;
            // PaymentCol is a comma-separated list. Entries containing "v" take their display name
            // from the variable columns, and other entries are shown as written: "basic,v1" gives
            // "basic" shown as-is and "v1" shown by its col_name.
            string[] makeArray = paymentColumn.Split(',');
            List<SelectListItem> PaymentColumnList = new List<SelectListItem>();
            List<DraroTro.BO.Salary.SalaryColumn> list = GetVariableColumns(0);
            foreach (var item in makeArray)
            {
                if (item.Contains("v"))
                {
                    PaymentColumnList.Add(new SelectListItem { Text = list.Where(x => x.col_code == item).FirstOrDefault().col_name, Value = item.ToString() });
                }
                else
                {
                    PaymentColumnList.Add(new SelectListItem { Text = item.ToString(), Value = item.ToString() });
                }

            }

            ViewBag.lstPaymentColumn = PaymentColumnList;
        }        

        /// <summary>
        /// Keeps the distinct (col_code, col_name) pairs from the manager; anonymous types compare
        /// by value, so duplicates across grades collapse. Returns null when the manager gives null
        /// or nothing.
        /// </summary>
        private List<DraroTro.BO.Salary.SalaryColumn> GetVariableColumns(int GradeId)
        {
            DaldeNix.BLL.SalaryColumnManager salaryColumnManager = new DaldeNix.BLL.SalaryColumnManager(objSpineUserIdentity);
            List<DraroTro.BO.Salary.SalaryColumn> lstCol = salaryColumnManager.GetVariables(GradeId);
            List<DraroTro.BO.Salary.SalaryColumn> lstVariableCol = null;
            if (lstCol != null)
            {
                var lstColdistinct = lstCol.Select(e => new { e.col_code, e.col_name }).Distinct().ToList();
                if (lstColdistinct.Count > 0)
                {
                    lstVariableCol = new List<DraroTro.BO.Salary.SalaryColumn>();
                    foreach (var item in lstColdistinct)
                    {
                        lstVariableCol.Add(new DraroTro.BO.Salary.SalaryColumn { col_code = item.col_code, col_name = item.col_name });
                    }
                }
            }

            return lstVariableCol;
        }

        /// <summary>
        /// Arguments are passed through unchanged to PageFieldManager.GetList for the "empinfo"
        /// page.
        /// </summary>
        private List<SpinePayCommon.BO.PageField> GethdnCtrlsList()
        {
            SpinePayCommon.BLL.PageFieldManager pageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
            return pageFieldManager.GetList("empinfo", false, false);
        }
        #endregion "Methods"

    }
}
