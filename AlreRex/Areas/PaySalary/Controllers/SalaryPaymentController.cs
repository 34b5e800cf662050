/*
 * Serves the salary payment batch screens: listing, creating, editing, deleting and locking
 * batches, loading employees into a batch, authorizing batches, generating payment files and a
 * payment report. The constructor reads the signed-in identity from session and the request's
 * "type" value. It picks the page title and the tab name that later decides access rights. Each
 * action creates its own business-layer managers from that identity and returns either a view
 * built from ViewBag dropdowns or a JSON object with a status flag. Salary head codes containing
 * "v" are shown with their column name in front, using the list from GetVariableColumns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using System.Web.UI.WebControls;
using smc = DraroTro.BO.Salary;
using scbo = SpinePayCommon.BO;
using scbl = SpinePayCommon.BLL;
using sclb = SylaTec;
using System.IO;
using Microsoft.VisualBasic;
using System.Web.Script.Serialization;
using DraroTro.BO;
using DraroTro.BLL;
using AlreRex.Models;
using AlreRex.Areas.GeneralUtility.Controllers;

namespace AlreRex.Areas.PaySalary.Controllers
{
    public class SalaryPaymentController : Controller
    {
        /// <summary>
        /// Stays null when the session has no identity entry, and every manager created below then
        /// receives null.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        private DaldeNix.BLL.SalaryPaymentManager objSalaryPaymentManager = null;
        /// <summary>
        /// Starts as the virtual payment folder path; GenerateFile overwrites it with the mapped
        /// physical path for the rest of that request, while GetSalaryMasterData maps it itself per
        /// file.
        /// </summary>
        public string filePath = AlreRex.Areas.GeneralUtility.Controllers.CommonController.salaryPayment;
        private string mDbName = string.Empty;
        private string tabName = string.Empty;
        /// <summary>
        /// Same source path as filePath, but never reassigned; LoadAddEmployees maps it to a
        /// physical folder before passing it on.
        /// </summary>
        public string salaryPaymentGenerate = AlreRex.Areas.GeneralUtility.Controllers.CommonController.salaryPayment;
        /// <summary>
        /// Prefix of the per-load log file name; LoadAddEmployees appends a timestamp and ".txt",
        /// e.g. ErrorLog_salPay_20240101093015123.txt.
        /// </summary>
        public static string ErrorLogfileName = "ErrorLog_salPay_";
        /// <summary>
        /// Raw "type" request value, empty when absent; "make" and "auth" select different tab
        /// names and ManagePayment hands it to the view.
        /// </summary>
        private string mGenrate = string.Empty;

        public SalaryPaymentController()
        {
            // The session key combines a fixed prefix with the session id, so only an identity
            // stored for this exact session is read.
            if (System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpinePayCommon.BO.SpineUserIdentity>(System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID]);
                mGenrate = Convert.ToString(System.Web.HttpContext.Current.Request["type"] ?? "");
                // Route data can be absent, for example outside normal routing, in which case
                // title and tabName keep their defaults.
                if (System.Web.HttpContext.Current.Request.RequestContext.RouteData.Route != null)
                {
                    string Action = System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action");
                    scbl.UserPageManager pm = new scbl.UserPageManager(objSpineUserIdentity);
                    ViewBag.Title = pm.GetPageHeader("PaymentMast");
                    // Default tab name; GetAccessRights looks up button rights by this name, so
                    // the "type" value decides which rights set a page gets.
                    tabName = "PaymentMast";
                    if (mGenrate == "make")
                    {
                        ViewBag.Title = pm.GetPageHeader("make_payment");
                        tabName = "make_payment";
                    }
                    else if (mGenrate == "auth")
                    {
                        ViewBag.Title = pm.GetPageHeader("auth_payment");
                        tabName = "auth_payment";
                    }
                }
            }
        }

        [MenuAccessFilter(UserAction.View, 168)]
        public ActionResult List(string Status)
        {
            SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            List<SelectListItem> lstStatus = new List<SelectListItem>();
            lstStatus.Add(new SelectListItem() { Text = "Unlocked", Value = "Unlocked" });
            lstStatus.Add(new SelectListItem() { Text = "Locked", Value = "Locked" });
            lstStatus.Add(new SelectListItem() { Text = "All", Value = "All" });
            // A missing filter falls back to "Unlocked", and the same value becomes the selected
            // item in the dropdown.
            if (string.IsNullOrEmpty(Status))
            {
                Status = "Unlocked";
            }
            ViewBag.Filter = new SelectList(lstStatus, "Value", "Text",Status);

            List<smc.SalaryColumn> lstSalaryColumn = GetVariableColumns(0);

            List<smc.PaymentMast> objPaymentMast = GetList(Status);
            if (objPaymentMast != null && objPaymentMast.Count > 0 && lstSalaryColumn != null && lstSalaryColumn.Count > 0)
            {
                foreach (smc.PaymentMast item in objPaymentMast)
                {
                    // Contains is case-sensitive, so only codes with a lowercase "v" are renamed,
                    // while the lookup itself compares both sides lowercased. Example: "v3" with
                    // column "Bonus" becomes "Bonus - v3"; an unmatched code becomes " - v3".
                    if (item.VarName.Contains("v"))
                    {
                        item.VarName = Convert.ToString(lstSalaryColumn.Where(a=>a.col_code.ToLower() == item.VarName.ToLower()).FirstOrDefault()?.col_name + " - " + item.VarName);
                    }
                }
            }

            // Conversion.Val turns the setup text into a number and any non-zero value means true.
            // Example: "1" gives 1 and true; a missing setting gives "", 0 and false.
            ViewBag.ShwBalAmtPayment = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));
            
            return View(objPaymentMast);
        }

        [MenuAccessFilter(UserAction.Add, 168)]
        public ActionResult Add()
        {
            scbo.FilterAndFields objFaf = new scbo.FilterAndFields();
            SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            objFaf = GetDefaultFilter();
            FillDropDown();
            ViewBag.isEdit = false;
            ViewBag.ShwBalAmtPayment = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));
            return View(objFaf);
        }

        [MenuAccessFilter(UserAction.Edit, 168)]
        public ActionResult Edit(int BatchId)
        {
            scbo.FilterAndFields objFaf = new scbo.FilterAndFields();
            objFaf = GetDefaultFilter();
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            // The lock check comes before any filter setup is used, so a locked batch never
            // reaches the edit view.
            if (objSalaryPaymentManager.IsLockExist(BatchId))
            {
                this.AddToastMessage("Error", "Batch is locked it can't be edited", ToastType.Error);
                return RedirectToAction("List");
            }
            else
            {
                objFaf.ReportFilters.BatchId = BatchId;
                // The batch name comes from loading every batch and filtering by id; an unknown id
                // leaves it null.
                ViewBag.BatchName = objSalaryPaymentManager.GetList("", "All")?.Where(x => x.BatchId == BatchId)?.FirstOrDefault()?.BatchName;
                FillDropDown();
                ViewBag.isEdit = true;
                // Reuses the Add view with isEdit true and the BatchId preset in the report
                // filters.
                return View("Add", objFaf);
            }
        }

        [MenuAccessFilter(UserAction.View, 168)]
        public ActionResult GetEmployees(int BatchId)
        {
            DataTable LastBatchStatement;
            string FileName, FileName1;
            List<smc.PaymentDetail> lstPaymentDetail;
            SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager;
            bool ShowBalAmtPayment;
            smc.PaymentMast objPaymentMast;
            try
            {
                LastBatchStatement = new DataTable();
                objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                FileName = string.Empty;
                FileName1 = string.Empty;
                lstPaymentDetail = null;
                objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                ShowBalAmtPayment = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));
                // The manager fills FileName and FileName1 through ref; only FileName1 is sent to
                // the client.
                lstPaymentDetail = objSalaryPaymentManager.GetEmployeesDetail(BatchId, ref FileName, ref FileName1);
                objPaymentMast = objSalaryPaymentManager.GetList("", "All")?.Where(x => x.BatchId == BatchId)?.FirstOrDefault();
                // An empty or null detail list is reported as a plain failure without the batch
                // header.
                if (lstPaymentDetail == null || lstPaymentDetail.Count == 0)
                {
                    return Json(new { status = false }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { status = true, lstPaymentDetail = lstPaymentDetail, objPaymentMast = objPaymentMast, FileName1 = FileName1, ShowBalAmtPayment = ShowBalAmtPayment }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { status = false, exception = "Somethig went wrong", FileName = "" }, JsonRequestBehavior.AllowGet);
            }
        }


        [MenuAccessFilter(UserAction.Delete, 168)]
        public ActionResult Delete(List<smc.PaymentMast> lstPaymentMast)
        {
            string msg = string.Empty;
            List<string> listMsg = new List<string>();
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            // Each batch is checked for a lock just before its own delete. On the first locked one
            // the loop stops: earlier batches are already deleted, later ones untouched, and the
            // collected delete messages are not shown.
            foreach (smc.PaymentMast objPaymentMast in lstPaymentMast)
            {
                if (objSalaryPaymentManager.IsLockExist(objPaymentMast.BatchId))
                {
                    this.AddToastMessage("Error", "Batch is locked it can't be deleted", ToastType.Error);
                    return Json(JsonRequestBehavior.AllowGet);
                }
                msg = Convert.ToString(objSalaryPaymentManager.Delete(objPaymentMast) ?? "").Trim();
                // Messages are gathered per batch and turned into toasts only once after the loop.
                CommonController.LogDeleteMsg(msg, listMsg);
            }
            CommonController.ToastDeleteMsg(listMsg, this);
            return Json(JsonRequestBehavior.AllowGet);
        }

        [MenuAccessFilter(UserAction.Edit, 168)]
        public ActionResult IsLock(List<smc.PaymentMast> lstPaymentMast)
        {
            string msg = string.Empty;
            List<string> listMsg = new List<string>();
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            foreach (smc.PaymentMast objPaymentMast in lstPaymentMast)
            {
                // Each call overwrites msg, so only the result of the last batch in the list
                // decides which toast appears; an empty list leaves msg empty and gives the
                // success toast.
                msg = Convert.ToString(objSalaryPaymentManager.IsLock(objPaymentMast) ?? "").Trim();
            }

            if(msg== string.Empty)
            {
                this.AddToastMessage("Success", "Batch is locked successfully", ToastType.Success);
            }
            else
            {
                this.AddToastMessage("Error", "Batch is not locked", ToastType.Error);
            }
            return Json(JsonRequestBehavior.AllowGet);
        }

        [MenuAccessFilter(UserAction.View, 168)]
        public ActionResult LoadAddEmployees(scbo.GenerateStatement objGenerateStatement, DraroTro.BO.SingleSelection objSingleSelection, bool isPayable)
        {
            try
            {
                DataTable LastBatchStatement = new DataTable();
                objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                string msg = string.Empty;
                string FileName = string.Empty;
                List<smc.PaymentDetail> lstPaymentDetail = null;
                string filePath = CommonController.GetServerMapPath(salaryPaymentGenerate);
                string iMappingFile = ErrorLogfileName + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";
                SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                bool ShowBalAmtPayment = Convert.ToBoolean(Conversion.Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));

                DaldeNix.BLL.SalaryMonthManager objSalaryLockManager = new DaldeNix.BLL.SalaryMonthManager(objSpineUserIdentity);
                // The month lock is looked up by the starting month-year of the filter. A month
                // with no record, returned as null, does not block loading.
                DraroTro.BO.Salary.SalaryMonth objSalaryMonth = objSalaryLockManager.GetItem(objGenerateStatement.objReportFilters.fromMnth_year);
                if (objSalaryMonth != null)
                {
                    if (objSalaryMonth.lock_st == "Y")
                    {
                        return Json(new { status = false, exception = "Cannot load Employees for selected month & year as it is already locked" }, JsonRequestBehavior.AllowGet);
                    }
                }

                // The manager receives the physical folder and log file name and reports its
                // message and file name back through ref parameters.
                lstPaymentDetail = objSalaryPaymentManager.LoadAddEmployees(objGenerateStatement, objSingleSelection, isPayable, filePath, iMappingFile, ref msg, ref FileName);

                if (lstPaymentDetail == null || lstPaymentDetail.Count == 0)
                {
                    // The log file name is returned even on failure so the client can point the
                    // user to it.
                    return Json(new { status = false, exception = msg, FileName = FileName, ShowBalAmtPayment = ShowBalAmtPayment, iMappingFile = iMappingFile }, JsonRequestBehavior.AllowGet);

                }
                return Json(new { status = true, lstPaymentDetail = lstPaymentDetail, PaymentSalaryHead = objGenerateStatement.PaymentSalaryHead, ShowBalAmtPayment = ShowBalAmtPayment, FileName = FileName, iMappingFile = iMappingFile }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { status = false, exception = "Somethig went wrong", FileName = "" }, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.Add, 168)]
        [HttpPost]
        public ActionResult Save(List<smc.PaymentDetail> lstPaymentDetail, smc.PaymentMast objPaymentMast)
        {
            string msg = string.Empty;
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            msg = objSalaryPaymentManager.Save(lstPaymentDetail, objPaymentMast);
            // An empty message from the manager means the save succeeded; any text is passed back
            // as the error.
            if (msg == string.Empty)
            {
                return Json(new { status = true, exception = msg }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { status = false, exception = msg }, JsonRequestBehavior.AllowGet);
            }
        }

        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "make|170|3", "auth|169|3" })]
        [SkipDecryptActionParam]
        public ActionResult ManagePayment()
        {
            // mGenrate was set in the constructor from the same "type" value that the action
            // filter validates.
            ViewBag.Type = mGenrate;
            DropDownList();
            // Depends on tabName chosen in the constructor from the "type" value.
            GetAccessRights();
            PageFieldList();
            return View();
        }

        public ActionResult GetSalaryMasterData(string type,string authType)
        {
            try
            {
                DaldeNix.BLL.SalaryPaymentManager objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                // type and authType go straight to the manager as its two list filters;
                // ManagePayment offers P, A and All for the second one.
                List<smc.PaymentMast> lstSalaryPayment = objSalaryPaymentManager.GetList(type, authType);
                List<smc.SalaryColumn> lstSalaryColumn = GetVariableColumns(0);
                if (lstSalaryPayment != null)
                {
                    foreach (var payment in lstSalaryPayment)
                    {
                        // Generated files are expected as "{batch name without tabs}_{batch id}"
                        // with .txt and .csv. Example: batch "June\tRun" with id 12 gives
                        // "JuneRun_12.txt" and "JuneRun_12.csv". Each one that exists on disk is
                        // attached.
                        string fileName = string.Format("{0}_{1}.txt", payment.BatchName.Replace("\t", ""),payment.BatchId);
                        if (System.IO.File.Exists(CommonController.GetServerMapPath(filePath + fileName)))
                        {
                            FileUploder objFile1 = new FileUploder();

                            objFile1.UniqueId = "File";

                            objFile1.savedFileName = fileName;
                            // The client gets the encoded virtual folder, not the physical path
                            // used for the existence check.
                            objFile1.uploadPath = AlreRex.Areas.GeneralUtility.Controllers.CommonController.EncodePath(filePath);
                            payment.lstFileUploader.Add(objFile1);
                        }
                        fileName = string.Format("{0}_{1}.csv", payment.BatchName.Replace("\t", ""), payment.BatchId);
                        if (System.IO.File.Exists(CommonController.GetServerMapPath(filePath + fileName)))
                        {
                            FileUploder objFile2 = new FileUploder();

                            objFile2.UniqueId = "File";

                            objFile2.savedFileName = fileName;
                            objFile2.uploadPath = AlreRex.Areas.GeneralUtility.Controllers.CommonController.EncodePath(filePath);
                            payment.lstFileUploader.Add(objFile2);
                        }
                        // Same renaming as in List, but a null column list yields " - " plus the
                        // code instead of an exception.
                        if (payment.VarName.Contains("v"))
                        {
                            payment.VarName = Convert.ToString(lstSalaryColumn?.Where(a => a.col_code.ToLower() == payment.VarName.ToLower()).FirstOrDefault()?.col_name + " - " + payment.VarName);
                        }
                    }
                }

                return Json(new { status = true, lstSalaryPayment = lstSalaryPayment }, JsonRequestBehavior.AllowGet); 
            }
            catch (Exception)
            {
                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult GetDatailsList(int batchId)
        {
            try
            {
                DaldeNix.BLL.SalaryPaymentManager objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                List<smc.PaymentDetail> lstPaymentDetail = objSalaryPaymentManager.GetList(batchId);
                return Json(new { status = true, lstPaymentDetail = lstPaymentDetail }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult ApproveRejectBatch(List<int> batchIds,string type)
        {
            try
            {
                bool flaq = false;
                DaldeNix.BLL.SalaryPaymentManager objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                string exception = "";
                flaq = objSalaryPaymentManager.ApproveRejectBatch(batchIds,type, ref exception);
               
                // status only says no exception was thrown; flaq carries the manager's approve or
                // reject result, and exception carries its message.
                return Json(new { status = true, flaq = flaq,exception = exception }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { status = false,exception="Something went wrong" }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult GenerateFile(List<int> batchIds, int formatType)
        {
            try
            {
                DaldeNix.BLL.SalaryPaymentManager objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
                // Overwrites the filePath field with the physical path; a second call in the same
                // request would map an already mapped path.
                filePath = CommonController.GetServerMapPath(filePath);
                // The file extension is fixed to csv here regardless of any document type chosen
                // on the page.
                string extension = "csv";
                

                objSalaryPaymentManager.GenerateFiles(batchIds, formatType,extension, filePath);
                // The client only learns success or failure; any exception is swallowed into
                // false.
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(false, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.View, 168)]
        public ActionResult Report()
        {
            scbo.FilterAndFields objFaf = new scbo.FilterAndFields();
            objFaf = GetDefaultFilter();
            FillDropDown();
            ViewBag.PayMode = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("EMPINFO", "MODE", null);
            ViewBag.Title = "Payment Report";
            return View(objFaf);
        }

        [MenuAccessFilter(UserAction.View, 168)]
        [HttpPost]
        public ActionResult GetPaymentReport_TableDef(scbo.GenerateStatement objGenerateStatement, DraroTro.BO.SingleSelection objSingleSelection, string GroupBy)
        {
            try
            {
                List<string> lstTableHeader = new List<string>();
                var DisplayName = new Dictionary<string, string>
                {
                    { "emp_T_code", "Employee Code" },
                    { "emp_name", "Employee Name" },
                    { "BatchName", "Batch Name" },
                    { "mnth_year", "Month Year" },
                    { "PayDate", "Pay Date" },
                    { "PayMode", "Pay Mode" },
                    { "Remarks", "Remark" },
                    { "BankName", "Bank Name" },
                    { "BankAccNo", "Bank Account No" },
                    { "BankIFSC", "Bank IFSC" },
                    { "PayAmt", "Pay Amt" },
                    { "PayableAmt", "Payable Amount" },
                    { "VarName", "Salary Head" },
                };
                List<Object> lstTableCol = new List<Object>();
                string Title = "Payment Report";
                // Headers and column definitions are filled in the same loop, so each header
                // matches its data key by position.
                foreach (var item in DisplayName)
                {
                    lstTableHeader.Add(item.Value);
                    // Account number and both amount columns get right alignment; all others use
                    // the default.
                    if (item.Key == "BankAccNo" || item.Key == "PayAmt" || item.Key == "PayableAmt")
                    {
                        lstTableCol.Add(new { data = item.Key, className = "text-right" });
                    }
                    else
                    {
                        lstTableCol.Add(new { data = item.Key });
                    }
                }

                return Json(new { status = true, tableHtml = CreateTable("paymentReport", "paymentReport", lstTableHeader), lstTableCol = lstTableCol, Title = Title }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new { status = false, exception = "Somethig went wrong", FileName = "" }, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.View, 168)]
        [HttpPost]
        public ActionResult PaymentReport(scbo.GenerateStatement objGenerateStatement, DraroTro.BO.SingleSelection objSingleSelection, string GroupBy)
        {
            DataTable dtReport = null;
            string msg = string.Empty;
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn = GetVariableColumns(0);
            dtReport = objSalaryPaymentManager.GetPaymentReport(objGenerateStatement, objSingleSelection, GroupBy);

            if (dtReport != null && dtReport.Rows.Count > 0)
            {
                foreach (DataRow row in dtReport.Rows)
                {
                    // Report rows get the same salary head renaming as the batch list, done in
                    // place on the DataTable.
                    if (Convert.ToString(row["VarName"]).Contains("v"))
                    {
                        DataRow objRow = row;
                        objRow["VarName"] = Convert.ToString(lstSalaryColumn?.Where(a => a.col_code.ToLower() == Convert.ToString(row["VarName"]).ToLower()).FirstOrDefault()?.col_name + " - " + Convert.ToString(row["VarName"]));
                    }
                }
            }

            List<Dictionary<string, object>> tableRows = GetTableRows(dtReport);
            // Rows are sent as a list of column-to-value dictionaries; a null table becomes an
            // empty list so the client always receives an array.
            JsonResult json = Json(new { data = (tableRows == null ? new List<Dictionary<string, object>>() : tableRows), TabName = msg });
            // Raises the serializer length limit so large reports are not rejected at
            // serialization.
            json.MaxJsonLength = int.MaxValue;
            return json;
        }

        private void FillDropDown()
        {
            int i = 0;
            List<SelectListItem> li = new List<SelectListItem>();
            DataTable app = GetMonthYear();
            // Month-year values are distinct integers sorted newest first; both the from and to
            // dropdowns share this list.
            List<int> dic = app?.AsEnumerable().Select(x => Convert.ToInt32(x["mnth_year"])).Distinct().OrderByDescending(x => x)?.ToList();
            List<int> list = dic;
            if (list != null && list.Count > 0)
            {
                foreach (int item in list)
                {
                    li.Add(new SelectListItem()
                    {
                        Value = Convert.ToString(item),
                        Text = sclb.CommonFunctions.GetMonthYearName(item, "")
                    });
                }
            }

            ViewBag.fromMnth_year = new SelectList(li, "Value", "Text");
            ViewBag.toMnth_year = new SelectList(li, "Value", "Text");

            DraroTro.BLL.BankManager objBankManager = new DraroTro.BLL.BankManager(objSpineUserIdentity);
            List<DraroTro.BO.Bank> lstbank = objBankManager.GetList();
            if (lstbank != null)
            {
                // With no bank list the dropdown is still set, but empty, so the view never sees a
                // null ViewBag entry.
                ViewBag.BankId = new SelectList(lstbank, "Bankid", "BankName", null);
            }
            else
            {
                ViewBag.BankId = new SelectList(string.Empty, "Bankid", "BankName", null);
            }

            ViewBag.PayMode = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("EMPINFO", "MODE", "Bank");

            List<SelectListItem> lstOrderBy = new List<SelectListItem>();
            lstOrderBy.Add(new SelectListItem() { Text = "Employee Code", Value = "EmpCode" });
            lstOrderBy.Add(new SelectListItem() { Text = "Employee Name", Value = "EmpName" });
            ViewBag.OrderBy = lstOrderBy;

            List<SelectListItem> lstFormat = new List<SelectListItem>();
            // Only one statement format is offered; its value is the formatType later passed to
            // GenerateFile.
            lstFormat.Add(new SelectListItem() { Text = "RBI Format", Value = "2" });

            DraroTro.BLL.EmployeeInfo.BankDetailManager objBDManager = new DraroTro.BLL.EmployeeInfo.BankDetailManager(objSpineUserIdentity);
            ViewBag.AccBaseType = new SelectList(objBDManager.GetAccBaseList(), "ItemVal", "ItemText", "");

            List<smc.SalaryColumn> lstSalaryColumn = GetVariableColumns(0);
            ViewBag.lstVariables = lstSalaryColumn;

            ViewBag.StatementFormat = lstFormat;
            List<SelectListItem> lstPaymentColumn = new List<SelectListItem>();

            lstPaymentColumn.Add(new SelectListItem() { Text = "Bank A/C No.", Value = "bank_acno" });
            lstPaymentColumn.Add(new SelectListItem() { Text = "Bank A/C No.1", Value = "AltBankAccNo" });
            lstPaymentColumn.Add(new SelectListItem() { Text = "Bank A/C No.2", Value = "AltBankAccNo1" });
            lstPaymentColumn.Add(new SelectListItem() { Text = "Bank A/C No.3", Value = "AltBankAccNo2" });

            ViewBag.BankAccNo = lstPaymentColumn;

            List<SelectListItem> lstSalaryTypeSalaryCol = new List<SelectListItem>();
            List<SelectListItem> lstSalaryType = new List<SelectListItem>();
            MultiSelectList multiSalaryType = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("EMPPAY", "SAL_TYPE", "1");
            // The salary type dropdown preselects value "1".
            ViewBag.SalaryType = new SelectList(multiSalaryType, "ItemVal", "ItemText", "1");
            if (multiSalaryType != null)
            {
                foreach (SelectListItem kv in multiSalaryType)
                {
                    lstSalaryType.Add(new SelectListItem()
                    {
                        Text = kv.Text,
                        Value = kv.Text
                    });
                }
            }

            if (lstSalaryColumn != null)
            {
                List<string> templist = ( lstSalaryColumn != null? lstSalaryColumn.Select(x=>x.col_code).Distinct().ToList() : null);
                if (templist != null)
                {
                    foreach (string item in templist)
                    {
                        string name = lstSalaryColumn.Where(x => x.col_code == item)?.FirstOrDefault().col_name;
                        lstSalaryTypeSalaryCol.Add(new SelectListItem()
                        {
                            Value = item,
                            Text = string.Format("{0} - {1}", name, item)
                        });
                    }
                }
            }

            lstSalaryType = lstSalaryType.Concat(lstSalaryTypeSalaryCol).ToList();

            scbl.AppSetUpManager objAppSetUpManager = new scbl.AppSetUpManager(objSpineUserIdentity);


            List<scbo.AppSetUp> lstSet = objAppSetUpManager.GetList("Process", false);
            var PaymentCol = string.Empty;
            // The setup value is a comma-separated list of payment columns. An empty string still
            // yields one entry, with empty text and value.
            var paystr = Convert.ToString(scbl.AppSetUpManager.GetSetupValue(lstSet, "PaymentCol"));
            PaymentCol = paystr;

            string[] valnos = paystr.Split(',');

            List<SelectListItem> lstPaymentColumnList = new List<SelectListItem>();
            foreach (var item in valnos)
            {
                // Codes containing "v" are labelled "name - code" by exact, case-sensitive match
                // on col_code; other entries use the raw text for both label and value.
                if(item.Contains("v"))
                    lstPaymentColumnList.Add(new SelectListItem()
                    {
                        Text = lstSalaryColumn?.Where(x => x.col_code == item)?.FirstOrDefault()?.col_name +" - " + item.ToString(),
                        Value = item.ToString()
                    });
                else
                    lstPaymentColumnList.Add(new SelectListItem()
                    {
                        Text = item.ToString(),
                        Value = item.ToString()
                    });
            }

            ViewBag.PaymentCol = lstPaymentColumnList;

            // The raw comma-separated setting is exposed alongside the parsed list.
            ViewBag.PayAmount = PaymentCol;
            ViewBag.lstPaymentColumn = lstPaymentColumnList;


            List<SelectListItem> lstGroupBy = new List<SelectListItem>();

            // "None" has an empty value and is selected first, so no grouping is sent unless the
            // user picks one.
            lstGroupBy.Add(new SelectListItem() { Value = "", Text = "None" ,Selected=true});
            lstGroupBy.Add(new SelectListItem() { Value = "emp_code", Text = "Employee Code" });
            lstGroupBy.Add(new SelectListItem() { Value = "mnth_year", Text = "Month Year" });

            ViewBag.GroupBy = lstGroupBy;
            
        }

        /// <summary>
        /// Returns unique code-and-name pairs of variable salary columns for the grade, or null
        /// rather than an empty list when there are none, so callers null-check it. A code stored
        /// with two names appears twice, and lookups take the first.
        /// </summary>
        public List<smc.SalaryColumn> GetVariableColumns(int GradeId)
        {
            DaldeNix.BLL.SalaryColumnManager objSCManager = new DaldeNix.BLL.SalaryColumnManager(objSpineUserIdentity);

            List<smc.SalaryColumn> lstVariables = objSCManager.GetVariables(GradeId);
            List<smc.SalaryColumn> lstSalaryColumn = null;

            if (lstVariables != null)
            {
                // Distinct on the anonymous type compares both fields, so duplicate rows from the
                // manager collapse into one.
                var lstgp = lstVariables.Select(e => new { e.col_code, e.col_name }).Distinct().ToList();
                if (lstgp.Count > 0)
                {
                    lstSalaryColumn = new List<smc.SalaryColumn>();
                    foreach (var kv in lstgp)
                    {
                        lstSalaryColumn.Add(new smc.SalaryColumn()
                        {
                            col_code = kv.col_code,
                            col_name = kv.col_name
                        });
                    }
                }
            }

            return lstSalaryColumn;
        }


        private List<smc.PaymentMast> GetList(string Status)
        {
            objSalaryPaymentManager = new DaldeNix.BLL.SalaryPaymentManager(objSpineUserIdentity);
            return objSalaryPaymentManager.GetList(Status, "All");
        }

        /// <summary>
        /// Builds the default filter from Masters and Reports setups; each flag is true only when
        /// its setup value is exactly "1", and a missing setup gives false.
        /// </summary>
        private scbo.FilterAndFields GetDefaultFilter()
        {
            scbo.FilterAndFields objFaf = new scbo.FilterAndFields();
            SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            List<string> lstModule = new List<string>();
            lstModule.Add("Masters");
            lstModule.Add("Reports");
            List<SpinePayCommon.BO.AppSetUp> lstAppSetups = objAppSetUpManager.GetList(lstModule, false);
            if (lstAppSetups != null)
            {
                objFaf.Filters.BasedOnMasterActual = (lstAppSetups.Where(a => a.SetupType == "ActualMaster" && a.DisplayValue == "Masters").Select(a => a.SetupValue).FirstOrDefault() == "1" ? true : false);
                objFaf.ReportFilters.ArrearsPaidIn = (lstAppSetups.Where(a => a.SetupType == "DispArrears" && a.DisplayValue == "Reports").Select(a => a.SetupValue).FirstOrDefault() == "1" ? true : false);
                objFaf.ReportFilters.Supplementary = (lstAppSetups.Where(a => a.SetupType == "DispSuplimen" && a.DisplayValue == "Reports").Select(a => a.SetupValue).FirstOrDefault() == "1" ? true : false);
            }

            return objFaf;
        }

        private void DropDownList()
        {
            List<SelectListItem> fileFormat = new List<SelectListItem>();
            fileFormat.Add(new SelectListItem() { Text = "RBI Format", Value = "2" });
            ViewBag.StatementFormat = fileFormat;

            List<SelectListItem> authType = new List<SelectListItem>();
            authType.Add(new SelectListItem() { Text = "Pending", Value = "P" });
            authType.Add(new SelectListItem() { Text = "Authorized", Value = "A" });
            authType.Add(new SelectListItem() { Text = "All", Value = "All" });
            ViewBag.AuthType = authType;

            List<SelectListItem> DocumentType = new List<SelectListItem>();
            DocumentType.Add(new SelectListItem() { Text = "CSV File", Value = "csv" });
            DocumentType.Add(new SelectListItem() { Text = "Text File", Value = "txt" });
            ViewBag.DocType = DocumentType;
        }

        private void GetAccessRights()
        {
            scbo.GroupMenuRights objGroupMenuRights = new scbo.GroupMenuRights();
            // Rights are read for the tab chosen in the constructor, so make and auth pages can
            // show different buttons.
            objGroupMenuRights = EmployeeManager.GetUserCRUDButtonRights(tabName, true);
            ViewBag.MenuRights = objGroupMenuRights;
        }

        private void PageFieldList()
        {
            scbl.PageFieldManager objPage = new scbl.PageFieldManager(objSpineUserIdentity);
            // Only fields shown in the grid are kept, in grid order, and the lock field is always
            // left out.
            List<scbo.PageField> objList = objPage.GetList("PaymentMast", false, false).Where(x => x.GridDisp == 1 && x.FieldName.ToLower() != "islocked").OrderBy(x => x.GridOrder)?.ToList();
            ViewBag.Fields = objList;
        }

        /// <summary>
        /// Asks the report writer for every paid-in month from 0 up to the current month-year. The
        /// field caption "mnth_year" is the same column name FillDropDown reads from the result.
        /// </summary>
        private DataTable GetMonthYear()
        {
            string msg = "";
            DaldeNix.BLL.ReportWriter.ReportWriterManager objRWManager = new DaldeNix.BLL.ReportWriter.ReportWriterManager(objSpineUserIdentity);
            scbo.FilterAndFields objFaf = new scbo.FilterAndFields();
            List<scbo.PageField> lstPageFields = new List<scbo.PageField>();
            objFaf.ReportFilters.fromMnth_year = 0;
            objFaf.ReportFilters.toMnth_year = sclb.CommonFunctions.MonthYear(DateTime.Now);
            objFaf.ReportFilters.ExclusiveAmt = false;
            objFaf.ReportFilters.ArrearsPaidIn = false;

            objFaf.PageFieldList.Add(new scbo.PageField() { FieldName = "paidin", TabName = "allowsal", FieldCaption = "mnth_year" });

            DataTable dt = objRWManager.GetReportWriterData(objFaf, ref msg);

            return dt;
        }

        /// <summary>
        /// Copies each row into a dictionary keyed by column name, so the JSON serializer emits
        /// plain objects; a null table returns null.
        /// </summary>
        private List<Dictionary<string, object>> GetTableRows(DataTable dt)
        {
            if (dt == null)
                return null;
            List<Dictionary<string, object>> tableRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row = null;
            List<string> lstColumns = new List<string>();
            foreach (DataColumn col in dt.Columns)
            {
                lstColumns.Add(col.ColumnName);
            }

            foreach (DataRow dr in dt.Rows)
            {
                row = new Dictionary<string, object>();
                foreach (string col in lstColumns)
                {
                    row.Add(col, dr[col]);
                }
                tableRows.Add(row);
            }
            return tableRows;
        }


        /// <summary>
        /// Produces only the table element with its header row; the body is left for the client to
        /// fill from the column definitions sent alongside.
        /// </summary>
        private string CreateTable(string id, string name, List<string> lstColumns)
        {
            TagBuilder table = new TagBuilder("table");
            table.MergeAttribute("name", name);
            table.MergeAttribute("id", id);
            table.MergeAttribute("class", "table table-striped table-bordered table-hover compact nowrap dataTable dataTblErr");
            table.InnerHtml = CreateTableHeader(lstColumns);
            return table.ToString(TagRenderMode.Normal);
        }

        private string CreateTableHeader(List<string> lstColumns)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("\t<thead>");
            sb.AppendLine("\t<tr>");
            foreach (string field in lstColumns)
            {
                // Header text is written into the markup as given, one th per entry, in list
                // order.
                sb.AppendFormat("\t\t<th>{0}</th>\n", field);
            }
            sb.AppendLine("\t</tr>");
            sb.AppendLine("\t</thead>");

            return sb.ToString();
        }
    }
}
