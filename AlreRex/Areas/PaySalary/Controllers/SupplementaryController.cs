/*
 * Serves the supplementary salary screens: running a supplementary batch for a month, editing one
 * employee's supplementary structure in a spreadsheet grid, importing amounts from a file and
 * deleting batch entries. The constructor reads the signed-in identity from session, and most
 * actions pass it to a business manager that does the loading, saving or deleting. The controller
 * itself mainly checks request values, shapes JSON for the page and fills ViewBag dropdowns. Month
 * lists come from report-writer rows of supplementary payslip data whose suptype is "S". Upload,
 * import and generated-payslip folders live in static fields that the constructor reassigns on
 * each routed request.
 */
using FarPoint.Mvc.Spread;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.ListView;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DaldeNix.BLL;
using DaldeNix.BLL.ReportWriter;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Areas.PaySalary.Models;
using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace AlreRex.Areas.PaySalary.Controllers
{
    public class SupplementaryController : Controller
    {
        /// <summary>
        /// Stays null when the session holds no identity; every manager built in the actions then
        /// receives null.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Static, so the value is shared by all controller instances; it is set from
        /// CommonController here and again in the constructor.
        /// </summary>
        public static string sImportPath = CommonController.suppaySlipsImportPath;
        /// <summary>
        /// Swaps the "/PaySlip/" segment of the payslip folder for "/Supplementary/", so
        /// supplementary PDFs sit in a sibling folder; Delete builds the file paths it removes from
        /// this value.
        /// </summary>
        public static string sPaySlipGeneratedPath = CommonController.paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
        public static string sEmployeeUploadPath = CommonController.suppayEmployeeUploadPath;

        /// <summary>
        /// Database name taken from the connection string; Delete uses it as the prefix of payslip
        /// PDF file names.
        /// </summary>
        string mDbName = string.Empty;
        public SupplementaryController()
        {
            // The session key is "SpineUserIdentity" followed by the session id. When it is
            // absent, nothing below runs, so the identity stays null and mDbName stays empty.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);

                // Only a routed request sets the page title, database name and folder paths.
                if (System.Web.HttpContext.Current.Request.RequestContext.RouteData.Route != null)
                {
                    string actionName = System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action");

                    UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                    bool isActionDelete = false;

                    // Run and Delete share the Index view, so the title and the isActionDelete
                    // flag are what tell the view which mode it is in; other actions set their own
                    // title or none.
                    if (actionName == "Run")
                        ViewBag.Title = objUserPageManager.GetPageHeader("RunSupp");
                    else if (actionName == "Delete")
                    {
                        ViewBag.Title = objUserPageManager.GetPageHeader("DelSupp");
                        isActionDelete = true;
                    }

                    UserSpineManager objSpineManager = new UserSpineManager(objSpineUserIdentity);
                    mDbName = objSpineManager.GetDataBaseNameFromConnectionString();

                    ViewBag.isActionDelete = isActionDelete;

                    // Reassigning the static folders on each request keeps them in step with the
                    // current CommonController values.
                    sImportPath = CommonController.suppaySlipsImportPath;
                    sPaySlipGeneratedPath = CommonController.paySlipGenratePath.Replace("/PaySlip/", "/Supplementary/");
                    sEmployeeUploadPath = CommonController.suppayEmployeeUploadPath;
                }
            }

        }

        /// <summary>
        /// Opens the Index view in run mode with empty filters; the employee grid is filled later
        /// by LoadAddEmployees.
        /// </summary>
        [MenuAccessFilter(UserAction.Add, (int)UserMenu.RunSupplementry)]
        public ActionResult Run()
        {
            FillDropDowns();
            return View("Index", new StandardFilters());
        }


        /// <summary>
        /// Shows the Edit page with empty filters; employees are listed afterwards through
        /// LoadEditEmployees.
        /// </summary>
        [HttpGet]
        [MenuAccessFilter(UserAction.Edit, (int)UserMenu.EditSupplementry)]
        public ActionResult Edit([MvcSpread] FarPoint.Mvc.Spread.FpSpread FpSpread1)
        {
            UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
            ViewBag.Title = objUserPageManager.GetPageHeader("EditSupp");

            FillDropDowns();
            return View("Edit", new StandardFilters());
        }

        /// <summary>
        /// Builds the employee rows for a new supplementary run. Rows come from an uploaded code
        /// file or from the posted filters, and both the for-month and the adjust-in month must
        /// exist. The result also carries a proposed batch code and a fresh batch id.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)UserMenu.RunSupplementry)]
        public ActionResult LoadAddEmployees(StandardFilters objStandardFilters, PaySalaryBO objPaySalaryBO, List<string> lstCol_code, string FileName, bool showLeftEmployeesOnly, byte? DoNotRestrictPF)
        {
            // for upload file 
            var path = string.Empty;

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            // A missing setup item gives null, which Convert.ToByte turns into 0.
            var DoNotRestrictPFSetup = Convert.ToByte(objAppSetUpManager.GetItem("Process", "DoNotRestrictPF")?.SetupValue);

            // Rejects the run only when the request sends 0 explicitly and the setup value is 1; a
            // null request value passes.
            if (DoNotRestrictPF == 0 && DoNotRestrictPFSetup == (byte)1)
                return Json(new
                {
                    rows = (List<BatchTrans>)null,
                    message = "Please select Restrict PF Option from Configuration -> Process Setting first to process supplementary with PF restrictions."
                }, JsonRequestBehavior.AllowGet);

            // When a file name is given, the posted employee filter is replaced by the employee
            // codes read from that file.
            if (!string.IsNullOrEmpty(FileName))
            {
                PageFieldManager objPageField = new PageFieldManager(objSpineUserIdentity);
                // The caption of the emp_t_code field, lowercased, is the header text the file's
                // first line must contain. It is null when no such field is returned.
                var codeCaption = objPageField.GetList(grp: new List<string> { "empinfo" }, fld: new List<string> { "emp_t_code" }, isLocal: false, isForListingComponent: false)?.Where(b => b.FieldName == "emp_t_code")?.FirstOrDefault()?.FieldCaption.ToLower();
                EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                // All employees are loaded once so that each code in the file can be mapped to its
                // internal emp_code.
                List<EmpInfoListView> objAllEmployees = objEmployeeManager.GetList();

                path = CommonController.GetServerMapPath(sEmployeeUploadPath + FileName);
                // The combined path must resolve inside the upload folder before the file is
                // opened.
                if (!IsInsideFolder(path, CommonController.GetServerMapPath(sEmployeeUploadPath)))
                    return Json(new
                    {
                        rows = (List<BatchTrans>)null,
                        message = "Invalid file name."
                    }, JsonRequestBehavior.AllowGet);
                using (StreamReader sr = new StreamReader(path))
                {
                    char delimiter = '\0';
                    // A path containing ".txt" is read as tab-separated, and any other file as
                    // comma-separated. For example, "codes.txt" splits on tabs and "codes.csv"
                    // splits on commas.
                    if (path.Contains(".txt"))
                        delimiter = '\t';
                    else
                        delimiter = ',';
                    string line = sr.ReadLine();
                    // The header cells are lowercased so that they match the lowercased caption
                    // regardless of the case used in the file.
                    string[] value = line.Split(delimiter).Select(s => s.ToLowerInvariant()).ToArray();

                    if (value.Where(a => a.ToLower() == codeCaption?.ToLower())?.FirstOrDefault() != null)
                    {
                        int index = value.ToList().IndexOf(codeCaption);
                        List<int> empCodeFile = new List<int>();

                        while (!sr.EndOfStream)
                        {
                            line = sr.ReadLine();
                            var values = line.Split(delimiter)[index];
                            // A code with no matching employee yields a null emp_code, which
                            // Convert.ToInt32 turns into 0, so that entry is added as 0.
                            empCodeFile.Add(Convert.ToInt32(objAllEmployees?.Where(x => x.emp_t_code == values)?.FirstOrDefault()?.emp_code));
                        }
                        // A fresh filter object drops every other posted filter value, so only the
                        // file's employee list applies.
                        objStandardFilters = new StandardFilters();
                        objStandardFilters.EmployeeID = CsharpHelper.ConvertToCommaSeperatedString(empCodeFile);
                    }
                    else
                    {
                        return Json(new
                        {
                            rows = (List<BatchTrans>)null,
                            message = string.Format("{0} column is missing when upload.", codeCaption)
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
            }



            DateTime? monthOfFrom = null;
            DateTime? monthOfTo = null;

            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);

            //logic to check salary day range for main and adjust in month
            var mnth = objSalaryMonthManager.GetItem(objPaySalaryBO.mnth_year);
            // The adjust-in month is checked for existence only; only the for-month's
            // DtFrom1/DtTo1 range is returned to the page.
            var adjstMnth = objSalaryMonthManager.GetItem(objPaySalaryBO.AdjustInMnth_Year);

            if (mnth != null)
            {
                monthOfFrom = mnth.DtFrom1;
                monthOfTo = mnth.DtTo1;
            }
            // The message names the for-month when it is missing; otherwise it names the adjust-in
            // month.
            if (mnth == null || adjstMnth == null)
            {
                var chk = string.Empty;
                if (mnth == null)
                {
                    chk = CommonFunctions.GetMonthYearName(objPaySalaryBO.mnth_year, "MMM");
                }
                else
                {
                    chk = CommonFunctions.GetMonthYearName(objPaySalaryBO.AdjustInMnth_Year, "MMM");
                }
                return Json(new
                {
                    rows = (List<BatchTrans>)null,
                    message = string.Format("{0} Month is not defined to process supplementary.", chk)
                }, JsonRequestBehavior.AllowGet);
            }
            //For salary day range end

            string lastCalculatedOn = string.Empty;
            BatchMastManager objBatchMastManager = new BatchMastManager(objSpineUserIdentity);

            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);
            // lastCalculatedOn is filled through the ref parameter and sent back as the message
            // text.
            List<Employee> lstCtr = objSupplementaryManager.LoadAddEmployees(objStandardFilters, objPaySalaryBO.mnth_year, objPaySalaryBO.AdjustInMnth_Year, ref lastCalculatedOn, lstCol_code, objPaySalaryBO.AdjustSuppDayAbsForMonth);



            // The batch code prefix is "S_" followed by the month name with " - " replaced by "_",
            // then a trailing "_". For example, a name "X - Y" gives the prefix "S_X_Y_".
            BatchMast objBatchMast = objBatchMastManager.GetBatchCode(string.Format("S_{0}_", CommonFunctions.GetMonthYearName(objPaySalaryBO.mnth_year, "MMM").Replace(" - ", "_")), objPaySalaryBO.mnth_year, (byte)BatchType.SUPPT);


            // batchId is a new GUID with its hyphens removed, so it is 32 hex characters and is
            // not taken from the database.
            return this.Json(new
            {
                rows = lstCtr,
                batchId = Guid.NewGuid().ToString().Replace("-", ""),
                BatchCode = objBatchMast?.BatchCode,
                message = lastCalculatedOn,
                monthOfFrom,
                monthOfTo
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists employees with saved supplementary entries for editing; the manager fills totalCnt
        /// through ref, and the grid receives it as the record total.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.View, (int)UserMenu.EditSupplementry)]
        public ActionResult LoadEditEmployees(StandardFilters objStandardFilters)
        {
            var Message = string.Empty;
            bool status = false;
            List<Object> lstCtr = new List<Object>();
            int totalCnt = 0;

            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);
            lstCtr = objSupplementaryManager.LoadSuplimenEditEmployees(objStandardFilters, ref totalCnt);

            return this.Json(new
            {
                rows = lstCtr,
                totalRecords = totalCnt
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Hands the grid, the posted rows, the batch and both months to the manager; the JSON
        /// reports the manager's status and the message it set by ref.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)UserMenu.RunSupplementry)]
        public ActionResult Save([MvcSpread] FarPoint.Mvc.Spread.FpSpread FpSpread1, PaySalaryBO objPaySalaryBO, List<SuplementaryMultiple> lstSupplementary, BatchMast objBatchMast)
        {
            var Message = string.Empty;
            bool status = false;

            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);
            status = objSupplementaryManager.Save(FpSpread1, lstSupplementary, objPaySalaryBO.objStandardFilters, objBatchMast, objPaySalaryBO.mnth_year, objPaySalaryBO.AdjustInMnth_Year, objPaySalaryBO.ViewPayBaskSalaryDays, objPaySalaryBO.DoNotRestrictPF, ref Message);
            return Json(new { status = status, message = Message });
        }

        /// <summary>
        /// The uploader is given both the virtual import folder and its physical path before the
        /// manager reads the file and returns parsed rows.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Add, (int)UserMenu.RunSupplementry)]
        public ActionResult Import(PaySalaryBO objPaySalaryBO, bool DayBaseSuppliment)
        {
            string Message = string.Empty;
            objPaySalaryBO.objFileUploder.uploadPath = sImportPath;
            objPaySalaryBO.objFileUploder.RootUploadPath = CommonController.GetServerMapPath(sImportPath);


            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);
            List<SuplementaryMultiple> list = objSupplementaryManager.Import(objPaySalaryBO.objStandardFilters, objPaySalaryBO.objFileUploder, objPaySalaryBO.mnth_year, objPaySalaryBO.AdjustInMnth_Year, ref Message, DayBaseSuppliment);

            return Json(new
            {
                rows = list,
                message = Message
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the shared Index view; the constructor has already set the delete title and
        /// isActionDelete for this action.
        /// </summary>
        [MenuAccessFilter(UserAction.Delete, (int)UserMenu.DeleteSupplementry)]
        public ActionResult Delete()
        {
            FillDropDowns();
            return View("Index", new StandardFilters());
        }
        /// <summary>
        /// Lists the saved supplementary entries that can be deleted, refusing when the chosen
        /// month is locked.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Delete, (int)UserMenu.DeleteSupplementry)]
        public ActionResult LoadDeleteEmployees(StandardFilters objStandardFilters, PaySalaryBO objPaySalaryBO, bool DayBaseSuppliment)
        {
            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);

            string errorMessage = string.Empty;
            List<SalaryStructure> List = null;


            SalaryMonth objSalaryMonth = null;
            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);

            // Uses the posted month when it is positive, and otherwise the batch's end month from
            // the filters.
            if (objPaySalaryBO.mnth_year > 0)
            {
                objSalaryMonth = objSalaryMonthManager.GetItem(objPaySalaryBO.mnth_year);
            }
            else
            {
                objSalaryMonth = objSalaryMonthManager.GetItem(objStandardFilters.BatchToMnthYear);
            }
            if (objSalaryMonth != null)
            {
                // Only lock_st "N" allows listing; any other value returns the MonthLocked
                // resource message with null rows.
                if (objSalaryMonth.lock_st == "N")
                {
                    List = objSupplementaryManager.GetList(objStandardFilters, objPaySalaryBO.objBatchMast.Batchid, objPaySalaryBO.mnth_year, objStandardFilters.BatchToMnthYear, DayBaseSuppliment);
                }
                else
                {
                    errorMessage = SylaTec.Properties.Resources.MonthLocked;
                    return this.Json(new
                    {
                        rows = (List<SalaryStructure>)null,
                        message = errorMessage
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            // else - for empbased
            else
            {
                List = objSupplementaryManager.GetList(objStandardFilters, objPaySalaryBO.objBatchMast.Batchid, objPaySalaryBO.mnth_year, objStandardFilters.BatchToMnthYear, DayBaseSuppliment);
            }
            return this.Json(new
            {
                rows = List,
                message = errorMessage
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Deletes the chosen entries with type "S". When that succeeds, it also removes each
        /// employee's generated supplementary PDF for the batch month.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Delete, (int)UserMenu.DeleteSupplementry)]
        public ActionResult Delete(List<SalaryDaysListView> lstSupplementary, int mnth_year, string SuppBasedOn)
        {
            var Message = string.Empty;
            bool status = false;


            SuplimenManager objSupplementaryManager = new SuplimenManager(objSpineUserIdentity);
            status = objSupplementaryManager.Delete(lstSupplementary, "S", SuppBasedOn);

            //to delete unwanted payslips
            if (status)
            {
                foreach (var item in lstSupplementary)
                {
                    // The folder is the generated-payslip folder plus the month value, and the
                    // file name is "{database}_{employee code}_{month}.pdf". For example, database
                    // D, code 7 and month M give ".../M/D_7_M.pdf".
                    string filepath = string.Format("{0}{1}/", CommonController.GetServerMapPath(sPaySlipGeneratedPath), item.objBatchMast.mnth_year);
                    var pdfName = string.Format("{0}_{1}_{2}.pdf", mDbName, item.emp_t_code, item.objBatchMast.mnth_year);
                    // A PDF that was never generated is simply skipped.
                    if (System.IO.File.Exists(filepath + pdfName))
                        System.IO.File.Delete(filepath + pdfName);

                }
            }

            return Json(new { status = status, message = Message });
        }

        /// <summary>
        /// Returns the supplementary batches of the given month for the batch dropdown.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [MenuAccessFilter(UserAction.Delete, (int)UserMenu.DeleteSupplementry)]
        public ActionResult GetBatch(int mnth_year)
        {
            var list = GetBatchList(mnth_year);
            return Json(new { rows = list }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the adjust-in months recorded against the given for-month, or those of all
        /// supplementary rows when the month is 0.
        /// </summary>
        [HttpPost]
        public JsonResult GetAdjustInMonthYr(int mnth_year = 0)
        {
            List<SelectListItem> lstAdjustInMonthYear = this.lstAdjustInMonthYear(mnth_year);

            SelectList selectList = new SelectList(lstAdjustInMonthYear, "Value", "Text");

            if (selectList != null)
            {
                return Json(new { success = true, AdjustInMonthList = selectList }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }


        }
        /// <summary>
        /// Returns the lowest and highest for-months whose supplementary rows were adjusted into
        /// the given month.
        /// </summary>
        [HttpPost]
        public JsonResult GetForMonthYr(int mnth_year = 0)
        {
            var data = GetMonthYear(mnth_year);
            List<int> monthList = data ?.AsEnumerable().Where(a => Convert.ToString(a["suptype"]) == "S" && Convert.ToInt32(a["AdjustIn"]) == mnth_year).Select(x => Convert.ToInt32(x["mnth_year"])).Distinct().OrderBy(x => x)?.ToList();

            // The list is sorted ascending, so the first value is the minimum and the last is the
            // maximum; with no matching rows both are 0.
            int min = monthList.FirstOrDefault();
            int max = monthList.LastOrDefault();

            if (monthList != null)
            {
                return Json(new { success = true, min = min, max = max }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Renders the SpreadFill view without loading data; LoadSpread is the action that fills
        /// it.
        /// </summary>
        public ActionResult SpreadFill([MvcSpread] FarPoint.Mvc.Spread.FpSpread FpSpread1)
        {
            return View();
        }
        /// <summary>
        /// Loads one employee's saved supplementary structure for a batch into the grid and renders
        /// SpreadFill with that employee preselected. Both ids arrive as strings.
        /// </summary>
        public ActionResult LoadSpread([MvcSpread] FarPoint.Mvc.Spread.FpSpread FpSpread1, string emp_code, string batchId)
        {
            SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.SUPPT, objSpineUserIdentity);
            EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            BatchMastManager objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
            UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);

            ViewBag.Title = objUserPageManager.GetPageHeader("EditSupp");

            SalaryStructure objSalaryStructure = objSalaryStructureManager.GetList(emp_code: Convert.ToInt32(emp_code), batchId: Convert.ToInt32(batchId), isApp: true).FirstOrDefault();
            // Val reads the leading numeric part of the text, and a null id becomes "" and so 0.
            Employee objEmployee = objEmployeeManager.GetItem(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(emp_code ?? "")));
            SingleSelection objSingleSelection = new SingleSelection();
            if (objEmployee != null)
            {
                // Sngl_EmployeeID carries the employee's text code; the Edit post later looks the
                // employee up by this value.
                objSingleSelection.Sngl_EmployeeID = objEmployee.emp_t_code;
                objSingleSelection.Sngl_EmployeeName = objEmployee.emp_name;
                ViewBag.EmployeeName = objEmployee.emp_t_code + "-" + objEmployee.emp_name;
            }
           
            BatchMast objBatchMast = objBatchMastManager.GetItem(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(batchId ?? "")), (byte)BatchType.SUPPT);
            if (objBatchMast != null)
            {
                ViewBag.batchId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(batchId ?? ""));
                ViewBag.BatchCode = objBatchMast.BatchCode;
            }

            // based on emp_code here select query will fetch saved data of salarystructure 
            bool status = objSalaryStructureManager.SupplimentarySpreadFill(FpSpread1, emp_code, batchId);

            if (status)
            {
                ViewBag.bStructureFilled = true;
            }

            // The basic amount shown on the page comes from the first structure row returned for
            // this employee and batch.
            ViewBag.basic = objSalaryStructure.new_basic;

            return View("SpreadFill",objSingleSelection);
        }

        /// <summary>
        /// Saves the edited grid for one employee and batch, then reopens the Edit page.
        /// </summary>
        [HttpPost]
        [MenuAccessFilter(UserAction.Edit, (int)UserMenu.EditSupplementry)]
        // all three properties in below method are being used for updating
        public ActionResult Edit([MvcSpread] FarPoint.Mvc.Spread.FpSpread FpSpread1, SingleSelection objSingleSelection, double? basic, int batchId)
        {
            //error message checking
            int errorCol = 0;
            string errorMessage = "";

            EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            // The employee is found from the text code that LoadSpread put into the selection.
            Employee objEmployee = objEmployeeManager.GetItem(objSingleSelection.Sngl_EmployeeID);

            SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.SUPPT, objSpineUserIdentity);
            errorCol = objSalaryStructureManager.suplimenStructureSpreadFill(FpSpread1, Convert.ToInt32(objEmployee.emp_code), batchId, basic, ref errorMessage);

            // A positive return from the manager sets bStructureFilled to true; zero or less sets
            // it to false.
            if (errorCol > 0)
            {
                ViewBag.bStructureFilled = true;
            }
            else
            {
                ViewBag.bStructureFilled = false;
            }

            FillDropDowns();
            return View("Edit", new StandardFilters());
        }

        /// <summary>
        /// Fills the ViewBag lists the Index and Edit views read: the month pickers, the current
        /// month's batches, salary columns, the processed-month lists and the PF setup flag.
        /// </summary>
        private void FillDropDowns()
        {
            // Batches are listed for the current calendar month.
            var batchList = GetBatchList(CommonFunctions.MonthYear(DateTime.Now.Year, DateTime.Now.Month));
            var selectList = new SelectList(CommonController.ListMonths(), "Value", "Text", DateTime.Now.Month);
            // The adjust-in picker preselects the month after the current one, while the for-month
            // picker preselects the current month.
            var adjustList = new SelectList(CommonController.ListMonths(), "Value", "Text", DateTime.Now.Month + 1);

            ViewBag.forMonth = selectList;
            ViewBag.AdjustInMonth = adjustList;
            if (batchList != null)
                ViewBag.Batch = new SelectList(batchList, "Batchid", "Remark");
            else
                ViewBag.Batch = new SelectList(new List<string>(), "Batchid", "Remark");

            SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            List<SalaryColumn> lstSalaryColumn = objSalaryColumnManager.GetList();

            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            if (lstSalaryColumn != null)
            {
                // Each column is shown as "name : code"; Distinct on the anonymous type compares
                // both properties, so a repeated code and name pair appears once.
                var distinctData = lstSalaryColumn.Select(x => new { col_code = x.col_code, col_name = $"{x.col_name} : {x.col_code}" }).Distinct().ToList();
                ViewBag.ColumnSetup = new SelectList(distinctData, "col_code", "col_name");
            }
            else
            {
                ViewBag.ColumnSetup = new SelectList(new List<string>(), "key", "value");
            }
            // The for-month list is built from supplementary payslip months, and the adjust-in
            // list from regular payslip months.
            ViewBag.ForMonthYear = new SelectList(CommonController.FillProcessedMonthsDropDown(active: 0, AddSupplimentryMonth: true, showOnlyProcessedMonths: false, payslipType: PayslipType.SalSupp), "Value", "Text");
            ViewBag.AdjustInMonthYear = new SelectList(CommonController.FillProcessedMonthsDropDown(active: 0, AddSupplimentryMonth: true, showOnlyProcessedMonths: false, payslipType: PayslipType.Payslip), "Value", "Text");
            // The same setup value that LoadAddEmployees checks is exposed to the view, with a
            // missing item read as 0.
            ViewBag.DoNotRestrictPF = Convert.ToByte(objAppSetUpManager.GetItem("Process", "DoNotRestrictPF")?.SetupValue);
        }

        /// <summary>
        /// Queries the report writer for the mnth_year, AdjustIn and suptype columns of
        /// supplementary payslip data. The range runs from month 0 up to the given month, or up to
        /// the current month when 0 is passed.
        /// </summary>
        private DataTable GetMonthYear(int mnth_year)
        {
            var errorMessage = "";
            ReportWriterManager objReportWriterManager = new ReportWriterManager(objSpineUserIdentity);
            FilterAndFields objFilterAndFields = new FilterAndFields();
            List<PageField> lstFields = new List<PageField>();

            objFilterAndFields.ReportFilters.fromMnth_year = 0;
            objFilterAndFields.ReportFilters.toMnth_year = mnth_year == 0 ? CommonFunctions.MonthYear(DateTime.Now) : mnth_year;
            objFilterAndFields.ReportFilters.ExclusiveAmt = false;
            objFilterAndFields.ReportFilters.ArrearsPaidIn = false;
            objFilterAndFields.ReportFilters.GetSupplementaryPayslipData = true;
            objFilterAndFields.ReportFilters.PayslipType = (byte)PayslipType.SalSupp; // supplementary type
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "mnth_year", TabName = "allowsal", FieldCaption = "mnth_year" });
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "AdjustIn", TabName = "allowsal", FieldCaption = "AdjustIn" });
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "suptype", TabName = "allowsal", FieldCaption = "suptype" });

            var dataTable = objReportWriterManager.GetReportWriterData(objFilterAndFields, ref errorMessage);
            return dataTable;
        }

        /// <summary>
        /// Builds picker items for every distinct for-month of type "S", newest first, with each
        /// month's name as the text.
        /// </summary>
        private List<SelectListItem> lstForMonthYear()
        {
            List<SelectListItem> items = new List<SelectListItem>();

            var dataTable = GetMonthYear(0);
            var list = dataTable?.AsEnumerable().Where(a => Convert.ToString(a["suptype"]) == "S").Select(x => Convert.ToInt32(x["mnth_year"])).Distinct().OrderByDescending(x => x)?.ToList();


            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        items.Add(new SelectListItem()
                        {
                            Value = Convert.ToString(item),
                            Text = CommonFunctions.GetMonthYearName(item, "")
                        });
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// Builds picker items for the adjust-in months of type "S" rows, limited to the given
        /// for-month when it is positive.
        /// </summary>
        private List<SelectListItem> lstAdjustInMonthYear(int mnth_year)
        {
            List<SelectListItem> items = new List<SelectListItem>();
            List<int> list = new List<int>();
            if (mnth_year > 0)
            {
                var dataTable = GetMonthYear(mnth_year);
                list = dataTable?.AsEnumerable().Where(a => Convert.ToString(a["suptype"]) == "S" && Convert.ToInt32(a["mnth_year"]) == mnth_year).Select(x => Convert.ToInt32(x["AdjustIn"])).Distinct()?.ToList();
            }
            else
            {
                var dataTable = GetMonthYear(0);
                list = dataTable?.AsEnumerable().Where(a => Convert.ToString(a["suptype"]) == "S").Select(x => Convert.ToInt32(x["AdjustIn"])).Distinct()?.ToList();
            }

            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        items.Add(new SelectListItem()
                        {
                            Value = Convert.ToString(item),
                            Text = CommonFunctions.GetMonthYearName(item, "")
                        });
                    }
                }
            }
            // Sorting is on the string Value, so values compare character by character; numbers of
            // equal width still come out in descending numeric order.
            return items.OrderByDescending(x => x.Value).ToList();
        }

        /// <summary>
        /// Both paths are resolved to full form, and a separator is appended to the folder so that
        /// a sibling such as "uploads2" does not pass as inside "uploads". Resolving first also
        /// collapses ".." segments in the file name before the comparison.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Supplementary batches only, selected by the SUPPT batch type, for the given month.
        /// </summary>
        private List<BatchMast> GetBatchList(int mnth_year)
        {
            BatchMastManager objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
            return objBatchMastManager.GetList(mnth_year, (byte)BatchType.SUPPT);
        }

    }
}
