/*
 * Serves a payroll journal-voucher (JV) screen. It fills the page's dropdowns and access rights,
 * describes the grid columns for the chosen JV format, and gets JV rows from JVManager to show
 * them, save them to SQL or write them to a JSON file. Formats 1 and 3 use fixed column headers,
 * while formats 2 and 4 take their captions from page-field setup through GetDictionary.
 * SaveJVJson calls GetDictionary with isJsonFormat true, so DataTable columns map to fixed JSON
 * key names instead. The session user identity is read in the constructor and passed to every
 * manager the actions create, and each action catches its own errors and returns them as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BO;
using DraroTro.BLL;
using SylaTec;
using DaldeNix.BLL;
using SpineDBHelper;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using DraroTro.BO.Salary;
using AlreRex.Models;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using AlreRex.Areas.GeneralUtility.Controllers;

namespace AlreRex.Areas.PaySalary.Controllers
{
    public class JVController : Controller
    {
        /// <summary>
        /// Decrypted from the session in the constructor; it stays null when the session holds no
        /// identity, and the actions still pass it to the managers they create.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Assigned anew inside each data action, not in the constructor.
        /// </summary>
        JVManager objJVManager = null;
        /// <summary>
        /// Default name; SaveJVJson replaces it with JV_{month}.JSON before writing.
        /// </summary>
        public static string fileName = "JV.txt";
        /// <summary>
        /// Holds the configured relative folder until SaveJVJson maps it to a physical server path.
        /// </summary>
        public string JVJSONPath = @CommonController.JVJSONPath;

        public JVController()
        {
            // The session key is "SpineUserIdentity" followed by the session ID. ViewBag.Title is
            // set only when that entry exists.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                ViewBag.Title = objUserPageManager.GetPageHeader("JV");
            }
        }
        /// <summary>
        /// Loads dropdown lists and button rights into ViewBag, then renders the view with empty
        /// StandardFilters.
        /// </summary>
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 98)]
        public ActionResult Index()
        {
            FillDropDown();
            GetAccessRights();

            StandardFilters objStandardFilters = new StandardFilters();

            return View(objStandardFilters);
        }
        /// <summary>
        /// Returns header-only table HTML (df), per-column display settings (dfs) and an optional
        /// heading (lbl) for the chosen format. A formatNo outside 1 to 4 gives a table with no
        /// header cells and an empty heading.
        /// </summary>
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 98)]
        public ActionResult GetJVTableStucture(string formatNo, string ForMonthYear)
        {
            try
            {
                Dictionary<string, string> dicColumns = new Dictionary<string, string>();
                List<string> lstColumns = new List<string>();
                List<object> lstCols = new List<object>();

                // Only format 1 sets a heading; formats 2, 3 and 4 leave it empty.
                string LabelText = "";
                if (formatNo == "1")
                {
                    // ForMonthYear must convert to an int. A non-numeric value throws, and the
                    // catch returns success false with the exception message.
                    LabelText = string.Format("<h2> For the Month of {0} </h2><h2>Journal Entry for Salaries & Allowances</h2>", SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(ForMonthYear), "MMM"));
                    dicColumns.Add("DR/CR", "DR/CR");
                    dicColumns.Add("AccountCode", "Account Code");
                    dicColumns.Add("Particular", "Particular");
                    dicColumns.Add("DebitAmt", "Debit Amt");
                    dicColumns.Add("CreditAmt", "Credit Amt");
                    foreach (KeyValuePair<string, string> item in dicColumns)
                    {
                        lstColumns.Add(item.Value);

                        // The two amount columns are right-aligned with a fixed width of 20; the
                        // other columns use default settings.
                        if (item.Value == "Debit Amt" || item.Value == "Credit Amt")
                        {
                            lstCols.Add(new { ID = item.Key, Class = "text-right", CanHide = false, Width = 20 });
                        }
                        else
                        {
                            lstCols.Add(new { ID = item.Key, CanHide = false });
                        }
                    }
                }
                else if (formatNo == "2" || formatNo == "4")
                {
                    // Non-JSON mode, so values are screen captions from page-field setup. Any
                    // field with no setup row gets a null header.
                    GetDictionary(dicColumns, false);

                    foreach (KeyValuePair<string, string> item in dicColumns)
                    {
                        lstColumns.Add(item.Value);

                        if (item.Key == "Amount")
                        {
                            lstCols.Add(new { ID = item.Key, Class = "text-right", CanHide = false, Width = 20 });
                        }
                        else if (item.Key == "TrfFlag")
                        {
                            // TrfFlag stays in the column list but is given the "hidden" class, so
                            // the grid does not show it.
                            lstCols.Add(new { ID = item.Key, Class = "hidden", CanHide = false });
                        }
                        else
                        {
                            lstCols.Add(new { ID = item.Key, CanHide = false });
                        }                       
                    }
                }
                else if (formatNo == "3")
                {
                    LabelText = "";
                    dicColumns.Add("Tran_Date", "Tran_Date");
                    dicColumns.Add("Company", "Company");
                    dicColumns.Add("BusArea", "Bus Area");
                    dicColumns.Add("GlCd", "Gl Cd");
                    dicColumns.Add("PostKey", "Post Key");
                    dicColumns.Add("SalHead", "Sal Head");
                    dicColumns.Add("RefDoc", "Ref Doc.");
                    dicColumns.Add("Amount", "Amount");
                    dicColumns.Add("CostCenter", "Cost Center");
                    dicColumns.Add("EmpCd", "EmpCd");
                    dicColumns.Add("EmpName", "Emp Name");

                    foreach (KeyValuePair<string, string> item in dicColumns)
                    {
                        lstColumns.Add(item.Value);

                        // In format 3, Post Key is right-aligned along with Amount.
                        if (item.Value == "Post Key" || item.Value == "Amount")
                        {
                            lstCols.Add(new { ID = item.Key, Class = "text-right", CanHide = false, Width = 20 });
                        }
                        else
                        {
                            lstCols.Add(new { ID = item.Key, CanHide = false });
                        }
                    }
                }


                // lstColumns and lstCols are filled in the same loop, so header i always matches
                // column setting i.
                return Json(new { success = true, df = CreateTable("tblJVData", "tblJVData", lstColumns), dfs = lstCols, lbl = LabelText }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                return Json(new { success = false, msg = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Fills dicColumns with DataTable column name mapped to a label, in grid order. With
        /// isJsonFormat false, most labels are captions looked up in the page fields of empinfo,
        /// col_mast and BankMaster. With true, they are fixed key names for the JSON file.
        /// Dictionary.Add throws on a key it already holds, so the caller must pass an empty
        /// dictionary.
        /// </summary>
        private void GetDictionary(Dictionary<string, string> dicColumns, bool isJsonFormat = false)
        {
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<PageField> lstPageFields = objPageFieldManager.GetList(new List<string>() { "empinfo", "col_mast", "BankMaster" }, false, false);           
            // FirstOrDefault yields a null caption when no matching page field exists, rather than
            // throwing.
            dicColumns.Add("emp_t_code", isJsonFormat ? "EmpCode" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "emp_t_code").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("ticket_no", isJsonFormat ? "Ticket_No" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "ticket_no").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("emp_name", isJsonFormat? "Employee_Name" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "emp_name").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("dt", "Date");
            dicColumns.Add("mnth", "Month");
            dicColumns.Add("year", "Year");
            dicColumns.Add("mnth_year", isJsonFormat ? "Month_Year" : "Month Year");
            // The dictionary key is AccountCode, but the caption comes from col_mast. SalaryCode
            // and SalaryHead below likewise look up col_code and col_name.
            dicColumns.Add("AccountCode", isJsonFormat ? "AC_Code" : lstPageFields.Where(x => x.TabName == "col_mast" && x.FieldName == "AccountCode").Select(x => x.FieldCaption).FirstOrDefault());              
            dicColumns.Add("SalaryCode", isJsonFormat ? "PayCode" : lstPageFields.Where(x => x.TabName == "col_mast" && x.FieldName == "col_code").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("SalaryHead", isJsonFormat ? "Head_Name" : lstPageFields.Where(x => x.TabName == "col_mast" && x.FieldName == "col_name").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("Amount", "Amount");
            dicColumns.Add("DRCR", "DRCR");
            dicColumns.Add("com_name", isJsonFormat ? "com_name" : lstPageFields.Where(x => x.TabName == "user_info" && x.FieldName == "com_name").Select(x => x.FieldCaption).FirstOrDefault());
            // Grade through UnitName, and DesigName, have no isJsonFormat branch. Their page-field
            // captions are used as JSON keys as well.
            dicColumns.Add("Grade", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "GradeId").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("Branch", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "BranchId").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("Dept", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "DeptId").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("DivisionName", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "DivisionId").Select(x => x.FieldCaption).FirstOrDefault()); 
            dicColumns.Add("CategoryName", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "CategoryID").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("GroupName", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "GroupId").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("UnitName", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "UnitID").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("BankName", isJsonFormat ? "Bank_Name" : lstPageFields.Where(x => x.TabName == "BankMaster" && x.FieldName == "BankName").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("DesigName", lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "DesigId").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("IFSCCode", isJsonFormat ? "IFSC_Code" : lstPageFields.Where(x => x.TabName == "BankMaster" && x.FieldName == "IFSCCode").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("bank_acno", isJsonFormat ? "AC_No" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "bank_acno").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("AltBankAccNo", isJsonFormat ? "AC_No1" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "AltBankAccNo").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("AltBankAccNo1", isJsonFormat ? "AC_No2" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "AltBankAccNo1").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("AltBankAccNo2", isJsonFormat ? "AC_No3" : lstPageFields.Where(x => x.TabName == "empinfo" && x.FieldName == "AltBankAccNo2").Select(x => x.FieldCaption).FirstOrDefault());
            dicColumns.Add("OppAccountCode", isJsonFormat ? "OppAC_Code" : lstPageFields.Where(x => x.TabName == "col_mast" && x.FieldName == "OppAccountCode").Select(x => x.FieldCaption).FirstOrDefault());
            // These three labels are the same in both modes. DataTableToJSONWithStringBuilder
            // drops the TrfFlag column from JSON output.
            dicColumns.Add("Narration", "Narration");
            dicColumns.Add("TrfFlag", "TrfFlag");
            dicColumns.Add("user_code", "user_code");
        }
        /// <summary>
        /// Format 3 is served by GetJVData_Format2, which gets neither ConsiderZeroSal nor the
        /// name/code merge. Every other format goes to GetJVData. Rows return under Yt and an error
        /// message under Pt.
        /// </summary>
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 98)]
        public ActionResult GetJVData(StandardFilters objStandardFilters, ReportFilters objReportFilters, string jvWith, string jvFormat, DateTime selectedDate, string[] variableColumns= null, bool combineNameCode = false, bool ConsiderZeroSal =false)
        {
            try
            {

                objJVManager = new JVManager(objSpineUserIdentity);
                DataTable dt = null;
                if (jvFormat == "3")
                {
                    dt = objJVManager.GetJVData_Format2(objStandardFilters, objReportFilters, jvWith, selectedDate, jvFormat, variableColumns);
                }
                else
                {
                    dt = objJVManager.GetJVData(objStandardFilters, objReportFilters, jvWith, selectedDate, jvFormat, variableColumns, ConsiderZeroSal);
                    // Only for format 2 with combineNameCode set, emp_name becomes "name (code)".
                    // For example, "Name" with code "E01" becomes "Name (E01)".
                    if (dt != null && dt.Rows.Count > 0 && combineNameCode && jvFormat == "2")
                    {
                        // isExist is reassigned on the next line, so the rewrite runs whenever
                        // emp_name exists.
                        bool isExist = dt.Columns.Contains("emp_t_code");
                        isExist = dt.Columns.Contains("emp_name");

                        // ToList only collects the rows; SetField changes each row in place in dt.
                        dt.AsEnumerable().ToList().ForEach(x =>
                        {
                            if (isExist)
                            {
                                string empName = x.Field<string>("emp_name") + " (" + x.Field<string>("emp_t_code") + ")";
                                x.SetField<string>("emp_name", empName);
                            }
                        });
                    }
                }
                    
                List<Dictionary<string, object>> lstJVData = GetTable(dt);

                // A null table gives an empty list, so the client always gets an array in Yt.
                var jsonResult = Json(new { Yt = lstJVData == null ? new List<Dictionary<string, object>>() : lstJVData, Pt = "" }, JsonRequestBehavior.AllowGet);
                // Lifts the serializer's default length limit so large JV tables can be returned.
                jsonResult.MaxJsonLength = int.MaxValue;
                return jsonResult;

            }
            catch (Exception ex)
            {
                // The error reply has no Yt; only Pt carries the exception message.
                JsonResult jsonResult = Json(new { Pt = ex.Message }, JsonRequestBehavior.AllowGet);
                return jsonResult;
            }
        }
        /// <summary>
        /// Returns the user_info page fields for the page's hidden controls; ienu is always true.
        /// </summary>
        public JsonResult GethdnCtrls()
        {
            return Json(new { ienu = true, sf = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Fetches rows the same way as the non-format-3 path of GetJVData, then passes them to
        /// JVManager.SaveJVSql. That call reports success and fills msg by reference. recordCount
        /// is the number of rows fetched.
        /// </summary>
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 98)]
        public ActionResult SaveJVSql(StandardFilters objStandardFilters, ReportFilters objReportFilters, string jvWith, string jvFormat, DateTime selectedDate, string[] variableColumns = null, bool combineNameCode = false, bool ConsiderZeroSal = false)
        {
            string msg = "";
            bool result = false;

            try
            {
                // The connection string entry is named by SpinePayFilters.JVData.
                // ConfigurationManager returns null for a missing entry, so reading
                // ConnectionString then throws and goes to the catch.
                string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings[string.Format("{0}", SpinePayFilters.JVData)].ConnectionString;
                objJVManager = new JVManager(objSpineUserIdentity);

                DataTable dt = objJVManager.GetJVData(objStandardFilters, objReportFilters, jvWith, selectedDate, jvFormat, variableColumns, ConsiderZeroSal);
                if (dt != null && dt.Rows.Count > 0 && combineNameCode && jvFormat == "2")
                {
                    bool isExist = dt.Columns.Contains("emp_t_code");
                    isExist = dt.Columns.Contains("emp_name");

                    dt.AsEnumerable().ToList().ForEach(x =>
                    {
                        if (isExist)
                        {
                            string empName = x.Field<string>("emp_name") + " (" + x.Field<string>("emp_t_code") + ")";
                            x.SetField<string>("emp_name", empName);
                        }
                    });
                }
                result = objJVManager.SaveJVSql(dt, connectionString, ref msg);
                return Json(new { success = result, Msg = msg, recordCount = dt.Rows.Count }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Every exception from the try block gets this one message, whatever its cause.
                msg = "Invalid connection string for JV Sql";
                return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Checks the file name and the report server setup, fetches JV rows, writes them as
        /// indented JSON under JVJSONPath, and returns file details with the setup list so the
        /// client can upload the file. combineNameCode is not applied here.
        /// </summary>
        [MenuAccessFilter(AlreRex.Models.UserAction.View, 98)]
        public ActionResult SaveJVJson(StandardFilters objStandardFilters, ReportFilters objReportFilters, string jvWith, string jvFormat, DateTime selectedDate, string[] variableColumns = null, bool combineNameCode = false, bool ConsiderZeroSal = false)
        {
            string msg = "";
            bool result = false;

            try
            {
                // Turns the configured relative folder into a physical server path before any file
                // access.
                JVJSONPath = CommonController.GetServerMapPath(JVJSONPath);
                // The month filter becomes part of the name; for example, a value X gives
                // JV_X.JSON.
                fileName = string.Format("JV_{0}.JSON", objReportFilters.fromMnth_year);
                // Path.GetFileName removes any folder part, so a month value holding path
                // separators changes the name and is rejected. The file therefore cannot be named
                // into another folder.
                if (Path.GetFileName(fileName) != fileName)
                {
                    msg = "Invalid month for JV file.";
                    return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
                }
                Dictionary<string, string> dicColumns = new Dictionary<string, string>();
                string retValue = string.Empty;
                FileUploder objFileInfo = new FileUploder();
                objJVManager = new JVManager(objSpineUserIdentity);
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                List<string> lstSetupType = new List<string>();
                lstSetupType.Add("ServerUrl");
                lstSetupType.Add("ServerUserName");
                lstSetupType.Add("ServerUserPass");
                // Only the ServerUrl, ServerUserName and ServerUserPass rows of the "reports"
                // setup are kept. The null-conditional operators leave the list null if GetList
                // returns null.
                List<AppSetUp> lstUploadSetup = objAppSetUpManager.GetList("reports", false)?.Where(x => lstSetupType.Contains(x.SetupType))?.ToList();

                string strFieldName = string.Empty;
                // The settings are checked in this order and the first blank one ends the call.
                // Its SetupRemark serves as the label in the message; for example, remark "Server
                // URL" gives "Server URL can not be blank in Configuration/Reports Settings.".
                if (string.IsNullOrWhiteSpace(AppSetUpManager.GetSetupValue(lstUploadSetup, "ServerUrl")))
                {
                    strFieldName = lstUploadSetup?.Where(x => x.SetupType.ToLower() == "ServerUrl".ToLower())?.FirstOrDefault()?.SetupRemark;
                    msg = $"{strFieldName} can not be blank in Configuration/Reports Settings.";
                    return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
                }
                else if (string.IsNullOrWhiteSpace(AppSetUpManager.GetSetupValue(lstUploadSetup, "ServerUserName")))
                {
                    strFieldName = lstUploadSetup?.Where(x => x.SetupType.ToLower() == "ServerUserName".ToLower())?.FirstOrDefault()?.SetupRemark;
                    msg = $"{strFieldName} can not be blank in Configuration/Reports Settings.";
                    return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
                }
                else if (string.IsNullOrWhiteSpace(AppSetUpManager.GetSetupValue(lstUploadSetup, "ServerUserPass")))
                {
                    strFieldName = lstUploadSetup?.Where(x => x.SetupType.ToLower() == "ServerUserPass".ToLower())?.FirstOrDefault()?.SetupRemark;
                    msg = $"{strFieldName} can not be blank in Configuration/Reports Settings.";
                    return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
                }
                // JSON mode, so columns map to fixed key names such as EmpCode and AC_Code.
                GetDictionary(dicColumns, true);

                DataTable dt = objJVManager.GetJVData(objStandardFilters, objReportFilters, jvWith, selectedDate, jvFormat, variableColumns, ConsiderZeroSal);

                if (dt != null && dt.Rows.Count > 0)
                {
                    retValue = this.DataTableToJSONWithStringBuilder(dt, dicColumns);

                    // Creates the folder on first use so the StreamWriter can open the file.
                    if (!Directory.Exists(JVJSONPath)) Directory.CreateDirectory(JVJSONPath);
                    // Append is false, so a file already written for the same month is
                    // overwritten.
                    using (StreamWriter streamWriter = new StreamWriter(JVJSONPath + fileName, false))
                    {
                        streamWriter.WriteLine(retValue);
                        result = true;
                    }
                    // uploadPath is the encoded configured relative path, not the physical path
                    // the file was written to.
                    objFileInfo = new FileUploder()
                    {
                        savedFileName = fileName,
                        uploadPath = CommonController.EncodePath(CommonController.JVJSONPath),
                        userFileName = fileName
                    };
                }
                else
                {
                    // result stays false, so the client gets success false with this message.
                    msg = "No Record Found.";
                }

                // sType tags the reply so the client knows which upload kind the file details
                // belong to.
                return Json(new { success = result, Msg = msg, objFileInfo, lstUploadSetup, sType = "JVReport" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                msg = "Failed to save file in json formate.";
                return Json(new { success = result, Msg = msg }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Fills ViewBag with processed months, JV formats, JV modes, and two salary-column lists
        /// for the view's selectors.
        /// </summary>
        private void FillDropDown()
        {
            SpineEssData.SpineEssData objSpineEssData = CommonController.ReturnEssData();
            ViewBag.ForMonth = CommonController.FillProcessedMonthsDropDown(0, false, false, 0);

            List<SelectListItem> lstitem = new List<SelectListItem>();
            lstitem.Add(new SelectListItem() { Text = "Format 1", Value = "1" });

            // This option appears only for the one client ID tested. Its value is "3", so the
            // entry labeled "Format 2" is served by the format-3 branches. "SQL JV" carries value
            // 2 and "JSON JV" value 4.
            if (objSpineEssData.ClientID == 5608)
                lstitem.Add(new SelectListItem() { Text = "Format 2", Value = "3" });

            lstitem.Add(new SelectListItem() { Text = "SQL JV", Value = "2" });
            lstitem.Add(new SelectListItem() { Text = "JSON JV", Value = "4" });
            ViewBag.Format = lstitem;

            List<SelectListItem> lstitem2 = new List<SelectListItem>();
            lstitem2.Add(new SelectListItem() { Text = "With Employee", Value = "WithEmp" });
            lstitem2.Add(new SelectListItem() { Text = "Combine JV", Value = "CombineJV" });
            ViewBag.WithEmp = lstitem2;

            SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            // Salary columns whose code starts with "v" (any case) fill ColumnSetup; the second
            // list below uses "d" for DeductionList. Each item's value is the lowercase code and
            // its label is "name : code". Distinct removes repeated pairs.
            List<SalaryColumn> LstSearchList_SalaryColumn = objSalaryColumnManager.GetList(0)?.Where(x => x.col_code.ToLower().StartsWith("v"))?.ToList();
            if (LstSearchList_SalaryColumn != null)
            {
                var lstAdd = LstSearchList_SalaryColumn.Select(x => new { col_code = x.col_code.ToLower(), col_name = x.col_name + " : " + x.col_code }).Distinct().ToList();
                ViewBag.ColumnSetup = new SelectList(lstAdd, "col_code", "col_name");
            }
            else {
                // An empty SelectList still gives the view a list to bind when the manager returns
                // null.
                ViewBag.ColumnSetup = new SelectList(new List<string>(), "key", "value");
            }

            List<SalaryColumn> lstSalaryColumn = objSalaryColumnManager.GetList(0)?.Where(x => x.col_code.ToLower().StartsWith("d"))?.ToList();
            if (lstSalaryColumn != null)
            {
                var lstAdd = lstSalaryColumn.Select(x => new { col_code = x.col_code.ToLower(), col_name = x.col_name + " : " + x.col_code }).Distinct().ToList();
                ViewBag.DeductionList = new SelectList(lstAdd, "col_code", "col_name");
            }
            else
            {
                ViewBag.DeductionList = new SelectList(new List<string>(), "key", "value");
            }
        }
        /// <summary>
        /// Builds only the table shell with its header row; rows are added on the client from
        /// GetJVData results.
        /// </summary>
        private string CreateTable(string id, string name, List<string> lstColumns)
        {
            TagBuilder tableBuilder = new TagBuilder("table");
            tableBuilder.MergeAttribute("id", id);
            tableBuilder.MergeAttribute("name", name);
            tableBuilder.MergeAttribute("class", "table table-striped table-bordered table-hover compact nowrap dataTable dataTblErr");
            tableBuilder.InnerHtml = CreateTableHeader(lstColumns);
            return tableBuilder.ToString(TagRenderMode.Normal);
        }
        private string CreateTableHeader(List<string> lstColumns)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("\t<thead>");
            sb.AppendLine("\t<tr>");
            foreach (string col in lstColumns)
            {
                // AppendFormat adds no line break, so all header cells go on one line between the
                // tr tags.
                sb.AppendFormat("\t\t<th class='text-center'>{0}</th>", col);
            }
            sb.AppendLine("\t</tr>");
            sb.AppendLine("\t</thead>");

            return sb.ToString();
        }
        /// <summary>
        /// Turns each DataRow into a dictionary keyed by column name, in column order, for JSON
        /// output. Database nulls stay as DBNull values, and a null table gives null.
        /// </summary>
        private List<Dictionary<string, object>> GetTable(DataTable dt)
        {
            if (dt == null)
            {
                return null;
            }

            DataTable tblResult = new DataTable();
            List<Dictionary<string, object>> lstResult = new List<Dictionary<string, object>>();
            Dictionary<string, object> row = new Dictionary<string, object>();

            List<string> lstColumns = new List<string>();
            foreach (DataColumn col in dt.Columns)
            {
                lstColumns.Add(col.ColumnName);
            }

            foreach (DataRow dr in dt.Rows)
            {
                row = new Dictionary<string, object>();
                foreach (string item in lstColumns)
                {
                    row.Add(item, dr[item]);
                }
                lstResult.Add(row);
            }
            return lstResult;
        }
        /// <summary>
        /// Loads the user's rights for the "JV" page into ViewBag.MenuRights for the view's
        /// buttons.
        /// </summary>
        private void GetAccessRights()
        {
            GroupMenuRights objGroupMenuRights = new GroupMenuRights();
            objGroupMenuRights = EmployeeManager.GetUserCRUDButtonRights("JV", true);

            ViewBag.MenuRights = objGroupMenuRights;
        }
        private List<PageField> GethdnCtrlsList()
        {
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            return objPageFieldManager.GetList("user_info", false, false);
        }
        /// <summary>
        /// Builds the text {"data":[{...},...]} by hand. Only columns found in dicColumns are
        /// written, under their mapped names, and every value is written as a quoted string.
        /// TrfFlag is always skipped. The text is then parsed and re-written indented, and a table
        /// with no rows gives an empty string.
        /// </summary>
        public string DataTableToJSONWithStringBuilder(DataTable table, Dictionary<string, string> dicColumns)
        {
            StringBuilder JSONString = new StringBuilder();
            JToken parsedObject = null;
            string JSONresult = string.Empty;
            if (table.Rows.Count > 0)
            {
                JSONString.Append("{");
                JSONString.Append("\"data\":[");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    JSONString.Append("{");
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // The comparison ignores case, so any casing of TrfFlag is skipped.
                        if (table.Columns[j].ColumnName.ToString().ToLower() == "TrfFlag".ToLower())
                            continue;

                        // A comma follows every column but the table's last. For example, mapped
                        // columns A and B with values 1 and 2 give {"keyA":"1","keyB":"2"}.
                        if (j < table.Columns.Count - 1)
                        {
                            if (dicColumns.ContainsKey(table.Columns[j].ColumnName.ToString()))
                            {
                                JSONString.Append("\"" + dicColumns[table.Columns[j].ColumnName.ToString()] +
                            "\":" + "\"" + table.Rows[i][j].ToString() + "\",");
                            }
                        }
                        else if (j == table.Columns.Count - 1)
                        {
                            if (dicColumns.ContainsKey(table.Columns[j].ColumnName.ToString()))
                            {
                                JSONString.Append("\"" + dicColumns[table.Columns[j].ColumnName.ToString()] +
                            "\":" + "\"" + table.Rows[i][j].ToString() + "\"");
                            }
                        }
                    }
                    // Rows are joined with commas, with none after the final row.
                    if (i == table.Rows.Count - 1)
                    {
                        JSONString.Append("}");
                    }
                    else
                    {
                        JSONString.Append("},");
                    }
                }
                JSONString.Append("]");
                JSONString.Append("}");

                // JToken.Parse throws on malformed text, which SaveJVJson's catch reports as a
                // failed save. The parsed token is then written back out indented.
                parsedObject = JToken.Parse(JSONString.ToString());

                JSONresult = parsedObject.ToString(Formatting.Indented);
            }
            return JSONresult;
        }
    }
}
