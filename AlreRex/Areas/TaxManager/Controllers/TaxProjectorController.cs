/*
 * Serves the tax projection screen: MVC actions that build, show, export and adjust employees'
 * projected income tax, each handing the calculation to a new TaxProjectionManager made from the
 * signed-in identity. The constructor restores that identity from session and derives the database
 * name, page title and import folder; the actions then turn the posted year and month pairs into
 * month-year bounds. Listing and reporting share one generator call and the same regime labelling,
 * the detail and PDF actions turn one stored projection into HTML and files, and the zip, delete
 * and import actions return early unless IsWithinFolder keeps their paths inside a base folder.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DaldeNix.BLL.Tax;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;

#endregion

namespace AlreRex.Areas.TaxManager.Controllers
{
    public partial class TaxProjectorController : Controller
    {
        // current controller namespace
        private const string MYNAMESPACE = "AlreRex.Areas.TaxManager.Controllers";

        #region private class members

        /// <summary>
        /// Stays null when the session holds no identity, and every manager below is then built
        /// from null.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        private TaxProjectionManager objTaxProjectionManager = null;
        private UserSpineManager objUserSpineManager = null;
        private EmployeeManager objEmployeeManager = null;
        /// <summary>
        /// Prefixes every PDF file name made here, as in "{db}-Tax-{code}"; it stays empty when no
        /// identity is found in session.
        /// </summary>
        string mDbName = string.Empty;

        /// <summary>
        /// Per-instance copies of the shared CommonController folders; GenratePDFFile reassigns
        /// taxProjectionGenratePath, so any later use on the same instance sees the changed folder.
        /// </summary>
        string taxProjectionTemplatePath = CommonController.taxProjectionTemplatePath;
        string taxProjectionGenratePath = CommonController.taxProjectionGenratePath;
        string commonZipPath = CommonController.commonZipPath;

        #endregion

        public TaxProjectorController()
        {
            // The session key is "SpineUserIdentity" followed by the session id, so an identity
            // stored under another session's id is not found here.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                objUserSpineManager = new UserSpineManager(objSpineUserIdentity);
                // Needs objUserSpineManager, so it must stay after the manager is created from the
                // restored identity.
                mDbName = objUserSpineManager.GetDataBaseNameFromConnectionString();

                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                ViewBag.Title = objUserPageManager.GetPageHeader("TaxProjection");

                // Set only inside this branch, so without a session identity the import folder
                // keeps whatever value it had before, and ImportTDSRate and FillDropdown's
                // uploader read that value.
                ImportFileUploadPath = CommonController.taxProjectionImportFileUploadPath;
                CommonController.SetDicModulePath();
            }
        }

        #region HTTPGet Action Methods

        [MenuAccessFilter(UserAction.View, (int)OtherPages.TaxProjection)]
        public ActionResult Index()
        {
            GetAccessRights();
            // FillDropdown reads ViewBag.MenuRights when listing the projection choices, and is
            // called after GetAccessRights; the integer value of MadeBy.Salary becomes the default
            // "to" month.
            FillDropdown((int)DaldeNix.BO.Loan.SalarySetting.MadeBy.Salary);
            return View();
        }
        #endregion

        #region HTTPPost Action Methods
        [MenuAccessFilter(UserAction.View, (int)OtherPages.TaxProjection)]
        [HttpPost]
        public ActionResult GetEmpTaxProjDetails(int empcode, int FromYear, int FromMonth, int ToMonth, int ToYear, string MadeOrDec, string SessionId, bool NegativeTax, bool isComputation)
        {
            // A code of zero or below is rejected before any lookup, giving "Employee not found."
            if (empcode > 0)
            {
                int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
                int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
                objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
                // Both bounds come from CommonFunctions.MonthYear, and a null result means no
                // stored projection for the employee in that range.
                TaxProjection objTaxProj = objTaxProjectionManager.GetItem(empcode, frommy, tomy, string.Empty);

                if (objTaxProj != null)
                {

                    string html = string.Empty;
                    // The plain projection needs only the stored item, while the computation view
                    // also needs monthly allowance rows and otherwise returns the "Project Using
                    // Salary Structure" message instead of HTML.
                    if (!isComputation)
                    {
                        html = PrintTaxProjectionData("", "", objTaxProj, frommy, MadeOrDec, NegativeTax);
                    }
                    else
                    {
                        if (objTaxProj.MonthlyAllowList != null && objTaxProj.MonthlyAllowList.Count() > 0)
                        {
                            html = PrintTaxComputationData("", "", objTaxProj, frommy, MadeOrDec, NegativeTax);
                        }
                        else
                        {
                            return Json(new { success = false, msg = "Please Project Using Salary Stucture." }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    System.Text.StringBuilder hraCalString = new System.Text.StringBuilder();
                    System.Text.StringBuilder loanPerkCalString = new System.Text.StringBuilder();
                    System.Text.StringBuilder tpNote = new StringBuilder();

                    SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);

                    SpinePayCommon.BO.AppSetUp setUp = objAppSetUpManager.GetItem("TaxProjection", "ShowHRACalNoteInTaxProjection");
                    SpinePayCommon.BO.AppSetUp setUpLoans = objAppSetUpManager.GetItem("TaxProjection", "ShowLoanPerkCalNoteInTaxProjection");


                    // The HRA note is added only when the setup value is exactly "1", the note is
                    // not blank and this is not a computation request; its newlines become HTML
                    // breaks.
                    if (setUp != null && !string.IsNullOrWhiteSpace(objTaxProj.hraNote) && setUp.SetupValue == "1" && !isComputation)
                    {
                        objTaxProj.hraNote = objTaxProj.hraNote.Replace("\n", "</br>");
                        hraCalString.AppendLine("<div class='row'>");
                        hraCalString.AppendFormat("<div class='col-lg-12'>{0}</div></br>", " HRA Calculation As Follows ");
                        hraCalString.AppendLine("<br>");
                        hraCalString.AppendFormat("<div class='col-lg-12'>{0}</br>{1}</br>{2}</br>{3}</div></br>", " Calculation Parameters ", " 1) Actual HRA received from employer ", " 2) Actual Rent Paid (-) 10% of salary ", " 3) 40% for non-metro city / 50% for metro city of basic salary ");
                        hraCalString.AppendLine("");
                        hraCalString.AppendFormat(@"<div class='col-lg-12'>{0}</div>", objTaxProj.hraNote);
                        hraCalString.AppendLine("</div>");
                        hraCalString.AppendLine("<br>");
                    }

                    // Loan perk notes are fetched from the manager only when their own setup flag
                    // is "1", and an empty result adds nothing.
                    if (setUpLoans != null && setUpLoans.SetupValue == "1" && !isComputation)
                    {
                        string loanPerk = objTaxProjectionManager.getLoanPerkNotes(empcode, frommy, tomy);
                        if (!string.IsNullOrWhiteSpace(loanPerk))
                        {
                            loanPerkCalString.AppendLine("<br>");
                            loanPerkCalString.AppendLine("<div class='row'>");
                            loanPerkCalString.AppendFormat("<div class='col-lg-12'>{0}</div>\n", " Loan Perk Calculation As Follows ");
                            loanPerkCalString.AppendFormat(@"<div class='col-lg-12'>{0}</div>", loanPerk);
                            loanPerkCalString.AppendLine("</div>");
                            loanPerkCalString.AppendLine("<br>");
                        }
                    }

                    System.Text.StringBuilder strSlabwiseCalCNote = new System.Text.StringBuilder();
                    // A fresh AppSetUpManager is made for the slab-wise flag; setUp is reused, so
                    // the HRA setting read earlier is no longer held here.
                    objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                    setUp = objAppSetUpManager.GetItem("TaxProjection", "ShowSlabWiseCalNoteInTaxProjection");
                    if (setUp != null && !string.IsNullOrWhiteSpace(objTaxProj.objIncomeTaxComp.SlabwiseCalCNote) && setUp.SetupValue == "1" && !isComputation)
                    {
                        objTaxProj.objIncomeTaxComp.SlabwiseCalCNote = objTaxProj.objIncomeTaxComp.SlabwiseCalCNote.Replace("\n", "</br>");
                        strSlabwiseCalCNote.AppendLine("<div class='row'>");
                        strSlabwiseCalCNote.AppendFormat(@"<div class='col-lg-12'>{0}</div>", objTaxProj.objIncomeTaxComp.SlabwiseCalCNote);
                        strSlabwiseCalCNote.AppendLine("</div>");
                        strSlabwiseCalCNote.AppendLine("<br>");
                    }
                    // Unlike the other notes, the projection note is shown in both the plain and
                    // the computation views whenever it is not blank.
                    if (!string.IsNullOrWhiteSpace(objTaxProj.taxProjNotes))
                    {
                        tpNote.AppendLine("<div class='row' style='word-break:break-all;'>");
                        tpNote.AppendFormat(@"<div class='col-lg-12' > </br> Note : {0}</div>", objTaxProj.taxProjNotes);
                        tpNote.AppendLine("</div>");
                    }

                    // Each note string is empty when its condition failed, so the client can
                    // append all four without checking.
                    return Json(new { success = true, html = html, hraCalNote = hraCalString.ToString(), loanCalNote = loanPerkCalString.ToString(), slabwiseNotes = strSlabwiseCalCNote.ToString(), taxProjNotes = tpNote.ToString() }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { success = false, msg = "Details not available" }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                return Json(new { success = false, msg = "Employee not found." }, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.View, (int)OtherPages.TaxProjection)]
        [HttpPost]
        public ActionResult GetEmployeeList([FarPoint.Mvc.Spread.MvcSpread(true)] FarPoint.Mvc.Spread.FpSpread FpSpread1, DraroTro.BO.StandardFilters objStandardFilters, int FromYear, int FromMonth, int ToMonth, int ToYear,
            string MadeOrDec, bool Reimbursement, bool NegativeTax, bool ProjectWith, bool DispLastProcessData, bool ShowTaxableEmp, bool CurrentEmpWithPAN, bool EmpWithoutPAN,
            bool currentLiveEmp, bool currentShowLeft, bool newLiveEmp, bool newLeftEmp, string monthArr, bool showAdharPanNotLink = false, bool showReportForVariance = false, string taxProjNotes = "")
        {
            int recordCount = 0;
            int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
            int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
            string sessionId = string.Empty;
            string msg = string.Empty;
            List<object> returnList = new List<object>();

            ColumnSetupManager mColumnSetupManager = new ColumnSetupManager(objSpineUserIdentity);
            List<ColumnSetup> columnSetupList = mColumnSetupManager.GetList(true);
            // Outside the UAE and international versions, the column setup counts as complete only
            // when it has exactly 29 entries and at least one of them has a non-empty col_code.
            bool IsDataCorrect = false;
            if (SpinePayFilters.UAE_Version || SpinePayFilters.International_version)
            {
                IsDataCorrect = true;
            }
            else if (columnSetupList != null && columnSetupList.Count == 29 && (from a in columnSetupList where a.col_code != "" select a).ToList().Count != 0)
            {
                IsDataCorrect = true;
            }

            int maxProjectionMonth = 0;
            // Three gates run in order: AllowToRun, then AllowProcess, which can fill msg through
            // ref, then the column check; only when all pass is a manager created and the list
            // generated.
            if (CommonController.AllowToRun())
            {
                if (CommonController.AllowProcess(frommy, objSpineUserIdentity, ref msg))
                {
                    if (IsDataCorrect)
                    {
                        objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
                        objTaxProjectionManager.FpSpread1 = FpSpread1;
                        // sessionId is an empty string here, and the same empty value is written
                        // into each row's data-sessId attribute.
                        List<TaxProjection> taxProjEmpList = objTaxProjectionManager.GenerateTaxProjectionList(objStandardFilters, frommy, tomy, MadeOrDec, Reimbursement, sessionId, NegativeTax, ProjectWith, DispLastProcessData, ShowTaxableEmp, CurrentEmpWithPAN, EmpWithoutPAN, currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr, ref recordCount, ref msg, (byte)SalaryMasterFor.Tax, showAdharPanNotLink, showReportForVariance, taxProjNotes);
                        int i = 0;
                        if (taxProjEmpList != null)
                        {
                            var TDSMonthLst = taxProjEmpList?.Where(x => x.LatestMonthYear > 0)?.Select(x => x.LatestMonthYear)?.Distinct()?.ToList();
                            // A maximum is reported only when the rows hold more than one distinct
                            // positive LatestMonthYear; if every row shares one month the value
                            // stays 0.
                            maxProjectionMonth = TDSMonthLst != null && TDSMonthLst.Count > 1 ? TDSMonthLst.Max() : 0;

                            foreach (TaxProjection item in taxProjEmpList)
                            {
                                // Text values are HTML-encoded before going into the attributes,
                                // while the numeric codes and month-year bounds are written as
                                // they are.
                                string radioBtnHTMLemp = "<div class='checkbox checkbox-info'>" +
                                                  "<input id='chkChild" + i + "' type='checkbox' " +


                                                  "data-etc='" + HttpUtility.HtmlEncode(item.objEmployee.emp_t_code) + "' " +
                                                  "data-ec='" + item.objEmployee.emp_code + "' " +
                                                  "data-sessId = '" + sessionId + "' " +
                                                  "data-en='" + HttpUtility.HtmlEncode(item.objEmployee.emp_name) + "' " +
                                                  "data-frmmy='" + frommy + "' " +
                                                  "data-tomy='" + tomy + "' " +
                                                  "data-eml='" + HttpUtility.HtmlEncode(item.objEmployee.Email) + "' " +
                                                  "data-emlalt='" + HttpUtility.HtmlEncode(item.objEmployee.AltEmailID) + "'" +
                                                  ">" +
                                                  "<label for='chkChild" + i + "'></label>" +
                                                  "</div>";


                                // The anonymous object keeps a reference to item, and
                                // TaxProjection is a class, so the changes made below still appear
                                // when the list is serialised.
                                returnList.Add(new { RadioBtn = radioBtnHTMLemp, model = item });

                                i++;
                                // Employer TDS and section 89 relief are folded into
                                // TDSOnOtherIncome, so the grid shows one combined figure, for
                                // example 1000 + 500 + 200 gives 1700.
                                item.TDSOnOtherIncome = item.TDSOnOtherIncome + item.TDSByEmployer + item.ReliefSec89;
                                item.objFileUploader = new FileUploder();
                                // A fresh generation removes each employee's stored projection
                                // file, while showing last processed data attaches a download link
                                // to the existing file instead.
                                if (!DispLastProcessData)
                                {
                                    DeleteTaxProjectionFile(item.objEmployee.emp_t_code, item.year1);
                                }
                                else
                                {
                                    SetDownloadLink(item.objEmployee.emp_t_code, item.objFileUploader, item.year1);
                                }
                                // TaxRegime
                                byte regimeType = 0;
                                // The year is the first four digits of frommy's decimal text, and
                                // it picks which financial year's regime field of the employee is
                                // read.
                                int year = Convert.ToInt32(Convert.ToString(frommy).Substring(0, 4));
                                if (year == 2020)
                                {
                                    regimeType = item.objEmployee.Taxregime_2021;
                                }
                                else if (year == 2021)
                                {
                                    regimeType = item.objEmployee.Taxregime_2122;
                                }
                                else if (year == 2022)
                                {
                                    regimeType = item.objEmployee.Taxregime_2223;
                                }
                                else if (year == 2023)
                                {
                                    regimeType = item.objEmployee.Taxregime_2324;
                                }
                                else if (year == 2024)
                                {
                                    regimeType = item.objEmployee.Taxregime_2425;
                                }
                                else if (year == 2025)
                                {
                                    regimeType = item.objEmployee.Taxregime_2526;
                                }
                                else if (year == 2026)
                                {
                                    regimeType = item.objEmployee.Taxregime_2627;
                                }
                                // A regime value of 1 means New Regime and anything else Old
                                // Regime; for years from 2027 on no field is read, regimeType
                                // stays 0 and the label is Old Regime, while years before 2020
                                // leave Taxregime unchanged.
                                if (year >= 2020)
                                {
                                    item.Taxregime = (regimeType == 1) ? "New Regime" : "Old Regime";
                                }

                            }
                        }
                        else
                        {
                            // Keeps any message the generator gave through ref and uses the
                            // generic text only when it left msg empty.
                            if (msg == string.Empty)
                            {
                                msg = "Tax projection not generated";
                            }
                        }
                    }
                    else
                    {
                        msg = "Please define complete Column setup before generating Tax projection.";
                    }
                }
            }
            else
            {
                // When AllowToRun fails, no manager is created, recordCount stays 0 and RecordList
                // is empty.
                msg = SylaTec.Properties.Resources.AllowRunMsg;
            }

            // warningMsg uses the null-conditional because the manager exists only when all three
            // gates passed; recordCount fills both TotalPages and TotalRecords.
            JsonResult result = Json(new { TotalPages = recordCount, TotalRecords = recordCount, RecordList = returnList, maxProjMonth = maxProjectionMonth, returnMsg = msg, warningMsg = objTaxProjectionManager?.WarningMsg }, JsonRequestBehavior.AllowGet);
            // The default JSON size limit is lifted because each row carries the full projection
            // model as well as its checkbox HTML.
            result.MaxJsonLength = Int32.MaxValue;
            return result;

        }

        [MenuAccessFilter(UserAction.View, (int)OtherPages.TaxProjection)]
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult DownloadTaxProjection(string htmlData, string templateName, string emp_T_code, int empcode, bool addPass)
        {
            // ValidateInput(false) lets the posted HTML reach this action without request
            // validation, and it is passed to the PDF converter as posted.
            string html = htmlData;
            string fileName = string.Empty;
            string password = string.Empty;
            fileName = string.Format("{0}-Tax-{1}", mDbName, emp_T_code);

            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            // "../" is removed first and any remaining ".." segment is dropped, so for example
            // "..\tpl\a.html" becomes "tpl/a.html" before CommonController resolves the full path.
            templateName = CommonController.GetFullPath(StripParentSegments(templateName.Replace("../", "")));
            if (addPass)
            {
                // The PDF is protected only when addPass is set; otherwise password stays empty.
                password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, string.Empty, false, TemplateModules.Loan, "");
            }

            return PDFCreator.ConvertHtmlToPdf(this, html, templateName, fileName, password);
        }

        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit }, (int)OtherPages.TaxProjection)]
        public ActionResult TransferTDStoSalarySetting(DraroTro.BO.StandardFilters objStandardFilters, int FromYear, int FromMonth, int ToMonth, int ToYear, bool ShowTaxableEmp)
        {
            int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
            int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
            bool issave = false;
            string msg = string.Empty;
            string msgForHtml = string.Empty;

            objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
            // Both messages come back through ref parameters filled by the manager, and issave is
            // its result.
            issave = objTaxProjectionManager.TransferTDStoSalarySetting(objStandardFilters, frommy, tomy, ShowTaxableEmp, ref msg, ref msgForHtml);
            return Json(new { issave = issave, msg = msg, msgForHtml = msgForHtml });
        }

        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit }, (int)OtherPages.TaxProjection)]
        public ActionResult TransferTDSinLastMonth(DraroTro.BO.StandardFilters objStandardFilters, int FromYear, int FromMonth, int ToMonth, int ToYear, bool ShowTaxableEmp)
        {
            int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
            int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
            bool issave = false;
            string msg = string.Empty;
            string msgForHtml = string.Empty;
            string err = string.Empty;
            // The "hh" format is the 12-hour clock, so only the milliseconds separate runs at the
            // same clock time in the morning and afternoon.
            string fileName = "ErrorLog_TaxProjector_" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";

            objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
            StringBuilder ErrDescription = new StringBuilder();
            
            issave = objTaxProjectionManager.TransferTDSinLastMonth(objStandardFilters, frommy, tomy, ShowTaxableEmp, ref msg, ref msgForHtml, ref ErrDescription);

            // The log is written into the projection output folder, which is created on first use,
            // and any file of the same name is replaced.
            if (!string.IsNullOrWhiteSpace(ErrDescription.ToString()))
            {

                string path = CommonController.GetServerMapPath(taxProjectionGenratePath);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                if (System.IO.File.Exists(path + fileName)) System.IO.File.Delete(path + fileName); //file exist check

                if (ErrDescription.Length > 0)
                {
                    using (StreamWriter writer = new StreamWriter(path + fileName))
                    {
                        writer.Write(ErrDescription.ToString());
                        // err is set only when a log file was written, so the client can use a
                        // non-empty err to offer the log download.
                        err = "Utility - Transfer TDS in Last Month : Can not run for employees due to zero tax. Please view error log file for more details.";
                    }
                }
            }
            // filePath holds the generated name even when no log was written, so err, not
            // filePath, shows whether a log exists.
            return Json(new { issave = issave, msg = msg, msgForHtml = msgForHtml, filePath = fileName, downloadPath = taxProjectionGenratePath, err = err });
        }

        [MenuAccessFilter(UserAction.View, (int)OtherPages.TaxProjection)]
        [HttpPost]
        public JsonResult GenratePDFFile(string htmlData, string templateName, int empcode, string emptcode, int FromYear,
            int FromMonth, int ToMonth, int ToYear, bool isZip = false)
        {
            try
            {
                int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
                int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
                string fileName = string.Empty;
                string msg = string.Empty;
                string password = string.Empty;

                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);

                // Path.GetFileName keeps only the last segment of the employee code, so a code
                // holding slashes cannot move the PDF into another folder.
                fileName = string.Format("{0}-Tax-{1}", mDbName, Path.GetFileName(emptcode));

                // Each run writes into a subfolder named "{frommy}-{tomy}/" under the projection
                // folder, so different ranges keep separate files.
                taxProjectionGenratePath = string.Format("{0}{1}-{2}/", taxProjectionGenratePath, frommy, tomy);

                if (isZip)
                {
                    // For zip runs the output goes to commonZipPath plus "TaxProjection/", the
                    // folder DownloadZip packs and DeleteAllFiles removes when called with
                    // "TaxProjection".
                    taxProjectionGenratePath = string.Format("{0}{1}/", commonZipPath, "TaxProjection");
                }

                templateName = CommonController.GetFullPath(StripParentSegments(templateName.Replace("../", "")));

                // Unlike DownloadTaxProjection, a password is always requested here, with frommy
                // and tomy joined as text and the flag set to true.
                password = objEmployeeManager.GetEmpPasswordFromPasswordPattern(empcode, string.Format("{0}{1}", frommy, tomy), true, TemplateModules.Loan,"");

                bool issave = PDFCreator.ConvertHtmlToPdf(this, htmlData, templateName, fileName, CommonController.GetServerMapPath(taxProjectionGenratePath), password);
                if (issave)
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
                // Any exception, including one from path or template handling, is returned as
                // success false with the exception's message.
                return Json(new { success = false, msg = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpPost]
        public ActionResult Report(DraroTro.BO.StandardFilters objStandardFilters, int FromYear, int FromMonth, int ToMonth, int ToYear, string MadeOrDec, bool Reimbursement,
            bool NegativeTax, bool ProjectWith, bool ShowTaxableEmp, bool CurrentEmpWithPAN, bool EmpWithoutPAN,
             bool currentLiveEmp, bool currentShowLeft, bool newLiveEmp, bool newLeftEmp, string monthArr, bool showAdharPanNotLink = false, bool showReportForVariance = false)
        {
            int recordCount = 0;
            int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
            int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
            string sessionId = string.Empty;
            string msg = string.Empty;
            List<object> returnList = new List<object>();
            // Always reports from already generated data, so nothing is regenerated, and no
            // projection note is passed to the generator.
            bool DispLastProcessData = true;

            objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
            List<TaxProjection> taxProjectionList = objTaxProjectionManager.GenerateTaxProjectionList(objStandardFilters, frommy, tomy, MadeOrDec, Reimbursement, sessionId, NegativeTax, ProjectWith, DispLastProcessData, ShowTaxableEmp, CurrentEmpWithPAN,
                EmpWithoutPAN, currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr, ref recordCount, ref msg, (byte)SalaryMasterFor.Tax, showAdharPanNotLink, showReportForVariance, "");

            if (taxProjectionList != null)
            {
                foreach (TaxProjection item in taxProjectionList)
                {
                    // TaxRegime
                    byte regimeType = 0;
                    // Same regime mapping as in GetEmployeeList: the first four digits of frommy
                    // pick the employee's regime field for that year.
                    int year = Convert.ToInt32(Convert.ToString(frommy).Substring(0, 4));
                    if (year == 2020)
                    {
                        regimeType = item.objEmployee.Taxregime_2021;
                    }
                    else if (year == 2021)
                    {
                        regimeType = item.objEmployee.Taxregime_2122;
                    }
                    else if (year == 2022)
                    {
                        regimeType = item.objEmployee.Taxregime_2223;
                    }
                    else if (year == 2023)
                    {
                        regimeType = item.objEmployee.Taxregime_2324;
                    }
                    else if (year == 2024)
                    {
                        regimeType = item.objEmployee.Taxregime_2425;
                    }
                    else if (year == 2025)
                    {
                        regimeType = item.objEmployee.Taxregime_2526;
                    }
                    else if (year == 2026)
                    {
                        regimeType = item.objEmployee.Taxregime_2627;
                    }
                    if (year >= 2020)
                    {
                        item.Taxregime = (regimeType == 1) ? "New Regime" : "Old Regime";
                    }
                }
            }

            // On success the list goes back as it is; on failure msg carries whatever text the
            // generator set through ref, which may be empty.
            return taxProjectionList != null ? Json(new { success = true, taxProjectionList }, JsonRequestBehavior.AllowGet) : Json(new { success = false, msg }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult DownloadZip(string fileName)
        {
            try
            {
                string zipRoot = CommonController.GetServerMapPath(commonZipPath);
                // The zip file sits beside the source folder in the zip root, for example fileName
                // "TaxProjection" packs "TaxProjection/" into "TaxProjection.zip".
                string zipPath = Path.Combine(zipRoot, string.Format("{0}.zip", fileName));
                string path = string.Format("{0}{1}/", commonZipPath, fileName);
                string sourcePath = CommonController.GetServerMapPath(path);
                // Both the zip target and the source folder must resolve inside the zip root, so a
                // name holding ".." segments is refused before anything is written.
                if (!IsWithinFolder(zipRoot, zipPath) || !IsWithinFolder(zipRoot, sourcePath))
                {
                    return Json("Some error occured in zip file", JsonRequestBehavior.AllowGet);
                }
                // If the folder is missing or the zip already exists this throws and the catch
                // returns the error text; the true flag keeps the folder name as the top entry
                // inside the zip.
                ZipFile.CreateFromDirectory(sourcePath, zipPath, CompressionLevel.Fastest, true);
                return File(zipPath, "application/zip", string.Format("{0}.zip", fileName));
            }
            catch (Exception ex)
            {
                Type currentController = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(String.Format("Error in zip file of {0}.", fileName), ex, currentController, ExceptionHandler.ExceptionType.Warning);
                return Json("Some error occured in zip file", JsonRequestBehavior.AllowGet);
            }
        }

        [HttpPost]
        public ActionResult DeleteAllFiles(string fileName)
        {
            try
            {
                bool issave = true;
                // Built from the same names DownloadZip uses, so calling this after a download
                // removes both the folder and its zip.
                string zipPath = string.Format("{0}{1}.zip", commonZipPath, fileName);
                string path = string.Format("{0}{1}/", commonZipPath, fileName);

                string zipRoot = CommonController.GetServerMapPath(commonZipPath);
                // Nothing is deleted unless both paths resolve inside the zip root, and this check
                // returns success false.
                if (!IsWithinFolder(zipRoot, CommonController.GetServerMapPath(path)) || !IsWithinFolder(zipRoot, CommonController.GetServerMapPath(zipPath)))
                {
                    return Json(new { success = false }, JsonRequestBehavior.AllowGet);
                }

                if (Directory.Exists(CommonController.GetServerMapPath(path)))
                {
                    Directory.Delete(CommonController.GetServerMapPath(path), true);
                }

                if (System.IO.File.Exists(CommonController.GetServerMapPath(zipPath)))
                {
                    System.IO.File.Delete(CommonController.GetServerMapPath(zipPath));
                }

                // issave is never changed, so success is true whether or not the folder or zip
                // existed.
                return Json(new { success = issave }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                Type currentController = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error while deleting files.", ex, currentController, ExceptionHandler.ExceptionType.Warning);
                // The failure result is a bare string rather than the success object the other
                // paths return.
                return Json("Some error occured while deleting files", JsonRequestBehavior.AllowGet);
            }
        }

        private static bool IsWithinFolder(string baseFolder, string candidate)
        {
            // Trailing separators are trimmed and one is added back, so a root "C:\zip" does not
            // match a sibling like "C:\zipOld\x".
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(candidate).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The match ignores case, and a candidate equal to the root itself returns false
            // because its trailing separator was trimmed.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static string StripParentSegments(string name)
        {
            // Backslashes become slashes and every segment that is ".." after trimming is dropped,
            // for example "a\..\b.html" becomes "a/b.html"; empty segments are kept.
            return string.Join("/", name.Replace('\\', '/').Split('/').Where(s => s.Trim() != ".."));
        }

        [MenuAccessFilter(new UserAction[] { UserAction.Add, UserAction.Edit }, (int)OtherPages.TaxProjection)]
        public ActionResult ResetLastMonthTDS(DraroTro.BO.StandardFilters objStandardFilters, int FromYear, int FromMonth,
            int ToMonth, int ToYear, bool ShowTaxableEmp)
        {
            int frommy = CommonFunctions.MonthYear(FromYear, FromMonth);
            int tomy = CommonFunctions.MonthYear(ToYear, ToMonth);
            bool issave = false;
            string msg = string.Empty;
            string msgForHtml = string.Empty;

            objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);

            // Needs Add or Edit rights like the other transfer actions; both messages come back
            // through ref parameters.
            issave = objTaxProjectionManager.ResetLastMonthTDS(objStandardFilters, frommy, tomy, ShowTaxableEmp, ref msg, ref msgForHtml);

            return Json(new { issave = issave, msg = msg, msgForHtml = msgForHtml });
        }

        /// <summary>
        /// Import TDS Rate
        /// </summary>
        [HttpPost]
        public ActionResult ImportTDSRate(FileUploder objFileUploder)
        {
            string result = "";
            // An empty saved name means no upload reached the server, which gives the same reply
            // as a path outside the import folder.
            if (!string.IsNullOrEmpty(objFileUploder.savedFileName))
            {
                objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);

                string _filePath = CommonController.GetServerMapPath(ImportFileUploadPath + objFileUploder.savedFileName);
                // The saved name is joined to the import folder, and a name that resolves outside
                // it is refused before the manager reads any file.
                if (!IsWithinFolder(CommonController.GetServerMapPath(ImportFileUploadPath), _filePath))
                {
                    return Json(new { success = false, msg = "Please upload the file" }, JsonRequestBehavior.AllowGet);
                }

                result = objTaxProjectionManager.ImportTDSRateData(_filePath);
                // An empty result means success, the NoEmployeeFound resource text maps to an Info
                // reply, and any other text is shown as the error.
                if (result == "")
                {
                    return Json(new { Type = "Success", Msg = string.Format("TDS Rate {0}", SylaTec.Properties.Resources.ImportSuccess) }, JsonRequestBehavior.AllowGet);
                }
                else if (result == SylaTec.Properties.Resources.NoEmployeeFound)
                {
                    return Json(new { Type = "Info", Msg = "No employee(s) found to import data." }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Type = "Error", Msg = result }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                return Json(new { success = false, msg = "Please upload the file" }, JsonRequestBehavior.AllowGet);
            }
        }
        #endregion
    }
}
