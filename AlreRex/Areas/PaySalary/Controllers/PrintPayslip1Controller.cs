/*
 * Serves the payslip screens of a payroll web application. The query-string value payType (m, s, a
 * or y) picks monthly, supplementary, arrears or yearly payslips, and payDel=1 turns the page into
 * a payslip deletion page. The constructor restores the user identity from session and sets the
 * page title and menu name. The actions list employees, return macro values per employee and month
 * through GetSalarySlipData, and turn posted HTML into PDFs named "{database}_{employee
 * code}_{month}.pdf" under a per-type, per-month folder. SetDownloadLink, DeletePayslip and
 * GetListFileUploader rebuild those paths to find, remove or zip the files, and the zip actions
 * share the commonZipPath folder.
 */
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Tax;
using DaldeNix.BLL;
using DaldeNix.BO;
using DaldeNix.BLL.Tax;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using AlreRex.Areas.TaxManager.Controllers;
using System.IO.Compression;

namespace AlreRex.Areas.PaySalary.Controllers
{
    /// <summary>
    /// The payType codes m, s, a and y and the payDel code 1 listed here are the values the actions
    /// below branch on. In most actions, any payType other than s, a or y falls into the monthly
    /// branch.
    /// </summary>
    [OnActionFilter(ValidateRequestType = true, RequestPara1 = "payType", RequestPara1Values = new string[] { "m|71|3", "s|120|3", "a|154|3", "y|72|3" }, RequestPara2 = "payDel", RequestPara2Values = new string[] { "1|73|3" })]
    public class PrintPayslip1Controller : Controller
    {
        // Passed to Type.GetType when an exception is logged in the catch blocks below.
        const string MYNAMESPACE = "AlreRex.Areas.PaySalary.Controllers";
        // Stays null when the session holds no identity, and every manager created from it in this
        // class is then built with null.
        private SpineUserIdentity objSpineUserIdentity = null;
        // Manager fields are only created inside the actions that use them, so each action builds
        // its own instance before calling it.
        private EmployeeManager objEmployeeManager = null;
        private SalarySlipManager objSalarySlipManager = null;
        private UserSpineManager objUserSpineManager = null;
        private PageFieldManager objPageFieldManager = null;
        // These paths are copied from CommonController when the controller is constructed. Several
        // actions overwrite paySlipGenratePath or paySlipTemplatePath, and each such change lasts
        // only for this controller instance.
        string ImportFileUploadPath = CommonController.paySlipImportPath;
        string paySlipTemplatePath = CommonController.paySlipTemplatePath;
        string suppaySlipTemplatePath = CommonController.suppaySlipTemplatePath;
        string yearlypaySlipTemplatePath = CommonController.yearlypaySlipTemplatePath;
        string arrearsPaySlipTemplatePath = CommonController.arrpaySlipTemplatePath;
        string commonZipPath = CommonController.commonZipPath;
        // Base folder for generated PDFs. The supplementary, arrears and yearly branches replace a
        // "/PaySlip/" segment in it with "/Supplementary/", "/Arrears/" or "/YearlyPaySlip/", and
        // then append the month folder.
        string paySlipGenratePath = CommonController.paySlipGenratePath;
        // Database name from the user's connection string. It prefixes every payslip file name
        // this controller builds, looks up or deletes.
        string mDbName = string.Empty;
        // Read by GetAccessRights. It stays empty when the session has no identity or when neither
        // payDel nor payType matches a branch.
        private string menuName = "";
        public PrintPayslip1Controller()
        {
            // The session key includes the session ID, so only an identity stored under
            // "SpineUserIdentity" plus this session's ID is picked up.
            if (System.Web.HttpContext.Current.Session[String.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[String.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                SpinePayCommon.BLL.UserPageManager objUserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);
                objUserSpineManager = new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity);
                mDbName = objUserSpineManager.GetDataBaseNameFromConnectionString();
                // payDel is tested before payType, so payDel=1 wins whatever payType is. An
                // unknown payType leaves ViewBag.Title unset and menuName empty.
                if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payDel"] ?? "") == "1")
                {
                    ViewBag.Title = objUserPageManager.GetPageHeader("delete_payslip");
                    menuName = "delete_payslip";
                }
                else if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payType"] ?? "") == "s")
                {
                    ViewBag.Title = "Supplementary Payslip";
                    menuName = "EmpPayslip";
                }
                else if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payType"] ?? "") == "y")
                {
                    ViewBag.Title = "Yearly Payslip";
                    menuName = "YearlyPayslip";
                }
                else if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payType"] ?? "") == "a")
                {
                    ViewBag.Title = "Arrears Payslip";
                    menuName = "month_payslip_arrear";
                }
                else if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payType"] ?? "") == "m")
                {
                    ViewBag.Title = objUserPageManager.GetPageHeader("month_payslip");
                    menuName = "month_payslip";
                }
            }
        }

        // Builds the payslip page: dropdowns and templates first, then the note-import uploader,
        // then the menu rights that depend on menuName.
        public ActionResult Index()
        {
            FillDropDown();
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // The "Process"/"RemoveHistory" setup value turns the flag on only when it is exactly
            // "1".
            ViewBag.RemoveHistory = objAppSetUpManager.GetItem("Process", "RemoveHistory").SetupValue == "1" ? true : false;

            // The uploader saves note files to ImportFileUploadPath and accepts only .txt and
            // .csv, and ImportNote later reads the saved file from that same folder.
            FileUploder objFileUploader = new FileUploder();
            objFileUploader.uploadPath = ImportFileUploadPath;
            objFileUploader.AcceptedExtensions = ".txt,.csv";
            ViewBag.fileUploader = objFileUploader;

            GetAccessRights();

            return View(new StandardFilters());
        }

        // Returns the employees eligible for payslips in the filter range. Each employee gets a
        // download link when a PDF for them already exists.
        [HttpPost]
        public JsonResult GetSalariedEmployeeList(ReportFilters objReportFilters, StandardFilters objStandardFilters)
        {
            bool isSuccess = false;
            string message = string.Empty;

            objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
            // ASP.NET matches query-string keys without regard to case, so "paydel" reads the same
            // parameter the constructor reads as "payDel".
            bool isDelete = Convert.ToString(Request.QueryString["paydel"] ?? "") == "1" ? true : false;

            List<PaySlipFilter> lstEmp = null;

            
            // In delete mode the request is refused when any month in the range is locked, before
            // any employee is listed.
            if (isDelete)
            {
                SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
                // The manager is asked for whole years, taken from both range bounds. The Where on
                // the next line then narrows the result to the exact month range.
                List<SalaryMonth> lstSalaryMonth = objSalaryMonthManager.GetList(CommonFunctions.GetYearFromMnthYear(objReportFilters.fromMnth_year), CommonFunctions.GetYearFromMnthYear(objReportFilters.toMnth_year));
                if (lstSalaryMonth != null)
                {
                    // Keeps months inside fromMnth_year..toMnth_year whose lock_st is "Y" in any
                    // case, with a null lock_st treated as empty. For example, if three months are
                    // in range and only the middle one is locked, a single month name remains.
                    lstSalaryMonth = lstSalaryMonth.Where(x => x.mnth_year >= objReportFilters.fromMnth_year && x.mnth_year <= objReportFilters.toMnth_year && (Convert.ToString(x.lock_st ?? "")).ToUpper()== "Y").ToList();
                    if (lstSalaryMonth != null)
                    {
                        List<string> lstLockedMonth = lstSalaryMonth.Select(x => x.mnth_year_name).ToList();
                        if (lstLockedMonth != null)
                        {
                            if (lstLockedMonth.Count > 0)
                            {
                                // The response carries isSuccess false and a null lstEmp, and the
                                // locked month names are joined by commas.
                                message = $"As Locked month data can not be deleted, [Locked Month(s) : {CsharpHelper.ConvertToCommaSeperatedString(lstLockedMonth)}]";
                                return Json(new { isSuccess, message, lstEmp }, JsonRequestBehavior.AllowGet);
                            }
                        }

                    }
                }
            }

            // The flag is forced on whatever the client posted, before the filters reach the
            // manager.
            objStandardFilters.BasedOnMasterActual = true;

            // The manager may return null and also set message by reference. That message is then
            // kept and sent back instead of the default text below.
            lstEmp = objSalarySlipManager.GetSalariedEmployeesList(objReportFilters, objStandardFilters, isDelete, ref message);

            // "No employee found" is used only when the list is null and the manager left no
            // message of its own.
            if (lstEmp == null && Convert.ToString(message ?? "").Trim() == string.Empty)
            {
                message = "No employee found";
            }
            else
            {
                if (lstEmp != null)
                {
                    foreach (PaySlipFilter item in lstEmp)
                    {
                        item.objFileUploader = new FileUploder();
                        // Yearly payslips are stored under a "FrmMnthYr_ToMnthYr" folder and name,
                        // so the link uses that pair. For example, 11 and 22 give "11_22".
                        if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                        {
                            SetDownloadLink(item.EmpTCode, $"{item.FrmMnthYr}_{item.ToMnthYr}", item.objFileUploader);
                        }
                        else
                        {
                            SetDownloadLink(item.EmpTCode, Convert.ToString(item.MnthYr), item.objFileUploader);
                        }

                    }
                }
            }

            // isSuccess depends only on whether a list came back, even an empty one.
            return Json(new { isSuccess = lstEmp == null ? false : true, message, lstEmp }, JsonRequestBehavior.AllowGet);
        }

        // Same lookup as GetSalariedEmployeeList, limited to the employee codes in emplst, with no
        // lock check and no download links.
        [HttpPost]
        public JsonResult GetSalariedEmployeesListforPreview(ReportFilters objReportFilters, StandardFilters objStandardFilters, List<int> emplst)
        {
            string message = string.Empty;

            objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
            bool isDelete = Convert.ToString(Request.QueryString["paydel"] ?? "") == "1" ? true : false;
            List<PaySlipFilter> lstEmp = objSalarySlipManager.GetSalariedEmployeesListforPreview(objReportFilters, objStandardFilters, emplst, isDelete, ref message);

            if (lstEmp == null && Convert.ToString(message ?? "").Trim() == string.Empty)
            {
                message = "No employee found";
            }
            return Json(new { isSuccess = lstEmp == null ? false : true, message, lstEmp }, JsonRequestBehavior.AllowGet);
        }

        // Fetches macro values per employee and month and finishes the macros that need extra
        // work, such as tax projection HTML and image paths. It returns them keyed by
        // "EmpCode|MnthYr".
        [HttpPost]
        public JsonResult GetSalarySlipData(List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, FilterAndFields objFilterAndFields, bool isNewReport = false)
        {
            try
            {
                string message = string.Empty;
                // Exactly one of these flags can be true, and only for payType s, a or y. Monthly
                // payslips leave all three false.
                if (objFilterAndFields.ReportFilters != null)
                {
                    objFilterAndFields.ReportFilters.GetSupplementaryPayslipData = Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s" ? true : false;
                    objFilterAndFields.ReportFilters.GetArrearsPayslipData = Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a" ? true : false;
                    objFilterAndFields.ReportFilters.GetYearlyPayslip = Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y" ? true : false;
                }

                // The tax projection macro is dropped for every payType except "m", so only
                // monthly payslips ever reach the @@TaxProj branch below.
                if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() != "m")
                {
                    lstMacro = lstMacro.Where(x => (x.MacroName.ToLower() != "@@taxproj")).ToList();
                }


                objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
                // isNewReport is passed through unchanged. message may be filled by reference and
                // is returned in both branches below.
                Dictionary<PaySlipFilter, List<MacroTemplate>> lstMacrowithEmp = objSalarySlipManager.GetSalarySlipDataNew(objFilterAndFields, objSpineUserIdentity, lstMacro, lstPaySlipFilter, ref message, isNewReport: isNewReport);
                if (lstMacrowithEmp != null && lstMacrowithEmp.Count > 0)
                {
                    Dictionary<string, List<MacroTemplate>> lstMacrowithEmpfinal = new Dictionary<string, List<MacroTemplate>>();
                    foreach (KeyValuePair<PaySlipFilter, List<MacroTemplate>> val in lstMacrowithEmp)
                    {
                        if (val.Value != null)
                        {
                            // This test is case-sensitive, while the removal above compares in
                            // lower case.
                            if (val.Value.Exists(a => (a.MacroName == "@@TaxProj")))
                            {
                                // One filter object is created once and reused for every employee.
                                // empcode and the two years are overwritten on each pass, while
                                // ToMonth 3 and Reimbursement true stay as first set.
                                if(objFilterAndFields.ReportFilters.objTaxProjectionFilters == null)
                                {
                                    objFilterAndFields.ReportFilters.objTaxProjectionFilters = new TaxProjectionFilters();
                                    objFilterAndFields.ReportFilters.objTaxProjectionFilters.ToMonth = 3;
                                    objFilterAndFields.ReportFilters.objTaxProjectionFilters.Reimbursement = true;
                                }
                                
                                objFilterAndFields.ReportFilters.objTaxProjectionFilters.empcode = val.Key.EmpCode;

                                // Without a positive MnthYr there is no month to derive a
                                // financial year from, so @@TaxProj keeps the value the manager
                                // gave it.
                                if (val.Key.MnthYr > 0)
                                {
                                    // The financial-year string is split on '-' and its two parts
                                    // become FromYear and ToYear. GetEmpTaxProjDetails then uses
                                    // month 4 of FromYear through ToMonth of ToYear.
                                    string[] years = CommonFunctions.GetFinancialYear(CommonFunctions.GetStartDateOfMonth(val.Key.MnthYr)).Split('-');
                                    objFilterAndFields.ReportFilters.objTaxProjectionFilters.FromYear = Convert.ToInt32(years[0]);
                                    objFilterAndFields.ReportFilters.objTaxProjectionFilters.ToYear = Convert.ToInt32(years[1]);

                                    // The macro value is replaced by the HTML table that
                                    // GetEmpTaxProjDetails builds from the stored projection, or
                                    // by "" when none exists.
                                    val.Value.FirstOrDefault(a => (a.MacroName == "@@TaxProj")).MacroValue = GetEmpTaxProjDetails(objFilterAndFields.ReportFilters.objTaxProjectionFilters);
                                }
                            }

                            if (val.Value.Exists(a => ((a.MacroName.ToLower() == "@@logo1"))))
                            {
                                // The macro holds a file name relative to the company logo folder.
                                // It is joined to that folder's full path and encoded with
                                // CommonController.EncodePath.
                                string LogoPath = CommonController.GetFullPath(CommonController.GetFinalPath("CompanyLogo/", false).Replace("~", ""));
                                string lpath = val.Value.FirstOrDefault(a => (a.MacroName.ToLower() == "@@logo1")).MacroValue.ToString();
                                val.Value.FirstOrDefault(a => (a.MacroName.ToLower() == "@@logo1")).MacroValue = CommonController.EncodePath(Path.Combine(LogoPath, lpath));
                            }

                            if (val.Value.Exists(a => ((a.MacroName.ToLower() == "@@photo"))))
                            {
                                // The employee photo is handled the same way as the logo, but
                                // relative to the EmpPhotoes folder.
                                string LogoPath = CommonController.GetFullPath(CommonController.GetFinalPath("EmpPhotoes/", false).Replace("~", ""));
                                string lpath = val.Value.FirstOrDefault(a => (a.MacroName.ToLower() == "@@photo")).MacroValue.ToString();
                                val.Value.FirstOrDefault(a => (a.MacroName.ToLower() == "@@photo")).MacroValue = CommonController.EncodePath(Path.Combine(LogoPath, lpath));
                            }
                        }

                        // Keys are "EmpCode|MnthYr", for example "15|7" for EmpCode 15 and MnthYr
                        // 7. Two entries with the same pair make Add throw, and the catch below
                        // then returns an error response.
                        lstMacrowithEmpfinal.Add($"{val.Key.EmpCode}|{val.Key.MnthYr}", val.Value);

                    }
                    return Json(new { isSuccess = true, lstMacrowithEmp = lstMacrowithEmpfinal, message }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // dataNotAvl is true only when the manager supplied no message. A manager
                    // message is returned with dataNotAvl false.
                    bool dataNotAvl = false;
                    if (Convert.ToString(message ?? "").Trim() == string.Empty)
                    {
                        message = "No details available.";
                        dataNotAvl = true;
                    }

                    return Json(new { isSuccess = false, message = message, dataNotAvl }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while filling macros, is reported as no
                // data, with the exception text as the message.
                return Json(new { isSuccess = false, message = ex.Message, dataNotAvl=true }, JsonRequestBehavior.AllowGet);
            }
        }

        // Turns posted HTML into a PDF and returns it in the response through the PDFCreator
        // overload that takes no target folder. Request validation is off because htmlData carries
        // markup.
        [ValidateInput(false)]
        [SkipDecryptActionParam]
        [HttpPost]
        public ActionResult DownloadPayslip(string htmlData, string templateName, string emp_T_code, string mnthYr, int empcode, bool addPass)
        {
            string fileName = string.Empty;
            string password = string.Empty;
            // Builds a name such as "db_E1_M" for database "db", employee code "E1" and month "M".
            // The password stays empty here.
            fileName = $"{mDbName}_{emp_T_code}_{mnthYr}";
            // Template values arrive with a "../" prefix, as built in FillDropDown. The prefix is
            // removed before the path is resolved with GetFullPath.
            templateName = CommonController.GetFullPath(templateName.Replace("../", ""));
            // When addPass is false, the per-employee name is replaced with the fixed name
            // "MultiplePayslip".
            if (!addPass)
            {
                fileName = "MultiplePayslip";
            }

            return PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, fileName, password, (PDFSetting)null);
        }

        // Saves one employee's PDF on the server under the folder for its payslip type and month,
        // protected with the password that EmployeeManager builds from the password pattern.
        [HttpPost]
        public JsonResult GenratePDFFile(string htmlData, string templateName, string emp_T_code, string mnthYr, int empcode, bool includeTaxProjection, bool isZip = false)
        {
            try
            {
                string fileName = string.Empty;
                // Path.GetFileName keeps only the last segment of the employee code, so separators
                // in it cannot add folders to the file name.
                fileName = $"{mDbName}_{Path.GetFileName(emp_T_code)}_{mnthYr}";
                string moduleName = "Monthly_Payslip";
                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                string password = string.Empty;
                // The template value is decoded and reduced to its bare file name, which picks the
                // password pattern configured for that template.
                string templatefilename = Path.GetFileName(CommonController.DecodePath(templateName));
                // Each non-monthly branch switches both the base folder and the template module
                // used for the password. Monthly payslips keep "/PaySlip/" and the module name
                // "Monthly_Payslip".
                if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
                    password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, mnthYr, true, TemplateModules.Supplementary_Payslip, templatefilename);
                    moduleName = "Supplementary_Payslip";
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/Arrears/");
                    password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, mnthYr, true, TemplateModules.Arrears_Payslip, templatefilename);
                    moduleName = "Arrears_Payslip";
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/YearlyPaySlip/");
                    // Yearly months arrive as "From_To". The underscore is removed only for the
                    // password lookup, so "11_22" becomes "1122", while the folder and file name
                    // keep "11_22".
                    password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, mnthYr.Replace("_", ""), true, TemplateModules.YearlyPaySlip, templatefilename);
                    moduleName = "Yearly_Payslip";
                }
                else
                {
                    password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, mnthYr, true, TemplateModules.PaySlip, templatefilename);
                }
                // The month becomes a subfolder, so ".../Supplementary/" with month "M" gives
                // ".../Supplementary/M/".
                paySlipGenratePath = $"{paySlipGenratePath}{mnthYr}/";
                if (isZip)
                {
                    // In zip mode the per-type and per-month folder is discarded, and files go to
                    // commonZipPath plus the module name. DownloadZip and DeleteAllFiles work on
                    // folders under commonZipPath.
                    paySlipGenratePath = $"{commonZipPath}{moduleName}/";
                }
                templateName = CommonController.GetFullPath(templateName.Replace("../", ""));

                PDFSetting pdfSetting = null;
                bool isSuccess = PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, fileName, CommonController.GetServerMapPath(paySlipGenratePath), password, string.Empty, pdfSetting);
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


        // Deletes payslip data for the listed employee-month pairs, skipping pairs the manager
        // reports as still in a processing batch. It then removes matching PDFs from disk.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult DeletePayslip(List<PaySlipFilter> lstPaySlipFilter, bool delSalHis, bool delSalPay_Atten)
        {
            if (lstPaySlipFilter != null)
            {
                string message = null;
                string fileName = string.Empty;
                string successMessage = null;
                bool result = true;
                List<PaySlipFilter> lstInProgress = null;
                int notDelTotCnt = 0;
                objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
                // Min and Max throw on an empty list, so the list must hold at least one entry.
                // Only the month range and the status value 2 are sent, and the matching against
                // the posted pairs happens on the next line.
                lstInProgress = objSalarySlipManager.GetEmployeesListByProcessStatus(lstPaySlipFilter.Min(x => x.MnthYr), lstPaySlipFilter.Max(x => x.MnthYr), 2, result, ref message);
                if (lstInProgress != null && lstInProgress.Count > 0)
                {
                    notDelTotCnt = lstPaySlipFilter.Count;
                    // A pair is removed when the in-progress list has the same EmpCode and MnthYr.
                    // With 10 posted and 3 matching, 7 remain and notDelTotCnt becomes 3.
                    lstPaySlipFilter = lstPaySlipFilter.Where(x => lstInProgress.Any(y => y.EmpCode == x.EmpCode && y.MnthYr == x.MnthYr) == false).ToList();
                    notDelTotCnt = notDelTotCnt - lstPaySlipFilter.Count;

                    // The request ends here only when nothing remains and the manager gave no
                    // message. If a message was set, the empty list still goes on to
                    // DeletePayslip.
                    if ((lstPaySlipFilter == null || lstPaySlipFilter.Count == 0) && (Convert.ToString(message ?? "").Trim() == string.Empty))
                    {
                        message = $"Unable to delete payslip for {notDelTotCnt} employee's because processed batch is not completed.";
                        return Json(new { isSuccess = false, message }, JsonRequestBehavior.AllowGet);
                    }

                    // A partial skip is not an error: the skipped count is returned as
                    // successMessage next to isSuccess true.
                    if (notDelTotCnt > 0)
                    {
                        successMessage = $"Unable to delete payslip for {notDelTotCnt} employee's because processed batch is not completed.";
                    }
                }


                // message is passed by reference and can already hold text from the in-progress
                // lookup when DeletePayslip runs.
                objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
                result = objSalarySlipManager.DeletePayslip(lstPaySlipFilter, delSalHis, delSalPay_Atten, ref message);
                if (result)
                {
                    if (lstPaySlipFilter != null)
                    {
                        // For payType y the base folder is cleared, so the path below becomes just
                        // "{MnthYr}/{file}".
                        if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                        {
                            paySlipGenratePath = string.Empty;
                        }
                        foreach (PaySlipFilter item in lstPaySlipFilter)
                        {
                            // Files are looked up as
                            // "{base}{MnthYr}/{mDbName}_{EmpTCode}_{MnthYr}.pdf". The base path is
                            // the one set at construction, since this method does not apply the
                            // supplementary or arrears replacements.
                            string fpath = $"{paySlipGenratePath}{item.MnthYr}/";
                            fileName = $"{mDbName}_{item.EmpTCode}_{item.MnthYr}.pdf";
                            // A missing file is skipped silently, so clearing data for a payslip
                            // that was never generated still succeeds.
                            if (System.IO.File.Exists(CommonController.GetServerMapPath(fpath + fileName)))
                            {
                                System.IO.File.Delete(CommonController.GetServerMapPath(fpath + fileName));
                            }

                        }
                    }

                    return Json(new { isSuccess = true, message, successMessage }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { isSuccess = false, message }, JsonRequestBehavior.AllowGet);
                }

            }
            else
            {
                return Json(new { isSuccess = false, message = "List of Employee(s) is missing." }, JsonRequestBehavior.AllowGet);
            }
        }

        // Returns the processed months for the month dropdown, restricted to supplementary or
        // arrears months when payType asks for them.
        [HttpPost]
        public JsonResult GetMonthYr(ReportFilters objReportFilters)
        {
            bool isSupplementary = false;
            bool isArrears = false;
            // These tests compare payType as sent, without lowering its case.
            if (Convert.ToString(Request.QueryString["payType"] ?? "") == "s")
            {
                isSupplementary = true;
            }

            if (Convert.ToString(Request.QueryString["payType"] ?? "") == "a")
            {
                isArrears = true;
            }

            // A null result means no months could be listed and is reported as isSuccess false.
            SelectList result = CommonController.FillProcessedMonthsDropDown(0, isSupplementary, isArrears, objReportFilters.PayslipType);

            if (result == null)
            {
                return Json(new { isSuccess = false }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { isSuccess = true, mnthlist = result }, JsonRequestBehavior.AllowGet);
        }

        // Saves a payslip note. An empty message from the manager counts as success, and any other
        // text is returned as the error.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SavePayslipNotes(Atten1_Notes obj)
        {
            string message = string.Empty;
            message = SaveNote(obj);
            return Json(new { isSuccess = message == string.Empty ? true : false, message }, JsonRequestBehavior.AllowGet);
        }

        // Imports notes from a file already uploaded through the uploader set up in Index. The
        // reply status is "Success", "Info", "Error" or "Warning".
        [HttpPost]
        public ActionResult ImportNote(FileUploder objFileUploder, string NoteType)
        {
            string message = string.Empty;
            if (!string.IsNullOrEmpty(objFileUploder.savedFileName))
            {
                objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
                // Only the file name part of savedFileName is kept and joined to the import
                // folder, so the file is always read from ImportFileUploadPath.
                string path = CommonController.GetServerMapPath(ImportFileUploadPath + Path.GetFileName(objFileUploder.savedFileName));
                message = objSalarySlipManager.ImportNoteData(path, NoteType);
                // An empty string from ImportNoteData means success. The NoEmployeeFound resource
                // text is turned into an informational reply, and any other text is passed back as
                // an error.
                if (message == "")
                {
                    return Json(new { status = "Success", message = $"Note {SylaTec.Properties.Resources.ImportSuccess}" }, JsonRequestBehavior.AllowGet);
                }
                else if (message == SylaTec.Properties.Resources.NoEmployeeFound)
                {
                    return Json(new { status = "Info", message = "No employee(s) found to import data." }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { status = "Error", message = message }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                return Json(new { status = "Warning", message = "Please upload the file" }, JsonRequestBehavior.AllowGet);
            }
        }

        // Lists the macros available for the "PaySlip" form, hiding the employee-code field and,
        // for non-monthly payslips, the macros that only monthly payslips support.
        public ActionResult GetMacroList()
        {
            try
            {
                MacroMasterManager objMacroManager = new MacroMasterManager(objSpineUserIdentity);

                string formName = "PaySlip";
                List<MacroMaster> lstData = objMacroManager.GetMacroMaster(formName, true);
                if (lstData != null)
                {
                    // Rows whose FieldName is "emp_code" in any case are removed for every payslip
                    // type, with a null FieldName kept as "".
                    lstData = lstData.Where(x => Convert.ToString(x.FieldName ?? "").ToLower() != "emp_code").ToList();

                    if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() != "m")
                    {
                        // For non-monthly payslips this removes the allowance, deduction and
                        // variable tables with gross or cumulative columns, the earnings tables,
                        // the tax projection and the loan details table. Matching is done in lower
                        // case.
                        lstData = lstData.Where(x => (x.MacroName.ToLower() != "@@allowtabwithgross")
                                      && (x.MacroName.ToLower() != "@@dedtabwithgross")
                                      && (x.MacroName.ToLower() != "@@vartabwithgross")
                                      && (x.MacroName.ToLower() != "@@allowtabwithcumu")
                                      && (x.MacroName.ToLower() != "@@dedtabwithcumu")
                                      && (x.MacroName.ToLower() != "@@vartabwithcumu")
                                      && (x.MacroName.ToLower() != "@@allowtabwithgross_cumu")
                                      && (x.MacroName.ToLower() != "@@dedtabwithgross_cumu")
                                      && (x.MacroName.ToLower() != "@@vartabwithgross_cumu")
                                      && (x.MacroName.ToLower() != "@@allearningswithgross")
                                      && (x.MacroName.ToLower() != "@@allearningswithcumu")
                                      && (x.MacroName.ToLower() != "@@allearningswithgross_cumu")
                                      && (x.MacroName.ToLower() != "@@taxproj")
                                      && (x.MacroName.ToLower() != "@@LoanDetailsTab".ToLower()) 
                                      ).ToList();
                    }

                }

                // A null list from the manager is sent as an empty array, so the client always
                // receives a data array.
                JsonResult jsonResult = Json(new { data = lstData == null ? new List<MacroMaster>() : lstData, error = "" });
                // Raises the serializer's length limit so a long macro list is not rejected during
                // JSON serialization.
                jsonResult.MaxJsonLength = int.MaxValue;
                return jsonResult;
            }
            catch (Exception ex)
            {
                // Errors use a different shape (isSuccess and message) from the success reply
                // (data and error).
                return Json(new { isSuccess = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        public JsonResult GethdnCtrls()
        {
            // Returns the page fields configured for "user_info", loaded by GethdnCtrlsList.
            return Json(new { isSuccess = true, hdnControlList = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }

        // Generates and stores password-protected PDFs for a whole batch of employees in one
        // request, counts successes, and logs an export entry for each monthly payslip.
        [HttpPost]
        public ActionResult GenratePDFFileNew(List<PaySlipFilter> lstPaySlipFilter, bool includeTaxProjection)
        {
            try
            {
                int ProcesS = 0;
                int Nt_ProcesS = 0;
                string mnthyr = string.Empty;
                string directoryPath = string.Empty;
                string moduleName = string.Empty;
                string templateName = string.Empty;

                EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);

                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                bool isMonthPayslip = false;
                string message = string.Empty;
                string PageHeader = objUserPageManager.GetPageHeader("month_payslip");
                PDFSetting pdfSetting = null;
                // The branch fixes the base folder and the template module for the whole batch.
                // The mnthyr set here is replaced for each item inside the loop.
                if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s")
                {
                    directoryPath = paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
                    moduleName = TemplateModules.Supplementary_Payslip.ToString();
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a")
                {
                    directoryPath = paySlipGenratePath.Replace("/PaySlip/", "/Arrears/");
                    moduleName = TemplateModules.Arrears_Payslip.ToString();
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                {
                    directoryPath = paySlipGenratePath.Replace("/PaySlip/", "/YearlyPaySlip/");
                    moduleName = TemplateModules.YearlyPaySlip.ToString();
                    mnthyr = $"{lstPaySlipFilter.FirstOrDefault().FrmMnthYr}_{lstPaySlipFilter.FirstOrDefault().ToMnthYr}";
                }
                else
                {
                    isMonthPayslip = true;
                    directoryPath = paySlipGenratePath;
                    moduleName = TemplateModules.PaySlip.ToString();
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }


                // The template of the first item is used for every employee in the batch. An empty
                // or null list fails here or earlier and ends in the catch block, which returns a
                // plain error string.
                templateName = CommonController.GetFullPath(lstPaySlipFilter.FirstOrDefault().templateName.Replace("../", ""));
                // The decoded bare template name picks the password pattern, as in GenratePDFFile.
                string TempName = Path.GetFileName(CommonController.DecodePath(lstPaySlipFilter.FirstOrDefault().templateName));
                // Without a tax projection the PDF is fitted to page width and height. With one,
                // pdfSetting stays null and PDFCreator applies its own defaults.
                if (!includeTaxProjection)
                {
                    pdfSetting = new PDFSetting();
                    pdfSetting.FitPageHeight = true;
                    pdfSetting.FitPageWidth = true;
                }

                foreach (PaySlipFilter item in lstPaySlipFilter)
                {
                    // A positive MnthYr names the folder directly. Otherwise the
                    // "FrmMnthYr_ToMnthYr" pair is used, so 11 and 22 give folder and suffix
                    // "11_22".
                    mnthyr = item.MnthYr > 0 ? item.MnthYr.ToString() : $"{item.FrmMnthYr}_{item.ToMnthYr}";

                    string fileName = $"{mDbName}_{Path.GetFileName(item.EmpTCode)}_{mnthyr}";

                    objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                   // The module name string is parsed back into TemplateModules. It always holds
                   // one of the enum names set in the branches above.
                   string password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(item.EmpCode, mnthyr, true, (TemplateModules)Enum.Parse(typeof(TemplateModules), moduleName), TempName);

                    // Each PDF goes to "{directoryPath}{mnthyr}/", the same layout that
                    // SetDownloadLink and GetListFileUploader read back.
                    bool isSuccess = PDFCreator.ConvertHtmlToPdf(this, item.htmlData, templateName, fileName, CommonController.GetServerMapPath($"{directoryPath}{mnthyr}/"), password, string.Empty, pdfSetting);

                    if (isSuccess)
                    {
                        // Only monthly payslips write an export log entry, in the form "{header}
                        // Generated For Employee : code-name For The Month : Mon-name".
                        if (isMonthPayslip)
                        {
                            string strMonthYr = SylaTec.CommonFunctions.GetMonthYearName(item.MnthYr, "MMM");
                            message = $"{PageHeader} Generated For Employee : {item.EmpTCode}-{item.EmpName} For The Month : {strMonthYr}";
                            objEmployeeManager.AddLog((byte)UserAction.Export, message, PageHeader);
                        }

                        ProcesS++;
                    }
                    else
                    {
                        Nt_ProcesS++;
                    }
                }
                // Success requires every item to have converted. If 9 of 10 succeed, the reply is
                // isSuccess false with "Success count missmatch 9".
                if (ProcesS == lstPaySlipFilter.Count)
                {
                    return Json(new { isSuccess = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { isSuccess = false, message = $"Success count missmatch {ProcesS}" }, JsonRequestBehavior.AllowGet);
                }

            }
            catch (Exception ex)
            {
                // Type.GetType with a namespace string resolves no type, so the log entry is
                // written with a null page type.
                Type thisPage = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while Generate files.", ex, thisPage, ExceptionHandler.ExceptionType.ApplicationException);
                return Json("Some error occured while Generate files", JsonRequestBehavior.AllowGet);
            }
        }

        // Deletes a payslip note and returns the manager's message string as it is. Any exception
        // is reported as "Something Went Wrong.".
        public ActionResult DeletePayslipNotes(Atten1_Notes obj)
        {
            try
            {
                string message = string.Empty;
                
                objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
                message = objSalarySlipManager.DeleteNote(obj);
                
                return Json(message, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("Something Went Wrong.", JsonRequestBehavior.AllowGet);
            }
        }

        // Removes both the working folder and the zip file named fileName under commonZipPath. The
        // reply is isSuccess true when neither exists.
        [HttpPost]
        public ActionResult DeleteAllFiles(string fileName)
        {
            try
            {
                bool isSuccess = true;
                // Only the last path segment is kept, so "a/b" becomes "b". A name made only of
                // dots and spaces, such as "..", is refused on the next line.
                fileName = Path.GetFileName(fileName ?? string.Empty);
                if (fileName.Trim('.', ' ').Length == 0)
                {
                    return Json(new { isSuccess = false, message = "Invalid file name." }, JsonRequestBehavior.AllowGet);
                }

                string filePath = $"{commonZipPath}{fileName}.zip";
                string directoryPath = $"{commonZipPath}{fileName}/";
                if (System.IO.Directory.Exists(CommonController.GetServerMapPath(directoryPath)))
                {
                    // The folder is deleted recursively together with any PDFs still inside it.
                    System.IO.Directory.Delete(CommonController.GetServerMapPath(directoryPath), true);
                }
                if (System.IO.File.Exists(CommonController.GetServerMapPath(filePath)))
                {
                    System.IO.File.Delete(CommonController.GetServerMapPath(filePath));
                }

                return Json(new { isSuccess }, JsonRequestBehavior.AllowGet);
            }

            catch (Exception ex)
            {
                Type thisPage = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while deleting files.", ex, thisPage, ExceptionHandler.ExceptionType.ApplicationException);
                return Json("Some error occured while deleting files", JsonRequestBehavior.AllowGet);
            }
        }

        // Zips the folder commonZipPath + fileName into commonZipPath + fileName + ".zip" and
        // returns it as a download.
        [ValidateInput(false)]
        [SkipDecryptActionParam]
        [HttpPost]
        public ActionResult DownloadZip(string fileName)
        {
            try
            {
                // The name is reduced and checked the same way as in DeleteAllFiles.
                fileName = Path.GetFileName(fileName ?? string.Empty);
                if (fileName.Trim('.', ' ').Length == 0)
                {
                    return Json("Invalid file name.", JsonRequestBehavior.AllowGet);
                }
                string filePath = Path.Combine(CommonController.GetServerMapPath(commonZipPath), $"{fileName}.zip");

                string directoryPath = $"{commonZipPath}{fileName}/";
                // includeBaseDirectory true puts every entry under a top-level folder named
                // fileName inside the archive. CreateFromDirectory throws when the zip already
                // exists, so an earlier zip must have been removed, for example by DeleteAllFiles.
                ZipFile.CreateFromDirectory(CommonController.GetServerMapPath(directoryPath), filePath, CompressionLevel.Fastest, true);
                // The file result opens the zip from disk when the response is sent, so the zip
                // remains in commonZipPath afterwards.
                return File(filePath, "application/zip", $"{fileName}.zip");
            }
            catch (Exception ex)
            {
                Type thisPage = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog($"Error in zip file of {fileName}.", ex, thisPage, ExceptionHandler.ExceptionType.ApplicationException);
                return Json("Some error occured in zip file", JsonRequestBehavior.AllowGet);
            }

        }

        // Both month bounds default to 0 when omitted and are passed to the manager unchanged.
        // Failures return a plain text message.
        public JsonResult GetMonthMinMaxDate(int fromMnthYear = 0, int toMnthYear = 0)
        {
            try
            {
                List<DateTime> lstMnthYr = null;

                SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);

                lstMnthYr = objSalaryMonthManager.GetMonthMinMaxDate(fromMnthYear, toMnthYear);

                return Json(new { lstMnthYr }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json("Something Went Wrong.", JsonRequestBehavior.AllowGet);
            }
        }


        // Builds commonZipPath + zipFileName + ".zip" from already generated PDFs of the listed
        // employees, and writes an error log naming employees whose PDF was not found.
        [HttpPost]
        [ValidateInput(false)]
        [ValidateAntiForgeryToken]
        public JsonResult GetListFileUploader(List<PaySlipFilter> lstPaySlipFilter, string zipFileName)
        {
            try
            {
                zipFileName = Path.GetFileName(zipFileName ?? string.Empty);
                if (zipFileName.Trim('.', ' ').Length == 0)
                {
                    return Json(new { isSuccess = false, message = "Invalid file name." }, JsonRequestBehavior.AllowGet);
                }
                // filePath and directoryPath are virtual paths resolved later with
                // GetServerMapPath, while fullZipFilePath is already a physical path used to write
                // the archive.
                string filePath = $"{commonZipPath}{zipFileName}.zip";
                string directoryPath = $"{commonZipPath}{zipFileName}/";
                string fullZipFilePath = Path.Combine(CommonController.GetServerMapPath(commonZipPath), $"{zipFileName}.zip");
                string mnthyr = string.Empty;
                string message = string.Empty;
                List<FileUploder> lstfiles = new List<FileUploder>();
                // The log name carries a timestamp, so each call writes a separate log file.
                string errorFileName = $"ErrorLog_Payslip_{DateTime.Now.ToString("yyyyMMddhhmmssfff")}.txt";
                StringBuilder sb = new StringBuilder();
                string fpath = string.Empty;

                bool isFileMissing = false;
                bool iszipFileCreated = false;
                int ProcesS = 0;
                // Sets the base folder for the payslip type. fpath keeps that base, without a
                // month, as the folder for the error log.
                if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
                    fpath = paySlipGenratePath;
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/Arrears/");
                    fpath = paySlipGenratePath;
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }
                else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                {
                    paySlipGenratePath = paySlipGenratePath.Replace("/PaySlip/", "/YearlyPaySlip/");
                    fpath = paySlipGenratePath;
                    mnthyr = $"{lstPaySlipFilter.FirstOrDefault().FrmMnthYr}_{lstPaySlipFilter.FirstOrDefault().ToMnthYr}";
                }
                else
                {
                    fpath = paySlipGenratePath;
                    mnthyr = lstPaySlipFilter.FirstOrDefault().MnthYr.ToString();
                }

                using (var memoryStream = new MemoryStream())
                {
                    // leaveOpen true keeps memoryStream usable after the archive is disposed. The
                    // archive must close before the copy below, because the ZIP central directory
                    // is written at that point.
                    using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                    {
                        foreach (PaySlipFilter item in lstPaySlipFilter)
                        {
                            string fileName = string.Empty;
                            string fpath1 = string.Empty;
                            string fileDirectoryPath = string.Empty;

                            // The month is taken from each item, so a batch may mix months. For
                            // yearly payslips it is replaced by "FrmMnthYr_ToMnthYr".
                            mnthyr = item.MnthYr.ToString();
                            if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
                            {
                                mnthyr = $"{item.FrmMnthYr}_{item.ToMnthYr}";
                            }
                            fpath1 = $"{paySlipGenratePath}{mnthyr}/";
                            fileDirectoryPath = CommonController.GetServerMapPath($"{paySlipGenratePath}{mnthyr}/");
                            fileName = $"{mDbName}_{item.EmpTCode}_{mnthyr}.pdf";

                            // Files are expected at
                            // "{base}{month}/{mDbName}_{EmpTCode}_{month}.pdf", the layout
                            // GenratePDFFile and GenratePDFFileNew write.
                            if (System.IO.File.Exists($"{fileDirectoryPath}/{fileName}"))
                            {
                                // The entry is stored under the bare file name, so the archive has
                                // no folders.
                                archive.CreateEntryFromFile(CommonController.GetServerMapPath(fpath1 + fileName), fileName);
                                ProcesS++;
                            }
                            else
                            {
                                // Missing files do not stop the batch. Each is recorded as "name
                                // (code) for month", where a yearly range reads "Mon to Mon".
                                isFileMissing = true;
                                string monthYr = string.Empty;
                                if (item.MnthYr > 0)
                                {
                                    monthYr = CommonFunctions.GetMonthYearName(item.MnthYr, "MMM");
                                }
                                else
                                {
                                    monthYr = $"{CommonFunctions.GetMonthYearName(item.FrmMnthYr, "MMM")} to {CommonFunctions.GetMonthYearName(item.ToMnthYr, "MMM")}";
                                }
                                sb.AppendLine($"{item.EmpName} ({item.EmpTCode}) for {monthYr} ");
                            }
                        }
                    }

                    // An existing work folder for this name is deleted recursively, and a missing
                    // one is created.
                    if (Directory.Exists(CommonController.GetServerMapPath(directoryPath)))
                    {
                        Directory.Delete(CommonController.GetServerMapPath(directoryPath), true);
                    }
                    else
                    {
                        Directory.CreateDirectory(CommonController.GetServerMapPath(directoryPath));
                    }

                    // Any earlier zip with this name is removed before the new one is written.
                    if (System.IO.File.Exists(CommonController.GetServerMapPath(filePath)))
                    {
                        System.IO.File.Delete(CommonController.GetServerMapPath(filePath));
                    }

                    // With no file found, no zip is written and iszipFileCreated stays false,
                    // while the reply still reports isSuccess true.
                    if (ProcesS > 0)
                    {
                        using (var fileStream = new FileStream(fullZipFilePath, FileMode.Create))
                        {
                            // The stream position is at the end after writing the archive, so it
                            // is rewound before copying.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            memoryStream.CopyTo(fileStream);
                            iszipFileCreated = true;
                        }
                    }
                }

                if (isFileMissing)
                {
                    string directoryPath2 = CommonController.GetServerMapPath(fpath);
                    message = "Some details missing, please view the error log file.";
                    // A header line is added above the employee lines before the log is saved into
                    // the payslip type's base folder.
                    sb.Insert(0, $"File not found for below employees.{System.Environment.NewLine}");
                    
                    if (!Directory.Exists(directoryPath2))
                        Directory.CreateDirectory(directoryPath2);
                    if (System.IO.File.Exists(directoryPath2 + errorFileName))
                        System.IO.File.Delete(directoryPath2 + errorFileName);
                    if (sb.Length > 0)
                    {
                        using (StreamWriter writer = new StreamWriter(directoryPath2 + errorFileName))
                        {
                            writer.Write(sb.ToString());
                        }

                        message = "Some details missing, please view the error log file.";
                    }
                }

                // The reply returns the log name and its virtual folder (errorPath) so the client
                // can fetch the log, along with the zip name and commonZipPath.
                return Json(new { isSuccess = true, message, errorFileName, errorPath = fpath, iszipFileCreated, zipFileName = $"{zipFileName}.zip", commonZipPath }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { isSuccess = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        // Fills objFileUploader with the name and folder of an existing payslip PDF, or blanks all
        // three fields when none exists. The path follows the same per-type layout used when PDFs
        // are generated.
        public void SetDownloadLink(string emp_T_code, string mnthYr, FileUploder objFileUploader)
        {
            string fileName = string.Empty;
            string fpath = paySlipGenratePath;
            if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s")
            {
                fpath = paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
            }
            else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a")
            {
                fpath = paySlipGenratePath.Replace("/PaySlip/", "/Arrears/");
            }
            else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
            {
                fpath = paySlipGenratePath.Replace("/PaySlip/", "/YearlyPaySlip/");
            }

            // For database "db", code "E1" and month "M", the file checked is
            // "{base}M/db_E1_M.pdf". For yearly payslips mnthYr is the "From_To" pair.
            fpath = $"{fpath}{mnthYr}/";
            if (System.IO.File.Exists(CommonController.GetServerMapPath($"{fpath}{mDbName}_{emp_T_code}_{mnthYr}.pdf")))
            {
                objFileUploader.userFileName = $"{mDbName}_{emp_T_code}_{mnthYr}.pdf";
                objFileUploader.savedFileName = $"{mDbName}_{emp_T_code}_{mnthYr}.pdf";
                objFileUploader.uploadPath = fpath;
            }
            else
            {
                objFileUploader.userFileName = string.Empty;
                objFileUploader.savedFileName = string.Empty;
                objFileUploader.uploadPath = string.Empty;
            }
        }

        // Fills the page's ViewBag: slip-type and pay-mode dropdowns, HTML templates for the
        // payslip type, the email template, batches for supplementary slips, the page fields and
        // report settings.
        private void FillDropDown()
        {
            List<SelectListItem> slip = new List<SelectListItem>();

            slip.Add(new SelectListItem { Text = "Total", Value = "1" });
            slip.Add(new SelectListItem { Text = "Monthly", Value = "2" });

            // Arrears payslips offer only "Total" and "Monthly". Every other payType also gets
            // "Monthly Batch".
            if (Convert.ToString(Request.QueryString["payType"] ?? "") != "a")
            {
                slip.Add(new SelectListItem { Text = "Monthly Batch", Value = "3" });
            }

            ViewBag.SuppPaySlipType = slip;

            SelectList result = CommonController.FillConstMasterDropDown("EMPINFO", "MODE");
            ViewBag.lstPayMode = result;

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            TemplateMaster objTemplateMasterBO = null;
            string module = "";

            // Each non-monthly type also points paySlipTemplatePath at its own template folder.
            // The folder listing below depends on that change.
            if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "s")
            {
                objTemplateMasterBO = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.Supplementary_Payslip, "");
                paySlipTemplatePath = suppaySlipTemplatePath;
                module = TemplateModules.Supplementary_Payslip.ToString();
            }
            else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "a")
            {
                objTemplateMasterBO = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.Arrears_Payslip, "");
                paySlipTemplatePath = arrearsPaySlipTemplatePath;
                module = TemplateModules.Arrears_Payslip.ToString();
            }
            else if (Convert.ToString(Request.QueryString["payType"] ?? "").ToLower() == "y")
            {
                objTemplateMasterBO = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.YearlyPaySlip, "");
                paySlipTemplatePath = yearlypaySlipTemplatePath;
                module = TemplateModules.YearlyPaySlip.ToString();
            }
            else
            {
                objTemplateMasterBO = objAppSetUpManager.GetItemTemplateMaster(TemplateModules.PaySlip, "");
                module = TemplateModules.PaySlip.ToString();
            }

            List<SelectListItem> lstHtmlTemplateModules = new List<SelectListItem>();
            // A missing template folder leaves the template list empty, and nothing fails.
            if (System.IO.Directory.Exists(CommonController.GetServerMapPath(paySlipTemplatePath)))
            {
                string[] files = System.IO.Directory.GetFiles(CommonController.GetServerMapPath(paySlipTemplatePath), "*.html");
                DirectoryInfo directoryInfo;
                bool isSelected = false;
                if (files != null)
                {
                    foreach (string file in files)
                    {
                        directoryInfo = new DirectoryInfo(file);
                        isSelected = false;
                        // A template is marked selected only when its file name equals the
                        // configured DataTemplateName exactly, after trimming and with case taken
                        // into account.
                        if (objTemplateMasterBO != null && !string.IsNullOrEmpty((objTemplateMasterBO.DataTemplateName ?? "").Trim()))
                        {
                            if (directoryInfo.Name == (objTemplateMasterBO.DataTemplateName ?? "").Trim())
                            {
                                isSelected = true;
                            }
                        }

                        // The value is the encoded template path with "~/" turned into "../".
                        // GenratePDFFile and DownloadPayslip remove the "../" again, and
                        // GenratePDFFile decodes the value to find the template file name.
                        lstHtmlTemplateModules.Add(new SelectListItem
                        {
                            Text = Path.GetFileNameWithoutExtension(directoryInfo.Name),
                            Value = CommonController.EncodePath(paySlipTemplatePath.Replace("~/", "../") + directoryInfo.Name),
                            Selected = isSelected
                        });

                    }
                }
            }
            
            if (objTemplateMasterBO != null && !string.IsNullOrEmpty((objTemplateMasterBO.DataTemplateName ?? "").Trim()))
            {
                string DataTemplateName = (objTemplateMasterBO.DataTemplateName ?? "").Trim();
                string ext = System.IO.Path.GetExtension(DataTemplateName);
                // The extension is cut from the configured name, so "Slip.html" becomes "Slip",
                // matching the list items' Text.
                ViewBag.DataTemplateName = DataTemplateName.Substring(0, DataTemplateName.Length - ext.Length);
            }

            ViewBag.htmlTemplate = lstHtmlTemplateModules;
            // The email template path and IsPassReq are set only when an email template is
            // configured, and the path is built as "{EmailTemplatePath with ~ as
            // ..}/{module}/{file}".
            if (objTemplateMasterBO != null && !string.IsNullOrEmpty((objTemplateMasterBO.EmailTemplate ?? "").Trim()))
            {
                ViewBag.emailTemplate = CommonController.EncodePath(CommonController.EmailTemplatePath.Replace("~", "..") + "/" + module + "/" + Convert.ToString(objTemplateMasterBO.EmailTemplate ?? "")).Trim();

                ViewBag.IsPassReq = objTemplateMasterBO.IsPassReq;
            }

            // Batches are loaded only for supplementary payslips. The argument 3 is not read by
            // FillBatch.
            if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["payType"] ?? "") == "s")
            {
                ViewBag.BatchId = FillBatch(3);
            }

            objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            // Lists the configured page fields of "atten1" for the page.
            ViewBag.PageFieldColList = objPageFieldManager.GetList("atten1", true, true);

            ViewBag.ReportSetting = objAppSetUpManager.GetList("Reports", false);

            // Fixed employee filter by email: 1 all, 2 with email, 3 without email.
            List<SelectListItem> empEmailOptions = new List<SelectListItem>();
            empEmailOptions.Add(new SelectListItem { Text = "All", Value = "1" });
            empEmailOptions.Add(new SelectListItem { Text = "With Email", Value = "2" });
            empEmailOptions.Add(new SelectListItem { Text = "Without Email", Value = "3" });
            ViewBag.EmployeeEmailOptions = empEmailOptions;
        }

        private string SaveNote(Atten1_Notes obj)
        {
            string message = string.Empty;
            objSalarySlipManager = new SalarySlipManager(objSpineUserIdentity);
            // The manager receives null and false next to the note. Its returned message is empty
            // on success.
            message = objSalarySlipManager.SavePayslipNotes(obj, null, false);
            return message;
        }

        private List<PageField> GethdnCtrlsList()
        {
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            return objPageFieldManager.GetList("user_info", false, false);
        }

        // Builds the tax projection HTML for one employee over the financial year in the filters,
        // or returns "" when no projection is stored.
        private string GetEmpTaxProjDetails(TaxProjectionFilters objTaxProjectionFilters)
        {
            // The range starts at month 4 of FromYear and ends at ToMonth of ToYear. With the
            // default ToMonth of 3 it covers twelve months across the two years.
            int FromMnthYr = CommonFunctions.MonthYear(objTaxProjectionFilters.FromYear, 04);
            int ToMnthYr = CommonFunctions.MonthYear(objTaxProjectionFilters.ToYear, objTaxProjectionFilters.ToMonth);
            TaxProjectionManager objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
            // The projection is read for the employee code and month range, with an empty string
            // as the last argument.
            TaxProjection objtaxproj = objTaxProjectionManager.GetItem(objTaxProjectionFilters.empcode, FromMnthYr, ToMnthYr, string.Empty);
            if (objtaxproj != null)
            {
                // A TaxProjectorController instance is created directly, only to reuse its table
                // rendering with the projection's MadeOrDec setting and the NegativeTax filter.
                TaxProjectorController controller = new TaxProjectorController();
                return controller.PrintTaxProjectionData("tblTaxProjector", "tblTaxProjector", objtaxproj, FromMnthYr, objtaxproj.MadeOrDec, objTaxProjectionFilters.NegativeTax);
            }
            else
            {
                return "";
            }
        }

        // Kept out of routing by NonAction. Returns the batches read with status 1 as a
        // SelectList, with BatchId as value and Remark as text, or an empty list when none come
        // back.
        [NonAction]
        public SelectList FillBatch(int BatchId)
        {
            byte status = 1;
            BatchMastManager objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
            List<BatchMast> lstbatch = objBatchMastManager.GetList(status);
            if (lstbatch != null)
            {
                return new SelectList(lstbatch, "BatchId", "Remark");
            }
            else
            {
                return new SelectList(new List<string>(), "BatchId", "Remark");
            }
        }

        // Reads the CRUD button rights for menuName as set by the constructor, so the delete page
        // and each payslip type get their own rights.
        private void GetAccessRights()
        {
            GroupMenuRights objUserRight = new GroupMenuRights();
            objUserRight = EmployeeManager.GetUserCRUDButtonRights(menuName,true);

            ViewBag.MenuRights = objUserRight;
        }

    }
}
